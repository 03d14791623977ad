/*
 * Handles an enemy knocked away by the player. It watches whether the body moves faster than
 * pursuit speed, switches layers when that changes, and decides whether a collision makes it
 * explode. OnUpdate returns Exploding once a collision has set the flag, Pursuing once speed drops
 * to 15 or below, and HitByPlayer otherwise. A player explosion that happens while the enemy is
 * fast arms an explode-on-next-hit flag.
 */
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class HitByPlayerBehaviour : EnemyBehaviour
    {
        private const float MAX_VELOCITY_WHILE_PURSUING = 15f;
        private const float MIN_IMPACT_FORCE_FOR_EXPLODE = 60f;
        private Rigidbody2D _rigidbody;
        private bool _explodeOnNextHit;
        private bool _shouldExplode;
        private bool _wasMovingBefore;

        public bool isMoving
        {
            // Compares squared values to avoid a square root, so any speed above 15 counts as
            // moving.
            get { return _rigidbody.velocity.sqrMagnitude > MAX_VELOCITY_WHILE_PURSUING * MAX_VELOCITY_WHILE_PURSUING; }
        }

        protected override void DelayedAwake()
        {
            _rigidbody = GetComponent<Rigidbody2D>();
            D.gameEvents.playerExploded += OnPlayerExploded;
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.gameEvents.playerExploded -= OnPlayerExploded;
        }

        /// <summary>
        /// The flag is armed in any state; entering HitByPlayer clears it again.
        /// </summary>
        private void OnPlayerExploded(Vector3 position)
        {
            if (isMoving)
            {
                _explodeOnNextHit = true;
            }
        }

        public override void OnChangedState(State prevState, State newState)
        {
            if (newState == State.HitByPlayer)
            {
                _explodeOnNextHit = false;
                _shouldExplode = false;
            }
        }

        public override State OnUpdate()
        {
            if (_shouldExplode)
            {
                return State.Exploding;
            }

            //Slow down to pursue speed
            if (!isMoving)
            {
                return State.Pursuing;
            }

            return State.HitByPlayer;
        }

        /// <summary>
        /// Runs every update regardless of the current state and changes the layer only on the
        /// update where moving starts or stops, using enemyCollideLayer while fast.
        /// </summary>
        protected override void DelayedUpdate()
        {
            if (isMoving != _wasMovingBefore)
            {
                gameObject.SetLayerRecursively((isMoving ? EnemyUtility.enemyCollideLayer : EnemyUtility.enemyLayer));
            }

            _wasMovingBefore = isMoving;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // Only the part of the relative velocity along the first contact's normal counts, so
            // glancing hits score lower than head-on ones of the same speed.
            float magnitude = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity);

            var player = collision.collider.GetComponent<Player.PlayerMain>();

            // A collision with the player never explodes the enemy on force alone, but an armed
            // flag makes any collision explode it, including one with the player.
            if ((player == null && magnitude > MIN_IMPACT_FORCE_FOR_EXPLODE) || _explodeOnNextHit)
            {
                _shouldExplode = true;
            }
        }
    }
}
