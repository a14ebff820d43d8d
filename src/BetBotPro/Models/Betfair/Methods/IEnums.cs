/*
 * Defines the fixed string vocabularies exchanged with the betting exchange API as C# enums. Every
 * enum carries StringEnumConverter, so Json.NET writes and reads each value as its member name,
 * for example Side.LAY as "LAY", rather than as its integer. The member names are therefore the
 * wire format: they must match the service's spelling exactly, and renaming a member changes both
 * what is sent and what can be parsed back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// Without this attribute Json.NET writes the integer position, so LINE would go out as 1
    /// rather than "LINE"; every enum below repeats the attribute for that reason.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MarketBettingType
    {
        /// <summary>
        /// ODDS comes first, so it equals default(MarketBettingType), the value an unset field of
        /// this type holds.
        /// </summary>
        ODDS,
        LINE,
        RANGE,
        ASIAN_HANDICAP_DOUBLE_LINE,
        ASIAN_HANDICAP_SINGLE_LINE,
        FIXED_ODDS
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum MarketProjection
    {
        COMPETITION,
        EVENT,
        EVENT_TYPE,
        MARKET_DESCRIPTION,
        RUNNER_DESCRIPTION,
        RUNNER_METADATA,
        MARKET_START_TIME,
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum MarketSort
    {
        MINIMUM_TRADED,
        MAXIMUM_TRADED,
        MINIMUM_AVAILABLE,
        MAXIMUM_AVAILABLE,
        FIRST_TO_START,
        LAST_TO_START
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum MarketStatus
    {
        /// <summary>
        /// INACTIVE is 0, so a MarketStatus that is never assigned, or is absent from the JSON,
        /// reads as INACTIVE rather than OPEN.
        /// </summary>
        INACTIVE,
        OPEN,
        SUSPENDED,
        CLOSED
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum MatchProjection
    {
        NO_ROLLUP,
        ROLLED_UP_BY_PRICE,
        ROLLED_UP_BY_AVG_PRICE
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum OrderBy
    {
        BY_BET,
        BY_MARKET,
        BY_MATCH_TIME,
        BY_PLACE_TIME,
        BY_SETTLED_TIME,
        BY_VOID_TIME
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum OrderProjection
    {
        ALL,
        EXECUTABLE,
        EXECUTION_COMPLETE
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum OrderStatus
    {
        /// <summary>
        /// These names also exist in OrderProjection with other numbers: EXECUTION_COMPLETE is 0
        /// here and 2 there, so convert between the two enums by name, never by integer cast.
        /// </summary>
        EXECUTION_COMPLETE,
        EXECUTABLE
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum OrderType
    {
        LIMIT,
        LIMIT_ON_CLOSE,
        MARKET_ON_CLOSE
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Side
    {
        /// <summary>
        /// BACK is 0, so a Side left unset counts as a back bet.
        /// </summary>
        BACK,
        LAY
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum PersistenceType
    {
        LAPSE,
        PERSIST,
        /// <summary>
        /// This shares its name with OrderType.MARKET_ON_CLOSE; the same JSON string becomes a
        /// member of whichever enum the target property declares.
        /// </summary>
        MARKET_ON_CLOSE,
        KEEP
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum PriceData
    {
        SP_AVAILABLE,
        SP_TRADED,
        EX_BEST_OFFERS,
        EX_ALL_OFFERS,
        EX_TRADED
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum RollUpModel
    {
        STAKE,
        PAYOUT,
        MANAGED_LIABILITY,
        NONE
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum RunnerStatus
    {
        ACTIVE,
        WINNER,
        LOSER,
        REMOVED_VACANT,
        REMOVED,
        HIDDEN
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum SortDir
    {
        EARLIEST_TO_LATEST,
        LATEST_TO_EARLIEST
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum SubscriptionStatus
    {
        ALL,
        ACTIVATED,
        UNACTIVATED,
        CANCELLED,
        EXPIRED,
        ERROR
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResponseCode
    {
        OK,
        NO_NEW_UPDATES,
        NO_LIVE_DATA_AVAILABLE,
        SERVICE_UNAVAILABLE,
        UNEXPECTED_ERROR,
        LIVE_DATA_TEMPORARILY_UNAVAILABLE
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum InstructionReportStatus
    {
        /// <summary>
        /// SUCCESS is 0, so a report whose status property is missing from the JSON still reads as
        /// SUCCESS.
        /// </summary>
        SUCCESS,
        FAILURE,
        TIMEOUT
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum InstructionReportErrorCode
    {
        /// <summary>
        /// StringEnumConverter makes deserialization throw on a string not listed here, so every
        /// error code the service can return needs a matching member.
        /// </summary>
        INVALID_BET_SIZE,
        INVALID_RUNNER,
        BET_TAKEN_OR_LAPSED,
        BET_IN_PROGRESS,
        RUNNER_REMOVED,
        MARKET_NOT_OPEN_FOR_BETTING,
        LOSS_LIMIT_EXCEEDED,
        MARKET_NOT_OPEN_FOR_BSP_BETTING,
        INVALID_PRICE_EDIT,
        INVALID_ODDS,
        INSUFFICIENT_FUNDS,
        INVALID_PERSISTENCE_TYPE,
        ERROR_IN_MATCHER,
        INVALID_BACK_LAY_COMBINATION,
        ERROR_IN_ORDER,
        INVALID_BID_TYPE,
        INVALID_BET_ID,
        CANCELLED_NOT_PLACED,
        RELATED_ACTION_FAILED,
        NO_ACTION_REQUIRED,
        INVALID_PROFIT_RATIO,
        TIME_IN_FORCE_CONFLICT,
        UNEXPECTED_PERSISTENCE_TYPE,
        INVALID_ORDER_TYPE,
        UNEXPECTED_MIN_FILL_SIZE,
        INVALID_CUSTOMER_ORDER_REF,
        INVALID_MIN_FILL_SIZE,
        BET_LAPSED_PRICE_IMPROVEMENT_TOO_LARGE
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Status
    {
        SUCCESS,
        FAILED
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Wallet
    {
        /// <summary>
        /// UK is 0 and therefore the default Wallet.
        /// </summary>
        UK,
        AUSTRALIAN
    }


}
