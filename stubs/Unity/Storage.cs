// Stand-in for the Unity engine's Resources and PlayerPrefs (UnityEngine); a plain replacement so the game's scripts
// run. There are no asset files: a prefab path gives a blank placeholder, and PlayerPrefs live in a JSON file.
//
// Host hooks (not Unity API):
//   PlayerPrefs.FilePath                   the JSON file the prefs are read from and written to on every change
//                                          (null keeps them in memory).
//   Resources.FillBlanks(Component c)      fills c's null serialized fields of object types with blanks named after
//                                          the field (see below).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Load gives, once per path, a prefab placeholder outside the scene: an object named after the path's last part
    /// with the asked component, its blank fields filled by FillBlanks; an asset type gives a blank asset.
    /// </summary>
    public static class Resources
    {
        private const int Depth = 3;
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string name = path.Split('/').Last();
            Object found;
            if (!loaded.TryGetValue(path, out found))
            {
                found = typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) ? prefab(name, null) : blank(type, name);
                loaded[path] = found;
            }
            GameObject go = found as GameObject;
            if (go == null || type == typeof(GameObject)) return type.IsInstanceOfType(found) ? found : null;
            Component c = go.GetComponent(type);
            if (c == null && !type.IsAbstract)
            {
                Engine.prefabMode++;
                try
                {
                    c = go.AddComponent(type);
                    fill(c, Depth);
                }
                finally
                {
                    Engine.prefabMode--;
                }
            }
            return c;
        }

        private static GameObject prefab(string name, Type type)
        {
            Engine.prefabMode++;
            try
            {
                GameObject go = new GameObject(name);
                if (type != null) fill(go.AddComponent(type), Depth - 1);
                return go;
            }
            finally
            {
                Engine.prefabMode--;
            }
        }

        /// <summary>
        /// Fills each null public or [SerializeField] field of the component's own script types: a Component or
        /// GameObject field gets a new child named after the field (a field named "...Prefab" gets a separate prefab
        /// instead), filled in turn down to a few levels; an asset field (clip, sprite, texture, material, mesh,
        /// ScriptableObject...) gets a blank asset named after the field. Lists and arrays are left alone.
        /// </summary>
        public static void FillBlanks(Component component) { fill(component, Depth); }

        private static void fill(Component component, int depth)
        {
            if (depth <= 0) return;
            for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                if ((t.Namespace ?? "").StartsWith("UnityEngine") || (t.Namespace ?? "").StartsWith("TMPro")) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || !Object.isNull(f.GetValue(component) as Object)) continue;
                    f.SetValue(component, blankFor(component, f.Name, ft, depth));
                }
            }
        }

        private static Object blankFor(Component owner, string name, Type type, int depth)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) return blank(type, name);
            if (name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase))
            {
                GameObject p = prefab(name, type == typeof(GameObject) || type == typeof(Transform) ? null : type);
                return type == typeof(GameObject) ? p : (Object)p.GetComponent(type);
            }
            GameObject child = new GameObject(name);
            child.prefab = owner.gameObject.prefab;
            child.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return child;
            Component c = type == typeof(Transform) ? child.transform : child.AddComponent(type);
            fill(c, depth - 1);
            return c;
        }

        private static Object blank(Type type, string name)
        {
            Object asset;
            if (type == typeof(Material)) asset = new Material(Shader.Find("Standard"));
            else if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            else asset = (Object)Engine.newInstance(type);
            asset.name = name;
            return asset;
        }
    }

    /// <summary>Small typed settings kept in the JSON file at FilePath, written on each change.</summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static string path;
        private static Store data;

        public static string FilePath
        {
            get { return path; }
            set
            {
                path = value;
                data = null;
            }
        }

        private static Store store
        {
            get
            {
                if (data == null)
                {
                    data = path != null && File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : null;
                    data = data ?? new Store();
                }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return store.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return store.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { set(key, () => store.Ints[key] = value); }
        public static void SetString(string key, string value) { set(key, () => store.Strings[key] = value); }

        public static bool HasKey(string key)
        {
            return store.Ints.ContainsKey(key) || store.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key) { set(key, () => { }); }

        public static void DeleteAll()
        {
            data = new Store();
            Save();
        }

        public static void Save()
        {
            if (path != null) File.WriteAllText(path, JsonConvert.SerializeObject(store, Formatting.Indented));
        }

        private static void set(string key, Action write)
        {
            store.Ints.Remove(key);
            store.Strings.Remove(key);
            write();
            Save();
        }
    }
}
