/*
 * Shows this object only when the saved high score is above zero, checked once.
 */
using ProjectSwing.Initialization;

namespace ProjectSwing.UI
{
    public class HighScoreVisible : DependentMonoBehaviour
    {
        protected override void DelayedAwake()
        {
            gameObject.SetActive(D.saveState.highscore > 0);
        }
    }
}
