// Compile-level stand-in for Telerik UI for WPF (a commercial UI library NuGet does not serve):
// the filter descriptors and collection view of Telerik.Windows.Data that BetBotPro uses. They
// hold the filter settings the program writes, but filter no rows: a QueryableCollectionView
// shows every item of its source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Telerik.Windows.Data
{
    public interface IFilterDescriptor
    {
    }

    public enum FilterOperator
    {
    }

    public enum LogicalFilterOperator
    {
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or,
    }

    public class ItemChangedEventArgs<T> : EventArgs
    {
    }

    public class CompositeFilterDescriptorCollection : Collection<IFilterDescriptor>, INotifyPropertyChanged
    {
        private FilterCompositionLogicalOperator logicalOperator;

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

        public event EventHandler<ItemChangedEventArgs<IFilterDescriptor>> ItemChanged;

        /// <summary>
        /// Nothing is filtered, so there are no notifications to hold back.
        /// </summary>
        public void SuspendNotifications()
        {
        }

        public void ResumeNotifications()
        {
        }
    }

    public class DistinctValuesFilterDescriptor
    {
        private readonly List<object> distinctValues = new List<object>();

        public IEnumerable<object> DistinctValues
        {
            get { return distinctValues; }
        }

        public void AddDistinctValue(object value)
        {
            distinctValues.Add(value);
        }
    }

    public class FieldFilterDescriptor
    {
        public OperatorValueFilterDescriptor Filter1 { get; } = new OperatorValueFilterDescriptor();

        public OperatorValueFilterDescriptor Filter2 { get; } = new OperatorValueFilterDescriptor();

        public LogicalFilterOperator LogicalOperator { get; set; }
    }

    public class OperatorValueFilterDescriptor
    {
        /// <summary>
        /// A condition is active once it has a value.
        /// </summary>
        public bool IsActive
        {
            get { return Value != null; }
        }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }

        public bool IsCaseSensitive { get; set; }
    }

    /// <summary>
    /// A view of every item of its source, passing on the source's collection changes.
    /// </summary>
    public class QueryableCollectionView : IEnumerable, INotifyCollectionChanged
    {
        private readonly IEnumerable source;

        public QueryableCollectionView(IEnumerable source)
        {
            this.source = source;
            if (source is INotifyCollectionChanged notifying)
            {
                notifying.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, e);
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public CompositeFilterDescriptorCollection FilterDescriptors { get; } = new CompositeFilterDescriptorCollection();

        public int ItemCount
        {
            get { return source.Cast<object>().Count(); }
        }

        public IEnumerator GetEnumerator()
        {
            return source.GetEnumerator();
        }
    }
}
