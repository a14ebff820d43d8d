using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GBE_Data;
using GBE_Data.DataObjects;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The exchange stand-in (stubs/ExchangeServer) for the live task and library tests, started on a
    /// free port of 127.0.0.1 with one race of two runners at 3.0 whose off is nine seconds away and
    /// whose result comes three seconds after it.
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

    /// <summary>
    /// GBE_Data's job: a caller finds a race through ReadonlyServiceAgent, places orders through
    /// SecureServiceAgent and follows them to their settlement and the balance, against the stand-in.
    /// </summary>
    public class GbeDataJobTests : IDisposable
    {
        private readonly ExchangeServer.Server server = StandIn.Start("UK");

        public void Dispose() => server.Dispose();

        [Fact]
        public void OrdersAreMatchedFollowedToTheirSettlementAndMoveTheBalance()
        {
            var readOnly = new ReadonlyServiceAgent(server.Url + "betdaq/ReadOnlyService.asmx", "punter");
            var secure = new SecureServiceAgent(server.Url + "betdaq/Secure/SecureService.asmx", "punter", "secret");

            Event horses = readOnly.GetEventSubTreeWithSelections(readOnly.GetTopLevelEvents().Single(e => e.Name == "Horse Racing").EventId);
            Event race = horses.Events.Single(e => e.Name == "UK Racing").Events.Single(e => e.Name == "Cheltenham").Events.Single();
            Market win = readOnly.GetPrices(new long[] { race.Markets.Single().MarketId }).Single();
            long[] handles = secure.PlaceOrdersNoReceipt(win.Selections.Select(s => new BetdaqBetToPlace { SelectionId = s.Id, Polarity = (byte)PolarityId.Yes, Stake = 10, Price = 1.01m }).ToList(), true);
            Bet[] open = secure.ListBootstrapOrders(out long sequenceNo);
            Exception refused = Assert.ThrowsAny<Exception>(() => secure.PlaceOrdersNoReceipt(new[] { new BetdaqBetToPlace { SelectionId = ExchangeServer.Exchange.BetdaqIds + 3011, Polarity = (byte)PolarityId.No, Stake = 10, Price = 500 } }.ToList(), true));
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
