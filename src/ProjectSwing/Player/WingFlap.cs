/*
 * Swings each configured transform's local rotation back and forth between its start and end Euler
 * angles, following a sine of game time at the set speed.
 */
using System;
using ProjectSwing.TimeScaleManagement;
using UnityEngine;

namespace ProjectSwing.Player {
    public class WingFlap : MonoBehaviour {
        [SerializeField] private RotationTarget[] _rotationTargets = null;

        [SerializeField, Tooltip("How fast wings are flapping")]
        private float _speed = 25f;
        
        private void Update() {
            // The sine is shifted from -1..1 to 0..1; at speed 25, one full flap takes about 0.25
            // seconds of game time.
            var currentT = (Mathf.Sin(GamebasedTime.GetTime() * _speed) + 1) * 0.5f;
            
            for(int i = 0; i < _rotationTargets.Length; i++) {
                var target = _rotationTargets[i];
                target.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(target.startRotation), Quaternion.Euler(target.endRotation), currentT);
            }
        }

        [Serializable]
        private struct RotationTarget {
            public Transform transform;
            public Vector3 startRotation;
            public Vector3 endRotation;
        }
    }
}
