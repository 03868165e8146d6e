// Stand-in for the Unity engine: UnityEngine.UI. Graphics build their vertices when the frame loop
// rebuilds them, but nothing is drawn; layout groups, scroll rects and masks only keep their
// properties, and no layout is computed.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Verts.Count; } }
        public int currentIndexCount { get { return m_Indices.Count; } }

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
    }

    /// <summary>
    /// SetAllDirty, SetVerticesDirty and SetMaterialDirty mark the graphic; the frame loop then
    /// fills its mesh through OnPopulateMesh and calls UpdateMaterial.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        protected static Texture2D s_WhiteTexture { get { return Texture2D.whiteTexture; } }
        static Material s_DefaultMaterial;

        [SerializeField] Material m_Material;
        [SerializeField] Color m_Color = Color.white;

        bool m_VertsDirty;
        bool m_MaterialDirty;

        /// <summary>
        /// The vertices of the last rebuild, for reading back.
        /// </summary>
        public VertexHelper mesh { get; } = new VertexHelper();

        public Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }

        public virtual Material defaultMaterial
        {
            get
            {
                if (s_DefaultMaterial == null) s_DefaultMaterial = new Material(Shader.Find("UI/Default"));
                return s_DefaultMaterial;
            }
        }

        public Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; SetMaterialDirty(); }
        }

        /// <summary>
        /// Unity passes the material through IMaterialModifier components such as masks. This stub
        /// returns material unchanged.
        /// </summary>
        public Material materialForRendering { get { return material; } }

        public virtual Texture mainTexture { get { return s_WhiteTexture; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public void SetAllDirty()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public void SetVerticesDirty()
        {
            m_VertsDirty = true;
            EngineLoop.MarkDirty(this);
        }

        public void SetMaterialDirty()
        {
            m_MaterialDirty = true;
            EngineLoop.MarkDirty(this);
        }

        internal void Rebuild()
        {
            if (m_VertsDirty)
            {
                m_VertsDirty = false;
                mesh.Clear();
                OnPopulateMesh(mesh);
            }
            if (m_MaterialDirty)
            {
                m_MaterialDirty = false;
                UpdateMaterial();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        /// <summary>
        /// One quad over the rect, in the graphic's colour.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        protected virtual void UpdateMaterial() { }

        /// <summary>
        /// Empty for every graphic here, Image included. Unity's Image resizes its RectTransform to
        /// the sprite's pixel size.
        /// </summary>
        public virtual void SetNativeSize() { }

        /// <summary>
        /// Unity snaps the rect to pixels when the canvas is pixel perfect. Here the rect is
        /// returned as it is.
        /// </summary>
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }

        public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : s_WhiteTexture; } }
    }

    /// <summary>
    /// Text does not override OnPopulateMesh, so its mesh is the single quad from Graphic, not one
    /// quad per glyph as in Unity.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment;

        public string text { get { return m_Text; } set { m_Text = value; SetVerticesDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; SetVerticesDirty(); } }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
    }

    public class RectMask2D : UIBehaviour { }

    public struct ColorBlock
    {
        public Color normalColor;
        public Color pressedColor;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock { normalColor = Color.white, pressedColor = new Color(0.78f, 0.78f, 0.78f, 1), fadeDuration = 0.1f };
            }
        }
    }

    /// <summary>
    /// Interactable when its own flag and the CanvasGroups on it and above allow it (a group that
    /// ignores parent groups ends the walk). A state transition tints targetGraphic.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] Graphic m_TargetGraphic;

        bool m_PointerDown;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            var groups = new List<CanvasGroup>();
            for (var t = transform; t != null; t = t.parent)
            {
                t.GetComponents(groups);
                bool stop = false;
                foreach (var g in groups)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                // Only Normal, Pressed and Disabled come out here. Unity also reports Highlighted
                // and Selected from hover and selection.
                if (!IsInteractable()) return SelectionState.Disabled;
                return m_PointerDown ? SelectionState.Pressed : SelectionState.Normal;
            }
        }

        protected void DoStateTransition(SelectionState state, bool instant)
        {
            if (m_TargetGraphic == null) return;
            // Unity's colour tint cross-fades the CanvasRenderer colour over fadeDuration,
            // multiplied by colorMultiplier, and leaves Graphic.color alone. This stub sets
            // targetGraphic.color at once and ignores instant.
            m_TargetGraphic.color = state == SelectionState.Pressed ? m_Colors.pressedColor : m_Colors.normalColor;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_PointerDown = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_PointerDown = false;
            DoStateTransition(currentSelectionState, false);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;

        Vector2 m_NormalizedPosition = new Vector2(0, 1);

        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        /// <summary>
        /// Setting a different value raises onValueChanged with it, as a drag would.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (m_NormalizedPosition.Equals(value)) return;
                // Only the stored value changes here, and the event fires at once. Unity's setter
                // moves the content and raises onValueChanged later, from LateUpdate.
                m_NormalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here, so no layout is ever rebuilt. Unity queues the rect's layout for rebuild in
        /// the next canvas update.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        [SerializeField] TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// These auto-properties, like those of GridLayoutGroup, have no serialized field, so
        /// Instantiate leaves the clone at its defaults. Unity serializes these settings.
        /// </summary>
        public float spacing { get; set; }
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }
}
