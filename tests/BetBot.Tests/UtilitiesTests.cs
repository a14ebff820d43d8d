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
        private readonly string previous = Directory.GetCurrentDirectory();

        public UtilitiesTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), "betbot-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            string dir = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PropertiesWrittenAreReadBackFromFileAndMemory()
        {
            Utilities.writeProperties(new Dictionary<string, string> { { "MINIMIZE_TRAY", "1" }, { "xthfavourite", "3" } });
            Utilities.writeProperties(new Dictionary<string, string> { { "MINIMIZE_TRAY", "0" } });
            CheckBox remember = new CheckBox() { Name = "login_remember", Checked = true };
            Utilities.SaveControlProperty(remember);

            Assert.Equal("0", Utilities.readProperty("MINIMIZE_TRAY"));
            Assert.Equal("3", Utilities.GetProperty("xthfavourite"));
            Assert.Equal("1", Utilities.GetProperty("LOGIN_REMEMBER"));
            Assert.Null(Utilities.readProperty("NOT_WRITTEN"));
            Assert.Equal(3, File.ReadAllLines("properties.conf").Length);

            // A key only in properties.conf becomes a setting of its own, as Form1 reads them.
            File.AppendAllText("properties.conf", "STAKE_PLAN_LAY88_PERC\t20.00\n");
            Utilities.readAllProperties("", true);
            Assert.Equal("20.00", Settings1.Default.Properties["STAKE_PLAN_LAY88_PERC"].DefaultValue);
            Assert.Equal("L", Settings1.Default.BET_TYPE);
        }

        [Fact]
        public void DayLogIsReadBackForProfitStakesAndSummary()
        {
            DateTime day = new DateTime(2024, 3, 5);
            string log = "log20240305.txt";
            Utilities.write("Place\t101\tSIM\t7\t3.50\t2.00\tL\tM\n", log);
            Utilities.write("pl\t101\t-5.00\t-5.00\n", log);
            Utilities.write("pl\t102\t2.00\t-3.00\n", log);
            Utilities.write("pl_reinvest\t102\t0.50\n", log);
            Utilities.write("pl\t101\t-4.00\t-2.00\n", log);
            Utilities.write("next_stake\t2.5\n", log);
            Utilities.write("_anchor\n", log);

            Dictionary<int, double>[] pl = Utilities.ReadPL(day);
            Assert.Equal(-4.0, pl[0][101]);
            Assert.Equal(0.5, pl[1][102]);
            double?[] stakes = Utilities.ReadNextStake(day);
            Assert.Equal(2.5, stakes[0]);
            Assert.Null(stakes[1]);
            Assert.Equal(1.0, stakes[2]);

            Dictionary<string, float> summary = Utilities.AnalizeLogs(log);
            Assert.Equal(-2f, summary["pl"]);
            Assert.Equal(2f, summary["nomarkets"]);
            Assert.Equal(5f, summary["maxloss"]);
            Assert.Equal(1f, summary["sim"]);
        }

        [Fact]
        public void FavouritesAndBookComeFromThePriceMap()
        {
            Dictionary<int, double> prices = new Dictionary<int, double> { { 11, 4.0 }, { 12, 2.0 }, { 13, 0 }, { 14, 8.0 }, { 15, 4.0 } };

            Assert.Equal(new[] { 12, 11, 15 }, Utilities.GetTheFavourites(prices, 0, 3));
            Assert.Equal(new[] { 11 }, Utilities.GetTheFavourites(prices, 1, 1));
            Assert.Equal(new[] { 11, 15 }, Utilities.GetTheFavourites(prices, 0, 3, exclude_first_fav: true, 0));
            Assert.Equal(new[] { 12, 14 }, Utilities.GetTheFavourites(prices, 3, 1, false, 1));
            Assert.Equal(1.125, Utilities.GetBookPercentage(prices), 9);
            Assert.Equal(0, Utilities.GetBookPercentage(new double[0]));
        }

        [Fact]
        public void PricesMoveOnTheTickLadder()
        {
            Assert.Equal(2.02, Utilities.GetDriftedPrice(1.99, 2));
            Assert.Equal(3.95, Utilities.GetDriftedPrice(4.0, -1));
            Assert.Equal(4.1, Utilities.GetDriftedPrice(4.03, 1));
            Assert.Equal(1000, Utilities.GetDriftedPrice(990, 5));
            Assert.Equal(1.01, Utilities.GetDriftedPrice(1.02, -3));
            Assert.Equal(5.6, Utilities.RoundPrices(5.57));
        }

        [Fact]
        public void UkTimeFollowsSummerTime()
        {
            Assert.Equal(new DateTime(2024, 1, 15, 12, 0, 0), Utilities.ToBST(new DateTime(2024, 1, 15, 12, 0, 0, DateTimeKind.Utc)));
            Assert.Equal(new DateTime(2024, 7, 15, 13, 0, 0), Utilities.ToBST(new DateTime(2024, 7, 15, 12, 0, 0, DateTimeKind.Utc)));
            // Clocks go forward at 01:00 UTC on 31 March 2024.
            Assert.Equal(new DateTime(2024, 3, 31, 0, 59, 0), Utilities.ToBST(new DateTime(2024, 3, 31, 0, 59, 0, DateTimeKind.Utc)));
            Assert.Equal(new DateTime(2024, 3, 31, 2, 0, 0), Utilities.ToBST(new DateTime(2024, 3, 31, 1, 0, 0, DateTimeKind.Utc)));
        }

        [Fact]
        public void GridIsExportedAsTheDataFileFormImportReads()
        {
            DataGridView grid = new DataGridView();
            grid.Columns.Add("marketId", "Market");
            grid.Columns.Add("winner", "Winner");
            grid.Rows.Add("101", "1. Dog; Trap");
            grid.Rows.Add("102", "");

            Utilities.ExportGridToCSV(grid, "data20240305.txt", Utilities.ExportFileType.CSV, "20240305");
            Utilities.ExportGridToCSV(grid, "data20240305.xls", Utilities.ExportFileType.XLS, "20240305");

            Assert.Equal(new[] { "marketId;winner", "101;1. Dog\\; Trap", "102;" }, File.ReadAllLines("data20240305.txt"));
            Assert.Contains("<th>Market</th><th>Winner</th>", File.ReadAllText("data20240305.xls"));
        }
    }
}
