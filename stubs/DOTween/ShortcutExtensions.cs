// Stand-in for DOTween's Transform shortcuts (DG.Tweening): DOScale, DOMove*, DOLocalMove* and
// DOLocalRotate, each tweening from the value the Transform has when the tween starts.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localScale, value => target.localScale = value, endValue);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.position.z, z => target.position = new Vector3(target.position.x, target.position.y, z), endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localPosition, value => target.localPosition = value, endValue);
        }

        /// <summary>
        /// Tweens the local Euler angles component-wise from the start's to endValue, as given (so
        /// 1080 turns three times). Both modes take that path; Fast does not look for a shorter one.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // Unlike DOTween, where mode defaults to RotateMode.Fast, this stub has no default, so
            // every call must pass a mode.
            return To(target, duration, () => target.localEulerAngles, value => target.localEulerAngles = value, endValue);
        }

        private static Tweener To(Transform target, float duration, Func<float> getter, Action<float> setter, float endValue)
        {
            return new Tweener(target, duration, () =>
            {
                var start = getter();
                return t => setter(t == 1 ? endValue : start + (endValue - start) * t);
            });
        }

        private static Tweener To(Transform target, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue)
        {
            return new Tweener(target, duration, () =>
            {
                var start = getter();
                return t => setter(t == 1 ? endValue : Vector3.LerpUnclamped(start, endValue, t));
            });
        }
    }
}
