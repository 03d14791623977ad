/*
 * A toggle whose on state means the tutorial will be shown: it is on while
 * LocalSettings.completedTutorial is false, and toggling flips that flag.
 */
using ProjectSwing.Settings;
using UnityEngine;

namespace ProjectSwing.UI.Buttons
{
    public class ActivateTutorialButton : ToggleButton
    {
        protected override bool isActive => !LocalSettings.completedTutorial;

        protected override void OnDeactivate()
        {
            LocalSettings.completedTutorial = true;
        }

        protected override void OnActivate()
        {
            LocalSettings.completedTutorial = false;
        }
    }
}
