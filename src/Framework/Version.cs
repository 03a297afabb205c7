/// <summary>
/// The game's version: build numbers such as 21901 read as major 2, minor 19, patch 1.
/// </summary>
public static class Version
{
	public static string AsString => GetVersionAsString(21901);

	public static string GetVersionAsString(int version)
	{
		return $"{version / 10000}.{version / 100 % 100}.{version % 100}";
	}
}
