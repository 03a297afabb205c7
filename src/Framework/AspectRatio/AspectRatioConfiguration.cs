/// <summary>
/// The range of aspect ratios (width / height) that the game's screens are made for; with
/// ForceLimitAspectRatios on, a screen outside it gets black borders.
/// </summary>
public static class AspectRatioConfiguration
{
	public const bool ForceLimitAspectRatios = true;
	public const float ForcedMinAspectRatio = 4f / 3f;
	public const float ForcedMaxAspectRatio = 21f / 9f;
}
