/*
 * Lists the error codes and overall statuses an order execution report can carry. Both enums
 * serialize as their member names, so renaming a member changes the JSON text it reads and writes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BetBotPro.Models.Betfair.Methods
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ExecutionReportErrorCode
    {
        ERROR_IN_MATCHER,
        PROCESSED_WITH_ERRORS,
        BET_ACTION_ERROR,
        INVALID_ACCOUNT_STATE,
        INVALID_WALLET_STATUS,
        INSUFFICIENT_FUNDS,
        LOSS_LIMIT_EXCEEDED,
        MARKET_SUSPENDED,
        MARKET_NOT_OPEN_FOR_BETTING,
        DUPLICATE_TRANSACTION,
        INVALID_ORDER,
        INVALID_MARKET_ID,
        PERMISSION_DENIED,
        DUPLICATE_BETIDS,
        NO_ACTION_REQUIRED,
        SERVICE_UNAVAILABLE,
        REJECTED_BY_REGULATOR
    }

    /// <summary>
    /// PROCESSED_WITH_ERRORS appears in both enums, so the same text can parse into either type
    /// depending on the target property.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ExecutionReportStatus
    {
        SUCCESS,
        FAILURE,
        PROCESSED_WITH_ERRORS,
        TIMEOUT
    }
}
