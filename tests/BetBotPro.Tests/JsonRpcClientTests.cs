/*
 * Runs JsonRpcClient.listMarketCatalogue against an HttpListener on a loopback port that answers
 * from a queue: first a JSON-RPC result, then a JSON-RPC error. A background task records each
 * request's body and its X-Application and X-Authentication headers, then replies with the next
 * queued answer until the queue is empty. The test checks that the first reply is parsed into the
 * Methods types and that the error reply gives null. It also checks that the first request carried
 * the method name, params and headers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BetBotPro.Tests
{
    public class JsonRpcClientTests
    {
        /// <summary>
        /// An API-NG call goes out as one JSON-RPC request with the app key and session headers,
        /// and its result comes back as the Methods types; an error answer gives no result.
        /// </summary>
        [Fact]
        public void ListMarketCatalogueRoundTripsThroughAJsonRpcResponder()
        {
            // Binding to port 0 gets a free port from the system, and stopping the TcpListener
            // frees it for the HttpListener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var http = new HttpListener();
            // HttpListener prefixes must end with a slash.
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            // Filled only by the server task and read after server.Wait, so the reads come after
            // the writes.
            var requests = new List<(JObject Body, string AppKey, string Token)>();
            // One answer per expected request, in call order. The second is a JSON-RPC error
            // carrying an APINGException payload.
            var answers = new Queue<string>(new[]
            {
                @"{""jsonrpc"":""2.0"",""id"":1,""result"":[{""marketId"":""1.234"",""marketName"":""R1 1m Hcap"",""marketStartTime"":""2024-05-01T14:30:00.000Z"",
                   ""description"":{""marketType"":""WIN"",""marketBaseRate"":5.0,""turnInPlayEnabled"":true},
                   ""event"":{""id"":""33"",""name"":""Ascot"",""countryCode"":""GB"",""venue"":""Ascot""},""eventType"":{""id"":""7"",""name"":""Horse Racing""},
                   ""runners"":[{""selectionId"":101,""runnerName"":""Red Rum"",""sortPriority"":1,""metadata"":{""CLOTH_NUMBER"":""3""}}]}]}",
                @"{""jsonrpc"":""2.0"",""id"":1,""error"":{""code"":-32099,""message"":""ANGX-0003"",""data"":{""APINGException"":{""errorCode"":""INVALID_SESSION_INFORMATION"",""errorDetails"":""expired""}}}}",
            });
            var server = Task.Run(() =>
            {
                while (answers.Count > 0)
                {
                    // GetContext blocks until the next request arrives, so the loop handles
                    // exactly two requests.
                    var context = http.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                        requests.Add((JObject.Parse(reader.ReadToEnd()), context.Request.Headers["X-Application"], context.Request.Headers["X-Authentication"]));
                    var bytes = Encoding.UTF8.GetBytes(answers.Dequeue());
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    // Closing the response ends it, which lets the client finish reading the body.
                    context.Response.Close();
                }
            });

            var client = new JsonRpcClient($"http://127.0.0.1:{port}", "app-key", "session");
            var filter = new MarketFilter { MarketIds = new HashSet<string> { "1.234" } };
            // maxResults is passed as text and goes out as the string 100.
            var markets = client.listMarketCatalogue(filter, new HashSet<MarketProjection> { MarketProjection.RUNNER_METADATA }, MarketSort.FIRST_TO_START, "100");
            // This call is answered with the queued error, so it returns null instead of throwing.
            var failed = client.listMarketCatalogue(filter, new HashSet<MarketProjection>(), MarketSort.FIRST_TO_START);
            // Bounds the wait at five seconds so a missing request does not hold the test, and
            // Stop frees the port.
            server.Wait(5000);
            http.Stop();

            var market = Assert.Single(markets);
            Assert.Equal("1.234", market.MarketId);
            // marketStartTime ends in Z, and converting to UTC gives back the time that was sent;
            // DateTime equality ignores Kind.
            Assert.Equal(new System.DateTime(2024, 5, 1, 14, 30, 0), market.ActualMarketStartTime.ToUniversalTime());
            Assert.Equal(5.0, market.Description.MarketBaseRate);
            Assert.Equal("GB", market.Event.CountryCode);
            // Asking for RUNNER_METADATA brings runner metadata such as CLOTH_NUMBER into the
            // result.
            Assert.Equal("3", market.Runners.Single().Metadata["CLOTH_NUMBER"]);
            Assert.Null(failed);

            // Only the first request is checked, since it is the one that carried the full
            // projection and maxResults.
            var request = requests[0];
            Assert.Equal(("app-key", "session"), (request.AppKey, request.Token));
            Assert.Equal("SportsAPING/v1.0/listMarketCatalogue", (string)request.Body["method"]);
            Assert.Equal("2.0", (string)request.Body["jsonrpc"]);
            Assert.Equal("1.234", (string)request.Body["params"]["filter"]["marketIds"][0]);
            Assert.Equal("RUNNER_METADATA", (string)request.Body["params"]["marketProjection"][0]);
            Assert.Equal("FIRST_TO_START", (string)request.Body["params"]["sort"]);
            Assert.Equal("100", (string)request.Body["params"]["maxResults"]);
        }
    }
}
