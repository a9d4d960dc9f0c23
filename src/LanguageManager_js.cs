using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The texts of the game in the player's language. Each language has one file,
/// StreamingAssets/Language/&lt;language&gt;.txt, a line a text: "key=text", where "\n" in the text
/// stands for a new line.
/// </summary>
public static class LanguageManager_js
{
	static Dictionary<string, string> texts = new Dictionary<string, string>();

	public static void LoadLanguageFile(Language_js language)
	{
		texts = new Dictionary<string, string>();
		string path = Path.Combine(Path.Combine(Application.streamingAssetsPath, "Language"), language + ".txt");
		if (!File.Exists(path))
		{
			Debug.LogWarning("No language file " + path);
			return;
		}
		foreach (string line in File.ReadAllLines(path))
		{
			int eq = line.IndexOf('=');
			if (eq > 0) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
		}
	}

	/// <summary>
	/// The text of a key, or "BAD KEY" when the language file lacks it.
	/// </summary>
	public static string GetText(string key)
	{
		string text;
		return key != null && texts.TryGetValue(key, out text) ? text : "BAD KEY";
	}
}
