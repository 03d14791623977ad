/*
 * Sets the time scale of one TimeManager updater registered at TUTORIAL_TIME_PRIORITY. The updater
 * stays inactive until startedTutorial, which activates it at 0.8. During FirstRotation, releasing
 * input sets it to 0 and pressing restores 0.8, and TutorialPhaseDetector sets it frame by frame
 * through SetTimeScale. FadeInNormalTime eases it back to normal over 4 s and then deactivates it;
 * loading the game scene deactivates it at once.
 */
using Beldaria.Logging;
using Beldaria.Utility;
using ProjectSwing.TimeScaleManagement;
using UnityEngine;

namespace ProjectSwing.Tutorial
{
    public class TutorialTime
    {
        public const float TUTORIAL_TIME_SCALE = 0.8f;
        private const float RESTORE_NORMAL_TIME_DURATION = 4.0f;
        
        private readonly TimeManager.TimeUpdater _timeUpdater;

        private Coroutine _fadeTimeCoroutine;
        
        public TutorialTime()
        {
            _timeUpdater = D.timeManager.AddUpdater(TimeManager.TUTORIAL_TIME_PRIORITY);
            _timeUpdater.isActive = false;

            D.gameEvents.startedTutorial += () =>
            {
                _timeUpdater.isActive = true;
                _timeUpdater.timeScale = TUTORIAL_TIME_SCALE;
            };
            
            D.gameEvents.loadedGameScene += DeactivateTimeUpdater;

            D.gameEvents.playerInputDown += () =>
            {
                if (D.tutorialState.isRunningTutorial && D.tutorialState.currentPhase == TutorialState.Phase.FirstRotation)
                {
                    _timeUpdater.timeScale = TUTORIAL_TIME_SCALE;
                }
            };
            
            D.gameEvents.playerInputUp += () =>
            {
                if (D.tutorialState.isRunningTutorial && D.tutorialState.currentPhase == TutorialState.Phase.FirstRotation)
                {
                    // Releasing during the first rotation holds the scale at 0 until the next
                    // press.
                    _timeUpdater.timeScale = 0;
                }
            };
        }

        public void DeactivateTimeUpdater()
        {
            // Any fade still running is stopped and forgotten before the updater is turned off.
            CoroutineRunner.Stop(_fadeTimeCoroutine);
            _fadeTimeCoroutine = null;
            
            _timeUpdater.isActive = false;
        }

        public void FadeInNormalTime()
        {
            // Starts from the scale the updater holds, such as the LastSlowdown value near 0.05,
            // and eases to TimeManager.normalTimeScale with EaseOutQuart.
            var interpolator = new Interpolator(timescale => _timeUpdater.timeScale = timescale)
            {
                start = _timeUpdater.timeScale,
                end = TimeManager.normalTimeScale,
                duration = RESTORE_NORMAL_TIME_DURATION,
                easingMethod = Beldaria.Utility.Easing.EaseOutQuart,
                useTimeScale = false,
                finishedAction = () =>
                {
                    // The updater is switched off until the next startedTutorial reactivates it.
                    _timeUpdater.isActive = false;
                    _fadeTimeCoroutine = null;
                }
            };
            
            _fadeTimeCoroutine = CoroutineRunner.Start(interpolator.Interpolate());
        }

        /// <summary>
        /// Only changes the scale; it does not activate the updater.
        /// </summary>
        public void SetTimeScale(float timeScale)
        {
            _timeUpdater.timeScale = timeScale;
        }
    }
}
