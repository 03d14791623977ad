using System.IO;
using UnityEngine;

namespace Beldaria.Logging
{
    public class LogConfigReader
    {
        /// <summary>
        /// Public and mutable, so changing it before GetLogSettings changes which resource is
        /// loaded.
        /// </summary>
        public static string FILE_NAME = "logConfig.json";

        /// <summary>
        /// GetLogSettings is a method that loads a TextAsset in the resource folder of Unity3D and returns a new instance
        /// of a LogConfig with the preconfigured settings in the TextAsset. If it fails to find the textasset, it retuns
        /// a LogConfig with some default standard settings.
        /// </summary>
        public static LogConfig GetLogSettings()
        {
            // Resources.Load takes a path without extension, so "logConfig.json" is looked up as
            // "logConfig".
            var resourceName = Path.GetFileNameWithoutExtension(FILE_NAME);
            var textAsset = Resources.Load<TextAsset>(resourceName);
            if (textAsset == null)
            {
                // A missing asset is logged and replaced by defaults in which every tag is
                // enabled.
                Debug.LogError("Unable to find logConfig file");
                return new LogConfig();
            }
            
            return new LogConfig(textAsset.text);
        }
    }
}
