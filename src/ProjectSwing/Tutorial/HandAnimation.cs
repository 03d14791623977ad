/*
 * Loops a pulsing tap hint made of a hand and a ring, and fades the whole hint in or out on
 * demand. DelayedAwake builds every tween once from the starting scales and Graphic components.
 * RunAnimation then repeats a press cycle: shrink the object, fade the ring in, hold, then
 * release. Show and Hide stop whatever coroutines are running before starting the appear or
 * disappear fades. The hand's disappear fade deactivates the object when it ends, and the ring's
 * appear fade restarts the loop when it ends. DelayedAwake must have run before Show or Hide,
 * since both use its tweens.
 */
using System.Collections;
using Beldaria.Tweening.Tweens;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.Tutorial
{
    public class HandAnimation : Initialization.DependentMonoBehaviour
    {
        /************                INSPECTOR                   ************/

        [SerializeField] private Transform _hand;
        [SerializeField] private Transform _ring;

        // ##############

        private LocalScaleTween _scaleDownTween;
        private LocalScaleTween _scaleUpTween;
        
        private GraphicAlphaTween _ringFadeInTween;
        private GraphicAlphaTween _ringFadeOutTween;
        private LocalScaleTween _ringScaleTween;

        private GraphicAlphaTween _handDisappearTween;
        private GraphicAlphaTween _ringDisappearTween;
        
        private GraphicAlphaTween _handAppearTween;
        private GraphicAlphaTween _ringAppearTween;

        private bool _isHiding;

        protected override void DelayedAwake()
        {
            // Shrinks this object to 88% of its starting scale over 0.3 s. The starting scale is
            // captured here, so later changes to localScale are not followed.
            _scaleDownTween = new LocalScaleTween()
                .From(transform.localScale)
                .To(transform.localScale * 0.88f)
                .WithTarget(transform)
                .InDuration(0.3f)
                .WithEasing(Beldaria.Utility.Easing.EaseOutSine)
                .CapDeltaTime();
                
            // The release stroke is derived from a clone of the shrink tween.
            _scaleUpTween = _scaleDownTween
                .Clone()
                .Reverse(false);
            
            _ringFadeInTween = new GraphicAlphaTween()
                .From(0.0f)
                .To(1.0f)
                .WithTarget(_ring.GetComponent<Graphic>())
                .InDuration(0.15f)
                .WithEasing(Beldaria.Utility.Easing.EaseOutSine)
                .CapDeltaTime();

            // The ring fade-out is cloned from the 0.15 s fade-in and given a longer 0.2 s
            // EaseOutExpo curve. _ringScaleTween reuses that duration and easing, so the ring
            // shrinks to 0.4 while it fades.
            _ringFadeOutTween = _ringFadeInTween
                .Clone()
                .Reverse(false)
                .WithEasing(Beldaria.Utility.Easing.EaseOutExpo)
                .InDuration(0.2f);

            // Puts the ring at the fade-in's start value of 0, so it is hidden until the first
            // press of the loop.
            _ringFadeInTween.SnapToStart();

            _ringScaleTween = new LocalScaleTween()
                .From(_ring.localScale)
                .To(Vector3.one * 0.4f)
                .WithTarget(_ring)
                .InDuration(_ringFadeOutTween.duration)
                .WithEasing(_ringFadeOutTween.easing)
                .CapDeltaTime();

            // The hand fades 1 to 0 over 0.5 s and then deactivates the whole object. Hide relies
            // on this to end in the inactive state that Show checks for.
            _handDisappearTween = new GraphicAlphaTween()
                .From(1.0f)
                .To(0.0f)
                .WithTarget(_hand.GetComponent<Graphic>())
                .InDuration(0.5f)
                .WithEasing(Beldaria.Utility.Easing.EaseOutSine)
                .CapDeltaTime()
                .WithOnEndListener(() => gameObject.SetActive(false));

            _ringDisappearTween = _handDisappearTween
                .Clone()
                .WithTarget(_ring.GetComponent<Graphic>());

            // The appear fade drops the end listener, so appearing does not deactivate the object.
            _handAppearTween = _handDisappearTween
                .Clone()
                .Reverse(false)
                .RemoveOnEndListener();

            // Only the ring's appear fade carries this listener, so the pulse loop resumes once
            // the ring has faded in after Show.
            _ringAppearTween = _handAppearTween
                .Clone()
                .WithTarget(_ring.GetComponent<Graphic>())
                .WithOnEndListener(() => StartCoroutine(RunAnimation()));
        }

        protected override void DelayedOnEnable()
        {
            StartCoroutine(RunAnimation());
        }

        public void Show()
        {
            // Does nothing while the object is already active, so repeated calls do not restart
            // the fade.
            if (!gameObject.activeSelf)
            {
                // Resets ring scale, hand scale and ring alpha to the start of the cycle, so a
                // loop interrupted by Hide does not resume mid-pulse.
                _ringScaleTween.SnapToStart();
                _scaleDownTween.SnapToStart();
                _ringFadeInTween.SnapToStart();
                
                gameObject.SetActive(true);
                // Clearing the flag lets a later Hide run again.
                _isHiding = false;

                // Stopping coroutines after SetActive(true) and before the appear fades are run
                // ends any RunAnimation loop already on this behaviour. The loop is then restarted
                // by _ringAppearTween's end listener.
                StopAllCoroutines();

                _handAppearTween.Run(this);
                _ringAppearTween.Run(this);
            }
        }

        public void Hide()
        {
            // _isHiding stops repeated Hide calls from restarting the 0.5 s fade; it stays true
            // until Show.
            if (!_isHiding && gameObject.activeSelf)
            {
                _isHiding = true;
                StopAllCoroutines();

                _ringDisappearTween.Run(this);
                _handDisappearTween.Run(this);
            }
        }

        /// <summary>
        /// The ring fade-in starts 0.1 s before the 0.3 s shrink finishes, and the press is held
        /// for 1.2 s. Then the ring fades and shrinks while the hand scales back up during the
        /// closing 0.5 s pause. The loop never exits on its own; StopAllCoroutines in Show or Hide
        /// ends it.
        /// </summary>
        private IEnumerator RunAnimation()
        {
            while (true)
            {
                // Reset on each pass, since the previous pass left the ring at scale 0.4.
                _ringScaleTween.SnapToStart();
                _scaleDownTween.Run(this);

                yield return new WaitForSecondsRealtime(_scaleDownTween.duration - 0.1f);

                // Run's result is yielded, so the 1.2 s hold follows this step.
                yield return _ringFadeInTween.Run(this);

                yield return new WaitForSecondsRealtime(1.2f);

                _ringFadeOutTween.Run(this);
                _ringScaleTween.Run(this);
                _scaleUpTween.Run(this);

                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
    }
}
