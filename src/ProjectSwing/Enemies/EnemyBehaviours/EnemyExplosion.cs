/*
 * Exploding state: entering it plays the enemy death sound, spawns explosion particles at the
 * enemy and raises the enemy-death event, and its update moves straight on to Hidden.
 */
using Beldaria.Audio;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class EnemyExplosion : EnemyBehaviour
    {
        [SerializeField]
        private ParticleSystem _explodeParticles;

        public override State OnUpdate()
        {
            return State.Hidden;
        }

        public override void OnChangedState(State prevState, State newState)
        {
            if (newState == State.Exploding)
            {
                Sounds.EnemyDeath.Play();
                InstantiateParticles();
                D.gameEvents.InvokeEnemyDeath();
            }
        }

        private void InstantiateParticles()
        {
            var particles = Instantiate(_explodeParticles, transform.position, Quaternion.identity);
            // The particle instance is destroyed once the system's main duration has passed after
            // it spawns.
            Destroy(particles.gameObject, particles.main.duration);
        }
    }
}
