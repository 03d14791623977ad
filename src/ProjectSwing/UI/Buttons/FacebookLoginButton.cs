/*
 * A button that logs the player into or out of Facebook and shows the login or logout label to
 * match. DelayedAwake subscribes to the service's status changes and applies the current status at
 * once, and the handler is removed on destruction.
 */
using ProjectSwing.Initialization;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI.Buttons
{
    public class FacebookLoginButton : DependentMonoBehaviour
    {
        [SerializeField] private GameObject _loginText;
        [SerializeField] private GameObject _logoutText;

        private Button _button;

        protected override void DelayedAwake()
        {
            _button = GetComponentInChildren<Button>();
            _button.onClick.AddListener(OnClick);
            D.facebookLoginService.loginStatusChanged += OnLoginStatusChanged;
            // Applied immediately, because the event fires only on later changes.
            OnLoginStatusChanged(D.facebookLoginService.IsLoggedIn());
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.facebookLoginService.loginStatusChanged -= OnLoginStatusChanged;
        }

        private void OnLoginStatusChanged(bool loggedIn)
        {
            _loginText.gameObject.SetActive(!loggedIn);
            _logoutText.gameObject.SetActive(loggedIn);
        }
        
        private void OnClick()
        {
            if (D.facebookLoginService.IsLoggedIn())
            {
                D.facebookLoginService.Logout();
            }
            else
            {
                // Asks to be notified on the next cloud save, then logs in with a null callback,
                // so the labels change only through loginStatusChanged.
                D.saveNotifier.NotifyOnNextCloudSave();
                D.facebookLoginService.Login(null);
            }
        }
    }
}
