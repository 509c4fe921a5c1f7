// Plain stand-in for the engine's UnityEngine.PlayerPrefs.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Kept in a JSON file "playerprefs.json" in the persistent data folder, read on first use and
    /// written by Save().
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";

        private static Dictionary<string, object> s_Values;
        private static string s_LoadedFrom;

        private static Dictionary<string, object> Values
        {
            get
            {
                string folder = EngineHost.PersistentDataFolder;
                // A change of PersistentDataFolder discards the values held so far, including
                // unsaved ones, and reads the file in the new folder. Unity keeps a single store.
                if (s_Values == null || s_LoadedFrom != folder)
                {
                    Load(folder);
                }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            // Within this class only Save writes the file, whereas Unity also writes preferences
            // to disk when the application quits.
            Dictionary<string, object> values = Values;
            JsonObject ints = new JsonObject();
            JsonObject strings = new JsonObject();
            foreach (KeyValuePair<string, object> pair in values)
            {
                if (pair.Value is int i)
                {
                    ints[pair.Key] = i;
                }
                else
                {
                    strings[pair.Key] = (string)pair.Value;
                }
            }
            JsonObject root = new JsonObject();
            root["int"] = ints;
            root["string"] = strings;
            Directory.CreateDirectory(s_LoadedFrom);
            File.WriteAllText(Path.Combine(s_LoadedFrom, FileName),
                root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>Drops unsaved values; the next access reads the file again.</summary>
        internal static void ResetState()
        {
            s_Values = null;
            s_LoadedFrom = null;
        }

        private static void Load(string folder)
        {
            s_Values = new Dictionary<string, object>();
            s_LoadedFrom = folder;
            string path = Path.Combine(folder, FileName);
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                JsonObject root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
                if (root == null)
                {
                    return;
                }
                if (root["int"] is JsonObject ints)
                {
                    foreach (KeyValuePair<string, JsonNode> pair in ints)
                    {
                        s_Values[pair.Key] = pair.Value.GetValue<int>();
                    }
                }
                if (root["string"] is JsonObject strings)
                {
                    foreach (KeyValuePair<string, JsonNode> pair in strings)
                    {
                        s_Values[pair.Key] = pair.Value == null ? string.Empty : pair.Value.GetValue<string>();
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }
    }
}
