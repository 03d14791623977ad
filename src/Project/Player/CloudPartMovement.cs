/*
 * Moves the object in a small looping wobble around its starting local position: cosine on x and
 * sine on y, each with its own random frequency, amplitude and a shared random phase chosen once
 * in Awake. Update advances a private clock by GamebasedTime.GetDeltaTime, so the motion follows
 * that time source and not wall-clock time.
 */
using Beldaria.Utility;
using ProjectSwing.TimeScaleManagement;
using UnityEngine;

namespace Project.Player {
    public class CloudPartMovement : MonoBehaviour {

        private float _xMagnitude;

        private float _yMagnitude;

        private float _xFrequency;

        private float _yFrequency;

        private float _randomOffset;

        private Vector3 _startLocalPos;

        private float _time;

        private void Awake() {
            _xFrequency = Random.Range(1, 1.5f);
            _yFrequency = Random.Range(1, 1.5f);

            _xMagnitude = Random.Range(0.1f, 0.15f);
            _yMagnitude = Random.Range(0.08f, 0.1f);

            // Random phase between 0 and 2π, so parts with similar frequencies don't move in step.
            _randomOffset = Random.value * Mathf.PI * 2;

            // All offsets are added to this captured value, so a local x or y set on the object
            // after Awake is overwritten every frame; z is left untouched.
            _startLocalPos = transform.localPosition;
        }

        private void Update() {
            _time += GamebasedTime.GetDeltaTime();

            float offsetX = Mathf.Cos(_randomOffset + _time * _xFrequency) * _xMagnitude;
            float offsetY = Mathf.Sin(_randomOffset + _time * _yFrequency) * _yMagnitude;

            transform.SetLocalPosXY(_startLocalPos.x + offsetX, _startLocalPos.y + offsetY);
        }
    }
}
