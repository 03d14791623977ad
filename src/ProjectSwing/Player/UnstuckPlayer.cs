/*
 * Nudges the player free when a collision lasts too long. If contact continues more than two
 * seconds after it began, an impulse of 15 along the summed contact normals pushes the body away.
 * The timer then restarts, so the push repeats every two seconds while the player stays stuck.
 */
using UnityEngine;

namespace ProjectSwing.Player {
    [RequireComponent(typeof(PlayerMain))]
    public class UnstuckPlayer : MonoBehaviour {
        private const float BOUNCE_DELAY = 2f;
        private const float BOUNCE_FORCE = 15f;
        
        private float _collisionStartTime;
        private Rigidbody2D _rigidBody;
        
        private void Awake() {
            _rigidBody = GetComponent<Rigidbody2D>();
        }

        private void OnCollisionEnter2D(Collision2D collision) {
            _collisionStartTime = Time.time;
        }

        private void OnCollisionStay2D(Collision2D collision) {
            if(Time.time > (_collisionStartTime+ BOUNCE_DELAY)) {
                DoBounce(collision);
                _collisionStartTime = Time.time;
            }
        }

        private void DoBounce(Collision2D collision) {
            var contacts = new ContactPoint2D[collision.contactCount];
            collision.GetContacts(contacts);
            Vector2 normalSum = Vector2.zero;
            foreach(var contact in contacts) {
                normalSum += contact.normal;
            }
            // Summing the normals averages their direction; opposite normals that cancel give a
            // zero vector, so there is no push.
            _rigidBody.AddForce(normalSum.normalized*BOUNCE_FORCE, ForceMode2D.Impulse);
        }
    }
}
