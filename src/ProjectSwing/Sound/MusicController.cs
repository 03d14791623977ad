/*
 * Plays menu and in-game music in response to game events. Menu music is an intro, then a loop.
 * Game music is an intro, then three layers started together with one audible, crossfading to the
 * next each time the player climbs another 500 units. Losing a life fades the layers out and plays
 * an ending. Fades and stops go through FadeMusicToTarget, and the handlers added in DelayedAwake
 * must match those removed in OnDestroyedAfterAwake.
 */
using System.Collections;
using System.Collections.Generic;
using Beldaria.Utility;
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using UnityEngine;

namespace ProjectSwing.Sound
{
	public class MusicController : DependentMonoBehaviour
	{
		private const float CrossFadeDuration = 1.5f;
		/// <summary>
		/// Switch spacing along the player's y: with 500, switches come at 500, 1000, 1500 and
		/// onward.
		/// </summary>
		private const float MusicChangePosInterval = 500;

		/// <summary>
		/// Set while the menu intro or loop is playing; PlayMenuMusic treats a non-null value as
		/// already playing, and StopMenuMusic clears it.
		/// </summary>
		private Beldaria.Audio.AudioSourceWrapper _menuMusic;
		private int _gameMusicIndex;
		private Coroutine _menuMusicPlayCoroutine;
		private Coroutine _gameMusicPlayCoroutine;
		/// <summary>
		/// Holds the game intro alone, then the three layers; StopGameMusic fades out and clears
		/// whatever is in it.
		/// </summary>
		private readonly List<Beldaria.Audio.AudioSourceWrapper> _gameMusic = new List<Beldaria.Audio.AudioSourceWrapper>();

		protected override void DelayedAwake()
		{
			D.gameEvents.loadedGameScene += PlayMenuMusic;
			D.gameEvents.aboutToStartNewRound += StopGameMusic;
			D.gameEvents.gameStarted += OnGameStarted;
			D.gameEvents.playerLostALife += OnPlayerLostALife;
			D.gameEvents.playerRespawned += PlayGameMusic;
			D.gameEvents.completedTutorial += PlayGameMusic;

			PlayMenuMusic();
		}

		protected override void OnDestroyedAfterAwake()
		{
			D.gameEvents.aboutToStartNewRound -= StopGameMusic;
			D.gameEvents.loadedGameScene -= PlayMenuMusic;
			D.gameEvents.gameStarted -= OnGameStarted;
			D.gameEvents.playerLostALife -= OnPlayerLostALife;
			D.gameEvents.playerRespawned -= PlayGameMusic;
			D.gameEvents.completedTutorial -= PlayGameMusic;
		}

		private void OnGameStarted()
		{
			StopMenuMusic();
			// Before the tutorial is done, the completedTutorial event starts the game music
			// instead.
			if (Settings.LocalSettings.completedTutorial)
			{
				PlayGameMusic();
			}
		}

		private void PlayMenuMusic()
		{
			if (_menuMusic != null)
			{
				return;
			}

			StopMenuMusic();
			_menuMusicPlayCoroutine = StartCoroutine(PlayMenuMusicCoroutine());
		}

		private IEnumerator PlayMenuMusicCoroutine()
		{
			_menuMusic = Beldaria.Audio.Sounds.MenuMusicStart.Play();

			yield return new WaitForSecondsRealtime(Beldaria.Audio.Sounds.MenuMusicStart.clip.length);

			_menuMusic = Beldaria.Audio.Sounds.MenuMusic.Play();
		}

		private void StopMenuMusic()
		{
			if (_menuMusicPlayCoroutine != null)
			{
				StopCoroutine(_menuMusicPlayCoroutine);
			}

			if (_menuMusic == null)
			{
				return;
			}

			StartCoroutine(FadeMusicToTarget(_menuMusic, 0, stop: true));
			_menuMusic = null;
		}

		private void PlayGameMusic()
		{
			_gameMusicPlayCoroutine = StartCoroutine(PlayGameMusicCoroutine());
		}

		private IEnumerator PlayGameMusicCoroutine()
		{
			// Play start music.
			_gameMusic.Add(Beldaria.Audio.Sounds.GameMusicStart.Play());
			yield return new WaitForSecondsRealtime(Beldaria.Audio.Sounds.GameMusicStart.clip.length);

			// Change to loop
			_gameMusic.Clear();
			_gameMusicIndex = 0;

			_gameMusic.Add(Beldaria.Audio.Sounds.GameMusic1.Play());
			_gameMusic.Add(Beldaria.Audio.Sounds.GameMusic2.Play());
			_gameMusic.Add(Beldaria.Audio.Sounds.GameMusic3.Play());

			// All layers start in the same frame so they stay in step; muting all but index 0
			// leaves only that one heard.
			for (int i = 1; i < _gameMusic.Count; i++)
			{
				_gameMusic[i].volume = 0;
			}

			var nextPosTarget = MusicChangePosInterval;
			while (true)
			{
				while (!D.playerPosTracker.hasValidPosition)
				{
					yield return null;
				}

				// If the player is already past several thresholds, this loop exits at once for
				// each of them, so y 1200 against a target of 500 switches twice in one frame and
				// then waits for 1500.
				while (D.playerPosTracker.currentPosition.y < nextPosTarget)
				{
					yield return null;
					if (!D.playerPosTracker.hasValidPosition)
					{
						// Losing a valid position ends the layering; a later PlayGameMusic call
						// starts again from the intro.
						yield break;
					}
				}
				ChangeGameMusic();
				nextPosTarget += MusicChangePosInterval;
			}
		}

		private void ChangeGameMusic()
		{
			_gameMusicIndex = MiscUtil.Wrap(_gameMusicIndex + 1, 0, _gameMusic.Count);
			for (int i = 0; i < _gameMusic.Count; i++)
			{
				var audioSource = _gameMusic[i];
				if (i == _gameMusicIndex)
				{
					StartCoroutine(FadeMusicToTarget(audioSource, targetVolume: 1));
				}
				else
				{
					StartCoroutine(FadeMusicToTarget(audioSource, targetVolume: 0));
				}
			}
		}

		private void OnPlayerLostALife(DeathSource deathSource)
		{
			StopGameMusic();
			PlayGameMusicEnd();
		}

		private void StopGameMusic()
		{
			if (_gameMusicPlayCoroutine != null)
			{
				StopCoroutine(_gameMusicPlayCoroutine);
			}

			foreach (var audioSourceWrapper in _gameMusic)
			{
				StartCoroutine(FadeMusicToTarget(audioSourceWrapper, targetVolume: 0, stop: true));
			}
			_gameMusic.Clear();
		}

		private void PlayGameMusicEnd()
		{
			// Out of lives gets the long ending, otherwise the short one.
			if (D.livesTracker.livesLeft == 0)
			{
				Beldaria.Audio.Sounds.GameMusicEndLong.Play();
			}
			else
			{
				Beldaria.Audio.Sounds.GameMusicEndShort.Play();
			}
		}

		private IEnumerator FadeMusicToTarget(Beldaria.Audio.AudioSourceWrapper audioSource, float targetVolume, bool stop = false)
		{
			// Already at the target: no fade, only the optional stop.
			if (Mathf.Approximately(audioSource.volume, targetVolume))
			{
				if (stop)
				{
					audioSource.Stop();
				}
				yield break;
			}

			Beldaria.Audio.AudioPlayer.LockAudioSource(audioSource, gameObject);

			var interpolater = new Interpolator(v => audioSource.volume = v)
			{
				useTimeScale = false,
				capDeltaTime = true,
				duration = CrossFadeDuration,
				easingMethod = Easing.EaseOutSine,
				start = audioSource.volume,
				end = targetVolume
			};

			yield return interpolater.Interpolate();

			if (stop)
			{
				audioSource.Stop();
			}

			Beldaria.Audio.AudioPlayer.UnlockAudioSource(audioSource, gameObject);
		}
	}
}
