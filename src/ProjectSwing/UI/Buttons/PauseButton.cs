/*
 * A button that pauses the game through D.gameState. It hides while the game is paused and after
 * the player loses all lives, and reappears on unpause.
 */
using UnityEngine.UI;

namespace ProjectSwing.UI.Buttons
{
    public class PauseButton : UIModule
    {
        protected override void OnInitModule()
        {
            GetComponentInChildren<Button>().onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            D.gameState.PauseGame();
        }

        protected override void OnGamePaused()
        {
            gameObject.SetActive(false);
        }

        protected override void OnGameUnpaused()
        {
            gameObject.SetActive(true);
        }

        protected override void OnPlayerLostAllLives()
        {
            gameObject.SetActive(false);
        }
    }
}
