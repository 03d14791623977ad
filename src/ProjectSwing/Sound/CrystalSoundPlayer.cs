using Beldaria.Audio;
using UnityEngine;

namespace ProjectSwing.Sound
{
    /// <summary>
    /// Plays the crystal (coin) sound. A count-up can ask every frame, so plays closer together
    /// than the minimum interval are skipped.
    /// </summary>
    public class CrystalSoundPlayer
    {
        private const float MIN_INTERVAL = 0.05f;

        private readonly ClipConfiguration _crystalSound =
            new ClipConfiguration(Resources.Load<AudioClip>("Sounds/Crystal"), false, false);

        private float _lastPlayTime = float.NegativeInfinity;

        public void Play()
        {
            if (Time.unscaledTime - _lastPlayTime < MIN_INTERVAL)
            {
                return;
            }
            _lastPlayTime = Time.unscaledTime;
            _crystalSound.Play();
        }
    }
}
