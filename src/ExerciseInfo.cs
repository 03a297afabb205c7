public class ExerciseInfo {

    public int TotemNum;
    public int ExerciseNum;
    public GameType GameType;

    /// <summary>
    /// Only totems up to 8 show a sheet, and only for Drum and Rhythm games.
    /// </summary>
    public bool HasVisibleSheet() {
        return TotemNum <= Progress.NumberOfStoryTotems && (GameType == GameType.Drum || GameType == GameType.Rhythm);
    }

    public bool HasTutorial() {
        return TotemNum <= Progress.NumberOfStoryTotems && GameType != GameType.Puzzle;
    }

    /// <summary>
    /// Totem 9 alone is infinite; it also has no tutorial and no visible sheet.
    /// </summary>
    public bool IsInfinite() {
        return TotemNum == Progress.NumberOfTotemsTotal;
    }

    public string GetID() {
        return string.Format("{0}/{1}", TotemNum, ExerciseNum);
    }
}
