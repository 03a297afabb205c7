/*
 * Holds static state for the running exercise; CurrentExercisePath gives a tutorial path while
 * IsTutorial is set, otherwise the exercise's ID.
 */
using UnityEngine;

public static class Overlord {
    
    public static string CurrentExercisePath => IsTutorial ? "Tutorial/" + CurrentExercise.GameType.ToString() + " Tutorial" : CurrentExercise.GetID();
    public static bool ComesFromOpening = false;
    public static bool ComesFromMainMenu = false;
    public static ExerciseInfo CurrentExercise = null;
    public static bool IsTutorial = false;
}
