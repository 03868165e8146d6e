/*
 * Checks how the manager routes the Escape key: to the loading bar first, then to the top window,
 * then to the current screen's OnAndroidBack. Each test starts on the Home screen after its
 * transition has finished.
 */
using RenlaNia.UI;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class BackScreen : ScreenView
    {
        /// <summary>
        /// Counts OnAndroidBack calls, which the tests read to see whether back reached the screen.
        /// </summary>
        public int backs;

        protected override void OnAndroidBack()
        {
            backs++;
        }
    }

    public class BackKeyTests : SceneTest
    {
        readonly BackScreen home;

        public BackKeyTests()
        {
            Template<BackScreen>("Home", ViewType.Screen);
            Template<WindowView>("Win", ViewType.Window);
            Init();
            manager.GoToScreen("Home");
            // Waits out the screen transition before CurrentScreen is read.
            Seconds(1);
            home = (BackScreen)manager.CurrentScreen;
        }

        static void Back()
        {
            EngineLoop.PressKey(KeyCode.Escape);
            // One frame lets the manager see the key press.
            Frames(1);
        }

        // Back goes to the loading bar when shown, else the top window (which closes), else the screen.
        [Fact]
        public void BackGoesToBarThenWindowThenScreen()
        {
            manager.PopupWindow("Win");
            Seconds(1);
            // With arguments 5 and true, direct cancel is allowed, so a single back hides the bar
            // and leaves the window open.
            manager.ShowLoadingBar(5, true);
            Back();
            Assert.False(manager.LoadingBarShown);
            Assert.Equal(1, manager.GetWindowCount());

            // Half a second passes so the next back falls outside the repeat interval.
            Seconds(0.5f);
            Back();
            Seconds(1);
            Assert.Equal(0, manager.GetWindowCount());
            Assert.Equal(0, home.backs);

            Back();
            Assert.Equal(1, home.backs);
        }

        // Back is ignored while a touch is down, while the target is not interactable, and within the interval.
        [Fact]
        public void BackIgnoredWhenTouchedBlockedOrRepeated()
        {
            Input.touchCount = 1;
            Back();
            Input.touchCount = 0;
            home.Interactable = false;
            Back();
            home.Interactable = true;
            Assert.Equal(0, home.backs);

            Back();
            // This back comes one frame after the last, inside the interval, so it is dropped;
            // after 0.3 s a back counts again.
            Back();
            Assert.Equal(1, home.backs);
            Seconds(0.3f);
            Back();
            Assert.Equal(2, home.backs);
        }

        // Without allowAndroidBackCancelDirectly the bar cancels on back only after cancelTime.
        [Fact]
        public void BarCancelsOnBackAfterCancelTime()
        {
            manager.ShowLoadingBar(1, false);
            var bar = (UILoadingBar)manager.loadingBar;
            // Within the first second the bar stays up; after it, back cancels and hides the bar
            // and never reaches the screen.
            Back();
            Assert.True(manager.LoadingBarShown);
            Seconds(1);
            Back();
            Assert.True(bar.IsCancelled());
            Assert.False(manager.LoadingBarShown);
            Assert.Equal(0, home.backs);
        }
    }
}
