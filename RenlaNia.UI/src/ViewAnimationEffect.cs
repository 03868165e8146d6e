/*
 * Plays view transitions with a legacy Animation component, picking the clip through a tagged
 * entry that names it. PlayTransitionAnim logs a warning and runs the callback at once when there
 * is no Animation, a clip is already playing, the tag is unknown or the named clip is missing.
 * Otherwise it stores the callback and starts the clip. Update polls each frame and, once the
 * Animation stops playing, clears the flag and runs the stored callback. ResetAnim returns every
 * clip to its first frame and drops any pending callback.
 */
using UnityEngine;

namespace RenlaNia.UI
{
    public class ViewAnimationEffect : UIViewTransitionAnim
    {
        [SerializeField]
        private Animation m_Animation;
        [SerializeField]
        private AnimEffectClipList m_EffectClips;

        public System.Collections.Generic.List<AnimEffectClip> effectClips
        {
            get { return m_EffectClips.effectClips; }
            set { m_EffectClips.effectClips = value; }
        }

        private AnimEffectClip GetEffectClip(string effTag)
        {
            for (int i = 0; i < effectClips.Count; i++)
            {
                if (effectClips[i].tag == effTag)
                {
                    return effectClips[i];
                }
            }
            return null;
        }

        private void ResetAnimation()
        {
            // Each state is played, set to time 0 and sampled so the object takes that clip's
            // first frame, then disabled so the clip does not advance.
            foreach (AnimationState state in m_Animation)
            {
                m_Animation.Play(state.clip.name);
                state.time = 0;
                m_Animation.Sample();
                state.enabled = false;
            }
        }

        private bool HasClip(string clipName)
        {
            foreach (AnimationState state in m_Animation)
            {
                if (state.clip.name == clipName)
                {
                    return true;
                }
            }
            return false;
        }

        private bool isPlaying = false;
        private System.Action completeCallback;

        private void Update()
        {
            // isPlaying marks a transition this component started, so a clip started some other
            // way does not trigger the callback.
            if (isPlaying && !m_Animation.isPlaying)
            {
                isPlaying = false;

                var callback = completeCallback;
                // The callback is cleared before it runs so it fires only once, and a transition it
                // starts keeps its own callback.
                completeCallback = null;
                callback?.Invoke();
            }
        }

        public void ResetAnim()
        {
            ResetAnimation();
            // Clearing the flag and the callback means an interrupted transition never reports
            // completion.
            this.isPlaying = false;
            completeCallback = null;
        }

        public override void PlayTransitionAnim(string effTag, System.Action callback = null)
        {
            if (m_Animation == null)
            {
                Debug.LogWarning("The animation reference is null.");
                callback?.Invoke();
                return;
            }

            if (m_Animation.isPlaying)
            {
                Debug.LogWarning("The animation is playing clip.");
                callback?.Invoke();           
                return;
            }

            var effClip = GetEffectClip(effTag);
            if (effClip == null)
            {
                Debug.LogWarning("Effect clip " + effTag + " undefined.");
                callback?.Invoke();
                return;
            }

            if (!HasClip(effClip.clipName))
            {
                Debug.LogWarning("Animation clip " + effClip.clipName + " does not exist.");
                callback?.Invoke();
                return;
            }

            completeCallback = callback;

            m_Animation.Play(effClip.clipName);
            isPlaying = true;
        }
    }
}
