/*
 * MarketData holds the descriptive fields of a single exchange market and derives time flags and a
 * short "[Sport] Region Type" label from them. QuickSelect follows one of two paths. For Betdaq
 * markets it matches text in the market's full path. For every other exchange it uses EventType,
 * CountryCode, MarketType, MarketName and RaceName. Both paths return an empty string when nothing
 * matches. The three small classes after it derive from NotifyPropertyBase and raise
 * OnPropertyChanged whenever a property actually changes value. MarketData's setters only store
 * the value and raise nothing.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.ViewModels.Helpers;
using System;

namespace BetBotPro.ViewModels
{
    /// <summary>
    /// Its setters skip the store when the value is equal, but they raise no change notification,
    /// unlike ReasonName, ReasonState and Reason below. Every string field starts as null, so
    /// QuickSelect should only be read once the fields its branch compares have been set.
    /// </summary>
    public class MarketData
    {
        #region Fields

        string eventType;
        string countryCode;
        /// <summary>
        /// IsInPlay compares this value with DateTime.UtcNow, and LocalMarketStartTime converts it
        /// with ToLocalTime, so both expect it to hold a UTC time.
        /// </summary>
        DateTime marketStartTime;
        /// <summary>
        /// Whole hours that LocalMarketStartTime adds after the UTC-to-local conversion. Zero means
        /// plain local time.
        /// </summary>
        int localTimeOffset;
        string eventName;
        string marketName;
        string marketType;
        bool isBspMarket;
        bool isTurnInPlayEnabled;
        string raceName;
        string raceVenue;
        string raceNumber;
        string competitionName;
        string marketFullpath;
        /// <summary>
        /// An explicit null, the same as the default for a string field. MarketId stays null until
        /// it is assigned.
        /// </summary>
        string marketId = null;
        Exchange exchange;

        #endregion


        #region Properties

        public string EventType
        {
            get { return this.eventType; }
            set
            {
                if (this.eventType != value)
                {
                    this.eventType = value;
                }
            }
        }

        public string CountryCode
        {
            get { return this.countryCode; }
            set
            {
                if (this.countryCode != value)
                {
                    this.countryCode = value;
                }
            }
        }

        public DateTime MarketStartTime
        {
            get { return this.marketStartTime; }
            set
            {
                if (this.marketStartTime != value)
                {
                    this.marketStartTime = value;
                }
            }
        }

        public int LocalTimeOffset
        {
            get { return this.localTimeOffset; }
            set
            {
                if (this.localTimeOffset != value)
                {
                    this.localTimeOffset = value;
                }
            }
        }

        /// <summary>
        /// ToLocalTime treats a Utc or Unspecified Kind as UTC, while a Local Kind is left
        /// unchanged. The offset is then applied. Example: 14:00 UTC on a machine at UTC+1 gives
        /// 15:00, and with LocalTimeOffset 2 the result is 17:00.
        /// </summary>
        public DateTime LocalMarketStartTime { get => MarketStartTime.ToLocalTime().AddHours(LocalTimeOffset); }

        /// <summary>
        /// The date part of the offset local time, so the offset can move the day. Example: a local
        /// time of 23:30 with LocalTimeOffset 1 becomes 00:30, so StartDate is the next day.
        /// </summary>
        public DateTime StartDate { get => LocalMarketStartTime.Date; }

        public string EventName
        {
            get { return this.eventName; }
            set
            {
                if (this.eventName != value)
                {
                    this.eventName = value;
                }
            }
        }

        public string MarketName
        {
            get { return this.marketName; }
            set
            {
                if (this.marketName != value)
                {
                    this.marketName = value;
                }
            }
        }

        public string MarketType
        {
            get { return this.marketType; }
            set
            {
                if (this.marketType != value)
                {
                    this.marketType = value;
                }
            }
        }

        public bool IsBspMarket
        {
            get { return this.isBspMarket; }
            set
            {
                if (this.isBspMarket != value)
                {
                    this.isBspMarket = value;
                }
            }
        }

        public bool IsTurnInPlayEnabled
        {
            get { return this.isTurnInPlayEnabled; }
            set
            {
                if (this.isTurnInPlayEnabled != value)
                {
                    this.isTurnInPlayEnabled = value;
                }
            }
        }

        public bool IsInPlay
        {
            get
            {
                // True from the exact start instant onward. There is no check of DateTime.Kind, so
                // a start time stored as local time would be compared against UTC as if it were
                // UTC.
                return DateTime.UtcNow >= this.MarketStartTime;
            }
        }

        public bool IsToday
        {
            // Compares the local current date with the raw stored start date, not with
            // LocalMarketStartTime, so neither the conversion nor the offset applies. Example: a
            // start of 23:30 on day D, read at 00:10 local time on D+1, gives false.
            get { return DateTime.Now.Date == this.MarketStartTime.Date; }
        }

        public string RaceName
        {
            get { return this.raceName; }
            set
            {
                if (this.raceName != value)
                {
                    this.raceName = value;
                }
            }
        }

        public string RaceVenue
        {
            get { return this.raceVenue; }
            set
            {
                if (this.raceVenue != value)
                {
                    this.raceVenue = value;
                }
            }
        }

        public string RaceNumber
        {
            get { return this.raceNumber; }
            set
            {
                if (this.raceNumber != value)
                {
                    this.raceNumber = value;
                }
            }
        }

        public string CompetitionName
        {
            get { return this.competitionName; }
            set
            {
                if (this.competitionName != value)
                {
                    this.competitionName = value;
                }
            }
        }


        public string MarketFullpath
        {
            get { return this.marketFullpath; }
            set
            {
                if (this.marketFullpath != value)
                {
                    this.marketFullpath = value;
                }
            }
        }

        public string MarketId
        {
            get { return this.marketId; }
            set
            {
                if (this.marketId != value)
                {
                    this.marketId = value;
                }
            }
        }

        public Exchange Exchange
        {
            get { return this.exchange; }
            set
            {
                if (this.exchange != value)
                {
                    this.exchange = value;
                }
            }
        }


        /// <summary> Betdaq Only </summary>
        public bool BetdaqIsMainPlaceMarket { get; set; }

        /// <summary>
        /// Read-only label built fresh on each get. A Betdaq market takes the path-text branch and
        /// returns there, and never reaches the EventType checks further down. The Betdaq branch
        /// reads the marketFullpath field directly, while the non-Betdaq branch uses the
        /// MarketFullpath property, which returns the same field.
        /// </summary>
        public string QuickSelect
        {
            get
            {
                if (this.Exchange == Exchange.Betdaq)
                {
                    // Each sport is chosen by a text fragment of the path, compared with
                    // ContainsExt using ordinal ignore-case. MarketType.Equals is an instance
                    // call, so MarketType must be non-null whenever a Win test is reached.
                    if (marketFullpath.ContainsExt(@"Betdaq|Horse Racing", StringComparison.OrdinalIgnoreCase))
                    {
                        // Within each region the Win test comes before the place flag. A market
                        // whose MarketType is "Win Market" therefore gets the Win label even if
                        // BetdaqIsMainPlaceMarket is true. A region not listed here, or a market
                        // that is neither Win nor the main place market, ends at the empty return
                        // below.
                        if (marketFullpath.ContainsExt(@"UK Racing", StringComparison.OrdinalIgnoreCase) && this.MarketType.Equals(@"Win Market", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] GB Win"; }
                        else if (marketFullpath.ContainsExt(@"UK Racing", StringComparison.OrdinalIgnoreCase) && BetdaqIsMainPlaceMarket) { return "[Horse Racing] GB Place"; }
                        else if (marketFullpath.ContainsExt(@"Australian Racing", StringComparison.OrdinalIgnoreCase) && this.MarketType.Equals(@"Win Market", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] AU Win"; }
                        else if (marketFullpath.ContainsExt(@"Australian Racing", StringComparison.OrdinalIgnoreCase) && BetdaqIsMainPlaceMarket) { return "[Horse Racing] AU Place"; }
                        else if (marketFullpath.ContainsExt(@"Irish Racing", StringComparison.OrdinalIgnoreCase) && this.MarketType.Equals(@"Win Market", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] IE Win"; }
                        else if (marketFullpath.ContainsExt(@"Irish Racing", StringComparison.OrdinalIgnoreCase) && BetdaqIsMainPlaceMarket) { return "[Horse Racing] IE Place"; }
                        else if (marketFullpath.ContainsExt(@"US Racing", StringComparison.OrdinalIgnoreCase) && this.MarketType.Equals(@"Win Market", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] US Win"; }
                        else if (marketFullpath.ContainsExt(@"US Racing", StringComparison.OrdinalIgnoreCase) && BetdaqIsMainPlaceMarket) { return "[Horse Racing] US Place"; }
                        else if (marketFullpath.ContainsExt(@"South African Racing", StringComparison.OrdinalIgnoreCase) && this.MarketType.Equals(@"Win Market", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] SA Win"; }
                        else if (marketFullpath.ContainsExt(@"South African Racing", StringComparison.OrdinalIgnoreCase) && BetdaqIsMainPlaceMarket) { return "[Horse Racing] SA Place"; }
                        else if (marketFullpath.ContainsExt(@"French Racing", StringComparison.OrdinalIgnoreCase) && this.MarketType.Equals(@"Win Market", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] FR Win"; }
                        else if (marketFullpath.ContainsExt(@"French Racing", StringComparison.OrdinalIgnoreCase) && BetdaqIsMainPlaceMarket) { return "[Horse Racing] FR Place"; }
                    }
                    else if (marketFullpath.ContainsExt(@"Betdaq|Greyhound Racing", StringComparison.OrdinalIgnoreCase))
                    {
                        // Paths containing "Trap Challenge" get no label at all, whatever their
                        // region or type.
                        if (!marketFullpath.ContainsExt(@"Trap Challenge", StringComparison.OrdinalIgnoreCase))
                        {
                            if (marketFullpath.ContainsExt(@"UK Greyhound", StringComparison.OrdinalIgnoreCase))
                            {
                                // Win is decided by MarketType, but Place is decided only by the
                                // BetdaqIsMainPlaceMarket flag, not by any MarketType text.
                                if (this.MarketType.Equals(@"Win Market", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] GB Win"; }
                                else if (BetdaqIsMainPlaceMarket) { return "[Greyhound] GB Place"; }
                            }
                            else if (marketFullpath.ContainsExt(@"Australian Greyhound", StringComparison.OrdinalIgnoreCase))
                            {
                                if (this.MarketType.Equals(@"Win Market", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] AU Win"; }
                                else if (BetdaqIsMainPlaceMarket) { return "[Greyhound] AU Place"; }
                            }
                        }
                    }
                    else if (marketFullpath.ContainsExt(@"Betdaq|Soccer", StringComparison.OrdinalIgnoreCase))
                    {
                        // These Equals calls use the default ordinal, case-sensitive comparison,
                        // unlike the racing tests. Two path spellings share one label: "Total
                        // (2.5)" and "Under/Over - Goals (2.5)" both give "[Soccer] Total (2.5)".
                        if (this.MarketType.Equals(@"Correct Score")) { return "[Soccer] Correct Score"; }
                        else if (this.MarketType.Equals(@"Match Odds")) { return "[Soccer] Match Odds"; }
                        else if (this.MarketType.Equals(@"Total (0.5)")) { return "[Soccer] Total (0.5)"; }
                        else if (this.MarketType.Equals(@"Total (1.5)")) { return "[Soccer] Total (1.5)"; }
                        else if (this.MarketType.Equals(@"Total (2.5)")) { return "[Soccer] Total (2.5)"; }
                        else if (this.MarketType.Equals(@"Under/Over - Goals (0.5)")) { return "[Soccer] Total (0.5)"; }
                        else if (this.MarketType.Equals(@"Under/Over - Goals (1.5)")) { return "[Soccer] Total (1.5)"; }
                        else if (this.MarketType.Equals(@"Under/Over - Goals (2.5)")) { return "[Soccer] Total (2.5)"; }
                    }

                    // Any Betdaq market not matched above, including sports other than these
                    // three, gets an empty label here.
                    return string.Empty;
                }


                // EventType must be non-null, since Equals is called on it. Each check below is a
                // separate if that returns on its first match, so the order decides ties.
                if (EventType.Equals(@"Horse Racing", StringComparison.OrdinalIgnoreCase))
                {
                    // Win and Place here are decided by the MarketType values "WIN" and "PLACE",
                    // case-insensitive, combined with the country code.
                    if (CountryCode.Equals("GB", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] GB Win"; }
                    if (CountryCode.Equals("GB", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] GB Place"; }
                    if (CountryCode.Equals("IE", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] IE Win"; }
                    if (CountryCode.Equals("IE", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] IE Place"; }
                    if (CountryCode.Equals("US", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] US Win"; }
                    // The US 2 TBP and 3 TBP markets are recognised by MarketName rather than
                    // MarketType. A US market whose type is "WIN" is caught by the line above
                    // first, whatever its name.
                    if (CountryCode.Equals("US", StringComparison.OrdinalIgnoreCase) && MarketName.Equals("2 TBP", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] US 2TBP"; }
                    if (CountryCode.Equals("US", StringComparison.OrdinalIgnoreCase) && MarketName.Equals("3 TBP", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] US 3TBP"; }
                    // Australian markets are split into harness and gallops by RaceName, which
                    // must be non-null here. A RaceName containing "trot" or "pace" in any case
                    // gives the Harness label, and anything else gives Gallops. Example: "R5 Pace"
                    // with type WIN gives "[Horse Racing] AU Harness Win".
                    if (CountryCode.Equals("AU", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { if (RaceName.ContainsExt("Trot", StringComparison.OrdinalIgnoreCase) || RaceName.ContainsExt("Pace", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] AU Harness Win"; } else { return "[Horse Racing] AU Gallops Win"; } }
                    if (CountryCode.Equals("AU", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { if (RaceName.ContainsExt("Trot", StringComparison.OrdinalIgnoreCase) || RaceName.ContainsExt("Pace", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] AU Harness Place"; } else { return "[Horse Racing] AU Gallops Place"; } }
                    // New Zealand uses the same Trot/Pace test on RaceName as Australia above.
                    if (CountryCode.Equals("NZ", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { if (RaceName.ContainsExt("Trot", StringComparison.OrdinalIgnoreCase) || RaceName.ContainsExt("Pace", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] NZ Harness Win"; } else { return "[Horse Racing] NZ Gallops Win"; } }
                    if (CountryCode.Equals("NZ", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { if (RaceName.ContainsExt("Trot", StringComparison.OrdinalIgnoreCase) || RaceName.ContainsExt("Pace", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] NZ Harness Place"; } else { return "[Horse Racing] NZ Gallops Place"; } }
                    // Country code "ZA" produces the "SA" label, the same text the Betdaq branch
                    // uses for South African racing.
                    if (CountryCode.Equals("ZA", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] SA Win"; }
                    if (CountryCode.Equals("ZA", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] SA Place"; }
                    if (CountryCode.Equals("UA", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] UA Win"; }
                    if (CountryCode.Equals("UA", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] UA Place"; }
                    if (CountryCode.Equals("FR", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] FR Win"; }
                    if (CountryCode.Equals("FR", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] FR Place"; }
                    if (CountryCode.Equals("GR", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] GR Win"; }
                    if (CountryCode.Equals("GR", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] GR Place"; }
                    if (CountryCode.Equals("SG", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] SG Win"; }
                    if (CountryCode.Equals("SG", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { return "[Horse Racing] SG Place"; }
                }
                else if (EventType.Equals("Greyhound Racing", StringComparison.OrdinalIgnoreCase))
                {
                    // For GB greyhounds the path decides the feed, tested in this order: "BAGS
                    // Cards", then the RPGTV path, then the SIS path, and otherwise plain GB. A
                    // path containing both "BAGS Cards" and the SIS path is labelled BAGS.
                    if (CountryCode.Equals("GB", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { if (MarketFullpath.ContainsExt("BAGS Cards", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] GB BAGS Win"; } else if (MarketFullpath.ContainsExt(@"Betfair|Greyhound Racing|RPGTV|", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] GB RPGTV Win"; } else if (MarketFullpath.ContainsExt(@"Betfair|Greyhound Racing|SIS|", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] GB SIS Win"; } else { return "[Greyhound] GB Win"; } }
                    // The same feed test as for Win, applied to Place markets.
                    if (CountryCode.Equals("GB", StringComparison.OrdinalIgnoreCase) && MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { if (MarketFullpath.ContainsExt("BAGS Cards", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] GB BAGS Place"; } else if (MarketFullpath.ContainsExt(@"Betfair|Greyhound Racing|RPGTV|", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] GB RPGTV Place"; } else if (MarketFullpath.ContainsExt(@"Betfair|Greyhound Racing|SIS|", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] GB SIS Place"; } else { return "[Greyhound] GB Place"; } }
                    // Australian greyhounds also accept an EXACTA market type. Any other type
                    // falls through to the NZ check and then to the empty return.
                    if (CountryCode.Equals("AU", StringComparison.OrdinalIgnoreCase))
                    {
                        if (MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] AU Win"; }
                        else if (MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] AU Place"; }
                        else if (MarketType.Equals("EXACTA", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] AU Exacta"; }
                    }
                    // New Zealand greyhounds use the same three types as Australia.
                    if (CountryCode.Equals("NZ", StringComparison.OrdinalIgnoreCase))
                    {
                        if (MarketType.Equals("WIN", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] NZ Win"; }
                        else if (MarketType.Equals("PLACE", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] NZ Place"; }
                        else if (MarketType.Equals("EXACTA", StringComparison.OrdinalIgnoreCase)) { return "[Greyhound] NZ Exacta"; }
                    }
                }
                else if (EventType.Equals("Soccer", StringComparison.OrdinalIgnoreCase))
                {
                    // These codes are compared case-sensitively. Their labels read "Over/Under",
                    // while the Betdaq branch uses "Total", so the same goal line gets different
                    // text on each exchange.
                    if (MarketType.Equals("CORRECT_SCORE")) { return "[Soccer] Correct Score"; }
                    else if (MarketType.Equals("MATCH_ODDS")) { return "[Soccer] Match Odds"; }
                    else if (MarketType.Equals("OVER_UNDER_05")) { return "[Soccer] Over/Under 0.5"; }
                    else if (MarketType.Equals("OVER_UNDER_15")) { return "[Soccer] Over/Under 1.5"; }
                    else if (MarketType.Equals("OVER_UNDER_25")) { return "[Soccer] Over/Under 2.5"; }
                }

                // Reached by any sport, country or market type that matched nothing above.
                return string.Empty;
            }
        }



        #endregion

        #region Methods

        /// <summary>
        /// Does nothing, so strings start null, bools false, DateTime MinValue and Exchange at its
        /// default value. Callers fill in the properties afterwards.
        /// </summary>
        public MarketData()
        {

        }

        #endregion

    }




    /// <summary>
    /// An ID and a text Name, each raising OnPropertyChanged after the new value is stored.
    /// </summary>
    public class ReasonName : NotifyPropertyBase
    {

        #region Fields

        int iD;
        string name;

        #endregion

        #region Properties

        public int ID
        {
            get { return this.iD; }
            set
            {
                if (this.iD != value)
                {
                    this.iD = value;
                    // Raised only when the value really changes, so assigning the same ID again
                    // sends no notification.
                    this.OnPropertyChanged(PropertyOf<ReasonName>.Resolve(x => x.ID));
                }
            }
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    // As with ID, the notification comes after the field is written, so a handler
                    // reading Name sees the new value.
                    this.OnPropertyChanged(PropertyOf<ReasonName>.Resolve(x => x.Name));
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Same shape as ReasonName, but Name here holds a bool.
    /// </summary>
    public class ReasonState : NotifyPropertyBase
    {

        #region Fields

        int iD;
        bool name;

        #endregion

        #region Properties

        public int ID
        {
            get { return this.iD; }
            set
            {
                if (this.iD != value)
                {
                    this.iD = value;
                    this.OnPropertyChanged(PropertyOf<ReasonState>.Resolve(x => x.ID));
                }
            }
        }

        public bool Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    // Raised only on a change, so setting the same bool twice notifies once.
                    this.OnPropertyChanged(PropertyOf<ReasonState>.Resolve(x => x.Name));
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// A pair of integers, Id and ReasonId, each raising a change notification only when its value
    /// differs from the stored one.
    /// </summary>
    public class Reason : NotifyPropertyBase
    {

        #region Fields

        int id;
        int reasonId;

        #endregion

        #region Properties

        public int Id
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.OnPropertyChanged(PropertyOf<Reason>.Resolve(x => x.Id));
                }
            }
        }

        public int ReasonId
        {
            get { return this.reasonId; }
            set
            {
                if (this.reasonId != value)
                {
                    this.reasonId = value;
                    // Fires after reasonId is updated, so a handler sees the new ReasonId.
                    this.OnPropertyChanged(PropertyOf<Reason>.Resolve(x => x.ReasonId));
                }
            }
        }

        #endregion
    }
}
