/*
 * Shows a banner asking the player to sign in with Google while they are signed out and the
 * network is reachable, and drops the banner once they sign in. The constructor subscribes to
 * login changes and then runs the handler with the current status, so the banner starts in the
 * right state. Each creation or clearing raises bannerUpdated.
 */
using Beldaria.Utility;
using ProjectSwing.UI.Banners;
using UnityEngine;

namespace ProjectSwing.Platforms.Banners
{
    public class AchievementsBannerProvider : IBannerProvider
    {
        private Banner _banner;
        private readonly RectTransform _prefab;

        public event System.Action bannerUpdated;

        public AchievementsBannerProvider()
        {
            _prefab = Resources.Load<RectTransform>("Banners/AchievementsBanner");
            D.googleLoginService.loginStatusChanged += OnLoginStatusChanged;
            OnLoginStatusChanged(D.googleLoginService.IsLoggedIn());
        }

        private void OnLoginStatusChanged(bool loggedIn)
        {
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
            // The second argument receives the banner instance and wires the first Button found in
            // its children to start a Google login with a null callback.
            _banner = new Banner(_prefab,
                instance => instance.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() => D.googleLoginService.Login(null)), null);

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
