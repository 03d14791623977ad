/*
 * Wraps Google Play Games sign-in. The constructor configures the platform to request an ID token
 * and email, activates it, and tries a silent sign-in when the stored flag says the user was
 * signed in before. It then starts a polling coroutine that checks authentication every half
 * second of real time and raises loginStatusChanged only when the value flips. Because of that
 * polling, listeners also hear about changes that happen outside Login and Logout. Login and
 * Logout keep LocalSettings.loggedInToGPGS in step, and that flag decides whether the next launch
 * attempts the silent sign-in.
 */
using System;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Beldaria.Logging;
using Beldaria.Utility;
using ProjectSwing.Settings;
using UnityEngine;

namespace ProjectSwing.Platforms.Google
{
    /// <summary>
    /// Encapsulates Google Play login logic.
    /// </summary>
    public class GoogleLoginService
    {
        /// <summary>
        /// Raised with the new authentication state by the polling coroutine, not directly by Login
        /// or Logout.
        /// </summary>
        public event Action<bool> loginStatusChanged;

        public GoogleLoginService()
        {
            Log.Info("Configuring PlayGames platform");
            var config = new PlayGamesClientConfiguration.Builder()
                .RequestIdToken()
                .RequestEmail()
                .Build();
            // The configuration must be registered before Activate so the activated platform uses
            // it.
            PlayGamesPlatform.InitializeInstance(config);


            PlayGamesPlatform.DebugLogEnabled = false;
            PlayGamesPlatform.Activate();
            // The true argument makes this a silent attempt with an empty callback; its outcome
            // reaches listeners only through the polling coroutine.
            if (LocalSettings.loggedInToGPGS)
            {
                ((PlayGamesLocalUser) PlayGamesPlatform.Instance.localUser).Authenticate(_ => { }, true);
            }

            Log.Info("PlayGames Platform activated.");

            CoroutineRunner.Start(NotifyOnStatusChanged());
        }

        public IEnumerator NotifyOnStatusChanged()
        {
            // The baseline is sampled before the loop, so a user who is already signed in at start
            // raises no event.
            var previousStatus = IsLoggedIn();
            while (true)
            {
                var loggedInNow = IsLoggedIn();
                if (loggedInNow != previousStatus)
                {
                    Log.Info("Google Login Status changed: " + loggedInNow);
                    loginStatusChanged.SafeInvoke(loggedInNow);
                    previousStatus = loggedInNow;
                }

                // A realtime wait keeps the polling pace even when Time.timeScale is changed or is
                // zero.
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        public void Login(Action<bool> finishedCallback)
        {
            Log.Info("Starting OAuth authentication");
            PlayGamesPlatform.Instance.localUser.Authenticate(success =>
            {
                Log.Info("OAuth authentication success status: " + success);
                LocalSettings.loggedInToGPGS = true;
                finishedCallback.SafeInvoke(success);
            });
        }

        public void Logout()
        {
            Log.Info("Signing out of PlayGamesPlatform");
            LocalSettings.loggedInToGPGS = false;
            PlayGamesPlatform.Instance.SignOut();
        }

        public bool IsLoggedIn()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }

        public string GetUsername()
        {
            return PlayGamesPlatform.Instance.GetUserDisplayName();
        }

        public string GetID()
        {
            return PlayGamesPlatform.Instance.GetUserId();
        }
    }
}
