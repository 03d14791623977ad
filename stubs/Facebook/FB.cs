// Stand-in for the Facebook SDK (Facebook.Unity): init, login with read permissions, logout and the access token with its expiry, the login kept in a file until logout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAccessTokenRefreshResult : IResult
    {
    }

    internal class LoginResult : ILoginResult, IAccessTokenRefreshResult
    {
    }

    public class AccessToken
    {
        internal AccessToken(string userId)
            : this(userId, userId + "|" + Convert.ToHexString(RandomNumberGenerator.GetBytes(24)), DateTime.Now + TimeSpan.FromDays(60))
        {
        }

        internal AccessToken(string userId, string tokenString, DateTime expirationTime)
        {
            UserId = userId;
            TokenString = tokenString;
            ExpirationTime = expirationTime;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; }
        public string TokenString { get; }
        public DateTime ExpirationTime { get; set; }
    }

    public static class FB
    {
        // Setting of the stand-in: whether the user accepts the login dialog.
        public static bool StandInAcceptsLogin = true;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete)
        {
            EngineHost.Post(() =>
            {
                IsInitialized = true;
                if (File.Exists(LoginFile))
                {
                    var kept = File.ReadAllLines(LoginFile);
                    AccessToken.CurrentAccessToken = new AccessToken(kept[0], kept[1], DateTime.FromBinary(long.Parse(kept[2])));
                }
                onInitComplete?.Invoke();
            });
        }

        /// <summary>
        /// ActivateApp does nothing in this stub, unlike the Facebook SDK, where it logs an app
        /// activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// The permissions are ignored and no dialog is shown. The result here carries no token,
        /// error or cancelled flag, whereas the SDK's login result reports them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            EngineHost.Post(() =>
            {
                if (StandInAcceptsLogin)
                {
                    KeepLogin(new AccessToken(UserId()));
                }
                callback?.Invoke(new LoginResult());
            });
        }

        public static void LogOut()
        {
            KeepLogin(null);
        }

        // The login is kept in a file until LogOut, as the SDK keeps it, and comes back at Init.
        private static string LoginFile => Path.Combine(Application.persistentDataPath, "facebook-login.txt");

        private static void KeepLogin(AccessToken token)
        {
            AccessToken.CurrentAccessToken = token;
            if (token == null)
            {
                if (File.Exists(LoginFile)) File.Delete(LoginFile);
                return;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(LoginFile, new[] { token.UserId, token.TokenString, token.ExpirationTime.ToBinary().ToString() });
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
                        KeepLogin(new AccessToken(old.UserId));
                    }
                    callback?.Invoke(new LoginResult());
                });
            }
        }
    }
}
