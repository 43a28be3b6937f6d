// Stand-in for DOTween (DG.Tweening): tweens that really run over frames on Time.deltaTime, with a
// delay, an ease and OnComplete, driven by the Update of a hidden "[DOTween]" object. Only what the
// project calls is here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InCubic,
        OutCubic,
        OutBack,
        InOutBack,
        OutCirc,
        OutExpo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public class Tween
    {
        private readonly UnityEngine.Object target;
        private readonly float duration;
        private readonly Func<Action<float>> begin;
        private Action<float> apply;
        private bool started;
        private float elapsed;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        /// <summary>
        /// begin runs when the delay is over: it reads the start value and returns what sets the
        /// value for an eased progress (exactly 1 at the end). A null target never drops the tween.
        /// </summary>
        internal Tween(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            TweenRunner.Add(this);
        }

        /// <summary>
        /// Advances by one frame's time; true when the tween is over or its target is gone.
        /// </summary>
        internal bool Advance(float deltaTime)
        {
            if (!ReferenceEquals(target, null) && target == null)
            {
                return true;
            }

            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return false;
            }

            if (!started)
            {
                started = true;
                apply = begin?.Invoke();
            }

            var progress = duration > 0 ? Mathf.Clamp01((elapsed - delay) / duration) : 1;
            apply?.Invoke(progress < 1 ? Evaluate(ease, progress) : 1);
            if (progress < 1)
            {
                return false;
            }

            onComplete?.Invoke();
            return true;
        }

        private static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            const float inOutBack = back * 1.525f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return 1 + (t - 1) * (t - 1) * (t - 1);
                case Ease.OutBack:
                    return 1 + (t - 1) * (t - 1) * ((back + 1) * (t - 1) + back);
                case Ease.InOutBack:
                    var u = 2 * t;
                    return u < 1
                        ? u * u * ((inOutBack + 1) * u - inOutBack) / 2
                        : ((u - 2) * (u - 2) * ((inOutBack + 1) * (u - 2) + inOutBack) + 2) / 2;
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutExpo:
                    return 1 - (float)Math.Pow(2, -10 * t);
                default:
                    return t * (2 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin) : base(target, duration, begin)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// Calls back after delay seconds; the wait is the tween's own duration.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            return new Tween(null, delay, null).OnComplete(callback);
        }
    }

    /// <summary>
    /// Lives on the hidden "[DOTween]" object, made when a tween is made and it is missing; its
    /// Update advances every tween, and destroying it drops them all.
    /// </summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static TweenRunner instance;

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                instance = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }

            Tweens.Add(tween);
        }

        private void Update()
        {
            // A copy, since OnComplete may make new tweens; those start on the next frame.
            foreach (var tween in Tweens.ToArray())
            {
                if (tween.Advance(Time.deltaTime))
                {
                    Tweens.Remove(tween);
                }
            }
        }

        private void OnDestroy()
        {
            Tweens.Clear();
        }
    }
}
