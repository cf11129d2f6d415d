using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The texts of the current locale, read once from Resources/Loca/&lt;locale&gt;.txt (English when the
/// locale has no file): one "id=text" line each, "\n" in a text stands for a line break.
/// </summary>
public static class LocaManager
{
	static Dictionary<string, string> texts;

	public static string GetLocale()
	{
		return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de" : "en";
	}

	/// <summary>
	/// A missing id gives the id itself.
	/// </summary>
	public static string GetString(string id)
	{
		bool success = false;
		return GetString(id, ref success);
	}

	public static string GetString(string key, ref bool success)
	{
		if (texts == null)
			Load();

		string text;
		if (key != null && texts.TryGetValue(key, out text))
		{
			success = true;
			return text;
		}
		success = false;
		return key;
	}

	static void Load()
	{
		texts = new Dictionary<string, string>();
		TextAsset file = Resources.Load<TextAsset>("Loca/" + GetLocale());
		if (file == null)
			file = Resources.Load<TextAsset>("Loca/en");
		if (file == null)
		{
			Debug.LogError("loca file missing");
			return;
		}

		foreach (string line in file.text.Split('\n'))
		{
			int split = line.IndexOf('=');
			if (split <= 0)
				continue;
			texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
	}
}
