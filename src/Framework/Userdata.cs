using System;
using Newtonsoft.Json;
using UnifiedIO;
using UnityEngine;

/// <summary>
/// The app's own data beside the profiles (the licence), kept XOR-encoded in one file.
/// </summary>
public static class Userdata
{
	const string FilePath = "Internal/userdata.dat";

	public static Func<string> GetXorKey;

	public static event Action OnUserdataSaved;

	public static LicenseData License { get; set; }

	class Contents
	{
		public LicenseData License;
	}

	public static bool Load()
	{
		License = null;
		if (!File.Exists(FilePath))
			return false;

		try
		{
			var contents = JsonConvert.DeserializeObject<Contents>(Obfuscation.Xor(File.ReadText(FilePath), GetXorKey()));
			License = contents.License;
			return true;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return false;
		}
	}

	public static bool Save()
	{
		try
		{
			Directory.Create("Internal");
			File.WriteText(FilePath, Obfuscation.Xor(JsonConvert.SerializeObject(new Contents { License = License }), GetXorKey()));
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return false;
		}

		OnUserdataSaved?.Invoke();
		return true;
	}

	/// <summary>
	/// Only a licence that has not expired gives its features.
	/// </summary>
	public static bool HasFeature(AppFeatures feature)
	{
		return HasLicenseData() && Array.IndexOf(License.Features, feature) >= 0 && !HasLicenseExpired();
	}

	public static bool HasLicenseData()
	{
		return License != null;
	}

	public static bool HasLicenseExpirationDate()
	{
		return HasLicenseData() && License.ExpirationDate.HasValue;
	}

	public static bool HasLicenseExpired()
	{
		return HasLicenseExpirationDate() && License.ExpirationDate.Value < DateTime.Now;
	}
}
