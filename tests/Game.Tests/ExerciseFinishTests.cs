/*
 * Checks what happens when an exercise ends: the finish dialog's texts, saved scores and progress,
 * retry and navigation, the level-up figures, the rate prompt and the story's ending. As in the
 * drum tests, GAME_DATA_DIR points at a fresh temp directory before the host starts, and Dispose
 * deletes it. Tests enter a totem's puzzle through Puzzle, then either solve it by clicking tiles
 * or fill its ScoreController with Count and pass it straight to one of ExerciseFinishedDialog's
 * Create_ methods, so a finish can be checked without playing. host.Wait runs frames between
 * clicks so that dialogs and scenes can appear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shared collection keeps this class from running at the same time as the drum tests,
    /// which use the same process-wide environment and profile state.
    /// </summary>
    [Collection("In-process game")]
    public class ExerciseFinishTests : IDisposable
    {
        /// <summary>
        /// A unique temp directory per test instance, so saved scores never mix between tests.
        /// </summary>
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        readonly List<string> output = new List<string>();
        readonly Host.GameHost host;

        public ExerciseFinishTests()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            host = new Host.GameHost(output.Add);
            host.Start();
        }

        /// <summary>
        /// Removes everything the game saved during the test.
        /// </summary>
        public void Dispose() => Directory.Delete(dataDir, true);

        static GameObject Find(string name) => Host.GameHost.FindActive(name);

        static string Text(string name) => Find(name)?.GetComponent<TMPro.TMP_Text>().text;

        static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        /// <summary>The puzzle of a totem (the first unless told) entered from the sheet by a player at that progress.</summary>
        ScoreController Puzzle(int level, int subLevel, int totem = 1)
        {
            // A fresh default profile at the given level and sub-level with no pending level-up;
            // the controller is looked up after host.Wait(2), once the exercise has loaded.
            UserProfile.Active = UserProfile.GetDefault();
            UserProfile.Active.Level = level;
            UserProfile.Active.SubLevel = subLevel;
            UserProfile.Active.JustLeveledUp = false;
            Progress.EnterExercise(Progress.GetExercisesOfTotem(totem)[0]);
            host.Wait(2);
            return UnityEngine.Object.FindObjectOfType<ScoreController>();
        }

        /// <summary>Clicks each misplaced tile and then the tile standing where it belongs (tile i in slot i, or in
        /// the slot that slotOf gives).</summary>
        void Solve(Func<int, int> slotOf = null)
        {
            // Local position of a slot on a 3×3 grid spaced 2 apart, row by row from the top left;
            // slot 4 is (0, 0) and slot 5 is (2, 0).
            Vector3 Slot(int i)
            {
                var slot = slotOf?.Invoke(i) ?? i;
                return new Vector3(-2 + 2 * (slot % 3), 2 - 2 * (slot / 3));
            }
            // Tiles in child order; tile i belongs in Slot(i).
            var tiles = Find("PuzzlePiecesParent").transform.Cast<Transform>().ToList();
            for (var i = 0; i < 9; i++)
            {
                // Finds the tile now standing in tile i's slot; clicking the two swaps them, so
                // each pass puts tile i home, and later passes see the updated positions.
                var other = tiles.First(t => Vector3.Distance(t.localPosition, Slot(i)) < 0.1f);
                if (other == tiles[i]) continue;
                host.Execute("click " + tiles[i].name);
                host.Execute("click " + other.name);
                host.Wait(1);
            }
            // Gives the solved puzzle time to end and show what follows.
            host.Wait(4);
        }

        /// <summary>An exercise's score counted by the scene's score controller, with its clock stopped.</summary>
        static ScoreController Count(ScoreController scores, int totem, int exercise, int correct, int incorrect, int ignored)
        {
            // Infinite exercises are set up without a song; the others get a fresh
            // SongLastingEvents.
            Overlord.CurrentExercise = Progress.GetExercisesOfTotem(totem).First(e => e.ExerciseNum == exercise);
            scores.Setup(Overlord.CurrentExercise.IsInfinite() ? null : new SongLastingEvents());
            // With the clock stopped, the elapsed time stays at zero, which the choice dialog
            // shows as "0:00".
            scores.PauseTimer();
            for (var i = 0; i < correct; i++) scores.AddCorrect();
            for (var i = 0; i < incorrect; i++) scores.AddIncorrect();
            for (var i = 0; i < ignored; i++) scores.AddIgnored();
            return scores;
        }

        [Fact]
        public void APuzzleSolvedShowsTheEarnedScoreSavesItEncodedAndRetryAndBackWork()
        {
            var scores = Puzzle(1, 1);
            Solve();

            var score = scores.GetScore();
            Assert.True(score > 0);
            Assert.Equal($"{score}/100 pts", Text("ScoreText"));
            // The puzzle score is saved under key "1/0" for the Puzzle game type.
            Assert.Equal(score, UserProfile.Active.GetScore("1/0", GameType.Puzzle).Value);
            // The scores file has no "Value" field, so the score is not saved as plain JSON.
            Assert.DoesNotContain("Value", File.ReadAllText(Path.Combine(dataDir, "Users/default/Scores/main.json")));
            // Solving the puzzle leaves the progress at level 1, sub-level 1.
            Assert.Equal((1, 1), (UserProfile.Active.Level, UserProfile.Active.SubLevel));

            host.Execute("click Retry");
            host.Wait(2);
            Assert.Null(Find("ScoreText"));
            // After Retry the controller is active again and its clock has been running.
            Assert.True(scores.gameObject.activeSelf && scores.GetTime() > 1);
            Solve();
            host.Execute("click Totems");
            host.Wait(2);
            Assert.Equal("Level Selection", Scene);
            Assert.NotNull(Find("Totem Details"));
        }

        [Fact]
        public void AtTheFrontierTheSolvedPuzzleFirstShowsTheLevelsNewFiguresAndTotemTwosLikeTilesMayStaySwapped()
        {
            Puzzle(2, 0, totem: 2);
            // Tiles 0 and 3 are left in each other's slots, which this totem accepts as solved.
            Solve(i => i == 0 ? 3 : i == 3 ? 0 : i);

            // At the frontier the figure library appears before any finish dialog, and Done only
            // shows on the last figure.
            Assert.Null(UnityEngine.Object.FindObjectOfType<ExerciseFinishedDialog>());
            Assert.Equal("Two quavers", Text("title"));
            Assert.Contains(output, l => l.StartsWith("sound: Eighth_v"));
            Assert.Null(Find("Done"));
            host.Execute("click Next Figure");
            host.Wait(1);
            Assert.Equal("Quaver", Text("title"));
            host.Execute("click Done");
            host.Wait(2);
            Assert.Null(UnityEngine.Object.FindObjectOfType<FigureLibraryDialog>());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<ExerciseFinishedDialog>());
            // Progress moves on to level 2, sub-level 1.
            Assert.Equal((2, 1), (UserProfile.Active.Level, UserProfile.Active.SubLevel));
        }

        [Fact]
        public void APauseStopsTheClockAndARestartWarningRestarts()
        {
            var scores = Puzzle(1, 1);
            host.Execute("click Pause");
            var time = scores.GetTime();
            host.Wait(2);
            // While paused, two seconds of frames leave the clock unchanged.
            Assert.Equal(time, scores.GetTime());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<OptionsMenuDialog>());

            host.Execute("click Back");
            host.Wait(1);
            Assert.True(scores.GetTime() > time);

            host.Execute("click Pause");
            host.Wait(1);
            // A difficulty change made while paused restarts the exercise, so the clock starts
            // again from under a second.
            host.Execute("send OptionsMenuController.OnChangeDifficulty 2");
            host.Execute("click Back");
            host.Wait(0.5f);
            Assert.True(scores.GetTime() < 1);
        }

        [Fact]
        public void EachGameTypeSavesItsOwnScoreOnlyWhenBetterAndUnlocksTheNextExercise()
        {
            var scores = Puzzle(1, 1);

            // 30 correct, 2 incorrect and 1 ignored; the saved drum score keeps each count and the
            // total.
            ExerciseFinishedDialog.Create_Drum(Count(scores, 1, 1, 30, 2, 1));
            host.Wait(1);
            var drum = (DrumExerciseScore)UserProfile.Active.GetScore("1/1", GameType.Drum);
            Assert.Equal((scores.GetScore(), 30, scores.GetTotal(), 2, 1), (drum.Value, drum.Hits, drum.MaxHits, drum.Misses, drum.Ignored));
            Assert.Equal(($"30/{scores.GetTotal()}", "2", "1"), (Text("CorrectText"), Text("IncorrectText"), Text("IgnoredText")));
            Assert.Null(Find("TimeText"));
            // Finishing drum exercise 1 at sub-level 1 moves the progress to sub-level 2.
            Assert.Equal((1, 2), (UserProfile.Active.Level, UserProfile.Active.SubLevel));
            host.Execute("click Retry");

            // A worse score is not kept, and an earlier exercise doesn't move the progress back.
            ExerciseFinishedDialog.Create_Drum(Count(scores, 1, 1, 10, 0, 0));
            host.Wait(1);
            Assert.Equal(drum.Value, UserProfile.Active.GetScore("1/1", GameType.Drum).Value);
            Assert.Null(Find("NewRecord"));
            Assert.Equal((1, 2), (UserProfile.Active.Level, UserProfile.Active.SubLevel));
            host.Execute("click Retry");

            // A choice score keeps correct and total; its dialog shows the time and no ignored
            // count.
            ExerciseFinishedDialog.Create_Choice(Count(scores, 1, 3, 1, 0, 0));
            host.Wait(1);
            var choice = (ChoiceExerciseScore)UserProfile.Active.GetScore("1/3", GameType.Choice);
            Assert.Equal((1, scores.GetTotal()), (choice.Correct, choice.Total));
            Assert.Equal(($"1/{scores.GetTotal()}", "0:00"), (Text("CorrectText"), Text("TimeText")));
            Assert.Null(Find("IgnoredText"));
        }

        [Fact]
        public void TheRatePromptAsksAtTheSixthFinishAndAnAnswerEndsTheAsking()
        {
            var scores = Puzzle(5, 0);
            Directory.CreateDirectory(Path.Combine(dataDir, "Internal"));
            Directory.CreateDirectory(Path.Combine(dataDir, "Users/default"));
            // With ask_later at 4, the next finish shows no prompt and the one after it does.
            File.WriteAllText(Path.Combine(dataDir, "Users/default/ask_later"), "4");
            ExerciseFinishedDialog.Create_Drum(Count(scores, 1, 1, 1, 0, 0));
            Assert.Null(Find("Rate Yes"));
            host.Execute("click Retry");

            ExerciseFinishedDialog.Create_Drum(Count(scores, 1, 1, 1, 0, 0));
            host.Wait(1);
            // The first No writes has_rated as false; a second No closes the prompt and sets
            // ask_later to 6.
            host.Execute("click Rate No");
            Assert.Equal("false", File.ReadAllText(Path.Combine(dataDir, "Internal/has_rated")));
            host.Execute("click Rate No");
            host.Wait(1);
            Assert.Null(Find("Rate Yes"));
            Assert.Equal("6", File.ReadAllText(Path.Combine(dataDir, "Users/default/ask_later")));
        }

        [Fact]
        public void ALevelUpShowsTheNewFiguresThenTheUnlockDialogs()
        {
            var scores = Puzzle(1, 4);
            // Finishing the last sub-level moves the profile to level 2, sub-level 0, with
            // JustLeveledUp set.
            ExerciseFinishedDialog.Create_Math(Count(scores, 1, 4, 1, 0, 0));
            Assert.Equal((2, 0, true), (UserProfile.Active.Level, UserProfile.Active.SubLevel, UserProfile.Active.JustLeveledUp));

            host.Wait(1);
            host.Execute("click Next");
            host.Wait(4);
            Assert.Equal("New Figures", Scene);
            var names = new List<string>();
            // Collects each figure's name until Next leaves the New Figures scene.
            while (Scene == "New Figures")
            {
                names.Add(Text("figureName"));
                host.Execute("click Next");
                host.Wait(4);
            }
            Assert.Equal(new[] { "Two quavers" }, names);
            Assert.Contains(output, l => l.StartsWith("sound: Eighth_v"));
            Assert.Equal("Level Selection", Scene);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<TotemUnlockedDialog>());
        }

        [Fact]
        public void TheStoryEndsInTheEndingAndTheLastExerciseHasNoNext()
        {
            var scores = Puzzle(8, 4);
            ExerciseFinishedDialog.Create_Math(Count(scores, 8, 4, 1, 0, 0));
            host.Wait(1);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<InformationDialog>());
            host.Execute("click OK");
            host.Execute("click Totems");
            host.Wait(2);
            Assert.Equal("Ending", Scene);
            // Space pages through the ending, at most five times.
            for (var i = 0; i < 5 && Scene == "Ending"; i++)
            {
                host.Execute("key Space");
                host.Wait(1);
            }
            Assert.Equal("Level Selection", Scene);

            // The extra totem is numbered from 1: its first exercise is followed by its second. Its
            // exercises have lives (a miss after the last one included) and no total; a free player's
            // next leads to the level selection, which offers the full game.
            Assert.Equal(2, Progress.GetExerciseAfter(Progress.GetExercisesOfTotem(9)[0]).ExerciseNum);
            scores = Puzzle(9, 4);
            // Two correct and four incorrect; the correct text shows only the count.
            ExerciseFinishedDialog.Create_Drum(Count(scores, 9, 1, 2, 4, 0));
            host.Wait(1);
            Assert.Equal("2", Text("CorrectText"));
            host.Execute("click Next");
            host.Wait(2);
            Assert.Equal("Level Selection", Scene);
            scores = Puzzle(9, 4);
            ExerciseFinishedDialog.Create_Math(Count(scores, 9, 4, 1, 0, 0));
            host.Wait(1);
            // Exercise 4 of this totem has no next, so its dialog offers Retry alone.
            Assert.Null(Find("Next"));
            Assert.NotNull(Find("Retry"));
        }
    }
}
