// Stands in for PreviewLabs.PlayerPrefs, the file-backed replacement of Unity's PlayerPrefs the game saves to.
// A key/value store of strings, ints and floats kept in one text file in Application.persistentDataPath
// (GetFilename gives its path). It loads the file on first use (and again if persistentDataPath has changed),
// and writes the whole file on every Set and on DeleteAll. A value read with a getter of another type gives the
// default. It has no encryption, no explicit Flush and none of the other PreviewLabs members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace PreviewLabs
{
    public static class PlayerPrefs
    {
        private const string cFileName = "PlayerPrefs.txt";

        private static readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
        private static string mLoadedFrom;

        public static string GetFilename()
        {
            return Path.Combine(Application.persistentDataPath, cFileName);
        }

        public static bool HasKey(string key)
        {
            Load();
            return mValues.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Load();
            mValues.Clear();
            Save();
        }

        public static string GetString(string key, string defaultValue)
        {
            Load();
            object value;
            return mValues.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            Load();
            object value;
            return mValues.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            Load();
            object value;
            return mValues.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        private static void Set(string key, object value)
        {
            Load();
            mValues[key] = value;
            Save();
        }

        // One entry a line: type letter (s, i, f), key and value, tab-separated, with \ \t \n \r escaped.
        private static void Load()
        {
            string path = GetFilename();
            if (path == mLoadedFrom)
            {
                return;
            }
            mLoadedFrom = path;
            mValues.Clear();
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string text = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "s":
                        mValues[key] = text;
                        break;
                    case "i":
                        mValues[key] = int.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case "f":
                        mValues[key] = float.Parse(text, CultureInfo.InvariantCulture);
                        break;
                }
            }
        }

        private static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in mValues)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string text = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(mLoadedFrom));
            File.WriteAllText(mLoadedFrom, sb.ToString(), Encoding.UTF8);
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    i++;
                    c = text[i] == 't' ? '\t' : text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i];
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
