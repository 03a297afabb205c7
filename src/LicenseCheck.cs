/// <summary>
/// Holds the one LicenseChecker instance that InsertLicenseDialog gives to its base class.
/// </summary>
public static class LicenseCheck
{
	public static readonly LicenseChecker LicenseChecker = new LicenseChecker();
}
