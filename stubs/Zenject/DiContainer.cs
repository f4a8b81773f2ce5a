// Stand-in for Zenject's DiContainer and its binders (Zenject); a plain replacement so the game's scripts run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Holds bindings from contract types to how they are made (instance, single, transient, or a
    /// provider), builds objects through their widest constructor (non-public too) and fills
    /// [Inject] fields, properties and methods, base classes first.
    /// </summary>
    public class DiContainer
    {
        private const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly Dictionary<Type, Binding> bindings = new Dictionary<Type, Binding>();
        private readonly HashSet<Binding> resolving = new HashSet<Binding>();

        public DiContainer()
        {
            BindInstance(this);
        }

        public ConcreteBinder<TContract> Bind<TContract>()
        {
            return new ConcreteBinder<TContract>(add(typeof(TContract)));
        }

        public ScopeBinder BindInstance<TContract>(TContract instance)
        {
            Binding binding = add(typeof(TContract));
            binding.Instance = instance;
            binding.HasInstance = true;
            return new ScopeBinder(binding);
        }

        public ScopeBinder BindFactory<TValue, TFactory>() where TFactory : PlaceholderFactory<TValue>
        {
            return new ScopeBinder(add(typeof(TFactory))).AsSingle();
        }

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract));
        }

        public object Resolve(Type contract)
        {
            Binding binding;
            if (!bindings.TryGetValue(contract, out binding))
            {
                throw new ZenjectException("Unable to resolve " + contract.FullName + ": nothing is bound to it");
            }
            return get(binding);
        }

        public T Instantiate<T>(IEnumerable<object> extraArgs = null)
        {
            return (T)Instantiate(typeof(T), extraArgs);
        }

        public object Instantiate(Type type, IEnumerable<object> extraArgs = null)
        {
            if (type.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                throw new ZenjectException("Cannot construct " + type.FullName);
            }
            List<object> args = extraArgs == null ? new List<object>() : extraArgs.Where(a => a != null).ToList();
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ConstructorInfo constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                ?? constructors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
            {
                throw new ZenjectException("No constructor on " + type.FullName);
            }
            object instance = constructor.Invoke(fill(constructor.GetParameters(), args));
            inject(instance, args);
            return instance;
        }

        /// <summary>
        /// Clones the prefab while it is inactive, injects every behaviour of the clone, then
        /// activates the clone, so Awake sees the injected members.
        /// </summary>
        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab)
        {
            GameObject source = prefab as GameObject ?? ((Component)prefab).gameObject;
            bool wasActive = source.activeSelf;
            source.SetActive(false);
            GameObject clone;
            try
            {
                clone = UnityEngine.Object.Instantiate(source);
            }
            finally
            {
                source.SetActive(wasActive);
            }
            foreach (MonoBehaviour behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Inject(behaviour);
            }
            // The clone is always activated, even when the prefab was inactive. Zenject gives the
            // instance the prefab's own active state.
            clone.SetActive(true);
            return clone.GetComponent<T>();
        }

        public void Inject(object target)
        {
            inject(target, new List<object>());
        }

        /// <summary>Builds every binding marked NonLazy.</summary>
        public void ResolveRoots()
        {
            foreach (Binding binding in bindings.Values.Where(b => b.NonLazy).ToList())
            {
                get(binding);
            }
        }

        /// <summary>Binds a contract to a provider run at each resolve (or once, when single).</summary>
        internal ScopeBinder BindProvider(Type contract, Func<object> provider)
        {
            Binding binding = add(contract);
            binding.Provider = provider;
            return new ScopeBinder(binding);
        }

        private Binding add(Type contract)
        {
            Binding binding = new Binding { Concrete = contract };
            // A second binding of the same contract replaces the first, so a later Resolve returns
            // the newer one. Zenject keeps both bindings and throws when Resolve finds more than
            // one match.
            bindings[contract] = binding;
            return binding;
        }

        private object get(Binding binding)
        {
            if (binding.HasInstance)
            {
                return binding.Instance;
            }
            if (!resolving.Add(binding))
            {
                throw new ZenjectException("Circular dependency while building " + binding.Concrete.FullName);
            }
            try
            {
                object instance = binding.Provider != null ? binding.Provider() : Instantiate(binding.Concrete, binding.Arguments);
                // The single instance is kept on this binding alone. Two contracts bound AsSingle
                // to the same concrete type therefore get two separate objects, whereas Zenject
                // shares one.
                if (binding.Single)
                {
                    binding.Instance = instance;
                    binding.HasInstance = true;
                }
                return instance;
            }
            finally
            {
                resolving.Remove(binding);
            }
        }

        /// <summary>Takes the first extra argument of the wanted type, else resolves it.</summary>
        private object take(Type wanted, List<object> args)
        {
            int index = args.FindIndex(a => wanted.IsInstanceOfType(a));
            if (index < 0)
            {
                return Resolve(wanted);
            }
            object arg = args[index];
            args.RemoveAt(index);
            return arg;
        }

        private object[] fill(ParameterInfo[] parameters, List<object> args)
        {
            return parameters.Select(p => take(p.ParameterType, args)).ToArray();
        }

        private void inject(object target, List<object> args)
        {
            List<Type> chain = new List<Type>();
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                chain.Insert(0, type);
            }
            foreach (Type type in chain)
            {
                foreach (FieldInfo field in type.GetFields(declared).Where(f => f.IsDefined(typeof(InjectAttribute), true)))
                {
                    field.SetValue(target, take(field.FieldType, args));
                }
                foreach (PropertyInfo property in type.GetProperties(declared).Where(p => p.IsDefined(typeof(InjectAttribute), true)))
                {
                    property.SetValue(target, take(property.PropertyType, args));
                }
            }
            foreach (Type type in chain)
            {
                foreach (MethodInfo method in type.GetMethods(declared).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                {
                    method.Invoke(target, fill(method.GetParameters(), args));
                }
            }
        }
    }

    internal class Binding
    {
        public Type Concrete;
        public bool Single;
        public bool NonLazy;
        public bool HasInstance;
        public object Instance;
        public object[] Arguments;
        public Func<object> Provider;
    }

    /// <summary>Chooses the scope and arguments of a binding.</summary>
    public class ScopeBinder
    {
        internal readonly Binding binding;

        internal ScopeBinder(Binding binding)
        {
            this.binding = binding;
        }

        public ScopeBinder AsSingle()
        {
            binding.Single = true;
            return this;
        }

        /// <summary>Values handed to the constructor and [Inject] members, matched by type.</summary>
        public ScopeBinder WithArguments(params object[] arguments)
        {
            binding.Arguments = arguments;
            return this;
        }

        public ScopeBinder NonLazy()
        {
            binding.NonLazy = true;
            return this;
        }
    }

    /// <summary>Chooses the concrete type built for a contract.</summary>
    public class ConcreteBinder<TContract> : ScopeBinder
    {
        internal ConcreteBinder(Binding binding) : base(binding)
        {
        }

        public ScopeBinder To<TConcrete>() where TConcrete : TContract
        {
            binding.Concrete = typeof(TConcrete);
            return this;
        }
    }
}
