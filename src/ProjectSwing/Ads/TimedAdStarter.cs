/*
 * Shows a normal ad on a game scene load when the ad is ready and three gates pass. Saved playtime
 * must exceed a minimum, real time since app start must exceed a minimum, and playtime must have
 * moved past the last ad time plus a spacing interval. All thresholds come from D.gameSettings.
 */
using ProjectSwing.Initialization;
using ProjectSwing.Settings;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Ads {
    public class TimedAdStarter : DependentMonoBehaviour {
        private bool playedEnough {
            get { return D.saveState.secondsPlayed > D.gameSettings.secondsPlayedBeforeAds; }
        }

        private bool enoughTimePassedSinceStartup {
            get { return Time.realtimeSinceStartup > D.gameSettings.secondsSinceStartupBeforeAds; }
        }

        private bool enoughTimePassedSinceLastAd {
            get { return D.saveState.secondsPlayed > LocalSettings.lastAdTime + D.gameSettings.secondsBetweenAds; }
        }

        protected override void DelayedAwake() {
            D.gameEvents.loadedGameScene += OnLoadedGameScene;
        }

        private void OnLoadedGameScene() {
            if(!D.ads.IsReady(AdType.Normal)) {
                return;
            }
            if(playedEnough && enoughTimePassedSinceStartup && enoughTimePassedSinceLastAd) {
                D.ads.Show(AdType.Normal);
                // Records playtime rather than wall-clock time, so the spacing gate counts only
                // seconds played. The time is stored as soon as Show is requested, not when the ad
                // finishes.
                LocalSettings.lastAdTime = (float) D.saveState.secondsPlayed;
            }
        }
    }
}
