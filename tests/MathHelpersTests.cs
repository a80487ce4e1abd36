/*
 * Tests of MathHelpers: percentages of 0..100 and of min..max, their equal-bounds rule, and
 * rounding.
 */
using Xunit;

namespace TordeLio.CommonMiddleware.CommonUtility.Net.Tests {
    public class MathHelpersTests {
        #region Tests

        [Fact]
        public void PercentagesAndRoundingGiveTheDocumentedValues() {
            // The one-argument form rounds to one decimal here, so 42.37 gives 42.4.
            Assert.Equal(42.4, MathHelpers.CalculatePercentageValue(42.37));
            Assert.Equal(20.0, MathHelpers.CalculatePercentageValue(30, 20, 70));
            // Without bounds the range is 0..100, so 50 percent gives 50.
            Assert.Equal(50.0, MathHelpers.CalculateValueFromPercentage(50));
            Assert.Equal(32.0, MathHelpers.CalculateValueFromPercentage(25, 20, 70));
            Assert.Equal(1.2346, 1.234567.Round());
            Assert.Equal(1.23, 1.234567.Round(2));
        }

        [Fact]
        public void EqualBoundsGiveZero() {
            // Equal bounds make the range zero wide, and both directions then give 0.
            Assert.Equal(0.0, MathHelpers.CalculatePercentageValue(30, 5, 5));
            Assert.Equal(0.0, MathHelpers.CalculateValueFromPercentage(30, 5, 5));
        }

        #endregion
    }
}
