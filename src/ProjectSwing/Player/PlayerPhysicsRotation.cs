/*
 * While the rope is attached, steers the rigidbody's spin so the ship turns toward its direction
 * of travel, offset by the equipped spaceship's rotationWhileSwinging. Attached records the
 * current angular velocity and tweens an effect weight from 0 to 1 over 0.75 s, and Detached snaps
 * it back to 0. DelayedFixedUpdate does nothing while the weight is 0; otherwise it blends from
 * the recorded spin toward a target spin taken from the angle between travel direction and ship
 * facing.
 */
using System;
using RenveVex.Tweening;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using ProjectSwing.Initialization;
using ProjectSwing.Shop.Backend;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PlayerPhysicsRotation : DependentMonoBehaviour, IAttachListener {
        private const float ACCELERATE_DURATION = .75f;
        /// <summary>
        /// Makes the effect grow with speed squared and reach full strength at speed 50: speed 25
        /// gives 625/2500 = 0.25.
        /// </summary>
        private const float VELOCITY_EFFECT_FACTOR = 1 / (50f * 50f);

        private const float START_ANGLE_BIAS = 0.2f;

        private const float EXTRA_ROTATIOIN = -18f;

        private Rigidbody2D _rigidbody;

        private BackAndForthTween _effectTweener;
        private float _effect;

        private float _startAngularVelocity;


        private float _spaceshipRotation;

        protected override void DelayedAwake() {
            _effectTweener = new BackAndForthTween(new ActionTween()
                .WithTarget(new Action<float>(t => _effect = t))
                .From(0)
                .To(1)
                .WithEasing(Easing.EaseOutSine)
                .InDuration(ACCELERATE_DURATION), null);

            _rigidbody = GetComponentInChildren<Rigidbody2D>();

            D.saveBroadcaster.usedSpaceshipIdChanged += UpdateSpaceshipRotation;
            UpdateSpaceshipRotation();
        }

        protected override void OnDestroyedAfterAwake() {
            D.saveBroadcaster.usedSpaceshipIdChanged -= UpdateSpaceshipRotation;
        }

        private void UpdateSpaceshipRotation() {
            var product = D.shop.GetEquippedSpaceship();

            // The equipped product's information must be a SpaceshipInformation or the cast
            // throws; the value is refreshed whenever usedSpaceshipIdChanged fires.
            _spaceshipRotation = ((SpaceshipInformation)product.information).rotationWhileSwinging;
        }

        protected override void DelayedFixedUpdate() {
            if(Mathf.Approximately(_effect, 0f) == false) {
                Vector3 currentMoveDir = Quaternion.Euler(0, 0, -_spaceshipRotation) * _rigidbody.velocity.normalized;
                // The facing is turned by a share of the starting spin that fades as the weight
                // rises: a start spin of 300 turns it by 60 degrees at weight 0 and by 0 at weight
                // 1.
                Vector3 spaceshipStartDir = Quaternion.Euler(0, 0, _startAngularVelocity * START_ANGLE_BIAS * (1 - _effect)) * transform.right.normalized;

                float angle = Vector2.SignedAngle(currentMoveDir, spaceshipStartDir);

                // Pushes the angle 18 degrees further in its own sign: +30 becomes 48, -30 becomes
                // -48, and 0 becomes -18.
                if(angle > 0) {
                    angle -= EXTRA_ROTATIOIN;
                } else {
                    angle += EXTRA_ROTATIOIN;
                }

                float velocityEffect = Mathf.Clamp01(_rigidbody.velocity.sqrMagnitude * VELOCITY_EFFECT_FACTOR);
                // The target is -10 degrees per second per degree of angle, so an angle of 48
                // gives -480; the weight is the effect times the speed factor, so a slow ship
                // keeps most of its starting spin.
                _rigidbody.angularVelocity = Mathf.Lerp(_startAngularVelocity, -angle * 10, _effect * velocityEffect);
            }
        }

        public void Attached() {
            _startAngularVelocity = _rigidbody.angularVelocity;
            _effectTweener.RunForward();
        }

        public void Detached() {
            _effectTweener.SnapToStart();
        }
    }
}
