/*
 * Records the player's world position every eighth of a second and keeps at most 150 points. Once
 * the oldest points lie more than 150 units above or below the newest point, they are dropped. The
 * history and the player reference are rebuilt by Reset, which runs first from DelayedAwake and
 * then on every loaded game scene. Each update also draws the recorded path as green debug lines.
 */
using System.Collections.Generic;
using Beldaria.Logging;
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PlayerPosTracker : DependentMonoBehaviour {
        private const float GET_POS_INTERVAL = 0.125f;
        private const float MAX_DISTANCE_TO_KEEP_TRACK_OF = 150f;
        private const int MAX_POINTS = 150;
        private float _nextPositionUpdate;
        private Transform _player;
        private readonly List<Vector3> _positionHistory = new List<Vector3>();

        public List<Vector3> positionHistory => _positionHistory;

        public Vector3 currentPosition => _player.position;

        /// <summary>
        /// The explicit null check plus Unity's bool conversion treats a destroyed player transform
        /// as invalid too.
        /// </summary>
        public bool hasValidPosition => _player != null &&_player;

        protected override void DelayedAwake() {
            D.gameEvents.loadedGameScene += Reset;
            Reset();
        }

        public bool PlayerIsInRadiusOf(Vector3 center, float radius) {
            if(!hasValidPosition) {
                return false;
            }
            var distSq = (currentPosition - center).sqrMagnitude;
            // Squared distances avoid a square root; for radius 3, a point at squared distance 9
            // counts as inside.
            return distSq <= radius*radius;
        }

        private void Reset() {
            var player = FindObjectOfType<PlayerMain>();
            if(player != null) {
                _player = player.transform;
            }
            
            _positionHistory.Clear();
            // Setting the next sample time to now makes the first update after a reset take a
            // sample at once.
            _nextPositionUpdate = Time.time;
        }

        protected override void DelayedUpdate() {
            if(Time.time >= _nextPositionUpdate && _player) {
                _positionHistory.Add(currentPosition);
                CleanOldPositions();
                
                _nextPositionUpdate = Time.time + GET_POS_INTERVAL;
            }

            for(var i = 0; i < _positionHistory.Count - 1; ++i) {
                Debug.DrawLine(_positionHistory[i], _positionHistory[i + 1], Color.green);
            }
        }

        private void CleanOldPositions() {
            var currentPosition = _positionHistory[_positionHistory.Count - 1];

            // Only the leading run of far points from the oldest end is counted, and the scan
            // stops at the first point within range, so a far point that comes after a near one is
            // kept.
            var removeUntil = 0;
            for(var i = 0; i < _positionHistory.Count - 1; ++i) {
                //Remove anything that is more than MAX_DISTANCE_TO_KEEP_TRACK_OF away vertically
                if(Mathf.Abs(_positionHistory[i].y - currentPosition.y) > MAX_DISTANCE_TO_KEEP_TRACK_OF) {
                    removeUntil++;
                } else {
                    break;
                }
            }
            _positionHistory.RemoveRange(0, removeUntil);
            
            //Remove max stored points
            if(_positionHistory.Count > MAX_POINTS) {
                _positionHistory.RemoveRange(0, _positionHistory.Count - MAX_POINTS);
            }
        }
    }
}
