/*
 * Checks how BeatLengthType maps to lengths in beats, where a quarter is one beat. Each listed
 * type turns into its length and back again. A length that falls between two types gives the
 * nearer one. Tuplet types are recognized and reduce to their plain base type, and None has no
 * length and throws ArgumentException.
 */
using Xunit;

namespace Game.Tests
{
    public class BeatLengthTests
    {
        [Theory]
        [InlineData(BeatLengthType.Quarter, 1f)]
        [InlineData(BeatLengthType.Eighth, 0.5f)]
        [InlineData(BeatLengthType.TripletEighth, 1f / 3)]
        [InlineData(BeatLengthType.Whole, 4f)]
        [InlineData(BeatLengthType.Longa, 16f)]
        [InlineData(BeatLengthType.Maxima, 32f)]
        public void EachTypeHasItsLengthInBeats(BeatLengthType type, float beats)
        {
            // The third argument compares to five decimal places, so a float such as 1f / 3 does
            // not have to match exactly.
            Assert.Equal(beats, type.ToFloatValue(), 5);
            Assert.Equal(type, BeatLengthTypeExtensions.TypeFromFloatValue(beats));
        }

        [Fact]
        public void ALengthBetweenTwoTypesGivesTheNearest()
        {
            Assert.Equal(BeatLengthType.SeptupletEighth, BeatLengthTypeExtensions.TypeFromFloatValue(0.3f));
            Assert.Equal(BeatLengthType.TwoHundredFiftySixth, BeatLengthTypeExtensions.TypeFromFloatValue(0.001f));
        }

        [Fact]
        public void TupletsAreKnownByTheirPlainBase()
        {
            Assert.Equal(BeatLengthType.Eighth, BeatLengthType.QuintupletEighth.ClosestNonTupletType());
            Assert.True(BeatLengthType.TripletQuarter.IsTuplet());
            Assert.False(BeatLengthType.Half.IsTuplet());
            Assert.Throws<System.ArgumentException>(() => BeatLengthType.None.ToFloatValue());
        }
    }
}
