/*
 * Tracks score, medal and time for one exercise and drives the totem, text, clock and lives
 * widgets. Setup must run first: it reads Overlord.CurrentExercise, builds the medal ladder from
 * every MedalType except None, sets the platinum reference and total for the game type, then
 * resets. Drum and Rhythm earn raw points through AddCorrect, AddIncorrect and AddIgnored and
 * climb medals in ProcessScore. In normal mode Choice, Math and Puzzle are timed: they start at
 * the top medal and drop as time plus penalties pass, in ProcessTime. Infinite mode scores raw
 * points against a fixed platinum value, uses lives for Drum and Rhythm, and stops Choice and Math
 * after a fixed time budget.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;

using Functional;

using UnityEngine;

public class ScoreController : MonoBehaviour
{
    [SerializeField] private ScoreControllerTotem totem;
	[SerializeField] private ScoreControllerText text;
	[SerializeField] private ScoreControllerClock clock;
	[SerializeField] private ScoreControllerLives lives;

    [Space]
	[SerializeField] private AudioClip scoreChangeSound;

	private GameType gameType;
	private bool isInfinite;
	/// <summary>
	/// In the order Enum.GetValues gives MedalType, without None; medalIndex points into this list,
	/// and a higher index is treated as a better medal.
	/// </summary>
	private List<Medal> medals;
	private int medalIndex;

	// Raw
	private float rawScore;
	/// <summary>
	/// Lives, used only by infinite Drum and Rhythm.
	/// </summary>
	private int nLives;

	// Both
	private float timeElapsed;
	/// <summary>
	/// Seconds added to timeElapsed by wrong Choice answers, so medals drop sooner.
	/// </summary>
	private float penaltyTime;
	private int nCorrect;
	private int nIncorrect;
	private int nIgnored;

	/* Platinum Score Formulas
	 * Drum		= 120 notes * 10 raw points = 1200
	 * Rhythm	= (120 notes * 10 raw points) + (40 trail seconds * 10 raw points / s) = 1600
	 * Choice	= [12 med * 10 med / 3 s = 40 s per med] * (100 raw points * 5 correctAns / 1 X med) * (1 med / 10 s) = 2000
	 * Math		= [10 med * 10 med / 12 s = 120 s per med] * (100 raw points * 1 correctAns / 10 s) * (1 med / 10 s) = 1200
	 */
	private float rawPlatinumScore;
	/// <summary>
	/// Notes for Drum and Rhythm, measures for Choice and Math; set only outside infinite mode.
	/// </summary>
	private int total;

    private void Awake()
	{
		Events.AddListener<SetActiveObjectsEvent>(OnDisplayObjects);
		Events.AddListener<DifficultyChangeEvent>(OnDifficultyChange);
		Language.OnLanguageChanged += OnLanguageChanged;
	}

	private void OnDestroy()
	{
		Events.RemoveListener<SetActiveObjectsEvent>(OnDisplayObjects);
        Events.RemoveListener<DifficultyChangeEvent>(OnDifficultyChange);
		Language.OnLanguageChanged -= OnLanguageChanged;
	}

	private void Update()
	{
		// Time advances only while the clock runs, so a paused timer also stops medals from
		// dropping.
		if (!clock.IsRunning)
		{
			return;
		}

		timeElapsed += Time.deltaTime;
		ProcessTime();
	}

    #region Score Math
	public void Setup(SongLastingEvents songLastingEvents = null)
	{
		gameType = Overlord.CurrentExercise.GameType;
		isInfinite = Overlord.CurrentExercise.IsInfinite();

		// Medals
		MedalType[] medalTypes = Array.FindAll((MedalType[])Enum.GetValues(typeof(MedalType)), m => m != MedalType.None);
        // Infinite mode uses other thresholds; each medal stores the fraction of the platinum
        // score needed to reach it.
        Func<MedalType, Medal> toMedal = m => new Medal
        {
            Type = m,
            MinScoreRatio = isInfinite ? m.GetMinRatioInfinite() : m.GetMinRatio()
        };
        medals = medalTypes.Map(toMedal).ToList();

		switch (gameType)
		{
            case GameType.Drum:
                // Normal Drum is scored against this song, at 10 raw points per note, e.g. 120
                // notes give 1200. songLastingEvents is read only in normal mode, so it can stay
                // null in infinite mode and for Puzzle.
                if (!isInfinite)
                {
                    Song song = songLastingEvents.Song;
                    total = song.LastingEvents.Count;
                    rawPlatinumScore = song.LastingEvents.Count * Drum.RawPointsPerNote;
                    break;
                }

                // Infinite mode uses a fixed platinum constant and lives instead of a song.
                rawPlatinumScore = GetRawPlatinumScore();
                lives.Setup(GetMaxNLives());
                break;

            case GameType.Rhythm:
                if (!isInfinite)
                {
                    Song song = songLastingEvents.Song;
                    total = song.LastingEvents.Count;
                    // Only trails longer than Rhythm.MinTrailDuration count toward platinum, each
                    // worth 10 raw points per second, e.g. 120 notes plus 40 trail seconds gives
                    // 1200 + 400 = 1600.
                    rawPlatinumScore = (song.LastingEvents.Count * Rhythm.RawPointsPerNote) + (song.LastingEvents.Filter(ev => ev.Type == MusicEventType.Note && ev.Length.Value > Rhythm.MinTrailDuration).Sum(ev => Rhythm.RawPointsPerTrailSecond * ev.Length.Value));
                    break;
                }

                rawPlatinumScore = GetRawPlatinumScore();
                lives.Setup(GetMaxNLives());
                break;

            case GameType.Choice:
            case GameType.Math:
                if (!isInfinite)
                {
                    // Choice and Math count measures as total; outside infinite mode their score
                    // comes from time, not from rawPlatinumScore.
                    total = songLastingEvents.GetMeasureCount();
                    break;
                }

                rawPlatinumScore = GetRawPlatinumScore();
                break;

            case GameType.Puzzle:
                break;

            default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
        }

		// The widgets are switched on before ResetScores writes their first values.
		SetupObjectsFromScoreType();
		ResetScores();
	}

	/// <summary>
	/// Timed normal games show only the clock; untimed normal games show totem and text; infinite
	/// games show totem and text, plus the clock for timed types.
	/// </summary>
	private void SetupObjectsFromScoreType()
	{
		bool isTimed = IsTimed();
		totem.SetActive(isInfinite || !isTimed);
		text.SetActive(isInfinite || !isTimed, !isInfinite && !isTimed);
		clock.SetActive(isTimed);
	}

	/// <summary>
	/// Normal timed games start at the best medal with no penalty and lose medals over time; every
	/// other mode starts at the lowest medal with zero points and climbs. Infinite Drum and Rhythm
	/// also refill their lives.
	/// </summary>
	public void ResetScores()
	{
		nCorrect = 0;
		nIncorrect = 0;
		nIgnored = 0;
		switch (gameType)
		{
			case GameType.Drum:
			case GameType.Rhythm:
				medalIndex = 0;
				rawScore = 0f;
				totem.SetImages(0, medals, medalIndex);
				if (!isInfinite)
				{
					text.SetText(0, UserProfile.Active.Difficulty.MaxScore());
				}
				else
				{
					text.SetText(0);
					nLives = GetMaxNLives();
					lives.SetLives(nLives);
				}

				break;

			case GameType.Choice:
			case GameType.Math:
			case GameType.Puzzle:
				timeElapsed = 0f;
				clock.Reset();
				if (!isInfinite)
				{
					medalIndex = medals.Count - 1;
					penaltyTime = 0f;
					totem.SetSprite(medals[medalIndex]);
				}
				else
				{
					medalIndex = 0;
					rawScore = 0f;
					text.SetText(0);
					totem.SetImages(0, medals, medalIndex);
				}

				break;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	public float GetScore()
	{
		// Infinite score is raw points times the difficulty's multiplier. Otherwise a ratio is
		// scaled to the difficulty's MaxScore: raw over platinum points for Drum and Rhythm, the
		// time-based ratio for timed games, and for Choice and Math at the lowest medal half the
		// fraction of correct answers. E.g. 6 of 12 correct at medal 0 gives 0.25 of MaxScore.
		if (isInfinite)
		{
            return Mathf.Round(rawScore * UserProfile.Active.Difficulty.InfiniteScoreMultiplier());
		}

		float scoreRatio;
		switch (gameType)
		{
			case GameType.Drum:
			case GameType.Rhythm:
				scoreRatio = rawScore / rawPlatinumScore;
				break;

			case GameType.Choice:
			case GameType.Math:
				if (medalIndex == 0)
				{
					scoreRatio = (nCorrect / (float)total) * .5f;
					break;
				}
				
				scoreRatio = CalculateScoreRatioFromTime(timeElapsed + penaltyTime, GetTimePerMedal(), medals, out _);
				break;

			case GameType.Puzzle:
				scoreRatio = CalculateScoreRatioFromTime(timeElapsed + penaltyTime, GetTimePerMedal(), medals, out _);
				break;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
		return Mathf.Round(scoreRatio * UserProfile.Active.Difficulty.MaxScore());
	}

	public float GetPlatinumScore()
	{
		if (isInfinite)
		{
            return Mathf.Round(rawPlatinumScore * UserProfile.Active.Difficulty.InfiniteScoreMultiplier());
		}

		return UserProfile.Active.Difficulty.MaxScore();
	}

	public static float CalculatePlatinumScore(ExerciseInfo exerciseInfo, Difficulty difficulty)
	{
        // Static counterpart of GetPlatinumScore, used by the level-info overlay without a running
        // game; Puzzle in infinite mode throws.
        if (!exerciseInfo.IsInfinite())
        {
            return difficulty.MaxScore();
        }

		float rawPlatinumScore;
		switch (exerciseInfo.GameType)
		{
            case GameType.Drum:
                rawPlatinumScore = Drum.RawPlatinumScore;
                break;

            case GameType.Rhythm:
                rawPlatinumScore = Rhythm.RawPlatinumScore;
                break;

            case GameType.Choice:
                rawPlatinumScore = Choice.RawPlatinumScore;
                break;

            case GameType.Math:
                rawPlatinumScore = Math.RawPlatinumScore;
                break;

            default:
				throw new Exception($"Unknown {exerciseInfo.GameType.GetType()} {exerciseInfo.GameType}");
		}
		return Mathf.Round(rawPlatinumScore * difficulty.InfiniteScoreMultiplier());
	}

	public bool IsInfinite()
	{
		return isInfinite;
	}

	public float GetTime()
	{
		return timeElapsed;
	}

	public int GetCorrect()
	{
		return nCorrect;
	}

	public int GetIncorrect()
	{
		return nIncorrect;
	}

	public int GetIgnored()
	{
		return nIgnored;
	}

	public MedalType GetMedal()
	{
		// Timed normal games start at the best medal; all other modes start at the lowest.
		return medals[medalIndex].Type;
	}

	/// <summary>
	/// Return the total possible score
	/// </summary>
	/// <returns></returns>
	public int GetTotal()
	{
		// -1 means there is no fixed total in infinite mode.
		return isInfinite ? -1 : total;
	}
    #endregion

	public void PlayTimer()
	{
		clock.PlayTimer();
	}

	public void PauseTimer()
	{
		clock.PauseTimer();
	}

    #region Add Score
	public void AddCorrect(float ratio = 1f)
	{
		// ratio scales the points, e.g. 0.5 gives Drum 5 raw points. Normal Choice and Math only
		// count the answer, since their score comes from time.
		nCorrect++;
		switch (gameType)
		{
			case GameType.Drum:
			case GameType.Rhythm:
				AddScoreFromMultiplier(ratio);
				break;

			case GameType.Choice:
			case GameType.Math:
				if (isInfinite)
				{
					AddScoreFromMultiplier(ratio);
				}
				break;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	public void AddIncorrect()
	{
		// Normal Drum loses 10 raw points per wrong hit and Rhythm 5, never going below 0; in
		// infinite mode both lose a life. Normal Choice adds 2.2 medal spans of penalty, e.g. 3 s
		// per medal at multiplier 1 gives 6.6 s; infinite Choice ends at the first mistake.
		nIncorrect++;
		switch (gameType)
		{
			case GameType.Drum:
				if (!isInfinite)
				{
					AddScoreFromMultiplier(-Drum.IncorrectHitMultiplier);
					break;
				}

				SubtractLife();
				break;

			case GameType.Rhythm:
				if (!isInfinite)
				{
					AddScoreFromMultiplier(-Rhythm.IncorrectHitMultiplier);
					break;
				}

				SubtractLife();
				break;

			case GameType.Choice:
				if (!isInfinite)
				{
					AddTimePenalty(GetTimePerMedal() * Choice.TimePenaltyMultiplier);
					break;
				}

				Events.Raise(new NoLivesLeftEvent());
				break;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	public void AddIgnored()
	{
		// A missed note costs nothing in normal mode and one life in infinite mode.
		nIgnored++;
		switch (gameType)
		{
			case GameType.Drum:
				if (isInfinite)
				{
					SubtractLife();
				}
				break;

			case GameType.Rhythm:
				if (isInfinite)
				{
					SubtractLife();
				}
				break;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

    /// <summary>
	/// Adds progress to the progress bar
	/// Used for holds and trails
	/// </summary>
	/// <param name="ratio"></param>
	public void AddSecondaryProgress(float ratio = 1f)
	{
		// Rhythm trails earn 10 raw points per unit of ratio, so 0.5 adds 5 raw points.
		switch (gameType)
		{
			case GameType.Rhythm:
				AddScore(ratio * Rhythm.RawPointsPerTrailSecond);
				break;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	private void AddScoreFromMultiplier(float multiplier = 1)
	{
		switch (gameType)
		{
			case GameType.Drum:
				AddScore(multiplier * Drum.RawPointsPerNote);
				break;

			case GameType.Rhythm:
				AddScore(multiplier * Rhythm.RawPointsPerNote);
				break;

			case GameType.Choice:
				AddScore(multiplier * Choice.RawPointsPerAnswer);
				break;

			case GameType.Math:
				AddScore(multiplier * Math.RawPointsPerAnswer);
				break;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	private void AddScore(float scoreToAdd)
	{
		// Clamped at zero so penalties cannot push the score negative; ProcessScore then refreshes
		// the text and medals.
		rawScore += scoreToAdd;
		if (rawScore < 0f)
		{
			rawScore = 0f;
		}

		ProcessScore();
	}

	private void AddTimePenalty(float timeToAdd)
	{
		penaltyTime += timeToAdd;
		ProcessTime();
	}

	private void SubtractLife()
	{
		// Once lives reach 0, every further call raises NoLivesLeftEvent again.
		nLives--;
		lives.SetLives(nLives);
		if (nLives <= 0)
		{
			Events.Raise(new NoLivesLeftEvent());
		}
	}
    #endregion

    #region Process
	private void ProcessTime()
	{
		if (!isInfinite)
		{
			// Normal mode: recomputes the time ratio, drops one medal for each threshold the ratio
			// has fallen below, and sets the clock to the time left in the current medal.
			float scoreRatio = CalculateScoreRatioFromTime(timeElapsed + penaltyTime, GetTimePerMedal(), medals, out float scoreRatioThisMedal);

			// Check if medal dropped
			bool hasDroppedMedal = false;
			while (medalIndex > 0 && scoreRatio < medals[medalIndex].MinScoreRatio)
			{
				medalIndex--;
				hasDroppedMedal = true;
			}

			if (hasDroppedMedal)
			{
				totem.SetSprite(medals[medalIndex]);
				totem.Pop();
                SoundsPlayer.PlaySound(scoreChangeSound, UserProfile.Active.AmbienceVolume);
			}

			clock.SetClockRatio(1f - scoreRatioThisMedal);

			// Choice and Math stop once the lowest medal is reached; for Puzzle,
			// DoEndOnLastMedalReached returns false.
			if (scoreRatio == 0 || (medalIndex == 0 && DoEndOnLastMedalReached()))
			{
				TerminateClock();
			}

			return;
		}

		// Infinite
		float maxScore = GetRawMaxScore() / UserProfile.Active.Difficulty.MaxScoreMultiplier();
		// Infinite mode fills the clock toward TotalTimeForInfiniteLevel divided by the difficulty
		// multiplier, e.g. 20 s for Choice at multiplier 1, and stops when it is spent.
		clock.SetClockRatio(timeElapsed / maxScore);
		if (timeElapsed >= maxScore)
		{
			TerminateClock();
		}
	}

	private void TerminateClock()
	{
		// Pauses and hides the clock, then raises NoTimeLeftEvent.
		clock.PauseTimer();
		clock.SetActive(false);
		Events.Raise(new NoTimeLeftEvent());
	}

	private void ProcessScore()
	{
		// progress is measured against platinum: infinite raw points over rawPlatinumScore, or
		// normal Drum and Rhythm score over MaxScore. Normal timed games leave it at 0 and only
		// refresh the totem.
		float progress = 0f;

		bool hasIncreasedMedal;

		// Infinite
		if (isInfinite)
		{
			progress = rawScore / rawPlatinumScore;

			float score = GetScore();
			text.SetText(score);
		}

		else
		{
			switch (gameType)
			{
				case GameType.Drum:
				case GameType.Rhythm:
					float score = GetScore();
					float maxScore = UserProfile.Active.Difficulty.MaxScore();
					progress = score / maxScore;
					text.SetText(score, maxScore);
					break;

				case GameType.Choice:
				case GameType.Math:
				case GameType.Puzzle:
					break;

				default:
					throw new Exception($"Unknown {gameType.GetType()} {gameType}");
			}
		}

		hasIncreasedMedal = false;
		// Can climb several medals in one call; the rising sound plays once, for the highest medal
		// reached.
		while (medalIndex < medals.Count - 1 && progress >= medals[medalIndex + 1].MinScoreRatio)
		{
			medalIndex++;
			hasIncreasedMedal = true;
		}

		if (hasIncreasedMedal)
		{
			SoundsPlayer.PlaySound(Resources.Load<AudioClip>("Score Sounds/Rising Score " + medals[medalIndex].Type.ToString()), UserProfile.Active.AmbienceVolume);
            totem.Pop();
		}

		totem.SetImages(progress, medals, medalIndex);
	}
    #endregion

	/// <summary>
	/// Return the score ratio reached for the time spent
	/// </summary>
	/// <returns></returns>
	private static float CalculateScoreRatioFromTime(float time, float timePerMedal, List<Medal> medals, out float scoreRatioThisMedal)
	{
		// Walks down from the best medal. Each medal lasts timePerMedal divided by its
		// MinScoreRatio, the lowest one timePerMedal / 0.35, and whole spans are subtracted until
		// time falls inside one. E.g. with timePerMedal 3 and a best-medal ratio of 1.0, the best
		// medal lasts 3 s, and at 4 s the next medal is 1 s into its span.
		int index = medals.Count - 1;
		float spentTime = 0f;
		float timeForThisMedal = timePerMedal / medals[index].MinScoreRatio;
		while (index > 0 && time > spentTime + timeForThisMedal)
		{
			spentTime += timeForThisMedal;
			index--;

			// Medals above the lowest
			if (index > 0)
			{
				timeForThisMedal = timePerMedal / medals[index].MinScoreRatio;
			}

			// The lowest medal
			else if (index == 0)
			{
				timeForThisMedal = timePerMedal / .35f;
			}

			// Out of range
			else
			{
				timeForThisMedal = float.PositiveInfinity;
			}
		}

		// Calculate clock ratio
		float timeSpentThisMedal = time - spentTime;
		// The fraction of the current medal's span still left: 1 on entering it and 0 at its end;
		// in the lowest medal it can go below 0, because the loop never leaves index 0.
		scoreRatioThisMedal = 1f - ((timeSpentThisMedal) / timeForThisMedal);
		if (index < 0)
		{
			return 0f;
		}

		// Lerp fill
		float lowerMinScoreRatio = medals[index].MinScoreRatio;
		// Interpolates from this medal's threshold toward the next one's, so more time left gives
		// a ratio nearer the higher threshold; Lerp clamps, so the lowest medal never falls below
		// its own threshold.
		float higherMinScoreRatio = (index < medals.Count - 1) ? medals[index + 1].MinScoreRatio : lowerMinScoreRatio;
		return Mathf.Lerp(lowerMinScoreRatio, higherMinScoreRatio, scoreRatioThisMedal);
	}

    #region Events
    private void OnDifficultyChange(DifficultyChangeEvent ev)
    {
        // A difficulty change alters MaxScore, so the displayed score and the medal are
        // recomputed.
        ProcessScore();
    }

    private void OnLanguageChanged()
    {
        text.UpdateText();
    }

	private void OnDisplayObjects(SetActiveObjectsEvent ev)
	{
		if (gameObject.activeSelf != ev.Active)
		{
			gameObject.SetActive(ev.Active);
		}
	}
    #endregion

    #region Game Type Values
	private float GetRawMaxScore()
	{
		// Returns seconds: the time budget of an infinite Choice or Math level.
		switch (gameType)
		{
			case GameType.Choice:
				return Choice.TotalTimeForInfiniteLevel;

			case GameType.Math:
				return Math.TotalTimeForInfiniteLevel;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	private float GetRawPlatinumScore()
	{
		switch (gameType)
		{
			case GameType.Drum:
				return Drum.RawPlatinumScore;

			case GameType.Rhythm:
				return Rhythm.RawPlatinumScore;

			case GameType.Choice:
				return Choice.RawPlatinumScore;

			case GameType.Math:
				return Math.RawPlatinumScore;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	private int GetMaxNLives()
	{
		switch (gameType)
		{
			case GameType.Drum:
				return Drum.MaxNLives;

			case GameType.Rhythm:
				return Rhythm.MaxNLives;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	private float GetRawTimePerMedal()
	{
		switch (gameType)
		{
			case GameType.Choice:
				return Choice.RawTimePerMedal;

			case GameType.Math:
				return Math.RawTimePerMedal;

			case GameType.Puzzle:
				return Puzzle.RawTimePerMedal;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	private bool DoEndOnLastMedalReached()
	{
		switch (gameType)
		{
			case GameType.Choice:
			case GameType.Math:
				return true;

			case GameType.Puzzle:
				return false;

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	private float GetTimePerMedal()
	{
		// A larger MaxScoreMultiplier shortens each medal, e.g. Math's 12 s becomes 6 s at
		// multiplier 2.
		return GetRawTimePerMedal() / UserProfile.Active.Difficulty.MaxScoreMultiplier();
	}

	private bool IsTimed()
	{
		return gameType == GameType.Choice || gameType == GameType.Math || gameType == GameType.Puzzle;
	}
    #endregion

    private static class Drum
    {
        public const float RawPointsPerNote = 10f;
        public const float IncorrectHitMultiplier = 1f;
        public const float RawPlatinumScore = 1200f;
        public const int MaxNLives = 3;
    }

    private static class Rhythm
    {
        public const float RawPointsPerNote = 10f;
        public const float RawPointsPerTrailSecond = 10f;
        /// <summary>
        /// A wrong Rhythm hit costs half a note, 5 raw points.
        /// </summary>
        public const float IncorrectHitMultiplier = .5f;
        public const float RawPlatinumScore = 1600f;
        public const int MaxNLives = 3;
        /// <summary>
        /// Trails of 0.55 s or less add nothing to the normal-mode platinum score.
        /// </summary>
        public const float MinTrailDuration = .55f;
    }

    private static class Choice
    {
        public const float RawTimePerMedal = 3f;
        /// <summary>
        /// A wrong answer costs 2.2 times the per-medal time.
        /// </summary>
        public const float TimePenaltyMultiplier = 2.2f;
        public const int RawPointsPerAnswer = 100;
        public const float RawPlatinumScore = 2000f;
        public const float TotalTimeForInfiniteLevel = 20f;
    }

    private static class Math
    {
        public const float RawTimePerMedal = 12f;
        public const int RawPointsPerAnswer = 100;
        public const float RawPlatinumScore = 1200f;
        public const float TotalTimeForInfiniteLevel = 23f;
    }

    private static class Puzzle
    {
        public const float RawTimePerMedal = 12f;
    }
}
