/*
 * Each public curve turns t into a factor with a standard easing formula and passes it to Ease.
 * Ease returns the endpoints themselves when t is exactly 0 or 1, and otherwise lerps without
 * clamping. The Back curves leave 0..1, so their results overshoot past end or dip before start.
 * Inverse and FromAnimationCurve build new EasingMethod delegates, from an existing curve or from
 * an AnimationCurve. The nested EasingMethods class forwards a subset of the curves under a second
 * name.
 */
using UnityEngine;

namespace Beldaria.Utility
{
    // Easing curves shaped like Mathf.LerpUnclamped; f(0) = 0 and f(1) = 1 exactly, t is not clamped.
    public static class Easing
    {
        public delegate float EasingMethod(float start, float end, float t);

        /// <summary>
        /// Back-easing overshoot constant. E.g. EaseOutBack at t = 0.5 gives 1 - 2.70158 * 0.125 +
        /// 1.70158 * 0.25 ≈ 1.088, about 9% past end.
        /// </summary>
        private const float BackC1 = 1.70158f;
        private const float BackC3 = BackC1 + 1f;

        public static float EaseInQuad(float start, float end, float t) => Ease(start, end, t, t * t);
        public static float EaseOutQuad(float start, float end, float t) => Ease(start, end, t, 1f - (1f - t) * (1f - t));
        public static float EaseInOutQuad(float start, float end, float t) =>
            Ease(start, end, t, t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f);

        public static float EaseInQuart(float start, float end, float t) => Ease(start, end, t, t * t * t * t);
        public static float EaseOutQuart(float start, float end, float t) => Ease(start, end, t, 1f - Mathf.Pow(1f - t, 4f));
        public static float EaseInOutQuart(float start, float end, float t) =>
            Ease(start, end, t, t < 0.5f ? 8f * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 4f) / 2f);

        public static float EaseInSine(float start, float end, float t) => Ease(start, end, t, 1f - Mathf.Cos(t * Mathf.PI / 2f));
        public static float EaseOutSine(float start, float end, float t) => Ease(start, end, t, Mathf.Sin(t * Mathf.PI / 2f));
        public static float EaseInOutSine(float start, float end, float t) => Ease(start, end, t, -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f);

        /// <summary>
        /// Left unpinned, this is 2^-10 ≈ 0.001 at t = 0, and EaseOutExpo falls 0.001 short at t =
        /// 1. The pins in Ease close both gaps.
        /// </summary>
        public static float EaseInExpo(float start, float end, float t) => Ease(start, end, t, Mathf.Pow(2f, 10f * t - 10f));
        public static float EaseOutExpo(float start, float end, float t) => Ease(start, end, t, 1f - Mathf.Pow(2f, -10f * t));

        public static float EaseInBack(float start, float end, float t) => Ease(start, end, t, BackC3 * t * t * t - BackC1 * t * t);
        public static float EaseOutBack(float start, float end, float t) =>
            Ease(start, end, t, 1f + BackC3 * Mathf.Pow(t - 1f, 3f) + BackC1 * Mathf.Pow(t - 1f, 2f));

        // The time-reversed curve: run from end to start, it retraces the original motion.
        public static EasingMethod Inverse(EasingMethod method)
        {
            // E.g. Inverse(EaseInQuad)(0, 10, 0.25) is EaseInQuad(10, 0, 0.75) = 10 - 10 * 0.5625
            // = 4.375, the ease-out value.
            return (start, end, t) => method(end, start, 1f - t);
        }

        public static EasingMethod FromAnimationCurve(AnimationCurve curve)
        {
            return EasingMethodExtensions.FromAnimationCurve(curve);
        }

        // The ends are pinned, so a run that reaches t = 1 lands exactly on end.
        private static float Ease(float start, float end, float t, float f)
        {
            // These are exact comparisons: t just short of 1 still uses the formula. A t outside
            // 0..1 extrapolates, e.g. EaseInQuad(0, 10, 2) is 40.
            if (t == 0f)
            {
                return start;
            }
            if (t == 1f)
            {
                return end;
            }
            return start + (end - start) * f;
        }

        public static class EasingMethods
        {
            public static float EaseInQuad(float start, float end, float t) => Easing.EaseInQuad(start, end, t);
            public static float EaseOutQuad(float start, float end, float t) => Easing.EaseOutQuad(start, end, t);
            public static float EaseInOutQuad(float start, float end, float t) => Easing.EaseInOutQuad(start, end, t);
            public static float EaseOutQuart(float start, float end, float t) => Easing.EaseOutQuart(start, end, t);
            public static float EaseOutSine(float start, float end, float t) => Easing.EaseOutSine(start, end, t);
            public static float EaseInExpo(float start, float end, float t) => Easing.EaseInExpo(start, end, t);
            public static float EaseOutExpo(float start, float end, float t) => Easing.EaseOutExpo(start, end, t);
        }

        public static class EasingMethodExtensions
        {
            // A designer-authored curve as an easing: the curve's value at t is the lerp factor.
            public static EasingMethod FromAnimationCurve(AnimationCurve curve)
            {
                // This is not routed through Ease, so the ends follow the curve's own keys rather
                // than being pinned.
                return (start, end, t) => Mathf.LerpUnclamped(start, end, curve.Evaluate(t));
            }
        }
    }
}
