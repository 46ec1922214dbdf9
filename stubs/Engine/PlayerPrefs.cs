// Stand-in for UnityEngine.PlayerPrefs: kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> prefs;
        private static string loadedPath;

        public static bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return Load().TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : 0;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static string GetString(string key)
        {
            return Load().TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Load()[key] = value;
            // Every change is written to disk at once, whereas Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            Save();
        }

        public static void DeleteKey(string key)
        {
            Load().Remove(key);
            Save();
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Load()
        {
            if (prefs == null || loadedPath != FilePath)
            {
                loadedPath = FilePath;
                prefs = File.Exists(loadedPath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedPath))
                    : new Dictionary<string, string>();
            }
            return prefs;
        }

        private static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }
}
