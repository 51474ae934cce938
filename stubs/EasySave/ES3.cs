// Stand-in for Easy Save (ES3): values kept by key in one JSON file under
// Application.persistentDataPath, written on every Save and read back after a restart.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES3
{
    static Dictionary<string, JsonElement> values;
    static string loadedFrom;

    static ES3() => Engine.Resetting += () => loadedFrom = null;

    /// <summary>
    /// Easy Save writes SaveFile.es3 by default; this stub writes ES3.json, so neither reads what
    /// the other saved.
    /// </summary>
    static string FilePath => Path.Combine(Application.persistentDataPath, "ES3.json");

    static Dictionary<string, JsonElement> Values
    {
        get
        {
            if (loadedFrom != FilePath)
            {
                loadedFrom = FilePath;
                values = File.Exists(loadedFrom)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                    : new Dictionary<string, JsonElement>();
            }
            return values;
        }
    }

    public static void Save<T>(string key, T value)
    {
        Values[key] = JsonSerializer.SerializeToElement(value);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
    }

    public static T Load<T>(string key, T defaultValue) =>
        Values.TryGetValue(key, out JsonElement v) ? v.Deserialize<T>() : defaultValue;
}
