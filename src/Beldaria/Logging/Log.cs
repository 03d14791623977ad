/*
 * Sends messages to the Unity console using per-tag options that the static constructor reads once
 * from LogConfigReader, and that constructor also prints whether each tag is enabled. Message
 * drops a message when its tag is disabled, or when Only mode is on and the tag is not Only.
 * Otherwise it wraps the message in a colour rich-text tag when running in the editor and chooses
 * Debug.Log, LogWarning or LogError from the tag's severity. The helpers Info, Error, Warning and
 * Debug map to their tags of the same name.
 */
using System;
using UnityEngine;
using Beldaria.Utility;

namespace Beldaria.Logging
{
    public class Log
    {
        private static readonly LogConfig Config;
        /// <summary>
        /// Once Only sets this flag it is never cleared, so every later message without the Only
        /// tag is dropped for the rest of the session.
        /// </summary>
        private static bool _onlyExclusive = false;

        static Log()
        {
            Config = LogConfigReader.GetLogSettings();
            UnityEngine.Debug.Log("Log initialized, current settings:");
            foreach(var tag in MiscUtil.GetAllEnumValues<Tag>())
            {
                var info = (Config.GetOptions(tag).enabled ? tag + ": enabled" : tag + ": disabled");
                UnityEngine.Debug.Log(info);
            }
        }

        public static void Message(object message, Tag tag, UnityEngine.Object context)
        {

            if(_onlyExclusive && tag != Tag.Only)
            {
                return;
            }

            var options = Config.GetOptions(tag);
            if (!options.enabled)
            {
                return;
            }

            if (MiscUtil.ThreadSafeIsEditor())
            {
                var htmlStringRgb = ColorUtility.ToHtmlStringRGB(options.color);
                message = $"<color=#{htmlStringRgb}>{message}</color>";
            }

            // A severity outside these three cases writes nothing.
            switch (options.severity)
            {
                case TagOptions.Severity.Info:
                    UnityEngine.Debug.Log(message, context);
                    break;
                case TagOptions.Severity.Warning:
                    UnityEngine.Debug.LogWarning(message, context);
                    break;
                case TagOptions.Severity.Error:
                    UnityEngine.Debug.LogError(message, context);
                    break;
            }
        }

        #region Logging

        public static void Info(object message, UnityEngine.Object context = null)
        {
            Message(message, Tag.Info, context);
        }

        public static void Error(object message, UnityEngine.Object context = null)
        {
            Message(message, Tag.Error, context);
        }

        public static void Warning(object message, UnityEngine.Object context = null)
        {
            Message(message, Tag.Warning, context);
        }

        public static void Debug(object message, UnityEngine.Object context = null)
        {
            Message(message, Tag.Debug, context);
        }

        public static void Only(object message, UnityEngine.Object context = null)
        {
            if (!_onlyExclusive)
            {
                // This notice is logged before the flag is set, so it still passes the Only
                // filter.
                Info("Only showing logs with Tag Only from now.");
            }
            _onlyExclusive = true;
            Message("[ONLY] " + message, Tag.Only, context);
        }

        #endregion

    }
}
