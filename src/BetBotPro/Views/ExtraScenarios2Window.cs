/*
 * Runs a dialog for editing, testing, saving and choosing a runner formula. The formula list
 * merges a fixed set of examples with user formulas that are stored as one JSON string in
 * GlobalSettings. RefreshView reloads that list and resets the sample grid after construction,
 * each save and each delete. The test button runs the text box formula through
 * BBPCalcEngineWrapper over five sample runners. The two closing buttons set DialogResult to true
 * and leave the chosen formula and name, or two empty strings, in Filter and FilterName for the
 * caller to read.
 */
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

#pragma warning disable SA1512 // Single-line comments should not be followed by blank line

namespace BetBotPro.Views
{
    /// <summary>
    /// Interaction logic for ExtraScenarios2Window.xaml.
    /// </summary>
    public partial class ExtraScenarios2Window : RadWindow
    {
        private readonly MainViewModel _viewModel;
        /// <summary>
        /// Sample runners shown in the grid. A test run replaces this collection with the engine's
        /// output, so the next run starts from those rows.
        /// </summary>
        private ObservableCollection<Runners>? _dummyData;
        /// <summary>
        /// Formula text handed back to the caller when the window closes through either exit
        /// button. It is empty when the formula is disabled.
        /// </summary>
        public string? Filter { get; set; }
        public string? FilterName { get; set; }

        //add readonly dictionary of Examples Formulae
        private readonly Dictionary<string, ExtraScenarios2FormulaItem> _readonlyFormulaeDict = new ()
        {
            { "Index of current runner",   new ExtraScenarios2FormulaItem(false, "Index of current runner", "this") },
            { "Index of runner with Rank = 1",   new ExtraScenarios2FormulaItem(false, "Index of runner with Rank = 1", "MatchIndex(\"Rank\", 1)") },
            { "BackPrice of Fav (Rank = 1)",   new ExtraScenarios2FormulaItem(false, "BackPrice of Fav (Rank = 1)", "Runners(MatchIndex(\"Rank\", 1)).BackPrice") },
            { "BackPrice of 2nd Fav (Rank = 2)",   new ExtraScenarios2FormulaItem(false, "BackPrice of 2nd Fav (Rank = 2)", "Runners(MatchIndex(\"Rank\", 2)).BackPrice") },
            { "Current runner is Fav",   new ExtraScenarios2FormulaItem(false, "Current runner is Fav", "Runners(this).Rank = 1") },
            { "Current runner is Fav AND 2nd Fav price > 3", new ExtraScenarios2FormulaItem(false, "Current runner is Fav AND 2nd Fav price > 3", "And(Runners(this).Rank = 1, Runners(MatchIndex(\"Rank\", 2)).BackPrice > 3)") },
            { "Current runner is lowest BackPrice with PercentageMoney > 28",   new ExtraScenarios2FormulaItem(false, "Current runner is lowest BackPrice with PercentageMoney > 28", "FilterIndex(\"PercentageMoney\", \">\", 28, \"BackPrice\", \"asc\", 0) = this") },
            { "2nd Fav higher than 1st Fav by 1.5",   new ExtraScenarios2FormulaItem(false, "2nd Fav higher than 1st Fav by 1.5", "Runners(MatchIndex(\"Rank\", 2)).BackPrice - Runners(MatchIndex(\"Rank\", 1)).BackPrice >= 1.5") },
            { "2nd Fav percentage money > 25%",   new ExtraScenarios2FormulaItem(false, "2nd Fav percentage money > 25%", "Runners(MatchIndex(\"Rank\", 2)).PercentageMoney > 25") },
            { "2nd Fav back price > 1.50 and < 3.20",   new ExtraScenarios2FormulaItem(false, "2nd Fav back price > 1.50 and < 3.20", "And(Runners(MatchIndex(\"Rank\", 2)).BackPrice > 1.5, Runners(MatchIndex(\"Rank\", 2)).BackPrice < 3.2)") },
            { "Exclude runners with cloth number 2",   new ExtraScenarios2FormulaItem(false, "Exclude runners with cloth number 2", "Runners(this).ClothNumber <> 2") },
            { "Include runners with cloth number 2",   new ExtraScenarios2FormulaItem(false, "Include runners with cloth number 2", "Runners(this).ClothNumber = 2") },
            { "Include correct score 1-1",   new ExtraScenarios2FormulaItem(false, "Include correct score 1-1", "Runners(this).RunnerName = \"1-1\"") },
            { "Exclude correct score 1-1",   new ExtraScenarios2FormulaItem(false, "Exclude correct score 1-1", "Runners(this).RunnerName <> \"1-1\"") },
            { "Include correct score 1-1 (using SortPriority)",   new ExtraScenarios2FormulaItem(false, "Include correct score 1-1 (using SortPriority)", "Runners(this).SortPriority = 6") },
            { "Exclude correct score 1-1 (using SortPriority)",   new ExtraScenarios2FormulaItem(false, "Exclude correct score 1-1 (using SortPriority)", "Runners(this).SortPriority <> 6") },
        };

        /// <summary>
        /// User formulas keyed by name, loaded from and written back to GlobalSettings as JSON.
        /// </summary>
        private Dictionary<string, ExtraScenarios2FormulaItem> _savedFormulaeDict = new ();

        /// <summary>
        /// Rebuilt on every refresh as the combo box source. The examples come first, followed by
        /// the saved entries.
        /// </summary>
        private Dictionary<string, ExtraScenarios2FormulaItem> _combinedFormulaeDict = new ();

        /// <summary>
        /// Set while a save runs again after the user has agreed to overwrite an existing name.
        /// </summary>
        private bool _overwriteConfirmed;

        public ExtraScenarios2Window(MainViewModel viewModel, string savedFilter, string savedName)
        {
            // InitializeComponent must run before RefreshView, because RefreshView binds the combo
            // box, grid and text boxes it creates.
            this._viewModel = viewModel;
            this.InitializeComponent();

            RefreshView(savedFilter, savedName);

            BringToFront();
        }

        //load searched filter and name into controls
        public void RefreshView(string savedFilter = "", string savedName = "")
        {
            // If the stored string is empty, _savedFormulaeDict keeps whatever it already holds,
            // which is empty on the first load.
            string extraScenarios2 = new GlobalSettings().LoadExtraScenarios2Formula();

            if (!string.IsNullOrEmpty(extraScenarios2))
            {
                _savedFormulaeDict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, ExtraScenarios2FormulaItem>>(extraScenarios2);
            }

            //merge readonly and saved dictionary
            _combinedFormulaeDict = _readonlyFormulaeDict.Concat(_savedFormulaeDict).ToDictionary(x => x.Key, x => x.Value);

            RadComboBoxFormulaExamples.ItemsSource = _combinedFormulaeDict;
            RadComboBoxFormulaExamples.DisplayMemberPath = "Key";
            // With this path, SelectedValue is the ExtraScenarios2FormulaItem itself, which the
            // drop-down handler casts.
            RadComboBoxFormulaExamples.SelectedValuePath = "Value";

            // A refresh also regenerates the sample data, so earlier test results are discarded.
            this._dummyData = this.GetData();

            this.radGridViewExtraScenarios2TestData.ItemsSource = this._dummyData;

            if (!string.IsNullOrEmpty(savedFilter))
            {
                // The entry must match both formula and name. When nothing matches, FirstOrDefault
                // returns a default pair whose Key is null.
                KeyValuePair<string, ExtraScenarios2FormulaItem> kv = _combinedFormulaeDict.Where(x => x.Value.Formula!.Equals(savedFilter) && x.Value.Name!.Equals(savedName)).FirstOrDefault();

                if (kv.Key != null)
                {
                    // Finds the same key/value pair among the combo box items to select it. Both
                    // sides hold the same item instance.
                    int index = RadComboBoxFormulaExamples.Items.IndexOf(kv);
                    RadComboBoxFormulaExamples.SelectedIndex = index;
                    ExtraScenarios2Formula.Text = kv.Value.Formula;
                    ExtraScenarios2Name.Text = kv.Value.Name;
                }
                else
                {
                    // No entry matches, so only the formula text is restored, and the name box and
                    // selection are left as they are.
                    ExtraScenarios2Formula.Text = savedFilter;
                }
            }
        }

        /// <summary>
        /// Builds five runners with Rank, SortPriority and ClothNumber running from 1 to 5 and
        /// Index from 0 to 4. The last runner has every price, size and money field null.
        /// </summary>
        private ObservableCollection<Runners> GetData()
        {
            return new ObservableCollection<Runners>
            {
                new () { Index = 0, MarketName = "1m 2f Hcap", MarketType = "WIN", EventName = "Newm 30th Oct", Venue = "Newmarket", StartTime = "15:30", RunnerName = "Waters Edge", SortPriority = 1, Rank = 1, ClothNumber = 1, StallDraw = 1, BackPrice = 2.98, BackSize = 11.73, LayPrice = 3.00, LaySize = 2.20, LastPriceTraded = 2.98, BSP = 2.70, Money = 85000, TotalMatched = 178112, PercentageMoney = 47.72, SelectionId = 7079266 },
                new () { Index = 1, MarketName = "1m 2f Hcap", MarketType = "WIN", EventName = "Newm 30th Oct", Venue = "Newmarket", StartTime = "15:30", RunnerName = "Kryptos", SortPriority = 2, Rank = 2, ClothNumber = 2, StallDraw = 2, BackPrice = 3.15, BackSize = 46.59, LayPrice = 3.20, LaySize = 3.39, LastPriceTraded = 3.20, BSP = 3.30, Money = 70000, TotalMatched = 178112, PercentageMoney = 39.30, SelectionId = 11578149 },
                new () { Index = 2, MarketName = "1m 2f Hcap", MarketType = "WIN", EventName = "Newm 30th Oct", Venue = "Newmarket", StartTime = "15:30", RunnerName = "Awake My Soul", SortPriority = 3, Rank = 3, ClothNumber = 3, StallDraw = 3, BackPrice = 5.60, BackSize = 18.40, LayPrice = 5.70, LaySize = 1.25, LastPriceTraded = 5.60, BSP = 5.00, Money = 18222, TotalMatched = 178112, PercentageMoney = 10.23, SelectionId = 6458910 },
                new () { Index = 3, MarketName = "1m 2f Hcap", MarketType = "WIN", EventName = "Newm 30th Oct", Venue = "Newmarket", StartTime = "15:30", RunnerName = "Dolphin Vista", SortPriority = 4, Rank = 4, ClothNumber = 4, StallDraw = 4, BackPrice = 5.40, BackSize = 11.03, LayPrice = 5.60, LaySize = 11.07, LastPriceTraded = 5.40, BSP = 5.60, Money = 4890, TotalMatched = 178112, PercentageMoney = 2.75, SelectionId = 10082797 },
                new () { Index = 4, MarketName = "1m 2f Hcap", MarketType = "WIN", EventName = "Newm 30th Oct", Venue = "Newmarket", StartTime = "15:30", RunnerName = "Croeso Cymraeg", SortPriority = 5, Rank = 5, ClothNumber = 5, StallDraw = 5, BackPrice = null, BackSize = null, LayPrice = null, LaySize = null, LastPriceTraded = null, BSP = null, Money = null, TotalMatched = null, PercentageMoney = null, SelectionId = 19810280 },
            };
        }

        private void RadGridViewExtraScenarios2TestData_DataLoaded(object sender, EventArgs e)
        {
            // Columns may not be generated yet when the event fires. The name lookups below depend
            // on them existing.
            if (this.radGridViewExtraScenarios2TestData.Columns.Count > 0)
            {
                this.radGridViewExtraScenarios2TestData.Columns["Index"].IsReadOnly = true;
                this.radGridViewExtraScenarios2TestData.Columns["FormulaResult"].IsReadOnly = true;
                this.radGridViewExtraScenarios2TestData.Columns["Selection"].IsReadOnly = true;
                this.radGridViewExtraScenarios2TestData.Columns["SelectionId"].IsReadOnly = true;
            }
        }

        //load Formula combination into the ExtraScenarios2Formula and ExtraScenarios2Name 
        private void RadComboBoxFormulaExamples_DropDownClosed(object sender, EventArgs e)
        {
            // If the drop-down closes with no selection, for example after Clear sets
            // SelectedIndex to -1, both text boxes are emptied.
            RadComboBox? combobox = (RadComboBox)sender;

            if (combobox.SelectedValue != null)
            {
                ExtraScenarios2FormulaItem item = (ExtraScenarios2FormulaItem)combobox.SelectedValue!;
                ExtraScenarios2Formula.Text = item.Formula;
                ExtraScenarios2Name.Text = item.Name;
            }
            else
            {
                ExtraScenarios2Formula.Text = "";
                ExtraScenarios2Name.Text = "";
            }
        }

        private void TestFormula_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs the engine on a copy of the current rows. The grid is only rebound if
                // Calculate returns without throwing.
                BBPCalcEngineWrapper calcEngine = new (runners: _dummyData!.ToList());
                List<Runners> runners = calcEngine.Calculate(ExtraScenarios2Formula.Text);
                this._dummyData = new ObservableCollection<Runners>(runners);
                this.radGridViewExtraScenarios2TestData.ItemsSource = this._dummyData;
            }
            catch (Exception ex)
            {
                // A failing formula is logged only, and the grid keeps its previous rows.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        private void AddToSystem_Click(object sender, RoutedEventArgs e)
        {
            // Whatever is in the text boxes is returned, even if it was never saved.
            this.DialogResult = true;
            this.Filter = this.ExtraScenarios2Formula.Text;
            this.FilterName = this.ExtraScenarios2Name.Text;
            this.Close();
        }

        private void SaveFormula_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order: formula present, name present, name not reserved, then
            // overwrite confirmation.
            if (string.IsNullOrEmpty(ExtraScenarios2Formula.Text))
            {
                RadWindow.Alert("Unable to Save Formula. Formula is empty.");
                return;
            }

            if (string.IsNullOrEmpty(ExtraScenarios2Name.Text))
            {
                RadWindow.Alert("Unable to Save Formula. Enter Name before saving formula.");
                return;
            }

            //check is not readonly formula
            if (_readonlyFormulaeDict.ContainsKey(ExtraScenarios2Name.Text))
            {
                RadWindow.Alert("Unable to Save Formula. This is a reserved name, please choose a different name.");
                return;
            }

            //if duplicate name exists then raise a popup to confirm overwrite
            if (_savedFormulaeDict.ContainsKey(ExtraScenarios2Name.Text) && !_overwriteConfirmed)
            {
                // The confirmation saves again from its Closed callback.
                RadWindow.Confirm(new DialogParameters
                {
                    Content = "Formula with same name already exists, do you want to overwrite it?",
                    Owner = this,
                    Closed = (object s, WindowClosedEventArgs args) =>
                    {
                        // DialogResult is null when the dialog is dismissed and false for No. Only
                        // an explicit Yes saves.
                        if ((args.DialogResult!.HasValue) && (args.DialogResult!.Value))
                        {
                            _overwriteConfirmed = true;
                            try
                            {
                                // Re-entering with the flag set skips this prompt. The text boxes
                                // are read again at that moment. The finally block resets the flag
                                // so the next overwrite asks again.
                                SaveFormula_Click(sender, e);
                            }
                            finally
                            {
                                _overwriteConfirmed = false;
                            }
                        }
                    }
                });
                return;
            }

            // User entries are created with isDeleteAllowed set to true. The built-in examples use
            // false.
            ExtraScenarios2FormulaItem item = new (isDeleteAllowed: true, name: ExtraScenarios2Name.Text, formula: ExtraScenarios2Formula.Text);

            if (_savedFormulaeDict.ContainsKey(ExtraScenarios2Name.Text))
            {
                // Dictionary.Add throws on an existing key, so an overwrite first removes the old
                // entry.
                _savedFormulaeDict.Remove(ExtraScenarios2Name.Text);
            }

            _savedFormulaeDict.Add(item.Name, item);

            string data = Newtonsoft.Json.JsonConvert.SerializeObject(_savedFormulaeDict);

            // The whole saved dictionary replaces the stored string. The examples are never
            // stored.
            new GlobalSettings().SaveExtraScenarios2Formula(data);

            // Reloads from storage and reselects the new entry by its formula and name.
            RefreshView(item.Formula, item.Name);
        }

        private void DeleteFormula_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ExtraScenarios2Name.Text))
            {
                RadWindow.Alert("Unable to Delete Formula. Enter Name before deleting formula.");
                return;
            }

            if (_readonlyFormulaeDict.ContainsKey(ExtraScenarios2Name.Text))
            {
                RadWindow.Alert("Unable to Delete Formula. This is a reserved formula.");
                return;
            }

            // An unknown name still rewrites storage with an unchanged dictionary.
            if (_savedFormulaeDict.ContainsKey(ExtraScenarios2Name.Text))
            {
                _savedFormulaeDict.Remove(ExtraScenarios2Name.Text);
            }

            string data = Newtonsoft.Json.JsonConvert.SerializeObject(_savedFormulaeDict);

            new GlobalSettings().SaveExtraScenarios2Formula(data);

            // Clear runs first, and RefreshView with its default empty arguments selects nothing,
            // so the boxes stay empty.
            Clear();
            RefreshView();
        }

        private void ClearFormula_Click(object sender, RoutedEventArgs e)
        {
            Clear();
        }

        private void Clear()
        {
            RadComboBoxFormulaExamples.SelectedIndex = -1;
            ExtraScenarios2Formula.Text = "";
            ExtraScenarios2Name.Text = "";
        }

        private void DisableAndExitFormula_Click(object sender, RoutedEventArgs e)
        {
            // Returns true with empty strings, so the caller receives a cleared formula rather
            // than a cancelled dialog.
            this.DialogResult = true;
            this.Filter = "";
            this.FilterName = "";
            this.Close();
        }
    }

    /// <summary>
    /// A named formula that serves as a combo box entry and as a JSON value. Name is also its
    /// dictionary key.
    /// </summary>
    public class ExtraScenarios2FormulaItem
    {
        /// <summary>
        /// Newtonsoft deserializes through this constructor by matching parameter names to JSON
        /// property names.
        /// </summary>
        public ExtraScenarios2FormulaItem(bool isDeleteAllowed, string name, string formula)
        {
            IsDeleteAllowed = isDeleteAllowed;
            Name = name;
            Formula = formula;
        }

        public bool IsDeleteAllowed { get; set; }

        public string? Name { get; set; }

        public string? Formula { get; set; }
    }
}
