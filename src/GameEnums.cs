/// <summary>
/// Plain enumerations for difficulty, game mode, item transform kind and medal tier, each with
/// explicit integer values.
/// </summary>
public enum Difficulty
{
    Easy = 0,
    Normal = 1,
    Hard = 2,
}

public enum GameType
{
    Drum = 0,
    Rhythm = 1,
    Choice = 2,
    Math = 3,
    Rain = 4,
    Puzzle = 5,
}

[System.Serializable]
public enum ItemType
{
    Move = 0,
    Scale = 1,
    Rotate = 2,
}

public enum MedalType
{
    Wood = 0,
    Bronze = 1,
    Silver = 2,
    Gold = 3,
    Platinum = 4,
    None = 5,
}
