// Stand-in for Unity's PlayerPrefs: typed keys kept in Host.DataFolder/PlayerPrefs.json, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store s_Store;
		private static string s_LoadedFrom;

		private static string FilePath
		{
			get { return Path.Combine(Host.DataFolder, "PlayerPrefs.json"); }
		}

		private static Store Prefs
		{
			get
			{
				if (s_Store == null || s_LoadedFrom != FilePath)
				{
					s_LoadedFrom = FilePath;
					s_Store = null;
					if (File.Exists(s_LoadedFrom))
					{
						try
						{
							s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(s_LoadedFrom));
						}
						catch (JsonException e)
						{
							Debug.LogException(e);
						}
					}
					s_Store = s_Store ?? new Store();
				}
				return s_Store;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Prefs.Ints.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Prefs.Floats.TryGetValue(key, out float value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Prefs.Strings.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Prefs.Ints[key] = value;
			// This stub writes the file on every change; Unity keeps changes in memory until Save
			// is called or the application quits normally.
			Save();
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			Prefs.Floats[key] = value;
			Save();
		}

		public static void Save()
		{
			Store store = Prefs;
			Directory.CreateDirectory(Host.DataFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
		}

		private static void Remove(string i_Key)
		{
			Prefs.Ints.Remove(i_Key);
			Prefs.Floats.Remove(i_Key);
			Prefs.Strings.Remove(i_Key);
		}

		internal static void ResetStatics()
		{
			s_Store = null;
			s_LoadedFrom = null;
		}
	}
}
