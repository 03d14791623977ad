using UnityEngine;

namespace Beldaria.Audio
{
    // One playing of a clip. Once the player hands its source to another clip, this wrapper no longer touches it.
    public class AudioSourceWrapper
    {
        public readonly ClipConfiguration configuration;
        private float _volume = 1f;

        public AudioSourceWrapper(AudioSource source, ClipConfiguration configuration)
        {
            this.source = source;
            this.configuration = configuration;
        }

        public AudioSource source { get; private set; }

        public bool isLooping => configuration.loop;

        public bool isPlaying => source != null && source.isPlaying;

        // 0..1, multiplied by the mute of the clip's kind.
        public float volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                ApplyVolume();
            }
        }

        public void Stop()
        {
            if (source != null)
            {
                source.Stop();
            }
        }

        public void ApplyVolume()
        {
            if (source != null)
            {
                var muted = configuration.isMusic ? AudioPlayer.musicMuted : AudioPlayer.sfxMuted;
                source.volume = muted ? 0f : _volume;
            }
        }

        public void Detach()
        {
            source = null;
        }
    }
}
