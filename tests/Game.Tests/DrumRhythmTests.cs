/*
 * Drives the game in-process, one frame at a time, through a host whose printed lines (sounds,
 * scene loads, object dumps) collect in `output`. The tests check the drum and rhythm exercises,
 * pausing, speed options, the tutorial, microphone input and the recorder against those lines.
 * Each test gets its own data directory through GAME_DATA_DIR before the host starts, and Dispose
 * deletes it. The test's own clock `now` advances with every frame stepped or tap executed, so the
 * play helpers can wait for sounds and answer them at exact times. `heardUpTo` marks how much of
 * the output has already been read as sounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NAudio.Wave;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Putting every game test in one xUnit collection keeps them from running in parallel, which
    /// they rely on because they set process-wide environment variables and static profile state.
    /// </summary>
    [Collection("In-process game")]
    public class DrumRhythmTests : IDisposable
    {
        /// <summary>
        /// Length of one host frame in seconds; `now` advances by exactly this much for every
        /// host.Frame call.
        /// </summary>
        const float Frame = 1 / 60f;
        /// <summary>
        /// A unique temp directory per test instance, so saved profiles and recordings never mix
        /// between tests; Dispose removes it recursively.
        /// </summary>
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every line the host prints, in order; sounds arrive as "sound: &lt;name&gt;" and scene
        /// loads as "scene loaded: &lt;name&gt;".
        /// </summary>
        readonly List<string> output = new List<string>();
        readonly Host.GameHost host;
        /// <summary>
        /// Index of the first output line that Step has not yet examined; the play helpers reset it
        /// to output.Count so they skip sounds made before they started.
        /// </summary>
        int heardUpTo;
        /// <summary>
        /// Seconds of game time this test has driven since construction; only Step and Tap advance
        /// it, and it is never read from the game.
        /// </summary>
        float now;

        public DrumRhythmTests()
        {
            // Set before Start so the game saves under this test's directory.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            host = new Host.GameHost(output.Add);
            host.Start();
        }

        public void Dispose()
        {
            // Cleared so a recording set by a microphone test cannot reach the next test in the
            // process.
            Environment.SetEnvironmentVariable("GAME_MICROPHONE_WAV", null);
            Directory.Delete(dataDir, true);
        }

        /// <summary>
        /// The default user's profile as the game last wrote it; tests search it for serialized
        /// JSON fields.
        /// </summary>
        string Saved => File.ReadAllText(Path.Combine(dataDir, "Users/default/profile.json"));

        /// <summary>
        /// Returns null when no active object has that name, so an assertion can check that a label
        /// is gone through its text.
        /// </summary>
        static string Text(string name) => Host.GameHost.FindActive(name)?.GetComponent<TMPro.TMP_Text>().text;

        /// <summary>Exercise 1 (drum) or 2 (rhythm) of the first totem, entered as the sheet's Play does.</summary>
        void Enter(int exercise, bool firstTime = false)
        {
            // A fresh default profile, so no earlier test's state carries over; the first-time
            // flags decide whether the tutorial runs, as the tutorial test shows.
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
            // Frames run first and the clock moves after them, so any sound returned was produced
            // no later than `now`.
            for (var i = 0; i < frames; i++) host.Frame();
            now += frames * Frame;
            // Only lines after heardUpTo are considered, with the 7-character "sound: " prefix
            // stripped; "sound: Metronome Tac" becomes "Metronome Tac".
            var heard = output.Skip(heardUpTo).Where(l => l.StartsWith("sound: ")).Select(l => l.Substring(7)).ToList();
            // Marks every line printed so far as read, including non-sound lines, so the next Step
            // returns only newer sounds.
            heardUpTo = output.Count;
            return heard;
        }

        void WaitUntil(float time)
        {
            // Rounds to the nearest frame, so the wait can overshoot by up to half a frame, and a
            // time already passed costs no frames; from now 1.0 to 1.05 takes 0.05 × 60 = 3
            // frames.
            if (time > now) Step((int)Math.Round((time - now) / Frame));
        }

        /// <summary>A tap (a click or a key, held for some seconds) and the frames it takes.</summary>
        void Tap(string tap, float hold = 0)
        {
            // A hold's seconds are formatted with the invariant culture, e.g. "key Space 0.3", so
            // a decimal comma from the machine's culture never reaches the command.
            host.Execute(hold > 0 ? FormattableString.Invariant($"{tap} {hold}") : tap);
            // Counts two frames for the tap plus the held frames, rounded up; the 1e-4 keeps an
            // exact frame count from rounding up one more. A 0.5 s hold is 30 frames, so the tap
            // takes 32 frames, about 0.533 s.
            now += (2 + (int)Math.Ceiling(hold / Frame - 1e-4)) * Frame;
        }

        /// <summary>Plays the drum by ear: a called measure starts with a "tac" and its first voice, and
        /// its notes' voices are tapped back from the next "tac", shifted by lateness; with early, also a
        /// tap 0.3 s before that "tac" (4 beats of 0.75 s after the call).</summary>
        void PlayDrum(string tap, int measures, float lateness = 0, bool early = false)
        {
            // Drops sounds heard before this call so that a stale "tac" cannot open a call.
            heardUpTo = output.Count;
            // tac is the time of the latest measure's first beat; call is the tac that opened the
            // measure being listened to, null between measures; earlyAt is when the extra early
            // tap falls due.
            float? tac = null, call = null, earlyAt = null;
            // Times at which each non-rest voice of the called measure sounded.
            var voices = new List<float>();
            while (measures > 0)
            {
                // Comparing with a null earlyAt yields false, so the early tap fires only once it
                // has been scheduled and is due.
                if (now >= earlyAt)
                {
                    Tap(tap);
                    earlyAt = null;
                }
                foreach (var sound in Step())
                {
                    if (sound == "Metronome Tac")
                    {
                        // A tac with no open call, or one within 0.5 s of the call's own tac, only
                        // records a measure start; a later tac starts the response measure.
                        if (call == null || now - call < 0.5f) tac = now;
                        else
                        {
                            // Each voice is replayed at the same offset from this tac as it had
                            // from the call's tac: with the call at 10.0, a voice at 10.75 and the
                            // response tac at 13.0, the tap waits until 13.75 plus lateness.
                            var response = now;
                            foreach (var voice in voices)
                            {
                                // WaitUntil only moves forward, so a voice falling inside the
                                // previous tap's frames is tapped late rather than skipped.
                                WaitUntil(response + voice - call.Value + lateness);
                                Tap(tap);
                            }
                            // Closing the call counts one measure; the break then leaves this
                            // frame's remaining sounds unexamined.
                            call = null;
                            measures--;
                            break;
                        }
                    }
                    else if (Regex.IsMatch(sound, @"^\w+_v\d_\d+$") && !sound.StartsWith("Fail"))
                    {
                        // A voice sound, named like word_v1_2 and not a Fail sound, that arrives
                        // within 0.1 s of a tac opens a call; with no tac yet, the comparison is
                        // false.
                        if (call == null && now - tac < 0.1f)
                        {
                            call = tac;
                            // Voices collected while no call was open are discarded here.
                            voices.Clear();
                            // With the call at 10.0, earlyAt = 10 + 4 × 0.75 − 0.3 = 12.7.
                            if (early) earlyAt = call + 4 * 0.75f - 0.3f;
                        }
                        // Rests make a sound but get no tap back.
                        if (!sound.Contains("_Rest")) voices.Add(now);
                    }
                }
            }
            // Lets the exercise run on for two more seconds (120 frames) before the test reads the
            // scores.
            Step(120);
        }

        [Fact]
        public void ADrumExercisePlayedByEarScoresItsTapsAndEndsInTheFinishDialog()
        {
            // Exercise index 1 is the drum exercise; all four measures are answered, plus one
            // early tap.
            Enter(1);
            PlayDrum("click Instrument Button", 4, early: true);

            var scores = UnityEngine.Object.FindObjectOfType<ScoreController>();
            // The early tap, 0.3 s before a response's tac, leaves the counts at 12 correct with
            // none incorrect or ignored and a full score.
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
            // Every tap comes 0.07 s after its voice's offset.
            PlayDrum("key Space", 4, lateness: 0.07f);
            var scores = UnityEngine.Object.FindObjectOfType<ScoreController>();
            // At this lateness each of the 12 notes is either hit or ignored, never counted
            // incorrect.
            Assert.Equal(12, scores.GetCorrect() + scores.GetIgnored());
            Assert.InRange(scores.GetScore(), 1, 60);

            // After Retry the exercise runs with no taps at all, and the counts are checked
            // against the finish dialog's labels.
            host.Execute("click Retry");
            host.Wait(40);
            Assert.Equal((1, 0, 11), (scores.GetCorrect(), scores.GetIncorrect(), scores.GetIgnored()));
            Assert.Equal(("1/12", "11"), (Text("CorrectText"), Text("IgnoredText")));
        }

        /// <summary>Taps each note of the song as it reaches the target, counted from the metronome's first
        /// "tac" (four beats before the first note); a note longer than a beat's half is held.</summary>
        void PlayRhythm(string tap, bool hold, float beat)
        {
            // The song's notes give times and lengths in beats, which are multiplied by `beat` to
            // get seconds.
            var song = new SongLastingEvents().Song;
            heardUpTo = output.Count;
            // Steps frame by frame until the metronome's first tac, discarding every other sound.
            while (!Step().Contains("Metronome Tac")) { }
            // With the tac at 2.0 and 0.75 s beats, start = 2.0 + 3.0 − 1/60 ≈ 4.983, one frame
            // before the first note's time.
            var start = now + 4 * beat - Frame;
            foreach (var note in song.LastingEvents.Where(e => e.Type == MusicEventType.Note))
            {
                WaitUntil(start + note.Time * beat);
                // A note 2 beats long at 0.75 s is held 2 × 0.75 × 0.9 = 1.35 s; notes of 0.55
                // beats or less, and every note when hold is false, are plain taps.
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
            // Playing the same notes as plain taps still hits all 12 but scores below 100.
            PlayRhythm("key Space", false, 0.75f);
            Assert.Equal(12, scores.GetCorrect());
            Assert.InRange(scores.GetScore(), 1, 99);
        }

        /// <summary>The times of the next metronome ticks, frame by frame until there are that many.</summary>
        List<float> Ticks(int count)
        {
            heardUpTo = output.Count;
            var ticks = new List<float>();
            // Each frame with any metronome sound adds one tick, timed at `now` after that frame.
            while (ticks.Count < count)
                if (Step().Any(s => s.StartsWith("Metronome"))) ticks.Add(now);
            return ticks;
        }

        [Fact]
        public void APauseShowsTheMetronomeAndItsTicksStayOnTheBeats()
        {
            Enter(1);
            // before[1] is the reference beat that the ticks after the pause are measured from.
            var before = Ticks(2);
            Step(20);
            Tap("click Pause");
            Assert.Equal("Normal", Text("speedLabel"));
            Assert.NotNull(Host.GameHost.FindActive("Speed Up"));
            Step(120);
            Tap("click Back");
            // The beats fall 0.75 s apart in playing time; the pause held for the 120 frames and one frame of each click.
            var paused = 122 * Frame;
            var after = Ticks(3);
            // Tick i after the pause is expected i + 1 beats after before[1] plus the pause; for i
            // = 0 that is before[1] + 2.033 + 0.75, because 122 frames last 2.033 s. The tolerance
            // is 1.5 frames.
            for (var i = 0; i < after.Count; i++)
                Assert.InRange(after[i] - paused - before[1] - (i + 1) * 0.75f, -1.5f * Frame, 1.5f * Frame);
        }

        [Fact]
        public void TheSpeedPickedWhilePausedInTheOptionsOrOnTheMetronomeIsSavedAndSetsTheTempo()
        {
            Enter(1);
            host.Wait(3);
            host.Execute("click Pause");
            host.Wait(1);
            // Calls the options controller's difficulty handler directly with 2.
            host.Execute("send OptionsMenuController.OnChangeDifficulty 2");
            host.Execute("click Back");
            // The exercise restarts with the metronome at Hard: 100 bpm, a beat each 0.6 s.
            Assert.Equal("Hard", Text("speedLabel"));
            var ticks = Ticks(3);
            // Three ticks span two beats: 2 × 0.6 = 1.2 s, give or take a frame.
            Assert.InRange(ticks[2] - ticks[0], 1.2f - Frame, 1.2f + Frame);
            Assert.Contains("sound: Totem 1 Backing Track 100bpm", output);
            Assert.Contains("\"Difficulty\": \"Hard\"", Saved);

            host.Execute("click Pause");
            host.Wait(1);
            // Two steps down from Hard reach Easy, where the Speed Down button is no longer
            // interactive.
            host.Execute("click Speed Down");
            host.Execute("click Speed Down");
            Assert.Equal((Difficulty.Easy, "Easy"), (UserProfile.Active.Difficulty, Text("speedLabel")));
            Assert.False(Host.GameHost.FindActive("Speed Down").GetComponent<UnityEngine.UI.Button>().interactable);
            host.Execute("click Language");
            host.Wait(1);
            host.Execute("click English");
            host.Wait(1);
            Assert.Equal("Easy", Text("speedLabel"));
            host.Execute("click Back");
            // Back resumes play at Easy, whose backing track is the 60 bpm one.
            host.Wait(6);
            Assert.Contains("sound: Totem 1 Backing Track 60bpm", output);
            Assert.Contains("\"Difficulty\": \"Easy\"", Saved);
        }

        [Fact]
        public void ATutorialPlayedThroughItsPointerLeadsIntoTheExercise()
        {
            Enter(1, firstTime: true);
            host.Wait(3);
            // The tutorial runs at Easy and shows no Pause button.
            Assert.Equal((Difficulty.Easy, "Easy"), (UserProfile.Active.Difficulty, Text("speedLabel")));
            Assert.Null(Host.GameHost.FindActive("Pause"));
            host.Execute("click Retry");

            // Taps go to the tutorial's pointer instead of the instrument; answering every note of
            // two measures leaves none ignored.
            PlayDrum("click Pointer", 2);
            Assert.Equal(0, UnityEngine.Object.FindObjectOfType<ScoreController>().GetIgnored());
            host.Wait(3);
            Assert.Equal("Well done! You have finished the tutorial. Now it's your turn!", Text("Text"));
            host.Execute("click OK");
            host.Wait(2);

            // Finishing the tutorial saves the first-time flag as false, leaves tutorial mode, and
            // restores Normal difficulty and the Pause button.
            Assert.Contains("\"IsFirstTimeDrum\": false", Saved);
            Assert.False(Overlord.IsTutorial);
            Assert.Equal(Difficulty.Normal, UserProfile.Active.Difficulty);
            Assert.NotNull(Host.GameHost.FindActive("Pause"));
        }

        /// <summary>Frames until the exercise's scene has loaded; the time then.</summary>
        float SceneLoaded()
        {
            // Only lines printed after this call count, so an earlier load of the same scene is
            // not taken for this one.
            var from = output.Count;
            while (!output.Skip(from).Contains("scene loaded: Drum Game")) Step();
            return now;
        }

        /// <summary>What the stand-in microphone hears: quiet noise, and a clap (loud noise dying away in 30 ms) at each
        /// of the times.</summary>
        string Recording(IEnumerable<float> claps, float seconds)
        {
            // 44.1 kHz mono, matching the 16-bit mono WAV written below.
            const int rate = 44100;
            // A fixed seed, so every run writes the same samples.
            var random = new Random(1);
            var samples = new float[(int)(seconds * rate)];
            // Background noise uniform within ±0.001.
            for (var i = 0; i < samples.Length; i++) samples[i] = 0.002f * (float)(random.NextDouble() - 0.5);
            // Each clap adds noise of up to ±0.4 that fades linearly to nothing over 1323 samples
            // (30 ms), and it is cut off at the buffer's end; a clap at 2.0 s starts at sample
            // 88200.
            foreach (var clap in claps)
                for (int i = 0, at = (int)(clap * rate); i < 0.03f * rate && at + i < samples.Length; i++)
                    samples[at + i] += 0.8f * (float)(random.NextDouble() - 0.5) * (1 - i / (0.03f * rate));
            var path = Path.Combine(dataDir, "microphone.wav");
            // NAudio's WriteSamples converts the floats to the writer's 16-bit PCM format.
            using (var writer = new WaveFileWriter(path, new WaveFormat(rate, 16, 1)))
                writer.WriteSamples(samples, 0, samples.Length);
            return path;
        }

        /// <summary>The drum exercise entered with the microphone option on, hearing the recording.</summary>
        float EnterWithMicrophone(string recording, bool useMicrophone = true)
        {
            // Set before entering, so the exercise's microphone hears this file.
            Environment.SetEnvironmentVariable("GAME_MICROPHONE_WAV", recording);
            Enter(1);
            UserProfile.Active.UseMicrophone = useMicrophone;
            // The time the scene loaded, which the microphone tests use as time zero for claps and
            // waits.
            return SceneLoaded();
        }

        [Fact]
        public void ClapsThatTheMicrophoneHearsOnTheNotesScoreAsTaps()
        {
            // Played by ear first, noting when each tap came after the scene loaded; then the claps at those times.
            Enter(1);
            var loaded = SceneLoaded();
            var taps = new List<float>();
            // Each press is noted as seconds since the scene loaded, the same origin the recording
            // is then built on.
            Action<InstrumentPressEvent> noted = ev => taps.Add(now - loaded);
            Events.AddListener(noted);
            PlayDrum("key Space", 4);
            Events.RemoveListener(noted);
            var pressed = new List<bool>();
            Action<InstrumentPressEvent> artificial = ev => pressed.Add(ev.IsArtificial);
            Events.AddListener(artificial);
            // The recording runs one second past the last tap.
            loaded = EnterWithMicrophone(Recording(taps, taps.Last() + 1));
            // Runs three seconds past the last clap so every note has been judged.
            WaitUntil(loaded + taps.Last() + 3);
            Events.RemoveListener(artificial);

            var scores = UnityEngine.Object.FindObjectOfType<ScoreController>();
            Assert.Equal((12, 0, 0), (scores.GetCorrect(), scores.GetIncorrect(), scores.GetIgnored()));
            // One press per clap, each flagged IsArtificial.
            Assert.Equal(Enumerable.Repeat(true, taps.Count), pressed);
            Assert.Contains("sound: Microphone", output);
            Assert.DoesNotContain(output, l => l.Contains("Exception"));
        }

        [Fact]
        public void TheMicrophoneHearsNoBeatInQuietNoiseStaysOffWithoutTheOptionAndTellsWhenItCannotStart()
        {
            var pressed = 0;
            Action<InstrumentPressEvent> counted = ev => pressed++;
            Events.AddListener(counted);
            // Twelve seconds of noise alone: the microphone records but raises no press.
            var loaded = EnterWithMicrophone(Recording(new float[0], 12));
            WaitUntil(loaded + 10);
            Assert.True(UnityEngine.Microphone.IsRecording(null));
            Assert.Equal(0, pressed);

            // Claps at 4 s and 5 s with the option off: nothing records and no press is raised.
            EnterWithMicrophone(Recording(new[] { 4f, 5f }, 12), useMicrophone: false);
            Step(600);
            Events.RemoveListener(counted);
            Assert.False(UnityEngine.Microphone.IsRecording(null));
            Assert.Equal(0, pressed);

            // A device chosen on another machine.
            Environment.SetEnvironmentVariable("GAME_MICROPHONE_WAV", null);
            Enter(1);
            UserProfile.Active.UseMicrophone = true;
            // A named device with no recording behind it fails to start, and the information
            // dialog says so.
            UserProfile.Active.SelectedMicrophone = "USB Microphone";
            SceneLoaded();
            Step(60);
            Assert.False(UnityEngine.Microphone.IsRecording(null));
            Assert.Equal("The microphone could not be started. You can't play this game without a microphone.", Text("InformationDialog(Clone)/Text"));
        }

        [Fact]
        public void TheRecorderSavesWhatTheMicrophoneHeardAndItsSpectraOnKeyC()
        {
            var loaded = EnterWithMicrophone(Recording(new[] { 2f, 3f }, 5));
            WaitUntil(loaded + 4);
            // Key C makes the recorder write the sound and spectrum files into the data directory.
            host.Execute("key C");

            using (var wav = new WaveFileReader(Path.Combine(dataDir, "mic record test - sound.wav")))
            {
                Assert.Equal((1, 44100), (wav.WaveFormat.Channels, wav.WaveFormat.SampleRate));
                // About four seconds, the time waited after the scene loaded.
                Assert.InRange(wav.TotalTime.TotalSeconds, 3.9, 4.1);
                var samples = new float[wav.SampleCount];
                wav.ToSampleProvider().Read(samples.AsSpan());
                // The claps stand out of the noise two and three seconds into the recording.
                var loud = samples.Select((sample, i) => (sample, i)).Where(s => Math.Abs(s.sample) > 0.1f).Select(s => s.i / 44100f).ToList();
                // The loud samples begin within 60 ms of the clap at 2 s and end within the 30 ms
                // decay of the clap at 3 s, with none between 2.1 s and 3 s.
                Assert.InRange(loud.First(), 2, 2.06);
                Assert.InRange(loud.Last(), 3, 3.03);
                Assert.DoesNotContain(loud, t => t > 2.1f && t < 3);
            }
            using (var file = File.OpenRead(Path.Combine(dataDir, "mic record test - spectrum.dat")))
            {
                var spectra = (float[][])new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(file);
                // One spectrum a frame since the scene started, each as long as GetSpectrumData was asked for.
                Assert.InRange(spectra.Length, 4 * 60, 4 * 60 + 3);
                Assert.All(spectra, spectrum => Assert.Equal(1024, spectrum.Length));
            }
        }

        [Fact]
        public void AStereoRecordingIsSavedAsLongAsItPlayed()
        {
            // A recorder on a new object plays a silent 2-second stereo clip, without any exercise
            // being entered.
            var recorder = new UnityEngine.GameObject("Recorder");
            var source = recorder.AddComponent<UnityEngine.AudioSource>();
            source.clip = UnityEngine.AudioClip.Create("Stereo", 2 * 44100, 2, 44100, false);
            recorder.AddComponent<MicrophoneTestRecorder>();
            source.Play();
            host.Wait(1);
            host.Execute("key C");

            using (var wav = new WaveFileReader(Path.Combine(dataDir, "mic record test - sound.wav")))
            {
                Assert.Equal(2, wav.WaveFormat.Channels);
                // Only about one second was saved, the time the clip played before key C, not the
                // clip's full two seconds.
                Assert.InRange(wav.TotalTime.TotalSeconds, 0.95, 1.05);
            }
        }
    

        /// <summary>The drum camera keeps its size on the 16:9 screen; when the window turns 4:3, it sees as wide as
        /// before, and the black border grows over the screen's height.</summary>
        [Fact]
        public void TheDrumCameraFitsItsViewToTheScreensAspectRatio()
        {
            Enter(1);
            host.Wait(1);
            try
            {
                // The "screen" command prints the main camera's size and the black border's scale.
                host.Execute("screen");
                UnityEngine.Screen.SetResolution(1440, 1080, false);
                host.Wait(0.1f);
                host.Execute("screen");
            }
            finally
            {
                // Restores full-screen 1920×1080 even if a command throws, so later tests see the
                // usual screen.
                UnityEngine.Screen.SetResolution(1920, 1080, true);
            }

            // Going from 16:9 to 4:3 keeps the view's width: 5.4 × 16/9 = 9.6 = 7.2 × 4/3. The
            // border's height grows from 1080 to 1920 × 3/4 = 1440.
            Assert.Equal(new[] { "Main Camera  [size 5.4]", "Main Camera  [size 7.2]" }, output.Where(l => l.StartsWith("Main Camera")));
            Assert.Equal(new[] { "[scale 1920 1080]", "[scale 1920 1440]" }, output.Where(l => l.Contains("Black Border")).Select(l => l.Substring(l.IndexOf("[scale"))));
        }
    }
}
