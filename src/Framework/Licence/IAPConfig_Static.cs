/// <summary>
/// The store's product ids.
/// </summary>
public static class IAPConfig_Static
{
	public const string FullVersionIDOld = "full_version";
}
