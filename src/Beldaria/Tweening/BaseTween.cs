/*
 * Fluent base for tweens: the builder methods store start and end values, targets and timing
 * settings, and mirror each timing setting into an Interpolator that is given this instance's
 * Update(float) as its callback. Run takes an enumerator from the interpolator and starts it on a
 * given MonoBehaviour or on the shared CoroutineRunner. Update(float) applies the abstract
 * per-target Update to each live target. The three-parameter subclass re-exposes the builders
 * typed as the concrete tween, so a chain keeps that type.
 */
using System;
using Beldaria.Utility;
using UnityEngine;

namespace Beldaria.Tweening
{
    public abstract class BaseTween<TTarget, TValue> : IBaseTween
    {
        private TValue _start;
        private TValue _end;
        /// <summary>
        /// These properties copy the values pushed into the interpolator so that code holding only
        /// the tween, such as BackAndForthTween, can read them.
        /// </summary>
        public bool usingTimeScale { get; private set; }
        public bool capDeltaTime { get; private set; }
        public Easing.EasingMethod easing { get; private set; }
        public float duration { get; private set; }

        /// <summary>
        /// Must be set by WithTarget or WithTargets before Update runs, because foreach over a null
        /// array throws.
        /// </summary>
        private TTarget[] _targets;
        private Interpolator _interpolator;

        protected BaseTween()
        {
            _interpolator = new Interpolator(Update);
            // Linear by default: easing(0, 1, t) returns t, so t 0.25 gives 0.25.
            easing = Mathf.LerpUnclamped;
        }

        public BaseTween<TTarget, TValue> Clone()
        {
            // MemberwiseClone is shallow: the clone shares the _targets array and, at first, the
            // original's interpolator, whose callback still points at the original.
            var clone = (BaseTween<TTarget, TValue>) MemberwiseClone();
            // Rebinding to clone.Update makes the clone's run move the clone's targets; without
            // it, running the clone would drive the original.
            clone._interpolator = _interpolator.Clone(clone.Update);
            return clone;
        }
        
        public BaseTween<TTarget, TValue> From(TValue start)
        {
            _start = start;
            return this;
        }

        public BaseTween<TTarget, TValue> To(TValue end)
        {
            _end = end;
            return this;
        }

        public BaseTween<TTarget, TValue> WithTarget(TTarget target)
        {
            // Replaces any earlier targets with a fresh one-element array.
            _targets = new TTarget[1];
            _targets[0] = target;
            return this;
        }
        
        public BaseTween<TTarget, TValue> WithTargets(params TTarget[] targets)
        {
            // A single target is copied into its own array; any other array, including an empty
            // one, is kept by reference, so later changes the caller makes to it reach the tween.
            if (targets.Length == 1)
            {
                WithTarget(targets[0]);
            }
            else
            {
                _targets = targets;
            }
            return this;
        }
        
        /// <summary>Will use timeScale plus deltaTime instead of unscaledDeltaTime.</summary>
        public BaseTween<TTarget, TValue> UsingTimeScale()
        {
            usingTimeScale = true;
            _interpolator.useTimeScale = true;
            return this;
        }

        /// <summary>Sets the duration of the animation.</summary>
        public BaseTween<TTarget, TValue> InDuration(float duration)
        {
            this.duration = duration;
            _interpolator.duration = duration;
            return this;
        }

        /// <summary>Set the easing curve used by the animation. Linear by default.</summary>
        public BaseTween<TTarget, TValue> WithEasing(Easing.EasingMethod easing)
        {
            this.easing = easing;
            _interpolator.easingMethod = easing;
            return this;
        }

        /// <summary>Sets the playMode, whether to reverse or restart at the end.</summary>
        public BaseTween<TTarget, TValue> WithPlayMode(PlayMode playMode)
        {
            _interpolator.playMode = playMode;
            return this;
        }
        
        /// <summary>Add a function to be called at the end of the animation.</summary>
        public BaseTween<TTarget, TValue> WithOnEndListener(Action action)
        {
            // Listeners accumulate with +=, and RemoveOnEndListener clears all of them at once.
            _interpolator.finishedAction += action;
            return this;
        }

        public BaseTween<TTarget, TValue> RemoveOnEndListener()
        {
            _interpolator.finishedAction = null;
            return this;
        }

        /// <summary>Caps the deltaTime so the animation can never move more than 1/6th of a second forward in a single frame. Good for low fidelity animations like most UI.</summary>
        public BaseTween<TTarget, TValue> CapDeltaTime()
        {
            capDeltaTime = true;
            _interpolator.capDeltaTime = true;
            return this;
        }

        /// <summary>Swaps the start and end value</summary>
        public BaseTween<TTarget, TValue> Reverse(bool reverseEasing = false)
        {
            var temp = _start;
            _start = _end;
            _end = temp;
            if (reverseEasing)
            {
                // The inverted curve goes into both the property and the interpolator so they stay
                // in sync; without reverseEasing the same curve runs from the new start to the new
                // end.
                easing = Easing.Inverse(easing);
                _interpolator.easingMethod = easing;
            }
            return this;
        }

        public void SnapToStart()
        {
            // Calls Update directly with a raw t, bypassing the easing and the interpolator, so t
            // 0 gives the start value and t 1 the end value in the lerp-based tweens.
            Update(0);
        }

        public void SnapToEnd()
        {
            Update(1);
        }
        
        public void Speedup(float multiplier)
        {
            _interpolator.Speedup(multiplier);
        }

        public Coroutine Run(MonoBehaviour coroutineRunner = null)
        {
            // Interpolate is called anew on each Run, so every call starts its own coroutine.
            var e = _interpolator.Interpolate();
            if (coroutineRunner != null)
            {
                // A coroutine on the caller's MonoBehaviour ends when that behaviour is disabled
                // or destroyed; the shared runner is kept across scene loads.
                return coroutineRunner.StartCoroutine(e);
            }
            else
            {
                return CoroutineRunner.Start(e);
            }
        }
        
        /// <summary>Inner update method, usually does not need to be hooked into.</summary>
        public void Update(float t)
        {
            foreach (var target in _targets)
            {
                        // Ignore null
                if (target == null || (target is UnityEngine.Object targetObj && !targetObj))
                {
                    // The UnityEngine.Object test also skips destroyed Unity objects, which are
                    // not C# null but convert to false, so one dead target does not stop the
                    // others.
                    continue;
                }
                Update(target, _start, _end, t);
            }
        }
        
        protected abstract void Update(TTarget target, TValue start, TValue end, float t);
    }

    // Builder methods typed as the concrete tween, so a chain can be kept in a variable of that type.
    public abstract class BaseTween<TSelf, TTarget, TValue> : BaseTween<TTarget, TValue>
        where TSelf : BaseTween<TSelf, TTarget, TValue>
    {
        /// <summary>
        /// These use new rather than override, so a call made through a BaseTween&lt;TTarget,
        /// TValue&gt; reference gets the base version; the cast fails if TSelf is not the real type
        /// of the instance.
        /// </summary>
        public new TSelf Clone() => (TSelf) base.Clone();
        public new TSelf From(TValue start) => (TSelf) base.From(start);
        public new TSelf To(TValue end) => (TSelf) base.To(end);
        public new TSelf WithTarget(TTarget target) => (TSelf) base.WithTarget(target);
        public new TSelf WithTargets(params TTarget[] targets) => (TSelf) base.WithTargets(targets);
        public new TSelf UsingTimeScale() => (TSelf) base.UsingTimeScale();
        public new TSelf InDuration(float duration) => (TSelf) base.InDuration(duration);
        public new TSelf WithEasing(Easing.EasingMethod easing) => (TSelf) base.WithEasing(easing);
        public new TSelf WithPlayMode(PlayMode playMode) => (TSelf) base.WithPlayMode(playMode);
        public new TSelf WithOnEndListener(Action action) => (TSelf) base.WithOnEndListener(action);
        public new TSelf RemoveOnEndListener() => (TSelf) base.RemoveOnEndListener();
        public new TSelf CapDeltaTime() => (TSelf) base.CapDeltaTime();
        public new TSelf Reverse(bool reverseEasing = false) => (TSelf) base.Reverse(reverseEasing);
    }
}
