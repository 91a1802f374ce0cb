using SoldeRa.Utilities;
using Xunit;

namespace SoldeRa.Tests
{
    public class FormulaTests
    {
        [Fact]
        public void LevelsAndPercentagesConvertRounded()
        {
            Assert.Equal(50, CBusFormula.levelToPercent(128));
            Assert.Equal(128, CBusFormula.percentToLevel(50));
        }
    }
}
