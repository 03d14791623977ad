/*
 * Passes 2D trigger contacts to an IPickupable on the other collider and calls Pickup, unless the
 * parent PlayerMain is dead.
 */
using UnityEngine;

namespace ProjectSwing.Player {
    public class Collector : MonoBehaviour {

        private PlayerMain _player;

        private void Awake() {
            _player = GetComponentInParent<PlayerMain>();
        }

        private void OnTriggerEnter2D(Collider2D other) {
            // Only the Dead state blocks pickups; isDead stays false while the player is
            // Ressurecting.
            if (_player.isDead) {
                return;
            }

            var pickupable = other.GetComponent<IPickupable>();

            if (pickupable != null) {
                pickupable.Pickup();
            }
        }

    }
}
