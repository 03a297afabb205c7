/// <summary>
/// Supplies LicenseCheckerBase with the server endpoints from ProtectedData, the current language
/// zone and the version values. It stores a check response as the user's license data and returns
/// whether Userdata.Save succeeded.
/// </summary>
public class LicenseChecker : LicenseCheckerBase
{
	public override string WebserverCheckURL => ProtectedData.GetWebserverChecker();

	public override string WebserverConfirmURL => ProtectedData.GetWebserverAcker();

	public override string LanguageZone => Language.CurrentZone.ToZoneName();

	public override int VersionAsInt => 21901;

	public override string VersionAsString => Version.AsString;

	public override string GetVersionAsString(int version)
	{
		return Version.GetVersionAsString(version);
	}

	protected override bool UpdateUserData(string id, string key, LicenseCheckResponse response)
	{
		Userdata.License = new LicenseData(id, key, response.Features, response.ExpirationDate, response.DlcExpirationDate);
		return Userdata.Save();
	}
}
