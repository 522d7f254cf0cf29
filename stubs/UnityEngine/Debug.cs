// Stand-in for the Unity engine: Debug (console log), Random, Screen and Application.
using System;
using System.IO;

namespace UnityEngine {
    public static class Debug {
        public static TextWriter Out = Console.Out;

        public static void Log(object message) { Out.WriteLine(message ?? "Null"); }
        public static void LogError(object message) { Out.WriteLine("Error: " + (message ?? "Null")); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Random {
        static readonly System.Random rng = new System.Random();

        // Unity: max excluded for ints (min when min == max), included for floats.
        public static int Range(int min, int max) { return min < max ? rng.Next(min, max) : min; }
        public static float Range(float min, float max) { return min + (float)(rng.Next() / (double)(int.MaxValue - 1)) * (max - min); }
    }

    public static class Screen {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Application {
        // Read on every access so tests can point GAME_DATA_PATH at a temporary folder.
        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "GameData");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
