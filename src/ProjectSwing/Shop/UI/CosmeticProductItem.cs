/*
 * Gives each list cell a reference to its CosmeticPreview, which the scroll list fills and clears.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.Shop.UI
{
    public class CosmeticProductItem : MonoBehaviour
    {

        public CosmeticPreview preview;
    }
}
