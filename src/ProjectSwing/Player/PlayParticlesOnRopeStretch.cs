/*
 * Plays the particle system on this object while the player's rope is stretched taut, and stops it
 * when the rope disconnects. Awake finds the PlayerMain above it and subscribes to that rope's
 * events. If there is no PlayerMain, the object destroys itself, and OnDestroy unsubscribes only
 * when a rope was found.
 */
using UnityEngine;

namespace ProjectSwing.Player {
    public class PlayParticlesOnRopeStretch : MonoBehaviour {
        private Rope _rope;
        private ParticleSystem _ps;
    
        private void Awake() {
            _ps = GetComponent<ParticleSystem>();
            var player = GetComponentInParent<PlayerMain>();
            if(player != null) {
                _rope = player.rope;
                _rope.stretched += OnStretched;
                _rope.disconnected += OnDisconnected;
                

            } else {
                Destroy(gameObject);
            }
        }

        private void OnEnable() {
            _ps.Stop();
        }

        private void OnDestroy() {
            if(_rope == null) {
                return;
            }
            _rope.stretched -= OnStretched;
            _rope.disconnected -= OnDisconnected;
        }

        private void OnStretched() {
            _ps.Play();
        }

        private void OnDisconnected() {
            _ps.Stop();
        }
    }
}
