/*
 * Holds the game's services as static properties, plus a queue of actions deferred until
 * MarkInitialized runs. Before that point InvokeWhenInitialized queues an action, and after it
 * runs the action at once. MarkInitialized sets the flag first and then drains the queue in order.
 * The derived properties at the end read through other services on each access, so they see
 * whatever is assigned at that moment.
 */
using System;
using System.Collections.Generic;
using Beldaria.Logging;
using Beldaria.Threading;
using ProjectSwing.Achievements;
using ProjectSwing.Ads;
using ProjectSwing.Configuration;
using ProjectSwing.Gifts.Backend;
using ProjectSwing.InGameNotifications;
using ProjectSwing.Platforms;
using ProjectSwing.Platforms.Facebook;
using ProjectSwing.Platforms.Firebase;
using ProjectSwing.Platforms.Google;
using ProjectSwing.Player;
using ProjectSwing.Segments;
using ProjectSwing.Shop.Backend;
using ProjectSwing.Sound;
using ProjectSwing.TimeScaleManagement;
using ProjectSwing.Tutorial;
using ProjectSwing.UI;
using ProjectSwing.UI.Banners;

namespace ProjectSwing
{
    // The game's services. Its static state touches no Unity API: MonoBehaviour constructors read didInit.
    public static class D
    {
        private static readonly Queue<Action> PendingActions = new Queue<Action>();

        /// <summary>
        /// Nothing here sets it back to false.
        /// </summary>
        public static bool didInit { get; private set; }

        public static void InvokeWhenInitialized(Action action)
        {
            if (didInit)
            {
                // Runs synchronously on the caller's thread before returning.
                action();
            }
            else
            {
                PendingActions.Enqueue(action);
            }
        }

        // Runs every queued action in order, including ones queued while running, in one batch.
        internal static void MarkInitialized()
        {
            // The flag goes up before draining. So an action that calls InvokeWhenInitialized runs
            // its new action at once, nested inside itself, rather than queueing it.
            didInit = true;
            while (PendingActions.Count > 0)
            {
                var action = PendingActions.Dequeue();
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // Logging and going on keeps one failing action from stopping or stranding the
                    // rest.
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Created with the class, so it is usable before initialization, unlike the other
        /// services, which stay null until assigned.
        /// </summary>
        public static ProjectSwing.GameEvents.GameEventsIssuer gameEvents { get; } = new ProjectSwing.GameEvents.GameEventsIssuer();

        /// <summary>
        /// The setters are internal, so only this assembly assigns services.
        /// </summary>
        public static BaseConfig config { get; internal set; }
        public static FacebookLoginService facebookLoginService { get; internal set; }
        public static GoogleLoginService googleLoginService { get; internal set; }
        public static FirebaseWrapper firebaseWrapper { get; internal set; }
        public static GameConfigProvider gameConfigProvider { get; internal set; }
        public static SaveStateManager saveStateManager { get; internal set; }
        public static ShopWrapper shop { get; internal set; }
        public static ServerTimeProvider serverTimeProvider { get; internal set; }
        public static DailyGiftGiver dailyGiftGiver { get; internal set; }
        public static AggregateBannerProvider bannerProvider { get; internal set; }
        public static AdvertisementWrapper ads { get; internal set; }
        public static IAchievementsPlatform achievements { get; internal set; }
        public static global::GameEvents.LivesTracker livesTracker { get; internal set; }
        public static ProjectSwing.GameEvents.RoundProgressTracker roundProgressTracker { get; internal set; }
        public static SlowMotion slowMotion { get; internal set; }
        public static CrystalSoundPlayer crystalSoundPlayer { get; internal set; }
        public static ProjectSwing.GameEvents.SaveNotifier saveNotifier { get; internal set; }
        public static global::IAPStore iapStore { get; internal set; }

        public static MainThreadDispatcher mainThreadDispatcher { get; internal set; }
        public static TimeManager timeManager { get; internal set; }
        public static GameStateManager gameState { get; internal set; }
        public static ProjectSwing.GameEvents.TimePlayedTracker timePlayedTracker { get; internal set; }
        public static PlayerPosTracker playerPosTracker { get; internal set; }
        public static SegmentProvider segmentProvider { get; internal set; }
        public static NotificationBar notificationBar { get; internal set; }
        public static WhiteFlash whiteFlash { get; internal set; }

        /// <summary>
        /// Read on each access. While saveStateManager is still null, this throws
        /// NullReferenceException.
        /// </summary>
        public static ISaveBroadcaster saveBroadcaster => saveStateManager.saveBroadcaster;
        public static ISaveState saveState => saveBroadcaster.currentSaveState;
        /// <summary>
        /// Null while no provider is set or its config value is null, since ?. stops the chain
        /// there.
        /// </summary>
        public static ProjectSwing.Settings.GameSettings gameSettings => gameConfigProvider?.configObservable.value?.gameSettings;
        public static TutorialState tutorialState => TutorialInitializer.tutorialState;
        public static TutorialTime tutorialTime => TutorialInitializer.tutorialTime;
    }
}
