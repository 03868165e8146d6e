// Stand-in for the DOTween tween library: the easing curves a tween can follow.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// The values are 0..n-1 in declaration order; the project maps names to values by position.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
        INTERNAL_Custom,
    }

    /// <summary>
    /// Maps a progress of 0..1 to an eased progress that starts at 0 and ends at exactly 1.
    /// </summary>
    internal static class EaseCurves
    {
        const float Overshoot = 1.70158f;
        const float HalfPi = MathF.PI / 2f;

        public static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (ease == Ease.INTERNAL_Custom)
            {
                return curve != null ? curve.Evaluate(t) : t;
            }
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(t * HalfPi);
                case Ease.OutSine: return MathF.Sin(t * HalfPi);
                case Ease.InOutSine: return (1f - MathF.Cos(MathF.PI * t)) / 2f;
                case Ease.InQuad: return PowIn(t, 2);
                case Ease.OutQuad: return PowOut(t, 2);
                case Ease.InOutQuad: return PowInOut(t, 2);
                case Ease.InCubic: return PowIn(t, 3);
                case Ease.OutCubic: return PowOut(t, 3);
                case Ease.InOutCubic: return PowInOut(t, 3);
                case Ease.InQuart: return PowIn(t, 4);
                case Ease.OutQuart: return PowOut(t, 4);
                case Ease.InOutQuart: return PowInOut(t, 4);
                case Ease.InQuint: return PowIn(t, 5);
                case Ease.OutQuint: return PowOut(t, 5);
                case Ease.InOutQuint: return PowInOut(t, 5);
                case Ease.InExpo: return MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    return t < 0.5f
                        ? MathF.Pow(2f, 20f * t - 10f) / 2f
                        : (2f - MathF.Pow(2f, 10f - 20f * t)) / 2f;
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f
                        : (1f + MathF.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t))) / 2f;
                case Ease.InElastic: return 1f - OutElastic(1f - t);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InOutElastic: return InOutElastic(t);
                case Ease.InBack: return InBack(t, Overshoot);
                case Ease.OutBack: return 1f - InBack(1f - t, Overshoot);
                case Ease.InOutBack:
                    return t < 0.5f
                        ? InBack(2f * t, Overshoot * 1.525f) / 2f
                        : (2f - InBack(2f - 2f * t, Overshoot * 1.525f)) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f
                        ? (1f - OutBounce(1f - 2f * t)) / 2f
                        : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return t;
            }
        }

        static float PowIn(float t, int power)
        {
            return MathF.Pow(t, power);
        }

        static float PowOut(float t, int power)
        {
            return 1f - MathF.Pow(1f - t, power);
        }

        static float PowInOut(float t, int power)
        {
            return t < 0.5f
                ? PowIn(2f * t, power) / 2f
                : (2f - PowIn(2f - 2f * t, power)) / 2f;
        }

        static float InBack(float t, float s)
        {
            return t * t * ((s + 1f) * t - s);
        }

        static float OutElastic(float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            const float period = 0.3f;
            return MathF.Pow(2f, -10f * t) * MathF.Sin((t - period / 4f) * (2f * MathF.PI) / period) + 1f;
        }

        static float InOutElastic(float t)
        {
            const float period = 0.45f;
            float wave = MathF.Sin((20f * t - 11.125f) * (2f * MathF.PI) / (period * 10f));
            return t < 0.5f
                ? -MathF.Pow(2f, 20f * t - 10f) * wave / 2f
                : MathF.Pow(2f, 10f - 20f * t) * wave / 2f + 1f;
        }

        static float OutBounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f)
            {
                return k * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }
    }
}
