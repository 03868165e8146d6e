/*
 * Keeps popup transforms under one container in a stacking order built from an integer sorting
 * layer and an order within that layer. RegisterChild records a target in its layer, creating the
 * layer on first use, and reparents the target to the container. The setters only change order or
 * list position, so nothing moves on screen until Sort runs. Sort orders layers and items
 * ascending, drops entries whose transform is gone or has left the container, then moves each
 * remaining item to the end of the sibling list, so higher entries are drawn on top. The file also
 * holds plain data holders for messages and popup groups.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
namespace RenlaNia.UI
{
    public class PopupSorter
    {
        RectTransform _container;
        List<PopupLayer> _layers = new List<PopupLayer>();


        public PopupSorter(RectTransform container)
        {
            _container = container;
        }
        /// <summary>
        /// Layers are matched by value; returns null when no layer has that value.
        /// </summary>
        PopupLayer GetLayer(int layerId) => _layers.Find(layer => layer.value == layerId);

        PopupItem GetPopupItem(RectTransform t)
        {
            TransformIndexOf(t, out int layerIndex, out int itemIndex);
            return layerIndex > -1 && itemIndex > -1 ? _layers[layerIndex].items[itemIndex]: null;
        }

        /// <summary>
        /// Linear search over all layers. Both indexes stay -1 when the transform is not
        /// registered, and itemIndex is the position within the item's own layer.
        /// </summary>
        void TransformIndexOf(RectTransform t, out int layerIndex, out int itemIndex)
        {
            layerIndex = -1;
            itemIndex = -1;
            for (int i = 0; i < _layers.Count; i++)
            {
                for (int j = 0; j < _layers[i].items.Count; j++)
                {
                    if (_layers[i].items[j].transform == t)
                    {
                        itemIndex = j;
                        break;
                    }
                }
                if (itemIndex > -1) 
                {
                    layerIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// A known target that changes layer moves to the end of the new layer, and its order is
        /// always overwritten. A new target also records its parent at the time of registration.
        /// </summary>
        public void RegisterChild(RectTransform target, int sortingLayer, int order = 0)
        {
            PopupLayer popupLayer = GetLayer(sortingLayer);
            if (popupLayer == null) 
            {
                popupLayer = new PopupLayer() { value = sortingLayer };
                _layers.Add(popupLayer);
            }
            TransformIndexOf(target, out int lIndex, out int iIndex);
            PopupItem popupItem = null;
            if (lIndex > -1 && iIndex > -1)
                popupItem = _layers[lIndex].items[iIndex];
            if (popupItem != null)
            {
                    PopupLayer lastLayer = _layers[lIndex];
                    if (lastLayer != popupLayer) 
                    {
                        lastLayer.items.RemoveAt(iIndex);
                        popupLayer.items.Add(popupItem);
                    }
                popupItem.order = order;
            }
            else
            {
                popupItem = new PopupItem() { transform = target, order = order, oldParent = target.parent };
                popupLayer.items.Add(popupItem);
            }
            // Reparenting happens on every call, even for targets that were already registered.
            target.SetParent(_container);
        }

        public void RegisterChild(RectTransform target, PopupSortingLayer sortingLayer, int order = 0)
        {
            RegisterChild(target, (int)sortingLayer, order);
        }

        /// <summary>
        /// Only the bookkeeping entry is removed; the transform keeps its current parent and
        /// sibling position.
        /// </summary>
        public void UnregisterChild(RectTransform target)
        {
            TransformIndexOf(target, out int lIndex, out int iIndex);
            if (lIndex > -1 && iIndex > -1)
                _layers[lIndex].items.RemoveAt(iIndex);
        }


        public void SetSortingOrder(RectTransform target, int order)
        {
            PopupItem popupItem = GetPopupItem(target);
            if (popupItem != null)
                popupItem.order = order;
        }

        /// <summary>
        /// targets and orders are parallel arrays, so orders must be at least as long as targets;
        /// unregistered targets are skipped.
        /// </summary>
        public void SetSortingOrders(RectTransform[] targets, int[] orders)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                PopupItem popupItem = GetPopupItem(targets[i]);
                if (popupItem != null)
                    popupItem.order = orders[i];
            }
        }

        /// <summary>
        /// The natural index is the position in the layer's list. It breaks ties between equal
        /// orders, because OrderBy in Sort keeps equal items in list order. newIndex applies after
        /// removal, so it must lie between 0 and the layer's item count minus one.
        /// </summary>
        public void SetLayerNaturalIndex(RectTransform target, int newIndex)
        {
            TransformIndexOf(target, out int lIndex, out int iIndex);
            if (lIndex > -1 && iIndex > -1)
            {
                if (iIndex != newIndex) 
                {
                    PopupItem popupItem = _layers[lIndex].items[iIndex];
                    _layers[lIndex].items.RemoveAt(iIndex);
                    _layers[lIndex].items.Insert(newIndex, popupItem);
                }
            }
        }

        /// <summary>
        /// Returns -1 for unregistered targets; the index counts within the target's layer, not
        /// across layers.
        /// </summary>
        public int LayerNaturalIndexOf(RectTransform target)
        {
            TransformIndexOf(target, out int lIndex, out int iIndex);
            return iIndex;
        }


        public void Sort()
        {
            // Example: layers Dialog (100) and Message (600) end up in that order, so Message
            // items are placed last and drawn above dialogs.
            _layers = _layers.OrderBy(layer => layer.value).ToList();
            foreach (var layer in _layers)
                layer.items = layer.items.OrderBy(item => item.order).ToList();

            // Iterating backwards keeps RemoveAt from skipping the element after a removed one; a
            // destroyed transform compares equal to null.
            for (int i = _layers.Count - 1; i >= 0; i--)
            {
                for (int j = _layers[i].items.Count - 1; j >= 0; j--)
                {
                    if (_layers[i].items[j].transform == null || !_layers[i].items[j].transform.IsChildOf(_container))
                    {
                        _layers[i].items.RemoveAt(j);
                    }
                }
            }
            // Sorted popups take the last sibling slots, leaving unregistered children below them.
            // Example: 10 children, 4 popups, slots 6 to 9. Each one moves to the last slot in
            // turn, so an unregistered child above a popup ends up below them all.
            for (int i = 0; i < _layers.Count; i++)
            {
                for (int j = 0; j < _layers[i].items.Count; j++)
                {
                    _layers[i].items[j].transform.SetSiblingIndex(_container.childCount - 1);
                }
            }
        }

        /// <summary>
        /// One sorting layer: value is its sort key, and items holds its entries in natural order.
        /// </summary>
        class PopupLayer
        {
            public int value = 0;
            public List<PopupItem> items = new List<PopupItem>();
        }



        /// <summary>
        /// Registered popup: order sorts it within its layer.
        /// </summary>
        class PopupItem
        {
            public Transform transform;
            public int order;
            public Transform oldParent;
        }
    }

    /// <summary>
    /// Text, optional title and arguments of one message.
    /// </summary>
    internal class MessageData
    {
        internal MessageData(string msg, string title = null, object args = null)
        {
            this.msg = msg;
            this.title = title;
            this.args = args;
        }

        internal string msg;
        internal string title;
        internal object args;
    }

    /// <summary>
    /// Bookkeeping for one popup view; the default of true for isModal is always replaced by the
    /// constructor argument.
    /// </summary>
    internal class PopupViewGroup
    {
        internal PopupViewGroup(string key, bool isModal, UIView view)
        {
            this.key = key;
            this.isModal = isModal;
            this.view = view;
        }

        internal string key;
        internal bool isModal = true;
        internal ModalOverlay overlay;
        internal UIView view;
        internal string openEffectTag;
        internal string closeEffectTag;
        internal bool isClosing = false;
        internal bool isOpening = false;
        internal int sortingOrder = 0;
    }
}
