/*
 * A toggle for battery saving. Turning it on sets Application.targetFrameRate to 30 and turning it
 * off sets 60, and the choice is stored in LocalSettings.batterySavingEnabled.
 */
using ProjectSwing.Settings;
using UnityEngine;

namespace ProjectSwing.UI.Buttons
{
    public class BatterySaverButton : ToggleButton
    {
        protected override bool isActive => LocalSettings.batterySavingEnabled;

        protected override void OnDeactivate()
        {
            Application.targetFrameRate = 60;
            LocalSettings.batterySavingEnabled = false;
        }

        protected override void OnActivate()
        {
            Application.targetFrameRate = 30;
            LocalSettings.batterySavingEnabled = true;
        }
    }
}
