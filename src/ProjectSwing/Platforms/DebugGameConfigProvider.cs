/*
 * At construction, reads a game config from a JSON text asset in Resources and then serves it
 * synchronously. The initialized observable turns true only once the asset was found and parsed.
 * If the asset is missing, the config stays null and the observable stays false.
 */
using System;
using System.IO;
using Beldaria.Logging;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Platforms
{
    using Beldaria.Web.Observables;
    public class DebugGameConfigProvider : IGameConfigProvider
    {
        public static string FILE_NAME = "debugGameConfig.json";

        private readonly GameConfigModel _config;
        private readonly Observable<bool> _initializedObservable = new Observable<bool>(false);

        public DebugGameConfigProvider()
        {
            string content = GetJson();

            if (content == null)
            {
                Log.Error("No Debug Game Config found");
            }
            else
            {
                _config = content.FromJson<GameConfigModel>();
                _initializedObservable.value = true;
            }
        }
        public IObservable<bool> initializedObservable
        {
            get
            {
                return _initializedObservable;
            }
        }

        public void GetConfig(Action<GameConfigModel> callback)
        {
            // Invokes the callback at once with the stored model, which is null if loading failed.
            callback.SafeInvoke(_config);
        }

        private string GetJson()
        {
            // Resources.Load takes a path without an extension, so the name debugGameConfig.json
            // is looked up as debugGameConfig.
            TextAsset asset = Resources.Load<TextAsset>(Path.GetFileNameWithoutExtension(FILE_NAME));

            if (asset == null)
            {
                Log.Error("Unable to find DebugGameConfig file");
                return null;
            }

            return asset.text;
        }
    }
}
