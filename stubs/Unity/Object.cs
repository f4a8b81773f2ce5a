// Stand-in for the Unity engine's object model (UnityEngine: Object, GameObject, Component, Behaviour, MonoBehaviour,
// coroutines and the serialization attributes); a plain replacement so the game's scripts run. The life cycle, the
// frame loop and cloning live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// Gives engine objects an identity and Unity's null rule: each object gets a rising id
        /// that serves as its hash, and one marked destroyed compares equal to null. A GameObject
        /// holds its components in a list with its Transform at index 0, and Component and
        /// Behaviour pass name, tag and lookups through to that owner. Switching the active or
        /// enabled flag hands off to the engine through refreshTree or refreshState. Coroutines run
        /// as a stack of enumerators: step pushes onto it when a routine yields another enumerator,
        /// and ready checks whatever was last yielded.
        /// </summary>
        private static int nextId;

        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal readonly int id = ++nextId;
        [NonSerialized] private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal static bool isNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = isNull(a), bn = isNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return (name ?? "") + " (" + GetType().Name + ")"; }

        /// <summary>A copy of an asset (not a scene object); the serialized fields are copied.</summary>
        internal virtual Object cloneAsset()
        {
            Object copy = (Object)Engine.newInstance(GetType());
            Engine.copySerialized(this, copy, null);
            copy.name = name + "(Clone)";
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.instantiate(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Engine.instantiate(original, parent, worldPositionStays, null, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.instantiate(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.instantiate(original, parent, true, position, rotation);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!isNull(obj)) Engine.scheduleDestroy(obj, t); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.sceneObjects(includeInactive))
            {
                if (go is T) found.Add(go as T);
                foreach (Component c in go.components) if (c is T) found.Add(c as T);
            }
            return found.ToArray();
        }
    }

    /// <summary>An object in the hierarchy: name, tag, layer, active flag, its components (the Transform first).</summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal bool prefab = Engine.prefabMode > 0;

        /// <summary>
        /// Tag and layer are plain fields in this stub, so any string or number is kept; in Unity,
        /// setting a tag that is not defined throws, and a layer outside 0 to 31 is refused with an
        /// error.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t) || Engine.needsRect(t));
            Transform tr = rect ? new RectTransform() : new Transform();
            tr.attach(this);
            this.components.Add(tr);
            Engine.register(this);
            foreach (Type t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        internal bool inScene { get { return !prefab && !destroyed; } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.refreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            if (type == typeof(RectTransform) || Engine.needsRect(type)) Engine.makeRect(this);
            if (type == typeof(RectTransform)) return transform;
            Component c = (Component)Engine.newInstance(type);
            c.attach(this);
            components.Add(c);
            Engine.added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray()) collect(child.gameObject, includeInactive, found);
        }
    }

    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        [NonSerialized] private GameObject owner;

        internal virtual void attach(GameObject go) { owner = go; }

        /// <summary>Called when the component's object, or its enabled flag, may have changed state.</summary>
        internal virtual void refreshState() { }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        [SerializeField] private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                refreshState();
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
    }

    /// <summary>
    /// A script: the engine calls its Awake, OnEnable, Start, Update, LateUpdate, OnDisable and OnDestroy found by
    /// name (private too), and runs its coroutines and invokes.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool live;
        [NonSerialized] internal bool started;

        internal override void refreshState() { Engine.refresh(this); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.startCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stop(); }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this && c.routine == routine).ToArray()) c.stop();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation(this, methodName, time, repeatRate));
        }

        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal double resumeAt;
        internal int lastStep;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }

        /// <summary>Runs the top enumerator until it yields something to wait for, or the coroutine ends.</summary>
        internal void step()
        {
            lastStep = Time.frameCount;
            waitFor = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) stop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                waitFor = y;
                if (y is WaitForSeconds) resumeAt = Time.timeValue + ((WaitForSeconds)y).seconds - 1e-6;
                return;
            }
        }

        internal bool ready
        {
            get
            {
                if (waitFor is WaitForSeconds) return Time.timeValue >= resumeAt;
                if (waitFor is Coroutine) return ((Coroutine)waitFor).done;
                if (waitFor is CustomYieldInstruction) return !((CustomYieldInstruction)waitFor).keepWaiting;
                return true;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The tooltip text is dropped in this stub, whereas Unity's TooltipAttribute keeps it in
        /// its tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Min and max are discarded in this stub; Unity's RangeAttribute stores them in its min
        /// and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { this.type = type; }

        internal readonly Type type;
    }

    /// <summary>
    /// Unlike Unity's attribute, this one has no fileName, menuName or order to set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    /// <summary>Lower orders get their Awake, OnEnable, Start and Update first.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { this.order = order; }

        public int order { get; private set; }
    }
}
