/*
 * Plays an idle swim only while D.didInit is set and the game state is NotStarted: the object
 * sways slowly left and right, faces its direction of travel, and bobs quickly up and down around
 * its starting local position.
 */
using Beldaria.Utility;
using ProjectSwing.TimeScaleManagement;
using UnityEngine;

namespace ProjectSwing.Player {
    public class FishIdle : MonoBehaviour {

        /// <summary>
        /// The x sway takes 2π/0.4 ≈ 15.7 s per cycle across ±1.5 units; the y bob takes about 1.57
        /// s per cycle across ±0.25.
        /// </summary>
        private const float FREQUENCY_X = 0.4f;
        private const float MAGNITUDE_X = 1.5f;

        private const float FREQUENCY_Y = 4f;
        private const float MAGNITUDE_Y = 0.25f;
        
        Vector3 _startLocalPos;

        float _time;

        private void Awake() {
            _startLocalPos = transform.localPosition;
        }

        private void Update() {
            // The clock stops in other states, so the swim picks up where it left off if
            // NotStarted returns.
            if(!D.didInit || D.gameState.currentState != GameStateManager.GameState.NotStarted) {
                return;
            }
            
            _time += GamebasedTime.GetDeltaTime();

            float offsetX = Mathf.Sin(_time * FREQUENCY_X) * MAGNITUDE_X;
            // Cosine is the slope of the x sine, so its sign gives the direction of travel: scale
            // x is -1 while moving right (cos > 0) and 1 while moving left.
            float shouldRotateFish = Mathf.Cos(_time * FREQUENCY_X);
            transform.SetLocalScaleX(shouldRotateFish > 0 ? -1 : 1);
            
            float offsetY = Mathf.Sin(_time * FREQUENCY_Y) * MAGNITUDE_Y;
            transform.SetLocalPosXY(_startLocalPos.x + offsetX, _startLocalPos.y + offsetY);
        }
    }
}
