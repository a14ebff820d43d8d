/*
 * Builds a three-level tree of a root, meetings and races, then ticks and unticks nodes through
 * TreeViewViewModel. It checks which market ids FindCheckedMarkets returns and how the parent
 * ticks follow their children.
 */
using System.Linq;
using BetBotPro.Models.Betfair;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// Ticks in the market tree as the main view reads them (TreeViewViewModel.FindCheckedMarkets).
    /// </summary>
    public class MarketTreeTests
    {
        /// <summary>
        /// Name is the last |-separated part of the path, and only race nodes carry a market id.
        /// </summary>
        private static TreeNode Node(string path, string marketId, params TreeNode[] children)
        {
            var node = new TreeNode { Name = path.Split('|').Last(), Path = path, FilterableData = new MarketTreeJSONData { MarketId = marketId } };
            foreach (TreeNode child in children)
                node.Children.Add(child);
            return node;
        }

        [Fact]
        public void TickingAMeetingTicksItsMarketsAndAnUntickedMarketLeavesItHalfTicked()
        {
            var tree = new TreeViewViewModel(Node("Betfair", null,
                Node("Betfair|Romford", null, Node("Betfair|Romford|R1", "1.11"), Node("Betfair|Romford|R2", "1.12")),
                Node("Betfair|Hove", null, Node("Betfair|Hove|R1", "1.21"))));

            // Ticking a meeting by its path ticks both of its races.
            tree.CheckNodeByPath("Betfair|Romford", true);
            Assert.Equal(new[] { "1.11", "1.12" }, tree.FindCheckedMarkets().Keys.OrderBy(id => id));

            tree.CheckNodeByMarketId("1.12", false);
            Assert.Equal(new[] { "1.11" }, tree.FindCheckedMarkets().Keys);
            // With one of two races ticked, Romford and the root are both null, meaning neither
            // ticked nor unticked.
            Assert.Null(tree.SecondGeneration[0].IsChecked);
            Assert.Null(tree.FirstGeneration[0].IsChecked);

            tree.CheckNodeByMarketId("1.11", false);
            // Unticking the last ticked race turns the meeting and the root to false.
            Assert.False(tree.SecondGeneration[0].IsChecked);
            Assert.False(tree.FirstGeneration[0].IsChecked);
        }
    }
}
