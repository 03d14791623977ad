/*
 * Counterpart to the redeem provider: it holds a countdown banner only while the daily gift
 * cooldown is running, and that banner has no click action. The constructor runs the handler once,
 * so the initial state is set without waiting for an event.
 */
using ProjectSwing.UI.Banners;
using UnityEngine;
using System;
using UnityEngine.UI;
using ProjectSwing.Gifts.UI;
using Beldaria.Utility;

namespace ProjectSwing.Gifts.Backend {
	public class DailyGiftTimerBannerProvider : IBannerProvider {

		private Banner _banner;

		private readonly RectTransform _bannerPrefab;

		public event Action bannerUpdated;

		public DailyGiftTimerBannerProvider() {
			_bannerPrefab = Resources.Load<RectTransform>("Banners/DailyGiftBanner");
			D.dailyGiftGiver.giftCooldownOverChanged += OnGiftCooldownOverChanged;
			OnGiftCooldownOverChanged();
		}

		private void OnGiftCooldownOverChanged() {
			// A banner is created only when none exists and the cooldown is still running; it is
			// cleared once the cooldown ends.
			if (_banner == null && !D.dailyGiftGiver.GiftCooldownOver()) {
				_banner = new Banner(_bannerPrefab, 
					(RectTransform instance) => {
						// The null click action is passed through unused, since DailyGiftBanner
						// hides the button whenever the cooldown is not over.
						instance.GetComponent<DailyGiftBanner>().Setup(
							D.dailyGiftGiver.GiftCooldownOver(), D.dailyGiftGiver.GetTimeLeft(), D.dailyGiftGiver.GiftRedeemable(), 
							null
						);
					}, 
					(RectTransform instance) => {
						instance.GetComponent<DailyGiftBanner>().BeforeHide();
					});
			}
			else if (_banner != null && D.dailyGiftGiver.GiftCooldownOver()) {
				_banner = null;
				bannerUpdated.SafeInvoke();
			}
		}

		public Banner GetBanner() {
			return _banner;
		}

		public void ResetBanner() {
		}

	}
}
