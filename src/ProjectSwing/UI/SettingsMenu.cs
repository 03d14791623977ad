/*
 * Fades the settings panel in and out over 0.2 seconds on the opened and closed settings events.
 * Each exit button raises the closed event. The back button does too, but only while this object
 * is itself active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    public class SettingsMenu : UIModule
    {
        [SerializeField] private Button[] _exitButtons;

        private Transitions.CanvasFadeTransition _transition;

        protected override void OnInitModule()
        {
            _transition = new Transitions.CanvasFadeTransition(GetComponent<CanvasGroup>(), 0, 1, 0.2f);

            foreach (Button exitButton in _exitButtons)
            {
                exitButton.onClick.AddListener(() => D.gameEvents.InvokeClosedSettings());
            }
        }

        protected override void OnOpenedSettings()
        {
            _transition.MoveIn();
        }

        protected override void OnClosedSettings()
        {
            _transition.MoveOut();
        }

        protected override void OnPressedBackButton()
        {
            // activeSelf ignores parents, so an inactive parent does not stop the close.
            if (gameObject.activeSelf)
            {
                D.gameEvents.InvokeClosedSettings();
            }
        }
    }
}
