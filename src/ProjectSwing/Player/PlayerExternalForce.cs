/*
 * Pushes the player away when connectionPointExploded fires for a DespawningPoint within 12 units.
 * The impulse points from that point toward this object, and its size is 100 divided by the
 * distance, so nearer explosions push harder.
 */
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PlayerExternalForce : DependentMonoBehaviour {

        private const float CONNECTION_POINT_EXPLOSION_RADIUS = 12;
        private const float CONNECTION_POINT_EXPLOSION_FORCE = 100;

        private Rigidbody2D _rigidbody;
        
        protected override void DelayedAwake() {
            // The rigidbody is found on this object or one of its parents.
            _rigidbody = GetComponentInParent<Rigidbody2D>();
            
            D.gameEvents.connectionPointExploded += OnConnectionPointExploded;
        }

        protected override void OnDestroyedAfterAwake() {
            D.gameEvents.connectionPointExploded -= OnConnectionPointExploded;
        }

        private void OnConnectionPointExploded(
            DespawningPoint despawningPoint) {

            Vector3 diffVector = transform.position - despawningPoint.transform.position;
            float distance = diffVector.magnitude;
            
            // outside valid range
            if(distance > CONNECTION_POINT_EXPLOSION_RADIUS) {
                return;
            }

            // Dividing by the distance already computed gives the unit direction; at distance 4
            // the impulse is 25, at 12 about 8.3.
            Vector3 directionVector = diffVector / distance;
            float force = CONNECTION_POINT_EXPLOSION_FORCE / distance;
            
            _rigidbody.AddForce(directionVector * force, ForceMode2D.Impulse);
        }
    }
}
