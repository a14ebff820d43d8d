/*
 * Holds one settled order as a set of bindable properties. Each setter compares the incoming value
 * with its field, stores it, and only then calls the inherited OnPropertyChanged, naming the
 * property through PropertyOf with a lambda. The read-only companions work from the stored fields
 * and raise no notice under their own names: BetIdSort echoes BetId, and the three Local
 * properties convert stored times with DateTime.ToLocalTime. DisplayOrder is the only method with
 * branching logic. It combines the caller's live flag with the two simulation flags to decide
 * whether this order belongs in the current view.
 */
using BetBotPro.Helpers;
using System;

namespace BetBotPro.ViewModels
{
    /// <summary>
    /// Every setter here follows the same compare, store, notify order. A handler raised by
    /// OnPropertyChanged therefore already reads the new value through the getter.
    /// </summary>
    public class ClearedOrderData : NotifyPropertyBase
    {
        private string system;
        public string System
        {
            get { return system; }
            set
            {
                // The guard keeps repeated assignment of the same value silent. String != is
                // ordinal and case-sensitive, so "Back" followed by "BACK" counts as a change and
                // raises a notice, and so does switching between null and an empty string.
                if (system != value)
                {
                    // The field is written before the notice, so a listener that reads System
                    // during the event sees the new value, not the old one.
                    system = value;
                    // The property is picked with a lambda rather than a string literal, so
                    // renaming System without updating this line fails to compile instead of
                    // notifying a stale name.
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.System));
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
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.SystemDisplayName));
                }
            }
        }

        /// <summary>
        /// BetIdSort reads this same field, but this setter raises a notice only for BetId.
        /// </summary>
        private string betId;
        public string BetId
        {
            get { return betId; }
            set
            {
                if (betId != value)
                {
                    betId = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.BetId));
                }
            }
        }

        /// <summary>
        /// Returns exactly the string stored for BetId by reading the field directly. No code
        /// raises a notice under the name BetIdSort, so a listener keyed to it is not told when
        /// BetId changes.
        /// </summary>
        public string BetIdSort { get { return betId; } }

        private string runner;
        public string Runner
        {
            get { return runner; }
            set
            {
                if (runner != value)
                {
                    runner = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.Runner));
                }
            }
        }

        /// <summary>
        /// Profit, Price, Size, SizeCancelled and Commission all use the same exact double
        /// comparison in their setters.
        /// </summary>
        private double profit;
        public double Profit
        {
            get { return profit; }
            set
            {
                // Double != is exact, so 0.1 + 0.2 replacing a stored 0.3 counts as a change and
                // notifies. NaN never equals itself, so assigning NaN raises a notice every time,
                // even when NaN is already stored.
                if (profit != value)
                {
                    profit = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.Profit));
                }
            }
        }

        private double price;
        public double Price
        {
            get { return price; }
            set
            {
                if (price != value)
                {
                    price = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.Price));
                }
            }
        }

        private double size;
        public double Size
        {
            get { return size; }
            set
            {
                if (size != value)
                {
                    size = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.Size));
                }
            }
        }

        /// <summary>
        /// No code here ties SizeCancelled to Size. Any value, negative or larger than Size, is
        /// stored as given.
        /// </summary>
        private double sizeCancelled;
        public double SizeCancelled
        {
            get { return sizeCancelled; }
            set
            {
                if (sizeCancelled != value)
                {
                    sizeCancelled = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.SizeCancelled));
                }
            }
        }

        private bool priceReduced;
        public bool PriceReduced
        {
            get { return priceReduced; }
            set
            {
                if (priceReduced != value)
                {
                    priceReduced = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.PriceReduced));
                }
            }
        }

        /// <summary>
        /// Any int is accepted, including zero and negative counts. The default before the first
        /// assignment is 0.
        /// </summary>
        private int betCount;
        public int BetCount
        {
            get { return betCount; }
            set
            {
                if (betCount != value)
                {
                    betCount = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.BetCount));
                }
            }
        }
        
        private double commission;
        public double Commission
        {
            get { return commission; }
            set
            {
                if (commission != value)
                {
                    commission = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.Commission));
                }
            }
        }

        /// <summary>
        /// PlacedDate, SettledDate and MarketStartTime keep whatever DateTimeKind they are given.
        /// That kind decides what their Local companions return.
        /// </summary>
        private DateTime placedDate;
        public DateTime PlacedDate
        {
            get { return placedDate; }
            set
            {
                // DateTime == compares ticks only and ignores Kind. Reassigning the same clock
                // time with a different Kind therefore raises nothing and leaves the old Kind
                // stored, which changes the result of LocalPlacedDate.
                if (placedDate != value)
                {
                    placedDate = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.PlacedDate));
                }
            }
        }

        public DateTime LocalPlacedDate
        {
            // ToLocalTime treats Kind Utc and Unspecified as UTC and returns a Local value
            // unchanged. For example, 12:00 UTC on a machine at UTC+01:00 reads as 13:00. The
            // PlacedDate setter raises only PlacedDate, so this property gets no notice of its
            // own.
            get { return PlacedDate.ToLocalTime(); }
        }

        private DateTime settledDate;
        public DateTime SettledDate
        {
            get { return settledDate; }
            set
            {
                if (settledDate != value)
                {
                    settledDate = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.SettledDate));
                }
            }
        }

        public DateTime LocalSettledDate
        {
            // Converted on every read from SettledDate, with the same Kind rules as
            // LocalPlacedDate. Nothing is cached, so a change of the machine's time zone shows up
            // on the next read.
            get { return SettledDate.ToLocalTime(); }
        }

        private string eventType;
        public string EventType
        {
            get { return eventType; }
            set
            {
                if (eventType != value)
                {
                    eventType = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.EventType));
                }
            }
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
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.EventName));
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
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.Market));
                }
            }
        }

        private DateTime marketMarketStartTime;
        public DateTime MarketStartTime
        {
            // The field marketMarketStartTime is the only store behind this property.
            // LocalMarketStartTime reads it through this getter.
            get { return marketMarketStartTime; }
            set
            {
                if (marketMarketStartTime != value)
                {
                    marketMarketStartTime = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.MarketStartTime));
                }
            }
        }

        public DateTime LocalMarketStartTime
        {
            // Derived on each read from MarketStartTime. The MarketStartTime setter raises no
            // notice under this name.
            get { return MarketStartTime.ToLocalTime(); }
        }

        /// <summary>
        /// EventTypeId, EventId and MarketId are held as strings and compared ordinally. A
        /// numeric-looking value such as "7" and "07" therefore counts as different.
        /// </summary>
        private string eventTypeId;
        public string EventTypeId
        {
            get { return eventTypeId; }
            set
            {
                if (eventTypeId != value)
                {
                    eventTypeId = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.EventTypeId));
                }
            }
        }
        private string eventId;
        public string EventId
        {
            get { return eventId; }
            set
            {
                if (eventId != value)
                {
                    eventId = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.EventId));
                }
            }
        }
        private string marketId;
        public string MarketId
        {
            get { return marketId; }
            set
            {
                if (marketId != value)
                {
                    marketId = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.MarketId));
                }
            }
        }
        /// <summary>
        /// Unlike the string identifiers around it, SelectionId is a long, so an unset order reads
        /// 0 rather than null.
        /// </summary>
        private long selectionId;
        public long SelectionId
        {
            get { return selectionId; }
            set
            {
                if (selectionId != value)
                {
                    selectionId = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.SelectionId));
                }
            }
        }
        /// <summary>
        /// Handicap is stored as text here, while CurrentOrderData keeps its Handicap as double?.
        /// Copying between the two classes needs a conversion.
        /// </summary>
        private string handicap;
        public string Handicap
        {
            get { return handicap; }
            set
            {
                if (handicap != value)
                {
                    handicap = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.Handicap));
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
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.PersistenceType));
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
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.OrderType));
                }
            }
        }
        private string side;
        public string Side
        {
            get { return side; }
            set
            {
                if (side != value)
                {
                    side = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.Side));
                }
            }
        }
        /// <summary>
        /// Kept separately from Price. No code in this class compares or relates the requested
        /// price to the stored one.
        /// </summary>
        private double priceRequested;
        public double PriceRequested
        {
            get { return priceRequested; }
            set
            {
                if (priceRequested != value)
                {
                    priceRequested = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.PriceRequested));
                }
            }
        }
        
        private bool simulatedOrder;
        /// <summary>
        /// Read by DisplayOrder in both live and non-live mode. In non-live mode it alone decides
        /// visibility.
        /// </summary>
        public bool SimulatedOrder
        {
            get { return simulatedOrder; }
            set
            {
                if (simulatedOrder != value)
                {
                    simulatedOrder = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.SimulatedOrder));
                }
            }
        }

        private bool simulatedOrderPlacedInLiveMode;
        /// <summary>
        /// DisplayOrder reads this flag only when IsBettingLive is true. In non-live mode it has no
        /// effect on visibility.
        /// </summary>
        public bool SimulatedOrderPlacedInLiveMode
        {
            get { return simulatedOrderPlacedInLiveMode; }
            set
            {
                if (simulatedOrderPlacedInLiveMode != value)
                {
                    simulatedOrderPlacedInLiveMode = value;
                    OnPropertyChanged(PropertyOf<ClearedOrderData>.Resolve(x => x.SimulatedOrderPlacedInLiveMode));
                }
            }
        }
        
        /// <summary>
        /// The result reduces to two cases. When live, it is !SimulatedOrder ||
        /// SimulatedOrderPlacedInLiveMode. When not live, it is SimulatedOrder. For example, when
        /// live with SimulatedOrder true and the live-mode flag false, !(true == true) gives false
        /// and the order is hidden. When not live with SimulatedOrder true, !(false == true) gives
        /// true and the order is shown.
        /// </summary>
        public bool DisplayOrder(bool IsBettingLive)
        {
            // The initial false is overwritten on every branch, so it never reaches the return
            // unchanged.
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
                    // IsBettingLive is true on this branch, so the expression equals
                    // !SimulatedOrder. A real order shows, and a simulated one without the
                    // live-mode flag is hidden.
                    display = !(IsBettingLive == this.SimulatedOrder);
                }
            }
            else
            {
                // IsBettingLive is false on this branch, so the expression equals SimulatedOrder.
                // Only simulated orders show, and SimulatedOrderPlacedInLiveMode is not consulted.
                display = !(IsBettingLive == this.SimulatedOrder);
            }
            return display;
        }
    }
}
