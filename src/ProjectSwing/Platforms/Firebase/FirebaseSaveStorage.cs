/*
 * Loads and writes the player's save under users/<userId> in the Firebase database. It is usable
 * only once the wrapper is both initialized and authenticated. The constructor subscribes one
 * handler to both observables, and that handler recomputes the combined flag from their current
 * values.
 */
using System;
using Beldaria.Logging;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Platforms.Firebase
{
    using Beldaria.Web.Observables;
    public class FirebaseSaveStorage : ISaveStorage
    {
        private readonly Observable<bool> _initialized = new Observable<bool>(false);

        public FirebaseSaveStorage()
        {
            D.firebaseWrapper.isAuthenticatedObservable.Subscribe(OnFirebaseStatusChanged);
            D.firebaseWrapper.initializedObservable.Subscribe(OnFirebaseStatusChanged);
        }

        public IObservable<bool> initializedObservable => _initialized;

        public void OnFirebaseStatusChanged(bool newStatus)
        {
            Log.Info("Firebase save storage initialized: " + newStatus);
            // The argument is ignored; reading both current values gives the same AND whichever
            // one changed. For example, initialized true and authenticated false yields false.
            _initialized.value = D.firebaseWrapper.initializedObservable.value && D.firebaseWrapper.isAuthenticatedObservable.value;
        }

        public void LoadSave(Action<SaveState> responseCallback)
        {
            // When not ready, the call returns without invoking responseCallback, so a caller
            // waiting on it gets no answer.
            if (!CheckInitialized())
            {
                return;
            }
            Log.Info("Attempting to load Firebase save for user: " + D.firebaseWrapper.userId);

            D.firebaseWrapper.GetValue<SaveState>(responseCallback, () =>
            {
                Debug.LogError("Failed to retrieve save data for user: " + D.firebaseWrapper.userId);
                responseCallback.SafeInvoke(null);
            }, "users", D.firebaseWrapper.userId);
        }

        public void WriteSave(SaveState save, Action<bool> onFinished)
        {
            if (!CheckInitialized())
            {
                return;
            }

            // The save is serialized here and written as raw JSON to the user's node; onFinished
            // receives the wrapper's success flag.
            string json = save.ToJson();
            Log.Info("Attempting to write save to Firebase for user: " + D.firebaseWrapper.userId);
            Log.Info("Data to be written: " + json);
            D.firebaseWrapper.SetValue(json, onFinished, "users", D.firebaseWrapper.userId);
        }

        private bool CheckInitialized()
        {
            if (!_initialized.value)
            {
                Log.Error("Attempting to use unitialized FirebaseSaveStorage");
            }

            return _initialized.value;
        }
    }
}
