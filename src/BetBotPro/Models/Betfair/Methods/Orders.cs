/*
 * Models order traffic: the instructions sent to place, cancel and replace bets, the execution
 * reports that answer them, and the summaries of current and cleared orders. The generic
 * ExecutionReport pairs a call-specific status enum with a list of per-instruction reports, and
 * each of those reports echoes the instruction it answers. The order summaries also carry the
 * application's simulation fields, so one type serves real and simulated orders, and DisplayOrder
 * picks which to show for the current mode. Cleared orders can be written out as CSV lines whose
 * columns follow CSVFieldNames.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// One bet to place. It is sent inside placeOrders params and comes back inside
    /// PlaceInstructionReport.
    /// </summary>
    public class PlaceInstruction
    {
        [JsonProperty(PropertyName = "orderType")]
        public OrderType OrderType { get; set; }

        [JsonProperty(PropertyName = "selectionId")]
        public long SelectionId { get; set; }

        /// <summary>
        /// Nullable so an unset handicap is left out of the request under JsonConvert's settings.
        /// </summary>
        [JsonProperty(PropertyName = "handicap")]
        public double? Handicap { get; set; }

        [JsonProperty(PropertyName = "side")]
        public Side Side { get; set; }

        /// <summary>
        /// Whichever of LimitOrder and LimitOnCloseOrder stays null is left out of the request, so
        /// only the one that is set is sent.
        /// </summary>
        [JsonProperty(PropertyName = "limitOrder")]
        public LimitOrder LimitOrder { get; set; }

        [JsonProperty(PropertyName = "limitOnCloseOrder")]
        public LimitOnCloseOrder LimitOnCloseOrder { get; set; }

        [JsonProperty(PropertyName = "customerOrderRef")]
        public string CustomerOrderRef { get; set; }

        /// <summary>
        /// The price and size asked for before a below-minimum bet was resized; kept locally.
        /// </summary>
        [JsonIgnore]
        public double OriginalRequestPrice { get; set; }

        [JsonIgnore]
        public double OriginalRequestSize { get; set; }
    }

    public class LimitOrder
    {
        [JsonProperty(PropertyName = "size")]
        public double Size { get; set; }

        [JsonProperty(PropertyName = "price")]
        public double Price { get; set; }

        [JsonProperty(PropertyName = "persistenceType")]
        public PersistenceType PersistenceType { get; set; }
    }

    public class LimitOnCloseOrder
    {
        [JsonProperty(PropertyName = "liability")]
        public double Liability { get; set; }

        [JsonProperty(PropertyName = "price")]
        public double Price { get; set; }
    }

    /// <summary>
    /// What placeOrders, cancelOrders and replaceOrders report, with one instruction report per
    /// instruction.
    /// </summary>
    public class ExecutionReport<TStatus, TInstructionReport>
    {
        /// <summary>
        /// TStatus lets place, cancel and replace each use their own status enum while sharing the
        /// rest of the report's shape.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public TStatus Status { get; set; }

        /// <summary>
        /// Not nullable, so a reply without errorCode leaves this at the enum's default value.
        /// </summary>
        [JsonProperty(PropertyName = "errorCode")]
        public ExecutionReportErrorCode ErrorCode { get; set; }

        [JsonProperty(PropertyName = "marketId")]
        public string MarketId { get; set; }

        [JsonProperty(PropertyName = "instructionReports")]
        public List<TInstructionReport> InstructionReports { get; set; }
    }

    public class PlaceExecutionReport : ExecutionReport<ExecutionReportStatus, PlaceInstructionReport>
    {
    }

    public class CancelExecutionReport : ExecutionReport<CancelExecutionReportStatus, CancelInstructionReport>
    {
    }

    public class ReplaceExecutionReport : ExecutionReport<ReplaceExecutionReportStatus, ReplaceInstructionReport>
    {
    }

    /// <summary>
    /// The base for the per-instruction reports, holding the status and error code every kind
    /// shares.
    /// </summary>
    public class InstructionReport
    {
        [JsonProperty(PropertyName = "status")]
        public InstructionReportStatus Status { get; set; }

        [JsonProperty(PropertyName = "errorCode")]
        public InstructionReportErrorCode ErrorCode { get; set; }
    }

    public class PlaceInstructionReport : InstructionReport
    {
        /// <summary>
        /// The instruction as echoed in the reply. Its JsonIgnore fields, such as
        /// OriginalRequestPrice, come back at their defaults rather than at what was sent.
        /// </summary>
        [JsonProperty(PropertyName = "instruction")]
        public PlaceInstruction Instruction { get; set; }

        [JsonProperty(PropertyName = "betId")]
        public string BetId { get; set; }

        /// <summary>
        /// Null when the reply leaves it out.
        /// </summary>
        [JsonProperty(PropertyName = "placedDate")]
        public DateTime? PlacedDate { get; set; }
    }

    public class CancelInstruction
    {
        [JsonProperty(PropertyName = "betId")]
        public string BetId { get; set; }

        /// <summary>
        /// Null is left out of the request.
        /// </summary>
        [JsonProperty(PropertyName = "sizeReduction")]
        public double? SizeReduction { get; set; }
    }

    public class CancelInstructionReport : InstructionReport
    {
        [JsonProperty(PropertyName = "instruction")]
        public CancelInstruction Instruction { get; set; }

        [JsonProperty(PropertyName = "sizeCancelled")]
        public double SizeCancelled { get; set; }
    }

    /// <summary>
    /// Moves an existing bet to NewPrice. The answer is a ReplaceInstructionReport.
    /// </summary>
    public class ReplaceInstruction
    {
        [JsonProperty(PropertyName = "betId")]
        public string BetId { get; set; }

        [JsonProperty(PropertyName = "newPrice")]
        public double NewPrice { get; set; }
    }

    public class ReplaceInstructionReport : InstructionReport
    {
        /// <summary>
        /// Holds one report for each half of the replace: the cancel of the old bet and the place
        /// of the new one.
        /// </summary>
        [JsonProperty(PropertyName = "cancelInstructionReport")]
        public CancelInstructionReport CancelInstructionReport { get; set; }

        [JsonProperty(PropertyName = "placeInstructionReport")]
        public PlaceInstructionReport PlaceInstructionReport { get; set; }
    }

    /// <summary>
    /// Same values as ExecutionReportStatus: the status of a cancelOrders call.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CancelExecutionReportStatus
    {
        SUCCESS,
        FAILURE,
        PROCESSED_WITH_ERRORS,
        TIMEOUT
    }

    /// <summary>
    /// Same values as ExecutionReportStatus: the status of a replaceOrders call.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ReplaceExecutionReportStatus
    {
        SUCCESS,
        FAILURE,
        PROCESSED_WITH_ERRORS,
        TIMEOUT
    }

    /// <summary>
    /// Has no members, so deserializing into it keeps nothing from the reply.
    /// </summary>
    public class CurrentOrderSummaryReport
    {
    }

    /// <summary>
    /// An unsettled order. The Betdaq model and the simulator build these too; the simulated
    /// fills are kept beside the exchange's own fields.
    /// </summary>
    public class CurrentOrderSummary
    {
        [JsonProperty(PropertyName = "betId")]
        public string BetId { get; set; }

        [JsonProperty(PropertyName = "marketId")]
        public string MarketId { get; set; }

        [JsonProperty(PropertyName = "selectionId")]
        public long SelectionId { get; set; }

        [JsonProperty(PropertyName = "handicap")]
        public double Handicap { get; set; }

        /// <summary>
        /// Holds the requested price and size. What actually matched is reported in
        /// AveragePriceMatched and SizeMatched.
        /// </summary>
        [JsonProperty(PropertyName = "priceSize")]
        public PriceSize PriceSize { get; set; }

        [JsonProperty(PropertyName = "bspLiability")]
        public double? BspLiability { get; set; }

        [JsonProperty(PropertyName = "side")]
        public Side Side { get; set; }

        [JsonProperty(PropertyName = "status")]
        public OrderStatus Status { get; set; }

        [JsonProperty(PropertyName = "persistenceType")]
        public PersistenceType PersistenceType { get; set; }

        [JsonProperty(PropertyName = "orderType")]
        public OrderType OrderType { get; set; }

        [JsonProperty(PropertyName = "placedDate")]
        public DateTime? PlacedDate { get; set; }

        [JsonProperty(PropertyName = "averagePriceMatched")]
        public double? AveragePriceMatched { get; set; }

        /// <summary>
        /// These nullable sizes and dates stay null when the reply leaves them out, so readers must
        /// not treat null as zero.
        /// </summary>
        [JsonProperty(PropertyName = "sizeMatched")]
        public double? SizeMatched { get; set; }

        [JsonProperty(PropertyName = "sizeRemaining")]
        public double? SizeRemaining { get; set; }

        [JsonProperty(PropertyName = "matchedDate")]
        public DateTime? MatchedDate { get; set; }

        [JsonProperty(PropertyName = "sizeLapsed")]
        public double? SizeLapsed { get; set; }

        [JsonProperty(PropertyName = "sizeCancelled")]
        public double? SizeCancelled { get; set; }

        [JsonProperty(PropertyName = "sizeVoided")]
        public double? SizeVoided { get; set; }

        [JsonProperty(PropertyName = "regulatorAuthCode")]
        public string RegulatorAuthCode { get; set; }

        [JsonProperty(PropertyName = "regulatorCode")]
        public string RegulatorCode { get; set; }

        /// <summary>
        /// Untagged, so these keep their own names when the object is written to or read from JSON.
        /// Together with SimulatedOrderPlacedInLiveMode they decide DisplayOrder.
        /// </summary>
        public bool SimulatedOrder { get; set; }
        public bool SimulatedOrderPlacedInLiveMode { get; set; }

        /// <summary>
        /// The simulator's fills: the sum of price × size matched, and the sum of sizes matched.
        /// </summary>
        public double BetSimMatchedPrices { get; set; }
        public double BetSimMatchedSizes { get; set; }

        /// <summary>
        /// Example: fills of 10 at 3.0 and 20 at 2.5 give prices 30 + 50 = 80 and sizes 30, so the
        /// average is 80 / 30 ≈ 2.67. With nothing matched the result is 0 rather than a division
        /// by zero.
        /// </summary>
        public double BetSimAveragePriceMatched => BetSimMatchedSizes > 0 ? BetSimMatchedPrices / BetSimMatchedSizes : 0;

        /// <summary>
        /// Live mode shows real orders and simulated ones placed while live; simulator mode shows
        /// simulated orders only.
        /// </summary>
        public bool DisplayOrder(bool isBettingLive) => isBettingLive ? SimulatedOrderPlacedInLiveMode || !SimulatedOrder : SimulatedOrder;
    }

    public class ClearedOrderSummaryReport
    {
        [JsonProperty(PropertyName = "clearedOrders")]
        public List<ClearedOrderSummary> ClearedOrders { get; set; }
    }

    /// <summary>
    /// A settled order, from listClearedOrders, the Betdaq model or the simulator. It is also
    /// stored in the staking history JSON.
    /// </summary>
    public class ClearedOrderSummary
    {
        [JsonProperty(PropertyName = "eventTypeId")]
        public string EventTypeId { get; set; }

        [JsonProperty(PropertyName = "eventId")]
        public string EventId { get; set; }

        [JsonProperty(PropertyName = "marketId")]
        public string MarketId { get; set; }

        [JsonProperty(PropertyName = "selectionId")]
        public long SelectionId { get; set; }

        [JsonProperty(PropertyName = "handicap")]
        public string Handicap { get; set; }

        [JsonProperty(PropertyName = "betId")]
        public string BetId { get; set; }

        /// <summary>
        /// Not nullable, so a missing date holds DateTime.MinValue, which ToCSVString writes as
        /// 0001-01-01T00:00:00.0000000.
        /// </summary>
        [JsonProperty(PropertyName = "placedDate")]
        public DateTime PlacedDate { get; set; }

        [JsonProperty(PropertyName = "persistenceType")]
        public PersistenceType PersistenceType { get; set; }

        [JsonProperty(PropertyName = "orderType")]
        public OrderType OrderType { get; set; }

        [JsonProperty(PropertyName = "side")]
        public Side Side { get; set; }

        [JsonProperty(PropertyName = "priceRequested")]
        public double PriceRequested { get; set; }

        [JsonProperty(PropertyName = "settledDate")]
        public DateTime SettledDate { get; set; }

        [JsonProperty(PropertyName = "betCount")]
        public int BetCount { get; set; }

        [JsonProperty(PropertyName = "commission")]
        public double Commission { get; set; }

        [JsonProperty(PropertyName = "priceMatched")]
        public double PriceMatched { get; set; }

        [JsonProperty(PropertyName = "priceReduced")]
        public bool PriceReduced { get; set; }

        [JsonProperty(PropertyName = "sizeSettled")]
        public double SizeSettled { get; set; }

        [JsonProperty(PropertyName = "profit")]
        public double Profit { get; set; }

        [JsonProperty(PropertyName = "sizeCancelled")]
        public double SizeCancelled { get; set; }

        /// <summary>
        /// Untagged, so these keep their own names in the staking history JSON.
        /// </summary>
        public string SystemName { get; set; }
        public bool SimulatedOrder { get; set; }
        public bool SimulatedOrderPlacedInLiveMode { get; set; }

        /// <summary>
        /// Settled by ProvisionalResult from the favourite, before the exchange's result.
        /// </summary>
        public bool ProvisionalResult { get; set; }
        /// <summary>
        /// Set by the application. The reply's Profit is kept alongside it, unchanged.
        /// </summary>
        public double ProfitAfterCommission { get; set; }
        public double BetdaqOrderCommissionRate { get; set; }

        /// <summary>
        /// Same rule as in CurrentOrderSummary. Example: a real order shows only when live. A
        /// simulated order placed in live mode shows when live because of its flag, and also in
        /// simulator mode because SimulatedOrder is true.
        /// </summary>
        public bool DisplayOrder(bool isBettingLive) => isBettingLive ? SimulatedOrderPlacedInLiveMode || !SimulatedOrder : SimulatedOrder;

        /// <summary>
        /// The header ends in a newline, so it can be joined directly with ToCSVString lines. Its
        /// column order must stay in step with the values array there.
        /// </summary>
        public string CSVFieldNames() =>
            "EventTypeId,EventId,MarketId,SelectionId,Handicap,BetId,PlacedDate,PersistenceType,OrderType,Side,PriceRequested," +
            "SettledDate,BetCount,Commission,PriceMatched,PriceReduced,SizeSettled,Profit,SizeCancelled" + Environment.NewLine;

        /// <summary>
        /// One CSV line in CSVFieldNames order, with invariant numbers and ISO dates.
        /// </summary>
        public string ToCSVString()
        {
            // Putting every field in one object array lets a single formatter handle strings,
            // numbers, enums, bools and dates. A null string becomes an empty field, because
            // Convert.ToString returns an empty string for null.
            var values = new object[] { EventTypeId, EventId, MarketId, SelectionId, Handicap, BetId, PlacedDate, PersistenceType, OrderType, Side,
                PriceRequested, SettledDate, BetCount, Commission, PriceMatched, PriceReduced, SizeSettled, Profit, SizeCancelled };
            // Dates use the round-trip "o" format and everything else the invariant culture, so
            // 2.5 stays 2.5 on a machine that uses a comma decimal separator. Enums print by name
            // and bools as True or False.
            return string.Join(",", values.Select(v => v is DateTime date ? date.ToString("o") : Convert.ToString(v, CultureInfo.InvariantCulture))) + Environment.NewLine;
        }
    }
}
