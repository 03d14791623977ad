/*
 * Central event hub: each gameplay, UI, economy, segment and ad event is declared here with a
 * matching Invoke method, and other classes reach it through D.gameEvents to subscribe or raise.
 * Outside classes must go through the Invoke methods, since C# lets only the declaring class fire
 * its events. Most invokers forward their arguments to one event; the gift, shop and mystery-box
 * open and close invokers also raise the shared fullscreen-overlay events. Some events chain: a
 * lost life handled in LivesTracker can raise playerLostAllLives, and RoundProgressTracker turns
 * lost lives into segment events.
 */
using System;
using Beldaria.Utility;
using UnityEngine;
using EventData = GameEvents.EventData;

namespace ProjectSwing.GameEvents
{
    #region main class

    public class GameEventsIssuer
    {
        #region events
        /// <summary>
        /// Raised by GameRestarter just before the scene reloads; GameStateManager resets its state
        /// to NotStarted on it.
        /// </summary>
        public event Action aboutToStartNewRound;

        public event Action gameStarted;
        public event Action gameEnded;

        /// <summary>
        /// GameStateManager starts the round on the first of these while it is in the NotStarted
        /// state.
        /// </summary>
        public event Action playerInputHappened;
        public event Action playerInputDown;
        public event Action playerInputUp;
        
        public event Action<float> playerCollided;

        public event Action pressedRestartButton;
        public event Action pressedResumeButton;

        public event Action gamePaused;
        public event Action gameUnpaused;

        public event Action startedTutorial;
        public event Action completedTutorial;
        public event Action<Tutorial.TutorialState.Phase> changedTutorialPhase;
        public event Action reachedSecondSlowDown;
        public event Action reversedPlayerCompletely;

        public event Action playerRespawned;
        /// <summary>
        /// Carries the cause of death; LivesTracker lowers its count on it and RoundProgressTracker
        /// reports a segmentDeath for the furthest reached segment.
        /// </summary>
        public event Action<Player.DeathSource> playerLostALife;
        public event Action playerGainedALife;
        /// <summary>
        /// Raised by LivesTracker when the count drops from one to zero; GameStateManager ends the
        /// game and RoundProgressTracker reports the current segment as failed.
        /// </summary>
        public event Action playerLostAllLives;
        public event Action<Vector3> playerExploded;

        /// <summary>
        /// Both currency events are raised by SaveHelper after it has changed the saved coin
        /// values, so listeners read the updated balance.
        /// </summary>
        public event Action<int> currencyGained;
        public event Action<int> currencyUsed;

        public event Action clickedInBoxOpeningWindow;

        public event Action<Gifts.Backend.GiftType> openedGiftWindow;
        public event Action closedGiftWindow;
        public event Action<EventData.GiftEventData> giftGained;
        public event Action<EventData.GiftEventData> giftOpened;
        
        public event Action openedShop;
        public event Action closedShop;
        public event Action<EventData.ShopEventData> productPurchased;
        public event Action<EventData.ShopEventData> productUsed;

        public event Action openedMysteryBoxWindow;
        public event Action closedMysteryBoxWindow;
        public event Action<EventData.MysteryBoxEventData> mysteryBoxOpened;

        public event Action openedSettings;
        public event Action closedSettings;

        /// <summary>
        /// Generic pair raised alongside the gift, shop and mystery-box window events, letting one
        /// listener react to any of these windows without subscribing to each.
        /// </summary>
        public event Action openedFullscreenOverlay;
        public event Action closedFullscreenOverlay;

        public event Action<DespawningPoint> connectionPointExploded;
        public event Action shrinkingPointPassed;

        public event Action pressedBackButton;
        public event Action openedQuitDialog;
        public event Action closedQuitDialog;

        public event Action<int, Segments.Segment> segmentSpawned;
        public event Action<EventData.SegmentEventData> segmentReached;
        public event Action<EventData.SegmentEventData> segmentCompleted;
        public event Action<EventData.SegmentEventData> segmentFailed;
        /// <summary>
        /// Raised once per lost life with the segment data and the cause of death, while
        /// segmentFailed is raised only when all lives are gone.
        /// </summary>
        public event Action<EventData.SegmentEventData, Player.DeathSource> segmentDeath;
        public event Action enemyDeath;

        public event Action<EventData.AdEventData> showingAd;
        public event Action<EventData.AdEventData> adFinished;

        public event Action<Achievements.Achievement> achievementUnlocked;
        
        public event Action tookCereal;

        /// <summary>
        /// LivesTracker, RoundProgressTracker and TimePlayedTracker all reset their per-round
        /// values on this event.
        /// </summary>
        public event Action loadedGameScene;
        #endregion


        #region invokers
        public void InvokeTookCereal() => tookCereal.SafeInvoke();
        public void InvokeClickedInBoxOpeningWindow() => clickedInBoxOpeningWindow.SafeInvoke();

        public void InvokeStartedTutorial() => startedTutorial.SafeInvoke();
        public void InvokeCompletedTutorial() => completedTutorial.SafeInvoke();
        public void InvokeReversedPlayerCompletely() => reversedPlayerCompletely.SafeInvoke();
        /// <summary>
        /// Passes only the new phase; listeners that need the previous one must keep it themselves.
        /// </summary>
        public void InvokeChangedTutorialPhase(Tutorial.TutorialState.Phase newPhase) => changedTutorialPhase.SafeInvoke(newPhase);
        public void InvokeReachedSecondSlowDown() => reachedSecondSlowDown.SafeInvoke();



        public void InvokeAboutToStartNewRound() => aboutToStartNewRound.SafeInvoke();
        
        // player lives
        public void InvokePlayerRespawned() => playerRespawned.SafeInvoke();
        /// <summary>
        /// LivesTracker and RoundProgressTracker both subscribe; delegates run in subscription
        /// order, so which subscribed first decides whether segmentDeath comes before or after a
        /// resulting playerLostAllLives and segmentFailed.
        /// </summary>
        public void InvokePlayerLostALife(Player.DeathSource deathSource) => playerLostALife.SafeInvoke(deathSource);
        public void InvokePlayerGainedALife() => playerGainedALife.SafeInvoke();
        /// <summary>
        /// LivesTracker calls this from inside its own playerLostALife handler, so these listeners
        /// run while that event is still being dispatched.
        /// </summary>
        public void InvokePlayerLostAllLives() => playerLostAllLives.SafeInvoke();
        public void InvokePlayerExploded(Vector3 position) => playerExploded.SafeInvoke(position);


        // currency
        public void InvokeCurrencyGained(int amount) => currencyGained.SafeInvoke(amount);
        public void InvokeCurrencyUsed(int amount) => currencyUsed.SafeInvoke(amount);


        // gift
        public void InvokeOpenedGiftWindow(Gifts.Backend.GiftType type)
        {
            // The specific window event fires first, then the overlay event; the shop and
            // mystery-box invokers keep the same order, and each close invoker mirrors its open
            // one.
            openedGiftWindow.SafeInvoke(type);
            openedFullscreenOverlay.SafeInvoke();
        }

        public void InvokeClosedGiftWindow()
        {
            closedGiftWindow.SafeInvoke();
            closedFullscreenOverlay.SafeInvoke();
        }

        public void InvokeGiftGained(EventData.GiftEventData eventData) => giftGained.SafeInvoke(eventData);
        public void InvokeGiftOpened(EventData.GiftEventData eventData) => giftOpened.SafeInvoke(eventData);


        // scene
        public void InvokeLoadedGameScene() => loadedGameScene.SafeInvoke();


        // game state
        public void InvokeGameStarted() => gameStarted.SafeInvoke();
        /// <summary>
        /// Raised by GameStateManager after it sets the state to Over and before it stores the new
        /// highscore, so gameEnded listeners still read the previous highscore.
        /// </summary>
        public void InvokeGameEnded() => gameEnded.SafeInvoke();
        public void InvokePressedRestartButton() => pressedRestartButton.SafeInvoke();
        public void InvokePressedResumeButton() => pressedResumeButton.SafeInvoke();
        public void InvokeGamePaused() => gamePaused.SafeInvoke();
        public void InvokeGameUnpaused() => gameUnpaused.SafeInvoke();


        // shop
        public void InvokeOpenedShop()
        {
            openedShop.SafeInvoke();
            openedFullscreenOverlay.SafeInvoke();
        }

        public void InvokeClosedShop()
        {
            closedShop.SafeInvoke();
            closedFullscreenOverlay.SafeInvoke();
        }

        public void InvokeProductPurchased(EventData.ShopEventData eventData) => productPurchased.SafeInvoke(eventData);
        public void InvokeProductUsed(EventData.ShopEventData eventData) => productUsed.SafeInvoke(eventData);


        // mystery box
        public void InvokeOpenedMysteryBoxWindow()
        {
            openedMysteryBoxWindow.SafeInvoke();
            openedFullscreenOverlay.SafeInvoke();
        }

        public void InvokeClosedMysteryBoxWindow()
        {
            closedMysteryBoxWindow.SafeInvoke();
            closedFullscreenOverlay.SafeInvoke();
        }

        public void InvokeMysteryBoxOpened(EventData.MysteryBoxEventData eventData) => mysteryBoxOpened.SafeInvoke(eventData);


        // settings
        public void InvokeOpenedSettings() => openedSettings.SafeInvoke();
        /// <summary>
        /// Unlike the gift, shop and mystery-box windows, the settings events are not paired with
        /// the fullscreen overlay events.
        /// </summary>
        public void InvokeClosedSettings() => closedSettings.SafeInvoke();


        // input
        public void InvokePlayerInputHappened() => playerInputHappened.SafeInvoke();
        public void InvokePlayerInputDown() => playerInputDown.SafeInvoke();
        public void InvokePlayerInputUp() => playerInputUp.SafeInvoke();
        public void InvokePlayerCollided(float force) => playerCollided.SafeInvoke(force);


        // segments & progress
        public void InvokeConnectionPointExploded(DespawningPoint connectionPoint) => connectionPointExploded.SafeInvoke(connectionPoint);
        public void InvokeShrinkingPointPassed() => shrinkingPointPassed.SafeInvoke();
        public void InvokeSegmentSpawned(int index, Segments.Segment segment) => segmentSpawned.SafeInvoke(index, segment);
        /// <summary>
        /// RoundProgressTracker fills reached, completed, failed and death data with the segment's
        /// prefab name and index; completed and failed also carry the time spent since the segment
        /// was reached.
        /// </summary>
        public void InvokeSegmentReached(EventData.SegmentEventData eventData) => segmentReached.SafeInvoke(eventData);
        public void InvokeSegmentFailed(EventData.SegmentEventData eventData) => segmentFailed.SafeInvoke(eventData);
        public void InvokeSegmentCompleted(EventData.SegmentEventData eventData) => segmentCompleted.SafeInvoke(eventData);
        public void InvokeSegmentDeath(EventData.SegmentEventData eventData, Player.DeathSource deathSource) => segmentDeath.SafeInvoke(eventData, deathSource);


        // ads
        public void InvokeShowingAd(EventData.AdEventData eventData) => showingAd.SafeInvoke(eventData);
        public void InvokeAdFinished(EventData.AdEventData eventData) => adFinished.SafeInvoke(eventData);


        // quit dialog
        public void InvokePressedBackButton() => pressedBackButton.SafeInvoke();
        public void InvokeOpenedQuitDialog() => openedQuitDialog.SafeInvoke();
        public void InvokeClosedQuitDialog() => closedQuitDialog.SafeInvoke();
        
        
        // achievements
        public void InvokeAchievementUnlocked(Achievements.Achievement achievement) => achievementUnlocked.SafeInvoke(achievement);

        public void InvokeEnemyDeath() => enemyDeath.SafeInvoke();

        
        
        #endregion
    }

    #endregion
}
