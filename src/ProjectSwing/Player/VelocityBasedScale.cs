/*
 * Scales this object between two serialized scales according to the player's speed. The speed is
 * clamped to the velocity range and mapped to 0..1. When the curve flag is set, that fraction is
 * first reshaped by the animation curve.
 */
using UnityEngine;

namespace ProjectSwing.Player {
    public class VelocityBasedScale : MonoBehaviour {
        [SerializeField, Tooltip("If this is set, we override startScale and endScale")]
        private bool _useAnimationCurve;
        
        [SerializeField] private AnimationCurve _animationCurve;
        
        [SerializeField] private Vector3 _startScale = Vector3.one;
        [SerializeField] private Vector3 _endScale = Vector3.one * 1.5f;
        
        [SerializeField] private float _velocityStart = 0f;
        [SerializeField] private float _velocityEnd;
        
        private PlayerPhysicsTracker _physicsTracker;
        
        private void Awake() {
            _physicsTracker = GetComponentInParent<PlayerPhysicsTracker>();
        }

        private void Update() {
            //It doesnt matter if we're clamping before we calc t as long as we don't change it after t.
            var clampedVelocity = Mathf.Clamp(_physicsTracker.velocityMagnitude, _velocityStart, _velocityEnd);

            var t = (clampedVelocity - _velocityStart) / (_velocityEnd - _velocityStart);
            if(_useAnimationCurve) {
                // Vector3.Lerp clamps its input, so curve values beyond 0..1 only reach the start
                // or end scale.
                t = _animationCurve.Evaluate(t);
            }

            transform.localScale = Vector3.Lerp(_startScale, _endScale, t);
        }
    }
}
