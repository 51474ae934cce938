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
        static double now;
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
            now = 0;
            realtimeSinceStartup = 0;
            frameCount = 0;
        }

        internal static void BeginFrame()
        {
            frameCount++;
            deltaTime = Engine.FrameTime * scale;
            time = (float)(now += deltaTime);
            // Unlike Unity, whose realtimeSinceStartup follows the wall clock, this stub adds one
            // fixed, unscaled frame time per frame.
            realtimeSinceStartup += Engine.FrameTime;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, Android, IPhonePlayer }

    public static class Application
    {
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string p && p.Length > 0
                ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FishPond");
        /// <summary>
        /// Always Android here; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>The URLs the game asked the device to open.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// Only records and prints the URL; Unity asks the device to open it.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("[app] open " + url);
        }

        public static void Quit() => Engine.Quit();
    }

    // Each key holds an int, a float or a string; a Get of another type than the key holds gives the
    // default, as in Unity.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store = new Store();
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Values
        {
            get
            {
                // A changed persistentDataPath reloads from the new folder's file and drops values
                // set but not saved; Unity's store does not follow that path.
                if (loadedFrom != FilePath) Reload();
                return store;
            }
        }

        internal static void Reload()
        {
            loadedFrom = FilePath;
            store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom)) : new Store();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        static void Remove(string key)
        {
            Values.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
        }

        public static void SetInt(string key, int value) { Remove(key); store.ints[key] = value; }
        public static void SetFloat(string key, float value) { Remove(key); store.floats[key] = value; }
        public static void SetString(string key, string value) { Remove(key); store.strings[key] = value; }

        public static int GetInt(string key, int defaultValue = 0) => Values.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.strings.TryGetValue(key, out string v) ? v : defaultValue;
    }
}
