/*
 * Keeps a pool of AudioSources as children of one host GameObject that survives scene loads, and
 * tracks a wrapper for each clip handed out. Play gets a source from TakeFreeSource, sets its clip
 * and loop, wraps it, applies the current mute and starts it. A reused source comes from a wrapper
 * that is idle and has no live owner. That wrapper is detached and dropped, so only the newest
 * wrapper controls each source. The two mute flags are shared, and either change is re-applied to
 * every recorded wrapper.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Beldaria.Audio
{
    // Plays clips on a pool of sources kept across scenes; a stopped source is reused unless its owner locked it.
    public static class AudioPlayer
    {
        private static readonly List<AudioSourceWrapper> Wrappers = new List<AudioSourceWrapper>();
        /// <summary>
        /// Locks are keyed by the wrapper object, and a later lock replaces the earlier owner.
        /// </summary>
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

        public static AudioSourceWrapper Play(ClipConfiguration configuration)
        {
            var source = TakeFreeSource();
            source.clip = configuration.clip;
            source.loop = configuration.loop;
            var wrapper = new AudioSourceWrapper(source, configuration);
            wrapper.ApplyVolume();
            Wrappers.Add(wrapper);
            source.Play();
            return wrapper;
        }

        public static void LockAudioSource(AudioSourceWrapper wrapper, GameObject owner)
        {
            Owners[wrapper] = owner;
        }

        public static void UnlockAudioSource(AudioSourceWrapper wrapper, GameObject owner)
        {
            GameObject lockedBy;
            // Only the owner that locked can unlock. Another caller, or a wrapper with no lock,
            // changes nothing.
            if (Owners.TryGetValue(wrapper, out lockedBy) && lockedBy == owner)
            {
                Owners.Remove(wrapper);
            }
        }

        private static AudioSource TakeFreeSource()
        {
            // Destroyed sources compare equal to null in Unity, so their wrappers are dropped
            // before the scan.
            Wrappers.RemoveAll(w => w.source == null);
            foreach (var wrapper in Wrappers)
            {
                if (!wrapper.isPlaying && !IsLocked(wrapper))
                {
                    var source = wrapper.source;
                    // Removing inside the foreach works here because the method returns before the
                    // loop moves on.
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
            // Named by pool size, e.g. AudioSource 3 when three wrappers are recorded, so names
            // may repeat after removals.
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
            // A destroyed owner counts as null, so its lock is cleared and the wrapper becomes
            // free.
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
