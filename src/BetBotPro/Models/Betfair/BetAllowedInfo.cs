using System.Collections.Generic;

namespace BetBotPro.Models.Betfair
{
    /// <summary>
    /// One price and size pair of the Betfair rule-4 table: whether a bet of that size at that
    /// price is allowed, and for a blocked pair the keys of the nearest allowed sizes.
    /// </summary>
    public class BetAllowedInfo
    {
        public decimal Price { get; set; }
        public decimal Size { get; set; }
        public decimal PercentDifference { get; set; }
        public BetAllowedState BetAllowed { get; set; }
        public decimal? BelowMinLAYPrice { get; set; }
        public decimal? BelowMinLAYPriceOffset { get; set; }
        public List<string> NearestNeighboursAllowedBetKeys { get; set; }

        /// <summary>
        /// "price-size" with two decimals each, as the table's lookups build it.
        /// </summary>
        public string Key => $"{Price:f2}-{Size:f2}";
    }
}
