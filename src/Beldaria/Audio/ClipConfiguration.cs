using System;
using UnityEngine;

namespace Beldaria.Audio
{
    // A clip with how it plays: looping or once, and whether the music or the sound effects mute applies.
    [Serializable]
    public class ClipConfiguration
    {
        public AudioClip clip;
        public bool loop;
        public bool isMusic;

        public ClipConfiguration()
        {
        }

        public ClipConfiguration(AudioClip clip, bool loop, bool isMusic)
        {
            this.clip = clip;
            this.loop = loop;
            this.isMusic = isMusic;
        }

        public AudioSourceWrapper Play(Transform at = null)
        {
            return AudioPlayer.Play(this);
        }
    }
}
