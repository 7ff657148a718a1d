// Stand-in for Unity's PlayerPrefs (engine not available here): int and string keys kept in the text file
// PlayerPrefs.txt under Application.persistentDataPath, read when first needed and written on every set.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		static string FilePath
		{
			get { return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		// Each line is "i key value" or "s key value", key and value escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedFrom != path)
				{
					s_Values = new Dictionary<string, object>();
					s_LoadedFrom = path;
					if (path != null && File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path))
						{
							string[] parts = line.Split(' ');
							if (parts.Length == 3)
							{
								string value = Uri.UnescapeDataString(parts[2]);
								s_Values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? (object)int.Parse(value) : value;
							}
						}
					}
				}
				return s_Values;
			}
		}

		public static int GetInt(string key)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is int ? (int)value : 0;
		}

		public static string GetString(string key)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is string ? (string)value : "";
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		static void Save()
		{
			string path = FilePath;
			if (path == null)
			{
				return;
			}
			var lines = new List<string>();
			foreach (var pair in Values)
			{
				lines.Add((pair.Value is int ? "i " : "s ") + Uri.EscapeDataString(pair.Key) + " " + Uri.EscapeDataString(pair.Value.ToString()));
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
		}
	}
}
