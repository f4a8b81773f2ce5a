// Stand-in for the Unity engine's input and picking (UnityEngine: Input, Touch, Camera, Physics, RaycastHit,
// LayerMask); a plain replacement so the game's scripts run. There is no geometry: the host says which object the
// pointer is over, and Physics.Raycast hits that object.
//
// Host hooks (not Unity API):
//   Input.HostPress(GameObject target)   the left button goes down over target in the next frame (GetMouseButtonDown,
//                                        GetMouseButton, Raycast hits target) and up in the frame after, which first
//                                        delivers a click to target's IPointerClickHandler (a Button fires onClick).
//   Input.HostTouch(TouchPhase phase, Vector2 position, GameObject target = null)
//                                        the one touch for the next frame; Began puts the (simulated) mouse button
//                                        down over target, Ended/Canceled lets it go. A Began/Moved touch stays,
//                                        Stationary, in later frames until the next call.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Mouse button 0 and one touch, driven by the host.</summary>
    public static class Input
    {
        private static int downFrame = -1;
        private static int upFrame = -1;
        private static int touchFrame = -1;
        private static bool touchOn;
        private static Touch touch;
        private static GameObject clickTarget;
        internal static GameObject pointerTarget;

        public static Vector3 mousePosition { get; private set; }

        public static void HostPress(GameObject target)
        {
            pointerTarget = target;
            clickTarget = target;
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            downFrame = Time.frameCount + 1;
            upFrame = Time.frameCount + 2;
        }

        public static void HostTouch(TouchPhase phase, Vector2 position, GameObject target = null)
        {
            touch = new Touch { position = position, phase = phase };
            touchOn = true;
            touchFrame = Time.frameCount + 1;
            mousePosition = position;
            if (phase == TouchPhase.Began)
            {
                pointerTarget = target;
                clickTarget = null;
                downFrame = touchFrame;
                upFrame = int.MaxValue;
            }
            else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
            {
                upFrame = touchFrame;
            }
        }

        public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == downFrame; }
        public static bool GetMouseButton(int button) { return button == 0 && Time.frameCount >= downFrame && Time.frameCount < upFrame; }

        public static int touchCount { get { return touchOn ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !touchOn) throw new ArgumentException("Index out of bounds.");
            return touch;
        }

        /// <summary>At the start of the frame the button goes up, the pressed object gets its click.</summary>
        internal static void beginFrame()
        {
            if (Time.frameCount != upFrame || clickTarget == null) return;
            GameObject target = clickTarget;
            clickTarget = null;
            for (Transform t = target.transform; t != null && target.activeInHierarchy; t = t.parent)
            {
                IPointerClickHandler[] handlers = t.GetComponents<IPointerClickHandler>()
                    .Where(h => !(h is Behaviour) || ((Behaviour)h).isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                PointerEventData data = new PointerEventData { position = mousePosition, pointerPress = t.gameObject };
                foreach (IPointerClickHandler h in handlers)
                {
                    try
                    {
                        h.OnPointerClick(data);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                return;
            }
        }

        /// <summary>After the frame a touch that moved stays still; an ended one is gone.</summary>
        internal static void endFrame()
        {
            if (!touchOn || Time.frameCount != touchFrame) return;
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) touchOn = false;
            else touch = new Touch { position = touch.position, phase = TouchPhase.Stationary };
        }
    }

    /// <summary>A camera; Camera.main is the enabled one on an active object tagged "MainCamera".</summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * h * aspect, (2f * position.y / Screen.height - 1f) * h, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    /// <summary>A ray hits the object the host's pointer is over, when it is an active 3D object not on the Ignore Raycast
    /// layer (UI objects are not hit).</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            GameObject target = Input.pointerTarget;
            if (target == null || !target.activeInHierarchy || target.transform is RectTransform || (DefaultRaycastLayers & (1 << target.layer)) == 0)
                return false;
            hitInfo = new RaycastHit { transform = target.transform };
            return true;
        }
    }

    /// <summary>Layers by name: Unity's built-in ones plus the game's "Case" (8) and "DealButton" (9).</summary>
    public static class LayerMask
    {
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Case", "DealButton"
        };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }
    }
}
