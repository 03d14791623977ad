/*
 * Raises aboutToStartNewRound before reloading the scene, so GameStateManager resets to NotStarted
 * first.
 */
using ProjectSwing.SceneSwitching;

namespace ProjectSwing
{
    #region main class

    public class GameRestarter
    {
        public static void Restart()
        {
            D.gameEvents.InvokeAboutToStartNewRound();
            SceneSwitcher.Instance.ReloadCurrentScene();
        }
    }
    #endregion
}
