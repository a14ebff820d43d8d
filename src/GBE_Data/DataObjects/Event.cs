using System;

namespace GBE_Data.DataObjects
{
    /// <summary>
    /// A node of the Betdaq event tree: either a grouping event with sub-events, or an event
    /// with markets. A list the reply leaves out stays null.
    /// </summary>
    public class Event
    {
        public long EventId { get; set; }
        public string Name { get; set; }
        public Event[] Events { get; set; }
        public Market[] Markets { get; set; }
    }

    /// <summary>
    /// MarketStatus: 0 closed, 1 inactive, 2 open, 3 suspended, 4 in running, 5 finalised,
    /// 6 and 7 shortened. TotalMatched is null when the reply carries no total.
    /// </summary>
    public class Market
    {
        public long MarketId { get; set; }
        public string Name { get; set; }
        public DateTime StartTime { get; set; }
        public int MarketStatus { get; set; }
        public bool IsCurrentlyInRunning { get; set; }
        public bool IsInRunningAllowed { get; set; }
        public int InRunningDelaySeconds { get; set; }
        public int NoOfWinningSelections { get; set; }
        public short WithdrawalSeqNo { get; set; }
        public decimal? TotalMatched { get; set; }
        public decimal? TotalAmountMatched => TotalMatched;
        public Selection[] Selections { get; set; }
    }

    /// <summary>
    /// Status: 0 removed, 1 reset for trading, 2 for trading, 3 suspended, 4 pending removal.
    /// PricesFor are the back offers, PricesAgainst the lay offers, best first.
    /// </summary>
    public class Selection
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public int Status { get; set; }
        public short ResetCount { get; set; }
        public decimal TotalMatched { get; set; }
        public decimal DeductionFactor { get; set; }
        public Price[] PricesFor { get; set; }
        public Price[] PricesAgainst { get; set; }
    }

    public class Price
    {
        public decimal Odds { get; set; }
        public decimal Stake { get; set; }
    }
}
