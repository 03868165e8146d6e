/*
 * Shows a blurred, dimmed snapshot of the main camera behind a popup. Start fills the parent and
 * builds three full-size pieces that Enter and Exit rely on: a hidden blur graphic child, a hidden
 * background Image on itself and a transparent tint child. Enter shrinks the Screen layer,
 * captures the camera, then tweens the blur graphic to unit scale, fades the tint in and blurs
 * over several frames. Exit reverses the scale and fade, then restores the Screen layer, runs the
 * callback and destroys the overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using static RenlaNia.Common.TransformExtension;
using static RenlaNia.Common.GraphicExtension;

namespace RenlaNia.UI
{
    public class BlurModalOverlay : ModalOverlay
    {
        [SerializeField]
        private Sprite m_backgroundSprite;
        [SerializeField]
        private Shader m_BlurShader;

        [SerializeField]
        private Vector2 m_ZoomOutScale = new Vector2(0.95f, 0.95f);
        [SerializeField]
        private Color m_OverlayColor = new Color(0, 0, 0, 0.3f);

        [SerializeField]
        private float m_EnterDuration = 0.3f;
        [SerializeField]
        private float m_ExitDuration = 0.3f;

        private System.Action<ModalOverlay> _enterCmplCallback;
        private System.Action<ModalOverlay> _exitCmplCallback;

        private BlurRTGraphic blurRTGraphic;
        private RectTransform screenLayer;
        private Image overlayImage;
        private Image bgImage;

        protected override void Start()
        {
            base.Start();

            this.transform.localPosition = Vector3.zero;
            this.transform.localScale = Vector3.one;

            (this.transform as RectTransform).ToFull();


            screenLayer = this.uiManager.GetLayer(LayerName.Screen);

            var blurGO = new GameObject("blurGraphic");
            var blurRectTransform = blurGO.AddComponent<RectTransform>();
            blurRectTransform.SetParent(this.transform);
            blurRectTransform.localPosition = Vector3.zero;
            blurRectTransform.localScale = Vector3.one;
            blurRectTransform.ToFull();

            blurRTGraphic = blurGO.AddComponent<BlurRTGraphic>();
            blurRTGraphic.blurShader = m_BlurShader;
            blurRTGraphic.enabled = false;

            bgImage = this.gameObject.AddComponent<Image>();
            if (m_backgroundSprite != null)
            {
                bgImage.sprite = m_backgroundSprite;
            }
            else
            {
                // With no sprite, the background takes the main camera's clear colour at full
                // alpha; it is on the overlay object itself, so it draws behind the blur and tint
                // children.
                bgImage.color = Camera.main.backgroundColor;                
                bgImage.SetAlpha(1);
            }
            bgImage.enabled = false;


            var maskGO = new GameObject("overlayMask");
            var maskRectTransform = maskGO.AddComponent<RectTransform>();
            maskRectTransform.SetParent(this.transform);
            maskRectTransform.localPosition = Vector3.zero;
            maskRectTransform.localScale = Vector3.one;
            maskRectTransform.ToFull();

            overlayImage = maskGO.AddComponent<Image>();
            overlayImage.color = m_OverlayColor;
            // The tint starts invisible, and Enter fades it up to the alpha set in m_OverlayColor,
            // which is 0.3 by default.
            overlayImage.SetAlpha(0);
        }

        private void OnExitComplete()
        {
            screenLayer.localScale = Vector3.one;

            _exitCmplCallback?.Invoke(this);
            Destroy(this.gameObject);
        }

        public override void Exit(System.Action<ModalOverlay> callback = null)
        {
            _exitCmplCallback = callback;

            var rectTransform = blurRTGraphic.GetComponent<RectTransform>();
            rectTransform.DOScale(new Vector3(1 / m_ZoomOutScale.x, 1 / m_ZoomOutScale.y, 1), m_ExitDuration)
                .OnComplete(OnExitComplete);
            overlayImage.DOFade(0, m_ExitDuration);
        }

        public override void ExitNow()
        {
            // Finishes at once without tweens: restores the Screen layer, runs any callback saved
            // by an earlier Exit and destroys the overlay.
            OnExitComplete();
        }

        private void OnEnterComplete()
        {
            _enterCmplCallback?.Invoke(this);
        }

        public override void Enter(System.Action<ModalOverlay> callback = null)
        {
            _enterCmplCallback = callback;

            // The Screen layer is shrunk before the capture, so the snapshot shows it shrunk.
            // Starting the blur graphic at the inverse scale makes the snapshot first look full
            // size, and the tween then brings it down to match the layer.
            screenLayer.localScale = new Vector3(m_ZoomOutScale.x, m_ZoomOutScale.y, 1);

            var popLayer = this.uiManager.GetLayer(LayerName.Popup);
            // The Popup layer is hidden only for the length of the capture and is shown again
            // right after.
            popLayer.GetOrAddComponent<CanvasGroup>().alpha = 0;
            blurRTGraphic.CaptureTexture();
            popLayer.GetOrAddComponent<CanvasGroup>().alpha = 1;

            bgImage.enabled = true;

            blurRTGraphic.enabled = true;
            var rectTransform = blurRTGraphic.GetComponent<RectTransform>();
            rectTransform.localScale = new Vector3(1 / m_ZoomOutScale.x, 1 / m_ZoomOutScale.y, 1);

            overlayImage.DOFade(m_OverlayColor.a, m_EnterDuration);
            rectTransform.DOScale(Vector3.one, m_EnterDuration).OnComplete(OnEnterComplete);

            // For 0.3 s at the default 0.02 s fixed step this passes 15.
            blurRTGraphic.ZoomOut((int)(m_EnterDuration / Time.fixedDeltaTime));
        }
    }
}
