/*
 * A button that raises the pressed-resume game event; it doesn't unpause the game itself.
 */
using UnityEngine.UI;


namespace ProjectSwing.UI.Buttons
{
    public class UnpauseButton : UIModule
    {
        protected override void NormalAwake()
        {
            GetComponentInChildren<Button>().onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            D.gameEvents.InvokePressedResumeButton();
        }
    }
}
