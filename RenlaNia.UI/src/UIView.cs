/*
 * Adds layout and button wiring to the view lifecycle from UIViewBase. On load the view is reset
 * to fill its parent and an optional container is fitted to the screen's safe area. The buttons
 * from GetActionButtons (by default every UIButton beneath it, inactive ones included) are hooked
 * to a shared click handler, which turns the button's name into an OnBtn...Click message sent to
 * this object. On unload those same buttons are unhooked. Subclasses override the enter/exit
 * hooks, GetActionButtons and OnAndroidBack.
 */
using UnityEngine;
using System;
using RenlaNia.Common;

namespace RenlaNia.UI
{
    public class UIView : UIViewBase
    {
        [SerializeField]
        private bool m_PlayEnterAudio = true;
        [SerializeField]
        private bool m_PlayAndroidBackAudio = true;
        [SerializeField, Space]
        private RectTransform m_SafeAreaContainer;
        [SerializeField]
        private Rect m_EditorSafeArea;

        UIButton[] actionButtons = new UIButton[0];

        public bool PlayEnterAudio { get { return m_PlayEnterAudio; } }

        public bool PlayAndroidBackAudio { get { return m_PlayAndroidBackAudio; } }

        public RectTransform SafeAreaContainer { get { return m_SafeAreaContainer; } }

        public override void OnPreload()
        {
            OnPreloadBase();
            _preloaded = true;
        }

        public override void OnLoad(object args = null)
        {
            // The base call counts the load and activates the view before layout and buttons are
            // set up.
            base.OnLoad(args);

            transform.Reset();
            rectTransform.ToFull();
            SetSafeAreaContainer();

            InitActionButtons();
        }

        public virtual void OnEnterBegin() { }

        public virtual void OnEnterEnd() { }

        public virtual void OnExitBegin() { }

        public virtual void OnExitEnd() { }

        public override void OnUnload()
        {
            base.OnUnload();

            UninitActionButtons();
        }

        protected void OnPreloadBase()
        {
            transform.Reset();
            rectTransform.ToFull();
        }

        protected Rect GetSafeArea()
        {
            if (Application.isEditor)
            {
                // In the editor the safe area comes from the serialized rect only when the owning
                // manager asks for it; otherwise it is the full screen.
                if (OwnerManager.applyEditorSafeArea)
                    return m_EditorSafeArea;
                else
                    return new Rect(0, 0, Screen.width, Screen.height);
            }
            else
                return Screen.safeArea;
        }

        private void SetSafeAreaContainer()
        {
            if (m_SafeAreaContainer == null)
                return;

            var safeArea = GetSafeArea();
            UIUtil.FitToScreenSafeArea(m_SafeAreaContainer, safeArea);
            if (UIManager.logEnable)
                UnityConsole.LogFormat(UIManager.logTag, "{0} Set safe area container: offsetMin={1}, offsetMax={2}, safeRect={3}", TemplateName, m_SafeAreaContainer.offsetMin, m_SafeAreaContainer.offsetMax, safeArea);
        }

        protected virtual UIButton[] GetActionButtons()
        {
            return GetComponentsInChildren<UIButton>(true);
        }

        void OnActionBtnClick(UIButton target)
        {
            // Maps the button's name to a handler: "btn_close" loses "btn_" to give "close", then
            // "Close", calling OnBtnCloseClick; "BtnOk" loses its case-insensitive "Btn" prefix
            // and calls OnBtnOkClick. Any "btn" or "Btn" left inside the rest is also removed.
            var btnName = target.name;
            if (btnName.Length >= 4 && btnName.Substring(0, 4).ToLower() == "btn_")
                btnName = btnName.Substring(4, btnName.Length - 4);
            else if (btnName.Length >= 3 && btnName.Substring(0, 3).ToLower() == "btn")
                btnName = btnName.Substring(3, btnName.Length - 3);
            btnName = btnName.Replace("btn", "");
            btnName = btnName.Replace("Btn", "");
            btnName = btnName.Substring(0, 1).ToUpper() + btnName.Substring(1, btnName.Length - 1);

            var handlerName = string.Format("OnBtn{0}Click", btnName);
            // SendMessage reaches matching methods on any component of this GameObject, and
            // DontRequireReceiver turns a name with no handler into a silent no-op.
            SendMessage(handlerName, SendMessageOptions.DontRequireReceiver);

            if (target.PlayClickAudio)
            {
                var clip = OwnerManager.DefaultAudio.buttonClickClip;
                if (clip != null)
                    AudioPlayer.PlaySoundOneShot(clip);
            }
        }

        private void InitActionButtons()
        {
            // The array is kept so UninitActionButtons removes listeners from exactly the buttons
            // hooked here; it starts empty, so unloading before any load does nothing.
            actionButtons = GetActionButtons();
            var btnsLen = actionButtons.Length;
            for (int i = 0; i < btnsLen; i++)
            {
                var btn = actionButtons[i];
                btn.onClick.AddListener(OnActionBtnClick);
            }
        }

        private void UninitActionButtons()
        {
            var btnsLen = actionButtons.Length;
            for (int i = 0; i < btnsLen; i++)
            {
                var btn = actionButtons[i];
                btn.onClick.RemoveListener(OnActionBtnClick);
            }
        }

        protected virtual void OnAndroidBack() { }
    }
}
