// A small working stand-in of SmartLocalization, written for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization {
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	// Reads Localization/<code>.txt beside the app, one KEY=Text a line.
	public class LanguageManager {
		static LanguageManager instance;
		public static LanguageManager Instance => instance ??= new LanguageManager("en");

		public ChangeLanguageEventHandler OnChangeLanguage;
		Dictionary<string, string> texts;

		LanguageManager(string code) { Load(code); }

		public string GetTextValue(string key) {
			string v = null;
			if (key != null) texts.TryGetValue(key, out v);
			return v;
		}

		public void ChangeLanguage(string languageCode) {
			Load(languageCode);
			OnChangeLanguage?.Invoke(this);
		}

		void Load(string code) {
			texts = new Dictionary<string, string>();
			string file = Path.Combine(AppContext.BaseDirectory, "Localization", code + ".txt");
			if (File.Exists(file)) foreach (string line in File.ReadAllLines(file)) {
				int i = line.IndexOf('=');
				if (i > 0) texts[line.Substring(0, i)] = line.Substring(i + 1);
			}
		}
	}

	// Shows localizedKey's text in its Text, again on every language change.
	public class LocalizedText : MonoBehaviour {
		public string localizedKey = "INSERT_KEY_HERE";

		void Start() {
			LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
			OnChangeLanguage(LanguageManager.Instance);
		}

		void OnDestroy() { LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage; }

		void OnChangeLanguage(LanguageManager manager) {
			if (this == null) { OnDestroy(); return; } // destroyed without OnDestroy
			Text text = GetComponent<Text>();
			if (text != null) text.text = manager.GetTextValue(localizedKey);
		}
	}
}
