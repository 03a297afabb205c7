using System;

/// <summary>
/// The licence server's answer for a valid licence.
/// </summary>
public class LicenseCheckResponse
{
	public AppFeatures[] Features;
	public DateTime? ExpirationDate;
	public DateTime? DlcExpirationDate;
}
