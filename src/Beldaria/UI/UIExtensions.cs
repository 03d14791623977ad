/*
 * Toggles a RectTransform's interactivity through a CanvasGroup obtained with GetOrAdd, showing it
 * at half opacity while disabled.
 */
using Beldaria.Utility;
using UnityEngine;

namespace Beldaria.UI
{
    public static class UIExtensions
    {
        public static void SetInteractable(this RectTransform rectTransform, bool value)
        {
            var canvasGroup = rectTransform.gameObject.GetOrAdd<CanvasGroup>();
            canvasGroup.interactable = value;
            canvasGroup.alpha = value ? 1 : 0.5f;
        }
    }
}
