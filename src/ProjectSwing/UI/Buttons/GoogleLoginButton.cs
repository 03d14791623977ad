/*
 * A button that logs the player into or out of Google and switches between its login and logout
 * labels. DelayedAwake hooks the service's login status event and applies the current status
 * straight away; the hook is removed on destruction.
 */
using ProjectSwing.Initialization;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI.Buttons
{
    public class GoogleLoginButton : DependentMonoBehaviour
    {
        [SerializeField] private GameObject _loginText;
        [SerializeField] private GameObject _logoutText;

        private Button _button;

        protected override void DelayedAwake()
        {
            _button = GetComponentInChildren<Button>();
            _button.onClick.AddListener(OnClick);
            D.googleLoginService.loginStatusChanged += OnLoginStatusChanged;
            OnLoginStatusChanged(D.googleLoginService.IsLoggedIn());
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.googleLoginService.loginStatusChanged -= OnLoginStatusChanged;
        }

        private void OnLoginStatusChanged(bool loggedIn)
        {
            _loginText.SetActive(!loggedIn);
            _logoutText.SetActive(loggedIn);
        }

        private void OnClick()
        {
            if (D.googleLoginService.IsLoggedIn())
            {
                D.googleLoginService.Logout();
            }
            else
            {
                // Login gets a null callback, so the labels update only through
                // loginStatusChanged.
                D.googleLoginService.Login(null);
            }
        }
    }
}
