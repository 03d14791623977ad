/*
 * A toggle for sound effects. It is on while the audio player's effects aren't muted, and toggling
 * mutes or unmutes them and stores the choice in LocalSettings.sfxMuted.
 */
using Beldaria.Audio;
using ProjectSwing.Settings;

namespace ProjectSwing.UI.Buttons
{
    public class SfxToggleButton : ToggleButton
    {

        protected override bool isActive => !AudioPlayer.sfxMuted;

        protected override void OnDeactivate()
        {
            AudioPlayer.SetSfxMuted(true);
            LocalSettings.sfxMuted = true;
        }

        protected override void OnActivate()
        {
            AudioPlayer.SetSfxMuted(false);
            LocalSettings.sfxMuted = false;
        }
    }
}
