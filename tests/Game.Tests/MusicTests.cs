/*
 * Tests the music pipeline against the game's real content: songs are cut into measures, each
 * measure is split into beat sequences, and the alternatives generator makes other versions of a
 * measure. Play sets the static exercise, tutorial flag and profile, and each test calls it before
 * building songs or generators. Measures resets a song and pulls measures from it one at a time.
 * Figures turns a measure into its sequence type names so they can be compared as strings. The
 * last test starts a game host and a scene so the figure creator can lay out real objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's statics (profile, exercise, player) are shared: these tests run one at a time.</summary>
    [CollectionDefinition("In-process game", DisableParallelization = true)]
    public class InProcessGame { }

    /// <summary>
    /// Joins the non-parallel collection because Play overwrites static game state that a test
    /// running at the same time would also see.
    /// </summary>
    [Collection("In-process game")]
    public class MusicTests
    {
        /// <summary>
        /// Sets the current exercise and tutorial flag, then installs a default profile whose level
        /// and sub-level equal the exercise's totem and number.
        /// </summary>
        static void Play(ExerciseInfo exercise, bool tutorial = false)
        {
            Overlord.CurrentExercise = exercise;
            Overlord.IsTutorial = tutorial;
            UserProfile.Active = UserProfile.GetDefault();
            UserProfile.Active.Level = exercise.TotemNum;
            UserProfile.Active.SubLevel = exercise.ExerciseNum;
        }

        /// <summary>
        /// The iterator is lazy, so Reset runs only when enumeration starts. Each enumeration
        /// therefore starts the source again from its first measure, which the infinite-totem test
        /// relies on.
        /// </summary>
        static IEnumerable<Measure> Measures(GameplayLastingEvents song, int count)
        {
            song.Reset();
            for (var i = 0; i < count; i++) yield return song.AdvanceToNextMeasure();
        }

        static string[] Figures(Measure measure) => BeatSequencer.CalculateSequencesFrom(measure).Select(s => s.Type.ToString()).ToArray();

        /// <summary>
        /// Each row holds the totem, exercise number, game type and tutorial flag. The rows cover
        /// every non-puzzle story exercise, then the tutorial of four game types at totem 1,
        /// exercise 1.
        /// </summary>
        public static IEnumerable<object[]> Songs()
        {
            for (var totem = 1; totem <= Progress.NumberOfStoryTotems; totem++)
                foreach (var exercise in Progress.GetExercisesOfTotem(totem).Where(e => e.GameType != GameType.Puzzle))
                    yield return new object[] { totem, exercise.ExerciseNum, exercise.GameType, false };
            foreach (var type in new[] { GameType.Drum, GameType.Rhythm, GameType.Choice, GameType.Math })
                yield return new object[] { 1, 1, type, true };
        }

        [Theory]
        [MemberData(nameof(Songs))]
        public void EverySongFillsItsMeasuresWithKnownFiguresThatHaveAlternatives(int totem, int number, GameType type, bool tutorial)
        {
            Play(new ExerciseInfo { TotemNum = totem, ExerciseNum = number, GameType = type }, tutorial);
            var song = new SongLastingEvents();
            var generator = new MeasureAlternativesGenerator();

            // Every song is expected to start at 80 BPM with four beats per measure, and to have
            // at least two measures.
            Assert.Equal(80f, song.GetStartingBpm());
            Assert.Equal(4, song.GetStartingBeatsPerMeasure());
            Assert.True(song.GetMeasureCount() >= 2);
            // Pulling exactly GetMeasureCount measures must leave the song at its last measure.
            // The measures' events joined in order must equal the song's own events, so no event
            // is lost or repeated where measures are cut.
            var measures = Measures(song, song.GetMeasureCount()).ToList();
            Assert.True(song.IsAtLastMeasure());
            Assert.Equal(song.Song.LastingEvents, measures.SelectMany(m => m.LastingEvents));
            foreach (var measure in measures)
            {
                var sequences = BeatSequencer.CalculateSequencesFrom(measure);
                // The sequences must split the measure's events in their original order, and each
                // one must be an unlocked note figure or a rest.
                Assert.Equal(measure.LastingEvents, sequences.SelectMany(s => s.LastingEvents));
                Assert.All(sequences, s => Assert.True(BeatSequences.IsNoteUnlocked(s.Type) || s.Type.IsRest()));

                // Each of the two alternatives must end at the measure's duration, to 3 decimals.
                // The original and both alternatives must give three different figure strings.
                var alternatives = generator.GenerateAlternativesForMainGame(measure, 2);
                Assert.Equal(2, alternatives.Count);
                Assert.All(alternatives, a => Assert.Equal(measure.Duration(), a.LastingEvents.Last().EndTime(), 3));
                Assert.Equal(3, new[] { measure }.Concat(alternatives).Select(m => string.Join(" ", Figures(m))).Distinct().Count());
            }
        }

        /// <summary>
        /// Builds a measure at time 0 with the given number of quarter beats, adding each figure's
        /// events in the given order through AddForced.
        /// </summary>
        static Measure MeasureOf(int beats, params BeatSequenceType[] types)
        {
            var measure = new Measure(0, new TimeSignatureEvent(0, beats, new BeatLength(BeatLengthType.Quarter)));
            foreach (var type in types)
                foreach (var e in type.GetLastingEvents()) measure.AddForced(e);
            return measure;
        }

        [Fact]
        public void TheAlternativesGeneratorEndsInItsOwnErrorWithoutCandidatesAndComparesEachRunOfRestsAlone()
        {
            Play(new ExerciseInfo { TotemNum = 1, ExerciseNum = 3, GameType = GameType.Choice });
            var generator = new MeasureAlternativesGenerator();
            var q = BeatSequenceType.Quarter1;
            var rest = BeatSequenceType.QuarterRest1;

            // At level 1 four quarters can neither be swapped nor replaced.
            var error = Assert.Throws<Exception>(() => generator.GenerateAlternativesForMainGame(MeasureOf(4, q, q, q, q), 2));
            // With no candidates, the generator throws a plain Exception whose message lists the
            // measure's sequence types.
            Assert.Contains("Quarter1, Quarter1, Quarter1, Quarter1", error.Message);

            // Its alternatives: the first two groups swapped, the second and third, or the half made two
            // quarters. After the first, the last keeps its rest where the first has one, and is not
            // turned away for the figures that follow that rest.
            var measure = MeasureOf(5, rest, q, rest, BeatSequenceType.Half1);
            // The generator is random, so it runs 100 times and the expected pair only has to
            // appear among the results.
            var pairs = Enumerable.Range(0, 100).Select(_ => string.Join(" | ", generator.GenerateAlternativesForMainGame(measure, 2).Select(m => string.Join(" ", Figures(m))))).ToList();
            // The original is rest, quarter, rest, half. The first alternative swaps the first two
            // groups, giving quarter, rest, rest, half. The second keeps the leading rest, swaps
            // the second and third groups and splits the half into two quarters.
            Assert.Contains("Quarter1 QuarterRest1 QuarterRest1 Half1 | QuarterRest1 Quarter1 QuarterRest1 Quarter1 Quarter1", pairs);
        }

        [Fact]
        public void ASongIsCutIntoMeasuresByItsTimeSignaturesAndItsRestsStayWithinABeat()
        {
            Play(new ExerciseInfo { TotemNum = 8, ExerciseNum = 1, GameType = GameType.Drum });
            var song = new SongLastingEvents().Song;
            // A 3/4 signature starting at time 4 follows the song's first signature.
            var threeFour = new TimeSignatureEvent(4f, 3, new BeatLength(BeatLengthType.Quarter));

            var measures = Measure.CalculateMeasuresFrom(song.LastingEvents, new List<TimeSignatureEvent> { song.TimeSignatures[0], threeFour });

            // The first measure covers beats 0 to 4, and after that each measure is 3 beats long,
            // so the later ones start at 7, 10 and 13.
            Assert.Equal(new[] { 0f, 4f, 7f, 10f, 13f }, measures.Select(m => m.Time));
            Assert.Equal(new[] { 4, 3, 3, 3, 3 }, measures.Select(m => m.TimeSignature.BeatsPerMeasure));
            // Each event must start inside its measure, with a tolerance of 0.001 before the
            // measure's start.
            Assert.All(measures, m => Assert.All(m.LastingEvents, e => Assert.True(e.Time >= m.Time - 0.001f && e.Time < m.Time + m.Duration())));
            // This song opens with an eighth rest before its first note.
            Assert.Equal(new[] { "Rest", "Note" }, song.LastingEvents.Take(2).Select(e => e.Type.ToString()));
            Assert.Equal(BeatLengthType.Eighth, song.LastingEvents[0].Length.Type);
        }

        [Fact]
        public void TheInfiniteTotemDrawsEndlessMeasuresOfTheUnlockedFigures()
        {
            Play(new ExerciseInfo { TotemNum = 9, ExerciseNum = 1, GameType = GameType.Drum });
            // Level 2 is expected to unlock only Eighth2, Half1 and Quarter1.
            UserProfile.Active.Level = 2;
            var random = new RandomMeasuresLastingEvents();

            var first = Measures(random, 20).ToList();
            // After 20 measures the random source is still not at its last measure. Each measure
            // lasts 4 beats, so measure i starts at 4 × i; the 20th starts at 76.
            Assert.False(random.IsAtLastMeasure());
            Assert.Equal(Enumerable.Range(0, 20).Select(i => 4f * i), first.Select(m => m.Time));
            var figures = first.SelectMany(Figures).Distinct().OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "Eighth2", "Half1", "Quarter1" }, figures);
            Assert.All(first, m => Assert.Equal(4f, m.LastingEvents.Last().EndTime() - m.Time, 3));

            // Enumerating again resets the source: it returns new measure objects, starting again
            // at time 0.
            var again = Measures(random, 20).ToList();
            Assert.NotSame(first[0], again[0]);
            Assert.Equal(0f, again[0].Time);
        }

        [Fact]
        public void TheFigureCreatorLaysOutAMeasureWithItsSkinsBeamsAndTuplets()
        {
            // A fresh temporary data folder is given through GAME_DATA_DIR before the host starts.
            // The host then loads Level Selection and runs one frame before FigureCreator is used.
            var dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            var host = new Host.GameHost(_ => { });
            host.Start();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Level Selection");
            host.Frame();
            Play(new ExerciseInfo { TotemNum = 5, ExerciseNum = 2, GameType = GameType.Drum });
            var measure = Measures(new SongLastingEvents(), 4).Last();
            var figures = new List<LastingEventObject>();

            FigureCreator.Create(figures, measure.LastingEvents, FigurizerOptions.GetDefaultOptions());

            // The folder is deleted before the asserts, so a failing assert does not leave it
            // behind.
            Directory.Delete(dataDir, true);
            Assert.Equal(new[] { "Eighth2", "TripletEighth3", "Quarter1", "QuarterRest1" }, Figures(measure));
            Assert.Equal(measure.LastingEvents, figures.Select(f => f.Event));
            // A figure's x is the sum, over the earlier events, of each length's Value raised to
            // the power 1/1.5 and multiplied by 10. A Value of 1 adds 10, and a Value of 0.5 adds
            // about 6.30.
            var x = figures.Select(f => f.transform.localPosition.x).ToArray();
            var expected = 0f;
            for (var i = 0; i < x.Length; i++)
            {
                Assert.Equal(expected, x[i], 3);
                expected += (float)Math.Pow(measure.LastingEvents[i].Length.Value, 1 / 1.5) * 10;
            }
            var notes = figures.OfType<NoteObject>().ToList();
            Assert.All(notes, n => Assert.IsType<AnimatedNoteObject>(n));
            // The six notes are two eighths, three triplet eighths and one quarter. Only the
            // quarter shows its top tail. The second and fifth notes, which close the eighth pair
            // and the triplet, hold the union parents.
            Assert.Equal(new[] { "TailTop Eighth Large", "TailTop Eighth Large", "TailTop Eighth Large", "TailTop Eighth Large", "TailTop Eighth Large", "TailTop Quarter Large" }, notes.Select(n => n.TailTop.sprite.name));
            Assert.Equal(new[] { false, false, false, false, false, true }, notes.Select(n => n.TailTop.enabled));
            Assert.Equal(new[] { false, true, false, false, true, false }, notes.Select(n => n.UnionParent != null));
            // Only the triplet's union has a tuplet number, and its sprite is "3 Large".
            Assert.Equal("3 Large", notes[4].UnionParent.Find("Tuplet Number").GetComponent<UnityEngine.SpriteRenderer>().sprite.name);
            Assert.Null(notes[1].UnionParent.Find("Tuplet Number"));
            Assert.Equal("Rest Quarter Large", ((RestObject)figures.Last()).Body.sprite.name);

            // A measure of one figure, laid out to a width, stays at the start.
            var whole = new List<LastingEventObject>();
            var options = FigurizerOptions.GetDefaultOptions();
            // Even with maxSize set to 22, a single whole note is placed at x 0.
            options.maxSize = 22;
            FigureCreator.Create(whole, MeasureOf(4, BeatSequenceType.Whole1).LastingEvents, options);
            Assert.Equal(0f, whole[0].transform.localPosition.x);

            // The union is kept so the test can check, one frame after DestroyAll, that Unity's
            // overloaded == reports it as destroyed.
            var union = notes[4].UnionParent;
            FigureCreator.DestroyAll(figures);
            host.Frame();
            Assert.True(union == null);
            // The figure objects themselves are left inactive.
            Assert.All(figures, f => Assert.False(f.gameObject.activeSelf));
        }
    }
}
