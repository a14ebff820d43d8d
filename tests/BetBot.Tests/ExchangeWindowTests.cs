using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using BetBot.betfair.GlobalService;
using CSharpAPI5;
using CSharpAPI5.Utils;
using GBE_Data;
using GBE_Data.GBE_API;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The main window live (RELIVE=0) against the exchange stand-in (stubs/ExchangeServer) on a
    /// free port of 127.0.0.1, signed in on Betfair and Betdaq the way frmLogin's Login leaves the
    /// program once its licence check has passed, with the races loaded: greyhound races 201
    /// (Romford) and 202 (Hove), the favourite at 3.2 (at 3.5 on Betdaq in 201), off a minute and
    /// a half after the stand-in starts and resulted ten seconds later, and 203 (Romford), off after
    /// half an hour. It runs in a test process of its own (the README's test command): a window left
    /// by another collection shares the program's statics with it.
    /// </summary>
    public class ExchangeWindow : Window
    {
        public readonly ExchangeServer.Server Server;

        public ExchangeWindow() : this("BETFAIR")
        {
        }

        protected ExchangeWindow(string exchange)
        {
            File.WriteAllText(Directory + "races.txt",
                "201;UK;4339;GBR;Romfd;Romford;A1 480m;1.5;2011=1. Swift Flyer@3.2@3.5|2012=2. Misty Larch@3.8|2013=3. Fire Height@5.5|2014=4. Kilara Lad@7\n" +
                "202;UK;4339;GBR;Hove;Hove;A2 480m;1.5;2021=1. Jaxon Bolt@3.2|2022=2. King Turbo@3.8|2023=3. Tyrur Rita@5.5|2024=4. Savana Pearl@7\n" +
                "203;UK;4339;GBR;Romfd;Romford;A3 480m;30;2031=1. Droopys Hill@3.2|2032=2. Ballymac Ace@3.8|2033=3. Coolavanny Rob@5.5|2034=4. Lenson Fox@7\n");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new ExchangeServer.Server(port, Directory + "races.txt", 10.0 / 60);
            Server.Start();
            Settings1.Default.EXCHANGE = exchange;
            Settings1.Default.BetBot_betfair_api_BFGlobalService = Server.Url + "betfair/global";
            Settings1.Default.BetBot_betfair_uk_BFExchangeService = Server.Url + "betfair/uk";
            Settings1.Default.BETDAQ_BASEURL_COM = Server.Url + "betdaq/";
            Settings1.Default["SECONDS_GET_RESULTS"] = "2";
            File.WriteAllText(Directory + "properties.conf", "RELIVE\t0\nMARKET\tG\nWINNER_MARKET\t1\nSIMULATION_MODE\t0\nSTAKE_PLAN_TYPE\tSTAKE_FIXED\nBET_TYPE\tL\nINITIAL_STAKE\t2.00\n");

            LoginTask.username = "punter";
            LoginTask.password = "secret";
            LoginTask.m_globalService.Url = Settings1.Default.BetBot_betfair_api_BFGlobalService;
            LoginResp login = new BFGlobalService().login(new LoginReq { username = LoginTask.username, password = LoginTask.password });
            Form1.BSTDateTimeNow = login.header.timestamp;
            Form1.api_time_diff = login.header.timestamp.Subtract(Utilities.ToBST(DateTime.Now));
            SessionTokenManager.ReturnSessionToken(login.header.sessionToken);
            Form1.loginStatus = login.errorCode;
            Form1.currency = login.currency;
            string secure = Settings1.Default.BETDAQ_BASEURL_COM + Settings1.Default.BETDAQ_SECUREURL;
            Form1._readonlyAgent = new ReadonlyServiceAgent(Settings1.Default.BETDAQ_BASEURL_COM + Settings1.Default.BETDAQ_READONLYURL, LoginTask.username);
            Form1._secureAgent = new SecureServiceAgent(secure, LoginTask.username, LoginTask.password);
            Form1._secure = new SecureService
            {
                Url = secure,
                ExternalApiHeaderValue = new ExternalApiHeader { version = 2, username = LoginTask.username, password = LoginTask.password, applicationIdentifier = "YOUR_APPLICATION_IDENTIFIER", languageCode = "en" }
            };

            Open();
            Click("ReloadButton");
            // The load pumps the window's messages while it fills the grid, with Start disabled
            // until it ends: a press before that is lost.
            Assert.True(WaitFor(() => Form1.rowsmap.ContainsKey(201) && Form1.rowsmap.ContainsKey(202) && Do(() => Find<Button>("StartButton").Enabled)));
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Dispose();
        }
    }

    [CollectionDefinition("Exchange window")]
    public class ExchangeWindowCollection : ICollectionFixture<ExchangeWindow>
    {
    }

    [Collection("Exchange window")]
    public class ExchangeWindowTests
    {
        private readonly ExchangeWindow window;

        public ExchangeWindowTests(ExchangeWindow window)
        {
            this.window = window;
        }

        /// <summary>
        /// The bot lays the favourite of the ticked race 201 on Betfair: the bet reaches the
        /// stand-in, is matched at the shown price, shows in the matched bets the program asks for,
        /// and is settled into the log with the stand-in's result once the race is resulted. (A
        /// Betdaq bet is the BOTH window's, BothExchangeWindowTests.)
        /// </summary>
        [Fact]
        public void TheBotsBetIsMatchedAndSettledInTheLog()
        {
            string log = window.Directory + "log" + Utilities.GetDateSuffix() + ".txt";
            window.Do(() => Form1.rowsmap[201].Cells[0].Value = true);
            window.Click("StartButton");
            // The bot bets shortly before the off: the wait lasts until a minute past it.
            int toTheOff = (int)Math.Ceiling((window.Server.Exchange.Markets.Single(m => m.Id == 201).Start - DateTime.UtcNow).TotalMinutes);
            Assert.True(Window.WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Any(l => l.StartsWith("MatchedBets\t201\t")), Math.Max(toTheOff, 0) + 1));

            Assert.True(Window.WaitFor(() => File.ReadAllLines(log).Any(l => l.StartsWith("pl\t201\t")), 3));
            string[] lines = File.ReadAllLines(log);
            var bet = window.Server.Exchange.Bets.Single(b => b.Market.Id == 201);
            Assert.Contains("PlaceFinal\t201\t" + bet.Id, lines);
            Assert.Contains(lines, l => l.StartsWith("MatchedBets\t201\t") && l.Contains("|ML2.00@"));
            Assert.Contains(lines, l => l.StartsWith("pl\t201\t" + bet.Profit.Value.ToString("0.00", Form1.culture_GB) + "\t"));
        }

        /// <summary>
        /// A starting-price lay, unmatched before the off of race 203, shows in the race's matched
        /// bets as its liability at "[SP?]".
        /// </summary>
        [Fact]
        public void AnUnmatchedStartingPriceBetShowsItsLiabilityAtSP()
        {
            string bsp = Settings1.Default.BSP;
            Settings1.Default.BSP = "1";
            try
            {
                new PlaceBetTask(203, 2031, 0, "L", 3.2, 2, BettingExchangeType.UK, Form1.minimumStake, 3.2, false, 3.2).PerformTask();
            }
            finally
            {
                Settings1.Default.BSP = bsp;
            }

            Assert.True(Window.WaitFor(() => window.Do(() => Form1.matchedBets.ContainsKey(203) && Form1.matchedBets[203].Contains("|UL[4.40]@[SP?]")), 1));
        }

        /// <summary>
        /// Two lays of race 203 sent in one batch, below the prices on offer so they stay
        /// unmatched, are each kept under their own bet id.
        /// </summary>
        [Fact]
        public void EachBetOfABatchIsKeptUnderItsOwnId()
        {
            var batch = new PlaceBetTaskMultiple();
            batch.AddBet(203, 2033, 0, "L", 1.5, 2, BettingExchangeType.UK, Form1.minimumStake, 1.5, false);
            batch.AddBet(203, 2034, 0, "L", 1.5, 2, BettingExchangeType.UK, Form1.minimumStake, 1.5, false);
            batch.PerformTask();

            var ids = window.Server.Exchange.Bets.Where(b => b.Market.Id == 203 && b.Runner.Id >= 2033).Select(b => b.Id).ToList();
            Assert.Equal(2, ids.Count);
            Assert.All(ids, id => Assert.True(window.Do(() => Form1.placedBetsIdsMapMarkets.ContainsKey(id))));
        }

        /// <summary>
        /// Ticking race 203 in the races grid drops the runner chosen in it, also from bets.txt,
        /// which the next start reads back. A second press unticks it again.
        /// </summary>
        [Fact]
        public void TickingARaceDropsItsChosenRunnersFromTheSavedBets()
        {
            DataGridView races = window.Find<DataGridView>("mainGrid");
            window.Do(() => Form1.selectionsToPlace[203] = new List<int> { 2031 });
            window.Do(() => Window.ContentClick(races, Form1.rowsmap[203].Cells[0]));
            string[] saved = File.ReadAllLines("bets.txt");
            window.Do(() => Window.ContentClick(races, Form1.rowsmap[203].Cells[0]));

            Assert.Contains(saved, l => l.StartsWith("\"203\";") && l.EndsWith(";\" \""));
            Assert.DoesNotContain(saved, l => l.StartsWith("\"203\";") && l.EndsWith(";\"2031\""));
        }

        /// <summary>
        /// The Opening prices button asks for the prices of each race not yet closed and the traded
        /// volume of its runners: the first price with 100 or more matched, here race 203's
        /// starting prices, is written to opening.txt, and the race's row takes the colour of the
        /// "Opening price" legend.
        /// </summary>
        [Fact]
        public void OpeningPricesAreWrittenAndShown()
        {
            string opening = window.Directory + "opening.txt";
            window.Click("openPricesButton");
            Assert.True(Window.WaitFor(() => File.Exists(opening) && File.ReadAllLines(opening).Count(l => l.StartsWith("\"203\";")) >= 4, 2));

            string[] lines = File.ReadAllLines(opening);
            Assert.Contains("\"203\";\"2031\";\"3.2\"", lines);
            Assert.Contains("\"203\";\"2034\";\"7\"", lines);
            Assert.Equal(window.Do(() => window.Find<Panel>("panel_openingprice").BackColor), window.Do(() => Form1.rowsmap[203].DefaultCellStyle.BackColor));
        }

        /// <summary>
        /// A race of the third result source (its pages served here: the exchange stand-in's feeds
        /// do not carry them) reaches the window, which keeps it with the AU results that settling
        /// and the other instances read, with as many winners as the market pays.
        /// </summary>
        [Fact]
        public void AThirdSourceResultIsKeptWithTheAUResults()
        {
            using (var site = new TaskResponder())
            {
                site.Page("/tab", "<table></table>");
                site.Page("/tabdogs", "<table><tr><td>Bendigo</td><td>5</td><td>03:15</td><td>Quick Dog, Slow Dog</td></tr></table>");
                Settings1.Default["URL_RESULTS_TAB_RACING"] = site.Url + "tab";
                Settings1.Default["URL_RESULTS_TAB_GREYHOUNDS"] = site.Url + "tabdogs";
                new GetResultsTask_Tab("G", "R5 515m", "4005", new DateTime(2024, 3, 7, 3, 15, 0)).PerformTask();
                Assert.True(Window.WaitFor(() => Form1.NonBF_AUSResults.ContainsKey(4005)));
            }

            Assert.Equal(new[] { "Quick Dog" }, Form1.NonBF_AUSResults[4005].Winner);
            Assert.Equal(3, Form1.NonBF_AUSResults[4005].Source);
        }
    }
}
