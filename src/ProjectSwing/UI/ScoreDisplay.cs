/*
 * Shows the round score through a CountingText, counting toward each new score over one second.
 * Changes are shown from game start until the player loses all lives, so the score at that moment
 * stays on screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    public class ScoreDisplay : UIModule
    {
        [SerializeField] private CountingText _text;

        private bool _updateScore = true;

        protected override void OnInitModule()
        {
            D.roundProgressTracker.scoreChanged += OnScoreChanged;

            // Starts from 0 so the first count rises from zero.
            _text.SetValue(0);
        }

        protected override void OnDestroyModule()
        {
            D.roundProgressTracker.scoreChanged -= OnScoreChanged;
        }

        protected override void OnGameStarted()
        {
            gameObject.SetActive(true);

            _updateScore = true;
        }

        protected override void OnPlayerLostAllLives()
        {
            _updateScore = false;
        }

        private void OnScoreChanged()
        {
            if (_updateScore)
            {
                _text.CountTo(D.roundProgressTracker.score, 1f);
            }
        }
    }
}
