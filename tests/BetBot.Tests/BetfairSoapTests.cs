/*
 * The Betfair SOAP proxies are tested by pointing their URL setting in Settings1.Default at a
 * one-shot HttpListener on a free loopback port. Each test then makes one call and checks both the
 * request envelope the proxy wrote and the response it parsed. Each test sets the URL before its
 * call constructs the proxy, and Exchange starts listening before the call so the request has
 * somewhere to go.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BetBot.betfair.GlobalService;
using UK = BetBot.betfair.UK.exchange;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// Both tests change shared Settings1.Default values, so the class joins the "exchange
    /// settings" collection; xUnit does not run classes of one collection in parallel.
    /// </summary>
    [Collection("exchange settings")]
    public class BetfairSoapTests
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back and released for the
        /// HttpListener; HttpListener prefixes must end in a slash.
        /// </summary>
        private static string FreeUrl()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// Runs call while a SOAP responder at url answers its one request with body inside an
        /// envelope; returns the request envelope the proxy sent.
        /// </summary>
        private static string Exchange(string url, string body, Action call)
        {
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // The responder answers exactly one request, so call must make exactly one.
                Task<string> served = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    string request = new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                        + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                        + body + "</soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                    return request;
                });
                call();
                // Result waits for the responder and returns the request it captured; a failure
                // inside the responder surfaces here as an AggregateException.
                return served.Result;
            }
        }

        [Fact]
        public void LoginReplyCarriesTheSessionToken()
        {
            string url = FreeUrl();
            Settings1.Default.BetBot_betfair_api_BFGlobalService = url;
            LoginResp resp = null;

            string request = Exchange(url,
                "<loginResponse xmlns=\"http://www.betfair.com/publicapi/v3/BFGlobalService/\"><Result>"
                + "<header><errorCode>OK</errorCode><sessionToken>token-1</sessionToken><timestamp>2024-03-07T12:30:00Z</timestamp></header>"
                + "<currency>GBP</currency><errorCode>LOGIN_UNAUTHORIZED</errorCode></Result></loginResponse>",
                () => resp = new BFGlobalService().login(new LoginReq { username = "punter", password = "secret", productId = 82 }));

            Assert.Contains("punter</username>", request);
            Assert.Equal("token-1", resp.header.sessionToken);
            // Converting to UTC keeps the check independent of the machine's time zone.
            Assert.Equal(new DateTime(2024, 3, 7, 12, 30, 0), resp.header.timestamp.ToUniversalTime());
            Assert.Equal("GBP", resp.currency);
            Assert.Equal(LoginErrorEnum.LOGIN_UNAUTHORIZED, resp.errorCode);
        }

        [Fact]
        public void CompressedMarketPricesComeBackWithTheNextToken()
        {
            string url = FreeUrl();
            Settings1.Default.BetBot_betfair_uk_BFExchangeService = url;
            UK.GetMarketPricesCompressedResp resp = null;
            UK.GetMarketPricesCompressedReq req = new UK.GetMarketPricesCompressedReq { marketId = 101, currencyCode = "GBP" };
            // The request carries token-1, and the reply brings back token-2, the token for the
            // next call.
            req.header = new UK.APIRequestHeader { sessionToken = "token-1" };

            string request = Exchange(url,
                "<getMarketPricesCompressedResponse xmlns=\"http://www.betfair.com/publicapi/v5/BFExchangeService/\"><Result>"
                + "<header><sessionToken>token-2</sessionToken></header>"
                + "<marketPrices>prices of 101</marketPrices></Result></getMarketPricesCompressedResponse>",
                () => resp = new UK.BFExchangeService().getMarketPricesCompressed(req));

            Assert.Contains("token-1</sessionToken>", request);
            Assert.Contains("101</marketId>", request);
            Assert.Equal("token-2", resp.header.sessionToken);
            Assert.Equal("prices of 101", resp.marketPrices);
        }
    }
}
