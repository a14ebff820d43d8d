using BetBotPro.Models;
using BetBotPro.Settings;
using Xunit;

namespace BetBotPro.Tests
{
    public class PriceLadderTests
    {
        /// <summary>
        /// A system's odds snap to its exchange's ladder: Betfair steps 5 between 50 and 100,
        /// Betdaq 2 between 50 and 200. A nudge that rounds back onto the same price moves one
        /// tick in the nudge's direction.
        /// </summary>
        [Theory]
        [InlineData(Exchange.Betfair, 57.3, 55, 60, 55, 5)]
        [InlineData(Exchange.Betdaq, 57.3, 58, 60, 58, 2)]
        public void OddsSnapToTheExchangeLadder(Exchange exchange, double typed, double snapped, double nudgedUp, double nudgedDown, double tickBelow)
        {
            var system = new ControlSettings(exchange, 1000, "ladder");

            system.MaxOdds = typed;
            Assert.Equal(snapped, system.MaxOdds, 6);

            system.MaxOdds = snapped + 0.1;
            Assert.Equal(nudgedUp, system.MaxOdds, 6);

            system.MaxOdds = nudgedUp - 0.1;
            Assert.Equal(nudgedDown, system.MaxOdds, 6);
            Assert.Equal(tickBelow, system.MaxOddsTickIncrement, 6);
        }

        [Fact]
        public void APriceOnTheBetdaqLadderRoundsToItselfExactly()
        {
            var ladder = new BetBotPro.Models.Betdaq.BetdaqPriceIncrements();
            Assert.Equal(new[] { 1.15, 5.3 }, new[] { ladder.RoundtoNearestTick(1.15), ladder.RoundtoNearestTick(5.3) });
        }
    }
}
