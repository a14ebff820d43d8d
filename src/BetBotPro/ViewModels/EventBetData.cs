/*
 * Holds display data for bets. SelectionData is a plain record for one runner in a market.
 * EventBetData is a bindable bet row whose setters raise change notifications only when the value
 * actually changes, and setting Profit also recomputes IsProfit so the two stay in step for
 * bindings.
 */
using BetBotPro.Helpers;

namespace BetBotPro.ViewModels
{
    /// <summary>
    /// Plain data without notifications, so changes to IsSelected are not announced to bindings.
    /// </summary>
    public class SelectionData
    {
        public string RunnerName { get; set; }
        public string MarketId { get; set; }
        public long SelectionId { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>
        /// Joined with no separator; for example, MarketId "1.23" and SelectionId 456 give
        /// "1.23456".
        /// </summary>
        public string UniqueId => MarketId + SelectionId.ToString();
    }

    /// <summary>
    /// Each property follows one pattern: compare, store, then raise PropertyChanged with the name
    /// resolved from a lambda rather than typed as a string literal.
    /// </summary>
    public class EventBetData : NotifyPropertyBase
    {
        public string System
        {
            get { return system; }
            set
            {
                if (system != value)
                {
                    system = value;
                    OnPropertyChanged(PropertyOf<EventBetData>.Resolve(x => x.System));
                }
            }
        }
        public string BetId
        {
            get { return betId; }
            set
            {
                if (betId != value)
                {
                    betId = value;
                    OnPropertyChanged(PropertyOf<EventBetData>.Resolve(x => x.BetId));
                }
            }
        }
        public string Runner
        {
            get { return runner; }
            set
            {
                if (runner != value)
                {
                    runner = value;
                    OnPropertyChanged(PropertyOf<EventBetData>.Resolve(x => x.Runner));
                }
            }
        }
        public string Side
        {
            get { return side; }
            set
            {
                if (side != value)
                {
                    side = value;
                    OnPropertyChanged(PropertyOf<EventBetData>.Resolve(x => x.Side));
                }
            }
        }
        public double Price
        {
            get { return price; }
            set
            {
                // Exact double comparison, so any difference, however small, counts as a change
                // and raises a notification.
                if (price != value)
                {
                    price = value;
                    OnPropertyChanged(PropertyOf<EventBetData>.Resolve(x => x.Price));
                }
            }
        }
        public double Size
        {
            get { return size; }
            set
            {
                if (size != value)
                {
                    size = value;
                    OnPropertyChanged(PropertyOf<EventBetData>.Resolve(x => x.Size));
                }
            }
        }
        public double? Profit
        {
            get { return profit; }
            set
            {
                // Lifted nullable comparison: going from null to a number, or back to null, counts
                // as a change.
                if (profit != value)
                {
                    profit = value;
                    OnPropertyChanged(PropertyOf<EventBetData>.Resolve(x => x.Profit));
                    // A null Profit is not less than 0, so clearing the profit sets IsProfit to
                    // true; zero also counts as profit, and only negative values set it false.
                    if (profit < 0)
                    {
                        IsProfit = false;
                    }
                    else
                    {
                        IsProfit = true;
                    }
                }
            }
        }
        public bool IsProfit
        {
            get { return isProfit; }
            set
            {
                if (isProfit != value)
                {
                    isProfit = value;
                    OnPropertyChanged(PropertyOf<EventData>.Resolve(x => x.IsProfit));
                }
            }
        }
        public bool IsSimulatedOrder
        {
            get { return isSimulatedOrder; }
            set
            {
                if (isSimulatedOrder != value)
                {
                    isSimulatedOrder = value;
                    OnPropertyChanged(PropertyOf<EventBetData>.Resolve(x => x.IsSimulatedOrder));
                }
            }
        }

        /// <summary>
        /// Backing fields start as null strings, 0 for price and size, a null profit and false
        /// flags.
        /// </summary>
        private string system;
        private string betId;
        private string runner;
        private string side;
        private double price;
        private double size;
        private double? profit;
        private bool isProfit;
        private bool isSimulatedOrder;
    }
}
