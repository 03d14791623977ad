/*
 * A button whose click raises the opened-settings game event. The D.gameEvents instance is
 * captured when DelayedAwake runs.
 */
using ProjectSwing.Initialization;
using UnityEngine.UI;

namespace ProjectSwing.UI.Buttons
{
    public class SettingsButton : DependentMonoBehaviour
    {
        protected override void DelayedAwake()
        {
            GetComponent<Button>().onClick.AddListener(D.gameEvents.InvokeOpenedSettings);
        }
    }
}
