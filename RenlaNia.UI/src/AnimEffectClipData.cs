/*
 * Serializable pairs of a tag and an animation clip name, kept in a list wrapper that
 * ViewAnimationEffect searches by tag to find which clip to play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenlaNia.UI
{
    [Serializable]
    public class AnimEffectClipList
    {
        [SerializeField]
        private List<AnimEffectClip> m_EffectClips;
        public List<AnimEffectClip> effectClips { get => m_EffectClips; set => m_EffectClips = value; }

        public AnimEffectClipList()
        {
            effectClips = new List<AnimEffectClip>();
        }
    }

    [Serializable]
    public class AnimEffectClip
    {
        public string tag;
        public string clipName;
    }
}
