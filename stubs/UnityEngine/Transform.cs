// Stand-in for the Unity engine: Transform (hierarchy and local values) and RectTransform
// (anchors, pivot, size and the rect they give). No layout is computed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get { return m_Parent; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        public virtual Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        /// <summary>
        /// Moves this transform under parent (or to the root for null), keeping its local values.
        /// </summary>
        public void SetParent(Transform parent)
        {
            if ((object)parent == (object)m_Parent) return;
            for (var p = parent; p != null; p = p.m_Parent)
                if (p == this) return;
            Messages.SendToSubtree(this, "OnBeforeTransformParentChanged");
            // Unity also sends OnTransformChildrenChanged to the old and the new parent. This stub
            // sends no such message.
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            // Unity's SetParent(parent) keeps the world position, rotation and scale by changing
            // the local values. Here the local values stay as they are, so the world placement
            // follows the new parent.
            m_Parent = parent;
            if (parent != null) parent.m_Children.Add(this);
            gameObject.RefreshActiveState();
            Messages.SendToSubtree(this, "OnTransformParentChanged");
            OnHierarchyMoved();
        }

        internal virtual void OnHierarchyMoved() { }

        internal void AttachChildSilently(Transform child)
        {
            child.m_Parent = this;
            m_Children.Add(child);
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.m_Parent)
                if (t == parent) return true;
            return false;
        }

        /// <summary>
        /// A root transform gives 0 here. Unity gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0; }

        public void SetSiblingIndex(int index)
        {
            // Root transforms are not reordered here, unlike Unity, where SetSiblingIndex changes
            // the order of the scene's roots.
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        /// <summary>
        /// Copies the local values and the place in the hierarchy of the transform this one
        /// replaces (AddComponent&lt;RectTransform&gt;) or clones (Instantiate).
        /// </summary>
        internal virtual void CopyLocalValues(Transform from)
        {
            m_LocalPosition = from.m_LocalPosition;
            m_LocalRotation = from.m_LocalRotation;
            m_LocalScale = from.m_LocalScale;
        }

        internal void TakeOver(Transform old)
        {
            CopyLocalValues(old);
            m_Parent = old.m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            foreach (var child in old.m_Children)
            {
                child.m_Parent = this;
                m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Parent = null;
        }
    }

    /// <summary>
    /// The local position is the anchored position measured from the anchor reference point in
    /// the parent's rect; offsets, size and rect are derived from the anchors, pivot and size.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100, 100);
        Vector2 m_AnchoredPosition = Vector2.zero;

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; Changed(); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; Changed(); } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; Changed(); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; Changed(); } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
                Changed();
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
                Changed();
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size;
                var canvas = m_GameObject != null ? m_GameObject.GetComponent<Canvas>() : null;
                if (canvas != null && canvas.isRootCanvas)
                    size = new Vector2(Screen.width, Screen.height);
                else if (m_Parent is RectTransform p)
                    size = Vector2.Scale(p.rect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                else
                    size = m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 AnchorReference()
        {
            if (!(m_Parent is RectTransform p)) return Vector2.zero;
            var pr = p.rect;
            var lerp = new Vector2(m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x, m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return new Vector2(pr.x + pr.width * lerp.x, pr.y + pr.height * lerp.y);
        }

        public override Vector3 localPosition
        {
            get
            {
                var p = AnchorReference() + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
                m_LocalPosition = new Vector3(0, 0, value.z);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        internal override void CopyLocalValues(Transform from)
        {
            base.CopyLocalValues(from);
            if (from is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin;
                m_AnchorMax = r.m_AnchorMax;
                m_Pivot = r.m_Pivot;
                m_SizeDelta = r.m_SizeDelta;
                m_AnchoredPosition = r.m_AnchoredPosition;
            }
            else
            {
                m_AnchoredPosition = new Vector2(from.m_LocalPosition.x, from.m_LocalPosition.y);
                m_LocalPosition = new Vector3(0, 0, from.m_LocalPosition.z);
            }
        }

        internal override void OnHierarchyMoved() { Changed(); }

        /// <summary>
        /// The rect of this transform and of the ones below it may have changed: they hear of it
        /// through OnRectTransformDimensionsChange.
        /// </summary>
        void Changed()
        {
            if (m_GameObject != null && m_GameObject.activeInHierarchy)
                Messages.SendToSubtree(this, "OnRectTransformDimensionsChange");
        }
    }
}
