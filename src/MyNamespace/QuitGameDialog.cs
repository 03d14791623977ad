/*
 * Shows a quit-confirmation dialog that fades a CanvasGroup in over 0.2 seconds and pauses the
 * game when the opened-quit-dialog event fires, and fades it out on the closed event. A back press
 * raises the opened event unless one of the listed objects is active in the hierarchy. The exit
 * and stay buttons raise the closed event, and the quit button calls Application.Quit.
 */
using System.Linq;
using ProjectSwing;
using ProjectSwing.UI;
using ProjectSwing.UI.Transitions;
using UnityEngine;
using UnityEngine.UI;

namespace MyNamespace
{
    public class QuitGameDialog : UIModule
    {
        [SerializeField] private Button _exitButton;
        [SerializeField] private Button _quitButton;
        [SerializeField] private Button _stayButton;
        [SerializeField] private GameObject[] _ignoreBackIfTheseAreActive;

        private CanvasFadeTransition _transition;

        protected override void OnInitModule()
        {
            // CanvasFadeTransition always controls the active state, so MoveOut deactivates the
            // dialog once the fade ends.
            _transition = new CanvasFadeTransition(GetComponent<CanvasGroup>(), 0, 1, 0.2f);

            _exitButton	.onClick.AddListener(() => D.gameEvents.InvokeClosedQuitDialog());
            _stayButton	.onClick.AddListener(() => D.gameEvents.InvokeClosedQuitDialog());
            _quitButton .onClick.AddListener(Application.Quit);
        }

        protected override void OnPressedBackButton()
        {
            // Any is false for an empty array, so with nothing listed every back press opens the
            // dialog.
            if (_ignoreBackIfTheseAreActive.Any(g => g.activeInHierarchy))
            {
                return;
            }

            D.gameEvents.InvokeOpenedQuitDialog();
        }

        protected override void OnOpenedQuitDialog()
        {
            D.gameState.PauseGame();

            _transition.MoveIn();
        }

        protected override void OnClosedQuitDialog()
        {
            _transition.MoveOut();
        }
    }
}
