using RenlaNia.UI;
using UnityEngine.UI;
using Xunit;

namespace RenlaNia.Tests
{
    public class LoadingBarTests : SceneTest
    {
        UILoadingBar Show(float cancelTime, string message, System.Action onCanceled = null)
        {
            manager.ShowLoadingBar(cancelTime, false, message);
            var bar = (UILoadingBar)manager.loadingBar;
            if (onCanceled != null) bar.onCanceled.AddListener(() => onCanceled());
            return bar;
        }

        static string Message(UILoadingBar bar)
        {
            return bar.GetComponentsInChildren<Text>(true)[0].text;
        }

        // The bar shows its message; a tap before cancelTime is ignored, after it cancels and hides the bar.
        [Fact]
        public void TapCancelsOnlyAfterCancelTime()
        {
            Init();
            int canceled = 0;
            var bar = Show(2, "Saving", () => canceled++);
            Assert.True(manager.LoadingBarShown);
            Assert.Equal("Saving", Message(bar));

            Seconds(1.5f);
            Click(bar.gameObject);
            Assert.False(bar.IsCancelled());
            Assert.True(manager.LoadingBarShown);

            Seconds(0.6f);
            Click(bar.gameObject);
            Assert.True(bar.IsCancelled());
            Assert.Equal(1, canceled);
            Assert.False(manager.LoadingBarShown);
            Frames(1);
            Assert.True(bar == null);
        }

        // A caching bar template reuses the bar, and one tap then cancels it once.
        [Fact]
        public void ReusedBarCancelsOnce()
        {
            Init();
            manager.GetViewTemplate("UILoadingBar").cache = true;
            int canceled = 0;
            var bar = Show(1, null, () => canceled++);
            manager.HideLoadingBar();
            Assert.Same(bar, Show(1, null));
            Seconds(1.1f);
            Click(bar.gameObject);
            Assert.Equal(1, canceled);
        }

        // An empty message shows "Loading..."; cancelTime <= 0 never cancels on a tap.
        [Fact]
        public void EmptyMessageAndNoCancelTime()
        {
            Init();
            var bar = Show(0, "");
            Assert.Equal("Loading...", Message(bar));
            Seconds(10);
            Click(bar.gameObject);
            Assert.False(bar.IsCancelled());
            Assert.True(manager.LoadingBarShown);
        }

        // The bar stays tappable while a screen change makes the manager not interactable.
        [Fact]
        public void BarTakesTapsDuringScreenChange()
        {
            Template<ScreenView>("Home", ViewType.Screen);
            Init();
            var bar = Show(0.5f, null);
            Seconds(1);
            manager.GoToScreen("Home");
            Assert.False(manager.Interactable);
            Click(bar.gameObject);
            Assert.True(bar.IsCancelled());
            Assert.False(manager.LoadingBarShown);
        }
    }
}
