/*
 * Serializable settings for one tagged transition tween (target, effect type, duration, move
 * distance, zoom scale, fade value and easing), held in a list wrapper. SimpleViewEffect looks
 * clips up by tag and hands the match to EffectHelper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenlaNia.UI
{
    [Serializable]
    public class EffectClipList
    {
        [SerializeField]
        private List<EffectClip> m_EffectClips;
        public List<EffectClip> effectClips { get => m_EffectClips; set => m_EffectClips = value; }

        public EffectClipList()
        {
            effectClips = new List<EffectClip>();
        }
    }

    [Serializable]
    public class EffectClip
    {
        public string tag;
        public RectTransform target;
        public EffectType type = EffectType.None;
        public float duration = 0.3f;
        public float moveDistance = 0;
        public Vector2 zoomScale = new Vector2(0.1f, 0.1f);
        public float fadeValue = 0;
        public EffectEase ease = EffectEase.Linear;
        public AnimationCurve customCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    }
}
