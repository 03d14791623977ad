/*
 * Fades the character shop canvas in and out in response to shop open and close events. Its back
 * buttons, and the back-button callback while it is active, raise the closed-shop event.
 */
using ProjectSwing.UI;
using ProjectSwing.UI.Transitions;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.Shop.UI
{
    public class CharacterShop : UIModule
    {
        [SerializeField] private Button[]   _backButtons;
        
        private CanvasFadeTransition        _canvasFadeTransition;
        
        protected override void OnInitModule()
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            // The fade works on this object's CanvasGroup between the values 0 and 1.
            _canvasFadeTransition  = new CanvasFadeTransition(canvasGroup, 0, 1);

            foreach (Button button in _backButtons)
            {
                button.onClick.AddListener(() =>
                {
                    D.gameEvents.InvokeClosedShop();
                });
            }
        }

        protected override void OnOpenedShop()
        {
            _canvasFadeTransition.MoveIn();
        }
        
        protected override void OnClosedShop()
        {
            _canvasFadeTransition.MoveOut();
        }

        protected override void OnPressedBackButton()
        {
            // Only an active shop raises the close event, so a back press while it is hidden does
            // not close it again.
            if (gameObject.activeSelf)
            {
                D.gameEvents.InvokeClosedShop();
            }
        }
    }
}
