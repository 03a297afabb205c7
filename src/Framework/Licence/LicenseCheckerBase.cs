/// <summary>
/// Checks licences with the licence server; subclasses give the server's addresses, what it is
/// told about the app, and where a confirmed licence is kept.
/// </summary>
public abstract class LicenseCheckerBase : ILicenseChecker
{
	public abstract string WebserverCheckURL { get; }
	public abstract string WebserverConfirmURL { get; }
	public abstract string LanguageZone { get; }
	public abstract int VersionAsInt { get; }
	public abstract string VersionAsString { get; }

	public abstract string GetVersionAsString(int version);

	/// <summary>
	/// Keeps a licence that the server confirmed; false when it could not be saved.
	/// </summary>
	protected abstract bool UpdateUserData(string id, string key, LicenseCheckResponse response);
}
