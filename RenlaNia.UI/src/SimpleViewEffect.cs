/*
 * Plays view transitions from a serialized list of tagged EffectClip settings. PlayTransitionAnim
 * finds the first clip whose tag matches and passes it, with the callback, to EffectHelper.Play.
 * With no match the callback runs at once, so the caller is not left waiting. Two static helpers
 * replace the list with preset "enter" and "exit" clips aimed at the component's own
 * RectTransform: a sideways slide for screens, and a 30-unit vertical move with a fade for
 * windows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenlaNia.UI
{
    /// <summary>
    /// Show transition animation by effect clips.
    /// </summary>
    public class SimpleViewEffect : UIViewTransitionAnim
    {
        [SerializeField]
        private EffectClipList m_EffectClips;

        public List<EffectClip> effectClips
        {
            get { return m_EffectClips.effectClips; }
            set { m_EffectClips.effectClips = value; }
        }

        private EffectClip GetEffectClip(string effTag)
        {
            // Linear search that returns the first match, so with duplicate tags the later clips
            // are never used; it returns null when none match.
            for (int i = 0; i < effectClips.Count; i++)
            {
                if (effectClips[i].tag == effTag)
                {
                    return effectClips[i];
                }
            }
            return null;
        }

        public override void PlayTransitionAnim(string clipTag, Action callback = null)
        {
            var effClip = GetEffectClip(clipTag);
            if (effClip != null)
            {
                EffectHelper.Play(effClip, callback);
            }
            else
            {
                callback?.Invoke();
                return;
            }
        }

        public static void SetScreenDefault(SimpleViewEffect targetEff)
        {
            if (targetEff == null)
                return;

            // Screens enter from the right and leave to the left, each over 0.3 s with an OutSine
            // ease.
            var effectClips = new List<EffectClip>()
            {
                new EffectClip()
                {
                    tag = "enter",
                    target = targetEff.transform as RectTransform,
                    type = EffectType.FromRight,
                    duration = 0.3f,
                    ease = EffectEase.OutSine
                },
                new EffectClip()
                {
                    tag = "exit",
                    target = targetEff.transform as RectTransform,
                    type = EffectType.ToLeft,
                    duration = 0.3f,
                    ease = EffectEase.OutSine
                },
            };

            // Replaces the whole list, dropping any clips set in the inspector.
            targetEff.effectClips = effectClips;
        }

        public static void SetWindowDefault(SimpleViewEffect targetEff)
        {
            if (targetEff == null)
                return;

            // Windows come in from the top while fading in and leave toward the bottom while
            // fading out, moving 30 units each way.
            var effectClips = new List<EffectClip>()
            {
                new EffectClip()
                {
                    tag = "enter",
                    target = targetEff.transform as RectTransform,
                    type = EffectType.FromTopFadeIn,
                    duration = 0.3f,
                    ease = EffectEase.OutSine,
                    moveDistance = 30
                },
                new EffectClip()
                {
                    tag = "exit",
                    target = targetEff.transform as RectTransform,
                    type = EffectType.ToBottomFadeOut,
                    duration = 0.3f,
                    ease = EffectEase.OutSine,
                    moveDistance = 30
                },
            };

            targetEff.effectClips = effectClips;
        }
    }
}
