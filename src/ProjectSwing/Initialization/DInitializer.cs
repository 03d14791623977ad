/*
 * Fills D's static fields once per app run. Before the first scene loads, a static hook creates a
 * GameObject that is kept across scene loads. Its Awake applies device settings, assigns D's
 * services in dependency order and registers one-time subscribers. A coroutine then does the
 * asynchronous part: after one frame it creates the round tracker, runs the segment provider's
 * setup and waits for the game config provider, and only then marks D initialized.
 */
using System.Collections;
using Beldaria.Audio;
using Beldaria.Logging;
using Beldaria.Threading;
using ProjectSwing.Achievements;
using ProjectSwing.Achievements.Unlockers;
using ProjectSwing.Ads;
using ProjectSwing.Analytics;
using ProjectSwing.Configuration;
using ProjectSwing.GameEvents;
using ProjectSwing.Gifts.Backend;
using ProjectSwing.InGameNotifications;
using ProjectSwing.Platforms;
using ProjectSwing.Platforms.Facebook;
using ProjectSwing.Platforms.Firebase;
using ProjectSwing.Platforms.Google;
using ProjectSwing.Pickups;
using ProjectSwing.Player;
using ProjectSwing.Segments;
using ProjectSwing.Settings;
using ProjectSwing.Shop.Backend;
using ProjectSwing.Sound;
using ProjectSwing.TimeScaleManagement;
using ProjectSwing.Tutorial;
using ProjectSwing.UI;
using ProjectSwing.UI.Banners;
using UnityEngine;

namespace ProjectSwing.Initialization
{
    // Creates D's services in the order their constructors need; D is initialized once config and segments are loaded.
    public class DInitializer : MonoBehaviour
    {
        /// <summary>
        /// The one live initializer, set in Awake, so that any later copy finds it and destroys
        /// itself.
        /// </summary>
        private static DInitializer _instance;
        private static bool _registered;

        /// <summary>
        /// BeforeSceneLoad runs this before any object in the first scene gets Awake, so D's
        /// services exist when scene components wake.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void CreateOnLoad()
        {
            if (_instance != null)
            {
                return;
            }
            var initializerObject = new GameObject("DInitializer");
            // Kept across scene loads, together with the components and prefab children added
            // below.
            DontDestroyOnLoad(initializerObject);
            initializerObject.AddComponent<DInitializer>();
        }

        private void Awake()
        {
            // A second DInitializer removes its whole GameObject before creating anything, so D's
            // fields are assigned only once.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;

            ApplyLocalSettings();
            CreateServices();
            // Queued before any scene object wakes, so the tutorial services exist before any
            // DelayedAwake of the scene; the services' own wiring is queued before these.
            Register();
            StartCoroutine(FinishInitialization());
        }

        private static void ApplyLocalSettings()
        {
            AudioPlayer.SetMusicMuted(LocalSettings.musicMuted);
            AudioPlayer.SetSfxMuted(LocalSettings.sfxMuted);
            // Battery saving halves the target from 60 to 30 frames per second.
            Application.targetFrameRate = LocalSettings.batterySavingEnabled ? 30 : 60;
        }

        private static void Register()
        {
            // Each registration subscribes for good; running one twice would double its events.
            if (_registered)
            {
                return;
            }
            _registered = true;

            TutorialInitializer.Initialize();
            EventInitializer.Initialize();
            AchievementUnlockerInitializer.Initialize();
            SpikeRemover.Initialize();
            GiftPickupChance.Initialize();
            new SecretProductUnlocker();
        }

        private void CreateServices()
        {
            // The dispatcher comes first, because ServerTimeProvider and FirebaseWrapper's timeout
            // check enqueue work on D.mainThreadDispatcher.
            D.mainThreadDispatcher = gameObject.AddComponent<MainThreadDispatcher>();
            // SlowMotion's constructor below calls D.timeManager.AddUpdater, so this must be set
            // before it.
            D.timeManager = gameObject.AddComponent<TimeManager>();
            D.gameState = gameObject.AddComponent<GameStateManager>();
            D.timePlayedTracker = gameObject.AddComponent<TimePlayedTracker>();
            D.playerPosTracker = gameObject.AddComponent<PlayerPosTracker>();
            // Prefab instances are parented under this object, so they persist across scenes too.
            D.segmentProvider = CreateFromPrefab<SegmentProvider>("Prefabs/SegmentProvider");
            D.notificationBar = CreateFromPrefab<NotificationBar>("Prefabs/NotificationBar");
            D.whiteFlash = CreateFromPrefab<WhiteFlash>("Prefabs/WhiteFlash");

            D.config = new SelectedConfig(true).Get();
            Log.Info("Using configuration: " + D.config.name);
            D.facebookLoginService = new FacebookLoginService();
            D.googleLoginService = new GoogleLoginService();
            D.firebaseWrapper = new FirebaseWrapper();
            D.gameConfigProvider = new GameConfigProvider();
            D.saveStateManager = new SaveStateManager();
            D.shop = new ShopWrapper();
            // Its constructor starts the first time fetch at once, and the result comes back
            // through the dispatcher assigned above.
            D.serverTimeProvider = new ServerTimeProvider();
            D.dailyGiftGiver = new DailyGiftGiver();
            D.bannerProvider = new AggregateBannerProvider();
            D.ads = new AdvertisementWrapper();
            D.achievements = new DynamicAchievementsPlatform();
            D.livesTracker = new global::GameEvents.LivesTracker();
            D.slowMotion = new SlowMotion();
            D.crystalSoundPlayer = new CrystalSoundPlayer();
            D.saveNotifier = new SaveNotifier(
                Resources.Load<Texture>("Icons/CloudSaved"),
                Resources.Load<Texture>("Icons/LocalSaved"));
            D.iapStore = new IAPStore();
        }

        // Scene art that does not ship comes back as a blank placeholder, as Resources gives it.
        private T CreateFromPrefab<T>(string path) where T : Component
        {
            // The instance becomes a child of this object's transform.
            return Instantiate(Resources.Load<T>(path), transform);
        }

        private IEnumerator FinishInitialization()
        {
            // Unscaled waits only: the game state holds the time scale at 0 until play starts.
            yield return null;

            // Its score markers belong in the first scene, which is loaded by now.
            D.roundProgressTracker = new RoundProgressTracker();

            // Runs the segment provider's own setup coroutine to completion before checking the
            // config.
            yield return StartCoroutine(D.segmentProvider.Initialize());

            // Polled once per frame with no time limit: if the config provider never reports
            // initialized, D is never marked initialized.
            while (!D.gameConfigProvider.initializedObservable.value)
            {
                yield return null;
            }

            Log.Info("D initialized");
            // Work queued with D.InvokeWhenInitialized, such as
            // DependentMonoBehaviour.OnDInitialized and GiftPickupChance.Subscribe, waits for this
            // call.
            D.MarkInitialized();
        }
    }
}
