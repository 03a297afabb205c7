// Stand-in for DOTween: the Ease enum and the ease curves (Robert Penner's equations, on a time
// normalized to 0..1; Back overshoot and Elastic amplitude 1.70158, Elastic period 0.3).
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset = 0, Linear = 1,
        InSine = 2, OutSine = 3, InOutSine = 4,
        InQuad = 5, OutQuad = 6, InOutQuad = 7,
        InCubic = 8, OutCubic = 9, InOutCubic = 10,
        InQuart = 11, OutQuart = 12, InOutQuart = 13,
        InQuint = 14, OutQuint = 15, InOutQuint = 16,
        InExpo = 17, OutExpo = 18, InOutExpo = 19,
        InCirc = 20, OutCirc = 21, InOutCirc = 22,
        InElastic = 23, OutElastic = 24, InOutElastic = 25,
        InBack = 26, OutBack = 27, InOutBack = 28,
        InBounce = 29, OutBounce = 30, InOutBounce = 31,
        Flash = 32, InFlash = 33, OutFlash = 34, InOutFlash = 35,
        INTERNAL_Zero = 36, INTERNAL_Custom = 37
    }

    internal static class EaseCurves
    {
        /// <summary>
        /// These are fixed for every tween in this stub, unlike DOTween, where SetEase can give
        /// each tween its own overshoot or amplitude and period.
        /// </summary>
        const float Overshoot = 1.70158f;
        const float Amplitude = 1.70158f;
        const float Period = 0.3f;
        const float HalfPi = (float)(Math.PI / 2);
        const float Pi = (float)Math.PI;
        const float TwoPi = (float)(Math.PI * 2);

        /// <summary>The eased progress (0 at the start, 1 at the end) for a time from 0 to 1.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear:
                // INTERNAL_Custom gives the plain linear time in this stub, unlike DOTween, which
                // evaluates the tween's own custom curve or ease function.
                case Ease.INTERNAL_Custom: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * HalfPi);
                case Ease.OutSine: return MathF.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(Pi * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Pow(t - 1f, 3) + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : Pow(2f * t - 2f, 3) / 2f + 1f;
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(t - 1f, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(2f * t - 2f, 4) / 2f;
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return Pow(t - 1f, 5) + 1f;
                case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : Pow(2f * t - 2f, 5) / 2f + 1f;
                case Ease.InExpo: return MathF.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo: return t < 0.5f ? 0.5f * MathF.Pow(2f, 20f * t - 10f) : 1f - 0.5f * MathF.Pow(2f, -20f * t + 10f);
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1f - MathF.Sqrt(1f - 4f * t * t)) : 0.5f * (MathF.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InElastic: return -Elastic(t - 1f, Period);
                case Ease.OutElastic: return Elastic2(t, Period) + 1f;
                case Ease.InOutElastic:
                    t *= 2f;
                    return t < 1f ? -0.5f * Elastic(t - 1f, Period * 1.5f) : 0.5f * Elastic2(t - 1f, Period * 1.5f) + 1f;
                case Ease.InBack: return InBack(t, Overshoot);
                case Ease.OutBack: return 1f - InBack(1f - t, Overshoot);
                case Ease.InOutBack:
                    return t < 0.5f ? 0.5f * InBack(2f * t, Overshoot * 1.525f) : 1f - 0.5f * InBack(2f - 2f * t, Overshoot * 1.525f);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
                case Ease.Flash: return Flash(t);
                case Ease.InFlash: return t + (Flash(t) - t) * t;
                case Ease.OutFlash: return Flash(t) + (t - Flash(t)) * t;
                case Ease.InOutFlash: return t < 0.5f ? t + (Flash(t) - t) * 2f * t : Flash(t) + (t - Flash(t)) * (2f * t - 1f);
                case Ease.INTERNAL_Zero: return 1f;
                default: return t;
            }
        }

        static float Pow(float x, int n)
        {
            var r = 1f;
            for (var i = 0; i < n; i++) r *= x;
            return r;
        }

        static float InBack(float t, float s) => t * t * ((s + 1f) * t - s);

        /// <summary>Penner's elastic wave, growing (time before the end, negative) towards the end.</summary>
        static float Elastic(float t, float period) => Amplitude * MathF.Pow(2f, 10f * t) * MathF.Sin((t - Phase(period)) * TwoPi / period);

        /// <summary>Penner's elastic wave, decaying after the start.</summary>
        static float Elastic2(float t, float period) => Amplitude * MathF.Pow(2f, -10f * t) * MathF.Sin((t - Phase(period)) * TwoPi / period);

        static float Phase(float period) => period / TwoPi * MathF.Asin(1f / Amplitude);

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        /// <summary>Flashes between the start and the end value (the overshoot rounded gives the count,
        /// made odd so the tween ends on the end value).</summary>
        static float Flash(float t)
        {
            var flashes = (int)Math.Round(Overshoot);
            if (flashes % 2 == 0) flashes++;
            var s = t * flashes;
            var i = (int)Math.Floor(s);
            var f = s - i;
            return i % 2 == 0 ? f : 1f - f;
        }
    }
}
