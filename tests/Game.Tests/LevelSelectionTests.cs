/*
 * Drives the level selection scene inside the test process through Host.GameHost. Each test puts a
 * fresh default profile at a chosen level and sub-level, loads the scene and lets game time pass
 * with Wait. It then checks the totems, dialogs, exercise sheet and figure library through the
 * live objects and through the lines the host writes into the output list, such as the "sound:
 * ..." entries. The profile, licence and Overlord state are static and shared across the
 * collection, so Open replaces the profile on every call and a test that sets a licence clears it
 * in finally. The last class instead runs the host in its own process, starting from the main
 * menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, which these need because they share the
    /// game's static state and the process-wide GAME_DATA_DIR variable.
    /// </summary>
    [Collection("In-process game")]
    public class LevelSelectionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder under the
        /// temp path.
        /// </summary>
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        readonly List<string> output = new List<string>();
        readonly Host.GameHost host;

        public LevelSelectionTests()
        {
            // Set before the host is built and started, so the host's data, such as
            // Users/default/profile.json, lands in this test's folder.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            // Every line the host prints is appended to output, where the sound checks and the
            // line-count marks of SoundsSince read it.
            host = new Host.GameHost(output.Add);
            host.Start();
        }

        /// <summary>
        /// Deletes the folder and everything in it after each test.
        /// </summary>
        public void Dispose() => Directory.Delete(dataDir, true);

        /// <summary>The level selection for a free player at that progress.</summary>
        void Open(int level, int subLevel, bool justLeveledUp = false)
        {
            // A new default profile on each call, so changes that an earlier Open or test made to
            // the active profile don't carry over.
            UserProfile.Active = UserProfile.GetDefault();
            UserProfile.Active.IsFirstTime = false;
            UserProfile.Active.Level = level;
            UserProfile.Active.SubLevel = subLevel;
            // True makes the scene show its level-up dialogs, as the dialog chain and full-game
            // tests check; false opens it without them.
            UserProfile.Active.JustLeveledUp = justLeveledUp;
            // Cleared so the scene opens with no current exercise, whatever an earlier test
            // played.
            Overlord.CurrentExercise = null;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Level Selection");
            host.Wait(1);
        }

        /// <summary>
        /// The tests treat a null result as "not shown", which Text, Dialog and the null assertions
        /// rely on.
        /// </summary>
        static GameObject Find(string name) => Host.GameHost.FindActive(name);

        /// <summary>
        /// Null when the object is absent, because of ?.; otherwise the text of its TMP_Text.
        /// </summary>
        static string Text(string name) => Find(name)?.GetComponent<TMPro.TMP_Text>().text;

        /// <summary>
        /// Unlike Find, this throws when the totem's button is absent, because GetComponent is
        /// called on a null result.
        /// </summary>
        static Button Totem(int i) => Find($"Totem {i}/Button").GetComponent<Button>();

        /// <summary>
        /// The type name of the dialog that holds the OK button, taken as OK's parent; null while
        /// no OK button is shown.
        /// </summary>
        static string Dialog() => Find("OK")?.transform.parent.GetComponent<global::Dialog>().GetType().Name;

        [Fact]
        public void TotemsOpenUpToTheLevelAndTheLastFreeTotemAndOnlyTheCurrentOneGlows()
        {
            // At level 2, totems 1 and 2 are open, 3 to 9 are locked with the locked sprite, only
            // the current totem 2 glows, and the temple is shown.
            Open(2, 0);
            Assert.Equal(new[] { true, true, false, false, false, false, false, false, false }, Enumerable.Range(1, 9).Select(i => Totem(i).interactable));
            Assert.Equal("Totem 2", Totem(2).image.sprite.name);
            Assert.Equal("Totem Locked", Totem(3).image.sprite.name);
            Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(i => Find($"Totem {i}/GlowPrefab(Clone)") != null));
            Assert.True(Find("Temple") != null);

            // At level 5 only totems 1 to 3 open, so a free player stops at totem 3. Totem 5 gets
            // no glow, and with JustLeveledUp set the full-game dialog appears instead of the OK
            // chain, leaving the flag set.
            Open(5, 0, justLeveledUp: true);
            Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(1, 5).Select(i => Totem(i).interactable));
            Assert.Null(Find("Totem 5/GlowPrefab(Clone)"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<FullGameFeaturesDialog>());
            Assert.Null(Find("OK"));
            Assert.True(UserProfile.Active.JustLeveledUp);
        }

        [Fact]
        public void AnExpiredLicenceIsToldOnceAndKeepsThePaidTotemsLocked()
        {
            // A licence carrying the full-game feature whose expiry has passed; Userdata is
            // static, so finally puts it back for the other tests.
            Userdata.License = new LicenseData("abc-123", "XYZ", new[] { AppFeatures.FullGame }, new DateTime(2020, 1, 31), null);
            try
            {
                Open(3, 0);
                Assert.Equal("Your licence expired on 2020/01/31.", Text("Text"));
                Assert.True(Userdata.LicenseDynamicData.HasShownLicenseExpiredMessage);
                // Totem 3 is free at level 3, so it opens whatever the licence says.
                Assert.True(Totem(3).interactable);

                // After OK closes the message, a new Open doesn't show it again because the shown
                // flag stays set, and the paid totem 4 stays locked.
                host.Execute("click OK");
                Open(4, 0);
                Assert.Null(Find("Text"));
                Assert.False(Totem(4).interactable);
            }
            finally
            {
                Userdata.License = null;
                // The shown flag is kept apart from the licence, so it needs its own reset or a
                // later licence test would get no message.
                Userdata.LicenseDynamicData.HasShownLicenseExpiredMessage = false;
            }
        }

        [Fact]
        public void ATotemsExercisesShowTheirMedalsAndOpenUpToTheProfilesProgress()
        {
            Open(2, 2);
            // Scores are set after Open but before the totem opens, so the pieces read them: 0.9
            // of the Normal maximum on 2/1 shows Gold, 0.1 on 2/0 shows Wood, and unscored
            // exercises show None.
            UserProfile.Active.SetScore("2/1", new DrumExerciseScore { Value = 0.9f * Difficulty.Normal.MaxScore() });
            UserProfile.Active.SetScore("2/0", new PuzzleExerciseScore { Value = 0.1f * Difficulty.Normal.MaxScore() });
            Totem(2).onClick.Invoke();
            host.Wait(0.5f);

            // Sub-level 2 opens exercises 0 to 2, and the third open piece has no NextPiece, so
            // the chain of open pieces ends there; opening the totem also plays its sound.
            var pieces = Enumerable.Range(0, 5).Select(i => Find("Exercise " + i).GetComponent<TotemPiece>()).ToList();
            Assert.Equal(new[] { "Puzzle Wood", "Drum Gold", "Rhythm None", "Choice None", "Math None" }, pieces.Select(p => p.PieceButton.image.sprite.name));
            Assert.Equal(new[] { true, true, true, false, false }, pieces.Select(p => p.PieceButton.interactable));
            Assert.Null(pieces[2].NextPiece);
            Assert.Contains("sound: Totem 2", output);

            // Exercise 1's sheet is Level 1; its MovingParent holds 4 children, and Previous can
            // still go back to the puzzle.
            pieces[1].PieceButton.onClick.Invoke();
            var sheet = Find("Sheet").GetComponent<SheetDetailsScreen>();
            Assert.Equal("Totem II: Level 1", Text("Sheet/levelText"));
            Assert.Equal(4, sheet.MovingParent.childCount);
            Assert.True(sheet.PreviousExerciseButton.interactable);

            // Next reaches exercise 2, the last open one, so Next turns off. Two Previous steps
            // end on the puzzle, where Previous turns off and the Listen button can't be used.
            sheet.OnNextExerciseButtonClick();
            Assert.Equal("Totem II: Level 2", Text("Sheet/levelText"));
            Assert.False(sheet.NextExerciseButton.interactable);
            sheet.OnPreviousExerciseButtonClick();
            sheet.OnPreviousExerciseButtonClick();
            Assert.Equal("Totem II: Puzzle", Text("Sheet/levelText"));
            Assert.False(sheet.PreviousExerciseButton.interactable);
            Assert.False(sheet.ListenButtonObject.GetComponent<Button>().interactable);
        }

        [Fact]
        public void PlayEntersTheExerciseThroughItsTutorialUntilTheTutorialIsDone()
        {
            // The first Play of a drum exercise goes through the drum tutorial, because a default
            // profile still has IsFirstTimeDrum set.
            Open(2, 2);
            Totem(2).onClick.Invoke();
            Find("Exercise 1").GetComponent<Button>().onClick.Invoke();
            Find("Sheet").GetComponent<SheetDetailsScreen>().OnPlayButtonClick();
            host.Wait(1);

            Assert.Equal("Drum Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(Overlord.IsTutorial);
            Assert.Equal("Tutorial/Drum Tutorial", Overlord.CurrentExercisePath);

            // With IsFirstTimeDrum cleared on a fresh profile, Play opens the exercise itself,
            // whose path is level/index, here 2/1.
            Open(2, 2);
            UserProfile.Active.IsFirstTimeDrum = false;
            Totem(2).onClick.Invoke();
            Find("Exercise 1").GetComponent<Button>().onClick.Invoke();
            Find("Sheet").GetComponent<SheetDetailsScreen>().OnPlayButtonClick();
            host.Wait(1);

            Assert.False(Overlord.IsTutorial);
            Assert.Equal("2/1", Overlord.CurrentExercisePath);
        }

        [Fact]
        public void ALevelUpChainsTheTotemInstrumentAndTempleDialogsThenTheTempleSavesTheInstrument()
        {
            // While the chain runs, the temple stays hidden and JustLeveledUp stays set. Each pass
            // records the dialog's type and its last text, clicks OK and waits for the next
            // dialog.
            Open(2, 0, justLeveledUp: true);
            Assert.False(Find("Temple") != null);
            var dialogs = new List<string>();
            while (Find("OK") != null)
            {
                Assert.True(UserProfile.Active.JustLeveledUp);
                dialogs.Add(Dialog() + " " + Find("OK").transform.parent.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).LastOrDefault());
                host.Execute("click OK");
                host.Wait(2);
            }

            // Level 2 brings the totem dialog, two instrument dialogs and the temple dialog, in
            // that order; the temple entry ends in a space because its last text is empty or
            // missing.
            Assert.Equal(new[]
            {
                "TotemUnlockedDialog Totem 2",
                "InstrumentUnlockedDialog <color=#FC0>Tambourine</color>\nNow you can play with this new instrument!",
                "InstrumentUnlockedDialog <color=#FC0>Cymbal</color>\nNow you can play with this new instrument!",
                "InnerTempleUnlockedDialog ",
            }, dialogs);
            // Closing the last dialog clears the flag and shows the temple.
            Assert.False(UserProfile.Active.JustLeveledUp);
            Assert.True(Find("Temple") != null);

            host.Execute("click Temple");
            host.Wait(1);
            Assert.Equal("Instrument Tuning", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Previous followed by the instrument button selects Cymbal, which is written to the
            // profile file and played as a sound.
            host.Execute("click Previous");
            host.Execute("click Instrument Button");
            Assert.Equal("Cymbal", UserProfile.Active.Instrument);
            Assert.Contains("\"Instrument\": \"Cymbal\"", File.ReadAllText(Path.Combine(dataDir, "Users/default/profile.json")));
            Assert.Contains("sound: Cymbal", output);
            // Back leaves the tuning scene and returns to the level selection.
            host.Execute("click Back");
            host.Wait(1);
            Assert.Equal("Level Selection", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        /// <summary>The level selection's figure library opened on its grid.</summary>
        FigureLibraryGrid FigureLibrary(int level, int subLevel)
        {
            // Opens the level selection at that progress and clicks Figure Library;
            // FindObjectOfType gives null if no grid appeared.
            Open(level, subLevel);
            host.Execute("click Figure Library");
            host.Wait(1);
            return UnityEngine.Object.FindObjectOfType<FigureLibraryGrid>();
        }

        /// <summary>The sounds played since the output's line <paramref name="line"/>, without their take.</summary>
        List<string> SoundsSince(int line) => output.Skip(line).Where(l => l.StartsWith("sound: "))
            .Select(l => System.Text.RegularExpressions.Regex.Replace(l.Substring(7), @"_v\d+_\d+$", "")).ToList();

        [Fact]
        public void TheFigureLibraryLocksTheFiguresOfLevelsNotPlayedYetAndAFreePlayerHasNoSeeAll()
        {
            var grid = FigureLibrary(2, 0);
            // This local function hides the class's Open inside this test, while FigureLibrary
            // still calls the class's method; it lists the figures whose buttons are interactable.
            IEnumerable<string> Open() => grid.Figures.Where(f => f.Button.interactable).Select(f => f.SequenceType.ToString());
            // At level 2, sub-level 0, only two of the 12 figures are open, and a free player gets
            // no See All button.
            Assert.Equal(new[] { "Quarter1", "Half1" }, Open());
            Assert.Equal(12, grid.Figures.Count);
            Assert.Null(Find("See All"));
            // A language picked before any figure is shown leaves the page to its first figure.
            UserProfile.Active.Language = LanguageZone.english_UK;
            // With the UK language, slot 2 is titled Minim, and Next Figure moves on to Crotchet.
            host.Execute("click Figure Slot(Clone):2");
            host.Wait(1);
            Assert.Equal("Minim", Text("title"));
            host.Execute("click Next Figure");
            Assert.Equal("Crotchet", Text("title"));
            // A figure picked while the page still slides back to the grid keeps its page.
            host.Execute("click Back");
            host.Execute("click Figure Slot(Clone):2");
            host.Wait(1);
            Assert.Equal("Minim", Text("title"));
            host.Execute("click Close");
            host.Wait(1);

            // One more sub-level opens two more figures, four in all.
            grid = FigureLibrary(2, 1);
            Assert.Equal(new[] { "Quarter1", "Half1", "Eighth2", "Eighth1" }, Open());
            host.Execute("click Close");
            host.Wait(1);
        }

        [Fact]
        public void AFigurePlaysWithOneMeasureOfTheChosenSignatureAndOneLongerThanThatMeasureGetsTheFailSound()
        {
            // Level 8, sub-level 1 opens slot 10, which is titled Semibreve.
            FigureLibrary(8, 1);
            host.Execute("click Figure Slot(Clone):10");
            host.Wait(1);
            Assert.Equal("Semibreve", Text("title"));
            // The output's length before the click, so SoundsSince reads only the sounds of this
            // play.
            var start = output.Count;
            host.Execute("click Figure");
            host.Wait(4);
            // In the default four-beat measure, an accented Tac sounds with the whole note on beat
            // 1, then three Tic beats follow, one measure for a four-beat figure.
            Assert.Equal(new[] { "Metronome Tac", "Whole", "Metronome Tic", "Metronome Tic", "Metronome Tic" }, SoundsSince(start));

            // With 3 beats per measure the whole note is longer than the measure, so both the
            // figure and its rest give a fail sound; only the first four letters of each sound are
            // compared.
            host.Execute("click Next Time Signature");
            Assert.Equal("3", Text("beatsPerMeasureText"));
            start = output.Count;
            host.Execute("click Figure");
            host.Execute("click Rest Figure");
            host.Wait(1);
            Assert.Equal(new[] { "Fail", "Fail" }, SoundsSince(start).Select(s => s.Substring(0, 4)));

            // Next Figure gives the half note, whose rest sounds as Tac with Half_Rest on beat 1
            // and then two Tic, which fills the three-beat measure.
            host.Execute("click Next Figure");
            start = output.Count;
            host.Execute("click Rest Figure");
            host.Wait(3);
            Assert.Equal(new[] { "Metronome Tac", "Half_Rest", "Metronome Tic", "Metronome Tic" }, SoundsSince(start));
        }

        [Fact]
        public void TheTreePageDrawsTheNoteValuesInBothStylesAndBackAndCloseReturnToTheLevelSelection()
        {
            FigureLibrary(2, 1);
            // The theme is at 0.1 while the library is open and back at 0.7 after it closes; both
            // checks compare to two decimals.
            var theme = Find("Theme").GetComponent<AudioSource>();
            Assert.Equal(0.1f, theme.volume, 2);
            host.Execute("click Figure Slot(Clone):1");
            host.Wait(1);
            host.Execute("click Tree");
            host.Wait(1);

            // Counts the components of type T under Row 1 to Row 5.
            int[] Rows<T>() where T : Component => Enumerable.Range(1, 5).Select(i => Find("Row " + i).GetComponentsInChildren<T>().Length).ToArray();
            // Each row holds twice the notes of the row above (1, 2, 4, 8, 16); in the first style
            // every note is animated, and the details page is gone.
            Assert.Equal(new[] { 1, 2, 4, 8, 16 }, Rows<LastingEventObject>());
            Assert.Equal(new[] { 1, 2, 4, 8, 16 }, Rows<AnimatedNoteObject>());
            Assert.Null(Find("Details Contents"));
            // The Faces style draws the same notes without AnimatedNoteObject.
            host.Execute("click Faces");
            host.Wait(1);
            Assert.Equal(new[] { 1, 2, 4, 8, 16 }, Rows<LastingEventObject>());
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Rows<AnimatedNoteObject>());

            // Tree Back returns to slot 1's details (Crotchet), Back returns to the grid, and
            // Close removes the dialog and restores the theme volume.
            host.Execute("click Tree Back");
            host.Wait(1);
            Assert.Null(Find("Tree Contents"));
            Assert.Equal("Crotchet", Text("title"));
            host.Execute("click Back");
            host.Wait(1);
            Assert.NotNull(Find("Static Figures"));
            host.Execute("click Close");
            host.Wait(1);
            Assert.Null(UnityEngine.Object.FindObjectOfType<FigureLibraryDialog>());
            Assert.Equal(0.7f, theme.volume, 2);
        }
    }
}

namespace Game.Tests
{
    /// <summary>
    /// This class has no collection because each test starts its own host process, so it shares no
    /// static state with the in-process tests.
    /// </summary>
    public class LevelSelectionJobTests
    {
        [Fact]
        public void ANewPlayerIsGivenTheFirstTotemAndItsInstrumentsThenPlaysItsPuzzleFromTheSheet()
        {
            // Disposing deletes the process's temp folder.
            using var host = new HostProcess();
            // From the main menu a new player presses Start and Escape, then four OK clicks close
            // the dialogs. Exercise 1 is locked, so only Exercise 0 opens a sheet, which screen
            // dumps before Play.
            var output = host.Run(MainMenuTests.ToMainMenu.Concat(new[]
            {
                "click Start", "wait 1", "key Escape", "wait 2",
                "click OK", "wait 2", "click OK", "wait 2", "click OK", "wait 2", "click OK", "wait 2",
                "click Totem 1/Button", "wait 1", "click Exercise 1", "click Exercise 0", "wait 1", "screen", "click Play", "wait 2",
            }).ToArray());

            // The dialogs' sounds come in order, with the two instrument sounds between Djembe and
            // the totem; the main menu's sounds are left out.
            Assert.Equal(new[] { "sound: Djembe", "sound: Castanets", "sound: Wood block", "sound: Totem 1" }, output.Where(l => l.StartsWith("sound: ") && !l.Contains("Main Menu")));
            Assert.Contains("      Exercise 1  [sprite Drum None] [not interactable]", output);
            Assert.Contains("    levelText  \"Totem I: Puzzle\"", output);
            Assert.Equal("scene loaded: Puzzle Game", output.Last(l => l.StartsWith("scene loaded")));
            // Matching "rror" catches both "Error" and "error".
            Assert.DoesNotContain(output, l => l.Contains("Exception") || l.Contains("rror"));
            // The saved profile has both flags written back as false after the first totem is
            // given.
            Assert.Contains("\"IsFirstTime\": false", host.Read("Users/default/profile.json"));
            Assert.Contains("\"JustLeveledUp\": false", host.Read("Users/default/profile.json"));
        }
    }
}
