using System;
using UnityEngine;

namespace Beldaria.Audio
{
    /// <summary>A clip with how it plays: looping or once, and whether the music or the sound effects mute applies.</summary>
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

        /// <summary>Plays the clip on a free source, placed at the given transform's position if there is one.</summary>
        public AudioSourceWrapper Play(Transform at = null)
        {
            return AudioPlayer.Play(this, at);
        }
    }
}
