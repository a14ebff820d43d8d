/*
 * Pairs a bet to place with its system name, market id and market start time.
 */
using System;

namespace BetBotPro.Models
{
    public class NextStakeInfo
    {
        public string SystemName { get; set; }
        public string MarketId { get; set; }
        public DateTime MarketStartTime { get; set; }
        public BetToPlace BetToPlace { get; set; }
    }
}
