/*
 * Tests the button component: how a button's object name picks a handler on its view, which clicks
 * it accepts, and how submit and pause drive its pressed colour. The handler tests build a screen
 * template with buttons under it, open it through the manager and click buttons found by name. The
 * filter tests click a bare button and count its onClick calls.
 */
using System;
using RenlaNia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace RenlaNia.Tests
{
    public class ButtonScreen : ScreenView
    {
        /// <summary>
        /// Counts OnBtnOkClick calls, the handler that every accepted name is expected to reach.
        /// </summary>
        public int oks;

        void OnBtnOkClick()
        {
            oks++;
        }
    }

    public class ButtonTests : SceneTest
    {
        static GameObject Child(Component root, string name)
        {
            // Searches inactive children too; a name with no match makes Find return null, and the
            // .gameObject access then throws.
            return Array.Find(root.GetComponentsInChildren<Transform>(true), t => t.name == name).gameObject;
        }

        // The names btn_Ok, BtnOk, Ok and OkBtn call OnBtnOkClick with click audio (when the button plays it); "btn_" throws.
        [Fact]
        public void ActionButtonsCallViewHandlers()
        {
            var tmpl = Template<ButtonScreen>("Buttons", ViewType.Screen);
            foreach (var name in new[] { "btn_Ok", "BtnOk", "Ok", "OkBtn", "btn_" })
                UIObject(name, tmpl.transform).AddComponent<UIButton>();
            // OkBtn has click audio turned off, so four clicks should give three played clips.
            Set(Child(tmpl, "OkBtn").GetComponent<UIButton>(), "m_PlayClickAudio", false);
            var clip = AudioClip.Create("click", 100, 1, 44100, false);
            Set(manager.DefaultAudio, "buttonClickClip", clip);
            Init();
            manager.GoToScreen("Buttons");
            Seconds(1);
            var view = (ButtonScreen)manager.CurrentScreen;

            foreach (var name in new[] { "btn_Ok", "BtnOk", "Ok", "OkBtn" })
                Click(Child(view, name));
            Assert.Equal(4, view.oks);
            // Reads the first AudioSource found, so the test expects every click sound to go
            // through one source.
            Assert.Equal(new[] { clip, clip, clip }, UnityEngine.Object.FindObjectsOfType<AudioSource>()[0].playedClips);

            // The bare "btn_" prefix yields no handler: one error is logged and the count stays at
            // 4.
            Click(Child(view, "btn_"));
            Assert.Single(TakeErrors());
            Assert.Equal(4, view.oks);
        }

        // UIButton takes left clicks only, drops clicks within clickMinInterval, and none while inactive or not interactable.
        [Fact]
        public void ButtonFiltersClicks()
        {
            var group = UIObject("Group");
            var go = UIObject("B", group.transform);
            var btn = go.AddComponent<UIButton>();
            int clicks = 0;
            btn.onClick.AddListener(b => clicks++);
            Frames(1);

            Click(go, PointerEventData.InputButton.Right);
            Assert.Equal(0, clicks);
            Click(go);
            // This click comes in the same frame as the last one, inside clickMinInterval, so only
            // one counts; after 0.3 s the next one does.
            Click(go);
            Assert.Equal(1, clicks);
            Seconds(0.3f);
            Click(go);
            Assert.Equal(2, clicks);

            btn.interactable = false;
            // Each blocked case waits a second first, so the interval cannot be what stops the
            // click.
            Seconds(1);
            Click(go);
            btn.interactable = true;
            group.AddComponent<CanvasGroup>().interactable = false;
            Seconds(1);
            Click(go);
            group.GetComponent<CanvasGroup>().interactable = true;
            btn.enabled = false;
            Seconds(1);
            // Calls OnPointerClick directly because event dispatch skips disabled behaviours; this
            // checks that the button itself refuses the click and the count stays at 2.
            btn.OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal(2, clicks);
        }

        // Submit clicks and holds the pressed colour for the fade time; a resume releases a pressed button.
        [Fact]
        public void SubmitAndResumeSetPressedColour()
        {
            var go = UIObject("B");
            var btn = go.AddComponent<UIButton>();
            var image = UIObject("Image", go.transform).AddComponent<Image>();
            btn.targetGraphic = image;
            int clicks = 0;
            btn.onClick.AddListener(b => clicks++);

            ExecuteEvents.Execute(go, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
            Assert.Equal(1, clicks);
            Assert.Equal(btn.colors.pressedColor, image.color);
            // At 0.05 s the colour is still pressed and by 0.15 s it is back to normal, so the
            // hold ends between the two.
            Seconds(0.05f);
            Assert.Equal(btn.colors.pressedColor, image.color);
            Seconds(0.1f);
            Assert.Equal(btn.colors.normalColor, image.color);

            ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            // The pointer is down, so the button shows pressed; pausing keeps that, and resuming
            // returns it to normal.
            EngineLoop.ApplicationPause(true);
            Assert.Equal(btn.colors.pressedColor, image.color);
            EngineLoop.ApplicationPause(false);
            Assert.Equal(btn.colors.normalColor, image.color);
        }
    }
}
