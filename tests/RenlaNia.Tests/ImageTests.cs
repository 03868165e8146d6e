/*
 * Tests two Graphic components: EmptyGraphic, which draws no vertices, and DistortionImage, which
 * builds a sprite quad and pushes its serialized distortion, noise and mask values into a
 * UI/Distortion material. Each graphic is a sized child of one canvas, and after a frame the tests
 * read the built mesh's vertices and the rendering material. One 256 by 128 texture backs the
 * sprites, so UV values can be checked against its size.
 */
using RenlaNia.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RenlaNia.Tests
{
    public class ImageTests : EngineTest
    {
        readonly Transform root;
        readonly Texture2D tex = new Texture2D(256, 128);

        public ImageTests()
        {
            root = UIObject("Canvas").transform;
            root.gameObject.AddComponent<Canvas>();
        }

        T Graphic<T>(float w, float h) where T : Graphic
        {
            var go = UIObject("Image", root);
            ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Reads vertex i of the built mesh; in these tests 0 is the bottom-left corner and 2 the
        /// top-right.
        /// </summary>
        static UIVertex Vert(Graphic g, int i)
        {
            var v = new UIVertex();
            g.mesh.PopulateUIVertex(ref v, i);
            return v;
        }

        // EmptyGraphic draws nothing; DistortionImage draws one sprite quad on the UI/Distortion material.
        [Fact]
        public void EmptyAndDistortionImagesDraw()
        {
            var empty = Graphic<EmptyGraphic>(100, 100);
            var img = Graphic<DistortionImage>(200, 100);
            img.sprite = Sprite.Create(tex, new Rect(64, 0, 128, 64), new Vector2(0.5f, 0.5f), 100);
            Frames(1);
            Assert.Equal(0, empty.mesh.currentVertCount);
            Assert.Equal(4, img.mesh.currentVertCount);
            Assert.Equal(6, img.mesh.currentIndexCount);
            // The default centre pivot puts the 200 by 100 quad at -100,-50 to 100,50.
            Assert.Equal(new Vector3(-100, -50, 0), Vert(img, 0).position);
            Assert.Equal(new Vector3(100, 50, 0), Vert(img, 2).position);
            // The sprite rect x 64..192, y 0..64 on the 256 by 128 texture gives UVs 0.25..0.75
            // across and 0..0.5 up.
            Assert.Equal(new Vector2(0.25f, 0), Vert(img, 0).uv0);
            Assert.Equal(new Vector2(0.75f, 0.5f), Vert(img, 2).uv0);
            Assert.Same(tex, img.mainTexture);
            var mat = img.materialForRendering;
            Assert.Equal("UI/Distortion", mat.shader.name);
            // With nothing set, the default strength of 0.01 applies, the source is shown and no
            // mask is used.
            Assert.Equal(0.01f, mat.GetFloat("_StrengthX"));
            Assert.True(mat.IsKeywordEnabled("SHOW_SOURCE_TEX"));
            Assert.False(mat.IsKeywordEnabled("USE_MASK"));
        }

        // preserveAspect shrinks one axis keeping the pivot; no sprite falls back to the rect quad and the material's or white texture; SetNativeSize.
        [Fact]
        public void AspectFallbackAndNativeSize()
        {
            var img = Graphic<DistortionImage>(100, 100);
            img.rectTransform.pivot = new Vector2(0, 1);
            img.sprite = Sprite.Create(tex, new Rect(0, 0, 128, 64), Vector2.zero, 200);
            img.preserveAspect = true;
            Frames(1);
            // A 2:1 sprite in a 100 square shrinks the height to 50; the top-left pivot keeps the
            // top edge, so y runs from -50 to 0.
            Assert.Equal(new Vector3(0, -50, 0), Vert(img, 0).position);
            Assert.Equal(new Vector3(100, 0, 0), Vert(img, 2).position);
            img.rectTransform.pivot = new Vector2(1, 0);
            img.sprite = Sprite.Create(tex, new Rect(0, 0, 64, 128), Vector2.zero, 200);
            Frames(1);
            // A 1:2 sprite shrinks the width to 50, and the bottom-right pivot keeps the right
            // edge, so x runs from -50 to 0.
            Assert.Equal(new Vector3(-50, 0, 0), Vert(img, 0).position);
            Assert.Equal(new Vector3(0, 100, 0), Vert(img, 2).position);

            Assert.Equal(2, img.pixelsPerUnit);
            img.SetNativeSize();
            // Native size is the 64 by 128 sprite divided by pixelsPerUnit 2.
            Assert.Equal(new Vector2(32, 64), img.rectTransform.sizeDelta);

            img.sprite = null;
            Frames(1);
            // Without a sprite the full 32 by 64 rect is drawn, so with the bottom-right pivot it
            // starts at x -32, and the UVs cover 0..1.
            Assert.Equal(new Vector3(-32, 0, 0), Vert(img, 0).position);
            Assert.Equal(new Vector2(1, 1), Vert(img, 2).uv0);
            Assert.Same(Texture2D.whiteTexture, img.mainTexture);
            var other = new Texture2D(8, 8);
            img.material = new Material(Shader.Find("UI/Distortion")) { mainTexture = other };
            // The material's own main texture takes over from the white fallback.
            Assert.Same(other, img.mainTexture);
        }

        // The serialized noise, heat and mask values and the keywords reach the material; setting a sprite updates it.
        [Fact]
        public void MaterialValues()
        {
            var img = Graphic<DistortionImage>(100, 100);
            var noise = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), Vector2.zero);
            Set(img, "m_NoiseTiling", new Vector2(2, 3));
            Set(img, "m_NoiseOffset", new Vector2(0.1f, 0.2f));
            Set(img, "m_NoiseSprite", noise);
            Set(img, "m_NoiseStrength", new Vector2(0.05f, 0.07f));
            Set(img, "m_AnimationHeatTime", 1.5f);
            Set(img, "m_UseMask", true);
            Set(img, "m_MaskAlphaInvert", true);
            Set(img, "m_ShowSourceSprite", false);
            Frames(1);
            var mat = img.materialForRendering;
            Assert.Equal(1.5f, mat.GetFloat("_HeatTime"));
            Assert.Equal(0.05f, mat.GetFloat("_StrengthX"));
            Assert.Equal(0.07f, mat.GetFloat("_StrengthY"));
            Assert.Equal(new Vector2(2, 3), mat.GetTextureScale("_NoiseTex"));
            Assert.Equal(new Vector2(0.1f, 0.2f), mat.GetTextureOffset("_NoiseTex"));
            Assert.Same(noise.texture, mat.GetTexture("_NoiseTex"));
            // Booleans reach the material as 1 or 0 floats, and the mask and source flags also
            // switch the USE_MASK and SHOW_SOURCE_TEX keywords.
            Assert.Equal(1, mat.GetFloat("_UseMask"));
            Assert.Equal(1, mat.GetFloat("_MaskAlphaInvert"));
            Assert.Equal(0, mat.GetFloat("_ShowSourceTex"));
            Assert.True(mat.IsKeywordEnabled("USE_MASK"));
            Assert.False(mat.IsKeywordEnabled("SHOW_SOURCE_TEX"));

            img.maskSprite = Sprite.Create(tex, new Rect(0, 0, 8, 8), Vector2.zero);
            img.noiseSprite = Sprite.Create(tex, new Rect(0, 0, 8, 8), Vector2.zero);
            Frames(1);
            // The material object read earlier now holds the new textures, so it is updated in
            // place rather than replaced.
            Assert.Same(tex, mat.GetTexture("_MaskTex"));
            Assert.Same(tex, mat.GetTexture("_NoiseTex"));
        }
    }
}
