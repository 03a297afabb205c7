using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end of an exercise: shows the score against the maximum, the medal's totem piece and colour,
/// the counts and the time that the game type has, and saves the score and the progress. Retry
/// restarts the exercise in place, next enters the following exercise and back returns to the level
/// selection; after a level-up both go through the new-figures scene (or the ending after the story).
/// </summary>
public class ExerciseFinishedDialog : Dialog
{
	private static readonly TotemPiecesSpriteLoader pieceSprites = new TotemPiecesSpriteLoader();

	[Header("Exercise Finished Dialog")]
	public Image TotemPieceImage;
	public TextMeshProUGUI ScoreText;
	public TextMeshProUGUI CorrectText;
	public TextMeshProUGUI IncorrectText;
	public TextMeshProUGUI IgnoredText;
	public TextMeshProUGUI TimeText;
	public GameObject NewRecord;
	public Button NextButton;

	[SerializeField] private RateMenu rateMenuPrefab;

	private ExerciseInfo nextExercise;
	private bool leveledUp;

	public static ExerciseFinishedDialog Create_Drum(ScoreController scoreController)
	{
		return Create(scoreController, new DrumExerciseScore { Hits = scoreController.GetCorrect(), MaxHits = scoreController.GetTotal(), Misses = scoreController.GetIncorrect(), Ignored = scoreController.GetIgnored() });
	}

	public static ExerciseFinishedDialog Create_Rhythm(ScoreController scoreController)
	{
		return Create(scoreController, new RhythmExerciseScore { Hits = scoreController.GetCorrect(), MaxHits = scoreController.GetTotal(), Misses = scoreController.GetIncorrect(), Ignored = scoreController.GetIgnored() });
	}

	public static ExerciseFinishedDialog Create_Choice(ScoreController scoreController)
	{
		return Create(scoreController, new ChoiceExerciseScore { Time = scoreController.GetTime(), Correct = scoreController.GetCorrect(), Total = scoreController.GetTotal() });
	}

	public static ExerciseFinishedDialog Create_Math(ScoreController scoreController)
	{
		return Create(scoreController, new MathExerciseScore { Time = scoreController.GetTime(), Correct = scoreController.GetCorrect(), Total = scoreController.GetTotal() });
	}

	/// <summary>
	/// Returns null, showing nothing, when the puzzle levelled the player up: the level selection's
	/// unlock sequence follows instead.
	/// </summary>
	public static ExerciseFinishedDialog Create_Puzzle(ScoreController scoreController)
	{
		return Create(scoreController, new PuzzleExerciseScore { Time = scoreController.GetTime() });
	}

	private static ExerciseFinishedDialog Create(ScoreController scoreController, ExerciseScore score)
	{
		var exercise = Overlord.CurrentExercise;
		var profile = UserProfile.Active;
		score.Value = scoreController.GetScore();

		// The old best is read before saving, which replaces it when the new score is better.
		var oldBest = profile.GetScore(Overlord.CurrentExercisePath, exercise.GameType);
		var levelBefore = profile.Level;
		Progress.SaveScoreIfBetter(exercise, score, oldBest, scoreController, exercise.GameType);
		var leveledUp = profile.Level != levelBefore;

		if (leveledUp && exercise.GameType == GameType.Puzzle)
			return null;

		var dialog = (ExerciseFinishedDialog)Dialog.Create("Dialogs/Exercise Finished Dialog", null, null, true, 1);
		dialog.leveledUp = leveledUp;
		dialog.Setup(scoreController, score, oldBest);

		Rating.IncrementRateCounter();
		if (Rating.IsTimeForRating())
			Instantiate(dialog.rateMenuPrefab, dialog.DialogTransform, false);

		return dialog;
	}

	private void Setup(ScoreController scoreController, ExerciseScore score, ExerciseScore oldBest)
	{
		var gameType = Overlord.CurrentExercise.GameType;
		var medal = scoreController.GetMedal();
		TotemPieceImage.sprite = pieceSprites.Get(gameType + " " + medal);
		ScoreText.text = $"{score.Value}/{scoreController.GetPlatinumScore()} {Language.Get("score-points-shorthand")}";
		ScoreText.color = medal.GetColor();
		NewRecord.SetActive(score.Value > 0f && (oldBest == null || score.Value > oldBest.Value));

		var total = scoreController.GetTotal();
		var hasNotes = gameType == GameType.Drum || gameType == GameType.Rhythm;
		var hasMeasures = gameType == GameType.Choice || gameType == GameType.Math;
		// Infinite exercises have no total, so only the count is shown.
		CorrectText.text = total < 0 ? scoreController.GetCorrect().ToString() : $"{scoreController.GetCorrect()}/{total}";
		CorrectText.gameObject.SetActive(hasNotes || hasMeasures);
		IncorrectText.text = scoreController.GetIncorrect().ToString();
		IncorrectText.gameObject.SetActive(hasNotes);
		IgnoredText.text = scoreController.GetIgnored().ToString();
		IgnoredText.gameObject.SetActive(hasNotes);
		TimeText.text = TimeSpan.FromSeconds(scoreController.GetTime()).ToString(@"m\:ss");
		TimeText.gameObject.SetActive(!hasNotes);

		// The end marker after the last totem means there is no next exercise.
		nextExercise = Progress.GetExerciseAfter(Overlord.CurrentExercise);
		NextButton.gameObject.SetActive(nextExercise.TotemNum <= Progress.NumberOfTotemsTotal);
	}

	public void OnRetryButtonClick()
	{
		if (!IsInteractive)
			return;

		Close(false);
		Events.Raise(new ResetGameEvent());
	}

	public void OnNextButtonClick()
	{
		if (!IsInteractive)
			return;

		Close(false);
		// A totem that the free version doesn't play is left to the level selection, which offers the
		// full game.
		if (leveledUp || !IsPlayable(nextExercise.TotemNum))
			LeaveExercise();
		else
			Progress.EnterExercise(nextExercise);
	}

	public void OnBackButtonClick()
	{
		if (!IsInteractive)
			return;

		Close(false);
		LeaveExercise();
	}

	public override void Cancel()
	{
		OnBackButtonClick();
	}

	/// <summary>
	/// A level-up shows the new figures, or the ending when the story's last totem is done; the
	/// level selection then plays the unlock dialogs.
	/// </summary>
	private void LeaveExercise()
	{
		var level = UserProfile.Active.Level;
		if (leveledUp && level == Progress.NumberOfStoryTotems + 1)
			SceneLoader.LoadScene(SceneId.Ending, false, 0.15f, 0.4f);
		else if (leveledUp && level <= Progress.NumberOfStoryTotems && IsPlayable(level))
			SceneLoader.LoadScene(SceneId.NewFigures, false, 0.15f, 0.4f);
		else
			SceneLoader.LoadScene(SceneId.LevelSelection, false, 0.15f, 0.4f);
	}

	private static bool IsPlayable(int totemNum)
	{
		return Userdata.HasFeature(AppFeatures.FullGame) || totemNum <= ProtectedData.GetLastFreeTotem();
	}
}
