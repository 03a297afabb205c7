/// <summary>
/// The languages the game is translated into; profiles store them by name.
/// </summary>
public enum LanguageZone
{
	english_UK = 0,
	portuguese = 1,
	german = 2,
	spanish = 3,
}
