// Stand-in for Unity's player services: Application, Debug (console), Time, Screen, SystemInfo, Input/Event
// (keys queued by Engine.PressKey), GUI.Label (kept for the host to read) and Gizmos (draws nothing).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying { get { return true; } }
        public static bool runInBackground { get; set; }
        public static string dataPath { get; set; } = "";
        public static string persistentDataPath { get; set; } = "";
        /// <summary>
        /// Always under dataPath, even when platform is set to Android, where Unity gives a path
        /// inside the APK.
        /// </summary>
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        /// <summary>
        /// Reports LAN for any interface that is up and not loopback, and never reports
        /// ReachableViaCarrierDataNetwork.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        return NetworkReachability.ReachableViaLocalAreaNetwork;
                }
                return NetworkReachability.NotReachable;
            }
        }

        /// <summary>
        /// Does not end the process: it sends OnApplicationQuit to live behaviours and sets
        /// Engine.quitRequested for the host to act on.
        /// </summary>
        public static void Quit() { Engine.Quit(); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; } = true;

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            string stack = type == LogType.Log ? "" : Environment.StackTrace;
            Application.RaiseLog(text, stack, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
    }

    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 s per frame whatever time really passed, so 50 Engine.Step calls advance
        /// Time.time by one second.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static float unscaledDeltaTime { get { return 0.02f; } }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, RGBAFloat = 20 }

    public sealed class SystemInfo
    {
        /// <summary>
        /// A new identifier for each process run, unlike Unity's per-device value;
        /// SupportsTextureFormat answers true for every format.
        /// </summary>
        static readonly string s_Id = Guid.NewGuid().ToString("N");
        public static string deviceUniqueIdentifier { get { return s_Id; } }
        public static bool SupportsTextureFormat(TextureFormat format) { return true; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Menu = 319
    }

    public sealed class Input
    {
        public static bool anyKeyDown { get { return Engine.s_KeyThisFrame.HasValue; } }
    }

    public sealed class Event
    {
        public bool isKey { get; private set; }
        public KeyCode keyCode { get; private set; }

        public static Event current
        {
            get
            {
                if (!Engine.s_InGUI) return null;
                var key = Engine.s_KeyThisFrame;
                return new Event { isKey = key.HasValue, keyCode = key ?? KeyCode.None };
            }
        }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public class GUI
    {
        // what OnGUI drew this frame
        public static readonly List<string> s_Labels = new List<string>();
        public static void Label(Rect position, string text) { s_Labels.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { s_Labels.Add(text); }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
