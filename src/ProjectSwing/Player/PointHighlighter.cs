/*
 * Highlights the connection point nearest the player within rope range by calling Highlight on
 * every IHighlightListener under it. When the nearest point changes, the previous point's
 * listeners get UnHighlight. Highlighting only happens while the player has a connected point and
 * the game is not paused; otherwise the previous highlight is cleared.
 */
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PointHighlighter : DependentMonoBehaviour {
        private ConnectionPoint _previousHighlight;
        
        private PlayerMain _player;
        
        protected override void DelayedAwake() {
            _player = GetComponent<PlayerMain>();
        }
        
        protected override void DelayedUpdate() {
            if(_player.connectedPoint == null || D.gameState.currentState == GameStateManager.GameState.Paused) {
                UnhightlightPrevious();
                return;
            }
            
            var nearest = ConnectionPoint.GetNearest(transform.position, _player.rope.maxRange);
            // Returning early when the nearest point is unchanged keeps listeners from being
            // called every frame; a null nearest point with no previous highlight also stops here.
            if(nearest == _previousHighlight) {
                return;
            }
            
            UnhightlightPrevious();
            HighlightPoint(nearest);
        }

        private void UnhightlightPrevious() {
            if(_previousHighlight == null) {
                return;
            }
            
            var listeners = _previousHighlight.GetComponentsInChildren<IHighlightListener>();
            foreach(var listener in listeners) {
                listener.UnHighlight();
            }

            _previousHighlight = null;
        }

        private void HighlightPoint(ConnectionPoint point) {
            if(point == null) {
                return;
            }
            
            var listeners = point.GetComponentsInChildren<IHighlightListener>();
            foreach(var listener in listeners) {
                listener.Highlight();
            }

            _previousHighlight = point;
        }
    }
}
