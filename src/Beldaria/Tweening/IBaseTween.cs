/*
 * Members a tween exposes: its easing, time-scale and delta-cap flags, duration, Update and
 * Speedup.
 */
using Beldaria.Utility;

namespace Beldaria.Tweening
{
    public interface IBaseTween
    {
        Easing.EasingMethod easing { get; }
        bool usingTimeScale { get; }
        bool capDeltaTime { get; }
        float duration { get; }
        void Update(float t);
        void Speedup(float multiplier);
    }
}
