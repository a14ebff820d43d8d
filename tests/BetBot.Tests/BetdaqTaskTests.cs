using System;
using System.Linq;
using CSharpAPI5.Utils;
using GBE_Data;
using GBE_Data.DataObjects;
using GBE_Data.GBE_API;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The Betdaq task classes against the exchange stand-in (race 301, two runners at 3.0, under Betdaq's ids), through
    /// the agents and the secure service the login builds.
    /// </summary>
    public class BetdaqTaskTests : IDisposable
    {
        private readonly ExchangeServer.Server server = StandIn.Start("UK");

        public void Dispose() => server.Dispose();

        private SecureService Secure() => new SecureService
        {
            Url = server.Url + "betdaq/Secure/SecureService.asmx",
            ExternalApiHeaderValue = new ExternalApiHeader { version = 2, username = "punter", password = "secret", languageCode = "en" }
        };

        /// <summary>
        /// Places one bet on race 301 for the given runner and returns the single order handle
        /// raised through OnPlaceBet_BQ, or 0 if the event is never raised.
        /// </summary>
        private long Place(int selectionId)
        {
            long handle = 0;
            PlaceBetTask_BQ.OnPlaceBetDelegate_BQ handler = (response, marketId, selection) => handle = response.OrderHandles.Single();
            PlaceBetTask_BQ.OnPlaceBet_BQ += handler;
            try
            {
                new PlaceBetTask_BQ(Secure(), ExchangeServer.Exchange.BetdaqIds + 301, selectionId, 0, "b", 1.01, 10, BettingExchangeType.UK, 2, 1.01, 0, false).PerformTask();
            }
            finally
            {
                PlaceBetTask_BQ.OnPlaceBet_BQ -= handler;
            }
            return handle;
        }

        [Fact]
        public void APriceRequestRaisesTheMarketWithItsOffers()
        {
            GBE_Data.DataObjects.Market raised = null;
            bool toplace = false;
            // The handler keeps the raised market and the last flag, which the assertion below
            // expects to be true.
            GetMarketPricesTask_BQ.OnGetMarketPricesDelegate handler = (respUK, respAU, market, place) => { raised = market; toplace = place; };
            GetMarketPricesTask_BQ.OnGetMarketPrices += handler;
            try
            {
                new GetMarketPricesTask_BQ(new ReadonlyServiceAgent(server.Url + "betdaq/ReadOnlyService.asmx", "punter"), ExchangeServer.Exchange.BetdaqIds + 301, true).PerformTask();
            }
            finally
            {
                GetMarketPricesTask_BQ.OnGetMarketPrices -= handler;
            }

            Assert.True(toplace);
            Assert.Equal(ExchangeServer.Exchange.BetdaqIds + 301, raised.MarketId);
            Assert.Equal(new long[] { ExchangeServer.Exchange.BetdaqIds + 3011, ExchangeServer.Exchange.BetdaqIds + 3012 }, raised.Selections.Select(s => s.Id));
            Assert.All(raised.Selections, s => Assert.Equal(3m, s.PricesFor[0].Odds));
        }

        /// <summary>
        /// A placed bet is seen by the order polls: -1 (after a reload) reads every current order;
        /// later polls continue from the sequence number reached, which moves only when orders changed.
        /// </summary>
        [Fact]
        public void BetsArePlacedAndFollowedByTheOrderPolls()
        {
            SecureServiceAgent agent = new SecureServiceAgent(server.Url + "betdaq/Secure/SecureService.asmx", "punter", "secret");
            Bet[] bets = null;
            long next = 0;
            GetMUBetsTask_BQ.OnGetMUBetsDelegate_BQ handler = (obets, maxSequenceNo) => { bets = obets; next = maxSequenceNo; };
            GetMUBetsTask_BQ.OnGetMUBets_BQ += handler;
            try
            {
                long first = Place(ExchangeServer.Exchange.BetdaqIds + 3011);
                new GetMUBetsTask_BQ(agent, -1).PerformTask();
                Assert.Equal("Matched 10@3", bets.Single(b => b.OrderId == first).Status + " " + bets[0].MatchedStake + "@" + bets[0].MatchedPrice);
                long reached = next;

                new GetMUBetsTask_BQ(agent, reached).PerformTask();
                // With nothing changed since reached, the handler still runs, but with null bets
                // and the same sequence number.
                Assert.Null(bets);
                Assert.Equal(reached, next);

                long second = Place(ExchangeServer.Exchange.BetdaqIds + 3012);
                new GetMUBetsTask_BQ(agent, reached).PerformTask();
                // Only the new order comes back, since the first one has not changed since
                // reached.
                Assert.Equal(second, bets.Single().OrderId);
                Assert.True(next > reached);
            }
            finally
            {
                GetMUBetsTask_BQ.OnGetMUBets_BQ -= handler;
            }
        }
    }
}
