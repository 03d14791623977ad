/*
 * Builds a Firebase credential from the current Facebook access token and forwards the Facebook
 * login events. It returns null when there is no token or the token has expired. In the expired
 * case it starts a single token refresh at a time, so that a later call can succeed.
 */
using System;
using Facebook.Unity;
using Firebase.Auth;
using Beldaria.Logging;
using Beldaria.Utility;

namespace ProjectSwing.Platforms.Firebase
{
    public class FacebookCredentialProvider : ICredentialProvider
    {
        private bool _isRefreshingToken = false;
        public event Action<bool> loginStatusChanged;

        public FacebookCredentialProvider()
        {
            D.facebookLoginService.loginStatusChanged += (l) => loginStatusChanged.SafeInvoke(l);
        }

        public Credential GetCredential()
        {
            if (AccessToken.CurrentAccessToken == null)
            {
                return null;
            }

            string token = AccessToken.CurrentAccessToken.TokenString;

            // Compares local DateTime.Now with the token's expiration time; at or past expiry the
            // refresh branch is taken.
            if (DateTime.Now < AccessToken.CurrentAccessToken.ExpirationTime)
            {
                Log.Info("Attempting to get Facebook Credential for current Access Token");
                return FacebookAuthProvider.GetCredential(token);
            }
            else
            {
                if (!_isRefreshingToken)
                {
                    Log.Info("Token expired, attempting to refresh");
                    _isRefreshingToken = true;
                    FB.Mobile.RefreshCurrentAccessToken((_) =>
                    {
                        // The flag is cleared whatever the refresh result, so the next call that
                        // still sees an expired token may start another refresh.
                        _isRefreshingToken = false;
                    });
                }
            }

            return null;
        }

        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }
    }
}
