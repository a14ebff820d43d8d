/*
 * Holds the settings of one betting system and keeps derived state in step as values arrive
 * through data binding. Odds setters take their values from the exchange price ladder chosen in
 * the constructor. Each check list (event types, markets, countries, favourites, exclusions, order
 * and trap numbers) keeps a comma-joined text in sync through per-item change handlers, and a
 * change of event text rebuilds the market list. StakingPlanSelected and VirtualWalletAmount
 * create a new plan through StakingPlanReset, while the individual staking fields push updates to
 * the existing plan through StakingPlanChangeSettings. The plan reports balances back through
 * UpdateAndSaveSimWallet, which writes the virtual wallet with the rebuild suppressed and then
 * calls the owner. Callers construct first, assign the owner callbacks, then restore event checks
 * before market checks and BetType before PriceBasis.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Models.Betdaq;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Staking;
using BetBotPro.ViewModels.Helpers;
using BetBotPro.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;

namespace BetBotPro.Settings
{
    /// <summary>
    /// Settings for one system, bound to the screen. Besides storing values, several setters have
    /// side effects: odds are snapped to the exchange ladder, stop-limit changes reset alerts,
    /// event ticks rebuild the market list, and staking fields rebuild or update the live staking
    /// plan.
    /// </summary>
    public class ControlSettings : NotifyPropertyBase
    {
        /// <summary>
        /// Called from UpdateAndSaveSimWallet with the system index and new simulator balance. It
        /// must be assigned before a simulator wallet receives plan updates.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        public Action SaveAction { get; set; }
        /// <summary>
        /// Called after the virtual wallet rebuilds the staking plan. It must be set before
        /// VirtualWalletAmount changes once a plan exists.
        /// </summary>
        public Action ResetStartingBankAction { get; set; }
        /// <summary>
        /// Receives SystemName whenever a stop-condition limit changes. It may be left null, in
        /// which case nothing is reset.
        /// </summary>
        public Action<string> ResetStopConditionAlertsAction { get; set; }
        /// <summary>
        /// Passed to every staking plan this object builds.
        /// </summary>
        private string instanceName { get; set; }

        #region CONTROL
        /// <summary>
        /// Copied into the SystemIndex of every args object built for the staking plan, so the plan
        /// only learns a new index at its next reset or settings push.
        /// </summary>
        private int systemIndex;
        /// <summary>
        /// Changing the index raises a notification but does not call StakingPlanChangeSettings. A
        /// running plan therefore keeps the old index until another staking field changes or a new
        /// plan is selected.
        /// </summary>
        public int SystemIndex
        {
            get { return systemIndex; }
            set
            {
                // Equal writes are ignored, so a binding that writes back the value it has just
                // read raises no change event. Most plain setters below follow this same compare,
                // store and notify pattern.
                if (systemIndex != value)
                {
                    systemIndex = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.SystemIndex));
                }
            }
        }
        /// <summary>
        /// Read directly by SystemDisplayName and SystemDisplayNameShort, where null and empty both
        /// count as having no notes.
        /// </summary>
        private string systemNotes;
        /// <summary>
        /// Only SystemNotes is announced on change. SystemDisplayName and SystemDisplayNameShort
        /// are computed and raise no notification of their own here, so a binding to them is not
        /// told that the text it shows has changed.
        /// </summary>
        public string SystemNotes
        {
            get { return systemNotes; }
            set
            {
                if (systemNotes != value)
                {
                    systemNotes = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.SystemNotes));
                }
            }
        }
        private bool systemActive;
        /// <summary>
        /// Setting this flag has no side effect in this class beyond the change notification.
        /// </summary>
        public bool SystemActive
        {
            get { return systemActive; }
            set
            {
                if (systemActive != value)
                {
                    systemActive = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.SystemActive));
                }
            }
        }
        #endregion

        #region GENERAL_SETTINGS
        /// <summary>
        /// LoadStakingPlanItems compares this against the exact string "Lay", so "lay" or a value
        /// with spaces selects the Back plan list.
        /// </summary>
        private string betType;
        /// <summary>
        /// This setter is the only caller of LoadStakingPlanItems, and the constructor never sets
        /// BetType. StakingPlanItems therefore stays null until BetType is first set to a value
        /// that differs from the stored one.
        /// </summary>
        public string BetType
        {
            get { return betType; }
            set
            {
                if (betType != value)
                {
                    betType = value;
                    // Announced before PriceBasis and the plan list are changed, so a BetType
                    // listener running now still sees the old PriceBasis and the old
                    // StakingPlanItems.
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BetType));

                    // Price basis follows the bet type each time it changes, "Back" or "Lay", both
                    // of which are PriceBasisItems entries. A later explicit PriceBasis can still
                    // override it. The staking list is reloaded after the field is set, because
                    // LoadStakingPlanItems reads BetType.
                    PriceBasis = BetType;
                    LoadStakingPlanItems();
                }
            }
        }
        /// <summary>
        /// Filled with "Back" and "Lay" in the constructor. The setter compares references, so
        /// assigning a new list that holds the same strings still raises a notification.
        /// </summary>
        private List<String> betTypeItems;
        public List<String> BetTypeItems
        {
            get { return betTypeItems; }
            set
            {
                if (betTypeItems != value)
                {
                    betTypeItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BetTypeItems));
                }
            }
        }
        /// <summary>
        /// Expected to hold one entry of BetTimeOptionItems, but the setter does not check
        /// membership, so any string is stored, including a trigger that only the other exchange
        /// offers.
        /// </summary>
        private string betTimeOption;
        public string BetTimeOption
        {
            get { return betTimeOption; }
            set
            {
                if (betTimeOption != value)
                {
                    betTimeOption = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BetTimeOption));
                }
            }
        }
        /// <summary>
        /// Built in the constructor from the exchange: Betdaq gets a single entry and Betfair nine,
        /// in a fixed order.
        /// </summary>
        private List<String> betTimeOptionItems;
        public List<String> BetTimeOptionItems
        {
            get { return betTimeOptionItems; }
            set
            {
                if (betTimeOptionItems != value)
                {
                    betTimeOptionItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BetTimeOptionItems));
                }
            }
        }
        /// <summary>
        /// No ordering is enforced between BetTimeStart and BetTimeEnd. Each is stored exactly as
        /// given, negatives included.
        /// </summary>
        private double betTimeStart;
        public double BetTimeStart
        {
            get { return betTimeStart; }
            set
            {
                if (betTimeStart != value)
                {
                    betTimeStart = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BetTimeStart));
                }
            }
        }
        /// <summary>
        /// Independent of BetTimeStart. A start greater than the end is accepted without complaint.
        /// </summary>
        private double betTimeEnd;
        public double BetTimeEnd
        {
            get { return betTimeEnd; }
            set
            {
                if (betTimeEnd != value)
                {
                    betTimeEnd = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BetTimeEnd));
                }
            }
        }

        /// <summary>
        /// Starts at 0. After its first change it always holds a value returned by priceIncrements
        /// (a rounded tick or a one-tick step), never the raw requested number.
        /// </summary>
        private double minOdds;
        /// <summary>
        /// Besides its role as a filter, MinOdds is what the accumulator staking plan receives as
        /// its minimum odds, read each time that plan's args are built. A MinOdds change by itself
        /// does not push settings to the plan.
        /// </summary>
        public double MinOdds
        {
            get { return minOdds; }
            set
            {
                // Exact comparison. Any difference, however small, goes through the ladder logic
                // below, and an identical request is ignored without touching the tick step.
                if (!value.Equals(minOdds))
                {
                    // Snaps the requested odds onto the exchange's price ladder. If rounding lands
                    // back on the stored value, the setter steps one whole tick in the direction
                    // of the request instead. Without this a spinner nudge smaller than half a
                    // tick would never move the value. For example, with 0.02-wide ticks, 2.00 →
                    // 2.005 rounds to 2.00, so the result is one tick up.
                    double a = priceIncrements.RoundtoNearestTick(value);
                    // The direction comes from the raw requested value against the stored one, not
                    // from the rounded value. So a request just above the current price always
                    // moves up or stays on a higher tick.
                    if (value > minOdds)
                    {
                        // going up
                        if (a.Equals(minOdds)) // just in case - make sure 
                            minOdds = priceIncrements.TicksUp(minOdds);
                        else
                            minOdds = a;
                        // Publishes the width of the next tick above the new price, so a bound
                        // spinner's step matches the ladder at this price. The down branch uses
                        // the tick below, because tick widths change at band edges.
                        MinOddsTickIncrement = priceIncrements.TickIntervalUp(minOdds);
                    }
                    else
                    {
                        // going down
                        if (a.Equals(minOdds)) // just in case - make sure 
                            minOdds = priceIncrements.TicksDown(minOdds);
                        else
                            minOdds = a;
                        MinOddsTickIncrement = priceIncrements.TickIntervalDown(minOdds);
                    }
                    // Raised after MinOddsTickIncrement has announced its new step, so a listener
                    // on MinOdds can read both values already updated.
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MinOdds));
                }
            }
        }
        /// <summary>
        /// Snapped independently of MinOdds. Nothing here keeps MaxOdds at or above MinOdds, so a
        /// maximum below the minimum is accepted.
        /// </summary>
        private double maxOdds;
        public double MaxOdds
        {
            get { return maxOdds; }
            set
            {
                if (!value.Equals(maxOdds))
                {
                    // Same ladder snapping as MinOdds: round to a tick, and force a one-tick step
                    // when rounding would leave the value unchanged.
                    double a = priceIncrements.RoundtoNearestTick(value);
                    // Example with 0.01-wide ticks: stored 1.50 and a request of 1.504 rounds back
                    // to 1.50, so TicksUp moves the value one tick up instead of leaving it
                    // unchanged.
                    if (value > maxOdds)
                    {
                        if (a.Equals(maxOdds)) // just in case - make sure 
                            maxOdds = priceIncrements.TicksUp(maxOdds);
                        else
                            maxOdds = a;
                        // Keeps the spinner step for MaxOdds in line with the ladder band of the
                        // new price.
                        MaxOddsTickIncrement = priceIncrements.TickIntervalUp(maxOdds);
                    }
                    else
                    {
                        // Example with 0.01-wide ticks: stored 1.50 and a request of 1.497 rounds
                        // back to 1.50, so TicksDown moves the value one tick down.
                        if (a.Equals(maxOdds)) // just in case - make sure 
                            maxOdds = priceIncrements.TicksDown(maxOdds);
                        else
                            maxOdds = a;
                        MaxOddsTickIncrement = priceIncrements.TickIntervalDown(maxOdds);
                    }
                    // The tick-step notification has already been raised by this point, as with
                    // MinOdds, so both values are current when this fires.
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxOdds));
                }
            }
        }
        /// <summary>
        /// Stored as entered. There is no clamp and no ordering check against MaxPercentMoney.
        /// </summary>
        private double minPercentMoney;
        public double MinPercentMoney
        {
            get { return minPercentMoney; }
            set
            {
                if (minPercentMoney != value)
                {
                    minPercentMoney = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MinPercentMoney));
                }
            }
        }
        /// <summary>
        /// Independent of MinPercentMoney; a maximum below the minimum is kept as is.
        /// </summary>
        private double maxPercentMoney;
        public double MaxPercentMoney
        {
            get { return maxPercentMoney; }
            set
            {
                if (maxPercentMoney != value)
                {
                    maxPercentMoney = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxPercentMoney));
                }
            }
        }
        /// <summary>
        /// Stored as entered, zero and negatives included. Nothing here compares it with
        /// MaxRunners.
        /// </summary>
        private int minRunners;
        public int MinRunners
        {
            get { return minRunners; }
            set
            {
                if (minRunners != value)
                {
                    minRunners = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MinRunners));
                }
            }
        }
        /// <summary>
        /// Independent of MinRunners; no ordering between the two is enforced.
        /// </summary>
        private int maxRunners;
        public int MaxRunners
        {
            get { return maxRunners; }
            set
            {
                if (maxRunners != value)
                {
                    maxRunners = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxRunners));
                }
            }
        }
        /// <summary>
        /// Stored unvalidated, so 0 stays 0 and negatives are kept.
        /// </summary>
        private double maxBackLayPriceRatio;
        public double MaxBackLayPriceRatio
        {
            get { return maxBackLayPriceRatio; }
            set
            {
                if (maxBackLayPriceRatio != value)
                {
                    maxBackLayPriceRatio = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxBackLayPriceRatio));
                }
            }
        }
        /// <summary>
        /// Only stored and announced. None of the staking args built in this class carry this
        /// value.
        /// </summary>
        private double maxStakeLiability;
        public double MaxStakeLiability
        {
            get { return maxStakeLiability; }
            set
            {
                if (maxStakeLiability != value)
                {
                    maxStakeLiability = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxStakeLiability));
                }
            }
        }
        /// <summary>
        /// Unlike MaxNumberOfBets this limit has no lower bound, so 0 and negatives are stored as
        /// given.
        /// </summary>
        private int minNumberofBets;
        public int MinNumberofBets
        {
            get { return minNumberofBets; }
            set
            {
                if (minNumberofBets != value)
                {
                    minNumberofBets = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MinNumberofBets));
                }
            }
        }
        /// <summary>
        /// The field starts at 0 and is only raised to at least 1 when the setter runs. Until the
        /// first set, the getter returns 0.
        /// </summary>
        private int maxNumberOfBets;
        public int MaxNumberOfBets
        {
            get { return maxNumberOfBets; }
            set
            {
                if (maxNumberOfBets != value)
                {
                    maxNumberOfBets = value;
                    // The stored limit is never below 1. Setting 0 while 1 is stored still passes
                    // the inequality test, is replaced by 1, and raises a change so the screen
                    // shows 1 again.
                    if (maxNumberOfBets < 1) maxNumberOfBets = 1;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxNumberOfBets));
                }
            }
        }
        /// <summary>
        /// Stored as entered, with no clamp.
        /// </summary>
        private double minAmountMatched;
        public double MinAmountMatched
        {
            get { return minAmountMatched; }
            set
            {
                if (minAmountMatched != value)
                {
                    minAmountMatched = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MinAmountMatched));
                }
            }
        }
        /// <summary>
        /// Stored as entered. MaxBackBook and MinLayBook are not checked against each other.
        /// </summary>
        private double maxBackBook;
        public double MaxBackBook
        {
            get { return maxBackBook; }
            set
            {
                if (maxBackBook != value)
                {
                    maxBackBook = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxBackBook));
                }
            }
        }
        private double minLayBook;
        public double MinLayBook
        {
            get { return minLayBook; }
            set
            {
                if (minLayBook != value)
                {
                    minLayBook = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MinLayBook));
                }
            }
        }
        /// <summary>
        /// Stored as entered, with no range check.
        /// </summary>
        private double maxBookOfSelections;
        public double MaxBookOfSelections
        {
            get { return maxBookOfSelections; }
            set
            {
                if (maxBookOfSelections != value)
                {
                    maxBookOfSelections = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxBookOfSelections));
                }
            }
        }
        /// <summary>
        /// Stored unchecked. A minimum above MaxPlaceWinners is accepted.
        /// </summary>
        private int minPlaceWinners;
        public int MinPlaceWinners
        {
            get { return minPlaceWinners; }
            set
            {
                if (minPlaceWinners != value)
                {
                    minPlaceWinners = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MinPlaceWinners));
                }
            }
        }
        private int maxPlaceWinners;
        public int MaxPlaceWinners
        {
            get { return maxPlaceWinners; }
            set
            {
                if (maxPlaceWinners != value)
                {
                    maxPlaceWinners = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxPlaceWinners));
                }
            }
        }
        /// <summary>
        /// One of several stop limits. Its setter is one of those that reset stop alerts on change.
        /// </summary>
        private double lossAmount;
        /// <summary>
        /// LossAmount, ProfitAmount, MaxLosers, MaxWinners, ConsecutiveLosers, ConsecutiveWinners
        /// and BankIncrease each call ResetStopConditionAlertsAction on change. TrailingStop,
        /// BankPercIncrease and BankIncreaseTarget do not.
        /// </summary>
        public double LossAmount
        {
            get { return lossAmount; }
            set
            {
                if (lossAmount != value)
                {
                    lossAmount = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LossAmount));
                    // A changed stop limit clears any stop alerts already raised for this system,
                    // keyed by SystemName. The name should therefore be set before stop limits are
                    // edited.
                    if(ResetStopConditionAlertsAction != null)
                        ResetStopConditionAlertsAction(this.SystemName);
                }
            }
        }
        private double profitAmount;
        public double ProfitAmount
        {
            get { return profitAmount; }
            set
            {
                if (profitAmount != value)
                {
                    profitAmount = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ProfitAmount));
                    // Runs after the notification, so the new limit is already stored when the
                    // callback receives the name.
                    if (ResetStopConditionAlertsAction != null)
                        ResetStopConditionAlertsAction(this.SystemName);
                }
            }
        }
        private int maxLosers;
        public int MaxLosers
        {
            get { return maxLosers; }
            set
            {
                if (maxLosers != value)
                {
                    maxLosers = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxLosers));
                    // As with the other stop limits, the callback identifies the system by
                    // SystemName only, not by SystemIndex.
                    if (ResetStopConditionAlertsAction != null)
                        ResetStopConditionAlertsAction(this.SystemName);
                }
            }
        }
        private int maxWinners;
        public int MaxWinners
        {
            get { return maxWinners; }
            set
            {
                if (maxWinners != value)
                {
                    maxWinners = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxWinners));
                    // An unchanged value skips both the notification and the alert reset.
                    if (ResetStopConditionAlertsAction != null)
                        ResetStopConditionAlertsAction(this.SystemName);
                }
            }
        }
        private int consecutiveLosers;
        public int ConsecutiveLosers
        {
            get { return consecutiveLosers; }
            set
            {
                if (consecutiveLosers != value)
                {
                    consecutiveLosers = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ConsecutiveLosers));
                    // The null check is repeated on each change, because the callback is a public
                    // property that may be assigned or cleared at any time.
                    if (ResetStopConditionAlertsAction != null)
                        ResetStopConditionAlertsAction(this.SystemName);
                }
            }
        }
        private int consecutiveWinners;
        public int ConsecutiveWinners
        {
            get { return consecutiveWinners; }
            set
            {
                if (consecutiveWinners != value)
                {
                    consecutiveWinners = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ConsecutiveWinners));
                    // Same alert reset as the other win and loss counts.
                    if (ResetStopConditionAlertsAction != null)
                        ResetStopConditionAlertsAction(this.SystemName);
                }
            }
        }
        /// <summary>
        /// Toggling the trailing stop does not reset stop alerts, unlike the numeric limits around
        /// it.
        /// </summary>
        private bool trailingStop;
        public bool TrailingStop
        {
            get { return trailingStop; }
            set
            {
                if (trailingStop != value)
                {
                    trailingStop = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TrailingStop));
                }
            }
        }
        private double bankIncrease;
        public double BankIncrease
        {
            get { return bankIncrease; }
            set
            {
                if (bankIncrease != value)
                {
                    bankIncrease = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BankIncrease));
                    // BankIncrease resets alerts, while its percentage counterpart below does not.
                    if (ResetStopConditionAlertsAction != null)
                        ResetStopConditionAlertsAction(this.SystemName);
                }
            }
        }
        /// <summary>
        /// No alert reset on change, unlike BankIncrease.
        /// </summary>
        private double bankPercIncrease;
        public double BankPercIncrease
        {
            get { return bankPercIncrease; }
            set
            {
                if (bankPercIncrease != value)
                {
                    bankPercIncrease = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BankPercIncrease));
                }
            }
        }
        /// <summary>
        /// Free text. This class keeps no list of allowed values for it and checks nothing.
        /// </summary>
        private string bankIncreaseTarget;
        public string BankIncreaseTarget
        {
            get { return bankIncreaseTarget; }
            set
            {
                if (bankIncreaseTarget != value)
                {
                    bankIncreaseTarget = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BankIncreaseTarget));
                }
            }
        }
        /// <summary>
        /// On Betdaq this always reads false once the setter has run. The field itself starts false
        /// on both exchanges.
        /// </summary>
        private bool betonBSP;
        public bool BetonBSP
        {
            get { return betonBSP; }
            set
            {
                // Starting price bets are never allowed on Betdaq. The flag is forced false and a
                // change is always raised, even when the value is unchanged, so a bound checkbox
                // that was ticked flips back.
                if (exchange == Exchange.Betdaq)
                {
                    betonBSP = false;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BetonBSP));
                }
                else
                {
                    // Betfair path: the usual compare, store and notify.
                    if (betonBSP != value)
                    {
                        betonBSP = value;
                        OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.BetonBSP));
                    }
                }
            }
        }
        /// <summary>
        /// Stored as entered, with no lower bound.
        /// </summary>
        private int unsettledBetsAllowed;
        public int UnsettledBetsAllowed
        {
            get { return unsettledBetsAllowed; }
            set
            {
                if (unsettledBetsAllowed != value)
                {
                    unsettledBetsAllowed = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.UnsettledBetsAllowed));
                }
            }
        }
        /// <summary>
        /// Stored as entered and not compared with UnsettledBetsAllowed.
        /// </summary>
        private int unsettledBetsAnySystem;
        public int UnsettledBetsAnySystem
        {
            get { return unsettledBetsAnySystem; }
            set
            {
                if (unsettledBetsAnySystem != value)
                {
                    unsettledBetsAnySystem = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.UnsettledBetsAnySystem));
                }
            }
        }
        /// <summary>
        /// A whole number of ticks, stored unchanged. Negatives are accepted.
        /// </summary>
        private int tickOffset;
        public int TickOffset
        {
            get { return tickOffset; }
            set
            {
                if (tickOffset != value)
                {
                    tickOffset = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TickOffset));
                }
            }
        }
        /// <summary>
        /// Stored and announced only.
        /// </summary>
        private bool skipReserves;
        public bool SkipReserves
        {
            get { return skipReserves; }
            set
            {
                if (skipReserves != value)
                {
                    skipReserves = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.SkipReserves));
                }
            }
        }
        /// <summary>
        /// Every BetType change overwrites this with the new BetType. When restoring settings,
        /// apply PriceBasis after BetType, or a saved "LastPriceTraded" is replaced.
        /// </summary>
        private string priceBasis;
        public string PriceBasis
        {
            get { return priceBasis; }
            set
            {
                if (priceBasis != value)
                {
                    priceBasis = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.PriceBasis));
                }
            }
        }
        /// <summary>
        /// Three choices. Given BetType's items "Back" and "Lay", "LastPriceTraded" can only come
        /// from an explicit PriceBasis set.
        /// </summary>
        private List<String> priceBasisItems;
        public List<String> PriceBasisItems
        {
            get { return priceBasisItems; }
            set
            {
                if (priceBasisItems != value)
                {
                    priceBasisItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.PriceBasisItems));
                }
            }
        }
        private bool keepInplay;
        public bool KeepInplay
        {
            get { return keepInplay; }
            set
            {
                if (keepInplay != value)
                {
                    keepInplay = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KeepInplay));
                }
            }
        }
        /// <summary>
        /// Stored and announced only, like the neighbouring flags.
        /// </summary>
        private bool includeCommission;
        public bool IncludeCommission
        {
            get { return includeCommission; }
            set
            {
                if (includeCommission != value)
                {
                    includeCommission = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.IncludeCommission));
                }
            }
        }
        private bool useResultsProfitLoss;
        public bool UseResultsProfitLoss
        {
            get { return useResultsProfitLoss; }
            set
            {
                if (useResultsProfitLoss != value)
                {
                    useResultsProfitLoss = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.UseResultsProfitLoss));
                }
            }
        }
        /// <summary>
        /// Independent of FixedPriceBet. Turning it off leaves the stored price and its tick step
        /// as they are.
        /// </summary>
        private bool fixedPriceBetEnabled;
        public bool FixedPriceBetEnabled
        {
            get { return fixedPriceBetEnabled; }
            set
            {
                if (fixedPriceBetEnabled != value)
                {
                    fixedPriceBetEnabled = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FixedPriceBetEnabled));
                }
            }
        }
        /// <summary>
        /// Starts at 0. Once set, it holds a value from priceIncrements, as MinOdds does.
        /// </summary>
        private double fixedPriceBet;
        public double FixedPriceBet
        {
            get { return fixedPriceBet; }
            set
            {
                if (!value.Equals(fixedPriceBet))
                {
                    // Same ladder snapping as MinOdds, applied to the fixed price a bet is placed
                    // at.
                    double a = priceIncrements.RoundtoNearestTick(value);
                    // Example with 0.02-wide ticks: stored 3.00 and a request of 3.005 rounds back
                    // to 3.00, so TicksUp gives the next tick.
                    if (value > fixedPriceBet)
                    {
                        // going up
                        if (a.Equals(fixedPriceBet)) // just in case - make sure 
                            fixedPriceBet = priceIncrements.TicksUp(fixedPriceBet);
                        else
                            fixedPriceBet = a;
                        // Keeps the spinner step for the fixed price in line with the ladder band
                        // it now sits in.
                        FixedPriceBetTickIncrement = priceIncrements.TickIntervalUp(fixedPriceBet);
                    }
                    else
                    {
                        // going down
                        if (a.Equals(fixedPriceBet)) // just in case - make sure 
                            fixedPriceBet = priceIncrements.TicksDown(fixedPriceBet);
                        else
                            fixedPriceBet = a;
                        FixedPriceBetTickIncrement = priceIncrements.TickIntervalDown(fixedPriceBet);
                    }
                    // Announced after FixedPriceBetTickIncrement, so both values are current when
                    // this fires.
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FixedPriceBet));
                }
            }
        }
        /// <summary>
        /// Set true only around the VirtualWalletAmount assignment in UpdateAndSaveSimWallet, and
        /// read only by that setter.
        /// </summary>
        private bool disableSystemRefresh;
        /// <summary>
        /// Starts at 0, which ActualWalletAmount treats as having no simulator wallet.
        /// </summary>
        private double virtualWalletAmount;
        public double VirtualWalletAmount
        {
            get { return virtualWalletAmount; }
            set
            {
                // Math.Abs of the difference is above 0.0 for any nonzero difference, so this
                // works as a plain inequality test.
                if (Math.Abs(virtualWalletAmount - value) > 0.0)
                { 
                    virtualWalletAmount = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.VirtualWalletAmount));
                    // A new virtual bank rebuilds the staking plan from scratch. History is
                    // cleared unless PersistStaking is on, and the owner is then asked to reset
                    // its starting bank. Nothing is rebuilt before a plan exists, or while
                    // disableSystemRefresh is set by a plan-driven balance update.
                    if (StakingPlan != null && !disableSystemRefresh)
                    {
                        StakingPlanReset(!PersistStaking);
                        // ResetStartingBankAction is invoked without a null check, so it must be
                        // assigned before the virtual wallet changes once a plan exists.
                        ResetStartingBankAction();
                    }
                }
            }
        }
        /// <summary>
        /// Set directly in the constructor, so the initial balance raises no notification.
        /// </summary>
        private double realWalletAmount;
        /// <summary>
        /// A new real balance never rebuilds the staking plan. Plans see it only through
        /// ActualWalletAmount at their next reset or settings push, and only while the virtual
        /// amount is below 0.01.
        /// </summary>
        public double RealWalletAmount
        {
            get { return realWalletAmount; }
            set
            {
                if (realWalletAmount != value)
                {
                    realWalletAmount = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RealWalletAmount));
                }
            }
        }
        /// <summary>
        /// The wallet the staking plans start from: the simulator amount when one is set, otherwise
        /// the real balance.
        /// </summary>
        public double ActualWalletAmount
        {
            get
            {
                // Any virtual amount under 0.01, including zero and negatives, counts as no
                // simulator wallet, so the real balance is used. For example, virtual 0 gives the
                // real balance; virtual 250 gives 250.
                if (VirtualWalletAmount < 0.01)
                    return RealWalletAmount;
                else
                    return VirtualWalletAmount;
            }
        }

        // TICK INCREMENTS

        private double minOddsTickIncrement;
        /// <summary>
        /// Written only by the MinOdds setter through the private setter. It stays 0 until MinOdds
        /// first changes.
        /// </summary>
        public double MinOddsTickIncrement
        {
            get { return minOddsTickIncrement; }
            private set
            {
                if (!value.Equals(minOddsTickIncrement))
                {
                    minOddsTickIncrement = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MinOddsTickIncrement));
                }
            }
        }
        private double maxOddsTickIncrement;
        /// <summary>
        /// Written only by the MaxOdds setter. It stays 0 until MaxOdds first changes.
        /// </summary>
        public double MaxOddsTickIncrement
        {
            get { return maxOddsTickIncrement; }
            private set
            {
                if (!value.Equals(maxOddsTickIncrement))
                {
                    maxOddsTickIncrement = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MaxOddsTickIncrement));
                }
            }
        }
        private double fixedPriceBetTickIncrement;
        /// <summary>
        /// Written only by the FixedPriceBet setter. It stays 0 until the fixed price first
        /// changes.
        /// </summary>
        public double FixedPriceBetTickIncrement
        {
            get { return fixedPriceBetTickIncrement; }
            private set
            {
                if (!value.Equals(fixedPriceBetTickIncrement))
                {
                    fixedPriceBetTickIncrement = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FixedPriceBetTickIncrement));
                }
            }
        }

        /// <summary>
        /// A public field rather than a property, so bindings get no notification when it changes.
        /// It starts at 0.05.
        /// </summary>
        public double LiveCommission = 0.05;

        /// <summary>
        /// Set once in the constructor. The BetonBSP setter reads it, and it is passed to each
        /// country, event and market lookup.
        /// </summary>
        private Exchange exchange;
        /// <summary>
        /// Assigned only in the constructor. Every odds setter uses it, so those setters must not
        /// run before construction completes.
        /// </summary>
        private IPriceIncrements priceIncrements;

        /// <summary>
        /// No staking plan is built here and BetType is not set, so StakingPlanItems, PriceBasis
        /// and StakingPlan all start null. The owner callbacks are unset too, so assign them before
        /// the virtual wallet changes or a plan starts reporting balances.
        /// </summary>
        public ControlSettings(Exchange ex, double totalBalance, string instance)
        {
            // Assigned to the field, not the property, so there is no notification and no plan
            // side effect.
            realWalletAmount = totalBalance;
            // The exchange must be stored before the item lists below are loaded, because
            // LoadCountryItems and LoadEventTypeItems read it.
            exchange = ex;
            // Passed to the constructor of every plan that StakingPlanReset creates.
            instanceName = instance;

            // Betdaq gets its own price ladder and only the start-time bet trigger. Betfair offers
            // the race-status triggers as well.
            if (ex == Exchange.Betdaq)
            {
                // From here on, every odds setter rounds and steps through this object.
                priceIncrements = new BetdaqPriceIncrements();
                // Only the start-time trigger exists on Betdaq.
                BetTimeOptionItems = new List<String>()
                {
                    "OfficialOff / StartTime",
                };
            }
            else
            {
                priceIncrements = new BetfairPriceIncrements();
                BetTimeOptionItems = new List<String>()
                {
                    "OfficialOff / StartTime",
                    "Parading",
                    "GoingDown",
                    "GoingBehind",
                    "Approaching",
                    "GoingInTraps",
                    "HareRunning",
                    "AtThePost",
                    "Off",
                };
            }

            // Country and event lists are filled from the exchange here. The market list starts
            // empty and is only filled once EventTypeCheckedItemsText is set.
            countryItems = new SmartCollection<CountryDataItem>();
            // Countries and event types depend only on exchange, which is already set, so their
            // order relative to each other here does not matter.
            CountryItems.AddRange(LoadCountryItems());
            // Created empty so that the market methods see an empty list rather than null before
            // any event type is ticked.
            marketTypeItems = new SmartCollection<MarketTypeDataItem>();
            eventTypeItems = new SmartCollection<EventTypeDataItem>();
            // Each event item arrives with its change handler already attached by
            // LoadEventTypeItems.
            EventTypeItems.AddRange(LoadEventTypeItems());
            // Assigned through the property, so a change notification is raised during
            // construction. The same applies to the other lists below that are set through
            // properties.
            BetTypeItems = new List<String>()
            {
                "Back",
                "Lay",
            };
            PriceBasisItems = new List<String>()
            {
                "Back",
                "Lay",
                "LastPriceTraded",
            };

            // Start-with choices for the simulator and live cycle.
            CycleSimLive_StartWithItems = new List<String>()
            {
                "Simulator",
                "Live",
            };

            // Action lists for the recovery-style plans. StakingPlanReset compares the chosen text
            // literally, so these spellings must stay exactly "Reset" and "Stop".
            RecoveryStakingActionItems = new List<String>()
            {
                "Reset",
                "Stop",
            };
            RecoveryStaking2ActionItems = new List<String>()
            {
                "Reset",
                "Stop",
            };
            FibonacciSequenceStakeActionItems = new List<String>()
            {
                "Reset",
                "Stop",
            };
            TargetProfitStakingActionItems = new List<String>()
            {
                "Reset",
                "Stop",
            };
            // Only the loss pot plan adds "MaxLiability", which matches its three-way action
            // mapping in StakingPlanReset.
            LossPotRecoveryStakeActionItems = new List<String>()
            {
                "Reset",
                "Stop",
                "MaxLiability",
            };
            Fibonacci15StepStakeActionItems = new List<String>()
            {
                "Reset",
                "Stop",
            };
            // Both Kelly lists offer the same two strings. For KellyLayStake, the chosen string is
            // passed to the plan unchanged.
            KellyStakeStakeOrLiabilityItems = new List<String>()
            {
                "Liability",
                "Stake",
            };
            KellyLayStakeStakeOrLiabilityItems = new List<String>()
            {
                "Liability",
                "Stake",
            };
            FixedLiabilityStakingActionItems = new List<String>()
            {
                "Reset",
                "Stop",
            };

            // Written to the field, so there is no notification. SelectionOption compares against
            // these exact strings, "Manual Selection" among them.
            selectionOptionItems = new List<String>()
            {
                "1st Selection",
                "All Trap Selection",
                "Favourite Selection",
                "Last Trap/SaddleCloth Selection",
                "Manual Selection",
                "Money% Selection",
                "Multiple Trap/SaddleCloth Selection",
                "Order Selection",
                "Favourite Sequence",
                "Trap/SaddleCloth Sequence",
            };

            // The favourites, exclusions, order and trap lists below each hold 100 numbered,
            // unchecked items with their handlers attached.
            fSFavsItems = new SmartCollection<FavouritesDataItem>();
            FSFavsItems.AddRange(LoadFSFavsItems());
            fSExcFavsItems = new SmartCollection<ExcludeFavouritesDataItem>();
            FSExcFavsItems.AddRange(LoadFSExcFavsItems());
            oSOrderItems = new SmartCollection<OrderDataItem>();
            OSOrderItems.AddRange(LoadOSOrderItems());

            multipleTrapStallItems = new SmartCollection<MultipleTrapStallDataItem>();
            MultipleTrapStallItems.AddRange(LoadMultipleTrapStallItems());
        }

        #endregion

        #region SYSTEMS ADVANCED

        // SYSTEM NAME, USED FOR SAVE AND DISPLAY PURPOSES

        private string systemName;
        /// <summary>
        /// Used as the key passed to ResetStopConditionAlertsAction, and as the display fallback
        /// when notes are empty. A rename announces only SystemName.
        /// </summary>
        public string SystemName
        {
            get
            {
                return systemName;
            }
            set
            {
                if (systemName != value)
                {
                    systemName = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.SystemName));
                }
            }
        }

        // SYSTEM NOTES, USED FOR SAVE AND DISPLAY PURPOSES

        public string SystemDisplayName
        {
            get
            {
                // Non-empty notes take priority over the system name for display.
                if (string.IsNullOrEmpty(systemNotes))
                    return SystemName;
                else
                    return SystemNotes;
            }
        }
        public string SystemDisplayNameShort
        {
            get
            {
                // The short form shows at most the first 20 characters of the notes, and the full
                // name when there are none.
                if (string.IsNullOrEmpty(systemNotes))
                    return SystemName;
                else
                    return SystemNotes.Left(20);
            }
        }


        // EVENT TYPES

        private SmartCollection<EventTypeDataItem> eventTypeItems;
        /// <summary>
        /// Replacing the collection attaches no handlers. Only items made by LoadEventTypeItems
        /// have them, so a collection swapped in from outside would not keep the checked text
        /// current.
        /// </summary>
        public SmartCollection<EventTypeDataItem> EventTypeItems
        {
            get { return eventTypeItems; }
            set
            {
                if (eventTypeItems != value)
                {
                    eventTypeItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.EventTypeItems));
                }
            }
        }

        /// <summary>
        /// Comma-joined names of the checked event types in list order; it starts null.
        /// LoadMarketTypeItems passes this field to the market lookup.
        /// </summary>
        private string eventTypeCheckedItemsText;
        public string EventTypeCheckedItemsText
        {
            get { return eventTypeCheckedItemsText; }
            set
            {
                if (eventTypeCheckedItemsText != value)
                {
                    eventTypeCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.EventTypeCheckedItemsText));
                    // Every change of event text replaces the market list with fresh, unchecked
                    // items, so all market checks are lost. UpdateEventCheckedText sets this text,
                    // so ticking any event type has the same effect. When restoring saved
                    // settings, load the event checks before the market checks, or
                    // LoadMarketCheckedItems works on a list that is then thrown away.
                    MarketTypeItems = new SmartCollection<MarketTypeDataItem>();
                    // MarketTypeCheckedItemsText is not updated here. After the rebuild it still
                    // holds the earlier market names while every new item is unchecked, until a
                    // market tick or LoadMarketCheckedItems rebuilds it.
                    MarketTypeItems.AddRange(LoadMarketTypeItems());
                }
            }
        }

        /// <summary>
        /// The rebuilt text follows the order of EventTypeItems, not the saved order, and names
        /// missing from the list are dropped. Because the rebuild goes through the
        /// EventTypeCheckedItemsText setter, a result that differs from the stored text also
        /// replaces the market list.
        /// </summary>
        public void LoadEventCheckedItems(string eventTypeCheckedItemsText)
        {
            // Null or empty saved text leaves both the items and EventTypeCheckedItemsText
            // unchanged.
            if (!string.IsNullOrEmpty(eventTypeCheckedItemsText))
            {
                // String.Split keeps empty tokens, so "A,,B" yields an empty entry, which matches
                // no name.
                var selectedValues = eventTypeCheckedItemsText.Split(',');

                // Check the items from the settings file - instead flicks All
                foreach (var item in EventTypeItems)
                {
                    // The handler is detached while the saved state is applied. Otherwise each
                    // item would rebuild the text, and a saved "All" would cascade onto the other
                    // items. Every item takes its state from the saved list alone, and the text is
                    // rebuilt once afterwards.
                    item.PropertyChanged -= new PropertyChangedEventHandler(OnEventTypeDataItemPropertyChanged);
                    // Names are matched with exact, case-sensitive string equality against the
                    // comma-split tokens. A token with a stray space matches nothing.
                    var check = selectedValues.Any(item.EventName.Equals);
                    item.IsChecked = check;
                    // Removing a handler that is not attached does nothing. Each item therefore
                    // ends with exactly one subscription, provided it had at most one before.
                    item.PropertyChanged += new PropertyChangedEventHandler(OnEventTypeDataItemPropertyChanged);
                }

                // Update EventCheckedItemsText
                UpdateEventCheckedText();
            }
        }
        /// <summary>
        /// Each item gets the change handler at creation, so user ticks keep
        /// EventTypeCheckedItemsText current from the start.
        /// </summary>
        private List<EventTypeDataItem> LoadEventTypeItems()
        {
            // Builds a fresh list on each call; nothing is cached.
            var allItems = new List<EventTypeDataItem>();
            // The lookup receives the current exchange, so this must run after exchange is set.
            var m = new BetfairMarketType();
            var eventTypeList = m.EventTypeList(exchange);
            foreach (var eventType in eventTypeList)
            {
                // Items start unchecked, so EventTypeCheckedItemsText stays null until something
                // is ticked or loaded.
                var item = new EventTypeDataItem(eventType, false);
                item.PropertyChanged += new PropertyChangedEventHandler(OnEventTypeDataItemPropertyChanged);
                allItems.Add(item);
            }
            return allItems;
        }
        /// <summary>
        /// Rebuilds the text from scratch on every call by scanning all items.
        /// </summary>
        public void UpdateEventCheckedText()
        {
            int size = EventTypeItems.Count;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                EventTypeDataItem item = EventTypeItems[i];
                // Names must not contain commas, because the saved text is split on commas when it
                // is reloaded.
                if (item.IsChecked) { sb.AppendFormat("{0},", item.EventName); }
            }
            // Drops the trailing comma, for example "Horse Racing,Greyhound Racing," → "Horse
            // Racing,Greyhound Racing". Nothing checked gives "".
            if (sb.Length > 2) { sb.Remove(sb.Length - 1, 1); } // remove last ,

            // Goes through the setter, so a different result rebuilds the market list, while an
            // identical result changes nothing.
            EventTypeCheckedItemsText = sb.ToString();
        }
        /// <summary>
        /// Sets every item with its handler detached, so the method does not rebuild the text
        /// itself. Callers follow it with UpdateEventCheckedText, as the item handler does.
        /// </summary>
        public void SetEventCheckAllItems(bool isChecked)
        {
            foreach (EventTypeDataItem item in EventTypeItems)
            {
                item.PropertyChanged -= new PropertyChangedEventHandler(OnEventTypeDataItemPropertyChanged);
                item.IsChecked = isChecked;
                item.PropertyChanged += new PropertyChangedEventHandler(OnEventTypeDataItemPropertyChanged);
            }
        }
        /// <summary>
        /// Runs for any property change on an item, not only IsChecked, and always rebuilds the
        /// checked text. For event types, that in turn rebuilds the market list.
        /// </summary>
        private void OnEventTypeDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Hard cast. In this code the handler is attached only to EventTypeDataItem objects.
            EventTypeDataItem item = (EventTypeDataItem)sender;
            // Toggling the "All" item sets every item, "All" included, to the same state. Handlers
            // are detached while doing so, so this does not recurse.
            if (item.EventName == "All")
            {
                // The All item is set to the state it already has. Its handler is detached
                // meanwhile, so no second pass starts.
                SetEventCheckAllItems(item.IsChecked);
            }
            // Example: with items All, A and B, ticking All checks all three and the text becomes
            // "All,A,B", which then rebuilds the market list.
            UpdateEventCheckedText();
        }



        // MARKET TYPE

        private SmartCollection<MarketTypeDataItem> marketTypeItems;
        /// <summary>
        /// A new collection object is assigned on each change of event text, and the notification
        /// lets bindings move to it.
        /// </summary>
        public SmartCollection<MarketTypeDataItem> MarketTypeItems
        {
            get { return marketTypeItems; }
            set
            {
                if (marketTypeItems != value)
                {
                    marketTypeItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MarketTypeItems));
                }
            }
        }
        /// <summary>
        /// Comma-joined MarketTypeName values of the checked items, in list order; it starts null.
        /// </summary>
        private string marketTypeCheckedItemsText;
        public string MarketTypeCheckedItemsText
        {
            get { return marketTypeCheckedItemsText; }
            set
            {
                if (marketTypeCheckedItemsText != value)
                {
                    marketTypeCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MarketTypeCheckedItemsText));
                }
            }
        }
        /// <summary>
        /// Saved names that no longer appear in the current market list are dropped, because the
        /// text is rebuilt only from items that exist.
        /// </summary>
        public void LoadMarketCheckedItems(string marketTypeCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(marketTypeCheckedItemsText))
            {
                // Market names are matched exactly as stored in MarketTypeName. An empty or null
                // list leaves the items and the text as they are.
                var selectedValues = marketTypeCheckedItemsText.Split(',');

                // Check the items from the settings file - instead flicks All
                foreach (var item in MarketTypeItems)
                {
                    item.PropertyChanged -= new PropertyChangedEventHandler(OnMarketTypeDataItemPropertyChanged);
                    // string.Equals used as a method group compares ordinally, so case and spacing
                    // must match exactly.
                    var check = selectedValues.Any(item.MarketTypeName.Equals);
                    item.IsChecked = check;
                    item.PropertyChanged += new PropertyChangedEventHandler(OnMarketTypeDataItemPropertyChanged);
                }

                // Update MarketCheckedItemsText
                UpdateMarketCheckedText();
            }
        }
        /// <summary>
        /// Each item is named from the entry's EventTypeAndMarketType. That name is what the
        /// checked text stores and what a reload matches against.
        /// </summary>
        private List<MarketTypeDataItem> LoadMarketTypeItems()
        {
            var allItems = new List<MarketTypeDataItem>();
            var m = new BetfairMarketType();
            // Reads the field, which the EventTypeCheckedItemsText setter has already assigned
            // before it calls this.
            var marketTypeList = m.MarketTypeListChecked(exchange, this.eventTypeCheckedItemsText);
            foreach (var marketType in marketTypeList)
            {
                // Unchecked on creation, so earlier market checks are not carried over into the
                // new list.
                var item = new MarketTypeDataItem(marketType.EventTypeAndMarketType, false);
                item.PropertyChanged += new PropertyChangedEventHandler(OnMarketTypeDataItemPropertyChanged);
                allItems.Add(item);
            }
            return allItems;
        }
        /// <summary>
        /// Unlike the event text, a change of market text triggers no further rebuild.
        /// </summary>
        public void UpdateMarketCheckedText()
        {
            int size = MarketTypeItems.Count;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                MarketTypeDataItem item = MarketTypeItems[i];
                if (item.IsChecked) { sb.AppendFormat("{0},", item.MarketTypeName); }
            }
            // Same trailing-comma trim as the event list. The result is what
            // LoadMarketCheckedItems expects back.
            if (sb.Length > 2) { sb.Remove(sb.Length - 1, 1); } // remove last ,

            MarketTypeCheckedItemsText = sb.ToString();
        }
        /// <summary>
        /// A silent bulk set, like SetEventCheckAllItems; the caller rebuilds the text afterwards.
        /// </summary>
        public void SetMarketCheckAllItems(bool isChecked)
        {
            foreach (MarketTypeDataItem item in MarketTypeItems)
            {
                item.PropertyChanged -= new PropertyChangedEventHandler(OnMarketTypeDataItemPropertyChanged);
                item.IsChecked = isChecked;
                item.PropertyChanged += new PropertyChangedEventHandler(OnMarketTypeDataItemPropertyChanged);
            }
        }
        /// <summary>
        /// Any property change on a market item, not only IsChecked, rebuilds the text.
        /// </summary>
        private void OnMarketTypeDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MarketTypeDataItem item = (MarketTypeDataItem)sender;
            // Ticking "All" applies its state to every market item, with handlers detached to
            // avoid recursion.
            if (item.MarketTypeName == "All")
            {
                SetMarketCheckAllItems(item.IsChecked);
            }
            UpdateMarketCheckedText();
        }



        // COUNTRY

        private SmartCollection<CountryDataItem> countryItems;
        /// <summary>
        /// Filled once in the constructor and never rebuilt by this class.
        /// </summary>
        public SmartCollection<CountryDataItem> CountryItems
        {
            get { return countryItems; }
            set
            {
                if (countryItems != value)
                {
                    countryItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CountryItems));
                }
            }
        }
        /// <summary>
        /// No side effect beyond the notification.
        /// </summary>
        private string countryCheckedItemsText;
        public string CountryCheckedItemsText
        {
            get { return countryCheckedItemsText; }
            set
            {
                if (countryCheckedItemsText != value)
                {
                    countryCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CountryCheckedItemsText));
                }
            }
        }
        /// <summary>
        /// Countries and event types are independent, so countries may be restored before or after
        /// the event checks.
        /// </summary>
        public void LoadCountryCheckedItems(string countryCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(countryCheckedItemsText))
            {
                // Countries are matched exactly against CountryDataItem.Country. Null or empty
                // text leaves the items and text unchanged.
                var selectedValues = countryCheckedItemsText.Split(',');

                // Check the items from the settings file - instead flicks All
                foreach (var item in CountryItems)
                {
                    item.PropertyChanged -= new PropertyChangedEventHandler(OnCountryDataItemPropertyChanged);
                    // Tokens are not trimmed. "A, B" checks A but not B, because the second token
                    // is " B".
                    var check = selectedValues.Any(item.Country.Equals);
                    item.IsChecked = check;
                    item.PropertyChanged += new PropertyChangedEventHandler(OnCountryDataItemPropertyChanged);
                }

                // Update CountryCheckedItemsText
                UpdateCountryCheckedText();
            }
        }
        /// <summary>
        /// Depends only on the exchange, so the constructor builds it once.
        /// </summary>
        private List<CountryDataItem> LoadCountryItems()
        {
            var allItems = new List<CountryDataItem>();
            var m = new BetfairMarketType();
            var countryList = m.CountryList(exchange);
            foreach (var country in countryList)
            {
                var item = new CountryDataItem(country, false);
                item.PropertyChanged += new PropertyChangedEventHandler(OnCountryDataItemPropertyChanged);
                allItems.Add(item);
            }
            return allItems;
        }
        /// <summary>
        /// Same join and trailing-comma trim as the event list, with no rebuild afterwards.
        /// </summary>
        public void UpdateCountryCheckedText()
        {
            int size = CountryItems.Count;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                CountryDataItem item = CountryItems[i];
                if (item.IsChecked) { sb.AppendFormat("{0},", item.Country); }
            }
            if (sb.Length > 2) { sb.Remove(sb.Length - 1, 1); } // remove last ,

            CountryCheckedItemsText = sb.ToString();
        }
        /// <summary>
        /// A silent bulk set. The handler that calls it rebuilds the text straight afterwards.
        /// </summary>
        public void SetCountryCheckAllItems(bool isChecked)
        {
            foreach (CountryDataItem item in CountryItems)
            {
                item.PropertyChanged -= new PropertyChangedEventHandler(OnCountryDataItemPropertyChanged);
                item.IsChecked = isChecked;
                item.PropertyChanged += new PropertyChangedEventHandler(OnCountryDataItemPropertyChanged);
            }
        }
        /// <summary>
        /// Any property change on a country item rebuilds the text.
        /// </summary>
        private void OnCountryDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CountryDataItem item = (CountryDataItem)sender;
            // Ticking "All" applies its state to every country item, with handlers detached to
            // avoid recursion.
            if (item.Country == "All")
            {
                SetCountryCheckAllItems(item.IsChecked);
            }
            UpdateCountryCheckedText();
        }

        #endregion

        #region STAKING CONTROLS

        /// <summary>
        /// Fixed floor of 0.01 used by the stake setters below to clamp their input.
        /// </summary>
        public double MinimumBetSize
        {
            get { return 0.01; }
        }

        // STAKING ENGINE

        private IStakingPlan stakingPlan;
        /// <summary>
        /// No change notification is raised; the plan is rebuilt or replaced by StakingPlanReset.
        /// </summary>
        public IStakingPlan StakingPlan
        {
            get { return stakingPlan; }
            set
            {
                // Reference comparison. Assigning a new plan object of the same kind still
                // replaces the old one.
                if (stakingPlan != value)
                {
                    stakingPlan = value;
                }
            }
        }
        /// <summary>
        /// Replaces StakingPlan with a newly built instance and resets it. clearHistory is passed
        /// to ResetStaking unchanged.
        /// </summary>
        public void StakingPlanReset(bool clearHistory = false)
        {
            // Builds a new plan instance for the selected name and resets it with args taken from
            // the current settings. A name that matches no case, null included, leaves the
            // previous plan in place. The case strings must equal the values in StakingPlanItems.
            switch (StakingPlanSelected)
            {
                // Each case creates the plan with instanceName, then fills its args from
                // SystemIndex, the starting balance, OutputBetCalcs as RecordBets, PersistStaking
                // and the plan's own fields, and finally calls ResetStaking on the new object.
                case "FixedStake":
                    StakingPlan = new FixedStake(instanceName);
                    // FixedStake is floored at 0.01 by its setter, but the field starts at 0. A
                    // plan built before FixedStake is ever set therefore receives 0.
                    var args1 = new FixedStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        InitialStake = FixedStake,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ResetStaking(args1, clearHistory);
                    break;
                case "RecoveryStake":
                    StakingPlan = new RecoveryStake(instanceName);
                    // Only the exact string "Reset" maps to RESET. Anything else, null included,
                    // becomes STOP.
                    StakingAction action1 = (RecoveryStake_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    // Recovery and Cycles reach the plan as stored. Their setters do not clamp
                    // them, so 0 is passed through.
                    var args2 = new RecoveryStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        InitialStake = RecoveryStake_InitialStake,
                        StartingBalance = ActualWalletAmount,
                        Recovery = RecoveryStake_Recovery,
                        Cycles = RecoveryStake_Cycles,
                        Action = action1,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ResetStaking(args2, clearHistory);
                    break;
                case "RecoveryStake2":
                    // Same fields as RecoveryStake, plus BetsPerCycle.
                    StakingPlan = new RecoveryStake2(instanceName);
                    StakingAction action2 = (RecoveryStake2_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args3 = new RecoveryStake2Args()
                    {
                        SystemIndex = SystemIndex,
                        InitialStake = RecoveryStake2_InitialStake,
                        StartingBalance = ActualWalletAmount,
                        Recovery = RecoveryStake2_Recovery,
                        Cycles = RecoveryStake2_Cycles,
                        Action = action2,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        BetsPerCycle = RecoveryStake2_BetsPerCycle,
                    };
                    StakingPlan.ResetStaking(args3, clearHistory);
                    break;
                case "PercBankStake":
                    // PercBank is passed unclamped; its setter stores any value, negatives
                    // included.
                    StakingPlan = new PercBankStake(instanceName);
                    var args4 = new PercBankStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        PercBank = PercBankStake_PercBank,
                        AdjustUpwardsOnly = PercBankStake_AdjustUpwardOnly,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ResetStaking(args4, clearHistory);
                    break;
                case "FixedLiabilityStake":
                    // Carries its stake as FixedLiabilityStake_Stake, together with Recovery,
                    // Cycles and the mapped action, but no BetsPerCycle.
                    StakingPlan = new FixedLiabilityStake(instanceName);
                    StakingAction action6 = (FixedLiabilityStake_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args6 = new FixedLiabilityStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        FixedLiabilityStake_Stake = FixedLiabilityStake_Stake,
                        StartingBalance = ActualWalletAmount,
                        Recovery = FixedLiabilityStake_Recovery,
                        Cycles = FixedLiabilityStake_Cycles,
                        Action = action6,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ResetStaking(args6, clearHistory);
                    break;
                case "TargetLiabilityStake":
                    // Offered only in the Back list of StakingPlanItems, yet this case builds it
                    // whatever BetType is.
                    StakingPlan = new TargetLiabilityStake(instanceName);
                    var args7 = new TargetLiabilityStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        TargetLiabilityStake_Stake = TargetLiabilityStake_Stake,
                    };
                    StakingPlan.ResetStaking(args7, clearHistory);
                    break;
                case "PercBankLiabilityStake":
                    // Only the percentage is specific to this plan; the rest are the common args.
                    StakingPlan = new PercBankLiabilityStake(instanceName);
                    var args8 = new PercBankLiabilityStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        PercBankLiabilityStake_PercStake = PercBankLiabilityStake_PercStake,
                    };
                    StakingPlan.ResetStaking(args8, clearHistory);
                    break;
                case "LossPotRecoveryStake":
                    StakingPlan = new LossPotRecoveryStake(instanceName);
                    StakingAction action9;
                    // For this plan the default differs: an unrecognised or null action becomes
                    // RESET. Only "Stop" and "MaxLiability" select the other two.
                    if (LossPotRecoveryStake_Action == "Stop")
                        action9 = StakingAction.STOP;
                    else if (LossPotRecoveryStake_Action == "MaxLiability")
                        action9 = StakingAction.MAXLIABILITY;
                    else
                        action9 = StakingAction.RESET;
                    // The maximum liability is passed for every action choice, not only when
                    // MAXLIABILITY is selected.
                    var args9 = new LossPotRecoveryStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = LossPotRecoveryStake_InitialStake,
                        Recovery = LossPotRecoveryStake_Recovery,
                        Cycles = LossPotRecoveryStake_Cycles,
                        Action = action9,
                        LossPotRecoveryStake_MaxLiability = LossPotRecoveryStake_MaxLiability,
                    };
                    StakingPlan.ResetStaking(args9, clearHistory);
                    break;
                case "FibonacciSequenceStake":
                    // Cycles and the action come from this plan's own fields, and RevertAfterWin
                    // is passed as a flag.
                    StakingPlan = new FibonacciSequenceStake(instanceName);
                    StakingAction action10 = (FibonacciSequenceStake_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args10 = new FibonacciSequenceStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = FibonacciSequenceStake_InitialStake,
                        Cycles = FibonacciSequenceStake_Cycles,
                        Action = action10,
                        RevertAfterWin = FibonacciSequenceStake_RevertAfterWin,
                    };
                    StakingPlan.ResetStaking(args10, clearHistory);
                    break;
                case "RensatixStakingPlan":
                    // All twelve band values are copied straight from their properties. Nothing
                    // checks that the bands are ordered or do not overlap.
                    StakingPlan = new RensatixStakingPlan(instanceName);
                    var args11 = new RensatixStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        RensatixStakingPlan_Band1LowOdds = RensatixStakingPlan_Band1LowOdds,
                        RensatixStakingPlan_Band1HighOdds = RensatixStakingPlan_Band1HighOdds,
                        RensatixStakingPlan_Band1PercBank = RensatixStakingPlan_Band1PercBank,
                        RensatixStakingPlan_Band2LowOdds = RensatixStakingPlan_Band2LowOdds,
                        RensatixStakingPlan_Band2HighOdds = RensatixStakingPlan_Band2HighOdds,
                        RensatixStakingPlan_Band2PercBank = RensatixStakingPlan_Band2PercBank,
                        RensatixStakingPlan_Band3LowOdds = RensatixStakingPlan_Band3LowOdds,
                        RensatixStakingPlan_Band3HighOdds = RensatixStakingPlan_Band3HighOdds,
                        RensatixStakingPlan_Band3PercBank = RensatixStakingPlan_Band3PercBank,
                        RensatixStakingPlan_Band4LowOdds = RensatixStakingPlan_Band4LowOdds,
                        RensatixStakingPlan_Band4HighOdds = RensatixStakingPlan_Band4HighOdds,
                        RensatixStakingPlan_Band4PercBank = RensatixStakingPlan_Band4PercBank,
                    };
                    StakingPlan.ResetStaking(args11, clearHistory);
                    break;
                case "Lay1to4StakingPlan":
                    // Offered in both the Back and Lay lists.
                    StakingPlan = new Lay1to4StakingPlan(instanceName);
                    var args12 = new Lay1to4StakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = Lay1to4StakingPlan_Stake,
                    };
                    StakingPlan.ResetStaking(args12, clearHistory);
                    break;
                case "Lay88StakingPlan":
                    StakingPlan = new Lay88StakingPlan(instanceName);
                    // Passes both a fixed stake, floored at 0.01 by its setter, and an unclamped
                    // percentage.
                    var args13 = new Lay88StakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = Lay88StakingPlan_Stake,
                        PercStake = Lay88StakingPlan_StakePerc,
                    };
                    StakingPlan.ResetStaking(args13, clearHistory);
                    break;
                case "TargetProfitStakingPlan":
                    // The target profit is taken from TargetProfitStakingPlan_InitialStake, which
                    // its setter floors at 0.01.
                    StakingPlan = new TargetProfitStakingPlan(instanceName);
                    StakingAction action14 = (TargetProfitStakingPlan_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args14 = new TargetProfitStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        TargetProfit = TargetProfitStakingPlan_InitialStake,
                        Recovery = TargetProfitStakingPlan_Recovery,
                        Cycles = TargetProfitStakingPlan_Cycles,
                        Action = action14,
                        BetsPerCycle = TargetProfitStakingPlan_BetsPerCycle,
                    };
                    StakingPlan.ResetStaking(args14, clearHistory);
                    break;
                case "DAlembertStakingPlan":
                    StakingPlan = new DAlembertStakingPlan(instanceName);
                    // InitialStake is floored at 0.01 by its setter; ResetLimit is passed as
                    // stored.
                    var args15 = new DAlembertStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = DAlembertStakingPlan_InitialStake,
                        ResetLimit = DAlembertStakingPlan_ResetLimit,
                    };
                    StakingPlan.ResetStaking(args15, clearHistory);
                    break;
                case "ProfitPerRaceStakingPlan":
                    StakingPlan = new ProfitPerRaceStakingPlan(instanceName);
                    // This initial stake has no 0.01 floor in its setter, so 0 or negatives reach
                    // the plan.
                    var args16 = new ProfitPerRaceStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = ProfitPerRaceStakingPlan_InitialStake,
                    };
                    StakingPlan.ResetStaking(args16, clearHistory);
                    break;
                case "RetirementStakingPlan":
                    StakingPlan = new RetirementStakingPlan(instanceName);
                    // The percentage, the average odds and the upward-only flag are passed as
                    // stored.
                    var args17 = new RetirementStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        RetirementStakingPlan_PercStake = RetirementStakingPlan_PercStake,
                        RetirementStakingPlan_AvgOdds = RetirementStakingPlan_AvgOdds,
                        RetirementStakingPlan_AdjustUpwardsOnly = RetirementStakingPlan_AdjustUpwardsOnly,
                    };
                    StakingPlan.ResetStaking(args17, clearHistory);
                    break;
                case "AccumulatorStake":
                    StakingPlan = new AccumulatorStake(instanceName);
                    // The accumulator's minimum odds come from the general MinOdds filter.
                    var args18 = new AccumulatorStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        AccumulatorStake_InitialStake = AccumulatorStake_InitialStake,
                        AccumulatorStake_WinnerBets = AccumulatorStake_WinnerBets,
                        AccumulatorStake_MinimumOdds = MinOdds,
                        AccumulatorStake_AdjustLastWinnerBet = AccumulatorStake_AdjustLastWinnerBet,
                        AccumulatorStake_ProfitOnly = AccumulatorStake_ProfitOnly,
                    };
                    // MinOdds is read when the args are built. A later MinOdds change reaches the
                    // plan only at its next reset or settings push.
                    StakingPlan.ResetStaking(args18, clearHistory);
                    break;
                case "CustomMultiplier":
                    // The multiplier sequence is passed as text, already checked against the
                    // setter's pattern; no parsing happens here.
                    StakingPlan = new CustomMultiplier(instanceName);
                    var args19 = new CustomMultiplierArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = CustomMultiplier_InitialStake,
                        CustomMultiplierSequence = CustomMultiplierSequence,
                    };
                    StakingPlan.ResetStaking(args19, clearHistory);
                    break;
                case "ConsecutiveWins":
                    // The sequence, the cycle target and the StayAtMax flag go with the initial
                    // stake.
                    StakingPlan = new ConsecutiveWins(instanceName);
                    var args20 = new ConsecutiveWinsArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = ConsecutiveWins_InitialStake,
                        ConsecutiveWinsSequence = ConsecutiveWinsSequence,
                        CycleTarget = ConsecutiveWins_CycleTarget,
                        StayAtMax = ConsecutiveWins_StayAtMax,
                    };
                    StakingPlan.ResetStaking(args20, clearHistory);
                    break;
                case "Fibonacci15StepStake":
                    // Built like FibonacciSequenceStake, but from its own set of fields.
                    StakingPlan = new Fibonacci15StepStake(instanceName);
                    StakingAction action21 = (Fibonacci15StepStake_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args21 = new Fibonacci15StepStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = Fibonacci15StepStake_InitialStake,
                        Cycles = Fibonacci15StepStake_Cycles,
                        Action = action21,
                        RevertAfterWin = Fibonacci15StepStake_RevertAfterWin,
                    };
                    StakingPlan.ResetStaking(args21, clearHistory);
                    break;
                case "KellyStake":
                    StakingPlan = new KellyStake(instanceName);
                    // Kelly plans take their own starting balance, not ActualWalletAmount, so a
                    // change of virtual or real wallet does not alter their bank.
                    var args22 = new KellyStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = KellyStake_StartingBalance,
                        Divisor = KellyStake_Divisor,
                        WinProbability = KellyStake_WinProbability,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ResetStaking(args22, clearHistory);
                    break;
                case "KellyLayStake":
                    // StakeOrLiability is passed as the chosen string, such as "Liability" or
                    // "Stake".
                    StakingPlan = new KellyLayStake(instanceName);
                    var args23 = new KellyLayStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = KellyLayStake_StartingBalance,
                        Divisor = KellyLayStake_Divisor,
                        WinProbability = KellyLayStake_WinProbability,
                        StakeOrLiability = KellyLayStake_StakeOrLiability,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ResetStaking(args23, clearHistory);
                    break;
                case "LayPercentUpDown":
                    StakingPlan = new LayPercentUpDown(instanceName);
                    // Like the Kelly plans, this plan uses its own starting balance rather than
                    // the wallet amount.
                    var args24 = new LayPercentUpDownArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = LayPercentUpDown_StartingBalance,
                        StakePercent = LayPercentUpDown_StakePercent,
                        IfBetWins = LayPercentUpDown_IfBetWins,
                        IfBetLoses = LayPercentUpDown_IfBetLoses,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ResetStaking(args24, clearHistory);
                    break;
                case "OnePoint":
                    // Uses the wallet-based starting balance, unlike the Kelly and Lay % Up Down
                    // plans.
                    StakingPlan = new OnePoint(instanceName);
                    var args25 = new OnePointArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        StakePercentage = OnePoint_StakePercentage,
                        UseFixedPercentage = OnePoint_UseFixedPercentage,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ResetStaking(args25, clearHistory);
                    break;
                case "ProConservative":
                    // MinStake and MaxStake are passed as stored; nothing here checks their order.
                    StakingPlan = new ProConservative(instanceName);
                    var args26 = new ProConservativeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        Target = ProConservative_Target,
                        Divisor = ProConservative_Divisor,
                        TLMultiplier = ProConservative_TLMultiplier,
                        TLDivideBy4 = ProConservative_TLDivideBy4,
                        MaxSeriesProfit = ProConservative_MaxSeriesProfit,
                        MinStake = ProConservative_MinStake,
                        MaxStake = ProConservative_MaxStake,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ResetStaking(args26, clearHistory);
                    break;
            }

            // Hooks the wallet callback only when the plan has none. A freshly built plan always
            // gets it, and a plan that already reports elsewhere is not rewired.
            if (StakingPlan != null && StakingPlan.UpdateAndSaveSimWalletAction == null)
            {
                // The lambda captures this instance, so balance reports from the plan arrive at
                // this object's UpdateAndSaveSimWallet.
                StakingPlan.UpdateAndSaveSimWalletAction = (x, y) => UpdateAndSaveSimWallet(x, y);
            }
        }
        /// <summary>
        /// Pushes the current settings into the existing plan instance without rebuilding it, so
        /// its running state and history stay. This is used by every individual staking field; only
        /// a change of plan, or of virtual bank, rebuilds.
        /// </summary>
        void StakingPlanChangeSettings()
        {
            // Settings are often restored before a plan is chosen. Returning here keeps those
            // early setter calls from touching a plan that does not yet exist.
            if (string.IsNullOrEmpty(StakingPlanSelected)) return;
            // ChangeSettings is called on StakingPlan directly. This relies on StakingPlanReset
            // having built a plan of the selected kind when StakingPlanSelected was set.
            switch (StakingPlanSelected)
            {
                case "FixedStake":
                    // The args here mirror StakingPlanReset case for case. A field added to one
                    // builder must be added to the other, or the running plan sees it only after a
                    // rebuild.
                    var args1 = new FixedStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        InitialStake = FixedStake,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    // Unlike ResetStaking, ChangeSettings receives no clear-history flag.
                    StakingPlan.ChangeSettings(args1);
                    break;
                case "RecoveryStake":
                    StakingAction action1 = (RecoveryStake_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args2 = new RecoveryStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        InitialStake = RecoveryStake_InitialStake,
                        StartingBalance = ActualWalletAmount,
                        Recovery = RecoveryStake_Recovery,
                        Cycles = RecoveryStake_Cycles,
                        Action = action1,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ChangeSettings(args2);
                    break;
                // Same mapping as in StakingPlanReset: only "Reset" gives RESET.
                case "RecoveryStake2":
                    StakingAction action2 = (RecoveryStake2_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args3 = new RecoveryStake2Args()
                    {
                        SystemIndex = SystemIndex,
                        InitialStake = RecoveryStake2_InitialStake,
                        StartingBalance = ActualWalletAmount,
                        Recovery = RecoveryStake2_Recovery,
                        Cycles = RecoveryStake2_Cycles,
                        Action = action2,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        BetsPerCycle = RecoveryStake2_BetsPerCycle,
                    };
                    StakingPlan.ChangeSettings(args3);
                    break;
                case "PercBankStake":
                    var args4 = new PercBankStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        PercBank = PercBankStake_PercBank,
                        AdjustUpwardsOnly = PercBankStake_AdjustUpwardOnly,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ChangeSettings(args4);
                    break;
                case "FixedLiabilityStake":
                    StakingAction action6 = (FixedLiabilityStake_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args6 = new FixedLiabilityStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        FixedLiabilityStake_Stake = FixedLiabilityStake_Stake,
                        StartingBalance = ActualWalletAmount,
                        Recovery = FixedLiabilityStake_Recovery,
                        Cycles = FixedLiabilityStake_Cycles,
                        Action = action6,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ChangeSettings(args6);
                    break;
                case "TargetLiabilityStake":                    
                    var args7 = new TargetLiabilityStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        TargetLiabilityStake_Stake = TargetLiabilityStake_Stake,
                    };
                    StakingPlan.ChangeSettings(args7);
                    break;
                case "PercBankLiabilityStake":                   
                    var args8 = new PercBankLiabilityStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        PercBankLiabilityStake_PercStake = PercBankLiabilityStake_PercStake,
                    };
                    StakingPlan.ChangeSettings(args8);
                    break;
                // Same three-way mapping as in StakingPlanReset, with RESET as the fallback.
                case "LossPotRecoveryStake":
                    StakingAction action9;
                    if (LossPotRecoveryStake_Action == "Stop")
                        action9 = StakingAction.STOP;
                    else if (LossPotRecoveryStake_Action == "MaxLiability")
                        action9 = StakingAction.MAXLIABILITY;
                    else
                        action9 = StakingAction.RESET;
                    var args9 = new LossPotRecoveryStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = LossPotRecoveryStake_InitialStake,
                        Recovery = LossPotRecoveryStake_Recovery,
                        Cycles = LossPotRecoveryStake_Cycles,
                        Action = action9,
                        LossPotRecoveryStake_MaxLiability = LossPotRecoveryStake_MaxLiability,
                    };
                    StakingPlan.ChangeSettings(args9);
                    break;
                case "FibonacciSequenceStake":
                    StakingAction action10 = (FibonacciSequenceStake_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args10 = new FibonacciSequenceStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = FibonacciSequenceStake_InitialStake,
                        Cycles = FibonacciSequenceStake_Cycles,
                        Action = action10,
                        RevertAfterWin = FibonacciSequenceStake_RevertAfterWin,
                    };
                    StakingPlan.ChangeSettings(args10);
                    break;
                // Every band value is sent again when any single band value changes.
                case "RensatixStakingPlan":
                    var args11 = new RensatixStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        RensatixStakingPlan_Band1LowOdds = RensatixStakingPlan_Band1LowOdds,
                        RensatixStakingPlan_Band1HighOdds = RensatixStakingPlan_Band1HighOdds,
                        RensatixStakingPlan_Band1PercBank = RensatixStakingPlan_Band1PercBank,
                        RensatixStakingPlan_Band2LowOdds = RensatixStakingPlan_Band2LowOdds,
                        RensatixStakingPlan_Band2HighOdds = RensatixStakingPlan_Band2HighOdds,
                        RensatixStakingPlan_Band2PercBank = RensatixStakingPlan_Band2PercBank,
                        RensatixStakingPlan_Band3LowOdds = RensatixStakingPlan_Band3LowOdds,
                        RensatixStakingPlan_Band3HighOdds = RensatixStakingPlan_Band3HighOdds,
                        RensatixStakingPlan_Band3PercBank = RensatixStakingPlan_Band3PercBank,
                        RensatixStakingPlan_Band4LowOdds = RensatixStakingPlan_Band4LowOdds,
                        RensatixStakingPlan_Band4HighOdds = RensatixStakingPlan_Band4HighOdds,
                        RensatixStakingPlan_Band4PercBank = RensatixStakingPlan_Band4PercBank,
                    };
                    StakingPlan.ChangeSettings(args11);
                    break;
                case "Lay1to4StakingPlan":
                    var args12 = new Lay1to4StakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = Lay1to4StakingPlan_Stake,
                    };
                    StakingPlan.ChangeSettings(args12);
                    break;
                case "Lay88StakingPlan":
                    var args13 = new Lay88StakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = Lay88StakingPlan_Stake,
                        PercStake = Lay88StakingPlan_StakePerc,
                    };
                    StakingPlan.ChangeSettings(args13);
                    break;
                case "TargetProfitStakingPlan":
                    StakingAction action14 = (TargetProfitStakingPlan_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args14 = new TargetProfitStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        TargetProfit = TargetProfitStakingPlan_InitialStake,
                        Recovery = TargetProfitStakingPlan_Recovery,
                        Cycles = TargetProfitStakingPlan_Cycles,
                        Action = action14,
                        BetsPerCycle = TargetProfitStakingPlan_BetsPerCycle,
                    };
                    StakingPlan.ChangeSettings(args14);
                    break;
                case "DAlembertStakingPlan":
                    var args15 = new DAlembertStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = DAlembertStakingPlan_InitialStake,
                        ResetLimit = DAlembertStakingPlan_ResetLimit,
                    };
                    StakingPlan.ChangeSettings(args15);
                    break;
                case "ProfitPerRaceStakingPlan":
                    var args16 = new ProfitPerRaceStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = ProfitPerRaceStakingPlan_InitialStake,
                    };
                    StakingPlan.ChangeSettings(args16);
                    break;
                case "RetirementStakingPlan":
                    var args17 = new RetirementStakingPlanArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        RetirementStakingPlan_PercStake = RetirementStakingPlan_PercStake,
                        RetirementStakingPlan_AvgOdds = RetirementStakingPlan_AvgOdds,
                        RetirementStakingPlan_AdjustUpwardsOnly = RetirementStakingPlan_AdjustUpwardsOnly,
                    };
                    StakingPlan.ChangeSettings(args17);
                    break;
                // MinOdds is read again on each push, so the accumulator picks up the current
                // MinOdds whenever any staking field changes.
                case "AccumulatorStake":
                    var args18 = new AccumulatorStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        AccumulatorStake_InitialStake = AccumulatorStake_InitialStake,
                        AccumulatorStake_WinnerBets = AccumulatorStake_WinnerBets,
                        AccumulatorStake_MinimumOdds = MinOdds,
                        AccumulatorStake_AdjustLastWinnerBet = AccumulatorStake_AdjustLastWinnerBet,
                        AccumulatorStake_ProfitOnly = AccumulatorStake_ProfitOnly,
                    };
                    StakingPlan.ChangeSettings(args18);
                    break;
                case "CustomMultiplier":
                    var args19 = new CustomMultiplierArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = CustomMultiplier_InitialStake,
                        CustomMultiplierSequence = CustomMultiplierSequence,
                    };
                    StakingPlan.ChangeSettings(args19);
                    break;
                case "ConsecutiveWins":
                    var args20 = new ConsecutiveWinsArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = ConsecutiveWins_InitialStake,
                        ConsecutiveWinsSequence = ConsecutiveWinsSequence,
                        CycleTarget = ConsecutiveWins_CycleTarget,
                        StayAtMax = ConsecutiveWins_StayAtMax,
                    };
                    StakingPlan.ChangeSettings(args20);
                    break;
                case "Fibonacci15StepStake":
                    StakingAction action21 = (Fibonacci15StepStake_Action == "Reset") ? StakingAction.RESET : StakingAction.STOP;
                    var args21 = new Fibonacci15StepStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                        InitialStake = Fibonacci15StepStake_InitialStake,
                        Cycles = Fibonacci15StepStake_Cycles,
                        Action = action21,
                        RevertAfterWin = Fibonacci15StepStake_RevertAfterWin,
                    };
                    StakingPlan.ChangeSettings(args21);
                    break;
                // The Kelly balance comes from its own field here too, so wallet changes never
                // reach this plan through a settings push.
                case "KellyStake":
                    var args22 = new KellyStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = KellyStake_StartingBalance,
                        Divisor = KellyStake_Divisor,
                        WinProbability = KellyStake_WinProbability,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ChangeSettings(args22);
                    break;
                case "KellyLayStake":
                    var args23 = new KellyLayStakeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = KellyLayStake_StartingBalance,
                        Divisor = KellyLayStake_Divisor,
                        WinProbability = KellyLayStake_WinProbability,
                        StakeOrLiability = KellyLayStake_StakeOrLiability,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ChangeSettings(args23);
                    break;
                // Again its own starting balance, not ActualWalletAmount.
                case "LayPercentUpDown":
                    var args24 = new LayPercentUpDownArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = LayPercentUpDown_StartingBalance,
                        StakePercent = LayPercentUpDown_StakePercent,
                        IfBetWins = LayPercentUpDown_IfBetWins,
                        IfBetLoses = LayPercentUpDown_IfBetLoses,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ChangeSettings(args24);
                    break;
                case "OnePoint":
                    var args25 = new OnePointArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        StakePercentage = OnePoint_StakePercentage,
                        UseFixedPercentage = OnePoint_UseFixedPercentage,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ChangeSettings(args25);
                    break;
                // Every ProConservative field is sent again, since this runs whenever any one of
                // them is set.
                case "ProConservative":
                    var args26 = new ProConservativeArgs()
                    {
                        SystemIndex = SystemIndex,
                        StartingBalance = ActualWalletAmount,
                        Target = ProConservative_Target,
                        Divisor = ProConservative_Divisor,
                        TLMultiplier = ProConservative_TLMultiplier,
                        TLDivideBy4 = ProConservative_TLDivideBy4,
                        MaxSeriesProfit = ProConservative_MaxSeriesProfit,
                        MinStake = ProConservative_MinStake,
                        MaxStake = ProConservative_MaxStake,
                        RecordBets = OutputBetCalcs,
                        PersistStaking = PersistStaking,
                    };
                    StakingPlan.ChangeSettings(args26);
                    break;
            }

            // A plan that already has a callback keeps it; only a missing one is filled in.
            if (StakingPlan != null && StakingPlan.UpdateAndSaveSimWalletAction == null)
            {
                StakingPlan.UpdateAndSaveSimWalletAction = (x, y) => UpdateAndSaveSimWallet(x, y);
            }
        }
        /// <summary>
        /// Receives balance updates from the staking plan and mirrors them into the simulator
        /// wallet without triggering a plan rebuild.
        /// </summary>
        private void UpdateAndSaveSimWallet(int systemIndex, double balance)
        {
            // Only runs while a simulator wallet is in use, that is while the virtual amount is
            // more than a penny either side of zero. With a real wallet, reported balances are
            // ignored here.
            if (Math.Abs(this.VirtualWalletAmount) > 0.01)
            {
                // Suppresses the plan rebuild in the VirtualWalletAmount setter. The balance here
                // comes from the staking plan itself, and rebuilding that plan on its own update
                // would reset its progress mid-run.
                disableSystemRefresh = true;
                // The setter still raises VirtualWalletAmount's notification; only the rebuild is
                // skipped. Example: virtual 100 and the plan reports 104.5, so the wallet shows
                // 104.5 with no rebuild, and then the owner callback gets the index and 104.5.
                VirtualWalletAmount = balance;
                // Cleared at once, so a later user edit of the virtual wallet rebuilds the plan
                // again.
                disableSystemRefresh = false;
                // The owner's callback must already be assigned by this point, since it is invoked
                // without a null check.
                UpdateAndSaveSimWalletAction(systemIndex, balance);
            }
        }


        // STAKING PLAN (SELECTED ITEM) / DROP DOWN ITEMS (ALL ITEMS)

        private string stakingPlanSelected;
        /// <summary>
        /// Expected to hold one of the internal names from StakingPlanItems, such as "FixedStake",
        /// not the display text.
        /// </summary>
        public string StakingPlanSelected
        {
            get { return stakingPlanSelected; }
            set
            {
                // Setting the same name again does not rebuild. Call StakingPlanReset directly to
                // force a rebuild.
                if (stakingPlanSelected != value)
                {
                    // Unlike the per-plan fields, changing the selection creates a brand new plan
                    // object through StakingPlanReset rather than updating the current one.
                    stakingPlanSelected = value;
                    // Announced before the rebuild, so listeners that run on this notification
                    // still see the previous StakingPlan object.
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.StakingPlanSelected));

                    // StakingPlan
                    StakingPlanReset(!this.PersistStaking); // clear history if PersistStaking is false, else do not
                }
            }
        }
        /// <summary>
        /// Maps display text to the internal plan name. Each value must match a case in
        /// StakingPlanReset and StakingPlanChangeSettings.
        /// </summary>
        private Dictionary<string, string> stakingPlanItems;
        /// <summary>
        /// Replaced in full by LoadStakingPlanItems whenever BetType changes.
        /// </summary>
        public Dictionary<string, string> StakingPlanItems
        {
            get { return stakingPlanItems; }
            set
            {
                if (stakingPlanItems != value)
                {
                    stakingPlanItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.StakingPlanItems));
                }
            }
        }
        /// <summary>
        /// Called only from the BetType setter.
        /// </summary>
        private void LoadStakingPlanItems()
        {
            // Any BetType other than exactly "Lay", null included, gets the Back list. Keys are
            // display text and values are the internal names that StakingPlanReset switches on.
            // The two lists differ: for example, the Lay list offers Kelly Lay Stake and Lay % Up
            // Down, and the Back list offers Kelly Stake, Target Liability Stake and Pro
            // Conservative. Replacing the list does not change StakingPlanSelected.
            if (BetType == "Lay")
            {
                // Lay Staking Items
                StakingPlanItems = new Dictionary<string, string>()
                {
                    { "Fixed Stake", "FixedStake" },
                    { "Recovery Stake", "RecoveryStake" },
                    { "Recovery Stake2", "RecoveryStake2" },
                    { "% Bank Stake", "PercBankStake" },
                    { "Fixed Liability Stake", "FixedLiabilityStake" },
                    { "% Bank Liability Stake", "PercBankLiabilityStake" },
                    { "Loss Pot Recovery Stake", "LossPotRecoveryStake" },
                    { "Fibonacci Sequence Stake", "FibonacciSequenceStake" },
                    { "Rensatix Staking Plan", "RensatixStakingPlan" },
                    { "Lay 1 - 4 Staking Plan", "Lay1to4StakingPlan" },
                    { "Lay88 Staking Plan", "Lay88StakingPlan" },
                    { "Custom Multiplier", "CustomMultiplier" },
                    { "Target Profit Staking Plan", "TargetProfitStakingPlan" },
                    { "D'Alembert Staking Plan", "DAlembertStakingPlan" },
                    { "Profit Per Race Staking Plan", "ProfitPerRaceStakingPlan" },
                    { "Retirement Staking Plan", "RetirementStakingPlan" },
                    { "Accumulator Stake", "AccumulatorStake" },
                    { "Fibonacci 15Step Stake", "Fibonacci15StepStake" },                   
                    { "Kelly Lay Stake", "KellyLayStake" },
                    { "Consecutive Wins", "ConsecutiveWins" },
                    { "Lay % Up Down", "LayPercentUpDown" },        
                    { "OnePoint", "OnePoint" },
                };
            }
            else // "Back"
            {
                // Back Staking Items
                StakingPlanItems = new Dictionary<string, string>()
                {
                    { "Fixed Stake", "FixedStake" },
                    { "Recovery Stake", "RecoveryStake" },
                    { "Recovery Stake2", "RecoveryStake2" },
                    { "% Bank Stake", "PercBankStake" },
                    { "Fixed Liability Stake", "FixedLiabilityStake" },
                    { "Target Liability Stake", "TargetLiabilityStake" },
                    { "% Bank Liability Stake", "PercBankLiabilityStake" },
                    { "Loss Pot Recovery Stake", "LossPotRecoveryStake" },
                    { "Fibonacci Sequence Stake", "FibonacciSequenceStake" },
                    { "Rensatix Staking Plan", "RensatixStakingPlan" },
                    { "Lay 1 - 4 Staking Plan", "Lay1to4StakingPlan" },
                    { "Lay88 Staking Plan", "Lay88StakingPlan" },
                    { "Custom Multiplier", "CustomMultiplier" },
                    { "Target Profit Staking Plan", "TargetProfitStakingPlan" },
                    { "D'Alembert Staking Plan", "DAlembertStakingPlan" },
                    { "Profit Per Race Staking Plan", "ProfitPerRaceStakingPlan" },
                    { "Retirement Staking Plan", "RetirementStakingPlan" },
                    { "Accumulator Stake", "AccumulatorStake" },
                    { "Fibonacci 15Step Stake", "Fibonacci15StepStake" },                    
                    { "Kelly Stake", "KellyStake" },
                    { "Consecutive Wins", "ConsecutiveWins" },
                    { "OnePoint", "OnePoint" },
                    { "Pro Conservative", "ProConservative" },
                };
            }
        }

        /// <summary>
        /// Sent as RecordBets in every plan's args.
        /// </summary>
        private bool outputBetCalcs;
        /// <summary>
        /// Changing whether bets are recorded updates the current plan in place rather than
        /// rebuilding it.
        /// </summary>
        public bool OutputBetCalcs
        {
            get { return outputBetCalcs; }
            set
            {
                if (outputBetCalcs != value)
                {
                    outputBetCalcs = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.OutputBetCalcs));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Sent as PersistStaking in every plan's args and, inverted, as clearHistory when a plan
        /// is rebuilt.
        /// </summary>
        private bool persistStaking;
        /// <summary>
        /// Also decides, on a plan rebuild, whether history is cleared: a rebuild clears it when
        /// this is false.
        /// </summary>
        public bool PersistStaking
        {
            get { return persistStaking; }
            set
            {
                if (persistStaking != value)
                {
                    // A change pushes the new flag to the current plan but neither clears nor
                    // rebuilds it. Its effect on clearing applies only at the next rebuild.
                    persistStaking = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.PersistStaking));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // FIXED STAKE STAKING PLAN SETTINGS


        private double fixedStake;
        public double FixedStake
        {
            get
            {
                return fixedStake;            
            }
            set
            {
                // The value is floored to MinimumBetSize before comparing, so repeated low inputs
                // count as no change once 0.01 is stored. For example, entering 0 gives 0.01, and
                // entering 0 again does nothing.
                value = (value < MinimumBetSize) ? MinimumBetSize : value; // belt and braces for system files
                if (fixedStake != value)
                {
                    fixedStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    // Raised only when the floored value differs from the stored one.
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FixedStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // % BANK STAKING PLAN SETTINGS


        private double percBankStake_PercBank;
        public double PercBankStake_PercBank
        {
            get { return percBankStake_PercBank; }
            set
            {
                // No inequality check here: every assignment, even of the same value, raises a
                // change and pushes settings to the plan.
                percBankStake_PercBank = value; 
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.PercBankStake_PercBank));

                // Update Staking Plan if selected
                StakingPlanChangeSettings();
            }
        }

        private bool percBankStake_AdjustUpwardOnly;
        /// <summary>
        /// A flag passed as AdjustUpwardsOnly to the % Bank plan.
        /// </summary>
        public bool PercBankStake_AdjustUpwardOnly
        {
            get { return percBankStake_AdjustUpwardOnly; }
            set
            {
                if (percBankStake_AdjustUpwardOnly != value)
                {
                    percBankStake_AdjustUpwardOnly = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.PercBankStake_AdjustUpwardOnly));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        // RECOVERY STAKING PLAN SETTINGS


        private double recoveryStake_InitialStake;
        public double RecoveryStake_InitialStake
        {
            get { return recoveryStake_InitialStake; }
            set
            {
                // No inequality check: every set clamps to at least 0.01, notifies, and pushes
                // settings to the plan, even when the value is unchanged.
                recoveryStake_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStake_InitialStake));

                // Update Staking Plan if selected
                StakingPlanChangeSettings();
            }
        }

        /// <summary>
        /// No floor and no equality check. Every set, even of the same value, notifies and pushes
        /// settings.
        /// </summary>
        private double recoveryStake_Recovery;
        public double RecoveryStake_Recovery
        {
            get { return recoveryStake_Recovery; }
            set
            {
                recoveryStake_Recovery = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStake_Recovery));

                // Update Staking Plan if selected
                StakingPlanChangeSettings();
            }
        }

        /// <summary>
        /// Stored as entered; 0 is passed to the plan as the cycle count.
        /// </summary>
        private int recoveryStake_Cycles;
        public int RecoveryStake_Cycles
        {
            get { return recoveryStake_Cycles; }
            set
            {
                if (recoveryStake_Cycles != value)
                {
                    recoveryStake_Cycles = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStake_Cycles));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Free text. A value outside RecoveryStakingActionItems is still stored, and it becomes
        /// STOP when args are built.
        /// </summary>
        private string recoveryStake_Action;
        public string RecoveryStake_Action
        {
            get { return recoveryStake_Action; }
            set
            {
                if (recoveryStake_Action != value)
                {
                    recoveryStake_Action = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStake_Action));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// The offered choices only. Replacing the list does not change RecoveryStake_Action.
        /// </summary>
        private List<String> recoveryStakingActionItems;
        public List<String> RecoveryStakingActionItems
        {
            get { return recoveryStakingActionItems; }
            set
            {
                if (recoveryStakingActionItems != value)
                {
                    recoveryStakingActionItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStakingActionItems));
                }
            }
        }


        // RECOVERY STAKING PLAN 2 SETTINGS


        private double recoveryStake2_InitialStake;
        /// <summary>
        /// Like RecoveryStake_InitialStake, it always clamps, notifies and pushes, with no equality
        /// check.
        /// </summary>
        public double RecoveryStake2_InitialStake
        {
            get { return recoveryStake2_InitialStake; }
            set
            {
                recoveryStake2_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStake2_InitialStake));

                // Update Staking Plan if selected
                StakingPlanChangeSettings();
            }
        }
        /// <summary>
        /// No equality check; every set pushes settings.
        /// </summary>
        private double recoveryStake2_Recovery;
        public double RecoveryStake2_Recovery
        {
            get { return recoveryStake2_Recovery; }
            set
            {
                recoveryStake2_Recovery = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStake2_Recovery));

                // Update Staking Plan if selected
                StakingPlanChangeSettings();
            }
        }

        private int recoveryStake2_Cycles;
        public int RecoveryStake2_Cycles
        {
            get { return recoveryStake2_Cycles; }
            set
            {
                if (recoveryStake2_Cycles != value)
                {
                    recoveryStake2_Cycles = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStake2_Cycles));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Passed as BetsPerCycle, to RecoveryStake2 only.
        /// </summary>
        private int recoveryStake2_BetsPerCycle;
        public int RecoveryStake2_BetsPerCycle
        {
            get { return recoveryStake2_BetsPerCycle; }
            set
            {
                if (recoveryStake2_BetsPerCycle != value)
                {
                    recoveryStake2_BetsPerCycle = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStake2_BetsPerCycle));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Any text other than exactly "Reset", null included, maps to STOP.
        /// </summary>
        private string recoveryStake2_Action;
        public string RecoveryStake2_Action
        {
            get { return recoveryStake2_Action; }
            set
            {
                if (recoveryStake2_Action != value)
                {
                    recoveryStake2_Action = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStake2_Action));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private List<String> recoveryStaking2ActionItems;
        public List<String> RecoveryStaking2ActionItems
        {
            get { return recoveryStaking2ActionItems; }
            set
            {
                if (recoveryStaking2ActionItems != value)
                {
                    recoveryStaking2ActionItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RecoveryStaking2ActionItems));
                }
            }
        }


        // FIXED LIABILITY STAKING PLAN SETTINGS

        private double fixedLiabilityStake_Stake;
        public double FixedLiabilityStake_Stake
        {
            get { return fixedLiabilityStake_Stake; }
            set
            {
                // The raw value is compared before clamping. Entering 0 while 0.01 is stored
                // passes the test, stores 0.01 again, and re-pushes settings to the plan.
                if (fixedLiabilityStake_Stake != value)
                {
                    fixedLiabilityStake_Stake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FixedLiabilityStake_Stake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }

            }
        }

        /// <summary>
        /// No equality check and no clamp. Each set pushes settings, even when the value is
        /// unchanged.
        /// </summary>
        private double fixedLiabilityStake_Recovery;
        public double FixedLiabilityStake_Recovery
        {
            get { return fixedLiabilityStake_Recovery; }
            set
            {
                fixedLiabilityStake_Recovery = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FixedLiabilityStake_Recovery));

                // Update Staking Plan if selected
                StakingPlanChangeSettings();
            }
        }

        /// <summary>
        /// Stored as entered.
        /// </summary>
        private int fixedLiabilityStake_Cycles;
        public int FixedLiabilityStake_Cycles
        {
            get { return fixedLiabilityStake_Cycles; }
            set
            {
                if (fixedLiabilityStake_Cycles != value)
                {
                    fixedLiabilityStake_Cycles = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FixedLiabilityStake_Cycles));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Stored without checking it against FixedLiabilityStakingActionItems.
        /// </summary>
        private string fixedLiabilityStake_Action;
        public string FixedLiabilityStake_Action
        {
            get { return fixedLiabilityStake_Action; }
            set
            {
                if (fixedLiabilityStake_Action != value)
                {
                    fixedLiabilityStake_Action = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FixedLiabilityStake_Action));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private List<String> fixedLiabilityStakingActionItems;
        public List<String> FixedLiabilityStakingActionItems
        {
            get { return fixedLiabilityStakingActionItems; }
            set
            {
                if (fixedLiabilityStakingActionItems != value)
                {
                    fixedLiabilityStakingActionItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FixedLiabilityStakingActionItems));
                }
            }
        }


        // TARGET LIABILITY STAKING PLAN SETTINGS

        
        private double targetLiabilityStake_Stake;
        /// <summary>
        /// Compared raw, then floored. Entering 0.005 while 0.01 is stored passes the check, stores
        /// 0.01 again and pushes settings once more.
        /// </summary>
        public double TargetLiabilityStake_Stake
        {
            get { return targetLiabilityStake_Stake; }
            set
            {
                if (targetLiabilityStake_Stake != value)
                {
                    targetLiabilityStake_Stake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TargetLiabilityStake_Stake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }

            }
        }

        // % BANK LIABILITY STAKING PLAN SETTINGS


        private double percBankLiabilityStake_PercStake;
        /// <summary>
        /// No floor; 0 passes through to the plan.
        /// </summary>
        public double PercBankLiabilityStake_PercStake
        {
            get { return percBankLiabilityStake_PercStake; }
            set
            {
                if (percBankLiabilityStake_PercStake != value)
                {
                    percBankLiabilityStake_PercStake = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.PercBankLiabilityStake_PercStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }

            }
        }


        // LOSS POT RECOVERY STAKING PLAN SETTINGS

        private double lossPotRecoveryStake_InitialStake;
        /// <summary>
        /// Compared raw, then floored at 0.01, like the fixed liability stake.
        /// </summary>
        public double LossPotRecoveryStake_InitialStake
        {
            get { return lossPotRecoveryStake_InitialStake; }
            set
            {
                if (lossPotRecoveryStake_InitialStake != value)
                {
                    lossPotRecoveryStake_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LossPotRecoveryStake_InitialStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Stored as entered with an equality check, unlike the recovery fields of the two recovery
        /// plans.
        /// </summary>
        private double lossPotRecoveryStake_Recovery;
        public double LossPotRecoveryStake_Recovery
        {
            get { return lossPotRecoveryStake_Recovery; }
            set
            {
                if (lossPotRecoveryStake_Recovery != value)
                {
                    lossPotRecoveryStake_Recovery = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LossPotRecoveryStake_Recovery));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private int lossPotRecoveryStake_Cycles;
        public int LossPotRecoveryStake_Cycles
        {
            get { return lossPotRecoveryStake_Cycles; }
            set
            {
                if (lossPotRecoveryStake_Cycles != value)
                {
                    lossPotRecoveryStake_Cycles = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LossPotRecoveryStake_Cycles));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Stored without checking it against LossPotRecoveryStakeActionItems.
        /// </summary>
        private string lossPotRecoveryStake_Action;
        public string LossPotRecoveryStake_Action
        {
            get { return lossPotRecoveryStake_Action; }
            set
            {
                if (lossPotRecoveryStake_Action != value)
                {
                    lossPotRecoveryStake_Action = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LossPotRecoveryStake_Action));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private List<String> lossPotRecoveryStakeActionItems;
        public List<String> LossPotRecoveryStakeActionItems
        {
            get { return lossPotRecoveryStakeActionItems; }
            set
            {
                if (lossPotRecoveryStakeActionItems != value)
                {
                    lossPotRecoveryStakeActionItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LossPotRecoveryStakeActionItems));
                }
            }
        }

        /// <summary>
        /// Passed to the plan for every action choice, as both args builders show.
        /// </summary>
        private double lossPotRecoveryStake_MaxLiability;
        public double LossPotRecoveryStake_MaxLiability
        {
            get { return lossPotRecoveryStake_MaxLiability; }
            set
            {
                if (lossPotRecoveryStake_MaxLiability != value)
                {
                    lossPotRecoveryStake_MaxLiability = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LossPotRecoveryStake_MaxLiability));

                    // Staking Plan
                    StakingPlanChangeSettings();
                }
            }
        }


        // FIBONACCI SEQUENCE STAKING PLAN

        private double fibonacciSequenceStake_InitialStake;
        /// <summary>
        /// Compared raw, then floored at 0.01.
        /// </summary>
        public double FibonacciSequenceStake_InitialStake
        {
            get { return fibonacciSequenceStake_InitialStake; }
            set
            {
                if (fibonacciSequenceStake_InitialStake != value)
                {
                    fibonacciSequenceStake_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FibonacciSequenceStake_InitialStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }

            }
        }

        private int fibonacciSequenceStake_Cycles;
        public int FibonacciSequenceStake_Cycles
        {
            get { return fibonacciSequenceStake_Cycles; }
            set
            {
                if (fibonacciSequenceStake_Cycles != value)
                {
                    fibonacciSequenceStake_Cycles = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FibonacciSequenceStake_Cycles));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Only "Reset" gives RESET; any other text gives STOP.
        /// </summary>
        private string fibonacciSequenceStake_Action;
        public string FibonacciSequenceStake_Action
        {
            get { return fibonacciSequenceStake_Action; }
            set
            {
                if (fibonacciSequenceStake_Action != value)
                {
                    fibonacciSequenceStake_Action = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FibonacciSequenceStake_Action));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private List<String> fibonacciSequenceStakeActionItems;
        public List<String> FibonacciSequenceStakeActionItems
        {
            get { return fibonacciSequenceStakeActionItems; }
            set
            {
                if (fibonacciSequenceStakeActionItems != value)
                {
                    fibonacciSequenceStakeActionItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FibonacciSequenceStakeActionItems));
                }
            }
        }

        /// <summary>
        /// Passed to the plan as RevertAfterWin.
        /// </summary>
        private bool fibonacciSequenceStake_RevertAfterWin;
        public bool FibonacciSequenceStake_RevertAfterWin
        {
            get { return fibonacciSequenceStake_RevertAfterWin; }
            set
            {
                if (fibonacciSequenceStake_RevertAfterWin != value)
                {
                    fibonacciSequenceStake_RevertAfterWin = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FibonacciSequenceStake_RevertAfterWin));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        // RENSATIX STAKING PLAN


        // band 1

        private double rensatixStakingPlan_Band1LowOdds;
        /// <summary>
        /// Band values are stored as entered. Band 1's low and high odds are not checked against
        /// each other or against the other bands.
        /// </summary>
        public double RensatixStakingPlan_Band1LowOdds
        {
            get { return rensatixStakingPlan_Band1LowOdds; }
            set
            {
                if (rensatixStakingPlan_Band1LowOdds != value)
                {
                    rensatixStakingPlan_Band1LowOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band1LowOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double rensatixStakingPlan_Band1HighOdds;
        public double RensatixStakingPlan_Band1HighOdds
        {
            get { return rensatixStakingPlan_Band1HighOdds; }
            set
            {
                if (rensatixStakingPlan_Band1HighOdds != value)
                {
                    rensatixStakingPlan_Band1HighOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band1HighOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Stored as entered, with no range check.
        /// </summary>
        private double rensatixStakingPlan_Band1PercBank;
        public double RensatixStakingPlan_Band1PercBank
        {
            get { return rensatixStakingPlan_Band1PercBank; }
            set
            {
                if (rensatixStakingPlan_Band1PercBank != value)
                {
                    rensatixStakingPlan_Band1PercBank = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band1PercBank));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // band 2

        private double rensatixStakingPlan_Band2LowOdds;
        public double RensatixStakingPlan_Band2LowOdds
        {
            get { return rensatixStakingPlan_Band2LowOdds; }
            set
            {
                if (rensatixStakingPlan_Band2LowOdds != value)
                {
                    rensatixStakingPlan_Band2LowOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band2LowOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double rensatixStakingPlan_Band2HighOdds;
        public double RensatixStakingPlan_Band2HighOdds
        {
            get { return rensatixStakingPlan_Band2HighOdds; }
            set
            {
                if (rensatixStakingPlan_Band2HighOdds != value)
                {
                    rensatixStakingPlan_Band2HighOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band2HighOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double rensatixStakingPlan_Band2PercBank;
        public double RensatixStakingPlan_Band2PercBank
        {
            get { return rensatixStakingPlan_Band2PercBank; }
            set
            {
                if (rensatixStakingPlan_Band2PercBank != value)
                {
                    rensatixStakingPlan_Band2PercBank = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band2PercBank));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // band 3

        private double rensatixStakingPlan_Band3LowOdds;
        /// <summary>
        /// Each of the twelve band setters pushes settings on its own, so editing a whole band
        /// pushes three times.
        /// </summary>
        public double RensatixStakingPlan_Band3LowOdds
        {
            get { return rensatixStakingPlan_Band3LowOdds; }
            set
            {
                if (rensatixStakingPlan_Band3LowOdds != value)
                {
                    rensatixStakingPlan_Band3LowOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band3LowOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double rensatixStakingPlan_Band3HighOdds;
        public double RensatixStakingPlan_Band3HighOdds
        {
            get { return rensatixStakingPlan_Band3HighOdds; }
            set
            {
                if (rensatixStakingPlan_Band3HighOdds != value)
                {
                    rensatixStakingPlan_Band3HighOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band3HighOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double rensatixStakingPlan_Band3PercBank;
        public double RensatixStakingPlan_Band3PercBank
        {
            get { return rensatixStakingPlan_Band3PercBank; }
            set
            {
                if (rensatixStakingPlan_Band3PercBank != value)
                {
                    rensatixStakingPlan_Band3PercBank = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band3PercBank));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }

        }


        // band 4

        private double rensatixStakingPlan_Band4LowOdds;
        public double RensatixStakingPlan_Band4LowOdds
        {
            get { return rensatixStakingPlan_Band4LowOdds; }
            set
            {
                if (rensatixStakingPlan_Band4LowOdds != value)
                {
                    rensatixStakingPlan_Band4LowOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band4LowOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double rensatixStakingPlan_Band4HighOdds;
        public double RensatixStakingPlan_Band4HighOdds
        {
            get { return rensatixStakingPlan_Band4HighOdds; }
            set
            {
                if (rensatixStakingPlan_Band4HighOdds != value)
                {
                    rensatixStakingPlan_Band4HighOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band4HighOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double rensatixStakingPlan_Band4PercBank;
        public double RensatixStakingPlan_Band4PercBank
        {
            get { return rensatixStakingPlan_Band4PercBank; }
            set
            {
                if (rensatixStakingPlan_Band4PercBank != value)
                {
                    rensatixStakingPlan_Band4PercBank = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RensatixStakingPlan_Band4PercBank));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // LAY 1 TO 4 STAKING PLAN


        private double lay1to4StakingPlan_Stake;
        /// <summary>
        /// Compared raw, then floored at 0.01.
        /// </summary>
        public double Lay1to4StakingPlan_Stake
        {
            get { return lay1to4StakingPlan_Stake; }
            set
            {
                if (lay1to4StakingPlan_Stake != value)
                {
                    lay1to4StakingPlan_Stake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.Lay1to4StakingPlan_Stake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }

            }
        }


        // LAY 88 STAKING PLAN


        private double lay88StakingPlan_Stake;
        /// <summary>
        /// Compared raw, then floored at 0.01. The percentage below has no floor.
        /// </summary>
        public double Lay88StakingPlan_Stake
        {
            get { return lay88StakingPlan_Stake; }
            set
            {
                if (lay88StakingPlan_Stake != value)
                {
                    lay88StakingPlan_Stake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.Lay88StakingPlan_Stake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        /// <summary>
        /// Stored as entered and passed to the plan as PercStake.
        /// </summary>
        private double lay88StakingPlan_StakePerc;
        public double Lay88StakingPlan_StakePerc
        {
            get { return lay88StakingPlan_StakePerc; }
            set
            {
                if (lay88StakingPlan_StakePerc != value)
                {
                    lay88StakingPlan_StakePerc = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.Lay88StakingPlan_StakePerc));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // TARGET PROFIT STAKING PLAN


        private double targetProfitStakingPlan_InitialStake;
        /// <summary>
        /// Passed to the plan as TargetProfit, after the 0.01 floor.
        /// </summary>
        public double TargetProfitStakingPlan_InitialStake
        {
            get { return targetProfitStakingPlan_InitialStake; }
            set
            {
                if (targetProfitStakingPlan_InitialStake != value)
                {
                    targetProfitStakingPlan_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TargetProfitStakingPlan_InitialStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double targetProfitStakingPlan_Recovery;
        public double TargetProfitStakingPlan_Recovery
        {
            get { return targetProfitStakingPlan_Recovery; }
            set
            {
                if (targetProfitStakingPlan_Recovery != value)
                {
                    targetProfitStakingPlan_Recovery = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TargetProfitStakingPlan_Recovery));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private int targetProfitStakingPlan_Cycles;
        public int TargetProfitStakingPlan_Cycles
        {
            get { return targetProfitStakingPlan_Cycles; }
            set
            {
                if (targetProfitStakingPlan_Cycles != value)
                {
                    targetProfitStakingPlan_Cycles = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TargetProfitStakingPlan_Cycles));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Only "Reset" gives RESET.
        /// </summary>
        private string targetProfitStakingPlan_Action;
        public string TargetProfitStakingPlan_Action
        {
            get { return targetProfitStakingPlan_Action; }
            set
            {
                if (targetProfitStakingPlan_Action != value)
                {
                    targetProfitStakingPlan_Action = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TargetProfitStakingPlan_Action));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private List<String> targetProfitStakingActionItems;
        public List<String> TargetProfitStakingActionItems
        {
            get { return targetProfitStakingActionItems; }
            set
            {
                if (targetProfitStakingActionItems != value)
                {
                    targetProfitStakingActionItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TargetProfitStakingActionItems));
                }
            }
        }


        /// <summary>
        /// Passed as BetsPerCycle to the target profit plan.
        /// </summary>
        private int targetProfitStakingPlan_BetsPerCycle;
        public int TargetProfitStakingPlan_BetsPerCycle
        {
            get { return targetProfitStakingPlan_BetsPerCycle; }
            set
            {
                if (targetProfitStakingPlan_BetsPerCycle != value)
                {
                    targetProfitStakingPlan_BetsPerCycle = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TargetProfitStakingPlan_BetsPerCycle));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        // D'ALEMBERT STAKING PLAN


        private double dAlembertStakingPlan_InitialStake;
        /// <summary>
        /// Compared raw, then floored at 0.01.
        /// </summary>
        public double DAlembertStakingPlan_InitialStake
        {
            get { return dAlembertStakingPlan_InitialStake; }
            set
            {
                if (dAlembertStakingPlan_InitialStake != value)
                {
                    dAlembertStakingPlan_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.DAlembertStakingPlan_InitialStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Passed as ResetLimit, unclamped.
        /// </summary>
        private double dAlembertStakingPlan_ResetLimit;
        public double DAlembertStakingPlan_ResetLimit
        {
            get { return dAlembertStakingPlan_ResetLimit; }
            set
            {
                if (dAlembertStakingPlan_ResetLimit != value)
                {
                    dAlembertStakingPlan_ResetLimit = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.DAlembertStakingPlan_ResetLimit));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // PROFIT PER RACE STAKING PLAN

        private double profitPerRaceStakingPlan_InitialStake;
        /// <summary>
        /// Has no 0.01 floor, unlike most of the initial stakes here.
        /// </summary>
        public double ProfitPerRaceStakingPlan_InitialStake
        {
            get { return profitPerRaceStakingPlan_InitialStake; }
            set
            {
                if (profitPerRaceStakingPlan_InitialStake != value)
                {
                    profitPerRaceStakingPlan_InitialStake = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ProfitPerRaceStakingPlan_InitialStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // RETIREMENT STAKING PLAN

        private double retirementStakingPlan_PercStake;
        /// <summary>
        /// Stored as entered.
        /// </summary>
        public double RetirementStakingPlan_PercStake
        {
            get { return retirementStakingPlan_PercStake; }
            set
            {
                if (retirementStakingPlan_PercStake != value)
                {
                    retirementStakingPlan_PercStake = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RetirementStakingPlan_PercStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }
        private double retirementStakingPlan_AvgOdds;
        public double RetirementStakingPlan_AvgOdds
        {
            get { return retirementStakingPlan_AvgOdds; }
            set
            {
                if (retirementStakingPlan_AvgOdds != value)
                {
                    retirementStakingPlan_AvgOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RetirementStakingPlan_AvgOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }
        /// <summary>
        /// Passed as RetirementStakingPlan_AdjustUpwardsOnly.
        /// </summary>
        private bool retirementStakingPlan_AdjustUpwardsOnly;
        public bool RetirementStakingPlan_AdjustUpwardsOnly
        {
            get { return retirementStakingPlan_AdjustUpwardsOnly; }
            set
            {
                if (retirementStakingPlan_AdjustUpwardsOnly != value)
                {
                    retirementStakingPlan_AdjustUpwardsOnly = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.RetirementStakingPlan_AdjustUpwardsOnly));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        // ACCUMULATOR STAKING PLAN

        private double accumulatorStake_InitialStake;
        /// <summary>
        /// Compared raw, then floored at 0.01.
        /// </summary>
        public double AccumulatorStake_InitialStake
        {
            get { return accumulatorStake_InitialStake; }
            set
            {
                if (accumulatorStake_InitialStake != value)
                {
                    accumulatorStake_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.AccumulatorStake_InitialStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }
        /// <summary>
        /// Passed as AccumulatorStake_WinnerBets, unclamped.
        /// </summary>
        private int accumulatorStake_WinnerBets;
        public int AccumulatorStake_WinnerBets
        {
            get { return accumulatorStake_WinnerBets; }
            set
            {
                if (accumulatorStake_WinnerBets != value)
                {
                    accumulatorStake_WinnerBets = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.AccumulatorStake_WinnerBets));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Stored as entered, without the ladder snapping that MinOdds applies.
        /// </summary>
        private double accumulatorStake_MinimumOdds;
        public double AccumulatorStake_MinimumOdds
        {
            get { return accumulatorStake_MinimumOdds; }
            set
            {
                if (accumulatorStake_MinimumOdds != value)
                {
                    accumulatorStake_MinimumOdds = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.AccumulatorStake_MinimumOdds));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Passed as AccumulatorStake_AdjustLastWinnerBet.
        /// </summary>
        private bool accumulatorStake_AdjustLastWinnerBet;
        public bool AccumulatorStake_AdjustLastWinnerBet
        {
            get { return accumulatorStake_AdjustLastWinnerBet; }
            set
            {
                if (accumulatorStake_AdjustLastWinnerBet != value)
                {
                    accumulatorStake_AdjustLastWinnerBet = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.AccumulatorStake_AdjustLastWinnerBet));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Passed as AccumulatorStake_ProfitOnly.
        /// </summary>
        private bool accumulatorStake_ProfitOnly;
        public bool AccumulatorStake_ProfitOnly
        {
            get { return accumulatorStake_ProfitOnly; }
            set
            {
                if (accumulatorStake_ProfitOnly != value)
                {
                    accumulatorStake_ProfitOnly = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.AccumulatorStake_ProfitOnly));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // CUSTOM MULTIPLIER STAKING PLAN


        private double customMultiplier_InitialStake;
        /// <summary>
        /// Compared raw, then floored at 0.01.
        /// </summary>
        public double CustomMultiplier_InitialStake
        {
            get { return customMultiplier_InitialStake; }
            set
            {
                if (customMultiplier_InitialStake != value)
                {
                    customMultiplier_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CustomMultiplier_InitialStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private string customMultiplierSequence;
        /// <summary>
        /// The attribute is enforced only by the explicit Validator.ValidateProperty call in the
        /// setter.
        /// </summary>
        [RegularExpression(@"^[0-9][0-9,.]*", ErrorMessage = "Only digits allowed in sequence 1,2.5,3,4,5 !")]
        public string CustomMultiplierSequence
        {
            get { return customMultiplierSequence; }
            set
            {
                // Null is ignored, so a missing entry in a settings file leaves the current
                // sequence in place.
                if (value != null && customMultiplierSequence != value)
                {
                    // Validation runs before assignment. An invalid sequence throws
                    // ValidationException and the old value is kept. The attribute must match the
                    // whole string: "1,2.5,3" passes, ",1" and "1,a" fail, and "" passes because
                    // the attribute accepts empty strings.
                    Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = "CustomMultiplierSequence" });
                    customMultiplierSequence = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CustomMultiplierSequence));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // FIBONACCI 15 STEPSTAKING PLAN


        private double fibonacci15StepStake_InitialStake;
        /// <summary>
        /// Compared raw, then floored at 0.01.
        /// </summary>
        public double Fibonacci15StepStake_InitialStake
        {
            get { return fibonacci15StepStake_InitialStake; }
            set
            {
                if (fibonacci15StepStake_InitialStake != value)
                {
                    fibonacci15StepStake_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.Fibonacci15StepStake_InitialStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }

            }
        }

        private int fibonacci15StepStake_Cycles;
        public int Fibonacci15StepStake_Cycles
        {
            get { return fibonacci15StepStake_Cycles; }
            set
            {
                if (fibonacci15StepStake_Cycles != value)
                {
                    fibonacci15StepStake_Cycles = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.Fibonacci15StepStake_Cycles));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Only "Reset" gives RESET.
        /// </summary>
        private string fibonacci15StepStake_Action;
        public string Fibonacci15StepStake_Action
        {
            get { return fibonacci15StepStake_Action; }
            set
            {
                if (fibonacci15StepStake_Action != value)
                {
                    fibonacci15StepStake_Action = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.Fibonacci15StepStake_Action));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private List<String> fibonacci15StepStakeActionItems;
        public List<String> Fibonacci15StepStakeActionItems
        {
            get { return fibonacci15StepStakeActionItems; }
            set
            {
                if (fibonacci15StepStakeActionItems != value)
                {
                    fibonacci15StepStakeActionItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.Fibonacci15StepStakeActionItems));
                }
            }
        }

        /// <summary>
        /// Passed to the plan as RevertAfterWin.
        /// </summary>
        private bool fibonacci15StepStake_RevertAfterWin;
        public bool Fibonacci15StepStake_RevertAfterWin
        {
            get { return fibonacci15StepStake_RevertAfterWin; }
            set
            {
                if (fibonacci15StepStake_RevertAfterWin != value)
                {
                    fibonacci15StepStake_RevertAfterWin = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.Fibonacci15StepStake_RevertAfterWin));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // KELLY STAKING PLAN

        private double kellyStake_StartingBalance;
        /// <summary>
        /// Used as the Kelly plan's starting balance instead of either wallet; 0 is passed as is.
        /// </summary>
        public double KellyStake_StartingBalance
        {
            get { return kellyStake_StartingBalance; }
            set
            {
                if (kellyStake_StartingBalance != value)
                {
                    kellyStake_StartingBalance = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KellyStake_StartingBalance));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Stored as entered, 0 included.
        /// </summary>
        private double kellyStake_Divisor;
        public double KellyStake_Divisor
        {
            get { return kellyStake_Divisor; }
            set
            {
                if (kellyStake_Divisor != value)
                {
                    kellyStake_Divisor = value; 
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KellyStake_Divisor));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Not range checked here.
        /// </summary>
        private double kellyStake_WinProbability;
        public double KellyStake_WinProbability
        {
            get { return kellyStake_WinProbability; }
            set
            {
                if (kellyStake_WinProbability != value)
                {
                    kellyStake_WinProbability = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KellyStake_WinProbability));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Filled in the constructor with "Liability" and "Stake".
        /// </summary>
        private List<String> kellyStakeStakeOrLiabilityItems;
        public List<String> KellyStakeStakeOrLiabilityItems
        {
            get { return kellyStakeStakeOrLiabilityItems; }
            set
            {
                if (kellyStakeStakeOrLiabilityItems != value)
                {
                    kellyStakeStakeOrLiabilityItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KellyStakeStakeOrLiabilityItems));
                }
            }
        }


        // KELLY LAY STAKING PLAN

        private double kellyLayStake_StartingBalance;
        /// <summary>
        /// The lay plan's own starting balance, independent of both wallets.
        /// </summary>
        public double KellyLayStake_StartingBalance
        {
            get { return kellyLayStake_StartingBalance; }
            set
            {
                if (kellyLayStake_StartingBalance != value)
                {
                    kellyLayStake_StartingBalance = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KellyLayStake_StartingBalance));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double kellyLayStake_Divisor;
        public double KellyLayStake_Divisor
        {
            get { return kellyLayStake_Divisor; }
            set
            {
                if (kellyLayStake_Divisor != value)
                {
                    kellyLayStake_Divisor = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KellyLayStake_Divisor));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private double kellyLayStake_WinProbability;
        public double KellyLayStake_WinProbability
        {
            get { return kellyLayStake_WinProbability; }
            set
            {
                if (kellyLayStake_WinProbability != value)
                {
                    kellyLayStake_WinProbability = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KellyLayStake_WinProbability));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Stored as chosen and passed to the plan as text.
        /// </summary>
        private string kellyLayStake_StakeOrLiability;
        public string KellyLayStake_StakeOrLiability
        {
            get { return kellyLayStake_StakeOrLiability; }
            set
            {
                if (kellyLayStake_StakeOrLiability != value)
                {
                    kellyLayStake_StakeOrLiability = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KellyLayStake_StakeOrLiability));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private List<String> kellyLayStakeStakeOrLiabilityItems;
        public List<String> KellyLayStakeStakeOrLiabilityItems
        {
            get { return kellyLayStakeStakeOrLiabilityItems; }
            set
            {
                if (kellyLayStakeStakeOrLiabilityItems != value)
                {
                    kellyLayStakeStakeOrLiabilityItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.KellyLayStakeStakeOrLiabilityItems));
                }
            }
        }


        // CONSECUTIVE WINS STAKING PLAN

        private double consecutiveWins_InitialStake;
        /// <summary>
        /// Compared raw, then floored at 0.01.
        /// </summary>
        public double ConsecutiveWins_InitialStake
        {
            get { return consecutiveWins_InitialStake; }
            set
            {
                if (consecutiveWins_InitialStake != value)
                {
                    consecutiveWins_InitialStake = (value < MinimumBetSize) ? MinimumBetSize : value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ConsecutiveWins_InitialStake));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        private string consecutiveWinsSequence;
        /// <summary>
        /// Same pattern as CustomMultiplierSequence, enforced only by the setter's Validator call.
        /// </summary>
        [RegularExpression(@"^[0-9][0-9,.]*", ErrorMessage = "Only digits allowed in sequence 1,2.5,3,4,5 !")]
        public string ConsecutiveWinsSequence
        {
            get { return consecutiveWinsSequence; }
            set
            {
                // Null is ignored, so a missing value keeps the current sequence.
                if (value != null && consecutiveWinsSequence != value)
                {
                    // Same rule as CustomMultiplierSequence: it must start with a digit and
                    // contain only digits, commas and dots, or it throws and keeps the old value.
                    Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = "ConsecutiveWinsSequence" });
                    consecutiveWinsSequence = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ConsecutiveWinsSequence));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Passed as CycleTarget, unclamped.
        /// </summary>
        private int consecutiveWins_CycleTarget;
        public int ConsecutiveWins_CycleTarget
        {
            get { return consecutiveWins_CycleTarget; }
            set
            {
                if (consecutiveWins_CycleTarget != value)
                {
                    consecutiveWins_CycleTarget = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ConsecutiveWins_CycleTarget));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }

        /// <summary>
        /// Passed to the plan as StayAtMax.
        /// </summary>
        private bool consecutiveWins_StayAtMax;
        public bool ConsecutiveWins_StayAtMax
        {
            get { return consecutiveWins_StayAtMax; }
            set
            {
                if (consecutiveWins_StayAtMax != value)
                {
                    consecutiveWins_StayAtMax = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ConsecutiveWins_StayAtMax));

                    // Update Staking Plan if selected
                    StakingPlanChangeSettings();
                }
            }
        }


        // LAY % UP DOWN STAKING PLAN

        private double layPercentUpDown_StartingBalance;
        public double LayPercentUpDown_StartingBalance
        {
            get { return layPercentUpDown_StartingBalance; }
            set
            {
                // The Lay % Up Down, OnePoint and Pro Conservative fields have no inequality
                // check. Each set notifies and calls StakingPlanChangeSettings, even with an
                // unchanged value.
                layPercentUpDown_StartingBalance = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LayPercentUpDown_StartingBalance));

                StakingPlanChangeSettings();
            }
        }

        /// <summary>
        /// Stored as entered; every set pushes settings.
        /// </summary>
        private double layPercentUpDown_StakePercent;
        public double LayPercentUpDown_StakePercent
        {
            get { return layPercentUpDown_StakePercent; }
            set
            {
                layPercentUpDown_StakePercent = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LayPercentUpDown_StakePercent));

                StakingPlanChangeSettings();
            }
        }

        private double layPercentUpDown_IfBetWins;
        public double LayPercentUpDown_IfBetWins
        {
            get { return layPercentUpDown_IfBetWins; }
            set
            {
                layPercentUpDown_IfBetWins = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LayPercentUpDown_IfBetWins));

                StakingPlanChangeSettings();
            }
        }

        private double layPercentUpDown_IfBetLoses;
        public double LayPercentUpDown_IfBetLoses
        {
            get { return layPercentUpDown_IfBetLoses; }
            set
            {
                layPercentUpDown_IfBetLoses = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.LayPercentUpDown_IfBetLoses));

                StakingPlanChangeSettings();
            }
        }


        // ONE POINT STAKING PLAN SETTINGS

        private double onePoint_StakePercentage;
        /// <summary>
        /// No equality check; every set notifies and pushes settings.
        /// </summary>
        public double OnePoint_StakePercentage
        {
            get { return onePoint_StakePercentage; }
            set
            {
                onePoint_StakePercentage = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.OnePoint_StakePercentage));

                StakingPlanChangeSettings();
            }
        }

        private bool onePoint_UseFixedPercentage;
        public bool OnePoint_UseFixedPercentage
        {
            get { return onePoint_UseFixedPercentage; }
            set
            {
                onePoint_UseFixedPercentage = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.OnePoint_UseFixedPercentage));

                StakingPlanChangeSettings();
            }
        }


        // PRO CONSERVATIVE STAKING PLAN SETTINGS

        private double proConservative_Target;
        /// <summary>
        /// The ProConservative fields are stored as entered; none is clamped or checked against
        /// another.
        /// </summary>
        public double ProConservative_Target
        {
            get { return proConservative_Target; }
            set
            {
                proConservative_Target = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ProConservative_Target));

                StakingPlanChangeSettings();
            }
        }

        private double proConservative_Divisor;
        public double ProConservative_Divisor
        {
            get { return proConservative_Divisor; }
            set
            {
                proConservative_Divisor = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ProConservative_Divisor));

                StakingPlanChangeSettings();
            }
        }

        /// <summary>
        /// An integer multiplier, stored as entered.
        /// </summary>
        private int proConservative_TLMultiplier;
        public int ProConservative_TLMultiplier
        {
            get { return proConservative_TLMultiplier; }
            set
            {
                proConservative_TLMultiplier = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ProConservative_TLMultiplier));

                StakingPlanChangeSettings();
            }
        }

        private int proConservative_TLDivideBy4;
        public int ProConservative_TLDivideBy4
        {
            get { return proConservative_TLDivideBy4; }
            set
            {
                proConservative_TLDivideBy4 = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ProConservative_TLDivideBy4));

                StakingPlanChangeSettings();
            }
        }

        private double proConservative_MaxSeriesProfit;
        public double ProConservative_MaxSeriesProfit
        {
            get { return proConservative_MaxSeriesProfit; }
            set
            {
                proConservative_MaxSeriesProfit = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ProConservative_MaxSeriesProfit));

                StakingPlanChangeSettings();
            }
        }

        /// <summary>
        /// Not compared with ProConservative_MaxStake.
        /// </summary>
        private double proConservative_MinStake;
        public double ProConservative_MinStake
        {
            get { return proConservative_MinStake; }
            set
            {
                proConservative_MinStake = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ProConservative_MinStake));

                StakingPlanChangeSettings();
            }
        }

        private double proConservative_MaxStake;
        public double ProConservative_MaxStake
        {
            get { return proConservative_MaxStake; }
            set
            {
                proConservative_MaxStake = value;
                OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ProConservative_MaxStake));

                StakingPlanChangeSettings();
            }
        }

        #endregion

        #region SELECTION OPTIONS

        // SELECTION OPTION / DROP DOWN ITEMS


        string selectionOption;
        /// <summary>
        /// Expected to be one of SelectionOptionItems, since the option is compared by exact
        /// string.
        /// </summary>
        public string SelectionOption
        {
            get { return selectionOption; }
            set {
                // True only once a value has been set before. The first assignment, when a system
                // is created or loaded, therefore leaves the saved favourite checks alone.
                bool notstarting = (selectionOption != null) ? true : false; // do not change when creating a new system file
                // Setting null after a value counts as a change. Since null is not "Manual
                // Selection", favourite 1 is left as the only one checked.
                if (selectionOption != value)
                {
                    selectionOption = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.SelectionOption));

                    // manual selection clears the favourites, any other option selects the first favourite only
                    if (notstarting)
                    { 
                        // Manual selection unchecks every favourite. Each IsChecked change fires
                        // the item handler, so the checked text is rebuilt after each item and
                        // ends as "".
                        if (selectionOption == "Manual Selection")
                        {
                            foreach (FavouritesDataItem item in FSFavsItems)
                            {
                                item.IsChecked = false;
                            }
                        }
                        else
                        {
                            // Any other option leaves favourite 1 as the only one checked, so
                            // FSFavsCheckedItemsText ends as "1".
                            foreach (FavouritesDataItem item in FSFavsItems)
                            {
                                if (item.Fav == 1)
                                    item.IsChecked = true;
                                else
                                    item.IsChecked = false;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Filled in the constructor through the field. Replacing it does not change
        /// SelectionOption.
        /// </summary>
        private List<String> selectionOptionItems;
        public List<String> SelectionOptionItems
        {
            get { return selectionOptionItems; }
            set
            {
                if (selectionOptionItems != value)
                {
                    selectionOptionItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.SelectionOptionItems));
                }
            }
        }

        // FS FAVOURITES

        private SmartCollection<FavouritesDataItem> fSFavsItems;
        /// <summary>
        /// A collection swapped in from outside has no handlers attached by this class.
        /// </summary>
        public SmartCollection<FavouritesDataItem> FSFavsItems
        {
            get { return fSFavsItems; }
            set
            {
                if (fSFavsItems != value)
                {
                    fSFavsItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FSFavsItems));
                }
            }
        }
        /// <summary>
        /// Comma-joined favourite numbers of the checked items in list order, for example "1,3"; it
        /// starts null.
        /// </summary>
        private string fSFavsCheckedItemsText;
        public string FSFavsCheckedItemsText
        {
            get { return fSFavsCheckedItemsText; }
            set
            {
                if (fSFavsCheckedItemsText != value)
                {
                    fSFavsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FSFavsCheckedItemsText));
                }
            }
        }
        /// <summary>
        /// Applies a saved, comma-separated favourites list to the 100 favourite items, then
        /// rebuilds the text once.
        /// </summary>
        public void LoadFSFavsCheckedItems(string fSFavsCheckedItemsText)
        {
            // The text is cleared first. With null or empty input it stays "", but the items keep
            // whatever check state they had.
            FSFavsCheckedItemsText = "";
            if (!string.IsNullOrEmpty(fSFavsCheckedItemsText))
            {
                // Every token must parse as an int, or int.Parse throws FormatException. For
                // example, "1,3,5" works, while "1,,3", a trailing comma, or a non-number fails.
                var fSFavSelectedValues = fSFavsCheckedItemsText.Split(',').Select(int.Parse).ToList();
                foreach (var item in FSFavsItems)
                {
                    item.PropertyChanged -= new PropertyChangedEventHandler(OnFSFavsDataItemPropertyChanged);
                    // Duplicates in the saved text simply check the same item again, and numbers
                    // outside 1 to 100 match nothing.
                    var fSFavCheck = fSFavSelectedValues.Any(item.Fav.Equals);
                    item.IsChecked = fSFavCheck;
                    item.PropertyChanged += new PropertyChangedEventHandler(OnFSFavsDataItemPropertyChanged);
                }
                this.UpdateFSFavsCheckedText();
            }
        }
        /// <summary>
        /// Any property change on a favourite item rebuilds the whole text. Unlike the event list,
        /// there is no "All" item.
        /// </summary>
        private void OnFSFavsDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FavouritesDataItem item = (FavouritesDataItem)sender;
            UpdateFSFavsCheckedText();
        }
        /// <summary>
        /// Example: favourites 1 and 3 checked give "1,3,", which is trimmed to "1,3".
        /// </summary>
        public void UpdateFSFavsCheckedText()
        {
            int size = FSFavsItems.Count;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                FavouritesDataItem item = FSFavsItems[i];
                if (item.IsChecked) { sb.AppendFormat("{0},", item.Fav); }
            }
            // Uses > 1 because a single favourite gives "1,", which must become "1". Nothing
            // checked gives "".
            if (sb.Length > 1) { sb.Remove(sb.Length - 1, 1); } // remove last ,

            FSFavsCheckedItemsText = sb.ToString();
        }
        private List<FavouritesDataItem> LoadFSFavsItems()
        {
            var allItems = new List<FavouritesDataItem>();
            // Favourite positions 1 to 100, each wired so a toggle rebuilds
            // FSFavsCheckedItemsText.
            for (int i = 1; i <= 100; i++)
            {
                var item = new FavouritesDataItem(i, false);
                item.PropertyChanged += new PropertyChangedEventHandler(OnFSFavsDataItemPropertyChanged);
                allItems.Add(item);
            }
            return allItems;
        }


        // FS EXCLUDE FAVOURITES

        private SmartCollection<ExcludeFavouritesDataItem> fSExcFavsItems;
        /// <summary>
        /// A collection swapped in from outside has no handlers attached by this class.
        /// </summary>
        public SmartCollection<ExcludeFavouritesDataItem> FSExcFavsItems
        {
            get { return fSExcFavsItems; }
            set
            {
                if (fSExcFavsItems != value)
                {
                    fSExcFavsItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FSExcFavsItems));
                }
            }
        }
        /// <summary>
        /// Comma-joined exclusion numbers of the checked items; it starts null.
        /// </summary>
        private string fSExcFavsCheckedItemsText;
        public string FSExcFavsCheckedItemsText
        {
            get { return fSExcFavsCheckedItemsText; }
            set
            {
                if (fSExcFavsCheckedItemsText != value)
                {
                    fSExcFavsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FSExcFavsCheckedItemsText));
                }
            }
        }
        /// <summary>
        /// Same flow as LoadFSFavsCheckedItems: clear the text, parse it, apply it with handlers
        /// detached, then rebuild the text once.
        /// </summary>
        public void LoadFSExcFavsCheckedItems(string fSExcFavsCheckedItemsText)
        {
            FSExcFavsCheckedItemsText = "";
            if (!string.IsNullOrEmpty(fSExcFavsCheckedItemsText))
            {
                // Same format rule as favourites: comma-separated integers only, or int.Parse
                // throws.
                var fSExcFavSelectedValues = fSExcFavsCheckedItemsText.Split(',').Select(int.Parse).ToList();
                foreach (var item in FSExcFavsItems)
                {
                    item.PropertyChanged -= new PropertyChangedEventHandler(OnFSExcFavsDataItemPropertyChanged);
                    // Matches by exclusion position number, so values outside 1 to 100 simply
                    // match nothing.
                    var fSFavCheck = fSExcFavSelectedValues.Any(item.ExcFav.Equals);
                    item.IsChecked = fSFavCheck;
                    item.PropertyChanged += new PropertyChangedEventHandler(OnFSExcFavsDataItemPropertyChanged);
                }
                this.UpdateFSExcFavsCheckedText();
            }
        }
        private void OnFSExcFavsDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ExcludeFavouritesDataItem item = (ExcludeFavouritesDataItem)sender;
            UpdateFSExcFavsCheckedText();
        }
        /// <summary>
        /// Example: exclusions 2 and 5 checked give "2,5".
        /// </summary>
        public void UpdateFSExcFavsCheckedText()
        {
            int size = FSExcFavsItems.Count;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                ExcludeFavouritesDataItem item = FSExcFavsItems[i];
                if (item.IsChecked) { sb.AppendFormat("{0},", item.ExcFav); }
            }
            if (sb.Length > 1) { sb.Remove(sb.Length - 1, 1); } // remove last ,

            FSExcFavsCheckedItemsText = sb.ToString();
        }
        private List<ExcludeFavouritesDataItem> LoadFSExcFavsItems()
        {
            var allItems = new List<ExcludeFavouritesDataItem>();
            // Exclusion positions 1 to 100, each wired to rebuild FSExcFavsCheckedItemsText on
            // change.
            for (int i = 1; i <= 100; i++)
            {
                var item = new ExcludeFavouritesDataItem(i, false);
                item.PropertyChanged += new PropertyChangedEventHandler(OnFSExcFavsDataItemPropertyChanged);
                allItems.Add(item);
            }
            return allItems;
        }


        // ORDER SELECTION

        private SmartCollection<OrderDataItem> oSOrderItems;
        public SmartCollection<OrderDataItem> OSOrderItems
        {
            get { return oSOrderItems; }
            set
            {
                if (oSOrderItems != value)
                {
                    oSOrderItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.OSOrderItems));
                }
            }
        }
        /// <summary>
        /// Comma-joined order numbers of the checked items; it starts null.
        /// </summary>
        private string oSOrderCheckedItemsText;
        public string OSOrderCheckedItemsText
        {
            get { return oSOrderCheckedItemsText; }
            set
            {
                if (oSOrderCheckedItemsText != value)
                {
                    oSOrderCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.OSOrderCheckedItemsText));
                }
            }
        }
        /// <summary>
        /// Same flow as the favourites loader.
        /// </summary>
        public void LoadOSOrderCheckedItems(string oSOrderCheckedItemsText)
        {
            OSOrderCheckedItemsText = "";
            if (!string.IsNullOrEmpty(oSOrderCheckedItemsText))
            {
                // Comma-separated integers only; any other token makes int.Parse throw.
                var oSOrderSelectedValues = oSOrderCheckedItemsText.Split(',').Select(int.Parse).ToList();
                foreach (var item in OSOrderItems)
                {
                    item.PropertyChanged -= new PropertyChangedEventHandler(OnOSOrderDataItemPropertyChanged);
                    // Matches by order number; values outside 1 to 100 match nothing.
                    var oSOrderCheck = oSOrderSelectedValues.Any(item.Order.Equals);
                    item.IsChecked = oSOrderCheck;
                    item.PropertyChanged += new PropertyChangedEventHandler(OnOSOrderDataItemPropertyChanged);
                }
                UpdateOSOrderCheckedText();
            }
        }
        private void OnOSOrderDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OrderDataItem item = (OrderDataItem)sender;
            UpdateOSOrderCheckedText();
        }
        /// <summary>
        /// Nothing checked gives an empty string.
        /// </summary>
        public void UpdateOSOrderCheckedText()
        {
            int size = OSOrderItems.Count;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                OrderDataItem item = OSOrderItems[i];
                if (item.IsChecked) { sb.AppendFormat("{0},", item.Order); }
            }
            if (sb.Length > 1) { sb.Remove(sb.Length - 1, 1); } // remove last ,

            OSOrderCheckedItemsText = sb.ToString();
        }
        private List<OrderDataItem> LoadOSOrderItems()
        {
            var allItems = new List<OrderDataItem>();
            // Order positions 1 to 100, each wired to rebuild OSOrderCheckedItemsText on change.
            for (int i = 1; i <= 100; i++)
            {
                var item = new OrderDataItem(i, false);
                item.PropertyChanged += new PropertyChangedEventHandler(OnOSOrderDataItemPropertyChanged);
                allItems.Add(item);
            }
            return allItems;
        }


        // STALL SEQUENCES AND FAV SEQUENCES

        // Trap Sequence

        private string trapStallSequence;
        /// <summary>
        /// Unlike the multiplier sequences, dots are not allowed here. Validation runs through the
        /// setter's Validator call.
        /// </summary>
        [RegularExpression(@"^[0-9]+[0-9,]*", ErrorMessage = "Only digits allowed in sequence 1,2,3,4,5 !")]
        public string TrapStallSequence
        {
            get { return trapStallSequence; }
            set
            {
                if (trapStallSequence != value)
                {
                    // Only digits and commas are accepted, and the value must start with a digit.
                    // For example, "1,3,5" passes and "1.5" throws. Null passes validation and is
                    // stored, because there is no null guard here.
                    Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = "TrapStallSequence" });
                    trapStallSequence = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TrapStallSequence));
                }
            }
        }

        /// <summary>
        /// Stored as given; nothing here checks it against TrapStallSequence.
        /// </summary>
        private int trapStallCurrentSequence;
        public int TrapStallCurrentSequence
        {
            get { return trapStallCurrentSequence; }
            set
            {
                if (trapStallCurrentSequence != value)
                {
                    trapStallCurrentSequence = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TrapStallCurrentSequence));
                }
            }
        }

        /// <summary>
        /// Nullable, so null and 0 are distinct values and changing between them raises a
        /// notification.
        /// </summary>
        private int? trapStallCurrentSequenceIndex;
        public int? TrapStallCurrentSequenceIndex
        {
            get { return trapStallCurrentSequenceIndex; }
            set
            {
                if (trapStallCurrentSequenceIndex != value)
                {
                    trapStallCurrentSequenceIndex = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.TrapStallCurrentSequenceIndex));
                }
            }
        }


        // Favourite Sequence

        private string favouriteSequence;
        /// <summary>
        /// Same pattern as TrapStallSequence.
        /// </summary>
        [RegularExpression(@"^[0-9]+[0-9,]*", ErrorMessage = "Only digits allowed in sequence 1,2,3,4,5 !")]
        public string FavouriteSequence
        {
            get { return favouriteSequence; }
            set
            {
                if (favouriteSequence != value)
                {
                    // Same digits-and-commas rule as TrapStallSequence. An invalid value throws
                    // before it is stored.
                    Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = "FavouriteSequence" });
                    favouriteSequence = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FavouriteSequence));
                }
            }
        }

        private int favouriteCurrentSequence;
        public int FavouriteCurrentSequence
        {
            get { return favouriteCurrentSequence; }
            set
            {
                if (favouriteCurrentSequence != value)
                {
                    favouriteCurrentSequence = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FavouriteCurrentSequence));
                }
            }
        }

        /// <summary>
        /// Nullable and compared with lifted equality, so a change from null to 0 notifies.
        /// </summary>
        private int? favouriteCurrentSequenceIndex;
        public int? FavouriteCurrentSequenceIndex
        {
            get { return favouriteCurrentSequenceIndex; }
            set
            {
                if (favouriteCurrentSequenceIndex != value)
                {
                    favouriteCurrentSequenceIndex = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FavouriteCurrentSequenceIndex));
                }
            }
        }


        // MULTIPLE TRAP/STALL SELECTION

        private SmartCollection<MultipleTrapStallDataItem> multipleTrapStallItems;
        public SmartCollection<MultipleTrapStallDataItem> MultipleTrapStallItems
        {
            get { return multipleTrapStallItems; }
            set
            {
                if (multipleTrapStallItems != value)
                {
                    multipleTrapStallItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MultipleTrapStallItems));
                }
            }
        }
        /// <summary>
        /// Comma-joined trap or stall numbers of the checked items; it starts null.
        /// </summary>
        private string multipleTrapStallCheckedItemsText;
        public string MultipleTrapStallCheckedItemsText
        {
            get { return multipleTrapStallCheckedItemsText; }
            set
            {
                if (multipleTrapStallCheckedItemsText != value)
                {
                    multipleTrapStallCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.MultipleTrapStallCheckedItemsText));
                }
            }
        }
        /// <summary>
        /// Same flow as the favourites loader: clear, parse, apply silently, rebuild once.
        /// </summary>
        public void LoadMultipleTrapStallCheckedItems(string multipleTrapStallCheckedItemsText)
        {
            MultipleTrapStallCheckedItemsText = "";
            if (!string.IsNullOrEmpty(multipleTrapStallCheckedItemsText))
            {
                // Comma-separated integers only; any other token makes int.Parse throw.
                var multipleTrapStallSelectedValues = multipleTrapStallCheckedItemsText.Split(',').Select(int.Parse).ToList();
                foreach (var item in MultipleTrapStallItems)
                {
                    item.PropertyChanged -= new PropertyChangedEventHandler(OnMultipleTrapStallDataItemPropertyChanged);
                    // Matches by trap or stall number; values outside 1 to 100 match nothing.
                    var multipleTrapStallCheck = multipleTrapStallSelectedValues.Any(item.TrapStall.Equals);
                    item.IsChecked = multipleTrapStallCheck;
                    item.PropertyChanged += new PropertyChangedEventHandler(OnMultipleTrapStallDataItemPropertyChanged);
                }
                UpdateMultipleTrapStallCheckedText();
            }
        }
        private void OnMultipleTrapStallDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MultipleTrapStallDataItem item = (MultipleTrapStallDataItem)sender;
            UpdateMultipleTrapStallCheckedText();
        }
        /// <summary>
        /// Example: traps 1 and 6 checked give "1,6".
        /// </summary>
        public void UpdateMultipleTrapStallCheckedText()
        {
            int size = MultipleTrapStallItems.Count;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                MultipleTrapStallDataItem item = MultipleTrapStallItems[i];
                if (item.IsChecked) { sb.AppendFormat("{0},", item.TrapStall); }
            }
            if (sb.Length > 1) { sb.Remove(sb.Length - 1, 1); } // remove last ,

            MultipleTrapStallCheckedItemsText = sb.ToString();
        }
        private List<MultipleTrapStallDataItem> LoadMultipleTrapStallItems()
        {
            var allItems = new List<MultipleTrapStallDataItem>();
            // Trap or stall numbers 1 to 100, each wired to rebuild
            // MultipleTrapStallCheckedItemsText on change.
            for (int i = 1; i <= 100; i++)
            {
                var item = new MultipleTrapStallDataItem(i, false);
                item.PropertyChanged += new PropertyChangedEventHandler(OnMultipleTrapStallDataItemPropertyChanged);
                allItems.Add(item);
            }
            return allItems;
        }


        // WAIT FOR TWO IN ROW

        private bool waitForTwoInRow;
        /// <summary>
        /// Stored and announced only.
        /// </summary>
        public bool WaitForTwoInRow
        {
            get { return waitForTwoInRow; }
            set
            {
                if (waitForTwoInRow != value)
                {
                    waitForTwoInRow = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.WaitForTwoInRow));
                }
            }
        }
        /// <summary>
        /// Nullable, so null and 0 are distinct values.
        /// </summary>
        private int? firstTrapWin;
        public int? FirstTrapWin
        {
            get { return firstTrapWin; }
            set
            {
                if (firstTrapWin != value)
                {
                    firstTrapWin = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.FirstTrapWin));
                }
            }
        }


        // EXTENDED SELECTION ITEMS

        private string extraScenariosFilter;
        public string ExtraScenariosFilter
        {
            get { return extraScenariosFilter; }
            set {
                if (extraScenariosFilter != value)
                {
                    extraScenariosFilter = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ExtraScenariosFilter));
                }
                // The active flag is recomputed on every set, even when the text is unchanged, so
                // it always matches the filter: null or empty means inactive.
                if (string.IsNullOrEmpty(extraScenariosFilter))
                    ExtraScenariosFilterActive = false;
                else
                    ExtraScenariosFilterActive = true;
            }
        }

        /// <summary>
        /// Stored as entered and not checked against ExtraScenariosRecordsMax.
        /// </summary>
        private double extraScenariosRecordsMin;
        public double ExtraScenariosRecordsMin
        {
            get { return extraScenariosRecordsMin; }
            set
            {
                if (extraScenariosRecordsMin != value)
                {
                    extraScenariosRecordsMin = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ExtraScenariosRecordsMin));
                }
            }
        }
        private double extraScenariosRecordsMax;
        public double ExtraScenariosRecordsMax
        {
            get { return extraScenariosRecordsMax; }
            set
            {
                if (extraScenariosRecordsMax != value)
                {
                    extraScenariosRecordsMax = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ExtraScenariosRecordsMax));
                }
            }
        }
        /// <summary>
        /// Has a public setter, but the next ExtraScenariosFilter set recomputes it from the text.
        /// </summary>
        private bool extraScenariosFilterActive;
        public bool ExtraScenariosFilterActive
        {
            get { return extraScenariosFilterActive; }
            set
            {
                if (extraScenariosFilterActive != value)
                {
                    extraScenariosFilterActive = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ExtraScenariosFilterActive));
                }
            }
        }

        private string extraScenarios2Filter;
        public string ExtraScenarios2Filter
        {
            get { return extraScenarios2Filter; }
            set
            {
                if (extraScenarios2Filter != value)
                {
                    extraScenarios2Filter = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ExtraScenarios2Filter));
                }
                // Same rule as the first filter: the flag is true exactly when the text is
                // non-empty.
                if (string.IsNullOrEmpty(extraScenarios2Filter))
                    ExtraScenarios2FilterActive = false;
                else
                    ExtraScenarios2FilterActive = true;
            }
        }
        /// <summary>
        /// Recomputed from ExtraScenarios2Filter each time that filter is set.
        /// </summary>
        private bool extraScenarios2FilterActive;
        public bool ExtraScenarios2FilterActive
        {
            get { return extraScenarios2FilterActive; }
            set
            {
                if (extraScenarios2FilterActive != value)
                {
                    extraScenarios2FilterActive = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ExtraScenarios2FilterActive));
                }
            }
        }

        /// <summary>
        /// Stored and announced only; no flag depends on it.
        /// </summary>
        private string extraScenarios2Name;
        public string ExtraScenarios2Name
        {
            get { return extraScenarios2Name; }
            set
            {
                if (extraScenarios2Name != value)
                {
                    extraScenarios2Name = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.ExtraScenarios2Name));
                }
            }
        }
        #endregion

        #region SIM LIVE STAKING CONTROLS

        /// <summary>
        /// Stored and announced only; no staking plan reads it here.
        /// </summary>
        private bool cycleSimLive_Active;
        public bool CycleSimLive_Active
        {
            get { return cycleSimLive_Active; }
            set
            {
                if (cycleSimLive_Active != value)
                {
                    cycleSimLive_Active = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Active));
                }
            }
        }

        /// <summary>
        /// Stored as entered, 0 included.
        /// </summary>
        private int cycleSimLive_Cycles;
        public int CycleSimLive_Cycles
        {
            get { return cycleSimLive_Cycles; }
            set
            {
                if (cycleSimLive_Cycles != value)
                {
                    cycleSimLive_Cycles = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Cycles));
                }
            }
        }

        /// <summary>
        /// Expected to be "Simulator" or "Live" from CycleSimLive_StartWithItems, but not checked.
        /// </summary>
        private string cycleSimLive_StartWith;
        public string CycleSimLive_StartWith
        {
            get { return cycleSimLive_StartWith; }
            set
            {
                if (cycleSimLive_StartWith != value)
                {
                    cycleSimLive_StartWith = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_StartWith));
                }
            }
        }

        private List<String> cycleSimLive_StartWithItems;
        public List<String> CycleSimLive_StartWithItems
        {
            get { return cycleSimLive_StartWithItems; }
            set
            {
                if (cycleSimLive_StartWithItems != value)
                {
                    cycleSimLive_StartWithItems = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_StartWithItems));
                }
            }
        }

        /// <summary>
        /// Stored only; this class performs no reset when it changes.
        /// </summary>
        private bool cycleSimLive_resetStakingOnCycleChange;
        public bool CycleSimLive_ResetStakingOnCycleChange
        {
            get { return cycleSimLive_resetStakingOnCycleChange; }
            set
            {
                if (cycleSimLive_resetStakingOnCycleChange != value)
                {
                    cycleSimLive_resetStakingOnCycleChange = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_ResetStakingOnCycleChange));
                }
            }
        }
        #endregion

        /// <summary>
        /// The Sim counters below and the matching Liv counters are stored and announced only. None
        /// of them feeds a staking plan's args.
        /// </summary>
        private double cycleSimLive_Sim_PL;
        public double CycleSimLive_Sim_PL
        {
            get { return cycleSimLive_Sim_PL; }
            set 
            {
                if (cycleSimLive_Sim_PL != value)
                {
                    cycleSimLive_Sim_PL = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_PL));
                }
            }
        }
        private double cycleSimLive_Sim_Balance1;
        public double CycleSimLive_Sim_Balance1
        {
            get { return cycleSimLive_Sim_Balance1; }
            set
            {
                if (cycleSimLive_Sim_Balance1 != value)
                {
                    cycleSimLive_Sim_Balance1 = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_Balance1));
                }
            }
        }
        private double cycleSimLive_Sim_Balance2;
        public double CycleSimLive_Sim_Balance2
        {
            get { return cycleSimLive_Sim_Balance2; }
            set
            {
                if (cycleSimLive_Sim_Balance2 != value)
                {
                    cycleSimLive_Sim_Balance2 = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_Balance2));
                }
            }
        }
        private int cycleSimLive_Sim_Wins;
        public int CycleSimLive_Sim_Wins
        {
            get { return cycleSimLive_Sim_Wins; }
            set
            {
                if (cycleSimLive_Sim_Wins != value)
                {
                    cycleSimLive_Sim_Wins = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_Wins));
                }
            }
        }
        private int cycleSimLive_Sim_Losses;
        public int CycleSimLive_Sim_Losses
        {
            get { return cycleSimLive_Sim_Losses; }
            set
            {
                if (cycleSimLive_Sim_Losses != value)
                {
                    cycleSimLive_Sim_Losses = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_Losses));
                }
            }
        }
        private int cycleSimLive_Sim_WinsConsec;
        public int CycleSimLive_Sim_WinsConsec
        {
            get { return cycleSimLive_Sim_WinsConsec; }
            set
            {
                if (cycleSimLive_Sim_WinsConsec != value)
                {
                    cycleSimLive_Sim_WinsConsec = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_WinsConsec));
                }
            }
        }
        private int cycleSimLive_Sim_LossesConsec;
        public int CycleSimLive_Sim_LossesConsec
        {
            get { return cycleSimLive_Sim_LossesConsec; }
            set
            {
                if (cycleSimLive_Sim_LossesConsec != value)
                {
                    cycleSimLive_Sim_LossesConsec = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_LossesConsec));
                }
            }
        }
        private int cycleSimLive_Sim_BetNo;
        public int CycleSimLive_Sim_BetNo
        {
            get { return cycleSimLive_Sim_BetNo; }
            set
            {
                if (cycleSimLive_Sim_BetNo != value)
                {
                    cycleSimLive_Sim_BetNo = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_BetNo));
                }
            }
        }
        private double cycleSimLive_Sim_ToRecoverTotal;
        public double CycleSimLive_Sim_ToRecoverTotal
        {
            get { return cycleSimLive_Sim_ToRecoverTotal; }
            set
            {
                if (cycleSimLive_Sim_ToRecoverTotal != value)
                {
                    cycleSimLive_Sim_ToRecoverTotal = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_ToRecoverTotal));
                }
            }
        }
        private double cycleSimLive_Sim_ToRecoverInCycle;
        public double CycleSimLive_Sim_ToRecoverInCycle
        {
            get { return cycleSimLive_Sim_ToRecoverInCycle; }
            set
            {
                if (cycleSimLive_Sim_ToRecoverInCycle != value)
                {
                    cycleSimLive_Sim_ToRecoverInCycle = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Sim_ToRecoverInCycle));
                }
            }
        }
        /// <summary>
        /// Live counterpart of CycleSimLive_Sim_PL, with the same compare, store and notify setter.
        /// </summary>
        private double cycleSimLive_Liv_PL;
        public double CycleSimLive_Liv_PL
        {
            get { return cycleSimLive_Liv_PL; }
            set 
            {
                if (cycleSimLive_Liv_PL != value)
                {
                    cycleSimLive_Liv_PL = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_PL));
                }
            }
        }
        private double cycleSimLive_Liv_Balance1;
        public double CycleSimLive_Liv_Balance1
        {
            get { return cycleSimLive_Liv_Balance1; }
            set
            {
                if (cycleSimLive_Liv_Balance1 != value)
                {
                    cycleSimLive_Liv_Balance1 = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_Balance1));
                }
            }
        }
        private double cycleSimLive_Liv_Balance2;
        public double CycleSimLive_Liv_Balance2
        {
            get { return cycleSimLive_Liv_Balance2; }
            set
            {
                if (cycleSimLive_Liv_Balance2 != value)
                {
                    cycleSimLive_Liv_Balance2 = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_Balance2));
                }
            }
        }
        private int cycleSimLive_Liv_Wins;
        public int CycleSimLive_Liv_Wins
        {
            get { return cycleSimLive_Liv_Wins; }
            set
            {
                if (cycleSimLive_Liv_Wins != value)
                {
                    cycleSimLive_Liv_Wins = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_Wins));
                }
            }
        }
        private int cycleSimLive_Liv_Losses;
        public int CycleSimLive_Liv_Losses
        {
            get { return cycleSimLive_Liv_Losses; }
            set
            {
                if (cycleSimLive_Liv_Losses != value)
                {
                    cycleSimLive_Liv_Losses = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_Losses));
                }
            }
        }
        private int cycleSimLive_Liv_WinsConsec;
        public int CycleSimLive_Liv_WinsConsec
        {
            get { return cycleSimLive_Liv_WinsConsec; }
            set
            {
                if (cycleSimLive_Liv_WinsConsec != value)
                {
                    cycleSimLive_Liv_WinsConsec = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_WinsConsec));
                }
            }
        }
        private int cycleSimLive_Liv_LossesConsec;
        public int CycleSimLive_Liv_LossesConsec
        {
            get { return cycleSimLive_Liv_LossesConsec; }
            set
            {
                if (cycleSimLive_Liv_LossesConsec != value)
                {
                    cycleSimLive_Liv_LossesConsec = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_LossesConsec));
                }
            }
        }
        private int cycleSimLive_Liv_BetNo;
        public int CycleSimLive_Liv_BetNo
        {
            get { return cycleSimLive_Liv_BetNo; }
            set
            {
                if (cycleSimLive_Liv_BetNo != value)
                {
                    cycleSimLive_Liv_BetNo = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_BetNo));
                }
            }
        }
        private double cycleSimLive_Liv_ToRecoverTotal;
        public double CycleSimLive_Liv_ToRecoverTotal
        {
            get { return cycleSimLive_Liv_ToRecoverTotal; }
            set
            {
                if (cycleSimLive_Liv_ToRecoverTotal != value)
                {
                    cycleSimLive_Liv_ToRecoverTotal = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_ToRecoverTotal));
                }
            }
        }
        private double cycleSimLive_Liv_ToRecoverInCycle;
        public double CycleSimLive_Liv_ToRecoverInCycle
        {
            get { return cycleSimLive_Liv_ToRecoverInCycle; }
            set
            {
                if (cycleSimLive_Liv_ToRecoverInCycle != value)
                {
                    cycleSimLive_Liv_ToRecoverInCycle = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLive_Liv_ToRecoverInCycle));
                }
            }
        }

        /// <summary>
        /// Replacing the array raises a notification; changing an element inside it does not.
        /// </summary>
        private CycleSimLiveSettings[] cycleSimLiveSettings;
        public CycleSimLiveSettings[] CycleSimLiveSettings
        {
            get { return cycleSimLiveSettings; }
            set
            {
                if (cycleSimLiveSettings != value)
                {
                    cycleSimLiveSettings = value;
                    OnPropertyChanged(PropertyOf<ControlSettings>.Resolve(x => x.CycleSimLiveSettings));
                }
            }
        }
    }
}
