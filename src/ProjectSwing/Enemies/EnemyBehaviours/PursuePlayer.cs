/*
 * Moves an enemy along the player's recorded path. The owning state calls Move once per update; it
 * ramps an acceleration factor, picks a target from the position history, and moves the rigidbody
 * straight toward that target at a speed that rises with the furthest segment reached. Targets are
 * recomputed only every tenth frame, staggered by an index each instance takes from a static
 * counter, or on the next call after ForceGetTarget. Move returns Aiming when the aim component
 * allows it and nothing on the Default layer lies between the enemy and the player.
 */
using System.Collections.Generic;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class PursuePlayer : MonoBehaviour
    {
        public const float CATCH_UP_DISTANCE = 150f;

        private const float INITIAL_ACCELERATION = 0.5f;
        private const int GET_TARGET_FRAME_INTERVAL = 10;

        private Rigidbody2D _rigidbody;
        private float _accelerationFactor;
        private AimBehaviour _aimBehaviour;

        /// <summary>
        /// Shared by all instances and reset at each round start, so enemies created after a reset
        /// take indexes from zero again.
        /// </summary>
        private static int _enemyCount;
        private int _index;

        private float _width;
        private int _nextFrameToGetTarget;
        private bool _forceGetTarget;
        private Vector3 _currentTarget;

        /// <summary>
        /// 5 units per second plus 0.5 per segment, capped at 12: segment 4 gives 7, and segment 14
        /// or later gives 12.
        /// </summary>
        private static float GetMovementSpeed(int segmentIndex)
        {
            return Mathf.Min(12f, 5f + 0.5f * segmentIndex);
        }

        private void Awake()
        {
            _index = _enemyCount;
            _enemyCount++;

            _rigidbody = GetComponent<Rigidbody2D>();
            _aimBehaviour = GetComponent<AimBehaviour>();
            _width = GetComponent<CircleCollider2D>().radius;
            D.gameEvents.aboutToStartNewRound += OnAboutToStartNewRound;
        }

        private void OnDestroy()
        {
            D.gameEvents.aboutToStartNewRound -= OnAboutToStartNewRound;
        }

        private void OnAboutToStartNewRound()
        {
            _enemyCount = 0;
        }

        public State Move()
        {
            if (!D.playerPosTracker.hasValidPosition)
            {
                return State.Pursuing;
            }

            // Starts at zero and gains 0.5 per second, reaching full speed after 2 seconds; it is
            // never lowered again.
            _accelerationFactor = Mathf.Min(1, _accelerationFactor + INITIAL_ACCELERATION * Time.deltaTime);
            _currentTarget = GetTarget();

            MoveTowardsTarget(_currentTarget);

            if (_aimBehaviour.ShouldEnterAim())
            {
                Vector3 playerPos = D.playerPosTracker.currentPosition;
                if (!EnemyUtility.HitCenter(transform, playerPos))
                {
                    return State.Aiming;
                }
            }

            return State.Pursuing;
        }

        public void ForceGetTarget()
        {
            _forceGetTarget = true;
        }

        private void MoveTowardsTarget(Vector2 target)
        {
            Vector3 playerPos = D.playerPosTracker.currentPosition;
            float diffY = Mathf.Abs(playerPos.y - transform.position.y);
            // A vertical gap over 150 teleports the enemy to exactly 150 below the player, whether
            // it was above or below, and skips normal movement for that update.
            if (diffY > CATCH_UP_DISTANCE)
            {
                _rigidbody.position = _rigidbody.position.SetY(playerPos.y - CATCH_UP_DISTANCE);
                return;
            }

            Vector2 dir = target - _rigidbody.position;
            float movementSpeed = GetMovementSpeed(D.roundProgressTracker.furthestReachedSegment);
            float distanceToMove = movementSpeed * _accelerationFactor * Time.deltaTime;

            // The clamp makes the enemy stop on the target instead of overshooting it.
            distanceToMove = Mathf.Min(dir.magnitude, distanceToMove);
            _rigidbody.position += dir.normalized * distanceToMove;
        }

        private Vector3 GetTarget()
        {
            // Example: index 3 recomputes on frames where frameCount + 3 is a multiple of 10, such
            // as 7, 17 and 27, and returns the cached target otherwise.
            if (!_forceGetTarget && (Time.frameCount + _index) % GET_TARGET_FRAME_INTERVAL != 0)
            {
                return _currentTarget;
            }

            _forceGetTarget = false;

            List<Vector3> playerPosHistory = D.playerPosTracker.positionHistory;

            if (playerPosHistory.Count == 0)
            {
                // With an empty history the target is the enemy's own position, so it stays still.
                return transform.position;
            }

            // Scans from the newest point back toward the one closest to the enemy and returns the
            // newest point with a clear, width-wide path; the closest point itself is never
            // tested.
            int index = MiscUtil.FindIndexOfClosestPointInList(transform.position, playerPosHistory);

            for (int i = playerPosHistory.Count - 1; i >= 0; i--)
            {
                if (i <= index)
                {
                    break;
                }

                if (EnemyUtility.IsClearPathToTarget(transform, playerPosHistory[i], _width))
                {
                    return playerPosHistory[i];
                }
            }

            // If no point is clear, it falls back to the point just after the closest one, clamped
            // to the last index.
            return playerPosHistory[Mathf.Min(playerPosHistory.Count - 1, index + 1)];
        }
    }
}
