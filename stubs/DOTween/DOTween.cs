// Stand-in for DOTween's core (DG.Tweening): tweens run by DOTween.ManualUpdate over simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core { internal class CoreNamespace { } }
namespace DG.Tweening.Plugins.Options { internal class OptionsNamespace { } }
namespace DG.Tweening.Plugins.Core.PathCore { internal class PathCoreNamespace { } }

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InBack, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { LocalAxisAdd }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool started, killed;
        internal TweenCallback onComplete, onStepComplete;

        internal abstract void Startup();
        internal abstract void Apply(float eased);

        // Sets the target for time t (0..1) inside the given loop.
        void Goto(float t, int loop)
        {
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            float e = Eval(ease, back ? 1f - t : t);
            Apply(loopType == LoopType.Incremental ? loop + e : e);
        }

        internal void Update(float dt)
        {
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return;
                }
                dt = -delay;
                delay = 0f;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            position += dt;
            while (true)
            {
                if (duration > 0f && position < duration)
                {
                    Goto(position / duration, completedLoops);
                    return;
                }
                Goto(1f, completedLoops);
                completedLoops++;
                position = duration > 0f ? position - duration : 0f;
                onStepComplete?.Invoke();
                if (killed)
                {
                    return;
                }
                if ((loops >= 0 && completedLoops >= loops) || (duration <= 0f && loops < 0))
                {
                    killed = true;
                    onComplete?.Invoke();
                    return;
                }
            }
        }

        internal static float Eval(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t * (2f - t); // OutQuad, DOTween's default
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal virtual void SetFrom()
        {
        }
    }

    // A tween over any value: read once at start, written every step through the lerp.
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        T start, end;
        bool isFrom;

        internal TweenerCore(UnityEngine.Object target, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T end, float duration)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.lerp = lerp;
            this.end = end;
            this.duration = duration;
            DOTween.tweens.Add(this);
        }

        internal override void Startup()
        {
            if (!isFrom)
            {
                start = get();
            }
        }

        internal override void Apply(float eased) => set(lerp(start, end, eased));

        internal override void SetFrom()
        {
            isFrom = true;
            start = end;
            end = get();
            set(start);
        }
    }

    // Shake around the start position, returning to it at the end.
    internal sealed class ShakeTweener : Tweener
    {
        readonly Transform tr;
        readonly float strength, randomness;
        readonly int vibrato;
        readonly bool fadeOut;
        Vector3 origin;
        Vector3[] points;

        internal ShakeTweener(Transform tr, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            target = this.tr = tr;
            this.duration = duration;
            this.strength = strength;
            this.vibrato = vibrato;
            this.randomness = randomness;
            this.fadeOut = fadeOut;
            ease = Ease.Linear;
            DOTween.tweens.Add(this);
        }

        internal override void Startup()
        {
            origin = tr.localPosition;
            int n = Math.Max(2, (int)(vibrato * duration));
            points = new Vector3[n + 1];
            float angle = (float)(DOTween.random.NextDouble() * 360.0);
            for (int i = 1; i < n; i++)
            {
                float len = fadeOut ? strength * (n - i) / n : strength;
                double rad = angle * Math.PI / 180.0;
                points[i] = new Vector3((float)Math.Cos(rad) * len, (float)Math.Sin(rad) * len, 0f);
                angle += 180f + (float)((DOTween.random.NextDouble() * 2.0 - 1.0) * randomness);
            }
        }

        internal override void Apply(float eased)
        {
            float f = Math.Clamp(eased, 0f, 1f) * (points.Length - 1);
            int i = Math.Min((int)f, points.Length - 2);
            tr.localPosition = origin + Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
        }

    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        internal static readonly System.Random random = new System.Random();

        static DOTween()
        {
            PlayerLoop.OnReset += () => tweens.Clear();
        }

        // Called once per frame by the player loop: advances every live tween.
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed)
                {
                    continue;
                }
                if (t.target == null)
                {
                    t.killed = true;
                    continue;
                }
                // Every tween gets scaled deltaTime: unscaledDeltaTime is ignored and there is no
                // global timeScale, while DOTween can run a tween on unscaled time and multiplies
                // by DOTween.timeScale.
                t.Update(deltaTime);
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static int Kill(object target)
        {
            int n = 0;
            foreach (Tween t in tweens)
            {
                // Matches on target only and never completes the tween first, while DOTween's Kill
                // can complete a tween before killing it when asked.
                if (!t.killed && ReferenceEquals(t.target, target))
                {
                    n++;
                    t.killed = true;
                }
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            // A delay set on a running tween pauses it here, while DOTween ignores SetDelay once a
            // tween has started.
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            // Count and type change even on a running tween, while DOTween ignores SetLoops once a
            // tween has started.
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        public static Tweener From(this Tweener t)
        {
            t.SetFrom();
            return t;
        }
    }
}
