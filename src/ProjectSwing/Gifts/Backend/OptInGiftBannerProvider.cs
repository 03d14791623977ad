/*
 * Offers a banner that plays an opt-in ad and grants one OptIn gift when the ad is watched to the
 * end. A banner exists only once the configured interval since the last opt-in gift has passed and
 * an ad is ready. It is created lazily in GetBanner and cleared after a finished ad or by
 * ResetBanner.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

using Beldaria.Utility;
using ProjectSwing.Ads;
using ProjectSwing.UI.Banners;
using ProjectSwing.Settings;
using ProjectSwing.Gifts.UI;
using ProjectSwing.GameEvents;

namespace ProjectSwing.Gifts.Backend {
	public class OptInGiftBannerProvider : IBannerProvider {

		private readonly RectTransform _prefab;

		private Banner _banner;

		public event Action bannerUpdated;

		public OptInGiftBannerProvider() {
			_prefab = Resources.Load<RectTransform>("Banners/OptInGiftBanner");
		}

		public Banner GetBanner() {
			// Readiness is checked only when a banner is requested; an existing banner is returned
			// without a recheck, so the click handler checks again.
			if (GiftReady() && _banner == null) {
				_banner = new Banner(_prefab, SetupBanner, null);
			}
			return _banner;
		}

		private void SetupBanner(RectTransform instance) {
			instance.GetComponent<OptInGiftBanner>().Setup(OnOptInButtonClicked);
		}

		public void ResetBanner() {
			_banner = null;
		}

		private void OnOptInButtonClicked() {
			if (!GiftReady()) {
				Beldaria.Logging.Log.Error("Trying to show OptInGiftAd that isn't ready");
				return;
			}
			D.ads.Show(AdType.OptIn, OnAdResult);
		}

		private bool GiftReady() {
			// Example: with secondsBetweenOptInGifts at 600 and the last gift taken at 10:00 local
			// time, the gift is offered again after 10:10, provided an ad is ready.
			return (DateTime.Now - LocalSettings.lastOptInGiftTime).TotalSeconds > D.gameSettings.secondsBetweenOptInGifts
						&& D.ads.IsReady(AdType.OptIn);
		}

		private void OnAdResult(ShowResult result) {
			// Skipped or failed results grant nothing and keep the banner.
			if (result == ShowResult.Finished) {
				// The local timestamp is stored first, so the next interval starts from this
				// grant.
				LocalSettings.lastOptInGiftTime = DateTime.Now;
				SaveHelper.AddGifts(GiftType.OptIn, 1);
				D.gameEvents.InvokeOpenedGiftWindow(GiftType.OptIn);
				_banner = null;
				bannerUpdated.SafeInvoke();
			}
		}
	}
}
