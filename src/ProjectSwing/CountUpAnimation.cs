/*
 * Shows a UI Text counting up from 0 to a target number, run as a coroutine.
 */
using System.Collections;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing
{
    public class CountUpAnimation : MonoBehaviour
    {
        private Text _text;

        private void Awake()
        {
            _text = GetComponent<Text>();
            _text.text = 0.ToString();
        }

        /// <summary>
        /// Resets the text to 0, then interpolates from 0 to number over duration with
        /// ease-out-quad. Each step writes the value truncated to an int, so 4.9 shows as 4.
        /// Yielding the inner Interpolate makes the caller wait until it ends.
        /// </summary>
        public IEnumerator CountTo(int number, float duration)
        {
            _text.text = 0.ToString();

            var interpolator = new Interpolator(f =>
                                                {
                                                    _text.text = ((int) f).ToString();
                                                }) {capDeltaTime = true, duration = duration};
            interpolator.easingMethod = EasingMethods.EaseOutQuad;
            interpolator.start = 0;
            interpolator.end = number;
            yield return interpolator.Interpolate();
        }
    }
}
