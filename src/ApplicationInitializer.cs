/*
 * Runs once before the first scene loads to set up global state. It turns off Unity analytics and
 * performance reporting, initialises DOTween, and wires static hooks: clearing input contexts
 * before a scene unloads, a fixed button sound volume and the XOR key source for user data. It
 * then instantiates the event-system and application prefabs, which persist across scene loads,
 * and puts the scene loader under the application object.
 */
using DG.Tweening;
using RLToolkit.Audio;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class ApplicationInitializer
{
    /// <summary>
    /// Unity calls this static method automatically before any scene object's Awake runs, so no
    /// scene has to reference it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void OnBeforeSceneLoadRuntimeMethod()
    {
        // Disable Analytics
        Analytics.enabled = false;
        Analytics.deviceStatsEnabled = false;
        Analytics.limitUserTracking = true;
        PerformanceReporting.enabled = false;

        DOTween.Init();
        // Input contexts are cleared each time a scene is about to unload, so stale contexts do
        // not carry into the next scene.
        SceneLoader.OnBeforeSceneUnload += InputContextManager.ClearContexts;
        ButtonAddonsConfiguration.GetSoundsVolume = () => 0.5f;
        Userdata.GetXorKey = ProtectedData.GetUserdataXorKey;

        // Global stuff
        var events = Object.Instantiate(Resources.Load<GameObject>("Prefabs/[Event System]"));
        // Instantiate appends "(Clone)" to the name, so the name is reset to match the prefab.
        events.name = "[Event System]";
        Object.DontDestroyOnLoad(events);

        var application = Object.Instantiate(Resources.Load<GameObject>("Prefabs/[Application]"));
        application.name = "[Application]";
        Object.DontDestroyOnLoad(application);

        var sceneLoader = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Scene Loader"));
        sceneLoader.name = "Scene Loader";
        // Parenting under the persistent application object keeps the scene loader alive across
        // scene loads as well.
        sceneLoader.transform.SetParent(application.transform, false);


        SetupEditorStuff();
    }

    private static void SetupEditorStuff()
    {
    }

    /// <summary>
    /// Chooses a fixed exercise from the active scene's name. Because useConversionLevels is true,
    /// the first value of each pair applies: in the drum scene, for example, that is totem 3,
    /// exercise 4. A scene matching none of the checks leaves CurrentExercise unchanged.
    /// </summary>
    private static void SetLevelIfStartingInMiniGame()
    {
        var useConversionLevels = true;

        var sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == SceneId.PuzzleGame.ToSceneName())
        {
            Overlord.CurrentExercise = new ExerciseInfo
            {
                TotemNum = 1,
                ExerciseNum = 0,
                GameType =  GameType.Puzzle
            };
        }
        if (sceneName == SceneId.DrumGame.ToSceneName())
        {
            Overlord.CurrentExercise = new ExerciseInfo
            {
                TotemNum = useConversionLevels ? 3 : 9,
                ExerciseNum = useConversionLevels ? 4 : 1,
                GameType = GameType.Drum
            };
        }
        if (sceneName == SceneId.RhythmGame.ToSceneName())
        {
            Overlord.CurrentExercise = new ExerciseInfo
            {
                TotemNum = useConversionLevels ? 2 : 9,
                ExerciseNum = useConversionLevels ? 6 : 2,
                GameType = GameType.Rhythm
            };
        }
        if (sceneName == SceneId.ChoiceAnswerGame.ToSceneName())
        {
            Overlord.CurrentExercise = new ExerciseInfo
            {
                TotemNum = useConversionLevels ? 7 : 9,
                ExerciseNum = useConversionLevels ? 3 : 3,
                GameType = GameType.Choice
            };
        }
        if (sceneName == SceneId.MathGame.ToSceneName())
        {
            Overlord.CurrentExercise = new ExerciseInfo
            {
                TotemNum = useConversionLevels ? 7 : 9,
                ExerciseNum = useConversionLevels ? 4 : 4,
                GameType = GameType.Math
            };
        }
            
    }
}
