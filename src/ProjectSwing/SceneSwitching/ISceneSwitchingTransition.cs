/*
 * Two coroutine steps for a scene switch: obscure the screen, then finish.
 */
using System.Collections;

namespace ProjectSwing.SceneSwitching
{
    public interface ISceneSwitchingTransition
    {
        IEnumerator ObscureScreen();
        IEnumerator FinishTransition();
    }
}
