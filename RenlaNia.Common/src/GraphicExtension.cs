using System;
using UnityEngine;
using UnityEngine.UI;

namespace RenlaNia.Common {
    public static class GraphicExtension {
        /// <summary>
        /// Keeps the graphic's colour and replaces only its alpha.
        /// </summary>
        public static void SetAlpha(this Graphic g, float alpha) {
            Color color = g.color;
            color.a = alpha;
            g.color = color;
        }
    }
}
