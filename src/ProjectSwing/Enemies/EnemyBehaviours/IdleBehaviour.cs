/*
 * Idle pose for an enemy before the cereal is taken, and the alert that ends it. Entering Idle
 * starts a bobbing tween and, for the cereal owner, an arm swing. Owners show the box with the gun
 * hidden and the collider off; other enemies show the gun with the collider on. The tookCereal
 * event stops running coroutines and starts one that pops an exclamation mark, resets the arm,
 * shows the gun, enables the collider and sets the flag that OnUpdate turns into Pursuing. Leaving
 * Idle stops all coroutines on this component.
 */
using System.Collections;
using Beldaria;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class IdleBehaviour : EnemyBehaviour
    {
        /// <summary>
        /// Selects whether this enemy holds the box; it is also why the collider stays off while
        /// idle.
        /// </summary>
        [SerializeField] private bool _isCerealOwner = true;
        [SerializeField] private GameObject _exclamationMark;
        [SerializeField] private GameObject _cerealBox;
        [SerializeField] private GameObject _gun;
        [SerializeField] private Transform _arm;

        private LocalScaleTween exclamationTween;

        private PosTween _posTween;
        private LocalRotationTween _armTween;
        private Collider2D _collider;
        private Quaternion _originalArmRotation;

        private bool _changeToPursuing;

        /// <summary>
        /// The tweens are built from the pose at this moment: the arm swings 25 degrees either side
        /// of its rest rotation, and the body bobs 0.12 units along its up axis on either side of
        /// its starting world position.
        /// </summary>
        protected override void DelayedAwake()
        {
            _originalArmRotation = _arm.localRotation;
            _collider = GetComponent<Collider2D>();
            _exclamationMark.SetActive(false);

            _armTween = new LocalRotationTween()
                .WithTarget(_arm)
                .From(Quaternion.Euler(0f, 0f, 25f) * _arm.localRotation)
                .To(Quaternion.Euler(0f, 0f, -25f) * _arm.localRotation)
                .InDuration(2f)
                .WithEasing(Easing.EaseInOutSine)
                .WithPlayMode(PlayMode.PingPong);

            _posTween = new PosTween()
                .WithTarget(transform)
                .From(transform.position + transform.up * 0.12f)
                .To(transform.position - transform.up * 0.12f)
                .WithEasing(Easing.EaseInOutSine)
                .WithPlayMode(PlayMode.PingPong)
                .InDuration(0.7f);

            // Pulses the mark from 0.8 to 1.2 of its authored scale and back once.
            exclamationTween = new LocalScaleTween()
                .WithTarget(_exclamationMark.transform)
                .From(_exclamationMark.transform.localScale * 0.8f)
                .To(_exclamationMark.transform.localScale * 1.2f)
                .WithPlayMode(PlayMode.PingPongOnce)
                .WithEasing(Easing.EaseOutExpo)
                .InDuration(0.4f);

            D.gameEvents.tookCereal += OnTookCereal;
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.gameEvents.tookCereal -= OnTookCereal;
        }

        public override State OnUpdate()
        {
            if (_changeToPursuing)
            {
                return State.Pursuing;
            }

            return State.Idle;
        }

        public override void OnChangedState(State prevState, State newState)
        {
            if (newState == State.Idle)
            {
                _changeToPursuing = false;
                _posTween.Run(this);

                if (_isCerealOwner)
                {
                    _armTween.Run(this);
                }

                _cerealBox.SetActive(_isCerealOwner);
                _gun.SetActive(!_isCerealOwner);
                _collider.enabled = !_isCerealOwner;
            }
            else
            {
                StopAllCoroutines();
            }
        }

        private void OnTookCereal()
        {
            // The idle tweens are stopped first so they cannot overwrite the arm reset that
            // follows.
            StopAllCoroutines();
            StartCoroutine(TransitionToPursuingCoroutine());
        }

        private IEnumerator TransitionToPursuingCoroutine()
        {
            _exclamationMark.SetActive(true);
            // Waits for the pulse to finish before the enemy arms itself.
            yield return exclamationTween.Run(this);
            _exclamationMark.SetActive(false);

            // The swing may have left the arm at any angle, so it is put back to rest before the
            // gun shows.
            _arm.localRotation = _originalArmRotation;
            _gun.SetActive(true);

            _collider.enabled = true;
            _changeToPursuing = true;
        }
    }
}
