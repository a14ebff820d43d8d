/*
 * These tests run the Betfair task classes the way the bot does: each test subscribes a handler to
 * a task's static event, calls PerformTask, unsubscribes in a finally block, then checks what the
 * handler captured. PerformTask must raise the event before it returns, because the captured value
 * is read straight afterwards. The static session token pool, LoginTask's sign-in settings and the
 * exchange service URL are shared by every test. Each test instance empties the pool and resets
 * those statics in its constructor. Tests that script their own replies point the exchange URL at
 * a TaskResponder and put a token in the pool first.
 */
using System;
using System.Linq;
using CSharpAPI5;
using CSharpAPI5.Utils;
using UK = BetBot.betfair.UK.exchange;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The Betfair task classes as the bot runs them, against the exchange stand-in (one race, 301,
    /// two runners at 3.0) or, for what it does not answer, a responder on 127.0.0.1. With the
    /// session token pool empty a task signs in through LoginTask; the reply's token goes back to
    /// the pool before the task's event is raised.
    /// </summary>
    [Collection("exchange settings")]
    public class BetfairTaskTests : IDisposable
    {
        /// <summary>
        /// Namespace attribute for the root element of every scripted reply, so that the service
        /// proxy recognises the reply.
        /// </summary>
        private const string Ns = " xmlns=\"http://www.betfair.com/publicapi/v5/BFExchangeService/\"";
        private readonly ExchangeServer.Server server = StandIn.Start("UK");
        private readonly TaskResponder exchange = new TaskResponder();

        public BetfairTaskTests()
        {
            // Each call takes a token out of the pool, so the loop discards tokens left by earlier
            // tests and ends once the pool is empty.
            while (SessionTokenManager.GetSessionToken() != null) { }
            LoginTask.username = "punter";
            // The global service answers the sign-in, and the UK service answers every task
            // request; both are set before any task runs.
            LoginTask.m_globalService.Url = server.Url + "betfair/global";
            Settings1.Default.BetBot_betfair_uk_BFExchangeService = server.Url + "betfair/uk";
        }

        public void Dispose()
        {
            server.Dispose();
            exchange.Dispose();
        }

        /// <summary>
        /// Builds a placeBets reply holding one bet result with nothing matched; its token is the
        /// one the task returns to the pool.
        /// </summary>
        private static string PlaceReply(string token, string resultCode, long betId)
        {
            return "<placeBetsResponse" + Ns + "><Result><header><sessionToken>" + token + "</sessionToken></header><errorCode>OK</errorCode>"
                + "<betResults><PlaceBetsResult><betId>" + betId + "</betId><resultCode>" + resultCode + "</resultCode><sizeMatched>0</sizeMatched></PlaceBetsResult></betResults>"
                + "</Result></placeBetsResponse>";
        }

        [Fact]
        public void APriceRequestRaisesTheMarketsPricesAndPoolsTheToken()
        {
            UK.GetMarketPricesCompressedResp raised = null;
            // Only the UK reply is kept, since market 301 is a UK market.
            GetMarketPricesTask.OnGetMarketPricesDelegate handler = (respUK, respAU, market, toplace) => raised = respUK;
            GetMarketPricesTask.OnGetMarketPrices += handler;
            try
            {
                new GetMarketPricesTask(301, 1, false).PerformTask();
            }
            finally
            {
                // Removing the handler stops this test's closure from running when a later test
                // raises the same static event.
                GetMarketPricesTask.OnGetMarketPrices -= handler;
            }

            // The prices come back as one compressed string, and ParseMarketPrices turns it into
            // runner prices.
            UK.MarketPrices prices = Utilities.ParseMarketPrices(raised.marketPrices);
            Assert.Equal(301, prices.marketId);
            Assert.Equal(UK.MarketStatusEnum.ACTIVE, prices.marketStatus);
            Assert.Equal(new[] { 3011, 3012 }, prices.runnerPrices.Select(r => r.selectionId));
            Assert.All(prices.runnerPrices, r => Assert.Equal(3.0, r.bestPricesToBack[0].price));
            // The pool was empty when the task ran, so the token it now gives out must be the one
            // from the reply header.
            Assert.Equal(raised.header.sessionToken, SessionTokenManager.GetSessionToken());
        }

        [Fact]
        public void APlacedBetRaisesItsResultWithTheStakeAboveTheMinimum()
        {
            object[] raised = null;
            PlaceBetTask.OnPlaceBetDelegate handler = (marketId, resp, respAU, lessthanminimum, orig_price, selectionId, bettype) =>
                raised = new object[] { marketId, resp.betResults[0].resultCode, resp.betResults[0].sizeMatched, lessthanminimum, selectionId, bettype };
            PlaceBetTask.OnPlaceBet += handler;
            try
            {
                // The stake is 10 and the minimum is 2, so lessthanminimum comes out as 10 − 2 =
                // 8; a positive value means the stake is already above the minimum.
                new PlaceBetTask(301, 3011, 0, "b", 3, 10, BettingExchangeType.UK, 2, 3, false, 0).PerformTask();
            }
            finally
            {
                PlaceBetTask.OnPlaceBet -= handler;
            }

            Assert.Equal(new object[] { 301, UK.PlaceBetsResultEnum.SUCCESS, 10.0, 8.0, 3011, "b" }, raised);
        }

        /// <summary>
        /// The resize sequence of a stake below the exchange minimum: the bet goes in at the
        /// minimum at a price that cannot match, reporting how far below the minimum it was, and
        /// the bot's update then adds what was wanted as a second bet.
        /// </summary>
        [Fact]
        public void AStakeBelowTheMinimumIsPlacedAtTheMinimumThenResized()
        {
            double lessthanminimum = 0;
            long betId = 0;
            UK.UpdateBetsResult updated = null;
            UK.GetMUBetsResp open = null;
            PlaceBetTask.OnPlaceBetDelegate placed = (marketId, resp, respAU, less, orig_price, selectionId, bettype) => { lessthanminimum = less; betId = resp.betResults[0].betId; };
            UpdateBetTask.OnUpdateBetDelegate update = (id, resp, respAU, orig_price, marketId, selectionId, bettype) => updated = resp.betResults[0];
            GetMUBetsTask.OnGetMUBetsDelegate bets = (resp, respAU, marketId) => open = resp;
            PlaceBetTask.OnPlaceBet += placed;
            UpdateBetTask.OnUpdateBet += update;
            GetMUBetsTask.OnGetMUBets += bets;
            try
            {
                // A stake of 1.5 against a minimum of 2 gives 1.5 − 2 = −0.5; the bet goes in at
                // the minimum of 2, at price 1000.
                new PlaceBetTask(301, 3011, 0, "b", 3, 1.5, BettingExchangeType.UK, 2, 3, false, 0).PerformTask();
                // As Bot.PlaceBetTask_OnPlaceBet does for a negative lessthanminimum.
                new UpdateBetTask(betId, 1000, Math.Round(2 * 2 + lessthanminimum, 2), 1000, 2, BettingExchangeType.UK, 3, 301, 3011, false, "b").PerformTask();
                // Lists the unmatched bets of market 301, which must show both the original bet
                // and the one the update added.
                new GetMUBetsTask(301, 1, UK.BetStatusEnum.MU).PerformTask();
                // The window's request-rate label counts these requests of the current second.
                Assert.NotEqual(0, LoginTask.GetRequestsPerSecond());
            }
            finally
            {
                PlaceBetTask.OnPlaceBet -= placed;
                UpdateBetTask.OnUpdateBet -= update;
                GetMUBetsTask.OnGetMUBets -= bets;
            }

            Assert.Equal(-0.5, lessthanminimum);
            Assert.Equal(UK.UpdateBetsResultEnum.OK, updated.resultCode);
            // The update raises the size from 2 to 2·2 − 0.5 = 3.5. The exchange keeps the first
            // bet at 2 and adds a second bet of 1.5, both at 1000, where nothing matches.
            Assert.Equal(new[] { "U 2@1000", "U 1.5@1000" }, open.bets.Select(b => b.betStatus + " " + b.size + "@" + b.price));
            // The second bet's id is the newBetId from the update result, not the original id.
            Assert.Equal(new[] { betId, updated.newBetId.Value }, open.bets.Select(b => b.betId));
        }

        [Fact]
        public void ABetRefusedForInPlayPersistenceIsSentAgainWithout()
        {
            // Sends requests to the responder so that the replies can be scripted in order.
            Settings1.Default.BetBot_betfair_uk_BFExchangeService = exchange.Url;
            // Puts a token in the pool so the task uses it instead of signing in.
            SessionTokenManager.ReturnSessionToken("token-1");
            // Replies are given out in the order they are queued: first the refusal, then the
            // success.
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

            // The first request asks for IP persistence; the resend asks for NONE.
            Assert.Contains("<betPersistenceType>IP</betPersistenceType>", exchange.To("placeBets")[0]);
            Assert.Contains("<betPersistenceType>NONE</betPersistenceType>", exchange.To("placeBets")[1]);
            Assert.Equal(9002, raised.betResults[0].betId);
            // The last reply's token is the one the pool gives out next.
            Assert.Equal("token-3", SessionTokenManager.GetSessionToken());
        }

        [Fact]
        public void TradedVolumeIsAskedForOneSelectionAndReportedWithIt()
        {
            Settings1.Default.BetBot_betfair_uk_BFExchangeService = exchange.Url;
            SessionTokenManager.ReturnSessionToken("token-1");
            exchange.Soap("getMarketTradedVolume", "<getMarketTradedVolumeResponse" + Ns + "><Result><header><sessionToken>token-2</sessionToken></header>"
                + "<errorCode>OK</errorCode><priceItems><VolumeInfo><odds>3.5</odds><totalMatchedAmount>150</totalMatchedAmount></VolumeInfo></priceItems>"
                + "</Result></getMarketTradedVolumeResponse>");
            int selection = 0;
            UK.GetMarketTradedVolumeResp raised = null;
            GetMarketTradedVolume.OnGetMarketTradedVolumeDelegate handler = (respUK, respAU, marketId, selectionId) => { raised = respUK; selection = selectionId; };
            GetMarketTradedVolume.OnGetMarketTradedVolume += handler;
            try
            {
                // Market 101, selection 55.
                new GetMarketTradedVolume(101, 55, 1).PerformTask();
            }
            finally
            {
                GetMarketTradedVolume.OnGetMarketTradedVolume -= handler;
            }

            // Single requires exactly one request, and that request must carry both the market and
            // the selection.
            Assert.Contains("<marketId>101</marketId><selectionId>55</selectionId>", exchange.To("getMarketTradedVolume").Single());
            Assert.Equal(55, selection);
            // The reply's single price item reports 150 matched at 3.5.
            Assert.Equal(150, raised.priceItems.Single().totalMatchedAmount);
        }
    }
}
