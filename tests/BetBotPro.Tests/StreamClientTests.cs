using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Betfair.ESAClient;
using Betfair.ESAClient.Auth;
using Betfair.ESAClient.Cache;
using Betfair.ESAClient.Protocol;
using Betfair.ESASwagger.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// The stream client as BetfairStreamingModel.SetupClientCache joins it, against a line-JSON
    /// stream server on 127.0.0.1 (plain TCP).
    /// </summary>
    public class StreamClientTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        private static ClientCache Connect(StreamResponder server)
        {
            var client = new Client("127.0.0.1", server.Port, new AppKeyAndSessionProvider("ssoid-1", "identitysso.betfair.com", "app-key")) { Ssl = false, HeartbeatMs = 5000 };
            return new ClientCache(client);
        }

        private static MarketSubscriptionMessage Subscription() => new MarketSubscriptionMessage
        {
            MarketFilter = new MarketFilter { MarketIds = new List<string> { "1.23" } },
            MarketDataFilter = new MarketDataFilter
            {
                LadderLevels = 3,
                Fields = new List<MarketDataFilter.FieldsEnum?> { MarketDataFilter.FieldsEnum.ExBestOffersDisp, MarketDataFilter.FieldsEnum.ExMarketDef, MarketDataFilter.FieldsEnum.ExTradedVol, MarketDataFilter.FieldsEnum.ExLtp }
            }
        };

        [Fact]
        public void MarketImageThenDeltaUpdatesTheSnapPrices()
        {
            using (var server = new StreamResponder())
            {
                var cache = Connect(server);
                var snaps = new BlockingCollection<MarketSnap>();
                cache.MarketCache.MarketChanged += (sender, e) => snaps.Add(e.Snap);
                cache.SubscribeMarkets(Subscription());

                JObject authentication = server.Requests.Take(), subscription = server.Requests.Take();
                Assert.Equal("authentication", (string)authentication["op"]);
                Assert.Equal("ssoid-1", (string)authentication["session"]);
                Assert.Equal("1.23", (string)subscription["marketFilter"]["marketIds"][0]);
                Assert.Contains("EX_BEST_OFFERS_DISP", subscription["marketDataFilter"]["fields"].Values<string>());
                Assert.Equal(ConnectionStatus.SUBSCRIBED, cache.Status);

                server.Send(@"{""op"":""mcm"",""id"":2,""ct"":""SUB_IMAGE"",""mc"":[{""id"":""1.23"",""img"":true,""tv"":200,
                    ""marketDefinition"":{""status"":""OPEN"",""inPlay"":false,""runners"":[{""id"":11,""sortPriority"":1,""status"":""ACTIVE""},{""id"":12,""sortPriority"":2,""status"":""ACTIVE""}]},
                    ""rc"":[{""id"":12,""bdatb"":[[0,4.0,10]],""tv"":50},{""id"":11,""bdatb"":[[0,2.0,50],[1,1.98,20]],""bdatl"":[[0,2.04,30]],""ltp"":2.02,""tv"":150}]}]}");
                server.Send(@"{""op"":""mcm"",""id"":2,""mc"":[{""id"":""1.23"",""rc"":[{""id"":11,""bdatb"":[[0,2.1,40],[1,0,0]]}]}]}");

                Assert.True(snaps.TryTake(out MarketSnap image, Wait));
                Assert.True(snaps.TryTake(out MarketSnap delta, Wait));
                MarketRunnerSnap favourite = delta.MarketRunners[0];
                Assert.Equal(11, favourite.RunnerId.SelectionId);
                Assert.Equal(new[] { 2.1 }, favourite.Prices.BestDisplayAvailableToBack.Select(p => p.Price));
                Assert.Equal(2.04, favourite.Prices.BestDisplayAvailableToLay[0].Price);
                Assert.Equal(2.02, favourite.Prices.LastTradedPrice);
                Assert.Equal(75, favourite.PercentageMoney);
                Assert.True(delta.VirtualPrices);
                Assert.Equal(MarketDefinition.StatusEnum.Open, delta.Status);
                Assert.Equal(100 / 2.1 + 100 / 4.0, delta.BackBook, 6);
                Assert.Equal(2.0, image.MarketRunners[0].Prices.BestDisplayAvailableToBack[0].Price);
                cache.Stop();
            }
        }

        [Fact]
        public void OrderChangeReachesTheOrderCache()
        {
            using (var server = new StreamResponder())
            {
                var cache = Connect(server);
                var snaps = new BlockingCollection<OrderMarketSnap>();
                cache.OrderCache.OrderMarketChanged += (sender, e) => snaps.Add(e.Snap);
                cache.SubscribeOrders();

                server.Send(@"{""op"":""ocm"",""id"":2,""ct"":""SUB_IMAGE"",""oc"":[{""id"":""1.23"",""orc"":[{""id"":11,""fullImage"":true,""uo"":[
                    {""id"":""b1"",""p"":3.5,""s"":10,""side"":""L"",""status"":""E"",""pt"":""P"",""ot"":""L"",""pd"":1714570000000,""sm"":4,""sr"":6,""sl"":0,""sc"":0,""sv"":0}]}]}]}");

                Assert.True(snaps.TryTake(out OrderMarketSnap snap, Wait));
                Assert.Equal("1.23", snap.MarketId);
                OrderMarketRunnerSnap runner = Assert.Single(snap.OrderMarketRunners);
                Assert.Equal(11, runner.RunnerId.SelectionId);
                Order order = runner.UnmatchedOrders["b1"];
                Assert.Equal(Order.SideEnum.L, order.Side);
                Assert.Equal(Order.PtEnum.P, order.Pt);
                Assert.Equal(6, order.Sr);
                cache.Stop();
            }
        }

        [Fact]
        public void HeartbeatRaisesMarketHeartBeat()
        {
            using (var server = new StreamResponder())
            {
                var cache = Connect(server);
                var beats = new BlockingCollection<MarketHeartBeatEventArgs>();
                cache.MarketCache.MarketHeartBeat += (sender, e) => beats.Add(e);
                cache.SubscribeMarkets(Subscription());
                DateTime sent = DateTime.UtcNow;

                server.Send(@"{""op"":""mcm"",""id"":2,""ct"":""HEARTBEAT"",""clk"":""AAA""}");

                Assert.True(beats.TryTake(out MarketHeartBeatEventArgs beat, Wait));
                Assert.InRange(beat.changeMessage.ArrivalTime, sent, DateTime.UtcNow);
                cache.Stop();
            }
        }

        /// <summary>
        /// A stream server for one connection: sends the connection message, records each request
        /// and answers it with a SUCCESS status, and sends the messages a test gives it, one a line.
        /// </summary>
        private sealed class StreamResponder : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly ManualResetEventSlim connected = new ManualResetEventSlim();
            private StreamWriter writer;

            public StreamResponder()
            {
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
            public BlockingCollection<JObject> Requests { get; } = new BlockingCollection<JObject>();

            public void Send(string line)
            {
                connected.Wait(Wait);
                lock (listener)
                    writer.WriteLine(line.Replace("\r", "").Replace("\n", ""));
            }

            private void Serve()
            {
                using (TcpClient tcp = listener.AcceptTcpClient())
                {
                    var reader = new StreamReader(tcp.GetStream());
                    writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                    connected.Set();
                    Send(@"{""op"":""connection"",""connectionId"":""test-1""}");
                    try
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            JObject request = JObject.Parse(line);
                            Requests.Add(request);
                            Send(new JObject { ["op"] = "status", ["id"] = request["id"], ["statusCode"] = "SUCCESS" }.ToString(Formatting.None));
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            public void Dispose() => listener.Stop();
        }
    }
}
