// Stand-in for the Unity engine's player loop (UnityEngine): the frame loop, the MonoBehaviour life cycle, coroutines,
// invokes, messages, cloning and destruction, plus Time, Application, Screen, Debug and SceneManager; a plain
// replacement so the game's scripts run in a console program.
//
// Host hooks (not Unity API):
//   Engine.LoadScene(string name, Action build)   destroys the scene's objects, runs build (Awake deferred), then
//                                                 Awake+OnEnable of every active behaviour by [DefaultExecutionOrder]
//                                                 then creation order. SceneManager.LoadScene(name) rebuilds it at
//                                                 the end of the frame.
//   Engine.Frame()                                one frame of 1/60 s game time: web replies (Await), Start, Update,
//                                                 coroutines and invokes, Animators, Engine.Updated (tweens),
//                                                 LateUpdate, destroys, scene reload.
//   Engine.Run(float seconds)                     the frames for that much time.
//   Engine.Await(Task task, Action then)          then runs at the start of the next frame after task ends; the frame
//                                                 loop waits for the task, so game time never runs ahead of a reply.
//   Engine.Updated                                event raised once a frame after coroutines.
//   Input.HostPress / HostTouch, Screen.width/height, PlayerPrefs.FilePath,
//   Resources.FillBlanks(component), Random.InitState(seed): see those classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>The frame loop and the life cycle of scene objects.</summary>
    public static class Engine
    {
        /// <summary>
        /// Each frame here takes exactly this much game time before timeScale, whatever the wall
        /// clock does; in Unity, a frame's deltaTime follows the real time that frame took.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        public static event Action Updated;

        internal static int prefabMode;
        private static int suspended;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Task, Action>> awaits = new List<KeyValuePair<Task, Action>>();
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
        private static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        internal static string sceneName = "";
        private static string pendingScene;

        internal sealed class Invocation
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal readonly float repeat;
            internal double at;

            internal Invocation(MonoBehaviour owner, string method, float time, float repeat)
            {
                this.owner = owner;
                this.method = method;
                this.repeat = repeat;
                at = Time.timeValue + time - 1e-6;
            }
        }

        public static void LoadScene(string name, Action build)
        {
            scenes[name] = build;
            sceneName = name;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.prefab && go.transform.parent == null) destroyNow(go);
            destroys.Clear();
            suspended++;
            try
            {
                build();
            }
            finally
            {
                suspended--;
            }
            foreach (MonoBehaviour b in behaviours.ToArray()) refresh(b);
        }

        internal static void requestScene(string name) { pendingScene = name; }

        public static void Await(Task task, Action then) { awaits.Add(new KeyValuePair<Task, Action>(task, then)); }

        public static void Run(float seconds)
        {
            for (int n = Mathf.RoundToInt(seconds / FrameTime); n > 0; n--) Frame();
        }

        public static void Frame()
        {
            Time.advance();
            if (awaits.Count > 0)
            {
                KeyValuePair<Task, Action>[] batch = awaits.ToArray();
                awaits.Clear();
                foreach (KeyValuePair<Task, Action> a in batch) ((IAsyncResult)a.Key).AsyncWaitHandle.WaitOne();
                foreach (KeyValuePair<Task, Action> a in batch) safely(a.Value);
            }
            Input.beginFrame();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.live || b.started) continue;
                b.started = true;
                object result = call(b, "Start");
                if (result is IEnumerator) startCoroutine(b, (IEnumerator)result);
            }
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.live && b.started) call(b, "Update");
            foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.lastStep != Time.frameCount && c.ready) c.step();
            foreach (Invocation i in invokes.ToArray())
            {
                if (Time.timeValue < i.at || !invokes.Contains(i)) continue;
                i.at += i.repeat;
                if (!sendMessage(i.owner, i.method, null)) Debug.LogError("Trying to Invoke method: " + i.method + " couldn't be called.");
            }
            foreach (Animator a in animators.ToArray()) a.tick();
            if (Updated != null) safely(Updated);
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.live && b.started) call(b, "LateUpdate");
            foreach (KeyValuePair<Object, double> d in destroys.ToArray())
            {
                if (d.Value > Time.timeValue) continue;
                destroys.Remove(d);
                if (!d.Key.destroyed) destroyNow(d.Key);
            }
            Input.endFrame();
            if (pendingScene != null)
            {
                if (scenes.ContainsKey(pendingScene)) LoadScene(pendingScene, scenes[pendingScene]);
                else Debug.LogError("Scene '" + pendingScene + "' couldn't be loaded");
                pendingScene = null;
            }
        }

        private static void safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- life cycle ----

        internal static void register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> sceneObjects(bool includeInactive)
        {
            return objects.Where(g => g.inScene && (includeInactive || g.activeInHierarchy)).ToArray();
        }

        private static int orderOf(Type type)
        {
            int order;
            if (!orders.TryGetValue(type, out order))
            {
                DefaultExecutionOrder attribute = type.GetCustomAttribute<DefaultExecutionOrder>(true);
                order = orders[type] = attribute == null ? 0 : attribute.order;
            }
            return order;
        }

        internal static void added(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            int order = orderOf(b.GetType());
            int index = behaviours.FindIndex(o => orderOf(o.GetType()) > order);
            behaviours.Insert(index < 0 ? behaviours.Count : index, b);
            refresh(b);
        }

        /// <summary>Brings one behaviour's Awake/OnEnable/OnDisable state in line with its object and flag.</summary>
        internal static void refresh(MonoBehaviour b)
        {
            if (suspended > 0 || b.destroyed || !b.gameObject.inScene) return;
            if (b.gameObject.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                call(b, "Awake");
                if (b.destroyed) return;
            }
            bool shouldLive = b.awoken && b.enabled && b.gameObject.activeInHierarchy;
            if (shouldLive && !b.live)
            {
                b.live = true;
                call(b, "OnEnable");
            }
            else if (!shouldLive && b.live)
            {
                b.live = false;
                call(b, "OnDisable");
            }
            if (!b.gameObject.activeInHierarchy) stopCoroutines(b);
        }

        internal static void refreshTree(GameObject go)
        {
            if (suspended > 0) return;
            foreach (Component c in go.components.ToArray()) c.refreshState();
            foreach (Transform child in go.transform.children.ToArray()) refreshTree(child.gameObject);
        }

        private static MethodInfo[] findMethods(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo[] found;
            if (!methods.TryGetValue(key, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod));
                    if (list.Count > 0) break;
                }
                found = list.ToArray();
                methods[key] = found;
            }
            return found;
        }

        private static object call(MonoBehaviour b, string name)
        {
            MethodInfo m = findMethods(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            return m == null ? null : invoke(b, m, null);
        }

        private static object invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Calls the method of that name on every script of the object, choosing the argument by its
        /// parameter (an AnimationEvent gives its string, float, int or object); false when none has it.</summary>
        internal static bool sendMessage(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (sendMessage(b, name, arg)) received = true;
            }
            return received;
        }

        internal static bool sendMessage(MonoBehaviour b, string name, object arg)
        {
            if (b.destroyed) return false;
            foreach (MethodInfo m in findMethods(b.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    invoke(b, m, null);
                    return true;
                }
                object value = argument(ps[0].ParameterType, arg);
                if (value != null || arg == null && !ps[0].ParameterType.IsValueType)
                {
                    invoke(b, m, new[] { value });
                    return true;
                }
            }
            return false;
        }

        private static object argument(Type type, object arg)
        {
            AnimationEvent e = arg as AnimationEvent;
            if (e != null && type != typeof(AnimationEvent))
            {
                if (type == typeof(string)) return e.stringParameter;
                if (type == typeof(float)) return e.floatParameter;
                if (type == typeof(int)) return e.intParameter;
                arg = e.objectReferenceParameter;
            }
            return type.IsInstanceOfType(arg) ? arg : null;
        }

        // ---- coroutines ----

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.step();
            return c;
        }

        internal static void stopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner).ToArray()) c.stop();
        }

        // ---- creation, cloning and destruction ----

        internal static object newInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static bool needsRect(Type type) { return typeof(UIBehaviour).IsAssignableFrom(type); }

        /// <summary>Replaces an object's Transform with a RectTransform, as adding a UI component does.</summary>
        internal static void makeRect(GameObject go)
        {
            Transform old = go.transform;
            if (old is RectTransform) return;
            RectTransform rt = new RectTransform();
            rt.attach(go);
            rt.copyLocal(old);
            rt.parentValue = old.parentValue;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rt;
            foreach (Transform child in old.children)
            {
                child.parentValue = rt;
                rt.children.Add(child);
            }
            go.components[0] = rt;
            old.destroyed = true;
        }

        internal static Object instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.isNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.cloneAsset();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone;
            suspended++;
            try
            {
                clone = cloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                    if (pair.Key is Component && !(pair.Key is Transform)) copySerialized(pair.Key, pair.Value, map);
                Transform t = clone.transform;
                if (position != null)
                {
                    t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    t.SetParent(parent, worldPositionStays);
                }
                else
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            finally
            {
                suspended--;
            }
            refreshTree(clone);
            return original is GameObject ? clone : map[original];
        }

        private static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            if (source.transform is RectTransform) makeRect(go);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            go.transform.copyLocal(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            if (go.transform is RectTransform) copySerialized(source.transform, go.transform, map);
            foreach (Component c in source.components.Skip(1).ToArray())
            {
                Component copy = (Component)newInstance(c.GetType());
                copy.attach(go);
                go.components.Add(copy);
                map[c] = copy;
                added(copy);
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                Transform copy = cloneTree(child.gameObject, map).transform;
                copy.parentValue = go.transform;
                go.transform.children.Add(copy);
            }
            return go;
        }

        private static bool isSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral || f.IsStatic) return false;
            string ns = f.DeclaringType.Namespace ?? "";
            bool engine = ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro");
            return (f.IsPublic || engine || f.IsDefined(typeof(SerializeField), false)) && isSerializable(f.FieldType);
        }

        private static bool isSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && isSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && isSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t == typeof(object)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && (t.Namespace ?? "").StartsWith("UnityEngine");
        }

        /// <summary>Copies the serialized fields as Unity's cloning does: references to objects of the cloned
        /// hierarchy are pointed at their clones; arrays, lists and serializable classes are copied deeply.</summary>
        internal static void copySerialized(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (isSerialized(f)) f.SetValue(to, copyValue(f.GetValue(from), map, depth));
            }
        }

        private static object copyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (depth > 7) return null;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(copyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(copyValue(item, map, depth + 1));
                return copy;
            }
            object instance = newInstance(value.GetType());
            copySerialized(value, instance, map, depth + 1);
            return instance;
        }

        internal static void scheduleDestroy(Object obj, float delay)
        {
            destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeValue + delay - 1e-6));
        }

        internal static void destroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                go.transform.parentValue = null;
                destroyTree(go);
            }
            else if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (c != null)
            {
                destroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void destroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) destroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) destroyTree(child.gameObject);
            go.destroyed = true;
            objects.Remove(go);
        }

        private static void destroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                if (b.live)
                {
                    b.live = false;
                    call(b, "OnDisable");
                }
                stopCoroutines(b);
                invokes.RemoveAll(i => i.owner == b);
                if (b.awoken) call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            if (c is Animator) animators.Remove((Animator)c);
            c.destroyed = true;
        }
    }

    /// <summary>Game time: advances 1/60 s times timeScale each frame.</summary>
    public static class Time
    {
        internal static double timeValue;
        internal static double unscaledValue;
        private static float scale = 1f;

        public static float time { get { return (float)timeValue; } }
        public static float deltaTime { get { return Engine.FrameTime * scale; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        internal static void advance()
        {
            frameCount++;
            timeValue += Engine.FrameTime * scale;
            unscaledValue += Engine.FrameTime;
        }
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    /// <summary>The application, on an Android phone. OpenedURLs lists the URLs opened.</summary>
    public static class Application
    {
        /// <summary>
        /// Fixed to Android on whatever machine runs the program, and open to assignment; Unity's
        /// Application.platform is read-only and reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        /// <summary>
        /// Only stored: frames come only from Engine.Frame, so this value paces nothing, while
        /// Unity uses it to pace its frames.
        /// </summary>
        public static int targetFrameRate = -1;
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>
        /// Only records the URL in OpenedURLs and prints it; Unity hands the URL to the system,
        /// which opens it in a browser or app.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Console.WriteLine("Application.OpenURL: " + url); }
    }

    /// <summary>The screen size in pixels; the host may set it (a 1080x1920 portrait phone by default).</summary>
    public static class Screen
    {
        /// <summary>
        /// Plain fields that no real display follows, unlike Unity's read-only Screen.width and
        /// Screen.height, which report the current window or device.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    /// <summary>Logs to standard output.</summary>
    public static class Debug
    {
        /// <summary>
        /// Writes only to standard output, with no stack trace or context object; only the
        /// one-argument forms exist here, while Unity's Debug also has overloads that take a
        /// context Object.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// The Scene here carries only its name; Unity's Scene also has a build index, a path, a
        /// loaded flag and more.
        /// </summary>
        public string name { get; internal set; }
    }

    /// <summary>Reloading a scene rebuilds it with the build the host gave Engine.LoadScene, at the end of the frame.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Engine.sceneName }; }
        /// <summary>
        /// Only single loading by name is offered here; Unity also loads by build index and in
        /// additive mode.
        /// </summary>
        public static void LoadScene(string sceneName) { Engine.requestScene(sceneName); }
    }
}
