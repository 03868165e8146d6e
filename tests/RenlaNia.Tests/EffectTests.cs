/*
 * Tests code-driven transitions. EffectHelper.Play moves, fades or scales a RectTransform as its
 * EffectClip says and calls back when done, and SimpleViewEffect maps enter and exit to preset
 * clips. The view sits under a root canvas whose size, 1080 by 1920 in the asserts, is the move
 * distance whenever a clip gives 0. Fade types leave a CanvasGroup on the target, which Play
 * returns for alpha checks, and every clip has finished within 0.35 s.
 */
using RenlaNia.UI;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class EffectTests : EngineTest
    {
        readonly RectTransform view;
        int calls;

        public EffectTests()
        {
            var root = UIObject("Canvas");
            root.AddComponent<Canvas>();
            view = (RectTransform)UIObject("View", root.transform).transform;
        }

        /// <summary>
        /// Builds a clip for the shared view from the given options; customCurve is set only when a
        /// curve is passed, so other clips keep EffectClip's own value.
        /// </summary>
        CanvasGroup Play(EffectType type, float distance = 0, float fade = 0, EffectEase ease = EffectEase.Linear, AnimationCurve curve = null)
        {
            var clip = new EffectClip { target = view, type = type, moveDistance = distance, fadeValue = fade, ease = ease };
            if (curve != null) clip.customCurve = curve;
            EffectHelper.Play(clip, () => calls++);
            // Returns the view's CanvasGroup, or null if no fade has added one yet.
            return view.GetComponent<CanvasGroup>();
        }

        // The screen preset slides in from the right and out to the left by the canvas width; callback once at the end.
        [Fact]
        public void ScreenDefaultSlidesInAndOut()
        {
            var eff = view.gameObject.AddComponent<SimpleViewEffect>();
            SimpleViewEffect.SetScreenDefault(eff);
            float atEnd = -1;
            eff.PlayTransitionAnim("enter", () => { calls++; atEnd = view.localPosition.x; });
            Assert.Equal(1080, view.localPosition.x, 3);
            Frames(9);
            Assert.InRange(view.localPosition.x, 310, 320); // OutSine: 1080 * (1 - sin 45)
            Assert.Equal(0, calls);
            Seconds(0.3f);
            Assert.Equal(1, calls);
            // The callback reads x after the move has ended, so 0 shows it fires only at the end.
            Assert.Equal(0, atEnd);
            eff.PlayTransitionAnim("exit", () => calls++);
            Seconds(0.35f);
            // Exit ends one canvas width to the left.
            Assert.Equal(-1080, view.localPosition.x, 3);
            Assert.Equal(2, calls);
            eff.PlayTransitionAnim("nope", () => calls++);
            // An unknown tag calls back at once.
            Assert.Equal(3, calls);
        }

        // Fades run from/to fadeValue from full alpha, zooms from/to zoomScale from scale 1; None calls back at once.
        [Fact]
        public void FadeAndZoomTypes()
        {
            Play(EffectType.None);
            Assert.Equal(1, calls);
            var group = Play(EffectType.FadeIn, fade: 0.2f);
            // FadeIn starts at fadeValue 0.2 and ends at full alpha.
            Assert.Equal(0.2f, group.alpha, 3);
            Seconds(0.35f);
            Assert.Equal(1, group.alpha, 3);

            group.alpha = 0.5f;
            // The starting alpha of 0.5 is overwritten: FadeOut restarts from 1 and ends at 0.3.
            Play(EffectType.FadeOut, fade: 0.3f);
            Assert.Equal(1, group.alpha, 3);
            Seconds(0.35f);
            Assert.Equal(0.3f, group.alpha, 3);

            Play(EffectType.ZoomInFadeIn);
            // With fadeValue 0 the zoom-in also starts at alpha 0.
            Assert.Equal(0.1f, view.localScale.x, 3);
            Assert.Equal(0, group.alpha, 3);
            Seconds(0.35f);
            Assert.Equal(1, view.localScale.x, 3);
            Assert.Equal(1, group.alpha, 3);

            view.localScale = new Vector3(2, 2, 2);
            // The scale of 2 is reset to 1 before shrinking to 0.1, and alpha ends at the given
            // 0.4.
            Play(EffectType.ZoomOutFadeOut, fade: 0.4f);
            Assert.Equal(1, view.localScale.y, 3);
            Seconds(0.35f);
            Assert.Equal(0.1f, view.localScale.y, 3);
            Assert.Equal(0.4f, group.alpha, 3);
            // One callback each for None, FadeIn, FadeOut, ZoomInFadeIn and ZoomOutFadeOut.
            Assert.Equal(5, calls);
        }

        // Moves start from a reset position and go the clip distance, or the root canvas size when it is 0.
        [Fact]
        public void MoveTypes()
        {
            var nested = UIObject("Nested", view.parent);
            nested.AddComponent<Canvas>();
            ((RectTransform)nested.transform).sizeDelta = new Vector2(500, 500);
            var inner = (RectTransform)UIObject("Inner", nested.transform).transform;
            EffectHelper.Play(new EffectClip { target = inner, type = EffectType.FromRight });
            // The nested 500 by 500 canvas is ignored: distance 0 uses the root canvas width,
            // 1080.
            Assert.Equal(1080, inner.localPosition.x, 3);

            view.localPosition = new Vector3(0, 5, 0);
            // A negative distance of -50 puts the start at x -50, and y 5 is reset to 0.
            var group = Play(EffectType.FromLeftFadeIn, -50);
            Assert.Equal(-50, view.localPosition.x, 3);
            Assert.Equal(0, view.localPosition.y, 3);
            Assert.Equal(0, group.alpha, 3);
            Seconds(0.35f);
            Assert.Equal(0, view.localPosition.x, 3);
            Assert.Equal(1, group.alpha, 3);

            Play(EffectType.ToTopFadeOut, fade: 0.5f);
            Seconds(0.35f);
            // Distance 0 on ToTop moves by the root canvas height, 1920.
            Assert.Equal(1920, view.localPosition.y, 3);
            Assert.Equal(0.5f, group.alpha, 3);

            Play(EffectType.ToRight, 70);
            Seconds(0.35f);
            Assert.Equal(70, view.localPosition.x, 3);
            Play(EffectType.FromBottom);
            Assert.Equal(-1920, view.localPosition.y, 3);
            Seconds(0.35f);

            var eff = view.gameObject.AddComponent<SimpleViewEffect>();
            SimpleViewEffect.SetWindowDefault(eff);
            // The window preset enters from y 30 and exits to y -30, fading out.
            eff.PlayTransitionAnim("enter");
            Assert.Equal(30, view.localPosition.y, 3);
            Seconds(0.35f);
            eff.PlayTransitionAnim("exit");
            Seconds(0.35f);
            Assert.Equal(-30, view.localPosition.y, 3);
            Assert.Equal(0, group.alpha, 3);
            // Four callbacks come from Play; the direct EffectHelper call and the preset plays
            // pass none.
            Assert.Equal(4, calls);
        }

        // At mid-time a named ease and the custom curve shape both the move and the fade.
        [Fact]
        public void EasesAndCustomCurve()
        {
            Play(EffectType.FromRight, 100);
            Frames(9);
            // Linear at half time: 100 * (1 - 0.5) = 50.
            Assert.Equal(50, view.localPosition.x, 1);
            Seconds(0.3f);
            Play(EffectType.FromRight, 100, ease: EffectEase.InQuad);
            Frames(9);
            // InQuad at half time gives 0.5 squared = 0.25 of the way, so x = 100 * (1 - 0.25) =
            // 75.
            Assert.Equal(75, view.localPosition.x, 1);
            Seconds(0.3f);
            var curve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.5f, 0.8f, 0, 0), new Keyframe(1, 1, 0, 0));
            var group = Play(EffectType.FromRightFadeIn, 100, ease: EffectEase.CustomCurve, curve: curve);
            Frames(9);
            // The curve gives 0.8 at t 0.5, so x = 100 * (1 - 0.8) = 20 and alpha is 0.8.
            Assert.Equal(20, view.localPosition.x, 1);
            Assert.Equal(0.8f, group.alpha, 2);
            Seconds(0.3f);
            Assert.Equal(3, calls);
        }
    }
}
