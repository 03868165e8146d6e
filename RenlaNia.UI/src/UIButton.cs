/*
 * A selectable button whose click event passes the button itself to listeners. Left-button pointer
 * clicks are throttled by a minimum interval measured in unscaled time. Submit events skip the
 * throttle, show the pressed state and return to the current state after the colour fade duration.
 * When the application resumes from a pause while the button is not in the normal state, the
 * button sends itself a pointer-up event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections;

namespace RenlaNia.UI
{
    public class UIButton : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent<UIButton> { }

        [Tooltip("按钮可连续点击的最小时间间隔")]
        [SerializeField]
        private float m_ClickMinInterval = 0.3f;
        public float clickMinInterval
        {
            get { return m_ClickMinInterval; }
            set { m_ClickMinInterval = value; }
        }

        [SerializeField]
        private bool m_PlayClickAudio = true;
        public bool PlayClickAudio { get { return m_PlayClickAudio; } }

        [FormerlySerializedAs("onClick")]
        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        private float lastClickTime = -1;

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;

            m_OnClick.Invoke(this);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            // A click is dropped when it comes less than the interval after the last accepted one;
            // with 0.3 s, clicks at 1.0 s and 1.2 s fire only once. lastClickTime starts at -1, so
            // the first click always passes, and an interval of zero or less turns the throttle
            // off.
            if (m_ClickMinInterval > 0 &&
                lastClickTime > 0 &&
                Time.unscaledTime - lastClickTime < m_ClickMinInterval)
            {
                return;
            }

            Press();
            // Only clicks that pass the throttle are recorded, so dropped clicks do not push the
            // window later.
            lastClickTime = Time.unscaledTime;
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();

            // if we get set disabled during the press
            // don't run the coroutine.
            if (!IsActive() || !IsInteractable()) return;

            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(OnFinishSubmit());
        }

        private IEnumerator OnFinishSubmit()
        {
            var fadeTime = colors.fadeDuration;
            float elapsedTime = 0.0f;

            //Skip pointerUp
            while (elapsedTime < fadeTime)
            {
                // Unscaled time keeps the pressed look for fadeDuration even while the time scale
                // is zero.
                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }

            DoStateTransition(currentSelectionState, false);
        }

        //Try fix the Unity UI unscaledTime related bug for a long time pause. 
        private void OnApplicationPause(bool isPause)
        {
            if (!isPause && currentSelectionState != SelectionState.Normal)
            {
                if (EventSystem.current != null)
                {
                    //Cancel the pointer up
                    var pointer = new PointerEventData(EventSystem.current);
                    ExecuteEvents.Execute(this.gameObject, pointer, ExecuteEvents.pointerUpHandler);
                }
            }
        }
    }
}
