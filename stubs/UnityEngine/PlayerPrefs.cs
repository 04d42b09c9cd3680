// Stand-in for the Unity engine's PlayerPrefs: kept in one JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_file;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.PersistentDir(), "PlayerPrefs.json");
				if (s_values != null && file == s_file) return s_values;
				s_file = file;
				s_values = new Dictionary<string, object>();
				if (!File.Exists(file)) return s_values;
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(file)))
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					{
						JsonElement v = p.Value;
						if (v.TryGetProperty("int", out JsonElement i)) s_values[p.Name] = i.GetInt32();
						else if (v.TryGetProperty("float", out JsonElement f)) s_values[p.Name] = f.GetSingle();
						else if (v.TryGetProperty("string", out JsonElement s)) s_values[p.Name] = s.GetString();
					}
				}
				return s_values;
			}
		}

		internal static void Forget()
		{
			s_values = null;
			s_file = null;
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Each Set here writes the whole file at once, whereas Unity keeps changes in memory
			// until Save is called or the application quits.
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void Save()
		{
			Dictionary<string, object> values = Values;
			Dictionary<string, Dictionary<string, object>> file = new Dictionary<string, Dictionary<string, object>>();
			foreach (KeyValuePair<string, object> pair in values)
			{
				string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				file[pair.Key] = new Dictionary<string, object> { { kind, pair.Value } };
			}
			Directory.CreateDirectory(Path.GetDirectoryName(s_file));
			string tmp = s_file + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(file));
			File.Move(tmp, s_file, true);
		}
	}
}
