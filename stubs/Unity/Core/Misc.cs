// Stands in for Unity's attributes, Debug, Application, Screen, SystemInfo, PlayerPrefs and small enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu path is dropped in this stub; Unity keeps it to list the script in the Add
        /// Component menu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        public static ILogger unityLogger { get; } = new Logger();

        static void Write(string prefix, object message)
        {
            if (unityLogger.logEnabled || message is Exception) { EngineHost.WriteLog(prefix + (message ?? "Null")); }
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        // Exceptions show even with logging off, so a host always sees a failing script.
        public static void LogException(Exception exception) => Write("[Exception] ", exception);
    }

    public static class Application
    {
        static string s_dataPath;

        // GAME_DATA_PATH, else the first "Assets" folder holding BundleResources upward from here or from the binaries.
        public static string dataPath
        {
            get
            {
                if (s_dataPath is not null) { return s_dataPath; }
                var env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) { return s_dataPath = Path.GetFullPath(env); }
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var d = new DirectoryInfo(start); d is not null; d = d.Parent)
                    {
                        var a = Path.Combine(d.FullName, "Assets");
                        if (Directory.Exists(Path.Combine(a, "BundleResources"))) { return s_dataPath = a; }
                    }
                }
                return s_dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
        }

        public static string persistentDataPath
        {
            get
            {
                var p = EngineHost.PersistentDataPath;
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// A fixed name in this stub; Unity returns the product name set in the Player Settings.
        /// </summary>
        public static string productName => "FishGame";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Settable here, with a fixed local-network value; Unity's is read-only and reports the
        /// device's current connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url)
        {
            // Only logs the URL in this stub; Unity opens it in the browser or in the app that
            // handles it.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            // Only logs the exit code here; Unity closes a running player, though it ignores the
            // call in the Editor.
            Debug.Log("Application.Quit(" + exitCode + ")");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable fixed sizes in this stub; Unity's width and height are read-only and give the
        /// current screen or window in pixels.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// All three are fixed strings here, apart from the JavaSide.DeviceId part of the
        /// identifier; Unity reports the real device.
        /// </summary>
        public static string deviceModel => "Stand-in Phone";
        public static string operatingSystem => "Android OS 10 / API-29 (stand-in)";
        public static string deviceUniqueIdentifier => "standin-" + JavaSide.DeviceId;
    }

    // Kept as "key<TAB>type<TAB>value" lines in a file under persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values is not null) { return s_values; }
                s_values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t', 3);
                        if (p.Length < 3) { continue; }
                        var v = Uri.UnescapeDataString(p[2]);
                        s_values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(v) : v;
                    }
                }
                return s_values;
            }
        }

        internal static void Reload() => s_values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Every set rewrites the whole file at once here; Unity keeps changes in memory and
            // writes them on Save or when the application quits.
            Save();
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in Values)
            {
                lines.Add(Uri.EscapeDataString(kv.Key) + (kv.Value is int ? "\ti\t" : "\ts\t") + Uri.EscapeDataString(kv.Value?.ToString() ?? ""));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum StencilOp
    {
        Keep = 0,
        Zero = 1,
        Replace = 2
    }

    public enum CompareFunction
    {
        Disabled = 0,
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8
    }

    [System.Flags]
    public enum ColorWriteMask
    {
        Alpha = 1,
        Blue = 2,
        Green = 4,
        Red = 8,
        All = 15
    }
}

// Namespaces the scripts import without using a member of them.
namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Scripting
{
    public sealed class PreserveAttribute : System.Attribute { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
