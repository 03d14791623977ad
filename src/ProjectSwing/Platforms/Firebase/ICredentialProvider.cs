/*
 * Contract for supplying a Firebase credential and reporting changes in login state.
 */
using System;
using Firebase.Auth;

namespace ProjectSwing.Platforms.Firebase
{
    public interface ICredentialProvider
    {
        Credential GetCredential();
        event Action<bool> loginStatusChanged;
        bool IsLoggedIn();
    }
}
