// Stand-in for the Unity engine's PlayerPrefs (UnityEngine), for running the game's scripts without Unity.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // Kept in the plain text file EngineHost.PlayerPrefsPath, one key per line ("i" or "s",
    // key and value, tab-separated, escaped); every change is written through. A key read as
    // another type than it was set with gives the default, as in Unity.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    Read();
                return values;
            }
        }

        internal static void Reload() { values = null; }

        static void Read()
        {
            values = new Dictionary<string, object>();
            string path = EngineHost.PlayerPrefsPath;
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                string key = Unescape(parts[1]), text = Unescape(parts[2]);
                if (parts[0] == "i")
                    values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                else
                    values[key] = text;
            }
        }

        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string value = string.Format(CultureInfo.InvariantCulture, "{0}", pair.Value);
                text.Append(pair.Value is int ? "i" : "s").Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(EngineHost.PlayerPrefsPath, text.ToString());
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                result.Append(c);
            }
            return result.ToString();
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Writes the whole file on every change. Unity keeps changes in memory until Save is
            // called or the application quits.
            Save();
        }

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
