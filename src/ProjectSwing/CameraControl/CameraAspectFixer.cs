/*
 * Sets the camera's orthographic size every frame, in the editor as well, so the visible width
 * matches a 9:16 layout at the current zoom. Aspect ratios wider than 2:3 are treated as 2:3.
 */
using UnityEngine;

namespace ProjectSwing.CameraControl
{
    [ExecuteInEditMode]
    public class CameraAspectFixer : MonoBehaviour
    {
        private const float TARGET_ASPECT = 0.5625f; // 9:16 for phones
        private const float MAX_ASPECT = 2/3f; // does not change anything for aspects higher than MAX_ASPECT factor
        private const float TARGET_ORTH_SIZE = 38.91f;
    
        private float _targetOrthSize = TARGET_ORTH_SIZE;
        
        private Camera _camera;

        private void Awake()
        {
            _camera = GetComponent<Camera>();
            SetOrthographicSize();
        }

        private void Update()
        {
            SetOrthographicSize();
        }

        private void SetOrthographicSize()
        {
            var screenAspect = (float)Screen.width / Screen.height;
            screenAspect = Mathf.Min(screenAspect, MAX_ASPECT);
            // Narrower screens get a taller view. At 9:19.5 (about 0.46), the size becomes 38.91 ×
            // 1.22 ≈ 47.4.
            _camera.orthographicSize = _targetOrthSize / (screenAspect / TARGET_ASPECT);
        }

        public void SetZoomLevel(float zoom)
        {
            // For example, zoom 1.7 lowers the base size to about 22.9. The next
            // SetOrthographicSize call applies it.
            _targetOrthSize = TARGET_ORTH_SIZE / zoom;
        }
    }
}
