/*
 * Covers its parent with one Image and tweens only its alpha. Enter fades up to m_InAlpha; Exit
 * fades back to zero, then runs the callback and destroys the object. Start fills the parent and,
 * when no Image is assigned, gets or adds one on itself and makes it transparent black.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using static RenlaNia.Common.TransformExtension;

namespace RenlaNia.UI
{
    public class SolidColorModalOverlay : ModalOverlay
    {
        [SerializeField]
        private Image m_Image;
        [SerializeField]
        private float m_InAlpha = 0.3f;
        [SerializeField]
        private float m_EnterDuration = 0.3f;
        [SerializeField]
        private float m_ExitDuration = 0.3f;

        private System.Action<ModalOverlay> _enterCmplCallback;
        private System.Action<ModalOverlay> _exitCmplCallback;

        protected override void Start()
        {
            base.Start();

            this.transform.localPosition = Vector3.zero;
            this.transform.localScale = Vector3.one;

            (this.transform as RectTransform).ToFull();

            if (m_Image == null)
            {
                m_Image = this.gameObject.transform.GetOrAddComponent<Image>();
                m_Image.color = new Color(0, 0, 0, 0);
            }
        }

        private void OnExitComplete()
        {
            _exitCmplCallback?.Invoke(this);
            Destroy(this.gameObject);
        }

        public override void Exit(System.Action<ModalOverlay> callback = null)
        {
            _exitCmplCallback = callback;

            m_Image.DOFade(0, m_ExitDuration).OnComplete(OnExitComplete);
        }

        public override void ExitNow()
        {
            // Finishes without the fade, passing any callback saved by an earlier Exit before the
            // object is destroyed.
            OnExitComplete();
        }

        private void OnEnterComplete()
        {
            _enterCmplCallback?.Invoke(this);
        }

        public override void Enter(System.Action<ModalOverlay> callback = null)
        {
            _enterCmplCallback = callback;

            // Only alpha changes, so an assigned Image keeps its own colour; the default 0.3
            // leaves the colour 30% opaque.
            m_Image.DOFade(m_InAlpha, m_EnterDuration).OnComplete(OnEnterComplete);
        }
    }
}
