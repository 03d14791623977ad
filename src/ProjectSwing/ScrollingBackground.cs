/*
 * Scrolls a quad's texture vertically with the quad's world Y, so the pattern appears to move at
 * half speed relative to the object.
 */
using UnityEngine;

namespace ProjectSwing
{
    public class ScrollingBackground : MonoBehaviour
    {
        private const float PARALLAX_FACTOR = 0.5f;

        private Material _material;

        private void Awake()
        {
            _material = GetComponent<Renderer>().material;
        }

        private void Update()
        {
            // Dividing the texture tiling by the quad's world height converts units to UV. With
            // tiling 1 on a 20-unit quad, moving up 10 shifts the offset by 0.25.
            float quadYScale = _material.mainTextureScale.y / transform.lossyScale.y;
            _material.mainTextureOffset = new Vector2(_material.mainTextureOffset.x, quadYScale * PARALLAX_FACTOR * transform.position.y);
        }
    }
}
