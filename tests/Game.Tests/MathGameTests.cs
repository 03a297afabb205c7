using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    [Collection("In-process game")]
    public class MathGameTests : IDisposable
    {
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        readonly List<string> output = new List<string>();
        readonly Host.GameHost host;

        public MathGameTests()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            host = new Host.GameHost(output.Add);
            host.Start();
        }

        public void Dispose() => Directory.Delete(dataDir, true);

        /// <summary>Drags the first group of that type still on a buoy into the canoe's slot.</summary>
        void Drop(BeatSequenceType type, int slot)
        {
            var areas = Host.GameHost.AllActive().Where(go => go.name == "DragArea").ToList();
            var n = areas.FindIndex(a => a.GetComponentInParent<FigureSlot>().IsBuoy && a.GetComponentInParent<FigureGroup>().Sequence.Type == type) + 1;
            host.Execute($"drag DragArea:{n} Slot {slot}");
            host.Wait(0.5f);
        }

        [Fact]
        public void TheFirstMeasureIsCompletedByDraggingTheHeardGroupsIntoTheCanoe()
        {
            UserProfile.Active = UserProfile.GetDefault();
            UserProfile.Active.IsFirstTimeMath = false;
            UserProfile.Active.SubLevel = 4;
            Overlord.CurrentExercise = Progress.GetExercisesOfTotem(1)[4];
            Overlord.IsTutorial = false;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Math Game");
            host.Wait(7);
            Assert.Equal(new[] { "Quarter", "Half", "Quarter" }, output.Where(l => l.StartsWith("sound: ") && l.Contains("_v")).Select(l => l.Substring(7, l.IndexOf('_') - 7)));

            Drop(BeatSequenceType.Quarter1, 1);
            Drop(BeatSequenceType.Half1, 2);
            var score = UnityEngine.Object.FindObjectOfType<ScoreController>();
            Assert.Equal(0, score.GetCorrect());
            Drop(BeatSequenceType.Quarter1, 4);
            Assert.Equal(1, score.GetCorrect());
            Assert.DoesNotContain(output, l => l.Contains("Exception") || l.Contains("rror"));
        }
    }
}
