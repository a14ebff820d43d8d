/*
 * Holds one market's display state for a bound view, where each settable property keeps a backing
 * field and raises a change notification only when the new value differs. A few setters do more.
 * EventTypeName, Country and FlagStatus each read a matching PNG from the Content folder into a
 * byte array property. StartTime, LocalTimeOffset, RaceStatus and Inplay also announce the
 * computed property that depends on them. ProfitLoss drives IsProfit, and DisplayName builds a
 * label from the event, venue and market fields on every read.
 */
using BetBotPro.Helpers;
using BetBotPro.Models.Betfair.Methods;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace BetBotPro.ViewModels
{
    public class EventData : NotifyPropertyBase
    {
        public EventData()
        {
            // Created here so BetData is not null right after construction; replacing it later
            // through the setter announces the new collection instance to the view.
            BetData = new ObservableCollection<EventBetData>();
        }

        private ObservableCollection<EventBetData> betData;
        public ObservableCollection<EventBetData> BetData { get => betData; set { if (betData != value) { betData = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.BetData)); } } }
        private bool isImportedSelection;
        public bool IsImportedSelection { get => isImportedSelection; set { if (isImportedSelection != value) { isImportedSelection = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.IsImportedSelection)); } } }
        private bool bettingActive;
        public bool BettingActive { get => bettingActive; set { if (bettingActive != value) { bettingActive = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.BettingActive)); } } }
        private DateTime startTime;
        /// <summary>
        /// Also announces LocalStartTime, because that value is computed from StartTime and has no
        /// setter of its own to raise it.
        /// </summary>
        public DateTime StartTime { get => startTime; set { if (startTime != value) { startTime = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.StartTime)); OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.LocalStartTime));} } }
        private int localTimeOffset;
        /// <summary>
        /// The offset is a whole number of hours that feeds LocalStartTime, so that property is
        /// announced too.
        /// </summary>
        public int LocalTimeOffset { get => localTimeOffset; set { if (localTimeOffset != value) { localTimeOffset = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.LocalTimeOffset)); OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.LocalStartTime));} } }
        /// <summary>
        /// Converts StartTime to the machine's local time, then shifts it by LocalTimeOffset hours.
        /// For example, 14:00 UTC on a machine at UTC+1 gives 15:00, and an offset of -1 brings it
        /// back to 14:00. ToLocalTime treats a StartTime whose Kind is Unspecified as UTC.
        /// </summary>
        public DateTime LocalStartTime => StartTime.ToLocalTime().AddHours(LocalTimeOffset);
        public DateTime StartTimeSort => StartTime;
        private string eventTypeName;
        public string EventTypeName { get => eventTypeName; set { if (eventTypeName != value) { eventTypeName = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.EventTypeName)); LoadEventTypeNameImage(eventTypeName); } } }
        /// <summary>
        /// Looks for Content/Sports/&lt;name&gt;.png relative to the current working directory;
        /// when no such file exists, the previous EventTypeNameImage is kept rather than cleared.
        /// </summary>
        void LoadEventTypeNameImage(string eventTypeName)
        {
            var path = $"Content/Sports/{eventTypeName}.png";
            if (File.Exists(path))
                EventTypeNameImage = File.ReadAllBytes(path);
        }
        private byte[] eventTypeNameImage;
        /// <summary>
        /// Arrays compare by reference, so reading the same file again yields a new array and still
        /// raises a notification.
        /// </summary>
        public byte[] EventTypeNameImage { get => eventTypeNameImage; set { if (eventTypeNameImage != value) { eventTypeNameImage = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.EventTypeNameImage)); } } }
        private string eventName;
        public string EventName { get => eventName; set { if (eventName != value) { eventName = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.EventName)); } } }
        private string country;
        public string Country { get => country; set { if (country != value) { country = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.Country)); LoadCountryImage(country); } } }
        private string venue;
        public string Venue { get => venue; set { if (venue != value) { venue = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.Venue)); } } }
        /// <summary>
        /// Flags come from Content/Flags/&lt;country&gt;.png, the same folder LoadStatusImage uses;
        /// a missing file leaves CountryImage as it was.
        /// </summary>
        void LoadCountryImage(string country)
        {
            var path = $"Content/Flags/{country}.png";
            if (File.Exists(path))
                CountryImage = File.ReadAllBytes(path);
        }
        private byte[] countryImage;
        public byte[] CountryImage { get => countryImage; set { if (countryImage != value) { countryImage = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.CountryImage)); } } }
        private string flagStatus;
        public string FlagStatus { get => flagStatus; set { if (flagStatus != value) { flagStatus = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.FlagStatus)); LoadStatusImage(flagStatus); } } }
        /// <summary>
        /// Unlike the other two loaders, a missing file sets StatusImage to null, so a status with
        /// no matching picture removes the old one.
        /// </summary>
        void LoadStatusImage(string status)
        {
            var path = $"Content/Flags/{status}.png";
            if (File.Exists(path))
                StatusImage = File.ReadAllBytes(path);
            else
                StatusImage = null;
        }
        private byte[] statusImage;
        public byte[] StatusImage { get => statusImage; set { if (statusImage != value) { statusImage = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.StatusImage)); } } }
        private string marketName;
        public string MarketName { get => marketName; set { if (marketName != value) { marketName = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.MarketName)); } } }
        private string marketType;
        public string MarketType { get => marketType; set { if (marketType != value) { marketType = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.MarketType)); } } }
        private string raceName;
        public string RaceName { get => raceName; set { if (raceName != value) { raceName = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.RaceName)); } } }
        private string status;
        public string Status { get => status; set { if (status != value) { status = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.Status)); } } }
        private string raceStatus;
        /// <summary>
        /// RaceStatus and Inplay both feed RaceStatusDisplay, so each of their setters announces
        /// it.
        /// </summary>
        public string RaceStatus { get => raceStatus; set { if (raceStatus != value) { raceStatus = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.RaceStatus)); OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.RaceStatusDisplay)); } } }
        private string inplay;
        public string Inplay { get => inplay; set { if (inplay != value) { inplay = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.Inplay)); OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.RaceStatusDisplay)); } } }
        /// <summary>
        /// Shows Inplay when it is non-empty and RaceStatus is neither RESULT nor FINALRESULT, and
        /// shows RaceStatus otherwise. For example, Inplay "IP" with RaceStatus "OFF" shows "IP",
        /// while the same Inplay with "RESULT" shows "RESULT". Inplay.Length is read first, so
        /// Inplay must be non-null whenever this is read.
        /// </summary>
        public string RaceStatusDisplay => Inplay.Length > 0 && RaceStatus != "RESULT" && RaceStatus != "FINALRESULT" ? Inplay : RaceStatus;
        private bool sP;
        public bool SP { get => sP; set { if (sP != value) { sP = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.SP)); } } }
        private string winners;
        public string Winners { get => winners; set { if (winners != value) { winners = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.Winners)); } } }
        private string bets;
        public string Bets { get => bets; set { if (bets != value) { bets = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.Bets)); } } }
        private double? profitLoss;
        public double? ProfitLoss 
        { 
            get => profitLoss; 
            set 
            { 
                if (profitLoss != value) 
                { 
                    profitLoss = value; 
                    OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.ProfitLoss));

                    // A null ProfitLoss makes the lifted comparison false, so null and zero both
                    // set IsProfit to true; only a negative value such as -2.5 sets it to false.
                    if (profitLoss < 0)
                        IsProfit = false;
                    else IsProfit = true;
                } 
            } 
        }
        private bool isProfit;
        public bool IsProfit { get => isProfit; set { if (isProfit != value) { isProfit = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.IsProfit)); } } }
        private string marketId;
        public string MarketId { get => marketId; set { if (marketId != value) { marketId = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.MarketId)); } } }
        /// <summary>
        /// Reads the same backing field as MarketId and raises no change notification of its own.
        /// </summary>
        public string MarketIdSort => marketId;
        private string eventId;
        public string EventId { get => eventId; set { if (eventId != value) { eventId = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.EventId)); } } }
        private string eventTypeId;
        public string EventTypeId { get => eventTypeId; set { if (eventTypeId != value) { eventTypeId = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.EventTypeId)); } } }
        /// <summary>
        /// Computed on each read and announced by none of these setters, so a view sees changes
        /// only when it reads the property again.
        /// </summary>
        public string DisplayName 
        { 
            get 
            {
                // A non-empty Venue replaces EventName as the leading part of the label.
                var name = EventName;
                if (!String.IsNullOrEmpty(Venue))
                    name = Venue;
                // ToString("d") turns each enum member into its numeric value as text, which is
                // the form EventTypeId is compared in.
                if (EventTypeId == EventTypeIdEnum.HorseRacing.ToString("d") || EventTypeId == EventTypeIdEnum.HorseRacingTodaysCard.ToString("d"))
                {
                    // RaceName is included only when it differs from MarketName. For Venue "V",
                    // RaceName "R1", MarketName "Win" and MarketType "WIN", the result is "V - R1
                    // Win WIN".
                    if (RaceName != MarketName)
                        return $"{name} - {RaceName} {MarketName} {MarketType}";
                    else
                        return $"{name} - {MarketName} {MarketType}";
                }
                return $"{name} - {MarketName}";
            }
        }
        private string lastUpdate;
        public string LastUpdate { get => lastUpdate; set { if (lastUpdate != value) { lastUpdate = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.LastUpdate)); } } }
    }
}
