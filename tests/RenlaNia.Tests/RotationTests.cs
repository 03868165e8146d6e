using System;
using System.Reflection;
using RenlaNia.UI;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class RotationTests : EngineTest
    {
        readonly GameObject go;
        readonly UIRotationAnimation rot;

        public RotationTests()
        {
            go = UIObject("Spinner");
            rot = go.AddComponent<UIRotationAnimation>();
        }

        float Z(Transform t = null) { return (t ?? go.transform).localEulerAngles.z; }

        // On start the target turns clockwise at speed*60 degrees a second and stops after one turn.
        [Fact]
        public void RotatesTargetOnStartOnce()
        {
            var target = UIObject("Icon", go.transform).transform;
            Set(rot, "m_Target", target);
            Set(rot, "m_Speed", 1f);
            Set(rot, "m_RotateOnStart", true);
            Frames(30);
            Assert.Equal(330, Z(target), 2);
            Assert.Equal(0, Z(), 3);
            Seconds(5.5f);
            Assert.Equal(0, Z(target), 2);
            Frames(10);
            Assert.Equal(0, Z(target), 2);
        }

        // StartRotate counter-clockwise, looping with no pause; StopRotate keeps the angle or resets it to 0.
        [Fact]
        public void StartAndStopRotate()
        {
            Set(rot, "m_Orientation", Enum.ToObject(typeof(UIRotationAnimation).GetNestedType("Orientation", BindingFlags.NonPublic), 0));
            Set(rot, "m_Speed", 2f);
            Set(rot, "m_Loop", true);
            Frames(5);
            Assert.Equal(0, Z(), 3);
            rot.StartRotate();
            Frames(10);
            Assert.Equal(20, Z(), 2);
            rot.StopRotate(false);
            Frames(5);
            Assert.Equal(20, Z(), 2);
            rot.StartRotate();
            Frames(5);
            Assert.Equal(30, Z(), 2);
            Frames(170);
            Assert.Equal(10, Z(), 2);
            rot.StopRotate();
            Assert.Equal(0, Z(), 3);
        }

        // Looping pauses m_LoopInterval at 0 after each turn, then turns again; StopRotate ends the pause.
        [Fact]
        public void LoopsWithPause()
        {
            Set(rot, "m_Speed", 6f);
            Set(rot, "m_Loop", true);
            Set(rot, "m_LoopInterval", 0.5f);
            Set(rot, "m_RotateOnStart", true);
            Frames(65);
            Assert.Equal(0, Z(), 3);
            Seconds(0.4f);
            Assert.Equal(0, Z(), 3);
            Seconds(0.2f);
            Assert.NotEqual(0, Z(), 3);
            Seconds(1);
            rot.StopRotate();
            Seconds(1);
            Assert.Equal(0, Z(), 3);
        }
    }
}
