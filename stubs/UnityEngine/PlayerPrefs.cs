// Part of a plain stand-in for the Unity engine: PlayerPrefs, kept in memory and in a plain text file whose
// path the host sets (EngineHost.PrefsPath), one `type key=value` line per key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal static string path;

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value ?? "";
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();

        /// <summary>Writes every key to the host's file (nothing without a path).</summary>
        public static void Save()
        {
            if (path == null) return;
            File.WriteAllLines(path, values.Select(p => p.Value switch
            {
                int i => "int " + Escape(p.Key) + "=" + i.ToString(CultureInfo.InvariantCulture),
                float f => "float " + Escape(p.Key) + "=" + f.ToString("R", CultureInfo.InvariantCulture),
                _ => "string " + Escape(p.Key) + "=" + Escape((string)p.Value),
            }));
        }

        /// <summary>Forgets what is in memory and reads the file at newPath (none or missing: empty).</summary>
        internal static void Load(string newPath)
        {
            path = newPath;
            values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int space = line.IndexOf(' '), eq = line.IndexOf('=');
                if (space < 0 || eq < space) continue;
                string type = line.Substring(0, space), key = Unescape(line.Substring(space + 1, eq - space - 1));
                string text = line.Substring(eq + 1);
                if (type == "int") values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                else if (type == "float") values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                else values[key] = Unescape(text);
            }
        }

        // Backslash, line breaks and '=' are written as \\, \n, \r and \e, so each entry stays on one line.
        static string Escape(string s) =>
            s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'e' ? '=' : c);
            }
            return sb.ToString();
        }
    }
}
