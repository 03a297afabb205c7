/*
 * Adds an overlay to scene transitions that shows the exercise being entered: totem and level
 * name, or "tutorial", and a totem-piece sprite for its game type and current medal. The overlay
 * fades in with the old scene's fade-out and out with the new scene's fade-in, but only when
 * Overlord.CurrentExercise is set. It is reset to transparent on setup and when a transition is
 * killed.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SceneLoaderWithLevelInfo : SceneLoader
{
    [SerializeField] private CanvasGroup fadableLevelInfo;
    [SerializeField] private Image levelTotem;
    [SerializeField] private TextMeshProUGUI levelText;

    protected override void Setup()
    {
        fadableLevelInfo.alpha = 0f;

        base.Setup();
    }

    protected override IEnumerator OldSceneFadeOut(float oldSceneFadeOutDuration)
    {
        if (Overlord.CurrentExercise != null)
        {
            // The fields are filled before the fade-in starts, so the overlay appears already
            // complete.
            SetupLevelInfo();

            // The fade is not awaited; it runs alongside the base fade and lasts just as long.
            fadableLevelInfo.DOFade(1f, oldSceneFadeOutDuration);
        }

        yield return base.OldSceneFadeOut(oldSceneFadeOutDuration);
    }

    protected override IEnumerator NewSceneFadeIn(float newSceneFadeInDuration)
    {
        if (Overlord.CurrentExercise != null)
        {
            fadableLevelInfo.DOFade(0f, newSceneFadeInDuration);
        }

        yield return base.NewSceneFadeIn(newSceneFadeInDuration);
    }

    protected override void KillTransition()
    {
        // The overlay is hidden again, so a fade that was cut short does not leave it half visible.
        fadableLevelInfo.DOKill();
        fadableLevelInfo.alpha = 0f;

        base.KillTransition();
    }

    private void SetupLevelInfo()
    {
        var exerciseInfo = Overlord.CurrentExercise;

        var score = GetExerciseScore(exerciseInfo);
        var medalType = GetExerciseMedal(exerciseInfo, score);

        SetupLevelInfoFields(exerciseInfo, medalType);
    }

    private ExerciseScore GetExerciseScore(ExerciseInfo exerciseInfo)
    {
        // The key has the form "totem/exercise", e.g. "3/5".
        var path = $"{exerciseInfo.TotemNum}/{exerciseInfo.ExerciseNum}";

        return UserProfile.Active.GetScore(path, exerciseInfo.GameType);
    }

    private MedalType GetExerciseMedal(ExerciseInfo exerciseInfo, ExerciseScore score)
    {
        // No stored score counts as 0, which gives whatever medal ScoreMedal assigns to 0.
        var scoreValueForDisplay = (score == null) ? 0f : score.Value;

        var maxScore = ScoreController.CalculatePlatinumScore(exerciseInfo, UserProfile.Active.Difficulty);

        return ScoreMedal.GetMedalType(exerciseInfo, scoreValueForDisplay, maxScore);
    }

    private void SetupLevelInfoFields(ExerciseInfo ex, MedalType medalType)
    {
        SetupLevelText(ex);
        SetupTotemPiece(ex, medalType);
    }

    private void SetupLevelText(ExerciseInfo ex)
    {
        if (Overlord.IsTutorial)
        {
            levelText.text = Language.Get("tutorial");
        }
        else
        {
            // The totem number is written as a Roman numeral in the "totem-x" text, then joined to
            // the level name with ": ".
            var fullTotemNum = string.Format(Language.Get("totem-x"),  RVUtils.ConvertToRomanNumeral(ex.TotemNum));

            var levelName = Progress.GetExerciseName(ex, false);

            levelText.text = fullTotemNum + ": " + levelName;
        }
    }

    private void SetupTotemPiece(ExerciseInfo ex, MedalType medalType)
    {
        // The resource name under Totem Pieces is the GameType and MedalType names joined by a
        // space; Resources.Load gives null if none matches.
        var path = $"Totem Pieces/{ex.GameType} {medalType}";

        levelTotem.sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>(path);
    }
}
