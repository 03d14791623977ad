/*
 * A UIModule whose overridden event handlers run a mystery box purchase. Opening checks coins
 * against BOX_PRICE. OpenBoxCoroutine then hides the back button, spends the price, rolls a
 * cosmetic, spawns the box and flies it in, and shakes it until the player taps. It then opens the
 * box and shows the back button again. Closing stops the sequence, and the device back only closes
 * the window while the back button is visible.
 */
using System.Collections;
using Beldaria.Logging;
using ProjectSwing.GameEvents;
using ProjectSwing.Gifts.UI;
using ProjectSwing.Shop.Backend;
using ProjectSwing.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.Shop.UI
{
    // Takes the box price, rolls a cosmetic, flies the box in and opens it on tap to reveal it.
    public class MysteryBoxWindow : UIModule
    {
        /// <summary>
        /// The same constant is checked on open and spent in the coroutine.
        /// </summary>
        public const int BOX_PRICE = 1000;

        [SerializeField] private MysteryBox     _mysteryBoxPrefab;
        [SerializeField] private Transform      _boxSpawnPosition;
        [SerializeField] private RectTransform  _boxEndPosition;
        [SerializeField] private Button         _backButton;

        private BoxOpeningWindow _window;

        protected override void OnInitModule()
        {
            _window = GetComponent<BoxOpeningWindow>();
            _backButton.onClick.AddListener(() => D.gameEvents.InvokeClosedMysteryBoxWindow());
        }

        protected override void OnOpenedMysteryBoxWindow()
        {
            // With too few coins it logs an error and leaves the window unopened, with nothing
            // spent.
            if (D.saveState.coins < BOX_PRICE)
            {
                Log.Error($"Attempted to open a mystery box with {D.saveState.coins} coins");
                return;
            }
            _window.OnOpen();
            StartCoroutine(OpenBoxCoroutine());
        }

        private IEnumerator OpenBoxCoroutine()
        {
            // Hidden for the whole sequence, so neither the button nor OnPressedBackButton can
            // close the window mid-animation.
            _backButton.gameObject.SetActive(false);

            // Paid and rolled at once, so closing the window early can't skip either.
            SaveHelper.UseCurrency(BOX_PRICE);
            ICosmeticProduct cosmetic = new MysteryBoxOpener().OpenMysteryBox(out bool ownedItemAlready);

            // The box is spawned as a child of this window at the spawn point.
            MysteryBox box = Instantiate(_mysteryBoxPrefab, _boxSpawnPosition.position, Quaternion.identity, transform);
            box.AssignCosmetic(cosmetic);
            box.SetCounterValue();

            OpenableBehaviour openable = box.GetComponent<OpenableBehaviour>();
            yield return openable.Spawn(_boxEndPosition.position);

            _window.ResetAwaitTap();
            openable.Shake();
            yield return StartCoroutine(_window.AwaitTap());
            yield return box.Open();

            _backButton.gameObject.SetActive(true);
        }

        protected override void OnClosedMysteryBoxWindow()
        {
            StopAllCoroutines();
            _window.OnClose();
        }

        protected override void OnPressedBackButton()
        {
            if (_backButton.gameObject.activeInHierarchy)
            {
                D.gameEvents.InvokeClosedMysteryBoxWindow();
            }
        }
    }
}
