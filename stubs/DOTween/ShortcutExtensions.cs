// Stand-in for the DOTween tween library: the extension methods that start tweens on engine
// objects and set them up.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Start(target, new[] { target.alpha }, new[] { endValue }, duration, false,
                v => target.alpha = v[0]);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Start(target, new[] { target.color.a }, new[] { endValue }, duration, false, v =>
            {
                Color color = target.color;
                color.a = v[0];
                target.color = color;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 scale = target.localScale;
            return Start(target, new[] { scale.x, scale.y, scale.z }, new[] { endValue.x, endValue.y, endValue.z },
                duration, false, v => target.localScale = new Vector3(v[0], v[1], v[2]));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Start(target, new[] { target.localPosition.x }, new[] { endValue }, duration, snapping, v =>
            {
                Vector3 position = target.localPosition;
                position.x = v[0];
                target.localPosition = position;
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Start(target, new[] { target.localPosition.y }, new[] { endValue }, duration, snapping, v =>
            {
                Vector3 position = target.localPosition;
                position.y = v[0];
                target.localPosition = position;
            });
        }

        /// <summary>
        /// The target takes the given end value at once and the tween runs back to the value it had.
        /// </summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t.Reverse();
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tweener
        {
            t.ease = Ease.INTERNAL_Custom;
            t.customCurve = animCurve;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tweener
        {
            t.onComplete = action;
            return t;
        }

        static Tweener Start(Object target, float[] start, float[] end, float duration, bool snapping, System.Action<float[]> write)
        {
            var tween = new Tweener(target, start, end, duration, snapping, write);
            DOTween.Add(tween);
            return tween;
        }
    }
}
