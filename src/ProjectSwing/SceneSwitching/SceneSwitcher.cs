/*
 * Singleton that loads scenes behind the logo transition. It obscures the screen, loads the scene
 * by name and waits five frames. For the game scene it then raises the loaded event, and finally
 * it finishes the transition. currentScene comes from the active scene at construction and changes
 * only after a switch completes, so a reload requested mid-switch reloads the previous scene.
 */
using Beldaria;
using Beldaria.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ProjectSwing.SceneSwitching
{
    public class SceneSwitcher : GenericSingleton<SceneSwitcher>
    {
        public SceneEnum currentScene { get; private set; }

        private readonly ISceneSwitchingTransition _transition;

        private SceneSwitcher()
        {
            currentScene = SceneManager.GetActiveScene().name.GetSceneEnum();
            _transition = new FadeAndMoveLogoTransition();
        }

        public void SwitchToScene(SceneEnum targetScene)
        {
            CoroutineRunner.Start(SwitchToSceneAux(targetScene));
        }

        public void ReloadCurrentScene()
        {
            SwitchToScene(currentScene);
        }

        private IEnumerator SwitchToSceneAux(SceneEnum targetScene)
        {
            yield return _transition.ObscureScreen();

            string sceneName = targetScene.ToSceneName();
            SceneManager.LoadScene(sceneName);

            //Wait a few frames for any requests made by the incoming scene to finish.
            for (int i = 0; i < 5; i++) {
                yield return null;
            }

            if(D.didInit && targetScene == SceneEnum.GameScene) {
                D.gameEvents.InvokeLoadedGameScene();
            }

            yield return _transition.FinishTransition();

            currentScene = targetScene;
        }
    }
}
