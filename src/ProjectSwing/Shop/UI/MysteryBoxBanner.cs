/*
 * Turns a click on the banner button into the opened-mystery-box-window game event, adding the
 * listener once in DelayedAwake.
 */
using ProjectSwing.Initialization;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.Shop.UI
{
    public class MysteryBoxBanner : DependentMonoBehaviour
    {
        [SerializeField] private Button _button;
        
        protected override void DelayedAwake()
        {
            _button.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            D.gameEvents.InvokeOpenedMysteryBoxWindow();
        }
    }
}
