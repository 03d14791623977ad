/*
 * Maps game events onto the standard Firebase Analytics event names for spending currency,
 * selecting content, unlocking achievements and earning currency. Currency gains are summed into
 * _batchedCurrency, and a coroutine flushes the total every ten real-time seconds. The other three
 * events are logged at once, each guarded by the Firebase initialized flag. Subscribe, which the
 * constructor hands to D.InvokeWhenInitialized, starts the coroutine and attaches the handlers.
 */
using System.Collections;
using Firebase.Analytics;
using GameEvents.EventData;
using ProjectSwing.Initialization;
using UnityEngine;
using Beldaria.Logging;
using Beldaria.Utility;
using ProjectSwing.Achievements;

namespace ProjectSwing.Analytics
{
    public class StandardFirebaseEvents
    {
        /// <summary>
        /// Running total of currency gained since the last flush. The currencyGained handler adds
        /// to it, and SendCurrencyBatch reads it and resets it.
        /// </summary>
        private int _batchedCurrency;

        public StandardFirebaseEvents()
        {
            D.InvokeWhenInitialized(Subscribe);
        }

        private void Subscribe()
        {
            CoroutineRunner.Start(SendCurrencyBatch());

            D.gameEvents.currencyGained += amount => _batchedCurrency += amount;

            D.gameEvents.productPurchased += data =>
            {
                // A purchase with no price cannot fill the value parameter, so it is logged as an
                // error and nothing is sent.
                if (data.price == null)
                {
                    Log.Error("Purchased item does not have a price");
                    return;
                }
                
                if (!CheckIfFirebaseInitialized())
                    return;
                
                AnalyticsWrapper.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency,
                    new Parameter("item_name", data.productId),
                    new Parameter("virtual_currency_name", "coin"),
                    new Parameter("value", data.price.Value));
            };

            D.gameEvents.productUsed += data =>
            {
                if (!CheckIfFirebaseInitialized())
                    return;

                AnalyticsWrapper.LogEvent(FirebaseAnalytics.EventSelectContent,
                    new Parameter("content_type", data.productType.ToString()),
                    new Parameter("item_id", data.productId));
            };
            
            D.gameEvents.achievementUnlocked += a =>
            {
                if (!CheckIfFirebaseInitialized())
                    return;

                AnalyticsWrapper.LogEvent(FirebaseAnalytics.EventUnlockAchievement, 
                    new Parameter("achievement_id", a.googleResourceId));
            };
        }

        private bool CheckIfFirebaseInitialized()
        {
            return D.firebaseWrapper.initializedObservable.value;
        }

        private IEnumerator SendCurrencyBatch()
        {
            while (true)
            {
                // Only a positive total is sent and then reset. For example, gains of 3 and 4
                // within one interval produce a single event with value 7.
                if (_batchedCurrency > 0)
                {
                    AnalyticsWrapper.LogEvent(FirebaseAnalytics.EventEarnVirtualCurrency,
                        new Parameter("value", _batchedCurrency));
                    _batchedCurrency = 0;
                }
                
                // The real-time wait keeps the ten-second interval independent of Time.timeScale,
                // so a paused or slowed game still flushes on schedule.
                yield return new WaitForSecondsRealtime(10f);
            }
        }
    }
}
