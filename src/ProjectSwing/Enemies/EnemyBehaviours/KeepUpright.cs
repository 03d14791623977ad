/*
 * Turns a rigidbody back toward upright on each call by setting its angular velocity opposite to
 * its tilt: a 10 degree counterclockwise tilt gives -50 degrees per second.
 */
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class KeepUpright : MonoBehaviour
    {
        private Rigidbody2D _rigidbody;

        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        public void Move()
        {
            Vector2 a = Vector2.right;
            Vector3 b = transform.right.normalized;
            float angleSigned = Vector2.SignedAngle(a, b);
            _rigidbody.angularVelocity = -angleSigned * 5f;
        }
    }
}
