using RenlaNia.UI;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class AnimationEffectTests : EngineTest
    {
        readonly Animation anim;
        readonly ViewAnimationEffect eff;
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

        // J15: the tag's clip plays and the callback comes once, when it stops.
        [Fact]
        public void PlaysMappedClipAndCallsBackWhenItStops()
        {
            eff.PlayTransitionAnim("enter", () => calls++);
            Assert.True(anim.IsPlaying("open"));
            Seconds(0.45f);
            Assert.Equal(0, calls);
            Seconds(0.1f);
            Assert.False(anim.isPlaying);
            Assert.Equal(1, calls);
            Frames(5);
            Assert.Equal(1, calls);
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
            eff.PlayTransitionAnim("enter", () => calls += 10);
            eff.PlayTransitionAnim("enter", () => calls++);
            Assert.Equal(4, calls);
            Assert.Equal(4, warnings.Count);
            Assert.Contains("nope", warnings[1]);
            Assert.Contains("close", warnings[2]);
            Seconds(0.6f);
            Assert.Equal(14, calls);
        }

        // ResetAnim stops the clip and drops the pending callback.
        [Fact]
        public void ResetAnimStopsAndDropsCallback()
        {
            eff.PlayTransitionAnim("enter", () => calls++);
            Frames(3);
            eff.ResetAnim();
            Assert.False(anim.isPlaying);
            Seconds(1);
            Assert.Equal(0, calls);
            eff.PlayTransitionAnim("enter", () => calls++);
            Seconds(0.6f);
            Assert.Equal(1, calls);
        }
    }
}
