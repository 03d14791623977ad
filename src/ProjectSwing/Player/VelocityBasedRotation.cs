/*
 * Rotates this object between two serialized Euler orientations according to the player's speed,
 * read from the PlayerPhysicsTracker above it. Speed is clamped to the velocity range and mapped
 * to 0..1, so below the start value the start rotation is used and above the end value the end
 * rotation.
 */
using UnityEngine;

namespace ProjectSwing.Player {
    public class VelocityBasedRotation : MonoBehaviour {
        [SerializeField] private Vector3 _startRotation = Vector3.zero;
        [SerializeField] private Vector3 _endRotation;
        
        [SerializeField] private float _velocityStart = 0f;
        [SerializeField] private float _velocityEnd;

        private PlayerPhysicsTracker _physicsTracker;
        
        private Quaternion _startQuaternion;
        private Quaternion _endQuaternion;
        
        private void Awake() {
            _physicsTracker = GetComponentInParent<PlayerPhysicsTracker>();

            _startQuaternion = Quaternion.Euler(_startRotation);
            _endQuaternion = Quaternion.Euler(_endRotation);
        }

        private void Update() {
            //It doesnt matter if we're clamping before we calc t as long as we don't change it after t.
            var clampedVelocity = Mathf.Clamp(_physicsTracker.velocityMagnitude, _velocityStart, _velocityEnd);

            // With start 0 and end 20, a speed of 5 gives t 0.25.
            var t = (clampedVelocity - _velocityStart) / (_velocityEnd - _velocityStart);
            transform.localRotation = Quaternion.Lerp(_startQuaternion, _endQuaternion, t);
        }
    }
}
