/*
 * Turns each collision of a living player, except with the Scoreline layer, into an impact force
 * and raises it through InvokePlayerCollided. The force then sets the feedback: an impact sound
 * above 4 whose volume grows with force, and a scaled particle burst at 15 or more.
 */
using Beldaria.Utility;
using Beldaria.Audio;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PlayerCollisionHandler : MonoBehaviour {

        private const float IMPACT_FORCE_BEFORE_SOUNDS = 4f;
		private const float IMPACT_FORCE_BEFORE_PARTICLES = 15f;
		private const float PARTICLES_SCALE_FACTOR = .02f;
        private const float PARTICLE_LIFE_TIME = 4f;
        private const float MAX_PARTICLES_SCALE = 1f;

        [SerializeField] GameObject _particles;

        private int _scoreMarkerLayer;
        private PlayerMain _player;

        void Awake() {
            _player = GetComponent<PlayerMain>();
            // Looked up once by name; collisions with that layer produce no event, sound or
            // particles.
            _scoreMarkerLayer = LayerMask.NameToLayer("Scoreline");
        }

        private void OnCollisionEnter2D(Collision2D collision) {
            if(collision.gameObject.layer == _scoreMarkerLayer) {
                return;
            }

            if(_player.isAlive == false) {
                return;
            }

            // The relative velocity projected on the first contact's normal, so a glancing hit
            // gives a low force even at high speed.
            float impactForce = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity);
            D.gameEvents.InvokePlayerCollided(impactForce);

			if(impactForce > IMPACT_FORCE_BEFORE_SOUNDS) {
				var audioSource = Sounds.SaucerImpact.Play();

                // Volume is half the force-to-15 ratio, clamped to 1: force 6 gives 6/15 × 0.5 =
                // 0.2, force 30 or more gives 1.
                audioSource.volume = Mathf.Clamp01((impactForce / IMPACT_FORCE_BEFORE_PARTICLES) * .5f);
			}
			
            Vector2 position = collision.contacts[0].point;

			if(impactForce >= IMPACT_FORCE_BEFORE_PARTICLES) {
                // Spawned at the contact point with the prefab's rotation; z is then reset to the
                // prefab's z so the burst keeps the prefab's depth.
                var particles = Instantiate(_particles, position, _particles.transform.rotation);
                particles.transform.SetPosZ(_particles.transform.position.z);
                // 0.02 per unit of force, capped at 1: force 15 gives 0.3, force 50 or more gives
                // 1.
                particles.transform.localScale = Vector3.one * Mathf.Min(MAX_PARTICLES_SCALE, PARTICLES_SCALE_FACTOR * impactForce);
                Destroy(particles.gameObject, PARTICLE_LIFE_TIME);
			}
        }
    }
}
