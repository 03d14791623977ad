/*
 * Tracks whether the tutorial is running and which phase it is in, and derives connect and
 * disconnect restrictions from that. It starts running on startedTutorial and stops on
 * aboutToStartNewRound. It stops and records completion on a segmentCompleted event at position 1.
 * Every phase change goes through ChangePhase, which raises changedTutorialPhase.
 */
using ProjectSwing.Settings;

namespace ProjectSwing.Tutorial
{
    public class TutorialState
    {
        private const int SEGMENTS_TO_COMPLETE_BEFORE_STOPPING_TUTORIAL = 2;
        
        public enum Phase
        {
            FirstRotation,
            FirstSlowdown,
            FirstFly,
            SecondRotation,
            LastSlowdown,
            Free
        }
        
        
        public TutorialState()
        {
            D.gameEvents.startedTutorial += OnStartedTutorial;
            D.gameEvents.segmentCompleted += OnSegmentCompleted;
            D.gameEvents.aboutToStartNewRound += () => isRunningTutorial = false;
        }

        public bool shouldShowTutorial => !LocalSettings.completedTutorial;
        public bool isRunningTutorial { get; private set; }

        /// <summary>
        /// Both are false whenever the tutorial is not running, whatever value currentPhase was
        /// left at.
        /// </summary>
        public bool dontDisconnect => isRunningTutorial && (currentPhase == Tutorial.TutorialState.Phase.FirstRotation || currentPhase == Tutorial.TutorialState.Phase.SecondRotation || currentPhase == Tutorial.TutorialState.Phase.LastSlowdown);
        public bool dontConnect => isRunningTutorial && (currentPhase == Tutorial.TutorialState.Phase.FirstFly || currentPhase == Tutorial.TutorialState.Phase.FirstSlowdown);

        public Phase currentPhase { get; private set; }

        private void OnSegmentCompleted(global::GameEvents.EventData.SegmentEventData eventData)
        {
            // Position 0 raises completedTutorial, which TutorialUI answers. Position 1 ends the
            // run and stores completion, which makes shouldShowTutorial false on later game
            // starts.
            if (isRunningTutorial && eventData.position == 0)
            {
                D.gameEvents.InvokeCompletedTutorial();
            }
            
            if (isRunningTutorial && eventData.position == 1)
            {
                isRunningTutorial = false;
                LocalSettings.completedTutorial = true;
            }
        }

        private void OnStartedTutorial()
        {
            // Set before ChangePhase, so handlers of the phase event already see the tutorial as
            // running.
            isRunningTutorial = true;
            ChangePhase(Phase.FirstRotation);
        }

        public void ChangePhase(Phase newPhase)
        {
            Beldaria.Logging.Log.Debug("The current phase is: " + newPhase);
            
            // Assigned before the event is raised, so handlers that read currentPhase get the new
            // value.
            currentPhase = newPhase;
            D.gameEvents.InvokeChangedTutorialPhase(newPhase);
        }
    }
}
