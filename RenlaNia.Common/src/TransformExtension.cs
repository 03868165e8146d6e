using System;
using UnityEngine;

namespace RenlaNia.Common {
    public static class TransformExtension {
        /// <summary>
        /// Local position zero, local rotation identity and local scale one.
        /// </summary>
        public static void Reset(this Transform t) {
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        /// <summary>
        /// Stretches the rect over its whole parent: anchors at the parent's corners and no offsets.
        /// </summary>
        public static void ToFull(this RectTransform rt) {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
        }
        /// <summary>
        /// Returns the component of type T on the transform's GameObject, adding one when there is
        /// none. A destroyed component counts as missing (the engine's == treats it as null).
        /// </summary>
        public static T GetOrAddComponent<T>(this Transform t) where T : Component {
            T component = t.GetComponent<T>();
            if (component == null) component = t.gameObject.AddComponent<T>();
            return component;
        }
    }
}
