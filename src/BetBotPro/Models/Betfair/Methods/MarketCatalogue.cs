/*
 * Models the descriptive side of a market: its name, start time, rules, runners and the event,
 * event type and competition it belongs to. It also holds the small wrapper types that list calls
 * return, and the filter and time range used to request them. Tagged properties map to API names.
 * Untagged ones, such as MarketStatus, PlaceNumberOfWinners and the import names, are set by the
 * application. ActualMarketStartTime is the value to use wherever the current start time matters.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// listMarketCatalogue result. The Betdaq model builds these too, from Betdaq events.
    /// </summary>
    public class MarketCatalogue
    {
        [JsonProperty(PropertyName = "marketId")]
        public string MarketId { get; set; }

        [JsonProperty(PropertyName = "marketName")]
        public string MarketName { get; set; }

        /// <summary>
        /// Not nullable, so a catalogue without a start time holds DateTime.MinValue. JsonConvert's
        /// settings read it as UTC.
        /// </summary>
        [JsonProperty(PropertyName = "marketStartTime")]
        public DateTime MarketStartTime { get; set; }

        /// <summary>
        /// The start time the stream's market definition reports when it differs from the
        /// catalogue's.
        /// </summary>
        public DateTime? AmmendedMarketStartTime { get; set; }

        /// <summary>
        /// Example: a catalogue start of 14:00 with no amended time gives 14:00. Once an amended
        /// 14:05 is set, 14:05 is returned until the field is cleared to null.
        /// </summary>
        public DateTime ActualMarketStartTime => AmmendedMarketStartTime ?? MarketStartTime;

        [JsonProperty(PropertyName = "description")]
        public MarketDescription Description { get; set; }

        [JsonProperty(PropertyName = "totalMatched")]
        public double TotalMatched { get; set; }

        /// <summary>
        /// Null when the reply leaves the runners out. Readers must check for null before
        /// enumerating.
        /// </summary>
        [JsonProperty(PropertyName = "runners")]
        public List<RunnerDescription> Runners { get; set; }

        [JsonProperty(PropertyName = "eventType")]
        public EventType EventType { get; set; }

        [JsonProperty(PropertyName = "competition")]
        public Competition Competition { get; set; }

        [JsonProperty(PropertyName = "event")]
        public Event Event { get; set; }

        public bool IsMarketDataDelayed { get; set; }

        /// <summary>
        /// A plain string here, unlike the MarketStatus enum on MarketBook.
        /// </summary>
        public string MarketStatus { get; set; }

        public int PlaceNumberOfWinners { get; set; }

        /// <summary>
        /// A separate list from Runners, holding descriptions that carry RunnerNameForImport.
        /// </summary>
        public List<RunnerDescription> RunnerNamesForImport { get; set; }
    }

    public class MarketDescription
    {
        [JsonProperty(PropertyName = "persistenceEnabled")]
        public bool IsPersistenceEnabled { get; set; }

        [JsonProperty(PropertyName = "bspMarket")]
        public bool IsBspMarket { get; set; }

        /// <summary>
        /// Not nullable, so a missing value is DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "marketTime")]
        public DateTime MarketTime { get; set; }

        [JsonProperty(PropertyName = "bettingType")]
        public MarketBettingType BettingType { get; set; }

        [JsonProperty(PropertyName = "turnInPlayEnabled")]
        public bool IsTurnInPlayEnabled { get; set; }

        [JsonProperty(PropertyName = "marketType")]
        public string MarketType { get; set; }

        [JsonProperty(PropertyName = "regulator")]
        public string Regulator { get; set; }

        /// <summary>
        /// Not nullable, so a missing base rate reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "marketBaseRate")]
        public double MarketBaseRate { get; set; }

        [JsonProperty(PropertyName = "discountAllowed")]
        public bool IsDiscountAllowed { get; set; }

        [JsonProperty(PropertyName = "rules")]
        public string Rules { get; set; }

        /// <summary>
        /// Null when the reply leaves it out.
        /// </summary>
        [JsonProperty(PropertyName = "eachWayDivisor")]
        public double? EachWayDivisor { get; set; }
    }

    public class RunnerDescription
    {
        [JsonProperty(PropertyName = "selectionId")]
        public long SelectionId { get; set; }

        [JsonProperty(PropertyName = "runnerName")]
        public string RunnerName { get; set; }

        [JsonProperty(PropertyName = "handicap")]
        public double Handicap { get; set; }

        [JsonProperty(PropertyName = "sortPriority")]
        public int SortPriority { get; set; }

        /// <summary>
        /// Name and value pairs as the reply gives them. The dictionary is null when the reply has
        /// no metadata.
        /// </summary>
        [JsonProperty(PropertyName = "metadata")]
        public Dictionary<string, string> Metadata { get; set; }

        /// <summary>
        /// The runner's name as an imported selections file writes it.
        /// </summary>
        public string RunnerNameForImport { get; set; }
    }

    public class Event
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "countryCode")]
        public string CountryCode { get; set; }

        [JsonProperty(PropertyName = "venue")]
        public string Venue { get; set; }
    }

    public class EventType
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }

    public class Competition
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// The element type of a list reply that wraps each event type in its own object.
    /// </summary>
    public class EventTypeResult
    {
        [JsonProperty(PropertyName = "eventType")]
        public EventType EventType { get; set; }
    }

    /// <summary>
    /// The element type of a list reply that wraps each competition in its own object.
    /// </summary>
    public class CompetitionResult
    {
        [JsonProperty(PropertyName = "competition")]
        public Competition Competition { get; set; }
    }

    public class MarketFilter
    {
        /// <summary>
        /// A set, so duplicate ids collapse before the request is sent. It is written as a JSON
        /// array, or left out entirely when null under JsonConvert's settings.
        /// </summary>
        [JsonProperty(PropertyName = "marketIds")]
        public ISet<string> MarketIds { get; set; }
    }

    public class TimeRange
    {
        /// <summary>
        /// Either end may be null, and JsonConvert's settings then leave that end out of the
        /// request.
        /// </summary>
        [JsonProperty(PropertyName = "from")]
        public DateTime? From { get; set; }

        [JsonProperty(PropertyName = "to")]
        public DateTime? To { get; set; }
    }
}
