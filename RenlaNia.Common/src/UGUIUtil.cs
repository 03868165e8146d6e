using System;
using UnityEngine;

namespace RenlaNia.Common {
    public static class UGUIUtil {
        /// <summary>
        /// Makes a GameObject that carries a RectTransform (it replaces the plain Transform) and
        /// puts it under parent with SetParentAndAlign. A null parent leaves it at the root.
        /// </summary>
        public static GameObject CreateUIObject(string name, GameObject parent) {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            UGUIUtil.SetParentAndAlign(go, parent);
            return go;
        }
        /// <summary>
        /// Puts child under parent with local position zero, local rotation identity and local
        /// scale one. Does nothing when parent is null.
        /// </summary>
        public static void SetParentAndAlign(this GameObject child, GameObject parent) {
            if (parent == null) return;

            Transform t = child.transform;
            t.SetParent(parent.transform);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
    }
}
