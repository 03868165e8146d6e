/*
 * Dialog window whose closing is a cancellable two-step sequence. NormalClose raises onBeginClose,
 * gives listeners the chance to call CancelClose, and otherwise asks the owning manager to close
 * the window with its effect. onClose then fires with closeDetail when the exit ends.
 */
using System;
using UnityEngine;
using UnityEngine.Events;



namespace RenlaNia.UI
{
    public class WindowView : UIView
    {
        /// <summary>
        /// Both events carry closeDetail and lose all listeners on unload, so subscribers must
        /// register again after each load.
        /// </summary>
        [HideInInspector]
        public WindowCloseEvent onClose = new WindowCloseEvent();
        [HideInInspector]
        public WindowCloseEvent onBeginClose = new WindowCloseEvent();

        [NonSerialized]
        public int closeDetail = 0;

        bool _closeCancelled = false;

        protected bool _closing = false;
        public bool Closing { get { return _closing; } }

        public override void OnLoad(object args)
        {
            base.OnLoad(args);
            if (PlayEnterAudio)
            {
                var audio = OwnerManager.DefaultAudio.popupWindowClip;
                if (audio != null)
                    RenlaNia.Common.AudioPlayer.PlaySoundOneShot(audio);
            }
            // Reset on every load so a reused window starts with no pending or cancelled close.
            closeDetail = 0;
            _closeCancelled = false;
            _closing = false;
        }

        public override void OnUnload()
        {
            base.OnUnload();
            onClose.RemoveAllListeners();
            onBeginClose.RemoveAllListeners();
        }

        public override void OnExitEnd()
        {
            base.OnExitEnd();
            onClose.Invoke(closeDetail);
        }

        /// <summary>
        /// The _closing guard makes repeated back or close-button presses during a close do
        /// nothing. A CancelClose call from an onBeginClose listener sets _closeCancelled before
        /// the check below, which stops the manager call.
        /// </summary>
        protected virtual void NormalClose()
        {
            if (!_closing)
            {
                _closing = true;
                _closeCancelled = false;
                onBeginClose.Invoke(closeDetail);
                if (!_closeCancelled)
                    OwnerManager.CloseDialogNormalEffect(this);
            }
        }

        protected override void OnAndroidBack()
        {
            NormalClose();
        }

        protected virtual void OnBtnCloseClick()
        {
            NormalClose();
        }

        /// <summary>
        /// Cancels the close request in progress; the next NormalClose asks the listeners again.
        /// </summary>
        public void CancelClose()
        {
            _closeCancelled = true;
            _closing = false;
        }

        /// <summary>
        /// Non-generic subclass so Unity can serialize the event fields.
        /// </summary>
        public class WindowCloseEvent : UnityEvent<int>
        {

        }
    }
}
