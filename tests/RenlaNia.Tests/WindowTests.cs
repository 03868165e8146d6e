using System.Linq;
using RenlaNia.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RenlaNia.Tests
{
    public class WindowTests : SceneTest
    {
        string Popups()
        {
            var layer = manager.GetLayer(LayerName.Popup);
            return string.Join(",", Enumerable.Range(0, layer.childCount).Select(i => layer.GetChild(i).name));
        }

        // A popped window opens over the added SolidColorModalOverlay and closes with it
        [Fact]
        public void PopupWindowOpensOverOverlayAndCloses()
        {
            Template<WindowView>("Dlg", ViewType.Window);
            Init();

            var name = manager.PopupWindowNormalEffect("Dlg");
            Assert.Equal("Dlg_1", name);
            Assert.True(manager.IsWindowOpening());
            Assert.False(manager.Interactable);
            Seconds(1);
            var win = manager.GetWindow(name);
            Assert.Same(win, manager.GetTopWindow());
            Assert.Equal(1, manager.GetWindowCount());
            Assert.False(manager.IsWindowOpening());
            Assert.True(manager.Interactable && win.Visible);
            var overlay = Object.FindObjectsOfType<SolidColorModalOverlay>().Single();
            Assert.Equal("Overlay(Clone),Dlg_1", Popups());
            Assert.Equal(0.3f, overlay.GetComponent<Image>().color.a, 3);

            manager.CloseTopWindow();
            Seconds(1);
            Assert.Equal(0, manager.GetWindowCount());
            Assert.True(win == null && overlay == null);
        }

        // Windows sort by template sortingOrder; one overlay sits under the top window, passes down, fades out with the last
        [Fact]
        public void WindowsSortByOrderAndShareOneOverlay()
        {
            Template<WindowView>("High", ViewType.Window, sortingOrder: 10);
            Template<WindowView>("Low", ViewType.Window);
            Init();

            var high = manager.PopupWindow("High");
            Frames(5);
            var low = manager.PopupWindow("Low");
            Seconds(1);
            var overlay = Object.FindObjectsOfType<SolidColorModalOverlay>().Single();
            Assert.Equal("Low_2,Overlay(Clone),High_1", Popups());
            Assert.Equal(low, manager.GetWindow(0).ViewName);
            Assert.Equal(high, manager.GetTopWindow().ViewName);

            manager.CloseWindow(high);
            Seconds(1);
            Assert.Equal("Overlay(Clone),Low_2", Popups());
            Assert.Equal(0.3f, overlay.GetComponent<Image>().color.a, 3);

            manager.CloseWindow(low);
            Seconds(0.2f);
            Assert.InRange(overlay.GetComponent<Image>().color.a, 0.01f, 0.29f);
            Seconds(1);
            Assert.True(overlay == null);
            Assert.Equal("", Popups());
        }

        // CloseAllWindow closes the top one at a time and refuses popups until done
        [Fact]
        public void CloseAllWindowClosesOneAfterAnother()
        {
            Template<WindowView>("Dlg", ViewType.Window);
            Init();
            for (int i = 0; i < 3; i++) manager.PopupWindow("Dlg");
            Seconds(1);

            manager.CloseAllWindow();
            Assert.Null(manager.PopupWindow("Dlg"));
            Frames(4);
            Assert.Equal(2, manager.GetWindowCount());
            Assert.Equal("Dlg_2", manager.GetTopWindow().ViewName);
            Seconds(1);
            Assert.Equal(0, manager.GetWindowCount());
            Assert.True(manager.Interactable);
            Assert.NotNull(manager.PopupWindow("Dlg"));
        }

        // CloseWindow by view and by name, unknown names ignored; a cached template opened twice gives two views
        [Fact]
        public void CloseWindowByNameOrViewAndCachedReuse()
        {
            Template<WindowView>("Dlg", ViewType.Window, cache: true);
            Init();
            var a = manager.PopupWindow("Dlg");
            var b = manager.PopupWindow("Dlg");
            Seconds(1);

            manager.CloseWindow("Nope");
            manager.CloseWindow(manager.GetWindow(a));
            Seconds(1);
            Assert.Equal(b, manager.GetTopWindow().ViewName);
            Assert.Equal(1, manager.GetWindowCount());
            manager.CloseWindowNormalEffect(b);
            Seconds(1);
            Assert.Equal(0, manager.GetWindowCount());

            Assert.Equal(a, manager.PopupWindow("Dlg"));
            manager.PopupWindow("Dlg");
            Seconds(1);
            Assert.Equal(2, manager.GetWindowCount());
            Assert.NotSame(manager.GetWindow(0), manager.GetWindow(1));
        }

        // btn_Close closes unless onBeginClose cancels, and a later request closes; onClose gets closeDetail; the popup clip plays
        [Fact]
        public void WindowViewCloseButtonEventsAndAudio()
        {
            var clip = AudioClip.Create("pop", 10, 1, 44100, false);
            manager.DefaultAudio.popupWindowClip = clip;
            var tmpl = Template<WindowView>("Dlg", ViewType.Window);
            UIObject("btn_Close", tmpl.transform).AddComponent<UIButton>();
            UIObject("btn_Close", Template<WindowView>("Tip", ViewType.Window).transform).AddComponent<UIButton>();
            Init();

            var win = manager.GetWindow(manager.PopupWindow("Dlg"));
            Seconds(1);
            Assert.Same(clip, Object.FindObjectsOfType<AudioSource>().Single().playedClips.Single());
            int begun = 0, closed = -1;
            win.onBeginClose.AddListener(d => { if (begun++ == 0) win.CancelClose(); });
            win.onClose.AddListener(d => closed = d);
            Click(win.transform.GetChild(0).gameObject);
            Seconds(1);
            Assert.Equal(1, begun);
            Assert.Equal(1, manager.GetWindowCount());

            win.closeDetail = 7;
            Click(win.transform.GetChild(0).gameObject);
            Seconds(1);
            Assert.Equal(2, begun);
            Assert.Equal(7, closed);

            var tip = manager.GetWindow(manager.PopupWindow("Tip"));
            Seconds(1);
            Click(tip.transform.GetChild(0).gameObject);
            Seconds(1);
            Assert.Equal(0, manager.GetWindowCount());
        }

        // Widgets sort by sortingOrder on the Widget layer above windows; removed by name and view
        [Fact]
        public void WidgetsSortAboveWindowsAndRemove()
        {
            Template<WidgetView>("Top", ViewType.Widget, sortingOrder: 5);
            Template<WidgetView>("Hud", ViewType.Widget);
            Template<WindowView>("Dlg", ViewType.Window, sortingOrder: 50);
            Init();

            var top = manager.AddWidgetNormalEffect("Top");
            var hud = manager.AddWidget("Hud");
            manager.PopupWindow("Dlg");
            Seconds(1);
            Assert.Equal("Overlay(Clone),Dlg_3,Hud_2,Top_1", Popups());
            Assert.Equal(2, manager.GetWidgetCount());
            Assert.Equal(top, manager.GetTopWidget().ViewName);
            Assert.True(manager.GetWidget(hud).Visible);

            manager.RemoveWidget(top);
            manager.RemoveWidget(manager.GetWidget(hud));
            manager.RemoveWidget("Nope");
            Seconds(1);
            Assert.Equal(0, manager.GetWidgetCount());
            Assert.Equal("Overlay(Clone),Dlg_3", Popups());
        }
    }
}
