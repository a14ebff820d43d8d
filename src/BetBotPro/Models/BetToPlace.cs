/*
 * Describes one bet: its identifiers, market and runner, side, size, price, optional
 * limit-on-close price and timing. It also exposes derived price and liability figures used for
 * staking calculations.
 */
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Staking;
using System;

namespace BetBotPro.Models
{
    public class BetToPlace
    {
        public string BetId { get; set; }
        public bool ResultKnown { get; set; }
        public string MarketId { get; set; }
        public long SelectionId { get; set; }
        public string SystemUniqueId { get; set; }
        public string SystemName { get; set; }
        public double Size { get; set; }
        public double Price { get; set; }
        /// <summary>
        /// A limit-on-close price above 0 takes precedence; otherwise Price is used. E.g. Price 3.0
        /// with limit-on-close 2.5 gives 2.5, while limit-on-close 0 gives 3.0.
        /// </summary>
        public double PriceForStakingCalcs
        {
            get
            {
                if (this.Price_LIMIT_ON_CLOSE > 0)
                    return this.Price_LIMIT_ON_CLOSE;
                return this.Price;
            }
        }
        public double? Commission { get; set; }
        public double? AusTax { get; set; }
        /// <summary>
        /// Money at risk as a negative number, at PriceForStakingCalcs: a LAY risks Size times
        /// (price − 1) and any other side risks Size. E.g. LAY 10 at 3.5 gives −25, and back 10
        /// gives −10.
        /// </summary>
        public double Liability { get { return (Side == Side.LAY ? -Size * (PriceForStakingCalcs - 1) : -Size); } }
        public Side Side { get; set; }
        public OrderType OrderType { get; set; }
        public PersistenceType PersistenceType { get; set; }
        public bool BelowMin { get; set; }
        public bool SimulatedBet { get; set; }
        public DateTime TimePlaced { get; set; }
        public BetCalc BetCalc { get; set; }
        //Betting on Limit on Close
        public double Price_LIMIT_ON_CLOSE { get; set; }
        public double Liability_LIMIT_ON_CLOSE { get { return (Side == Side.LAY ? -Size * (Price_LIMIT_ON_CLOSE - 1) : -Size); } }

        public string CustomerOrderRef { get; set; }        // Used to determine systemName from OnOrderChange.JSON

        public decimal CurrentLivePrice { get; set; }
        public string RunnerName { get; set; }
        public short ResetCount { get; set; }
    }
}
