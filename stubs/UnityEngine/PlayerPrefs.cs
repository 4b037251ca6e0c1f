// Stand-in for UnityEngine.PlayerPrefs (engine, not rebuilt): key/values kept in memory and in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
namespace UnityEngine
{
    public class PlayerPrefsException : System.Exception { public PlayerPrefsException(string m) : base(m) { } }
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, object> Data
        {
            get
            {
                if (_data != null) return _data;
                _data = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                            _data[kv.Key] = kv.Value is long l ? (int)l : kv.Value is double d ? (float)d : kv.Value;
                }
                catch (System.Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
                return _data;
            }
        }
        internal static void Reset() => _data = null;
        /// <summary>
        /// Each Set rewrites the whole JSON file at once. Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        static void Set(string key, object v) { Data[key] = v; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            try { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data)); }
            catch (System.Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
        }
    }
}
