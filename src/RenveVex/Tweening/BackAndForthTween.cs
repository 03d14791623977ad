/*
 * Drives an IBaseTween with its own coroutine instead of the tween's Run. It keeps a progress
 * value that always rises toward 1, plus a flag for the direction. Going forward it feeds
 * easing(0, 1, t) to the tween's Update, and going backward it feeds easing(1, 0, t). Switching
 * direction partway picks a new t whose eased output matches the current one, so the target does
 * not jump. Each run or snap first stops the previous coroutine, so only one writes the progress
 * value at a time.
 */
using Beldaria.Utility;
using Beldaria.Tweening;
using System.Collections;
using UnityEngine;

namespace RenveVex.Tweening
{
    // A tween that has a toggle between going backwards and forwards.
    public class BackAndForthTween
    {
        private readonly IBaseTween _tween;
        /// <summary>
        /// Progress in [0, 1], counted toward 1 in both directions; the direction lives in
        /// _easingWasReversed.
        /// </summary>
        private float _currentT;
        private readonly MonoBehaviour _coroutineRunner;
        private Coroutine _currentCoroutine;
        /// <summary>
        /// When true, the tween's current value is easing(1, 0, _currentT) rather than easing(0, 1,
        /// _currentT).
        /// </summary>
        private bool _easingWasReversed;

        public BackAndForthTween(IBaseTween tween, MonoBehaviour coroutineRunner = null)
        {
            _tween = tween;
            _coroutineRunner = coroutineRunner;
        }

        public bool isTowardsEnd {
            get { return !isTowardsStart; }
        }

        public bool isTowardsStart {
            get
            {
                if (_currentCoroutine == null)
                {
                    // A reversed run counts t from the end, so it is at the start when t is 1.
                    return Mathf.Approximately(_currentT, _easingWasReversed ? 1 : 0);
                }
                // While a run is active, the direction flag alone decides.
                return _easingWasReversed;
            }
        }

        public void Stop()
        {
            StopCurrentCoroutine();
        }

        public void SnapToStart()
        {
            StopCurrentCoroutine();
            // Snaps reset the direction to forward and pass the raw t straight to the tween's
            // Update.
            _currentT = 0;
            _easingWasReversed = false;
            _tween.Update(_currentT);
        }

        public void SnapToEnd()
        {
            StopCurrentCoroutine();
            _currentT = 1;
            _easingWasReversed = false;
            _tween.Update(_currentT);
        }

        public Coroutine RunForward()
        {
            if (isTowardsEnd)
            {
                // Already heading to the end, so no restart; the returned coroutine may be null if
                // none is running.
                return _currentCoroutine;
            }
            // Must run before the flag changes, because GetNewCurrentT reads the old flag and
            // _currentT.
            _currentT = GetNewCurrentT(false);
            _easingWasReversed = false;
            // Stopping before starting keeps two coroutines from both advancing _currentT.
            StopCurrentCoroutine();
            StartCoroutine();
            return _currentCoroutine;
        }

        public Coroutine RunBackwards()
        {
            if (isTowardsStart)
            {
                return _currentCoroutine;
            }
            // After SnapToEnd the eased output is 1, and the t where easing(1, 0, t) is nearest 1
            // is 0, so the backward run starts from the end value.
            _currentT = GetNewCurrentT(true);
            _easingWasReversed = true;
            StopCurrentCoroutine();
            StartCoroutine();
            return _currentCoroutine;
        }

        // Find the closest t to the current value in the target direction.
        private float GetNewCurrentT(bool reverseEasing)
        {
            // The eased output now on screen, worked out under the current direction.
            var currentEasingOutput = _easingWasReversed ? _tween.easing(1, 0, _currentT) : _tween.easing(0, 1, _currentT);
            float closestT = 0;
            float closestTMatchDiff = float.PositiveInfinity;
            // Samples t in 0.01 steps. For linear easing moving forward at t 0.3 (output 0.3), the
            // reversed curve 1 - t is closest at t 0.7. Strict < keeps the smaller t on ties.
            for (float t = 0; t <= 1; t += 0.01f)
            {
                var easingOutput = reverseEasing ? _tween.easing(1, 0, t) : _tween.easing(0, 1, t);
                var diff = Mathf.Abs(easingOutput - currentEasingOutput);
                if (diff < closestTMatchDiff)
                {
                    closestTMatchDiff = diff;
                    closestT = t;
                }
            }

            return closestT;
        }
        #region Coroutine

        private void StartCoroutine()
        {
            if (_coroutineRunner != null)
            {
                // Chooses the runner the same way BaseTween.Run does.
                _currentCoroutine = _coroutineRunner.StartCoroutine(RunCoroutine());
            }
            else
            {
                _currentCoroutine = CoroutineRunner.Start(RunCoroutine());
            }
        }

        private void StopCurrentCoroutine()
        {
            if (_currentCoroutine == null)
            {
                return;
            }
            
            if (_coroutineRunner != null)
            {
                // A coroutine must be stopped on the runner that started it.
                _coroutineRunner.StopCoroutine(_currentCoroutine);
            }
            else
            {
                CoroutineRunner.Stop(_currentCoroutine);
            }
            _currentCoroutine = null;
        }

        private IEnumerator RunCoroutine()
        {
            do
            {
                var deltaTime = _tween.usingTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
                if (_tween.capDeltaTime)
                {
                    // Caps a frame's step at 0.2 / 6, about 0.033 seconds.
                    deltaTime = Mathf.Min(deltaTime, 0.2f / 6f);
                }
                // Turns seconds into a share of the run: a 0.02 s frame with duration 0.5 advances
                // t by 0.04.
                deltaTime /= _tween.duration;
                if (_currentT < 1)
                {
                    _currentT = Mathf.Min(_currentT + deltaTime, 1);
                }
                else
                {
                    // Reached only when a run starts at t 1; it holds t at 1, so one final value
                    // is applied and the loop exits.
                    _currentT = Mathf.Max(_currentT - deltaTime, 1);
                }

                if (_easingWasReversed)
                {
                    // Reversed easing maps progress onto the value, so t 1 lands on the start
                    // value.
                    _tween.Update(_tween.easing(1, 0, _currentT));
                }
                else
                {
                    _tween.Update(_tween.easing(0, 1, _currentT));
                }
                // Waits one frame; the do-while applies at least one update before testing whether
                // t has reached 1.
                yield return null;
            } while (!Mathf.Approximately(_currentT, 1));
        }

        #endregion
    }
}
