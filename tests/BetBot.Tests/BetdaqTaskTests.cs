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
    /// The Betdaq task classes against Betdaq's services on 127.0.0.1, through the agents and the
    /// secure service the login builds.
    /// </summary>
    [Collection("exchange settings")]
    public class BetdaqTaskTests : IDisposable
    {
        private const string Ok = "<ReturnStatus Code=\"0\" Description=\"Success\" />";
        private readonly TaskResponder betdaq = new TaskResponder();

        public void Dispose() => betdaq.Dispose();

        private void Reply(string op, string content, string attributes = "")
        {
            betdaq.Soap(op, $"<{op}Response xmlns=\"http://www.GlobalBettingExchange.com/ExternalAPI/\"><{op}Result Timestamp=\"2024-05-01T12:00:05Z\" {attributes}>{Ok}{content}</{op}Result></{op}Response>");
        }

        [Fact]
        public void ALayBetGoesOutAsOneOrderAgainstTheSelection()
        {
            Reply("PlaceOrdersNoReceipt", "<OrderHandles>777</OrderHandles>");
            SecureService secure = new SecureService { Url = betdaq.Url, ExternalApiHeaderValue = new ExternalApiHeader { version = 2, username = "punter", password = "secret" } };
            object[] raised = null;
            PlaceBetTask_BQ.OnPlaceBetDelegate_BQ handler = (response, marketId, selectionId) => raised = new object[] { response.OrderHandles.Single(), marketId, selectionId };
            PlaceBetTask_BQ.OnPlaceBet_BQ += handler;
            try
            {
                new PlaceBetTask_BQ(secure, 55, 901, 0, "l", 3.6, 10, BettingExchangeType.UK, 2, 3.6, 3, true).PerformTask();
            }
            finally
            {
                PlaceBetTask_BQ.OnPlaceBet_BQ -= handler;
            }

            Assert.Contains("<Orders SelectionId=\"901\" Polarity=\"2\" Stake=\"10\" Price=\"3.6\" ExpectedSelectionResetCount=\"0\" ExpectedWithdrawalSequenceNumber=\"3\" KeepInRunning=\"true\"",
                betdaq.To("PlaceOrdersNoReceipt").Single());
            Assert.Equal(new object[] { 777L, 55, 901 }, raised);
        }

        [Fact]
        public void APriceRequestRaisesTheMarketWithItsOffers()
        {
            Reply("GetPrices", "<Markets MarketId=\"55\" MarketStatus=\"2\" WithdrawalSeqNo=\"3\"><Selections Id=\"901\" Status=\"2\">"
                + "<PricesFor Odds=\"3.5\" Stake=\"20\" /><PricesAgainst Odds=\"3.6\" Stake=\"12\" /></Selections></Markets>");
            Market raised = null;
            bool toplace = false;
            GetMarketPricesTask_BQ.OnGetMarketPricesDelegate handler = (respUK, respAU, market, place) => { raised = market; toplace = place; };
            GetMarketPricesTask_BQ.OnGetMarketPrices += handler;
            try
            {
                new GetMarketPricesTask_BQ(new ReadonlyServiceAgent(betdaq.Url, "punter"), 55, true).PerformTask();
            }
            finally
            {
                GetMarketPricesTask_BQ.OnGetMarketPrices -= handler;
            }

            Assert.Contains("<MarketIds>55</MarketIds>", betdaq.To("GetPrices").Single());
            Assert.True(toplace);
            Assert.Equal((short)3, raised.WithdrawalSeqNo);
            Assert.Equal(3.5m, raised.Selections.Single().PricesFor.Single().Odds);
            Assert.Equal(3.6m, raised.Selections.Single().PricesAgainst.Single().Odds);
        }

        /// <summary>
        /// -1 (after a reload) reads every current order first; later polls continue from the last
        /// sequence number, which only moves when orders changed.
        /// </summary>
        [Fact]
        public void OrderPollsStartFromAllOrdersThenFollowTheSequenceNumber()
        {
            Reply("ListBootstrapOrders", "<Orders OrderId=\"11\" MarketId=\"55\" SelectionId=\"901\" SequenceNumber=\"40\" Polarity=\"2\" Status=\"1\" UnmatchedStake=\"10\" />",
                "MaximumSequenceNumber=\"41\"");
            Reply("ListOrdersChangedSince", "<Orders OrderId=\"12\" MarketId=\"55\" SelectionId=\"902\" SequenceNumber=\"41\" Polarity=\"1\" Status=\"2\" MatchedStake=\"4\" />");
            Reply("ListOrdersChangedSince", "<Orders OrderId=\"11\" MarketId=\"55\" SelectionId=\"901\" SequenceNumber=\"45\" Polarity=\"2\" Status=\"2\" MatchedStake=\"10\" />");
            Reply("ListOrdersChangedSince", "");
            SecureServiceAgent agent = new SecureServiceAgent(betdaq.Url, "punter", "secret");
            Bet[] bets = null;
            long next = 0;
            GetMUBetsTask_BQ.OnGetMUBetsDelegate_BQ handler = (obets, maxSequenceNo) => { bets = obets; next = maxSequenceNo; };
            GetMUBetsTask_BQ.OnGetMUBets_BQ += handler;
            try
            {
                new GetMUBetsTask_BQ(agent, -1).PerformTask();
                Assert.Equal(new long[] { 11, 12 }, bets.Select(b => b.OrderId));
                Assert.Equal(41, next);

                new GetMUBetsTask_BQ(agent, next).PerformTask();
                Assert.Equal(OrderStatus.Matched, bets.Single().Status);
                Assert.Equal(45, next);

                new GetMUBetsTask_BQ(agent, next).PerformTask();
                Assert.Null(bets);
                Assert.Equal(45, next);
            }
            finally
            {
                GetMUBetsTask_BQ.OnGetMUBets_BQ -= handler;
            }

            Assert.Equal(new[] { "41", "41", "45" }, betdaq.To("ListOrdersChangedSince").Select(r => r.Split(new[] { "SequenceNumber=\"" }, StringSplitOptions.None)[1].Split('"')[0]));
        }
    }
}
