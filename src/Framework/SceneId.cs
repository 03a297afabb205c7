/// <summary>
/// The game's scenes; ToSceneName gives each one's name in the build.
/// </summary>
public enum SceneId
{
	MainMenu = 0,
	LevelSelection = 1,
	FavoriteLevels = 2,
	Credits = 3,
	InstrumentTuning = 4,
	DrumGame = 5,
	RhythmGame = 6,
	ChoiceAnswerGame = 7,
	MathGame = 8,
	RainGame = 9,
	PuzzleGame = 10,
	NewFigures = 11,
	Ending = 12,
}
