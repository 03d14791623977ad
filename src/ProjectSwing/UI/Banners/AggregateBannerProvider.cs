/*
 * Collects up to three banners from an ordered list of primary providers and, only when none of
 * them yields a banner, fills the list from backup providers instead. Every provider's
 * bannerUpdated is forwarded as one bannersUpdated event. The set of backup providers is fixed by
 * the first GetBanners call after construction or ResetBanners, and later calls reuse that set
 * until ResetBanners clears it. ResetBanners also resets each primary provider, but not the
 * backups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldaria.Utility;
using ProjectSwing.Gifts.Backend;
using ProjectSwing.Platforms.Banners;
using ProjectSwing.Shop.Backend;

namespace ProjectSwing.UI.Banners
{
    public class AggregateBannerProvider
    {
        public event Action bannersUpdated;
        /// <summary>
        /// Backups are added only when the number of primary banners is at most this value.
        /// </summary>
        private const int NUM_BANNERS_FOR_BACKUPS = 0;
        private const int MAX_BANNERS = 3;

        /// <summary>
        /// Order sets priority, because earlier providers fill the three slots first. The timer
        /// provider is wrapped so it may show at start, and the opt-in provider is wrapped so it
        /// waits for one reset first.
        /// </summary>
        private readonly IBannerProvider[] _providers =
        {
            new DailyGiftRedeemBannerProvider(),
            new PostponedBannerProvider(new DailyGiftTimerBannerProvider(), true),
            new PostponedBannerProvider(new OptInGiftBannerProvider(), false),
            new MysteryBoxBannerProvider()
        };

        /// <summary>
        /// Consulted in this order when backups are picked; only as many as requested are taken.
        /// </summary>
        private readonly IBannerProvider[] _backupProviders =
        {
            new CloudSyncBannerProvider(),
            new AchievementsBannerProvider()
        };

        /// <summary>
        /// Backup providers picked for the current cycle; cleared by ResetBanners.
        /// </summary>
        private readonly List<IBannerProvider> _usedBackups = new List<IBannerProvider>();
        /// <summary>
        /// Set by the first GetBanners call, so that later calls reuse _usedBackups instead of
        /// picking again.
        /// </summary>
        private bool _gotBackups;

        public AggregateBannerProvider()
        {
            foreach (IBannerProvider provider in _providers)
            {
                // The lambda reads bannersUpdated when it fires, so handlers added after
                // construction are still reached.
                provider.bannerUpdated += () => bannersUpdated.SafeInvoke();
            }
            foreach (IBannerProvider provider in _backupProviders)
            {
                provider.bannerUpdated += () => bannersUpdated.SafeInvoke();
            }
        }

        public Banner[] GetBanners()
        {
            List<Banner> banners = new List<Banner>();
            foreach (IBannerProvider provider in _providers)
            {
                // The check runs before each provider is asked. If the first three providers all
                // return banners, MysteryBoxBannerProvider is never called.
                if (banners.Count >= MAX_BANNERS)
                {
                    break;
                }
                Banner banner = provider.GetBanner();
                if (banner != null)
                {
                    banners.Add(banner);    
                }
            }
            AddBackupBanners(banners);
            return banners.ToArray();
        }

        private void AddBackupBanners(List<Banner> banners)
        {
            // This holds the number of banners already collected, so backups are
            // only added when no primary banner exists; with 0 collected, MAX_BANNERS - 0 = 3
            // backups are requested.
            int collectedBanners = banners.Count;
            if (collectedBanners <= NUM_BANNERS_FOR_BACKUPS)
            {
                banners.AddRange(GetBackupBanners(MAX_BANNERS - collectedBanners));
            }
            _gotBackups = true;
        }

        private IEnumerable<Banner> GetBackupBanners(int amount)
        {
            if (_gotBackups)
            {
                return _usedBackups.Select(b => b.GetBanner()).Where(b => b != null);
            }

            // With amount 3 and two backup providers, both are added and the loop ends before the
            // count reaches 3.
            if (_usedBackups.Count < amount)
            {
                foreach (IBannerProvider provider in _backupProviders)
                {
                    _usedBackups.Add(provider);

                    if (_usedBackups.Count >= amount)
                    {
                        break;
                    }
                }
            }
            // GetBanner is called lazily when the result is enumerated, here by AddRange, and
            // providers that return null are dropped.
            return _usedBackups.Select(b => b.GetBanner()).Where(b => b != null);
        }

        public void ResetBanners()
        {
            foreach (IBannerProvider provider in _providers)
            {
                provider.ResetBanner();
            }
            // Clearing both makes the next GetBanners pick its backups again.
            _gotBackups = false;
            _usedBackups.Clear();
        }
    }
}
