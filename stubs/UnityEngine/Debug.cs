// Stand-in for the Unity engine: Debug (console log), Random (seedable), Screen and Application.
using System;
using System.IO;

namespace UnityEngine {
    public static class Debug {
        public static TextWriter Out = Console.Out;

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Out.WriteLine(Text(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Out.WriteLine("Warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Out.WriteLine("Error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { LogError(exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
    }

    public static class Random {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // Unity: max excluded for ints (min when min == max), included for floats.
        public static int Range(int min, int max) {
            if (min == max) return min;
            return min < max ? rng.Next(min, max) : max + 1 + rng.Next(min - max);
        }

        public static float Range(float min, float max) { return min + value * (max - min); }

        public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }
    }

    public static class Screen {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Application {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }

        // Read on every access so tests can point GAME_DATA_PATH at a temporary folder.
        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "GameData");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
