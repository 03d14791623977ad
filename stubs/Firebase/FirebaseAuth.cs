// Stand-in for Firebase.Auth: signs in with a provider credential and gives a stable user id derived from it.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class Credential
    {
        internal Credential(string provider, string token)
        {
            Provider = provider;
            this.token = token;
        }

        internal readonly string token;
        public string Provider { get; }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken)
        {
            return new Credential("facebook.com", accessToken);
        }
    }

    public static class GoogleAuthProvider
    {
        public static Credential GetCredential(string idToken, string accessToken)
        {
            return new Credential("google.com", idToken ?? accessToken);
        }
    }

    public class FirebaseUser
    {
        internal FirebaseUser(string userId, string displayName)
        {
            UserId = userId;
            DisplayName = displayName;
        }

        public string UserId { get; }
        public string DisplayName { get; }
    }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public FirebaseUser CurrentUser { get; private set; }

        public event EventHandler StateChanged;

        // The account is the token's part before '|' (the Facebook stand-in puts its user id there), else the whole token.
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            // Any non-empty token is accepted without contacting the provider. Firebase Auth has
            // the token verified and fails on an invalid or expired one.
            if (credential == null || string.IsNullOrEmpty(credential.token))
            {
                return Task.FromException<FirebaseUser>(new ArgumentException("The credential is empty."));
            }
            string account = credential.token.Split('|')[0];
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.Provider + ":" + account));
            string userId = Convert.ToHexString(hash).ToLowerInvariant().Substring(0, 28);
            CurrentUser = new FirebaseUser(userId, credential.Provider + " user " + userId.Substring(0, 6));
            StateChanged?.Invoke(this, EventArgs.Empty);
            return Task.FromResult(CurrentUser);
        }
    }
}
