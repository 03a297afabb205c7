using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    [Collection("In-process game")]
    public class ChoiceMathTests : IDisposable
    {
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        readonly List<string> output = new List<string>();
        readonly Host.GameHost host;
        int heardUpTo;

        public ChoiceMathTests()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            host = new Host.GameHost(output.Add);
            host.Start();
        }

        public void Dispose() => Directory.Delete(dataDir, true);

        /// <summary>The sounds played since the last call.</summary>
        List<string> Heard()
        {
            var heard = output.Skip(heardUpTo).Where(l => l.StartsWith("sound: ")).Select(l => l.Substring(7)).ToList();
            heardUpTo = output.Count;
            return heard;
        }

        /// <summary>The figures' voices, in order, of the sounds played since the last call.</summary>
        List<string> Voices() => Heard().Where(s => s.Contains("_v")).Select(s => s.Substring(0, s.IndexOf("_v"))).ToList();

        void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 60 * 40 && !condition(); i++) host.Frame();
            Assert.True(condition());
        }

        /// <summary>The cart (1 to 3) whose figures are the voices heard.</summary>
        static int CartOf(List<string> voices) => Host.GameHost.AllActive().Select(go => go.GetComponent<BuffaloCart>()).Where(c => c != null)
            .Select(c => c.Figures.Select(f => f.Event.Length.Type + (f.Event.Type == MusicEventType.Rest ? "_Rest" : "")))
            .ToList().FindIndex(figures => figures.SequenceEqual(voices)) + 1;

        static ScoreController Score => UnityEngine.Object.FindObjectOfType<ScoreController>();

        /// <summary>Exercise 3 (choice) or 4 (math) of the first totem, entered as the sheet's Play does.</summary>
        void Enter(int exercise, bool firstTime)
        {
            UserProfile.Active = UserProfile.GetDefault();
            UserProfile.Active.IsFirstTimeChoice = UserProfile.Active.IsFirstTimeMath = firstTime;
            UserProfile.Active.SubLevel = 5;
            Directory.CreateDirectory(Path.Combine(dataDir, "Users/default"));
            Progress.EnterExercise(Progress.GetExercisesOfTotem(1)[exercise]);
            host.Wait(1);
        }

        /// <summary>Drags the first group of that type still on a buoy into the canoe's slot.</summary>
        void Drop(BeatSequenceType type, int slot)
        {
            var areas = Host.GameHost.AllActive().Where(go => go.name == "DragArea").ToList();
            var n = areas.FindIndex(a => a.GetComponentInParent<FigureSlot>().IsBuoy && a.GetComponentInParent<FigureGroup>().Sequence.Type == type) + 1;
            host.Execute($"drag DragArea:{n} Slot {slot}");
            host.Wait(0.5f);
        }

        [Fact]
        public void TheMathExercisesFirstMeasureCanBeHeardAgainAndIsCompletedByDraggingTheHeardGroupsIntoTheCanoe()
        {
            Enter(4, false);
            host.Wait(6);
            Assert.Equal(new[] { "Quarter", "Half", "Quarter" }, Voices());
            // Listen plays the measure again, and the exercise goes on.
            host.Execute("click Listen");
            host.Wait(3);
            Assert.Equal(new[] { "Quarter", "Half", "Quarter" }, Voices());

            // A half does not fit in the last slot: it goes back to its buoy.
            Drop(BeatSequenceType.Half1, 4);
            Assert.All(UnityEngine.Object.FindObjectsOfType<FigureGroup>().Where(g => g.Sequence?.Type == BeatSequenceType.Half1), g => Assert.True(g.GetComponentInParent<FigureSlot>().IsBuoy));
            Drop(BeatSequenceType.Quarter1, 1);
            Drop(BeatSequenceType.Half1, 2);
            Assert.Equal(0, Score.GetCorrect());
            Drop(BeatSequenceType.Quarter1, 4);
            Assert.Equal(1, Score.GetCorrect());
            Assert.DoesNotContain(output, l => l.Contains("Exception") || l.Contains("rror"));
        }

        [Fact]
        public void TheRightCartScoresAWrongOneCountsListenReplaysAndTheEndShowsTheDialog()
        {
            Enter(3, false);

            for (var measure = 1; measure <= 4; measure++)
            {
                // The buttons hide until the carts stop and the measure starts playing (four beats of 0.75 s).
                WaitFor(() => Host.GameHost.FindActive("Choice 1") == null);
                WaitFor(() => Host.GameHost.FindActive("Choice 1") != null);
                host.Wait(3);
                var ticks = output.Skip(heardUpTo).Count(l => l.StartsWith("sound: Metronome"));
                var voices = Voices();
                var right = CartOf(voices);
                Assert.NotEqual(0, right);
                Assert.All(Host.GameHost.AllActive().Where(go => go.GetComponent<BuffaloCart>() != null), go => Assert.StartsWith($"Cart (measure {measure - 1})", go.name));
                if (measure == 1)
                {
                    host.Execute("click Listen");
                    host.Wait(3);
                    Assert.Equal(voices, Voices());
                }
                // Listen, then the answer before the measure is heard again to its end: the metronome still ticks
                // through the next measure.
                if (measure == 3)
                {
                    host.Execute("click Listen");
                    host.Wait(1.5f);
                }
                if (measure == 4) Assert.Equal(5, ticks);
                var choice = measure == 2 ? right % 3 + 1 : right;
                host.Execute($"click Choice {choice}");
                Assert.Contains(measure == 2 ? "FailSound" : "WinSound", Heard());
                if (measure == 3)
                {
                    // The replay's last notes, heard before the next carts stop.
                    host.Wait(1.75f);
                    Heard();
                }
            }

            WaitFor(() => Host.GameHost.FindActive("ExerciseFinishedDialog(Clone)") != null);
            Assert.Equal(3, Score.GetCorrect());
            Assert.Equal(1, Score.GetIncorrect());
            Assert.DoesNotContain(output, l => l.Contains("Exception"));
        }

        /// <summary>The choice tutorial's pointer taps the right carts' buttons, the math tutorial's drags the groups into
        /// the canoe; its end shows the completion message, whose OK starts the exercise.</summary>
        [Theory]
        [InlineData(3, 3, "IsFirstTimeChoice")]
        [InlineData(4, 2, "IsFirstTimeMath")]
        public void TheChoiceAndMathTutorialsPlayThemselvesIntoTheirExercise(int exercise, int measures, string flag)
        {
            Enter(exercise, true);
            WaitFor(() => Host.GameHost.FindActive("InformationDialog(Clone)") != null);
            Assert.Equal(measures, Score.GetCorrect());

            host.Wait(1);
            host.Execute("click OK");
            host.Wait(2);
            Assert.False(Overlord.IsTutorial);
            Assert.Null(Host.GameHost.FindActive("Tutorial"));
            Assert.Contains($"\"{flag}\": false", File.ReadAllText(Path.Combine(dataDir, "Users/default/profile.json")));
            Assert.DoesNotContain(output, l => l.Contains("Exception"));
        }
    }
}
