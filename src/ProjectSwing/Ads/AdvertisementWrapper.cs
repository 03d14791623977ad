/*
 * Wraps Unity Ads. It initializes the SDK when constructed and maps the game's ad types to
 * placement IDs. When showing an ad, it raises a showing-ad game event before the ad and an
 * ad-finished event carrying the result after it, then hands the result to the caller's callback.
 */
using System;
using GameEvents.EventData;
using Beldaria.Logging;
using Beldaria.Utility;
using UnityEngine.Advertisements;

namespace ProjectSwing.Ads {
    public class AdvertisementWrapper {
        private const string GameId = "YOUR_UNITY_ADS_GAME_ID";

        public AdvertisementWrapper() {
            Advertisement.Initialize(GameId);
        }

        public bool IsReady(AdType type) {
            // Both conditions must hold: the SDK must have finished initializing and the placement
            // must be ready.
            return Advertisement.isInitialized && Advertisement.IsReady(TypeToPlacementId(type));
        }

        public void Show(AdType type, Action<ShowResult> callback = null) {
            D.gameEvents.InvokeShowingAd(new AdEventData {type = type});
            Log.Info("Showing ad of type: " + type);
            var options = new ShowOptions() {
                resultCallback = result => {
                    if(result == ShowResult.Failed) {
                        Log.Error("Failed to show ad of type: " + type.ToString());
                    }
                    var data = new AdEventData() {result = result, type = type};
                    D.gameEvents.InvokeAdFinished(data);
                    callback.SafeInvoke(result);
                }
            };
            string id = TypeToPlacementId(type);
            Advertisement.Show(id, options);
        }

        private string TypeToPlacementId(AdType type) {
            switch(type) {
                case AdType.Normal: return "video";
                case AdType.OptIn: return "rewardedVideo";
                // Any other AdType yields a null placement ID.
                default: return null;
            }
        }
    }
}
