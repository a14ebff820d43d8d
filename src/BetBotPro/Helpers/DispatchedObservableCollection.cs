using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

namespace BetBotPro.Helpers
{
    /// <summary>
    /// SmartCollection for the grids: change notices are raised on the dispatcher of the thread
    /// that created it, and the bulk changes raise one Reset each.
    /// </summary>
    public class DispatchedObservableCollection<T> : SmartCollection<T>
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (dispatcher.CheckAccess())
                base.OnCollectionChanged(e);
            else
                dispatcher.Invoke(new Action(() => base.OnCollectionChanged(e)));
        }

        public void Remove(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                Items.Remove(item);
            RaiseReset();
        }

        public void Sort(Comparison<T> comparison)
        {
            var sorted = Items.ToList();
            sorted.Sort(comparison);
            Items.Clear();
            foreach (var item in sorted)
                Items.Add(item);
            RaiseReset();
        }
    }
}
