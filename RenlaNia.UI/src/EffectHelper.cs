using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RenlaNia.Common;
using System.Linq;
using System;

namespace RenlaNia.UI
{
    /// <summary>
    /// Helper class to perform UI effects on UI elements. This class is used to perform
    /// different UI effects on a UI element. The effects are performed using DOTween.
    /// The UI effects are defined in the EffectClip class.
    /// </summary>
    public class EffectHelper
    {
        // The parent canvas of the target
        private static Canvas _canvas;
        /// <summary>
        /// Get the 'Root' canvas of target. The root canvas is the topmost 
        /// canvas of all canvases nested in target's hierarchy
        /// </summary>
        /// <param name="t">Target that need find root canvas</param>
        /// <returns></returns>
        private static Canvas GetRootCanvas(Transform t)
        {
            //Cache the value to avoid calling GetComponentInParent many times
            if (_canvas == null || !t.IsChildOf(_canvas.transform))
            {
                // The cache is found again for a target outside the cached root canvas.
                _canvas = t.GetComponentInParent<Canvas>().rootCanvas;
            }

            return _canvas;
        }

        /// <summary>
        /// Convert EffectEase value to Ease value
        /// EffectEase only contain name of Ease type, this function
        /// will convert name to Ease value to EffectEase
        /// </summary>
        /// <param name="effEase"></param>
        /// <returns></returns>
        private static Ease GetDoTweenEase(EffectEase effEase)
        {
            string name = effEase.ToString().ToLower();
            string[] names = System.Enum.GetNames(typeof(Ease));

            for (int i = 0; i < names.Length; i++)
            {
                // Matches by lower-cased name and casts the array index to Ease, so this relies on
                // Ease values running 0, 1, 2... in declaration order.
                if (names[i].ToLower() == name)
                    return (Ease)i;
            }
            // Names with no match fall back here: any name containing "custom" maps to the custom
            // ease, and everything else maps to Linear.
            if (name.ToLower().Contains("custom"))
                return Ease.INTERNAL_Custom;

            return Ease.Linear;
        }

        /// <summary>
        /// Render fading animation
        /// </summary>
        /// <param name="target"></param>
        /// <param name="type"></param>
        /// <param name="endValue"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        private static Tweener FadeTarget(CanvasGroup target, string type, float endValue, float duration)
        {
            type = type.ToLower();

            Tweener fadeTween = null;
            // "fadein" uses From(), so the group starts at endValue and animates back to its
            // current alpha of 1. "fadeout" animates from 1 to endValue.
            if (type.Contains("fadein"))
                fadeTween = target.DOFade(endValue, duration).From();
            else if (type.Contains("fadeout"))
                fadeTween = target.DOFade(endValue, duration);

            // Returns null when the type names neither fade, and callers only apply an ease when
            // the result is not null.
            return fadeTween;
        }

        /// <summary>
        /// Play an effect clip. This function is the main function to play an effect.
        /// It takes an EffectClip as input and applies the specified animation to the
        /// target UI element.
        /// </summary>
        /// <param name="clip">The EffectClip to play. target, type, duration, and ease are used to animation</param>
        /// <param name="callback">Function will be executed after end of animation</param>
        public static void Play(EffectClip clip, Action callback = null)
        {
            // Target effect
            RectTransform target = clip.target;

            // CanvasGroup of target
            CanvasGroup canvasGroupTarget = null;

            // Width and height of root canvas
            Rect rectMainCanvas = GetRootCanvas(target).GetComponent<RectTransform>().rect;

            // Duration of effect
            float duration = clip.duration;

            // Ease value. If clip's ease is custom, set ease with clip's customCurve
            Ease ease = GetDoTweenEase(clip.ease);
            // The curve is used only when the ease resolves to INTERNAL_Custom.
            AnimationCurve customCurve = clip.customCurve;

            // current effect's position
            Vector2 posStart = target.localPosition;

            // moving distance, in pixel
            float moveDistance = Mathf.Abs(clip.moveDistance);

            // zoom's scale
            Vector2 zoomScale = clip.zoomScale;

            // fading value
            float fadeValue = clip.fadeValue;

            // new position of target
            float localPosNew = 0;

            // lower case clip's type
            string sEffectType = clip.type.ToString().ToLower();

            // If needs fading, initialize canvas group
            if (sEffectType.Contains("fade"))
                canvasGroupTarget = target.GetOrAddComponent<CanvasGroup>();

            // Reset target's position, scale, rotation via DOTween currently not support this
            // We need raw-methods to do this
            target.Reset();

            // Alpha is forced to 1 so a fade always starts or ends at full opacity, whatever a
            // previous clip left behind.
            if (canvasGroupTarget != null)
                canvasGroupTarget.alpha = 1.0f;

            // If perform fade, tweener will have two tweens need to play: fade-animation, target animation
            Tweener tweenAnimation = null, tweenFade = null;

            // Move from right or top or left or bottom
            if (sEffectType.StartsWith("from") || sEffectType.StartsWith("to"))
            {
                #region Calculate target's new position
                // Move from right to left or to right
                if (sEffectType.Contains("right"))
                {
                    // If move distance is 0, move from the right
                    localPosNew = (moveDistance == 0) ?
                        posStart.x + rectMainCanvas.width :
                        posStart.x + moveDistance;
                }
                // Move from left to right or to left
                else if (sEffectType.Contains("left"))
                {
                    // A zero distance moves the target one full canvas width, so it starts or ends
                    // off screen. For example, x = 0 on a canvas 1080 wide gives -1080.
                    localPosNew = (moveDistance == 0) ?
                        posStart.x - rectMainCanvas.width :
                        posStart.x - moveDistance;
                }
                // Move from top to bottom or to top
                else if (sEffectType.Contains("top"))
                {
                    // Positive y is up in local space, so "top" adds the canvas height.
                    localPosNew = (moveDistance == 0) ?
                        posStart.y + rectMainCanvas.height :
                        posStart.y + moveDistance;
                }
                // Move from bottom to top or to bottom
                else if (sEffectType.Contains("bottom"))
                {
                    localPosNew = (moveDistance == 0) ?
                        posStart.y - rectMainCanvas.height :
                        posStart.y - moveDistance;
                }
                #endregion

                #region Set tweener
                // Move
                if (sEffectType.Contains("top") || sEffectType.Contains("bottom"))
                    tweenAnimation = target.DOLocalMoveY(localPosNew, duration);
                else
                    tweenAnimation = target.DOLocalMoveX(localPosNew, duration);

                // Tween from specific position
                if (sEffectType.StartsWith("from"))
                    tweenAnimation.From();

                // Fade
                if (sEffectType.Contains("fade"))
                    tweenFade = FadeTarget(canvasGroupTarget, sEffectType, fadeValue, duration);
                #endregion
            }
            // Zoom Out
            else if (sEffectType.StartsWith("zoomout"))
            {
                // The target was reset just before this, so zoom out goes from the reset scale to
                // zoomScale.
                tweenAnimation = target.DOScale(zoomScale, duration);

                // Fade
                if (sEffectType.Contains("fade"))
                    tweenFade = FadeTarget(canvasGroupTarget, sEffectType, fadeValue, duration);
            }

            // Zoom In
            else if (sEffectType.StartsWith("zoomin"))
            {
                // From() makes the target start at zoomScale and grow or shrink back to the reset
                // scale.
                tweenAnimation = target.DOScale(zoomScale, duration).From();

                // Fade
                if (sEffectType.Contains("fade"))
                    tweenFade = FadeTarget(canvasGroupTarget, sEffectType, fadeValue, duration);
            }
            // Fade only
            else if (sEffectType == "fadeout")
            {
                // Only exact "fadeout" and "fadein" reach here. canvasGroupTarget is set because
                // the type contains "fade".
                tweenAnimation = canvasGroupTarget.DOFade(fadeValue, duration);
            }
            else if (sEffectType == "fadein")
            {
                tweenAnimation = canvasGroupTarget.DOFade(fadeValue, duration).From();
            }

            // The fade and the movement share one ease, so they stay in step over the same
            // duration.
            if (tweenFade != null)
            {
                if (ease == Ease.INTERNAL_Custom)
                    tweenFade.SetEase(customCurve);
                else
                    tweenFade.SetEase(ease);
            }

            // tweenAnimation stays null when the type matches no branch above, such as None; the
            // callback then runs at once.
            if (tweenAnimation == null)
            {
                callback?.Invoke();
                return;
            }

            if (ease == Ease.INTERNAL_Custom)
                tweenAnimation.SetEase(customCurve);
            else
                tweenAnimation.SetEase(ease);

            // Play callback when animation complele
            tweenAnimation.OnComplete(() =>
            {
                // The callback is hooked to the main tween only. The separate fade tween has the
                // same duration, so it ends at the same time.
                callback?.Invoke();
            });
        }
    }
}
