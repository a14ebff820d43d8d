/*
 * Checks MarketTypeListChecked for Betfair with two sports given as comma-separated text. The All
 * row must come first, every other row must belong to Soccer or Tennis, Tennis must appear, and
 * the Soccer rows must come before the Tennis rows.
 */
using System.Linq;
using BetBotPro.Models;
using BetBotPro.Models.Betfair;
using Xunit;

namespace BetBotPro.Tests
{
    public class MarketTypeTests
    {
        [Fact]
        public void CheckedSportsKeepTheAllRowAndOnlyTheirOwnMarketTypes()
        {
            var list = new BetfairMarketType().MarketTypeListChecked(Exchange.Betfair, "Soccer,Tennis");

            Assert.Equal("All", list[0].EventType);
            Assert.All(list.Skip(1), mt => Assert.Contains(mt.EventType, new[] { "Soccer", "Tennis" }));
            Assert.Contains(list, mt => mt.EventType == "Tennis");
            Assert.True(list.FindIndex(mt => mt.EventType == "Soccer") < list.FindIndex(mt => mt.EventType == "Tennis"));
        }
    }
}
