/*
 * Tests two modal overlays through the stub engine. The first is a solid-colour overlay whose
 * Image alpha is read after set spans of game time. The second is a blur overlay installed as the
 * manager's overlay template, checked through the screen layer's scale, its tint image, and the
 * render textures and blit materials the stub records.
 */
using System;
using System.Linq;
using RenlaNia.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace RenlaNia.Tests
{
    public class OverlayTests : SceneTest
    {
        // SolidColorModalOverlay fades in to m_InAlpha, fades out then calls back and destroys itself; ExitNow at once
        [Fact]
        public void SolidColorOverlayFadesInAndOut()
        {
            var overlay = UIObject("Overlay").AddComponent<SolidColorModalOverlay>();
            Set(overlay, "m_InAlpha", 0.5f);
            Frames(1);
            var image = overlay.GetComponent<Image>();
            Assert.Equal(0, image.color.a);
            ModalOverlay entered = null, exited = null;
            overlay.Enter(o => entered = o);
            // After 0.15 s the alpha is partway up; after 0.35 s it has reached m_InAlpha of 0.5
            // to three decimals and the enter callback has run.
            Seconds(0.15f);
            Assert.InRange(image.color.a, 0.1f, 0.4f);
            Seconds(0.2f);
            Assert.Equal(0.5f, image.color.a, 3);
            Assert.Same(overlay, entered);

            overlay.Exit(o => exited = o);
            Seconds(0.15f);
            Assert.InRange(image.color.a, 0.1f, 0.4f);
            Assert.Null(exited);
            Seconds(0.2f);
            Assert.Same(overlay, exited);
            Assert.True(overlay == null);

            var now = UIObject("Now").AddComponent<SolidColorModalOverlay>();
            Frames(1);
            // ExitNow gives no fade: one frame later the overlay is gone.
            now.ExitNow();
            Frames(1);
            Assert.True(now == null);
        }

        // BlurModalOverlay as the manager's overlay: screen zooms out, snapshot 540x960 blurred in 15 passes, tint fades in; a new capture
        // frees the last one; Exit restores and frees every render texture
        [Fact]
        public void BlurOverlayBlursSnapshotBehindWindow()
        {
            var tmpl = UIObject("Blur", templates.transform);
            Set(tmpl.AddComponent<BlurModalOverlay>(), "m_BlurShader", Shader.Find("Hidden/Blur"));
            Set(manager, "m_ModelOverlayTemplate", tmpl.transform);
            Template<WindowView>("Dlg", ViewType.Window);
            Init();
            var screen = manager.GetLayer(LayerName.Screen);

            var dlg = manager.PopupWindow("Dlg");
            Frames(2);
            var overlay = Object.FindObjectsOfType<BlurModalOverlay>().Single();
            Assert.Equal(0.95f, screen.localScale.x, 4);
            Assert.Equal(1, manager.GetLayer(LayerName.Popup).GetComponent<CanvasGroup>().alpha);
            var blur = overlay.GetComponentsInChildren<BlurRTGraphic>(false).Single();
            var rt = Assert.IsType<RenderTexture>(blur.mainTexture);
            // Half the stub screen's default of 1080 by 1920 in each direction.
            Assert.Equal(540, rt.width);
            Assert.Equal(960, rt.height);
            Seconds(1);
            Assert.Equal(15, rt.blits.Count);
            // Expected _Parameter of the last pass: r = 0.8/300 ≈ 0.00267 and angle = 14π/60
            // (42°). So x = cos·r·960/540 ≈ 0.00352, scaled by the texture's height-to-width
            // ratio, and y = −sin·r ≈ −0.00178.
            double r = 0.8 / 300, angle = 14 * Math.PI / 60;
            var last = rt.blits.Last().GetVector("_Parameter");
            Assert.Equal(Math.Cos(angle) * r * 960 / 540, last.x, 5);
            Assert.Equal(-Math.Sin(angle) * r, last.y, 5);
            var tint = overlay.GetComponentsInChildren<Image>(false).Single(i => i.name == "overlayMask");
            Assert.Equal(0.3f, tint.color.a, 3);
            var mat = rt.blits[0];
            // A second capture must destroy the earlier texture and its first blit material by the
            // next frame.
            blur.CaptureTexture();
            Frames(1);
            Assert.True(rt == null && mat == null);

            manager.CloseWindow(dlg);
            Seconds(1);
            Assert.Equal(1, screen.localScale.x);
            Assert.True(overlay == null);
            // RenderTexture.made holds every render texture the stub made, so each one must be
            // destroyed once the window closes.
            Assert.All(RenderTexture.made, t => Assert.True(t == null));
        }
    }
}
