// Stands in for the Unity engine's Application, Screen, SystemInfo and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7,
        IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15, LinuxEditor = 16,
        WebGLPlayer = 17, MetroPlayerX86 = 18, WP8Player = 21, BlackBerryPlayer = 22, TizenPlayer = 23, PS4 = 25, PSP2 = 26, XboxOne = 27, SamsungTVPlayer = 28
    }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public sealed class Application
    {
        public static RuntimePlatform platform { get { return StandInEngine.Platform; } }
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; } }
        internal static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// This is always true in this stub, unlike Unity, which gives false in the editor outside
        /// play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(StandInEngine.PersistentDataPath); return StandInEngine.PersistentDataPath; } }
        public static string dataPath { get { return StandInEngine.DataPath; } }
        public static string srcValue { get { return StandInEngine.SrcValue; } }
        public static SystemLanguage systemLanguage { get { return StandInEngine.Language; } }
        /// <summary>
        /// The value is stored but unused in this stub, unlike Unity, which caps the frame rate by
        /// it.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static string loadedLevelName { get { return Engine.loadedLevelName; } }

        public static void LoadLevel(string name) { Engine.RequestLoad(name, false, null); }
        public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true, null); }
        public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Engine.RequestLoad(name, false, op); return op; }
        /// <summary>
        /// This is always true in this stub, unlike Unity, which gives false for a level that is
        /// not in the build or cannot be loaded yet.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(string name) { return true; }

        /// <summary>
        /// This only logs the address in this stub, unlike Unity, which opens it in a browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// This only logs the function name and ignores args in this stub, unlike Unity, which
        /// calls the function in the hosting web page.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { Debug.Log("Application.ExternalCall: " + functionName); }
        /// <summary>
        /// The process does not end in this stub: Quit calls OnApplicationQuit on live scripts
        /// once, saves PlayerPrefs and logs, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit()
        {
            if (StandInEngine.QuitRequested) return;
            StandInEngine.QuitRequested = true;
            foreach (var mb in Engine.behaviours.ToArray()) if (mb.live) Engine.Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            Debug.Log("Application.Quit");
        }
    }

    public sealed class Screen
    {
        public static int width { get { return StandInEngine.ScreenWidth; } }
        public static int height { get { return StandInEngine.ScreenHeight; } }
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        /// <summary>
        /// The new size applies at once in this stub, unlike Unity, which switches resolution when
        /// the current frame finishes.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { StandInEngine.ScreenWidth = w; StandInEngine.ScreenHeight = h; fullScreen = full; }
    }

    /// <summary>
    /// Most values here are fixed in this stub, unlike Unity, which reads them from the device.
    /// </summary>
    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return StandInEngine.DeviceUniqueIdentifier; } }
        public static string deviceModel { get { return "StandIn"; } }
        public static DeviceType deviceType { get { return Application.isMobilePlatform ? DeviceType.Handheld : DeviceType.Desktop; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string processorType { get { return "StandIn CPU"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null"; } }
        public static string graphicsDeviceVendor { get { return "Null"; } }
        public static string graphicsDeviceVersion { get { return "Null"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static int maxTextureSize { get { return 4096; } }
        public static int supportedRenderTargetCount { get { return 1; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static bool supports3DTextures { get { return false; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsRenderTextures { get { return false; } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsComputeShaders { get { return false; } }
        public static bool supportsInstancing { get { return false; } }
        public static bool supportsVibration { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
    }
    public enum NPOTSupport { None, Restricted, Full }

    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static readonly object sync = new object();

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                var path = StandInEngine.PlayerPrefsPath;
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        var key = Unescape(p[1]);
                        var raw = Unescape(p[2]);
                        var ci = System.Globalization.CultureInfo.InvariantCulture;
                        if (p[0] == "i") values[key] = int.Parse(raw, ci);
                        else if (p[0] == "f") values[key] = float.Parse(raw, ci);
                        else values[key] = raw;
                    }
                return values;
            }
        }
        static string Escape(string s) { return s.Replace("%", "%25").Replace("\t", "%09").Replace("\n", "%0A").Replace("\r", "%0D"); }
        static string Unescape(string s) { return s.Replace("%0D", "\r").Replace("%0A", "\n").Replace("%09", "\t").Replace("%25", "%"); }
        internal static void Unload() { lock (sync) values = null; }

        static T Get<T>(string key, T fallback) { lock (sync) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : fallback; } }
        static void Set(string key, object value) { lock (sync) Values[key] = value; }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { lock (sync) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (sync) Values.Remove(key); }
        public static void DeleteAll() { lock (sync) Values.Clear(); }
        public static void Save()
        {
            lock (sync)
            {
                var ci = System.Globalization.CultureInfo.InvariantCulture;
                var lines = Values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Escape(p.Key) + "\t" +
                    Escape(p.Value is float ? ((float)p.Value).ToString("R", ci) : Convert.ToString(p.Value, ci)));
                var dir = Path.GetDirectoryName(Path.GetFullPath(StandInEngine.PlayerPrefsPath));
                Directory.CreateDirectory(dir);
                File.WriteAllLines(StandInEngine.PlayerPrefsPath, lines.ToArray(), new UTF8Encoding(false));
            }
        }
    }

    public sealed class Handheld
    {
        public static bool use32BitDisplayBuffer { get; set; } = true;
    }
}
