/*
 * Makes this object trail its parent in world space. On enable it detaches from the parent. Then
 * each frame it eases toward its starting local position plus a small wobble, placed relative to
 * the parent. If the parent is destroyed, the object destroys itself; if the parent becomes
 * inactive, it reattaches to it.
 */
using ProjectSwing.TimeScaleManagement;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PoopFly : MonoBehaviour {
        private const float FOLLOW_TARGET_SPEED = 2f;
        private const float DISTANCE_MOVE_BOOST = 15f;
        private const float OFFSET_SIZE = 0.5f;

        private Vector3 _targetOffset;
        private Vector3 _baseTarget;
        private Transform _parent;
        private float _randomOffset;
        private float _xFrequence;
        private float _yFrequence;
	
        private void Awake() {
            _baseTarget = transform.localPosition;
            // A random phase and random frequencies keep several of these objects out of sync;
            // integer Random.Range excludes the maximum, so the x frequency is 6 or 7 and the y
            // frequency is 2 to 4.
            _randomOffset = Random.value * Mathf.PI * 2;
            _xFrequence = Random.Range(6, 8);
            _yFrequence = Random.Range(2, 5);
        }
 
        private void OnEnable() {
            _parent = transform.parent;
            transform.parent = null; //Follow stuff in worldspace
        }

        private void Update() {
            //Parent somehow gets destroyed randomly
            if(!_parent) {
                Destroy(gameObject);
                return;
            }

            if(!_parent.gameObject.activeInHierarchy) {
                transform.parent = _parent;
                return;
            }

            _targetOffset = new Vector3(Mathf.Sin(_randomOffset + GamebasedTime.GetTime()*_xFrequence), Mathf.Cos(_randomOffset+GamebasedTime.GetTime() * _yFrequence)) * OFFSET_SIZE;
			
            var targetPos = _parent.TransformPoint(_baseTarget + _targetOffset);

            var dir = targetPos - transform.position;
            var dist = dir.magnitude;
			
            // Speed grows with distance: at 1 unit away it is 17 units per second of game time,
            // and Min caps the step at the remaining distance.
            var boost = (dist * DISTANCE_MOVE_BOOST + FOLLOW_TARGET_SPEED) * GamebasedTime.GetDeltaTime();
            boost = Mathf.Min(dist, boost); //We don't wanna overshoot
			
            if(dist > 0.001f) {
                transform.position += (dir / dist) * boost;
            }
        }
    }
}
