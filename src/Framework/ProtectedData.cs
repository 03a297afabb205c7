using System;

/// <summary>
/// Values kept out of sight: the licence server's addresses (from the setting
/// GAME_LICENSE_SERVER) and the keys of the encoded data files.
/// </summary>
public static class ProtectedData
{
	static string LicenseServer => Environment.GetEnvironmentVariable("GAME_LICENSE_SERVER") ?? "";

	public static string GetWebserverChecker()
	{
		return LicenseServer + "/check";
	}

	public static string GetWebserverAcker()
	{
		return LicenseServer + "/confirm";
	}

	/// <summary>
	/// The highest totem that the free version plays.
	/// </summary>
	public static int GetLastFreeTotem()
	{
		return 3;
	}

	public static string GetUserdataXorKey()
	{
		return "Drum-Totem:7Moons";
	}

	public static string GetScoresXorKey()
	{
		return "Beat+Rest=Rhythm9";
	}
}
