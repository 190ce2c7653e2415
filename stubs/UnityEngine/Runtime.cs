// Stand-in for the game engine (UnityEngine): time, input, screen, player prefs, resources, scenes and the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Advanced by the loop only, a fixed step a frame, so a run is the same every time.
    /// </summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }

        internal static void Advance(float dt)
        {
            time += dt;
        }

        internal static void Reset()
        {
            time = 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 × 1920 here, where Unity reports the size of the real screen or window.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Menu = 319
    }

    /// <summary>
    /// The touches and key presses the host fed for this frame.
    /// </summary>
    public static class Input
    {
        internal static readonly List<Touch> _Pending = new List<Touch>();
        internal static readonly List<KeyCode> _PendingKeys = new List<KeyCode>();
        private static Touch[] _Touches = new Touch[0];
        private static KeyCode[] _Keys = new KeyCode[0];

        public static Touch[] touches
        {
            get { return (Touch[])_Touches.Clone(); }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Array.IndexOf(_Keys, key) >= 0;
        }

        internal static void BeginFrame()
        {
            _Touches = _Pending.ToArray();
            _Keys = _PendingKeys.ToArray();
            _Pending.Clear();
            _PendingKeys.Clear();
        }

        internal static void Clear()
        {
            _Pending.Clear();
            _PendingKeys.Clear();
            BeginFrame();
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // Only sets Engine.Quitting and returns, where Unity's Quit ends the running player.
            Engine.Quitting = true;
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable for this machine: a hash of its machine id, or of its name where it has none.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("warning: " + message);
        }

        public static void LogError(object message)
        {
            Engine.Errors.Add(message.ToString());
            Console.Error.WriteLine("error: " + message);
        }
    }

    /// <summary>
    /// Kept in a file whose path the PLAYERPREFS_PATH environment variable names (default playerprefs.txt in
    /// the working directory); read on first use, written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _Values;

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt"; }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_Values == null)
                {
                    _Values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                _Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return _Values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v;
            int i;
            // Ints are kept as text, so GetInt also reads a number that was stored by SetString,
            // where Unity keeps the two types apart and gives the default.
            return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        /// <summary>
        /// Only Save writes the file here, where Unity also writes player prefs when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var pair in Values)
            {
                sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        internal static void Reload()
        {
            _Values = null;
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Prefabs the host registered, and the text files under src/Resources (copied beside the program).
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> _Assets = new Dictionary<string, Object>();
        internal static GameObject _PrefabRoot;

        internal static GameObject PrefabRoot
        {
            get
            {
                if (_PrefabRoot == null)
                {
                    _PrefabRoot = new GameObject("Resources");
                    _PrefabRoot.SetActive(false);
                    _PrefabRoot._Keep = true;
                }
                return _PrefabRoot;
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (_Assets.TryGetValue(path, out asset))
            {
                return asset as T;
            }
            if (typeof(T) == typeof(TextAsset))
            {
                var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                var file = Directory.Exists(dir) ? Array.Find(Directory.GetFiles(dir), f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
                if (file != null)
                {
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing and returns nothing here, where Unity frees assets that nothing references
        /// and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }
    }
}
