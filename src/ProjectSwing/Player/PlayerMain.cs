/*
 * Runs the player's life cycle as a three-state machine and handles rope swinging while alive. In
 * Alive, each update connects the rope to the nearest ConnectionPoint on a new press and
 * disconnects on release or when the point goes inactive, while tracking the longest connection
 * time. Lava, spikes or an outside LoseLife call report the loss and move to Dead when no lives
 * remain, else to Ressurecting. Both states freeze the body and explode it through
 * PlayerExplosion; resurrection then respawns and returns to Alive. Attach and detach callbacks go
 * to the connected point and to the IAttachListeners found under the player at startup.
 */
using System;
using System.Collections;
using Beldaria.Utility;
using ProjectSwing.Enemies.EnemyBehaviours;
using ProjectSwing.Initialization;
using ProjectSwing.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ProjectSwing.Player {
    
    public class PlayerMain : DependentMonoBehaviour {
        
        public enum State {
            Alive,
            Dead,
            Ressurecting
        }
        
        /// <summary>
        /// Raised from the currentState setter on every assignment, including the first Alive set
        /// in NormalAwake.
        /// </summary>
        public event Action<State> stateChanged;

        [SerializeField] private Rope _rope;
        [SerializeField] private PlayerInput _playerInput;
        [SerializeField] private PlayerTrail _trail;

        private State _currentState;
        private IAttachListener[] _attachListenersOnSelf;
        private DeathSource _lastDeathSource;

        private Rigidbody2D _rigidbody;
        private Collider2D _collider;
        private PlayerExplosion _playerExplosion;
         
        /// <summary>
        /// Reset to 0 on each new connection; maxConnectionTime keeps the largest value reached for
        /// this object's lifetime.
        /// </summary>
        private float _currentConnectionTime;

        public Rope rope {
            get { return _rope; }
        }

        public State currentState {
            get { return _currentState; }
            private set {
                _currentState = value;
                stateChanged.SafeInvoke(_currentState);
            }
        }

        public ConnectionPoint connectedPoint { get; private set; }

        public float maxConnectionTime { get; private set; }

        public bool isDead {
            get { return this.currentState == State.Dead; }
        }

        public bool isAlive {
            get { return this.currentState == State.Alive; }
        }

        protected override void NormalAwake() {
			// Assigned directly rather than through ChangeState, so OnChangeStateToAlive does not
			// run here.
			currentState = State.Alive;

            _playerExplosion = GetComponent<PlayerExplosion>();

            _collider = GetComponent<Collider2D>();
            _rigidbody = GetComponent<Rigidbody2D>();

            _rigidbody.AddTorque(-300f);

            // Collected once; listeners added under the player later are not called.
            _attachListenersOnSelf = GetComponentsInChildren<IAttachListener>();
        }

        protected override void DelayedAwake() {
            D.gameEvents.changedTutorialPhase += DisconnectWhenChangeToFree;
        }

        protected override void OnDestroyedAfterAwake() {
            D.gameEvents.changedTutorialPhase -= DisconnectWhenChangeToFree;
        }

        /// <summary>
        /// Entering the Free tutorial phase drops any current connection.
        /// </summary>
        private void DisconnectWhenChangeToFree(TutorialState.Phase phase) {
            if(phase == TutorialState.Phase.Free) {
                DisconnectRope();
            }
        }

        protected override void DelayedUpdate() {
            switch(currentState) {
                case State.Alive:
                    AliveUpdate();
                    break;

                case State.Dead:
                    break;
                
                case State.Ressurecting:
                    break;
            }            
        }

        private void ChangeState(State state) {
            // Asking for the current state again does nothing, so a repeated request does not
            // explode or respawn twice.
            if(currentState == state) {
                return;
            }

            // Set, and stateChanged raised, before the entry handler runs, so listeners see the
            // new state before any explosion starts.
            currentState = state;
            
            switch(state) {
                case State.Alive:
                    OnChangeStateToAlive();
                    break;

                case State.Dead:
                    OnChangeStateToDead();
                    break;
                
                case State.Ressurecting:
                    OnChangeStateToRessurecting();
                    break;
            }
        }

        private void OnChangeStateToDead() {
            DisconnectRope();
            Explode();
        }

        private void OnChangeStateToAlive() {
            // Undoes what Explode did to the rigidbody and collider; the velocities are still at
            // the zero Explode set.
            _rigidbody.isKinematic = false;
            _collider.enabled = true;
        }

        private void OnChangeStateToRessurecting() {
            DisconnectRope();
            StartCoroutine(RessurectingCoroutine());
        }

        /// <summary>
        /// Waits for the full explosion coroutine (one second), one more second if an enemy is on
        /// screen, then the respawn; Alive is set only once RespawnPlayer finishes after its
        /// physics step.
        /// </summary>
        private IEnumerator RessurectingCoroutine() {
            yield return Explode();
            
            if(EnemyUtility.AnEnemyIsOnScreen()) {
                yield return new WaitForSeconds(1);
            }
            
            yield return _playerExplosion.RespawnPlayer();
            
            ChangeState(State.Alive);
            D.gameEvents.InvokePlayerRespawned();
        }
        
        private Coroutine Explode() {
            // Read before zeroing so the fragments get the velocity at the moment of death.
            var impactVelocity = _rigidbody.velocity;

            // A kinematic body and a disabled collider keep the hidden player from moving or
            // colliding until OnChangeStateToAlive restores them.
            _rigidbody.isKinematic = true;
            _rigidbody.velocity = Vector2.zero;
            _rigidbody.angularVelocity = 0f;

            _collider.enabled = false;
            
            return StartCoroutine(_playerExplosion.Explode(impactVelocity));
        }

        private void AliveUpdate() {
            // Searches within the rope's max range; null when no point is in range.
            ConnectionPoint nearest = ConnectionPoint.GetNearest(transform.position, _rope.maxRange);
            Transform nearestTransform = nearest == null ? null : nearest.transform;

            if(_playerInput.touchDown && !_playerInput.touchWasDown) {
                if(D.tutorialState.dontConnect == false) {
                    // ConnectTo can refuse; only a successful connection stores the point, resets
                    // the timer and fires Attached.
                    if(nearest != null && _rope.ConnectTo(nearestTransform.position)) {
                        connectedPoint = nearest;
                        _currentConnectionTime = 0f;
         
                        if(connectedPoint.GetComponent<IAttachListener>() != null) {
                            connectedPoint.GetComponent<IAttachListener>().Attached();
                        }

                        foreach(IAttachListener listener in _attachListenersOnSelf) {
                            listener.Attached();
                        }
                    }
                }
            } else if(!_playerInput.touchDown) {
                //release click, disconnect
                if(D.tutorialState.dontDisconnect == false) {
                    // Runs every frame while input is released, so the Detached callbacks can fire
                    // repeatedly with nothing connected.
                    DisconnectRope();
                }
            }
     
            // Uses Unity's object bool check, so a destroyed point counts as absent; an inactive
            // point also ends the connection. Time is counted with Time.deltaTime.
            if(connectedPoint && connectedPoint.gameObject.activeSelf) {
                _currentConnectionTime += Time.deltaTime;
                maxConnectionTime = Mathf.Max(maxConnectionTime, _currentConnectionTime);
            } else {
                // Also runs every frame while unconnected, so detach listeners must tolerate
                // repeated calls.
                DisconnectRope();
            }
        }

        private void OnTriggerEnter2D(Collider2D col) {
            if(currentState != State.Alive) {
                return;
            }

            // Lava is checked first if a collider carries both components.
            if(col.GetComponent<Lava>() != null) {
                LoseLife(DeathSource.Lava);
            } else if(col.GetComponent<Spike>() != null) {
                LoseLife(DeathSource.Spikes);
            }
        }
        
        /// <summary>
        /// Ignored unless Alive, so several hits in quick succession cost a single life.
        /// </summary>
        public void LoseLife(DeathSource deathSource) { 
            if(currentState != State.Alive) {
                return;
            }
            
            _lastDeathSource = deathSource;
            D.gameEvents.InvokePlayerLostALife(deathSource);

            // Read after InvokePlayerLostALife has run; exactly 0 leads to Dead, any other value
            // to Ressurecting.
            ChangeState(D.livesTracker.livesLeft == 0 ? State.Dead : State.Ressurecting);
        }

        protected override void NormalOnDestroy() {
            DisconnectRope();

            // Unity's bool check skips a rope that is already destroyed.
            if(_rope) {
				Destroy(_rope.gameObject);
			}
        }

        private void DisconnectRope() {
            _rope.Disconnect();
     
            //do callback on attach point:
            if(connectedPoint && connectedPoint.GetComponent<IAttachListener>() != null) {
                connectedPoint.GetComponent<IAttachListener>().Detached();
            }
     
            //do callback on ourself
            foreach(IAttachListener listener in _attachListenersOnSelf) {
                listener.Detached();
            }

            connectedPoint = null;
        }

        public void OnEnteredPortal() {
            DisconnectRope();
            _trail.Clear();
        }
    }
}
