// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> sPrefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		// Values are stored as {"key": {"int"|"string": value}} so each keeps its kind.
		static Dictionary<string, JsonElement> Prefs
		{
			get
			{
				if (sPrefs != null) return sPrefs;
				string file = FilePath;
				sPrefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
				return sPrefs;
			}
		}

		static void Set<T>(string key, string kind, T value)
		{
			Prefs[key] = JsonSerializer.SerializeToElement(new Dictionary<string, T> { { kind, value } });
		}
		static bool TryGet(string key, string kind, out JsonElement v)
		{
			v = default;
			return Prefs.TryGetValue(key, out JsonElement e) && e.TryGetProperty(kind, out v);
		}

		public static void SetInt(string key, int value) { Set(key, "int", value); }
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return TryGet(key, "int", out JsonElement v) ? v.GetInt32() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return TryGet(key, "string", out JsonElement v) ? v.GetString() : defaultValue; }
		public static void DeleteAll() { Prefs.Clear(); }

		// Changes stay in memory until Save, as in Unity: a host stopped before it loses them.
		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}

		// Called when the path changes (and on Player.Reset): the next access reads the new folder's file.
		internal static void ResetState() { sPrefs = null; }
	}
}
