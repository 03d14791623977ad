using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    /// <summary>
    /// Component responsible for showing the game's version number prefixed with a "v".
    /// </summary>
    public class VersionNumberText : MonoBehaviour
    {
        // --

        private void Awake()
        {
            // Needs a Text on this object; it is read once at Awake.
            var versionText = GetComponent<Text>();
            // Shows Application.version from the player settings, prefixed with "v".
            versionText.text = "v" + Application.version;
        }
    }
}
