/*
 * Draws the daily gift banner in one of three states taken from Setup: an enabled claim button, an
 * internet-required notice, or countdown text with the button hidden.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

using Beldaria.UI;
using Beldaria.Utility;

namespace ProjectSwing.Gifts.UI {
    public class DailyGiftBanner : MonoBehaviour {

        [SerializeField]
		private Text _text;

		[SerializeField]
		private Button _button;

		[SerializeField]
		private GameObject _internetRequired;

		public void Setup(bool giftCooldownOver, TimeSpan timeLeft, bool giftRedeemable, Action onClickListener) {
			var buttonRectTransform = _button.GetComponent<RectTransform>();

			// These reset to defaults on each Setup, because the same instance may be set up again
			// in a different state.
			buttonRectTransform.SetInteractable(false);
			_internetRequired.SetActive(false);
			_button.gameObject.SetActive(true);

			// Clearing listeners first keeps repeated Setup calls from stacking click actions.
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(() => {
				// The button is disabled before the action runs, so a second tap cannot claim
				// again before the banner is replaced.
				buttonRectTransform.SetInteractable(false);
				onClickListener.SafeInvoke();
			});

			if (giftCooldownOver && giftRedeemable) {
				buttonRectTransform.SetInteractable(true);
			}
			else if (giftCooldownOver && !giftRedeemable) {
				_internetRequired.SetActive(true);
			}
			else {
				// Example: 0 h 45 m shows "45 MINUTES", 2 h 5 m shows "02:05", and 0 h 0 m 40 s
				// shows the under-one-minute text.
				if (timeLeft.Hours == 0 && timeLeft.Minutes == 0) {
					_text.text = "FREE LOOT IN < 1 MINUTE";
				}
				else if (timeLeft.Hours == 0) {
					_text.text = string.Format("FREE LOOT IN {0} MINUTES", timeLeft.Minutes);
				}
				else {
					_text.text = string.Format("FREE LOOT IN {0}:{1}", timeLeft.Hours.ToString().PadLeft(2, '0'), timeLeft.Minutes.ToString().PadLeft(2, '0'));
				}
				_button.gameObject.SetActive(false);
			}
		}

		public void BeforeHide() {
			_button.GetComponent<RectTransform>().SetInteractable(false);
		}
    }
}
