// Stand-in for DOTween (DG.Tweening); a plain replacement so the game's scripts run. Tweens move their targets over
// game time, once a frame from Engine.Updated: the start value is read when the tween starts (after its delay), the
// eased value is written each frame, the end value exactly at the end, then OnComplete runs. A tween whose target
// object is destroyed is dropped, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        /// <summary>
        /// Only four of DOTween's ease types exist in this stub. DOTween defines many more, such as
        /// InOutBack, OutElastic and OutBounce, so code that uses them will not compile against it.
        /// </summary>
        Linear, OutQuad, InOutQuad, OutBack
    }

    public enum RotateMode
    {
        /// <summary>
        /// RotateMode.Fast is the only mode in this stub. DOTween also has FastBeyond360,
        /// WorldAxisAdd and LocalAxisAdd.
        /// </summary>
        Fast
    }

    /// <summary>Runs the active tweens each frame.</summary>
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        internal static void add(Tween tween)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.Updated += update;
            }
            tweens.Add(tween);
        }

        private static void update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                try
                {
                    if (t.active) t.update(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Kills the tweens of a target; with complete, they first jump to their end.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            // Only tweens whose target equals the argument are killed here. DOTween also kills
            // tweens whose id, given with SetId, matches, and this stub has no ids.
            Tween[] found = tweens.Where(t => Equals(t.target, targetOrId)).ToArray();
            foreach (Tween t in found) t.Kill(complete);
            return found.Length;
        }

    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true;
        private float elapsed;
        private bool started;

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete)
            {
                if (!started) startup();
                finish();
            }
            else
            {
                active = false;
                DOTween.tweens.Remove(this);
            }
        }

        internal void update(float dt)
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
            {
                Kill();
                return;
            }
            elapsed += dt;
            if (elapsed < delay) return;
            if (!started) startup();
            float t = elapsed - delay;
            if (t >= duration) finish();
            else apply(Easing.Evaluate(ease, t / duration));
        }

        private void finish()
        {
            active = false;
            DOTween.tweens.Remove(this);
            apply(1f);
            if (onComplete != null) onComplete();
        }

        private void startup()
        {
            started = true;
            begin();
        }

        internal abstract void begin();
        internal abstract void apply(float eased);
    }

    /// <summary>A tween of one value from a getter to an end value through a setter.</summary>
    public class Tweener : Tween
    {
        private readonly Action beginAction;
        private readonly Action<float> applyAction;

        internal Tweener(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            beginAction = begin;
            applyAction = apply;
            DOTween.add(this);
        }

        internal override void begin() { beginAction(); }
        internal override void apply(float eased) { applyAction(eased); }

        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, Func<T, T> end, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T), to = default(T);
            return new Tweener(target, duration, () => { from = getter(); to = end(from); }, e => setter(e >= 1f ? to : lerp(from, to, e)));
        }

        internal static Tweener Float(object target, Func<float> getter, Action<float> setter, float end, float duration)
        {
            return To(target, getter, setter, _ => end, duration, Mathf.LerpUnclamped);
        }

        internal static Tweener Vector(object target, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> end, float duration)
        {
            return To(target, getter, setter, end, duration, Vector3.LerpUnclamped);
        }

        internal static Tweener Color(object target, Func<Color> getter, Action<Color> setter, Func<Color, Color> end, float duration)
        {
            return To(target, getter, setter, end, duration, (a, b, t) =>
                new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
        }

        internal static Tweener Fade(object target, Func<Color> getter, Action<Color> setter, float alpha, float duration)
        {
            return Color(target, getter, setter, c => new Color(c.r, c.g, c.b, alpha), duration);
        }

        /// <summary>Euler angles lerped from the start to the end, each axis the short way round (RotateMode.Fast).</summary>
        internal static Tweener Rotation(Transform target, Func<Quaternion> getter, Action<Quaternion> setter, Vector3 end, float duration)
        {
            Vector3 from = Vector3.zero, to = end;
            return new Tweener(target, duration, () =>
            {
                from = getter().eulerAngles;
                to = from + new Vector3(Mathf.DeltaAngle(from.x, end.x), Mathf.DeltaAngle(from.y, end.y), Mathf.DeltaAngle(from.z, end.z));
            }, e => setter(Quaternion.Euler(e >= 1f ? end : Vector3.LerpUnclamped(from, to, e))));
        }
    }

    /// <summary>Setting methods that return the tween for chaining.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    /// <summary>The DO... shortcuts on engine components.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored in this stub, here and in DOMoveY, DOLocalMoveY and
        /// DOAnchorPosY. In DOTween, passing true snaps the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweener.Vector(target, () => target.position, v => target.position = v, _ => endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Vector(target, () => target.position, v => target.position = v, v => new Vector3(v.x, endValue, v.z), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Vector(target, () => target.localPosition, v => target.localPosition = v, v => new Vector3(v.x, endValue, v.z), duration);
        }

        /// <summary>
        /// The mode argument is ignored in this stub, here and in DOLocalRotate. Every rotation
        /// takes the short way round, as RotateMode.Fast does in DOTween.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Vector(target, () => target.localScale, v => target.localScale = v, _ => endValue, duration);
        }

        /// <summary>Shakes the scale by punch and back, vibrato times, each swing smaller by elasticity.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = Vector3.zero;
            Tweener t = new Tweener(target, duration, () => from = target.localScale, e =>
            {
                float swing = Mathf.Sin(e * Mathf.PI * (vibrato + 1)) * (1f - e * Mathf.Clamp01(elasticity));
                target.localScale = e >= 1f ? from : from + punch * swing;
            });
            return t.SetEase(Ease.Linear);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, v => new Vector3(v.x, endValue, 0), duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweener.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweener.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

    }

    /// <summary>Robert Penner's easing equations, as DOTween uses them (back overshoot 1.70158).</summary>
    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
                case Ease.OutBack: return (t - 1f) * (t - 1f) * ((s + 1f) * (t - 1f) + s) + 1f;
                default: return -t * (t - 2f);
            }
        }
    }
}
