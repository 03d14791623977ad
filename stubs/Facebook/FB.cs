// Stand-in for the Facebook SDK (Facebook.Unity): init, login with read permissions, logout and the access token with its expiry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class LoginResult : ILoginResult, IAccessTokenRefreshResult
    {
        internal LoginResult(AccessToken token, string error, bool cancelled)
        {
            AccessToken = token;
            Error = error;
            Cancelled = cancelled;
        }

        public AccessToken AccessToken { get; }
        public string Error { get; }
        public bool Cancelled { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            Permissions = permissions.ToList();
            TokenString = userId + "|" + Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            ExpirationTime = DateTime.Now + FB.StandInTokenLifetime;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; }
        public string TokenString { get; }
        public DateTime ExpirationTime { get; set; }
        public IEnumerable<string> Permissions { get; }
    }

    public static class FB
    {
        // Settings of the stand-in: whether the user accepts the login dialog, and how long a new token lasts.
        public static bool StandInAcceptsLogin = true;
        public static TimeSpan StandInTokenLifetime = TimeSpan.FromDays(60);

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            EngineHost.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var granted = (permissions ?? new string[0]).ToList();
            EngineHost.Post(() =>
            {
                if (StandInAcceptsLogin)
                {
                    AccessToken.CurrentAccessToken = new AccessToken(UserId(), granted);
                }
                callback?.Invoke(new LoginResult(AccessToken.CurrentAccessToken, null, !StandInAcceptsLogin));
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // The Facebook user of this device: made once and kept in a file, so every login is the same user.
        private static string UserId()
        {
            string file = Path.Combine(Application.persistentDataPath, "facebook-user.txt");
            if (File.Exists(file))
            {
                return File.ReadAllText(file).Trim();
            }
            string id = (RandomNumberGenerator.GetInt32(100000000, 999999999) * 1000000L + RandomNumberGenerator.GetInt32(1000000)).ToString();
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, id);
            return id;
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                EngineHost.Post(() =>
                {
                    var old = AccessToken.CurrentAccessToken;
                    if (old != null)
                    {
                        AccessToken.CurrentAccessToken = new AccessToken(old.UserId, old.Permissions);
                    }
                    callback?.Invoke(new LoginResult(AccessToken.CurrentAccessToken, old == null ? "Not logged in." : null, false));
                });
            }
        }
    }
}
