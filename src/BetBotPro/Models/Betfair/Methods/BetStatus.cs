/*
 * Lists bet outcome statuses, serialized to JSON as their member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BetBotPro.Models.Betfair.Methods
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BetStatus
    {
        SETTLED,
        VOIDED,
        LAPSED,
        CANCELLED
    }
}
