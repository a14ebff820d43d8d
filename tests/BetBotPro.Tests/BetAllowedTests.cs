using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using BetBotPro.Models;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.ViewModels;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// Betfair's rule 4 (a payout rounded to pennies may move at most -20%/+25%) as the streaming
    /// model builds and applies it. The model is made without its constructor, which opens the
    /// stream and calls the Betfair API, and given only the table the constructor builds first.
    /// </summary>
    public class BetAllowedTests
    {
        private static BetfairStreamingModel ModelWithRuleTable()
        {
            var model = (BetfairStreamingModel)FormatterServices.GetUninitializedObject(typeof(BetfairStreamingModel));
            typeof(BetfairStreamingModel).GetMethod("BuildBetfairBlockedAndAllowedPrices", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(model, null);
            model.MarketCatalogueDict = new ConcurrentDictionary<string, MarketCatalogue>();
            return model;
        }

        private static Dictionary<string, BetAllowedInfo> Table(BetfairStreamingModel model)
            => (Dictionary<string, BetAllowedInfo>)typeof(BetfairStreamingModel).GetField("_betfairBetAllowedDictionary", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(model);

        [Fact]
        public void TableBlocksPairsOutsideTheBandAndNamesTheirNearestAllowedSizes()
        {
            var table = Table(ModelWithRuleTable());

            // 0.50 x 0.05 = 0.025 pays 0.03 (+20%); 0.50 x 0.03 = 0.015 pays 0.02 (+33%).
            Assert.Equal(BetAllowedState.Allowed, table["1.50-0.05"].BetAllowed);
            Assert.Equal(BetAllowedState.Blocked, table["1.50-0.03"].BetAllowed);
            Assert.Equal(new[] { "1.50-0.02", "1.50-0.04" }, table["1.50-0.03"].NearestNeighboursAllowedBetKeys);
            // 0.01 x 0.50 = 0.005 pays 0.01 (+100%).
            Assert.Equal(BetAllowedState.Blocked, table["1.01-0.50"].BetAllowed);
        }

        [Fact]
        public void ManualBetAtABlockedPriceAndSizeIsRefusedWithAnAlert()
        {
            var model = ModelWithRuleTable();
            BetToPlace refused = null;
            model.BetNotAllowedAlertEvent += (sender, bet) => refused = bet;

            model.PlaceManualBets(new List<LiveData> { new LiveData { MarketId = "1.234", SelectionId = 101 } }, "Back", 1.5, 0.03, false);

            Assert.NotNull(refused);
            Assert.Equal(Side.BACK, refused.Side);
            Assert.Equal(0.03, refused.Size);
        }
    }
}
