/*
 * Drives the Facebook SDK: it initializes the SDK, starts login with the public_profile and email
 * read permissions, logs out, and turns the SDK's login flag into a loginStatusChanged event. The
 * flag is polled rather than pushed. The constructor therefore starts a coroutine before
 * initialization that samples the flag every half second of real time and fires only when it
 * differs from the last sample.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Beldaria.Logging;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Platforms.Facebook
{
    public class FacebookLoginService
    {

        public event Action<bool> loginStatusChanged;

        public FacebookLoginService()
        {
            CoroutineRunner.Start(NotifyOnStatusChanged());
            AttemptToInitialize();
        }

        private void AttemptToInitialize()
        {
            if (!FB.IsInitialized)
            {
                Log.Info("Initializing Facebook SDK");
                FB.Init(OnInit);
            }
        }

        private void OnInit()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                Log.Info("Facebook SDK initialized succesfully");
            }
            else
            {
                Log.Error("Failed to initialize Facebook SDK, retrying...");
                // A failed initialization retries straight away through AttemptToInitialize, which
                // calls FB.Init again while the SDK is still uninitialized.
                AttemptToInitialize();
            }
        }

        public void Login(Action<bool> finishedCallback)
        {
            Log.Info($"Starting Facebook authentication");
            FB.LogInWithReadPermissions(new List<string>()
            {
                "public_profile",
                "email"
            });
        }

        public void Logout()
        {
            Log.Info("Logging out of Facebook");
            FB.LogOut();
        }

        private IEnumerator NotifyOnStatusChanged()
        {
            // The baseline is sampled when the coroutine starts, so the status present at
            // construction is not reported; only later flips fire the event.
            bool previousStatus = IsLoggedIn();
            while(true)
            {
                bool loggedInNow = IsLoggedIn();
                if (loggedInNow != previousStatus)
                {
                    Log.Info("Facebook Login Status changed: " + loggedInNow);
                    loginStatusChanged.SafeInvoke(loggedInNow);
                    previousStatus = loggedInNow;
                }
                // Waiting in real time keeps polling even when Time.timeScale is zero.
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }
    }
}
