/*
 * Sends analytics events to Firebase only when the Firebase wrapper reports initialization
 * complete and the app is not running in the Unity editor. Otherwise the event is dropped without
 * logging.
 */
using System;
using Firebase.Analytics;
using Beldaria.Logging;
using Beldaria.Web.Observables;
using UnityEngine;

namespace ProjectSwing.Analytics {
    public static class AnalyticsWrapper {
        private static bool shouldSend {
            get {
                return D.firebaseWrapper.initializedObservable.value &&
                    !Application.isEditor;
            }
        }

        public static void LogEvent(string name,  params Parameter[] parameters) {
            if(shouldSend) {
                try {
                    FirebaseAnalytics.LogEvent(name, parameters);
                } catch(Exception e) {
                    Log.Error("Error while logging event: " + e);
                }
            }
        }
    }
}
