// A small working stand-in of PreviewLabs PlayerPrefs, written for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PreviewLabs {
	// Typed prefs in memory, saved by Flush as escaped "key type+value" lines; a new
	// persistentDataPath loads that folder's prefs.
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;
		static string dir;

		static string PrefsFile => Path.Combine(dir, "prefs.txt");

		static Dictionary<string, object> Prefs { get {
			if (prefs == null || dir != Application.persistentDataPath) {
				prefs = new();
				dir = Application.persistentDataPath;
				if (File.Exists(PrefsFile))
					foreach (string line in File.ReadAllLines(PrefsFile)) {
						string[] p = line.Split(' ');
						string v = Uri.UnescapeDataString(p[1].Substring(1));
						char t = p[1][0];
						prefs[Uri.UnescapeDataString(p[0])] = t == 'i' ? int.Parse(v, CultureInfo.InvariantCulture) : t == 'b' ? bool.Parse(v) : v;
					}
			}
			return prefs;
		} }

		static T Get<T>(string key, T defaultValue) => Prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static bool GetBool(string key, bool defaultValue = false) => Get(key, defaultValue);
		public static void SetString(string key, string value) => Prefs[key] = value;
		public static void SetInt(string key, int value) => Prefs[key] = value;
		public static void SetBool(string key, bool value) => Prefs[key] = value;

		public static void Flush() {
			List<string> lines = Prefs.Select(kv => Uri.EscapeDataString(kv.Key) + " " + (kv.Value is int ? "i" : kv.Value is bool ? "b" : "s")
				+ Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).ToList();
			Directory.CreateDirectory(dir);
			File.WriteAllLines(PrefsFile, lines);
		}
	}
}
