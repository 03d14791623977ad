/*
 * Slides the game-over buttons up into their authored position when the player loses all lives.
 * The transition starts 120 units lower and controls the active state, so the buttons are
 * activated as the slide begins.
 */
using UnityEngine;

namespace ProjectSwing.UI
{
    public class GameOverButtons : UIModule
    {
        private Transitions.AnchoredPosTransition _transition;

        protected override void OnInitModule()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();

            _transition = new Transitions.AnchoredPosTransition(rectTransform.anchoredPosition
                                                                + (Vector2.down * 120),
                                                                rectTransform.anchoredPosition,
                                                                rectTransform,
                                                                true);
        }

        protected override void OnPlayerLostAllLives()
        {
            _transition.MoveIn();
        }
    }
}
