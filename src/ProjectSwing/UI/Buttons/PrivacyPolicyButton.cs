/*
 * A button that opens the privacy policy address from D.config with Application.OpenURL, reading
 * the config on each click.
 */
using ProjectSwing.Initialization;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI.Buttons
{
    public class PrivacyPolicyButton : DependentMonoBehaviour
    {
        protected override void DelayedAwake()
        {
            GetComponent<Button>().onClick.AddListener(() => Application.OpenURL(D.config.privacyPolicyUrl));
        }
    }
}
