// Stand-in for Betfair's exchange stream client (stubs/, see README.md): the stream's JSON message
// types (namespace Betfair.ESASwagger.Model), written from the BetBotPro callers. Property names map
// to the wire names by the camel-case naming in Client.Json; enum values carry their wire text.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Betfair.ESASwagger.Model
{
    public class MarketFilter
    {
        public List<string> MarketIds { get; set; }
    }

    public class MarketDataFilter
    {
        public enum FieldsEnum
        {
            [EnumMember(Value = "EX_BEST_OFFERS_DISP")] ExBestOffersDisp,
            [EnumMember(Value = "EX_BEST_OFFERS")] ExBestOffers,
            [EnumMember(Value = "EX_TRADED")] ExTraded,
            [EnumMember(Value = "EX_TRADED_VOL")] ExTradedVol,
            [EnumMember(Value = "EX_LTP")] ExLtp,
            [EnumMember(Value = "EX_MARKET_DEF")] ExMarketDef,
            [EnumMember(Value = "SP_TRADED")] SpTraded,
            [EnumMember(Value = "SP_PROJECTED")] SpProjected
        }

        public int? LadderLevels { get; set; }
        public List<FieldsEnum?> Fields { get; set; }
    }

    /// <summary>
    /// The market subscription request (the client adds op and id when it sends it).
    /// </summary>
    public class MarketSubscriptionMessage
    {
        public MarketFilter MarketFilter { get; set; }
        public MarketDataFilter MarketDataFilter { get; set; }
        public long? HeartbeatMs { get; set; }
    }

    public class MarketDefinition
    {
        public enum StatusEnum
        {
            [EnumMember(Value = "INACTIVE")] Inactive,
            [EnumMember(Value = "OPEN")] Open,
            [EnumMember(Value = "SUSPENDED")] Suspended,
            [EnumMember(Value = "CLOSED")] Closed
        }

        public StatusEnum? Status { get; set; }
        public bool? InPlay { get; set; }
        public bool? BspReconciled { get; set; }
        public bool? TurnInPlayEnabled { get; set; }
        public DateTime? MarketTime { get; set; }
        public string MarketType { get; set; }
        public string EventId { get; set; }
        public string EventTypeId { get; set; }
        public int? NumberOfActiveRunners { get; set; }
        public int? NumberOfWinners { get; set; }
        public double? EachWayDivisor { get; set; }
        public List<RunnerDefinition> Runners { get; set; }

        internal MarketDefinition Clone()
        {
            var copy = (MarketDefinition)MemberwiseClone();
            copy.Runners = Runners?.ConvertAll(runner => runner.Clone());
            return copy;
        }
    }

    public class RunnerDefinition
    {
        public enum StatusEnum
        {
            [EnumMember(Value = "ACTIVE")] Active,
            [EnumMember(Value = "WINNER")] Winner,
            [EnumMember(Value = "LOSER")] Loser,
            [EnumMember(Value = "PLACED")] Placed,
            [EnumMember(Value = "REMOVED_VACANT")] RemovedVacant,
            [EnumMember(Value = "REMOVED")] Removed,
            [EnumMember(Value = "HIDDEN")] Hidden
        }

        public long? Id { get; set; }
        public double? Hc { get; set; }
        public int? SortPriority { get; set; }
        public StatusEnum? Status { get; set; }
        public double? Bsp { get; set; }

        internal RunnerDefinition Clone() => (RunnerDefinition)MemberwiseClone();
    }

    /// <summary>
    /// One order as the order stream sends it (sizes and prices in the account currency, dates in
    /// Unix milliseconds). MarketId, SelectionId, Updated and the BetSim fields are the program's
    /// own: set by the model, and by its simulator for orders it never sends to the exchange.
    /// </summary>
    public class Order
    {
        // Member order follows the program's Side, PersistenceType and OrderType enums, whose
        // values are cast into these.
        public enum SideEnum { [EnumMember(Value = "B")] B, [EnumMember(Value = "L")] L }
        public enum PtEnum { [EnumMember(Value = "L")] L, [EnumMember(Value = "P")] P, [EnumMember(Value = "MOC")] Moc }
        public enum OtEnum { [EnumMember(Value = "L")] L, [EnumMember(Value = "LOC")] Loc, [EnumMember(Value = "MOC")] Moc }
        public enum StatusEnum { [EnumMember(Value = "E")] E, [EnumMember(Value = "EC")] Ec }

        public string Id { get; set; }
        public double? P { get; set; }
        public double? S { get; set; }
        public double? Bsp { get; set; }
        public SideEnum? Side { get; set; }
        public StatusEnum? Status { get; set; }
        public PtEnum? Pt { get; set; }
        public OtEnum? Ot { get; set; }
        public long? Pd { get; set; }
        public long? Md { get; set; }
        public double? Avp { get; set; }
        public double? Sm { get; set; }
        public double? Sr { get; set; }
        public double? Sl { get; set; }
        public double? Sc { get; set; }
        public double? Sv { get; set; }
        public string Rac { get; set; }
        public string Rc { get; set; }

        public string MarketId { get; set; }
        public long SelectionId { get; set; }
        public DateTime Updated { get; set; }
        public bool SimulatedOrder { get; set; }
        public bool SimulatedOrderPlacedInLiveMode { get; set; }
        /// <summary>Sum of price × size over the simulated fills.</summary>
        public double BetSimMatchedPrices { get; set; }
        /// <summary>Sum of the simulated fill sizes.</summary>
        public double BetSimMatchedSizes { get; set; }

        [JsonIgnore]
        public double BetSimAveragePriceMatched => BetSimMatchedSizes > 0 ? BetSimMatchedPrices / BetSimMatchedSizes : 0;

        /// <summary>In live mode real orders and simulated ones placed live show; otherwise only simulated ones.</summary>
        public bool DisplayOrder(bool isBettingLive) => isBettingLive ? SimulatedOrderPlacedInLiveMode || !SimulatedOrder : SimulatedOrder;
    }

    // Change messages received from the stream ("mcm" and "ocm"). Ladders are lists of
    // [level, price, size] (the best-offer ladders) or [price, size] (the others).

    public class MarketChange
    {
        public string Id { get; set; }
        public bool? Img { get; set; }
        public double? Tv { get; set; }
        public MarketDefinition MarketDefinition { get; set; }
        public List<RunnerChange> Rc { get; set; }
    }

    public class RunnerChange
    {
        public long Id { get; set; }
        public double? Hc { get; set; }
        public double? Ltp { get; set; }
        public double? Tv { get; set; }
        public double? Spn { get; set; }
        public List<List<double>> Batb { get; set; }
        public List<List<double>> Batl { get; set; }
        public List<List<double>> Bdatb { get; set; }
        public List<List<double>> Bdatl { get; set; }
        public List<List<double>> Spb { get; set; }
    }

    public class OrderMarketChange
    {
        public string Id { get; set; }
        public bool? FullImage { get; set; }
        public bool? Closed { get; set; }
        public List<OrderRunnerChange> Orc { get; set; }
    }

    public class OrderRunnerChange
    {
        public long Id { get; set; }
        public double? Hc { get; set; }
        public bool? FullImage { get; set; }
        public List<Order> Uo { get; set; }
    }
}
