using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BetBot.betfair.GlobalService;
using GBE_Data;
using GBE_Data.DataObjects;
using Xunit;
using AU = BetBot.betfair.AU.exchange;
using UK = BetBot.betfair.UK.exchange;

namespace BetBot.Tests
{
    /// <summary>
    /// Live jobs through the program's own Betfair proxies and Betdaq agents against the exchange
    /// stand-in (stubs/ExchangeServer), started here on a free port of 127.0.0.1 with one race of two
    /// runners at 3.0 whose off is nine seconds away and whose result comes three seconds after it.
    /// </summary>
    internal static class StandIn
    {
        public static ExchangeServer.Server Start(string exchange)
        {
            string races = Path.GetTempFileName();
            File.WriteAllText(races, "301;" + exchange + ";7;" + (exchange == "AU" ? "AUS;Rand (AUS);Randwick;R3 1200m" : "GBR;Chelt;Cheltenham;2m Hcap Hrd")
                + ";0.15;3011=Northern Bay@3|3012=Glencoe Lad@3");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new ExchangeServer.Server(port, races, 0.05);
            server.Start();
            return server;
        }

        /// <summary>Asks again every half second until the answer is done or half a minute has passed.</summary>
        public static T WaitFor<T>(Func<T> ask, Func<T, bool> done)
        {
            for (DateTime end = DateTime.Now.AddSeconds(30); ; Thread.Sleep(500))
            {
                T answer = ask();
                if (done(answer) || DateTime.Now > end)
                    return answer;
            }
        }
    }

    public class BetfairStandInTests : IDisposable
    {
        private readonly BFGlobalService global = new BFGlobalService();
        private readonly UK.BFExchangeService uk = new UK.BFExchangeService();
        private readonly AU.BFExchangeService au = new AU.BFExchangeService();
        private ExchangeServer.Server server;

        public void Dispose() => server.Dispose();

        private string Login()
        {
            global.Url = server.Url + "betfair/global";
            uk.Url = server.Url + "betfair/uk";
            au.Url = server.Url + "betfair/au";
            LoginResp login = global.login(new LoginReq { username = "punter", password = "secret" });
            Assert.Equal(LoginErrorEnum.OK, login.errorCode);
            return login.header.sessionToken;
        }

        private static UK.PlaceBets Back(int selectionId, double price, double size) => new UK.PlaceBets
        {
            marketId = 301, selectionId = selectionId, betType = UK.BetTypeEnum.B, betCategoryType = UK.BetCategoryTypeEnum.E,
            betPersistenceType = UK.BetPersistenceTypeEnum.NONE, price = price, size = size
        };

        [Fact]
        public void BetsAreMatchedAtTheShownPricesLapseUnmatchedAtTheOffAndAreSettledIntoTheFunds()
        {
            server = StandIn.Start("UK");
            var header = new UK.APIRequestHeader { sessionToken = Login() };

            UK.GetAllMarketsResp markets = uk.getAllMarkets(new UK.GetAllMarketsReq { header = header, eventTypeIds = new int?[] { 7 }, toDate = DateTime.Now.AddDays(1) });
            UK.PlaceBetsResp placed = uk.placeBets(new UK.PlaceBetsReq { header = header, bets = new[] { Back(3011, 1.01, 10), Back(3012, 1.01, 10), Back(3011, 100, 5), Back(3012, 3, 1) } });
            UK.GetMUBetsResp open = uk.getMUBets(new UK.GetMUBetsReq { header = header, betStatus = UK.BetStatusEnum.MU, marketId = 301, orderBy = UK.BetsOrderByEnum.BET_ID, sortOrder = UK.SortOrderEnum.ASC, recordCount = 100 });
            UK.GetAccountFundsResp before = uk.getAccountFunds(new UK.GetAccountFundsReq { header = header });

            Assert.StartsWith(":301~2m Hcap Hrd~O~ACTIVE~", markets.marketData);
            Assert.Equal(header.sessionToken, placed.header.sessionToken);
            Assert.Equal(new[] { "SUCCESS 10", "SUCCESS 10", "SUCCESS 0", "INVALID_SIZE 0" }, placed.betResults.Select(r => r.resultCode + " " + r.sizeMatched));
            Assert.Equal(new[] { "M 10@3", "M 10@3", "U 5@100" }, open.bets.Select(b => b.betStatus + " " + b.size + "@" + b.price));
            Assert.Equal(5, before.exposure);
            Assert.Equal(995, before.availBalance);

            UK.GetBetHistoryReq settled = new UK.GetBetHistoryReq
            {
                header = header, betTypesIncluded = UK.BetStatusEnum.S, eventTypeIds = new int?[] { 7, 4339 }, marketTypesIncluded = new UK.MarketTypeEnum?[] { UK.MarketTypeEnum.O },
                placedDateFrom = DateTime.Now.AddDays(-2), placedDateTo = DateTime.Now.AddDays(2), recordCount = 100, sortBetsBy = UK.BetsOrderByEnum.MATCHED_DATE, locale = "en_GB"
            };
            UK.GetBetHistoryResp history = StandIn.WaitFor(() => uk.getBetHistory(settled), h => h.betHistoryItems != null);
            settled.betTypesIncluded = UK.BetStatusEnum.L;
            UK.GetBetHistoryResp lapsed = uk.getBetHistory(settled);
            UK.GetAccountFundsResp after = uk.getAccountFunds(new UK.GetAccountFundsReq { header = header });

            Assert.Equal(new[] { -10.0, 20.0 }, history.betHistoryItems.Select(b => b.profitAndLoss).OrderBy(pl => pl));
            Assert.All(history.betHistoryItems, b => Assert.Single(b.matches));
            Assert.Equal(placed.betResults[2].betId, lapsed.betHistoryItems.Single().betId);
            Assert.Equal(0, after.exposure);
            Assert.Equal(1000 + 10 - 0.5, after.availBalance);
            Assert.Equal(":", uk.getAllMarkets(new UK.GetAllMarketsReq { header = header, eventTypeIds = new int?[] { 7 } }).marketData);
        }

        /// <summary>
        /// The bot's way with a stake under the minimum of 2: place the minimum at 1.01, raise it to
        /// twice the minimum less the shortfall, cancel the first bet and move the new one to the price.
        /// </summary>
        [Fact]
        public void AStakeUnderTheMinimumIsPlacedThroughUpdatesAndACancel()
        {
            server = StandIn.Start("AU");
            var header = new AU.APIRequestHeader { sessionToken = Login() };
            AU.UpdateBetsResp Update(long betId, double newPrice, double newSize, double oldPrice, double oldSize) =>
                au.updateBets(new AU.UpdateBetsReq { header = header, bets = new[] { new AU.UpdateBets { betId = betId, newPrice = newPrice, newSize = newSize, oldPrice = oldPrice, oldSize = oldSize } } });

            AU.PlaceBetsResp tooSmall = au.placeBets(new AU.PlaceBetsReq { header = header, bets = new[] { new AU.PlaceBets { marketId = 301, selectionId = 3011, betType = AU.BetTypeEnum.L, price = 3.05, size = 1.5 } } });
            AU.PlaceBetsResp placed = au.placeBets(new AU.PlaceBetsReq { header = header, bets = new[] { new AU.PlaceBets { marketId = 301, selectionId = 3011, betType = AU.BetTypeEnum.L, price = 1.01, size = 2 } } });
            long first = placed.betResults[0].betId;
            AU.UpdateBetsResult raised = Update(first, 1.01, 2 * 2 - 0.5, 1.01, 2).betResults[0];
            AU.CancelBetsResp cancelled = au.cancelBets(new AU.CancelBetsReq { header = header, bets = new[] { new AU.CancelBets { betId = first } } });
            AU.UpdateBetsResult moved = Update(raised.newBetId.Value, 3.05, raised.newSize.Value, 1.01, raised.newSize.Value).betResults[0];
            AU.GetMUBetsResp open = au.getMUBets(new AU.GetMUBetsReq { header = header, betStatus = AU.BetStatusEnum.MU, marketId = 301, recordCount = 100 });

            Assert.Equal(AU.PlaceBetsResultEnum.INVALID_SIZE, tooSmall.betResults[0].resultCode);
            Assert.Equal(0, placed.betResults[0].sizeMatched);
            Assert.Equal(AU.UpdateBetsResultEnum.OK, raised.resultCode);
            Assert.Equal(1.5, raised.newSize);
            Assert.Equal(AU.CancelBetsErrorEnum.OK, cancelled.errorCode);
            Assert.Equal(AU.UpdateBetsResultEnum.NEW_BET_SUBMITTED_SUCCESSFULLY, moved.resultCode);
            Assert.Equal(moved.newBetId, open.bets.Single().betId);
            Assert.Equal("M 1.5@3.05", open.bets[0].betStatus + " " + open.bets[0].size + "@" + open.bets[0].price);
            Assert.Equal(AU.GetMUBetsErrorEnum.NO_RESULTS, au.getMUBets(new AU.GetMUBetsReq { header = header, betStatus = AU.BetStatusEnum.U, marketId = 301 }).errorCode);
        }
    }

    public class BetdaqStandInTests : IDisposable
    {
        private readonly ExchangeServer.Server server = StandIn.Start("UK");

        public void Dispose() => server.Dispose();

        [Fact]
        public void OrdersAreMatchedFollowedToTheirSettlementAndMoveTheBalance()
        {
            var readOnly = new ReadonlyServiceAgent(server.Url + "betdaq/ReadOnlyService.asmx", "punter");
            var secure = new SecureServiceAgent(server.Url + "betdaq/Secure/SecureService.asmx", "punter", "secret");

            Event horses = readOnly.GetEventSubTreeWithSelections(readOnly.GetTopLevelEvents().Single(e => e.Name == "Horse Racing").EventId);
            Event race = horses.Events.Single(e => e.Name == "UK Racing").Events.Single(e => e.Name == "Chelt").Events.Single();
            Market win = readOnly.GetPrices(new long[] { race.Markets.Single().MarketId }).Single();
            long[] handles = secure.PlaceOrdersNoReceipt(win.Selections.Select(s => new BetdaqBetToPlace { SelectionId = s.Id, Polarity = (byte)PolarityId.Yes, Stake = 10, Price = 1.01m }).ToList(), true);
            Bet[] open = secure.ListBootstrapOrders(out long sequenceNo);
            Exception refused = Assert.ThrowsAny<Exception>(() => secure.PlaceOrdersNoReceipt(new[] { new BetdaqBetToPlace { SelectionId = 3011, Polarity = (byte)PolarityId.No, Stake = 10, Price = 500 } }.ToList(), true));
            Bet[] settled = StandIn.WaitFor(() => secure.ListOrdersChangedSince(sequenceNo), changed => changed != null && changed.Count(b => b.Status == OrderStatus.Settled) == 2);
            AccountBalances balances = secure.GetAccountBalances();

            Assert.Equal("Win Market", race.Markets[0].Name);
            Assert.Equal(new[] { 3m, 3m }, win.Selections.Select(s => s.PricesFor[0].Odds));
            Assert.Equal(handles, open.Select(b => b.OrderId));
            Assert.All(open, b => Assert.Equal("Matched 10@3", b.Status + " " + b.MatchedStake + "@" + b.MatchedPrice));
            Assert.Equal(new[] { -10m, 20m }, settled.Select(b => b.OrderDetails.OrderCommissionInformation.GrossSettlementAmount).OrderBy(a => a));
            Assert.Equal(1000 + 10 - 0.2m, balances.Balance);
            Assert.Equal(balances.Balance, balances.AvailableFunds);
            Assert.Equal("PunterHasInsufficientFunds", refused.Message);
        }
    }
}
