/*
 * Reads the game config from the config node of the Firebase database and keeps the first non-null
 * result for later calls. Its readiness mirrors D.firebaseWrapper's initializedObservable.
 */
using System;
using Firebase.Database;
using Beldaria.Logging;
using Beldaria.Serialization;
using Beldaria.Threading;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Platforms.Firebase
{
    using Beldaria.Web.Observables;
    public class FirebaseGameConfigProvider : IGameConfigProvider
    {
        private GameConfigModel _cachedConfig;
        public FirebaseGameConfigProvider()
        {

        }
        public IObservable<bool> initializedObservable => D.firebaseWrapper.initializedObservable;

        public void GetConfig(Action<GameConfigModel> callback)
        {
            if (_cachedConfig != null)
            {
                callback.SafeInvoke(_cachedConfig);
            }
            else
            {
                // A null result is stored but does not count as cached, so the next call reads
                // again. A failed read reports null to the caller without touching the cache.
                D.firebaseWrapper.GetValue<GameConfigModel>(
                (GameConfigModel c) =>
                    {
                        Log.Info("Retrieved Game Config from firebase");
                        _cachedConfig = c;
                        callback.SafeInvoke(c);
                    },
                () =>
                    {
                        Log.Error("Failed to retrieve Game Config from firebase");
                        callback.SafeInvoke(null);
                    }, "config");
            }
        }
    }
}
