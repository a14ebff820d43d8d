using System.IO;
using System.Linq;
using CSharpAPI5;
using CSharpAPI5.Utils;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The live window of ExchangeWindow with EXCHANGE = BOTH, signed in on both exchanges, given the
    /// day's pairs of the Betfair races 201 and 202 with their Betdaq markets: the "market" rows of
    /// mapping&lt;day&gt;.txt that the program reads (nothing in it writes them; README). It runs in a
    /// test process of its own (the README's test command).
    /// </summary>
    public sealed class BothExchangeWindow : ExchangeWindow
    {
        public BothExchangeWindow() : base("BOTH")
        {
        }

        protected override void BeforeLoad()
        {
            File.WriteAllLines(Directory + "mapping" + Utilities.GetDateSuffix() + ".txt",
                new[] { 201, 202 }.Select(race => "\"market\";\"" + race + "\";\"" + (ExchangeServer.Exchange.BetdaqIds + race) + "\""));
        }
    }

    [CollectionDefinition("Both exchanges window")]
    public class BothExchangeWindowCollection : ICollectionFixture<BothExchangeWindow>
    {
    }

    [Collection("Both exchanges window")]
    public class BothExchangeWindowTests
    {
        private readonly BothExchangeWindow window;

        public BothExchangeWindowTests(BothExchangeWindow window)
        {
            this.window = window;
        }

        /// <summary>
        /// Load Races filled the grid with the Betfair races, once. The program fetches the runners
        /// of both exchanges, pairs Betdaq's "Trap 1" with Betfair's "1. Swift Flyer" and writes the
        /// pair into mapping&lt;day&gt;.txt; a manual lay of that runner (Bot.PlaceBet, as the bet button
        /// calls it) goes, with BOTH, to Betdaq on the paired runner, is matched there and is settled
        /// into the log under the Betfair race.
        /// </summary>
        [Fact]
        public void AManualBetGoesToThePairedBetdaqRunnerAndIsSettled()
        {
            int betdaqRace = ExchangeServer.Exchange.BetdaqIds + 201, betdaqRunner = ExchangeServer.Exchange.BetdaqIds + 2011;
            string mapping = window.Directory + "mapping" + Utilities.GetDateSuffix() + ".txt", log = window.Directory + "log" + Utilities.GetDateSuffix() + ".txt";
            Assert.Equal(new[] { "201", "202" }, Form1.mainGrid2.Rows.Select(r => r.Cells["marketId"]).OrderBy(id => id));

            Assert.True(Window.WaitFor(() => File.ReadAllText(mapping).Contains("\"selection\";\"2011\";\"" + betdaqRunner + "\"")));
            decimal shown = Form1._readonlyAgent.GetPrices(new long[] { betdaqRace })[0].Selections.Single(s => s.Id == betdaqRunner).PricesAgainst[0].Odds;
            Bot.PlaceBet(false, false, 201, 2011, "l", (double)shown, 2, 0, 0);

            Assert.True(Window.WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Any(l => l.StartsWith("pl\t201\t")), 3));
            var bet = window.Server.Exchange.Bets.Single();
            Assert.Equal(betdaqRunner, bet.Runner.Id);
            Assert.Contains("PlaceFinal\t201\t" + bet.Id, File.ReadAllLines(log));
            Assert.Contains(File.ReadAllLines(log), l => l.StartsWith("pl\t201\t" + bet.Profit.Value.ToString("0.00", Form1.culture_GB) + "\t"));
        }
    }
}
