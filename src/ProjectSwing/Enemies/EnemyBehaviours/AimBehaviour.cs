/*
 * Aiming state for an enemy with a gun. While the enemy stays inside the camera's vertical bounds,
 * it turns the gun toward the player and, once shooting is allowed, builds a charge over one
 * second. It returns Shooting when the gun is close to the player's direction and fully charged.
 * Leaving the camera band, or a true HitCenter check, sends it back to Pursuing. Outside Aiming,
 * DelayedUpdate drains the charge over two seconds, and the ChargeIndicator shows the level
 * throughout.
 */
using ProjectSwing.CameraControl;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class AimBehaviour : EnemyBehaviour
    {
        private const float ANGLE_SHOOT_THRESHOLD = 15;

        private const float GUN_ROTATION_SPEED = 20;
        private const float ROTATION_LENGTH_SPEED_FACTOR = 10;

        private const float MIN_TIME_PLAYED_BEFORE_SHOOT = 3f;

        private const float ENTER_AIM_EDGE_DIST = 5;
        private const float LEAVE_AIM_EDGE_DIST = 0;
        private const float CHARGE_UP_DURATION = 1;
        private const float CHARGE_DOWN_DURATION = 2;

        [SerializeField]
        private Transform _gun;

        [SerializeField]
        private ChargeIndicator _chargeIndicator;

        /// <summary>
        /// ChangeCharge keeps this between 0 and 1, and 1 means ready to fire.
        /// </summary>
        private float _currentCharge;
        private bool _shouldChargeDown;

        private KeepUpright _keepUpright;

        protected override void DelayedAwake()
        {
            _keepUpright = GetComponent<KeepUpright>();
        }

        protected override void DelayedUpdate()
        {
            if (_shouldChargeDown)
            {
                ChangeCharge(-1, CHARGE_DOWN_DURATION);
            }
        }

        public override void OnChangedState(State prevState, State newState)
        {
            if (newState != State.Aiming)
            {
                _shouldChargeDown = true;
            }
            else
            {
                _shouldChargeDown = false;
            }
        }

        public override State OnUpdate()
        {
            if (ShouldLeaveAim())
            {
                return State.Pursuing;
            }

            _keepUpright.Move();

            var playerPos = D.playerPosTracker.currentPosition;
            var vectorToPlayer = playerPos - _gun.position;
            var angle = Vector2.SignedAngle(vectorToPlayer, _gun.right);
            var absAngle = Mathf.Abs(angle);

            // The turn speed grows with the remaining angle and is capped so the gun never
            // overshoots. For example, a 30 degree error at a deltaTime of 0.02 gives (10 * 30 +
            // 20) * 0.02 = 6.4 degrees this frame.
            var rotationAmount = (ROTATION_LENGTH_SPEED_FACTOR * absAngle + GUN_ROTATION_SPEED) * Time.deltaTime;
            rotationAmount = Mathf.Min(absAngle, rotationAmount);
            // A positive SignedAngle means gun.right lies counterclockwise of the player
            // direction, so a negative z rotation turns the gun back toward the player.
            if (angle > 0)
            {
                rotationAmount *= -1;
            }
            _gun.Rotate(0, 0, rotationAmount);

            // Charging starts only after 3 seconds of the round and never during the tutorial.
            // Before that, while aiming, the charge stays where it is.
            if (ShouldShoot())
            {
                ChangeCharge(1, CHARGE_UP_DURATION);
            }

            // The angle still left after this frame's turn, which must be within 15 degrees before
            // the shot checks run.
            var distToAngle = absAngle - Mathf.Abs(rotationAmount);
            if (distToAngle <= ANGLE_SHOOT_THRESHOLD)
            {
                // A true HitCenter leaves aiming for Pursuing before any shot is considered.
                if (EnemyUtility.HitCenter(_gun, playerPos))
                {
                    return State.Pursuing;
                }
                
                if (ShouldShoot() && _currentCharge >= 1)
                {
                    // Firing spends the whole charge and updates the indicator at once.
                    _currentCharge = 0;
                    _chargeIndicator.SetCharge(_currentCharge);

                    return State.Shooting;
                }
            }

            return State.Aiming;
        }

        private void ChangeCharge(float multiplier, float duration)
        {
            // The charge moves by deltaTime / duration each frame. For example, at a deltaTime of
            // 0.02 it rises 0.02 while charging up and falls 0.01 while charging down.
            _currentCharge += (Time.deltaTime / duration) * multiplier;
            _currentCharge = Mathf.Clamp(_currentCharge, 0, 1);
            _chargeIndicator.SetCharge(_currentCharge);
        }

        private bool ShouldShoot()
        {
            return D.timePlayedTracker.timePlayedThisRound >= MIN_TIME_PLAYED_BEFORE_SHOOT && !D.tutorialState.isRunningTutorial;
        }

        public bool ShouldEnterAim()
        {
            var height = transform.position.y;
            // Entry needs 5 units of margin from both camera edges; leaving checks only the raw
            // edges, so the enemy does not flip back and forth.
            return height < CameraUtility.GetCameraTop() - ENTER_AIM_EDGE_DIST && height > CameraUtility.GetCameraBottom() + ENTER_AIM_EDGE_DIST;
        }

        private bool ShouldLeaveAim()
        {
            var height = transform.position.y;
            return height > CameraUtility.GetCameraTop() || height < CameraUtility.GetCameraBottom();
        }
    }
}
