// Stand-in for Unity's application state: Application, Debug, Screen, Display, Cursor and PlayerPrefs.
// The host sets what a player's machine would; saves and PlayerPrefs live under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isPlaying => true;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The folder from the environment variable GAME_DATA_DIR, else ~/.local/share/game.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void OpenURL(string url)
        {
            // Only logs; Unity's OpenURL hands the URL to the system's default handler.
            Debug.Log("OpenURL " + url);
        }

        public static bool isQuitting { get; private set; }

        public static void Quit()
        {
            // Only sets the flag; Unity's Quit closes the player.
            isQuitting = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    /// <summary>Prints to standard error; a message repeated frame after frame is printed once, as the console's Collapse.</summary>
    public static class Debug
    {
        private static string _last;
        private static int _repeats;

        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            string line = (type == LogType.Log ? "" : "[" + type + "] ") + text;
            if (line == _last)
            {
                _repeats++;
            }
            else
            {
                if (_repeats > 0)
                {
                    Console.Error.WriteLine("(repeated " + _repeats + " more times)");
                }
                _last = line;
                _repeats = 0;
                Console.Error.WriteLine(line);
            }
            // The stack trace passed on is the current one for every type; for LogException Unity
            // passes the exception's own trace.
            Application.RaiseLog(text, Environment.StackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        }

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            // Takes effect at once; Unity applies a resolution change when the current frame ends.
            width = w;
            height = h;
            fullScreenMode = mode;
        }
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };

        public int systemWidth => 1920;

        public int systemHeight => 1080;

        public int renderingWidth => Screen.width;

        public void Activate()
        {
        }
    }

    public enum CursorMode
    {
        Auto = 0
    }

    public static class Cursor
    {
        public static Texture2D current { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            current = texture;
        }
    }

    /// <summary>PlayerPrefs, kept as JSON in persistentDataPath/PlayerPrefs.json and written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        /// <summary>Forgets what was read, so the next call reads the file again (as after a restart).</summary>
        public static void Reload()
        {
            _values = null;
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity holds changes in memory until Save or quit.
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out object v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out object v) && (v is double || v is float) ? Convert.ToSingle(v) : defaultValue;
    }
}
