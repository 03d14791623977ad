/*
 * Shows the rewarded coin amount and plays a scale pulse on it; RunAnimation returns the Coroutine
 * so a caller can wait for the pulse to end.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

using Beldaria.Tweening;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;

namespace ProjectSwing.Gifts.UI {
    public class GiftRewardText : MonoBehaviour {

        private Text _text;

		private LocalScaleTween _scaleTween;

        private void Awake() {
			_text = GetComponentInChildren<Text>();
			// From and To are fixed from the scale at Awake, so repeated runs stay at 0.8x to 1.4x
			// of that scale.
			_scaleTween = new LocalScaleTween()
					.WithTarget(transform)
					.From(transform.localScale * 0.8f)
					.To(transform.localScale * 1.4f)
					.WithPlayMode(Beldaria.PlayMode.PingPongOnce)
					.WithEasing(Easing.EaseOutExpo)
					.InDuration(0.4f);
		}

		public Coroutine RunAnimation(int rewardedAmount) {
			gameObject.SetActive(true);
			_text.text = rewardedAmount.ToString();
			return StartCoroutine(RunAnimationCoroutine());
		}

		private IEnumerator RunAnimationCoroutine() {
			yield return _scaleTween.Run(this);
		}
    }
}
