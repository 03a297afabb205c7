/*
 * Parses a GameType from its exact, case-sensitive enum name. An unknown name throws
 * ArgumentException.
 */
using System;

public static class GameTypeUtils {
    public static GameType GetFromString(string gameType) {
        return (GameType)Enum.Parse(typeof(GameType), gameType);
    }
}
