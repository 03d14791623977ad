using System;
using System.Collections;
using UnityEngine;

namespace Beldaria.Utility
{
    // Feeds easingMethod(start, end, progress) to an update action as progress goes 0 to 1 over duration seconds.
    public class Interpolator
    {
        // The most a capped run moves forward in one frame.
        public const float MaxDeltaTime = 1f / 6f;

        public float start = 0f;
        public float end = 1f;
        public float duration = 1f;
        public Easing.EasingMethod easingMethod = (start, end, t) => t >= 1f ? end : Mathf.LerpUnclamped(start, end, t);
        public bool useTimeScale;
        public bool capDeltaTime;
        public PlayMode playMode = PlayMode.Once;
        public Action finishedAction;

        private readonly Action<float> _update;
        private float _speed = 1f;
        private float _stepProgress;

        public Interpolator(Action<float> update)
        {
            _update = update;
        }

        // Each enumeration is a new run from the start; PingPong never finishes.
        public IEnumerator Interpolate()
        {
            _speed = 1f;
            var legs = playMode == PlayMode.Once ? 1 : 2;
            for (var leg = 0; playMode == PlayMode.PingPong || leg < legs; leg++)
            {
                var backwards = leg % 2 == 1;
                var progress = 0f;
                while (progress < 1f)
                {
                    progress = duration > 0f ? Mathf.Min(1f, progress + GetDeltaTime() / duration) : 1f;
                    _update(backwards ? easingMethod(end, start, progress) : easingMethod(start, end, progress));
                    yield return null;
                }
            }
            finishedAction.SafeInvoke();
        }

        // Moves the progress by deltaTime (may be negative), kept within 0..1, without a running coroutine.
        public void Step(float deltaTime)
        {
            var previous = _stepProgress;
            _stepProgress = duration > 0f ? Mathf.Clamp01(_stepProgress + deltaTime / duration) : (deltaTime < 0f ? 0f : 1f);
            _update(easingMethod(start, end, _stepProgress));
            if (previous < 1f && _stepProgress >= 1f)
            {
                finishedAction.SafeInvoke();
            }
        }

        // Multiplies the rate of the run in progress; a new run starts at normal speed.
        public void Speedup(float multiplier)
        {
            _speed *= multiplier;
        }

        // A copy of the settings, including finishedAction, for another update action.
        public Interpolator Clone(Action<float> update)
        {
            return new Interpolator(update)
            {
                start = start,
                end = end,
                duration = duration,
                easingMethod = easingMethod,
                useTimeScale = useTimeScale,
                capDeltaTime = capDeltaTime,
                playMode = playMode,
                finishedAction = finishedAction
            };
        }

        private float GetDeltaTime()
        {
            var deltaTime = useTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            if (capDeltaTime)
            {
                deltaTime = Mathf.Min(deltaTime, MaxDeltaTime);
            }
            return deltaTime * _speed;
        }
    }
}
