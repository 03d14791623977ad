/*
 * Animates flap sprites from the parent Rigidbody2D's velocity along this object's up axis. Each
 * frame that speed, signed by its direction, is clamped between _velocityStart and _velocityEnd
 * and mapped to a factor from 0 to 1. The factor picks a target scale and rotation between each
 * target's start and end values, and the transforms ease toward those targets. Each sprite's color
 * is chosen by the sign of its current Y scale, so it switches to the negative color once that
 * scale passes below zero.
 */
using System;
using UnityEngine;

namespace ProjectSwing.Player
{
    public class BoxFlap : MonoBehaviour
    {
        private const float INTERPOLATION_SPEED = 10;
        
        [Serializable]
        private struct RotationTarget
        {
            public Transform transform;
            public Vector3 startRotation;
            public Vector3 endRotation;
        }

        [Serializable]
        private struct ScaleTarget
        {
            public Transform transform;
            public Vector3 startScale;
            public Vector3 endScale;
            public SpriteRenderer spriteRenderer;
            public Color positiveScaleColor;
            public Color negativeScaleColor;
        }
        
        [SerializeField] private ScaleTarget[] _scaleTargets;
        [SerializeField] private RotationTarget[] _rotationTargets;
        [SerializeField] private float _velocityStart;
        [SerializeField] private float _velocityEnd;

        private Rigidbody2D _rigidbody2D;

        private void Awake()
        {
            _rigidbody2D = GetComponentInParent<Rigidbody2D>();
        }

        private void Update()
        {
            var normal = transform.up;
            var velocity = _rigidbody2D.velocity;
            var projectedVelocity = Vector3.Project(velocity, normal);
            var dot = Vector3.Dot(projectedVelocity, normal);
            var sign = dot > 0 ? 1 : -1;
            // _velocityEnd must differ from _velocityStart, or the next division yields NaN.
            // Example: start -2 and end 6; a speed of 4 along up gives a factor of (4 + 2) / 8 =
            // 0.75, while 4 against up gives -4, which clamps to -2 for a factor of 0.
            var clampedVelocityMagnitude = Mathf.Clamp(projectedVelocity.magnitude * sign, _velocityStart, _velocityEnd);
            var factor = (clampedVelocityMagnitude - _velocityStart) / (_velocityEnd - _velocityStart);

            foreach (var scaleTarget in _scaleTargets)
            {
                var scale = Vector3.Lerp(scaleTarget.startScale, scaleTarget.endScale, factor);
                // Lerping by INTERPOLATION_SPEED * deltaTime eases toward the target: at 60 fps it
                // closes about a sixth of the gap per frame, and at a deltaTime of 0.1 or more the
                // clamped Lerp jumps straight to the target.
                scaleTarget.transform.localScale = Vector3.Lerp(scaleTarget.transform.localScale, scale,
                    INTERPOLATION_SPEED * Time.deltaTime);
                scaleTarget.spriteRenderer.color = scaleTarget.transform.localScale.y > 0
                    ? scaleTarget.positiveScaleColor
                    : scaleTarget.negativeScaleColor;
            }

            foreach (var rotationTarget in _rotationTargets)
            {
                var rotation = Quaternion.Lerp(Quaternion.Euler(rotationTarget.startRotation),
                    Quaternion.Euler(rotationTarget.endRotation), factor);
                // Uses the same frame-rate-dependent easing as the scale.
                rotationTarget.transform.localRotation = Quaternion.Lerp(rotationTarget.transform.localRotation,
                    rotation, INTERPOLATION_SPEED * Time.deltaTime);
            }
        }
    }
}
