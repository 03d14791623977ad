/*
 * Holds the image and logo that FadeAndMoveLogoTransition animates on its shared canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.SceneSwitching
{
    public class FadeAndMoveLogoTransitionCanvas : MonoBehaviour
    {
        public Image image;
        public RectTransform logo;
    }
}
