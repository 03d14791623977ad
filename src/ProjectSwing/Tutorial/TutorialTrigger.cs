/*
 * On each gameStarted, raises startedTutorial if D.tutorialState.shouldShowTutorial is true when
 * the game starts.
 */
namespace ProjectSwing.Tutorial
{
    public class TutorialTrigger
    {
        public TutorialTrigger()
        {
            D.gameEvents.gameStarted += () =>
            {
                if (D.tutorialState.shouldShowTutorial)
                {
                    D.gameEvents.InvokeStartedTutorial();
                }
            };
        }
        
    }
}
