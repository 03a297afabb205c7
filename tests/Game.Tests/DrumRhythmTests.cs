using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    [Collection("In-process game")]
    public class DrumRhythmTests : IDisposable
    {
        const float Frame = 1 / 60f;
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        readonly List<string> output = new List<string>();
        readonly Host.GameHost host;
        int heardUpTo;
        float now;

        public DrumRhythmTests()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            host = new Host.GameHost(output.Add);
            host.Start();
        }

        public void Dispose() => Directory.Delete(dataDir, true);

        string Saved => File.ReadAllText(Path.Combine(dataDir, "Users/default/profile.json"));

        static string Text(string name) => Host.GameHost.FindActive(name)?.GetComponent<TMPro.TMP_Text>().text;

        /// <summary>Exercise 1 (drum) or 2 (rhythm) of the first totem, entered as the sheet's Play does.</summary>
        void Enter(int exercise, bool firstTime = false)
        {
            UserProfile.Active = UserProfile.GetDefault();
            UserProfile.Active.IsFirstTimeDrum = UserProfile.Active.IsFirstTimeRhythm = firstTime;
            UserProfile.Active.SubLevel = 4;
            UserProfile.Active.JustLeveledUp = false;
            Directory.CreateDirectory(Path.Combine(dataDir, "Users/default"));
            Progress.EnterExercise(Progress.GetExercisesOfTotem(1)[exercise]);
        }

        /// <summary>One frame; the sounds that it played.</summary>
        List<string> Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++) host.Frame();
            now += frames * Frame;
            var heard = output.Skip(heardUpTo).Where(l => l.StartsWith("sound: ")).Select(l => l.Substring(7)).ToList();
            heardUpTo = output.Count;
            return heard;
        }

        void WaitUntil(float time)
        {
            if (time > now) Step((int)Math.Round((time - now) / Frame));
        }

        /// <summary>A tap (a click or a key, held for some seconds) and the frames it takes.</summary>
        void Tap(string tap, float hold = 0)
        {
            host.Execute(hold > 0 ? FormattableString.Invariant($"{tap} {hold}") : tap);
            now += (2 + (int)Math.Ceiling(hold / Frame - 1e-4)) * Frame;
        }

        /// <summary>Plays the drum by ear: a called measure starts with a "tac" and its first voice, and
        /// its notes' voices are tapped back from the next "tac", shifted by lateness; with early, also a
        /// tap 0.3 s before that "tac" (4 beats of 0.75 s after the call).</summary>
        void PlayDrum(string tap, int measures, float lateness = 0, bool early = false)
        {
            heardUpTo = output.Count;
            float? tac = null, call = null, earlyAt = null;
            var voices = new List<float>();
            while (measures > 0)
            {
                if (now >= earlyAt)
                {
                    Tap(tap);
                    earlyAt = null;
                }
                foreach (var sound in Step())
                {
                    if (sound == "Metronome Tac")
                    {
                        if (call == null || now - call < 0.5f) tac = now;
                        else
                        {
                            var response = now;
                            foreach (var voice in voices)
                            {
                                WaitUntil(response + voice - call.Value + lateness);
                                Tap(tap);
                            }
                            call = null;
                            measures--;
                            break;
                        }
                    }
                    else if (Regex.IsMatch(sound, @"^\w+_v\d_\d+$") && !sound.StartsWith("Fail"))
                    {
                        if (call == null && now - tac < 0.1f)
                        {
                            call = tac;
                            voices.Clear();
                            if (early) earlyAt = call + 4 * 0.75f - 0.3f;
                        }
                        if (!sound.Contains("_Rest")) voices.Add(now);
                    }
                }
            }
            Step(120);
        }

        [Fact]
        public void ADrumExercisePlayedByEarScoresItsTapsAndEndsInTheFinishDialog()
        {
            Enter(1);
            PlayDrum("click Instrument Button", 4, early: true);

            var scores = UnityEngine.Object.FindObjectOfType<ScoreController>();
            Assert.Equal((12, 0, 0, 100f), (scores.GetCorrect(), scores.GetIncorrect(), scores.GetIgnored(), scores.GetScore()));
            Assert.Equal(("100/100 pts", "12/12"), (Text("ScoreText"), Text("CorrectText")));
            // The metronome counts each measure in 4/4, its first beat a "tac".
            var ticks = output.Where(l => l.StartsWith("sound: Metronome")).Take(5).Select(l => l.Substring(17));
            Assert.Equal(new[] { "Tac", "Tic", "Tic", "Tic", "Tac" }, ticks);
            Assert.DoesNotContain(output, l => l.Contains("Exception"));
        }

        [Fact]
        public void LateTapsScoreLessAndUnansweredNotesAreIgnored()
        {
            Enter(1);
            PlayDrum("key Space", 4, lateness: 0.07f);
            var scores = UnityEngine.Object.FindObjectOfType<ScoreController>();
            Assert.Equal(12, scores.GetCorrect() + scores.GetIgnored());
            Assert.InRange(scores.GetScore(), 1, 60);

            host.Execute("click Retry");
            host.Wait(40);
            Assert.Equal((1, 0, 11), (scores.GetCorrect(), scores.GetIncorrect(), scores.GetIgnored()));
            Assert.Equal(("1/12", "11"), (Text("CorrectText"), Text("IgnoredText")));
        }

        /// <summary>Taps each note of the song as it reaches the target, counted from the metronome's first
        /// "tac" (four beats before the first note); a note longer than a beat's half is held.</summary>
        void PlayRhythm(string tap, bool hold, float beat)
        {
            var song = new SongLastingEvents().Song;
            heardUpTo = output.Count;
            while (!Step().Contains("Metronome Tac")) { }
            var start = now + 4 * beat - Frame;
            foreach (var note in song.LastingEvents.Where(e => e.Type == MusicEventType.Note))
            {
                WaitUntil(start + note.Time * beat);
                Tap(tap, hold && note.Length.Value > 0.55f ? note.Length.Value * beat * 0.9f : 0);
            }
            Step(120);
        }

        [Fact]
        public void ARhythmExerciseScoresHeldNotesAboveTappedOnes()
        {
            Enter(2);
            PlayRhythm("key Space", true, 0.75f);
            var scores = UnityEngine.Object.FindObjectOfType<ScoreController>();
            Assert.Equal((12, 0, 100f), (scores.GetCorrect(), scores.GetIncorrect(), scores.GetScore()));
            Assert.Equal("100/100 pts", Text("ScoreText"));

            host.Execute("click Retry");
            PlayRhythm("key Space", false, 0.75f);
            Assert.Equal(12, scores.GetCorrect());
            Assert.InRange(scores.GetScore(), 1, 99);
        }

        [Fact]
        public void TheSpeedChangedWhilePausedIsSavedAndSetsTheTempo()
        {
            Enter(1);
            host.Wait(3);
            host.Execute("click Pause");
            host.Wait(1);
            host.Execute("click Speed Up");
            Assert.Equal(Difficulty.Hard, UserProfile.Active.Difficulty);
            Assert.False(Host.GameHost.FindActive("Speed Up").GetComponent<UnityEngine.UI.Button>().interactable);
            host.Execute("click Back");
            host.Wait(6);
            Assert.Equal("Hard", Text("speedLabel"));
            Assert.Contains("sound: Totem 1 Backing Track 100bpm", output);
            Assert.Contains("\"Difficulty\": \"Hard\"", Saved);
        }

        [Fact]
        public void ATutorialPlayedThroughItsPointerLeadsIntoTheExercise()
        {
            Enter(1, firstTime: true);
            host.Wait(3);
            Assert.Equal((Difficulty.Easy, "Easy"), (UserProfile.Active.Difficulty, Text("speedLabel")));
            Assert.Null(Host.GameHost.FindActive("Pause"));
            host.Execute("click Retry");

            PlayDrum("click Pointer", 2);
            Assert.Equal(0, UnityEngine.Object.FindObjectOfType<ScoreController>().GetIgnored());
            host.Wait(3);
            Assert.Equal("Well done! You have finished the tutorial. Now it's your turn!", Text("Text"));
            host.Execute("click OK");
            host.Wait(2);

            Assert.Contains("\"IsFirstTimeDrum\": false", Saved);
            Assert.False(Overlord.IsTutorial);
            Assert.Equal(Difficulty.Normal, UserProfile.Active.Difficulty);
            Assert.NotNull(Host.GameHost.FindActive("Pause"));
        }
    }
}
