using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.Player
{
    /// <summary>
    /// Unity's host part: builds the game scene and plays it by commands (tap, type, swipe, wait, screen,
    /// look). After tap, type and swipe the game settles for SettleSeconds of game time; screen and look don't run it.
    /// </summary>
    public class Host
    {
        public const float SettleSeconds = 0.1f;

        public GameScene Scene { get; private set; }
        public bool Quit { get; private set; }

        public Host(string prefsFile, int? seed = null)
        {
            PlayerPrefs.FilePath = prefsFile;
            if (seed != null) UnityEngine.Random.InitState(seed.Value);
            Scene = new GameScene();
            Scene.Load();
            for (int i = 0; i < 5; i++) Engine.Frame();
        }

        /// <summary>Runs one command line and returns what it prints (empty when nothing).</summary>
        public string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "":
                    return "";
                case "tap":
                    return Tap(rest) ? "" : unknown(rest);
                case "type":
                    int space = rest.IndexOf(' ');
                    string name = space < 0 ? rest : rest.Substring(0, space);
                    return Type(name, space < 0 ? "" : rest.Substring(space + 1)) ? "" : unknown(name);
                case "swipe":
                    int cut = rest.LastIndexOf(' ');
                    float dy;
                    if (cut < 0 || !float.TryParse(rest.Substring(cut + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
                        return "Error: usage: swipe NAME DY\n";
                    return Swipe(rest.Substring(0, cut), dy) ? "" : unknown(rest.Substring(0, cut));
                case "wait":
                    float seconds;
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "Error: usage: wait SECONDS\n";
                    Wait(seconds);
                    return "";
                case "screen":
                    return Screen();
                case "look":
                    string look = Look(rest);
                    return look ?? unknown(rest);
                case "quit":
                    Quit = true;
                    return "";
                default:
                    return "Error: unknown command '" + words[0] + "' (tap, type, swipe, wait, screen, look, quit)\n";
            }
        }

        private static string unknown(string name) { return "Error: no active object named '" + name + "'\n"; }

        /// <summary>One tap on the active object: a popup's before a view's before the 3D scene's.</summary>
        public bool Tap(string name)
        {
            GameObject target = Find(name);
            if (target == null) return false;
            Input.HostPress(target);
            Engine.Frame();
            Engine.Frame();
            Engine.Run(SettleSeconds);
            return true;
        }

        public bool Type(string name, string text)
        {
            GameObject target = Find(name);
            InputField field = target == null ? null : target.GetComponent<InputField>();
            if (field == null) return false;
            field.text = text;
            Engine.Run(SettleSeconds);
            return true;
        }

        /// <summary>A touch that begins on the object, moves dy pixels up in five steps, then ends.</summary>
        public bool Swipe(string name, float dy)
        {
            GameObject target = Find(name);
            if (target == null) return false;
            Vector2 start = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            Input.HostTouch(TouchPhase.Began, start, target);
            Engine.Frame();
            for (int step = 1; step <= 5; step++)
            {
                Input.HostTouch(TouchPhase.Moved, start + new Vector2(0f, dy * step / 5f));
                for (int f = 0; f < 3; f++) Engine.Frame();
            }
            Input.HostTouch(TouchPhase.Ended, start + new Vector2(0f, dy));
            Engine.Frame();
            Engine.Run(SettleSeconds);
            return true;
        }

        public void Wait(float seconds) { Engine.Run(seconds); }

        /// <summary>The shown views, then the popups over them: texts, input fields, buttons and toggles; then shown web views.</summary>
        public string Screen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Transform root in children(Scene.ViewContainer).Concat(children(Scene.PopupContainer)))
            {
                if (!root.gameObject.activeInHierarchy) continue;
                sb.Append("== ").Append(root.name).Append(" ==\n");
                foreach (GameObject go in tree(root.gameObject, false))
                {
                    foreach (Component c in go.GetComponents<Component>())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && !b.enabled) continue;
                        string text = c is Text ? ((Text)c).text : c is TMP_Text ? ((TMP_Text)c).text : null;
                        if (!string.IsNullOrEmpty(text)) sb.Append("  ").Append(go.name).Append(": ").Append(oneLine(text)).Append('\n');
                        if (c is InputField) sb.Append("  ").Append(go.name).Append(" (input): ").Append(oneLine(((InputField)c).text)).Append('\n');
                        if (c is Button) sb.Append("  [").Append(go.name).Append(((Button)c).IsInteractable() ? "" : " (disabled)").Append("]\n");
                        if (c is Slider) sb.Append("  ").Append(go.name).Append(" (slider): ").Append(((Slider)c).value).Append('\n');
                        if (c is Toggle) sb.Append("  [").Append(go.name).Append(((Toggle)c).isOn ? ": on" : ": off").Append("]\n");
                    }
                }
            }
            foreach (UniWebView web in UnityEngine.Object.FindObjectsOfType<UniWebView>())
            {
                if (web.IsShown) sb.Append("== UniWebView ==\n  url: ").Append(web.Url).Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>The object (inactive ones too): active flags, position, rotation, each component's fields.</summary>
        public string Look(string name)
        {
            GameObject go = Find(name, false, true) ?? Find(name, true, true);
            if (go == null) return null;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}: activeSelf {1}, activeInHierarchy {2}, layer {3}, tag {4}\n", go.name, go.activeSelf, go.activeInHierarchy, go.layer, go.tag);
            sb.AppendFormat("  position {0}, rotation {1}, parent {2}\n", go.transform.position, go.transform.eulerAngles,
                go.transform.parent == null ? "none" : go.transform.parent.name);
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Transform) continue;
                sb.Append("  ").Append(c.GetType().Name).Append(c is Behaviour ? (((Behaviour)c).enabled ? "" : " (disabled)") : "").Append('\n');
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        string field = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
                        sb.Append("    ").Append(field).Append(" = ").Append(show(f.GetValue(c), 0)).Append('\n');
                    }
                }
                SkinnedMeshRenderer skin = c as SkinnedMeshRenderer;
                for (int i = 0; skin != null && skin.sharedMesh != null && i < skin.sharedMesh.blendShapeCount; i++)
                    sb.Append("    blend shape ").Append(skin.sharedMesh.GetBlendShapeName(i)).Append(" = ").Append(show(skin.GetBlendShapeWeight(i), 0)).Append('\n');
                if (c is Renderer)
                    foreach (Material m in ((Renderer)c).sharedMaterials) sb.Append("    material ").Append(m == null ? "null" : m.ToString()).Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>The active object of that name (or any, with includeInactive): the topmost popup's first, then the
        /// topmost view's (a view still hiding lies under the new one), then the 3D scene's. NAME#N is the N-th of them in
        /// that order, each popup's and view's as screen lists them; with sceneOrder, the N-th in the scene's order.</summary>
        public GameObject Find(string name, bool includeInactive = false, bool sceneOrder = false)
        {
            int cut = name.LastIndexOf('#'), n = 0;
            if (cut > 0 && int.TryParse(name.Substring(cut + 1), NumberStyles.None, CultureInfo.InvariantCulture, out n) && n > 0) name = name.Substring(0, cut);
            else n = 0;
            Transform canvas = Scene.ViewContainer.root;
            GameObject[] scene = UnityEngine.Object.FindObjectsOfType<GameObject>(includeInactive);
            IEnumerable<GameObject> found = sceneOrder && n > 0 ? scene
                : children(Scene.PopupContainer).Reverse().Concat(children(Scene.ViewContainer).Reverse())
                    .SelectMany(root => tree(root.gameObject, includeInactive)).Concat(scene.Where(g => g.transform.root != canvas));
            return found.Where(g => g.name == name).Skip(n - 1).FirstOrDefault();
        }

        private static IEnumerable<Transform> children(Transform parent)
        {
            return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).ToArray();
        }

        private static IEnumerable<GameObject> tree(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (Transform child in children(go.transform))
                foreach (GameObject g in tree(child.gameObject, includeInactive)) yield return g;
        }

        private static string oneLine(string text) { return text.Replace("\n", " "); }

        private static string show(object value, int depth)
        {
            if (value is UnityEngine.Object) return (UnityEngine.Object)value == null ? "null" : ((UnityEngine.Object)value).name ?? "";
            if (value == null) return "null";
            if (value is string) return "\"" + oneLine(((string)value).Length > 40 ? ((string)value).Substring(0, 40) + "..." : (string)value) + "\"";
            if (value is IEnumerable)
            {
                object[] items = ((IEnumerable)value).Cast<object>().ToArray();
                if (depth > 0) return "[" + items.Length + "]";
                return "[" + items.Length + "]" + (items.Length == 0 ? "" : " " + string.Join(", ", items.Take(3).Select(i => show(i, depth + 1)))
                    + (items.Length > 3 ? ", ..." : ""));
            }
            if (value is float) return ((float)value).ToString("0.###", CultureInfo.InvariantCulture);
            string s = Convert.ToString(value, CultureInfo.InvariantCulture);
            return s.Length > 60 ? s.Substring(0, 60) + "..." : s;
        }
    }
}
