/*
 * Creates the tutorial's trigger, time and state objects inside a callback passed to
 * D.InvokeWhenInitialized, and exposes the last two as static properties.
 */
namespace ProjectSwing.Tutorial
{
    public static class TutorialInitializer
    {
        public static TutorialState tutorialState { get; private set; }
        public static TutorialTime tutorialTime { get; private set; }

        public static void Initialize()
        {
            D.InvokeWhenInitialized(() =>
            {
                // Not stored; it acts only through the gameStarted handler its constructor
                // registers.
                new TutorialTrigger();
                tutorialTime = new TutorialTime();
                tutorialState = new TutorialState();
            });
        }
    }
}
