/*
 * Shows this object when the game pauses and hides it when resume is pressed.
 */
namespace ProjectSwing.UI
{
    public class GamePausedOverlay : UIModule
    {
        protected override void OnPressedResumeButton()
        {
            gameObject.SetActive(false);
        }

        protected override void OnGamePaused()
        {
            gameObject.SetActive(true);
        }
    }
}
