/*
 * Runs an enemy's state machine. DelayedAwake maps each State to a behaviour component on this
 * object or its children. Each DelayedUpdate first applies external overrides, then lets the
 * current state's behaviour return the next state. The overrides are checked in order (player
 * collision, pending fly-away, pending hide), and the last one set wins. Every change is sent to
 * all behaviours, not just the old and new ones, and then the collision check is reset.
 */
using System.Collections.Generic;
using ProjectSwing.CameraControl;
using ProjectSwing.Enemies.EnemyBehaviours;
using ProjectSwing.Initialization;
using UnityEngine;
using CheckForPlayerCollision = ProjectSwing.Enemies.EnemyBehaviours.CheckForPlayerCollision;

namespace ProjectSwing.Enemies
{
    public class EnemyMain : DependentMonoBehaviour
    {
        private readonly Dictionary<State, EnemyBehaviour> _stateToBehaviour = new Dictionary<State, EnemyBehaviour>();

        private State _state;
        private CheckForPlayerCollision _checkForPlayerCollision;

        private bool _shouldFlyAway;
        private bool _shouldBeHidden;
        private bool _didInit;

        protected override void DelayedAwake()
        {
            _checkForPlayerCollision = GetComponent<CheckForPlayerCollision>();

            AddBehaviour<IdleBehaviour>(State.Idle);
            AddBehaviour<PursuingBehaviour>(State.Pursuing);
            AddBehaviour<AimBehaviour>(State.Aiming);
            AddBehaviour<ShootBehaviour>(State.Shooting);
            AddBehaviour<EnemyExplosion>(State.Exploding);
            AddBehaviour<HiddenBehaviour>(State.Hidden);
            AddBehaviour<FlyingAwayBehaviour>(State.FlyingAway);
            AddBehaviour<HitByPlayerBehaviour>(State.HitByPlayer);

            D.gameEvents.playerExploded += OnPlayerExploded;
        }

        private void AddBehaviour<T>(State state) where T : EnemyBehaviour
        {
            //Everything is a child of Enemy. Needed so that Destroy(gameObject) doesn't destroy behaviours that live on parent game objects.
            _stateToBehaviour.Add(state, GetComponentInChildren<T>());
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.gameEvents.playerExploded -= OnPlayerExploded;
        }

        /// <summary>
        /// An enemy in any state other than these four flies away if it is within the camera's
        /// vertical bounds and hides otherwise; the flags take effect on the next DelayedUpdate.
        /// </summary>
        private void OnPlayerExploded(Vector3 position)
        {
            if (_state != State.Idle &&
                _state != State.FlyingAway &&
                _state != State.HitByPlayer &&
                _state != State.Hidden)
            {
                if (CameraUtility.IsWithinTopAndBottomCamBounds(transform.position))
                {
                    _shouldFlyAway = true;
                }
                else
                {
                    _shouldBeHidden = true;
                }
            }
        }

        protected override void DelayedUpdate()
        {
            // NotifyStateChange is called directly because ChangeState would see no change if Idle
            // were already the field's default value; passing Idle as both states lets
            // IdleBehaviour start its tweens.
            if (!_didInit)
            {
                _state = State.Idle;
                NotifyStateChange(State.Idle, State.Idle);
                _didInit = true;
            }

            State nextState = _state;

            if (_checkForPlayerCollision.Check())
            {
                nextState = State.HitByPlayer;
            }

            if (_shouldFlyAway)
            {
                nextState = State.FlyingAway;
                _shouldFlyAway = false;
            }

            if (_shouldBeHidden)
            {
                nextState = State.Hidden;
                _shouldBeHidden = false;
            }

            // The override transition is notified first; then the behaviour for the resulting
            // state runs in the same update and may change state again.
            ChangeState(nextState);

            EnemyBehaviour behaviour = _stateToBehaviour[_state];

            ChangeState(behaviour.OnUpdate());
        }

        private void ChangeState(State newState)
        {
            // Requests for the current state are ignored, so behaviours hear only real changes
            // apart from the initial Idle.
            if (_state == newState)
            {
                return;
            }

            NotifyStateChange(_state, newState);
            _state = newState;
        }

        private void NotifyStateChange(State prevState, State newState)
        {
            foreach (EnemyBehaviour behaviour in _stateToBehaviour.Values)
            {
                behaviour.OnChangedState(prevState, newState);
            }

            _checkForPlayerCollision.Reset();
        }
    }
}
