/*
 * Shows an integer in a child Text and/or TextMesh, either set at once or counted toward a target.
 * The first SetValue or CountTo finds the text components and builds one Interpolator with
 * EaseOutExpo easing and capped delta time. Each interpolation step rounds the value and feeds it
 * back through SetValue. SetValue runs the stored count action whenever the new number is above
 * the shown one. CountTo stops any running count and starts from the number currently shown.
 */
using System;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    public class CountingText : MonoBehaviour
    {
        private Coroutine _currentCounting;
        private int _currentValue;
        private Interpolator _interpolator;
        private Text _text;
        private TextMesh _textMesh;
        private Action _countAction;
        private bool _didInit;

        public void SetValue(int value)
        {
            Initialize();
            
            // Fires once per rising step, not once per unit: a frame that jumps the rounded value
            // from 2 to 5 calls the action once.
            if (value > _currentValue)
            {
                _countAction.SafeInvoke();
            }
            
            _currentValue = value;

            if (_text != null)
            {
                _text.text = _currentValue.ToString();
            }

            if (_textMesh != null)
            {
                _textMesh.text = _currentValue.ToString();
            }
        }

        private void Initialize()
        {
            if (_didInit)
            {
                return;
            }
            
            _text = GetComponentInChildren<Text>();
            _textMesh = GetComponentInChildren<TextMesh>();

            _interpolator = new Interpolator(v => SetValue(Mathf.RoundToInt(v)))
            {
                capDeltaTime = true,
                easingMethod = EasingMethods.EaseOutExpo,
                // The count action belongs to its count, so a later SetValue does not fire it.
                finishedAction = () => { _currentCounting = null; _countAction = null; }
            };

            _didInit = true;
        }

        /// <summary>
        /// _currentValue is set without refreshing the text, so the display jumps to start on the
        /// first interpolation step.
        /// </summary>
        public Coroutine CountBetween(int start, int end, float duration, Action countAction = null)
        {
            _countAction = countAction;
            _currentValue = start;
            return CountTo(end, duration, countAction);
        }

        public Coroutine CountTo(int target, float duration, Action countAction = null)
        {
            Initialize();
            
            _countAction = countAction;

            _interpolator.start = _currentValue;
            _interpolator.end = target;
            _interpolator.duration = duration;

            // A stopped count never reaches finishedAction, so its action stays replaced by the
            // one stored above.
            if (_currentCounting != null)
            {
                StopCoroutine(_currentCounting);
                _currentCounting = null;
            }

            _currentCounting = StartCoroutine(_interpolator.Interpolate());

            return _currentCounting;
        }
    }
}
