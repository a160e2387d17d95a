// Stand-in for UnityEngine.PlayerPrefs: keys and values kept in a file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Load()
        {
            var prefs = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                        prefs[line.Substring(0, i)] = line.Substring(i + 1);
                }
            return prefs;
        }

        /// <summary>
        /// Every set reads the whole file and writes it back at once. Unity instead keeps changes
        /// in memory until PlayerPrefs.Save or quitting.
        /// </summary>
        static void Set(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static bool HasKey(string key) => Load().ContainsKey(key);

        public static void SetInt(string key, int value) => Set(key, value.ToString());

        public static int GetInt(string key, int defaultValue) => Load().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;

        public static void SetString(string key, string value) => Set(key, value);

        public static string GetString(string key, string defaultValue) => Load().TryGetValue(key, out string v) ? v : defaultValue;
    }
}
