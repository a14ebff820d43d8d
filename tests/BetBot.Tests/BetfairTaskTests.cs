using System;
using System.Linq;
using CSharpAPI5;
using CSharpAPI5.Utils;
using UK = BetBot.betfair.UK.exchange;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The Betfair task classes against a UK exchange on 127.0.0.1, as the bot runs them: a pooled
    /// session token goes out in the header and the reply's token comes back to the pool before
    /// the task's event is raised.
    /// </summary>
    [Collection("exchange settings")]
    public class BetfairTaskTests : IDisposable
    {
        private const string Ns = " xmlns=\"http://www.betfair.com/publicapi/v5/BFExchangeService/\"";
        private readonly TaskResponder exchange = new TaskResponder();

        public BetfairTaskTests()
        {
            Settings1.Default.BetBot_betfair_uk_BFExchangeService = exchange.Url;
            while (SessionTokenManager.GetSessionToken() != null) { }
            SessionTokenManager.ReturnSessionToken("token-1");
        }

        public void Dispose() => exchange.Dispose();

        private static string PlaceReply(string token, string resultCode, long betId)
        {
            return "<placeBetsResponse" + Ns + "><Result><header><sessionToken>" + token + "</sessionToken></header><errorCode>OK</errorCode>"
                + "<betResults><PlaceBetsResult><betId>" + betId + "</betId><resultCode>" + resultCode + "</resultCode><sizeMatched>0</sizeMatched></PlaceBetsResult></betResults>"
                + "</Result></placeBetsResponse>";
        }

        [Fact]
        public void APriceRequestRaisesTheMarketsPricesAndPoolsTheNextToken()
        {
            exchange.Soap("getMarketPricesCompressed", "<getMarketPricesCompressedResponse" + Ns + "><Result><header><sessionToken>token-2</sessionToken></header>"
                + "<marketPrices>101~GBP~ACTIVE~0~1~~true~5.0~1709805000000~~N:55~0~120.5~3.5~~~false~~~~|3.5~20.0~L~1~3.4~7.5~L~2~|3.6~12.0~B~1~</marketPrices>"
                + "</Result></getMarketPricesCompressedResponse>");
            UK.GetMarketPricesCompressedResp raised = null;
            GetMarketPricesTask.OnGetMarketPricesDelegate handler = (respUK, respAU, market, toplace) => raised = respUK;
            GetMarketPricesTask.OnGetMarketPrices += handler;
            try
            {
                new GetMarketPricesTask(101, 1, false).PerformTask();
            }
            finally
            {
                GetMarketPricesTask.OnGetMarketPrices -= handler;
            }

            string request = exchange.To("getMarketPricesCompressed").Single();
            Assert.Contains("token-1</sessionToken>", request);
            Assert.Contains("<marketId>101</marketId>", request);
            UK.MarketPrices prices = Utilities.ParseMarketPrices(raised.marketPrices);
            Assert.Equal(101, prices.marketId);
            Assert.Equal(UK.MarketStatusEnum.ACTIVE, prices.marketStatus);
            Assert.Equal(new[] { 3.5, 3.4 }, prices.runnerPrices.Single().bestPricesToBack.Select(p => p.price));
            Assert.Equal(12.0, prices.runnerPrices.Single().bestPricesToLay.Single().amountAvailable);
            Assert.Equal("token-2", SessionTokenManager.GetSessionToken());
        }

        [Fact]
        public void APlacedBetRaisesItsResultWithTheStakeAboveTheMinimum()
        {
            exchange.Soap("placeBets", PlaceReply("token-2", "SUCCESS", 9001));
            object[] raised = null;
            PlaceBetTask.OnPlaceBetDelegate handler = (marketId, resp, respAU, lessthanminimum, orig_price, selectionId, bettype) =>
                raised = new object[] { marketId, resp.betResults[0].betId, lessthanminimum, selectionId, bettype };
            PlaceBetTask.OnPlaceBet += handler;
            try
            {
                new PlaceBetTask(101, 55, 0, "l", 3.5, 10, BettingExchangeType.UK, 2, 3.5, false, 0).PerformTask();
            }
            finally
            {
                PlaceBetTask.OnPlaceBet -= handler;
            }

            string request = exchange.To("placeBets").Single();
            Assert.Contains("<price>3.5</price>", request);
            Assert.Contains("<size>10</size>", request);
            Assert.Contains("<betType>L</betType>", request);
            Assert.Contains("<bspLiability>25</bspLiability>", request);
            Assert.Equal(new object[] { 101, 9001L, 8.0, 55, "l" }, raised);
        }

        [Fact]
        public void ABetRefusedForInPlayPersistenceIsSentAgainWithout()
        {
            exchange.Soap("placeBets", PlaceReply("token-2", "INVALID_PERSISTENCE", 0));
            exchange.Soap("placeBets", PlaceReply("token-3", "SUCCESS", 9002));
            UK.PlaceBetsResp raised = null;
            PlaceBetTask.OnPlaceBetDelegate handler = (marketId, resp, respAU, lessthanminimum, orig_price, selectionId, bettype) => raised = resp;
            PlaceBetTask.OnPlaceBet += handler;
            try
            {
                new PlaceBetTask(101, 55, 0, "b", 3.5, 10, BettingExchangeType.UK, 2, 3.5, true, 0).PerformTask();
            }
            finally
            {
                PlaceBetTask.OnPlaceBet -= handler;
            }

            Assert.Contains("<betPersistenceType>IP</betPersistenceType>", exchange.To("placeBets")[0]);
            Assert.Contains("<betPersistenceType>NONE</betPersistenceType>", exchange.To("placeBets")[1]);
            Assert.Equal(9002, raised.betResults[0].betId);
            Assert.Equal("token-3", SessionTokenManager.GetSessionToken());
        }

        /// <summary>
        /// The resize sequence of a stake below the exchange minimum: the bet goes in at the
        /// minimum at a price that cannot match, reporting how far below the minimum it was, and
        /// the bot's update then asks for minimum plus wanted stake on that bet.
        /// </summary>
        [Fact]
        public void AStakeBelowTheMinimumIsPlacedAtTheMinimumThenResized()
        {
            exchange.Soap("placeBets", PlaceReply("token-2", "SUCCESS", 9003));
            exchange.Soap("updateBets", "<updateBetsResponse" + Ns + "><Result><header><sessionToken>token-3</sessionToken></header><errorCode>OK</errorCode>"
                + "<betResults><UpdateBetsResult><betId>9003</betId><newBetId>9004</newBetId><newSize>3.5</newSize><resultCode>OK</resultCode></UpdateBetsResult></betResults>"
                + "</Result></updateBetsResponse>");
            double lessthanminimum = 0;
            long betId = 0;
            UK.UpdateBetsResp updated = null;
            PlaceBetTask.OnPlaceBetDelegate placed = (marketId, resp, respAU, less, orig_price, selectionId, bettype) => { lessthanminimum = less; betId = resp.betResults[0].betId; };
            UpdateBetTask.OnUpdateBetDelegate update = (id, resp, respAU, orig_price, marketId, selectionId, bettype) => updated = resp;
            PlaceBetTask.OnPlaceBet += placed;
            UpdateBetTask.OnUpdateBet += update;
            try
            {
                new PlaceBetTask(101, 55, 0, "b", 3.5, 1.5, BettingExchangeType.UK, 2, 3.5, false, 0).PerformTask();
                // As Bot.PlaceBetTask_OnPlaceBet does for a negative lessthanminimum.
                new UpdateBetTask(betId, 1000, Math.Round(2 * 2 + lessthanminimum, 2), 1000, 2, BettingExchangeType.UK, 3.5, 101, 55, false, "b").PerformTask();
            }
            finally
            {
                PlaceBetTask.OnPlaceBet -= placed;
                UpdateBetTask.OnUpdateBet -= update;
            }

            string place = exchange.To("placeBets").Single();
            Assert.Contains("<price>1000</price>", place);
            Assert.Contains("<size>2</size>", place);
            Assert.Equal(-0.5, lessthanminimum);
            string resize = exchange.To("updateBets").Single();
            Assert.Contains("<betId>9003</betId>", resize);
            Assert.Contains("<newSize>3.5</newSize>", resize);
            Assert.Contains("<oldSize>2</oldSize>", resize);
            Assert.Equal(9004, updated.betResults[0].newBetId);
        }

        [Fact]
        public void TradedVolumeIsAskedForOneSelectionAndReportedWithIt()
        {
            exchange.Soap("getMarketTradedVolume", "<getMarketTradedVolumeResponse" + Ns + "><Result><header><sessionToken>token-2</sessionToken></header>"
                + "<errorCode>OK</errorCode><priceItems><VolumeInfo><odds>3.5</odds><totalMatchedAmount>150</totalMatchedAmount></VolumeInfo></priceItems>"
                + "</Result></getMarketTradedVolumeResponse>");
            int selection = 0;
            UK.GetMarketTradedVolumeResp raised = null;
            GetMarketTradedVolume.OnGetMarketTradedVolumeDelegate handler = (respUK, respAU, marketId, selectionId) => { raised = respUK; selection = selectionId; };
            GetMarketTradedVolume.OnGetMarketTradedVolume += handler;
            try
            {
                new GetMarketTradedVolume(101, 55, 1).PerformTask();
            }
            finally
            {
                GetMarketTradedVolume.OnGetMarketTradedVolume -= handler;
            }

            Assert.Contains("<marketId>101</marketId><selectionId>55</selectionId>", exchange.To("getMarketTradedVolume").Single());
            Assert.Equal(55, selection);
            Assert.Equal(150, raised.priceItems.Single().totalMatchedAmount);
        }
    }
}
