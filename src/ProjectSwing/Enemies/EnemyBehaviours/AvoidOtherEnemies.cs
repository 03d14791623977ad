/*
 * Pushes an enemy's rigidbody away from nearby enemies. Each instance copies the static list of
 * registered enemies in Awake and then adds its own transform, and it removes that transform on
 * destroy. Because the copy is never refreshed, an enemy only avoids those that awoke before it.
 * The owning state must call Move each update for the forces to apply.
 */
using System.Collections.Generic;
using ProjectSwing.GameEvents;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class AvoidOtherEnemies : MonoBehaviour
    {
        private const float ENEMY_PUSH_RADIUS = 7f;
        private const float AVOIDANCE_FACTOR = 1f;
        public static readonly List<Transform> allEnemies = new List<Transform>();
        private Rigidbody2D _rigidbody;

        private readonly List<Transform> _enemiesToAvoid = new List<Transform>();

        private void Awake()
        {
            _enemiesToAvoid.AddRange(allEnemies);
            allEnemies.Add(transform);
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        private void OnDestroy()
        {
            allEnemies.Remove(transform);
        }

        public void Move()
        {
            // Destroyed transforms compare as false under Unity's bool conversion and are removed.
            // The loop runs backward so that each removal does not shift indices still to be
            // visited.
            for (int i = _enemiesToAvoid.Count - 1; i >= 0; i--)
            {
                if (!_enemiesToAvoid[i])
                {
                    _enemiesToAvoid.RemoveAt(i);
                }
            }

            foreach (Transform enemy in _enemiesToAvoid)
            {
                Vector3 dir = transform.position - enemy.position;
                float sqrMagnitude = dir.sqrMagnitude;
                // Two enemies on the same spot have no direction to push along, so they are
                // skipped.
                if (sqrMagnitude > 0 && sqrMagnitude < ENEMY_PUSH_RADIUS * ENEMY_PUSH_RADIUS)
                {
                    float magnitude = Mathf.Sqrt(sqrMagnitude);
                    // The push grows linearly as enemies get closer: at 3 units apart the force is
                    // 7 - 3 = 4 along the unit direction away from the other enemy, and at the
                    // radius it falls to zero.
                    float distanceToGo = ENEMY_PUSH_RADIUS - magnitude;

                    Vector3 force = dir / magnitude;
                    _rigidbody.AddForce(force * distanceToGo * AVOIDANCE_FACTOR);
                }
            }
        }
    }
}
