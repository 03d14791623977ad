/*
 * The Shooting state: entering it starts a coroutine that runs the laser's shot through growth and
 * fade, then sets a flag that OnUpdate turns into Aiming. The enemy is kept upright until then.
 */
using System.Collections;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class ShootBehaviour : EnemyBehaviour
    {
        [SerializeField] private EnemyLaser _laser;

        private bool _shouldChangeToAiming;
        private KeepUpright _keepUpright;

        protected override void DelayedAwake()
        {
            _keepUpright = GetComponent<KeepUpright>();
        }

        public override void OnChangedState(State prevState, State newState)
        {
            if (newState == State.Shooting)
            {
                _shouldChangeToAiming = false;
                StartCoroutine(Shoot());
            }
        }

        public override State OnUpdate()
        {
            if (_shouldChangeToAiming)
            {
                return State.Aiming;
            }

            _keepUpright.Move();
            return State.Shooting;
        }

        private IEnumerator Shoot()
        {
            // Yielding the laser's enumerator runs it as a nested coroutine, so the flag is set
            // only after the whole shot, fade included, finishes.
            yield return _laser.Shoot();
            _shouldChangeToAiming = true;
        }
    }
}
