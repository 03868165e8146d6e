using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RenlaNia.UI
{
    /// <summary>
    /// Full-rect UI graphic that shows a snapshot of the main camera and blurs it in place over
    /// several frames.
    /// </summary>
    public class BlurRTGraphic : MaskableGraphic
    {
        [SerializeField]
        private Camera m_CaptureCamera;
        [SerializeField]
        private Shader m_BlurShader;
        [SerializeField]
        private RenderTexture m_SourceTexture;
        [SerializeField]
        private RenderTexture m_OutputTexture;

        public Shader blurShader
        {
            get { return m_BlurShader; }
            set { m_BlurShader = value; }
        }

        private Vector2 m_TextureSize = new Vector2(540, 960);
        private Rect m_UVRect = new Rect(0, 0, 1, 1);

        private Material blurMaterial;
        private int iterations = 20;
        private float radius = 0.8f;

        /// <summary>
        /// Blurs the snapshot in the given number of passes, one a frame.
        /// </summary>
        public void ZoomOut(int iterations = 15)
        {
            this.iterations = iterations;
            StartCoroutine(AnimBlurIn());
        }

        /// <summary>
        /// Creates a new material and two render textures on every call, sized 960 high with width
        /// from the camera aspect; at aspect 0.5625 that is 540 by 960. The material and texture
        /// of the capture before are freed.
        /// </summary>
        public void CaptureTexture()
        {
            FreeCapture();
            blurMaterial = new Material(m_BlurShader);

            m_CaptureCamera = Camera.main;

            m_TextureSize = new Vector2(m_CaptureCamera.aspect * 960, 960);

            m_OutputTexture = new RenderTexture((int)m_TextureSize.x, (int)m_TextureSize.y, 0, RenderTextureFormat.ARGB32);
            m_OutputTexture.autoGenerateMips = false;
            m_OutputTexture.filterMode = FilterMode.Bilinear;
            m_OutputTexture.Create();

            m_SourceTexture = new RenderTexture((int)m_TextureSize.x, (int)m_TextureSize.y, 0, RenderTextureFormat.ARGB32);
            m_SourceTexture.autoGenerateMips = false;
            m_SourceTexture.filterMode = FilterMode.Bilinear;
            m_SourceTexture.Create();

            // This graphic is disabled while the camera renders so the graphic does not show up in
            // its own snapshot.
            enabled = false;
            m_CaptureCamera.targetTexture = m_SourceTexture;
            RenderTexture.active = m_SourceTexture;
            m_CaptureCamera.Render();

            // The camera target is cleared after the snapshot so the camera goes back to drawing
            // to the screen.
            m_CaptureCamera.targetTexture = null;
            enabled = true;

            // From here on both fields point at the same texture, so the blur passes write into
            // the captured image; the output texture made above is freed.
            Destroy(m_OutputTexture);
            m_OutputTexture = m_SourceTexture;

            SetMaterialDirty();
        }

        private IEnumerator AnimBlurIn()
        {
            // Waits one frame so the first blur pass runs after the capture has been drawn.
            yield return null;
            if (iterations > 0 && radius > 0)
            {
                RenderTexture blurRT = new RenderTexture((int)m_TextureSize.x, (int)m_TextureSize.y, 0, RenderTextureFormat.ARGB32);
                blurRT.autoGenerateMips = false;
                blurRT.filterMode = FilterMode.Bilinear;
                blurRT.Create();
                int curr = 0;
                while (curr < iterations)
                {
                    // The radius grows by 3x each pass and reaches radius / 300 on the last pass
                    // (curr = iterations - 1); earlier passes are much smaller.
                    float iterationRadius = radius / 300 * Mathf.Pow(3, curr) / Mathf.Pow(3, iterations - 1);
                    // The sample direction turns a little each pass, up to just under 45 degrees,
                    // which spreads the blur pattern.
                    float angle = (curr) * Mathf.PI / 4 / iterations;
                    Vector2 vector = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)) * iterationRadius;
                    // Scales the offset along the shorter texture axis so the blur stays round on
                    // a texture that is not square.
                    Vector2 viewMultiplier = m_TextureSize.x > m_TextureSize.y ? new Vector2(1, 1.0f / m_TextureSize.y * m_TextureSize.x) : new Vector2(1.0f / m_TextureSize.x * m_TextureSize.y, 1);
                    Vector4 parameter = new Vector4(vector.x * viewMultiplier.x, vector.y * viewMultiplier.y, 0, 0);
                    parameter.z = -parameter.x;
                    parameter.w = -parameter.y;
                    blurMaterial.SetVector("_Parameter", parameter);
                    // Each pass runs two blits along perpendicular directions and ping-pongs
                    // through blurRT back into the output texture.
                    Graphics.Blit(m_OutputTexture, blurRT, blurMaterial, 0);
                    parameter = new Vector4(vector.y * viewMultiplier.x, -vector.x * viewMultiplier.y, 0, 0);
                    parameter.z = -parameter.x;
                    parameter.w = -parameter.y;
                    blurMaterial.SetVector("_Parameter", parameter);
                    Graphics.Blit(blurRT, m_OutputTexture, blurMaterial, 0);
                    blurRT.DiscardContents();
                    ++curr;

                    SetMaterialDirty();

                    // One pass per frame, so the blur builds up over iterations frames.
                    yield return null;
                }
                Destroy(blurRT);
            }
        }

        /// <summary>
        /// The material and texture of the last capture go with the graphic.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            FreeCapture();
        }

        /// <summary>
        /// Frees the material and texture a capture made; there are none before the first capture.
        /// </summary>
        private void FreeCapture()
        {
            if (blurMaterial != null)
            {
                Destroy(blurMaterial);
                Destroy(m_SourceTexture);
            }
        }

        public override Texture mainTexture
        {
            get
            {
                return m_OutputTexture;
            }
        }

        /// <summary>
        /// Draws one quad over the pixel-adjusted rect, mapped to the full texture through
        /// m_UVRect.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = GetPixelAdjustedRect();
            var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);

            Color32 color32 = color;
            vh.AddVert(new Vector3(v.x, v.y), color32, new Vector2(m_UVRect.xMin, m_UVRect.yMin));
            vh.AddVert(new Vector3(v.x, v.w), color32, new Vector2(m_UVRect.xMin, m_UVRect.yMax));
            vh.AddVert(new Vector3(v.z, v.w), color32, new Vector2(m_UVRect.xMax, m_UVRect.yMax));
            vh.AddVert(new Vector3(v.z, v.y), color32, new Vector2(m_UVRect.xMax, m_UVRect.yMin));

            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }
}
