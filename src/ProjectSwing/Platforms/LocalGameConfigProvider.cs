/*
 * Supplies the game config from disk. The constructor reads a checksummed copy under the
 * persistent data path. If that copy is missing, fails its checksum, holds bad JSON or cannot be
 * read, it loads a checksummed bundled fallback file instead. initializedObservable then reports
 * whether either attempt produced a config. Static helpers copy the config of another provider
 * into either file, so fetched data can be kept for the next start and, from the editor, stored as
 * the fallback. GetConfig hands back the already loaded value at once.
 */
using System;
using Beldaria.Files;
using Beldaria.Logging;
using Beldaria.Utility;
using Newtonsoft.Json;
using UnityEngine;

namespace ProjectSwing.Platforms
{
    using Beldaria.Web.Observables;
    public class LocalGameConfigProvider : IGameConfigProvider
    {
        private const string FALLBACK_FILE_NAME = "fallbackGameConfig.json";
        private const string CHECKSUM_SECRET = "GAME_CONFIG_CHECKSUM_SECRET_PLACEHOLDER";

        private static readonly ChecksumFile dataFile =
            new ChecksumFile(persistentPath, CHECKSUM_SECRET, false);

        private static readonly ChecksumFile fallbackFile = new ChecksumFile(FALLBACK_FILE_NAME, CHECKSUM_SECRET, true);

        private readonly GameConfigModel _config;
        /// <summary>
        /// Starts as true, but the constructor overwrites it with whether a config was loaded, so
        /// it ends as false when both sources failed.
        /// </summary>
        private readonly Observable<bool> _initialized = new Observable<bool>(true);

        public LocalGameConfigProvider()
        {
            try
            {
                // Exceptions of types other than the four caught below propagate out of the
                // constructor.
                var jsonString = dataFile.ReadAllText();
                _config = jsonString.FromJson<GameConfigModel>();
            }
            catch (System.IO.FileNotFoundException)
            {
                Log.Info("No local game config found, using fallback instead.");
            }
            catch (ChecksumFailedException)
            {
                Log.Error("Checksum failed for local game config! The file was probably tampered with.");
            }
            catch (JsonException e)
            {
                Log.Error("Local game config had invalid JSON: " + e + ". Using fallback data.");
            }
            catch (System.IO.IOException e)
            {
                Log.Error("Unexpected error while reading local game config: " + e);
            }

            // _config stays null after any caught failure, which is what triggers the fallback;
            // errors from the fallback itself are only logged.
            if (_config == null)
            {
                try
                {
                    _config = LoadFallbackData();
                }
                catch (Exception e)
                {
                    Log.Error("Failed to load local game config: " + e);
                }
            }

            _initialized.value = _config != null;
        }

        /// <summary>
        /// Read when the static dataFile is first initialized, which happens on first use of this
        /// class.
        /// </summary>
        private static string persistentPath => Application.persistentDataPath + "/gameConfig.json";

        public IObservable<bool> initializedObservable => _initialized;

        private GameConfigModel LoadFallbackData()
        {
            return fallbackFile.ReadAllText().FromJson<GameConfigModel>();
        }

        public void GetConfig(Action<GameConfigModel> callback)
        {
            // Calls back synchronously with the value loaded in the constructor, which is null if
            // both loads failed.
            callback.SafeInvoke(_config);
        }

        public static void SavePersistentDatabase(IGameConfigProvider gameConfigProvider)
        {
            // Copying from a local provider is skipped, so only other provider types refresh the
            // persisted copy.
            if (gameConfigProvider is LocalGameConfigProvider)
            {
                return;
            }

            CopyDatabase(gameConfigProvider, dataFile);
        }

        public static void UpdateFallback(IGameConfigProvider gameConfigProvider)
        {
            if (!Application.isEditor)
            {
                Log.Error("Can't update fallback game config while not in the editor");
            }

            CopyDatabase(gameConfigProvider, fallbackFile);
        }

        private static void CopyDatabase(IGameConfigProvider gameConfigProvider, ChecksumFile checksumFile)
        {
            Log.Info("Copying game config from " + gameConfigProvider.GetType().Name);
            // The write happens inside the provider's callback, so it runs whenever that provider
            // delivers, and its errors are caught and logged there instead of reaching the caller.
            gameConfigProvider.GetConfig(config =>
            {
                try
                {
                    // A null config leaves the existing file unchanged.
                    if (config == null)
                    {
                        Log.Error("Cannot copy empty game config: " + gameConfigProvider.GetType().Name);
                        return;
                    }

                    var jsonString = JsonConvert.SerializeObject(config);
                    checksumFile.WriteAllText(jsonString);
                }
                catch (Exception e)
                {
                    Debug.LogError("Unexpected error while copying game config to " + checksumFile.path + ": " + e);
                }
            });
        }
    }
}
