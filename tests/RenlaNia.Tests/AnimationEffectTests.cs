/*
 * Tests a view effect that maps tags to clips of an Animation and calls back when the clip stops.
 * The constructor builds a view whose "enter" tag maps to a 0.5 second "open" clip. Its "exit" tag
 * maps to "close", which is never added, so every test can reach both the playing path and the
 * missing-clip path. Time is moved on by frames and seconds, so each assertion reads as a point on
 * the clip's time line.
 */
using RenlaNia.UI;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class AnimationEffectTests : SceneTest
    {
        readonly Animation anim;
        readonly ViewAnimationEffect eff;
        /// <summary>
        /// Counts callbacks; the tests add 1 or 10 so the total shows which callback ran.
        /// </summary>
        int calls;

        public AnimationEffectTests()
        {
            var go = UIObject("View");
            anim = go.AddComponent<Animation>();
            anim.AddClip(new AnimationClip { name = "open", length = 0.5f }, "open");
            eff = go.AddComponent<ViewAnimationEffect>();
            Set(eff, "m_Animation", anim);
            eff.effectClips.Add(new AnimEffectClip { tag = "enter", clipName = "open" });
            eff.effectClips.Add(new AnimEffectClip { tag = "exit", clipName = "close" });
        }

        // A window made from a template plays the tag's clip of its own Animation and opens and closes when each clip stops.
        [Fact]
        public void WindowWaitsForEachMappedClip()
        {
            var tmpl = Template<WindowView>("Win", ViewType.Window).gameObject;
            var clips = tmpl.AddComponent<Animation>();
            clips.AddClip(new AnimationClip { name = "winIn", length = 0.2f }, "winIn");
            clips.AddClip(new AnimationClip { name = "winOut", length = 0.2f }, "winOut");
            var winEff = tmpl.AddComponent<ViewAnimationEffect>();
            Set(winEff, "m_Animation", clips);
            winEff.effectClips.Add(new AnimEffectClip { tag = "enter", clipName = "winIn" });
            winEff.effectClips.Add(new AnimEffectClip { tag = "exit", clipName = "winOut" });
            Init();

            var name = manager.PopupWindow("Win", "enter");
            Frames(3);
            Assert.True(manager.GetWindow(name).GetComponent<Animation>().IsPlaying("winIn"));
            // At 0.15 s the 0.2 s winIn clip is still running, so the window still counts as
            // opening; 0.1 s later, at 0.25 s, it has stopped.
            Seconds(0.15f);
            Assert.True(manager.IsWindowOpening());
            Seconds(0.1f);
            Assert.False(manager.IsWindowOpening());
            manager.CloseWindow(name, "exit");
            // Closing waits for winOut in the same way: the window is still counted at 0.15 s and
            // is gone by 0.35 s.
            Seconds(0.15f);
            Assert.Equal(1, manager.GetWindowCount());
            Seconds(0.2f);
            Assert.Equal(0, manager.GetWindowCount());
            Assert.Empty(warnings);
        }

        // No animation, a clip already playing, an unknown tag or a missing clip: a warning and an immediate callback.
        [Fact]
        public void FailuresWarnAndCallBackAtOnce()
        {
            var bare = UIObject("Bare").AddComponent<ViewAnimationEffect>();
            bare.PlayTransitionAnim("enter", () => calls++);
            eff.PlayTransitionAnim("nope", () => calls++);
            eff.PlayTransitionAnim("exit", () => calls++);
            Assert.Equal(3, calls);
            // Starts open (0.5 s) and leaves its +10 callback pending; the second enter below
            // finds the clip playing, warns and calls back at once, so calls goes from 3 to 4.
            eff.PlayTransitionAnim("enter", () => calls += 10);
            eff.PlayTransitionAnim("enter", () => calls++);
            Assert.Equal(4, calls);
            Assert.Equal(4, warnings.Count);
            Assert.Contains("nope", warnings[1]);
            Assert.Contains("close", warnings[2]);
            // After 0.6 s the open clip has stopped and the pending +10 fires: 4 + 10 = 14.
            Seconds(0.6f);
            Assert.Equal(14, calls);
        }

        // ResetAnim stops the clip and drops the pending callback; a clip started from a callback keeps its own.
        [Fact]
        public void ResetAnimStopsAndDropsCallback()
        {
            eff.PlayTransitionAnim("enter", () => calls++);
            Frames(3);
            eff.ResetAnim();
            Assert.False(anim.isPlaying);
            // A full second passes with no callback, so ResetAnim dropped the callback rather than
            // firing it.
            Seconds(1);
            Assert.Equal(0, calls);
            eff.PlayTransitionAnim("enter", () => calls++);
            Seconds(0.6f);
            Assert.Equal(1, calls);
            // The outer callback starts a second open clip at about 0.5 s; that clip's own
            // callback then fires at about 1.0 s, inside the 1.2 s waited.
            eff.PlayTransitionAnim("enter", () => eff.PlayTransitionAnim("enter", () => calls++));
            Seconds(1.2f);
            Assert.Equal(2, calls);
        }
    }
}
