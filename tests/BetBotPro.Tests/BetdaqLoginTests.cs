/*
 * Signs a User in to Betdaq through ExchangeServer.Server, which serves a one-race file as its
 * data. It then tries again at a loopback port with no listener, where the result must report
 * failure along with a message.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using BetBotPro.Models;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// The Betdaq sign-in of User.BetdaqLogin at the address its endpoint setting holds: the
    /// exchange stand-in (stubs/ExchangeServer) on a free port of 127.0.0.1, then a port where
    /// nothing listens.
    /// </summary>
    public class BetdaqLoginTests
    {
        /// <summary>
        /// Port 0 lets the system choose a free port. The listener is stopped at once so the port
        /// can be handed on to the caller.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// BetdaqLogin takes the password as a SecureString, built here one character at a time.
        /// </summary>
        private static SecureString Password(string text)
        {
            var password = new SecureString();
            foreach (char c in text)
                password.AppendChar(c);
            return password;
        }

        [Fact]
        public void LoginSucceedsAtTheSettingsAddressAndFailsWhereNoExchangeAnswers()
        {
            string races = Path.GetTempFileName();
            File.WriteAllText(races, "111;UK;7;GBR;Chelt;Cheltenham;2m Hcap Hrd;15;1111=Northern Bay@2.5|1112=Glencoe Lad@4");
            using (var server = new ExchangeServer.Server(FreePort(), races, 1))
            {
                server.Start();
                var user = new User();

                var result = user.BetdaqLogin("punter", Password("secret"), server.Url + "betdaq/");

                Assert.True(result.Success, result.ErrorMessage);
                // A working session also serves read calls: the read-only agent returns at least
                // one top-level event.
                Assert.NotEmpty(user.ReadonlyAgent.GetTopLevelEvents());
            }

            // FreePort returns a port that was just released, so nothing answers there.
            var refused = new User().BetdaqLogin("punter", Password("secret"), "http://127.0.0.1:" + FreePort() + "/betdaq/");

            Assert.False(refused.Success);
            Assert.False(string.IsNullOrEmpty(refused.ErrorMessage));
        }
    }
}
