/*
 * Shows a white image at full alpha and fades it out, hiding the object when done. Awake builds
 * one reusable tween from alpha 1 to 0 over 0.8 seconds with quadratic ease-out, and Flash
 * restarts it, so overlapping calls restart the fade rather than stacking.
 */
using Beldaria.Utility;
using Beldaria.Tweening.Tweens;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    /// <summary>
    /// Control the fade-out of a white flash.
    /// </summary>
    public class WhiteFlash : MonoBehaviour
    {
        private GraphicAlphaTween _fadeOutTween;
        private Coroutine _activeFlash;

        // --

        private void Awake()
        {
            gameObject.SetActive(false);
            _fadeOutTween = new GraphicAlphaTween()
                .WithTarget(GetComponentInChildren<Image>(true))
                .From(1f)
                .To(0f)
                .InDuration(0.8f)
                .WithEasing(Easing.EaseOutQuad)
                .WithOnEndListener(() =>
                {
                    _activeFlash = null;
                    gameObject.SetActive(false);
                });
        }

        /// <summary>
        /// Run the flash.
        /// </summary>
        public Coroutine Flash()
        {
            if (_activeFlash != null)
            {
                StopCoroutine(_activeFlash);
                _activeFlash = null;
            }

            // Activated before the tween runs, because Unity cannot start a coroutine on an
            // inactive object; the end listener hides it again.
            gameObject.SetActive(true);
            _activeFlash = _fadeOutTween.Run(this);

            return _activeFlash;
        }
    }
}
