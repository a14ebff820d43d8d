/*
 * Lets the user build a filter over a fixed ten-row sample grid and set a minimum and maximum row
 * count, and recolours a label whenever the number of rows that pass the filter moves into or out
 * of that range. On load it registers a custom persistence provider for RadDataFilter and restores
 * any filter XML stored in the view model's control settings. On save it serializes the current
 * filter to XML through Telerik's PersistenceManager and exposes that XML, along with the two
 * range values, as public properties. The two provider classes tell the persistence framework how
 * to read and write a filter's logical operator and descriptors. The proxy classes are plain
 * property holders with no behaviour.
 */
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Media;
using System.IO;
using Telerik.Windows.Data;
using System.ComponentModel;
using Telerik.Windows.Persistence.Services;
using Telerik.Windows.Persistence;

namespace BetBotPro.Views
{
    /// <summary>
    /// Interaction logic for ExtraScenariosWindow.xaml
    /// </summary>
    public partial class ExtraScenariosWindow : RadWindow
    {
        /// <summary>
        /// Source of the stored min/max values and the stored filter XML, read in the constructor
        /// and again when the window loads.
        /// </summary>
        private MainViewModel viewModel;
        /// <summary>
        /// Holds the stored filter when the window loads, and on save is replaced by the newly
        /// serialized filter, or by an empty string when no descriptors exist.
        /// </summary>
        public string FilterXML { get; set; }
        /// <summary>
        /// Written only on save and only when the matching spinner has a value; otherwise it keeps
        /// its previous value, which is 0 by default.
        /// </summary>
        public double NumericUpDownSettingMin { get; set; }
        public double NumericUpDownSettingMax { get; set; }

        /// <summary>
        /// InitializeComponent must run before any named control is touched, because the grid, the
        /// data filter and the spinners are only assigned there.
        /// </summary>
        public ExtraScenariosWindow(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.InitializeComponent();


                var data = GetData();
                radGridViewExtraScenariosTestData.ItemsSource = data;
                // Pointing the data filter at the grid's Items view makes the descriptors act on
                // that view, so Items.Count in CheckConditions counts only the rows that pass.
                radDataFilter.Source = radGridViewExtraScenariosTestData.Items;

                // The stored range is copied into the spinners before the descriptor handlers are
                // attached.
                NumericUpDownMin.Value = viewModel.SystemSettings.CurrentControlSettings.ExtraScenariosRecordsMin;
                NumericUpDownMax.Value = viewModel.SystemSettings.CurrentControlSettings.ExtraScenariosRecordsMax;

                radDataFilter.FilterDescriptors.ItemChanged += new EventHandler<ItemChangedEventArgs<IFilterDescriptor>>(this.FilterDescriptors_ItemChanged);
                radDataFilter.FilterDescriptors.PropertyChanged += new PropertyChangedEventHandler(this.FilterDescriptors_PropertyChanged);

                // With Or composition, a row passes when it matches any top-level descriptor,
                // rather than having to match all of them.
                radDataFilter.FilterDescriptors.LogicalOperator = FilterCompositionLogicalOperator.Or;
        }

        /// <summary>
        /// Adding, removing or replacing a descriptor can change how many rows pass, so the label
        /// is re-evaluated.
        /// </summary>
        private void FilterDescriptors_ItemChanged(object sender, ItemChangedEventArgs<IFilterDescriptor> e)
        {
            this.CheckConditions();
        }

        /// <summary>
        /// Property changes on the descriptor collection, such as a new logical operator, also
        /// re-evaluate the label.
        /// </summary>
        private void FilterDescriptors_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.CheckConditions();
        }

        /// <summary>
        /// A new lower bound can flip the result without any change to the filter.
        /// </summary>
        private void NumericUpDownMin_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            this.CheckConditions();
        }

        private void NumericUpDownMax_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            this.CheckConditions();
        }

        /// <summary>
        /// Compares the filtered row count against both spinners, with both bounds inclusive. For
        /// example, with min 3 and max 5 and a filter that leaves 4 rows, the pass colour is shown,
        /// while 6 rows shows the fail colour. Because the spinner values are nullable, a blank
        /// spinner makes its comparison false, so the fail colour is shown.
        /// </summary>
        private void CheckConditions()
        {
            // Guards against the handlers running before the grid or the label field has been
            // assigned.
            if (this.radGridViewExtraScenariosTestData != null && this.conditionsMetLabel != null)
             
                {
                    if (this.radGridViewExtraScenariosTestData.Items.Count >= this.NumericUpDownMin.Value && this.radGridViewExtraScenariosTestData.Items.Count <= this.NumericUpDownMax.Value)
                    {
                        var bc = new BrushConverter();
                        this.conditionsMetLabel.Background = (Brush)bc.ConvertFrom("#009900");
                    }
                    else
                    {
                        var bc = new BrushConverter();
                        this.conditionsMetLabel.Background = (Brush)bc.ConvertFrom("#b30000");
                    }
                }
         
        }

        /// <summary>
        /// Builds a new collection on every call, so a reset replaces the grid's source instead of
        /// changing rows that have already been filtered.
        /// </summary>
        private ObservableCollection<ExtraScenariosSourceItems> GetData()
        {
            ObservableCollection<ExtraScenariosSourceItems> source = new ObservableCollection<ExtraScenariosSourceItems>
            {
        new ExtraScenariosSourceItems { BSP = 2.50, BackPrice = 2.50, LastPriceTraded = 2.6, LayPrice = 2.6, Rank = 1, TotalMatched = 13088, PercentageMoney = 61.26 },
        new ExtraScenariosSourceItems { BSP = 7.4, BackPrice = 7.4, LastPriceTraded = 7.6, LayPrice = 7.6, Rank = 2, TotalMatched = 1753, PercentageMoney = 8.2 },
        new ExtraScenariosSourceItems { BSP = 7.6, BackPrice = 7.6, LastPriceTraded = 7.8, LayPrice = 7.8, Rank = 3, TotalMatched = 1060, PercentageMoney = 4.96 },
        new ExtraScenariosSourceItems { BSP = 9.4, BackPrice = 9.4, LastPriceTraded = 9.6, LayPrice = 9.6, Rank = 4, TotalMatched = 3204, PercentageMoney = 15.00 },
        new ExtraScenariosSourceItems { BSP = 9.8, BackPrice = 9.8, LastPriceTraded = 10.0, LayPrice = 12.5, Rank = 5, TotalMatched = 467, PercentageMoney = 2.19 },
        new ExtraScenariosSourceItems { BSP = 12.5, BackPrice = 12.5, LastPriceTraded = 12.5, LayPrice = 13.0, Rank = 6, TotalMatched = 372, PercentageMoney = 1.74 },
        new ExtraScenariosSourceItems { BSP = 14.5, BackPrice = 14.5, LastPriceTraded = 15.5, LayPrice = 15.5, Rank = 7, TotalMatched = 705, PercentageMoney = 3.30 },
        new ExtraScenariosSourceItems { BSP = 17.0, BackPrice = 17.0, LastPriceTraded = 16.5, LayPrice = 18.0, Rank = 8, TotalMatched = 600, PercentageMoney = 2.81 },
        new ExtraScenariosSourceItems { BSP = 22.0, BackPrice = 22.0, LastPriceTraded = 29.0, LayPrice = 40.0, Rank = 9, TotalMatched = 67, PercentageMoney = 0.31 },
        new ExtraScenariosSourceItems { BSP = 25.0, BackPrice = 25.0, LastPriceTraded = 34.0, LayPrice = 34.0, Rank = 10, TotalMatched = 50, PercentageMoney = 0.23 }
            };

            return source;
        }

        /// <summary>
        /// Restores the untouched sample rows and removes every descriptor from the data filter.
        /// </summary>
        private void radButtonResetData_Click(object sender, RoutedEventArgs e)
        {
            // Notifications on both descriptor collections are suspended so that clearing the
            // filter and swapping the source do not trigger filtering or events in the middle of
            // the change. They are resumed in the reverse order.
            this.radGridViewExtraScenariosTestData.FilterDescriptors.SuspendNotifications();
            this.radDataFilter.FilterDescriptors.SuspendNotifications();
            this.radDataFilter.FilterDescriptors.Clear();
            var data = GetData();
            radGridViewExtraScenariosTestData.ItemsSource = data;
            radDataFilter.Source = radGridViewExtraScenariosTestData.Items;
            this.radDataFilter.FilterDescriptors.ResumeNotifications();
            this.radGridViewExtraScenariosTestData.FilterDescriptors.ResumeNotifications();
        }

        /// <summary>
        /// Closes without setting DialogResult or updating any public property, so FilterXML and
        /// the range values stay as they were.
        /// </summary>
        private void radButtonCancelFilter_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void radButtonSaveFilter_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // The null check protects the cast from the nullable spinner value to double.
            if (NumericUpDownMin.Value != null)
            {
                this.NumericUpDownSettingMin = (double)(NumericUpDownMin.Value);
            }
            if (NumericUpDownMax.Value != null)
            {
                this.NumericUpDownSettingMax = (double)(NumericUpDownMax.Value);
            }

            // An empty filter is stored as an empty string instead of being serialized, and the
            // load step treats an empty string as nothing to restore.
            if (this.radDataFilter.FilterDescriptors.Count == 0)
            {
                this.FilterXML = "";
            }
            else
            {

                // The stream returned by Save is rewound so that ReadToEnd reads the whole XML
                // from the start.
                using (var stream = new PersistenceManager().Save(this.radDataFilter))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    var reader = new StreamReader(stream);
                    this.FilterXML = reader.ReadToEnd();
                }
            }
            this.Close();
        }

        /// <summary>
        /// Registration has to come before both the Load here and any later Save, so that the
        /// persistence manager uses FilterDescriptorCustomPropertyProvider for RadDataFilter's
        /// operator and descriptors.
        /// </summary>
        private void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {

            ServiceProvider.RegisterPersistenceProvider<ICustomPropertyProvider>(typeof(RadDataFilter), new FilterDescriptorCustomPropertyProvider());

            // A null or empty stored filter leaves the data filter as the constructor set it up.
            if (!string.IsNullOrEmpty(this.viewModel.SystemSettings.CurrentControlSettings.ExtraScenariosFilter))
            {
                this.FilterXML = this.viewModel.SystemSettings.CurrentControlSettings.ExtraScenariosFilter;

                // The stored XML is turned into UTF-8 bytes so the persistence manager can read it
                // as a stream.
                using (Stream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(FilterXML)))
                {
                    Telerik.Windows.Persistence.PersistenceManager persistenceManager = new Telerik.Windows.Persistence.PersistenceManager();
                    stream.Position = 0;
                    persistenceManager.Load(this.radDataFilter, stream);
                }
            }

        }

    }
    /// <summary>
    /// Persists a RadDataFilter through two custom properties, LogicalOperator and
    /// FilterDescriptors. ProvideValue reads them when saving, and RestoreValue writes them back
    /// when loading.
    /// </summary>
    public class FilterDescriptorCustomPropertyProvider : ICustomPropertyProvider
    {
        public CustomPropertyInfo[] GetCustomProperties()
        {
            return new[]
            {
                new CustomPropertyInfo("LogicalOperator", typeof (FilterCompositionLogicalOperator)),
                new CustomPropertyInfo("FilterDescriptors", typeof (CompositeFilterDescriptorCollection))
            };
        }

        /// <summary>
        /// Clears the existing descriptors before a restore, so that restored descriptors replace
        /// the current ones rather than being added to them.
        /// </summary>
        public void InitializeObject(object context)
        {
            (context as RadDataFilter).FilterDescriptors.Clear();
        }

        /// <summary>
        /// Returning null supplies no starting value, leaving RestoreValue to apply the saved value
        /// onto the live filter.
        /// </summary>
        public object InitializeValue(CustomPropertyInfo customPropertyInfo, object context)
        {
            return null;
        }

        /// <summary>
        /// Any property name other than the two declared ones yields null.
        /// </summary>
        public object ProvideValue(CustomPropertyInfo customPropertyInfo, object context)
        {
            var radDataFilter = context as RadDataFilter;
            if (customPropertyInfo.Name == "LogicalOperator")
            {
                // The operator is read from the filter's view model composite filter, not from its
                // FilterDescriptors collection.
                return radDataFilter.ViewModel.CompositeFilter.LogicalOperator;
            }
            else if (customPropertyInfo.Name == "FilterDescriptors")
            {
                return radDataFilter.FilterDescriptors;
            }

            return null;
        }

        /// <summary>
        /// Restores the operator by casting the saved value, and restores the descriptors by
        /// appending each saved descriptor to the filter's live collection, which InitializeObject
        /// has already emptied.
        /// </summary>
        public void RestoreValue(CustomPropertyInfo customPropertyInfo, object context, object value)
        {
            var radDataFilter = context as RadDataFilter;
            if (customPropertyInfo.Name == "LogicalOperator")
            {
                radDataFilter.ViewModel.CompositeFilter.LogicalOperator = (FilterCompositionLogicalOperator)value;
            }
            else if (customPropertyInfo.Name == "FilterDescriptors")
            {
                var filterDescriptors = value as CompositeFilterDescriptorCollection;
                if (radDataFilter != null)
                {
                    foreach (IFilterDescriptor item in filterDescriptors)
                    {
                        radDataFilter.FilterDescriptors.Add(item);
                    }
                } 
            }
        }
    }
    /// <summary>
    /// Follows the same two-property contract for a QueryableCollectionView. Here the logical
    /// operator is read and written directly on the view's FilterDescriptors collection.
    /// </summary>
    public class FilterDescriptorCustomPropertyProvider2 : ICustomPropertyProvider
    {
        public CustomPropertyInfo[] GetCustomProperties()
        {
            return new[]
            {
                new CustomPropertyInfo("LogicalOperator", typeof (FilterCompositionLogicalOperator)),
                new CustomPropertyInfo("FilterDescriptors", typeof (CompositeFilterDescriptorCollection))
            };
        }

        /// <summary>
        /// Clears the view's descriptors so that a restore replaces them instead of adding to them.
        /// </summary>
        public void InitializeObject(object context)
        {
            (context as QueryableCollectionView).FilterDescriptors.Clear();
        }

        public object InitializeValue(CustomPropertyInfo customPropertyInfo, object context)
        {
            return null;
        }

        public object ProvideValue(CustomPropertyInfo customPropertyInfo, object context)
        {
            var collectionView = context as QueryableCollectionView;
            if (customPropertyInfo.Name == "LogicalOperator")
            {
                return collectionView.FilterDescriptors.LogicalOperator;
            }
            else if (customPropertyInfo.Name == "FilterDescriptors")
            {
                return collectionView.FilterDescriptors;
            }

            return null;
        }

        /// <summary>
        /// Appends each restored descriptor to the view's live collection after applying the saved
        /// operator.
        /// </summary>
        public void RestoreValue(CustomPropertyInfo customPropertyInfo, object context, object value)
        {
            var collectionView = context as QueryableCollectionView;
            if (customPropertyInfo.Name == "LogicalOperator")
            {
                collectionView.FilterDescriptors.LogicalOperator = (FilterCompositionLogicalOperator)value;
            }
            else if (customPropertyInfo.Name == "FilterDescriptors")
            {
                var filterDescriptors = value as CompositeFilterDescriptorCollection;
                if (collectionView != null)
                {
                    foreach (IFilterDescriptor item in filterDescriptors)
                    {
                        collectionView.FilterDescriptors.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plain property bag for a grid column's unique name, display order, header and width.
    /// </summary>
    public class ColumnProxy
    {
        public string UniqueName { get; set; }
        public int DisplayOrder { get; set; }
        public string Header { get; set; }
        public GridViewLength Width { get; set; }
    }

    /// <summary>
    /// Pairs a column unique name with a required sort direction.
    /// </summary>
    public class SortDescriptorProxy
    {
        public string ColumnUniqueName { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>
    /// Like SortDescriptorProxy, but the sort direction is nullable, so a group descriptor can
    /// carry no direction.
    /// </summary>
    public class GroupDescriptorProxy
    {
        public string ColumnUniqueName { get; set; }
        public ListSortDirection? SortDirection { get; set; }
    }
}
