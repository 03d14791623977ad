using UnityEngine;

namespace ProjectSwing
{
    /// <summary>
    /// Holds no code of its own; it may act only as a marker.
    /// </summary>
    public class DestroyWhenLavaHit : MonoBehaviour
    {
    }
}
