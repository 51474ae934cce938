// Stand-in for Unity's Time, Debug, Application and PlayerPrefs. Time advances by a fixed step per frame
// that the host runs; PlayerPrefs persist as JSON under Application.persistentDataPath, which the
// environment variable UNITY_PERSISTENT_DATA_PATH can point anywhere.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get => scale; set => scale = Math.Max(0, value); }

        internal static void Reset()
        {
            scale = 1;
            deltaTime = 0;
            time = 0;
            realtimeSinceStartup = 0;
            frameCount = 0;
        }

        internal static void BeginFrame()
        {
            frameCount++;
            deltaTime = Engine.FrameTime * scale;
            time += deltaTime;
            realtimeSinceStartup += Engine.FrameTime;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, Android, IPhonePlayer }

    public static class Application
    {
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string p && p.Length > 0
                ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FishPond");
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>The URLs the game asked the device to open.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("[app] open " + url);
        }

        public static void Quit() => Engine.Quit();
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (loadedFrom != FilePath) Reload();
                return values;
            }
        }

        internal static void Reload()
        {
            loadedFrom = FilePath;
            values = File.Exists(loadedFrom)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                : new Dictionary<string, JsonElement>();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        static void Set(string key, object value) => Values[key] = JsonSerializer.SerializeToElement(value);

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();
    }
}
