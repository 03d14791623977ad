/*
 * Keeps one current save state, held by a SaveBroadcaster, in sync with several storages: cloud
 * and local by default, narrowed by debug settings. When a storage reports itself initialized, its
 * save is loaded, merged into the current state by picking the more advanced save, and a write is
 * triggered. A coroutine writes the current state to every initialized storage that is not still
 * loading. It does this every five seconds of unscaled time, or sooner after a load. A storage is
 * kept out of writes while its load is pending, so its stored save is not overwritten before it
 * has been merged.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Beldaria.DebugTools;
using Beldaria.Logging;
using Beldaria.Utility;
using ProjectSwing.Platforms.Firebase;
using UnityEngine;

namespace ProjectSwing.Platforms
{
    /// <summary>
    /// Manages multiple save states and mirrors it between local disk and cloud.
    /// </summary>
    public class SaveStateManager
    {
        private const float SAVE_INTERVAL_IN_SECONDS = 5.0f;
        private readonly SaveBroadcaster _saveBroadcaster = new SaveBroadcaster();

        /// <summary>
        /// Not readonly because the constructor filters or replaces the list based on debug
        /// settings.
        /// </summary>
        private ISaveStorage[] _saveStorages =
        {
            new FirebaseSaveStorage(),
            new LocalSaveStorage()
        };

        /// <summary>
        /// Storages whose LoadSave callback has not run yet; the save coroutine skips them.
        /// </summary>
        private readonly List<ISaveStorage> _loadingSaveStorages = new List<ISaveStorage>();
        /// <summary>
        /// MinValue makes the time-since properties very large until the first successful save of
        /// each kind.
        /// </summary>
        private DateTime _lastCloudSave = DateTime.MinValue;
        private DateTime _lastLocalSave = DateTime.MinValue;
        /// <summary>
        /// Set by TriggerSave to end the current wait early; cleared before each write pass.
        /// </summary>
        private bool _skipWait;

        public event Action savedDataInCloud;

        public SaveStateManager()
        {
            if (DebugSettings.IsEnabled(DebugSetting.DisableCloudSync))
            {
                _saveStorages = _saveStorages.Where(s => s.GetType() != typeof(FirebaseSaveStorage)).ToArray();
            }

            // Checked after the cloud filter, so when enabled it replaces the list entirely with
            // the editor storage alone.
            if (DebugSettings.IsEnabled(DebugSetting.UseEditorSaveState))
            {
                _saveStorages = new ISaveStorage[] {new EditorSaveStorage()};
            }

            // initialize currentSaveState with empty save state to prevent null reference
            _saveBroadcaster.SetSaveState(new SaveState());

            // The empty save is set before subscribing, so any load that completes merges against
            // a non-null current state.
            foreach (var saveStorage in _saveStorages)
            {
                var storage = saveStorage;
                saveStorage.initializedObservable.Subscribe(b => SaveStorageStateChanged(storage, b));
            }

            CoroutineRunner.Start(SaveCoroutine());
        }

        public ISaveBroadcaster saveBroadcaster => _saveBroadcaster;

        public float timeSinceLastCloudSave => (float) (DateTime.Now - _lastCloudSave).TotalSeconds;
        public float timeSinceLastLocalSave => (float) (DateTime.Now - _lastLocalSave).TotalSeconds;

        private void SaveStorageStateChanged(ISaveStorage saveStorage, bool initialized)
        {
            if (initialized)
            {
                Log.Info("Savestorage initialized: " + saveStorage);
                // Added before LoadSave so that a synchronous callback, as LocalSaveStorage gives,
                // removes it again straight away.
                _loadingSaveStorages.Add(saveStorage);
                saveStorage.LoadSave(save =>
                    {
                        _loadingSaveStorages.Remove(saveStorage);
                        MergeSaveStates(save);
                        TriggerSave();
                    }
                );
            }
        }

        /// <summary>
        /// Prefers the save with more total coins collected, then more owned characters, then more
        /// coins; on a full tie the current state is kept. The highscore is the larger of the two.
        /// Example: old has 500 total coins and highscore 400, new has 300 and highscore 900; old
        /// is kept and its highscore is raised to 900.
        /// </summary>
        private void MergeSaveStates(SaveState newState)
        {
            if (newState == null)
            {
                Log.Info("Loaded save was null, ignoring");
                return;
            }

            var oldState = _saveBroadcaster.currentSaveState;

            Log.Info("Loaded save: " + newState.ToJson());
            Log.Info("Old save: " + oldState.ToJson());

            Log.Info("Merging SaveStates");

            var bestSaveState = oldState;

            if (newState.totalCoinsCollected > oldState.totalCoinsCollected)
            {
                bestSaveState = newState;
            }
            else if (newState.totalCoinsCollected == oldState.totalCoinsCollected)
            {
                if (newState.ownedCharacterIds.Length > oldState.ownedCharacterIds.Length)
                {
                    bestSaveState = newState;
                }
                else if (newState.ownedCharacterIds.Length == oldState.ownedCharacterIds.Length)
                {
                    if (newState.coins > oldState.coins)
                    {
                        bestSaveState = newState;
                    }
                }
            }

            // highscore is always best of both
            var highscore = Math.Max(oldState.highscore, newState.highscore);
            if (highscore > bestSaveState.highscore)
            {
                Log.Info("Best SaveState had worse High score, overwriting with largest highscore");
                // When the winner is the current broadcast copy, this setter raises
                // highscoreChanged and saveChanged through SaveBroadcaster's wiring; when it is
                // the loaded save, the value is carried into the copy made by SetSaveState.
                bestSaveState.highscore = highscore;
            }

            // A reference comparison, so keeping the old state does not re-fire every broadcaster
            // event.
            if (oldState == bestSaveState)
            {
                Log.Info("Previous SaveState was selected");
            }
            else
            {
                Log.Info("Loaded SaveState was selected");
                _saveBroadcaster.SetSaveState(bestSaveState);
            }
        }

        private void TriggerSave()
        {
            // Only shortens the current wait; the write pass runs the next time the coroutine
            // resumes.
            _skipWait = true;
        }

        private IEnumerator SaveCoroutine()
        {
            while (true)
            {
                // elapsedTime restarts each pass and sums unscaled frame time, so a timeScale of
                // zero does not stop saving.
                var elapsedTime = 0f;
                while (!_skipWait && elapsedTime < SAVE_INTERVAL_IN_SECONDS)
                {
                    elapsedTime += Time.unscaledDeltaTime;
                    yield return null;
                }

                _skipWait = false;

                // The cast holds because SaveBroadcaster always stores a deserialized SaveState.
                var saveState = (SaveState) _saveBroadcaster.currentSaveState;

                foreach (var saveStorage in _saveStorages)
                {
                    // Reads the observable's current value, so a storage that later reports false
                    // stops receiving writes.
                    if (saveStorage.initializedObservable.value &&
                        !_loadingSaveStorages.Contains(saveStorage))
                    {
                        var capturedSaveStorage = saveStorage;
                        saveStorage.WriteSave(saveState, success =>
                        {
                            if (!success)
                            {
                                Log.Warning("Failed to save to SaveStorage: " + capturedSaveStorage);
                                return;
                            }

                            // The type checks decide which timestamp is updated; any other storage
                            // type, such as the editor storage, records no time.
                            if (capturedSaveStorage is FirebaseSaveStorage)
                            {
                                _lastCloudSave = DateTime.Now;
                                savedDataInCloud.SafeInvoke();
                            }
                            else if (capturedSaveStorage is LocalSaveStorage)
                            {
                                _lastLocalSave = DateTime.Now;
                            }
                        });
                    }
                }
            }
        }
    }
}
