/*
 * Moves this object vertically by half of each frame's main-camera Y change, so it scrolls at half
 * the camera's speed. The first frame only records the camera position.
 */
using UnityEngine;

namespace Beldaria.Background
{
    public class ParallaxMovement : MonoBehaviour
    {
        private Camera _camera;
        private float? _prevCamPos;

        private void Awake()
        {
            _camera = Camera.main;
        }

        private void LateUpdate()
        {
            var camPos = _camera.transform.position.y;
            
            if (_prevCamPos != null)
                transform.position += 0.5f * Vector3.up * (camPos - _prevCamPos.Value);

            _prevCamPos = camPos;
        }
    }
}
