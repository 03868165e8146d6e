/*
 * Spins a target transform around its local z axis one full turn at a time, optionally repeating
 * with a pause between turns. Start picks the target and captures its starting angles. Update
 * advances the angle while the rotating flag is set, and StartRotate, StopRotate and the delayed
 * Next coroutine switch that flag.
 */
using System.Collections;
using UnityEngine;

namespace RenlaNia.UI
{
    public class UIRotationAnimation : MonoBehaviour
    {
        enum Orientation
        {
            CCW,
            CW
        }
        [SerializeField]
        private Orientation m_Orientation = Orientation.CW;
        [SerializeField]
        private float m_Speed = 5f;
        [SerializeField]
        private bool m_Loop = false;
        [SerializeField]
        private float m_LoopInterval = 0;
        [SerializeField]
        private bool m_RotateOnStart = false;
        [SerializeField]
        private Transform m_Target;

        private bool rotating = false;
        private Vector3 currAngle = Vector3.zero;
        private Coroutine nextCoroutine;

        void Start()
        {
            if (m_Target == null) m_Target = transform;
            currAngle = m_Target.localEulerAngles;

            if (m_RotateOnStart) StartRotate();
        }

        IEnumerator Next(float delay)
        {
            yield return new WaitForSeconds(delay);
            currAngle.z = 0;
            m_Target.transform.localEulerAngles = currAngle;
            rotating = true;
        }

        void Update()
        {
            if (rotating)
            {
                // m_Speed is degrees per frame at 60 fps, scaled by frame time: the default 5
                // gives 300 degrees a second, a full turn in about 1.2 s. CCW adds to z, CW
                // subtracts.
                var speed = m_Speed * Time.deltaTime * 60;
                currAngle.z = m_Orientation == Orientation.CCW ? currAngle.z + speed : currAngle.z - speed;
                // At a full turn z snaps back to 0 and drops any overshoot; looping with no
                // interval keeps spinning, while looping with an interval pauses and resumes
                // through Next.
                if (currAngle.z >= 360f || currAngle.z <= -360f)
                {
                    currAngle.z = 0;
                    if (!m_Loop)
                    {
                        rotating = false;
                    }
                    else if (m_LoopInterval > 0)
                    {
                        rotating = false;
                        nextCoroutine = StartCoroutine(Next(m_LoopInterval));
                    }
                }
                m_Target.transform.localEulerAngles = currAngle;
            }
        }

        public void StartRotate()
        {
            rotating = true;
        }

        public void StopRotate(bool reset = true)
        {
            rotating = false;
            // Cancels a pending loop pause so it cannot restart the spin after stopping.
            if (nextCoroutine != null)
                StopCoroutine(nextCoroutine);
            if (reset)
            {
                currAngle.z = 0;
                m_Target.transform.localEulerAngles = currAngle;
            }
        }
    }

}
