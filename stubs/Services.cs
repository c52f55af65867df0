// Stand-in for the Unity engine's static services (time, log, resources, prefs, input, screen).
// It is not the engine: the host fills Resources and Input, and PlayerPrefs is a file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        private class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        private static readonly Logger logger = new Logger();

        public static ILogger unityLogger { get { return logger; } }

        public static void Log(object message)
        {
            if (logger.logEnabled)
            {
                Console.Error.WriteLine("[log] " + message);
            }
        }

        public static void LogError(object message)
        {
            if (logger.logEnabled)
            {
                Console.Error.WriteLine("[error] " + message);
            }
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return registry.TryGetValue(path, out Object found) ? found : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object found = Load(path);
            if (found is T t)
            {
                return t;
            }
            if (found is GameObject go)
            {
                return go.GetComponent<T>();
            }
            return null;
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }

    public class Application
    {
        private static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");

        /// <summary>
        /// Always reports LinuxPlayer in this stub, whatever the machine, while Unity reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>
        /// Resolves to a save folder under the working directory and creates it on every read,
        /// while Unity picks a per-platform folder and offers no setter. Setting it here clears the
        /// cached prefs, so they reload from the new folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            internal set
            {
                dataPath = Path.GetFullPath(value);
                PlayerPrefs.values = null;
            }
        }

        /// <summary>Nothing is opened: the address is handed to the host's screen.</summary>
        public static void OpenURL(string url)
        {
            Notes.Add("open " + url);
        }
    }

    /// <summary>What the stand-ins would show outside the game's own screen (browser, store, ads).</summary>
    internal static class Notes
    {
        internal static readonly List<string> lines = new List<string>();

        internal static void Add(string line)
        {
            lines.Add(line);
        }
    }

    public class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        /// <summary>
        /// Each change rewrites the whole JSON file at once, unlike Unity, which writes prefs to
        /// disk on Save or on quit.
        /// </summary>
        private static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : 0;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string v) ? v : "";
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }
    }

    public class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum TouchPhase
    {
        Ended = 3
    }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
        public Vector2 position { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        F1 = 282,
        F4 = 285
    }

    /// <summary>The host sets what happens this frame; it is cleared when the frame ends.</summary>
    public class Input
    {
        private static Touch[] frameTouches = new Touch[0];
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool mouseUp;

        public static Touch[] touches { get { return frameTouches; } }
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        internal static void Tap(Vector2 point)
        {
            frameTouches = new[] { new Touch { phase = TouchPhase.Ended, position = point } };
            mousePosition = point;
            mouseUp = true;
        }

        internal static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void Clear()
        {
            frameTouches = new Touch[0];
            keysDown.Clear();
            mouseUp = false;
        }
    }
}
