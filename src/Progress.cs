/*
 * Builds, in the static constructor, a table of exercises indexed by totem and then by position,
 * and uses it to move the player through the game. Story totems 1 to 8 are read from one text
 * resource each, and a ninth, extra totem is filled in code with four fixed exercises, so the
 * lists must be added in that order for TotemNum - 1 to index them. GetExerciseAfter walks this
 * table. EnterExercise records the chosen exercise on Overlord and loads its scene.
 * SaveScoreIfBetter stores a better score and moves the active profile's Level and SubLevel on to
 * the next exercise when a medal was won or the game is a puzzle.
 */
using System;
using System.Collections.Generic;

public static class Progress
{
    /// <summary>
    /// The outer index is TotemNum - 1 and each inner list keeps the order it was loaded in; the
    /// lookups here take a 1-based totem number, so a number outside 1..9 throws.
    /// </summary>
    public static readonly List<List<ExerciseInfo>> AllExercises = new List<List<ExerciseInfo>>(); // Totem num x Exercise num

    public const int NumberOfStoryTotems = 8;
    public const int NumberOfExtraTotems = 1;
    /// <summary>
    /// Nine totems: eight story totems and then the extra one, which always has the number
    /// NumberOfTotemsTotal.
    /// </summary>
    public const int NumberOfTotemsTotal = NumberOfStoryTotems + NumberOfExtraTotems;

    /// <summary>
    /// Runs once, before Progress is first used; a missing or malformed levels resource throws
    /// here, and the type then fails with TypeInitializationException on every later access.
    /// </summary>
    static Progress()
    {
        SetupAllExercises();
    }

    /// <summary>
    /// Returns the next exercise in the same totem, else the first exercise of the next totem, else
    /// a past-the-end value with TotemNum 10 and ExerciseNum 0. E.g. the last exercise of totem 3
    /// gives AllExercises[3][0], the first exercise of totem 4.
    /// </summary>
    public static ExerciseInfo GetExerciseAfter(ExerciseInfo ex)
    {
        var currentTotem = AllExercises[ex.TotemNum - 1];
        // The exercise's position in its totem: the extra totem's exercises are numbered from 1.
        var index = currentTotem.FindIndex(e => e.ExerciseNum == ex.ExerciseNum);
        
        // If ExerciseNum is not found, FindIndex gives -1, which is below Count - 1 for a
        // non-empty totem, so the totem's first exercise is returned through index + 1 = 0.
        if (index >= currentTotem.Count - 1)
        {
            // Go to next totem
                
            if (ex.TotemNum == Progress.NumberOfTotemsTotal)
            {
                // Go to end
                return new ExerciseInfo
                {
                    TotemNum = NumberOfTotemsTotal + 1,
                    ExerciseNum = 0
                };
            }
            else
            {
                var nextTotem = ex.TotemNum + 1;
                currentTotem = AllExercises[nextTotem - 1];

                // Expects the next totem to hold at least one exercise; an empty list throws here.
                return currentTotem[0];
            }
        }
                
        return currentTotem[index + 1];
    }

    /// <summary>
    /// Builds an ExerciseInfo from the given parts without checking them against AllExercises.
    /// </summary>
    public static ExerciseInfo GetExerciseInfo(int totemId, int exerciseNum, GameType gameType)
    {
        return new ExerciseInfo
        {
            TotemNum = totemId,
            ExerciseNum = exerciseNum,
            GameType = gameType
        };
    }

    /// <summary>
    /// Records ex as the current exercise and forces tutorial mode the first time the profile plays
    /// Drum, Rhythm, Choice or Math; Rain and Puzzle never force it. A caller's isTutorial = true
    /// is always kept. A GameType not listed below loads no scene but still sets CurrentExercise
    /// and IsTutorial.
    /// </summary>
    public static void EnterExercise(ExerciseInfo ex, bool isTutorial = false)
    {
        Overlord.CurrentExercise = ex;

        switch (ex.GameType)
        {

            case GameType.Drum:
                if (UserProfile.Active.IsFirstTimeDrum)
                    isTutorial = true;

                break;


            case GameType.Rhythm:
                if (UserProfile.Active.IsFirstTimeRhythm)
                    isTutorial = true;

                break;


            case GameType.Choice:
                if (UserProfile.Active.IsFirstTimeChoice)
                    isTutorial = true;

                break;


            case GameType.Math:
                if (UserProfile.Active.IsFirstTimeMath)
                    isTutorial = true;

                break;
        }

        // Set before LoadScene, so the flag is already final when the scene load is requested.
        Overlord.IsTutorial = isTutorial;


        switch (ex.GameType)
        {
            case GameType.Drum:
                SceneLoader.LoadScene(SceneId.DrumGame);
                return;


            case GameType.Rhythm:
                SceneLoader.LoadScene(SceneId.RhythmGame);
                return;


            case GameType.Choice:
                SceneLoader.LoadScene(SceneId.ChoiceAnswerGame);
                return;


            case GameType.Math:
                SceneLoader.LoadScene(SceneId.MathGame);
                return;


            case GameType.Rain:
                SceneLoader.LoadScene(SceneId.RainGame);
                return;


            case GameType.Puzzle:
                SceneLoader.LoadScene(SceneId.PuzzleGame);
                return;
        }
    }

    public static List<ExerciseInfo> GetExercisesOfTotem(int totemId)
    {
        return AllExercises[totemId - 1];
    }

    /// <summary>
    /// Every puzzle gets the same localized name with no number. Extra-totem exercises are numbered
    /// in Roman numerals and story exercises in decimal. With isShort only the number is returned;
    /// otherwise it is inserted into the "level-x" format string.
    /// </summary>
    public static string GetExerciseName(ExerciseInfo ex, bool isShort)
    {
        if (ex.GameType == GameType.Puzzle)
        {
            return Language.Get("short-game-type-Puzzle");
        }

        var numAsString = ex.TotemNum > NumberOfStoryTotems ? RVUtils.ConvertToRomanNumeral(ex.ExerciseNum) : ex.ExerciseNum.ToString();

        if (isShort)
        {
            return numAsString;
        }
        else
        {
            return string.Format(Language.Get("level-x"), numAsString);
        }
    }

    /// <summary>
    /// Two independent steps: store the score if it beats the old best, then unlock the next
    /// exercise if a medal was earned or the game is a puzzle.
    /// </summary>
    public static void SaveScoreIfBetter(ExerciseInfo exerciseInfo, ExerciseScore score, ExerciseScore oldBestScore, ScoreController scoreController, GameType gameType)
    {
        var profile = UserProfile.Active;
        
        // A null oldBestScore counts as beaten, but a score of zero or less is still never stored.
        var newHighscore = oldBestScore == null || score.Value > oldBestScore.Value;


        if (newHighscore)
        {
            bool zero = score.Value <= 0f;
            
            if (!zero)
            {
                // The key comes from Overlord.CurrentExercisePath, not from the exerciseInfo
                // argument.
                var path = Overlord.CurrentExercisePath;
            
                profile.SetScore(path, score);

                profile.SaveScores();
            }
            
        }
        
        if (scoreController.GetMedal() != MedalType.None || gameType == GameType.Puzzle)
        {
            // The next exercise is worked out from Overlord.CurrentExercise, as last set by
            // EnterExercise.
            var nextEx = GetExerciseAfter(Overlord.CurrentExercise);

            if (profile.Level <= nextEx.TotemNum)
            {
                

                // Progress only moves forward: Level is compared first, and SubLevel counts only
                // within the same totem. E.g. with Level 3 and SubLevel 5, a next exercise of 3/6
                // sets SubLevel 6; 4/1 sets Level 4, SubLevel 1 and JustLeveledUp; replaying an
                // earlier exercise changes nothing.
                if (profile.Level < nextEx.TotemNum || profile.SubLevel < nextEx.ExerciseNum)
                {
                    if (profile.Level != nextEx.TotemNum)
                    {
                        profile.Level = nextEx.TotemNum;
                        
                        profile.JustLeveledUp = true;

                        // Level 9 is the extra totem, so reaching it means the eight story totems
                        // are finished.
                        if (profile.Level == NumberOfStoryTotems + 1)
                        {
                            InformationDialog.Create(Language.Get("story-finished"));
                        }
                    }
                    profile.SubLevel = nextEx.ExerciseNum;

                    // The profile is saved only when Level or SubLevel has changed.
                    profile.Save();
                }
                
            }
        }
    }

    /// <summary>
    /// Story totems must come first so that each list sits at index TotemNum - 1.
    /// </summary>
    private static void SetupAllExercises()
    {
        SetupStoryExercises();
        SetupExtraExercises();
    }

    private static void SetupStoryExercises()
    {
        // Totems are loaded in order from 1 to 8, so each list is added at index totemNum - 1.
        for (var totemNum = 1; totemNum <= Progress.NumberOfStoryTotems; totemNum++)
        {
            var totemExercises = new List<ExerciseInfo>();

            // Each line of Exercises/N/levels reads "number,gametype". A blank line, such as after
            // a trailing newline, makes int.Parse or fields[1] throw inside the static
            // constructor.
            var lines = UnityEngine.Resources.Load<UnityEngine.TextAsset>(string.Format("Exercises/{0}/levels", totemNum)).text.Split(new char[] { '\n' });

            for (int j = 0; j < lines.Length; j++)
            {
                // fields[0] is the exercise number and fields[1] the game type name; the name has
                // all characters after the first lower-cased before lookup, e.g. "RHYTHM" becomes
                // "Rhythm".
                string[] fields = lines[j].Split(new char[] { ',' });
                string subLevel = fields[0].Trim();
                GameType gameType = GameTypeUtils.GetFromString(ToTitleCase(fields[1].Trim()));
                // ExerciseNum comes from the file, not from the line's position, while
                // GetExerciseAfter follows list order.
                int exerciseNum = int.Parse(subLevel);
                ExerciseInfo item = new ExerciseInfo();
                item.TotemNum = totemNum;
                item.ExerciseNum = exerciseNum;
                item.GameType = gameType;
                totemExercises.Add(item);
            }

            AllExercises.Add(totemExercises);
        }
    }

    /// <summary>
    /// The extra totem is built in code, with Drum, Rhythm, Choice and Math as exercises 1 to 4.
    /// </summary>
    private static void SetupExtraExercises()
    {
        var totemNum = Progress.NumberOfTotemsTotal;

        var extraExercises = new List<ExerciseInfo>
        {
            new ExerciseInfo
            {
                GameType = GameType.Drum,
                ExerciseNum = 1,
                TotemNum = totemNum
            },
            new ExerciseInfo
            {
                GameType = GameType.Rhythm,
                ExerciseNum = 2,
                TotemNum = totemNum
            },
            new ExerciseInfo
            {
                GameType = GameType.Choice,
                ExerciseNum = 3,
                TotemNum = totemNum
            },
            new ExerciseInfo
            {
                GameType = GameType.Math,
                ExerciseNum = 4,
                TotemNum = totemNum
            }
            
        };

        AllExercises.Add(extraExercises);
    }

    /// <summary>
    /// Keeps the first character as it is and lower-cases the rest, so "drum" stays "drum" and
    /// "DRUM" becomes "Drum".
    /// </summary>
    private static string ToTitleCase(string text)
    {
        return text[0].ToString() + text.Substring(1).ToLower();
    }
}
