/*
 * Runs formulas through BBPCalcEngineWrapper, which evaluates one formula once per runner. For
 * each runner, in list order, it returns a Selection flag and a FormulaResult text. In a formula,
 * this stands for the runner being evaluated.
 */
using System.Collections.Generic;
using System.Linq;
using BetBotPro.Settings;
using BetBotPro.Views;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// Extra Scenarios 2 formulas (the window's own examples) evaluated per runner by
    /// BBPCalcEngineWrapper on the window's sample race: Rank 1 backs at 2.98, Rank 2 at 3.15 with
    /// 39.30% of the money, Rank 5 has no prices.
    /// </summary>
    public class CalcEngineWrapperTests
    {
        /// <summary>
        /// Index follows list position. Rank 5 sets no prices or money share, so those stay at
        /// their defaults.
        /// </summary>
        private static List<Runners> SampleRace() => new List<Runners>
        {
            new Runners { Index = 0, RunnerName = "Waters Edge", SortPriority = 1, Rank = 1, ClothNumber = 1, BackPrice = 2.98, PercentageMoney = 47.72 },
            new Runners { Index = 1, RunnerName = "Kryptos", SortPriority = 2, Rank = 2, ClothNumber = 2, BackPrice = 3.15, PercentageMoney = 39.30 },
            new Runners { Index = 2, RunnerName = "Awake My Soul", SortPriority = 3, Rank = 3, ClothNumber = 3, BackPrice = 5.60, PercentageMoney = 10.23 },
            new Runners { Index = 3, RunnerName = "Dolphin Vista", SortPriority = 4, Rank = 4, ClothNumber = 4, BackPrice = 5.40, PercentageMoney = 2.75 },
            new Runners { Index = 4, RunnerName = "Croeso Cymraeg", SortPriority = 5, Rank = 5, ClothNumber = 5 },
        };

        /// <summary>
        /// Only Rank 1 passes the first formula, since Rank 2's 3.15 is above 3. In the second, the
        /// runners above 28 are 47.72 and 39.30, and sorted by ascending BackPrice the first is
        /// index 0. The third is 3.15 − 2.98 = 0.17 ≥ 0.15 and never uses this, so every runner
        /// gets True. The fourth fails only cloth number 2.
        /// </summary>
        [Theory]
        [InlineData("And(Runners(this).Rank = 1, Runners(MatchIndex(\"Rank\", 2)).BackPrice > 3)", "True,False,False,False,False")]
        [InlineData("FilterIndex(\"PercentageMoney\", \">\", 28, \"BackPrice\", \"asc\", 0) = this", "True,False,False,False,False")]
        [InlineData("Runners(MatchIndex(\"Rank\", 2)).BackPrice - Runners(MatchIndex(\"Rank\", 1)).BackPrice >= 0.15", "True,True,True,True,True")]
        [InlineData("Runners(this).ClothNumber <> 2", "True,False,True,True,True")]
        public void ExampleFormulaSelectsTheRunnersItDescribes(string formula, string selections)
        {
            // Selections are joined in list order to match the expected text.
            var results = new BBPCalcEngineWrapper(SampleRace()).Calculate(formula);

            Assert.Equal(selections, string.Join(",", results.Select(r => r.Selection)));
        }

        [Fact]
        public void ValueFormulaGivesTheFavouritesPriceAndAMalformedOneAnErrorForEveryRunner()
        {
            var wrapper = new BBPCalcEngineWrapper(SampleRace());

            // A formula that yields a number puts its text, 2.98, in every runner's FormulaResult.
            Assert.All(wrapper.Calculate("Runners(MatchIndex(\"Rank\", 1)).BackPrice"), r => Assert.Equal("2.98", r.FormulaResult));
            // A formula cut off after = gives each runner an Error: text and an unselected flag
            // rather than throwing.
            Assert.All(wrapper.Calculate("Runners(this).Rank = "), r =>
            {
                Assert.StartsWith("Error: ", r.FormulaResult);
                Assert.False(r.Selection);
            });
        }
    }
}
