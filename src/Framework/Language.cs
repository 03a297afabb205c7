using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts in the current language zone, read from the string table
/// Resources/Languages/&lt;zone name&gt;. A key that the table lacks reads as the key itself.
/// </summary>
public static class Language
{
	static Dictionary<string, string> strings;

	public static LanguageZone CurrentZone { get; private set; } = LanguageZone.english_UK;

	public static event Action OnLanguageChanged;

	public static void Load(LanguageZone zone)
	{
		var table = Resources.Load<TextAsset>("Languages/" + zone.ToZoneName());
		strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text);
		CurrentZone = zone;
		OnLanguageChanged?.Invoke();
	}

	public static string Get(string key)
	{
		if (strings == null)
			Load(CurrentZone);

		return strings.TryGetValue(key, out var text) ? text : key;
	}
}
