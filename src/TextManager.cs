using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Index of the sub-entries of one text entry, e.g. a mission's description, name and location.
/// </summary>
public enum LOCALIZABLE_FIELD { DESCRIPTION, NAME, LOCATION }

/// <summary>
/// The game's texts, keyed by id ("TXT_...", item, mission and category ids). The table is the text
/// resource "Texts" (src/Resources/Texts.txt): one entry a line, the key and then its sub-entries,
/// separated by tabs. The lookups are static; a key missing from the table, or any lookup before
/// the table is loaded, returns the key itself.
/// </summary>
public class TextManager : Singleton<TextManager> {

	static Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

	public TextManager() {
		foreach (string line in Resources.Load<TextAsset>("Texts").text.Split('\n')) {
			string[] f = line.TrimEnd('\r').Split('\t');
			if (f.Length > 1)
				texts[f[0]] = f[1..];
		}
		// The timer formats are texts of the table, so they are read once it is loaded.
		TimerHelper.InitTimeFormats();
	}

	public static string GetText(string key) {
		return GetSubText(key, 0);
	}

	public static string GetSubText(string key, int subIndex) {
		string[] t;
		return texts.TryGetValue(key, out t) && subIndex < t.Length ? t[subIndex] : key;
	}

	public static string GetFormattedText(string key, params object[] args) {
		return string.Format(GetText(key), args);
	}
}
