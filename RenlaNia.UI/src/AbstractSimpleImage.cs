/*
 * Draws a UI sprite as one textured quad on top of MaskableGraphic, and subclasses choose the
 * sprite through activeSprite. OnPopulateMesh uses the base graphic's mesh when there is no
 * sprite. Otherwise it calls GenerateSimpleSprite, which gets the quad's corners from
 * GetDrawingDimensions and pairs them with the sprite's outer UVs. The preserveAspect setter and
 * SetNativeSize mark the graphic dirty so the mesh is rebuilt, and mainTexture and pixelsPerUnit
 * read the same activeSprite.
 */
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;


namespace RenlaNia.UI
{
    public abstract class AbstractSimpleImage : MaskableGraphic
    {
        [SerializeField]
        bool m_PreserveAspect = false;

        /// <summary>
        /// Sprite to draw; a null value sends mesh building to the base class and texture lookup to
        /// the material or white texture.
        /// </summary>
        protected abstract Sprite activeSprite { get; }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set
            {
                // SetStruct returns true only on an actual change, so assigning the same value
                // does not rebuild the mesh.
                if (SetPropertyUtil.SetStruct(ref m_PreserveAspect, value))
                    SetVerticesDirty();
            }
        }

        public override Texture mainTexture
        {
            get
            {
                // Without a sprite, a texture already on the material takes precedence over the
                // shared white texture.
                if (activeSprite == null)
                {
                    if (material != null && material.mainTexture != null)
                    {
                        return material.mainTexture;
                    }
                    return s_WhiteTexture;
                }

                return activeSprite.texture;
            }
        }


        /// <summary>
        /// Returns the quad as (left, bottom, right, top) in local space. Padding becomes fractions
        /// of the sprite's pixel size, the rect is optionally shrunk to the sprite's ratio, and
        /// then the fractions are mapped onto the rect.
        /// </summary>
        Vector4 GetDrawingDimensions(bool shouldPreserveAspect)
        {
            var padding = activeSprite == null ? Vector4.zero : DataUtility.GetPadding(activeSprite);
            var size = activeSprite == null ? Vector2.zero : new Vector2(activeSprite.rect.width, activeSprite.rect.height);

            Rect r = GetPixelAdjustedRect();
            int spriteW = Mathf.RoundToInt(size.x);
            int spriteH = Mathf.RoundToInt(size.y);

            var v = new Vector4(
                    padding.x / spriteW,
                    padding.y / spriteH,
                    (spriteW - padding.z) / spriteW,
                    (spriteH - padding.w) / spriteH);

            // Example: a 200x100 sprite (ratio 2) in a 100x100 rect (ratio 1) takes the first
            // branch and the height becomes 50; with pivot y 0.5 the rect moves up by 25, so the
            // pivot stays at the same relative point.
            if (shouldPreserveAspect && size.sqrMagnitude > 0.0f)
            {
                var spriteRatio = size.x / size.y;
                var rectRatio = r.width / r.height;

                if (spriteRatio > rectRatio)
                {
                    var oldHeight = r.height;
                    r.height = r.width * (1.0f / spriteRatio);
                    r.y += (oldHeight - r.height) * rectTransform.pivot.y;
                }
                else
                {
                    var oldWidth = r.width;
                    r.width = r.height * spriteRatio;
                    r.x += (oldWidth - r.width) * rectTransform.pivot.x;
                }
            }
            // Each fraction is scaled by the rect size and offset by the rect corner; with zero
            // padding v becomes (x, y, x+width, y+height).
            v = new Vector4(r.x + r.width * v.x, r.y + r.height * v.y, r.x + r.width * v.z, r.y + r.height * v.w);
            return v;
        }

        void GenerateSimpleSprite(VertexHelper vh, bool lPreserveAspect)
        {
            var v = GetDrawingDimensions(lPreserveAspect);
            var uv = activeSprite != null ? DataUtility.GetOuterUV(activeSprite) : Vector4.zero;

            var color32 = color;
            vh.Clear();
            // Vertices run bottom-left, top-left, top-right, bottom-right, so triangles 0-1-2 and
            // 2-3-0 cover the whole quad.
            vh.AddVert(new Vector3(v.x, v.y), color32, new Vector2(uv.x, uv.y));
            vh.AddVert(new Vector3(v.x, v.w), color32, new Vector2(uv.x, uv.w));
            vh.AddVert(new Vector3(v.z, v.w), color32, new Vector2(uv.z, uv.w));
            vh.AddVert(new Vector3(v.z, v.y), color32, new Vector2(uv.z, uv.y));

            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (activeSprite == null)
            {
                base.OnPopulateMesh(toFill);
                return;
            }
            GenerateSimpleSprite(toFill, m_PreserveAspect);
        }

        /// <summary>
        /// Ratio of the sprite's pixels per unit to the canvas reference; each defaults to 100 when
        /// the sprite or canvas is missing.
        /// </summary>
        public float pixelsPerUnit
        {
            get
            {
                var spritePixelsPerUnit = 100f;
                if (activeSprite)
                    spritePixelsPerUnit = activeSprite.pixelsPerUnit;

                float referencePixelsPerUnit = 100;
                if (canvas)
                    referencePixelsPerUnit = canvas.referencePixelsPerUnit;

                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }
        public override void SetNativeSize()
        {
            if (activeSprite != null)
            {
                // Example: a 200-pixel-wide sprite at 200 pixels per unit on a canvas with
                // reference 100 gives a ratio of 2 and a width of 100.
                float w = activeSprite.rect.width / pixelsPerUnit;
                float h = activeSprite.rect.height / pixelsPerUnit;
                // Collapsing both anchors to one point makes sizeDelta equal to the rect's actual
                // size.
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = new Vector2(w, h);
                SetAllDirty();
            }
        }
    }

}
