/*
 * Advances the tutorial through its phases by watching the player's position, velocity and input
 * each frame, and slows time near the moments the player must release or press. On tutorial start
 * it picks three connection points by nearness to the player, and later phases measure against
 * them in turn. In the slowdown phases, Physics2D.autoSimulation is turned off and physics is
 * stepped by hand with Physics2D.Simulate while the time scale on D.tutorialTime is eased. Each
 * branch that leaves such a phase turns automatic simulation back on, and every phase change goes
 * through D.tutorialState.ChangePhase.
 */
using System.Linq;
using Beldaria.Logging;
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using ProjectSwing.TimeScaleManagement;
using UnityEngine;
using Easing = Beldaria.Utility.Easing;
using Interpolator = Beldaria.Utility.Interpolator;
using MiscUtil = Beldaria.Utility.MiscUtil;
using Phase = ProjectSwing.Tutorial.TutorialState.Phase;
using Random = UnityEngine.Random;

namespace ProjectSwing.Tutorial
{
    public class TutorialPhaseDetector : DependentMonoBehaviour
    {
        /// <summary>
        /// The first release window lies between 0 and 95 degrees around the first point. Time
        /// slows over the last 10 degrees of it, from 95 down to 85.
        /// </summary>
        private const float SLOW_DOWN_ANGLE_THRESHOLD = 95.0f;
        private const float SLOW_DOWN_ANGLE_RANGE = 10.0f;
        private const float SLOW_DOWN_DIST_THRESHOLD = 4.0f;
        /// <summary>
        /// Distances are in world units measured against the second point's height. The slowdown is
        /// spread over 8 units, so the full slowdown is reached 4 units above that height.
        /// </summary>
        private const float SLOW_DOWN_DIST_RANGE = SLOW_DOWN_DIST_THRESHOLD + 4.0f;
        private const float ANGLE_THRESHOLD_TO_THIRD_POINT = 10.0f;

        
        /************                INSPECTOR                   ************/
        
        [SerializeField] private PlayerInput _playerInput;

        // #############

        private Vector3 _firstConnectionPoint;
        private Vector3 _secondConnectionPoint;
        private Vector3 _thirdConnectionPoint;

        private bool _wasWithinGrabDistanceLastFrame;

        private float _timeOfLastSlowDown;

        private Vector3? _prevDirToConnectionPoint;
        private float _totalAngleSpun;

        private Interpolator _finalTimeInterpolator;

        private float _angleDifference = float.MaxValue;
        
        private Rigidbody2D _rigidbody;

        /// <summary>
        /// Grabs at the second point are accepted only after 0.35 s of real time since the slowdown
        /// began.
        /// </summary>
        private bool enoughTimePassedSinceSlowDownToAllowInput => Time.unscaledTime > _timeOfLastSlowDown + 0.35f;

        protected override void DelayedAwake()
        {
            _rigidbody = GetComponent<Rigidbody2D>();
            D.gameEvents.startedTutorial += OnStartedTutorial;
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.gameEvents.startedTutorial -= OnStartedTutorial;
        }

        private void OnStartedTutorial()
        {
            // Every ConnectionPoint in the scene is gathered. Each pick uses
            // MiscUtil.FindClosestPointInList from the player's position and leaves out the
            // earlier picks.
            var connectionPoints = (from connector in FindObjectsOfType<ConnectionPoint>() select connector.transform.position).ToArray();

            _firstConnectionPoint = MiscUtil.FindClosestPointInList(transform.position, connectionPoints);
            // Exclusion compares Vector3 values with !=, so any other point at the same position
            // as an earlier pick is left out too.
            _secondConnectionPoint = MiscUtil.FindClosestPointInList(transform.position, connectionPoints.Where(p => p != _firstConnectionPoint));
            _thirdConnectionPoint = MiscUtil.FindClosestPointInList(transform.position, connectionPoints.Where(p => p != _firstConnectionPoint && p != _secondConnectionPoint));

            // A repeated tutorial measures its loop and its last slowdown afresh.
            _prevDirToConnectionPoint = null;
            _totalAngleSpun = 0;
            _angleDifference = float.MaxValue;
        }

        protected override void DelayedUpdate()
        {
            if (!D.tutorialState.isRunningTutorial) return;

            // Angle from the offset (player minus first point) to world up, counterclockwise
            // positive. A player directly right of the point gives +90, directly above gives 0,
            // and anywhere on the left gives a negative value. The 0 to 95 window therefore covers
            // the right side, from straight up to 5 degrees below horizontal.
            var angleWithFirstOnXYPlane = Vector2.SignedAngle(transform.position - _firstConnectionPoint, Vector2.up);
            
            var isWithinAngleRange = angleWithFirstOnXYPlane > 0 && angleWithFirstOnXYPlane < SLOW_DOWN_ANGLE_THRESHOLD;

            if (D.tutorialState.currentPhase == Phase.FirstRotation)
            {
                // The press counts only inside that window. Auto simulation goes off here, so
                // FirstSlowdown steps physics by hand.
                if (_playerInput.touchDown && isWithinAngleRange)
                {
                    Physics2D.autoSimulation = false;

                    _timeOfLastSlowDown = Time.unscaledTime;
                    D.tutorialState.ChangePhase(Phase.FirstSlowdown);
                }
            }
            else if (D.tutorialState.currentPhase == Phase.FirstSlowdown)
            {
                // Fraction of the last 10 degrees crossed: an angle of 95 gives 0, 90 gives 0.5,
                // and 85 or less gives 1. The time scale is eased from TUTORIAL_TIME_SCALE toward
                // 0 by that fraction.
                var normalizedAngleDifference = Mathf.Clamp01((SLOW_DOWN_ANGLE_THRESHOLD - angleWithFirstOnXYPlane) / SLOW_DOWN_ANGLE_RANGE);
                var timeScale = Easing.EaseOutSine(TutorialTime.TUTORIAL_TIME_SCALE, 0.0f, normalizedAngleDifference);
                
                D.tutorialTime.SetTimeScale(timeScale);
                // With auto simulation off, physics advances only through this call.
                Physics2D.Simulate(Time.deltaTime);
                
                // Releasing ends the slowdown and restores the tutorial time scale.
                if(!_playerInput.touchDown)
                {
                    Physics2D.autoSimulation = true;

                    D.tutorialTime.SetTimeScale(TutorialTime.TUTORIAL_TIME_SCALE);
                    D.tutorialState.ChangePhase(Phase.FirstFly);
                }
            }
            else if (D.tutorialState.currentPhase == Phase.FirstFly)
            {
                // Positive while the player is below the second point. Anything less than 4 units
                // below, or any height above, counts as grab range.
                var upwardsDistanceToSecond = _secondConnectionPoint.y - transform.position.y;
                var isWithinGrabDistance = upwardsDistanceToSecond < SLOW_DOWN_DIST_THRESHOLD;

                if (isWithinGrabDistance)
                {
                    // The time is recorded and the event raised only on the frame the player
                    // enters range.
                    if (!_wasWithinGrabDistanceLastFrame)
                    {
                        _timeOfLastSlowDown = Time.unscaledTime;
                        D.gameEvents.InvokeReachedSecondSlowDown();
                    }

                    // Fraction: 4 units below gives 0, level with the point gives 0.5, and 4 or
                    // more units above gives 1.
                    var normalizedDistanceDifference = Mathf.Clamp01((SLOW_DOWN_DIST_THRESHOLD - upwardsDistanceToSecond) / SLOW_DOWN_DIST_RANGE);
                    var timeScale = Easing.EaseOutSine(TutorialTime.TUTORIAL_TIME_SCALE, 0.0f, normalizedDistanceDifference);

                    D.tutorialTime.SetTimeScale(timeScale);
                    Physics2D.autoSimulation = false;
                    Physics2D.Simulate(Time.deltaTime);
                }
                else
                {
                    // Leaving range, for example by falling back, returns physics to automatic
                    // simulation at tutorial speed.
                    Physics2D.autoSimulation = true;
                    
                    D.tutorialTime.SetTimeScale(TutorialTime.TUTORIAL_TIME_SCALE);
                }

                // Requires a fresh press this frame (touchWasDown false), grab range and the 0.35
                // s delay. The switch sets the normal time scale directly, with no fade.
                if (!_playerInput.touchWasDown && _playerInput.touchDown && isWithinGrabDistance && enoughTimePassedSinceSlowDownToAllowInput)
                {
                    Physics2D.autoSimulation = true;
                    D.tutorialTime.SetTimeScale(TimeManager.normalTimeScale);
                    D.tutorialState.ChangePhase(Phase.SecondRotation);
                }

                _wasWithinGrabDistanceLastFrame = isWithinGrabDistance;
            }
            else if (D.tutorialState.currentPhase == Phase.SecondRotation)
            {
                var dirToConnectionPoint = transform.position - _secondConnectionPoint;

                // The first frame of the phase only stores a direction to measure from.
                if (_prevDirToConnectionPoint.HasValue)
                {
                    // Vector2.Angle is unsigned, so swinging either way adds up. The phase ends
                    // after more than 300 degrees once the velocity's signed angle to the third
                    // point is below 10, negatives included.
                    _totalAngleSpun += Vector2.Angle(dirToConnectionPoint, _prevDirToConnectionPoint.Value);

                    var dirToThird = _thirdConnectionPoint - transform.position;
                    var angleToThird = Vector2.SignedAngle(_rigidbody.velocity, dirToThird);

                    if (_totalAngleSpun > 300 && angleToThird < ANGLE_THRESHOLD_TO_THIRD_POINT)
                    {
                        Physics2D.autoSimulation = false;

                        D.tutorialState.ChangePhase(Phase.LastSlowdown);
                    }
                }

                _prevDirToConnectionPoint = dirToConnectionPoint;
            }
            else if (D.tutorialState.currentPhase == Phase.LastSlowdown)
            {
                var dirToThird = _thirdConnectionPoint - transform.position;
                var angleToThird = Vector2.SignedAngle(_rigidbody.velocity, dirToThird);
                
                // The target velocity angle is -15 degrees, and easing runs over a span of 25. A
                // difference of 25 or more gives 0, 12.5 gives 0.5, and 1.25 or less passes the
                // 0.95 exit.
                const float defaultVelocityAngle = -25.0f;
                const float offset = -15;
               

                var maxAngleDifference = Mathf.Abs(defaultVelocityAngle);
                var angleDifference = Mathf.Abs(offset - angleToThird);

                // _angleDifference holds the previous frame's difference; it starts at
                // float.MaxValue, so the first frame never counts. If the difference grows, the
                // target has been passed, so it is forced to 0: the fraction becomes 1 and the
                // phase ends this frame.
                if (angleDifference > _angleDifference)
                {
                    Log.Warning("Overshot!");
                    _angleDifference = 0.0f;
                }
                else _angleDifference = angleDifference;
                
                var normalizedAngleDifference = Mathf.Clamp01(1 - _angleDifference / maxAngleDifference);
                // Eases toward 0.05 instead of 0.
                var timeScale = Easing.EaseOutQuart(TutorialTime.TUTORIAL_TIME_SCALE, 0.05f, normalizedAngleDifference);
                
                D.tutorialTime.SetTimeScale(timeScale);
                Physics2D.Simulate(Time.deltaTime);

                if (normalizedAngleDifference > 0.95f)
                {
                    Physics2D.autoSimulation = true;

                    // Normal speed returns through TutorialTime's 4 s fade rather than at once.
                    D.tutorialTime.FadeInNormalTime();
                    D.tutorialState.ChangePhase(Phase.Free);
                }
            }
        }
    }
}
