/*
 * Sprite graphic rendered through a distortion shader: each time UpdateMaterial runs, it pushes
 * the inspector fields into materialForRendering as floats, texture transforms, textures and
 * keywords. The sprite, noise and mask setters mark everything dirty when their value changes,
 * which brings on that material update. defaultMaterial builds a material from the UI/Distortion
 * shader on first use, and the graphic uses it when no material is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenlaNia.UI
{
    public class DistortionImage : AbstractSimpleImage
    {
        [SerializeField]
        Sprite m_Sprite;

        [SerializeField]
        Vector2 m_NoiseTiling = Vector2.one;
        [SerializeField]
        Vector2 m_NoiseOffset = Vector2.zero;
        [SerializeField]
        Sprite m_NoiseSprite = null;


        [SerializeField]
        Vector2 m_NoiseStrength = new Vector2(0.01f, 0.01f);
        [SerializeField]
        float m_AnimationHeatTime = 0;

        [SerializeField]
        bool m_UseMask = false;
        [SerializeField]
        bool m_MaskAlphaInvert = false;
        [SerializeField]
        Sprite m_MaskSprite = null;

        [SerializeField]
        bool m_ShowSourceSprite = true;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (SetPropertyUtil.SetClass(ref m_Sprite, value))
                    SetAllDirty();
            }
        }

        public Sprite noiseSprite
        {
            get { return m_NoiseSprite; }
            set
            {
                if (SetPropertyUtil.SetClass(ref m_NoiseSprite, value))
                    SetAllDirty();
            }
        }

        public Sprite maskSprite
        {
            get { return m_MaskSprite; }
            set
            {
                if (SetPropertyUtil.SetClass(ref m_MaskSprite, value))
                    SetAllDirty();
            }
        }

        /// <summary>
        /// The base class draws, sizes and textures from this sprite.
        /// </summary>
        protected override Sprite activeSprite
        {
            get
            {
                return sprite;
            }
        }

        protected override void UpdateMaterial()
        {
            base.UpdateMaterial();
            // Values go on the material actually used for rendering, after the base class has
            // updated it.
            var mat = materialForRendering;
            mat.SetFloat("_HeatTime", m_AnimationHeatTime);
            mat.SetFloat("_StrengthX", m_NoiseStrength.x);
            mat.SetFloat("_StrengthY", m_NoiseStrength.y);

            mat.SetTextureScale("_NoiseTex", m_NoiseTiling);
            mat.SetTextureOffset("_NoiseTex", m_NoiseOffset);

            // A null noise or mask sprite leaves whatever texture the material already holds.
            if (m_NoiseSprite != null)
                mat.SetTexture("_NoiseTex", m_NoiseSprite.texture);

            // Each toggle is set both as a float property and as a shader keyword.
            mat.SetFloat("_UseMask", m_UseMask ? 1 : 0);
            if (m_UseMask)
                mat.EnableKeyword("USE_MASK");
            else
                mat.DisableKeyword("USE_MASK");

            mat.SetFloat("_ShowSourceTex", m_ShowSourceSprite ? 1 : 0);
            if (m_ShowSourceSprite)
                mat.EnableKeyword("SHOW_SOURCE_TEX");
            else
                mat.DisableKeyword("SHOW_SOURCE_TEX");

            // The invert flag and mask texture are written even when masking is off.
            mat.SetFloat("_MaskAlphaInvert", m_MaskAlphaInvert ? 1 : 0);
            if (m_MaskSprite != null)
                mat.SetTexture("_MaskTex", m_MaskSprite.texture);


        }

        /// <summary>
        /// Created on first use and cached per component; HideAndDontSave keeps it out of the
        /// hierarchy and out of saved scenes.
        /// </summary>
        Material _overrideDefaultMaterial;
        public override Material defaultMaterial
        {
            get
            {
                if (_overrideDefaultMaterial == null)
                {
                    _overrideDefaultMaterial = new Material(Shader.Find("UI/Distortion"));
                    _overrideDefaultMaterial.hideFlags = HideFlags.HideAndDontSave;
                }
                return _overrideDefaultMaterial;
            }
        }
    }
}
