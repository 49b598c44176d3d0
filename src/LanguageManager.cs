/*
 * Looks up localized strings in Resources/Languages key=value text assets for the language saved
 * in PlayerPrefs, English by default. GetString reloads its table when the saved language changes,
 * so SetLanguage applies at the next lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LanguageManager
{
	public enum Languages { English, Spanish }

	private static Dictionary<string, string> table;
	private static string loaded;

	public static void SetLanguage(Languages language)
	{
		PlayerPrefs.SetInt("Language", (int)language);
	}

	// A key the table lacks comes back as the key.
	public static string GetString(string key)
	{
		string language = ((Languages)PlayerPrefs.GetInt("Language", 0)).ToString();
		if (language != loaded)
		{
			loaded = language;
			table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load<TextAsset>("Languages/" + language);
			if (asset != null)
			{
				foreach (string line in asset.text.Split('\n'))
				{
					int i = line.IndexOf('=');
					// Skips lines lacking '=' or starting with it; a value is everything after the
					// first '='.
					if (i > 0)
						table[line.Substring(0, i).Trim()] = line.Substring(i + 1).TrimEnd('\r');
				}
			}
		}
		string value;
		return table.TryGetValue(key, out value) ? value : key;
	}
}
