/*
 * Keeps a Facebook login banner present while the player is logged out with a reachable network,
 * and clears it when login succeeds. The constructor hooks loginStatusChanged and replays the
 * current status once, so a logged-out start creates the banner at once. Every creation or
 * clearing raises bannerUpdated so listeners can refresh.
 */
using Beldaria.Utility;
using ProjectSwing.UI.Banners;
using UnityEngine;

namespace ProjectSwing.Platforms.Banners
{
    public class CloudSyncBannerProvider : IBannerProvider
    {
        private Banner _banner;
        private readonly RectTransform _prefab;

        public event System.Action bannerUpdated;

        public CloudSyncBannerProvider()
        {
            _prefab = Resources.Load<RectTransform>("Banners/CloudSyncBanner");
            D.facebookLoginService.loginStatusChanged += OnLoginStatusChanged;
            OnLoginStatusChanged(D.facebookLoginService.IsLoggedIn());
        }

        private void OnLoginStatusChanged(bool loggedIn)
        {
            // Reachability is checked only inside this handler, so a device that is offline at
            // start shows no banner until the Facebook login status next changes.
            if (_banner == null && !loggedIn && Application.internetReachability != NetworkReachability.NotReachable)
            {
                CreateBanner();
                bannerUpdated.SafeInvoke();
            }
            else if (_banner != null && loggedIn)
            {
                _banner = null;
                bannerUpdated.SafeInvoke();
            }
        }

        private void CreateBanner()
        {
            _banner = new Banner(_prefab,
                instance => instance.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() => D.facebookLoginService.Login(null)), null);
        }

        public Banner GetBanner()
        {
            return _banner;
        }

        public void ResetBanner()
        {
        }
    }
}
