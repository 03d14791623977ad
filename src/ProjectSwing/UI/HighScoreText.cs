/*
 * Keeps a Text showing the saved high score, refreshing it on each high-score change. Subscribes
 * in DelayedAwake and unsubscribes in OnDestroyedAfterAwake.
 */
using ProjectSwing.Initialization;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    public class HighScoreText : DependentMonoBehaviour
    {
        private Text _text;

        protected override void DelayedAwake()
        {
            _text = GetComponent<Text>();

            D.saveBroadcaster.highscoreChanged += UpdateText;
            
            UpdateText();
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.saveBroadcaster.highscoreChanged -= UpdateText;
        }

        private void UpdateText()
        {
            _text.text = D.saveState.highscore.ToString();
        }
    }
}
