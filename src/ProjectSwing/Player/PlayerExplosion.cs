/*
 * Plays the player's death and respawn visuals as coroutines that PlayerMain starts and waits on.
 * Explode hides the live visuals and trail and spawns a loose copy of the visuals. It strips the
 * copy's scripts and particle systems and turns each of its sprites into a free physics fragment
 * flung back against the impact. It then raises InvokePlayerExploded, fades the copy out and
 * destroys it after one second. RespawnPlayer moves the rigidbody to the tracked respawn position,
 * waits one physics step, re-enables and fades in the visuals, and schedules a cleared trail to
 * return a second later.
 */
using System.Collections;
using Beldaria.Audio;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PlayerExplosion : MonoBehaviour {

        /// <summary>
        /// Negative, so fragments fly back against the impact; adding Random.value × 0.25 gives
        /// each fragment a multiplier between -2 and -1.75.
        /// </summary>
        private const float CURRENT_FORCE_MULTIPLIER = -2;
        private const float RANDOM_FORCE_ADDITION = 0.25f;
        private const float TIME_UNTIL_RESPAWN = 1f;
        private const float FADE_TIME = 1f;

        private const float MIN_ANGULAR_VELOCITY = 360f;
        private const float MAX_ANGULAR_VELOCITY = 1000f;
        private const float ANGLE_SPREAD = 70f;

        [SerializeField] private ParticleSystem _explodeParticles;

        [SerializeField] Vector3 _respawnOffset;
        
        private PlayerVisuals _playerVisuals;
        private Rigidbody2D _playerRigidbody;
        private PlayerTrail _playerTrail;

        private void Awake() {
            _playerVisuals = GetComponentInChildren<PlayerVisuals>();
            _playerRigidbody = GetComponentInParent<Rigidbody2D>();
            _playerTrail = GetComponentInChildren<PlayerTrail>();
        }

        public IEnumerator RespawnPlayer() {
            // The rigidbody is placed directly and its rotation reset to 0, so the ship reappears
            // upright at the offset respawn point.
            _playerRigidbody.position = D.roundProgressTracker.respawnPosition + _respawnOffset;
            _playerRigidbody.rotation = 0f;

            // Lets a physics step apply the new position before the visuals are shown again.
            yield return new WaitForFixedUpdate();

            _playerVisuals.gameObject.SetActive(true);
            FadeIn(_playerVisuals.gameObject);
            
            // Scheduled through CoroutineRunner.RunAfter with TIME_UNTIL_RESPAWN, so it does not
            // delay this coroutine, which ends right away; the trail is cleared before
            // reactivation so it holds no points from before the respawn.
            CoroutineRunner.RunAfter(() => {
                _playerTrail.Clear();
                _playerTrail.gameObject.SetActive(true);
            }, TIME_UNTIL_RESPAWN);

            yield break;
        }


        public IEnumerator Explode(Vector2 impactVelocity) {
            Sounds.PlayerDeath.Play();

            _playerTrail.gameObject.SetActive(false);
            _playerVisuals.gameObject.SetActive(false);

            // The copy is cloned from visuals that were just deactivated, which is why
            // GetPlayerCopy activates it; its scripts and particles are then removed before its
            // sprites get physics.
            var copy = GetPlayerCopy();
            InstantiateParticles();
            RemoveUnwantedObjects(copy);
            BreakJointsAndAddForce(copy, impactVelocity);

            D.gameEvents.InvokePlayerExploded(this.transform.position);

            FadeOut(copy);

            // FADE_TIME equals this wait, so the copy is destroyed once its fade-out has had its
            // full duration.
            yield return new WaitForSeconds(TIME_UNTIL_RESPAWN);
            
            Destroy(copy);
        }

        private GameObject GetPlayerCopy() {
            var copy = Instantiate(_playerVisuals.gameObject, _playerVisuals.transform.position, _playerVisuals.transform.rotation);
            // Takes this object's scale because the copy is created without a parent.
            copy.transform.localScale = gameObject.transform.localScale;
            copy.SetActive(true);
            return copy.gameObject;
        }

        private void InstantiateParticles() {
            var particles = Instantiate(_explodeParticles, transform.position, Quaternion.identity);
            // Destroyed after the system's main duration, together with any particles still alive
            // then.
            Destroy(particles.gameObject, particles.main.duration);
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame, so the removed components still
        /// exist for the rest of Explode.
        /// </summary>
        private void RemoveUnwantedObjects(GameObject target) {
            var particleSystems = target.GetComponentsInChildren<ParticleSystem>();

            foreach(var particleSystem in particleSystems) {
                Destroy(particleSystem.gameObject);
            }

            var monoBehaviours = target.GetComponentsInChildren<MonoBehaviour>();

            foreach(var monoBehaviour in monoBehaviours) {
                // Removes every MonoBehaviour on the copy and its children, so no game script
                // keeps running on the fragments.
                Destroy(monoBehaviour);
            }
        }

        private void BreakJointsAndAddForce(GameObject target, Vector2 impactVelocity) {
            var spriteRenderers = target.GetComponentsInChildren<SpriteRenderer>();

            foreach(var spriteRenderer in spriteRenderers) {
                // break any joints
                var joint = spriteRenderer.GetComponent<Joint2D>();
                if(joint != null) {
                    Destroy(joint);
                }

                // add our broken rigidbody and apply some force
                Rigidbody2D fragmentRigidbody = spriteRenderer.gameObject.GetOrAdd<Rigidbody2D>();
                spriteRenderer.gameObject.GetOrAdd<CircleCollider2D>();

                // The impact velocity rotated by a random angle within ±70 degrees, scattering
                // fragments in a cone.
                var force = Quaternion.Euler(0, 0, Random.Range(-ANGLE_SPREAD, ANGLE_SPREAD)) * impactVelocity;
                
                fragmentRigidbody.mass = 0.1f;
                // Example: impact (10, 0) with Random.value 0.5 gives a multiplier of -1.875, so a
                // speed of 18.75 pointing back inside the cone.
                fragmentRigidbody.velocity = force * (CURRENT_FORCE_MULTIPLIER + Random.value * RANDOM_FORCE_ADDITION);

                // A spin of 360 to 1000 degrees per second, made negative on a coin flip below.
                fragmentRigidbody.angularVelocity = Random.Range(MIN_ANGULAR_VELOCITY, MAX_ANGULAR_VELOCITY);

                if(Random.value < 0.5f) {
                    fragmentRigidbody.angularVelocity *= -1;
                }
            }
        }

        private void FadeOut(GameObject target) {
            FadeAux(target, 1, 0);
        }

        private void FadeIn(GameObject target) {
            FadeAux(target, 0, 1);
        }

        /// <summary>
        /// Tweens the alpha of every SpriteRenderer under target: fade-in on the re-enabled
        /// visuals, fade-out on the copy.
        /// </summary>
        private void FadeAux(GameObject target, float from, float to) {
            var spriteRenderers = target.GetComponentsInChildren<SpriteRenderer>();

            foreach(var spriteRenderer in spriteRenderers) {
                var tween = new SpriteAlphaTween();
                tween.WithTarget(spriteRenderer);
                tween.From(from).To(to);
                tween.InDuration(FADE_TIME);
                tween.WithEasing(Easing.EaseInSine);
                tween.Run();
            }
        }
    }
}
