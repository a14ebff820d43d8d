/*
 * Pairs a market id with a TrapStall number and a timestamp.
 */
using System;

namespace BetBotPro.Models
{
    public class WinningTrapStall
    {

        public string MarketId { get; set; }
        public int TrapStall { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
