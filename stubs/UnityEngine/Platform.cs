// Stand-in for the Unity engine: the player's settings, Application, Screen, SystemInfo, PlayerPrefs and Input.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>The stand-in player's settings, read from environment variables (see the README).</summary>
    public static class Settings
    {
        public static RuntimePlatform Platform;
        public static int ScreenWidth, ScreenHeight;
        public static bool Offline;
        public static string Version, DataPath, PrefsFile, ServerUrl, ResourcesPath, DeviceId;

        static string Env(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static void Read()
        {
            Platform = Enum.Parse<RuntimePlatform>(Env("UNITY_PLATFORM", "WindowsPlayer"));
            var size = Env("UNITY_SCREEN", "1334x750").Split('x');
            ScreenWidth = int.Parse(size[0]);
            ScreenHeight = int.Parse(size[1]);
            Offline = Env("UNITY_OFFLINE", "0") == "1";
            Version = Env("UNITY_VERSION", "1.6");
            DataPath = Env("UNITY_DATA", Path.Combine(Path.GetTempPath(), "game-data"));
            PrefsFile = Env("UNITY_PREFS", Path.Combine(DataPath, "playerprefs.json"));
            ServerUrl = Env("UNITY_SERVER", "");
            ResourcesPath = Env("UNITY_RESOURCES", FindResources());
            DeviceId = Env("UNITY_DEVICE_ID", "standin-" + Environment.MachineName.ToLowerInvariant());
            var seed = Env("UNITY_SEED", "");
            if (seed != "") Random.InitState(int.Parse(seed));
            Directory.CreateDirectory(DataPath);
        }

        static string FindResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                        return Path.Combine(d.FullName, "Resources");
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, IPhonePlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static RuntimePlatform platform { get { return Settings.Platform; } }
        public static string version { get { return Settings.Version; } }
        public static string dataPath { get { return Settings.DataPath; } }
        public static NetworkReachability internetReachability
        {
            get { return Settings.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        /// <summary>
        /// Only writes the address to the engine's output and log, and nothing is opened, unlike
        /// Unity, which hands the address to the system.
        /// </summary>
        public static void OpenURL(string url) { Engine.Output?.Invoke("[open] " + url); Engine.Logs.Add("open " + url); }
        /// <summary>
        /// Only sets a flag and prints; the process keeps running, while Unity closes the player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; Engine.Output?.Invoke("[quit]"); }
    }

    public static class Screen
    {
        public static int width { get { return Settings.ScreenWidth; } }
        public static int height { get { return Settings.ScreenHeight; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Settings.DeviceId; } }
    }

    /// <summary>Kept in a JSON file (setting UNITY_PREFS).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        internal static void Load()
        {
            values = File.Exists(Settings.PrefsFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Settings.PrefsFile))
                : new Dictionary<string, object>();
        }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string fallback) { return values.TryGetValue(key, out var v) ? v.ToString() : fallback; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int fallback) { return values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : fallback; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void SetInt(string key, int value) { values[key] = value; }
        /// <summary>
        /// The file is written only here; Unity also writes preferences by itself when the
        /// application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(Settings.PrefsFile, JsonConvert.SerializeObject(values)); }
    }

    public enum KeyCode { None, Escape }
    public enum TouchPhase { Began }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Input is set by the start (a tap or a key) and holds for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseDown, mouseHeld;
        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; private set; } = new Touch[0];

        /// <summary>Presses the pointer at a screen position for the next frame.</summary>
        public static void Tap(Vector2 screen)
        {
            mousePosition = new Vector3(screen.x, screen.y, 0);
            mouseDown = mouseHeld = true;
            // A tap fills both the mouse state and touches; in Unity a mouse click leaves touches
            // empty.
            touches = new[] { new Touch { fingerId = 0, position = screen, phase = TouchPhase.Began } };
        }
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        internal static void EndFrame() { keysDown.Clear(); mouseDown = mouseHeld = false; touches = new Touch[0]; }
        internal static void Clear() { EndFrame(); mousePosition = Vector3.zero; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
    }
}
