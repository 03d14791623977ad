/*
 * The Pursuing state: each update it moves toward the player through PursuePlayer, then applies
 * avoidance forces and the upright correction, and returns the state PursuePlayer chose. Entering
 * Pursuing forces a fresh target, so a cached one from before is not reused.
 */
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class PursuingBehaviour : EnemyBehaviour
    {
        private PursuePlayer _pursuePlayer;
        private AvoidOtherEnemies _avoidOtherEnemies;
        private KeepUpright _keepUpright;

        protected override void DelayedAwake()
        {
            _pursuePlayer = GetComponent<PursuePlayer>();
            _avoidOtherEnemies = GetComponent<AvoidOtherEnemies>();
            _keepUpright = GetComponent<KeepUpright>();
        }

        public override State OnUpdate()
        {
            var state = _pursuePlayer.Move();
            _avoidOtherEnemies.Move();
            _keepUpright.Move();
            return state;
        }

        public override void OnChangedState(State prevState, State newState)
        {
            if (newState == State.Pursuing)
            {
                _pursuePlayer.ForceGetTarget();
            }
        }
    }
}
