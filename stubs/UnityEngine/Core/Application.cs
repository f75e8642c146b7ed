// Stand-in for UnityEngine.Application and PlayerPrefs (Unity engine): paths set by the host; PlayerPrefs kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Here dataPath is the folder that holds Assets, since asset paths below it start with
        /// Assets/. In the Unity editor it is the Assets folder itself.
        /// </summary>
        public static string dataPath { get; internal set; } = Directory.GetCurrentDirectory();
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static string streamingAssetsPath { get { return dataPath + "/Assets/StreamingAssets"; } }
        public static string lastOpenedURL { get; private set; }
        /// <summary>
        /// This only records and prints the URL, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { lastOpenedURL = url; Console.WriteLine("[OpenURL] " + url); }
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            s_Values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            var raw = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
            foreach (var kv in raw)
                s_Values[kv.Key] = kv.Value is long ? (object)(int)(long)kv.Value : kv.Value is double ? (object)(float)(double)kv.Value : kv.Value;
        }
        /// <summary>
        /// Values reach the file only through Save, while Unity also writes its preferences to disk
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
        }
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }
        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { object v; return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return s_Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
    }
}
