/*
 * Takes an enemy out of play and brings it back where it started. On entering Hidden it simply
 * deactivates if the game is not Playing. After an explosion it deactivates and waits 10 seconds
 * before respawning; from any other state it respawns at once. Respawn restores the position and
 * rotation recorded in DelayedAwake, clears velocities, reactivates the object and its collider,
 * and sets the flag that OnUpdate turns into Pursuing.
 */
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class HiddenBehaviour : EnemyBehaviour
    {
        private const float DURATION_BEFORE_RESPAWN = 10f;

        private Vector3 _startPos;
        private float _gotHiddenTime;
        private Coroutine _showAgainCoroutine;
        private Collider2D _collider;
        private Rigidbody2D _rigidbody;

        private bool _changeToPursuing;
        private Quaternion _startRotation;

        protected override void DelayedAwake()
        {
            _rigidbody = GetComponent<Rigidbody2D>();
            _collider = GetComponent<Collider2D>();
            _startPos = transform.position;
            _startRotation = transform.rotation;
            D.gameEvents.playerLostAllLives += OnPlayerLostAllLives;
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.gameEvents.playerLostAllLives -= OnPlayerLostAllLives;
        }

        /// <summary>
        /// Losing all lives cancels a pending delayed respawn.
        /// </summary>
        private void OnPlayerLostAllLives()
        {
            if (_showAgainCoroutine != null)
            {
                Beldaria.Utility.CoroutineRunner.Stop(_showAgainCoroutine);
            }
        }

        private void Respawn()
        {
            transform.position = _startPos;
            transform.rotation = _startRotation;
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = 0f;
            gameObject.SetActive(true);
            _collider.enabled = true;
            _changeToPursuing = true;
        }

        public override State OnUpdate()
        {
            if (_changeToPursuing)
            {
                return State.Pursuing;
            }

            return State.Hidden;
        }

        public override void OnChangedState(State prevState, State newState)
        {
            if (newState != State.Hidden)
            {
                //Nothing to do here
                return;
            }

            // Outside Playing the enemy just disappears and no respawn is scheduled.
            if (D.gameState.currentState != GameStateManager.GameState.Playing)
            {
                gameObject.SetActive(false);
                return;
            }

            if (prevState == State.Exploding)
            {
                gameObject.SetActive(false);
                // The wait runs on CoroutineRunner because a component's own coroutines stop when
                // its GameObject is deactivated, as it is on the line above.
                _showAgainCoroutine = Beldaria.Utility.CoroutineRunner.Start(ShowAgain());
            }
            else
            {
                Respawn();
            }
        }

        private System.Collections.IEnumerator ShowAgain()
        {
            yield return new WaitForSeconds(DURATION_BEFORE_RESPAWN);
            
            // The this check skips respawn if the component was destroyed during the wait; the
            // state check skips it if play has stopped.
            if (this && D.gameState.currentState == GameStateManager.GameState.Playing)
            {
                Respawn();
            }
        }
    }
}
