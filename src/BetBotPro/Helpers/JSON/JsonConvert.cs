/*
 * Turns JSON-RPC requests into text and reads typed replies back, with one shared settings object
 * for both directions. Requests leave out null members, and dates are handled as UTC. A caller
 * fills a JsonRequest with a method and params, writes it with Export, then reads the reply with
 * Import<T> and checks HasError before using Result.
 */
using BetBotPro.Models.Betfair.Methods;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace BetBotPro.Helpers.JSON
{
    /// <summary>
    /// JSON-RPC 2.0 text for the Betfair API-NG calls of JsonRpcClient, through Newtonsoft.Json.
    /// Null members are left out of requests.
    /// </summary>
    public static class JsonConvert
    {
        /// <summary>
        /// NullValueHandling.Ignore also applies when reading, so a JSON null leaves a member at
        /// its initial value.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        };

        public static string Serialize(object value) => Newtonsoft.Json.JsonConvert.SerializeObject(value, settings);

        public static void Export(JsonRequest request, TextWriter writer)
        {
            JsonSerializer.Create(settings).Serialize(writer, request);
        }

        public static JsonResponse<T> Import<T>(TextReader reader)
        {
            // CloseInput is false, so disposing the JsonTextReader leaves the caller's reader open
            // for the caller to close.
            using (var jsonReader = new JsonTextReader(reader) { CloseInput = false })
                return JsonSerializer.Create(settings).Deserialize<JsonResponse<T>>(jsonReader);
        }
    }

    public class JsonRequest
    {
        /// <summary>
        /// Newtonsoft writes get-only public properties, so every request carries version 2.0 even
        /// though it cannot be set.
        /// </summary>
        [JsonProperty(PropertyName = "jsonrpc")]
        public string JsonRpc { get; } = "2.0";

        [JsonProperty(PropertyName = "method")]
        public string Method { get; set; }

        [JsonProperty(PropertyName = "params")]
        public IDictionary<string, object> Params { get; set; }

        /// <summary>
        /// The id defaults to 1, and Import does not compare the reply's id against it.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; } = 1;
    }

    public class JsonResponse<T>
    {
        [JsonProperty(PropertyName = "result")]
        public T Result { get; set; }

        [JsonProperty(PropertyName = "error")]
        public ApiNgError Error { get; set; }

        /// <summary>
        /// JsonIgnore keeps HasError out of any JSON written from this object. It is true whenever
        /// the reply held an error object, whatever Result holds.
        /// </summary>
        [JsonIgnore]
        public bool HasError => Error != null;
    }
}
