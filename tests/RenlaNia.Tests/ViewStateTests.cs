using System;
using RenlaNia.UI;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class ViewStateTests : EngineTest
    {
        class TimedView : UIView
        {
            public void AfterFrames(int n, Action action) { WaitForFramesDo(n, action); }

            public void AfterSeconds(float s, Action action) { WaitForSecondsDo(s, action); }
        }

        // Visible, interactable and enabled wishes outlast SetViewActive(false) and take effect again with it.
        [Fact]
        public void ViewStateKeepsWishesAcrossDeactivation()
        {
            var view = UIObject("V").AddComponent<TimedView>();
            view.Visible = false;
            Assert.False(view.canvas.enabled);
            view.SetViewActive(false);
            Assert.False(view.canvasGroup.interactable);
            Assert.False(view.canvasGroup.blocksRaycasts);
            Assert.False(((Behaviour)view).enabled);
            Assert.True(view.Interactable && view.enabled);

            view.SetViewActive(true);
            Assert.False(view.canvas.enabled);
            Assert.True(view.canvasGroup.interactable);
            Assert.True(((Behaviour)view).enabled);
            view.SetViewActive(false);
            view.Visible = true;
            view.enabled = true;
            Assert.False(view.canvas.enabled);
            Assert.False(((Behaviour)view).enabled);
            view.SetViewActive(true);
            Assert.True(view.canvas.enabled);
            view.Alpha = 0.25f;
            Assert.Equal(0.25f, view.canvasGroup.alpha);
        }

        // IsInteractable follows parent canvas groups unless the view ignores them, and its own Interactable.
        [Fact]
        public void IsInteractableFollowsParentGroups()
        {
            var parent = UIObject("P").AddComponent<CanvasGroup>();
            var view = UIObject("V", parent.transform).AddComponent<TimedView>();
            parent.interactable = false;
            Assert.False(view.IsInteractable());
            view.SetIgnoreParentInteractable(true);
            Assert.True(view.IsInteractable());
            view.Interactable = false;
            Assert.False(view.IsInteractable());
            view.Interactable = true;
            view.SetIgnoreParentInteractable(false);
            Assert.False(view.IsInteractable());
            parent.interactable = true;
            Assert.True(view.IsInteractable());
        }

        // WaitForFramesDo / WaitForSecondsDo run after their frames or seconds and OnUnload stops them; LoadCount counts loads.
        [Fact]
        public void DelayedActionsAndLoadCount()
        {
            var view = UIObject("V").AddComponent<TimedView>();
            view.OnLoad();
            Assert.True(view.IsFirstLoad());
            int frames = 0, seconds = 0;
            view.AfterFrames(3, () => frames++);
            view.AfterSeconds(0.5f, () => seconds++);
            Frames(2);
            Assert.Equal(0, frames);
            Frames(1);
            Assert.Equal(1, frames);
            Seconds(0.4f);
            Assert.Equal(0, seconds);
            Seconds(0.1f);
            Assert.Equal(1, seconds);

            view.AfterFrames(1, () => frames++);
            view.AfterSeconds(0.1f, () => seconds++);
            view.OnUnload();
            Seconds(1);
            Assert.Equal(1, frames);
            Assert.Equal(1, seconds);
            view.OnLoad();
            Assert.Equal(2, view.LoadCount);
            Assert.False(view.IsFirstLoad());
        }
    }
}
