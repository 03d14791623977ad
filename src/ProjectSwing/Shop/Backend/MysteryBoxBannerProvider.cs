/*
 * Offers the mystery box banner only while the saved coin count is at least 1000, rebuilding this
 * check on every coin change and raising bannerUpdated only when the banner appears or goes away.
 */
using Beldaria.Utility;
using ProjectSwing.UI.Banners;
using UnityEngine;

namespace ProjectSwing.Shop.Backend
{
	public class MysteryBoxBannerProvider : IBannerProvider
	{
		public event System.Action	bannerUpdated;

		public bool	canAffordBox { get { return D.saveState.coins >= 1000; } }

		private readonly RectTransform	_prefab;
		private Banner					_banner;

		public MysteryBoxBannerProvider()
		{
			_prefab = Resources.Load<RectTransform>("Banners/MysteryBoxBanner");

			D.InvokeWhenInitialized(Subscribe);
		}

		private void	Subscribe()
		{
			D.saveBroadcaster.coinsChanged += UpdateBanner;
			UpdateBanner();
		}

		private void	UpdateBanner()
		{
			// Checking _banner means repeated coin changes on the same side of 1000 raise no
			// further updates.
			if (this.canAffordBox && _banner == null)
			{
				_banner = new Banner(
					prefab: _prefab,
					setup: _ => { });

				bannerUpdated.SafeInvoke();
			}
			else if (!this.canAffordBox && _banner != null)
			{
				_banner = null;
				bannerUpdated.SafeInvoke();
			}
		}

		public Banner	GetBanner()
		{
			return _banner;
		}

		public void		ResetBanner()
		{}
	}
}
