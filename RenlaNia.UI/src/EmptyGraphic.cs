/*
 * An invisible MaskableGraphic: its mesh is emptied on every rebuild, so nothing is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenlaNia.UI
{
    public class EmptyGraphic : MaskableGraphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
