// Stands in for DOTween (DG.Tweening): tweens that run over the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only four of DOTween's ease types exist in this stub, and Evaluate treats any other value as
    /// OutQuad. OutQuad is the default ease here, as in DOTween.
    /// </summary>
    public enum Ease { Linear, OutQuad, InBack, OutBack }

    public enum LoopType { Restart, Yoyo }

    public delegate void TweenCallback();

    /// <summary>
    /// A running tween. Its start value is read when it starts (after its delay); each loop eases
    /// from start to end (a Yoyo loop back again), and the last loop ends exactly on its end value.
    /// </summary>
    public class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative;
        internal TweenCallback onComplete;
        internal bool active = true;

        float delayElapsed;
        float position;
        int completedLoops;
        bool started;
        Vector3 startValue;
        Vector3 endValue;
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;

        internal Tween(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        /// <summary>From: the current value becomes the end, the given value the start, applied at once.</summary>
        internal void SetFrom()
        {
            Vector3 current = getter();
            startValue = isRelative ? current + endValue : endValue;
            endValue = current;
            started = true;
            setter(startValue);
        }

        internal void Update(float dt)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                active = false;
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            if (!started)
            {
                started = true;
                startValue = getter();
                if (isRelative) endValue = startValue + endValue;
            }
            if (duration <= 0f)
            {
                Complete();
                return;
            }
            position += dt;
            while (position >= duration)
            {
                position -= duration;
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Complete();
                    return;
                }
            }
            Apply(position / duration, completedLoops);
        }

        void Apply(float t, int loopIndex)
        {
            bool backwards = loopType == LoopType.Yoyo && loopIndex % 2 == 1;
            float e = Evaluate(backwards ? 1f - t : t);
            setter(startValue + (endValue - startValue) * e);
        }

        /// <summary>Sets the value the last loop ends on, stops the tween and calls OnComplete.</summary>
        internal void Complete()
        {
            if (!active) return;
            if (!started)
            {
                started = true;
                startValue = getter();
                if (isRelative) endValue = startValue + endValue;
            }
            // A tween with endless loops (loops -1) is completed here as if it had one loop: it is
            // set to its end value, stopped, and its OnComplete is called. DOTween leaves a tween
            // with infinite loops as it is when asked to complete it.
            int last = loops < 0 ? 0 : Math.Max(loops, 1) - 1;
            setter(loopType == LoopType.Yoyo && last % 2 == 1 ? startValue : endValue);
            active = false;
            onComplete?.Invoke();
        }

        float Evaluate(float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                default: return -t * (t - 2f);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
            : base(target, getter, setter, endValue, duration) { }
    }

    public static class DOTween
    {
        static List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        internal static Tweener Add(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            var t = new Tweener(target, getter, setter, endValue, duration);
            tweens.Add(t);
            return t;
        }

        /// <summary>Kills every tween on the target; with complete, each first jumps to its end and calls OnComplete.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                // In this stub only a tween's target is compared with targetOrId, since tweens
                // here have no ids. DOTween also kills tweens whose id, set with SetId, equals it.
                if (!t.active || !Equals(t.target, targetOrId)) continue;
                if (complete) t.Complete();
                t.active = false;
                n++;
            }
            tweens.RemoveAll(t => !t.active);
            return n;
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.active) t.Update(dt);
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    /// <summary>The hidden runner that steps the tweens each frame.</summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(target, () => new Vector3(target.position.y, 0f, 0f),
                v => { Vector3 p = target.position; p.y = v.x; target.position = p; },
                new Vector3(endValue, 0f, 0f), duration);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(target, () => new Vector3(target.position.z, 0f, 0f),
                v => { Vector3 p = target.position; p.z = v.x; target.position = p; },
                new Vector3(endValue, 0f, 0f), duration);
        }

        /// <summary>Fades the alpha of an Image or a TMPro text (both are Graphics).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Add(target, () => new Vector3(target.color.a, 0f, 0f),
                v => { Color c = target.color; c.a = v.x; target.color = c; },
                new Vector3(endValue, 0f, 0f), duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        /// <summary>loops -1 repeats forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.isRelative = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Tweener From(this Tweener t) { t.SetFrom(); return t; }
    }
}
