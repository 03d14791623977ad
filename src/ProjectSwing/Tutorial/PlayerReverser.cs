/*
 * Records the player's rigidbody state on every physics step of the tutorial's first rotation.
 * When input is released, it plays those states back in reverse at seven times speed. Input events
 * and phase changes drive a three-state machine: Collecting appends in DelayedFixedUpdate,
 * Reversing runs ReverseCoroutine, and Inactive does neither. Playback removes entries as it goes,
 * so a press midway resumes recording after what is left. Finishing playback raises
 * reversedPlayerCompletely.
 */
using System.Collections;
using System.Collections.Generic;
using Beldaria.Utility;
using UnityEngine;
using ProjectSwing.Initialization;

namespace ProjectSwing.Tutorial
{
    public class PlayerReverser : DependentMonoBehaviour
    {
        private const int REVERSE_SPEED_FACTOR = 7;
        
        private Rigidbody2D _rigidbody;

        private State _state;
        private readonly List<PlayerState> _playerStateList = new List<PlayerState>();

        protected override void DelayedAwake()
        {
            _rigidbody = GetComponentInChildren<Rigidbody2D>();

            _state = State.Inactive;

            D.gameEvents.startedTutorial += OnStartedTutorial;
            D.gameEvents.playerInputDown += StartCollecting;
            D.gameEvents.playerInputUp += StartReversing;
            D.gameEvents.changedTutorialPhase += OnChangedTutorialPhase;
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.gameEvents.startedTutorial -= OnStartedTutorial;
            D.gameEvents.playerInputDown -= StartCollecting;
            D.gameEvents.playerInputUp -= StartReversing;
            D.gameEvents.changedTutorialPhase -= OnChangedTutorialPhase;
        }

        private void OnStartedTutorial()
        {
            // A new tutorial starts from an empty recording.
            _playerStateList.Clear();
            _state = State.Collecting;
        }

        private void StartCollecting()
        {
            // A press only matters mid-reversal: playback stops and recording continues after the
            // states not yet replayed.
            if (_state == State.Reversing)
            {
                _state = State.Collecting;
                StopAllCoroutines();
            }
        }

        private void StartReversing()
        {
            if (_state == State.Collecting)
            {
                _state = State.Reversing;
                StartCoroutine(ReverseCoroutine());
            }
        }

        private void OnChangedTutorialPhase(TutorialState.Phase newPhase)
        {
            // Any phase other than FirstRotation ends both recording and playback.
            if (newPhase != TutorialState.Phase.FirstRotation)
            {
                _state = State.Inactive;
                StopAllCoroutines();
            }
        }

        protected override void DelayedFixedUpdate()
        {
            if (!D.tutorialState.isRunningTutorial) return;

            if (D.tutorialState.currentPhase == TutorialState.Phase.FirstRotation && _state == State.Collecting)
            {
                var playerState = new PlayerState
                {
                    position = _rigidbody.position,
                    rotation = transform.rotation,
                    angularVelocity = _rigidbody.angularVelocity,
                    velocity = _rigidbody.velocity,
                    timestamp = Time.unscaledTime
                };

                _playerStateList.Add(playerState);
            }
        }

        private IEnumerator ReverseCoroutine()
        {
            // Only indices divisible by REVERSE_SPEED_FACTOR are applied, one per frame, but every
            // entry is removed. With 50 entries, i = 49, 42, 35, 28, 21, 14, 7 and 0 are applied
            // over 8 frames. Index 0 always comes last, so the player ends at the first recorded
            // state.
            for (var i = _playerStateList.Count - 1; i >= 0; i--)
            {
                if (i % REVERSE_SPEED_FACTOR == 0)
                {
                    var state = _playerStateList[i];
                    transform.position = state.position;
                    transform.rotation = state.rotation;
                    // Velocities are restored too, so physics continues from the replayed state.
                    _rigidbody.velocity = state.velocity;
                    _rigidbody.angularVelocity = state.angularVelocity;
                    
                    yield return null;
                }

                _playerStateList.RemoveAt(i);
            }
            
            // Raised only when the loop reaches index 0; a coroutine stopped by a press or phase
            // change never raises it.
            D.gameEvents.InvokeReversedPlayerCompletely();
        }

        private struct PlayerState
        {
            public Vector3 position;
            public Quaternion rotation;
            public Vector2 velocity;
            public float angularVelocity;
            public float timestamp;
        }

        private enum State
        {
            Inactive,
            Collecting,
            Reversing
        }
    }
}
