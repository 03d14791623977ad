/*
 * A toggle for music. It is on while the audio player's music isn't muted, and toggling mutes or
 * unmutes music and stores the choice in LocalSettings.musicMuted.
 */
using Beldaria.Audio;
using ProjectSwing.Settings;

namespace ProjectSwing.UI.Buttons
{
    public class MusicToggleButton : ToggleButton
    {
        protected override bool isActive => !AudioPlayer.musicMuted;

        protected override void OnDeactivate()
        {
            AudioPlayer.SetMusicMuted(true);
            LocalSettings.musicMuted = true;
        }

        protected override void OnActivate()
        {
            AudioPlayer.SetMusicMuted(false);
            LocalSettings.musicMuted = false;
        }
    }
}
