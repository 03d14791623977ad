/*
 * Keeps the save state as JSON in a checksummed file under the persistent data path and reports
 * results through callbacks rather than return values. Loading turns every failure, including a
 * missing file or a failed checksum, into a null save, which SaveStateManager ignores when
 * merging. The storage is usable from construction, so initializedObservable starts true.
 */
using System;
using System.IO;
using Beldaria.Files;
using Beldaria.Logging;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Platforms
{
    using Beldaria.Web.Observables;
    public class LocalSaveStorage : ISaveStorage
    {
        /// <summary>
        /// Public and static, so other code can reassign it; the constructor captures the value, so
        /// a change affects only instances created afterwards.
        /// </summary>
        public static string SAVE_LOCATION = Application.persistentDataPath + "/save3.json";
        private const string CHECKSUM_SECRET = "SAVE_CHECKSUM_SECRET_PLACEHOLDER";
        private readonly ChecksumFile _file;
        private readonly Observable<bool> _initialized = new Observable<bool>(true);

        public LocalSaveStorage()
        {
            _file = new ChecksumFile(SAVE_LOCATION, CHECKSUM_SECRET, false);
        }

        public IObservable<bool> initializedObservable => _initialized;

        public void LoadSave(Action<SaveState> responseCallback)
        {
            try
            {
                // Both the callback on success and the one on failure run synchronously, before
                // LoadSave returns.
                string jsonString = _file.ReadAllText(); 
                responseCallback.SafeInvoke(SaveState.FromJson(jsonString));
            }
            catch (FileNotFoundException)
            {
                Log.Info("No local save found");
                responseCallback.SafeInvoke((SaveState) null);
            }
            catch (ChecksumFailedException)
            {
                Log.Error("Checksum failed for local save! The file was probably tampered with.");
                responseCallback.SafeInvoke((SaveState) null);
            }
            catch (Exception e)
            {
                responseCallback.SafeInvoke((SaveState) null);
                Log.Error("Failed to load local save: " + e);
            }
        }

        public void WriteSave(SaveState save, Action<bool> onFinished)
        {
            try
            {
                // Any exception from serializing or writing is logged and reported to onFinished
                // as false, so callers never see it thrown.
                _file.WriteAllText(save.ToJson());
                onFinished.SafeInvoke(true);
            }
            catch (Exception e)
            {
                Log.Error(e);
                onFinished.SafeInvoke(false);
            }
        }
    }
}
