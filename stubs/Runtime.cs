// Stand-in for the engine (UnityEngine): not the real engine; only what this game's code calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Advanced by Engine.Frame.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        internal static void Reset() { deltaTime = 0; time = 0; frameCount = 0; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>Answers what the host queued, during the next Engine.Frame only.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> queuedUp = new HashSet<KeyCode>(), queuedDown = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly HashSet<int> queuedMouseUp = new HashSet<int>(), mouseUp = new HashSet<int>();

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonUp(int button) => mouseUp.Contains(button);

        public static void QueueKeyUp(KeyCode key) => queuedUp.Add(key);
        public static void QueueKeyDown(KeyCode key) => queuedDown.Add(key);
        public static void QueueMouseUp(int button) => queuedMouseUp.Add(button);

        internal static void BeginFrame()
        {
            Move(queuedUp, up); Move(queuedDown, down); Move(queuedMouseUp, mouseUp);
        }
        static void Move<T>(HashSet<T> from, HashSet<T> to) { to.Clear(); to.UnionWith(from); from.Clear(); }
        /// <summary>Ends the frame's events; with queued too, also drops what was queued.</summary>
        internal static void Clear(bool queued = false)
        {
            up.Clear(); down.Clear(); mouseUp.Clear();
            if (queued) { queuedUp.Clear(); queuedDown.Clear(); queuedMouseUp.Clear(); }
        }
    }

    /// <summary>Ints kept in prefs.txt (key=value lines) under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

        static Dictionary<string, int> Data
        {
            get
            {
                string file = FilePath;
                if (file != loadedFrom)
                {
                    ints.Clear();
                    loadedFrom = file;
                    if (File.Exists(file))
                        foreach (var line in File.ReadAllLines(file))
                        {
                            int eq = line.LastIndexOf('=');
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) ints[line.Substring(0, eq)] = v;
                        }
                }
                return ints;
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out int v) ? v : defaultValue;
        /// <summary>
        /// Writes the file at once, unlike Unity, which keeps the value in memory until Save is
        /// called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = value; Save(); }
        public static void Save()
        {
            var data = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            var lines = new List<string>();
            foreach (var kv in data) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(loadedFrom, lines);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The GAME_DATA_PATH environment variable, or "save" under the current folder; made if missing,
        /// as the engine does.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(p);
                return p.Length > 1 ? p.TrimEnd('/', '\\') : p;
            }
        }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        /// <summary>
        /// Only logs the address; unlike Unity, nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Engine.Say("open " + url);
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; private set; } = true;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        internal static void Reset() => SetResolution(1080, 1920, true);
    }

    public enum ShadowQuality { Disable, HardOnly, All }

    public static class QualitySettings
    {
        static int level;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static int antiAliasing { get; set; }
        public static int GetQualityLevel() => level;
        /// <summary>
        /// Only stores the index; unlike Unity, the level's settings such as shadows and
        /// antiAliasing are left as they are, and applyExpensiveChanges is ignored.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
        internal static void Reset() { level = 0; shadows = ShadowQuality.All; antiAliasing = 0; }
    }

    public sealed class Shader : Object
    {
        public static bool WarmedUp { get; private set; }
        public static void WarmupAllShaders() => WarmedUp = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Say("log " + message);
    }
}
