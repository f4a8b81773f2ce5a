// Stand-in for the Unity engine's audio, animation, rendering assets and web download (UnityEngine: AudioClip,
// AudioSource, Animator, AnimationClip, AnimationEvent, RuntimeAnimatorController, Renderer, SpriteRenderer,
// SkinnedMeshRenderer, MeshFilter, Mesh, Material, Shader, Sprite, Texture, Texture2D, ScriptableObject, WWW;
// UnityEngine.Analytics); a plain replacement so the game's scripts run. Nothing is drawn or heard: each keeps the
// state its callers read (a clip plays for its length, an animation state fires its events by name on time).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A sound of a given length (host: AudioClip.Create).</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays a clip: isPlaying from Play (or PlayDelayed) until the clip's length has passed, while looping,
    /// or until Stop or the object is deactivated.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [NonSerialized] private bool playing;
        [NonSerialized] private double endsAt;

        public bool isPlaying
        {
            get
            {
                return isActiveAndEnabled && playing && clip != null && (loop || Time.unscaledValue < endsAt);
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled) return;
            playing = true;
            endsAt = Time.unscaledValue + delay + (clip == null ? 0f : clip.length);
        }

        public void Stop() { playing = false; }

        internal override void refreshState()
        {
            if (!isActiveAndEnabled) Stop();
        }
    }

    /// <summary>Unity's animation event: at time, calls functionName on the animated object's scripts.</summary>
    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    /// <summary>An animation of a given length with events (host: set length, isLooping, events).</summary>
    public sealed class AnimationClip : Object
    {
        public float length;
        public bool isLooping;
        public AnimationEvent[] events = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt) { events = events.Concat(new[] { evt }).ToArray(); }
    }

    /// <summary>The states an Animator can play: one per clip, named after it (host: set animationClips and,
    /// optionally, the defaultState played when the Animator starts).</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        public string defaultState;
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public float length { get; internal set; }
        public int shortNameHash { get { return Animator.StringToHash(name); } }
    }

    /// <summary>
    /// Plays one state (clip) at a time on layer 0, advancing by game time times speed after the coroutines, and fires
    /// its events. Disabling or deactivating it drops the state; enabling starts the default state, if any.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        public float speed = 1f;
        [SerializeField] private RuntimeAnimatorController controller;
        [NonSerialized] private AnimationClip current;
        [NonSerialized] private float clipTime;
        [NonSerialized] private bool fresh;
        [NonSerialized] private bool wasOn;

        internal override void attach(GameObject go)
        {
            base.attach(go);
            Engine.animators.Add(this);
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                Rebind();
            }
        }

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name ?? "") hash = unchecked(hash * 31 + c);
            return hash;
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        /// <summary>Without a normalized time, a state that is still running keeps running; otherwise it starts over.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            refreshState();
            AnimationClip clip = controller == null ? null : controller.animationClips.FirstOrDefault(c => c != null && c.name == stateName);
            if (clip == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName + " on " + name);
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (clip == current && (clip.isLooping || clipTime < clip.length)) return;
                normalizedTime = 0f;
            }
            current = clip;
            clipTime = normalizedTime * clip.length;
            fresh = true;
        }

        public void Rebind()
        {
            current = null;
            if (isActiveAndEnabled && controller != null && controller.defaultState != null) Play(controller.defaultState, 0, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            refreshState();
            if (current == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo { name = current.name, length = current.length };
        }

        internal override void refreshState()
        {
            bool on = isActiveAndEnabled;
            if (on == wasOn) return;
            wasOn = on;
            Rebind();
        }

        internal void tick()
        {
            refreshState();
            if (!isActiveAndEnabled || current == null) return;
            AnimationClip clip = current;
            float from = clipTime, to = clipTime + Time.deltaTime * speed;
            if (!clip.isLooping) to = Math.Min(to, clip.length);
            clipTime = to;
            bool first = fresh;
            fresh = false;
            List<float> times = new List<float>();
            List<AnimationEvent> due = new List<AnimationEvent>();
            foreach (AnimationEvent e in clip.events)
            {
                int cycles = clip.isLooping && clip.length > 0f ? (int)Math.Floor(to / clip.length) : 0;
                for (int k = 0; k <= cycles; k++)
                {
                    float at = e.time + k * clip.length;
                    if ((first ? at >= from : at > from) && at <= to)
                    {
                        times.Add(at);
                        due.Add(e);
                    }
                }
            }
            foreach (AnimationEvent e in due.Zip(times, (e, t) => new { e, t }).OrderBy(x => x.t).Select(x => x.e))
            {
                if (current != clip || !isActiveAndEnabled) break;
                if (!Engine.sendMessage(gameObject, e.functionName, e))
                    Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver!");
            }
        }
    }

    public class Renderer : Behaviour
    {
        [SerializeField] private Material[] materials = new Material[0];
        [NonSerialized] private Material instance;

        public Material[] sharedMaterials
        {
            get { return (Material[])materials.Clone(); }
            set { materials = (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set
            {
                if (materials.Length == 0) materials = new Material[1];
                materials[0] = value;
            }
        }

        /// <summary>This renderer's own copy of its first material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (instance == null || sharedMaterial != instance)
                {
                    instance = sharedMaterial == null ? new Material(Shader.Find("Standard")) : new Material(sharedMaterial);
                    instance.name = (sharedMaterial == null ? "Default-Material" : sharedMaterial.name) + " (Instance)";
                    sharedMaterial = instance;
                }
                return instance;
            }
            set { sharedMaterial = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>A deformable mesh renderer: blend shape weights by index, within the mesh's blend shape count.</summary>
    public sealed class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        [SerializeField] private float[] weights = new float[0];

        public void SetBlendShapeWeight(int index, float value)
        {
            if (sharedMesh == null || index < 0 || index >= sharedMesh.blendShapeCount)
            {
                Debug.LogError("SetBlendShapeWeight: index " + index + " out of bounds on " + name);
                return;
            }
            if (weights.Length < sharedMesh.blendShapeCount) Array.Resize(ref weights, sharedMesh.blendShapeCount);
            weights[index] = value;
        }

        public float GetBlendShapeWeight(int index) { return index >= 0 && index < weights.Length ? weights[index] : 0f; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    /// <summary>A mesh asset: only its name and blend shape names are kept.</summary>
    public sealed class Mesh : Object
    {
        [SerializeField] private List<string> blendShapes = new List<string>();

        public int blendShapeCount { get { return blendShapes.Count; } }
        public string GetBlendShapeName(int shapeIndex) { return blendShapes[shapeIndex]; }

        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!blendShapes.Contains(shapeName)) blendShapes.Add(shapeName);
        }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    /// <summary>A material: its shader and colours by property name ("_Color" is color).</summary>
    public sealed class Material : Object
    {
        [NonSerialized] private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, Color> pair in source.colors) colors[pair.Key] = pair.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : new Color(0, 0, 0, 0);
        }

        internal override Object cloneAsset() { return new Material(this) { name = name + "(Clone)" }; }

        /// <summary>The name and each colour set on it (for the host's look).</summary>
        public override string ToString() { return name + " " + string.Join(", ", colors.Select(p => p.Key + " " + p.Value)); }
    }

    public class Texture : Object
    {
    }

    /// <summary>An image: only its name is kept.</summary>
    public sealed class Texture2D : Texture
    {
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Engine.newInstance(type); }
    }

    /// <summary>A web download: a real HTTP GET whose reply is handed over on the frame loop (Engine.Await).</summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private string failure;

        public WWW(string url)
        {
            this.url = url;
            Task task = fetch();
            Engine.Await(task, () => isDone = true);
        }

        private async Task fetch()
        {
            try
            {
                // This machine has no outside network: only loopback addresses are fetched.
                if (!new Uri(url).IsLoopback) throw new HttpRequestException("Not reachable from here: " + url);
                using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get { return isDone ? failure : null; } }
        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>A new texture named after the download's address.</summary>
        public Texture2D texture { get { return new Texture2D { name = url }; } }

        public void Dispose() { }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    /// <summary>Custom analytics events are printed; SentEvents lists their names.</summary>
    public static class Analytics
    {
        public static readonly List<string> SentEvents = new List<string>();

        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}";
            SentEvents.Add(customEventName);
            Console.WriteLine("Analytics.CustomEvent: " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }
}
