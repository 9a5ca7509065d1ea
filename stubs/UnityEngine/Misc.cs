// Stand-in for the Unity engine: Time, Debug, Input, Application, Screen, QualitySettings, SystemInfo, PlayerPrefs, WWW and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Simulated time: every frame lasts exactly Engine.FrameTime of real time.
    public static class Time
    {
        static double t, unscaled, fixedClock, fixedAccum;
        static bool inFixed;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        public static float deltaTime => inFixed ? fixedDeltaTime : unscaledDeltaTime * timeScale;
        public static float unscaledDeltaTime => frameCount == 0 ? 0f : Engine.FrameTime;
        public static float time => inFixed ? (float)fixedClock : (float)t;
        /// <summary>
        /// Sums the simulated frame times, so it grows by Engine.FrameTime each frame rather than
        /// by wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaled;

        internal static void BeginFrame()
        {
            frameCount++;
            t += Engine.FrameTime * timeScale;
            unscaled += Engine.FrameTime;
            fixedAccum += Engine.FrameTime * timeScale;
        }
        internal static bool TakeFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedAccum < fixedDeltaTime - 1e-7) { inFixed = false; return false; }
            fixedAccum -= fixedDeltaTime;
            fixedClock += fixedDeltaTime;
            inFixed = true;
            return true;
        }
        internal static void EndFixedSteps() => inFixed = false;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        // Key-up events come from the host (Engine.KeyUp) and hold for one frame.
        public static bool GetKeyUp(KeyCode key) => Engine.keysUp.Contains(key);
        /// <summary>
        /// Only the five names of this KeyCode enum parse (in any case, and numeric strings too);
        /// key names Unity accepts, such as "a" or "left shift", throw here.
        /// </summary>
        public static bool GetKeyUp(string name) => Enum.TryParse(name, true, out KeyCode key) ? GetKeyUp(key)
            : throw new ArgumentException("Input Key named: " + name + " is unknown");
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian,
    }

    public static class Application
    {
        static Assembly Game => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game");

        // The game project's <Version> and <Product>.
        public static string version
        {
            get
            {
                var v = Game?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "";
                int plus = v.IndexOf('+');
                return plus < 0 ? v : v.Substring(0, plus);
            }
        }
        public static string productName => Game?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? "";
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Settable for tests; starts as the current culture's language.
        public static SystemLanguage systemLanguage = FromCulture(CultureInfo.CurrentCulture);
        static SystemLanguage FromCulture(CultureInfo c)
        {
            if (c.TwoLetterISOLanguageName == "zh") return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
            return Enum.TryParse(c.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : c.TwoLetterISOLanguageName == "iv" ? SystemLanguage.English : SystemLanguage.Unknown;
        }

        // The last URL opened (also printed).
        public static string LastOpenedURL { get; private set; }
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Console.WriteLine("OpenURL: " + url);
        }
        /// <summary>
        /// Only sets a flag for the host to read, where Unity closes the built player.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        /// <summary>
        /// The full-screen flag is ignored and the new size applies at once, whereas Unity switches
        /// resolution when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static class QualitySettings { public static int vSyncCount = 1; }

    public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }

    public static class SystemInfo
    {
        public static float batteryLevel = 1f;
        public static BatteryStatus batteryStatus = BatteryStatus.Full;
        public static string deviceModel = "Stand-in Device";
        public static string operatingSystem = Environment.OSVersion.ToString();
        /// <summary>
        /// A fixed value, the same on every machine, where Unity reports one for each device.
        /// </summary>
        public static string deviceUniqueIdentifier = "0123456789abcdef0123456789abcdef";
    }

    // In memory, for the life of the process (or until Engine.Reset).
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs = new Dictionary<string, string>();
        public static void SetString(string key, string value) => prefs[key] = value ?? "";
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => prefs.ContainsKey(key);
    }

    public class WWW
    {
        public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s ?? "");
    }

    // Inspector attributes: [SerializeField] marks a private field as serialized; the others only label.
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.Networking
{
    // src/ only names this namespace.
    public class UnityWebRequest { }
}
