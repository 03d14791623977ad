/*
 * Cycles the attached Graphic's hue once every seven unscaled seconds, at half saturation and full
 * brightness.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing
{
    public class BackgroundColorAnim : MonoBehaviour
    {
        private void Update()
        {
            GetComponent<Graphic>().color = Color.HSVToRGB(Time.unscaledTime / 7 % 1, 0.5f, 1);
        }
    }
}
