public static class LanguageZoneExtensions
{
	/// <summary>
	/// The zone's code: the name of its string table and flag, and what the licence server is told.
	/// </summary>
	public static string ToZoneName(this LanguageZone zone)
	{
		switch (zone)
		{
			case LanguageZone.portuguese: return "pt-PT";
			case LanguageZone.german: return "de-DE";
			case LanguageZone.spanish: return "es-ES";
			default: return "en-GB";
		}
	}

	/// <summary>
	/// The language's name in that language, as the language chooser lists it.
	/// </summary>
	public static string ToNativeName(this LanguageZone zone)
	{
		switch (zone)
		{
			case LanguageZone.portuguese: return "Português";
			case LanguageZone.german: return "Deutsch";
			case LanguageZone.spanish: return "Español";
			default: return "English";
		}
	}
}
