/*
 * Models a market's price snapshot: the market state, its runners, each runner's back and lay
 * offers, traded volume and starting price. Newtonsoft fills the tagged properties from the API's
 * camelCase names. Untagged properties such as the Betdaq names, sort and selection fields are
 * filled by the application, and Newtonsoft still maps them by their own names when they appear in
 * JSON. BackBook and LayBook are computed on every read from whatever Runners holds at that
 * moment.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// listMarketBook result; the Betdaq model fills it from Betdaq prices.
    /// </summary>
    public class MarketBook
    {
        [JsonProperty(PropertyName = "marketId")]
        public string MarketId { get; set; }

        [JsonProperty(PropertyName = "isMarketDataDelayed")]
        public bool IsMarketDataDelayed { get; set; }

        [JsonProperty(PropertyName = "status")]
        public MarketStatus Status { get; set; }

        [JsonProperty(PropertyName = "betDelay")]
        public int BetDelay { get; set; }

        [JsonProperty(PropertyName = "bspReconciled")]
        public bool IsBspReconciled { get; set; }

        [JsonProperty(PropertyName = "complete")]
        public bool IsComplete { get; set; }

        [JsonProperty(PropertyName = "inplay")]
        public bool IsInplay { get; set; }

        [JsonProperty(PropertyName = "numberOfWinners")]
        public int NumberOfWinners { get; set; }

        [JsonProperty(PropertyName = "numberOfRunners")]
        public int NumberOfRunners { get; set; }

        [JsonProperty(PropertyName = "numberOfActiveRunners")]
        public int NumberOfActiveRunners { get; set; }

        [JsonProperty(PropertyName = "totalMatched")]
        public double TotalMatched { get; set; }

        [JsonProperty(PropertyName = "runners")]
        public List<Runner> Runners { get; set; }

        /// <summary>
        /// Untagged, so Newtonsoft maps this by its own lowercase name.
        /// </summary>
        public DateTime lastUpdated { get; set; }

        public DateTime MarketClosed { get; set; }

        public string Winners { get; set; }

        public short WithdrawalSequence { get; set; }

        /// <summary>
        /// Book percentage: the sum of 100/price over the best back (lay) price of each active runner.
        /// </summary>
        public double BackBook => Book(r => r.ExchangePrices?.AvailableToBack);

        /// <summary>
        /// Same sum as BackBook, taken over each runner's AvailableToLay list.
        /// </summary>
        public double LayBook => Book(r => r.ExchangePrices?.AvailableToLay);

        /// <summary>
        /// Takes element 0 of each side's list as that runner's best price. Example: three active
        /// runners whose best backs are 2.0, 4.0 and 5.0 give 50 + 25 + 20 = 95.
        /// </summary>
        private double Book(Func<Runner, List<PriceSize>> side)
        {
            double book = 0;
            // A null Runners list counts as empty, so the book is then 0.
            foreach (var runner in Runners ?? new List<Runner>())
            {
                var prices = side(runner);
                // Runners that are not ACTIVE, or that have no ExchangePrices, an empty list or a
                // price of 0, add nothing. The Price > 0 test keeps a division by zero from adding
                // infinity.
                if (runner.Status == RunnerStatus.ACTIVE && prices != null && prices.Count > 0 && prices[0].Price > 0)
                    book += 100 / prices[0].Price;
            }
            return book;
        }
    }

    public class Runner
    {
        [JsonProperty(PropertyName = "selectionId")]
        public long SelectionId { get; set; }

        [JsonProperty(PropertyName = "handicap")]
        public double Handicap { get; set; }

        [JsonProperty(PropertyName = "status")]
        public RunnerStatus Status { get; set; }

        /// <summary>
        /// Nullable so a missing value stays null instead of reading as 0.
        /// </summary>
        [JsonProperty(PropertyName = "adjustmentFactor")]
        public double? AdjustmentFactor { get; set; }

        [JsonProperty(PropertyName = "lastPriceTraded")]
        public double? LastPriceTraded { get; set; }

        [JsonProperty(PropertyName = "totalMatched")]
        public double TotalMatched { get; set; }

        [JsonProperty(PropertyName = "sp")]
        public StartingPrices StartingPrices { get; set; }

        [JsonProperty(PropertyName = "ex")]
        public ExchangePrices ExchangePrices { get; set; }

        /// <summary>
        /// The fields from here down have no JsonProperty and are set by the application rather
        /// than by the API reply.
        /// </summary>
        public string BetdaqRunnerName { get; set; }
        public int BetdaqRunnerTrapStallNumber { get; set; }
        public int SortPriority { get; set; }
        public short ResetCount { get; set; }
        public double MatchedAmount { get; set; }
        public double PercentageMoney { get; set; }
        public bool PotentialSelection { get; set; }
        public string SelectionInSystems { get; set; }
        public int ManualSelection { get; set; }
    }

    public class ExchangePrices
    {
        /// <summary>
        /// The lists start empty. Under JsonConvert's settings, a missing or null side in the reply
        /// keeps that empty list. ExchangePrices itself can still be null, which Book allows for.
        /// </summary>
        [JsonProperty(PropertyName = "availableToBack")]
        public List<PriceSize> AvailableToBack { get; set; } = new List<PriceSize>();

        [JsonProperty(PropertyName = "availableToLay")]
        public List<PriceSize> AvailableToLay { get; set; } = new List<PriceSize>();

        [JsonProperty(PropertyName = "tradedVolume")]
        public List<PriceSize> TradedVolume { get; set; } = new List<PriceSize>();
    }

    public class PriceSize
    {
        /// <summary>
        /// Price is the divisor in MarketBook.Book, which skips it when it is 0 or below.
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public double Price { get; set; }

        [JsonProperty(PropertyName = "size")]
        public double Size { get; set; }
    }

    public class StartingPrices
    {
        [JsonProperty(PropertyName = "actualSP")]
        public double? ActualSP { get; set; }
    }

    public class PriceProjection
    {
    }

    /// <summary>
    /// StringEnumConverter reads and writes these by name, so a status string not listed here makes
    /// deserialization throw.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum RaceStatus
    {
        DORMANT,
        DELAYED,
        PARADING,
        GOINGDOWN,
        GOINGBEHIND,
        ATTHEPOST,
        UNDERORDERS,
        OFF,
        FINISHED,
        FALSESTART,
        PHOTOGRAPH,
        RESULT,
        WEIGHEDIN,
        RACEVOID,
        ABANDONED,
        APPROACHING,
        GOINGINTRAPS,
        HARERUNNING,
        FINALRESULT,
        NORACE,
        RERUN,
        NOTSTARTED,
        MEETINGABANDONED,
    }
}
