/*
 * Makes this object lag behind its parent body's motion. Each frame it moves opposite to the
 * Rigidbody2D velocity in world space, and then its local position is clamped into a box.
 */
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Player
{
    public class BrainBehaviour : MonoBehaviour
    {
        [SerializeField] private Vector2 _minLocalPos;
        [SerializeField] private Vector2 _maxLocalPos;

        private Rigidbody2D _rigidbody2D;

        private void Awake()
        {
            _rigidbody2D = GetComponentInParent<Rigidbody2D>();
        }

        private void Update()
        {
            if (_rigidbody2D == null)
            {
                return;
            }

            var velocity = _rigidbody2D.velocity;

            // Subtracting velocity times deltaTime roughly cancels the motion inherited from the
            // parent, so the object drifts backward until the clamp stops it.
            transform.position -= (Vector3) velocity * Time.deltaTime;

            // Clamp local position within the specified bounds
            transform.SetLocalPosXY(
                Mathf.Clamp(transform.localPosition.x, _minLocalPos.x, _maxLocalPos.x),
                Mathf.Clamp(transform.localPosition.y, _minLocalPos.y, _maxLocalPos.y)
            );
        }
    }
}
