/// <summary>
/// Maps each scene id to the scene's name in the build, the string SceneLoader hands to the scene
/// manager. PuzzleGame has no case of its own: it and any value outside the enum fall to the
/// default, Puzzle Game.
/// </summary>
public static class SceneIdExtensions
{
	public static string ToSceneName(this SceneId sceneId)
	{
		switch (sceneId)
		{
			case SceneId.MainMenu: return "Main Menu";
			case SceneId.LevelSelection: return "Level Selection";
			// The story that a first-time player sees before the level selection.
			case SceneId.FavoriteLevels: return "Story";
			case SceneId.Credits: return "Credits";
			case SceneId.InstrumentTuning: return "Instrument Tuning";
			case SceneId.DrumGame: return "Drum Game";
			case SceneId.RhythmGame: return "Rhythm Game";
			case SceneId.ChoiceAnswerGame: return "Choice Game";
			case SceneId.MathGame: return "Math Game";
			case SceneId.RainGame: return "Rain Game";
			case SceneId.NewFigures: return "New Figures";
			case SceneId.Ending: return "Ending";
			default: return "Puzzle Game";
		}
	}
}
