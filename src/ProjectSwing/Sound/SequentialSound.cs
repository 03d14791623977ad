/*
 * Plays clips one after another, each starting crossfadeDuration before the previous one ends;
 * Play first stops any earlier playback, and Stop also halts every looping clip started.
 */
using System.Collections;
using System.Collections.Generic;
using Beldaria.Audio;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Sound
{
	public class SequentialSound
	{
		private readonly float _crossfadeDuration;
		private readonly ClipConfiguration[] _clips;
		/// <summary>
		/// Only looping wrappers are kept, since others end by themselves.
		/// </summary>
		private readonly List<AudioSourceWrapper> _loopingSounds = new List<AudioSourceWrapper>();
		private Coroutine _playCoroutine;

		public SequentialSound(float crossfadeDuration, params ClipConfiguration[] clips)
		{
			_crossfadeDuration = crossfadeDuration;
			_clips = clips;
		}

		public Coroutine Play()
		{
			Stop();
			_playCoroutine = CoroutineRunner.Start(PlayCoroutine());
			return _playCoroutine;
		}

		public void Stop()
		{
			if (_playCoroutine != null)
			{
				CoroutineRunner.Stop(_playCoroutine);
			}

			foreach (var loopingSound in _loopingSounds)
			{
				loopingSound.Stop();
			}
			_loopingSounds.Clear();
		}

		private IEnumerator PlayCoroutine()
		{
			foreach (var clipConfig in _clips)
			{
				var wrapper = clipConfig.Play();
				if (wrapper.isLooping)
				{
					_loopingSounds.Add(wrapper);
				}

				// With a 4 s clip and a 0.5 s crossfade, the next clip starts 3.5 s later.
				yield return new WaitForSecondsRealtime(clipConfig.clip.length - _crossfadeDuration);
			}
		}
	}
}
