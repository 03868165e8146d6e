using RenlaNia.UI;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class ScreenTests : SceneTest
    {
        [Fact]
        public void GoToScreenShowsNewScreenAndClosesOld()
        {
            SimpleViewEffect.SetScreenDefault(Template<ScreenView>("Home", ViewType.Screen).gameObject.AddComponent<SimpleViewEffect>());
            SimpleViewEffect.SetScreenDefault(Template<ScreenView>("Shop", ViewType.Screen).gameObject.AddComponent<SimpleViewEffect>());
            Init();

            var home = manager.GoToScreenNormalEffect("Home");
            Assert.Equal("Home_1", home);
            Assert.Equal("", manager.GoToScreen("Shop"));
            Seconds(1);
            Assert.Equal("Home", manager.CurrentScreen.TemplateName);
            var homeView = manager.CurrentScreen;

            manager.GoToScreenNormalEffect("Shop");
            Assert.False(manager.Interactable);
            Seconds(1);
            Assert.Equal("Shop", manager.CurrentScreen.TemplateName);
            Assert.Equal("Home", manager.PrevScreenTemplateName);
            Assert.True(homeView == null);
            Assert.True(manager.Interactable);
        }
    }
}
