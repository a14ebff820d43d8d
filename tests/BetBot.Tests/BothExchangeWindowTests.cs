using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CSharpAPI5;
using CSharpAPI5.Utils;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The live window of ExchangeWindow with EXCHANGE = BOTH, signed in on both exchanges. It runs
    /// in a test process of its own (the README's test command).
    /// </summary>
    public sealed class BothExchangeWindow : ExchangeWindow
    {
        public BothExchangeWindow() : base("BOTH")
        {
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
        /// Load Races filled the grid with the Betfair races, once, and the program paired race 201
        /// with its Betdaq market in mapping&lt;day&gt;.txt (Romford's, not Hove's off at the same
        /// time). It fetches the runners of both exchanges, pairs Betdaq's "Trap 1" with Betfair's
        /// "1. Swift Flyer" and writes that pair there too. Betdaq's prices of the paired race reach
        /// the program: once race 201 is ticked, its favourite column lists the runner whose prices cross between
        /// the exchanges, "1. Swift Flyer" (3.20 to back and 3.25 to lay on Betfair, 3.50 and 3.55
        /// on Betdaq), with Betfair's lay and Betdaq's back price, then Betdaq's lay and Betfair's
        /// back price; pressed in the races grid, it opens its selections grid with each runner's
        /// prices on both exchanges. The runner's Betdaq back button and Place bet back it, with
        /// BOTH, on Betdaq's paired runner, where it is matched at Betdaq's 3.50; its matched bet and
        /// its settlement are logged under the Betfair race.
        /// </summary>
        [Fact]
        public void BetdaqsPricesShowBesideBetfairsAndAManualBetGoesToThePairedBetdaqRunner()
        {
            int betdaqRunner = ExchangeServer.Exchange.BetdaqIds + 2011;
            string mapping = window.Directory + "mapping" + Utilities.GetDateSuffix() + ".txt", log = window.Directory + "log" + Utilities.GetDateSuffix() + ".txt";
            Assert.Equal(new[] { "201", "202", "203" }, window.Do(() => Form1.mainGrid2.Rows.Select(r => r.Cells["marketId"]).OrderBy(id => id).ToArray()));
            Assert.True(Window.WaitFor(() => File.Exists(mapping) && File.ReadAllText(mapping).Contains("\"market\";\"201\";\"" + (ExchangeServer.Exchange.BetdaqIds + 201) + "\"")));
            Assert.True(Window.WaitFor(() => File.ReadAllText(mapping).Contains("\"selection\";\"2011\";\"" + betdaqRunner + "\"")));

            window.Do(() => Form1.rowsmap[201].Cells[0].Value = true);
            Assert.True(Window.WaitFor(() => window.Do(() => Form1.rowsmap[201].Cells["favourite"].Value as string) == "1. Swift Flyer[3.25|3.50][3.55|3.20]0"));
            DataGridView races = window.Find<DataGridView>("mainGrid"), selections = window.Find<DataGridView>("selectionsGrid");
            window.Do(() => Window.ContentClick(races, Form1.rowsmap[201].Cells["marketId"]));
            Func<DataGridViewRow> flyer = () => selections.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["selectionId"].Value as string == "2011");
            Assert.True(Window.WaitFor(() => window.Do(() => selections.Enabled && flyer()?.Cells["bq_back"].Value as string == "3.50")));
            Assert.Equal("3.20", window.Do(() => flyer().Cells["bf_back"].Value));
            window.Do(() => Window.ContentClick(selections, flyer().Cells["bq_back"]));
            window.Click("manualbet_confirm");

            Assert.True(Window.WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Any(l => l.StartsWith("pl\t201\t")), 3));
            var bet = window.Server.Exchange.Bets.Single();
            Assert.Equal(betdaqRunner, bet.Runner.Id);
            Assert.Equal(3.5, bet.AveragePrice);
            string[] lines = File.ReadAllLines(log);
            Assert.Contains("PlaceFinal\t201\t" + bet.Id, lines);
            Assert.Contains(lines, l => l.StartsWith("MatchedBets\t201\t") && l.Contains("|MB2.00@3.50"));
            Assert.Contains(lines, l => l.StartsWith("pl\t201\t" + bet.Profit.Value.ToString("0.00", Form1.culture_GB) + "\t"));
        }
    }
}
