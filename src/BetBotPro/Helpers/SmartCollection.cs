/*
 * Adds many items to an observable collection but raises its change events once for the whole
 * batch instead of once per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace BetBotPro.Helpers
{
    /// <summary>
    /// ObservableCollection that adds a range of items with one Reset notification.
    /// </summary>
    public class SmartCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            // Writing to the protected Items list skips ObservableCollection's per-item events, so
            // bound views refresh only at the Reset below. An empty range still raises Reset.
            foreach (var item in items)
                Items.Add(item);
            RaiseReset();
        }

        protected void RaiseReset()
        {
            // Count and Item[] are the property names bindings watch. The bulk add raised neither,
            // so both are raised here.
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
