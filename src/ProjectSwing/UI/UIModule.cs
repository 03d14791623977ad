/*
 * Base component for UI pieces that react to game events: on its delayed wake-up each module
 * subscribes a fixed set of handlers on D.gameEvents, each forwarding to an empty virtual hook
 * that subclasses override. Modules sharing one GameObject jointly decide its starting visibility:
 * the last of them to initialize keeps the object active only if at least one module asked for
 * that, and hides it otherwise. Teardown removes the same handlers, then runs the subclass cleanup
 * hook.
 */
using System.Linq;
using ProjectSwing.Gifts.Backend;
using ProjectSwing.Initialization;

namespace ProjectSwing.UI
{
    public class UIModule : DependentMonoBehaviour
    {
        // --

        private bool _activeInitially;

        // --

        private bool _initialized;

        // --

        protected void KeepActiveInitially()
        {
            // Read only when the last module on the object reaches the visibility check in
            // DelayedAwake, so this must be called before then, for example from OnInitModule; a
            // later call does not change the starting state.
            _activeInitially = true;
        }

        // --

        protected sealed override void DelayedAwake()
        {
            // In case of multiple instances present, they should all be activated or deactivated keeping the initial state untouched
            var componentsOnObject = gameObject.GetComponents<UIModule>();

            // Runs before the check below, so this module already counts as initialized and any
            // opt-in made from its OnInitModule is already visible.
            Initialize();

            // True only for the last module on the object to wake. With modules A and B, A's pass
            // sees B uninitialized and does nothing, then B's pass sees both and decides.
            var allInitialized = componentsOnObject.All(u => u._initialized);
            if (allInitialized)
            {
                // One opt-in is enough: if A asked to stay active and B did not, the object stays
                // active; if neither did, it is deactivated.
                var initiallyActive = componentsOnObject.Any(u => u._activeInitially);
                gameObject.SetActive(initiallyActive);
            }
        }

        private void Initialize()
        {
            _initialized = true;

            D.gameEvents.gameStarted += OnGameStarted;
            D.gameEvents.playerLostAllLives += OnPlayerLostAllLives;
            D.gameEvents.pressedResumeButton += OnPressedResumeButton;
            D.gameEvents.gamePaused += OnGamePaused;
            D.gameEvents.gameUnpaused += OnGameUnpaused;

            D.gameEvents.openedShop += OnOpenedShop;
            D.gameEvents.closedShop += OnClosedShop;

            D.gameEvents.openedSettings += OnOpenedSettings;
            D.gameEvents.closedSettings += OnClosedSettings;

            D.gameEvents.loadedGameScene += OnLoadedGameScene;

            D.gameEvents.pressedBackButton += OnPressedBackButton;

            D.gameEvents.openedQuitDialog += OnOpenedQuitDialog;
            D.gameEvents.closedQuitDialog += OnClosedQuitDialog;

            D.gameEvents.openedGiftWindow += OnOpenedGiftWindow;
            D.gameEvents.closedGiftWindow += OnClosedGiftWindow;

            D.gameEvents.openedMysteryBoxWindow += OnOpenedMysteryBoxWindow;
            D.gameEvents.closedMysteryBoxWindow += OnClosedMysteryBoxWindow;

            D.gameEvents.openedFullscreenOverlay += OnOpenedFullscreenOverlay;
            D.gameEvents.closedFullscreenOverlay += OnClosedFullscreenOverlay;

            // Subclass setup runs after every handler is attached, so events raised from inside it
            // already reach this module's hooks.
            OnInitModule();
        }

        // --

        protected sealed override void OnDestroyedAfterAwake()
        {
            // Mirrors the subscriptions in Initialize one for one; an event added there but not
            // removed here leaves D.gameEvents referencing a destroyed module.
            D.gameEvents.gameStarted -= OnGameStarted;
            D.gameEvents.playerLostAllLives -= OnPlayerLostAllLives;
            D.gameEvents.pressedResumeButton -= OnPressedResumeButton;
            D.gameEvents.gamePaused -= OnGamePaused;
            D.gameEvents.gameUnpaused -= OnGameUnpaused;

            D.gameEvents.openedShop -= OnOpenedShop;
            D.gameEvents.closedShop -= OnClosedShop;

            D.gameEvents.openedSettings -= OnOpenedSettings;
            D.gameEvents.closedSettings -= OnClosedSettings;

            D.gameEvents.loadedGameScene -= OnLoadedGameScene;

            D.gameEvents.pressedBackButton -= OnPressedBackButton;

            D.gameEvents.openedQuitDialog -= OnOpenedQuitDialog;
            D.gameEvents.closedQuitDialog -= OnClosedQuitDialog;

            D.gameEvents.openedGiftWindow -= OnOpenedGiftWindow;
            D.gameEvents.closedGiftWindow -= OnClosedGiftWindow;

            D.gameEvents.openedMysteryBoxWindow -= OnOpenedMysteryBoxWindow;
            D.gameEvents.closedMysteryBoxWindow -= OnClosedMysteryBoxWindow;

            D.gameEvents.openedFullscreenOverlay -= OnOpenedFullscreenOverlay;
            D.gameEvents.closedFullscreenOverlay -= OnClosedFullscreenOverlay;

            OnDestroyModule();
        }

        // --

        protected virtual void OnDestroyModule()
        {
        }

        protected virtual void OnInitModule()
        {
        }

        protected virtual void OnGameStarted()
        {
        }

        protected virtual void OnPlayerLostAllLives()
        {
        }

        protected virtual void OnPressedResumeButton()
        {
        }

        protected virtual void OnGamePaused()
        {
        }

        protected virtual void OnGameUnpaused()
        {
        }

        protected virtual void OnOpenedShop()
        {
        }

        protected virtual void OnClosedShop()
        {
        }

        protected virtual void OnOpenedSettings()
        {
        }

        protected virtual void OnClosedSettings()
        {
        }

        protected virtual void OnLoadedGameScene()
        {
        }

        protected virtual void OnPressedBackButton()
        {
        }

        protected virtual void OnOpenedQuitDialog()
        {
        }

        protected virtual void OnClosedQuitDialog()
        {
        }

        protected virtual void OnClosedGiftWindow()
        {
        }

        /// <summary>
        /// The only hook with a parameter; it receives the GiftType delivered by the
        /// openedGiftWindow event.
        /// </summary>
        protected virtual void OnOpenedGiftWindow(GiftType giftType)
        {
        }

        protected virtual void OnClosedMysteryBoxWindow()
        {
        }

        protected virtual void OnOpenedMysteryBoxWindow()
        {
        }

        protected virtual void OnOpenedFullscreenOverlay()
        {
        }

        protected virtual void OnClosedFullscreenOverlay()
        {
        }
    }
}
