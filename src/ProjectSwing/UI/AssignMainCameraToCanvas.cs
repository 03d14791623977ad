using UnityEngine;

namespace ProjectSwing.UI
{
    public class AssignMainCameraToCanvas : MonoBehaviour
    {
        /// <summary>
        /// Points the canvas at the main camera, 1 unit in front of it, so that camera renders the
        /// UI and handles its input.
        /// </summary>
        void Awake()
        {
            var canvas = GetComponent<Canvas>();

            // This will fix the mouse input problem described here: https://forum.unity.com/threads/interact-with-a-scene-ui-with-another-camera-mouse-gets-in-the-way.868587/

            canvas.planeDistance = 1.0f;
            canvas.worldCamera = Camera.main;
        }
    }
}
