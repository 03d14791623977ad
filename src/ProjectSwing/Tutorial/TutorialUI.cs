/*
 * Shows and hides the tutorial's text prompts in step with its phases and input, and shows a
 * closing message on completion. Each prompt has a CanvasGroup fade from 1 to 0 over 0.4 s that
 * deactivates it at the end; a prompt is shown by snapping its fade to the start and hidden by
 * running it. The hold prompt uses a BackAndForthTween instead. It is shown after PlayerReverser
 * finishes playback and hidden once input is held for a second or the player loses all lives.
 */
using System.Collections;
using RenveVex.Tweening;
using Beldaria.Audio;
using Beldaria.Tweening.Tweens;
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing.Tutorial
{
    public class TutorialUI : DependentMonoBehaviour
    {
        /// <summary>
        /// Seconds of real time that input must be held before the hold prompt is hidden.
        /// </summary>
        private const float MIN_HOLD_TIME_TO_HIDE_HAND = 1.0f;
        /// <summary>
        /// Measured in scaled time by WaitForSeconds.
        /// </summary>
        private const float WELL_DONE_DISPLAY_TIME = 2.0f;

        [SerializeField] private GameObject _releaseNow;
        [SerializeField] private GameObject _pressNow;
        [SerializeField] private GameObject _wellDone;
        [SerializeField] private GameObject _hold;
        [SerializeField] private GameObject _youTry;

        private float _timeAtDownEvent;
        private bool _isDown;

        private CanvasGroupAlphaTween _releaseFadeOutTween;
        private CanvasGroupAlphaTween _pressFadeOutTween;
        private CanvasGroupAlphaTween _wellDoneFadeOutTween;
        private CanvasGroupAlphaTween _youTryFadeOutTween;
        
        private BackAndForthTween _holdFadeTween;
        
        protected override void DelayedAwake()
        {
            D.gameEvents.playerInputDown += OnPlayerInputDown;
            D.gameEvents.playerInputUp += OnPlayerInputUp;
            D.gameEvents.reachedSecondSlowDown += OnReachedSecondSlowDown;

            D.gameEvents.changedTutorialPhase += OnChangedTutorialPhase;
            D.gameEvents.reversedPlayerCompletely += ShowHoldUI;
            D.gameEvents.completedTutorial += OnCompletedTutorial;
            D.gameEvents.playerLostAllLives += HideHoldUI;
            
            _releaseFadeOutTween = CreateFadeOutTween(_releaseNow);
            _pressFadeOutTween = CreateFadeOutTween(_pressNow);
            _wellDoneFadeOutTween = CreateFadeOutTween(_wellDone);
            _youTryFadeOutTween = CreateFadeOutTween(_youTry);
            
            // The end listener is removed, so the hold prompt stays active at alpha 0 and can be
            // faded back in.
            _holdFadeTween = new BackAndForthTween(CreateFadeOutTween(_hold)
                .RemoveOnEndListener(), this);
            
            // All four prompts start at their faded-out end value.
            _releaseFadeOutTween.SnapToEnd();
            _pressFadeOutTween.SnapToEnd();
            _wellDoneFadeOutTween.SnapToEnd();
            _youTryFadeOutTween.SnapToEnd();
        }
        
        protected override void OnDestroyedAfterAwake()
        {
            D.gameEvents.playerInputDown -= OnPlayerInputDown;
            D.gameEvents.playerInputUp -= OnPlayerInputUp;
            D.gameEvents.reachedSecondSlowDown -= OnReachedSecondSlowDown;

            D.gameEvents.changedTutorialPhase -= OnChangedTutorialPhase;
            D.gameEvents.reversedPlayerCompletely -= ShowHoldUI;
            D.gameEvents.completedTutorial -= OnCompletedTutorial;
            D.gameEvents.playerLostAllLives -= HideHoldUI;
        }

        private CanvasGroupAlphaTween CreateFadeOutTween(GameObject target)
        {
            // Every target needs a CanvasGroup.
            return new CanvasGroupAlphaTween()
                .WithTarget(target.GetComponent<CanvasGroup>())
                .From(1.0f)
                .To(0.0f)
                .InDuration(0.4f)
                .CapDeltaTime()
                .WithOnEndListener(() => target.SetActive(false));
        }

        private void OnChangedTutorialPhase(TutorialState.Phase newPhase)
        {
            // Each prompt is snapped visible when its slowdown begins and faded when the next
            // phase starts. "Release now" covers FirstSlowdown to FirstFly, "press now" covers
            // reachedSecondSlowDown to SecondRotation, and "you try" covers LastSlowdown to Free.
            if (newPhase == TutorialState.Phase.FirstFly)
            {
                _releaseFadeOutTween.Run(this);
            }
            else if (newPhase == TutorialState.Phase.FirstSlowdown)
            {
                Sounds.Hint.Play();
                _releaseFadeOutTween.SnapToStart();
            }
            else if (newPhase == TutorialState.Phase.SecondRotation)
            {
                _pressFadeOutTween.Run(this);
            }
            else if (newPhase == TutorialState.Phase.LastSlowdown)
            {
                Sounds.Hint.Play();
                _youTryFadeOutTween.SnapToStart();
            }
            else if (newPhase == TutorialState.Phase.Free)
            {
                // The "you try" prompt lingers for 0.5 s of real time before fading.
                StartCoroutine(FadeOutYouTry());
            }
        }

        private IEnumerator FadeOutYouTry()
        {
            yield return new WaitForSecondsRealtime(0.5f);
            _youTryFadeOutTween.Run(this);
        }

        private void OnReachedSecondSlowDown()
        {
            Sounds.Hint.Play();
            _pressFadeOutTween.SnapToStart();
        }

        private void OnPlayerInputDown()
        {
            // Unscaled time keeps the hold measurement independent of the slowed tutorial time.
            _timeAtDownEvent = Time.unscaledTime;
            _isDown = true;
        }

        private void OnPlayerInputUp()
        {
            _isDown = false;
        }

        private void ShowHoldUI()
        {
            // Runs the wrapped 1-to-0 fade backwards to bring the hold prompt up; HideHoldUI runs
            // it forward.
            _holdFadeTween.RunBackwards();
        }
        
        private void HideHoldUI()
        {
            _holdFadeTween.RunForward();
        }
        
        private void OnCompletedTutorial()
        {
            StartCoroutine(OnCompletedTutorialCoroutine());
        }

        private IEnumerator OnCompletedTutorialCoroutine()
        {
            Sounds.Hint.Play();
            _wellDoneFadeOutTween.SnapToStart();

            // A scaled-time wait, unlike the realtime waits used elsewhere in the tutorial.
            yield return new WaitForSeconds(WELL_DONE_DISPLAY_TIME);

            yield return _wellDoneFadeOutTween.Run(this);
            
            // Deactivating the UI object also stops the coroutines running on it.
            gameObject.SetActive(false);
        }

        protected override void DelayedUpdate()
        {
            // For example, a press at 10.0 s of real time hides the prompt from the first frame
            // after 11.0 s. The call is re-issued every frame until release.
            if (_isDown && Time.unscaledTime - _timeAtDownEvent > MIN_HOLD_TIME_TO_HIDE_HAND)
            {
                HideHoldUI();
            }
        }
    }
}
