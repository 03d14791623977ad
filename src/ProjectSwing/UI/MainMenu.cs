/*
 * Main menu that raises the opened-shop event from its character shop button and hides itself on
 * game start. On start it fades out the press-to-start graphic while sliding the _moveDown panel
 * 250 units down. It then waits for the slide and deactivates the whole menu.
 */
using System.Collections;
using Beldaria.Tweening.Tweens;
using ProjectSwing.UI.Transitions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    public class MainMenu : UIModule
    {
        [SerializeField] private RectTransform _moveDown;
        [SerializeField] private Button _characterShopButton;
        [SerializeField] private Graphic _pressToStartIndicator;

        private AnchoredPosTransition _moveDownTransition;
        private GraphicAlphaTransition _pressToStartTransition;

        public MainMenu()
        {
            KeepActiveInitially();
        }

        protected override void OnInitModule()
        {
            // Controls the active state, so the panel itself is also deactivated when the slide
            // ends.
            _moveDownTransition = new AnchoredPosTransition(_moveDown.anchoredPosition + (Vector2.down * 250),
                                                            _moveDown.anchoredPosition,
                                                            _moveDown,
                                                            true);

            _pressToStartTransition = new GraphicAlphaTransition(_pressToStartIndicator, 0, 1);


            _characterShopButton.onClick.AddListener(() =>
            {
                D.gameEvents.InvokeOpenedShop();
            });
        }

        protected override void OnGameStarted()
        {
            StartCoroutine(HideCoroutine());
        }

        private IEnumerator HideCoroutine()
        {
            _pressToStartTransition.MoveOut();
            
            // Waits only for the slide; the fade is not awaited.
            yield return _moveDownTransition.MoveOut();
            
            gameObject.SetActive(false);
        }
    }
}
