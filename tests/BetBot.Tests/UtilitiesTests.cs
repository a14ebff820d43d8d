/*
 * Exercises the static Utilities helpers against real files: properties kept in properties.conf, a
 * day's tab-separated log read back for profit, stakes and a summary, the odds tick ladder, the
 * tilde-separated exchange replies, UK summer time, grid export and the ExchangesMapping pass over
 * two race files. Every helper here reads or writes relative to the current directory. The
 * constructor therefore moves the process into a new empty temp directory, and Dispose moves back
 * and deletes it. The xUnit collection runs these tests one after another with any other class in
 * the same collection, since the working directory is shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CSharpAPI5.Utils;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// Utilities works on files in the working directory, so each test runs in a fresh one.
    /// </summary>
    [Collection("working directory")]
    public class UtilitiesTests : IDisposable
    {
        /// <summary>
        /// Initialised before the constructor body switches directory, so it holds the directory
        /// that Dispose returns to.
        /// </summary>
        private readonly string previous = Directory.GetCurrentDirectory();

        public UtilitiesTests()
        {
            // The N format is 32 hex digits without hyphens, which gives each test instance its
            // own directory name.
            string dir = Path.Combine(Path.GetTempPath(), "betbot-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            // Taken before switching back, because afterwards the current directory is the
            // previous one. Switching first also means the directory being deleted is no longer
            // the current one, and true removes every file the test left in it.
            string dir = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PropertiesWrittenAreReadBackFromFileAndMemory()
        {
            Utilities.writeProperties(new Dictionary<string, string> { { "MINIMIZE_TRAY", "1" }, { "xthfavourite", "3" } });
            // Writing an existing key replaces its value instead of adding a line, so the file
            // ends with MINIMIZE_TRAY at 0.
            Utilities.writeProperties(new Dictionary<string, string> { { "MINIMIZE_TRAY", "0" } });
            CheckBox remember = new CheckBox() { Name = "login_remember", Checked = true };
            // SaveControlProperty stores the check box under its upper-cased name, LOGIN_REMEMBER,
            // with 1 for checked.
            Utilities.SaveControlProperty(remember);

            Assert.Equal("0", Utilities.readProperty("MINIMIZE_TRAY"));
            Assert.Equal("3", Utilities.GetProperty("xthfavourite"));
            Assert.Equal("1", Utilities.GetProperty("LOGIN_REMEMBER"));
            // A key never written reads back as null rather than as an empty string.
            Assert.Null(Utilities.readProperty("NOT_WRITTEN"));
            // Three lines, one per distinct key, confirm that the second write of MINIMIZE_TRAY
            // replaced its line.
            Assert.Equal(3, File.ReadAllLines("properties.conf").Length);

            // A key only in properties.conf becomes a setting of its own, as Form1 reads them.
            File.AppendAllText("properties.conf", "STAKE_PLAN_LAY88_PERC\t20.00\n");
            // readAllProperties picks up the appended tab-separated line, so STAKE_PLAN_LAY88_PERC
            // now exists with 20.00 as its default. BET_TYPE, which is absent from the file, still
            // reads L.
            Utilities.readAllProperties("", true);
            Assert.Equal("20.00", Settings1.Default.Properties["STAKE_PLAN_LAY88_PERC"].DefaultValue);
            Assert.Equal("L", Settings1.Default.BET_TYPE);
        }

        [Fact]
        public void DayLogIsReadBackForProfitStakesAndSummary()
        {
            // The log name carries this day as yyyyMMdd, which is how ReadPL and ReadNextStake
            // find the file from the DateTime alone.
            DateTime day = new DateTime(2024, 3, 5);
            string log = "log20240305.txt";
            // Each write appends one tab-separated line; SIM in the Place line marks a simulated
            // bet.
            Utilities.write("Place\t101\tSIM\t7\t3.50\t2.00\tL\tM\n", log);
            Utilities.write("pl\t101\t-5.00\t-5.00\n", log);
            Utilities.write("pl\t102\t2.00\t-3.00\n", log);
            Utilities.write("pl_reinvest\t102\t0.50\n", log);
            Utilities.write("pl\t101\t-4.00\t-2.00\n", log);
            Utilities.write("next_stake\t2.5\n", log);
            Utilities.write("_anchor\n", log);

            // pl[0] holds one value per market from the pl lines, and the later line wins: market
            // 101 ends at -4.00, not the sum -9.00. pl[1] comes from the pl_reinvest lines and
            // gives 0.5 for market 102.
            Dictionary<int, double>[] pl = Utilities.ReadPL(day);
            Assert.Equal(-4.0, pl[0][101]);
            Assert.Equal(0.5, pl[1][102]);
            // Slot 0 takes the 2.5 from the next_stake line. Slot 1 stays null because no line
            // fills it, and slot 2 comes out as 1.0 although no line sets it.
            double?[] stakes = Utilities.ReadNextStake(day);
            Assert.Equal(2.5, stakes[0]);
            Assert.Null(stakes[1]);
            Assert.Equal(1.0, stakes[2]);

            // The summary's pl is the running total on the last pl line, -2.00. nomarkets counts
            // markets 101 and 102, maxloss is 5 from the -5.00 on the first pl line, and sim
            // counts the one SIM bet.
            Dictionary<string, float> summary = Utilities.AnalizeLogs(log);
            Assert.Equal(-2f, summary["pl"]);
            Assert.Equal(2f, summary["nomarkets"]);
            Assert.Equal(5f, summary["maxloss"]);
            Assert.Equal(1f, summary["sim"]);
        }

        [Fact]
        public void FavouritesAndBookComeFromThePriceMap()
        {
            // Runner 13's price of 0 never counts. Sorted by price, the rest run 12 (2.0), 11
            // (4.0), 15 (4.0), 14 (8.0), and the tie keeps 11 ahead of 15.
            Dictionary<int, double> prices = new Dictionary<int, double> { { 11, 4.0 }, { 12, 2.0 }, { 13, 0 }, { 14, 8.0 }, { 15, 4.0 } };

            Assert.Equal(new[] { 12, 11, 15 }, Utilities.GetTheFavourites(prices, 0, 3));
            // Starting at position 1 with a count of 1 picks the second favourite, 11.
            Assert.Equal(new[] { 11 }, Utilities.GetTheFavourites(prices, 1, 1));
            // With exclude_first_fav, the three favourites lose 12, which leaves 11 and 15.
            Assert.Equal(new[] { 11, 15 }, Utilities.GetTheFavourites(prices, 0, 3, exclude_first_fav: true, 0));
            // Starting at position 3 takes 14, and a last argument of 1 puts the top favourite,
            // 12, in front of it.
            Assert.Equal(new[] { 12, 14 }, Utilities.GetTheFavourites(prices, 3, 1, false, 1));
            // The book is the sum of 1/price over the priced runners: 0.25 + 0.5 + 0.125 + 0.25 =
            // 1.125, with the zero skipped. An empty array gives 0.
            Assert.Equal(1.125, Utilities.GetBookPercentage(prices), 9);
            Assert.Equal(0, Utilities.GetBookPercentage(new double[0]));
        }

        [Fact]
        public void PricesMoveOnTheTickLadder()
        {
            // From 1.99 the first tick up is 0.01 to 2.00 and the next is 0.02 to 2.02. Below 4.0
            // a tick down is 0.05, which gives 3.95.
            Assert.Equal(2.02, Utilities.GetDriftedPrice(1.99, 2));
            Assert.Equal(3.95, Utilities.GetDriftedPrice(4.0, -1));
            // 4.03 lies between ticks, and one step up lands on 4.1.
            Assert.Equal(4.1, Utilities.GetDriftedPrice(4.03, 1));
            // Moves past the top of the ladder stop at 1000, and moves below the bottom stop at
            // 1.01.
            Assert.Equal(1000, Utilities.GetDriftedPrice(990, 5));
            Assert.Equal(1.01, Utilities.GetDriftedPrice(1.02, -3));
            // RoundPrices brings 5.57 to its nearest tick, 5.6.
            Assert.Equal(5.6, Utilities.RoundPrices(5.57));
        }

        [Fact]
        public void CompressedExchangeRepliesAreRead()
        {
            // Fields split on ~, runners on :, and each runner's back and lay lists on |. A
            // backslash keeps a ~ or : inside a field, so the going text stays one field. Each
            // price group has four fields, with price and amount first. Runner 8 has empty lists.
            string prices = "101~GBP~SUSPENDED~5~1~Going\\: soft\\~ good~true~5.0~1700000000000~~N~:"
                + "7~0~120.5~3.4~0.0~0.0~~~~~|3.4~50.0~L~1~3.3~20.0~L~2~|3.5~10.0~B~1~:"
                + "8~1~0.0~~0.0~0.0~~~~~||";

            BetBot.betfair.UK.exchange.MarketPrices market = Utilities.ParseMarketPrices(prices);

            Assert.Equal(101, market.marketId);
            Assert.Equal(BetBot.betfair.UK.exchange.MarketStatusEnum.SUSPENDED, market.marketStatus);
            Assert.Equal(5, market.delay);
            Assert.Equal(new[] { 3.4, 3.3 }, Array.ConvertAll(market.runnerPrices[0].bestPricesToBack, p => p.price));
            Assert.Equal(50.0, market.runnerPrices[0].bestPricesToBack[0].amountAvailable);
            Assert.Equal(3.5, market.runnerPrices[0].bestPricesToLay[0].price);
            Assert.Empty(market.runnerPrices[1].bestPricesToLay);
            // Results follow the order of the selection ids asked for, and 9, which is not in the
            // market, is skipped.
            Assert.Equal(new[] { 8, 7 }, Array.ConvertAll(Utilities.GetRunnerPricesOfSelections(market, new[] { 8, 9, 7 }), r => r.selectionId));

            // Market data starts with a colon and splits on ~. The menu path keeps its
            // backslashes, and the slash-separated path becomes the eventHierarchy ids.
            BetBot.betfair.UK.exchange.Market[] markets = Utilities.ParseMarketData(":101~Match Odds~O~ACTIVE~1700000000000~\\Tennis\\Group A\\Nadal v Federer~/2/2695/101/~0~1~GBR~1700000000000~2~1~100.0~N~Y");
            Assert.Equal("Match Odds", markets[0].name);
            Assert.Equal("\\Tennis\\Group A\\Nadal v Federer", markets[0].menuPath);
            Assert.Equal(new int?[] { 2, 2695, 101 }, markets[0].eventHierarchy);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), markets[0].marketTime);
        }

        [Fact]
        public void UkTimeFollowsSummerTime()
        {
            // In winter UK time equals UTC, and in summer it is an hour ahead. DateTime equality
            // ignores Kind, so only the clock values are compared.
            Assert.Equal(new DateTime(2024, 1, 15, 12, 0, 0), Utilities.ToBST(new DateTime(2024, 1, 15, 12, 0, 0, DateTimeKind.Utc)));
            Assert.Equal(new DateTime(2024, 7, 15, 13, 0, 0), Utilities.ToBST(new DateTime(2024, 7, 15, 12, 0, 0, DateTimeKind.Utc)));
            // Clocks go forward at 01:00 UTC on 31 March 2024.
            Assert.Equal(new DateTime(2024, 3, 31, 0, 59, 0), Utilities.ToBST(new DateTime(2024, 3, 31, 0, 59, 0, DateTimeKind.Utc)));
            // The hour is added from the switch-over minute on: 01:00 UTC becomes 02:00, while
            // 00:59 just before it stays as it is.
            Assert.Equal(new DateTime(2024, 3, 31, 2, 0, 0), Utilities.ToBST(new DateTime(2024, 3, 31, 1, 0, 0, DateTimeKind.Utc)));
        }

        [Fact]
        public void GridIsExportedAsTheDataFileFormImportReads()
        {
            // The grid is used without a form; both exports read its columns and cells directly.
            DataGridView grid = new DataGridView();
            grid.Columns.Add("marketId", "Market");
            grid.Columns.Add("winner", "Winner");
            grid.Rows.Add("101", "1. Dog; Trap");
            grid.Rows.Add("102", "");

            // The CSV header uses the column names joined by ;. A ; inside a cell is escaped with
            // a backslash, and an empty cell leaves a trailing ;. The XLS file is an HTML table
            // headed by the column header texts.
            Utilities.ExportGridToCSV(grid, "data20240305.txt", Utilities.ExportFileType.CSV, "20240305");
            Utilities.ExportGridToCSV(grid, "data20240305.xls", Utilities.ExportFileType.XLS, "20240305");

            Assert.Equal(new[] { "marketId;winner", "101;1. Dog\\; Trap", "102;" }, File.ReadAllLines("data20240305.txt"));
            Assert.Contains("<th>Market</th><th>Winner</th>", File.ReadAllText("data20240305.xls"));
        }

        /// <summary>
        /// The mapping pass (EXCHANGE = BOTH) where two Betdaq markets share a Betfair race's start:
        /// Romford's goes with "Romfd", and Monmore's win and place markets (both at its venue) go
        /// with the race's own win and place markets by their number of winners.
        /// </summary>
        [Fact]
        public void ATieOfBetdaqMarketsIsDecidedByTheVenueAndTheNumberOfWinners()
        {
            // The template fills the id, name, start time and number of winners into the quoted,
            // ;-separated fields that both race files share. The file names carry GetDateSuffix so
            // that Map finds the current day's files.
            string day = Utilities.GetDateSuffix(), race = "\"{0}\";\"{1}\";\"14/12/2026 {2}:00\";\" \";\"G\";\"UK\";\"{3}\"\n";
            File.WriteAllText("races" + day + ".txt", string.Format(race, 101, "Romfd", "14:51", 1) + string.Format(race, 102, "Monm", "15:00", 1) + string.Format(race, 103, "Monm (Place)", "15:00", 2));
            // Hove is listed first at 14:51, so taking the first Betdaq market at that time would
            // pair it with Romfd; the expected 7000101 shows that the venue breaks the tie.
            File.WriteAllText("races_bq" + day + ".txt", string.Format(race, 7000109, "14:51 Hove", "14:51", 1) + string.Format(race, 7000101, "14:51 Romford", "14:51", 1)
                + string.Format(race, 7000102, "15:00 Monmore", "15:00", 1) + string.Format(race, 7000108, "15:00 Monmore (Place)", "15:00", 2));

            ExchangesMapping.Map();

            // Map writes one quoted line per pair, with the Betfair id first and then the Betdaq
            // id.
            Assert.Equal(new[] { "\"market\";\"101\";\"7000101\"", "\"market\";\"102\";\"7000102\"", "\"market\";\"103\";\"7000108\"" }, File.ReadAllLines("mapping" + day + ".txt"));
        }
    }
}
