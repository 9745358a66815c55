// Stands in for Unity's bridge to the phone's Java side (AndroidJavaObject, AndroidJavaClass): every call is
// recorded in JavaSide.Calls, logged, and answered by the Java class stand-ins in JavaPlugins.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            JavaSide.Invoke(this, methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return JavaSide.As<ReturnType>(JavaSide.Invoke(this, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            JavaSide.Invoke(this, methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return JavaSide.As<ReturnType>(JavaSide.Invoke(this, methodName, args));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return JavaSide.As<FieldType>(JavaSide.Invoke(this, fieldName, Array.Empty<object>()));
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    // The phone's Java side as the host sees it: what was called, and the settings it answers from.
    public static partial class JavaSide
    {
        // Every Java call, as "Class.method(arg, ...)" (analytics events, installs, app checks, shares...).
        public static readonly List<string> Calls = new List<string>();

        // Package names CheckAppInstalled answers true for (none: only this game is on the phone).
        public static readonly HashSet<string> InstalledApps = new HashSet<string>();

        private static readonly List<Action> _pending = new List<Action>();

        // GAME_CHANNEL: the channel the tools plug-in reports (a Channel name; J1001 shows the guest login).
        public static string Channel => Setting("GAME_CHANNEL", "J1001");

        // GAME_DEVICE_ID: this phone (its serial, who signs in with WeChat/QQ); default: fixed for the persistent path.
        public static string DeviceId => Setting("GAME_DEVICE_ID", Hash(EngineHost.PersistentDataPath, 16));

        private static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        internal static string Hash(string s, int length)
        {
            var bytes = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(s));
            return Convert.ToHexString(bytes).Substring(0, length);
        }

        internal static object Invoke(AndroidJavaObject target, string method, object[] args)
        {
            string call = $"{target.className}.{method}({string.Join(", ", (args ?? Array.Empty<object>()).Select(Show))})";
            Calls.Add(call);
            EngineHost.WriteLog("java: " + call);
            return Answer(target, method, args ?? Array.Empty<object>());
        }

        private static string Show(object a)
        {
            return a switch
            {
                null => "null",
                Array arr => $"{a.GetType().GetElementType()?.Name}[{arr.Length}]",
                AndroidJavaObject o => o.className,
                _ => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)
            };
        }

        internal static T As<T>(object value)
        {
            return value is T t ? t : default;
        }

        // As UnitySendMessage: the named object's method gets the message on a later frame.
        internal static void SendLater(string objectName, string method, string message)
        {
            Later(() =>
            {
                var go = GameObject.Find(objectName);
                if (go == null)
                {
                    Debug.LogError($"SendMessage: object {objectName} not found!");
                    return;
                }
                go.SendMessage(method, message);
            });
        }

        // Runs `action` at the start of a later frame than the current one.
        internal static void Later(Action action)
        {
            _pending.Add(action);
            EngineHost.LateTick -= Flush;
            EngineHost.LateTick += Flush;
        }

        private static void Flush(float deltaTime)
        {
            foreach (var a in _pending)
            {
                EngineHost.Post(a);
            }
            _pending.Clear();
        }
    }
}
