/*
 * Runs the opening sequence when the gift window opens. For each owned gift of the current type,
 * it spawns a gift, waits for a tap, awards coins through GiftOpener, plays effects, and repeats
 * until none of that type remain. It then reveals the leave buttons with fades. For daily gifts a
 * double button is offered; when its ad finishes, the sequence restarts to open the extra gift,
 * with doubling switched off. Closing stops every coroutine.
 */
using ProjectSwing.UI;
using UnityEngine;
using System.Collections;
using ProjectSwing.Gifts.Backend;
using Beldaria.Utility;
using UnityEngine.UI;
using Beldaria.Tweening.Tweens;
using Beldaria.Tweening;
using static Beldaria.Utility.Easing;
using Beldaria.Audio;

namespace ProjectSwing.Gifts.UI {
    public class GiftWindow : UIModule {

        [SerializeField]
		private Transform[] _giftSpawnPositions;

		[SerializeField]
		private RectTransform _giftEndPosition;

		[SerializeField]
		private Button _backButton;

		[SerializeField]
		private Button _playButton;

		[SerializeField]
		private GiftRewardText _rewardText;

		[SerializeField]
		private ParticleSystem _confettiParticles;

		[SerializeField]
		private ParticleSystem _coinExplosionParticles;

		[SerializeField]
		private Graphic _tapToOpen;

		[SerializeField]
		private DoubleGiftButton _doubleGiftButton;

		/// <summary>
		/// Shared with DoubleGiftButton so its fade matches these buttons.
		/// </summary>
		public const float BUTTON_FADE_DURATION = 0.4f;
		public static EasingMethod BUTTON_FADE_EASING = Easing.EaseInQuart;
		private GraphicAlphaTween _showTapToOpenTween;

		private BoxOpeningWindow _window;

		/// <summary>
		/// Set only for Daily gifts, and cleared once a double ad finishes.
		/// </summary>
		private bool _allowDouble;
		private OpenableBehaviour _currentGift;
		private GiftType _currentGiftType;

		/// <summary>
		/// Read at the top of each loop pass, so a gift added mid-sequence, such as by the double
		/// ad, is picked up.
		/// </summary>
		private bool anyGiftsOwned => D.saveState.ownedGifts.GetIfExists(_currentGiftType) > 0;

		private GraphicAlphaTween _backButtonFadeTween;
		private GraphicAlphaTween _playButtonFadeTween;

		protected override void OnInitModule() {
			_window = GetComponent<BoxOpeningWindow>();
			_showTapToOpenTween = new GraphicAlphaTween()
					.WithTarget(_tapToOpen)
					.From(0f)
					.To(1f)
					.InDuration(BUTTON_FADE_DURATION)
					.WithEasing(BUTTON_FADE_EASING);

			_backButton.onClick.AddListener(() => {
				D.gameEvents.InvokeClosedGiftWindow();
			});
			_playButton.onClick.AddListener(() => {
				D.gameEvents.InvokeClosedGiftWindow();
			});
			_backButtonFadeTween = new GraphicAlphaTween()
					.WithTargets(_backButton.GetComponentsInChildren<Graphic>())
					.From(0f)
					.To(1f)
					.InDuration(BUTTON_FADE_DURATION)
					.WithEasing(BUTTON_FADE_EASING);
			_playButtonFadeTween = new GraphicAlphaTween()
					.WithTargets(_playButton.GetComponentsInChildren<Graphic>())
					.From(0f)
					.To(1f)
					.InDuration(BUTTON_FADE_DURATION)
					.WithEasing(BUTTON_FADE_EASING);

			_doubleGiftButton.adFinished += OnDoubleAdFinished;
		}

		private void OnDoubleAdFinished() {
			_allowDouble = false;
			// Stops the running sequence first, so two loops never spawn gifts at once.
			StopAllCoroutines();
			StartCoroutine(SpawnGiftsCoroutine());
		}

		protected override void OnOpenedGiftWindow(GiftType type) {
			_currentGiftType = type;
			_allowDouble = type == GiftType.Daily;
			_window.OnOpen();
			StartCoroutine(SpawnGiftsCoroutine());
		}

		private void SetLeaveButtonsEnabled(bool enabled) {
			_backButton.gameObject.SetActive(enabled);
			_playButton.gameObject.SetActive(enabled);

			// Basic gifts keep the back button visible even while a gift is being opened.
			if (_currentGiftType == GiftType.Basic) {
				_backButton.gameObject.SetActive(true);
			}
		}

		protected override void OnClosedGiftWindow() {
			StopAllCoroutines();
			_window.OnClose();
		}

		private IEnumerator SpawnGiftsCoroutine() {
			while (anyGiftsOwned) {
				SetLeaveButtonsEnabled(false);
				_doubleGiftButton.gameObject.SetActive(false);
				_rewardText.gameObject.SetActive(false);
				_showTapToOpenTween.SnapToStart();

				Vector3 spawnPos = _giftSpawnPositions.GetRandomElement().position;
				// The prefab path comes from the enum name, for example "Gifts/Daily".
				OpenableBehaviour prefab = Resources.Load<OpenableBehaviour>("Gifts/" + _currentGiftType);
				_currentGift = Instantiate(prefab, spawnPos, Quaternion.identity, transform);

				var spawnCoroutine = new CoroutineWrapper(_currentGift.Spawn(_giftEndPosition.position));

				// For Basic gifts, a tap during the spawn animation speeds it up, and the loop
				// then waits for the rest of the spawn.
				if (_currentGiftType == GiftType.Basic) {
					_window.ResetDidTap();
					while (!spawnCoroutine.isFinished && !_window.didTap) {
						yield return null;
					}
					_currentGift.SpeedupSpawn();
					yield return spawnCoroutine;
				}
				else {
					yield return spawnCoroutine;
				}

				_window.ResetAwaitTap();
				
				// display tap to open
				var tapToOpenCoroutine = _showTapToOpenTween.Run(this);

				// shake
				_currentGift.Shake();

				yield return StartCoroutine(_window.AwaitTap());
				// Once tapped, the prompt fade is stopped and snapped back to its start alpha of
				// 0.
				StopCoroutine(tapToOpenCoroutine);
				_showTapToOpenTween.SnapToStart();

				Destroy(_currentGift.gameObject);

				// OpenGift removes one gift from the save, which is what eventually ends the loop.
				int earnedCoins = GiftOpener.OpenGift(_currentGiftType);
				D.whiteFlash.Flash();
				var confetti = Instantiate(_confettiParticles, transform);
				confetti.transform.position = _rewardText.transform.position;
				// Effect objects are destroyed after 4 seconds on their own timer; the sequence
				// does not wait for them.
				Destroy(confetti.gameObject, 4);
				yield return _rewardText.RunAnimation(earnedCoins);
				Sounds.GiftCounted.Play();

				var coinsExplosion = Instantiate(_coinExplosionParticles, transform);
				Destroy(coinsExplosion.gameObject, 4);

				// An extra tap is needed only when another gift follows; after the last gift the
				// loop ends without one.
				if (anyGiftsOwned) {
					yield return StartCoroutine(_window.AwaitTap());
					_window.DestroyParticlesIfExists();
				}

				if (_allowDouble) {
					// Shown after an opening; a following loop pass hides it again, so it stays up
					// only after the last gift.
					_doubleGiftButton.Setup(_currentGiftType);
				}
			}
			SetLeaveButtonsEnabled(true);
			// The Basic back button was never hidden, so only other types fade it in.
			if (_currentGiftType != GiftType.Basic) {
				_backButtonFadeTween.Run(this);
			}
			// The sequence coroutine ends only after the play button fade completes.
			yield return _playButtonFadeTween.Run(this);
		}

        protected override void OnPressedBackButton() {
			// The back press closes the window only while the back button is shown, which is after
			// the sequence ends, or at any time for Basic gifts.
			if (_backButton.gameObject.activeInHierarchy) {
				D.gameEvents.InvokeClosedGiftWindow();
			}
        }
    }
}
