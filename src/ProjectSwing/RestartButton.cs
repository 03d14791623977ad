/*
 * Restarts the game from a button call or the R key. It raises the restart event first, then
 * ignores further restarts until the game scene has loaded again and clears the flag.
 */
using ProjectSwing.UI;
using UnityEngine;

namespace ProjectSwing
{
    public class RestartButton : UIModule
    {
        private bool _ignoreInput;

        public RestartButton()
        {
            KeepActiveInitially();
        }

        public void Restart()
        {
            if(D.didInit && !_ignoreInput)
            {
                D.gameEvents.InvokePressedRestartButton();
                GameRestarter.Restart();
                _ignoreInput = true;
            }
        }

        protected override void OnLoadedGameScene()
        {
            _ignoreInput = false;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.R))
                Restart();
        }
    }
}
