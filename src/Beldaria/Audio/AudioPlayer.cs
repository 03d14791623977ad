using System.Collections.Generic;
using UnityEngine;

namespace Beldaria.Audio
{
    /// <summary>
    /// Plays clips on a pool of sources kept across scenes. A source is reused once it has stopped, unless an owner
    /// has locked it. The mutes apply at once to everything playing.
    /// </summary>
    public static class AudioPlayer
    {
        private static readonly List<AudioSourceWrapper> Wrappers = new List<AudioSourceWrapper>();
        private static readonly Dictionary<AudioSourceWrapper, GameObject> Owners = new Dictionary<AudioSourceWrapper, GameObject>();
        private static GameObject _host;

        public static bool sfxMuted { get; private set; }
        public static bool musicMuted { get; private set; }

        public static void SetSfxMuted(bool muted)
        {
            sfxMuted = muted;
            ApplyVolumes();
        }

        public static void SetMusicMuted(bool muted)
        {
            musicMuted = muted;
            ApplyVolumes();
        }

        public static AudioSourceWrapper Play(ClipConfiguration configuration, Transform at = null)
        {
            var source = TakeFreeSource();
            if (at != null)
            {
                source.transform.position = at.position;
            }
            source.clip = configuration.clip;
            source.loop = configuration.loop;
            var wrapper = new AudioSourceWrapper(source, configuration);
            wrapper.ApplyVolume();
            Wrappers.Add(wrapper);
            source.Play();
            return wrapper;
        }

        /// <summary>Keeps the wrapper's source from being reused while owner holds it (or until owner is destroyed).</summary>
        public static void LockAudioSource(AudioSourceWrapper wrapper, GameObject owner)
        {
            Owners[wrapper] = owner;
        }

        /// <summary>Only the owner that locked the source releases it.</summary>
        public static void UnlockAudioSource(AudioSourceWrapper wrapper, GameObject owner)
        {
            GameObject lockedBy;
            if (Owners.TryGetValue(wrapper, out lockedBy) && lockedBy == owner)
            {
                Owners.Remove(wrapper);
            }
        }

        private static AudioSource TakeFreeSource()
        {
            Wrappers.RemoveAll(w => w.source == null);
            foreach (var wrapper in Wrappers)
            {
                if (!wrapper.isPlaying && !IsLocked(wrapper))
                {
                    var source = wrapper.source;
                    wrapper.Detach();
                    Wrappers.Remove(wrapper);
                    return source;
                }
            }

            if (_host == null)
            {
                _host = new GameObject("AudioPlayer");
                Object.DontDestroyOnLoad(_host);
            }
            var sourceObject = new GameObject("AudioSource " + Wrappers.Count);
            sourceObject.transform.SetParent(_host.transform);
            return sourceObject.AddComponent<AudioSource>();
        }

        private static bool IsLocked(AudioSourceWrapper wrapper)
        {
            GameObject owner;
            if (!Owners.TryGetValue(wrapper, out owner))
            {
                return false;
            }
            if (owner == null)
            {
                Owners.Remove(wrapper);
                return false;
            }
            return true;
        }

        private static void ApplyVolumes()
        {
            foreach (var wrapper in Wrappers)
            {
                wrapper.ApplyVolume();
            }
        }
    }
}
