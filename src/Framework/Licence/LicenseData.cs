using System;

/// <summary>
/// The licence that the server confirmed, as the user data keep it.
/// </summary>
public class LicenseData
{
	public string ID { get; }
	public string Key { get; }
	public AppFeatures[] Features { get; }
	public DateTime? ExpirationDate { get; }
	public DateTime? DlcExpirationDate { get; }

	public LicenseData(string id, string key, AppFeatures[] features, DateTime? expirationDate, DateTime? dlcExpirationDate)
	{
		ID = id;
		Key = key;
		Features = features ?? new AppFeatures[0];
		ExpirationDate = expirationDate;
		DlcExpirationDate = dlcExpirationDate;
	}
}
