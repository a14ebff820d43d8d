// Stand-in for Telerik UI for WPF (a commercial UI library NuGet does not serve): the controls of
// Telerik.Windows.Controls and its sub-namespaces, with only the types and members that BetBotPro
// and its .xaml use. Each control derives from the nearest WPF control, and each property
// a .xaml binds is a dependency property. RadGridView is a DataGrid showing its columns,
// RadNumericUpDown a text box editing Value, RadPropertyGrid a list of Item's properties with an
// editor each. A grid column's filter (distinct values, field conditions) is in the grid's
// FilterDescriptors while active, and they filter the QueryableCollectionView it shows;
// RadDataFilter edits a list of conditions, which filter a Source that is a view. Dialogs (Alert, Confirm) are WPF
// message boxes, so callers get a modal answer; themes, desktop alerts, docking layouts, tree
// searches do nothing. It defines no ThemeName: that is the program's own enum.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.Data.DataFilter;
using Telerik.Windows.Controls.Data.PropertyGrid;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Data;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Data.PropertyGrid")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A WPF Window whose Header is its title, with a PreviewClosed event that can cancel closing.
    /// </summary>
    public class RadWindow : Window
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(RadWindow), new PropertyMetadata(null, OnHeaderChanged));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public event EventHandler<WindowPreviewClosedEventArgs> PreviewClosed;

        public void BringToFront()
        {
            Activate();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            WindowPreviewClosedEventArgs args = new WindowPreviewClosedEventArgs();
            PreviewClosed?.Invoke(this, args);
            if (args.Cancel == true)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadWindow)d).Title = e.NewValue?.ToString();
        }

        public static void Alert(object content)
        {
            Alert(new DialogParameters { Content = content });
        }

        public static void Alert(DialogParameters dialogParameters)
        {
            Show(dialogParameters, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void Confirm(object content, EventHandler<WindowClosedEventArgs> closed)
        {
            Confirm(new DialogParameters { Content = content, Closed = closed });
        }

        /// <summary>
        /// Modal: Closed has run, with DialogResult true for Yes and false for No, when this returns.
        /// </summary>
        public static void Confirm(DialogParameters dialogParameters)
        {
            MessageBoxResult result = Show(dialogParameters, MessageBoxButton.YesNo, MessageBoxImage.Question);
            dialogParameters.Closed?.Invoke(dialogParameters.Owner, new WindowClosedEventArgs { DialogResult = result == MessageBoxResult.Yes });
        }

        private static MessageBoxResult Show(DialogParameters p, MessageBoxButton buttons, MessageBoxImage image)
        {
            string text = p.Content?.ToString() ?? "";
            string caption = p.Header?.ToString() ?? "";
            Window owner = p.Owner as Window;
            return owner != null ? MessageBox.Show(owner, text, caption, buttons, image) : MessageBox.Show(text, caption, buttons, image);
        }
    }

    public class WindowPreviewClosedEventArgs : EventArgs
    {
        public bool? Cancel { get; set; }
    }

    public class WindowClosedEventArgs : EventArgs
    {
        public bool? DialogResult { get; set; }
    }

    public class DialogParameters
    {
        public object Header { get; set; }

        public object Content { get; set; }

        public ContentControl Owner { get; set; }

        public EventHandler<WindowClosedEventArgs> Closed { get; set; }
    }

    public class VisualStudio2013Palette
    {
        public enum ColorVariation
        {
            Light,
            Blue,
            Dark,
        }

        /// <summary>
        /// The stand-in has no themes: this does nothing.
        /// </summary>
        public static void LoadPreset(ColorVariation variation)
        {
        }
    }

    public enum AlertScreenPosition
    {
        BottomRight,
    }

    public class DesktopAlertParameters
    {
        public object Header { get; set; }

        public object Content { get; set; }

        public object Icon { get; set; }

        public double IconColumnWidth { get; set; }

        public Thickness IconMargin { get; set; }

        public int ShowDuration { get; set; }
    }

    /// <summary>
    /// The stand-in shows no desktop alerts.
    /// </summary>
    public class RadDesktopAlertManager
    {
        public RadDesktopAlertManager()
        {
        }

        public RadDesktopAlertManager(AlertScreenPosition screenPosition, double alertsDistance)
        {
        }

        public void ShowAlert(DesktopAlertParameters alertParameters, bool useAnimations)
        {
        }

        public void CloseAllAlerts(bool useAnimations)
        {
        }
    }

    public class RadButton : Button
    {
    }

    public class RadDropDownButton : RadButton
    {
        public bool IsOpen { get; set; }
    }

    public class RadComboBox : ComboBox
    {
    }

    public class RadExpander : Expander
    {
    }

    public class RadTabControl : TabControl
    {
    }

    public class RadTabItem : TabItem
    {
    }

    public class RadWizard : Control
    {
    }

    public class Label : System.Windows.Controls.Label
    {
    }

    public class RadWatermarkTextBox : TextBox
    {
        public object WatermarkContent { get; set; }
    }

    /// <summary>
    /// A text box that shows Value with NumberDecimalDigits decimals. An edited text is read when
    /// the box loses focus: a number, rounded to NumberDecimalDigits and at least Minimum, becomes
    /// Value, an empty text clears it, and a text that does not parse leaves Value as it was.
    /// </summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(RadNumericUpDown), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum { get; set; } = double.MinValue;

        public int NumberDecimalDigits { get; set; } = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;

        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged;

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (Text == ValueText())
            {
                return;
            }
            double number;
            if (Text.Trim() == "")
            {
                Value = null;
            }
            else if (double.TryParse(Text, out number))
            {
                Value = Math.Max(Minimum, Math.Round(number, NumberDecimalDigits));
            }
            Text = ValueText();
        }

        private string ValueText()
        {
            return Value?.ToString("F" + NumberDecimalDigits) ?? "";
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadNumericUpDown upDown = (RadNumericUpDown)d;
            upDown.Text = upDown.ValueText();
            upDown.ValueChanged?.Invoke(upDown, new RadRangeBaseValueChangedEventArgs((double?)e.NewValue));
        }
    }

    public class RadRangeBaseValueChangedEventArgs : EventArgs
    {
        public RadRangeBaseValueChangedEventArgs(double? newValue)
        {
            NewValue = newValue;
        }

        public double? NewValue { get; }
    }

    public enum InputMode
    {
        DateTimePicker,
    }

    public class RadDateTimePicker : DatePicker
    {
        public InputMode InputMode { get; set; }
    }

    public class RadTreeView : TreeView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        /// <summary>
        /// The stand-in does not search the tree: no item is found.
        /// </summary>
        public RadTreeViewItem GetItemByPath(string path, string separator)
        {
            return null;
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }
    }

    public class RadPane : TabItem
    {
        private bool isActive;

        /// <summary>
        /// Making a pane active selects its tab and raises ActivePaneChanged on the docking that
        /// holds it.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                if (value)
                {
                    IsSelected = true;
                    DependencyObject parent = LogicalTreeHelper.GetParent(this);
                    while (parent != null && !(parent is RadDocking))
                    {
                        parent = LogicalTreeHelper.GetParent(parent);
                    }
                    (parent as RadDocking)?.RaiseActivePaneChanged(this);
                }
            }
        }

        public bool IsHidden
        {
            get { return Visibility == Visibility.Collapsed; }
            set { Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }

        public bool IsPinned { get; set; }
    }

    /// <summary>
    /// Holds pane groups; the stand-in lays them out one below the other.
    /// </summary>
    public class RadSplitContainer : ItemsControl
    {
    }

    /// <summary>
    /// Holds panes as the tabs of a tab control.
    /// </summary>
    public class RadPaneGroup : TabControl
    {
    }

    public class RadDocking : ItemsControl
    {
        /// <summary>
        /// Every pane in the docking's logical tree.
        /// </summary>
        public IEnumerable<RadPane> Panes
        {
            get { return Descendants(this).OfType<RadPane>(); }
        }

        public event EventHandler<ActivePangeChangedEventArgs> ActivePaneChanged;

        /// <summary>
        /// The stand-in keeps the layout the XAML gives: loading one does nothing.
        /// </summary>
        public void LoadLayout(Stream source)
        {
        }

        /// <summary>
        /// The stand-in writes no layout.
        /// </summary>
        public void SaveLayout(Stream destination)
        {
        }

        internal void RaiseActivePaneChanged(RadPane pane)
        {
            ActivePaneChanged?.Invoke(this, new ActivePangeChangedEventArgs(pane));
        }

        private static IEnumerable<DependencyObject> Descendants(DependencyObject parent)
        {
            foreach (DependencyObject child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                yield return child;
                foreach (DependencyObject descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }

    public class RadGridView : GridView.GridViewDataControl
    {
    }

    /// <summary>
    /// A grid column: the DataGrid column it shows as takes its header, width and read-only state.
    /// </summary>
    public class GridViewColumn : FrameworkContentElement
    {
        private GridView.ColumnFilterDescriptor columnFilterDescriptor;

        internal DataGridTextColumn DataGridColumn { get; } = new DataGridTextColumn();

        /// <summary>
        /// The grid whose Columns hold this column.
        /// </summary>
        internal GridView.GridViewDataControl DataControl { get; set; }

        public string UniqueName { get; set; }

        public object Header
        {
            get { return DataGridColumn.Header; }
            set { DataGridColumn.Header = value; }
        }

        public GridViewLength Width
        {
            get { return DataGridColumn.Width; }
            set { DataGridColumn.Width = value.Value; }
        }

        public double ActualWidth
        {
            get { return DataGridColumn.ActualWidth; }
        }

        public bool IsReadOnly
        {
            get { return DataGridColumn.IsReadOnly; }
            set { DataGridColumn.IsReadOnly = value; }
        }

        public GridView.IColumnFilterDescriptor ColumnFilterDescriptor
        {
            get { return columnFilterDescriptor ?? (columnFilterDescriptor = new GridView.ColumnFilterDescriptor(this)); }
        }

        /// <summary>
        /// Drops the column's filter, and takes it out of its grid's FilterDescriptors.
        /// </summary>
        public void ClearFilters()
        {
            DataControl?.FilterDescriptors.Remove(columnFilterDescriptor);
            columnFilterDescriptor = null;
        }
    }

    public class GridViewBoundColumnBase : GridViewColumn
    {
        /// <summary>
        /// The item's property named by UniqueName (its value under that key for a dictionary
        /// item), or null when it has none.
        /// </summary>
        public object GetValueForItem(object item)
        {
            object value = null;
            if (item is IDictionary<string, object> values)
            {
                values.TryGetValue(UniqueName ?? "", out value);
                return value;
            }
            return item?.GetType().GetProperty(UniqueName ?? "")?.GetValue(item, null);
        }
    }

    /// <summary>
    /// A column width: Auto, SizeToHeader or pixels, held as the DataGrid column width.
    /// </summary>
    public struct GridViewLength
    {
        private GridViewLength(DataGridLength value)
        {
            Value = value;
        }

        public static GridViewLength Auto
        {
            get { return new GridViewLength(DataGridLength.Auto); }
        }

        public static GridViewLength SizeToHeader
        {
            get { return new GridViewLength(DataGridLength.SizeToHeader); }
        }

        public DataGridLength Value { get; }

        public static implicit operator GridViewLength(double pixels)
        {
            return new GridViewLength(new DataGridLength(pixels));
        }

        public static implicit operator GridViewLength(DataGridLength value)
        {
            return new GridViewLength(value);
        }
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
        /// <summary>
        /// The binding that shows the column's value in each row.
        /// </summary>
        public BindingBase DataMemberBinding
        {
            get { return DataGridColumn.Binding; }
            set { DataGridColumn.Binding = value; }
        }
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        /// <summary>
        /// The column with that UniqueName, or null.
        /// </summary>
        public GridViewColumn this[string uniqueName]
        {
            get { return this.FirstOrDefault(c => c.UniqueName == uniqueName); }
        }
    }

    /// <summary>
    /// Edits its FilterDescriptors: And or Or (their LogicalOperator), a button that adds a
    /// condition and, for each condition, a member (a property of Source's items), an operator, a
    /// value and a button that removes it. The value is the text typed made the member's type
    /// (invariant culture), or none while the text is not one. A Source that is a view (a grid's
    /// Items) shows the items that pass the conditions.
    /// </summary>
    public class RadDataFilter : ContentControl
    {
        public RadDataFilter()
        {
            ViewModel = new DataFilterViewModel(FilterDescriptors);
            FilterDescriptors.CollectionChanged += (sender, e) =>
            {
                ShowConditions();
                FilterSource();
            };
            FilterDescriptors.PropertyChanged += (sender, e) => FilterSource();
            ShowConditions();
        }

        public System.Collections.IEnumerable Source { get; set; }

        public CompositeFilterDescriptorCollection FilterDescriptors { get; } = new CompositeFilterDescriptorCollection();

        public DataFilterViewModel ViewModel { get; }

        private void ShowConditions()
        {
            ComboBox logicalOperator = new ComboBox { ItemsSource = Enum.GetValues(typeof(FilterCompositionLogicalOperator)) };
            logicalOperator.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(FilterDescriptors.LogicalOperator)) { Source = FilterDescriptors, Mode = BindingMode.TwoWay });
            Button add = new Button { Content = "Add condition" };
            add.Click += (sender, e) => FilterDescriptors.Add(new FilterDescriptor { Member = Members().FirstOrDefault()?.Name });
            StackPanel rows = new StackPanel();
            rows.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { logicalOperator, add } });
            foreach (FilterDescriptor condition in FilterDescriptors)
            {
                rows.Children.Add(ConditionRow(condition));
            }
            Content = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private StackPanel ConditionRow(FilterDescriptor condition)
        {
            ComboBox member = new ComboBox { ItemsSource = Members().Select(p => p.Name).ToList(), SelectedItem = condition.Member, Width = 150 };
            ComboBox filterOperator = new ComboBox { ItemsSource = Enum.GetValues(typeof(FilterOperator)), SelectedItem = condition.Operator, Width = 170 };
            TextBox value = new TextBox { Text = Convert.ToString(condition.Value, CultureInfo.InvariantCulture), Width = 100 };
            Button remove = new Button { Content = "Remove" };
            member.SelectionChanged += (sender, e) =>
            {
                condition.Member = (string)member.SelectedItem;
                SetConditionValue(condition, value.Text);
                ConditionChanged();
            };
            filterOperator.SelectionChanged += (sender, e) =>
            {
                condition.Operator = (FilterOperator)filterOperator.SelectedItem;
                ConditionChanged();
            };
            value.TextChanged += (sender, e) =>
            {
                SetConditionValue(condition, value.Text);
                ConditionChanged();
            };
            remove.Click += (sender, e) => FilterDescriptors.Remove(condition);
            return new StackPanel { Orientation = Orientation.Horizontal, Children = { member, filterOperator, value, remove } };
        }

        private void SetConditionValue(FilterDescriptor condition, string text)
        {
            System.Reflection.PropertyInfo property = Members().FirstOrDefault(p => p.Name == condition.Member);
            try
            {
                condition.Value = System.ComponentModel.TypeDescriptor.GetConverter(property?.PropertyType ?? typeof(string)).ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                condition.Value = null;
            }
        }

        private void ConditionChanged()
        {
            FilterSource();
            FilterDescriptors.OnItemChanged();
        }

        /// <summary>
        /// A Source that is a view keeps the items that pass the conditions.
        /// </summary>
        private void FilterSource()
        {
            if (Source is System.ComponentModel.ICollectionView view)
            {
                view.Filter = FilterDescriptors.Passes;
            }
        }

        /// <summary>
        /// The public properties of Source's first item.
        /// </summary>
        private System.Reflection.PropertyInfo[] Members()
        {
            return Source?.Cast<object>().FirstOrDefault()?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0];
        }
    }

    /// <summary>
    /// Lists the browsable public properties of Item, each with its name (or DisplayName) and an
    /// editor bound to it: a check box for bool, a combo box for an enum, a text box otherwise; a
    /// read-only property is shown and not edited. With AutoGeneratePropertyDefinitions false it
    /// lists the PropertyDefinitions instead, each with its EditorTemplate on Item, else a text
    /// box with its Binding.
    /// </summary>
    public class RadPropertyGrid : ContentControl
    {
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register(
            "Item", typeof(object), typeof(RadPropertyGrid), new PropertyMetadata(null, OnItemChanged));

        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        public bool AutoGeneratePropertyDefinitions { get; set; } = true;

        public ObservableCollection<PropertyDefinition> PropertyDefinitions { get; } = new ObservableCollection<PropertyDefinition>();

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ShowItem();
        }

        private static void OnItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadPropertyGrid)d).ShowItem();
        }

        private void ShowItem()
        {
            StackPanel rows = new StackPanel { DataContext = Item };
            if (Item != null && AutoGeneratePropertyDefinitions)
            {
                foreach (System.ComponentModel.PropertyDescriptor property in System.ComponentModel.TypeDescriptor.GetProperties(Item))
                {
                    if (property.IsBrowsable)
                    {
                        rows.Children.Add(Row(property.DisplayName, Editor(property)));
                    }
                }
            }
            else if (Item != null)
            {
                foreach (PropertyDefinition definition in PropertyDefinitions)
                {
                    FrameworkElement editor;
                    if (definition.EditorTemplate != null)
                    {
                        editor = new ContentPresenter { Content = Item, ContentTemplate = definition.EditorTemplate };
                    }
                    else
                    {
                        editor = new TextBox();
                        editor.SetBinding(TextBox.TextProperty, definition.Binding);
                    }
                    rows.Children.Add(Row(definition.DisplayName, editor));
                }
            }
            Content = new PropertyGridPresenter { Content = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto } };
        }

        private static DockPanel Row(string name, FrameworkElement editor)
        {
            DockPanel row = new DockPanel();
            row.Children.Add(new TextBlock { Text = name, Width = 180 });
            row.Children.Add(editor);
            return row;
        }

        private static FrameworkElement Editor(System.ComponentModel.PropertyDescriptor property)
        {
            Binding binding = new Binding(property.Name) { Mode = property.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay };
            if (property.PropertyType == typeof(bool))
            {
                CheckBox checkBox = new CheckBox { IsEnabled = !property.IsReadOnly };
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, binding);
                return checkBox;
            }
            if (property.PropertyType.IsEnum)
            {
                ComboBox comboBox = new ComboBox { ItemsSource = Enum.GetValues(property.PropertyType), IsEnabled = !property.IsReadOnly };
                comboBox.SetBinding(Selector.SelectedItemProperty, binding);
                return comboBox;
            }
            TextBox textBox = new TextBox { IsReadOnly = property.IsReadOnly };
            textBox.SetBinding(TextBox.TextProperty, binding);
            return textBox;
        }
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;

        public DelegateCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    public static class ChildrenOfTypeExtensions
    {
        /// <summary>
        /// Every descendant of element in the visual tree that is a T.
        /// </summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }
                foreach (T descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}

namespace Telerik.Windows.Controls.Navigation
{
    public static class RadWindowInteropHelper
    {
        public static void SetShowInTaskbar(RadWindow window, bool showInTaskbar)
        {
            window.ShowInTaskbar = showInTaskbar;
        }
    }
}

namespace Telerik.Windows.Controls.Docking
{
    public class ActivePangeChangedEventArgs : EventArgs
    {
        public ActivePangeChangedEventArgs(RadPane newPane)
        {
            NewPane = newPane;
        }

        public RadPane NewPane { get; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// A WPF DataGrid that shows its Columns. With AutoGenerateColumns it makes a column for each
    /// property of the first item (each key of a dictionary item) whenever its items are reset or
    /// it has none, and raises DataLoaded after each change of its items. It adds no new-item row.
    /// </summary>
    public class GridViewDataControl : DataGrid
    {
        public GridViewDataControl()
        {
            CanUserAddRows = false;
            Columns.CollectionChanged += (sender, e) => ShowColumns();
            FilterDescriptors.CollectionChanged += (sender, e) => FilterItemsSource();
        }

        public bool ShowGroupPanel { get; set; }

        public new GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();

        public CompositeFilterDescriptorCollection FilterDescriptors { get; } = new CompositeFilterDescriptorCollection();

        /// <summary>
        /// The cell the DataGrid holds as current: its column and its row's item.
        /// </summary>
        public new GridViewCell CurrentCell
        {
            get
            {
                return new GridViewCell
                {
                    Column = Columns.FirstOrDefault(c => c.DataGridColumn == base.CurrentCell.Column),
                    ParentRow = new GridViewRow { Item = base.CurrentCell.Item },
                };
            }
        }

        public event EventHandler DataLoaded;

        public new event EventHandler<GridViewBeginningEditRoutedEventArgs> BeginningEdit;

        public event EventHandler<EditorCreatedEventArgs> FieldFilterEditorCreated;

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Cancel = true;
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            FilterItemsSource();
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (AutoGenerateColumns && (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset || Columns.Count == 0))
            {
                GenerateColumns();
            }
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            GridViewBeginningEditRoutedEventArgs args = new GridViewBeginningEditRoutedEventArgs();
            BeginningEdit?.Invoke(this, args);
            e.Cancel = args.Cancel == true;
            base.OnBeginningEdit(e);
        }

        private void GenerateColumns()
        {
            object item = Items.Count > 0 ? Items[0] : null;
            List<GridViewDataColumn> generated = new List<GridViewDataColumn>();
            if (item is IDictionary<string, object> values)
            {
                generated.AddRange(values.Keys.Select(key => new GridViewDataColumn { UniqueName = key, Header = key, DataMemberBinding = new Binding(key) }));
            }
            else if (item != null)
            {
                generated.AddRange(System.ComponentModel.TypeDescriptor.GetProperties(item).Cast<System.ComponentModel.PropertyDescriptor>().Where(p => p.IsBrowsable).Select(p =>
                    new GridViewDataColumn { UniqueName = p.Name, Header = p.DisplayName, DataMemberBinding = new Binding(p.Name), IsReadOnly = p.IsReadOnly }));
            }
            // Columns that match the items already are kept, with their widths.
            if (!generated.Select(c => c.UniqueName).SequenceEqual(Columns.Select(c => c.UniqueName)))
            {
                Columns.Clear();
                foreach (GridViewDataColumn column in generated)
                {
                    Columns.Add(column);
                }
            }
        }

        /// <summary>
        /// Gives a QueryableCollectionView source the grid's FilterDescriptors (among them each
        /// column's active filter; all And'ed), so it and the rows shown from it keep the items
        /// that pass. Done when the source is set and when FilterDescriptors change or resume
        /// their notifications.
        /// </summary>
        private void FilterItemsSource()
        {
            QueryableCollectionView view = ItemsSource as QueryableCollectionView;
            if (view != null)
            {
                view.FilterDescriptors.SuspendNotifications();
                view.FilterDescriptors.Clear();
                foreach (IFilterDescriptor filter in FilterDescriptors)
                {
                    view.FilterDescriptors.Add(filter);
                }
                view.FilterDescriptors.ResumeNotifications();
            }
        }

        private void ShowColumns()
        {
            base.Columns.Clear();
            foreach (GridViewColumn column in Columns)
            {
                column.DataControl = this;
                base.Columns.Add(column.DataGridColumn);
            }
        }
    }

    public class GridViewCell : ContentControl
    {
        public GridViewColumn Column { get; set; }

        public GridViewRow ParentRow { get; set; }
    }

    public class GridViewRow : Control
    {
        public object Item { get; set; }
    }

    public class GridViewBeginningEditRoutedEventArgs : RoutedEventArgs
    {
        public bool? Cancel { get; set; }
    }

    public class EditorCreatedEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }

        public FrameworkElement Editor { get; set; }
    }

    public interface IColumnFilterDescriptor : IFilterDescriptor
    {
        GridViewColumn Column { get; }

        DistinctValuesFilterDescriptor DistinctFilter { get; }

        FieldFilterDescriptor FieldFilter { get; }
    }

    /// <summary>
    /// Holds a column's filter settings. An item passes when its value in the column is one of the
    /// distinct values (if any are chosen) and passes FieldFilter. Once a distinct value is added
    /// or a field condition gets a value, the descriptor is in its column's grid's FilterDescriptors.
    /// </summary>
    public class ColumnFilterDescriptor : IColumnFilterDescriptor, IItemFilter
    {
        public ColumnFilterDescriptor(GridViewColumn column)
        {
            Column = column;
            DistinctFilter.Changed += ShowInGrid;
            FieldFilter.Filter1.Changed += ShowInGrid;
            FieldFilter.Filter2.Changed += ShowInGrid;
        }

        public GridViewColumn Column { get; }

        public DistinctValuesFilterDescriptor DistinctFilter { get; } = new DistinctValuesFilterDescriptor();

        public FieldFilterDescriptor FieldFilter { get; } = new FieldFilterDescriptor();

        bool IItemFilter.Passes(object item)
        {
            object value = ((GridViewBoundColumnBase)Column).GetValueForItem(item);
            return (!DistinctFilter.DistinctValues.Any() || DistinctFilter.Passes(value)) && FieldFilter.Passes(value);
        }

        /// <summary>
        /// Puts the descriptor in its column's grid's FilterDescriptors while it is active, and
        /// takes it out when it is not.
        /// </summary>
        private void ShowInGrid()
        {
            CompositeFilterDescriptorCollection gridFilters = Column.DataControl?.FilterDescriptors;
            bool active = DistinctFilter.DistinctValues.Any() || FieldFilter.Filter1.IsActive || FieldFilter.Filter2.IsActive;
            if (gridFilters != null && active != gridFilters.Contains(this))
            {
                if (active)
                {
                    gridFilters.Add(this);
                }
                else
                {
                    gridFilters.Remove(this);
                }
            }
        }
    }
}

namespace Telerik.Windows.Controls.Data.DataFilter
{
    public class DataFilterViewModel
    {
        public DataFilterViewModel(CompositeFilterDescriptorCollection filterDescriptors)
        {
            CompositeFilter = new CompositeFilterViewModel(filterDescriptors);
        }

        public CompositeFilterViewModel CompositeFilter { get; }
    }

    /// <summary>
    /// The top condition group of a data filter: its LogicalOperator is that of the filter's
    /// FilterDescriptors.
    /// </summary>
    public class CompositeFilterViewModel
    {
        private readonly CompositeFilterDescriptorCollection filterDescriptors;

        public CompositeFilterViewModel(CompositeFilterDescriptorCollection filterDescriptors)
        {
            this.filterDescriptors = filterDescriptors;
        }

        public FilterCompositionLogicalOperator LogicalOperator
        {
            get { return filterDescriptors.LogicalOperator; }
            set { filterDescriptors.LogicalOperator = value; }
        }
    }
}

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class PropertyDefinition : DependencyObject
    {
        public System.Windows.Data.BindingBase Binding { get; set; }

        public string DisplayName { get; set; }

        public DataTemplate EditorTemplate { get; set; }
    }

    /// <summary>
    /// Holds a property grid's rows.
    /// </summary>
    public class PropertyGridPresenter : ContentControl
    {
    }

    public class CollectionEditorPicker : Control
    {
    }

    /// <summary>
    /// Names the control a property grid edits the property with, and the control's property
    /// that holds the value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EditorAttribute : Attribute
    {
        public EditorAttribute(Type editorType, string targetProperty)
        {
            EditorType = editorType;
            TargetProperty = targetProperty;
        }

        public Type EditorType { get; }

        public string TargetProperty { get; }
    }
}
