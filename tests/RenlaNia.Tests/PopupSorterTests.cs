/*
 * Tests PopupSorter on one container. Registering an item reparents it into the container. Sort
 * places unregistered children first, then registered ones ordered by layer, then by order, then
 * by natural index within the layer. Items that leave the container or are destroyed drop out of
 * the sort. Names lists the children by sibling index.
 */
using System.Linq;
using RenlaNia.UI;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class PopupSorterTests : EngineTest
    {
        static string Names(Transform t)
        {
            return string.Join(",", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name));
        }

        static RectTransform Item(string name, Transform parent)
        {
            return UIObject(name, parent).transform as RectTransform;
        }

        // RegisterChild reparents; Sort orders layers by value, items by order, after the unregistered children
        [Fact]
        public void SortOrdersLayersThenItemsAboveOthers()
        {
            var box = Item("Box", null);
            var elsewhere = UIObject("Elsewhere").transform;
            Item("bg", box);
            var sorter = new PopupSorter(box);
            var w = Item("w", elsewhere);
            var d2 = Item("d2", elsewhere);
            var d1 = Item("d1", elsewhere);
            var d1b = Item("d1b", elsewhere);
            sorter.RegisterChild(w, PopupSortingLayer.Widget);
            sorter.RegisterChild(d2, PopupSortingLayer.Dialog, 2);
            sorter.RegisterChild(d1, PopupSortingLayer.Dialog, 1);
            // A raw layer value: d1b lands among the Dialog items by its order, so 100 sorts as
            // the Dialog layer.
            sorter.RegisterChild(d1b, 100, 1);
            Assert.Same(box, d1.parent);
            Assert.Equal(0, elsewhere.childCount);

            sorter.Sort();
            // d1 and d1b tie at order 1 and keep their registration order; bg stays first as an
            // unregistered child.
            Assert.Equal("bg,d1,d1b,d2,w", Names(box));
            sorter.SetSortingOrders(new[] { d1, d2 }, new[] { 3, 0 });
            sorter.SetSortingOrder(d1b, 5);
            sorter.Sort();
            Assert.Equal("bg,d2,d1,d1b,w", Names(box));
            Item("top", box);
            sorter.Sort();
            // A child added after registration stays unregistered, so it goes before every
            // registered item.
            Assert.Equal("bg,top,d2,d1,d1b,w", Names(box));
        }

        // Natural index orders equal orders; re-registering moves layers; gone, moved-out and unregistered items leave the sort
        [Fact]
        public void NaturalIndexReRegisterAndDroppedItems()
        {
            var box = Item("Box", null);
            var sorter = new PopupSorter(box);
            var a = Item("a", box);
            var b = Item("b", box);
            var c = Item("c", box);
            foreach (var t in new[] { a, b, c }) sorter.RegisterChild(t, PopupSortingLayer.Dialog);
            Assert.Equal(2, sorter.LayerNaturalIndexOf(c));
            Assert.Equal(-1, sorter.LayerNaturalIndexOf(box));

            sorter.SetLayerNaturalIndex(c, 0);
            sorter.Sort();
            Assert.Equal("c,a,b", Names(box));
            Assert.Equal(1, sorter.LayerNaturalIndexOf(a));

            // Re-registering moves b to MaskLow, where it is alone at index 0, and MaskLow sorts
            // before Dialog.
            sorter.RegisterChild(b, PopupSortingLayer.MaskLow);
            Assert.Equal(0, sorter.LayerNaturalIndexOf(b));
            sorter.Sort();
            Assert.Equal("b,c,a", Names(box));

            b.SetParent(null);
            Object.Destroy(c.gameObject);
            // After a frame c is destroyed and b has left the box, so Sort drops both.
            Frames(1);
            sorter.Sort();
            Assert.Equal(-1, sorter.LayerNaturalIndexOf(b));
            sorter.RegisterChild(b, PopupSortingLayer.Dialog);
            Assert.Same(box, b.parent);
            Assert.Equal(1, sorter.LayerNaturalIndexOf(b));

            sorter.UnregisterChild(a);
            Assert.Equal(-1, sorter.LayerNaturalIndexOf(a));
            // Removing a leaves b as the only Dialog item, at index 0.
            Assert.Equal(0, sorter.LayerNaturalIndexOf(b));
        }
    }
}
