// Plain stand-in for Unity's input, application, player prefs and log (UnityEngine); the host sets
// the input and the platform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, LeftControl, RightControl }
    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Touch(TouchPhase phase, Vector2 position) { this.phase = phase; this.position = position; }
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> buttons = new HashSet<string>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<string> keysDown = new HashSet<string>();
        public static Touch[] touches { get; private set; } = new Touch[0];

        /// <summary>
        /// An axis never set gives 0 here, whereas Unity throws for an axis name missing from its
        /// input settings.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
        /// <summary>
        /// Only -1, 0 or 1 come back, the sign of the set value, whereas Unity's raw axis from a
        /// joystick or mouse can lie anywhere between.
        /// </summary>
        public static float GetAxisRaw(string name) => Math.Sign(GetAxis(name));
        public static bool GetButton(string name) => buttons.Contains(name);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(string key) => keysDown.Contains(key.ToLowerInvariant());

        /// <summary>Host: an axis held at a value until set again ("Horizontal", "Mouse ScrollWheel"...).</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;
        /// <summary>Host: a button or key held down or released.</summary>
        public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        /// <summary>Host: a key pressed in the next frame only.</summary>
        public static void PressKey(string key) => keysDown.Add(key.ToLowerInvariant());
        /// <summary>Host: the touches of the next frame only.</summary>
        public static void SetTouches(params Touch[] t) => touches = t;

        internal static void EndFrame() { keysDown.Clear(); touches = new Touch[0]; }
        internal static void Clear() { axes.Clear(); buttons.Clear(); keys.Clear(); EndFrame(); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed width, unlike Unity, which reports the current screen or window.
        /// </summary>
        public static int width { get; } = 750;
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, OSXEditor, OSXPlayer, IPhonePlayer, Android, WebGLPlayer }

    public static class Application
    {
        /// <summary>Set by the host.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        /// <summary>Records the scene asked for in Host.requestedScene.</summary>
        public static void LoadLevel(string name)
        {
            Debug.Log("LoadLevel " + name);
            Host.requestedScene = name;
        }
        /// <summary>Hands the address to the host (Host.openURL).</summary>
        public static void OpenURL(string url) => Host.openURL?.Invoke(url);
    }

    /// <summary>Key-value store kept in a file (PlayerPrefs.path), so records survive a restart.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file = Path.Combine(Path.GetTempPath(), "unity-standin-playerprefs.txt");

        /// <summary>Host: the file the values are kept in.</summary>
        public static string path { get => file; set { file = value; values = null; } }

        static Dictionary<string, string> Values()
        {
            if (values != null) return values;
            values = new Dictionary<string, string>();
            if (File.Exists(file))
                foreach (var line in File.ReadAllLines(file))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                }
            return values;
        }
        /// <summary>
        /// Each change is written to the file at once, while Unity keeps changes in memory until
        /// Save or quitting.
        /// </summary>
        static void Set(string key, string value) { Values()[key] = value; Save(); }

        public static bool HasKey(string key) => Values().ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values().TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static void SetString(string key, string value) => Set(key, value);
        public static void DeleteKey(string key) { Values().Remove(key); Save(); }
        public static void DeleteAll() { Values().Clear(); Save(); }
        public static void Save() =>
            File.WriteAllLines(file, Values().Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// Empty body, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
