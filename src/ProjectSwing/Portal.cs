/*
 * Moves a player that touches this trigger to a paired portal. Its offset from the portal centre
 * and its velocity are rotated by the angle between the two portals' up directions. The target
 * portal then spawns its effect prefab and destroys itself, unless that prefab is unset.
 */
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using UnityEngine;

namespace ProjectSwing
{
    public class Portal : MonoBehaviour
    {
        [SerializeField]
        private Portal _targetPortal;
        [SerializeField]
        private GameObject _psPrefab;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (_targetPortal == null)
                return;

            var player = other.GetComponent<PlayerMain>();

            if (player != null)
            {
                Rigidbody2D otherBody = other.GetComponent<Rigidbody2D>();
                float angleDif = Vector2.SignedAngle(transform.up, _targetPortal.transform.up);

                // The velocity is rotated and then negated. With both portals facing up, a player
                // falling in at (0,-5) leaves at (0,5).
                otherBody.velocity = -RotateVector(otherBody.velocity, angleDif);

                var posDif = other.transform.position - transform.position;
                // The offset is rotated but not negated, so the player keeps its side relative to
                // the portal. Passing the offset through Vector2 drops its z, so the player takes
                // the target portal's z.
                posDif = RotateVector(posDif, angleDif);
                other.transform.position = _targetPortal.transform.position + posDif;

                player.OnEnteredPortal();
                _targetPortal.OnTeleportTo();
            }
        }

        private void OnTeleportTo()
        {
            if(_psPrefab == null) { return; }

            var psObj = Instantiate(_psPrefab, transform.position, _psPrefab.transform.rotation);

            Destroy(this.gameObject);
            Destroy(psObj, 5f);
        }

        /// <summary>
        /// Rotates counter-clockwise by the given degrees: (1,0) at 90 degrees becomes (0,1).
        /// </summary>
        private Vector2 RotateVector(Vector2 startVector, float degrees)
        {
            float rad = Mathf.Deg2Rad * degrees;

            float newX = startVector.x * Mathf.Cos(rad) - startVector.y * Mathf.Sin(rad);
            float newY = startVector.x * Mathf.Sin(rad) + startVector.y * Mathf.Cos(rad);

            return new Vector2(newX, newY);
        }
    }
}
