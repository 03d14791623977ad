/*
 * Supplies a Firebase Google credential from the Play Games ID token and forwards the Google login
 * events and status; it returns null while the token is empty.
 */
using System;
using Firebase.Auth;
using GooglePlayGames;
using Beldaria.Utility;

namespace ProjectSwing.Platforms.Firebase
{
    public class GoogleCredentialProvider : ICredentialProvider
    {
        public GoogleCredentialProvider()
        {
            D.googleLoginService.loginStatusChanged += (b) => loginStatusChanged.SafeInvoke(b);
        }

        public event Action<bool> loginStatusChanged;

        public bool IsLoggedIn()
        {
            return D.googleLoginService.IsLoggedIn();
        }

        public Credential GetCredential()
        {
            string token = PlayGamesPlatform.Instance.GetIdToken();
            // The access-token argument is null, so only the ID token is used.
            return string.IsNullOrEmpty(token) ? null : GoogleAuthProvider.GetCredential(token, null);
        }
    }
}
