/*
 * Tracks pass/fail betting conditions for one system on one market as bindable flags. Other code
 * sets each flag, and every setter notifies only on an actual change. Three computed views read
 * the flags on each access. AllConditionsMet is true only when every pass flag holds.
 * TriggerAllBetsAllowedAlert picks out the case where all hold except allBetsAllowed. NoBetReasons
 * turns each failing flag into text joined by commas. UniqueId ties the instance to its market and
 * system. None of the computed views is notified when a flag changes.
 */
using BetBotPro.Helpers;
using System;
using System.Collections.Generic;

namespace BetBotPro.Models
{
    public class SystemConditionsMonitor : NotifyPropertyBase
    {
        /// <summary>
        /// Identity and display values. Of these, only system and marketId feed UniqueId.
        /// </summary>
        private string system;
        private string systemDisplayName;
        private int systemIndex;
        private string eventName;
        private string marketName;
        private string marketId;

        /// <summary>
        /// Runners is held as a single string, not a collection. Its content is whatever the caller
        /// sets.
        /// </summary>
        private string runners;

        /// <summary>
        /// Every flag from here down to allBetsAllowed uses true as the passing state and starts
        /// false. A new instance therefore fails every check: AllConditionsMet is false, and
        /// NoBetReasons lists every reason except the dutch one until the flags are set.
        /// </summary>
        private bool marketStatusOpen;
        private bool systemActive;
        private bool marketSelected;
        private bool countryMatch;
        private bool marketTypeMatch;
        private bool eventTypeMatch;
        private bool betTime;
        private bool raceStatus;
        private bool runnerCount;
        private bool marketAmountMatched;
        private bool maxBackBook;
        private bool minLayBook;
        private bool maxBookOfSelections;
        private bool placeWinners;
        private bool minMaxOdds;
        private bool minMaxPercentMoney;
        private bool dontBetOnReserves;
        private bool maxBackLayPriceRatio;
        private bool minNumberofBets;
        private bool noExisitingBetsforSystem;
        private bool unsettledBetsAllowed;
        private bool liabilityTotal;
        private bool lossAmount;
        private bool profitAmount;
        private bool maxLosers;
        private bool maxWinners;
        private bool consecLosers;
        private bool consecWinners;
        private bool bankIncrease;
        private bool bSPLiability;
        private bool extraScenarios;
        private bool extraScenarios2;
        private bool stakeBelowMin;
        private bool allBetsAllowed;
        /// <summary>
        /// The one inverted flag: true means a problem. It adds its reason to NoBetReasons when
        /// true, but neither AllConditionsMet nor TriggerAllBetsAllowedAlert reads it. On its own,
        /// it never turns those off.
        /// </summary>
        private bool dutchBetImpossibleTarget;

        /// <summary>
        /// BetTimeWindowElapsed and LastUpdated are plain auto-properties with no change
        /// notification, and no computed property here reads them.
        /// </summary>
        public bool BetTimeWindowElapsed { get; set; }

        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// Rebuilt on every read from the current flags. The checks run in this getter's own order,
        /// which is not the order used in AllConditionsMet, and that order sets the order of the
        /// output text.
        /// </summary>
        public string NoBetReasons
        {
            get
            {
                // Example: systemActive and betTime false, every other pass flag true and the
                // dutch flag false gives "System Not Active, Outside Bet Time Window".
                var reasons = new List<string>();
                if (!systemActive)
                    reasons.Add("System Not Active");
                if (!marketSelected)
                    reasons.Add("Market Not Selected");
                if (!countryMatch)
                    reasons.Add("Country Does Not Match");
                if (!marketTypeMatch)
                    reasons.Add("MarketType Does Not Match");
                if (!eventTypeMatch)
                    reasons.Add("EventType Does Not Match");
                if (!marketStatusOpen)
                    reasons.Add("Market Status Not OPEN");
                if (!betTime)
                    reasons.Add("Outside Bet Time Window");

                // runnerCount is checked here, right after bet time, while raceStatus, which sits
                // beside it in the field list, is checked much later.
                if (!runnerCount)
                    reasons.Add("Active Runners Not Within Min/Max");

                if (!marketAmountMatched)
                    reasons.Add("Below Market Amount Matched");

                if (!maxBackBook)
                    reasons.Add("Above Max Back Book");
                if (!minLayBook)
                    reasons.Add("Below Min Lay Book");

                if (!maxBookOfSelections)
                    reasons.Add("Selection Book Exceeds Max");

                if (!placeWinners)
                    reasons.Add("Place Winners Not Within Min/Max");
                if (!minMaxOdds)
                    reasons.Add("Odds Not Within Min/Max");
                if (!minMaxPercentMoney)
                    reasons.Add("Money % Not Within Min/Max");

                if (!dontBetOnReserves)
                    reasons.Add("Do Not Bet On Reserves");

                if (!maxBackLayPriceRatio)
                    reasons.Add("Above Back/Lay Price Ratio");

                if (!minNumberofBets)
                    reasons.Add("Number Of Bets Below Min");

                if (!noExisitingBetsforSystem)
                    reasons.Add("Bets Already Exist For This Market/System");

                if (!unsettledBetsAllowed)
                    reasons.Add("Number Of Unsettled Bets Exceeded For System");

                if (!liabilityTotal)
                    reasons.Add("Max Liability Has Been Exceeded");
                if (!lossAmount)
                    reasons.Add("Max Loss Amount Has Been Exceeded");
                if (!profitAmount)
                    reasons.Add("Max Profit Amount Has Been Exceeded");

                if (!maxLosers)
                    reasons.Add("Max Losers Have Been Exceeded");
                if (!maxWinners)
                    reasons.Add("Max Winners Have Been Exceeded");

                if (!consecLosers)
                    reasons.Add("Max Consec Losers Have Been Exceeded");
                if (!consecWinners)
                    reasons.Add("Max Consec Winners Have Been Exceeded");

                if (!bankIncrease)
                    reasons.Add("Bank Increase Has Been Exceeded");

                if (!raceStatus)
                    reasons.Add("RaceStatus Data Missing");

                // Reads the BSPLiability property, not the field; the getter returns that same
                // field, so the result is identical.
                if (!BSPLiability)
                    reasons.Add("Below Minimum BSP Liability");

                if (!extraScenarios)
                    reasons.Add("Extra Scenario Filter Criteria Not Met");
                if (!extraScenarios2)
                    reasons.Add("Extra Scenario2 Filter Criteria Not Met");

                if (!stakeBelowMin)
                    reasons.Add("Bet(s) Has Stake Below Minimum");

                // Tested without negation, unlike the other checks, because this flag is true when
                // the problem exists.
                if (this.dutchBetImpossibleTarget)
                    reasons.Add("Dutch bet cannot achieve profitable target profit with available odds (Check fixed odds and tick offset settings)");

                // This reason is listed last. When it is the only failing pass flag,
                // TriggerAllBetsAllowedAlert is true.
                if (!allBetsAllowed)
                    reasons.Add("One or more bets are not allowed by Betfair - INVALID_PROFIT_RATIO.");

                // string.Join over an empty list yields an empty string, which is what callers see
                // when nothing fails.
                return string.Join(", ", reasons);

            }
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first false flag. The flag setters pass only their own
        /// property names to OnPropertyChanged, so no notification names this computed value when a
        /// flag changes.
        /// </summary>
        public bool AllConditionsMet
        {
            get
            {
                return
                    this.marketStatusOpen &&
                    this.systemActive &&
                    this.countryMatch &&
                    this.marketSelected &&
                    this.marketTypeMatch &&
                    this.eventTypeMatch &&
                    this.betTime &&
                    this.runnerCount &&
                    this.marketAmountMatched &&
                    this.maxBackBook &&
                    this.minLayBook &&
                    this.maxBookOfSelections &&
                    this.placeWinners &&
                    this.minMaxOdds &&
                    this.minMaxPercentMoney &&
                    this.dontBetOnReserves &&
                    this.maxBackLayPriceRatio &&
                    this.minNumberofBets &&
                    this.noExisitingBetsforSystem &&
                    this.unsettledBetsAllowed &&
                    this.liabilityTotal &&
                    this.lossAmount &&
                    this.profitAmount &&
                    this.maxLosers &&
                    this.maxWinners &&
                    this.consecLosers &&
                    this.consecWinners &&
                    this.bankIncrease &&
                    this.raceStatus &&
                    this.bSPLiability &&
                    this.extraScenarios &&
                    this.extraScenarios2 &&
                    this.stakeBelowMin &&
                    this.allBetsAllowed;
            }
        }

        /// <summary>
        /// Identical to AllConditionsMet except that allBetsAllowed is negated, so the two are
        /// never both true. Example: every flag true except allBetsAllowed gives AllConditionsMet
        /// false and this true. If systemActive is also false, both are false.
        /// </summary>
        public bool TriggerAllBetsAllowedAlert
        {
            get
            {
                return
                this.marketStatusOpen &&
                this.systemActive &&
                this.countryMatch &&
                this.marketSelected &&
                this.marketTypeMatch &&
                this.eventTypeMatch &&
                this.betTime &&
                this.runnerCount &&
                this.marketAmountMatched &&
                this.maxBackBook &&
                this.minLayBook &&
                this.maxBookOfSelections &&
                this.placeWinners &&
                this.minMaxOdds &&
                this.minMaxPercentMoney &&
                this.dontBetOnReserves &&
                this.maxBackLayPriceRatio &&
                this.minNumberofBets &&
                this.noExisitingBetsforSystem &&
                this.unsettledBetsAllowed &&
                this.liabilityTotal &&
                this.lossAmount &&
                this.profitAmount &&
                this.maxLosers &&
                this.maxWinners &&
                this.consecLosers &&
                this.consecWinners &&
                this.bankIncrease &&
                this.raceStatus &&
                this.bSPLiability &&
                this.extraScenarios &&
                this.extraScenarios2 &&
                this.stakeBelowMin &&
                !this.allBetsAllowed;
            }
        }

        /// <summary>
        /// Concatenates with no separator. C# treats a null operand as empty: MarketId "1.234" and
        /// System "S1" give "1.234S1", and both null give an empty string. Setting either part does
        /// not notify UniqueId.
        /// </summary>
        public string UniqueId { get { return  this.MarketId + this.System; } }

        /// <summary>
        /// The raw system identifier. SystemDisplayName is kept apart for display, and only this
        /// value feeds UniqueId.
        /// </summary>
        public string System
        {
            get
            {
                return this.system;
            }

            set
            {
                if (this.system != value)
                {
                    this.system = value;
                    // The field is already updated when the notification fires, so a handler that
                    // reads UniqueId then gets the new value, even though UniqueId itself is not
                    // notified.
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.System));
                }
            }
        }

        public string SystemDisplayName
        {
            get
            {
                return this.systemDisplayName;
            }

            set
            {
                if (this.systemDisplayName != value)
                {
                    this.systemDisplayName = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.SystemDisplayName));
                }
            }
        }

        /// <summary>
        /// An int that starts at 0, so setting 0 on a new instance raises nothing.
        /// </summary>
        public int SystemIndex
        {
            get
            {
                return this.systemIndex;
            }

            set
            {
                if (this.systemIndex != value)
                {
                    this.systemIndex = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.SystemIndex));
                }
            }
        }

        public string EventName
        {
            get
            {
                return this.eventName;
            }

            set
            {
                if (this.eventName != value)
                {
                    this.eventName = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.EventName));
                }
            }
        }

        public string MarketName
        {
            get
            {
                return this.marketName;
            }

            set
            {
                if (this.marketName != value)
                {
                    this.marketName = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MarketName));
                }
            }
        }

        /// <summary>
        /// Changing MarketId notifies only MarketId, although UniqueId is built from it.
        /// </summary>
        public string MarketId
        {
            get
            {
                return this.marketId;
            }

            set
            {
                if (this.marketId != value)
                {
                    this.marketId = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MarketId));
                }
            }
        }

        public string Runners
        {
            get
            {
                return this.runners;
            }

            set
            {
                if (this.runners != value)
                {
                    this.runners = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.Runners));
                }
            }
        }

        /// <summary>
        /// False adds "Market Status Not OPEN" to NoBetReasons and makes AllConditionsMet false.
        /// This is the first term of AllConditionsMet but the sixth check in NoBetReasons.
        /// </summary>
        public bool MarketStatusOpen
        {
            get
            {
                return this.marketStatusOpen;
            }

            set
            {
                if (this.marketStatusOpen != value)
                {
                    this.marketStatusOpen = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MarketStatusOpen));
                }
            }
        }

        /// <summary>
        /// False adds "System Not Active", which is the first reason NoBetReasons can list.
        /// </summary>
        public bool SystemActive
        {
            get
            {
                return this.systemActive;
            }

            set
            {
                if (this.systemActive != value)
                {
                    this.systemActive = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.SystemActive));
                }
            }
        }

        /// <summary>
        /// False adds "Market Not Selected". AllConditionsMet tests this after countryMatch, while
        /// NoBetReasons tests it before countryMatch.
        /// </summary>
        public bool MarketSelected
        {
            get
            {
                return this.marketSelected;
            }

            set
            {
                if (this.marketSelected != value)
                {
                    this.marketSelected = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MarketSelected));
                }
            }
        }

        /// <summary>
        /// False adds "Country Does Not Match" to NoBetReasons.
        /// </summary>
        public bool CountryMatch
        {
            get
            {
                return this.countryMatch;
            }

            set
            {
                if (this.countryMatch != value)
                {
                    this.countryMatch = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.CountryMatch));
                }
            }
        }

        /// <summary>
        /// False adds "MarketType Does Not Match" to NoBetReasons.
        /// </summary>
        public bool MarketTypeMatch
        {
            get
            {
                return this.marketTypeMatch;
            }

            set
            {
                if (this.marketTypeMatch != value)
                {
                    this.marketTypeMatch = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MarketTypeMatch));
                }
            }
        }

        /// <summary>
        /// False adds "EventType Does Not Match" to NoBetReasons.
        /// </summary>
        public bool EventTypeMatch
        {
            get
            {
                return this.eventTypeMatch;
            }

            set
            {
                if (this.eventTypeMatch != value)
                {
                    this.eventTypeMatch = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.EventTypeMatch));
                }
            }
        }

        /// <summary>
        /// False adds "Outside Bet Time Window". This flag is separate from the
        /// BetTimeWindowElapsed auto-property, and nothing here links the two.
        /// </summary>
        public bool BetTime
        {
            get
            {
                return this.betTime;
            }

            set
            {
                if (this.betTime != value)
                {
                    this.betTime = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.BetTime));
                }
            }
        }

        /// <summary>
        /// False adds "RaceStatus Data Missing". That reason comes late in NoBetReasons, after the
        /// bank increase check, even though the field sits beside betTime.
        /// </summary>
        public bool RaceStatus
        {
            get
            {
                return this.raceStatus;
            }

            set
            {
                if (this.raceStatus != value)
                {
                    this.raceStatus = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.RaceStatus));
                }
            }
        }

        /// <summary>
        /// False adds "Active Runners Not Within Min/Max". The Runners string is not consulted;
        /// only this flag counts.
        /// </summary>
        public bool RunnerCount
        {
            get
            {
                return this.runnerCount;
            }

            set
            {
                if (this.runnerCount != value)
                {
                    this.runnerCount = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.RunnerCount));
                }
            }
        }

        /// <summary>
        /// False adds "Below Market Amount Matched" to NoBetReasons.
        /// </summary>
        public bool MarketAmountMatched
        {
            get
            {
                return this.marketAmountMatched;
            }

            set
            {
                if (this.marketAmountMatched != value)
                {
                    this.marketAmountMatched = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MarketAmountMatched));
                }
            }
        }

        /// <summary>
        /// False adds "Above Max Back Book", so true means the back book is not above its maximum.
        /// </summary>
        public bool MaxBackBook
        {
            get
            {
                return this.maxBackBook;
            }

            set
            {
                if (this.maxBackBook != value)
                {
                    this.maxBackBook = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MaxBackBook));
                }
            }
        }

        /// <summary>
        /// False adds "Below Min Lay Book", so true means the lay book is not below its minimum.
        /// </summary>
        public bool MinLayBook
        {
            get
            {
                return this.minLayBook;
            }

            set
            {
                if (this.minLayBook != value)
                {
                    this.minLayBook = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MinLayBook));
                }
            }
        }

        /// <summary>
        /// False adds "Selection Book Exceeds Max" to NoBetReasons.
        /// </summary>
        public bool MaxBookOfSelections
        {
            get
            {
                return this.maxBookOfSelections;
            }

            set
            {
                if (this.maxBookOfSelections != value)
                {
                    this.maxBookOfSelections = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MaxBookOfSelections));
                }
            }
        }

        /// <summary>
        /// False adds "Place Winners Not Within Min/Max" to NoBetReasons.
        /// </summary>
        public bool PlaceWinners
        {
            get
            {
                return this.placeWinners;
            }

            set
            {
                if (this.placeWinners != value)
                {
                    this.placeWinners = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.PlaceWinners));
                }
            }
        }

        /// <summary>
        /// False adds "Odds Not Within Min/Max" to NoBetReasons.
        /// </summary>
        public bool MinMaxOdds
        {
            get
            {
                return this.minMaxOdds;
            }

            set
            {
                if (this.minMaxOdds != value)
                {
                    this.minMaxOdds = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MinMaxOdds));
                }
            }
        }

        /// <summary>
        /// False adds "Money % Not Within Min/Max" to NoBetReasons.
        /// </summary>
        public bool MinMaxPercentMoney
        {
            get
            {
                return this.minMaxPercentMoney;
            }

            set
            {
                if (this.minMaxPercentMoney != value)
                {
                    this.minMaxPercentMoney = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MinMaxPercentMoney));
                }
            }
        }

        /// <summary>
        /// False adds "Do Not Bet On Reserves", so true is the passing state, like the other pass
        /// flags.
        /// </summary>
        public bool DontBetOnReserves
        {
            get
            {
                return this.dontBetOnReserves;
            }

            set
            {
                if (this.dontBetOnReserves != value)
                {
                    this.dontBetOnReserves = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.DontBetOnReserves));
                }
            }
        }

        /// <summary>
        /// False adds "Above Back/Lay Price Ratio" to NoBetReasons.
        /// </summary>
        public bool MaxBackLayPriceRatio
        {
            get
            {
                return this.maxBackLayPriceRatio;
            }

            set
            {
                if (this.maxBackLayPriceRatio != value)
                {
                    this.maxBackLayPriceRatio = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MaxBackLayPriceRatio));
                }
            }
        }

        /// <summary>
        /// False adds "Number Of Bets Below Min" to NoBetReasons.
        /// </summary>
        public bool MinNumberofBets
        {
            get
            {
                return this.minNumberofBets;
            }

            set
            {
                if (this.minNumberofBets != value)
                {
                    this.minNumberofBets = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MinNumberofBets));
                }
            }
        }

        /// <summary>
        /// False adds "Bets Already Exist For This Market/System", so true means no existing bets
        /// were found for this market and system.
        /// </summary>
        public bool NoExisitingBetsforSystem
        {
            get
            {
                return this.noExisitingBetsforSystem;
            }

            set
            {
                if (this.noExisitingBetsforSystem != value)
                {
                    this.noExisitingBetsforSystem = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.NoExisitingBetsforSystem));
                }
            }
        }

        /// <summary>
        /// False adds "Number Of Unsettled Bets Exceeded For System" to NoBetReasons.
        /// </summary>
        public bool UnsettledBetsAllowed
        {
            get
            {
                return this.unsettledBetsAllowed;
            }

            set
            {
                if (this.unsettledBetsAllowed != value)
                {
                    this.unsettledBetsAllowed = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.UnsettledBetsAllowed));
                }
            }
        }

        /// <summary>
        /// False adds "Max Liability Has Been Exceeded", so true means the liability limit still
        /// holds.
        /// </summary>
        public bool LiabilityTotal
        {
            get
            {
                return this.liabilityTotal;
            }

            set
            {
                if (this.liabilityTotal != value)
                {
                    this.liabilityTotal = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.LiabilityTotal));
                }
            }
        }

        /// <summary>
        /// False adds "Max Loss Amount Has Been Exceeded" to NoBetReasons.
        /// </summary>
        public bool LossAmount
        {
            get
            {
                return this.lossAmount;
            }

            set
            {
                if (this.lossAmount != value)
                {
                    this.lossAmount = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.LossAmount));
                }
            }
        }

        /// <summary>
        /// False adds "Max Profit Amount Has Been Exceeded". A profit limit blocks betting in the
        /// same way a loss limit does.
        /// </summary>
        public bool ProfitAmount
        {
            get
            {
                return this.profitAmount;
            }

            set
            {
                if (this.profitAmount != value)
                {
                    this.profitAmount = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.ProfitAmount));
                }
            }
        }

        /// <summary>
        /// False adds "Max Losers Have Been Exceeded" to NoBetReasons.
        /// </summary>
        public bool MaxLosers
        {
            get
            {
                return this.maxLosers;
            }

            set
            {
                if (this.maxLosers != value)
                {
                    this.maxLosers = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MaxLosers));
                }
            }
        }

        /// <summary>
        /// False adds "Max Winners Have Been Exceeded" to NoBetReasons.
        /// </summary>
        public bool MaxWinners
        {
            get
            {
                return this.maxWinners;
            }

            set
            {
                if (this.maxWinners != value)
                {
                    this.maxWinners = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.MaxWinners));
                }
            }
        }

        /// <summary>
        /// False adds "Max Consec Losers Have Been Exceeded" to NoBetReasons.
        /// </summary>
        public bool ConsecLosers
        {
            get
            {
                return this.consecLosers;
            }

            set
            {
                if (this.consecLosers != value)
                {
                    this.consecLosers = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.ConsecLosers));
                }
            }
        }

        /// <summary>
        /// False adds "Max Consec Winners Have Been Exceeded" to NoBetReasons.
        /// </summary>
        public bool ConsecWinners
        {
            get
            {
                return this.consecWinners;
            }

            set
            {
                if (this.consecWinners != value)
                {
                    this.consecWinners = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.ConsecWinners));
                }
            }
        }

        /// <summary>
        /// False adds "Bank Increase Has Been Exceeded" to NoBetReasons.
        /// </summary>
        public bool BankIncrease
        {
            get
            {
                return this.bankIncrease;
            }

            set
            {
                if (this.bankIncrease != value)
                {
                    this.bankIncrease = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.BankIncrease));
                }
            }
        }

        /// <summary>
        /// False adds "Below Minimum BSP Liability". NoBetReasons reads this property and
        /// AllConditionsMet reads its field, so both see the same value.
        /// </summary>
        public bool BSPLiability
        {
            get
            {
                return this.bSPLiability;
            }

            set
            {
                if (this.bSPLiability != value)
                {
                    this.bSPLiability = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.BSPLiability));
                }
            }
        }

        /// <summary>
        /// False adds "Extra Scenario Filter Criteria Not Met". This flag is independent of
        /// ExtraScenarios2, and both must be true for AllConditionsMet.
        /// </summary>
        public bool ExtraScenarios
        {
            get
            {
                return this.extraScenarios;
            }

            set
            {
                if (this.extraScenarios != value)
                {
                    this.extraScenarios = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.ExtraScenarios));
                }
            }
        }

        /// <summary>
        /// False adds "Extra Scenario2 Filter Criteria Not Met" to NoBetReasons.
        /// </summary>
        public bool ExtraScenarios2
        {
            get
            {
                return this.extraScenarios2;
            }

            set
            {
                if (this.extraScenarios2 != value)
                {
                    this.extraScenarios2 = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.ExtraScenarios2));
                }
            }
        }

        /// <summary>
        /// False adds "Bet(s) Has Stake Below Minimum", so true is the passing state despite the
        /// name.
        /// </summary>
        public bool StakeBelowMin
        {
            get
            {
                return this.stakeBelowMin;
            }
            set
            {
                if (this.stakeBelowMin != value)
                {
                    this.stakeBelowMin = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.StakeBelowMin));
                }
            }
        }
        /// <summary>
        /// The one flag that steers TriggerAllBetsAllowedAlert. False, with every other pass flag
        /// true, turns that alert on and AllConditionsMet off.
        /// </summary>
        public bool AllBetsAllowed
        {
            get
            {
                return this.allBetsAllowed;
            }
            set
            {
                if(this.allBetsAllowed !=value)
                {
                    this.allBetsAllowed = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.AllBetsAllowed));
                }
            }
        }

        /// <summary>
        /// Unlike the flags above, setting this to true adds a reason, and it has no effect on
        /// AllConditionsMet.
        /// </summary>
        public bool DutchBetImpossibleTarget
        {
            get
            {
                return this.dutchBetImpossibleTarget;
            }

            set
            {
                if (this.dutchBetImpossibleTarget != value)
                {
                    this.dutchBetImpossibleTarget = value;
                    this.OnPropertyChanged(PropertyOf<SystemConditionsMonitor>.Resolve(x => x.DutchBetImpossibleTarget));
                }
            }
        }
    }
}
