/*
 * Xunit tests that drive whole features of the game by building their scene objects in code and
 * stepping the engine: restarting, pausing, the back key, scene switching, input eating, settings,
 * the tutorial, UI modules, counting text and debug scripts. Node, With and ButtonNode create
 * GameObjects and set private fields through reflection, while Game.Step and Game.Run advance time
 * and EngineHost feeds keys, clicks and focus. Begin boots the game and starts a round, Content
 * decides what a scene load builds, and Count subscribes a counter to a D.gameEvents event by
 * name. Begin, Count, Content and root nodes from Node push undo actions onto _undo, tests push
 * their own, and Dispose runs them newest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Beldaria.Audio;
using Beldaria.Files;
using ProjectSwing.CameraControl;
using MyNamespace;
using ProjectSwing.GameEvents;
using ProjectSwing.Gifts.Backend;
using ProjectSwing.Gifts.UI;
using ProjectSwing.Player;
using ProjectSwing.SceneSwitching;
using ProjectSwing.Settings;
using ProjectSwing.Shop.UI;
using ProjectSwing.Tutorial;
using ProjectSwing.UI;
using ProjectSwing.UI.Buttons;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static ProjectSwing.GameStateManager.GameState;
using Object = UnityEngine.Object;
using Phase = ProjectSwing.Tutorial.TutorialState.Phase;
using SegmentEventData = global::GameEvents.EventData.SegmentEventData;

namespace ProjectSwing.Tests
{
    // Each test builds what its scene would hold; Dispose undoes what the test changed, last change first.
    public class AroundTheRoundTests : IDisposable
    {
        /// <summary>
        /// Key into EngineHost.SceneContent for what a GameScene load builds, and the name the
        /// active scene must have after a switch.
        /// </summary>
        const string GameScene = "GameScene";
        /// <summary>
        /// Handle on the static property didInit, found by name. Tests set it false around a single
        /// call and put it back to true in a finally block, so it is restored even if that call
        /// throws.
        /// </summary>
        static readonly PropertyInfo DidInit = typeof(D).GetProperty("didInit");
        /// <summary>
        /// Undo actions in the order the changes were made.
        /// </summary>
        readonly List<Action> _undo = new List<Action>();

        public void Dispose()
        {
            // Runs backwards, so Begin's entry, which is always added first in a test, runs last.
            // It restarts the round only after everything later, such as scene content, has been
            // restored.
            for (int i = _undo.Count - 1; i >= 0; i--) _undo[i]();
        }

        /// <summary>
        /// GetField with these flags does not return private fields declared on a base class, so
        /// the search climbs BaseType by hand. Walking past object leaves t null and throws
        /// MissingFieldException with the field name.
        /// </summary>
        static FieldInfo Field(Type t, string name) =>
            t == null ? throw new MissingFieldException(name) : t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) ?? Field(t.BaseType, name);

        /// <summary>
        /// Both look up the field on the runtime type, so a field declared on a component's base
        /// class is still found.
        /// </summary>
        static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);
        static object Get(object target, string field) => Field(target.GetType(), field).GetValue(target);

        // A scene object; under an inactive root it wakes when the root is activated, as in a loaded scene.
        GameObject Node(string name, Transform parent, bool active, params Type[] components)
        {
            var go = new GameObject(name);
            // Every node is a UI rect, so buttons, images and texts placed under it lay out like
            // UI.
            go.AddComponent<RectTransform>();
            // The active flag is set before components are added: on an inactive node, or under an
            // inactive root, Awake and OnEnable wait until activation, so fields set in between
            // are already in place when the components wake.
            go.SetActive(active);
            // Only roots are destroyed on undo; children go with them.
            if (parent != null) go.transform.SetParent(parent, false);
            else _undo.Add(() => Destroy(go));
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        /// <summary>
        /// Fields are name and value pairs, set in order after AddComponent; for example,
        /// With&lt;T&gt;(go, "_a", 1, "_b", 2) sets _a and then _b. On a node that is already
        /// awake, the component's Awake has run before any field is set.
        /// </summary>
        static T With<T>(GameObject go, params object[] fields) where T : Component
        {
            var c = go.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
            return c;
        }

        Button ButtonNode(string name, Transform parent, params Type[] more)
        {
            // The Image is the graphic a canvas raycast finds, which Hits counts and clicks need.
            var go = Node(name, parent, true, typeof(Image), typeof(Button));
            foreach (var c in more) go.AddComponent(c);
            return go.GetComponent<Button>();
        }

        /// <summary>
        /// A fresh PlayerInput on its own root node; tests that need player input call it once
        /// each.
        /// </summary>
        PlayerInput Touch() => Node("Touch", null, true).AddComponent<PlayerInput>();

        static void Destroy(Object o)
        {
            // Unity's overloaded != skips objects already destroyed, such as a node a scene load
            // removed. A component stands for its whole GameObject, and the step afterwards lets
            // the end-of-frame destroy take effect.
            if (o != null) Object.Destroy(o is Component c ? c.gameObject : o);
            Game.Step();
        }

        // What a restart does to the shared game, without the scene reload.
        static void NewRound()
        {
            // Same order as a reload: the new-round event first, then the loaded-scene event, then
            // 0.2 s of game time for listeners that react over later frames.
            D.gameEvents.InvokeAboutToStartNewRound();
            D.gameEvents.InvokeLoadedGameScene();
            Game.Run(0.2f);
        }

        void Begin(bool completedTutorial)
        {
            Game.Boot();
            // Read before anything changes, so the undo puts back the value the test found.
            var was = LocalSettings.completedTutorial;
            // Registered before the setting changes or a round starts, so it runs even if NewRound
            // throws. It releases Space left held by Hold, turns physics simulation back on,
            // restores the tutorial flag and starts a clean round for what runs next.
            _undo.Add(() =>
            {
                EngineHost.SetKey(KeyCode.Space, false);
                Physics2D.autoSimulation = true;
                LocalSettings.completedTutorial = was;
                NewRound();
            });
            LocalSettings.completedTutorial = completedTutorial;
            NewRound();
        }

        // Counts the raises of a D.gameEvents event for the rest of the test.
        Func<int> Count(string name)
        {
            // A misspelled name gives a null EventInfo and the call below fails. The handler is an
            // Action, so AddEventHandler accepts only events whose delegate type is Action.
            var e = D.gameEvents.GetType().GetEvent(name);
            int n = 0;
            Action handler = () => n++;
            e.AddEventHandler(D.gameEvents, handler);
            _undo.Add(() => e.RemoveEventHandler(D.gameEvents, handler));
            // Reads n live, so each call returns the count so far.
            return () => n;
        }

        // Content for a scene while the test runs; a switch still running at the end is let finish.
        void Content(string scene, Action build)
        {
            // old stays null when the scene had no content, and the undo then removes the entry
            // instead of restoring it.
            EngineHost.SceneContent.TryGetValue(scene, out var old);
            // Added before the restore, so it runs after it in Dispose: the original content is
            // back in place before these 2 s let a pending switch finish.
            _undo.Add(() => Game.Run(2f));
            _undo.Add(() => { if (old != null) EngineHost.SceneContent[scene] = old; else EngineHost.SceneContent.Remove(scene); });
            EngineHost.SceneContent[scene] = build;
        }

        static int Hits(ExtendedGraphicRaycaster canvas)
        {
            var hits = new List<RaycastResult>();
            // A pointer at the screen origin with no event system; the count is how many graphics
            // this raycaster currently lets through there.
            canvas.Raycast(new PointerEventData(null) { position = Vector2.zero }, hits);
            return hits.Count;
        }

        ExtendedGraphicRaycaster TapCanvas(int buttons = 1)
        {
            // A root node, so the canvas and its buttons are destroyed on undo.
            var canvas = Node("Canvas", null, true).AddComponent<ExtendedGraphicRaycaster>();
            for (int i = 0; i < buttons; i++) ButtonNode("Tap", canvas.transform);
            return canvas;
        }

        [Fact]
        public void RestartAtGameOverStartsANewRoundThroughASceneReloadOnce()
        {
            // The tutorial counts as done, so the round starts without it.
            Begin(true);
            RestartButton restart = null;
            RestartButton Scene()
            {
                // Built inactive so that RestartButton and the Button with its Restart listener
                // are both in place before either wakes.
                var go = Node("RestartButton", null, false, typeof(Image));
                var r = go.AddComponent<RestartButton>();
                go.AddComponent<Button>().onClick.AddListener(r.Restart);
                go.SetActive(true);
                Touch();
                return r;
            }
            // Each GameScene load builds a fresh copy and stores its button in restart; first is
            // the copy already present before any load.
            Content(GameScene, () => restart = Scene());
            var first = Scene();
            Func<int> rounds = Count("aboutToStartNewRound"), loads = Count("loadedGameScene");

            // Space starts play, so the life lost below ends the round.
            EngineHost.PressKey(KeyCode.Space, Game.Frame);
            // Four coins are written into the private count before score is read, so the score the
            // next round must keep as _lastRoundScore comes from this round.
            Set(D.roundProgressTracker, "_collectedCoinsThisRound", 4);
            var score = D.roundProgressTracker.score;
            D.gameEvents.InvokePlayerLostALife(DeathSource.Spikes);
            Assert.Equal(Over, D.gameState.currentState);
            // Restart while didInit is false must not start a round, so rounds stays 0.
            DidInit.SetValue(null, false);
            try { first.Restart(); }
            finally { DidInit.SetValue(null, true); }
            Assert.Equal(0, rounds());

            // R restarts: one new-round event at once, and the state goes back to NotStarted. A
            // second R and a click on the old button during the pending switch add nothing, and
            // the scene has not loaded yet.
            EngineHost.PressKey(KeyCode.R, Game.Frame);
            Assert.Equal(1, rounds());
            Assert.Equal(NotStarted, D.gameState.currentState);
            EngineHost.PressKey(KeyCode.R, Game.Frame);
            EngineHost.Click(first.gameObject);
            Assert.Equal(1, rounds());
            Assert.Equal(0, loads());

            // After 2 s the load has run once and destroyed the old button. Lives are reset to 1
            // and the score to 0, while last round's score is kept.
            Game.Run(2f);
            Assert.Equal(1, loads());
            Assert.True(first == null);
            Assert.Equal(1, D.livesTracker.livesLeft);
            Assert.Equal(0, D.roundProgressTracker.score);
            Assert.Equal(score, Get(D.roundProgressTracker, "_lastRoundScore"));
            // The button from the reloaded scene restarts again and causes a second load.
            Assert.True(EngineHost.Click(restart.gameObject));
            Assert.Equal(2, rounds());
            Game.Run(2f);
            Assert.Equal(2, loads());
        }

        [Fact]
        public void PauseHoldsTimeOnlyWhilePlayingAndResumeCountsDownInRealTime()
        {
            Begin(true);
            Touch();
            // Root inactive, so every HUD component wakes together at root.SetActive(true), after
            // _text is set.
            var root = Node("Hud", null, false);
            var pause = Node("Pause", root.transform, false, typeof(PauseButton), typeof(GameStartedAnimation));
            var pauseButton = ButtonNode("PauseIcon", pause.transform).gameObject;
            var overlay = Node("Paused", root.transform, false, typeof(GamePausedOverlay), typeof(UnpauseButton));
            var resume = ButtonNode("Resume", overlay.transform).gameObject;
            var countdown = Node("CountDown", root.transform, false);
            var number = Node("Number", countdown.transform, true).AddComponent<Text>();
            With<PauseMenuCountDown>(countdown, "_text", number);
            root.AddComponent<UIParent>();
            root.SetActive(true);
            var unpaused = Count("gameUnpaused");

            // Before play only the pause button shows.
            Assert.True(pause.activeSelf);
            Assert.False(overlay.activeSelf || countdown.activeSelf);
            // A pause click and a focus loss before play starts leave the state NotStarted.
            EngineHost.Click(pauseButton);
            EngineHost.SetFocus(false);
            Assert.Equal(NotStarted, D.gameState.currentState);
            EngineHost.PressKey(KeyCode.Space, Game.Frame);
            // Unpausing while playing and not paused raises no gameUnpaused.
            D.gameState.UnpauseGame();
            Assert.Equal(0, unpaused());
            EngineHost.Click(pauseButton);
            // After two frames the pause has applied: time stops, the overlay shows and the pause
            // button hides.
            Game.Step(2);
            Assert.Equal(Paused, D.gameState.currentState);
            Assert.True(Time.timeScale == 0f && overlay.activeSelf && !pause.activeSelf);

            // Resume hides the overlay and starts a countdown from 3. The count advances although
            // timeScale is 0: "2" after 1.1 s, "1" after 2.1 s with the game still Paused, and at
            // 3.1 s the countdown hides, play resumes at timeScale 1 and gameUnpaused is raised
            // once.
            EngineHost.Click(resume);
            Assert.False(overlay.activeSelf);
            Assert.Equal("3", number.text);
            Game.Run(1.1f);
            Assert.Equal("2", number.text);
            Game.Run(1f);
            Assert.Equal("1", number.text);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(Paused, D.gameState.currentState);
            Game.Run(1f);
            Assert.False(countdown.activeSelf);
            Assert.Equal(Playing, D.gameState.currentState);
            Assert.True(unpaused() == 1 && pause.activeSelf && Time.timeScale == 1f);

            // Gaining focus leaves play running; losing it while playing pauses.
            EngineHost.SetFocus(true);
            Assert.Equal(Playing, D.gameState.currentState);
            EngineHost.SetFocus(false);
            Assert.Equal(Paused, D.gameState.currentState);
        }

        [Fact]
        public void BackClosesTheOpenPanelFirstOtherwiseTheQuitDialogPauses()
        {
            Begin(true);
            Touch();
            // BackButtonInvoker sits on the inactive root, so it wakes with the panels after their
            // fields are set.
            var root = Node("Menus", null, false, typeof(BackButtonInvoker));
            var settings = Node("Settings", root.transform, true, typeof(CanvasGroup));
            With<SettingsMenu>(settings, "_exitButtons", new Button[0]);
            var shop = Node("Shop", root.transform, true, typeof(CanvasGroup));
            With<CharacterShop>(shop, "_backButtons", new Button[0]);
            // The gift window with no gift to spawn: its back button shows at once.
            var gift = Node("GiftWindow", root.transform, true, typeof(CanvasGroup), typeof(BoxOpeningWindow));
            var twice = Node("DoubleGiftButton", gift.transform, true);
            With<GiftWindow>(gift, "_backButton", ButtonNode("GiftBack", gift.transform), "_playButton", ButtonNode("GiftPlay", gift.transform),
                "_tapToOpen", Node("TapToOpen", gift.transform, true, typeof(Image)).GetComponent<Image>(),
                "_doubleGiftButton", With<DoubleGiftButton>(twice, "_button", ButtonNode("Watch", twice.transform)));
            // An empty gift dictionary stands for the player owning no gifts; the original
            // dictionary comes back on undo.
            var gifts = D.saveState.ownedGifts;
            D.saveState.ownedGifts = new Dictionary<GiftType, int>();
            _undo.Add(() => D.saveState.ownedGifts = gifts);
            var quit = Node("QuitDialog", root.transform, true, typeof(CanvasGroup));
            Button exit = ButtonNode("Exit", quit.transform), quitGame = ButtonNode("Quit", quit.transform), stay = ButtonNode("Stay", quit.transform);
            // While any of these three panels is active, back must close it instead of opening the
            // quit dialog.
            With<QuitGameDialog>(quit, "_exitButton", exit, "_quitButton", quitGame, "_stayButton", stay,
                "_ignoreBackIfTheseAreActive", new[] { settings, shop, gift });
            root.SetActive(true);
            // The Quit click below sets QuitRequested, which would otherwise outlast the test.
            _undo.Add(() => EngineHost.QuitRequested = false);

            EngineHost.PressKey(KeyCode.Space, Game.Frame);
            // Each panel is opened by its own event. Escape must close it without showing the quit
            // dialog, and play keeps running.
            foreach (var (panel, open) in new[] { (settings, (Action)D.gameEvents.InvokeOpenedSettings), (shop, D.gameEvents.InvokeOpenedShop),
                (gift, () => D.gameEvents.InvokeOpenedGiftWindow(GiftType.Basic)) })
            {
                open();
                Game.Run(0.6f);
                Assert.True(panel.activeSelf);
                EngineHost.PressKey(KeyCode.Escape, Game.Frame);
                Game.Run(0.6f);
                Assert.False(panel.activeSelf || quit.activeSelf);
                Assert.Equal(Playing, D.gameState.currentState);
            }
            // With no panel open, Escape shows the quit dialog and pauses. Stay hides the dialog
            // without quitting, but the game stays Paused.
            EngineHost.PressKey(KeyCode.Escape, Game.Frame);
            Game.Run(0.3f);
            Assert.True(quit.activeSelf);
            Assert.Equal(Paused, D.gameState.currentState);
            Assert.True(EngineHost.Click(stay.gameObject));
            Game.Run(0.3f);
            Assert.False(quit.activeSelf || EngineHost.QuitRequested);
            Assert.Equal(Paused, D.gameState.currentState);

            // The dialog opens again from the paused state, and Quit requests quitting.
            EngineHost.PressKey(KeyCode.Escape, Game.Frame);
            Game.Run(0.3f);
            Assert.True(EngineHost.Click(quitGame.gameObject));
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void SwitchingScenesCoversLoadsRaisesTheGameSceneRevealsAndEatsInputMeanwhile()
        {
            Game.Boot();
            var switcher = SceneSwitcher.Instance;
            var oldCanvas = TapCanvas();
            ExtendedGraphicRaycaster newCanvas = null;
            // The GameScene load builds a new canvas with one button.
            Content(GameScene, () => newCanvas = TapCanvas());
            bool covered = false, oldGone = false, eaten = false;
            int taps = 0;
            // Each call adds another counting listener, so taps only grows if a click reaches a
            // button.
            GameObject Tap(ExtendedGraphicRaycaster canvas)
            {
                var button = canvas.GetComponentInChildren<Button>();
                button.onClick.AddListener(() => taps++);
                return button.gameObject;
            }
            // Runs at the loaded-scene event, while the switch is still under way. It records that
            // the cover image shows at full alpha, that the old canvas is gone, and that the new
            // canvas takes no hits and refuses a click.
            Action onLoaded = () =>
            {
                var cover = Object.FindObjectOfType<FadeAndMoveLogoTransitionCanvas>();
                covered = cover.image.gameObject.activeInHierarchy && cover.image.color.a == 1f;
                oldGone = oldCanvas == null;
                eaten = newCanvas != null && Hits(newCanvas) == 0 && !EngineHost.Click(Tap(newCanvas));
            };
            D.gameEvents.loadedGameScene += onLoaded;
            _undo.Add(() => D.gameEvents.loadedGameScene -= onLoaded);

            Assert.Equal(1, Hits(oldCanvas));
            switcher.SwitchToScene(SceneEnum.GameScene);
            // One frame after the switch starts, the old canvas already takes no hits and refuses
            // clicks.
            Game.Step();
            Assert.Equal(0, Hits(oldCanvas));
            Assert.False(EngineHost.Click(Tap(oldCanvas)));
            Game.Run(2f);
            Assert.True(covered && oldGone && eaten);
            // Neither refused click reached a listener.
            Assert.Equal(0, taps);
            // Once revealed, the new button takes the click. Only the listener added in onLoaded
            // exists, so taps becomes 1.
            Assert.True(EngineHost.Click(newCanvas.GetComponentInChildren<Button>().gameObject));
            Assert.Equal(1, taps);
            Assert.False(Object.FindObjectOfType<FadeAndMoveLogoTransitionCanvas>().image.gameObject.activeSelf);
            Assert.Equal(1, Hits(newCanvas));
            Assert.Equal(GameScene, SceneManager.GetActiveScene().name);
            Assert.Equal(SceneEnum.GameScene, switcher.currentScene);
        }

        [Fact]
        public void InputEatingLetsOnlyItsTargetThroughAndGivesItsLayerBack()
        {
            Game.Boot();
            // Two buttons; the first is the one let through.
            var canvas = TapCanvas(2);
            var target = canvas.transform.GetChild(0).gameObject;
            var layer = target.layer;
            // A method group as the undo, so every object is hittable again even if an assertion
            // fails.
            _undo.Add(ExtendedGraphicRaycaster.AllowHittingAllObjects);
            ExtendedGraphicRaycaster.OnlyAllowHittingObject(target);
            Assert.Equal(1, Hits(canvas));
            // Stopping eating that was never started leaves the single-target rule in force.
            ExtendedGraphicRaycaster.StopEatingAllInput();
            Assert.Equal(1, Hits(canvas));
            // Lifting the rule gives the target its original layer back, and both buttons are hit
            // again.
            ExtendedGraphicRaycaster.AllowHittingAllObjects();
            Assert.Equal(layer, target.layer);
            Assert.Equal(2, Hits(canvas));
            ExtendedGraphicRaycaster.OnlyAllowHittingObject(target);
            // Eating all input while the rule is on blocks every hit, and the target already has
            // its layer back; stopping then leaves both buttons hittable, so the rule did not
            // survive.
            ExtendedGraphicRaycaster.EatAllInput();
            Assert.Equal((0, layer), (Hits(canvas), target.layer));
            ExtendedGraphicRaycaster.StopEatingAllInput();
            Assert.Equal(2, Hits(canvas));
        }

        T Toggle<T>(string name, Transform parent) where T : ToggleButton
        {
            var button = ButtonNode(name, parent);
            // The button's own Image serves as the background; On and Off are the children the
            // toggle shows for each state.
            return With<T>(button.gameObject, "_background", button.GetComponent<Image>(),
                "_onGameObject", Node("On", button.transform, true), "_offGameObject", Node("Off", button.transform, true));
        }

        static void Settings(bool music, bool sfx, bool battery, bool completedTutorial)
        {
            // Each assignment writes the stored setting and applies the same value at once. For
            // example, battery true stores true and sets 30 frames per second, and false sets 60.
            AudioPlayer.SetMusicMuted(LocalSettings.musicMuted = music);
            AudioPlayer.SetSfxMuted(LocalSettings.sfxMuted = sfx);
            Application.targetFrameRate = (LocalSettings.batterySavingEnabled = battery) ? 30 : 60;
            LocalSettings.completedTutorial = completedTutorial;
        }

        [Fact]
        public void SettingsPanelOpensAndItsTogglesApplyAndPersist()
        {
            Game.Boot();
            // Captured before the known start state is set, and restored through Settings so audio
            // and frame rate follow the stored values.
            var saved = new[] { LocalSettings.musicMuted, LocalSettings.sfxMuted, LocalSettings.batterySavingEnabled, LocalSettings.completedTutorial };
            _undo.Add(() =>
            {
                Settings(saved[0], saved[1], saved[2], saved[3]);
                EngineHost.LastOpenedUrl = null;
            });
            // Known start: sound on, battery saving off, tutorial completed.
            Settings(false, false, false, true);
            var root = Node("SettingsScene", null, false);
            var open = ButtonNode("SettingsButton", root.transform, typeof(SettingsButton)).gameObject;
            var panel = Node("Settings", root.transform, true, typeof(CanvasGroup));
            var close = ButtonNode("Close", panel.transform);
            With<SettingsMenu>(panel, "_exitButtons", new[] { close });
            var music = Toggle<MusicToggleButton>("Music", panel.transform);
            var sfx = Toggle<SfxToggleButton>("Sfx", panel.transform).gameObject;
            var battery = Toggle<BatterySaverButton>("Battery", panel.transform).gameObject;
            var tutorial = Toggle<ActivateTutorialButton>("Tutorial", panel.transform).gameObject;
            var privacy = ButtonNode("Privacy", panel.transform, typeof(PrivacyPolicyButton)).gameObject;
            var hint = Node("TutorialHint", root.transform, true, typeof(HideIfNotCompletedTutorial));
            root.SetActive(true);
            // One frame after activation, so Start methods have run before the checks.
            Game.Step();

            // The panel was created active, but it is hidden once woken. The hint shows because
            // the tutorial is completed.
            Assert.False(panel.activeSelf);
            Assert.True(hint.activeSelf);
            EngineHost.Click(open);
            Game.Run(0.3f);
            Assert.True(panel.activeSelf);
            // Music is not muted, so the toggle's On object shows.
            var on = (GameObject)Get(music, "_onGameObject");
            Assert.True(on.activeSelf);
            // Each click flips one setting, applies it and stores it. The battery saver is clicked
            // twice to check it turns off again.
            EngineHost.Click(music.gameObject);
            Assert.True(AudioPlayer.musicMuted && LocalSettings.musicMuted && !on.activeSelf);
            EngineHost.Click(sfx);
            Assert.True(AudioPlayer.sfxMuted && LocalSettings.sfxMuted);
            EngineHost.Click(battery);
            Assert.True(Application.targetFrameRate == 30 && LocalSettings.batterySavingEnabled);
            EngineHost.Click(battery);
            Assert.False(Application.targetFrameRate == 30 || LocalSettings.batterySavingEnabled);
            // Re-enabling the tutorial clears the stored flag and hides the hint at once.
            EngineHost.Click(tutorial);
            Assert.False(LocalSettings.completedTutorial || hint.activeSelf);
            EngineHost.Click(privacy);
            Assert.Equal(D.config.privacyPolicyUrl, EngineHost.LastOpenedUrl);

            EngineHost.Click(close.gameObject);
            Game.Run(0.3f);
            Assert.False(panel.activeSelf);
            // Unmuting while the panel is closed works but leaves On hidden; the opened-settings
            // event then refreshes the toggle.
            music.GetComponent<Button>().onClick.Invoke();
            Assert.False(AudioPlayer.musicMuted || on.activeSelf);
            D.gameEvents.InvokeOpenedSettings();
            Assert.True(on.activeSelf);
        }

        static void Hold(bool down, int frames = 1)
        {
            // The key stays in this state after the frames run; Begin's undo releases Space.
            EngineHost.SetKey(KeyCode.Space, down);
            Game.Step(frames);
        }

        GameObject Player(PlayerInput input, bool detector)
        {
            // Two units left of the first point at the origin, inactive until the detector's
            // _playerInput is set.
            var player = Node("Player", null, false, typeof(Rigidbody2D));
            player.transform.position = new Vector3(-2, 0);
            if (detector) With<TutorialPhaseDetector>(player, "_playerInput", input);
            player.AddComponent<PlayerReverser>();
            player.SetActive(true);
            return player;
        }

        [Fact]
        public void TheFirstRoundRunsTheTutorialThroughItsPhasesAndARepeatedTutorialRunsThemAgain()
        {
            // Tutorial not completed, so this round runs it.
            Begin(false);
            var input = Touch();
            var points = new[] { new Vector3(0, 0), new Vector3(0, 10), new Vector3(5, 20) };
            foreach (var p in points) Node("Point", null, true, typeof(ConnectionPoint)).transform.position = p;
            var player = Player(input, true);
            var body = player.GetComponent<Rigidbody2D>();
            Func<int> rewound = Count("reversedPlayerCompletely"), completions = Count("completedTutorial");
            var tutorial = D.tutorialState;
            // Tagged and given its background camera before activation, so the camera components
            // find both when they wake.
            var cam = Node("Main Camera", null, false, typeof(Camera), typeof(CameraAspectFixer));
            cam.tag = "MainCamera";
            With<CameraMovement>(cam, "_backgroundCamera", Node("Background", cam.transform, true, typeof(Camera)).GetComponent<Camera>());
            cam.AddComponent<ZoomOutAnimation>();
            cam.SetActive(true);
            Game.Step();
            // The camera's x after one frame, before the tutorial moves it.
            var zoomedIn = cam.transform.position.x;
            void At(float x, float y, int frames = 1)
            {
                player.transform.position = new Vector3(x, y);
                Game.Step(frames);
            }

            // Holding Space starts the tutorial at its first rotation.
            Hold(true);
            Assert.True(tutorial.isRunningTutorial && tutorial.dontDisconnect);
            Assert.Equal(Phase.FirstRotation, tutorial.currentPhase);
            // Twenty frames move the player up 0.1 each, to (-2, 2). The camera meanwhile moves
            // right of its start but stays left of 0.
            for (int i = 1; i <= 20; i++) At(-2, i * 0.1f);
            Assert.Equal(TutorialTime.TUTORIAL_TIME_SCALE, Time.timeScale);
            var held = cam.transform.position.x;
            Assert.True(zoomedIn < held && held < 0f);
            // Releasing stops time. Within 10 frames one full rewind brings the player back to
            // within 0.5 of the start and the camera back towards its start.
            Hold(false, 2);
            Assert.Equal(0f, Time.timeScale);
            Game.Step(10);
            Assert.Equal(1, rewound());
            Assert.InRange(cam.transform.position.x, zoomedIn, held - 0.01f);
            Assert.InRange(player.transform.position.y, 0f, 0.5f);

            // The phases after the first rotation, from a held touch beside the first point.
            void Phases()
            {
                // One unit right of the first point.
                At(1, 0);
                Hold(true, 3);
                Assert.Equal(Phase.FirstSlowdown, tutorial.currentPhase);
                Assert.InRange(Time.timeScale, 0.1f, 0.5f);
                // Moving to (2, 0.6) while held stops time; releasing then moves on to the first
                // flight with connecting turned off.
                At(2, 0.6f, 2);
                Assert.Equal(0f, Time.timeScale);
                Hold(false, 2);
                Assert.Equal(Phase.FirstFly, tutorial.currentPhase);
                Assert.True(tutorial.dontConnect);
                Assert.Equal(TutorialTime.TUTORIAL_TIME_SCALE, Time.timeScale);

                // Three units below the second point at (0, 10), time is slowed.
                At(0, 7, 2);
                Assert.InRange(Time.timeScale, 0.3f, 0.79f);
                // A tap at once does not leave the first flight, but a hold after 0.4 s starts the
                // second rotation.
                Hold(true);
                Hold(false);
                Assert.Equal(Phase.FirstFly, tutorial.currentPhase);
                Game.Run(0.4f);
                Hold(true);
                Assert.Equal(Phase.SecondRotation, tutorial.currentPhase);
                Hold(false);
                Assert.Equal(1f, Time.timeScale);

                // Circles the second point at radius 2 from straight below, 21 degrees per frame,
                // always moving towards the third point. `<` binds tighter than `==`, so the phase
                // must hold for i = 0 to 14 and change at i = 15, at 15 * 21 - 90 = 225 degrees,
                // near (-1.41, 8.59).
                for (int i = 0; i <= 18 && tutorial.currentPhase == Phase.SecondRotation; i++)
                {
                    var angle = (i * 21f - 90f) * Mathf.Deg2Rad;
                    var p = points[1] + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * 2f;
                    body.velocity = points[2] - p;
                    At(p.x, p.y);
                    Assert.True(i < 15 == (tutorial.currentPhase == Phase.SecondRotation));
                }
                Assert.Equal(Phase.LastSlowdown, tutorial.currentPhase);
                // After two more frames the slowdown holds; turning the velocity 15 degrees
                // anticlockwise off the line to the third point ends the tutorial's guided phases.
                var toThird = (Vector2)(points[2] - player.transform.position);
                Game.Step(2);
                Assert.Equal(Phase.LastSlowdown, tutorial.currentPhase);
                Assert.InRange(Time.timeScale, 0.06f, 0.79f);
                body.velocity = (Vector2)(Quaternion.Euler(0, 0, 15) * toThird);
                Game.Step();
                Assert.Equal(Phase.Free, tutorial.currentPhase);
            }

            Phases();
            // After 4.2 s the time scale is back to normal.
            Game.Run(4.2f);
            Assert.Equal(1f, Time.timeScale);

            // Completing the segment at position 0 raises the tutorial completion once but does
            // not store it; the segment at position 1 stores it and stops the tutorial.
            D.gameEvents.InvokeSegmentCompleted(new SegmentEventData { position = 0 });
            Assert.Equal(1, completions());
            Assert.False(LocalSettings.completedTutorial);
            D.gameEvents.InvokeSegmentCompleted(new SegmentEventData { position = 1 });
            Assert.True(LocalSettings.completedTutorial && !tutorial.isRunningTutorial);

            // A second tutorial in the same session takes the loop around the second point again.
            LocalSettings.completedTutorial = false;
            // Not completed again, so the new round restarts the tutorial from the start position,
            // and Phases must pass a second time.
            NewRound();
            At(-2, 0);
            Hold(true);
            Assert.Equal(Phase.FirstRotation, tutorial.currentPhase);
            Hold(false, 2);
            Phases();
        }

        [Fact]
        public void AnInterruptedRewindRaisesNothingAndANewRoundEndsTheTutorialUnsaved()
        {
            Begin(false);
            var player = Player(Touch(), false);
            var rewound = Count("reversedPlayerCompletely");
            // Sixty frames up to y = 6 while held.
            Hold(true);
            for (int i = 1; i <= 60; i++)
            {
                player.transform.position = new Vector3(-2, i * 0.1f);
                Game.Step();
            }
            // Releasing starts the rewind; holding again one frame later stops it partway, at some
            // y between 1 and 5.9.
            Hold(false, 2);
            Hold(true);
            var stopped = player.transform.position.y;
            Assert.InRange(stopped, 1f, 5.9f);
            // While held, no completion is raised and the player stays put.
            Game.Step(20);
            Assert.Equal(0, rewound());
            Assert.Equal(stopped, player.transform.position.y);
            // Releasing lets the rewind finish and raises the completion once.
            Hold(false, 30);
            Assert.Equal(1, rewound());
            Assert.InRange(player.transform.position.y, 0f, 0.5f);

            // A new round ends the tutorial, so a later segment at position 1 no longer stores it
            // as completed, unlike in the full tutorial test.
            D.gameEvents.InvokeAboutToStartNewRound();
            Assert.False(D.tutorialState.isRunningTutorial);
            D.gameEvents.InvokeSegmentCompleted(new SegmentEventData { position = 1 });
            Assert.False(LocalSettings.completedTutorial);
        }

        [Fact]
        public void UIModulesShowAndHideOnTheirEventsAndTheInitOverlayFadesOnlyAfterTheFirstInit()
        {
            Begin(true);
            Touch();
            var root = Node("Hud", null, false);
            var menu = Node("MainMenu", root.transform, true);
            var moveDown = Node("Title", menu.transform, true).GetComponent<RectTransform>();
            var shopButton = ButtonNode("Shop", menu.transform);
            var prompt = Node("PressToStart", menu.transform, true).AddComponent<Text>();
            With<MainMenu>(menu, "_moveDown", moveDown, "_characterShopButton", shopButton, "_pressToStartIndicator", prompt);
            var gameOver = Node("GameOverButtons", root.transform, true, typeof(GameOverButtons));
            var first = Node("FirstOverlay", root.transform, true, typeof(CanvasGroup));
            // Only the first overlay is added while didInit is false. It is the one expected to
            // show and fade; the other is expected hidden at once.
            DidInit.SetValue(null, false);
            try { With<InitOverlay>(first, "_fadeGroup", first.GetComponent<CanvasGroup>()); }
            finally { DidInit.SetValue(null, true); }
            var later = Node("LaterOverlay", root.transform, true, typeof(CanvasGroup));
            With<InitOverlay>(later, "_fadeGroup", later.GetComponent<CanvasGroup>());
            var shops = Count("openedShop");
            // Everything under the root wakes here, after all fields are set.
            root.SetActive(true);

            Assert.True(menu.activeSelf && first.activeSelf);
            Assert.False(gameOver.activeSelf || later.activeSelf);
            // The shop button raises openedShop once.
            EngineHost.Click(shopButton.gameObject);
            Assert.Equal(1, shops());
            // The overlay stays up for the first frames and is gone, at alpha 0, within 0.6 s
            // more.
            Game.Step(3);
            Assert.True(first.activeSelf);
            Game.Run(0.6f);
            Assert.False(first.activeSelf);
            Assert.Equal(0f, first.GetComponent<CanvasGroup>().alpha);

            var rest = moveDown.anchoredPosition;
            // Starting play hides the menu and moves the title 250 down, checked to one decimal
            // place.
            EngineHost.PressKey(KeyCode.Space, Game.Frame);
            Game.Run(0.6f);
            Assert.False(menu.activeSelf);
            Assert.Equal(rest.y - 250f, moveDown.anchoredPosition.y, 1);
            // Recorded before the game-over buttons show; after their show animation they must end
            // back at this y, to three decimals.
            var layout = gameOver.GetComponent<RectTransform>().anchoredPosition;
            D.gameEvents.InvokePlayerLostALife(DeathSource.Spikes);
            Assert.True(gameOver.activeSelf);
            Game.Run(0.6f);
            Assert.Equal(layout.y, gameOver.GetComponent<RectTransform>().anchoredPosition.y, 3);
        }

        [Fact]
        public void CountingTextCountsToItsValueANewCountReplacesTheRunningOneAndTheWhiteFlashFades()
        {
            Game.Boot();
            var counter = Node("Score", null, true).AddComponent<CountingText>();
            var text = Node("Value", counter.transform, true).AddComponent<Text>();
            int rises = 0;
            // Counts to 100 in 1 s, calling back on each rise. Midway the text is strictly between
            // 0 and 100; at the end it reads "100", after at least 2 and at most 100 callbacks.
            counter.CountTo(100, 1f, () => rises++);
            Game.Run(0.3f);
            Assert.InRange(int.Parse(text.text), 1, 99);
            Game.Run(0.8f);
            Assert.Equal("100", text.text);
            Assert.InRange(rises, 2, 100);
            counter.CountTo(150, 1f);
            Game.Run(0.3f);
            // A new count replaces the running one: the count to 150 does not resume, and the text
            // ends at "50".
            counter.CountTo(50, 0.5f);
            Game.Run(1.2f);
            Assert.Equal("50", text.text);
            // CountBetween starts from 10, so after one frame the text is already in range, and it
            // ends at "20".
            counter.CountBetween(10, 20, 0.5f);
            Game.Step();
            Assert.InRange(int.Parse(text.text), 10, 20);
            Game.Run(0.6f);
            Assert.Equal("20", text.text);

            var flash = D.whiteFlash;
            // The flash stays inactive until flashed.
            Assert.False(flash.gameObject.activeSelf);
            flash.Flash();
            var image = flash.GetComponentInChildren<Image>();
            Assert.InRange(image.color.a, 0.9f, 1f);
            // After 0.4 s it has mostly faded; a second flash restarts it at full alpha, and 0.9 s
            // later the flash has deactivated itself.
            Game.Run(0.4f);
            Assert.InRange(image.color.a, 0.01f, 0.5f);
            flash.Flash();
            Assert.InRange(image.color.a, 0.9f, 1f);
            Game.Run(0.9f);
            Assert.False(flash.gameObject.activeSelf);
        }

        [Fact]
        public void DebugScriptsRunAsWritten()
        {
            Game.Boot();
            var console = Console.Out;
            var log = new StringWriter();
            // Log output from the node's wake lands in the writer; the finally block restores the
            // console even if creation throws.
            Console.SetOut(log);
            try { Node("LogColorTest", null, true, typeof(LogColorTest)); }
            finally { Console.SetOut(console); }
            // Warnings and errors carry their prefix in the output.
            foreach (var line in new[] { "Info test", "Warning: Warning test", "Debug test", "Error: Error test" })
                Assert.Contains(line, log.ToString());

            Node("ChecksumTest", null, true, typeof(ChecksumTest));
            var path = Application.persistentDataPath + "/checksumtest.txt";
            // The file ChecksumTest wrote must read back, after trimming, as test-data.
            Assert.Equal("test-data", new ChecksumFile(path, "CHECKSUM_SECRET_PLACEHOLDER", false).ReadAllText().Trim());

            var loaded = false;
            Content("TestScene", () => loaded = true);
            var button = Node("SwitchButton", null, false, typeof(Button));
            // The scene name is set while the node is inactive, before the switching button wakes.
            With<SceneSwitchingButton>(button, "_sceneName", "TestScene");
            button.SetActive(true);
            EngineHost.Click(button);
            Game.Step();
            Assert.True(loaded);
            Assert.Equal("TestScene", SceneManager.GetActiveScene().name);
            // The button belonged to the scene that was left, so the load destroyed it.
            Assert.True(button == null);
        }
    }
}
