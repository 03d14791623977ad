/*
 * Scene transition with no visuals: it blocks all UI input while the scene is obscured and
 * releases it at the finish, with each step completing without waiting a frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ProjectSwing.SceneSwitching
{
    public class DoNothingTransition : ISceneSwitchingTransition
    {
        public DoNothingTransition()
        {
        }

        public IEnumerator ObscureScreen()
        {
            UI.ExtendedGraphicRaycaster.EatAllInput();
            yield break;
        }

        public IEnumerator FinishTransition()
        {
            UI.ExtendedGraphicRaycaster.StopEatingAllInput();
            yield break;
        }
    }
}
