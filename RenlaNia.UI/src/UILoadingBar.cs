/*
 * Shows a loading overlay that the user can cancel, by tapping it or with the Android back key,
 * once a timeout has passed. OnLoad reads optional settings from a string-keyed dictionary, resets
 * the timer and the cancel flag, and wires the tap. Cancelling sets the flag, asks the main
 * UIManager to hide the bar, then raises onCanceled.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RenlaNia.UI
{
    [RequireComponent(typeof(UIButton))]
    public class UILoadingBar : UIView
    {
        [SerializeField]
        private Text m_MessageText;

        [System.NonSerialized]
        public UnityEvent onCanceled = new UnityEvent();

        private bool _cancelled = false;
        private float _beginTime;
        private float _cancelTime = 8f;
        private bool _allowAdrbackCancelDirectly = true;

        public bool IsCancelled()
        {
            return _cancelled;
        }

        public override void OnLoad(object args)
        {
            base.OnLoad(args);

            // Values must be boxed with the exact types used in the casts below (float, bool), or
            // unboxing throws InvalidCastException.
            var info = (IDictionary<string, object>)args;

            if (info.ContainsKey("cancelTime"))
                _cancelTime = (float)info["cancelTime"];
            if (info.ContainsKey("allowAdrbackCancelDirectly"))
                _allowAdrbackCancelDirectly = (bool)info["allowAdrbackCancelDirectly"];
            if (m_MessageText != null && info.ContainsKey("message"))
            {
                var msgVal = info["message"].ToString();
                if (!string.IsNullOrEmpty(msgVal))
                    m_MessageText.text = msgVal;
            }

            _beginTime = Time.time;
            _cancelled = false;

            // The listener is taken out before it is added, so a reused bar handles a tap once.
            GetComponent<UIButton>().onClick.RemoveListener(OnBtnCloseClick);
            GetComponent<UIButton>().onClick.AddListener(OnBtnCloseClick);
        }

        void OnBtnCloseClick(UIButton btn)
        {
            // Taps are ignored until cancelTime seconds have passed since OnLoad; with cancelTime
            // 8 and a load at time 10, taps cancel only from 18 on, and a cancelTime of zero or
            // less never lets a tap cancel.
            if (_cancelTime <= 0 || Time.time - _beginTime < _cancelTime) return;

            CancelLoading();
        }

        protected override void OnAndroidBack()
        {
            if (_allowAdrbackCancelDirectly) CancelLoading();
            else OnBtnCloseClick(null);
        }

        private void CancelLoading()
        {
            // The flag is set first so onCanceled listeners already see IsCancelled() return true.
            _cancelled = true;
            UIManager.Main.HideLoadingBar();
            onCanceled?.Invoke();
        }
    }
}
