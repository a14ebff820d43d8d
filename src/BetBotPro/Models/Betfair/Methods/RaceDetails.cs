using Newtonsoft.Json;

namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// JSON payload of one race update, mapped from camelCase keys. MeetingId and RaceId together
    /// identify the cached market; neither is enough alone. LastUpdated is a non-nullable DateTime,
    /// so a key missing from the JSON leaves DateTime.MinValue rather than null.
    /// </summary>
    public class RaceDetails
    {
        /// <summary>
        /// MeetingId, event id of race meeting, as passed in the market catalogue
        /// This & raceId are used to uniquely identify the markets within the cache
        /// such that an individual market from the cache can be updated and pushed out to the requestor
        /// </summary>
        [JsonProperty(PropertyName = "meetingId")]
        public string MeetingId { get; set; }


        /// <summary>
        /// Race id of the race being updated
        /// This & meetingId are used to uniquely identify the markets within the cache
        /// such that an individual market from the cache can be updated and pushed out to the requestor
        /// </summary>
        [JsonProperty(PropertyName = "raceId")]
        public string RaceId { get; set; }


        /// <summary>
        /// Race status, matches the update to a given state within the application
        /// </summary>
        [JsonProperty(PropertyName = "raceStatus")]
        public RaceStatus RaceStatus { get; set; }


        /// <summary>
        /// Timestamp of the race update from the feed
        /// </summary>
        [JsonProperty(PropertyName = "lastUpdated")]
        public System.DateTime LastUpdated { get; set; }


        /// <summary>
        /// Status code of the race update; when race is no longer valid e.g. market closed/not found
        /// client should unsubscribe from cache; matches feeds in line with how markets are no longer
        /// available if an update comes through with a status of anything but SUCCESS 
        /// </summary>
        [JsonProperty(PropertyName = "responseCode")]
        public ResponseCode ResponseCode { get; set; }
    }

}
