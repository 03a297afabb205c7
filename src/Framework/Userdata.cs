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

	/// <summary>What the app remembers about the licence across starts.</summary>
	public static DynamicData LicenseDynamicData { get; private set; } = new DynamicData();

	public class DynamicData
	{
		public bool HasShownLicenseExpiredMessage;
	}

	class Contents
	{
		public LicenseData License;
		public DynamicData LicenseDynamicData;
	}

	public static bool Load()
	{
		License = null;
		LicenseDynamicData = new DynamicData();
		if (!File.Exists(FilePath))
			return false;

		try
		{
			var contents = JsonConvert.DeserializeObject<Contents>(Obfuscation.Xor(File.ReadText(FilePath), GetXorKey()));
			License = contents.License;
			LicenseDynamicData = contents.LicenseDynamicData ?? new DynamicData();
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
			File.WriteText(FilePath, Obfuscation.Xor(JsonConvert.SerializeObject(new Contents { License = License, LicenseDynamicData = LicenseDynamicData }), GetXorKey()));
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

	/// <summary>
	/// The features follow the stored licence and its expiry; this keeps what changed with them
	/// (the expiry notice shown) and lets the listeners update.
	/// </summary>
	public static void UpdateAppFeatures()
	{
		Save();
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
