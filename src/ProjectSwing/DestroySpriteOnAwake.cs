using UnityEngine;

namespace ProjectSwing
{
    public class DestroySpriteOnAwake : MonoBehaviour
    {
        private void Awake()
        {
            // Removes the sprite at runtime, leaving any other component on the object.
            Destroy(GetComponent<SpriteRenderer>());
        }
    }
}
