// Stand-in for Unity's services (Time, Input, KeyCode, Screen, Application, PlayerPrefs, Debug, SceneManager, Camera), written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame in this stub lasts exactly 1/60 s and time moves only through Advance. In
        /// Unity, deltaTime is measured from the real frame.
        /// </summary>
        const float Frame = 1f / 60f;
        static double t;
        public static float timeScale = 1;
        public static float deltaTime => Frame * timeScale;
        public static float unscaledDeltaTime => Frame;
        public static float time => (float)t;
        internal static void Advance() { t += (double)Frame * timeScale; }
    }

    public enum KeyCode { A, D, W, S, K, Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static bool held, pendDown, pendUp, down, up;
        public static Vector3 mousePosition;

        internal static void Latch()
        {
            keys.Clear(); keys.UnionWith(pendingKeys); pendingKeys.Clear();
            down = pendDown; up = pendUp; pendDown = pendUp = false;
        }
        internal static void SetMouse(Vector3 pos, bool press)
        {
            mousePosition = pos;
            if (press == held) return;
            held = press;
            if (press) pendDown = true; else pendUp = true;
        }

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && (held || down);
    }

    /// <summary>
    /// The screen size is fixed at 720 by 1280 in this stub, while Unity reports the real window or
    /// display size.
    /// </summary>
    public static class Screen { public static int width => 720; public static int height => 1280; }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        static string dataPath;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                if (dataPath != null) return dataPath;
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                dataPath = string.IsNullOrEmpty(p) ? Path.Combine(Path.GetTempPath(), "runner-game-data") : p;
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
        }
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, string> s { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");
        static Store Data => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string def) => Data.s.TryGetValue(key, out var v) ? v : def;
        /// <summary>
        /// Each SetString writes the prefs file at once in this stub, while Unity keeps changes in
        /// memory until Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Data.s[key] = value; Save(); }
        public static void Save()
        {
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(Data));
            File.Move(tmp, FilePath, true);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        static string Text(object m) => m == null ? "Null" : m.ToString();
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main
        {
            get
            {
                var go = GameObject.FindWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float f = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float z = Math.Abs(v.z) < 1e-5f ? 1e-5f : v.z;
            return new Vector3(Screen.width / 2f + v.x * f / z, Screen.height / 2f + v.y * f / z, v.z);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}
