/*
 * Watches an enemy's collisions. Every collision spins the rigidbody in proportion to the impact
 * speed, in a random direction. A hard enough hit from the player also triggers slow motion,
 * triples the body's velocity and raises a flag that Check reports until Reset clears it.
 */
using ProjectSwing.Player;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class CheckForPlayerCollision : MonoBehaviour
    {
        private const float IMPACT_EXAGGERATION = 3f;
        private const float MIN_IMPACT_FORCE_FOR_SLOWMO = 15;
        private const float ANGULAR_VELOCITY_FACTOR = 10f;

        private bool _shouldChangeToHitByPlayer;
        private Rigidbody2D _rigidbody;

        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        public bool Check()
        {
            if (_shouldChangeToHitByPlayer)
            {
                return true;
            }
            return false;
        }

        public void Reset()
        {
            _shouldChangeToHitByPlayer = false;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            // The impact speed is the relative velocity along the first contact's normal. For
            // example, 20 gives an angular velocity of 200, negated half the time.
            var impactSpeed = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity);
            _rigidbody.angularVelocity = impactSpeed * ANGULAR_VELOCITY_FACTOR;
            if (Random.value < 0.5f)
                _rigidbody.angularVelocity *= -1f;

            var hitPlayer = collision.collider.GetComponent<PlayerMain>();
            // Counts only when the colliding collider's own GameObject has a PlayerMain and the
            // impact speed is above 15.
            if (hitPlayer != null && impactSpeed > MIN_IMPACT_FORCE_FOR_SLOWMO)
            {
                D.slowMotion.TriggerSlowMotion();
                _rigidbody.velocity *= IMPACT_EXAGGERATION;
                _shouldChangeToHitByPlayer = true;
            }
        }
    }
}
