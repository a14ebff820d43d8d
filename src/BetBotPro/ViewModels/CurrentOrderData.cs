/*
 * Holds one current order as a set of bindable properties. Each setter uses the same compare,
 * store and notify order with the inherited OnPropertyChanged. Every double and both the matched
 * and placed dates are nullable, so an absent value stays null instead of reading as zero. The
 * Local date properties pass that null through the ?. operator. BetIdSort mirrors BetId without a
 * notice of its own. DisplayOrder applies the live and simulation filter from the caller's flag.
 * LastUpdated is the only non-nullable date.
 */
using BetBotPro.Helpers;
using System;

namespace BetBotPro.ViewModels
{
    /// <summary>
    /// Base NotifyPropertyBase supplies OnPropertyChanged. Each setter writes its field before
    /// notifying, so listeners read the new value.
    /// </summary>
    public class CurrentOrderData : NotifyPropertyBase
    {
        private string system;
        public string System
        {
            get { return system; }
            set
            {
                // Ordinal, case-sensitive string comparison means a change in letter case alone
                // notifies, and null versus an empty string also counts as a change.
                if (system != value)
                {
                    // Storing before notifying lets a handler that reads System during the event
                    // see the new value.
                    system = value;
                    // Naming the property through a lambda ties this notice to the compiled
                    // property, so a rename cannot leave a stale string behind.
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.System));
                }
            }
        }

        private string systemDisplayName;
        public string SystemDisplayName
        {
            get { return systemDisplayName; }
            set
            {
                if (systemDisplayName != value)
                {
                    systemDisplayName = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.SystemDisplayName));
                }
            }
        }

        private DateTime? matchedDate;
        public DateTime? MatchedDate
        {
            get { return matchedDate; }
            set
            {
                // Lifted != on DateTime? treats two nulls as equal and null versus any value as
                // different. Clearing a set date raises one notice, and clearing it again raises
                // none. As with plain DateTime, Kind is ignored in the comparison.
                if (matchedDate != value)
                {
                    matchedDate = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.MatchedDate));
                }
            }
        }

        public DateTime? LocalMatchedDate
        {
            // The ?. operator returns null for a null MatchedDate instead of throwing. A value is
            // converted with ToLocalTime, which treats Unspecified as UTC. The MatchedDate setter
            // raises only MatchedDate, so no notice arrives under this name.
            get { return this.MatchedDate?.ToLocalTime(); }
        }

        private string eventName;
        public string EventName
        {
            get { return eventName; }
            set
            {
                if (eventName != value)
                {
                    eventName = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.EventName));
                }
            }
        }

        private string market;
        public string Market
        {
            get { return market; }
            set
            {
                if (market != value)
                {
                    market = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.Market));
                }
            }
        }

        private string runner;
        public string Runner
        {
            get { return runner; }
            set
            {
                if (runner != value)
                {
                    runner = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.Runner));
                }
            }
        }

        private string betId;
        public string BetId
        {
            get { return betId; }
            set
            {
                if (betId != value)
                {
                    betId = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.BetId));
                }
            }
        }

        /// <summary>
        /// Returns the same string as BetId by reading the field directly. Nothing raises a notice
        /// under the name BetIdSort.
        /// </summary>
        public string BetIdSort { get { return betId; } }

        private string marketId;
        public string MarketId
        {
            get { return marketId; }
            set
            {
                if (marketId != value)
                {
                    marketId = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.MarketId));
                }
            }
        }

        private long selectionId;
        /// <summary>
        /// Non-nullable, unlike the doubles in this class, so an order whose selection was never
        /// set reads 0.
        /// </summary>
        public long SelectionId
        {
            get { return selectionId; }
            set
            {
                if (selectionId != value)
                {
                    selectionId = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.SelectionId));
                }
            }
        }

        private string side;
        /// <summary>
        /// Side is free text compared case-sensitively. No code here restricts it to a fixed set of
        /// values.
        /// </summary>
        public string Side
        {
            get { return side; }
            set
            {
                if (side != value)
                {
                    side = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.Side));
                }
            }
        }

        private double? averagePriceMatched;
        public double? AveragePriceMatched
        {
            get { return averagePriceMatched; }
            set
            {
                // Null and 0 differ under lifted !=, so moving from no matched price to 0 raises a
                // notice. Two equal non-null values compare exactly, as plain doubles do, and NaN
                // still never equals itself.
                if (averagePriceMatched != value)
                {
                    averagePriceMatched = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.AveragePriceMatched));
                }
            }
        }

        private double? sizeMatched;
        /// <summary>
        /// SizeMatched, SizeRemaining, SizeLapsed, SizeCancelled and SizeVoided are stored
        /// independently. No code here makes them add up to Size.
        /// </summary>
        public double? SizeMatched
        {
            get { return sizeMatched; }
            set
            {
                if (sizeMatched != value)
                {
                    sizeMatched = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.SizeMatched));
                }
            }
        }

        private double? sizeRemaining;
        public double? SizeRemaining
        {
            get { return sizeRemaining; }
            set
            {
                if (sizeRemaining != value)
                {
                    sizeRemaining = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.SizeRemaining));
                }
            }
        }

        private double? handicap;
        /// <summary>
        /// Numeric and nullable here, while ClearedOrderData keeps Handicap as a string. Values
        /// copied between them need converting.
        /// </summary>
        public double? Handicap
        {
            get { return handicap; }
            set
            {
                if (handicap != value)
                {
                    handicap = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.Handicap));
                }
            }
        }

        private double? price;
        public double? Price
        {
            get { return price; }
            set
            {
                if (price != value)
                {
                    price = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.Price));
                }
            }
        }

        private double? size;
        public double? Size
        {
            get { return size; }
            set
            {
                if (size != value)
                {
                    size = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.Size));
                }
            }
        }

        private double? bspLiability;
        /// <summary>
        /// Nullable, so an order without this liability can hold null rather than 0. The setter
        /// treats null to 0 as a real change.
        /// </summary>
        public double? BspLiability
        {
            get { return bspLiability; }
            set
            {
                if (bspLiability != value)
                {
                    bspLiability = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.BspLiability));
                }
            }
        }

        private string status;
        /// <summary>
        /// Status is stored exactly as given. DisplayOrder does not read it, so it plays no part in
        /// visibility.
        /// </summary>
        public string Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.Status));
                }
            }
        }

        private string persistenceType;
        public string PersistenceType
        {
            get { return persistenceType; }
            set
            {
                if (persistenceType != value)
                {
                    persistenceType = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.PersistenceType));
                }
            }
        }

        private string orderType;
        public string OrderType
        {
            get { return orderType; }
            set
            {
                if (orderType != value)
                {
                    orderType = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.OrderType));
                }
            }
        }

        private DateTime? placedDate;
        public DateTime? PlacedDate
        {
            get { return placedDate; }
            set
            {
                // Same null-aware comparison as MatchedDate: a repeated null or an equal tick
                // count raises nothing, regardless of Kind.
                if (placedDate != value)
                {
                    placedDate = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.PlacedDate));
                }
            }
        }

        public DateTime? LocalPlacedDate
        {
            // Null passes through unchanged. Otherwise the conversion follows the ToLocalTime Kind
            // rules, and no notice of its own is raised when PlacedDate changes.
            get { return this.PlacedDate?.ToLocalTime(); }
        }

        private double? sizeLapsed;
        public double? SizeLapsed
        {
            get { return sizeLapsed; }
            set
            {
                if (sizeLapsed != value)
                {
                    sizeLapsed = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.SizeLapsed));
                }
            }
        }

        private double? sizeCancelled;
        public double? SizeCancelled
        {
            get { return sizeCancelled; }
            set
            {
                if (sizeCancelled != value)
                {
                    sizeCancelled = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.SizeCancelled));
                }
            }
        }

        private double? sizeVoided;
        public double? SizeVoided
        {
            get { return sizeVoided; }
            set
            {
                if (sizeVoided != value)
                {
                    sizeVoided = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.SizeVoided));
                }
            }
        }

        private string regulatorAuthCode;
        /// <summary>
        /// RegulatorAuthCode and RegulatorCode are plain strings with no checks or links to other
        /// properties here.
        /// </summary>
        public string RegulatorAuthCode
        {
            get { return regulatorAuthCode; }
            set
            {
                if (regulatorAuthCode != value)
                {
                    regulatorAuthCode = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.RegulatorAuthCode));
                }
            }
        }

        private string regulatorCode;
        public string RegulatorCode
        {
            get { return regulatorCode; }
            set
            {
                if (regulatorCode != value)
                {
                    regulatorCode = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.RegulatorCode));
                }
            }
        }

        private bool simulatedOrder;
        /// <summary>
        /// Read by DisplayOrder in both modes. In non-live mode it alone decides whether the order
        /// shows.
        /// </summary>
        public bool SimulatedOrder
        {
            get { return simulatedOrder; }
            set
            {
                if (simulatedOrder != value)
                {
                    simulatedOrder = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.SimulatedOrder));
                }
            }
        }

        private bool simulatedOrderPlacedInLiveMode;
        /// <summary>
        /// Read by DisplayOrder only when IsBettingLive is true, where it forces the order to show
        /// even if SimulatedOrder is true.
        /// </summary>
        public bool SimulatedOrderPlacedInLiveMode
        {
            get { return simulatedOrderPlacedInLiveMode; }
            set
            {
                if (simulatedOrderPlacedInLiveMode != value)
                {
                    simulatedOrderPlacedInLiveMode = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.SimulatedOrderPlacedInLiveMode));
                }
            }
        }

        /// <summary>
        /// Same rule as ClearedOrderData.DisplayOrder: live gives !SimulatedOrder ||
        /// SimulatedOrderPlacedInLiveMode, and not live gives SimulatedOrder. For example, with
        /// both flags true, live mode shows the order through the first branch, and non-live mode
        /// shows it because !(false == true) is true.
        /// </summary>
        public bool DisplayOrder(bool IsBettingLive)
        {
            var display = false;
            if (IsBettingLive)
            {
                if (this.SimulatedOrderPlacedInLiveMode)
                {
                    // is a simulated order placed in live so display even in live mode
                    display = true;
                }
                else
                {
                    // IsBettingLive is true here, so this is !SimulatedOrder: a real order shows
                    // and an unflagged simulated order is hidden.
                    display = !(IsBettingLive == this.SimulatedOrder);
                }
            }
            else
            {
                // IsBettingLive is false here, so this is SimulatedOrder. Real orders are hidden,
                // whatever the live-mode flag holds.
                display = !(IsBettingLive == this.SimulatedOrder);
            }
            return display;
        }

        private DateTime lastUpdated;
        /// <summary>
        /// LastUpdated is the only non-nullable date in this class, so before assignment it holds
        /// default(DateTime), which is DateTime.MinValue, rather than null.
        /// </summary>
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                // Only ticks are compared, so re-stamping with the same instant raises nothing. A
                // timestamp that differs by a single tick does notify.
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    OnPropertyChanged(PropertyOf<CurrentOrderData>.Resolve(x => x.LastUpdated));
                }
            }
        }
    }
}
