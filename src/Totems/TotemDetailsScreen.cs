using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists a totem's exercises as pieces with the medal each has won, plays the totem's sound, opens
/// an exercise's sheet and enters the exercise that the sheet asks for.
/// </summary>
public class TotemDetailsScreen : MonoBehaviour
{
	private static readonly TotemPiecesSpriteLoader pieceSprites = new TotemPiecesSpriteLoader();

	[SerializeField]
	private Image totemImage;
	[SerializeField]
	private TextMeshProUGUI totemText;
	[SerializeField]
	private Transform piecesParent;
	[SerializeField]
	private TotemPiece totemPiecePrefab;
	[SerializeField]
	private SheetDetailsScreen sheetDetails;
	[SerializeField]
	private TotemAudioPlayer totemAudioPlayer;

	private readonly List<TotemPiece> pieces = new List<TotemPiece>();
	private TotemPiece currentPiece;
	private Sprite totemSprite;

	private void OnEnable()
	{
		Events.AddListener<EnterExerciseEvent>(OnEnterExercise);
		Events.AddListener<SheetGoToPreviousExerciseEvent>(OnGoToPreviousExercise);
		Events.AddListener<SheetGoToNextExerciseEvent>(OnGoToNextExercise);
	}

	private void OnDisable()
	{
		Events.RemoveListener<EnterExerciseEvent>(OnEnterExercise);
		Events.RemoveListener<SheetGoToPreviousExerciseEvent>(OnGoToPreviousExercise);
		Events.RemoveListener<SheetGoToNextExerciseEvent>(OnGoToNextExercise);
	}

	/// <summary>
	/// Shows the totem's exercises; exerciseNum opens that exercise's sheet at once, -1 none.
	/// </summary>
	public void SetTotem(int totemNum, Sprite totemSprite, int exerciseNum)
	{
		gameObject.SetActive(true);
		this.totemSprite = totemSprite;
		totemImage.sprite = totemSprite;
		totemText.text = string.Format(Language.Get("totem-x"), RVUtils.ConvertToRomanNumeral(totemNum));

		piecesParent.DestroyAllChildren();
		pieces.Clear();
		TotemPiece previous = null;
		foreach (var exercise in Progress.GetExercisesOfTotem(totemNum))
		{
			var piece = Instantiate(totemPiecePrefab, piecesParent, false);
			piece.name = "Exercise " + exercise.ExerciseNum;
			piece.ExerciseInfo = exercise;
			piece.PieceButton.image.sprite = pieceSprites.Get(exercise.GameType + " " + GetMedal(exercise));
			piece.NameText.text = Progress.GetExerciseName(exercise, true);
			pieces.Add(piece);

			if (!IsUnlocked(exercise))
			{
				piece.PieceButton.interactable = false;
				continue;
			}

			piece.PieceButton.onClick.AddListener(() => OpenSheet(piece));
			piece.PreviousPiece = previous;
			if (previous != null)
				previous.NextPiece = piece;
			previous = piece;
		}

		totemAudioPlayer.Play(totemNum);

		var preselected = pieces.Find(p => p.ExerciseInfo.ExerciseNum == exerciseNum);
		if (preselected != null)
			OpenSheet(preselected);
	}

	/// <summary>
	/// Exercises open in order: every one of an earlier totem, and up to the profile's SubLevel in
	/// its current totem. The extra totem's exercises are all open.
	/// </summary>
	private static bool IsUnlocked(ExerciseInfo exercise)
	{
		var profile = UserProfile.Active;
		return exercise.IsInfinite() || exercise.TotemNum < profile.Level || exercise.ExerciseNum <= profile.SubLevel;
	}

	/// <summary>
	/// The medal of the saved best score; None for an exercise never scored.
	/// </summary>
	private static MedalType GetMedal(ExerciseInfo exercise)
	{
		var score = UserProfile.Active.GetScore(exercise.GetID(), exercise.GameType);
		if (score == null)
			return MedalType.None;

		var maxScore = ScoreController.CalculatePlatinumScore(exercise, UserProfile.Active.Difficulty);
		return ScoreMedal.GetMedalType(exercise, score.Value, maxScore);
	}

	private void OpenSheet(TotemPiece piece)
	{
		currentPiece = piece;
		sheetDetails.SetExercise(piece, totemSprite);
	}

	public void OnBackButtonClick()
	{
		totemAudioPlayer.Stop();
		gameObject.SetActive(false);
	}

	private void OnEnterExercise(EnterExerciseEvent ev)
	{
		Progress.EnterExercise(ev.ExerciseInfo);
	}

	private void OnGoToPreviousExercise(SheetGoToPreviousExerciseEvent ev)
	{
		if (currentPiece != null && currentPiece.PreviousPiece != null)
			OpenSheet(currentPiece.PreviousPiece);
	}

	private void OnGoToNextExercise(SheetGoToNextExerciseEvent ev)
	{
		if (currentPiece != null && currentPiece.NextPiece != null)
			OpenSheet(currentPiece.NextPiece);
	}
}
