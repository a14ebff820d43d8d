using BetBotPro.Helpers;

namespace BetBotPro.Settings
{
    /// <summary>
    /// Tickable event type for a system's check list; setters raise a change notice only when the
    /// value differs.
    /// </summary>
    public class EventTypeDataItem : NotifyPropertyBase
    {
        private string eventName;
        private bool isChecked;

        public string EventName
        {
            get { return eventName; }
            set { if (eventName != value) { eventName = value; OnPropertyChanged(PropertyOf<EventTypeDataItem>.Resolve(x => x.EventName)); } }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { if (isChecked != value) { isChecked = value; OnPropertyChanged(PropertyOf<EventTypeDataItem>.Resolve(x => x.IsChecked)); } }
        }

        public EventTypeDataItem(string eventName, bool ischecked) { this.eventName = eventName; isChecked = ischecked; }
    }

    /// <summary>
    /// Tickable market type for a system's check list; setters raise a change notice only when the
    /// value differs.
    /// </summary>
    public class MarketTypeDataItem : NotifyPropertyBase
    {
        private string marketTypeName;
        private bool isChecked;

        public string MarketTypeName
        {
            get { return marketTypeName; }
            set { if (marketTypeName != value) { marketTypeName = value; OnPropertyChanged(PropertyOf<MarketTypeDataItem>.Resolve(x => x.MarketTypeName)); } }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { if (isChecked != value) { isChecked = value; OnPropertyChanged(PropertyOf<MarketTypeDataItem>.Resolve(x => x.IsChecked)); } }
        }

        public MarketTypeDataItem(string marketTypeName, bool ischecked) { this.marketTypeName = marketTypeName; isChecked = ischecked; }
    }

    /// <summary>
    /// Tickable favourite position for a system's check list; setters raise a change notice only when the
    /// value differs.
    /// </summary>
    public class FavouritesDataItem : NotifyPropertyBase
    {
        private int fav;
        private bool isChecked;

        public int Fav
        {
            get { return fav; }
            set { if (fav != value) { fav = value; OnPropertyChanged(PropertyOf<FavouritesDataItem>.Resolve(x => x.Fav)); } }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { if (isChecked != value) { isChecked = value; OnPropertyChanged(PropertyOf<FavouritesDataItem>.Resolve(x => x.IsChecked)); } }
        }

        public FavouritesDataItem(int fav, bool ischecked) { this.fav = fav; isChecked = ischecked; }
    }

    /// <summary>
    /// Tickable runner order for a system's check list; setters raise a change notice only when the
    /// value differs.
    /// </summary>
    public class OrderDataItem : NotifyPropertyBase
    {
        private int order;
        private bool isChecked;

        public int Order
        {
            get { return order; }
            set { if (order != value) { order = value; OnPropertyChanged(PropertyOf<OrderDataItem>.Resolve(x => x.Order)); } }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { if (isChecked != value) { isChecked = value; OnPropertyChanged(PropertyOf<OrderDataItem>.Resolve(x => x.IsChecked)); } }
        }

        public OrderDataItem(int order, bool ischecked) { this.order = order; isChecked = ischecked; }
    }
}
