/*
 * Exercises UIManager: tests register view templates, call Init or InitAsync, and run frames so
 * screen changes, popups and preloading finish before the asserts. They cover fitting a screen's
 * safe-area container, the order of preloading and unloading, how UIManager.Main is chosen, and
 * the view queries. Template caching on close, reserved template names and when interaction comes
 * back on are covered too. Screen and Application values are set directly by the tests before the
 * views are built.
 */
using System.Collections.Generic;
using System.Linq;
using RenlaNia.UI;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class ManagerTests : SceneTest
    {
        /// <summary>
        /// Makes a preload last three frames by clearing _preloaded and setting it again later. It
        /// logs preload, ready and unload per template, so the order the manager follows can be
        /// checked.
        /// </summary>
        class SlowPreloadView : WindowView
        {
            /// <summary>
            /// Static and shared by every instance, so the test clears it first.
            /// </summary>
            public static readonly List<string> log = new List<string>();

            public override void OnPreload()
            {
                base.OnPreload();
                _preloaded = false;
                log.Add("preload " + TemplateName);
                WaitForFramesDo(3, () => { _preloaded = true; log.Add("ready " + TemplateName); });
            }

            public override void OnUnload()
            {
                base.OnUnload();
                log.Add("unload " + TemplateName);
            }
        }

        RectTransform SafeAreaTemplate(string name)
        {
            var view = Template<ScreenView>(name, ViewType.Screen);
            Set(view, "m_SafeAreaContainer", UIObject("Safe", view.transform).transform as RectTransform);
            // The editor safe area is used only when the manager is asked to apply it.
            Set(view, "m_EditorSafeArea", new Rect(0, 100, 1080, 1700));
            return view.rectTransform;
        }

        RectTransform LoadSafeArea(string name)
        {
            var container = manager.GetScreen(manager.GoToScreen(name)).SafeAreaContainer;
            // Five frames let the screen change finish; the container is fitted when the screen
            // loads.
            Frames(5);
            return container;
        }

        // A view's SafeAreaContainer is fitted on load; the insets count from the bottom-left origin.
        [Fact]
        public void SafeAreaContainerFitsOnLoad()
        {
            Screen.safeArea = new Rect(0, 60, 1080, 1720);
            SafeAreaTemplate("Home");
            Init();

            var safe = LoadSafeArea("Home");
            // offsetMin takes the safe area's x and y. offsetMax is minus the gap above it: 1920 −
            // (60 + 1720) = 140.
            Assert.Equal(new Vector2(0, 60), safe.offsetMin);
            Assert.Equal(new Vector2(0, -140), safe.offsetMax);
        }

        // Editor safe area only when the manager asks; a safe area past the screen falls back to it; pixels scale by the root CanvasScaler.
        [Fact]
        public void SafeAreaEditorFallbackAndScale()
        {
            Application.isEditor = true;
            Screen.safeArea = new Rect(0, 60, 1080, 1720);
            SafeAreaTemplate("Home");
            Init();

            // In the editor, without m_ApplyEditorSafeArea, the container gets no inset at all.
            Assert.Equal(Vector2.zero, LoadSafeArea("Home").offsetMin);
            Set(manager, "m_ApplyEditorSafeArea", true);
            var safe = LoadSafeArea("Home");
            Assert.Equal(new Vector2(0, 100), safe.offsetMin);
            // For the editor rect the gap at the top is 1920 − (100 + 1700) = 120.
            Assert.Equal(new Vector2(0, -120), safe.offsetMax);

            // A rect 2000 high is taller than the screen, so the fit falls back to zero insets.
            UIUtil.FitToScreenSafeArea(safe, new Rect(0, 0, 1080, 2000));
            Assert.Equal(Vector2.zero, safe.offsetMin);
            Assert.Equal(Vector2.zero, safe.offsetMax);

            Screen.width = 540;
            Screen.height = 1200;
            // On 540 × 1200 the insets are 10 left, 50 bottom, 540 − 530 = 10 right and 1200 −
            // 1150 = 50 top. Each is doubled into canvas units.
            UIUtil.FitToScreenSafeArea(safe, new Rect(10, 50, 520, 1100));
            Assert.Equal(new Vector2(20, 100), safe.offsetMin);
            Assert.Equal(new Vector2(-20, -100), safe.offsetMax);
            Screen.width = 1080;
            Screen.height = 960;
            Assert.Equal(2f, UIUtil.GetPixelsToCanvasScale());
        }

        // InitAsync hides the templates, builds the layers, preloads one template at a time into the cache, then reports.
        [Fact]
        public void InitPreloadsOneAtATimeIntoCache()
        {
            SlowPreloadView.log.Clear();
            Template<SlowPreloadView>("A", ViewType.Window, cache: true, preload: true);
            Template<SlowPreloadView>("B", ViewType.Window, cache: true, preload: true);
            bool done = false;
            manager.onInitialized.AddListener(() => done = true);
            // InitAsync returns before preloading ends, but the templates are hidden and the
            // layers exist on return.
            manager.InitAsync();

            Assert.False(manager.GetViewTemplate("UILoadingBar").value.gameObject.activeSelf);
            var screens = manager.GetLayer(LayerName.Screen);
            Assert.Equal("ScreenLayer", screens.name);
            Assert.Same(manager.ViewRoot, screens.parent);
            // The popup layer comes after the screen layer, so it draws above it.
            Assert.True(manager.GetLayer(LayerName.Popup).GetSiblingIndex() > screens.GetSiblingIndex());
            Assert.False(manager.Initialized);
            Assert.True(EngineLoop.RunUntil(() => done, 100));
            Assert.True(manager.Initialized);
            // Each template finishes preloading and is unloaded before the next one starts.
            Assert.Equal(new[] { "preload A", "ready A", "unload A", "preload B", "ready B", "unload B" }, SlowPreloadView.log);
            // The first popup of template A gets the id A_1.
            Assert.Equal("A_1", manager.PopupWindow("A"));
        }

        // Main prefers a manager whose tag contains "root" and looks again once it is destroyed.
        [Fact]
        public void MainPrefersRootTagAndFollowsDestroy()
        {
            var other = UIObject("Other");
            other.tag = "UIRoot";
            // The tag contains "root", so this manager becomes Main over the test's own.
            var second = other.AddComponent<UIManager>();
            Assert.Same(second, UIManager.Main);
            Object.Destroy(other);
            // The destroy takes effect after a frame, and Main then looks again.
            Frames(1);
            Assert.Same(manager, UIManager.Main);
        }

        // The queries list the screen, then windows and widgets top down; AddView/CloseView follow the template's cache flag.
        [Fact]
        public void ViewQueriesAndAddCloseView()
        {
            Template<ScreenView>("Home", ViewType.Screen);
            Template<WindowView>("Win", ViewType.Window);
            Template<WidgetView>("Hud", ViewType.Widget, cache: true);
            Init();
            manager.GoToScreen("Home");
            Frames(5);
            Assert.Same(manager.CurrentScreen, manager.GetCurrScreenOrWindow());
            manager.PopupWindow("Win");
            manager.AddWidget("Hud");
            Frames(5);

            // The order is the screen, then windows, then widgets.
            Assert.Equal(new[] { "Home", "Win", "Hud" }, manager.GetAllUIViews().Select(v => v.TemplateName));
            Assert.Same(manager.GetWindow(0), manager.GetCurrScreenOrWindow());
            Assert.Same(manager.GetWidget(0), manager.GetUIView<WidgetView>());
            Assert.Same(manager.CurrentScreen, manager.GetUIView<UIView>());
            Assert.Equal(3, manager.GetUIViews<UIView>().Length);

            var popups = manager.GetLayer(LayerName.Popup);
            var win = manager.AddView<WindowView>(popups, "Win");
            var hud = manager.AddView<WidgetView>(popups, "Hud");
            // Win is not cached, so closing it destroys it. Hud is cached, so AddView hands back
            // the same instance.
            manager.CloseView(win);
            manager.CloseView(hud);
            Frames(1);
            Assert.True(win == null);
            Assert.Same(hud, manager.AddView<WidgetView>(popups, "Hud"));
        }

        // Reserved names win over the list; TrySetEnable keeps interaction off during a screen change or while disableFlag is set.
        [Fact]
        public void ReservedNamesAndTrySetEnable()
        {
            Template<ScreenView>("Message", ViewType.Screen);
            Template<ScreenView>("UILoadingBar", ViewType.Screen);
            Template<ScreenView>("Home", ViewType.Screen);
            Init();
            // The reserved names get MessageView and UILoadingBar even though they were registered
            // as ScreenView templates.
            Assert.NotNull(manager.GetViewTemplate("Message").value.GetComponent<MessageView>());
            Assert.NotNull(manager.GetViewTemplate("UILoadingBar").value.GetComponent<UILoadingBar>());
            Assert.Null(manager.GetViewTemplate("None"));

            manager.GoToScreen("Home");
            Assert.True(manager.IsTransiting());
            // While the screen change runs, TrySetEnable leaves interaction off.
            manager.TrySetEnable();
            Assert.False(manager.Interactable);
            Frames(5);
            Assert.True(manager.Interactable);
            var home = manager.CurrentScreen;
            // A nonzero disableFlag keeps interaction off through the transition and after it,
            // until the flag is cleared and TrySetEnable runs again.
            manager.disableFlag = 1;
            manager.GoToScreen("Home");
            Assert.False(home.IsInteractable());
            Frames(5);
            Assert.False(manager.IsTransiting());
            Assert.False(manager.Interactable);
            manager.disableFlag = 0;
            manager.TrySetEnable();
            Assert.True(manager.Interactable);
        }
    }
}
