// Stand-in for UnityEngine.PlayerPrefs (Unity engine), written for this project's callers: kept in a JSON file under EngineHost.PlayerPrefsFolder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.json";
		static Dictionary<string, object> s_Values;
		static string s_File;

		static string FilePath { get { return Path.Combine(EngineHost.PlayerPrefsFolder ?? AppContext.BaseDirectory, FileName); } }

		// Read from the file on first use (and again when the folder changes).
		static Dictionary<string, object> Values
		{
			get
			{
				string file = FilePath;
				if (s_Values != null && s_File == file) return s_Values;
				s_File = file;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(file))
				{
					try
					{
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
						{
							foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							{
								if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out int i)) s_Values[p.Name] = i;
								else if (p.Value.ValueKind == JsonValueKind.String) s_Values[p.Name] = p.Value.GetString();
							}
						}
					}
					catch (Exception e) when (e is JsonException || e is IOException)
					{
						Debug.LogError("PlayerPrefs: could not read " + file + " (" + e.Message + ")");
					}
				}
				return s_Values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		/// <summary>
		/// Unity keeps set values in memory until Save or quit, but here each setter rewrites the
		/// whole file at once.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		// Every change is written at once; Save writes again.
		public static void Save()
		{
			Dictionary<string, object> values = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(s_File));
			File.WriteAllText(s_File, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
		}

		internal static void ClearCache() { s_Values = null; s_File = null; }
	}
}
