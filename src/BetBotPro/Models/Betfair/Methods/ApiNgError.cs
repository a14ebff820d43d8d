using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// The "error" member of a JSON-RPC response. Data carries the APINGException (or
    /// AccountAPINGException) object whose errorDetails is Detail.
    /// </summary>
    public class ApiNgError
    {
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "data")]
        public JObject Data { get; set; }

        public string Detail => Data?.SelectToken("$..errorDetails")?.ToString();

        public override string ToString() => $"{Code} {Message}";
    }
}
