// Compile-level stand-in for Telerik UI for WPF (a commercial UI library NuGet does not serve):
// the filter descriptors and collection view of Telerik.Windows.Data that BetBotPro uses. A
// QueryableCollectionView shows the items of its source that pass its FilterDescriptors (the
// conditions of a data filter, the distinct values of grid columns), joined by their
// LogicalOperator; a grid column's filter passes its distinct values and its active field filters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Telerik.Windows.Data
{
    public interface IFilterDescriptor
    {
    }

    /// <summary>
    /// A filter descriptor that tests items: each of the stand-in's own does.
    /// </summary>
    internal interface IItemFilter
    {
        bool Passes(object item);
    }

    public enum FilterOperator
    {
        IsEqualTo,
        IsNotEqualTo,
        IsLessThan,
        IsLessThanOrEqualTo,
        IsGreaterThan,
        IsGreaterThanOrEqualTo,
        Contains,
        StartsWith,
    }

    public enum LogicalFilterOperator
    {
        And,
        Or,
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or,
    }

    public class ItemChangedEventArgs<T> : EventArgs
    {
    }

    /// <summary>
    /// Filter descriptors joined by LogicalOperator. A change of the items is announced as a
    /// reset and a change of Count, at once or, between SuspendNotifications and
    /// ResumeNotifications, once by the latter.
    /// </summary>
    public class CompositeFilterDescriptorCollection : Collection<IFilterDescriptor>, INotifyPropertyChanged, INotifyCollectionChanged
    {
        private FilterCompositionLogicalOperator logicalOperator;
        private int suspended;

        public FilterCompositionLogicalOperator LogicalOperator
        {
            get { return logicalOperator; }
            set
            {
                logicalOperator = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LogicalOperator)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler<ItemChangedEventArgs<IFilterDescriptor>> ItemChanged;

        public void SuspendNotifications()
        {
            suspended++;
        }

        public void ResumeNotifications()
        {
            suspended--;
            OnChanged();
        }

        /// <summary>
        /// True when item passes every filter descriptor (And) or one of them (Or), or there are none.
        /// </summary>
        internal bool Passes(object item)
        {
            if (Count == 0)
            {
                return true;
            }
            return LogicalOperator == FilterCompositionLogicalOperator.And
                ? this.All(descriptor => ((IItemFilter)descriptor).Passes(item))
                : this.Any(descriptor => ((IItemFilter)descriptor).Passes(item));
        }

        protected override void InsertItem(int index, IFilterDescriptor item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void SetItem(int index, IFilterDescriptor item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        private void OnChanged()
        {
            if (suspended == 0)
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            }
        }

        /// <summary>
        /// Announces that a condition of the collection was edited.
        /// </summary>
        internal void OnItemChanged()
        {
            ItemChanged?.Invoke(this, new ItemChangedEventArgs<IFilterDescriptor>());
        }
    }

    /// <summary>
    /// A condition on an item: its property Member compared with Value by Operator. The value is
    /// first made the property's type; Contains and StartsWith compare the two as text, ignoring case.
    /// </summary>
    public class FilterDescriptor : IFilterDescriptor, IItemFilter
    {
        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }

        bool IItemFilter.Passes(object item)
        {
            return Compare(item.GetType().GetProperty(Member)?.GetValue(item, null), Operator, Value, false);
        }

        /// <summary>
        /// True when actual stands to value (made actual's type) as filterOperator says; Contains and
        /// StartsWith compare them as text, ignoring case unless isCaseSensitive.
        /// </summary>
        internal static bool Compare(object actual, FilterOperator filterOperator, object value, bool isCaseSensitive)
        {
            string actualText = Convert.ToString(actual, CultureInfo.InvariantCulture);
            string valueText = Convert.ToString(value, CultureInfo.InvariantCulture);
            StringComparison comparison = isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (filterOperator == FilterOperator.Contains)
            {
                return actualText.IndexOf(valueText, comparison) >= 0;
            }
            if (filterOperator == FilterOperator.StartsWith)
            {
                return actualText.StartsWith(valueText, comparison);
            }
            object converted = actual != null && value != null ? Convert.ChangeType(value, actual.GetType(), CultureInfo.InvariantCulture) : value;
            int order = Comparer.Default.Compare(actual, converted);
            switch (filterOperator)
            {
                case FilterOperator.IsEqualTo:
                    return order == 0;
                case FilterOperator.IsNotEqualTo:
                    return order != 0;
                case FilterOperator.IsLessThan:
                    return order < 0;
                case FilterOperator.IsLessThanOrEqualTo:
                    return order <= 0;
                case FilterOperator.IsGreaterThan:
                    return order > 0;
                default:
                    return order >= 0;
            }
        }
    }

    public class DistinctValuesFilterDescriptor
    {
        private readonly List<object> distinctValues = new List<object>();

        public IEnumerable<object> DistinctValues
        {
            get { return distinctValues; }
        }

        /// <summary>
        /// Raised when a distinct value is added.
        /// </summary>
        internal event Action Changed;

        public void AddDistinctValue(object value)
        {
            distinctValues.Add(value);
            Changed?.Invoke();
        }

        /// <summary>
        /// True when value is one of the distinct values, compared as text (so "" matches null).
        /// </summary>
        internal bool Passes(object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return distinctValues.Any(distinct => Convert.ToString(distinct, CultureInfo.InvariantCulture) == text);
        }
    }

    public class FieldFilterDescriptor
    {
        public OperatorValueFilterDescriptor Filter1 { get; } = new OperatorValueFilterDescriptor();

        public OperatorValueFilterDescriptor Filter2 { get; } = new OperatorValueFilterDescriptor();

        public LogicalFilterOperator LogicalOperator { get; set; }

        /// <summary>
        /// True when value passes the active conditions (both under And, one under Or), or none is active.
        /// </summary>
        internal bool Passes(object value)
        {
            OperatorValueFilterDescriptor[] active = new[] { Filter1, Filter2 }.Where(filter => filter.IsActive).ToArray();
            Func<OperatorValueFilterDescriptor, bool> passes = filter => FilterDescriptor.Compare(value, filter.Operator, filter.Value, filter.IsCaseSensitive);
            return active.Length == 0 || (LogicalOperator == LogicalFilterOperator.And ? active.All(passes) : active.Any(passes));
        }
    }

    public class OperatorValueFilterDescriptor
    {
        private object value;

        /// <summary>
        /// A condition is active once it has a value.
        /// </summary>
        public bool IsActive
        {
            get { return Value != null; }
        }

        public FilterOperator Operator { get; set; }

        /// <summary>
        /// Setting it raises Changed.
        /// </summary>
        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                Changed?.Invoke();
            }
        }

        public bool IsCaseSensitive { get; set; }

        internal event Action Changed;
    }

    /// <summary>
    /// A view of the items of its source that pass its FilterDescriptors. A change of the filters
    /// is announced as a reset, and so is a change of the source while it is filtered; with no
    /// filters the source's changes are passed on as they are.
    /// </summary>
    public class QueryableCollectionView : IEnumerable, INotifyCollectionChanged
    {
        private readonly IEnumerable source;

        public QueryableCollectionView(IEnumerable source)
        {
            this.source = source;
            if (source is INotifyCollectionChanged notifying)
            {
                notifying.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, FilterDescriptors.Count == 0 ? e : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            FilterDescriptors.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, e);
            FilterDescriptors.PropertyChanged += (sender, e) => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public CompositeFilterDescriptorCollection FilterDescriptors { get; } = new CompositeFilterDescriptorCollection();

        public int ItemCount
        {
            get { return Items().Count(); }
        }

        public IEnumerator GetEnumerator()
        {
            return Items().GetEnumerator();
        }

        private IEnumerable<object> Items()
        {
            return source.Cast<object>().Where(FilterDescriptors.Passes);
        }
    }
}
