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

        ScreenView Go(string tmplName)
        {
            manager.GoToScreen(tmplName);
            Frames(5);
            return manager.CurrentScreen;
        }

        // A caching template keeps its closed screen and reuses it; the template of the current cached screen gives a new view.
        [Fact]
        public void CachedScreenIsKeptAndReused()
        {
            Template<ScreenView>("Home", ViewType.Screen, cache: true);
            Template<ScreenView>("Shop", ViewType.Screen);
            Init();

            var home = Go("Home");
            var shop = Go("Shop");
            Assert.True(home != null);
            Assert.False(home.ViewActiveSelf);
            Assert.Same(home, Go("Home"));
            Assert.Equal(2, home.LoadCount);
            Assert.True(shop == null);

            var second = Go("Home");
            Assert.NotSame(home, second);
            Assert.True(second.ViewActiveSelf);
            Assert.True(home != null);
        }

        // The enter clip plays through DefaultAudio only for views with m_PlayEnterAudio; GetScreen finds the incoming, then the current screen.
        [Fact]
        public void EnterAudioAndGetScreen()
        {
            var clip = AudioClip.Create("enter", 10, 1, 44100, false);
            Set(manager, "m_DefaultAudio", new UIManager.AudioSetting { enterScreenClip = clip });
            Template<ScreenView>("Home", ViewType.Screen);
            Set(Template<ScreenView>("Quiet", ViewType.Screen), "m_PlayEnterAudio", false);
            Init();

            var name = manager.GoToScreen("Home");
            Assert.Equal("Home", manager.GetScreen(name).TemplateName);
            Assert.Null(manager.CurrentScreen);
            Frames(5);
            Assert.Same(manager.CurrentScreen, manager.GetScreen(name));
            Assert.Null(manager.GetScreen(""));
            Go("Quiet");
            Assert.Null(manager.GetScreen(name));
            Assert.Equal(new[] { clip }, Object.FindObjectsOfType<AudioSource>()[0].playedClips);
        }
    }
}
