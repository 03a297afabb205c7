/// <summary>
/// What a licence or a purchase unlocks.
/// </summary>
public enum AppFeatures
{
	FullVersion = 0,
	FullGame = 1,
	Figurator = 2,
}
