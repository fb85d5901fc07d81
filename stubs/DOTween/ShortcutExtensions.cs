// Stand-in for DOTween's shortcut extensions (DO… on Transform, RectTransform, Image, Text, SpriteRenderer, CanvasGroup).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly Func<float, float, float, float> LerpF = (a, b, t) => a + (b - a) * t;
        static readonly Func<Vector3, Vector3, float, Vector3> LerpV = Vector3.LerpUnclamped;

        static Tweener F(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return new TweenerCore<float>(target, get, set, LerpF, end, duration);
        }

        static Tweener V(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return new TweenerCore<Vector3>(target, get, set, LerpV, end, duration);
        }

        static Color Alpha(Color c, float a)
        {
            c.a = a;
            return c;
        }

        /// <summary>
        /// The complete flag is ignored here, so tweens are always killed where they stand; in
        /// DOTween, passing true first jumps them to their end values.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);

        public static Tweener DOFade(this Image target, float endValue, float duration)
            => F(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this Text target, float endValue, float duration)
            => F(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => F(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => F(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => F(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => V(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => F(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => V(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => V(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
            => F(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => F(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
            => F(target, () => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => F(target, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);

        // LocalAxisAdd adds endValue (degrees) to the start angles.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // RotateMode is ignored: every mode adds endValue to the starting local Euler angles,
            // whereas DOTween's Fast and FastBeyond360 rotate toward endValue as a target.
            Vector3 origin = Vector3.zero;
            return V(target, () => { origin = target.localEulerAngles; return Vector3.zero; }, v => target.localEulerAngles = origin + v, endValue, duration);
        }

        /// <summary>
        /// snapping is accepted but never passed on, so positions are never rounded to whole
        /// values, as DOTween does when it is true.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => new ShakeTweener(target, duration, strength, vibrato, randomness, fadeOut);
    }
}
