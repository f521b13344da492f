// Stand-in for the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath (read on first use,
// written on each change).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // key -> [kind ("int" or "string"), value]
        static Dictionary<string, string[]> prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Forget() { prefs = null; }

        static Dictionary<string, string[]> Prefs
        {
            get
            {
                if (prefs == null)
                    prefs = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string[]>()
                        : new Dictionary<string, string[]>();
                return prefs;
            }
        }

        static string Get(string key, string kind)
        {
            return Prefs.TryGetValue(key, out var v) && v[0] == kind ? v[1] : null;
        }

        static void Set(string key, string kind, string value)
        {
            Prefs[key] = new[] { kind, value };
            // Each set goes to disk at once; Unity holds changes in memory until Save() or quit.
            Save();
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, "int") is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, "string") ?? defaultValue;

        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "string", value ?? "");

        public static bool HasKey(string key)
        {
            return Prefs.ContainsKey(key);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(Prefs));
            File.Move(tmp, FilePath, true);
        }
    }
}
