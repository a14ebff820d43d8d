/*
 * Lists the levels cleared orders can be grouped by, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BetBotPro.Models.Betfair.Methods
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum GroupBy
    {
        EVENT_TYPE,
        EVENT,
        MARKET,
        SIDE,
        BET
    }
}
