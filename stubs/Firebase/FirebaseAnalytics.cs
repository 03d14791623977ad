// Stand-in for Firebase.Analytics: each event is appended as one JSON line to analytics.log under persistentDataPath.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly JToken value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        private static readonly object Lock = new object();

        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventSelectContent = "select_content";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string EventUnlockAchievement = "unlock_achievement";

        /// <summary>
        /// There are no checks on event name or parameter limits here, unlike Firebase, which
        /// rejects invalid events.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var values = new JObject();
            foreach (var p in parameters ?? new Parameter[0])
            {
                values[p.name] = p.value;
            }
            var line = new JObject { ["ts"] = DateTime.UtcNow.ToString("o"), ["name"] = name, ["params"] = values };
            lock (Lock)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.AppendAllText(Path.Combine(Application.persistentDataPath, "analytics.log"),
                    line.ToString(Formatting.None) + "\n");
            }
        }
    }
}
