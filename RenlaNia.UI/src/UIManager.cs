/*
 * Runs a Unity UI made of screens, modal windows, widgets, a loading bar and queued messages, all
 * cloned from templates under two layers that InitAsync builds beneath the view root. InitAsync
 * must run first. It hides the scene templates, creates the screen and popup layers and the popup
 * sorter, and then preloads flagged templates into a per-template cache one at a time, firing
 * onInitialized when done. Screen changes and window opens and closes run as chains of coroutines
 * and animation callbacks spaced by single frames. Each chain switches Interactable off at its
 * start, and TrySetEnable turns it back on once no screen transition or window close is pending.
 * Popup views are kept in lists sorted by sortingOrder, and the popup sorter is fed from those
 * lists. One modal overlay is passed between modal windows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RenlaNia.Common;
using System;
using System.Linq;

namespace RenlaNia.UI
{
    /// <summary>
    /// UIManager
    /// </summary>
    public class UIManager : UIViewBase {
		#region configurable field
		public static bool logEnable = false;
        public const string logTag = "UI";
        public string inspTmplSearchInput = null;

        public bool inspShowScreenTmpl = true;
        public bool inspShowWindowTmpl = true;
        public bool inspShowOtherTmpl = true;

        /// <summary>
        /// Parent of the two layers that InitLayer creates, so it must be assigned before InitAsync
        /// runs.
        /// </summary>
        [SerializeField]
        private RectTransform m_ViewRoot;
        /// <summary>
        /// Template cloned by SetupModalOverlay when no existing overlay can be reused. InitAsync
        /// deactivates it so only the clones ever appear.
        /// </summary>
        [SerializeField]
        private RectTransform m_ModelOverlayTemplate;
        /// <summary>
        /// Wrapped by InitAsync into the synthetic "UILoadingBar" template that ShowLoadingBar
        /// instantiates.
        /// </summary>
        [SerializeField]
        private RectTransform m_LoadingBarTemplate;
        /// <summary>
        /// Wrapped by InitAsync into the synthetic "Message" template that FinishPopupMessage
        /// instantiates.
        /// </summary>
        [SerializeField]
		private RectTransform m_MessageTemplate;
        [SerializeField]
        private L10NSetting m_L10NSetting;
        /// <summary>
        /// Holds the template list that ViewTemplates exposes and that GetViewTemplate searches by
        /// name.
        /// </summary>
        [SerializeField]
        private ViewTemplateList m_ViewTemplates;
        [SerializeField]
        private AudioSetting m_DefaultAudio;
        /// <summary>
        /// Minimum unscaled seconds between two Escape presses that Update forwards; with 0.3, a
        /// second press 0.2 s after a forwarded one is dropped.
        /// </summary>
        [SerializeField]
        private float m_AndroidBackInterval = 0.3f;
        [SerializeField]
        private bool m_ApplyEditorSafeArea = false;

        /// <summary>
        /// Cached by the Main getter after its first successful scene search.
        /// </summary>
        private static UIManager _main = null;

        /// <summary>
        /// Any value of 1 or more stops TrySetEnable from turning Interactable back on, whatever
        /// the transition state.
        /// </summary>
        public int disableFlag = 0;

        /// <summary>
        /// Serializable so Unity can store and edit it as the m_DefaultAudio field.
        /// </summary>
        [Serializable]
        public class AudioSetting {
            public AudioClip enterScreenClip;
            public AudioClip popupWindowClip;
            public AudioClip buttonClickClip;
        }

        /// <summary>
        /// Invoked once, from FinishPreloadViews, right after Initialized becomes true.
        /// </summary>
        public UIManagerEvent onInitialized = new UIManagerEvent();
        #endregion

        #region non-configurable field
        /// <summary>
        /// Counter behind NextViewId; the first generated view gets the suffix "_1".
        /// </summary>
        private int _viewId = 0;

        /// <summary>
        /// Idle views keyed by template name, at most one per name. InternalAddView removes an
        /// entry when it reuses the view.
        /// </summary>
        private Dictionary<string, UIViewBase> cacheViews = new Dictionary<string, UIViewBase>();

        /// <summary>
        /// Preload queue filled by PreloadViews and drained from the front by FinishPreloadViews.
        /// </summary>
        private List<ViewTemplate> _requiredPreloadViews = new List<ViewTemplate>();

        private bool _initialized = false;
        
		/// <summary>
		/// Orders the children of the popup layer by sorting layer (Dialog, Widget, Loading,
		/// Message) and by the sorting orders pushed to it.
		/// </summary>
		private PopupSorter _popupSorter;

        private RectTransform _screenLayer;
        private RectTransform _popupLayer;

        /// <summary>
        /// Kept in ascending sortingOrder by AddWindowGroup, so the last entry is treated as the
        /// top window.
        /// </summary>
        private List<PopupViewGroup> windowList = new List<PopupViewGroup>();
        /// <summary>
        /// True while CloseAllWindow is working. During that time each finished close starts the
        /// next one from the top, and new popups and single close calls are refused.
        /// </summary>
        private bool allWindowClosing = false;

        /// <summary>
        /// Kept in ascending sortingOrder by AddWidgetGroup; the last entry is the top widget.
        /// </summary>
        private List<PopupViewGroup> widgetList = new List<PopupViewGroup>();

        private bool _loadingBarShown = false;

        /// <summary>
        /// Messages waiting while a message view is showing; served oldest first.
        /// </summary>
        private List<MessageData> stackedMessageList = new List<MessageData>();
        /// <summary>
        /// Message views currently shown. A non-empty list makes PopupMessage queue new messages.
        /// </summary>
        private List<MessageView> messageViewList = new List<MessageView>();

        /// <summary>
        /// Synthetic templates that are not in ViewTemplates; GetViewTemplate returns them by their
        /// fixed names.
        /// </summary>
        private ViewTemplate _messageTemplate = null;
        private ViewTemplate _loadingBarTemplate = null;
        
        /// <summary>
        /// Template name of the screen replaced by the last finished transition, or empty when
        /// there was no previous screen.
        /// </summary>
        private string _prevScreenTemplateName;
        private ScreenView _currentScreen = null;
        /// <summary>
        /// Non-null only between GoToScreen and the end of FinishScreenTransition, which is exactly
        /// what IsScreenTransiting reports.
        /// </summary>
        private ScreenView _nextScreen = null;
        /// <summary>
        /// Stored for FinishToScreen; a null or empty tag means the matching side plays no
        /// animation.
        /// </summary>
        private string _enterEffectTag = null;
        private string _exitEffectTag = null;

        /// <summary>
        /// Unscaled time of the last Escape press that Update forwarded.
        /// </summary>
        private float _lastAndroidBackTime = 0;

        /// <summary>
        /// The view returned by the latest ShowLoadingBar; HideLoadingBar closes it.
        /// </summary>
        public UIViewBase loadingBar = null;
        #endregion

        #region api
        /// <summary>
        /// call wherever you want if UIManager not exits in current scene.
        /// </summary>
        public static UIManager Main {
            get
            {
                // When nothing is cached, every UIManager in the scene is found. The first one is
                // the default, but one whose tag contains "root" (in any letter case) wins. If
                // none exist, null is returned and the next access searches again.
                if (_main == null)
                {
                    UIManager[] viewManagers = GameObject.FindObjectsOfType<UIManager>();
                    if (viewManagers.Length > 0)
                    {
                        _main = viewManagers[0];
                        for (int i = 0; i < viewManagers.Length; i++)
                        {
                            if (viewManagers[i].tag.ToLower().Contains("root")) {
                                _main = viewManagers[i];
                                break;
                            }
                        }
                    }
                }

                return _main;
            }
        }

        public L10NSetting L10NSetting {
            get {
                return m_L10NSetting;
            }
        }

        public List<ViewTemplate> ViewTemplates {
            get {
                // Replacing the list affects later lookups only; templates already queued by
                // PreloadViews stay queued.
                return m_ViewTemplates.ViewTemplates;
            }
            set {
                m_ViewTemplates.ViewTemplates = value;
            }
        }

        public AudioSetting DefaultAudio {
            get
            {
                return m_DefaultAudio;
            }
        }

        public bool applyEditorSafeArea
        {
            get
            {
                return m_ApplyEditorSafeArea;
            }
        }

        public RectTransform ViewRoot {
            get {
                return m_ViewRoot;
            }
        }

        #region initial
        /// <summary>
        /// Becomes true only after the preload coroutine has processed every queued template, so it
        /// is still false when InitAsync returns.
        /// </summary>
        public bool Initialized {
            get {
                return _initialized;
            }
        }

        /// <summary>
        /// Returns before preloading finishes; use onInitialized or Initialized to know when
        /// preloaded views are cached. The layers and the popup sorter exist only after this call,
        /// so no view API works before it.
        /// </summary>
        public void InitAsync() {
            if (m_ModelOverlayTemplate != null)
                m_ModelOverlayTemplate.gameObject.SetActive(false);

            if (m_LoadingBarTemplate != null)
                m_LoadingBarTemplate.gameObject.SetActive(false);
            
            if (m_MessageTemplate != null)
				m_MessageTemplate.gameObject.SetActive(false);

			// If a template field is unassigned, value is null and InternalAddView then yields
			// null for that name.
			_messageTemplate = new ViewTemplate() { name = "Message", value = m_MessageTemplate };
            _loadingBarTemplate = new ViewTemplate() { name = "UILoadingBar", value = m_LoadingBarTemplate };

            // The layers must exist before PreloadViews, because preloaded views are parented to
            // them.
            InitLayer();
            PreloadViews();
        }

		/// <summary>
		/// Creates a RectTransform child with an identity local transform and applies ToFull to it.
		/// Unity UI draws later siblings on top, so the popup layer, added after the screen layer,
		/// renders above it.
		/// </summary>
		RectTransform AddLayer(string layerName, Transform parent) {
            GameObject objChild = new GameObject(layerName);
            RectTransform child = objChild.AddComponent<RectTransform>();
            objChild.transform.SetParent(parent);
            objChild.transform.localRotation = Quaternion.identity;
            objChild.transform.localPosition = Vector3.zero;
            objChild.transform.localScale = Vector3.one;
            child.ToFull();
            return child;
        }

        void InitLayer() {
            _screenLayer = AddLayer("ScreenLayer", ViewRoot);
            _popupLayer = AddLayer("PopupLayer", ViewRoot);

            // The sorter is bound to the popup layer only; screens are never registered with it.
            _popupSorter = new PopupSorter(_popupLayer);
        }
        #endregion

        #region preload view
        /// <summary>
        /// The first yield lets InitAsync return before any view is built. Each queued template is
        /// instantiated hidden and sent OnPreload. The loop polls Preloaded every frame, waits one
        /// more frame, sends OnUnload and caches the view, so the first real open of that template
        /// reuses it.
        /// </summary>
        IEnumerator FinishPreloadViews() {
            yield return null;

            UIViewBase view = null;
            while (_requiredPreloadViews.Count > 0) {
                ViewTemplate tmpl = _requiredPreloadViews[0];
                _requiredPreloadViews.RemoveAt(0);

                if (tmpl.type == ViewType.Screen)
                    view = InternalAddView<ScreenView>(_screenLayer, tmpl.name, false);
                else if (tmpl.type == ViewType.Window)
                    view = InternalAddView<WindowView>(_popupLayer, tmpl.name, false);
                else if (tmpl.type == ViewType.Widget)
                    view = InternalAddView<WidgetView>(_popupLayer, tmpl.name, false);

                if (view != null) {
                    view.OnPreload();

                    while (!view.Preloaded)
                        yield return null;
                    yield return null;

                    view.OnUnload();

                    CacheView(view);
                }

                yield return null;
            }

            // Even with nothing to preload, this runs at least one frame after InitAsync.
            _initialized = true;
            onInitialized.Invoke();
        }

        void PreloadViews() {
            _requiredPreloadViews.Clear();
            for (int i = 0; i < ViewTemplates.Count; i++)
            {
                if (ViewTemplates[i].preload)
                    _requiredPreloadViews.Add(ViewTemplates[i]);
            }

            // The first view is built one frame later, inside the coroutine.
            StartCoroutine(FinishPreloadViews());
        }
        #endregion

        #region l10n
        public string GetL10NText(string paragraphName, string key, string defaultText) {
            // Without a localization setting the caller's default text is returned unchanged.
            if (L10NSetting == null) return defaultText;

            return L10NSetting.GetL10NText(paragraphName, key, defaultText);
        }

        public string GetL10NText(string paragraphName, string key)
        {
            // Uses L10NSetting.UNDEFINED as the fallback text when the key is missing.
            return GetL10NText(paragraphName, key, L10NSetting.UNDEFINED);
        }

        public string FormatL10NText(string paragraphName, string key, params object[] args) {
            // Returns the UNDEFINED marker instead of formatting when no setting is assigned.
            if (L10NSetting == null) return L10NSetting.UNDEFINED;

            return L10NSetting.FormatL10NText(paragraphName, key, args);
        }

        /// <summary>
        /// Adds to the caller's list; the list is left untouched when no setting is assigned.
        /// </summary>
        public void GetL10NTextList(string paragraphName, string key, List<string> collect) {
            if (L10NSetting == null) return;

            L10NSetting.GetL10NTextList(paragraphName, key, collect);
        }

        public string GetL10NTextBySubId(string paragraphName, string key, object subId, string defaultText) {
            if (L10NSetting == null) return defaultText;

            return L10NSetting.GetL10NTextBySubId(paragraphName, key, subId, defaultText);
        }

        public string GetL10NTextBySubId(string paragraphName, string key, object subId)
        {
            return GetL10NTextBySubId(paragraphName, key, subId, L10NSetting.UNDEFINED);
        }

        public void GetAllSupportedLanguage(List<LanguageDefinition> collect) {
            if (L10NSetting == null) return;

            L10NSetting.GetAllSupportedLanguage(collect);
        }

        public bool IsSupportLanguage(string uniqueName) {
            if (L10NSetting == null) return false;

            return L10NSetting.IsSupportLanguage(uniqueName);
        }

        public void SelectLanguage(string uniqueName) {
            if (L10NSetting == null) return;

            L10NSetting.SelectLanguage(uniqueName);
        }

        public string defaultLanguage
        {
            get
            {
                // Falls back to "en-US" when no localization setting is assigned.
                if (L10NSetting == null) return "en-US";

                return L10NSetting.defaultLanguage;
            }
        }

        public string selectedLanguage
        {
            get
            {
                // Without a setting there is no selection, so an empty string is returned.
                if (L10NSetting == null) return string.Empty;

                return L10NSetting.selectedLanguage;
            }
        }
        #endregion
        #endregion

        private int NextViewId()
        {
            // Pre-increment, so ids start at 1 and each call gives a new value for this manager.
            _viewId++;
            return _viewId;
        }

        /// <summary>
        /// get layer that view can be placed
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public RectTransform GetLayer(LayerName name)
        {
            // Returns null for any other LayerName value, and for both names before InitAsync has
            // built the layers.
            if (name == LayerName.Screen)
            {
                return _screenLayer;
            }
            else if (name == LayerName.Popup)
            {
                return _popupLayer;
            }
            return null;
        }

        private string TypeStringOf(UIViewBase view) {
            // The checks run in this order, so a view that matches several types gets the first
            // name that matches.
            if (view is ScreenView) return "Screen";
            else if (view is WindowView) return "Window";
            else if (view is WidgetView) return "Widget";
            else if (view is MessageView) return "Message";
            else if (view is UILoadingBar) return "UILoadingBar";
            return "UIViewBase";
        }

        /// <summary>
        /// get meta-data of view by name
        /// </summary>
        /// <param name="tmplName"></param>
        /// <returns></returns>
        public ViewTemplate GetViewTemplate(string tmplName) {
            // The fixed names are checked first, so a ViewTemplates entry called "UILoadingBar" or
            // "Message" is never returned. Other names return the first match, or null.
            if (tmplName == "UILoadingBar")
                return _loadingBarTemplate;
            else if (tmplName == "Message")
                return _messageTemplate;
            else
            {
                return ViewTemplates.Find(x => x.name == tmplName);
            }
        }

        private ViewTemplate ViewTemplateOf(UIViewBase view) {
            return GetViewTemplate(view.TemplateName);
        }

        /// <summary>
        /// Clones the template, reuses or adds the T component, moves the clone under the parent
        /// and activates it, since templates are kept inactive. It names both the view and its
        /// GameObject originalName plus "_" plus a new id, for example "Shop_3". It throws when the
        /// template is null.
        /// </summary>
        T GenerateView<T>(RectTransform parent, string originalName, RectTransform template) where T : UIViewBase {
            T view;
            if (template != null) {
                GameObject viewObj = GameObject.Instantiate(template.gameObject);
                view = viewObj.transform.GetOrAddComponent<T>();
                view.rectTransform.SetParent(parent);
                if (!viewObj.activeSelf) viewObj.SetActive(true);

                view.SetViewName(originalName + "_" + NextViewId());
                view.SetUIManager(this);
                view.gameObject.name = view.ViewName;
            } else {
                throw new Exception("[" + GetType() + "] no found template definition in UIManager.");
            }

            return view;
        }

        UIViewBase GetViewFromCached(string tmplName) {
            if (cacheViews.ContainsKey(tmplName))
                return cacheViews[tmplName];
            else
                return null;
        }

        /// <summary>
        /// Keyed by TemplateName. If a view for that template is already cached, this one is not
        /// stored.
        /// </summary>
        void CacheView(UIViewBase view) {
            if (view != null) {
                string key = view.TemplateName;
                if (!cacheViews.ContainsKey(key))
                    cacheViews[key] = view;
            }
        }
        
        /// <summary>
        /// Throws when the name has no template. Otherwise it takes the cached idle view for that
        /// template or clones a new one and records its template name. It reparents the view under
        /// the parent and sets its visibility. The result is null only when the template has no
        /// value.
        /// </summary>
        T InternalAddView<T>(RectTransform parent, string tmplName, bool initVisible = true) where T : UIViewBase {
            ViewTemplate tmpl = GetViewTemplate(tmplName);
            if (tmpl == null) throw new Exception("[" + GetType() + "] no found template definition in UIManager.");

            T view = GetViewFromCached(tmplName) as T;
            // The cache holds idle views only, so a reused view leaves it.
            if (view != null)
                cacheViews.Remove(tmplName);
            if (view == null) {
                if (tmpl != null && tmpl.value != null) {
                    view = GenerateView<T>(parent, tmpl.name, tmpl.value);
                    view.SetTemplateName(tmpl.name);
                }
            }

            if (view != null) {
                // A cached view may sit under another parent, so it is moved to the requested
                // layer.
                if (view.transform.parent != parent)
                    view.transform.SetParent(parent);
                // Screens, windows and widgets pass false and are made visible later by their
                // finishing coroutines. The loading bar and messages use the default true.
                view.Visible = initVisible;
            }

            return view;
        }

        /// <summary>
        /// Sends OnUnload and removes the view from the popup sorter. Then the template's cache
        /// flag decides whether the view goes to the idle cache or is destroyed. The window, widget
        /// and message lists are not touched here.
        /// </summary>
        void InternalCloseView(UIViewBase view) {
            view.OnUnload();
            _popupSorter.UnregisterChild(view.rectTransform);

            ViewTemplate tmpl = ViewTemplateOf(view);
            if (tmpl.cache)
            {
                CacheView(view);
            } else {
                DestroyObject(view.gameObject);
            }
        }

        IUIViewTransitionAnim GetTransitionAnim(UIViewBase view) {
            if (view == null) return null;
            // A view that implements the interface itself takes precedence over a
            // UIViewTransitionAnim component on its GameObject.
            if (view is IUIViewTransitionAnim) return view as IUIViewTransitionAnim;

            return view.GetComponent<UIViewTransitionAnim>();
        }

		public void TrySetEnable()
		{
			// Only ever turns interaction on. It waits for the screen transition and every window
			// close to finish, and for disableFlag to drop below 1.
			if (!IsScreenTransiting() && !IsWindowClosing() && disableFlag < 1)
				Interactable = true;
		}

		public bool IsTransiting() {
            // Window opening is not counted here, only screen transitions and window closes.
            return IsScreenTransiting() || IsWindowClosing();
        }

        #region util
        /// <summary>
        /// unload unused assets
        /// </summary>
        public void UnloadUnusedAssets() {
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Order: current screen, windows from top to bottom, widgets from top to bottom, then
        /// messages newest first. The next screen and the loading bar are not included.
        /// </summary>
        public UIViewBase[] GetAllUIViews() {
            List<UIViewBase> ret = new List<UIViewBase>();

            if (_currentScreen != null)
                ret.Add(_currentScreen);

            for (int i = windowList.Count - 1; i >= 0; i--)
                ret.Add(windowList[i].view);

            for (int i = widgetList.Count - 1; i >= 0; i--)
                ret.Add(widgetList[i].view);

            for (int i = messageViewList.Count - 1; i >= 0; i--)
                ret.Add(messageViewList[i]);

            return ret.ToArray();
        }

        /// <summary>
        /// Returns the first match in this order: current screen, next screen, windows top-down,
        /// widgets top-down, messages newest first. Returns null when nothing matches. The class
        /// constraint allows T to be an interface.
        /// </summary>
        public T GetUIView<T>() where T : class {
            if (_currentScreen is T)
                return _currentScreen as T;

            if (_nextScreen is T)
                return _nextScreen as T;

            for (int i = windowList.Count - 1; i >= 0; i--)
                if (windowList[i].view is T)
                    return windowList[i].view as T;

            for (int i = widgetList.Count - 1; i >= 0; i--)
                if (widgetList[i].view is T)
                    return widgetList[i].view as T;

            for (int i = messageViewList.Count - 1; i >= 0; i--)
                if (messageViewList[i] is T)
                    return messageViewList[i] as T;

            return null;
        }

        /// <summary>
        /// Uses the same search order as GetUIView but collects every match; the result is empty
        /// when nothing matches.
        /// </summary>
        public T[] GetUIViews<T>() where T : class {
            List<T> ret = new List<T>();

            if (_currentScreen is T)
                ret.Add(_currentScreen as T);

            if (_nextScreen is T)
                ret.Add(_nextScreen as T);

            for (int i = windowList.Count - 1; i >= 0; i--)
                if (windowList[i].view is T)
                    ret.Add(windowList[i].view as T);

            for (int i = widgetList.Count - 1; i >= 0; i--)
                if (widgetList[i].view is T)
                    ret.Add(widgetList[i].view as T);

            for (int i = messageViewList.Count - 1; i >= 0; i--)
                if (messageViewList[i] is T)
                    ret.Add(messageViewList[i] as T);

            return ret.ToArray();
        }

        public UIViewBase GetCurrScreenOrWindow() {
            // A top window takes precedence. Without windows the current screen is returned, which
            // is null before the first transition finishes.
            if (GetWindowCount() > 0)
                return GetTopWindow();
            else
                return CurrentScreen;
        }

        /// <summary>
        /// Closes immediately, with no exit callbacks or animation, and without removing the view
        /// from the window, widget or message lists.
        /// </summary>
        public void CloseView(UIViewBase view) {
            InternalCloseView(view);
        }

        /// <summary>
        /// The view is visible at once and is neither registered with the popup sorter nor added to
        /// any list.
        /// </summary>
        public T AddView<T>(RectTransform parent, string tmplName) where T : UIViewBase {
            return InternalAddView<T>(parent, tmplName);
        }
        #endregion

        #region screen management

        bool IsScreenTransiting() {
            return _nextScreen != null;
        }
        
        /// <summary>
        /// The old screen gets OnExitEnd and is closed, one frame apart, before the new screen gets
        /// OnEnterEnd. The previous template name is read before the old screen is closed.
        /// </summary>
        IEnumerator FinishScreenTransition() {
            yield return null;

            // Read before the close, while _currentScreen still refers to the outgoing screen.
            _prevScreenTemplateName = _currentScreen != null ? _currentScreen.TemplateName : string.Empty;
            if (_currentScreen != null) {
                _currentScreen.OnExitEnd();

                yield return null;
                
                InternalCloseView(_currentScreen);
                yield return null;
			}

            _nextScreen.OnEnterEnd();

            // _nextScreen is cleared before TrySetEnable so that IsScreenTransiting is already
            // false when the check runs.
            _currentScreen = _nextScreen;
            _nextScreen = null;
            TrySetEnable();
        }

        /// <summary>
        /// Starts one frame after GoToScreen. It begins exit on the old screen and enter on the new
        /// one and plays both animations. Three checks guard the start of FinishScreenTransition:
        /// one in each animation callback and one at the end. transitionStarted lets it start only
        /// once. With no animations, both flags are already true and the final check starts it.
        /// With only an enter animation, currCompleted is true but the final check fails, so the
        /// enter callback starts it.
        /// </summary>
        IEnumerator FinishToScreen() {
            yield return null;

            bool transitionStarted = false;
            bool currCompleted = false;
            bool nextCompleted = false;

            IUIViewTransitionAnim currAnim = GetTransitionAnim(_currentScreen);
            IUIViewTransitionAnim nextAnim = GetTransitionAnim(_nextScreen);

            // Having no old screen counts as a finished exit.
            if (_currentScreen == null) // no curr-screen.
                currCompleted = true;

            if (_currentScreen != null)
                _currentScreen.OnExitBegin();
            _nextScreen.Visible = true;
            _nextScreen.OnEnterBegin();

            if (nextAnim != null && !string.IsNullOrEmpty(_enterEffectTag))
            {
                nextAnim?.PlayTransitionAnim(_enterEffectTag, () =>
                {
                    nextCompleted = true;
                    if (!transitionStarted && (currCompleted && nextCompleted))
                    {
                        StartCoroutine(FinishScreenTransition());
                        transitionStarted = true;
                    }
                });
            }
            else
                nextCompleted = true;

            if (currAnim != null && !string.IsNullOrEmpty(_exitEffectTag))
            {
                currAnim.PlayTransitionAnim(_exitEffectTag, () =>
                {
                    currCompleted = true;
                    if (!transitionStarted && (currCompleted && nextCompleted))
                    {
                        StartCoroutine(FinishScreenTransition());
                        transitionStarted = true;
                    }
                });
            }
            else
                currCompleted = true;

            if (!transitionStarted && (currCompleted && nextCompleted))
            {
                StartCoroutine(FinishScreenTransition());
                transitionStarted = true;
            }
        }

        /// <summary>
        /// change current screen
        /// </summary>
        /// <param name="tmplName"></param>
        /// <param name="enterEffectTag"></param>
        /// <param name="exitEffectTag"></param>
        /// <param name="args"></param>
        /// <returns>return new screen name</returns>
        public string GoToScreen(string tmplName, string enterEffectTag = null, string exitEffectTag = null, object args = null) {
            // While another transition is pending, this returns an empty string and does nothing.
            if (IsScreenTransiting()) return string.Empty;

            Interactable = false;
            _enterEffectTag = enterEffectTag;
            _exitEffectTag = exitEffectTag;
            // The new screen is created hidden and receives OnLoad now; it becomes visible one
            // frame later in FinishToScreen.
            _nextScreen = InternalAddView<ScreenView>(_screenLayer, tmplName, false);
            _nextScreen.OnLoad(args);

            StartCoroutine(FinishToScreen());

			// Returns the generated view name, such as "Home_4", which GetScreen accepts; it is
			// not the template name.
			return _nextScreen.ViewName;
		}

        /// <summary>
        /// change screen with fade in/out
        /// </summary>
        /// <param name="tmplName"></param>
        /// <param name="args"></param>
        /// <returns>return new screen name</returns>
        public string GoToScreenNormalEffect(string tmplName, object args = null) {
            // Uses the "enter" and "exit" tags as the standard effects.
            return GoToScreen(tmplName, "enter", "exit", args);
        }

        public ScreenView CurrentScreen {
            get
            {
                return _currentScreen;
            }
        }

        public string PrevScreenTemplateName {
            get
            {
                return _prevScreenTemplateName;
            }
        }

        /// <summary>
        /// Matches generated view names only. The screen still entering is checked before the
        /// current one.
        /// </summary>
        public ScreenView GetScreen(string screenName) {
            if (string.IsNullOrEmpty(screenName))
                return null;

            if (_nextScreen != null && _nextScreen.ViewName == screenName)
                return _nextScreen;

            if (_currentScreen != null && _currentScreen.ViewName == screenName)
                return _currentScreen;

            return null;
        }
        #endregion

        #region window management 
        public bool IsWindowOpening() {
            for (int i = 0; i < windowList.Count; i++)
                if (windowList[i].isOpening)
                    return true;

            return false;
        }

        bool IsWindowClosing() {
            for (int i = 0; i < windowList.Count; i++)
                if (windowList[i].isClosing)
                    return true;

            return false;
        }

        int GetModalWindowCount() {
            int mdlCount = 0;
            for (int i = 0; i < windowList.Count; i++) {
                if (windowList[i].isModal)
                    mdlCount++;
            }
            
            return mdlCount;
        }

        /// <summary>
        /// Find yields null when nothing matches and IndexOf then gives -1, which DoCloseWindow and
        /// GetWindow treat as out of range.
        /// </summary>
        int WindowIndexOf(string winName) {
            PopupViewGroup dg = windowList.Find(g => g.key == winName);
            return windowList.IndexOf(dg);
        }

        int WindowIndexOf(WindowView dlgView) {
            PopupViewGroup dg = windowList.Find(g => g.view == dlgView);
            return windowList.IndexOf(dg);
        }

        /// <summary>
        /// The index counts modal groups only, in list order. With modal, non-modal and modal
        /// entries, index 1 returns the third entry.
        /// </summary>
        PopupViewGroup GetModalWindowGroup(int index) {
            int mdlCount = -1;
            for (int i = 0; i < windowList.Count; i++) {
                if (windowList[i].isModal) {
                    mdlCount++;

                    if (mdlCount == index)
                        return windowList[i];
                }
            }

            return null;
        }

        PopupViewGroup GetTopModalWindowGroup() {
            for (int i = windowList.Count - 1; i >= 0; i--) {
                if (windowList[i].isModal)
                    return windowList[i];
            }

            return null;
        }
        
        /// <summary>
        /// LINQ OrderBy is stable, so windows with equal sortingOrder keep their opening order.
        /// Adding an order-0 window to orders [0, 10] gives [0, new 0, 10], so the order-10 window
        /// stays on top.
        /// </summary>
        void AddWindowGroup(PopupViewGroup dgg) {
            windowList.Add(dgg);
            windowList = windowList.OrderBy(group => group.sortingOrder).ToList();
        }

        void RemoveDialogGroup(PopupViewGroup dgg) {
            windowList.Remove(dgg);
        }

        /// <summary>
        /// Pushes each window's and widget's sortingOrder to the sorter and sorts. With
        /// sortDialogOverlay set, it then moves the top modal window's overlay next to that window
        /// and sorts again.
        /// </summary>
        void SortPopupViews(bool sortDialogOverlay = false) {
            if (windowList.Count < 1 && widgetList.Count < 1) return;

            List<int> orders = new List<int>();
            List<RectTransform> views = new List<RectTransform>();
            for (int i = 0; i < windowList.Count; i++) {
                int order = windowList[i].sortingOrder;
                orders.Add(order);
                views.Add(windowList[i].view.rectTransform);
            }

            for (int i = 0; i < widgetList.Count; i++)
            {
                int order = widgetList[i].sortingOrder;
                orders.Add(order);
                views.Add(widgetList[i].view.rectTransform);
            }

            _popupSorter.SetSortingOrders(views.ToArray(), orders.ToArray());
            _popupSorter.Sort();

            // resort overlay after sortiing
            if (sortDialogOverlay) {
                PopupViewGroup dg = GetTopModalWindowGroup();
                if (dg != null && dg.overlay != null)
                {
                    RectTransform rt = dg.overlay.GetComponent<RectTransform>();
                    _popupSorter.SetSortingOrder(rt, dg.sortingOrder);
                    int naturalOverlayIndex = _popupSorter.LayerNaturalIndexOf(dg.overlay.transform as RectTransform);
                    int naturalViewIndex = _popupSorter.LayerNaturalIndexOf(dg.view.rectTransform);
                    // If the overlay currently comes after the view, it gets the view's index;
                    // otherwise it gets the index just before the view, clamped at 0. Overlay at 5
                    // and view at 3 gives 3; overlay at 1 and view at 4 gives 3.
                    int setIndex = naturalOverlayIndex > naturalViewIndex ?
                        naturalViewIndex : (naturalViewIndex == 0 ? 0 : naturalViewIndex - 1);
                    _popupSorter.SetLayerNaturalIndex(rt, setIndex);
                    _popupSorter.Sort();
                }
			}
		}

        /// <summary>
        /// Runs after the new group is in windowList. It takes the overlay from the highest group
        /// that holds one, or clones a new overlay from the template when none is found. The
        /// overlay is then attached to the top modal group, which can be an older window if the new
        /// one has a lower sortingOrder.
        /// </summary>
        void SetupModalOverlay() {
			// 1) find an overlay
			ModalOverlay overlay = null;
            for (int i = windowList.Count - 1; i >= 0; i--) {
                overlay = windowList[i].overlay;
                if (overlay != null) {
                    windowList[i].overlay = null;
                    break;
                }
			}

            // 2) try to generate new overlay
            if (overlay == null) {
                GameObject overlayObj = GameObject.Instantiate(m_ModelOverlayTemplate.gameObject);
                overlayObj.SetActive(true);
				overlayObj.transform.SetParent(_popupLayer.transform);
                overlayObj.transform.localRotation = Quaternion.identity;
                overlayObj.transform.localScale = Vector3.one;

                // A new overlay goes into the Dialog sorting layer with the windows, so
                // SortPopupViews can place it among them.
                _popupSorter.RegisterChild(overlayObj.transform as RectTransform, PopupSortingLayer.Dialog);

                overlay = overlayObj.GetComponent<ModalOverlay>();
                // Templates without a ModalOverlay component get a SolidColorModalOverlay added.
                if (overlay == null)
                {
                    overlay = overlayObj.AddComponent<SolidColorModalOverlay>();
                }
                overlay.SetViewManager(this);
            }

            // 3) Assign the overlay to the specific dialog-group
            PopupViewGroup dg = GetTopModalWindowGroup();
			if (dg != null)
				dg.overlay = overlay;
        }

        /// <summary>
        /// Runs one frame after the open animation ends, or one frame after FinishPopupWindow when
        /// nothing is animated.
        /// </summary>
        IEnumerator FinishWindowOpenedAfter(PopupViewGroup dlgGroup) {
            yield return null;

            dlgGroup.view.OnEnterEnd();
            dlgGroup.isOpening = false;
			TrySetEnable ();
        }

        /// <summary>
        /// The overlay's Enter runs, and one frame passes, before the window is made visible and
        /// starts its enter step.
        /// </summary>
        IEnumerator FinishPopupWindow(PopupViewGroup dlgGroup) {
            yield return null;
            if (dlgGroup.overlay != null) {
                dlgGroup.overlay.Enter();
                yield return null;
            }
            dlgGroup.view.Visible = true;
            dlgGroup.view.OnEnterBegin();

            IUIViewTransitionAnim dlgAnim = GetTransitionAnim(dlgGroup.view);
            if (dlgAnim == null || string.IsNullOrEmpty(dlgGroup.openEffectTag))
                StartCoroutine(FinishWindowOpenedAfter(dlgGroup));
            else
            {
                dlgAnim.PlayTransitionAnim(dlgGroup.openEffectTag, () =>
                {
                    StartCoroutine(FinishWindowOpenedAfter(dlgGroup));
                });
            }
        }

        /// <summary>
        /// Returns null while CloseAllWindow is running. It registers the window with the sorter
        /// and inserts its group in sortingOrder, then sets up the overlay and sorts with the
        /// overlay adjustment. Only after that does it call OnLoad; the view becomes visible a
        /// frame later.
        /// </summary>
        WindowView DoPopupWindow(string tmplName, bool modal, string effectTag, object args = null) {
            if (allWindowClosing) return null;

            Interactable = false;

            WindowView view = InternalAddView<WindowView>(_popupLayer, tmplName, false);
            PopupViewGroup dlgGroup = new PopupViewGroup(view.ViewName, modal, view);
            ViewTemplate tmpl = GetViewTemplate(tmplName);
            dlgGroup.sortingOrder = tmpl.sortingOrder;
            dlgGroup.openEffectTag = effectTag;
            dlgGroup.isOpening = true;

            _popupSorter.RegisterChild(view.rectTransform, PopupSortingLayer.Dialog);

            AddWindowGroup(dlgGroup);

            SetupModalOverlay();
            SortPopupViews(true);
            view.OnLoad(args);

            StartCoroutine(FinishPopupWindow(dlgGroup));

            return view;
        }

        /// <summary>
        /// One frame after the close animation (or one frame after FinishCloseWindow), it sends
        /// OnExitEnd. A frame later it closes the view, removes its group and re-sorts, so the
        /// overlay follows the new top modal window.
        /// </summary>
        IEnumerator FinishWindowClosedAfter(PopupViewGroup dlgGroup) {
            yield return null;

            dlgGroup.view.OnExitEnd();

            yield return null;

			InternalCloseView(dlgGroup.view);
			dlgGroup.isClosing = false;
			RemoveDialogGroup(dlgGroup);
			SortPopupViews(true);

			// check if has other dialog
			if (allWindowClosing)
            {
                if (windowList.Count > 0)
                {
                    DoCloseWindow(windowList.Count - 1,null);
                }
                else
                {
                    allWindowClosing = false;
                    TrySetEnable();
                }
            }
            else
            {
                TrySetEnable();
            }
        }

        /// <summary>
        /// When the closing group is modal, modalCount still includes it, because it stays in
        /// windowList until FinishWindowClosedAfter.
        /// </summary>
        IEnumerator FinishCloseWindow(PopupViewGroup dlgGroup) {
            yield return null;
            if (dlgGroup.isModal)
            {
                int modalCount = GetModalWindowCount();

                // A count below 2 means no other modal window remains, so the overlay plays its
                // exit and is unregistered from the sorter in the exit callback.
                if (modalCount < 2)     // if last one
                {
                    dlgGroup.overlay.Exit((overlay) => {
                        _popupSorter.UnregisterChild(overlay.GetComponent<RectTransform>());
                    });
                    dlgGroup.overlay = null;
                    yield return null;
                }
                else       // if NOT last one, need pass the overlay to next modal dialog.
                {
                    // Passes the overlay to the second-to-last modal group in list order. With
                    // three modal windows, modalCount is 3, so index 1, the middle one, receives
                    // it.
                    PopupViewGroup nextModalGroup = GetModalWindowGroup(modalCount - 2);
                    nextModalGroup.overlay = dlgGroup.overlay;
                    dlgGroup.overlay = null;
                }
            }

            dlgGroup.view.OnExitBegin();
            IUIViewTransitionAnim viewAnim = GetTransitionAnim(dlgGroup.view);
            if (viewAnim == null || string.IsNullOrEmpty(dlgGroup.closeEffectTag))
                StartCoroutine(FinishWindowClosedAfter(dlgGroup));
            else {
                viewAnim.PlayTransitionAnim(dlgGroup.closeEffectTag, () => {
                    StartCoroutine(FinishWindowClosedAfter(dlgGroup));
                });
            }
        }

        /// <summary>
        /// Out-of-range indexes, including -1 from a failed name lookup, are ignored. isClosing
        /// makes IsWindowClosing true, which keeps TrySetEnable from re-enabling until the close
        /// completes.
        /// </summary>
        void DoCloseWindow(int index, string effectTag) {
            if (index < 0 || index > windowList.Count - 1) return;

            Interactable = false;

            PopupViewGroup dlgGroup = windowList[index];
            dlgGroup.closeEffectTag = effectTag;
            dlgGroup.isClosing = true;
            StartCoroutine(FinishCloseWindow(dlgGroup));
        }
        
        /// <summary>
        /// close all window(s) as closed by sequence
        /// </summary>
        public void CloseAllWindow() {
            if (allWindowClosing || windowList.Count < 1)
                return;

            allWindowClosing = true;
            DoCloseWindow(windowList.Count - 1, null);
        }

        public void CloseTopWindow(string effectTag = null) {
            if (allWindowClosing || windowList.Count < 1) return;
            DoCloseWindow(windowList.Count - 1, effectTag);
        }

        /// <summary>
        /// Expects the view name returned by PopupWindow, not the template name.
        /// </summary>
        public void CloseWindow(string dlgName, string effectTag = null) {
            if (allWindowClosing) return;
            DoCloseWindow(WindowIndexOf(dlgName), effectTag);
        }

        public void CloseWindowNormalEffect(string dlgName) {
            CloseWindow(dlgName, "exit");
        }

        public void CloseWindow(WindowView dlgView, string effectTag = null) {
            if (allWindowClosing) return;
            DoCloseWindow(WindowIndexOf(dlgView), effectTag);
        }

        public void CloseDialogNormalEffect(WindowView dlgView) {
            CloseWindow(dlgView, "exit");
        }

        /// <summary>
        /// Windows opened here are always modal. The result is null when the popup is refused
        /// during CloseAllWindow.
        /// </summary>
        public string PopupWindow(string tmplName, string effectTag = null, object args = null) {
            WindowView view = DoPopupWindow(tmplName, true, effectTag, args);
            return view != null ? view.ViewName : null;
        }

        public string PopupWindowNormalEffect(string tmplName, object args = null) {
            return PopupWindow(tmplName, "enter", args);
        }

        /// <summary>
        /// Index 0 is the bottom window, the one with the lowest sortingOrder.
        /// </summary>
        public WindowView GetWindow(int index) {
            if (index < 0 || index > windowList.Count - 1) return null;

            return windowList[index].view as WindowView;
        }

        public WindowView GetWindow(string dlgName) {
            return GetWindow(WindowIndexOf(dlgName));
        }

        public WindowView GetTopWindow() {
            if (windowList.Count < 1) return null;

            return windowList[windowList.Count - 1].view as WindowView;
        }

        public int GetWindowCount() {
            return windowList.Count;
        }
        #endregion

        #region widget management
        /// <summary>
        /// Uses the same stable ordering as AddWindowGroup, so the last widget is the top one.
        /// </summary>
        void AddWidgetGroup(PopupViewGroup wgg) {
            widgetList.Add(wgg);
            widgetList = widgetList.OrderBy(group => group.sortingOrder).ToList();
        }

        void RemoveWidgetGroup(PopupViewGroup wgg) {
            widgetList.Remove(wgg);
        }

        int WidgetIndexOf(string widgetName) {
            PopupViewGroup wdg = widgetList.Find(g => g.key == widgetName);
            return widgetList.IndexOf(wdg);
        }
        
        int WidgetIndexOf(WidgetView widgetView) {
            PopupViewGroup wdg = widgetList.Find(g => g.view == widgetView);
            return widgetList.IndexOf(wdg);
        }
        
        /// <summary>
        /// Unlike the window path, this neither touches Interactable nor calls TrySetEnable.
        /// </summary>
        IEnumerator FinishWidgetOpenedAfter(PopupViewGroup hudGroup) {
            yield return null;

            hudGroup.view.OnEnterEnd();
            hudGroup.isOpening = false;
        }

        IEnumerator FinishAddWidget(PopupViewGroup popupGroup) {
            yield return null;
            popupGroup.view.Visible = true;
            popupGroup.view.OnEnterBegin();

            IUIViewTransitionAnim viewAnim = GetTransitionAnim(popupGroup.view);
            if (viewAnim == null || string.IsNullOrEmpty(popupGroup.openEffectTag))
                StartCoroutine(FinishWidgetOpenedAfter(popupGroup));
            else {
                viewAnim.PlayTransitionAnim(popupGroup.openEffectTag, () => {
                    StartCoroutine(FinishWidgetOpenedAfter(popupGroup));
                });
            }
        }

        /// <summary>
        /// Widgets are non-modal groups in the Widget sorting layer, and sorting skips the overlay
        /// adjustment. The widget is created hidden, receives OnLoad now and becomes visible one
        /// frame later.
        /// </summary>
        WidgetView DoAddWidget(string tmplName, string effectTag, object args = null) {
            WidgetView view = InternalAddView<WidgetView>(_popupLayer, tmplName, false);
            PopupViewGroup popupGroup = new PopupViewGroup(view.ViewName, false, view);
            ViewTemplate tmpl = GetViewTemplate(tmplName);
            popupGroup.sortingOrder = tmpl.sortingOrder;
            popupGroup.openEffectTag = effectTag;
            popupGroup.isOpening = true;

            _popupSorter.RegisterChild(view.rectTransform, PopupSortingLayer.Widget);

            AddWidgetGroup(popupGroup);

            SortPopupViews();
            view.OnLoad(args);

            StartCoroutine(FinishAddWidget(popupGroup));

            return view;
        }

        /// <summary>
        /// Sends OnExitEnd, then one frame later closes the view, removes its group and re-sorts
        /// the remaining popups.
        /// </summary>
        IEnumerator FinishWidgetClosedAfter(PopupViewGroup popupGroup) {
            yield return null;

            popupGroup.view.OnExitEnd();

            yield return null;

            InternalCloseView(popupGroup.view);
            popupGroup.isClosing = false;
            RemoveWidgetGroup(popupGroup);
            SortPopupViews();
        }

        IEnumerator FinishCloseWidget(PopupViewGroup popupGroup) {
            yield return null;

            popupGroup.view.OnExitBegin();
            IUIViewTransitionAnim viewAnim = GetTransitionAnim(popupGroup.view);
            if (viewAnim == null || string.IsNullOrEmpty(popupGroup.closeEffectTag))
                StartCoroutine(FinishWidgetClosedAfter(popupGroup));
            else {
                viewAnim.PlayTransitionAnim(popupGroup.closeEffectTag, () => {
                    StartCoroutine(FinishWidgetClosedAfter(popupGroup));
                });
            }
        }
        
        /// <summary>
        /// Invalid indexes, including -1 from a failed lookup, are ignored, and interaction is not
        /// disabled during the close.
        /// </summary>
        void DoCloseWidget(int index, string effectTag) {
            if (index < 0 || index > widgetList.Count - 1) return;

            PopupViewGroup popupGroup = widgetList[index];
            popupGroup.closeEffectTag = effectTag;
            popupGroup.isClosing = true;
            StartCoroutine(FinishCloseWidget(popupGroup));
        }

        /// <summary>
        /// 增加小工具。
        /// </summary>
        /// <param name="tmplName"></param>
        /// <param name="effectTag"></param>
        /// <returns>小工具的名字。</returns>
        public string AddWidget(string tmplName, string effectTag = null, object args = null) {
            // Throws when the template name is unknown, because InternalAddView does.
            WidgetView view = DoAddWidget(tmplName, effectTag, args);
            return view.ViewName;
        }

        /// <summary>
        /// 增加小工具。
        /// </summary>
        /// <param name="tmplName"></param>
        /// <returns>小工具的名字。</returns>
        public string AddWidgetNormalEffect(string tmplName, object args = null) {
            return AddWidget(tmplName, "enter", args);
        }

        /// <summary>
        /// 移除小工具。
        /// </summary>
        /// <param name="viewName"></param>
        /// <param name="effectTag"></param>
        public void RemoveWidget(string viewName, string effectTag = null) {
            // Expects the view name returned by AddWidget.
            DoCloseWidget(WidgetIndexOf(viewName), effectTag);
        }

        /// <summary>
        /// 移除小工具。
        /// </summary>
        /// <param name="view"></param>
        /// <param name="effectTag"></param>
        public void RemoveWidget(WidgetView view, string effectTag = null) {
            DoCloseWidget(WidgetIndexOf(view), effectTag);
        }

        /// <summary>
        /// 取得小工具。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public WidgetView GetWidget(int index) {
            if (index < 0 || index > widgetList.Count - 1) return null;

            return widgetList[index].view as WidgetView;
        }

        /// <summary>
        /// 取得小工具。
        /// </summary>
        /// <param name="widgetName"></param>
        /// <returns></returns>
        public WidgetView GetWidget(string widgetName) {
            return GetWidget(WidgetIndexOf(widgetName));
        }

        /// <summary>
        /// 取得最上方的小工具。
        /// </summary>
        /// <returns></returns>
        public WidgetView GetTopWidget() {
            if (widgetList.Count < 1) return null;

            return widgetList[widgetList.Count - 1].view as WidgetView;
        }

        /// <summary>
        /// 取得小工具的數量。
        /// </summary>
        /// <returns></returns>
        public int GetWidgetCount() {
            return widgetList.Count;
        }
        #endregion

        #region loading bar management
        
        public bool LoadingBarShown {
            get {
                return _loadingBarShown;
            }
        }

        /// <summary>
        /// 隱藏 Loading-Bar。
        /// </summary>
        public void HideLoadingBar() {
            // Closing goes through InternalCloseView, so the bar leaves the sorter and is cached
            // or destroyed according to its template.
            if (loadingBar == null) return;

            InternalCloseView(loadingBar);
            _loadingBarShown = false;
        }

        /// <summary>
        /// 顯示 Loading-Bar。
        /// </summary>
        /// <param name="cancelTime">經過多久時間後顯示取消訊息。</param>
        public void ShowLoadingBar(float cancelTime = 8, bool allowAndroidBackCancelDirectly = false, string message = null) {
            // The bar ignores its parent's interactable state, so it stays usable while the
            // manager is disabled. Its Loading sorting layer governs where it sorts against
            // windows and widgets.
            loadingBar = InternalAddView<UILoadingBar>(GetLayer(LayerName.Popup), "UILoadingBar");
            loadingBar.SetIgnoreParentInteractable(true);
            _popupSorter.RegisterChild(loadingBar.rectTransform, PopupSortingLayer.Loading);
            _popupSorter.Sort();

            // An empty or null message becomes "Loading...".
            message = string.IsNullOrEmpty(message) ? "Loading..." : message;

            // The bar's OnLoad receives these settings under the keys "cancelTime",
            // "allowAdrbackCancelDirectly" and "message".
            Dictionary<string, object> args = new Dictionary<string, object> {
                { "cancelTime", cancelTime },
                { "allowAdrbackCancelDirectly", allowAndroidBackCancelDirectly },
                { "message", message }
            };
            loadingBar.OnLoad(args);
            loadingBar.Visible = true;

            _loadingBarShown = true;
        }
        #endregion

        #region message management
        /// <summary>
        /// 取得指定的訊息顯示視圖。
        /// </summary>
        /// <param name="msgName"></param>
        /// <returns></returns>
        int MessageIndexOf(string msgName) {
            // Compares GameObject names, which GenerateView sets equal to the view name.
            MessageView msgView = messageViewList.Find(v => v.name == msgName);
            return messageViewList.IndexOf(msgView);
        }

        int MessageIndexOf(MessageView msgView) {
            return messageViewList.IndexOf(msgView);
        }
        
        /// <summary>
        /// Adds the message view to the list at once, shows the message one frame later, and when
        /// its close callback reports a name, closes that view and starts the oldest queued message.
        /// </summary>
        IEnumerator FinishPopupMessage(MessageData msgData) {
            MessageView msgView = InternalAddView<MessageView>(GetLayer(LayerName.Popup), "Message");
			_popupSorter.RegisterChild(msgView.rectTransform, PopupSortingLayer.Message);
			_popupSorter.Sort();

			// The view is listed before the yield, so a PopupMessage call in the same frame queues
			// its message instead of opening a second view.
			messageViewList.Add(msgView);
            yield return null;

            msgView.OnLoad(null);
            msgView.Show(msgData.msg, msgData.title, msgData.args, (msgName) => {
                // The callback reports a view name, which is used to remove and close the matching
                // message view.
                MessageView removeMsgv = messageViewList.Find(msgv => msgv.ViewName == msgName);
                messageViewList.Remove(removeMsgv);

                InternalCloseView(removeMsgv);

                // The oldest queued message, at index 0, is shown next, through a fresh coroutine.
                if (stackedMessageList.Count > 0)
                {
                    MessageData data = stackedMessageList[0];
                    stackedMessageList.Remove(data);
                    StartCoroutine(FinishPopupMessage(data));
                }
            });
        }
       
        /// <summary>
        /// A message waits in the queue while another message view is listed; otherwise it starts
        /// showing one frame later.
        /// </summary>
        public void PopupMessage(string msg, string title = null, object args = null) {
            MessageData msgData = new MessageData(msg, title, args);
            if (messageViewList.Count > 0)
                stackedMessageList.Add(msgData);
            else
                StartCoroutine(FinishPopupMessage(msgData));
        }

        public static void ShowMessage(string msg, string title = null, object args = null) {
            // Throws when Main finds no UIManager in the scene, because PopupMessage is then
            // called on null.
            UIManager.Main.PopupMessage(msg, title, args);
        }

        /// <summary>
        /// 取得訊息顯示視圖。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public MessageView GetMessage(int index) {
            if (index < 0 || index > messageViewList.Count - 1) return null;

            return messageViewList[index];
        }

        /// <summary>
        /// 取得最上方的訊息顯示視圖。
        /// </summary>
        /// <returns></returns>
        public MessageView GetTopMessage()
        {
            if (messageViewList.Count < 1) return null;

            // The last entry is the newest message view.
            return messageViewList[messageViewList.Count - 1];
        }
        #endregion

        #region global behaviour
        /// <summary>
        /// Android's back key reaches Unity as Escape. The press is ignored while a finger touches
        /// the screen. The target is the loading bar if one is shown, otherwise the top window,
        /// otherwise the current screen, and it must be interactable. Presses inside
        /// m_AndroidBackInterval are dropped: with 0.3, presses at 10.0, 10.2 and 10.35 forward the
        /// first and third.
        /// </summary>
        protected virtual void Update() {
            if (Input.GetKeyDown(KeyCode.Escape) && Input.touchCount < 1) {
                // Android back-key.
                UIViewBase view = null;
                if (LoadingBarShown)
                    view = loadingBar;
                if (view == null)
                    view = GetCurrScreenOrWindow();
                if (view == null || !view.IsInteractable()) return;
                
                if ((Time.unscaledTime - _lastAndroidBackTime) >= m_AndroidBackInterval)
                {
                    // SendMessage calls OnAndroidBack on every component of the view's GameObject
                    // and raises no error if none defines it.
                    view.SendMessage("OnAndroidBack", SendMessageOptions.DontRequireReceiver);
                    _lastAndroidBackTime = Time.unscaledTime;
                }
            }
        }
        #endregion
    }
}
