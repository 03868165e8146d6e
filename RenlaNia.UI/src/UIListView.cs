/*
 * Drives a scrollable list inside a UGUI ScrollRect. It keeps a collection of ListItem data and
 * builds views only for the items that fall in the viewport. Each change to the collection raises
 * OnListChanged, which remaps the selection, keeps the measured sizes in step, recomputes the
 * content size and sets a request flag. Update then calls UpdateNow, which works out the visible
 * index range, returns views that left it to a pool, binds pooled or new views to newly visible
 * indices, and moves the item panel so a layout group places them at the scroll offset. Enter and
 * exit tweens are staggered through per-frame queues.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using RenlaNia.Common;

namespace RenlaNia.UI {
	/// <summary>
	///  UGUI ScrollRect List View
	/// </summary >
	[ExecuteInEditMode]
	public class UIListView : UIBehaviour {
		#region Inner class definition

		/// <summary>
		/// Carries an item, a string and an object. Unlike ListInViewEvent below, this type is
		/// marked serializable.
		/// </summary>
		[System.Serializable] public class ListItemCustomEvent : UnityEvent<ListItem,string,object> {}
		[System.Serializable] public class ListItemEventWithObject : UnityEvent<ListItem> {}
		[System.Serializable] public class ListItemEvent : UnityEvent<int> {}
		/// <summary>
		/// Has no Serializable attribute, so Unity does not show it in the inspector. UpdateItems
		/// raises it with the indices of the grid items counted as fully visible.
		/// </summary>
		public class ListInViewEvent : UnityEvent<int[]> {}

		/// <summary>
		/// Values start at 1. ApplyLayoutGroup, CalcContentSize and CalcInViewItems check only for
		/// Horizontal and Grid and treat any other value as vertical. GetScrollNormalizedPosition
		/// instead tests Vertical explicitly.
		/// </summary>
		public enum LayoutMode {
			Vertical = 1,
			Horizontal = 2,
			Grid = 3
		}

		[System.Serializable]
		public class LayoutSetting {
			public RectOffset padding;
			public LayoutMode layoutMode = LayoutMode.Vertical;
			public int column = 1;
			public int row = 1;
			public GridLayoutGroup.Axis startAxis = GridLayoutGroup.Axis.Vertical;
			public Vector2 spacing = new Vector2(10, 10);
			public bool autoItemSize = false;			
			public Vector2 itemSize = new Vector2(160, 42);
			public TextAnchor itemAlignment = TextAnchor.MiddleCenter;

		}
		[System.Serializable]
		public class ItemAnimParams {
			
			/// <summary>
			/// Values serialized under the name playEnterAnimAtCreate still load into this field.
			/// </summary>
			[FormerlySerializedAs("playEnterAnimAtCreate")]
			public bool playEnterAnim = true;
			
			public float intervalAvg = 0.02f;
		}

		/// <summary>
		/// Enter and exit animations have separate queues. UpdateItemsAnim schedules at most one of
		/// the two per frame.
		/// </summary>
		private ItemAnimInfo enterItemAnimInfo = new ItemAnimInfo ();
		private ItemAnimInfo exitItemAnimInfo = new ItemAnimInfo ();

		/// <summary>
		/// queue collects views added since the last frame. waittingQueue and intervals are
		/// parallel lists consumed from the front by a tween coroutine: intervals[i] is the wait
		/// before waittingQueue[i] plays.
		/// </summary>
		public class ItemAnimInfo {
			public class QueueItem {
				internal string tag;
				internal UIListItemViewBase view;
			};

			public float lastEnterDelay;
			public float lastUpdateTime;
			public List<QueueItem> queue = new List<UIListView.ItemAnimInfo.QueueItem>();
			public List<QueueItem> waittingQueue = new List<UIListView.ItemAnimInfo.QueueItem>();
			public List<float> intervals = new List<float>();
		}

		/// <summary>
		/// Defaults are index -1 and null data. Clear raises the event with a null value instead of
		/// an instance, so handlers must not read value for ListChangedKind.Clear.
		/// </summary>
		public class ListChangedValue {
			public int index;
			public object data;

			public ListChangedValue(int index = -1, object data = null) {
				this.index = index;
				this.data = data;
			}
		}

		public enum ListChangedKind {
			Add,
			Insert,
			Remove,
			Clear
		}

		/// <summary>
		/// These methods hide List&lt;T&gt; members with new instead of overriding them. Events
		/// fire only when the call goes through a ListCollection-typed reference. The indexer
		/// setter, AddRange and calls through List&lt;T&gt; or IList&lt;T&gt; raise nothing, which
		/// is why UpdateItem's indexer assignment reaches no OnCollectionChanged.
		/// </summary>
		public class ListCollection<T>: List<T> {
			public delegate void ListChanged (ListChangedKind kind, ListChangedValue value);
			
			// Declare the event using the delegate name
			public event ListChanged OnListChanged;

			/// <summary>
			/// The event reports index Count - 1, read after the base add, so it points at the new
			/// element.
			/// </summary>
			public new void Add (T item) {
				base.Add (item);
				if (this.OnListChanged != null) {
					var value = new ListChangedValue (this.Count - 1, item);
					this.OnListChanged (ListChangedKind.Add, value);
				}
			}

			public new void Insert(int index, T item) {
				base.Insert (index, item);
				if (this.OnListChanged != null) {
					var value = new ListChangedValue (index, item);
					this.OnListChanged (ListChangedKind.Insert, value);
				}
			}

			/// <summary>
			/// The element is read before removal so that handlers receive the item that was
			/// removed together with its old index.
			/// </summary>
			public new void RemoveAt(int index) {
				var item = base[index];
				base.RemoveAt (index);
				if (this.OnListChanged != null) {
					var value = new ListChangedValue (index, item);
					this.OnListChanged (ListChangedKind.Remove, value);
				}
			}

			/// <summary>
			/// Removes only the first match by Equals, that is by uniqueId. An absent item gives
			/// IndexOf -1, and base[-1] throws ArgumentOutOfRangeException before any event fires.
			/// </summary>
			public new void Remove(T item) {
				this.RemoveAt (base.IndexOf(item));
			}

			/// <summary>
			/// Handlers get a null value here. OnCollectionChanged relies on this path to reset the
			/// selection and the measured sizes.
			/// </summary>
			public new void Clear() {
				base.Clear ();
				if (this.OnListChanged != null)
					this.OnListChanged (ListChangedKind.Clear, null);
			}

		};

		/// <summary>
		/// The key is one of the lower-camel names raised by ListItem: "tag", "intTag", "caption",
		/// "content", "customObject" or "interactable".
		/// </summary>
		public delegate void PropertyChanged (string key, object newValue, object oldValue);

		/// <summary>
		/// Equality is by uniqueId alone. Because List&lt;T&gt;.IndexOf uses
		/// IEquatable&lt;T&gt;.Equals, a replacement object that UpdateItem builds with the same id
		/// is found at the same index as the one it replaced.
		/// </summary>
		public class ListItem: System.IEquatable<ListItem> {
			
			// Declare the event using the delegate name
			public event PropertyChanged OnPropertyChanged;
			/// <summary>
			/// A static counter shared by every list. AddItem and AddItemAt pre-increment it, so
			/// the first id handed out is 1 and ids never repeat across lists within a run.
			/// </summary>
			public static int lastUniqueId;
			
			/// <summary>
			/// 'uniqueId' is the unique ID of the ListItem object instance.
			/// It is unique, different for different instances. However two
			/// copies of one object have the same uniqueId.For example,
			/// in the UIListView, the copies of one object instance run in
			/// the view(in the ListView.itemTemplateList container), but not
			/// in the data collection, and the same uniqueId are related to 
			/// the same one instance.
			/// 
			/// 'uniqueId' is primarily to solve "how do we deal with one item, 
			/// for example, update the same item which is a copy but not the 
			/// original one?" Although a item is updated, the new item has
			/// the same uniqueId, and we can recognize it.
			/// </summary>
			/// <value>The unique identifier.</value>
			public int uniqueId {
				get;
				private set;
			}

			/// <summary>
			/// Set by the AddItem and AddItemAt initializers. While it is null, ItemIndex, RowIndex
			/// and ColIndex return -1, Selected returns false and gameObject returns null.
			/// </summary>
			public UIListView owner;

			private bool _interactable = true;
			private string _tag;
			private int _intTag;
			private string _caption;
			private string _content;
			private object _customObject;

			/// <summary>
			/// Private, so every instance must be built with an explicit id.
			/// </summary>
			private ListItem (){}

			public ListItem(int uid)
			{
				this.uniqueId = uid;
			}
				
			/// <summary>
			/// Compares ids only and ignores every other property, so two items with different
			/// captions but the same id are equal.
			/// </summary>
			public bool Equals(ListItem other) {
				return this.uniqueId == other.uniqueId;
			}

			/// <summary>
			/// Returns default(T) when nothing is stored. A stored object of another type throws
			/// InvalidCastException from the cast, and a boxed value type must unbox to exactly T.
			/// </summary>
			public T CustomObjectAs<T>(){
				if(_customObject == null) return default(T);
				return (T) _customObject;
			}

			public void NotifyPropertyChanged(string key, object newValue, object oldValue) {
				if (OnPropertyChanged != null) OnPropertyChanged (key, newValue, oldValue);
			}

			/// <summary>
			/// Like the other setters, it raises OnPropertyChanged only when the value differs.
			/// String inequality compares content, so assigning an equal string is silent.
			/// </summary>
			public string Tag {
				get { return this._tag; }
				set {
					if (this._tag != value) {
						var oldValue = this._tag;
						this._tag = value;

						this.NotifyPropertyChanged ("tag", value, oldValue);
					}
				}
			}

			public int IntTag {
				get { return this._intTag; }
				set {
					if (this._intTag != value) {
						var oldValue = this._intTag;
						this._intTag = value;

						this.NotifyPropertyChanged ("intTag", value, oldValue);
					}
				}
			}

			public string Caption {
				get { return this._caption; }
				set {
					if (this._caption != value) {
						var oldValue = this._caption;
						this._caption = value;

						this.NotifyPropertyChanged ("caption", value, oldValue);
					}
				}
			}

			public string Content {
				get { return this._content; }
				set {
					if (this._content != value) {
						var oldValue = this._content;
						this._content = value;

						this.NotifyPropertyChanged ("content", value, oldValue);
					}
				}
			}

			public object CustomObject {
				get { return this._customObject; }
				set {
					// The operands are typed object, so != compares references. Assigning a
					// separately boxed but equal value still counts as a change and raises the
					// event.
					if (this._customObject != value) {
						var oldValue = this._customObject;
						this._customObject = value;

						this.NotifyPropertyChanged ("customObject", value, oldValue);
					}
				}
			}				

			public bool Interactable {
				get { return _interactable; }
				set {
					if (this._interactable != value) {
						var oldValue = this._interactable;
						this._interactable = value;

						// Calls the event directly rather than through NotifyPropertyChanged; the
						// observable effect is the same.
						if (OnPropertyChanged != null)
							OnPropertyChanged ("interactable", value, oldValue);
					}
				}
			}

			/// <summary>
			/// Each access does a linear IndexOf over the owner's collection. Loops over many items
			/// that call this cost O(n) per call.
			/// </summary>
			public int ItemIndex {
				get { return this.owner != null ? this.owner.ItemIndexOf (this) : -1; }
			}

			public int RowIndex {
				// ItemLayoutIndexOf returns {column, row}, so index 1 is the row and index 0 is
				// the column.
				get { return this.owner != null ? this.owner.ItemLayoutIndexOf (this)[1] : -1; }
			}

			public int ColIndex {
				get { return this.owner != null ? this.owner.ItemLayoutIndexOf (this)[0] : -1; }
			}
				
			public bool Selected {
				get {
					return this.owner != null ? this.owner.ItemInSelection (this) : false;
				}
			}

			/// <summary>
			/// Non-null only while the item is bound to a view in the viewport. An item scrolled
			/// out of view, or one whose owner is null, returns null.
			/// </summary>
			public GameObject gameObject {
				get { 
					UIListItemViewBase itemView = null;
					if (this.owner != null)
						itemView = this.owner.ItemToView (this);

					return itemView != null ? itemView.gameObject : null;
				}
			}

			public override string ToString ()
			{
				// Reads ItemIndex, so formatting an item also performs a linear search of its
				// owner's collection.
				return string.Format ("{{itemIndex:{0}, caption:{1}, interactable:{2}}}",this.ItemIndex,this.Caption,this.Interactable);
			}
		}			

		/// <summary>
		/// Base for item views. It forwards pointer events tagged with its bound ListItem. It
		/// exposes layout sizes that the list sets through ILayoutElement. It hides pooled
		/// instances from layout through ILayoutIgnorer. It animates its first child, so the root's
		/// layout position is left alone.
		/// </summary>
		[RequireComponent (typeof(CanvasGroup))]
		public abstract class UIListItemViewBase: UIBehaviour,ILayoutElement,ILayoutIgnorer,IPointerClickHandler,IPointerDownHandler,IPointerEnterHandler, IPointerExitHandler  {
			
			/// <summary>
			/// Not serializable, so listeners are added in code only. The list adds its handlers in
			/// CommitItemView and removes them in UncommitItemView.
			/// </summary>
			public class ListItemPointerEvent : UnityEvent<PointerEventData, ListItem> {}

			public ListItemPointerEvent onPointerClick = new ListItemPointerEvent ();
			public ListItemPointerEvent onPointerEnter = new ListItemPointerEvent ();
			public ListItemPointerEvent onPointerExit = new ListItemPointerEvent ();
			public ListItemPointerEvent onPointerDown = new ListItemPointerEvent ();

			private bool _interactable = true;

			private CanvasGroup _canvasGroup;

			/// <summary>
			/// Writes the root CanvasGroup, so the whole view subtree fades together.
			/// </summary>
			public float Alpha {
				get{ return this.CanvasGroup.alpha;}
				set {
					this.CanvasGroup.alpha = value;
				}
			}

			/// <summary>
			/// Looks up the component lazily and adds one if it is missing, so this property never
			/// returns null on a live object.
			/// </summary>
			protected virtual CanvasGroup CanvasGroup {
				get {
					if (this._canvasGroup == null)
						this._canvasGroup = GetComponent<CanvasGroup> ();

					if (this._canvasGroup == null)
						this._canvasGroup = gameObject.AddComponent<CanvasGroup> ();

					return this._canvasGroup;
				}
			}

			/// <summary>
			/// Empty hook for subclasses that refresh when a property of the bound ListItem
			/// changes. The subscription is kept by OnCommitData, OnEnable and OnDisable.
			/// </summary>
			protected virtual void OnDataPropertyChanged (string key, object newValue, object oldValue) {

			}

			/// <summary>
			/// True from OnRelease until the next OnRetrieve, that is while the view sits in the
			/// list's pool.
			/// </summary>
			public bool isReleased  {
				get;
				private set;
			}

			public ListItem Data {
				get;
				private set;
			}

			/// <summary>
			/// The list reaches this by SendMessage with the name "OnCommitData". It unsubscribes
			/// from the previous item before swapping, so a reused view stops reacting to the item
			/// it showed before. When UpdateItem swaps in a replacement ListItem, this call moves
			/// the subscription to the new instance.
			/// </summary>
			protected virtual void OnCommitData(ListItem item) {
				if (this.Data != null)
					this.Data.OnPropertyChanged -= OnDataPropertyChanged;

				this.Data = item;

				if (this.Data != null)
					this.Data.OnPropertyChanged += OnDataPropertyChanged;			
			}

			/// <summary>
			/// Alpha applied by the interactable setter when the view is disabled. Subclasses may
			/// override it.
			/// </summary>
			protected virtual float NoninteractableAlpha {
				get { 
					return 0.5f;
				}
			}

			public bool interactable {
				get { 
					return this._interactable;
				}
				// Always rewrites the CanvasGroup, even when the value is unchanged. When false,
				// blocksRaycasts is also turned off, so the view receives no pointer events at
				// all.
				set {
					this._interactable = value;
					if (value) {
						this.CanvasGroup.interactable = true;
						this.CanvasGroup.blocksRaycasts = true;
						this.Alpha = 1f;
					} else {
						this.CanvasGroup.interactable = false;
						this.CanvasGroup.blocksRaycasts = false;
						this.Alpha = this.NoninteractableAlpha;
					}
				}
			}

			#region IPointHandler methods

			/// <summary>
			/// Data is null on a view that has never been bound, and listeners then receive a null
			/// item.
			/// </summary>
			public void OnPointerClick(PointerEventData eventData) {
				this.onPointerClick.Invoke (eventData, this.Data);
			}

			public void OnPointerEnter(PointerEventData eventData) {
				this.onPointerEnter.Invoke (eventData, this.Data);
			}

			public void OnPointerExit(PointerEventData eventData) {
				this.onPointerExit.Invoke (eventData, this.Data);
			}

			public void OnPointerDown(PointerEventData eventData) {
				this.onPointerDown.Invoke (eventData, this.Data);
			}
			#endregion


			/// <summary>
			/// Measures this itemview size of the item data.
			/// </summary>
			/// <returns>The item view size.</returns>
			/// <param name="item">Item.</param>
			public virtual Vector2 MeasureSize (ListItem item) {
				return Vector2.zero;
			}

			/// <summary>
			/// The element that have this component should use the SeDirty replace of LayoutRebuilder.MarkLayoutForRebuild
			/// </summary>
			protected void SetDirty() {
				if (!this.IsActive())
					return;
				LayoutRebuilder.MarkLayoutForRebuild (transform as RectTransform);
			}

			/// <summary>
			/// Removes the handler before adding it, so re-enabling never leaves two subscriptions
			/// on the same item.
			/// </summary>
			protected override void OnEnable() {
				base.OnEnable();
				SetDirty();

				if (this.Data != null) {
					this.Data.OnPropertyChanged -= OnDataPropertyChanged;
					this.Data.OnPropertyChanged += OnDataPropertyChanged;
				}
			}

			/// <summary>
			/// Unsubscribes so that a disabled view does not react to changes in its data.
			/// </summary>
			protected override void OnDisable() {
				SetDirty();
				base.OnDisable();

				if (this.Data != null)
					this.Data.OnPropertyChanged -= OnDataPropertyChanged;
			}

			protected override void OnTransformParentChanged() {
				SetDirty();
			}

			protected override void OnBeforeTransformParentChanged() {
				SetDirty();
			}

			#region ILayoutElement

			/// <summary>
			/// OnRelease sets this to true, so pooled views stay under the item panel without
			/// taking a slot in the layout group.
			/// </summary>
			private bool m_IgnoreLayout = false;

			/// <summary>
			/// Gets or sets a value indicating whether this item view ignore layout.
			/// Normally the parent LayoutGroup itself will be a normal Transformm, allowing its Transform values to be driven by a LayoutElement.
			/// 
			/// Optional property to specify that the layout system should ignore this object.
			/// </summary>
			/// <value><c>true</c> if ignore layout; otherwise, <c>false</c>.</value>
			public bool ignoreLayout {
				get { return m_IgnoreLayout; }
				set {
					if(SetPropertyUtil.SetStruct(ref m_IgnoreLayout, value))
						SetDirty();
				}
			}

			/// <summary>
			/// There is nothing to compute: the values below are stored fields that the list
			/// assigns.
			/// </summary>
			public void CalculateLayoutInputHorizontal() {}
			public void CalculateLayoutInputVertical() {}

			// ILayoutElement
			
			private float m_MinWidth = -1;
			/// <summary>
			/// -1 leaves a property unset for Unity's layout system, as with LayoutElement.
			/// SetItemViewSize later fills minWidth and minHeight.
			/// </summary>
			private float m_MinHeight = -1;
			private float m_PreferredWidth = -1;
			private float m_PreferredHeight = -1;
			private float m_FlexibleWidth = -1;
			private float m_FlexibleHeight = -1;
			/// <summary>
			/// Priority 1 lets these values win over layout sources with priority 0 on the same
			/// object.
			/// </summary>
			private int m_LayoutPriority = 1;

			/// <summary>
			/// The vertical group controls child height and the horizontal group controls child
			/// width, so the min size on the controlled axis decides the item's size. The grid
			/// group sizes cells from cellSize instead.
			/// </summary>
			public float minWidth { get { return m_MinWidth; } set { if (SetPropertyUtil.SetStruct(ref m_MinWidth, value)) SetDirty(); } }
			
			public float minHeight { get { return m_MinHeight; } set { if (SetPropertyUtil.SetStruct(ref m_MinHeight, value)) SetDirty(); } }
			
			public float preferredWidth { get { return m_PreferredWidth; } set { if (SetPropertyUtil.SetStruct(ref m_PreferredWidth, value)) SetDirty(); } }
			
			public float preferredHeight { get { return m_PreferredHeight; } set { if (SetPropertyUtil.SetStruct(ref m_PreferredHeight, value)) SetDirty(); } }
			
			public float flexibleWidth { get { return m_FlexibleWidth; } set { if (SetPropertyUtil.SetStruct(ref m_FlexibleWidth, value)) SetDirty(); } }

			public float flexibleHeight { get { return m_FlexibleHeight; } set { if (SetPropertyUtil.SetStruct(ref m_FlexibleHeight, value)) SetDirty(); } }

			public int layoutPriority { get { return m_LayoutPriority; } set { if (SetPropertyUtil.SetStruct(ref m_LayoutPriority, value)) SetDirty(); } }

			#endregion

			#region Virtualized View

			public virtual void OnRelease() {
				// Hides the view and takes it out of layout instead of deactivating it. Its
				// pointer handlers are already removed by UncommitItemView at this point.
				this.interactable = false;
				this.ignoreLayout = true;
				this.Alpha = 0f;
	
				var go = GetAnimGameObject();
				if (go != null) {
					// Passing false to DOTween.Kill stops running tweens where they are, without
					// jumping them to their end values. The transform is then reset and the alpha
					// restored, so the next use starts from a neutral state.
					DG.Tweening.DOTween.Kill (go.transform.GetOrAddComponent<CanvasGroup> (),false);
					DG.Tweening.DOTween.Kill (go.transform,false);
					go.transform.Reset ();

					go.transform.GetOrAddComponent<CanvasGroup> ().alpha = 1f;
				}

				this.isReleased = true;
			}

			public virtual void OnRetrieve() {
				// Reverses OnRelease. RetrieveItemView calls it before CommitItemView binds new
				// data.
				this.interactable = true;
				this.ignoreLayout = false;
				this.Alpha = 1f;

				this.isReleased = false;
			}

			#endregion
			#region Animate

			/// <summary>
			/// Gets the target object which will be animated, by default the first child is used  
			/// </summary>
			/// <returns>The anim game object.</returns>
			protected virtual GameObject GetAnimGameObject(){
				// Returns null when the view has no children, and the animation methods then do
				// nothing.
				return this.transform.childCount > 0 ? this.transform.GetChild (0).gameObject : null;
			}

			/// <summary>
			/// Inits this item view for enter animation.
			/// </summary>
			/// <param name="scrollPosOffset">scrollPos offset</param>
			public virtual void InitForEnterAnim (Vector2 scrollPosOffset,string tag) {
				// Puts the child at its starting pose: local position zero, 85% scale and alpha 0.
				// AddToEnterAnimQueue calls this at queue time, so the item stays invisible until
				// its staggered PlayEnterAnim runs. The offset argument is the change in
				// normalized scroll position, prev minus current.
				var go = this.GetAnimGameObject ();
				if (go == null)
					return;

				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = new Vector3 (0.85f, 0.85f, 1f);
				go.transform.GetOrAddComponent<CanvasGroup> ().alpha = 0;
			}

			/// <summary>
			/// Plays the item view enter animation.
			/// </summary>
			/// <param name="scrollPosOffset">scrollPosOffset</param>
			/// <param name="animTag">Anim tag.</param>
			public virtual void PlayEnterAnim (Vector2 scrollPosOffset, string animTag = null){

				// Runs two 0.3 s tweens: scale back to 1 with an OutBack overshoot, and fade to
				// opaque. It does not wait on or reset the pose set by InitForEnterAnim.
				var go = this.GetAnimGameObject ();
				if (go == null)
					return;

				go.transform.DOScale (new Vector2 (1f, 1f), 0.3f).SetEase (DG.Tweening.Ease.OutBack);

				go.transform.GetOrAddComponent<CanvasGroup> ().DOFade (1f, 0.3f).SetEase (DG.Tweening.Ease.OutSine);
			}

			/// <summary>
			/// Plays the item view exit animation.
			/// </summary>
			/// <param name="scrollPosOffset">scrollPosOffset.</param>
			/// <param name="animTag">Anim tag.</param>
			public virtual void PlayExitAnim (Vector2 scrollPosOffset, string animTag = null){
				// Runs three 0.2 s tweens: shrink to 85%, rise 100 local units and fade out. The
				// view stays bound and in place afterwards; releasing it is left to UpdateItems.
				var go = this.GetAnimGameObject ();
				if (go == null)
					return;

				go.transform.DOScale (new Vector2 (0.85f, 0.85f), 0.2f).SetEase (DG.Tweening.Ease.InSine);
				go.transform.DOLocalMoveY (+100, 0.2f, false).SetEase (DG.Tweening.Ease.InSine);
				go.transform.GetOrAddComponent<CanvasGroup> ().DOFade (0f, 0.2f).SetEase (DG.Tweening.Ease.InSine);
			}

			#endregion
		}

		#endregion

		#region Inspector Exposed Variables

		// EVENTS

		[System.NonSerialized] public ListItemCustomEvent onItemCustomEvent = new ListItemCustomEvent();
		/// <summary>
		/// This event and onSelectChanged are serialized, so their listeners can be set in the
		/// inspector. The events marked NonSerialized can only be wired in code.
		/// </summary>
		[SerializeField] public ListItemEventWithObject onItemPointerClick = new ListItemEventWithObject();
		[System.NonSerialized] public ListItemEventWithObject onItemPointerDown = new ListItemEventWithObject();
		[System.NonSerialized] public ListItemEventWithObject onItemPointerEnter = new ListItemEventWithObject();
		[System.NonSerialized] public ListItemEventWithObject onItemPointerExit = new ListItemEventWithObject();
		/// <summary>
		/// Raised from UncommitItemView before the view's dictionary entry is removed, so a handler
		/// can still reach the view through ItemToView.
		/// </summary>
		[System.NonSerialized] public ListItemEventWithObject onItemRemoveFromView = new ListItemEventWithObject();
		[System.NonSerialized] public ListItemEventWithObject onItemCommit = new ListItemEventWithObject();
		/// <summary>
		/// Receives SelectedIndex, which is the lowest selected index or -1 when nothing is
		/// selected.
		/// </summary>
		[SerializeField] public ListItemEvent onSelectChanged = new ListItemEvent();
		[System.NonSerialized] public ListInViewEvent onFullInViewChanged = new ListInViewEvent();

		// DATA

		[SerializeField] private UIListItemViewBase m_ItemTemplate; // Item template(prefab) object
		[SerializeField] private LayoutSetting m_LayoutSetting; // Layout Setting
		/// <summary>
		/// Only the y component is read, and only in vertical layout. It extends the visibility
		/// test beyond the viewport's bottom edge, so items just below the edge already have views.
		/// </summary>
		[SerializeField] private Vector2 m_ItemsOverflow;
		[SerializeField] private ScrollRect m_ScrollRect;
		/// <summary>
		/// Init makes the holders a chain of Viewport &gt; Content &gt; ItemPanel. Content is sized
		/// to the whole list so the ScrollRect can scroll it. ItemPanel carries the layout group;
		/// it is sized to the visible slice and moved inside Content.
		/// </summary>
		[SerializeField] private RectTransform m_ScrollViewport; // Content panel
		[SerializeField] private RectTransform m_ScrollContent; // Content holder
		[SerializeField] private RectTransform m_ItemPanel; // just for layout groups
		[SerializeField] private bool m_ScrollEnabled = true;
		[SerializeField] private ItemAnimParams m_ItemAnimParam = new ItemAnimParams();

		#endregion

		#region Private Variables

		/// <summary>
		/// mContentSize is the full scrollable size computed by CalcContentSize. mViewportSize is
		/// the viewport's rect size, re-read when dimensions change.
		/// </summary>
		private Vector2 mContentSize;
		private Vector2 mViewportSize;
		/// <summary>
		/// Size of the laid-out visible slice, computed by CalcInViewItems. SetViewsSize grows
		/// ItemPanel to it whenever it exceeds the viewport.
		/// </summary>
		private Vector2 itemPreferredSizeAll;
		/// <summary>
		/// Null until one of the Add...LayoutGroup coroutines finishes, at the earliest the frame
		/// after ApplyLayoutGroup.
		/// </summary>
		private LayoutGroup layoutGroup;
		/// <summary>
		/// Filled only while AutoItemSize is on, with one entry per data item at the same index.
		/// OnCollectionChanged inserts, removes and clears entries in step with the collection.
		/// </summary>
		private List<Vector2> measuredSizeList = new List<Vector2>();
		/// <summary>
		/// A hidden, inactive copy of the template that is only asked for MeasureSize. It never
		/// shows data.
		/// </summary>
		private UIListItemViewBase typicalItemView;
		/// <summary>
		/// Maps ListItem.uniqueId to the bound view. Keying by id rather than by reference keeps
		/// the view findable after UpdateItem replaces an item object.
		/// </summary>
		private Dictionary<int, UIListItemViewBase> inViewItemObjectDict = new Dictionary<int,UIListItemViewBase>();
		
		/// <summary>
		/// _inViewItemIndices holds the ascending indices currently visible. _fullInViewItemIndices
		/// is filled only in grid mode. _inViewItems is the item snapshot from the last rebuild,
		/// which EqualsItems uses to skip rebuilds when nothing moved.
		/// </summary>
		private List<int> _inViewItemIndices = new List<int>();
		private List<int> _fullInViewItemIndices = new List<int>();
		private List<ListItem> _inViewItems = new List<ListItem>();
		/// <summary>
		/// Rows and columns of the visible grid slice, including one extra line along the scroll
		/// axis. CalcInViewItems sets them and step 7 of UpdateItems reads them.
		/// </summary>
		private int _inViewRow = 0;
		private int _inViewCol = 0;

		private bool inited = false;
		/// <summary>
		/// Request flags set from many places and consumed by UpdateNow, so several changes within
		/// one frame collapse into one pass of work.
		/// </summary>
		private bool requestApplyLayoutGroup = false;
		private bool requestUpdateItems = false;
		private bool requestPosScrollRect = false;
		private bool requestResizeItems = false;
		private float activeTime = 0;

		/// <summary>
		/// Follows the ScrollRect convention, where (0,1) is the top-left. prevNormalizedPosition
		/// keeps the value before the latest change, and the difference is passed to the item
		/// animations as a direction hint.
		/// </summary>
		private Vector2 normalizedPosition = new Vector2(0,1);
		private Vector2 prevNormalizedPosition = new Vector2(0,1);

		/// <summary>
		/// Item views receive these calls by name through SendMessage with DontRequireReceiver. A
		/// view without the method is skipped silently, and so is one whose method was renamed.
		/// </summary>
		private string itemSelectMethodName = "OnItemSelect";
		private string itemDeselectMethodName = "OnItemDeselect";
		private string itemCommitDataMethodName = "OnCommitData";

		/// <summary>
		/// Setting this raises no request flag. The content size keeps its old value until the next
		/// CalcContentSize, which runs on a collection change or a resize, and the views keep
		/// theirs until the next UpdateItems.
		/// </summary>
		public Vector2 ItemSize {
			get {
				return this.m_LayoutSetting.itemSize;
			}
			set {
				this.m_LayoutSetting.itemSize = value;
			}
		}

		public Vector2 Spacing {
			get {
				return this.m_LayoutSetting.spacing;
			}
			set {
				this.m_LayoutSetting.spacing = value;
			}
		}

		#endregion

		#region Data

		/// <summary>
		/// Its change event is bound in Init, so items added before Init do not update the content
		/// size, the measured sizes or the selection.
		/// </summary>
		private ListCollection<ListItem> _dataCollection = new ListCollection<ListItem>();

		/// <summary>
		/// Used as a stack: RetrieveItemView takes from the end and ReleaseItemView appends to it.
		/// </summary>
		private List<UIListItemViewBase> itemViewPool = new List<UIListItemViewBase>();	// ItemView move to pool while not used in visible area

		/// <summary>
		/// Kept in ascending order. Every change assigns a new array rather than editing this one,
		/// so an array already returned by SelectedIndices is not changed afterwards.
		/// </summary>
		private int[] _selectedIndices = new int[0];
		private bool _allowMultipleSelection = false;

		public bool allowSelectOnPointerClick = true;
		private bool _interactable = true;
		private float _alpha = 1;

		#endregion

		#region Properties

		public ItemAnimParams ItemAnimParam {
			get { return this.m_ItemAnimParam; }
		}

		/// <summary>
		/// Changing items through this reference's Add, Insert, Remove, RemoveAt or Clear updates
		/// the view. Assigning through its indexer does not.
		/// </summary>
		public ListCollection<ListItem> DataCollection {
			get { return this._dataCollection; }
		}

		public UIListItemViewBase ItemTemplate {
			get { return this.m_ItemTemplate; }
			set {
				// Only affects views created from now on: pooled and already bound views keep the
				// template they were instantiated from.
				this.m_ItemTemplate = value;
			}
		}

		public TextAnchor ItemAlignment {
			get { return this.m_LayoutSetting.itemAlignment; }
			// This setter and the neighbouring layout setters only write m_LayoutSetting. Spacing,
			// padding and alignment are copied into a layout group only when the group is created.
			// For an existing grid, ApplyLayoutGroup reapplies only the axis and constraint.
			set { this.m_LayoutSetting.itemAlignment = value; }
		}

		public RectOffset Padding {
			get { return this.m_LayoutSetting.padding; }
			set { this.m_LayoutSetting.padding = value; }
		}
		
		public bool AutoItemSize {
			get { return m_LayoutSetting.autoItemSize; }
			set { m_LayoutSetting.autoItemSize = value; }
		}

		public GridLayoutGroup.Axis StartAxis {
			get { return this.m_LayoutSetting.startAxis; }
			set { this.m_LayoutSetting.startAxis = value; }
		}
		
		public int LayoutColumn {
			get { return this.m_LayoutSetting.column; }
			set { this.m_LayoutSetting.column = value; }
		}

		public int LayoutRow {
			get { return this.m_LayoutSetting.row; }
			set { this.m_LayoutSetting.row = value; }
		}

		public ScrollRect ScrollRect {
			get {
				return this.m_ScrollRect;
			}
			set {
				this.m_ScrollRect = value;
			}
		}

		public RectTransform ScrollViewport {
			get {
				return this.m_ScrollViewport;
			}
			set {
				this.m_ScrollViewport = value;
			}
		}

		/// <summary>
		/// Content region transform
		/// </summary>
		/// <value>The scroll content.</value>
		public RectTransform ScrollContent {
			get {
				return this.m_ScrollContent;
			}
			set {
				this.m_ScrollContent = value;
			}
		}

		public RectTransform ItemPanel {
			get {
				return this.m_ItemPanel;
			}
			set {
				this.m_ItemPanel = value;
			}
		}

		/// <summary>
		/// GetLocalCorners fills bottom-left, top-left, top-right and bottom-right in that order.
		/// The width therefore comes from corners 0 and 2 and the height from corners 0 and 1.
		/// </summary>
		static Vector2 GetElementSize(RectTransform transform) {
			Vector3[] corner = new Vector3[4];
			transform.GetLocalCorners (corner);
			return new Vector2 (Mathf.Abs(corner [0].x - corner [2].x), Mathf.Abs(corner [0].y - corner [1].y));
		}

		public Vector2 ContentSize {
			get {
				return this.mContentSize;
			}
		}

		public Vector2 ViewportSize {
			get {
				return this.mViewportSize;
			}
		}

		public List<ListItem> InViewItems {
			get {
				// Returns the live list, which UpdateItems clears and refills in place. Callers
				// who keep it see later rebuilds.
				return this._inViewItems;
			}
		}
			
		#endregion

		#region Init & Setup

		/// <summary>
		/// Stretches the viewport over its parent with a top-left pivot. It then anchors content
		/// and item panel to the top-left at the viewport's size. With that anchoring, moving
		/// content down the list is a negative anchoredPosition.y, which is why UpdateItems sets
		/// -panelOffset.
		/// </summary>
		public static void SetHolders (RectTransform viewport, RectTransform content, RectTransform itemPanel) {

			viewport.anchorMin = Vector2.zero;			
			viewport.anchorMax = Vector2.one;
			viewport.sizeDelta = Vector2.zero;
			viewport.pivot = Vector2.up;

			Vector2 toplayerSize = GetElementSize (viewport);

			content.anchorMin = Vector2.up;
			content.anchorMax = Vector2.up;
			content.sizeDelta = viewport.sizeDelta;
			content.pivot = Vector2.up;
			content.sizeDelta = toplayerSize;

			itemPanel.localScale = Vector3.one;
			itemPanel.anchorMin = new Vector2 (0, 1f);
			itemPanel.anchorMax = new Vector2 (0, 1f);
			itemPanel.pivot = new Vector2 (0, 1f);
			itemPanel.sizeDelta = toplayerSize;
			itemPanel.anchoredPosition = Vector2.zero;
		}

		/// <summary>
		/// Builds the three-level holder chain under parent and adds a RectMask2D to the viewport
		/// so items outside it are clipped.
		/// </summary>
		public static void CreateHolders (GameObject parent, out RectTransform viewport, out RectTransform content, out RectTransform itemPanel)	{

			GameObject viewportHolder = UGUIUtil.CreateUIObject ("Viewport", parent);
			GameObject contentHolder = UGUIUtil.CreateUIObject ("Content", viewportHolder);
			GameObject itemPanelHolder = UGUIUtil.CreateUIObject ("ItemPanel", contentHolder);

			viewportHolder.AddComponent<RectMask2D> ();

			viewport = viewportHolder.GetComponent<RectTransform> ();
			content = contentHolder.GetComponent<RectTransform> ();
			itemPanel = itemPanelHolder.GetComponent<RectTransform> ();

			SetHolders (viewport, content, itemPanel);
		}

		/// <summary>
		/// Builds a 160x42 item, which matches LayoutSetting's default itemSize. It has an Image
		/// background and a dark, centred Text child inset 6 by 2 units, and hands both to a
		/// UIListItemViewStandard.
		/// </summary>
		public static UIListItemViewStandard CreateDefaultItemTemplate (GameObject parent){

			var go = UGUIUtil.CreateUIObject ("ItemTemplate", parent);
			var background = go.AddComponent<Image> ();
			var itemView = go.AddComponent<UIListItemViewStandard> ();

			go.GetComponent<RectTransform> ().sizeDelta = new Vector2 (160, 42);

			// Caption
			var childCaption = UGUIUtil.CreateUIObject ("Caption", go);
			var captionText = childCaption.AddComponent<Text> ();
			captionText.fontSize = 20;
			captionText.color = new Color (0.19607843f, 0.19607843f, 0.19607843f);
			captionText.alignment = TextAnchor.MiddleCenter;
			captionText.rectTransform.anchorMin = new Vector2 (0, 0);
			captionText.rectTransform.anchorMax = new Vector2 (1, 1);
			captionText.rectTransform.offsetMin = new Vector2 (6, 2);
			captionText.rectTransform.offsetMax = new Vector2 (-6, -2);
			captionText.text = "Caption";

			itemView.BgImage = background;
			itemView.CaptionText = captionText;
		
			return itemView;
		}

		/// <summary>
		/// Runs once; later calls return at once. A non-null itemTemplate replaces the serialized
		/// template before InitView builds the typical view from it. Rendering waits for the
		/// request flags to be handled in the next UpdateNow.
		/// </summary>
		public void Init(RectTransform itemTemplate = null)	{

			if (this.inited)
				return;

			if (itemTemplate != null)
				this.m_ItemTemplate = itemTemplate.GetComponent<UIListItemViewBase> ();

			// 1 init holders
			// 1.1 check if is it setted in inspector
			// 1.2 if we can't find viewport holder, we create and init one
			this.InitView();

			// 2 populate the item view pool for the estimated visible area
			List<int> tempIndices = new List<int>(16);
			// Estimates one screen of indices from scroll position zero against a notional 10000
			// items, to size the initial pool. Example, vertical list with padding.top 0, viewport
			// 400 high, itemSize.y 42, spacing 10: tops run 0, 52, … 364 for i = 0..7, and i = 8
			// starts at 416 > 400, so 8 pooled views are created.
			this.EstimateInViewItems(Vector2.zero,10000, tempIndices);

			for (int i = 0; i < tempIndices.Count; i++) {
				var itemView = this.CreateItemView ();
				// Pooled views stay active but are made invisible and ignored by layout, rather
				// than being deactivated.
				itemView.OnRelease ();
				this.itemViewPool.Add (itemView);
			}
			tempIndices.Clear (); tempIndices = null;

			// 3 bind data change handle 
			this._dataCollection.OnListChanged += this.OnCollectionChanged;

			// 4 init UI: populate some GameObject into view area for saving time
			this.requestUpdateItems = true;
			this.requestApplyLayoutGroup = true;
			
			this.inited = true;
		}
			
		/// <summary>
		/// Create, find or instantiate typical item view
		/// </summary>
		void InitTypicalItemView() {
			// A template inside this list's own hierarchy is used directly and therefore gets
			// deactivated. Anything else is copied under the content. CreateItemView activates
			// each copy, so an inactive template still yields visible items.
			if(m_ItemTemplate.transform.IsChildOf(this.transform)) {
				typicalItemView = m_ItemTemplate;
			}
			else {
				var go = GameObject.Instantiate (m_ItemTemplate.gameObject);
				go.SetParentAndAlign (m_ScrollContent.gameObject);
				go.name = m_ItemTemplate.name + "Typical";
				typicalItemView = go.GetComponent<UIListItemViewBase>();
			}
			typicalItemView.ignoreLayout = true;
			typicalItemView.gameObject.SetActive (false);
		}
			
		/// <summary>
		/// Creates holders only when no viewport is assigned, but always reapplies their anchors.
		/// Placing the viewport as first sibling makes UGUI draw it before the other children. The
		/// SetViewsSize call at the end does nothing here because inited is still false.
		/// </summary>
		void InitView(){

			// 1 find or create viewports
			if (this.m_ScrollViewport == null)
				UIListView.CreateHolders (this.gameObject, out m_ScrollViewport, out m_ScrollContent, out m_ItemPanel);
			UIListView.SetHolders (this.m_ScrollViewport, this.m_ScrollContent, this.m_ItemPanel);
			m_ScrollViewport.SetAsFirstSibling ();

			// 2 init typical item
			this.InitTypicalItemView ();

			// 3 init Scrollbar
			if (m_ScrollRect != null) {
				this.m_ScrollRect.normalizedPosition = this.normalizedPosition;
				this.m_ScrollRect.viewport = this.m_ScrollViewport;
				this.m_ScrollRect.content = this.m_ScrollContent;
				this.m_ScrollRect.enabled = this.ScrollEnabled;
				// The ScrollRect's value changes feed OnScrollChanged, which is how user scrolling
				// reaches UpdateItems.
				this.m_ScrollRect.onValueChanged.AddListener (this.OnScrollChanged);
			}

			// 4 init views data
			this.mViewportSize = UIListView.GetElementSize (m_ScrollViewport);
			// Both sizes start at the viewport size until the first collection change or resize
			// runs CalcContentSize.
			this.mContentSize = new Vector2 (this.mViewportSize.x, this.mViewportSize.y);
			this.itemPreferredSizeAll = new Vector2 (this.mViewportSize.x, this.mViewportSize.y);
			// 5 set init size
			this.SetViewsSize ();			
		}

		void SetDefaultTransform(RectTransform transform) {

			transform.localScale = Vector3.one;
			transform.anchorMin = new Vector2 (0, 1f);
			transform.anchorMax = new Vector2 (0, 1f);			
		}

		/// <summary>
		/// Edit-mode sizing: content and item panel simply match the viewport, since no data is
		/// laid out.
		/// </summary>
		void SetDefaultViewsSize() {
			if (ScrollViewport != null) {
				this.mViewportSize = UIListView.GetElementSize (ScrollViewport);

				if (ScrollContent != null)
					ScrollContent.sizeDelta = this.mViewportSize;

				if (ItemPanel != null)
					ItemPanel.sizeDelta = this.mViewportSize;
			}
		}

		/// <summary>
		/// Sets content to the full scrollable size, and sets the item panel to the viewport size
		/// grown to the visible slice's size on the layout's axis (or both axes for grid). Example,
		/// vertical: viewport 400 high with nine visible 42-high items at spacing 10 gives 9*42 +
		/// 8*10 = 458, so the panel becomes 458 high.
		/// </summary>
		void SetViewsSize() {
		
			if (this.inited) {
				Vector2 newItemPanelSize = new Vector2 (this.mViewportSize.x, this.mViewportSize.y);

				if (this.IsGridLayout ()) {
					if (this.itemPreferredSizeAll.x > newItemPanelSize.x)
						newItemPanelSize.x = this.itemPreferredSizeAll.x;
					if (this.itemPreferredSizeAll.y > newItemPanelSize.y)
						newItemPanelSize.y = this.itemPreferredSizeAll.y;
					
					if (this.StartAxis == GridLayoutGroup.Axis.Vertical) {
						ScrollContent.sizeDelta = new Vector2 (mContentSize.x, mContentSize.y);
						ItemPanel.sizeDelta = newItemPanelSize;
					} else {
						ScrollContent.sizeDelta = new Vector2 (mContentSize.x, mContentSize.y);
						ItemPanel.sizeDelta = newItemPanelSize;
					}									
				} else if (this.IsHorizontalLayout ()) {
					ScrollContent.sizeDelta = new Vector2 (mContentSize.x, mContentSize.y);
					if (this.itemPreferredSizeAll.x > newItemPanelSize.x)
						newItemPanelSize.x = this.itemPreferredSizeAll.x;
					ItemPanel.sizeDelta = newItemPanelSize;
				} else {
					ScrollContent.sizeDelta = new Vector2 (mContentSize.x, mContentSize.y);
					if (this.itemPreferredSizeAll.y > newItemPanelSize.y)
						newItemPanelSize.y = this.itemPreferredSizeAll.y;
					ItemPanel.sizeDelta = newItemPanelSize;
				}
			}
		}
	
		/// <summary>
		/// reset holder size to parent size
		/// <remark>ContentSized is depended on the size of viewport</remark>
		///</summary>
		protected override void OnRectTransformDimensionsChange() {
			base.OnBeforeTransformParentChanged ();

			if (!Application.isPlaying) {
				this.SetDefaultViewsSize ();
			} else {
				if (this.inited) {
					this.mViewportSize = UIListView.GetElementSize (ScrollViewport);
					// recalc size and then update items
					this.CalcContentSize ();
					SetScrollRectEnabled ();
					this.requestUpdateItems = true;
				}
			}
		}

		bool IsVerticalLayout() {
			return m_LayoutSetting.layoutMode == LayoutMode.Vertical;
		}
			
		bool IsHorizontalLayout() {
			return m_LayoutSetting.layoutMode == LayoutMode.Horizontal;
		}
			
		bool IsGridLayout() {
			return m_LayoutSetting.layoutMode == LayoutMode.Grid;
		}

		/// <summary>
		/// Destroy takes effect at the end of the frame, so the loop yields until the previous
		/// group is gone before adding the new one. childControlWidth lets the views' minWidth set
		/// each item's width, while their heights stay as authored.
		/// </summary>
		IEnumerator AddHorizontalLayoutGroup() {
			while (ItemPanel.GetComponent<LayoutGroup> () != null)
				yield return null;

			HorizontalLayoutGroup hLayoutGroup = ItemPanel.gameObject.AddComponent<HorizontalLayoutGroup> ();

			hLayoutGroup.spacing = this.Spacing.x;
			hLayoutGroup.padding = Padding;
			hLayoutGroup.childControlWidth = true;
			hLayoutGroup.childControlHeight = false;
			hLayoutGroup.childForceExpandWidth = false;
			hLayoutGroup.childForceExpandHeight = false;
			hLayoutGroup.childAlignment = this.ItemAlignment;

			this.layoutGroup = hLayoutGroup;
			// Requests a rebuild once the group exists, so the current views are laid out by it.
			this.requestUpdateItems = true;
		}

		IEnumerator AddVerticalLayoutGroup() {

			while (ItemPanel.GetComponent<LayoutGroup> () != null)
				yield return null;

			VerticalLayoutGroup vLayoutGroup = ItemPanel.gameObject.AddComponent<VerticalLayoutGroup> ();

			vLayoutGroup.spacing = this.Spacing.y;
			vLayoutGroup.padding = Padding;
			vLayoutGroup.childControlWidth = false;
			// The mirror of the horizontal case: the group controls child height from each view's
			// minHeight and leaves widths alone.
			vLayoutGroup.childControlHeight = true;
			vLayoutGroup.childForceExpandWidth = false;
			vLayoutGroup.childForceExpandHeight = false;
			vLayoutGroup.childAlignment = this.ItemAlignment;

			this.layoutGroup = vLayoutGroup;
			this.requestUpdateItems = true;
		}

		IEnumerator AddGridLayoutGroup() {

			while (ItemPanel.GetComponent<LayoutGroup> () != null)
				yield return null;

			GridLayoutGroup gLayoutGroup = ItemPanel.gameObject.AddComponent<GridLayoutGroup> ();

			gLayoutGroup.spacing = this.Spacing;
			gLayoutGroup.padding = Padding;
			// Grid cells always take ItemSize. Measured sizes and per-view min sizes play no part
			// in grid layout.
			gLayoutGroup.cellSize = this.ItemSize;
			gLayoutGroup.childAlignment = this.ItemAlignment;

			this.SetGridLayoutConstraint (gLayoutGroup);
	
			this.layoutGroup = gLayoutGroup;
			this.requestUpdateItems = true;
		}

		void SetGridLayoutConstraint(GridLayoutGroup layoutGroup) {
			layoutGroup.startAxis = this.StartAxis;
			// The constraint kind follows the start axis. constraintCount is taken from
			// LayoutRow for a fixed row count and from LayoutColumn for a fixed column count.
			if (layoutGroup.startAxis == GridLayoutGroup.Axis.Vertical) {
				layoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
				layoutGroup.constraintCount = LayoutRow;
			} else {
				layoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
				layoutGroup.constraintCount = LayoutColumn;
			}

		}

		/// <summary>
		/// Turns off scrolling on any axis where the content fits inside the viewport. Before Init
		/// it does nothing.
		/// </summary>
		void SetScrollRectEnabled () {

			if (this.inited) {
				if (this.m_ScrollRect != null) {

					this.m_ScrollRect.enabled = this.ScrollEnabled;

					if (this.mContentSize.x <= this.mViewportSize.x) this.m_ScrollRect.horizontal = false;
					else this.m_ScrollRect.horizontal = true;

					if (this.mContentSize.y <= this.mViewportSize.y) this.m_ScrollRect.vertical = false;
					else this.m_ScrollRect.vertical = true;
				}
			}
		}

		/// <summary>
		/// Keeps an existing group when its type matches the mode. For a grid it reapplies only the
		/// axis constraint. When the type differs, it destroys the group and starts a coroutine
		/// that adds the right one on a later frame.
		/// </summary>
		void ApplyLayoutGroup() {

			if (IsHorizontalLayout ()) {
				if (layoutGroup != null) {
					if (!(layoutGroup is HorizontalLayoutGroup)) {
						GameObject.DestroyObject (this.layoutGroup);
						layoutGroup = null;
					}
				}

				if (layoutGroup == null)
					StartCoroutine (AddHorizontalLayoutGroup ());
			}
			else if (IsGridLayout()) {
				if (layoutGroup != null) {
					if (!(layoutGroup is GridLayoutGroup)) {
						GameObject.Destroy (this.layoutGroup);
						layoutGroup = null;
					}
				}
				
				if (layoutGroup == null) {
					StartCoroutine (AddGridLayoutGroup ());
				} else {
					this.SetGridLayoutConstraint(layoutGroup as GridLayoutGroup);
				}
			} else {
				if (layoutGroup != null) {
					if (!(layoutGroup is VerticalLayoutGroup)) {
						GameObject.DestroyObject (this.layoutGroup);
						layoutGroup = null;
					}
				}
				
				if (layoutGroup == null)
					StartCoroutine (AddVerticalLayoutGroup ());
			}
		}

		/// <summary>
		/// calculates the content area size according to current data(item size * quantity).
		/// The View area of viewport add m_ItemsOverflow for fully display a item for special staus(fullInView) 
		/// </summary>
		void CalcContentSize() {
			// Example grid, startAxis Vertical, ItemSize (100,100), Spacing (10,10), LayoutRow 3,
			// no padding, 10 items: height = 110*3 - 10 = 320 (raised to the viewport height if
			// smaller). Columns = ceil(10/3) = 4, so width = 110*4 - 10 = 430.
			if (IsGridLayout()) {
				
				if (this.StartAxis == GridLayoutGroup.Axis.Vertical) {
					this.mContentSize.y = (this.ItemSize.y + this.Spacing.y) * this.LayoutRow - this.Spacing.y + Padding.top + Padding.bottom;
					this.mContentSize.y = Mathf.Max (this.mContentSize.y, this.mViewportSize.y);
					int itemCount = Mathf.CeilToInt ((float)this._dataCollection.Count / this.LayoutRow);

					this.mContentSize.x = (this.ItemSize.x + this.Spacing.x) * itemCount - this.Spacing.x + Padding.left + Padding.right;
				} else {
					
					this.mContentSize.x = (this.ItemSize.x + this.Spacing.x) * this.LayoutColumn - this.Spacing.x + Padding.left + Padding.right;
					this.mContentSize.x = Mathf.Max (this.mContentSize.x, this.mViewportSize.x);
					int itemCount = Mathf.CeilToInt ((float)this._dataCollection.Count / this.LayoutColumn);

					this.mContentSize.y = (this.ItemSize.y + this.Spacing.y) * itemCount - this.Spacing.y + Padding.top + Padding.bottom;
				}
					
			} else if (IsHorizontalLayout()) {
				// Width is the spacing between items plus padding, then either the sum of the
				// measured widths or Count * ItemSize.x. Height is just ItemSize.y.
				this.mContentSize.x = Spacing.x * (_dataCollection.Count - 1) + Padding.left + Padding.right;
				this.mContentSize.y = ItemSize.y;
				if (AutoItemSize) {
					foreach(Vector2 size in measuredSizeList) this.mContentSize.x += size.x;
				} else {
					this.mContentSize.x += _dataCollection.Count * ItemSize.x;
				}				
			} else {
				// Example: five fixed items 42 high with spacing 10 and no padding give 10*4 +
				// 42*5 = 250. With zero items the spacing term is -Spacing.y.
				this.mContentSize.x = ItemSize.x;
				this.mContentSize.y = Spacing.y * (_dataCollection.Count - 1) + Padding.top + Padding.bottom;
				if (AutoItemSize) {
					foreach(Vector2 size in measuredSizeList) this.mContentSize.y += size.y;
				} else {
					this.mContentSize.y += _dataCollection.Count * ItemSize.y;
				}				
			}
		}

		/// <summary>
		/// Keeps the state that depends on indices in step with the collection, recomputes the
		/// sizes and requests a rebuild. The views themselves update later, in UpdateItems.
		/// </summary>
		void OnCollectionChanged(ListChangedKind kind, ListChangedValue value) {
			
			if (kind == ListChangedKind.Clear) {
				this._selectedIndices = new int[0];
				this.onSelectChanged.Invoke (this.SelectedIndex);
				this.measuredSizeList.Clear ();

			} else if (kind == ListChangedKind.Remove) {
				if (this._selectedIndices.Length > 0) {
					var selItems = new List<int>(this._selectedIndices);
					// Only selections at or after the changed index need remapping. Example
					// remove: [2,5,8] minus index 5 finds k = 1, drops the 5 and decrements from
					// k, giving [2,7]. Removing the only selected index leaves an empty array, and
					// the event then gets -1.
					if (value.index <= selItems [selItems.Count - 1]) {
						int shareIndex = 0;
						for (int k = 0; k < selItems.Count; k++) {
							if (selItems [k] >= value.index) {
								if (selItems [k] == value.index)
									selItems.RemoveAt (k);

								shareIndex = k;
								break;
							}
						}
						if (selItems.Count > 0) {
							for (int k = shareIndex; k < selItems.Count; k++)
								selItems [k] = selItems [k] - 1;
						}
						this._selectedIndices = selItems.ToArray();
						this.onSelectChanged.Invoke(this.SelectedIndex);
					}
				}

				// The measured entry is removed at the same index so the list stays parallel to
				// the collection.
				if( AutoItemSize ) {
					this.measuredSizeList.RemoveAt (value.index);
				}	
			} else if (kind == ListChangedKind.Add || kind == ListChangedKind.Insert) {
				if (this._selectedIndices.Length > 0) {
					var selItems = new List<int>(this._selectedIndices);
					// Example insert at 3 with [2,5,8]: the first index ≥ 3 is at k = 1, so every
					// index from there shifts up, giving [2,6,9]. An insert after the last
					// selected index leaves the selection untouched and raises no event.
					if (value.index <= selItems [selItems.Count - 1]) {
						int shareIndex = 0;
						for (int k = 0; k < selItems.Count; k++) {
							if (selItems [k] >= value.index) {
								shareIndex = k;
								break;
							}
						}
										
						for (int k = shareIndex; k < selItems.Count; k++)
							selItems [k] = selItems [k] + 1;

						this._selectedIndices = selItems.ToArray();
						this.onSelectChanged.Invoke(this.SelectedIndex);
					}
				}
				if (AutoItemSize) {
					// New items are measured on the hidden typical view when they are added.
					this.measuredSizeList.Insert (value.index, this.typicalItemView.MeasureSize (value.data as ListItem));
				}
			}

			this.CalcContentSize();
			this.SetScrollRectEnabled ();
			this.requestUpdateItems = true;
		}
			
		/// <summary>
		/// Calcs the scroll view position according to the size of viewport and content.
		/// </summary>
		Vector2 CalcScrollPosition(Vector2 normalizedPos) {

			Vector2 pos = Vector2.zero;
			pos.x = normalizedPos.x * (mContentSize.x - mViewportSize.x);
			pos.y = (1.0f - normalizedPos.y) * (mContentSize.y - mViewportSize.y);
			pos.x = Mathf.Max(0, Mathf.Min(mContentSize.x - mViewportSize.x, pos.x));
			pos.y = Mathf.Max(0, Mathf.Min(mContentSize.y - mViewportSize.y, pos.y));

			return pos;
		}
			
		void OnScrollChanged(Vector2 normalizedPos) {

			// Ignored while a ScrollTo is pending. UpdateNow assigns ScrollRect.normalizedPosition
			// before it clears the flag, so the callback that this assignment triggers does not
			// overwrite the target.
			if (this.requestPosScrollRect)
				return;
			if( !this.normalizedPosition.Equals(normalizedPos) ) { // Here two vectors are not equal most of the time. this is because UnityEngine.ScrollRect#SetNormalizedPosition() round some decimal
				this.prevNormalizedPosition = this.normalizedPosition;
				this.normalizedPosition = normalizedPos;
				this.requestUpdateItems = true;
			}
		}
			
		GameObject CreateDefaultItemView(GameObject parent) {
			
			var newGo = GameObject.Instantiate (m_ItemTemplate.gameObject);
			newGo.SetParentAndAlign (parent);
			return newGo;
		}									

		#endregion

		#region Item Data View

		/// <summary>
		/// Determines whether this instance is in-view items the specified indices items.
		/// </summary>
		/// <returns><c>true</c> if this instance is in-view items the specified indices items; otherwise, <c>false</c>.</returns>
		/// <param name="indices">Indices.</param>
		/// <param name="items">Items.</param>
		bool EqualsItems(List<int> indices, List<ListItem> items) {
			if (indices == null && items != null) return false;
			else if (indices != null && items == null) return false;
			else if (indices.Count != items.Count) return false;
			else {
				for (int i = 0; i < indices.Count; i++) {
					if (indices [i] != items [i].ItemIndex) {
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Compares membership regardless of order. It is used only to decide whether
		/// onFullInViewChanged must fire.
		/// </summary>
		bool EqualsListInt(List<int> a, List<int> b) {
			if (a.Count != b.Count)
				return false;
			else {
				for (int i = a.Count - 1; i >= 0; i--) {
					if(b.IndexOf(a[i]) < 0) return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Estimates the in view item indices of the specified scrollPos.
		/// 
		/// In a way of simple estimation to avoid frequently calculating, we normally display more item views outside bounds.
		/// </summary>
		/// <param name="scrollPos">Scroll position.</param>
		/// <param name="itemDataCount">Item data count.</param>
		/// <param name="indicesColl">Indices coll.</param>
		void EstimateInViewItems(Vector2 scrollPos, int itemDataCount, List<int> indicesColl){
			if (this.IsGridLayout ()) {
				int begIndex, endIndex;
				if (this.StartAxis == GridLayoutGroup.Axis.Vertical) {
					this._inViewRow = this.LayoutRow;
					// Example: viewport 500 wide, item width 100, spacing 10: ceil(510/110) + 1 =
					// 6 columns. With LayoutRow 3 that makes 18 indices, one column more than can
					// be seen.
					this._inViewCol = Mathf.CeilToInt ((mViewportSize.x + Spacing.x) / (ItemSize.x + Spacing.x)) + 1;
					endIndex = this._inViewRow * this._inViewCol;
					// Skips the whole columns that have scrolled past. Example: scroll x 250 gives
					// floor(250/110) = 2 columns, so 2*3 = 6 is the first index.
					begIndex = Mathf.FloorToInt (scrollPos.x / (ItemSize.x + Spacing.x)) * this._inViewRow;
				} else {
					this._inViewCol = this.LayoutColumn;
					this._inViewRow = Mathf.CeilToInt ((mViewportSize.y + Spacing.y) / (ItemSize.y + Spacing.y)) + 1;
					endIndex = this._inViewRow * this._inViewCol;
					begIndex = Mathf.FloorToInt (scrollPos.y / (ItemSize.y + Spacing.y)) * this._inViewCol;
				}
				begIndex = Mathf.Max (0, begIndex);
				// endIndex is a count here. It is cut so the range stops at the last item: begin 6
				// and count 18 with 20 items shrinks the count to 14, giving indices 6..19.
				if (endIndex + begIndex > itemDataCount)
					endIndex = itemDataCount - begIndex;
								
				for (int i = begIndex; i < endIndex + begIndex; i++) 
					indicesColl.Add (i);
				
			} else if (this.IsHorizontalLayout()) {
				float left = Padding.left;
				float right;
				for (int i = 0; i < itemDataCount; i++) {
					right = left + ItemSize.x;
					if (right > scrollPos.x) {
						if (left <= (scrollPos.x + mViewportSize.x))
							indicesColl.Add (i);
						else {// add enough
							break;
						}
					}
					left += ItemSize.x + Spacing.x;
				}
				
			} else {
				float top = Padding.top;
				float bottom;
				for (int i = 0; i < itemDataCount; i++) {
					bottom = top + ItemSize.y;
					if (bottom > scrollPos.y) {
						if (top <= (scrollPos.y + mViewportSize.y + m_ItemsOverflow.y))
							indicesColl.Add (i);
						else {// add enough
							break;
						}
					}
					top += ItemSize.y + Spacing.y;
				}
			}
		}
			
		/// <summary>
		/// calculates the in view item indices.
		/// </summary>
		void CalcInViewItems() {
			_inViewItemIndices.Clear ();

			Vector2 scrollPosition = this.CalcScrollPosition(this.normalizedPosition);
			
			if (IsGridLayout()) {
				
				int begIndex, endIndex;
				if (this.StartAxis == GridLayoutGroup.Axis.Vertical) {
					this._inViewRow = this.LayoutRow;
					this._inViewCol = Mathf.CeilToInt ((mViewportSize.x + Spacing.x) / (ItemSize.x + Spacing.x)) + 1;
					endIndex = this._inViewRow * this._inViewCol;
					
					begIndex = Mathf.FloorToInt (scrollPosition.x / (ItemSize.x + Spacing.x)) * this._inViewRow;
				} else {
					this._inViewCol = this.LayoutColumn;
					this._inViewRow = Mathf.CeilToInt ((mViewportSize.y + Spacing.y) / (ItemSize.y + Spacing.y)) + 1;
					endIndex = this._inViewRow * this._inViewCol;
					
					begIndex = Mathf.FloorToInt (scrollPosition.y / (ItemSize.y + Spacing.y)) * this._inViewCol;
				}
				
				// The grid slice is sized for all _inViewRow x _inViewCol cells, even when fewer
				// items remain.
				itemPreferredSizeAll.x = this.Padding.left + Padding.right + this._inViewCol * (ItemSize.x + Spacing.x) - Spacing.x;
				itemPreferredSizeAll.y = this.Padding.top + Padding.bottom + this._inViewRow * (ItemSize.y + Spacing.y) - Spacing.y;
				
				begIndex = Mathf.Max (0, begIndex);

				if (endIndex + begIndex > _dataCollection.Count)
					endIndex = _dataCollection.Count - begIndex;
				
				for (int i = begIndex; i < endIndex + begIndex; i++) 
					_inViewItemIndices.Add (i);

			} else if (IsHorizontalLayout()) {
				float left = Padding.left;
				float right;
				for (int i = 0; i < _dataCollection.Count; i++) {
					// An item counts as visible when its far edge is past the scroll offset and
					// its near edge is within the viewport. The loop stops at the first item
					// beyond the viewport.
					right = AutoItemSize ? left + measuredSizeList[i].x : left + ItemSize.x;
					if (right > scrollPosition.x) {
						if (left <= (scrollPosition.x + mViewportSize.x))
							_inViewItemIndices.Add (i);
						else {// add enough
							break;
						}
					}

					if(AutoItemSize) left += measuredSizeList[i].x + Spacing.x;
					else left += ItemSize.x + Spacing.x;
				}

				itemPreferredSizeAll.y = ItemSize.y;
				itemPreferredSizeAll.x = this.Padding.left + Padding.right + (this._inViewItemIndices.Count - 1) * Spacing.x;
				if (AutoItemSize) {
					foreach(int index in _inViewItemIndices) itemPreferredSizeAll.x += measuredSizeList[index].x;
				} else itemPreferredSizeAll.x += _inViewItemIndices.Count * ItemSize.x ;
			
			} else {
				float top = Padding.top;
				float bottom;

				for (int i = 0; i < _dataCollection.Count; i++) {
					// Example: scroll 450, viewport 400, item 42, spacing 10, no padding or
					// overflow. Item 7 ends at 406 ≤ 450 and is skipped. Item 8 ends at 458 and is
					// kept, and so is each one up to item 16, whose top is 832 ≤ 850. Item 17
					// starts at 884 and ends the loop, so nine indices result.
					bottom =  AutoItemSize ? top + measuredSizeList[i].y: top + ItemSize.y;
					if (bottom > scrollPosition.y) {
						if (top <= (scrollPosition.y + mViewportSize.y + this.m_ItemsOverflow.y))
							_inViewItemIndices.Add (i);
						else { // add enough
							break;
						}
					}
					if(AutoItemSize) top += measuredSizeList[i].y + Spacing.y;
					else top += ItemSize.y + Spacing.y;
				}
				itemPreferredSizeAll.x = ItemSize.x;
				itemPreferredSizeAll.y = this.Padding.top + Padding.bottom + (this._inViewItemIndices.Count - 1) * Spacing.y;
				if (AutoItemSize) {
					foreach(int index in _inViewItemIndices) itemPreferredSizeAll.y += measuredSizeList[index].y;
				} else itemPreferredSizeAll.y += _inViewItemIndices.Count * ItemSize.y ;
			}
		}

		/// <summary>
		/// Writes min sizes, which the vertical or horizontal group turns into the item's size on
		/// its controlled axis. The index must be valid in measuredSizeList whenever AutoItemSize
		/// is on.
		/// </summary>
		void SetItemViewSize(UIListItemViewBase itemView, int index) {
			if (AutoItemSize) {
				itemView.minWidth = measuredSizeList [index].x;
				itemView.minHeight = measuredSizeList [index].y;
			} else {
				itemView.minWidth = ItemSize.x;
				itemView.minHeight = ItemSize.y;
			}
		}

		/// <summary>
		/// create/instantiate new item view from the itemTemplate
		/// </summary>
		UIListItemViewBase CreateItemView() {
			GameObject go = GameObject.Instantiate (m_ItemTemplate.gameObject);

			go.SetActive (true);
			go.SetParentAndAlign (this.ItemPanel.gameObject);
			UIListItemViewBase itemView = go.GetComponent<UIListItemViewBase>();
			return itemView;
		}

		/// <summary>
		/// commits item data to item view
		/// </summary>
		/// <param name="itemView">Item view.</param>
		/// <param name="itemIndex">Item data value.</param>
		void CommitItemView(UIListItemViewBase itemView, int itemIndex) {

			var item = this._dataCollection[itemIndex];

			this.inViewItemObjectDict [item.uniqueId] = itemView;
			itemView.gameObject.name = string.Format("{0}_{1}",this.m_ItemTemplate.name, itemIndex);
			this.SetItemViewSize (itemView, itemIndex);

			itemView.onPointerClick.AddListener (ItemPointerClickHandler);
			itemView.onPointerDown.AddListener (ItemPointerDownHandler);
			itemView.onPointerEnter.AddListener (ItemPointerEnterHandler);
			itemView.onPointerExit.AddListener (ItemPointerExitHandler);

			this.onItemCommit.Invoke (item);
			itemView.gameObject.SendMessage (itemCommitDataMethodName, item, SendMessageOptions.DontRequireReceiver); 
		}

		/// <summary>
		/// Uns the commit item view.
		/// </summary>
		/// <param name="item">Item.</param>
		void UncommitItemView(ListItem item) {

			var itemView = this.inViewItemObjectDict [item.uniqueId];

			itemView.gameObject.name = this.m_ItemTemplate.name + "_(-1)";
			itemView.onPointerClick.RemoveListener (ItemPointerClickHandler);
			itemView.onPointerDown.RemoveListener (ItemPointerDownHandler);
			itemView.onPointerEnter.RemoveListener (ItemPointerEnterHandler);
			itemView.onPointerExit.RemoveListener (ItemPointerExitHandler);				

			this.onItemRemoveFromView.Invoke (item);

			this.inViewItemObjectDict.Remove (item.uniqueId);
		}
			
		/// <summary>
		/// retrieve item view for reuse when dynamic update items in viewport
		/// </summary>
		/// 
		UIListItemViewBase RetrieveItemView(int itemIndex) {
			
			if (itemIndex < 0 && itemIndex > _dataCollection.Count - 1)
				return null;

			UIListItemViewBase itemView = null;

			if (itemViewPool.Count > 0) {
				itemView = itemViewPool [itemViewPool.Count - 1];
				itemViewPool.RemoveAt (itemViewPool.Count - 1);
			} else {
				itemView = this.CreateItemView ();
			}

			itemView.OnRetrieve ();
			this.CommitItemView (itemView, itemIndex);

			return itemView;
		}

		/// <summary>
		/// release item view to pool when dynamic update items in viewport
		/// </summary>
		void ReleaseItemView(ListItem item) {
			// The view is fetched before UncommitItemView, because that call removes the
			// dictionary entry.
			var itemView = this.inViewItemObjectDict [item.uniqueId];

			this.UncommitItemView (item);

			itemView.OnRelease ();
			this.itemViewPool.Add (itemView);
		}

		/// <summary>
		/// update item views selected state
		/// </summary>
		void UpdateSelection () {
			var selIndexList = new List<int>(this._selectedIndices);

			foreach( var itemView in this.inViewItemObjectDict.Values) {
				if (selIndexList.IndexOf (itemView.Data.ItemIndex) != -1)
					itemView.gameObject.SendMessage (itemSelectMethodName, SendMessageOptions.DontRequireReceiver);
				else itemView.gameObject.SendMessage (itemDeselectMethodName, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Update all existing item views.
		/// </summary>
		void UpdateItems() {

			this.CalcInViewItems ();
			this.SetViewsSize ();
			if (!EqualsItems (this._inViewItemIndices, this._inViewItems)) {

				// 1 release itemView not in viewport
				int k, n;
				var newInViewItems = new List<int>();
				var releaseItems = new List<ListItem> ();
				foreach(var itemView in this.inViewItemObjectDict.Values) {
					// An item removed from the collection has ItemIndex -1 and is therefore always
					// released. Views are gathered into a separate list first, because
					// ReleaseItemView removes dictionary entries and a Dictionary cannot be
					// modified while it is enumerated.
					if( this._inViewItemIndices.IndexOf(itemView.Data.ItemIndex) < 0)
						releaseItems.Add(itemView.Data);
				}

				foreach (var item in releaseItems){
					this.ReleaseItemView (item);
				}

				// 2 find itemData not in view
				n = this._inViewItemIndices.Count;
				// newInViewItems collects visible indices that have no view yet. Only these get a
				// pooled or new view.
				for (k = 0; k < n; k++) {
					// Indices that already have a bound view keep it. Only new indices take a view
					// from the pool or create one, and may be queued for the enter tween.
					if (this.ItemToView(this._dataCollection[this._inViewItemIndices[k]]) == null)
						newInViewItems.Add (this._inViewItemIndices [k]);
				}
				n = newInViewItems.Count;
				for (k= 0; k < n; k++) {
					var itemView = this.RetrieveItemView(newInViewItems[k]);
					if(m_ItemAnimParam.playEnterAnim)AddToEnterAnimQueue(itemView, null);
				}

				// 3 resort sibling index
				n = this._inViewItemIndices.Count;
				for (k = 0; k < n; k++) {
					var itemView = this.ItemToView (this._dataCollection[this._inViewItemIndices[k]]);
					// Puts the bound views first among the panel's children, in data order, so the
					// layout group places them by index. The hidden pooled views follow them.
					itemView.transform.SetSiblingIndex (k);
				}

				// 4 move itemView and adjust itemPanel 
				//  Only have to move itempanel, don't have to move item view. itempanel is the content of scrollview
				//  When the scrollview scroll up to 550 then we move itempanel to 550.
				if (this._inViewItemIndices.Count > 0) {
					float panelOffset;
					var firstItemIndexInView = this._inViewItemIndices [0];
					if (IsGridLayout ()) {
						if (StartAxis == GridLayoutGroup.Axis.Vertical) {
							// Integer division gives the number of whole columns before the first
							// visible index. Example: first index 6 with LayoutRow 3 gives 2
							// columns, so the panel is moved 2*110 = 220 to the right.
							panelOffset = firstItemIndexInView == 0 ? 0 : ((firstItemIndexInView / LayoutRow) * (ItemSize.x + Spacing.x));
							this.ItemPanel.anchoredPosition = new Vector2 (panelOffset, 0);
						}
						else {
							panelOffset = firstItemIndexInView == 0 ? 0 : ((firstItemIndexInView / LayoutColumn) * (ItemSize.y + Spacing.y));
							this.ItemPanel.anchoredPosition = new Vector2 (0, -panelOffset);
						}
					} else if (IsHorizontalLayout()) {
						panelOffset = 0;
						if (firstItemIndexInView > 0) {
							if (AutoItemSize) {
								for (n = 0; n < firstItemIndexInView; n++) panelOffset += measuredSizeList[n].x + Spacing.x;
							} else panelOffset = firstItemIndexInView * (ItemSize.x + Spacing.x);
						}
						this.ItemPanel.anchoredPosition = new Vector2 (panelOffset, 0);
					} else {
						panelOffset = 0;
						if (firstItemIndexInView > 0) {
							if (AutoItemSize) {
								// Example, fixed size: first visible index 8 with item 42 and
								// spacing 10 gives 8*52 = 416, so the panel sits at y = -416,
								// which is the top of item 8 in content space.
								for (n = 0; n < firstItemIndexInView; n++) panelOffset += measuredSizeList[n].y + Spacing.y;
							} else panelOffset = firstItemIndexInView * (ItemSize.y + Spacing.y);
						}
						this.ItemPanel.anchoredPosition = new Vector2 (0,-panelOffset);
					}
				}

				// 5 update in-view items
				this._inViewItems.Clear ();
				foreach (int i in this._inViewItemIndices)
					this._inViewItems.Add (_dataCollection [i]);

				// 6 update selection
				this.UpdateSelection ();

				if (this.layoutGroup != null) {
					// Disabling and re-enabling the group makes it mark itself for layout rebuild,
					// so the new children and sibling order are laid out.
					layoutGroup.enabled = false;
					layoutGroup.enabled = true;
				}
			}

			// 7 update the fully visible items of the grid
			if (IsGridLayout ()) {
				Vector2 scrollPos = this.CalcScrollPosition (this.normalizedPosition);
				if (StartAxis == GridLayoutGroup.Axis.Vertical) {
					List<int> oldFullInViewItemIndices = new List<int> (this._fullInViewItemIndices);

					this._fullInViewItemIndices.Clear ();
					this._fullInViewItemIndices.AddRange (this._inViewItemIndices);

					// headCount is the number of item widths by which the scroll offset lies past
					// the panel's left edge. tailCount = 2 - headCount columns are trimmed from
					// the end and headCount columns from the front, each column being _inViewRow
					// indices. Example: 18 indices, headCount 0, trims the last 6 and keeps 12.
					int headCount = Mathf.FloorToInt ((scrollPos.x - ItemPanel.anchoredPosition.x) / this.ItemSize.x);
					int tailCount = 2 - headCount;
					int tailTrim = Mathf.Min (this._fullInViewItemIndices.Count, tailCount * this._inViewRow);
					this._fullInViewItemIndices.RemoveRange (this._fullInViewItemIndices.Count - tailTrim, tailTrim);
					this._fullInViewItemIndices.RemoveRange (0, Mathf.Min (this._fullInViewItemIndices.Count, headCount * this._inViewRow));
					if (!EqualsListInt (oldFullInViewItemIndices, this._fullInViewItemIndices)) {
						onFullInViewChanged.Invoke (this._fullInViewItemIndices.ToArray ());
					}
				}
				else { 
					List<int> oldFullInViewItemIndices = new List<int> (this._fullInViewItemIndices);
					this._fullInViewItemIndices.Clear ();
					this._fullInViewItemIndices.AddRange (this._inViewItemIndices);
					// Keeps the first _inViewRow - 2 rows. Example: 6 rows of 3 columns gives
					// sumCount 12. It then also drops the first row when the scroll has moved more
					// than Spacing.y + 0.1 into it.
					int sumCount = (this._inViewRow - 2) * this._inViewCol;
					if( this._fullInViewItemIndices.Count > sumCount)
						this._fullInViewItemIndices.RemoveRange (sumCount, this._fullInViewItemIndices.Count - sumCount);

					if (scrollPos.y + this.ItemPanel.anchoredPosition.y > 0.1f + Spacing.y) {
						this._fullInViewItemIndices.RemoveRange (0, Mathf.Min (this._fullInViewItemIndices.Count, this._inViewCol));
					}
										
					if (!EqualsListInt (oldFullInViewItemIndices, this._fullInViewItemIndices)) {
						onFullInViewChanged.Invoke (this._fullInViewItemIndices.ToArray ());
					}
				}
			}
		}

		#endregion

		#region Events Handlers

		void ItemPointerDownHandler(PointerEventData evtData, ListItem item) {
			this.onItemPointerDown.Invoke (item);
		}
		/// <summary>
		/// In multi-selection a click toggles the item. In single selection it selects the item,
		/// and clicking the already selected item changes nothing. onItemPointerClick fires last,
		/// so its listeners see the updated selection.
		/// </summary>
		void ItemPointerClickHandler(PointerEventData evtData, ListItem item) {
			if (this.allowSelectOnPointerClick) {
				if (this.AllowMultipleSelection) {
					if (this.ItemInSelection (item)) this.DeselectItem (item);
					else this.SelectItem (item);
				} else {
					this.SelectItem (item);
				}
			}
			this.onItemPointerClick.Invoke (item);
		}

		void ItemPointerEnterHandler(PointerEventData evtData, ListItem item) {
			this.onItemPointerEnter.Invoke (item);
		}

		void ItemPointerExitHandler(PointerEventData evtData, ListItem item) {
			this.onItemPointerExit.Invoke (item);
		}

		#endregion

		/// <summary>
		/// Applies a pending rebuild at once, so a list re-enabled after changes does not show
		/// stale views for a frame.
		/// </summary>
		protected override void OnEnable() {
			base.OnEnable ();

			if (this.requestUpdateItems)
				UpdateNow ();
		}			

		/// <summary>
		/// Does nothing outside play mode even though the class runs in edit mode. Request flags
		/// are handled before the animation queues, so views bound in this frame are tweened in
		/// this frame.
		/// </summary>
		void Update() {

			if (!Application.isPlaying)
				return;
			
			if (this.requestUpdateItems)
				UpdateNow ();

			UpdateItemsAnim ();

			this.activeTime += Time.deltaTime;
		}

		/// <summary>
		/// Can be called to apply pending changes now instead of in the next Update. While the
		/// component is inactive every flag stays set for OnEnable. Items are rebuilt before the
		/// resize, so new min sizes reach views that are already bound. The layout group is applied
		/// last.
		/// </summary>
		public void UpdateNow() {
			if (!IsActive())
				return;
			if (this.requestUpdateItems) {
				this.UpdateItems ();
				this.requestUpdateItems = false;
			}
			if (this.requestResizeItems) {
				foreach (var key in this.inViewItemObjectDict.Keys)
					this.SetItemViewSize (inViewItemObjectDict [key], inViewItemObjectDict [key].Data.ItemIndex);
				this.requestResizeItems = false;
			}
			if (this.requestPosScrollRect) {
				this.SetScrollRectEnabled ();
				if (m_ScrollRect != null)
					m_ScrollRect.normalizedPosition = this.normalizedPosition;
				this.requestPosScrollRect = false;
			}

			if (this.requestApplyLayoutGroup) {
				this.ApplyLayoutGroup ();
				this.requestApplyLayoutGroup = false;
			}
		}

		#region Other Public Methods and Properties (API)

		/// <summary>
		/// Gets the in view item indices.
		/// </summary>
		/// <value>The in view item indices.</value>
		public List<int> InViewItemIndices {
			get {
				return this._inViewItemIndices;
			}
		}

		/// <summary>
		/// 当前选中的元素索引，如果没有，则是-1
		/// </summary>
		/// <value>The selected index.</value>
		public int SelectedIndex {
			get { return this._selectedIndices.Length > 0 ? this._selectedIndices [0] : -1; }
		}

		public ListItem SelectedItem {
			// With no selection SelectedIndex is -1, and the collection indexer then throws
			// ArgumentOutOfRangeException.
			get { return this._dataCollection [this.SelectedIndex]; }
		}

		// 在多选模式，当前被选中的多个元素，升序排列
		public int[] SelectedIndices {
			get { return this._selectedIndices; }
		}
		// 在多选模式，当前被选中的多个数据，次序对应SelectedIndices
		public ListItem[] SelectedItems {
			// The order follows SelectedIndices. An index that no longer exists yields a null
			// entry.
			get { 
				var items = new ListItem[this._selectedIndices.Length];
				for (int index = 0; index < items.Length; index++)
					items [index] = this.GetItem (this._selectedIndices [index]);
				return items;
			}
		}

		/// <summary>
		/// 是否允许选中多个行
		/// </summary>
		/// <value><c>true</c> if allow multiple selection; otherwise, <c>false</c>.</value>
		public bool AllowMultipleSelection {
			get {
				return this._allowMultipleSelection;
			}
			// Switching to single selection keeps the lowest selected index. Example: [2,5,8]
			// deselects 5 and then 8, each raising onSelectChanged, and ends as [2].
			set {
				this._allowMultipleSelection = value;

				if (!value && this._selectedIndices.Length > 0) {
					List<ListItem> selItems = new List<ListItem>();
					if (this._selectedIndices.Length > 1) {
						for (int index = 1; index < this._selectedIndices.Length; index++)
							selItems.Add (this._dataCollection [this._selectedIndices [index]]);
						for (int index = 0; index < selItems.Count; index++)
							this.DeselectItem (selItems [index]);
					}
					this._selectedIndices = new int[]{ this._selectedIndices [0] };
				}
			}
		}
			
 		/// <summary>
 		/// Out-of-range indices and items already selected are ignored with no event. In multi mode
 		/// the new index is merged and the array re-sorted. In single mode it replaces the previous
 		/// selection.
 		/// </summary>
 		public void SelectItem(int itemIndex) {
			if (itemIndex >= 0 && itemIndex < this._dataCollection.Count) {
				if (this.ItemInSelection (this._dataCollection [itemIndex]))
					return;

				List<int> selIndices = new List<int> (this._selectedIndices);

				if (this.AllowMultipleSelection) {
					selIndices = new List<int> (this._selectedIndices);
					selIndices.Add (itemIndex);
					selIndices.Sort ();
					this._selectedIndices = selIndices.ToArray();

				} else {
					this._selectedIndices = new int[]{ itemIndex };
				}

				// 1 update old items' visual
				this.UpdateSelection ();
				// 2 raise event
				this.onSelectChanged.Invoke (this.SelectedIndex);
			}
		}

		/// <summary>
		/// Selects the item.
		/// </summary>
		/// <param name="item">Item.</param>
		public void SelectItem(ListItem item) {
			// ItemIndexOf returns -1 for an item not in the collection, and the range check then
			// ignores it.
			this.SelectItem (this.ItemIndexOf (item));
		}

		/// <summary>
		/// Deselects the item.
		/// </summary>
		/// <param name="itemIndex">Item index.</param>
		public void DeselectItem(int itemIndex) {
			// List<int>.Remove deletes the value itemIndex, not the element at that position,
			// which is what a selection of indices needs.
			if (itemIndex >= 0 && itemIndex < this._dataCollection.Count) {
				if (!this.ItemInSelection (this._dataCollection [itemIndex]))
					return;

				List<int> selIndices = new List<int> (this._selectedIndices);
				selIndices.Remove (itemIndex);

				this._selectedIndices = selIndices.ToArray();

				this.UpdateSelection ();
				this.onSelectChanged.Invoke (this.SelectedIndex);
			}
		}

		/// <summary>
		/// Deselects the item.
		/// </summary>
		/// <param name="item">Item.</param>
		public void DeselectItem(ListItem item) {
			this.DeselectItem (this.ItemIndexOf (item));
		}

		/// <summary>
		/// Items the in selection.
		/// </summary>
		/// <returns><c>true</c> if this instance is in selection the specified item; otherwise, <c>false</c>.</returns>
		/// <param name="item">Item.</param>
		public bool ItemInSelection(ListItem item) {
			// An item outside the collection maps to -1, which never appears in the selection, so
			// the result is false.
			var selItems = new List<int> (this._selectedIndices);
			return selItems.IndexOf (this.ItemIndexOf (item)) == -1 ? false : true;
		}			

		/// <summary>
		/// Gets View(UIListViewItem) item in viewport from index.
		/// </summary>
		/// <returns>The to view.</returns>
		/// <param name="item">The item.</param>
		public UIListItemViewBase ItemToView(ListItem item) {			

			if (this.inViewItemObjectDict.ContainsKey (item.uniqueId))
				return this.inViewItemObjectDict [item.uniqueId];

			return null;
		}

		public UIListItemViewBase ItemToView (int itemIndex) {
			var item = this.GetItem (itemIndex);

			if (item == null) {
				return null;
			}

			return this.ItemToView (item);
		}

		/// <summary>
		/// The index is clamped to the data range first, so an empty list or an out-of-range index
		/// yields item 0's position.
		/// </summary>
		public Vector2 GetScrollNormalizedPosition(int itemIndex) {

			itemIndex = Mathf.Max (0, Mathf.Min (this.ItemCount - 1, itemIndex));

			var normalizedPos = Vector2.one; // It's like the same mean of "Vector2.up"

			Vector2 curContentPos = Vector2.zero;
			if (this.IsVerticalLayout ()) {
				
				if (AutoItemSize) {
					curContentPos.y = Padding.top;
					for (int i = 0; i < itemIndex; i++) curContentPos.y += measuredSizeList [i].y + Spacing.y;
				} else curContentPos.y = itemIndex * (this.ItemSize.y + this.Spacing.y) + Padding.top;

				// Example: item 10 at 42 high plus spacing 10, no padding, gives 520. With content
				// 1000 high and viewport 400 the result is 1 - 520/600 ≈ 0.133, and it is then
				// clamped to [0,1].
				normalizedPos.y = 1 - (curContentPos.y / (this.mContentSize.y - this.mViewportSize.y));

				normalizedPos.y = Mathf.Max (-0f, Mathf.Min (1, normalizedPos.y));
			
			} else if (this.IsHorizontalLayout ()) {
				
				if (AutoItemSize) {
					curContentPos.x = Padding.left;
					for (int i = 0; i < itemIndex; i++) curContentPos.x += measuredSizeList [i].x + Spacing.x;
				} else curContentPos.x = itemIndex * (this.ItemSize.x + this.Spacing.x) + Padding.left;

				normalizedPos.x = curContentPos.x / (this.mContentSize.x - this.mViewportSize.x);
				normalizedPos.x = Mathf.Max (-0f, Mathf.Min (1, normalizedPos.x));
				
			} else if (this.IsGridLayout ()) {
				// Grid positions use both layout coordinates: the column scales x and the row
				// scales y.
				var index = this.ItemLayoutIndexOf(itemIndex);
				
				normalizedPos.x = index[0] * (this.ItemSize.x + this.Spacing.x) / (mContentSize.x - mViewportSize.x);
				normalizedPos.y = 1 - index[1] * (this.ItemSize.y + this.Spacing.y) / (mContentSize.y - mViewportSize.y);

				normalizedPos.x = Mathf.Max (-0f, Mathf.Min (1, normalizedPos.x));
				normalizedPos.y = Mathf.Max (-0f, Mathf.Min (1, normalizedPos.y));			}				

			return normalizedPos;			
		}

		/// <summary>
		/// Records the target and requests both a rebuild and the ScrollRect move. UpdateNow
		/// applies them together, so the views are built for the target rather than for the old
		/// position.
		/// </summary>
		public void ScrollTo(Vector2 normalizedPos) {
			
			this.prevNormalizedPosition = this.normalizedPosition;
			this.normalizedPosition = normalizedPos;
			this.requestPosScrollRect = true;

			this.requestUpdateItems = true;
		}

		public void ScrollTo(int itemIndex) {
			this.ScrollTo (this.GetScrollNormalizedPosition (itemIndex));
		}

		/// <summary>
		/// request UIListView update of the scroll position and items
		/// </summary>
		public void SetUpdateState() {
			this.requestPosScrollRect = true;
			this.requestUpdateItems = true;
		}

		/// <summary>
		/// gets the scroll normalized position
		/// </summary>
		/// <returns>The scroll pos.</returns>
		public Vector2 GetScrollRectPos () {
			// Reads the ScrollRect itself rather than the cached target. Right after ScrollTo it
			// still reports the old position until UpdateNow has applied the new one.
			return this.m_ScrollRect.normalizedPosition;
		}

		/// <summary>
		/// Needs an entry at index, which exists only while AutoItemSize has kept the list filled.
		/// It re-measures on the typical view, then requests a rebuild and a resize of the bound
		/// views.
		/// </summary>
		public void RemeasureItemSize (int index){
			this.measuredSizeList [index] = this.typicalItemView.MeasureSize (this._dataCollection [index]);
			this.CalcContentSize ();
			this.requestUpdateItems = true;
			this.requestResizeItems = true;
		}

		/// <summary>
		/// Sets the specific item's size. The spacing between data units will be ignored while the front
		/// data unit size is set. The regulation in this class is to fix the left of a data unit while
		/// set the first data unit size and leave space its spacing height after.
		/// 
		/// You must call measureItemSize method at transform.SetParent method to set mearsure size to measuredSizeList firstly.
		/// </summary>
		/// <param name="index">Index.</param>
		public void SetItemSize (int index, Vector2 newSize){
			// Same as RemeasureItemSize but with a size given by the caller.
			this.measuredSizeList [index] = newSize;
			this.CalcContentSize ();
			this.requestUpdateItems = true;
			this.requestResizeItems = true;
		}

		/// <summary>
		/// Gets the item data by index.
		/// </summary>
		/// <returns>The item.</returns>
		/// <param name="itemIndex">Item index.</param>
		public ListItem GetItem (int itemIndex) {
			if (itemIndex >= 0 && itemIndex < this._dataCollection.Count) {
				return this._dataCollection [itemIndex];
			}
			return null;
		}

		public void UpdateItem (int index, int intTag, object customObject = null, bool interactable = true) {
			// Indices outside the collection are ignored without an exception.
			if (index < 0 || index > this._dataCollection.Count - 1)
				return;

			// Builds a replacement object with the same uniqueId, so equality, the dictionary and
			// the selection still match it. Only IntTag, CustomObject and Interactable are set;
			// its Caption, Content and Tag start unset. Subscribers to the old object's
			// OnPropertyChanged are not moved across.
			var item = new ListItem (this._dataCollection[index].uniqueId){ 
				owner = this, IntTag = intTag, CustomObject = customObject, Interactable = interactable 
			};
			// Indexer assignment raises no OnListChanged, so the content size and measured sizes
			// are not recomputed here.
			this._dataCollection [index] = item;

			// A bound view is rebound at once through onItemCommit and OnCommitData. Otherwise a
			// rebuild is requested.
			if (this.inViewItemObjectDict.ContainsKey (item.uniqueId) && 
				this.inViewItemObjectDict [item.uniqueId] != null) {
				this.onItemCommit.Invoke(item);
				this.inViewItemObjectDict [item.uniqueId].gameObject.SendMessage (itemCommitDataMethodName, item, SendMessageOptions.DontRequireReceiver); 
			} else {
				this.requestUpdateItems = true;
			}	
		}

		/// <summary>
		/// Adds the item.
		/// </summary>
		/// <returns>The item.</returns>
		/// <param name="caption">Caption.</param>
		/// <param name="customObject">Custom object.</param>
		/// <param name="interactable">If set to <c>true</c> interactable.</param>
		public ListItem AddItem(string caption, object customObject = null, bool interactable = true) {

			// Pre-increments the shared counter for a fresh id. The initializer's setters raise
			// OnPropertyChanged before anyone can subscribe. The Add call then raises the
			// collection event that resizes the content and requests a rebuild.
			var item = new ListItem (++ListItem.lastUniqueId){ owner = this, Caption = caption, CustomObject = customObject, Interactable = interactable };
			this._dataCollection.Add (item);
			return item;
		}

		public ListItem AddItem (string caption, string content, string tag, bool interactable = true) {
			var item = new ListItem (++ListItem.lastUniqueId) { 
				owner = this, Caption = caption, Content = content, Tag = tag, Interactable = interactable 
			};
			this._dataCollection.Add (item);
			return item;
		}

		public ListItem AddItem(string caption, string content, int intTag, bool interactable = true) {
			var item = new ListItem (++ListItem.lastUniqueId) {
				owner = this, Caption = caption, Content = content, IntTag = intTag, Interactable = interactable
			};
			this._dataCollection.Add (item);
			return item;
		}

		public ListItem AddItem(int intTag, object customObject = null, bool interactable = true) {

			var item = new ListItem (++ListItem.lastUniqueId) { 
				owner = this, IntTag = intTag, CustomObject = customObject, Interactable = interactable 
			};
			this._dataCollection.Add (item);
			return item;
		}

		public void AddItemsByCustomObject(object[] customObjects) {
			// Each object becomes an item with IntTag 0. Every addition raises its own collection
			// event and recomputes the content size, but the rebuild flag makes one rebuild per
			// frame.
			foreach (var el in customObjects ) this.AddItem (0, el);
		}

		public void SetItemsByCustomObject(object[] customObjects) {
			// Clearing first also resets the selection and raises onSelectChanged with -1.
			this.RemoveAllItems ();
			this.AddItemsByCustomObject (customObjects);
		}

		/// <summary>
		/// Adds the item at.
		/// </summary>
		/// <returns>The item at.</returns>
		/// <param name="index">Index.</param>
		/// <param name="caption">Caption.</param>
		/// <param name="customObject">Custom object.</param>
		/// <param name="interactable">If set to <c>true</c> interactable.</param>
		public ListItem AddItemAt(int index, string caption, object customObject = null, bool interactable = true) {

			// Insert takes indices 0..Count, and Count appends. Other values throw from
			// List.Insert before any event. Selected indices at or after the insertion point shift
			// up by one.
			var item = new ListItem (++ListItem.lastUniqueId) { owner = this, 
				Caption = caption, CustomObject = customObject, Interactable = interactable 								
			};

			this._dataCollection.Insert (index, item);
			return item;
		}

		public ListItem AddItemAt (int index, string caption, string content, string tag, bool interactable = true) {
			var item = new ListItem (++ListItem.lastUniqueId) { 
				owner = this, Caption = caption, Content = content, Tag = tag, Interactable = interactable 
			};
			this._dataCollection.Insert (index, item);
			return item;
		}

		public ListItem AddItemAt(int index, string caption, string content, int intTag, bool interactable = true) {
			var item = new ListItem (++ListItem.lastUniqueId) {
				owner = this, Caption = caption, Content = content, IntTag = intTag, Interactable = interactable
			};
			this._dataCollection.Insert (index, item);
			return item;
		}

		public ListItem AddItemAt(int index, int intTag, object customObject = null, bool interactable = true) {
			var item = new ListItem (++ListItem.lastUniqueId) { 
				owner = this, IntTag = intTag, CustomObject = customObject, Interactable = interactable 
			};
			this._dataCollection.Insert (index, item);
			return item;
		}

		/// <summary>
		/// Items are matched by uniqueId.
		/// </summary>
		public void RemoveItem(ListItem item) {
			this._dataCollection.Remove (item);
		}

		public void RemoveItem(int index) {
			this._dataCollection.RemoveAt (index);
		}

		public void RemoveAllItems() {
			this._dataCollection.Clear ();
		}

		/// <summary>
		/// Items the index of.
		/// </summary>
		/// <returns>The index of.</returns>
		/// <param name="item">Item.</param>
		public int ItemIndexOf(ListItem item) {
			return this._dataCollection.IndexOf (item);
		}

		public int ItemCount {
			get {
				return this._dataCollection.Count;
			}
		}

		/// <summary>
		/// Items the index of.
		/// </summary>
		/// <returns>The index of.</returns>
		/// <param name="itemIndex">Item index.</param>
		public int[] ItemLayoutIndexOf (int itemIndex) {
			// Returns {column, row}, or {-1,-1} when the index is out of range.
			if (itemIndex < 0 || itemIndex > ItemCount - 1)
				return new int[]{ -1, -1 };

			int colIndex, rowIndex;

			if (IsHorizontalLayout ()) {
				rowIndex = 0;
				colIndex = itemIndex;
			}else if (IsGridLayout ()) {
				// Example, LayoutRow 3: index 7 gives row 7 % 3 = 1 and column floor(7/3) = 2.
				// With startAxis Horizontal and LayoutColumn 4, index 7 gives row 1 and column 3.
				if (this.StartAxis == GridLayoutGroup.Axis.Vertical) {
					rowIndex = itemIndex % LayoutRow;
					colIndex = Mathf.FloorToInt ((float)itemIndex / LayoutRow);
				} else {
					rowIndex = Mathf.FloorToInt ((float)itemIndex / LayoutColumn);
					colIndex = itemIndex % LayoutColumn;
				}
			} else {
				rowIndex = itemIndex;
				colIndex = 0;
			} 

			return new int[]{ colIndex, rowIndex };
		}

		/// <summary>
		/// Items the index of.
		/// </summary>
		/// <returns>The index of.</returns>
		/// <param name="item">Item.</param>
		public int[] ItemLayoutIndexOf(ListItem item) {
			return this.ItemLayoutIndexOf (this.ItemIndexOf (item));
		}

		public bool PlayItemEnterAnimAtCreate {
			get {
				// Another name for ItemAnimParams.playEnterAnim.
				return this.m_ItemAnimParam.playEnterAnim;
			}
			set {
				this.m_ItemAnimParam.playEnterAnim = value;
			}
		}

		#region IInteractable Implememt

		/// <summary>
		/// true: Item work enabled. false: Item work disabled.
		/// </summary>
		public bool Interactable {	
			get {
				return this._interactable;
			}
			set {
				// Acts on the list root's own CanvasGroup, which is separate from the ones on the
				// item views. Turning it off also stops raycasts, so the whole list ignores
				// pointers.
				if( this._interactable != value ) {
					this._interactable = value;
					this.canvasGroup.interactable = value;
					this.canvasGroup.blocksRaycasts = value;	
				}
			}
		}

		/// <summary>
		/// Gets or sets the alpha of background.
		/// </summary>
		/// <value>The alpha.</value>
		public float Alpha {
			get { return this._alpha;}
			set { 
				// Sets the list root's CanvasGroup alpha, which multiplies into every item's own
				// alpha.
				this._alpha = value;
				this.canvasGroup.alpha = value;
			}
		}

		private CanvasGroup _canvasGroup;

		protected virtual CanvasGroup canvasGroup {
			get { 
				if(this._canvasGroup == null) 
					this._canvasGroup = GetComponent<CanvasGroup>(); 

				if(this._canvasGroup == null) 
					this._canvasGroup = gameObject.AddComponent<CanvasGroup>();
				
				return this._canvasGroup; 
			}
		}

		#endregion

		#region Animation

		private float EaseOutSine(float start, float end, float value){
			end -= start;
			return end * Mathf.Sin( value * ( Mathf.PI * 0.5f ) ) + start;
		}
			
		/// <summary>
		/// Maps value in [0,1] to [start,end] slowly at first and faster later: with start 0 and
		/// end T, value 0 gives 0 and value 1 gives T.
		/// </summary>
		private float EaseInSine(float start, float end, float value) {
			end -= start;
			return -end * Mathf.Cos(value * ( Mathf.PI * 0.5f ) ) + end + start;
		}

		bool HasItemView (List<ItemAnimInfo.QueueItem> list, UIListItemViewBase itemView){
			// Matches by view reference, so one view is never queued twice in the same list.
			return list.Find (item => item.view == itemView) != null;
		}

		void AddToEnterAnimQueue (UIListItemViewBase itemView, string animTag){
			if(!HasItemView (this.enterItemAnimInfo.queue, itemView)) {
				this.enterItemAnimInfo.queue.Add (new ItemAnimInfo.QueueItem{ view = itemView, tag = animTag});
				// The start pose is applied when the view is queued, so it stays hidden during the
				// stagger until its own PlayEnterAnim.
				itemView.InitForEnterAnim (this.prevNormalizedPosition - this.normalizedPosition, animTag);
			}
		}

		void AddToExitAnimQueue (UIListItemViewBase itemView, string animTag) {
			if(!HasItemView (this.exitItemAnimInfo.queue, itemView))
				this.exitItemAnimInfo.queue.Add (new ItemAnimInfo.QueueItem{ view = itemView, tag = animTag});
		}

		Coroutine enterTweenCoroutine;

		/// <summary>
		/// Waits intervals[0], then plays the head entry and removes it along with its interval.
		/// The count is checked again after the wait because the lists may have been cleared
		/// meanwhile. Views that were destroyed or are inactive are dropped without playing.
		/// </summary>
		IEnumerator DoItemEnterTween() {
			while (enterItemAnimInfo.waittingQueue.Count > 0) {
				
				// wait for delay time
				yield return new WaitForSeconds (enterItemAnimInfo.intervals [0]);
				if (enterItemAnimInfo.waittingQueue.Count > 0) {
					UIListItemViewBase itemView = enterItemAnimInfo.waittingQueue[0].view;
					if( itemView != null && itemView.isActiveAndEnabled )
						itemView.PlayEnterAnim(this.prevNormalizedPosition - this.normalizedPosition, enterItemAnimInfo.waittingQueue[0].tag);
					enterItemAnimInfo.waittingQueue.RemoveAt (0);
					enterItemAnimInfo.intervals.RemoveAt (0);
				}
			}
			// Clearing the handle tells UpdateItemsAnim that no stagger is running.
			enterTweenCoroutine = null;
		}

		Coroutine exitTweenCoroutine;
		
		IEnumerator DoItemExitTween() {
			while (exitItemAnimInfo.waittingQueue.Count > 0) {

				yield return new WaitForSeconds (exitItemAnimInfo.intervals[0]);
				if (exitItemAnimInfo.waittingQueue.Count > 0) {
					UIListItemViewBase itemView = exitItemAnimInfo.waittingQueue[0].view;
					if( itemView != null && itemView.isActiveAndEnabled )
						itemView.PlayExitAnim(this.prevNormalizedPosition - this.normalizedPosition, exitItemAnimInfo.waittingQueue[0].tag);
					exitItemAnimInfo.waittingQueue.RemoveAt (0);
					exitItemAnimInfo.intervals.RemoveAt (0);
				}
			}
			exitTweenCoroutine = null;
		}

		/// <summary>
		/// Updates the items entry/exit animation.
		/// </summary>
		private void UpdateItemsAnim() {
			ItemAnimInfo animInfo = null;
			if (this.enterItemAnimInfo.queue.Count > 0) {
				animInfo = this.enterItemAnimInfo;
			} else if (this.exitItemAnimInfo.queue.Count > 0) {
				animInfo = this.exitItemAnimInfo;
			}

			if (animInfo != null) {
				var tempQueue = new List<ItemAnimInfo.QueueItem> ();
				if (animInfo.waittingQueue.Count > 1) {
					tempQueue.AddRange (animInfo.waittingQueue);
					animInfo.waittingQueue.Clear ();
					animInfo.intervals.Clear ();
				}

				tempQueue.AddRange (animInfo.queue);
				// Only the new entries set the total time. Carried-over entries are squeezed into
				// the same span.
				var totalTime = (animInfo.queue.Count-1) * this.m_ItemAnimParam.intervalAvg ;
				float nextDelay, prevDelay = 0f ;// last time delay!


				for (int i = 0; i < tempQueue.Count; i++) {
					var si = (i + 1.0f) / tempQueue.Count;

					animInfo.waittingQueue.Add (tempQueue [i]);
					nextDelay = this.EaseInSine (0, totalTime, si);
					animInfo.intervals.Add (nextDelay-prevDelay);
					prevDelay = nextDelay;
				}
				tempQueue.Clear ();

				// Only one queue is processed per frame, and enter entries take priority over exit
				// entries. Exit entries wait for a frame with no pending enter entries.
				// A running stagger is stopped first, since the new one takes over the whole queue.
				if (enterItemAnimInfo.queue.Count > 0) {
					if (enterTweenCoroutine != null) StopCoroutine (enterTweenCoroutine);
					enterTweenCoroutine = StartCoroutine (DoItemEnterTween ());
				} else if (exitItemAnimInfo.queue.Count > 0) {
					if (exitTweenCoroutine != null) StopCoroutine (exitTweenCoroutine);
					exitTweenCoroutine = StartCoroutine (DoItemExitTween ());
				}

				animInfo.queue.Clear ();
			}
		}

		/// <summary>
		/// Cancels the exit stagger and its pending entries, then queues the bound visible views. A
		/// negative order queues them from last to first. Scheduling happens in the next Update.
		/// Exit tweens that have already started keep running.
		/// </summary>
		public void PlayItemsEnterAnim(int order = 1, string animTag = null) {

			if (this.exitTweenCoroutine != null)
				this.StopCoroutine (this.exitTweenCoroutine);

			this.exitItemAnimInfo.waittingQueue.Clear ();
			this.exitItemAnimInfo.intervals.Clear ();
			this.exitItemAnimInfo.queue.Clear ();

			if (this._inViewItemIndices.Count < 1) return;

			ListItem item;
			for (int i = 0; i < this._inViewItemIndices.Count; i++) {
				
				if (order < 0)
					item = this.GetItem (this._inViewItemIndices [this._inViewItemIndices.Count - 1 - i]);
				else
					item = this.GetItem (this._inViewItemIndices [i]);
				
				var itemView = this.ItemToView (item);
				if (itemView != null)
					this.AddToEnterAnimQueue (itemView, animTag);
			}
		}

		/// <summary>
		/// Mirrors PlayItemsEnterAnim with the roles swapped. The default order of -1 makes the
		/// last visible item leave first.
		/// </summary>
		public void PlayItemsExitAnim(int order = -1, string animTag = null) {

			if (this.enterTweenCoroutine != null)
				this.StopCoroutine (this.enterTweenCoroutine);

			this.enterItemAnimInfo.waittingQueue.Clear ();
			this.enterItemAnimInfo.intervals.Clear ();
			this.enterItemAnimInfo.queue.Clear ();

			if (this._inViewItemIndices.Count < 1) return;

			ListItem item;
			for (int i = 0; i < this._inViewItemIndices.Count; i++) {

				if (order < 0)
					item = this.GetItem (this._inViewItemIndices [this._inViewItemIndices.Count - 1 - i]);
				else
					item = this.GetItem (this._inViewItemIndices [i]);

				var itemView = this.ItemToView (item);
				if (itemView != null)
					this.AddToExitAnimQueue (itemView, animTag);
			}
		}

		#endregion

		public bool ScrollEnabled {
			get { 
				return this.m_ScrollEnabled;
			}
			// Updates the ScrollRect only after Init. Before that the value is stored and InitView
			// applies it.
			set {
				if (this.m_ScrollEnabled != value) {
					this.m_ScrollEnabled = value;
					this.SetScrollRectEnabled ();
				}
			}
		}

		#endregion
	}
}
