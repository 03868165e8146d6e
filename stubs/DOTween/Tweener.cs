// Stand-in for the DOTween tween library: one tween that moves a target's value (one to three
// floats) from where it was to an end value over a duration.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal readonly UnityEngine.Object target;
        internal readonly float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve customCurve;
        internal TweenCallback onComplete;
        internal bool active = true;

        float[] m_Start;
        float[] m_End;
        readonly float[] m_Current;
        readonly bool m_Snapping;
        readonly Action<float[]> m_Write;

        internal Tweener(UnityEngine.Object target, float[] start, float[] end, float duration, bool snapping, Action<float[]> write)
        {
            this.target = target;
            this.duration = duration;
            m_Start = start;
            m_End = end;
            m_Current = new float[start.Length];
            m_Snapping = snapping;
            m_Write = write;
        }

        internal bool TargetGone
        {
            get { return target == null; }
        }

        /// <summary>
        /// Swaps the ends: the target takes the end value at once and runs back to its old value.
        /// </summary>
        internal void Reverse()
        {
            float[] start = m_Start;
            m_Start = m_End;
            m_End = start;
            if (!TargetGone)
            {
                WriteAt(0f);
            }
        }

        /// <summary>
        /// Advances by deltaTime and writes the value; returns true once the end is reached.
        /// </summary>
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            float t = duration <= 0f ? 1f : Math.Min(elapsed / duration, 1f);
            if (t >= 1f)
            {
                WriteEnd();
                return true;
            }
            WriteAt(EaseCurves.Evaluate(ease, customCurve, t));
            return false;
        }

        internal void WriteEnd()
        {
            for (int i = 0; i < m_Current.Length; i++)
            {
                m_Current[i] = m_End[i];
            }
            m_Write(m_Current);
        }

        void WriteAt(float eased)
        {
            for (int i = 0; i < m_Current.Length; i++)
            {
                float value = m_Start[i] + (m_End[i] - m_Start[i]) * eased;
                m_Current[i] = m_Snapping ? MathF.Round(value) : value;
            }
            m_Write(m_Current);
        }
    }
}
