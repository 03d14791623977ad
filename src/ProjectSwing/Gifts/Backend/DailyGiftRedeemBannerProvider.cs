/*
 * Supplies the claimable daily gift banner while the cooldown is over and drops it while the
 * cooldown runs, raising bannerUpdated on each change. It listens to both DailyGiftGiver events.
 * The banner's button calls GiveGift, which restarts the cooldown, and the raised
 * giftCooldownOverChanged then removes the banner through SetupBanner.
 */
using System;
using UnityEngine;

using Beldaria.Utility;
using ProjectSwing.UI.Banners;
using ProjectSwing.Gifts.UI;

namespace ProjectSwing.Gifts.Backend {
	public class DailyGiftRedeemBannerProvider : IBannerProvider {

		private readonly RectTransform _bannerPrefab;

		private Banner _banner;

		public event Action bannerUpdated;

		public DailyGiftRedeemBannerProvider() {
			_bannerPrefab = Resources.Load<RectTransform>("Banners/DailyGiftBanner");
			D.dailyGiftGiver.giftCooldownOverChanged += OnGiftCooldownOverChanged;
			D.dailyGiftGiver.giftBecameRedeemable += OnGiftBecameReedemable;
			SetupBanner();
		}

		/// <summary>
		/// Builds a new banner even if one exists, so a banner already shown as internet-required
		/// is replaced with one whose redeemable flag is now true.
		/// </summary>
		private void OnGiftBecameReedemable() {
			if (D.dailyGiftGiver.GiftCooldownOver()) {
				CreateBanner();
				bannerUpdated.SafeInvoke();
			}
		}

		private void OnGiftCooldownOverChanged() {
			SetupBanner();
		}

		public Banner GetBanner() {
			return _banner;
		}

		private void SetupBanner() {
			// The branches mirror each other, and when the banner presence already matches the
			// cooldown state nothing is raised.
			if (_banner != null && !D.dailyGiftGiver.GiftCooldownOver()) {
				_banner = null;
				bannerUpdated.SafeInvoke();
			}
			else if (_banner == null && D.dailyGiftGiver.GiftCooldownOver()) {
				CreateBanner();
				bannerUpdated.SafeInvoke();
			}
		}

		private void CreateBanner() {
			_banner = new Banner(_bannerPrefab, 
				(RectTransform instance) => {
					// The values are read when the instance is set up, not when the Banner is
					// constructed, so they reflect the state at display time.
					instance.GetComponent<DailyGiftBanner>().Setup(
						D.dailyGiftGiver.GiftCooldownOver(), D.dailyGiftGiver.GetTimeLeft(), D.dailyGiftGiver.GiftRedeemable(), 
						() => {
							D.dailyGiftGiver.GiveGift();
						}
					);
				}, 
				(RectTransform instance) => {
					instance.GetComponent<DailyGiftBanner>().BeforeHide();
				});
		}

		public void ResetBanner() {
		}
	}
}
