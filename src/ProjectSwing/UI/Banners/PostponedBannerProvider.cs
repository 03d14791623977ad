/*
 * Wraps another banner provider and withholds its banner until enough ResetBanner calls have
 * passed. After it returns a banner, it passes the inner banner through until the next reset and
 * then waits again. Update events from the inner provider are relayed unchanged.
 */
using System;
using Beldaria.Utility;

namespace ProjectSwing.UI.Banners
{
    public class PostponedBannerProvider : IBannerProvider
    {
        private readonly IBannerProvider _provider;
        private int _resetsLeft;
        private bool _showed;

        public event Action bannerUpdated;

        public PostponedBannerProvider(IBannerProvider provider, bool showAtStart)
        {
            if (!showAtStart)
            {
                _resetsLeft = 1;
            }
            _provider = provider;
            _provider.bannerUpdated += () => bannerUpdated.SafeInvoke();
        }

        public Banner GetBanner()
        {
            Banner banner = _provider.GetBanner();

            if (_showed)
            {
                return banner;                
            }
            
            if (banner != null && _resetsLeft <= 0)
            {
                _showed = true;
                // The integer Range excludes its upper bound, so this is always 2. The banner is
                // then hidden for one reset cycle and eligible again on the next.
                _resetsLeft = UnityEngine.Random.Range(2, 3);
                return banner;
            }
            
            return null;

        }

        public void ResetBanner()
        {
            _resetsLeft--;
            _showed = false;
            _provider.ResetBanner();
        }
    }
}
