/*
 * Each test registers canned result elements with Reply, calls a ReadonlyServiceAgent, a
 * SecureServiceAgent or the generated SecureService proxy at the responder's URL, and then checks
 * both the objects built and the raw request bodies sent. xUnit makes a new instance for every
 * test, so each test has its own listener, port, replies and requests, and Dispose closes that
 * listener afterwards. Replies must be registered before the call that needs them: Serve looks the
 * operation up with the dictionary indexer, so an operation with no reply throws there and ends
 * the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GBE_Data;
using GBE_Data.DataObjectConverters;
using GBE_Data.DataObjects;
using GBE_Data.GBE_API;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The Betdaq agents against a SOAP responder on 127.0.0.1 that answers each operation with
    /// the result element set by Reply, and keeps every request body in requests.
    /// </summary>
    public class BetdaqAgentTests : IDisposable
    {
        /// <summary>
        /// The success status that Reply puts ahead of the content by default; the error test
        /// passes a Code 406 status in its place.
        /// </summary>
        private const string Ok = "<ReturnStatus Code=\"0\" Description=\"Success\" />";
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Result elements keyed by operation name. Reply overwrites an entry, which lets the order
        /// test change the ListOrdersChangedSince answer between calls.
        /// </summary>
        private readonly Dictionary<string, string> replies = new Dictionary<string, string>();
        /// <summary>
        /// Request bodies in arrival order, so requests[1] is the second call a test made. Serve
        /// adds to it under a lock because it runs on a pool thread.
        /// </summary>
        private readonly List<string> requests = new List<string>();
        private readonly string url;

        public BetdaqAgentTests()
        {
            // Binding to port 0 makes the system pick a free port, which is read back and then
            // released so the HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            // Serve is started without waiting on it and keeps running until Dispose closes the
            // listener.
            Task.Run(Serve);
        }

        /// <summary>
        /// Builds the opResult element the proxy reads. Extra attributes (sequence numbers, balance
        /// fields) go on the element itself, and the status comes before the content. The fixed
        /// Timestamp is what the balances test expects back as the agent's TimeStamp.
        /// </summary>
        private void Reply(string op, string content, string attributes = "", string status = Ok)
        {
            replies[op] = $"<{op}Result Timestamp=\"2024-05-01T12:00:05Z\" {attributes}>{status}{content}</{op}Result>";
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContextAsync fails once the listener is closed, and that is how the loop
                // ends.
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                lock (requests) requests.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
                // The quoted SOAPAction header names the operation after its last slash, so an
                // action ending in /GetPrices selects the GetPrices reply.
                string op = context.Request.Headers["SOAPAction"].Trim('"').Split('/').Last();
                // The result goes inside opResponse, in the GlobalBettingExchange ExternalAPI
                // namespace, within a SOAP 1.1 envelope.
                byte[] reply = Encoding.UTF8.GetBytes(
                    "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                    $"<{op}Response xmlns=\"http://www.GlobalBettingExchange.com/ExternalAPI/\">{replies[op]}</{op}Response>" +
                    "</soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();

        [Fact]
        public void EventTreeKeepsGroupingEventsApartFromEventsWithMarkets()
        {
            Reply("ListTopLevelEvents", "<Events EventId=\"100004\" Name=\"Horse Racing\" /><Events EventId=\"100008\" Name=\"Greyhounds\" />");
            Reply("GetEventSubTreeWithSelections",
                "<Events EventId=\"100004\" Name=\"Horse Racing\"><Events EventId=\"7\" Name=\"UK Racing\"><Events EventId=\"8\" Name=\"14:30 Ascot\">" +
                "<Markets MarketId=\"55\" Name=\"Win Market\" StartTime=\"2024-05-01T14:30:00\" IsInRunningAllowed=\"true\" NoOfWinningSelections=\"1\">" +
                "<Selections Id=\"901\" Name=\"1 Blue Star\" /><Selections Id=\"902\" Name=\"2 Red Moon\" /></Markets></Events></Events></Events>");
            Reply("GetOddsLadder", "<Ladder Price=\"1.01\" /><Ladder Price=\"1.02\" />");
            var agent = new ReadonlyServiceAgent(url, "punter");

            Event[] top = agent.GetTopLevelEvents();
            Event racing = agent.GetEventSubTreeWithSelections(top[0].EventId);

            Assert.Equal(new[] { "Horse Racing", "Greyhounds" }, top.Select(e => e.Name));
            // requests[0] is the ListTopLevelEvents call. requests[1] is the subtree call, which
            // must carry the chosen event id and the user name from the header.
            Assert.Contains("EventId=\"100004\"", requests[1]);
            Assert.Contains("username=\"punter\"", requests[1]);
            // Events that only group others come back with null Markets rather than empty arrays,
            // while the race at the bottom, which holds the market, has null Events.
            Assert.Null(racing.Markets);
            Assert.Null(racing.Events[0].Markets);
            Event race = racing.Events[0].Events[0];
            Assert.Null(race.Events);
            Market win = race.Markets.Single();
            Assert.Equal(55, win.MarketId);
            // The StartTime has no zone in the reply and is compared as the same wall-clock 14:30.
            Assert.Equal(new DateTime(2024, 5, 1, 14, 30, 0), win.StartTime);
            Assert.True(win.IsInRunningAllowed);
            Assert.Equal(new long[] { 901, 902 }, win.Selections.Select(s => s.Id));
            Assert.Equal(new[] { 1.01m, 1.02m }, agent.GetOddsLadder().Select(step => step.Price));
        }

        [Fact]
        public void PricesBecomeMarketsWithBackAndLayOffers()
        {
            Reply("GetPrices",
                "<Markets MarketId=\"55\" MarketStatus=\"2\" WithdrawalSeqNo=\"3\" TotalMatched=\"1520.50\">" +
                "<Selections Id=\"901\" Status=\"2\" ResetCount=\"1\" DeductionFactor=\"0.05\">" +
                "<PricesFor Odds=\"3.5\" Stake=\"20\" /><PricesFor Odds=\"3.4\" Stake=\"7.5\" /><PricesAgainst Odds=\"3.6\" Stake=\"12\" /></Selections>" +
                "<Selections Id=\"902\" Status=\"0\" /></Markets>" +
                "<Markets MarketId=\"56\" MarketStatus=\"4\" IsCurrentlyInRunning=\"true\" InRunningDelaySeconds=\"5\" />");

            Market[] markets = new ReadonlyServiceAgent(url, "punter").GetPrices(new long[] { 55, 56 });

            // Market ids go out as one MarketIds element each, in the order given.
            Assert.Contains("<MarketIds>55</MarketIds><MarketIds>56</MarketIds>", requests.Single());
            Assert.Equal(1520.50m, markets[0].TotalAmountMatched);
            Assert.Equal((short)3, markets[0].WithdrawalSeqNo);
            Selection first = markets[0].Selections[0];
            Assert.Equal(new[] { 3.5m, 3.4m }, first.PricesFor.Select(p => p.Odds));
            Assert.Equal(12m, first.PricesAgainst.Single().Stake);
            Assert.Equal((short)1, first.ResetCount);
            Assert.Equal(0.05m, first.DeductionFactor);
            // A selection with no offers has null PricesFor rather than an empty array. Market 56
            // lists no TotalMatched and no Selections, and both come back null.
            Assert.Null(markets[0].Selections[1].PricesFor);
            Assert.Equal(4, markets[1].MarketStatus);
            Assert.True(markets[1].IsCurrentlyInRunning);
            Assert.Equal(5, markets[1].InRunningDelaySeconds);
            Assert.Null(markets[1].TotalMatched);
            Assert.Null(markets[1].Selections);
        }

        [Fact]
        public void BalancesComeWithTheExchangeTimeAndTheSignIn()
        {
            // Balance fields are attributes of the result element itself, which is why the
            // attributes argument is used and the content is empty.
            Reply("GetAccountBalances", "", "Currency=\"GBP\" AvailableFunds=\"80.25\" Balance=\"100\" Credit=\"0\" Exposure=\"19.75\"");
            var agent = new SecureServiceAgent(url, "punter", "secret");

            AccountBalances balances = agent.GetAccountBalances();

            Assert.Equal("GBP", balances.Currency);
            Assert.Equal(80.25m, balances.AvailableFunds);
            Assert.Equal(100m, balances.Balance);
            Assert.Equal(19.75m, balances.Exposure);
            // TimeStamp comes from the result's Timestamp attribute. Converting it to UTC keeps
            // the check independent of the machine's time zone.
            Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 5, DateTimeKind.Utc), agent.TimeStamp.ToUniversalTime());
            Assert.Contains("username=\"punter\"", requests.Single());
            Assert.Contains("password=\"secret\"", requests.Single());
        }

        [Fact]
        public void OrdersAreBootstrappedThenFollowedFromTheLastSequenceNumber()
        {
            // The bootstrap lists orders 11 and 12 and reports MaximumSequenceNumber 41, which the
            // agent returns through its out parameter.
            Reply("ListBootstrapOrders",
                "<Orders OrderId=\"11\" MarketId=\"55\" SelectionId=\"901\" SequenceNumber=\"40\" Polarity=\"2\" Status=\"1\" RequestedPrice=\"3.6\" UnmatchedStake=\"10\" IssuedAt=\"2024-05-01T11:00:00\" />" +
                "<Orders OrderId=\"12\" MarketId=\"55\" SelectionId=\"902\" SequenceNumber=\"41\" Polarity=\"1\" Status=\"2\" MatchedPrice=\"5\" MatchedStake=\"4\" />",
                "MaximumSequenceNumber=\"41\"");
            Reply("ListOrdersChangedSince",
                "<Orders OrderId=\"11\" MarketId=\"55\" SelectionId=\"901\" SequenceNumber=\"45\" Polarity=\"2\" Status=\"4\" MatchedPrice=\"3.6\" MatchedStake=\"10\" TakeCommissionRate=\"0.02\" GrossSettlementAmount=\"-26\" />");
            var agent = new SecureServiceAgent(url, "punter", "secret");

            Bet[] bootstrap = agent.ListBootstrapOrders(out long maxSequenceNo);
            // The follow-up poll sends that 41 as SequenceNumber, as requests[1] checks, and gets
            // order 11 again, now settled at sequence 45.
            Bet[] changed = agent.ListOrdersChangedSince(maxSequenceNo);
            Bet[] all = OrderConverter.CombineTwoBetArrays(bootstrap, changed);

            Assert.Equal(41, maxSequenceNo);
            Assert.Contains("SequenceNumber=\"41\"", requests[1]);
            Assert.Equal(OrderStatus.Unmatched, bootstrap[0].Status);
            Assert.Equal(10m, bootstrap[0].UnmatchedStake);
            // Order 12 lists no commission or settlement attributes, so its
            // OrderCommissionInformation stays null.
            Assert.Null(bootstrap[1].OrderDetails.OrderCommissionInformation);
            // Combining replaces the bootstrap copy of order 11 with the changed one and places it
            // after order 12: [11, 12] plus [11] gives [12, 11].
            Assert.Equal(new long[] { 12, 11 }, all.Select(b => b.OrderId));
            Bet settled = all[1];
            Assert.Equal(OrderStatus.Settled, settled.Status);
            // Polarity 2 in the reply maps to PolarityId.No, and Status 4 maps to Settled, just as
            // Status 1 mapped to Unmatched.
            Assert.Equal((byte)PolarityId.No, settled.Polarity);
            Assert.Equal(-26m, settled.OrderDetails.OrderCommissionInformation.GrossSettlementAmount);
            Assert.Equal(0.02m, settled.OrderDetails.TakeCommissionRate);
            Assert.Equal(45, OrderConverter.GetMaxSequenceNoFromListOfBets(all));

            // An empty change list gives null, not an empty array, and combining with null hands
            // back the very same bootstrap array.
            Reply("ListOrdersChangedSince", "");
            Assert.Null(agent.ListOrdersChangedSince(45));
            Assert.Same(bootstrap, OrderConverter.CombineTwoBetArrays(bootstrap, null));
        }

        [Fact]
        public void PlacedOrdersReturnTheirHandlesInOrder()
        {
            // Handles come back in the order the bets were sent.
            Reply("PlaceOrdersNoReceipt", "<OrderHandles>501</OrderHandles><OrderHandles>502</OrderHandles>");
            var bets = new List<BetdaqBetToPlace>
            {
                new BetdaqBetToPlace { SelectionId = 901, Polarity = (byte)PolarityId.No, Stake = 2.5m, Price = 3.6m, ExpectedSelectionResetCount = 1, ExpectedWithdrawalSequenceNumber = 3 },
                new BetdaqBetToPlace { SelectionId = 902, Polarity = (byte)PolarityId.Yes, Stake = 4m, Price = 5m }
            };

            // The true argument shows up as PartialFill="true" on the request.
            long[] handles = new SecureServiceAgent(url, "punter", "secret").PlaceOrdersNoReceipt(bets, true);

            Assert.Equal(new long[] { 501, 502 }, handles);
            Assert.Contains("PartialFill=\"true\"", requests.Single());
            // Polarity goes out as its number, and the expected reset count and withdrawal
            // sequence number travel with the first order.
            Assert.Contains("<Orders SelectionId=\"901\" Polarity=\"2\" Stake=\"2.5\" Price=\"3.6\" ExpectedSelectionResetCount=\"1\" ExpectedWithdrawalSequenceNumber=\"3\"", requests.Single());
            Assert.Contains("<Orders SelectionId=\"902\" Polarity=\"1\" Stake=\"4\" Price=\"5\"", requests.Single());
        }

        [Fact]
        public void AnErrorStatusReachesTheSecureServiceCallerAndMakesTheAgentThrow()
        {
            Reply("GetAccountBalances", "", "", "<ReturnStatus Code=\"406\" Description=\"PunterSuspended\" />");
            // The generated proxy is called directly, with the credentials in its
            // ExternalApiHeader, so the test can see the raw reply.
            var service = new SecureService { Url = url, ExternalApiHeaderValue = new ExternalApiHeader { version = 2, username = "punter", password = "secret" } };

            // The proxy hands back a non-zero ReturnStatus without throwing, while the agent turns
            // the same status into an exception whose message is the Description.
            GetAccountBalancesResponse response = service.GetAccountBalances(new GetAccountBalancesRequest());
            Exception error = Assert.ThrowsAny<Exception>(() => new SecureServiceAgent(url, "punter", "secret").GetAccountBalances());

            Assert.Equal(406, response.ReturnStatus.Code);
            Assert.Equal("PunterSuspended", response.ReturnStatus.Description);
            Assert.Equal("PunterSuspended", error.Message);
        }
    }
}
