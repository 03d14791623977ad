/*
 * A button shown after a gift opens that plays an opt-in ad. When the ad finishes, it adds one
 * more gift of the same type and raises adFinished. Setup shows the button and fades it in only
 * when an ad is ready.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;

using ProjectSwing.Ads;
using ProjectSwing.Gifts.Backend;

namespace ProjectSwing.Gifts.UI {
    public class DoubleGiftButton : MonoBehaviour {

        [SerializeField]
		private Button _button;

		public event Action adFinished;

		private GiftType _giftType;

		private GraphicAlphaTween _fadeInTween;

		private void Awake() {
			_button.onClick.AddListener(OnClick);
			_fadeInTween = new GraphicAlphaTween()
					.WithTargets(GetComponentsInChildren<Graphic>())
					.From(0f)
					.To(1f)
					.InDuration(GiftWindow.BUTTON_FADE_DURATION)
					.WithEasing(GiftWindow.BUTTON_FADE_EASING);
		}

		private void OnClick() {
			// The ad readiness is checked again on click, since it can change after Setup.
			if (!D.ads.IsReady(AdType.OptIn)) return;
			D.ads.Show(AdType.OptIn, (result) => {
				if (result == UnityEngine.Advertisements.ShowResult.Finished) {
					GameEvents.SaveHelper.AddGifts(_giftType, 1);
					adFinished.SafeInvoke();
				}
			});
		}

		public void Setup(GiftType giftType) {
			// With no ad ready, the object is left in whatever active state it had, and _giftType
			// is not updated.
			if (!D.ads.IsReady(AdType.OptIn)) return;
			gameObject.SetActive(true);
			_fadeInTween.Run(this);
			_giftType = giftType;
		}
	}
}
