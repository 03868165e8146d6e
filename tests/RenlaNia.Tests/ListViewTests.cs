/*
 * Drives UIListView end to end: each test builds a 400×400 list through NewList, adds items, then
 * advances frames so layout and view reuse can run. It then checks content size, which indices
 * hold views, selection, events and animation poses. With the default template every item is
 * 160×42 and spacing is 10, so items sit on a 52 pitch vertically and a 170 pitch horizontally;
 * most expected numbers below follow from that. Only indices that overlap the viewport get a view,
 * and scrolling rebinds released views to the items that newly come into view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenlaNia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Mode = RenlaNia.UI.UIListView.LayoutMode;

namespace RenlaNia.Tests
{
    public class ListViewTests : EngineTest
    {
        // An item view that measures to its item's IntTag.
        public class SizedItem : UIListView.UIListItemViewBase
        {
            /// <summary>
            /// Square size equal to IntTag: AddItem(42) measures 42×42 and AddItem(300) measures
            /// 300×300.
            /// </summary>
            public override Vector2 MeasureSize(UIListView.ListItem item) { return new Vector2(item.IntTag, item.IntTag); }
        }

        // A list 400x400 under a root canvas; the template sits in an inactive holder outside the list.
        static UIListView NewList(Mode mode = Mode.Vertical, int count = 0, System.Action<UIListView> setup = null, bool sized = false)
        {
            var canvas = UIObject("Canvas");
            canvas.AddComponent<Canvas>();
            var holder = UIObject("Templates", canvas.transform);
            // The holder is deactivated before any template is created under it, so the template
            // never shows up on the canvas.
            holder.SetActive(false);
            var go = UIObject("List", canvas.transform);
            ((RectTransform)go.transform).sizeDelta = new Vector2(400, 400);
            var list = go.AddComponent<UIListView>();
            Set(list, "m_ScrollRect", go.AddComponent<ScrollRect>());
            // The layout mode is written into the private m_LayoutSetting object through
            // reflection. It and the setup callback both run before Init, so grid constraints,
            // axis and padding are in place when the list builds its layout.
            Set(typeof(UIListView).GetField("m_LayoutSetting", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list), "layoutMode", mode);
            setup?.Invoke(list);
            if (sized)
            {
                // AutoItemSize is turned on before Init with the SizedItem template, so each
                // item's size comes from MeasureSize instead of the template's size.
                list.AutoItemSize = true;
                list.Init((RectTransform)UIObject("Sized", holder.transform).AddComponent<SizedItem>().transform);
            }
            else
            {
                Set(list, "m_ItemTemplate", UIListView.CreateDefaultItemTemplate(holder));
                list.Init();
            }
            for (int i = 0; i < count; i++) list.AddItem("A" + i);
            // Three frames let the added items lay out and get their views before the caller
            // asserts.
            Frames(3);
            return list;
        }

        /// <summary>
        /// Only valid for lists built with the default template. ItemToView gives null for an index
        /// without a view, and the cast of null stays null.
        /// </summary>
        static UIListItemViewStandard View(UIListView list, int i) { return (UIListItemViewStandard)list.ItemToView(i); }

        // A vertical list sizes its content, gives views only to the items in view and reuses them when scrolled.
        [Fact]
        public void VerticalListShowsItemsInViewAndReusesViews()
        {
            var list = NewList(Mode.Vertical, 20);
            // 20 × 42 + 19 × 10 = 1030 high; the 160 width is the default template's.
            Assert.Equal(new Vector2(160, 1030), list.ContentSize);
            var group = list.ItemPanel.GetComponent<VerticalLayoutGroup>();
            Assert.Equal(10, group.spacing);
            // Item 7 starts at 7 × 52 = 364, inside the 400 view. Item 8 starts at 416, so it gets
            // no view.
            Assert.Equal(Enumerable.Range(0, 8), list.InViewItemIndices);
            Assert.Equal("A3", View(list, 3).CaptionText.text);
            Assert.Null(list.ItemToView(10));
            var views = Enumerable.Range(0, 8).Select(i => list.ItemToView(i)).ToList();

            // Item 10 starts at 520, so the view covers 520–920, and item 17 (884–926) is the last
            // one it touches.
            list.ScrollTo(10);
            Frames(1);
            Assert.Equal(Enumerable.Range(10, 8), list.InViewItemIndices);
            Assert.Equal(list.GetScrollNormalizedPosition(10), list.GetScrollRectPos());
            Assert.Equal("A10", View(list, 10).CaptionText.text);
            Assert.Null(list.ItemToView(0));
            // There are still 8 children, and the next line shows they are the same 8 view
            // objects, now bound to items 10–17.
            Assert.Equal(8, list.ItemPanel.childCount);
            Assert.All(Enumerable.Range(10, 8), i => Assert.Contains(list.ItemToView(i), views));

            ((RectTransform)list.transform).sizeDelta = new Vector2(400, 800);
            Frames(1);
            Assert.Equal(Enumerable.Range(3, 17), list.InViewItemIndices);
            Assert.Equal(17, list.ItemPanel.childCount);
        }

        // Every AddItem / AddItemAt form, removal by item and index, UpdateItem and SetItemsByCustomObject.
        [Fact]
        public void AddRemoveAndUpdateItems()
        {
            var list = NewList();
            // The overloads fill these fields: caption, content, tag; caption, content, IntTag,
            // interactable; IntTag, custom object; caption, custom object. The expected string
            // below shows which field each argument lands in.
            list.AddItem("a", "x", "t");
            list.AddItem("b", "y", 3, false);
            list.AddItem(4, "o");
            list.AddItem("d", 9);
            var e = list.AddItemAt(0, "e");
            list.AddItemAt(2, "f", "z", "u");
            list.AddItemAt(6, "g", "w", 5);
            // Order trace: [a,b,4,d], then e at 0, f at 2, g at 6 (the end of 7 items), then this
            // item at 1, giving e,h,a,f,b,4,d,g.
            var h = list.AddItemAt(1, 6, "p", false);
            Frames(1);
            Assert.Equal("e,,,0,,True|,,,6,p,False|a,x,t,0,,True|f,z,u,0,,True|b,y,,3,,False|,,,4,o,True|d,,,0,9,True|g,w,,5,,True",
                string.Join("|", list.DataCollection.Select(i => $"{i.Caption},{i.Content},{i.Tag},{i.IntTag},{i.CustomObject},{i.Interactable}")));
            Assert.Equal("f", View(list, 3).CaptionText.text);
            // Data with interactable false disables its view, and item h's view shows half Alpha.
            Assert.False(list.ItemToView(4).interactable);
            Assert.Equal(0.5f, list.ItemToView(1).Alpha);

            // Removing h and then index 0 (e) leaves a,f,b,4,d,g. The removed item's ItemIndex
            // becomes -1 and it has no view.
            list.RemoveItem(h);
            list.RemoveItem(0);
            Frames(1);
            Assert.Equal(6, list.ItemCount);
            Assert.True(e.ItemIndex == -1 && list.ItemToView(e) == null);
            Assert.Equal(2, list.ItemIndexOf(list.DataCollection.First(i => i.Caption == "b")));
            // Index 6 is one past the end, so GetItem returns null.
            Assert.Null(list.GetItem(6));
            Assert.Equal("a", View(list, 0).CaptionText.text);
            // In a vertical list the layout index is column 0, with the row equal to the item
            // index.
            Assert.Equal(new[] { 0, 3 }, list.ItemLayoutIndexOf(3));

            var old = list.GetItem(1);
            var view = list.ItemToView(1);
            UIListView.ListItem committed = null;
            list.onItemCommit.AddListener(i => committed = i);
            // UpdateItem stores a new ListItem that keeps the old uniqueId and raises onItemCommit
            // with it. It rebinds the existing view, which picks up interactable false.
            list.UpdateItem(1, 42, "n", false);
            var updated = list.GetItem(1);
            Assert.True(updated != old && updated.uniqueId == old.uniqueId && committed == updated);
            Assert.Same(updated, view.Data);
            Assert.False(view.interactable);

            list.SetItemsByCustomObject(new object[] { "p", "q" });
            Frames(1);
            Assert.Equal("q", list.GetItem(1).CustomObject);
            Assert.Equal(new[] { 0, 1 }, list.InViewItemIndices);
            // Eight views were built while eight items were listed. With two items bound, the
            // other six stay in the panel, marked released.
            Assert.Equal(6, list.ItemPanel.GetComponentsInChildren<UIListView.UIListItemViewBase>(true).Count(v => v.isReleased));
            list.RemoveAllItems();
            Frames(1);
            Assert.Equal(0, list.ItemCount);
            Assert.Empty(list.InViewItems);
            Assert.All(list.ItemPanel.GetComponentsInChildren<UIListView.UIListItemViewBase>(true), v => Assert.True(v.isReleased));
            // Items added while the list is inactive get no views. Re-enabling binds them at once,
            // with no frame in between.
            list.gameObject.SetActive(false);
            list.AddItem("late");
            Frames(1);
            Assert.Empty(list.InViewItemIndices);
            list.gameObject.SetActive(true);
            Assert.Equal("late", View(list, 0).CaptionText.text);
        }

        // Horizontal and grid content sizes, layout groups and layout indices (grid constraintCount from LayoutRow on the vertical axis).
        [Fact]
        public void HorizontalAndGridLayouts()
        {
            var h = NewList(Mode.Horizontal, 5);
            // 5 × 160 + 4 × 10 = 840.
            Assert.Equal(840, h.ContentSize.x);
            Assert.Equal(10, h.ItemPanel.GetComponent<HorizontalLayoutGroup>().spacing);
            // On a 170 pitch, item 2 starts at 340 < 400, while item 3 starts at 510.
            Assert.Equal(new[] { 0, 1, 2 }, h.InViewItemIndices);
            Assert.Equal(new[] { 3, 0 }, h.ItemLayoutIndexOf(3));
            // Scrolling to item 3 runs into the end of the 440 range (840 − 400), so items 2–4 are
            // in view. The item panel sits at item 2's offset, 2 × 170 = 340.
            h.ScrollTo(3);
            Frames(1);
            Assert.Equal(new[] { 2, 3, 4 }, h.InViewItemIndices);
            Assert.Equal(340, h.ItemPanel.anchoredPosition.x);

            // On the vertical axis, LayoutRow 3 becomes a fixed row count. Ten items fill 4
            // columns: 4 × 160 + 3 × 10 = 670 wide. Item 5 is in column 5 / 3 = 1, row 5 % 3 = 2.
            var v = NewList(Mode.Grid, 10, l => { l.LayoutRow = 3; l.LayoutColumn = 1; l.StartAxis = GridLayoutGroup.Axis.Vertical; });
            var g = v.ItemPanel.GetComponent<GridLayoutGroup>();
            Assert.Equal(GridLayoutGroup.Constraint.FixedRowCount, g.constraint);
            Assert.Equal(3, g.constraintCount);
            Assert.Equal(new Vector2(160, 42), g.cellSize);
            Assert.Equal(new Vector2(670, 400), v.ContentSize);
            Assert.Equal(Enumerable.Range(0, 10), v.InViewItemIndices);
            Assert.True(v.GetItem(5).ColIndex == 1 && v.GetItem(5).RowIndex == 2);

            // On the horizontal axis there are 2 fixed columns and 5 rows, so the height is 5 × 42
            // + 4 × 10 = 250. Item 5 is in row 5 / 2 = 2, column 5 % 2 = 1.
            var c = NewList(Mode.Grid, 10, l => { l.LayoutColumn = 2; l.StartAxis = GridLayoutGroup.Axis.Horizontal; });
            g = c.ItemPanel.GetComponent<GridLayoutGroup>();
            Assert.Equal(GridLayoutGroup.Constraint.FixedColumnCount, g.constraint);
            Assert.Equal(2, g.constraintCount);
            Assert.Equal(new Vector2(400, 250), c.ContentSize);
            Assert.True(c.GetItem(5).ColIndex == 1 && c.GetItem(5).RowIndex == 2);
        }

        // A grid on the vertical axis with fewer items than slots, and an empty one, updates without errors.
        [Fact]
        public void SparseGridUpdatesWithoutErrors()
        {
            // Covers an empty grid and a 2-row grid with 3 items, whose second column is only half
            // full. Both must still build the group, and every item must get a view.
            var empty = NewList(Mode.Grid, 0, l => l.LayoutRow = 2);
            Assert.NotNull(empty.ItemPanel.GetComponent<GridLayoutGroup>());
            var list = NewList(Mode.Grid, 3, l => l.LayoutRow = 2);
            Assert.NotNull(list.ItemPanel.GetComponent<GridLayoutGroup>());
            Assert.Equal(new[] { 0, 1, 2 }, list.InViewItemIndices);
            Assert.NotNull(list.ItemToView(2));
        }

        // AutoItemSize measures each item (inserts, removals, SetItemSize, RemeasureItemSize) and scroll positions count the padding.
        [Fact]
        public void AutoItemSizeUsesMeasuredSizes()
        {
            // Padding is 20 top and 2 bottom: 19 × 42 + 18 × 10 + 22 = 1000, right after AddItem
            // with no frame. Item 10 starts at 20 + 10 × 52 = 540 of a 600 range, so y is 1 −
            // 540/600 = 0.1.
            var list = NewList(Mode.Vertical, 0, l => l.Padding = new RectOffset(0, 0, 20, 2), true);
            for (int i = 0; i < 19; i++) list.AddItem(42);
            Assert.Equal(1000, list.ContentSize.y);
            Assert.Equal(0.1f, list.GetScrollNormalizedPosition(10).y, 4);

            // A 100-high item adds 100 + 10, giving 1110, and its view's minHeight takes the
            // measured height.
            list.AddItemAt(1, 100);
            Frames(1);
            Assert.Equal(1110, list.ContentSize.y);
            Assert.Equal(100, list.ItemToView(1).minHeight);
            // Removing a 42 item takes 52 off at once, giving 1058. Item 1 now starts at 20 + 42 +
            // 10 = 72 of a 658 range.
            list.RemoveItem(2);
            Assert.Equal(1058, list.ContentSize.y);
            Assert.Equal(1 - 72f / 658, list.GetScrollNormalizedPosition(1).y, 4);

            // SetItemSize overrides the measured size (+18, giving 1076). RemeasureItemSize calls
            // MeasureSize again, which restores 42 and 1058.
            list.SetItemSize(0, new Vector2(160, 60));
            Frames(1);
            Assert.Equal(1076, list.ContentSize.y);
            Assert.Equal(60, list.ItemToView(0).minHeight);
            list.RemeasureItemSize(0);
            Frames(1);
            Assert.Equal(1058, list.ContentSize.y);
            Assert.Equal(42, list.ItemToView(0).minHeight);

            // Left padding 20: 5 × 300 + 4 × 10 + 20 = 1560, leaving a range of 1160. Item 2
            // starts at 20 + 2 × 310 = 640. The x axis is not inverted, so its position is
            // 640/1160.
            var h = NewList(Mode.Horizontal, 0, l => l.Padding = new RectOffset(20, 0, 0, 0), true);
            for (int i = 0; i < 5; i++) h.AddItem(300);
            Assert.Equal(1560, h.ContentSize.x);
            Assert.Equal(640f / 1160, h.GetScrollNormalizedPosition(2).x, 4);
            // With the left edge at 200 the view shows 200–600: item 0 (20–320) and item 1
            // (330–630), but not item 2 at 640.
            h.ScrollTo(new Vector2(200f / 1160, 1));
            Frames(1);
            Assert.Equal(new[] { 0, 1 }, h.InViewItemIndices);
        }

        // A click selects (single) or toggles (multiple); the selection follows inserts and removals.
        [Fact]
        public void ClickSelectsAndSelectionFollowsChanges()
        {
            var list = NewList(Mode.Vertical, 8);
            var changes = new List<int>();
            var clicked = new List<string>();
            list.onSelectChanged.AddListener(changes.Add);
            list.onItemPointerClick.AddListener(i => clicked.Add(i.Caption));
            Click(list.ItemToView(2).gameObject);
            Click(list.ItemToView(3).gameObject);
            // In single mode a click on the already selected item raises no onSelectChanged, yet
            // onItemPointerClick still fires.
            Click(list.ItemToView(3).gameObject);
            Assert.Equal(new[] { 2, 3 }, changes);
            Assert.Equal(new[] { "A2", "A3", "A3" }, clicked);
            Assert.Equal("A3", list.SelectedItem.Caption);
            Assert.True(list.GetItem(3).Selected && !list.GetItem(2).Selected);

            list.AllowMultipleSelection = true;
            Click(list.ItemToView(5).gameObject);
            Click(list.ItemToView(1).gameObject);
            // In multiple mode a click toggles: 5 and 1 join the selection, and 3 leaves it.
            Click(list.ItemToView(3).gameObject);
            Assert.Equal(new[] { 1, 5 }, list.SelectedIndices);
            list.SelectItem(6);
            Assert.Equal(new[] { "A1", "A5", "A6" }, list.SelectedItems.Select(i => i.Caption));
            // The selection follows items, not indices. Inserting at 0 moves 1, 5 and 6 to 2, 6
            // and 7. Removing index 6 (A5) drops it. Removing the unselected index 4 shifts A6
            // down to 5.
            list.AddItemAt(0, "new");
            Assert.Equal(new[] { 2, 6, 7 }, list.SelectedIndices);
            list.RemoveItem(6);
            Assert.Equal(new[] { 2, 6 }, list.SelectedIndices);
            list.RemoveItem(4);
            Assert.Equal(new[] { 2, 5 }, list.SelectedIndices);
            // After this the selection is {2, 6}. Switching to single mode keeps only 2, the
            // first, and reports it in one onSelectChanged.
            list.DeselectItem(list.GetItem(5));
            list.SelectItem(list.GetItem(6));
            changes.Clear();
            list.AllowMultipleSelection = false;
            Assert.Equal(new[] { 2 }, list.SelectedIndices);
            Assert.Equal(new[] { 2 }, changes);
            Click(list.ItemToView(2).gameObject);
            Assert.Equal(2, list.SelectedIndex);

            // With allowSelectOnPointerClick off, a click leaves the selection as it was.
            list.allowSelectOnPointerClick = false;
            Click(list.ItemToView(4).gameObject);
            Assert.Equal(2, list.SelectedIndex);
            // Clearing the list resets SelectedIndex to -1 and raises onSelectChanged with -1.
            list.RemoveAllItems();
            Assert.Equal(-1, list.SelectedIndex);
            Assert.Equal(-1, changes.Last());
        }

        // Pointer, commit and remove-from-view events (once per event after views are reused); Interactable and Alpha on the list's CanvasGroup.
        [Fact]
        public void ItemEventsAndListState()
        {
            var list = NewList(Mode.Vertical, 0);
            var log = new List<string>();
            list.onItemCommit.AddListener(i => log.Add("commit " + i.Caption));
            list.onItemRemoveFromView.AddListener(i => log.Add("remove " + i.Caption));
            list.onItemPointerClick.AddListener(i => log.Add("click " + i.Caption));
            list.onItemPointerDown.AddListener(i => log.Add("down " + i.Caption));
            list.onItemPointerEnter.AddListener(i => log.Add("enter " + i.Caption));
            list.onItemPointerExit.AddListener(i => log.Add("exit " + i.Caption));
            // The listeners are attached before any item exists, so every commit is logged.
            for (int i = 0; i < 20; i++) list.AddItem("A" + i);
            Frames(1);
            // Only the 8 items that get views are committed.
            Assert.Equal(Enumerable.Range(0, 8).Select(i => "commit A" + i), log);
            // Scrolling to the end takes 8 items out of view, and scrolling back takes out 8 more.
            // A0 is committed a second time when it gets a view again.
            list.ScrollTo(19);
            Frames(1);
            list.ScrollTo(0);
            Frames(1);
            Assert.Equal(16, log.Count(s => s.StartsWith("remove")));
            Assert.Equal(2, log.Count(s => s == "commit A0"));
            log.Clear();
            var go = list.ItemToView(1).gameObject;
            // One PointerEventData serves all four events. Each event reaches its list listener
            // exactly once, even though this view has been rebound.
            var e = new PointerEventData(null);
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerDownHandler);
            Click(go);
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerExitHandler);
            Assert.Equal(new[] { "enter A1", "down A1", "click A1", "exit A1" }, log);

            // Interactable and Alpha act on the list's own CanvasGroup, and turning interaction
            // off also stops raycasts.
            list.Interactable = false;
            list.Alpha = 0.3f;
            var group = list.GetComponent<CanvasGroup>();
            Assert.False(group.interactable || group.blocksRaycasts);
            Assert.Equal(0.3f, group.alpha);
            list.Interactable = true;
            Assert.True(group.interactable && group.blocksRaycasts);
        }

        // Dragging the ScrollRect updates the items in view, ScrollTo does so with no ScrollRect; a grid reports its fully visible items when they change.
        [Fact]
        public void ScrollChangesItemsInViewAndFullInView()
        {
            var list = NewList(Mode.Vertical, 20);
            Assert.True(list.ScrollRect.vertical && !list.ScrollRect.horizontal);
            // At 0.25 normalized, 0.75 × 630 = 472.5 lies above the view. Item 9 (468–510) through
            // item 16 (832–874) overlap 472.5–872.5. The item panel moves to item 9's offset, −9 ×
            // 52 = −468.
            list.ScrollRect.normalizedPosition = new Vector2(0, 0.25f);
            Frames(1);
            Assert.Equal(Enumerable.Range(9, 8), list.InViewItemIndices);
            Assert.Equal(-468, list.ItemPanel.anchoredPosition.y);
            // Without a ScrollRect, ScrollTo still moves the content and refreshes the views
            // within two frames.
            var bare = NewList(Mode.Vertical, 20, l => Set(l, "m_ScrollRect", null));
            bare.ScrollTo(10);
            Frames(2);
            Assert.Contains(10, bare.InViewItemIndices);

            var full = new List<int[]>();
            // The listener is added before Init and before any item, so every onFullInViewChanged
            // call is recorded.
            var grid = NewList(Mode.Grid, 0, l => { l.LayoutColumn = 2; l.StartAxis = GridLayoutGroup.Axis.Horizontal; l.onFullInViewChanged.AddListener(full.Add); });
            for (int i = 0; i < 40; i++) grid.AddItem("A" + i);
            Frames(1);
            // 40 items in 2 columns make 20 rows. Row 6 ends at 354 < 400 but row 7 ends at 406,
            // so items 0–13 are fully visible.
            Assert.Equal(Enumerable.Range(0, 14), full.Last());
            // Item 7 is in row 3, at 3 × 52 = 156 of the 630 range.
            Assert.Equal(1 - 156f / 630, grid.GetScrollNormalizedPosition(7).y, 4);
            // With the top at 130, rows 2 (104–146) through 10 (520–562) touch the view, which is
            // items 4–21. Rows 3 (156–198) through 9 (468–510) fit fully, so the full set starts
            // at item 6.
            grid.ScrollTo(new Vector2(0, 1 - 130f / 630));
            Frames(1);
            Assert.Equal(Enumerable.Range(4, 18), grid.InViewItemIndices);
            Assert.Equal(6, full.Last()[0]);
            // A further frame with no change reports nothing, so there are two reports in all.
            Frames(1);
            Assert.Equal(2, full.Count);
        }

        static string Pose(UIListView.UIListItemViewBase view)
        {
            // Reads the first child's scale, CanvasGroup alpha and local y, which are the values
            // the item animations change.
            var t = view.transform.GetChild(0);
            return $"{t.localScale.x:F2}/{t.GetComponent<CanvasGroup>().alpha:F2}/{t.localPosition.y:F0}";
        }

        // New views play the enter animation one after another; PlayItemsExitAnim / PlayItemsEnterAnim stagger over the items in view.
        [Fact]
        public void ItemAnimationsAreStaggered()
        {
            var list = NewList(Mode.Vertical, 0);
            for (int i = 0; i < 5; i++) list.AddItem("A" + i);
            Frames(3);
            // The enter animation starts view by view. View 0 has left the start pose 0.85/0/0,
            // while view 4 is still waiting in it.
            Assert.NotEqual("0.85/0.00/0", Pose(list.ItemToView(0)));
            Assert.Equal("0.85/0.00/0", Pose(list.ItemToView(4)));
            Seconds(0.5f);
            Assert.All(Enumerable.Range(0, 5), i => Assert.Equal("1.00/1.00/0", Pose(list.ItemToView(i))));

            // The exit animation starts from the last view. All views end at scale 0.85, alpha 0
            // and y 100.
            list.PlayItemsExitAnim();
            Frames(3);
            Assert.NotEqual("1.00/1.00/0", Pose(list.ItemToView(4)));
            Assert.Equal("1.00/1.00/0", Pose(list.ItemToView(0)));
            Seconds(0.5f);
            Assert.All(Enumerable.Range(0, 5), i => Assert.Equal("0.85/0.00/100", Pose(list.ItemToView(i))));

            // Enter puts every view back in the start pose within one frame, then plays each to
            // 1/1/0.
            list.PlayItemsEnterAnim();
            Frames(1);
            Assert.All(Enumerable.Range(0, 5), i => Assert.Equal("0.85/0.00/0", Pose(list.ItemToView(i))));
            Seconds(0.5f);
            Assert.All(Enumerable.Range(0, 5), i => Assert.Equal("1.00/1.00/0", Pose(list.ItemToView(i))));
        }

        // The default template (made under an active parent) and the holders Init builds; a
        // standard item shows its caption, the selection tint and the data's interactable.
        [Fact]
        public void StandardItemShowsCaptionSelectionAndInteractable()
        {
            var parent = UIObject("Parent");
            // Unlike NewList's holder, this parent is active. The template's root Image is its
            // BgImage, and its first child holds the caption text.
            var template = UIListView.CreateDefaultItemTemplate(parent);
            Assert.Same(template.GetComponent<Image>(), template.BgImage);
            Assert.Same(template.CaptionText.transform, template.transform.GetChild(0));
            Assert.Equal("Caption", template.CaptionText.text);

            var list = NewList(Mode.Vertical, 20);
            var viewport = list.ScrollViewport;
            // Init builds Viewport (with a RectMask2D, as first child), Content and ItemPanel in
            // that nesting, and sets them as the ScrollRect's viewport and content.
            Assert.True(viewport.name == "Viewport" && viewport.GetComponent<RectMask2D>() != null && viewport.GetSiblingIndex() == 0);
            Assert.True(list.ScrollContent.name == "Content" && list.ScrollContent.parent == viewport && list.ItemPanel.parent == list.ScrollContent);
            Assert.True(list.ScrollRect.viewport == viewport && list.ScrollRect.content == list.ScrollContent);

            // Setting Caption on the data updates the bound view right away.
            list.GetItem(1).Caption = "B";
            Assert.Equal("B", View(list, 1).CaptionText.text);
            // The background tint a selected standard view shows; an unselected one is white.
            var tint = new Color(244f / 255, 231f / 255, 180f / 255);
            list.SelectItem(1);
            Assert.Equal(tint, View(list, 1).BgImage.color);
            list.SelectItem(0);
            Assert.Equal(Color.white, View(list, 1).BgImage.color);
            Assert.Equal(tint, View(list, 0).BgImage.color);
            // After the scroll, the views reused from items 0 and 1 show no tint. Coming back to
            // item 0 gives its view the tint again.
            list.ScrollTo(19);
            Frames(1);
            Assert.All(Enumerable.Range(12, 8), i => Assert.Equal(Color.white, View(list, i).BgImage.color));
            list.ScrollTo(0);
            Frames(1);
            Assert.Equal(tint, View(list, 0).BgImage.color);

            // Inserted at 2 with interactable false, so its view blocks no raycasts and shows
            // alpha 0.5.
            list.AddItemAt(2, "off", null, false);
            Frames(1);
            var off = View(list, 2);
            Assert.False(off.interactable || off.GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.Equal(0.5f, off.Alpha);
            // The views reused for items 13–20 show alpha 1 again. Renaming item 1, which now has
            // no view, changes none of their captions.
            list.ScrollTo(19);
            Frames(1);
            list.GetItem(1).Caption = "gone";
            Assert.DoesNotContain(Enumerable.Range(13, 8), i => View(list, i).CaptionText.text == "gone");
            Assert.All(Enumerable.Range(13, 8), i => Assert.Equal(1f, list.ItemToView(i).Alpha));
        }
    }
}
