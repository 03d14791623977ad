/*
 * Shows the saved coin count through a CountingText, subscribing to coin changes at init and
 * unsubscribing on destroy. While the game state is Playing, each change sets the number at once
 * with one crystal sound. In any other state it counts up over one second.
 */
using Beldaria.Audio;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using Beldaria.Utility.Extensions;
using ProjectSwing.Initialization;
using ProjectSwing.UI.Transitions;
using UnityEngine;

namespace ProjectSwing.UI
{
    public class CoinsCollectedDisplay : UIModule
    {
        [SerializeField] private CountingText _coinsText;
        [SerializeField] private int _gameStartedDownMovement;

        private AnchoredPosTransition _gameStartedTransition;

        public CoinsCollectedDisplay()
        {
            KeepActiveInitially();
        }

        protected override void OnInitModule()
        {
            D.saveBroadcaster.coinsChanged += OnCoinsChanged;

            _coinsText.SetValue(D.saveState.coins);
        }

        protected override void OnDestroyModule()
        {
            D.saveBroadcaster.coinsChanged -= OnCoinsChanged;
        }

        private void OnCoinsChanged()
        {
            if (D.gameState.currentState == GameStateManager.GameState.Playing)
            {
                D.crystalSoundPlayer.Play();
                _coinsText.SetValue(D.saveState.coins);
            }
            else
            {
                // CountingText runs this callback from SetValue each time the shown number rises,
                // so the sound repeats through the count.
                _coinsText.CountTo(D.saveState.coins, 1f, () => { D.crystalSoundPlayer.Play(); });
            }
        }
    }
}
