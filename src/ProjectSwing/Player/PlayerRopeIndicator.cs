/*
 * Follows a target's position each frame while keeping its own z, and is visible only while a
 * target is set.
 */
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Player
{
    public class PlayerRopeIndicator : MonoBehaviour
    {
        private Transform _currentTarget = null;
        private void Awake()
        {
            gameObject.SetActive(false);
        }
        public void SetTarget(Transform newTarget)
        {
            // A null target hides the indicator.
            gameObject.SetActive(newTarget != null);
            _currentTarget = newTarget;
        }



        void Update()
        {
            if(_currentTarget == null) { return; }

            // Saved so that the copied target position keeps this object's own depth.
            float z = transform.position.z;

            transform.position = _currentTarget.position;
            transform.SetPosZ(z);
        }
    }
}
