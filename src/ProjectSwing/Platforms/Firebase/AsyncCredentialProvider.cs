/*
 * Gives callback-style access to a credential provider that may not have a credential yet. It
 * forwards the inner provider's login events and login check. When no credential is available, it
 * polls the provider on a coroutine until one appears and then calls back.
 */
using System;
using System.Collections;
using Firebase.Auth;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Platforms.Firebase
{
    public class AsyncCredentialProvider
    {
        public event Action<bool> loginStatusChanged;
        private readonly ICredentialProvider _credentialProvider;
        public AsyncCredentialProvider(ICredentialProvider credentialProvider)
        {
            _credentialProvider = credentialProvider;
            _credentialProvider.loginStatusChanged += (l) => loginStatusChanged.SafeInvoke(l);
        }

        public void GetCredential(Action<Credential> callback)
        {
            Credential credential = _credentialProvider.GetCredential();

            if (credential == null)
            {
                CoroutineRunner.Start(WaitForToken(callback));
            }
            else
            {
                callback.SafeInvoke(credential);
            }
        }

        private IEnumerator WaitForToken(Action<Credential> callback)
        {
            Credential credential;
            // Polls every 0.05 seconds of scaled game time until the provider returns a
            // credential, then invokes the callback once with that first non-null credential.
            while (ReferenceEquals(credential = _credentialProvider.GetCredential(), null))
            {
                yield return new WaitForSeconds(0.05f);
            }

            callback.SafeInvoke(credential);
        }

        public bool IsLoggedIn()
        {
            return _credentialProvider.IsLoggedIn();
        }
    }
}
