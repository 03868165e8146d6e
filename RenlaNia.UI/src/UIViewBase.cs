/*
 * Base for views managed by a UIManager, built on the Canvas and CanvasGroup it requires. It keeps
 * the requested enabled, visible and interactable states apart from a view-active switch and
 * combines them. SetViewActive, called from OnLoad and OnUnload, can then turn the behaviour,
 * canvas drawing and input off or back on without losing what was requested. It also counts loads,
 * stores its names and manager, offers frame- and time-delayed actions, and tracks whether parent
 * canvas groups allow interaction.
 */
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenlaNia.Common;

namespace RenlaNia.UI
{
    [RequireComponent(typeof(Canvas), typeof(CanvasGroup))]
    public class UIViewBase : UIBehaviour
    {
        [SerializeField]
        public bool ignoreParentInteractable = false;

        UIManager _ownerManager;
        string _viewName;
        string _templateName;
        protected bool _preloaded;
        private int _loadCount;

        RectTransform _rectTransform;
        CanvasGroup _canvasGroup;
        protected bool _interactable = true;
        Canvas _canvas;

        protected override void Awake()
        {
            base.Awake();
            // Awake caches the required components and applies the serialized settings before any
            // property that relies on them is used.
            if (_canvasGroup == null)
                _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvas == null)
                _canvas = GetComponent<Canvas>();

            canvasGroup.ignoreParentGroups = ignoreParentInteractable;
            SetCanvasGroupInteractable();
        }

        public virtual void OnPreload()
        {
            _preloaded = true;
        }

        public virtual void OnLoad(object args)
        {
            // The count rises before activation, so during the first OnLoad LoadCount is already
            // 1.
            _loadCount++;
            SetViewActive(true);
        }

        public virtual void OnUnload()
        {
            // This also drops actions still pending from WaitForFramesDo or WaitForSecondsDo.
            StopAllCoroutines();

            SetViewActive(false);
        }

        IEnumerator ToWaitForFramesDo(int frameCount, Action action)
        {
            // With frameCount 1 the action runs on the next frame; with 0 or less it runs at once
            // inside StartCoroutine, since a coroutine runs up to its first yield immediately.
            while (frameCount-- > 0)
            {
                yield return null;
            }
            action?.Invoke();
        }

        protected void WaitForFramesDo(int frameCount = 1, Action action = null)
        {
            StartCoroutine(ToWaitForFramesDo(frameCount, action));
        }

        IEnumerator ToWaitForSecondsDo(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action?.Invoke();
        }

        protected void WaitForSecondsDo(float seconds = 1, Action action = null)
        {
            StartCoroutine(ToWaitForSecondsDo(seconds, action));
        }

        public UIManager OwnerManager { get { return _ownerManager; } }

        public void SetUIManager(UIManager mgr)
        {
            _ownerManager = mgr;
        }

        public string ViewName { get { return _viewName; } }

        public void SetViewName(string value)
        {
            _viewName = value;
        }

        public string TemplateName { get { return _templateName; } }

        public void SetTemplateName(string value)
        {
            _templateName = value;
        }

        public bool Preloaded { get { return _preloaded; } }

        public int LoadCount { get { return _loadCount; } }

        public bool IsFirstLoad()
        {
            // True while the view has been loaded at most once, including before the first load.
            return _loadCount < 2;
        }

        public RectTransform rectTransform { get { if (_rectTransform == null) _rectTransform = transform as RectTransform ; return _rectTransform; } }

        public CanvasGroup canvasGroup { get { return _canvasGroup; } }

        public Canvas canvas { get { return _canvas; } }

        public void SetIgnoreParentInteractable(bool value)
        {
            ignoreParentInteractable = value;
            canvasGroup.ignoreParentGroups = ignoreParentInteractable;
        }

        public float Alpha { get { return canvasGroup.alpha; } set { canvasGroup.alpha = value; } }

        public virtual bool Interactable
        {
            get
            {
                return _interactable;
            }
            set
            {
                _interactable = value;
                SetCanvasGroupInteractable();
            }
        }

        bool m_GroupsAllowInteraction = true;
        readonly List<CanvasGroup> m_CanvasGroupCache = new List<CanvasGroup>();

        public virtual bool IsInteractable()
        {
            // Both the view's own Interactable flag and the parent groups, as last computed by
            // OnCanvasGroupChanged, must allow input.
            return m_GroupsAllowInteraction && Interactable;
        }

        protected override void OnCanvasGroupChanged()
        {
            base.OnCanvasGroupChanged();

            bool shouldBeEnabled = true;

            // Figure out if parent groups allow interaction
            // If no interaction is blocked then we allow it.
            var t = transform;
            // Walks from this object upward, starting with its own CanvasGroup. One
            // non-interactable group blocks interaction, and a group with ignoreParentGroups stops
            // the climb after its object. The cache list is refilled for each object to avoid
            // allocating.
            while (t != null)
            {
                t.GetComponents(m_CanvasGroupCache);
                bool shouldBreak = false;
                for (int i = 0; i < m_CanvasGroupCache.Count; i++)
                {
                    // if the parent group does not allow interaction
                    // we need to break
                    if (!m_CanvasGroupCache[i].interactable)
                    {
                        shouldBeEnabled = false;
                        shouldBreak = true;
                    }

                    // if this is a 'fresh' group, then break
                    // as we should not consider parent groups
                    if (m_CanvasGroupCache[i].ignoreParentGroups)
                        shouldBreak = true;
                }
                if (shouldBreak)
                    break;

                t = t.parent;
            }

            if (shouldBeEnabled != m_GroupsAllowInteraction)
            {
                m_GroupsAllowInteraction = shouldBeEnabled;
            }
        }

        void SetCanvasGroupInteractable()
        {
            // Raycasts are blocked only when the group is interactable, so an inactive or
            // non-interactable view lets clicks pass to views beneath it.
            canvasGroup.interactable = _viewActiveSelf && _interactable;
            canvasGroup.blocksRaycasts = canvasGroup.interactable;
        }

        protected bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                // The component is enabled only when both the requested flag and the view-active
                // switch are on.
                base.enabled = _enabled && _viewActiveSelf;
            }
        }

        protected bool _visible = true;

        protected virtual void CommitVisible()
        {
            canvas.enabled = _visible && _viewActiveSelf;
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                CommitVisible();
            }
        }

        protected bool _viewActiveSelf = true;

        protected virtual void CommitViewActive()
        {
            // Reapplies all three combined states; for example, after Visible = false,
            // SetViewActive(true) turns input and the behaviour back on but leaves the canvas
            // hidden.
            SetCanvasGroupInteractable();
            base.enabled = _enabled && _viewActiveSelf;
            canvas.enabled = _visible && _viewActiveSelf;
        }

        public bool ViewActiveSelf
        {
            get { return _viewActiveSelf; }
        }

        public void SetViewActive(bool value)
        {
            _viewActiveSelf = value;
            CommitViewActive();
        }
    }
}
