/*
 * Checks the manager's message queue with TextMessage, a MessageView that records the text it is
 * shown so the test can tell which message is on top. The constructor makes a TextMessage template
 * the manager's message template and then calls Init. The test steps frames and game time to
 * follow each message as it fades in, stays and fades out.
 */
using System;
using RenlaNia.UI;
using Xunit;

namespace RenlaNia.Tests
{
    public class TextMessage : MessageView
    {
        public string text;

        public override void Show(string msg, string title = null, object args = null, Action<string> closeCallback = null)
        {
            text = msg;
            base.Show(msg, title, args, closeCallback);
        }
    }

    public class MessageTests : SceneTest
    {
        public MessageTests()
        {
            var tmpl = UIObject("TextMessage", templates.transform);
            tmpl.AddComponent<TextMessage>();
            Set(manager, "m_MessageTemplate", tmpl.transform);
            Init();
        }

        int MessagesOnScreen()
        {
            return manager.GetLayer(LayerName.Popup).GetComponentsInChildren<TextMessage>(true).Length;
        }

        TextMessage Top()
        {
            return (TextMessage)manager.GetTopMessage();
        }

        // One message at a time, first in first out; each fades in, stays 3 s, fades out and is closed.
        [Fact]
        public void MessagesShowOneAtATimeInOrder()
        {
            Assert.Null(manager.GetTopMessage());
            manager.PopupMessage("a");
            UIManager.ShowMessage("b");
            manager.PopupMessage("c");
            Assert.Same(manager.GetTopMessage(), manager.GetMessage(0));
            Assert.Null(manager.GetMessage(1));
            Assert.Null(manager.GetMessage(-1));
            Frames(1);
            var first = Top();
            Assert.Equal("a", first.text);
            Assert.Equal(1, MessagesOnScreen());
            Seconds(0.1f);
            // Sampled 0.1 s, 1.1 s and 3.45 s after the first frame: partway through the fade-in,
            // fully shown, then partway through the fade-out.
            Assert.InRange(first.Alpha, 0.1f, 0.9f);
            Seconds(1);
            Assert.Equal(1f, first.Alpha);
            Seconds(2.35f);
            Assert.InRange(first.Alpha, 0.1f, 0.9f);
            Assert.Equal(1, MessagesOnScreen());

            // Up to 30 frames, half a second at the default 1/60 s step, for the first message to
            // be destroyed.
            Assert.True(UnityEngine.EngineLoop.RunUntil(() => first == null, 30));
            Frames(1);
            Assert.Equal("b", Top().text);
            Assert.Equal(1, MessagesOnScreen());
            Seconds(3.7f);
            Assert.Equal("c", Top().text);
            Seconds(3.7f);
            Assert.Null(manager.GetTopMessage());
            Assert.Equal(0, MessagesOnScreen());
        }
    }
}
