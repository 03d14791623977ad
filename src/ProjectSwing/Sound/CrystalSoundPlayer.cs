/*
 * Loads the Sounds/Crystal clip when constructed and plays it on each Play call.
 */
using Beldaria.Audio;
using UnityEngine;

namespace ProjectSwing.Sound
{
	public class CrystalSoundPlayer
	{
		private readonly ClipConfiguration _crystalSound =
			new ClipConfiguration(Resources.Load<AudioClip>("Sounds/Crystal"), false, false);

		public void Play()
		{
			_crystalSound.Play();
		}
	}
}
