using System.Linq;
using CSharpAPI5;
using CSharpAPI5.Utils;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The headless race grid the bot scans (Form1.mainGrid2, Grid.cs): the rows of a races
    /// table become GridRows whose cells keep the column order and read null for a column the
    /// table does not have.
    /// </summary>
    public class GridTests
    {
        [Fact]
        public void RowsKeepTheColumnOrderAndAMissingCellReadsNull()
        {
            var grid = new Grid { DataSource = Utilities.ParseCSV("\"1001\";\"Romford R1\";\"10/01/2024 14:00:00\"\n\"1002\";\"Romford R2\";\"\"\n") };

            Assert.Equal(new[] { "0", "1", "2" }, grid.Rows[0].Cells.Select(c => c.Key));
            Assert.Equal(new[] { "1002", "Romford R2", "" }, grid.Rows[1].Cells.Select(c => c.Value));
            Assert.Null(grid.Rows[0].Cells["winner"]);
            grid.Rows[0].Cells["winner"] = "Trap 2 Dog B";
            Assert.Equal("winner", grid.Rows[0].Cells.Last().Key);
        }
    }
}
