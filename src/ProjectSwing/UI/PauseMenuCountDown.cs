/*
 * On resume, shows this object, plays the countdown sound and displays 3, 2 and 1 for a second
 * each. It then hides itself and unpauses the game.
 */
using System.Collections;
using Beldaria.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    public class PauseMenuCountDown : UIModule
    {
        [SerializeField] private Text _text;

        protected override void OnPressedResumeButton()
        {
            gameObject.SetActive(true);
            
            Sounds.Countdown.Play();
            StartCoroutine(CountDownCoroutine());
        }

        private IEnumerator CountDownCoroutine()
        {
            _text.text = "3";
            // WaitForSecondsRealtime ignores Time.timeScale, so the count runs even if the pause
            // has stopped scaled time.
            yield return new WaitForSecondsRealtime(1);
            
            _text.text = "2";
            yield return new WaitForSecondsRealtime(1);
            
            _text.text = "1";
            yield return new WaitForSecondsRealtime(1);
            
            gameObject.SetActive(false);
            D.gameState.UnpauseGame();
        }
    }
}
