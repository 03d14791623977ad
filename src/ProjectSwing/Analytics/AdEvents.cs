/*
 * Forwards the showing-ad and ad-finished game events to analytics, subscribing in the callback
 * given to D.InvokeWhenInitialized.
 */
using System.Collections.Generic;
using Firebase.Analytics;
using GameEvents.EventData;
using Beldaria.Utility;
using UnityEngine.Advertisements;

namespace ProjectSwing.Analytics {
    public class AdEvents {
        public AdEvents() {
            D.InvokeWhenInitialized(Subscribe);
        }

        private void Subscribe() {
            D.gameEvents.showingAd += data => SendEvent("showing_ad", data);
            D.gameEvents.adFinished += data => SendEvent("ad_finished", data);
        }

        private void SendEvent(string eventName, AdEventData data) {
            var parameters = new List<Parameter>();
            // AdvertisementWrapper sets no result on the showing-ad data, so only the finished
            // event gains a status parameter. The type parameter is added to both events.
            if(data.result != null) {
                parameters.Add(new Parameter("status", data.result.Value.ToString()));
            }
            parameters.Add(new Parameter("type", data.type.ToString()));
            AnalyticsWrapper.LogEvent(eventName, parameters.ToArray());
        }
    }
}
