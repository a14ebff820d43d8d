using System;
using BetBot.betfair.UK.exchange;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// One Betfair market from getAllMarkets (Utilities.ParseGetAllMarketsResp), with the status,
    /// in-running flag and matched total that the price replies keep up to date.
    /// </summary>
    public class BFMarket
    {
        public int MarketBFHandle;
        public string MarketName;
        public DateTime StartDate;
        public int EventType;
        /// <summary>
        /// 1 for the UK exchange, 2 for AUS.
        /// </summary>
        public int ExchangeID;
        public string Country;
        public int NumberOfWinners;
        public bool BSPMarket;
        /// <summary>
        /// Event ids and names from the sport down to the market, in the same order.
        /// </summary>
        public string[] EventsHier;
        public string[] NamesHier;
        public double? TotalAmountMatched;
        public MarketStatusEnum Status;
        public bool InRunning;
    }
}
