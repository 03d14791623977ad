// Stand-in for the Unity engine: Time, Input, KeyCode, Screen, Random, Application, PlayerPrefs, Debug, attributes.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float timeValue, unscaledTimeValue, unscaledDeltaTimeValue;
        internal static bool inFixedStep;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : unscaledDeltaTimeValue * timeScale;
        public static float unscaledDeltaTime => unscaledDeltaTimeValue;
        public static float time => timeValue;
        public static float unscaledTime => unscaledTimeValue;
        public static float realtimeSinceStartup => unscaledTimeValue;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.frameKeys.Contains(key) && !EngineHost.prevFrameKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !EngineHost.frameKeys.Contains(key) && EngineHost.prevFrameKeys.Contains(key);
    }

    public enum KeyCode
    {
        Escape = 27, Space = 32, D = 100, R = 114, S = 115, W = 119, UpArrow = 273, DownArrow
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1080 by 1920 in this stub, whereas Unity reports the current screen or window
        /// size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Random
    {
        /// <summary>
        /// The generator starts from the same fixed state on every run, and InitState(0) returns to
        /// that state. Unity seeds its generator afresh at each launch.
        /// </summary>
        static uint state = 0x2545F491u;

        static uint Next()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return state;
        }

        public static void InitState(int seed) => state = (uint)seed == 0 ? 0x2545F491u : (uint)seed;
        public static float value => Next() / (float)uint.MaxValue;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() % (uint)(max - min));

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * (float)Math.PI, radius = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string dataPathValue;

        /// <summary>
        /// These values are fixed in this stub: always playing, never the editor, always Android
        /// with local-network reachability. Unity reports the running build instead.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static string identifier => "com.example.projectswing";
        public static string version => "1.0";

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PROJECTSWING_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".projectswing");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get
            {
                if (dataPathValue != null) return dataPathValue;
                foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), SourceDirectory() })
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                        if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources")))
                            return dataPathValue = Path.Combine(dir.FullName, "Assets");
                return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
        }

        static string SourceDirectory([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        /// <summary>
        /// Only logs the request and sets EngineHost.QuitRequested, whereas Unity ends the player.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit requested");
            EngineHost.QuitRequested = true;
        }

        /// <summary>
        /// Only logs the URL and keeps it in EngineHost.LastOpenedUrl, whereas Unity hands it to
        /// the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            EngineHost.LastOpenedUrl = url;
        }
    }

    public static class PlayerPrefs
    {
        static JObject prefs;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static JObject Prefs
        {
            get
            {
                var file = FilePath;
                if (prefs == null || loadedFrom != file)
                {
                    prefs = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                    loadedFrom = file;
                }
                return prefs;
            }
        }

        // Kept in memory until Save, as in Unity.
        static void Set(string key, JToken value) => Prefs[key] = value;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs[key] is JValue v && v.Type == JTokenType.Integer ? (int)v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Prefs[key] is JValue v && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer) ? (float)v : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Prefs[key] is JValue v && v.Type == JTokenType.String ? (string)v : defaultValue;

        public static void Save() => File.WriteAllText(FilePath, Prefs.ToString(Formatting.Indented));
    }

    public static class Debug
    {
        static readonly object consoleLock = new object();

        static void Write(string prefix, object message)
        {
            lock (consoleLock) Console.WriteLine(prefix + (message ?? "Null"));
        }

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum RuntimeInitializeLoadType { BeforeSceneLoad = 1 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        /// <summary>
        /// The load type is dropped here, while Unity keeps it in the attribute's loadType
        /// property.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here, while Unity keeps it in the attribute's tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
