/*
 * Holds one runner's live row for a bound view, where each settable property keeps a backing field
 * and raises a change notification only when the value differs. Prices, volumes, book figures and
 * traded volume arrive through plain setters. DisplayName and LocalStartTime are computed on each
 * read from the market and time fields. ManualBet is the one setter that reaches outside the
 * object: it packs the runner into a SelectionData and passes it, with a market-and-selection key,
 * to ManualSelectionAction, which the owner must assign beforehand.
 */
using BetBotPro.Helpers;
using BetBotPro.Models.Betfair.Methods;
using System;

namespace BetBotPro.ViewModels
{
    public class LiveData : NotifyPropertyBase
    {
        private bool manualBet;
        /// <summary>
        /// Callback run by the ManualBet setter with a key and the runner's details; it is called
        /// on every change of ManualBet, whether the bet is switched on or off.
        /// </summary>
        public Action<string, SelectionData> ManualSelectionAction { get; set; }
        /// <summary>
        /// The notification is raised before the callback, so bound views already show the new
        /// state when the owner reacts.
        /// </summary>
        public bool ManualBet { get => manualBet; set { if(manualBet != value) { manualBet = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.ManualBet));
                                                                                        // The key joins MarketId and SelectionId with no
                                                                                        // separator; for example, MarketId "1.23" and
                                                                                        // SelectionId 456 give "1.23456".
                                                                                        var k = $"{MarketId}{SelectionId}";
                                                                                        // IsSelected carries the new ManualBet value, so one
                                                                                        // callback handles both selecting and clearing a
                                                                                        // runner.
                                                                                        var data = new SelectionData()
                                                                                        {
                                                                                            RunnerName = this.Runner,
                                                                                            MarketId = this.MarketId,
                                                                                            SelectionId = this.SelectionId,
                                                                                            IsSelected = this.ManualBet
                                                                                        };
                                                                                        // Invoke on a null delegate throws
                                                                                        // NullReferenceException, so ManualSelectionAction
                                                                                        // must be set before ManualBet is first changed.
                                                                                        ManualSelectionAction.Invoke(k, data);
                                                                                      } } }
        private bool potentialSelection;
        public bool PotentialSelection { get => potentialSelection; set { if (potentialSelection != value) { potentialSelection = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.PotentialSelection)); } } }
        private DateTime startTime;
        /// <summary>
        /// Also raises a notification for LocalStartTime, whose value depends on StartTime.
        /// </summary>
        public DateTime StartTime { get => startTime; set { if (startTime != value) { startTime = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.StartTime)); OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.LocalStartTime)); } } }
        private int localTimeOffset;
        public int LocalTimeOffset { get => localTimeOffset; set { if (localTimeOffset != value) { localTimeOffset = value; OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.LocalTimeOffset)); OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.LocalStartTime)); } } }
        /// <summary>
        /// StartTime converted to machine-local time by ToLocalTime, then moved by LocalTimeOffset
        /// whole hours; for example, 14:00 UTC at UTC+1 with offset 2 gives 17:00.
        /// </summary>
        public DateTime LocalStartTime => StartTime.ToLocalTime().AddHours(LocalTimeOffset);
        /// <summary>
        /// A plain mirror of StartTime with no notification of its own.
        /// </summary>
        public DateTime StartTimeSort => StartTime;
        private string eventTypeName;
        public string EventTypeName { get => eventTypeName; set { if (eventTypeName != value) { eventTypeName = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.EventTypeName)); } } }
        private string eventName;
        public string EventName { get => eventName; set { if (eventName != value) { eventName = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.EventName)); } } }
        private string country;
        public string Country { get => country; set { if (country != value) { country = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.Country)); } } }
        private string marketName;
        public string MarketName { get => marketName; set { if (marketName != value) { marketName = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.MarketName)); } } }
        private string marketType;
        public string MarketType { get => marketType; set { if (marketType != value) { marketType = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.MarketType)); } } }
        private string eventTypeId;
        public string EventTypeId { get => eventTypeId; set { if (eventTypeId != value) { eventTypeId = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.EventTypeId)); } } }
        private string raceName;
        public string RaceName { get => raceName; set { if (raceName != value) { raceName = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.RaceName)); } } }
        private string runnerStatus;
        public string RunnerStatus { get => runnerStatus; set { if (runnerStatus != value) { runnerStatus = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.RunnerStatus)); } } }
        private string marketStatus;
        public string MarketStatus { get => marketStatus; set { if (marketStatus != value) { marketStatus = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.MarketStatus)); }  }  }
        private string inplay;
        public string Inplay { get => inplay; set { if (inplay != value) { inplay = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.Inplay)); } } }
        private string no;
        public string No { get => no; set { if (no != value) { no = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.No)); } } }
        private byte[] silkImage;
        /// <summary>
        /// Image bytes are compared by reference, so assigning a new array with identical content
        /// still raises a notification.
        /// </summary>
        public byte[] SilkImage { get => silkImage; set { if (silkImage != value) { silkImage = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.SilkImage)); } } }
        private bool whiteSilkBackground;
        public bool WhiteSilkBackground { get => whiteSilkBackground; set { if (whiteSilkBackground != value) { whiteSilkBackground = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.WhiteSilkBackground)); } } }
        private string runner;
        public string Runner { get => runner; set { if (runner != value) { runner = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x => x.Runner)); } } }
        private double? back1Price;
        /// <summary>
        /// A null price compares equal to null, so clearing an already empty price raises nothing,
        /// while any numeric change, however small, raises a notification.
        /// </summary>
        public double? Back1Price { get => back1Price; set { if (back1Price != value) { back1Price = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=> x.Back1Price)); } } }
        private double? lay1Price;
        public double? Lay1Price { get => lay1Price; set { if (lay1Price != value) { lay1Price = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.Lay1Price)); } } }
        private double? back1Volume;
        public double? Back1Volume { get => back1Volume; set { if (back1Volume != value) { back1Volume = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=> x.Back1Volume)); } } }
        private double? lay1Volume;
        public double? Lay1Volume { get => lay1Volume; set { if (lay1Volume != value) { lay1Volume = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.Lay1Volume)); } } }
        private double? bSP;
        public double? BSP { get => bSP; set { if (bSP != value) { bSP = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.BSP)); } } }
        private bool isBSPVisible;
        /// <summary>
        /// Set separately from BSP; nothing in this class ties the flag to whether BSP holds a
        /// value.
        /// </summary>
        public bool IsBSPVisible { get => isBSPVisible; set { if (isBSPVisible != value) { isBSPVisible = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.IsBSPVisible)); } } }
        private double? backBook;
        public double? BackBook { get => backBook; set { if (backBook != value) { backBook = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.BackBook)); } } }
        private double? layBook;
        public double? LayBook { get => layBook; set { if (layBook != value) { layBook = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.LayBook)); } } }
        private string marketId;
        public string MarketId { get => marketId; set { if (marketId != value) { marketId = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.MarketId)); } } }
        /// <summary>
        /// Reads the marketId field directly and never raises a notification of its own.
        /// </summary>
        public string MarketIdSort => marketId;
        private string eventId;
        public string EventId { get => eventId; set { if (eventId != value) { eventId = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=> x.EventId)); } } }
        private long selectionId;
        public long SelectionId { get => selectionId; set { if (selectionId != value) { selectionId = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.SelectionId)); } } }
        private int sortPriority;
        public int SortPriority { get => sortPriority; set { if (sortPriority != value) { sortPriority = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.SortPriority)); } } }
        /// <summary>
        /// Mirrors the sortPriority field with no notification of its own; a view sorting on it
        /// reads the current value each time.
        /// </summary>
        public int SortPrioritySort => sortPriority;
        private string uniqueId;
        public string UniqueId { get => uniqueId; set { if (uniqueId != value) { uniqueId = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.UniqueId)); } } }
        private string selectionInSystems; 
        public string SelectionInSystems { get => selectionInSystems; set { if (selectionInSystems != value) { selectionInSystems = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.SelectionInSystems)); } } }
        /// <summary>
        /// Built on each read and never announced by a setter here, so a bound view refreshes it
        /// only when it reads the row again.
        /// </summary>
        public string DisplayName 
        { 
            get 
            {
                // EventTypeId is held as text, so each enum member is turned into its numeric
                // string with ToString("d") before comparing.
                if (EventTypeId == EventTypeIdEnum.HorseRacing.ToString("d") || EventTypeId == EventTypeIdEnum.HorseRacingTodaysCard.ToString("d"))
                {
                    // The label always leads with EventName and the local start time in 24-hour
                    // HH:mm. For EventName "E", a 13:05 local start, RaceName "R2", MarketName
                    // "Win" and MarketType "WIN", it gives "E - 13:05 R2 Win WIN"; the race name
                    // is dropped when it equals MarketName.
                    if (RaceName != MarketName)
                        return $"{EventName} - {LocalStartTime.ToString("HH:mm")} {RaceName} {MarketName} {MarketType}";
                    else
                        return $"{EventName} - {LocalStartTime.ToString("HH:mm")} {MarketName} {MarketType}";
                }
                // Every other event type gets just the name, the time and the market name, for
                // example "E - 13:05 Match Odds".
                return $"{EventName} - {LocalStartTime.ToString("HH:mm")} {MarketName}";
            }
        } 
        private DateTime lastUpdate;
        /// <summary>
        /// Held as a DateTime and compared by value, so only a different timestamp raises a change.
        /// </summary>
        public DateTime LastUpdate { get => lastUpdate; set { if (lastUpdate != value) { lastUpdate = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.LastUpdate)); } } }
        private double tradedVolume;
        /// <summary>
        /// Not nullable, so it starts at 0 and cannot be cleared to an empty value the way the
        /// nullable price fields can.
        /// </summary>
        public double TradedVolume { get => tradedVolume; set { if (tradedVolume != value) { tradedVolume = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.TradedVolume)); } } }
        private double? percentageMoney;
        /// <summary>
        /// Nullable like the prices, so moving from null to 0 counts as a change and raises a
        /// notification.
        /// </summary>
        public double? PercentageMoney { get => percentageMoney; set { if (percentageMoney != value) { percentageMoney = value; OnPropertyChanged(PropertyOf<LiveData>.Resolve(x=>x.PercentageMoney)); } } }
    }
}
