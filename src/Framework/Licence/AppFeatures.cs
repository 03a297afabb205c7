/// <summary>
/// What a licence or a purchase unlocks.
/// </summary>
public enum AppFeatures
{
	FullVersion = 0,
	/// <summary>The full game is the full version under the name that some scripts use.</summary>
	FullGame = FullVersion,
	Figurator = 2,
}
