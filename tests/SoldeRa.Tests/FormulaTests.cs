/*
 * Checks the static conversions between 0–255 levels and percentages, which round to the nearest
 * whole value. Also checks that percentages are clamped to 0–100 and that ramp seconds never go
 * below zero.
 */
using SoldeRa.Utilities;
using Xunit;

namespace SoldeRa.Tests
{
    /// <summary>
    /// Level, percentage and ramp conversions the dimmers rest on.
    /// </summary>
    public class FormulaTests
    {
        [Fact]
        public void LevelsAndPercentagesConvertRoundedAndClamped()
        {
            // 128 of 255 is 50.2%, rounded to 50; the other way, 50% is 127.5, rounded up to 128.
            Assert.Equal(50, CBusFormula.levelToPercent(128));
            Assert.Equal(100, CBusFormula.levelToPercent(255));
            Assert.Equal(128, CBusFormula.percentToLevel(50));
            Assert.Equal(255, CBusFormula.percentToLevel(100));
            Assert.Equal(100, CBusFormula.cropPercentage(105));
            Assert.Equal(0, CBusFormula.cropPercentage(-5));
            Assert.Equal(4, CBusFormula.getRampRateSecs(4));
            Assert.Equal(0, CBusFormula.getRampRateSecs(-1));
        }
    }
}
