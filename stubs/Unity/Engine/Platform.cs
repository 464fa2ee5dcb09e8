// Stand-in for Unity's player services: Time, Application, Screen, SystemInfo, PlayerPrefs, Debug, attributes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using UnityStandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Time
    {
        private static readonly Stopwatch _clock = new Stopwatch();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// In this stub, which has no time scale, this always equals deltaTime. In Unity it differs
        /// from deltaTime whenever Time.timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;

        internal static void Reset()
        {
            _clock.Restart();
            time = deltaTime = 0;
            frameCount = 0;
        }

        internal static void Advance()
        {
            var now = realtimeSinceStartup;
            deltaTime = now - time;
            time = now;
            frameCount++;
        }
    }

    public static class Application
    {
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Engine.DataFolder, "persistent")).FullName;
        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(Engine.DataFolder, "cache")).FullName;
        public static RuntimePlatform platform => Engine.Platform;
        public static string version => Engine.AppVersion;
        public static string identifier => Engine.AppIdentifier;
        /// <summary>
        /// This stub only logs the address; Unity asks the system to open it.
        /// </summary>
        public static void OpenURL(string url) => Engine.Log.WriteLine("OpenURL: " + url);

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        private static int _pendingWidth, _pendingHeight;
        private static FullScreenMode _pendingMode;
        private static bool _pending;

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }
        public static ScreenOrientation orientation { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static int sleepTimeout { get; set; }

        /// <summary>
        /// This stub returns a fixed list of three whatever the display is. Unity reports the modes
        /// the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1920, height = 1080 }
        };

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static void SetResolution(int w, int h, bool fullscreen) => SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            _pendingWidth = w;
            _pendingHeight = h;
            _pendingMode = mode;
            _pending = true;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreenMode = FullScreenMode.FullScreenWindow;
            orientation = ScreenOrientation.LandscapeLeft;
            sleepTimeout = SleepTimeout.SystemSetting;
            _pending = false;
        }

        internal static void Apply()
        {
            if (!_pending) return;
            _pending = false;
            var changed = width != _pendingWidth || height != _pendingHeight;
            width = _pendingWidth;
            height = _pendingHeight;
            fullScreenMode = _pendingMode;
            if (changed) Engine.Broadcast("OnRectTransformDimensionsChange");
        }
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType => Engine.DeviceType;
        /// <summary>
        /// This is a fixed string here; Unity reports the model of the device it runs on.
        /// </summary>
        public static string deviceModel => "Stand-in device";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values = new Dictionary<string, object>();

        private static string FilePath => Path.Combine(Engine.DataFolder, "PlayerPrefs.json");

        internal static void Load()
        {
            _values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                _values[pair.Key] = pair.Value switch { long l => (int)l, double d => (float)d, _ => pair.Value };
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(_values));
        }

        /// <summary>
        /// Each set writes the whole file at once in this stub. Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            _values[key] = value;
            Save();
        }

        private static T Get<T>(string key, T defaultValue) => _values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
    }

    public class Debug
    {
        public static void Log(object message) => Engine.Log.WriteLine(message?.ToString() ?? "Null");
        /// <summary>
        /// This is logged like an ordinary message here. Unity records it with the error log type.
        /// </summary>
        public static void LogError(object message) => Log(message);

        public static void LogException(Exception e)
        {
            var at = e.StackTrace?.Split('\n')[0].Trim();
            Log(e.GetType().FullName + ": " + e.Message + (at == null ? "" : " (" + at + ")"));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type Type;
        public RequireComponent(Type type) => Type = type;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { }
}
