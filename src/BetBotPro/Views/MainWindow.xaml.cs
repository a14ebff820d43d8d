using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Persistence;
using AutoUpdaterDotNET;
using Microsoft.Web.WebView2.Core;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace BetBotPro.Views
{
    public partial class MainWindow : RadWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced in InitializeMainWindow by a manager placed at the bottom right of the screen.
        /// The alert methods and both close paths use whichever instance the field holds at that
        /// moment.
        /// </summary>
        RadDesktopAlertManager radDesktopAlertManager = new RadDesktopAlertManager();
        /// <summary>
        /// Starts with an empty handler, so raising the event never meets a null delegate.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// Public field behind the MainViewModel property. DisposeAndRetainUser sets it to null
        /// after the view model has been torn down, and SaveLayout checks for that, so a size or
        /// location change arriving afterwards writes nothing.
        /// </summary>
        public MainViewModel mainViewModel;
        /// <summary>
        /// Theme picked from stored settings in the constructor and replaced by ChangeTheme.
        /// UpdateLayout loads the palette for it again after a layout is applied.
        /// </summary>
        private ViewModels.ThemeName currentTheme;
        private string instanceName { get; set; }
        private User authorisedUser { get; set; }
        private Exchange exchange { get; set; }
        private bool hasInitialized { get; set; }
        /// <summary>
        /// True only while DisposeAndRetainUser runs. RadWindow_PreviewClosed returns at once while
        /// it is set, so the Close() inside the rebuild neither asks for confirmation nor repeats
        /// the settings saves.
        /// </summary>
        private bool isResetting { get; set; }
        /// <summary>
        /// When true, RadWindow_PreviewClosed lets the window close without the confirmation dialog
        /// and without its own saves. CloseWindow and DisposeAndRetainUser set it to true;
        /// ManualLogout sets it to false, so a logout goes through the confirmation.
        /// </summary>
        private bool programmaticallyCloseForm { get; set; }
        /// <summary>
        /// Created on first request by WizardsGettingStarted. It is closed before an update form is
        /// shown, when the window closes, and when the window is rebuilt.
        /// </summary>
        private GettingStartedWindow wizardsGettingStarted;
        /// <summary>
        /// Last non-empty filter snapshot taken by SaveMarketFilter and reapplied by
        /// LoadMarketFilter. It is held only in this field, so a rebuilt window starts without one.
        /// </summary>
        private IEnumerable<FilterSetting> serializedSettings;
        /// <summary>
        /// Pinned state of MarketSelectionPane as found by ApplySavedFilter before it forces the
        /// pane pinned. RestoreInitialMarketSelectionPinnedState writes it back.
        /// </summary>
        private bool initialMarketSelectionPinnedState;

        /// <summary>
        /// The steps run in a fixed order. The update check is registered and started, and the
        /// stored theme palette is loaded before InitializeComponent so the controls built from
        /// XAML get it. InitializeMainWindow then creates the view model, the stored layout is
        /// loaded into the named panes and grids, and last the window bounds are read from
        /// MainViewModel.ApplicationSettings, which exists only after InitializeMainWindow. The two
        /// start flags and the auto-load time are passed through to InitializeMainWindow.
        /// </summary>
        public MainWindow(Exchange exchnge, User user, string instance, bool startStartedMode = false, bool startLiveMode = false, DateTime? lastAutoLoadMarketsTime = null)
        {
            instanceName = instance;
            authorisedUser = user;
            exchange = exchnge;
            AutoUpdater.SetThemeName(currentTheme.ToString());
            AutoUpdater.ShowSkipButton = false;
            // With a CheckForUpdateEvent handler attached, the updater leaves it to
            // AutoUpdaterOnCheckForUpdateEvent to show the update form, so the handler is attached
            // before Start runs the check.
            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
            AutoUpdater.Start(string.Format("https://licenses.vendor.example/AutoUpdateUser?sku={0}&ext=xml", BetBotProVersion.ProductSku));

            // Used here only to read the theme. It is built with a fixed Exchange value rather
            // than the exchange passed in.
            ApplicationSettings applicationSettings = new ApplicationSettings(instanceName, Exchange.BetfairStreaming);
            currentTheme = applicationSettings.GetTheme();
            // Light and Blue select their own palettes; Dark and any other stored value fall
            // through to the Dark palette. ChangeTheme and UpdateLayout repeat the same mapping.
            switch (currentTheme)
            {
                case ViewModels.ThemeName.Light:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Light);
                    break;
                case ViewModels.ThemeName.Blue:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Blue);
                    break;
                default:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Dark);
                    break;
            }

            // InitializeComponent must come first: InitializeMainWindow sets DataContext on named
            // panes and LayoutOnLoad loads state into named grids, and the fields for those
            // elements are assigned by InitializeComponent.
            InitializeComponent();
            InitializeMainWindow(startStartedMode, startLiveMode, lastAutoLoadMarketsTime);
            LayoutOnLoad();
            // Bounds are restored after the layout. RadWindow_Loaded attaches the size and
            // location handlers later, so these four assignments do not trigger SaveLayout through
            // those handlers.
            Height = MainViewModel.ApplicationSettings.WindowHeight;
            Width = MainViewModel.ApplicationSettings.WindowWidth;
            Top = MainViewModel.ApplicationSettings.WindowTop;
            Left = MainViewModel.ApplicationSettings.WindowLeft;

            // Only the exact text "Normal" restores a normal window; any other stored text, empty
            // included, opens the window maximized.
            if (MainViewModel.ApplicationSettings.WindowState == "Normal")
            {
                WindowState = System.Windows.WindowState.Normal;
            }
            else
            {
                WindowState = System.Windows.WindowState.Maximized;
            }
            // If the loaded layout holds no pane named NewsPane, the count is 0 and ResetLayout
            // replaces the whole docking and grid layout with the default one stored for this
            // instance.
            int newsPaneCount = radDocking1.Panes.Where(x => x.Name == "NewsPane").Count();
            if (newsPaneCount == 0)
            {
                ResetLayout();
            }
        }

        /// <summary>
        /// Creates the view model and fills each of its callback hooks with a lambda that calls the
        /// matching method of this window, so the view model can drive panes, grids, dialogs and
        /// alerts without holding a control. A hook is filled only when the view model left it
        /// null, so a hook it set itself is kept. The desktop alert manager, the pane DataContexts
        /// and the start toggles follow, in that order.
        /// </summary>
        private void InitializeMainWindow(bool startStartedMode, bool startLiveMode, DateTime? lastAutoLoadMarketsTime = null)
        {
            mainViewModel = new MainViewModel(exchange, authorisedUser, instanceName, lastAutoLoadMarketsTime);
            if (mainViewModel.CloseAction == null)
            {
                // Like the other hooks, this lambda calls back into this window instance, so the
                // view model holds a reference to the window until the view model itself is
                // dropped in DisposeAndRetainUser.
                mainViewModel.CloseAction = () =>
                {
                    CloseWindow();
                };
            }

            if (mainViewModel.ManualLogoutAction == null)
            {
                mainViewModel.ManualLogoutAction = () =>
                {
                    ManualLogout();
                };
            }

            if (mainViewModel.SaveMarketFilter == null)
            {
                mainViewModel.SaveMarketFilter = () =>
                {
                    SaveMarketFilter();
                };
            }

            if (mainViewModel.LoadMarketFilter == null)
            {
                mainViewModel.LoadMarketFilter = () =>
                {
                    LoadMarketFilter();
                };
            }


            if (mainViewModel.BringIntoViewAction == null)
            {
                mainViewModel.BringIntoViewAction = gridDataSource =>
                {
                    BringIntoView(gridDataSource);
                };
            }

            if (mainViewModel.SelectPaneAction == null)
            {
                mainViewModel.SelectPaneAction = pane =>
                {
                    SelectPane(pane);
                };
            }

            if (mainViewModel.UnhidePanesAction == null)
            {
                mainViewModel.UnhidePanesAction = () =>
                {
                    UnhideAllPanes();
                };
            }

            if (mainViewModel.ChangeThemeAction == null)
            {
                mainViewModel.ChangeThemeAction = theme =>
                {
                    ChangeTheme(theme);
                };
            }

            if (mainViewModel.MarketQuickFilterAction == null)
            {
                mainViewModel.MarketQuickFilterAction = () =>
                {
                    MarketQuickFilter();
                };
            }

            if (mainViewModel.SaveLayoutAction == null)
            {
                mainViewModel.SaveLayoutAction = () =>
                {
                    SaveLayout();
                };
            }

            if (mainViewModel.ResetMarketSelectionFilterAction == null)
            {
                mainViewModel.ResetMarketSelectionFilterAction = () =>
                {
                    ResetMarketSelectionFilter();
                };
            }

            if (mainViewModel.ResetLayoutAction == null)
            {
                mainViewModel.ResetLayoutAction = () =>
                {
                    ResetLayout();
                };
            }

            if (mainViewModel.ExcelExportAction == null)
            {
                // The flag chooses between a save dialog and a time-stamped file under the data
                // path; see ExcelExport.
                mainViewModel.ExcelExportAction = useSaveFileDialog =>
                {
                    ExcelExport(useSaveFileDialog);
                };
            }

            if (mainViewModel.DesktopAlertAction == null)
            {
                // Both alert hooks take a header and a message; the stop-condition variant stays
                // on screen four times longer.
                mainViewModel.DesktopAlertAction = (x, y) =>
                {
                    DesktopAlert(x, y);
                };
            }

            if (mainViewModel.DesktopStopConditionAlert == null)
            {
                mainViewModel.DesktopStopConditionAlert = (x, y) =>
                {
                    DesktopStopConditionAlert(x, y);
                };
            }

            if (mainViewModel.DebugPackageAction == null)
            {
                mainViewModel.DebugPackageAction = () =>
                {
                    CreateDebugPackage();
                };
            }

            if (mainViewModel.WizardsGettingStartedAction == null)
            {
                mainViewModel.WizardsGettingStartedAction = isVisible =>
                {
                    WizardsGettingStarted(isVisible);
                };
                // The wizard opens at start-up when the stored setting is on. This runs only
                // inside the block that fills the hook, so a view model that brought its own hook
                // skips it.
                if(mainViewModel.ApplicationSettings.WizardsGettingStarted)
                {
                    WizardsGettingStarted(mainViewModel.ApplicationSettings.WizardsGettingStarted);
                }
            }

            if (mainViewModel.ScreenCaptureAction == null)
            {
                mainViewModel.ScreenCaptureAction = () =>
                {
                    ScreenCaptureWindow();
                };
            }

            if (mainViewModel.AutoSizeColumnsAction == null)
            {
                mainViewModel.AutoSizeColumnsAction = path =>
                {
                    AutoSizeColumns(path);
                };
            }

            // These two hooks live on MarketSettings rather than on the view model. They give it a
            // JSON round trip of the markets grid filters: SetGridFilter applies a JSON string and
            // GetGridFilter produces one.
            if (mainViewModel.MarketSettings.SetGridFilterAction == null)
            {
                mainViewModel.MarketSettings.SetGridFilterAction = filterstring =>
                {
                    SetGridFilter(filterstring);
                };
            }

            if (mainViewModel.MarketSettings.GetFilterAsStringDelegate == null)
            {
                mainViewModel.MarketSettings.GetFilterAsStringDelegate = () =>
                {
                    return GetGridFilter();
                };
            }

            // Unlike most hooks this one returns a value. ApplySavedFilter returns the same
            // completion string whether or not a filter was applied.
            if (mainViewModel.ApplySavedFilterDelegate == null)
            {
                mainViewModel.ApplySavedFilterDelegate = filterString =>
                {
                    return ApplySavedFilter(filterString);
                };
            }

            if (mainViewModel.RestoreInitialMarketSelectionPinnedStateAction == null)
            {
                mainViewModel.RestoreInitialMarketSelectionPinnedStateAction = () =>
                {
                    RestoreInitialMarketSelectionPinnedState();
                };
            }

            if (mainViewModel.DisposeAndRetainUserAction == null)
            {
                // The hook takes the last auto-load time and passes it on to the replacement
                // window through DisposeAndRetainUser.
                mainViewModel.DisposeAndRetainUserAction = lstAutoLoadMarketsTime =>
                {
                    DisposeAndRetainUser(lstAutoLoadMarketsTime);
                };
            }

            if (mainViewModel.BetNotAllowedAlertAction == null)
            {
                mainViewModel.BetNotAllowedAlertAction = betToPlace =>
                {
                    BetNotAllowedAlert(betToPlace);
                };
            }

            // Alerts from the alert methods appear at the bottom right of the screen.
            radDesktopAlertManager = new RadDesktopAlertManager(AlertScreenPosition.BottomRight, 5);

            // The two settings panes bind to the view model directly, while the window's own
            // DataContext is the window. Other bindings therefore reach the view model through the
            // MainViewModel property.
            MarketTreeSettingsPane.DataContext = MainViewModel;
            SystemSettingsPane.DataContext = MainViewModel;
            DataContext = this;

            hasInitialized = true;

            // The toggles are written only after every hook and DataContext is in place, and only
            // when true; a false argument leaves the view model's own value. DisposeAndRetainUser
            // passes the previous toggle values back in here through the new window's constructor.
            if(startLiveMode)
            {
                mainViewModel.VMLiveSimulatorToggle = startLiveMode;
            }

            if(startStartedMode)
            {
                mainViewModel.StartToggle = startStartedMode;
            }
        }

        /// <summary>
        /// Replaces this window with a fresh one for the same exchange, user and instance. Settings
        /// and layout are saved, the window is hidden, the view model is disposed while the user is
        /// kept, and this window is closed. ApplicationController then opens a new MainWindow
        /// carrying the previous start and live/simulator toggles and the given auto-load time.
        /// Exceptions are logged and swallowed, and the finally block clears isResetting in every
        /// case.
        /// </summary>
        private void DisposeAndRetainUser(DateTime? lastAutoLoadMarketsTime = null)
        {
            try
            {
                // Both flags are raised before Close() is reached, so RadWindow_PreviewClosed
                // returns at its first check instead of asking the user or saving again.
                isResetting = true;
                programmaticallyCloseForm = true;
                var previousStartToggle = false;
                var previousVMLiveSimulatorToggle = false;
                // With no view model the teardown is skipped, but the new window is still opened,
                // with both toggles false and the user field unchanged.
                if(mainViewModel != null)
                {
                    previousVMLiveSimulatorToggle = mainViewModel.VMLiveSimulatorToggle;
                    previousStartToggle = mainViewModel.StartToggle;
                    // isDisposingWindow is raised only around the saves and the hiding steps, and
                    // it is lowered again before the view model is disposed.
                    MainViewModel.ApplicationSettings.isDisposingWindow = true;
                    if (wizardsGettingStarted != null)
                    {
                        wizardsGettingStarted.Close();
                    }
#pragma warning disable 4014
                    mainViewModel.MarketSettings.SaveSettings();
#pragma warning restore 4014
                    // SaveLayout runs while mainViewModel is still set; once the field is cleared
                    // a few steps later, SaveLayout returns without writing.
                    SaveLayout();
#pragma warning disable 4014
                    MainViewModel.ApplicationSettings.SaveSettings();
#pragma warning restore 4014
                    mainViewModel.SystemSettings.Save();
                    radDesktopAlertManager.CloseAllAlerts(false);
                    // The old window is taken off the taskbar, collapsed and shrunk to zero size
                    // before disposal, so it is not seen while the new window opens.
                    Telerik.Windows.Controls.Navigation.RadWindowInteropHelper.SetShowInTaskbar(this, false);
                    Visibility = Visibility.Collapsed;
                    Height = 0;
                    Width = 0;
                    MainViewModel.ApplicationSettings.isDisposingWindow = false;
                    // The view model's DisposeAndRetainUser returns the user that the replacement
                    // window is given. The field and DataContext are cleared next, so bindings let
                    // go of the old view model before Close().
                    authorisedUser = mainViewModel.DisposeAndRetainUser();
                    mainViewModel = null;
                    DataContext = null;
                    Close();
                }
                // Reached also when there was no view model, so the method ends by opening a new
                // window unless an earlier step threw.
                ApplicationController.GetInstance().GoToMainWindow(exchange, authorisedUser, instanceName, previousStartToggle, previousVMLiveSimulatorToggle, lastAutoLoadMarketsTime);
                
            }
            catch (Exception ex)
            {
                // An exception before the call above means no replacement window is opened; the
                // error is only logged.
                NLog.Log(LogLevel.Error, ex);
            }
            finally
            {
                isResetting = false;
            }
            
        }

        /// <summary>
        /// Does nothing when the check produced no arguments or found no update. Otherwise the
        /// getting-started window is closed first and then the updater's own form is shown.
        /// </summary>
        private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            if (args != null && args.IsUpdateAvailable)
            {
                if (wizardsGettingStarted != null)
                {
                    wizardsGettingStarted.Close();
                }
                AutoUpdater.ShowUpdateForm();
            }
        }

        /// <summary>
        /// Read-only. Window bindings reach the view model through this property because the
        /// window's DataContext is the window itself. It returns null after DisposeAndRetainUser.
        /// </summary>
        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
        }

        /// <summary>
        /// Enter runs the tree's search command with no parameter; other keys pass through
        /// untouched.
        /// </summary>
        private void searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                mainViewModel.TreeView.SearchCommand.Execute(null);
            }
        }

        /// <summary>
        /// The path is a chain of item texts joined by "|". When no tree item matches, nothing
        /// happens.
        /// </summary>
        private void BringIntoView(string path)
        {
            RadTreeViewItem radTreeViewItem = radTreeView.GetItemByPath(path, "|");
            if (radTreeViewItem != null)
            {
                radTreeViewItem.BringIntoView();
            }
        }

        /// <summary>
        /// paneName must be the x:Name of a RadPane in this window; FindName looks it up by that
        /// name and the pane becomes the active one.
        /// </summary>
        private void SelectPane(string paneName)
        {
            RadPane pane = (RadPane)FindName(paneName);
            pane.IsActive = true;
        }

        /// <summary>
        /// The loop runs over a copied list, so it is not disturbed if the Panes collection changes
        /// while panes are shown again.
        /// </summary>
        private void UnhideAllPanes()
        {
            foreach (RadPane pane in radDocking1.Panes.ToList())
            {
                pane.IsHidden = false;
            }
        }

        /// <summary>
        /// Takes a pane name, not a grid name; ResizeGrid maps it to the grid inside that pane.
        /// </summary>
        private void AutoSizeColumns(string gridPane)
        {
            ResizeGrid(gridPane);
        }

        /// <summary>
        /// Stores the new theme, loads its palette and then rebuilds the application's merged
        /// resource dictionaries. Clear() removes every merged dictionary and only
        /// MainRadWindowDictionary is added back, so its resources are reloaded after the palette
        /// change. UpdateLayout ends with the same steps.
        /// </summary>
        private void ChangeTheme(ViewModels.ThemeName theme)
        {
            currentTheme = theme;
            switch (theme)
            {
                case ViewModels.ThemeName.Light:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Light);
                    break;
                case ViewModels.ThemeName.Blue:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Blue);
                    break;
                default:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Dark);
                    break;
            }
            Application.Current.Resources.MergedDictionaries.Clear();
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/BetBotPro;component/Views/MainRadWindowDictionary.xaml", UriKind.RelativeOrAbsolute) });
        }

        /// <summary>
        /// Rebuilds the markets grid filter from the quick-market and market-selection settings.
        /// All column filters are cleared, then distinct-value filters are added for Today,
        /// In-play, QuickSelect and each market-selection column. Nothing happens while the grid
        /// has no ItemsSource. Within one column the distinct values act as alternatives, and
        /// filters on different columns must all match, so EventType "Soccer" plus CountryCode "GB"
        /// keeps only markets matching both.
        /// </summary>
        private void MarketQuickFilter()
        {
            if (MarketsRadGridView.ItemsSource != null)
            {
                // The clear runs inside its own suspend/resume pair so it reaches the grid as one
                // change. The second suspension then holds every added filter until the resume at
                // the end, so the grid filters once for the whole set.
                MarketsRadGridView.FilterDescriptors.SuspendNotifications();
                foreach (var col in MarketsRadGridView.Columns)
                {
                    col.ClearFilters();
                }
                MarketsRadGridView.FilterDescriptors.Clear();
                MarketsRadGridView.FilterDescriptors.ResumeNotifications();

                MarketsRadGridView.FilterDescriptors.SuspendNotifications();

                QuickMarketSettings quickMarketSettings = mainViewModel.MarketSettings.QuickMarketSettings;

                // An unchecked option adds no value, which leaves the column unfiltered rather
                // than filtered to false.
                if (quickMarketSettings.TodayOnly)
                {
                    MarketsRadGridView.Columns["IsToday"].ColumnFilterDescriptor.DistinctFilter.AddDistinctValue(true);
                }
                if (quickMarketSettings.InplayOnly)
                {
                    MarketsRadGridView.Columns["IsTurnInPlayEnabled"].ColumnFilterDescriptor.DistinctFilter.AddDistinctValue(true);
                }
                {
                    string quickMarketCheckedItemsText = quickMarketSettings.QuickSelectTypeCheckedItemsText;
                    if (!string.IsNullOrEmpty(quickMarketCheckedItemsText))
                    {
                        //Create Distinct collection stores the values
                        var distinctCollection = mainViewModel.MarketDataSource.Where(x => x.QuickSelect.Length > 0).Select(x => x.QuickSelect).Distinct().ToArray();
                        var distinctFilter = MarketsRadGridView.Columns["QuickSelect"].ColumnFilterDescriptor;

                        // Each label below is added only if it is present in the data and the
                        // checked text contains it or contains "All". Contains is a substring test
                        // on the whole comma-joined text. With checked text "[Horse Racing] GB
                        // Win,[Soccer] Match Odds", those two labels are added and no others,
                        // while any text containing "All" adds every label present in the data.
                        if (distinctCollection.Contains("[Horse Racing] GB Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] GB Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] GB Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] GB Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] GB Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] GB Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] IE Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] IE Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] IE Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] IE Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] IE Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] IE Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] US Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] US Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] US Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] US 2TBP"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] US 2TBP") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] US 2TBP");
                        }
                        if (distinctCollection.Contains("[Horse Racing] US 3TBP"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] US 3TBP") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] US 3TBP");
                        }
                        // Some labels act as groups: checking "[Horse Racing] AU Win" also adds
                        // the AU Gallops Win and AU Harness Win labels when they occur in the
                        // data. The AU Place, NZ Win, NZ Place and Greyhound GB Win/Place blocks
                        // follow the same pattern. The single-label blocks let a Gallops or
                        // Harness label be picked on its own.
                        if (quickMarketCheckedItemsText.Contains("[Horse Racing] AU Win") || quickMarketCheckedItemsText.Contains("All"))
                        {
                            if (distinctCollection.Contains("[Horse Racing] AU Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Win");
                            if (distinctCollection.Contains("[Horse Racing] AU Gallops Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Gallops Win");
                            if (distinctCollection.Contains("[Horse Racing] AU Harness Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Harness Win");
                        }
                        if (quickMarketCheckedItemsText.Contains("[Horse Racing] AU Place") || quickMarketCheckedItemsText.Contains("All"))
                        {
                            if (distinctCollection.Contains("[Horse Racing] AU Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Place");
                            if (distinctCollection.Contains("[Horse Racing] AU Gallops Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Gallops Place");
                            if (distinctCollection.Contains("[Horse Racing] AU Harness Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Harness Place");
                        }
                        // Reached when the specific Gallops label is checked. If the group label
                        // is checked too, the same value is passed to AddDistinctValue again.
                        if (distinctCollection.Contains("[Horse Racing] AU Gallops Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] AU Gallops Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Gallops Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] AU Gallops Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] AU Gallops Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Gallops Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] AU Harness Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] AU Harness Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Harness Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] AU Harness Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] AU Harness Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] AU Harness Place");
                        }
                        if (quickMarketCheckedItemsText.Contains("[Horse Racing] NZ Win") || quickMarketCheckedItemsText.Contains("All"))
                        {
                            if (distinctCollection.Contains("[Horse Racing] NZ Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Win");
                            if (distinctCollection.Contains("[Horse Racing] NZ Gallops Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Gallops Win");
                            if (distinctCollection.Contains("[Horse Racing] NZ Harness Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Harness Win");
                        }
                        if (quickMarketCheckedItemsText.Contains("[Horse Racing] NZ Place") || quickMarketCheckedItemsText.Contains("All"))
                        {
                            if (distinctCollection.Contains("[Horse Racing] NZ Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Place");
                            if (distinctCollection.Contains("[Horse Racing] NZ Gallops Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Gallops Place");
                            if (distinctCollection.Contains("[Horse Racing] NZ Harness Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Harness Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] NZ Gallops Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] NZ Gallops Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Gallops Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] NZ Gallops Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] NZ Gallops Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Gallops Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] NZ Harness Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] NZ Harness Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Harness Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] NZ Harness Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] NZ Harness Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] NZ Harness Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] SA Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] SA Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] SA Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] SA Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] SA Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] SA Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] UA Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] UA Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] UA Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] UA Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] UA Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] UA Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] FR Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] FR Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] FR Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] FR Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] FR Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] FR Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] GR Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] GR Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] GR Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] GR Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] GR Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] GR Place");
                        }
                        if (distinctCollection.Contains("[Horse Racing] SG Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] SG Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] SG Win");
                        }
                        if (distinctCollection.Contains("[Horse Racing] SG Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Horse Racing] SG Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Horse Racing] SG Place");
                        }
                        // Greyhound GB Win groups the BAGS, RPGTV and SIS win labels, and GB Place
                        // below groups the matching place labels.
                        if (quickMarketCheckedItemsText.Contains("[Greyhound] GB Win") || quickMarketCheckedItemsText.Contains("All"))
                        {
                            if (distinctCollection.Contains("[Greyhound] GB Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB Win");
                            if (distinctCollection.Contains("[Greyhound] GB BAGS Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB BAGS Win");
                            if (distinctCollection.Contains("[Greyhound] GB RPGTV Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB RPGTV Win");
                            if (distinctCollection.Contains("[Greyhound] GB SIS Win"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB SIS Win");
                        }
                        if (quickMarketCheckedItemsText.Contains("[Greyhound] GB Place") || quickMarketCheckedItemsText.Contains("All"))
                        {
                            if (distinctCollection.Contains("[Greyhound] GB Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB Place");
                            if (distinctCollection.Contains("[Greyhound] GB BAGS Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB BAGS Place");
                            if (distinctCollection.Contains("[Greyhound] GB RPGTV Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB RPGTV Place");
                            if (distinctCollection.Contains("[Greyhound] GB SIS Place"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB SIS Place");
                        }
                        if (distinctCollection.Contains("[Greyhound] GB BAGS Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] GB BAGS Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB BAGS Win");
                        }
                        if (distinctCollection.Contains("[Greyhound] GB BAGS Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] GB BAGS Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB BAGS Place");
                        }
                        if (distinctCollection.Contains("[Greyhound] GB RPGTV Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] GB RPGTV Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB RPGTV Win");
                        }
                        if (distinctCollection.Contains("[Greyhound] GB RPGTV Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] GB RPGTV Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB RPGTV Place");
                        }
                        if (distinctCollection.Contains("[Greyhound] GB SIS Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] GB SIS Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB SIS Win");
                        }
                        if (distinctCollection.Contains("[Greyhound] GB SIS Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] GB SIS Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] GB SIS Place");
                        }
                        if (distinctCollection.Contains("[Greyhound] AU Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] AU Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] AU Win");
                        }
                        if (distinctCollection.Contains("[Greyhound] AU Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] AU Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] AU Place");
                        }
                        if (distinctCollection.Contains("[Greyhound] AU Exacta"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] AU Exacta") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] AU Exacta");
                        }
                        if (distinctCollection.Contains("[Greyhound] NZ Win"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] NZ Win") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] NZ Win");
                        }
                        if (distinctCollection.Contains("[Greyhound] NZ Place"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] NZ Place") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] NZ Place");
                        }
                        if (distinctCollection.Contains("[Greyhound] NZ Exacta"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Greyhound] NZ Exacta") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Greyhound] NZ Exacta");
                        }
                        // The soccer labels have no grouping; each is added on its own match.
                        if (distinctCollection.Contains("[Soccer] Correct Score"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Soccer] Correct Score") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Soccer] Correct Score");
                        }
                        if (distinctCollection.Contains("[Soccer] Match Odds"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Soccer] Match Odds") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Soccer] Match Odds");
                        }
                        if (distinctCollection.Contains("[Soccer] Over/Under 0.5"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Soccer] Over/Under 0.5") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Soccer] Over/Under 0.5");
                        }
                        if (distinctCollection.Contains("[Soccer] Over/Under 1.5"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Soccer] Over/Under 1.5") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Soccer] Over/Under 1.5");
                        }
                        if (distinctCollection.Contains("[Soccer] Over/Under 2.5"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Soccer] Over/Under 2.5") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Soccer] Over/Under 2.5");
                        }
                        if (distinctCollection.Contains("[Soccer] Total (0.5)"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Soccer] Total (0.5)") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Soccer] Total (0.5)");
                        }
                        if (distinctCollection.Contains("[Soccer] Total (1.5)"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Soccer] Total (1.5)") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Soccer] Total (1.5)");
                        }
                        if (distinctCollection.Contains("[Soccer] Total (2.5)"))
                        {
                            if (quickMarketCheckedItemsText.Contains("[Soccer] Total (2.5)") || quickMarketCheckedItemsText.Contains("All"))
                                distinctFilter.DistinctFilter.AddDistinctValue("[Soccer] Total (2.5)");
                        }
                    }
                }


                // Each setting is a comma-joined list of checked values split without trimming, so
                // "A, B" yields "A" and " B". For EventType every piece is added as it stands. The
                // columns that follow turn the token "[empty]" into an empty string, so markets
                // with a blank value in that column match.
                string mktSelFilterItemsEventTypeMarkets = mainViewModel.MarketSettings.EventTypeMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(mktSelFilterItemsEventTypeMarkets))
                {
                    var distinctFilter = MarketsRadGridView.Columns["EventType"].ColumnFilterDescriptor;
                    foreach (var item in mktSelFilterItemsEventTypeMarkets.Split(','))
                    {
                        distinctFilter.DistinctFilter.AddDistinctValue(item);
                    }
                }

                string mktSelFilterItemsCountryCode = mainViewModel.MarketSettings.CountryCodeMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(mktSelFilterItemsCountryCode))
                {
                    var distinctFilter = MarketsRadGridView.Columns["CountryCode"].ColumnFilterDescriptor;
                    foreach (var item in mktSelFilterItemsCountryCode.Split(','))
                    {
                        if (item == "[empty]")
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(string.Empty);
                        }
                        else
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(item);
                        }
                    }
                }

                string mktSelFilterItemsEventNameMarkets = mainViewModel.MarketSettings.EventNameMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(mktSelFilterItemsEventNameMarkets))
                {
                    var distinctFilter = MarketsRadGridView.Columns["EventName"].ColumnFilterDescriptor;
                    foreach (var item in mktSelFilterItemsEventNameMarkets.Split(','))
                    {
                        if (item == "[empty]")
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(string.Empty);
                        }
                        else
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(item);
                        }
                    }
                }

                // Both the RC and FB market-type lists feed the same MarketType column filter, so
                // values checked in either list are combined as alternatives in that one column.
                string mktSelFilterItemsMarketTypeRCMarkets = mainViewModel.MarketSettings.MarketTypeRCMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(mktSelFilterItemsMarketTypeRCMarkets))
                {
                    var distinctFilter = MarketsRadGridView.Columns["MarketType"].ColumnFilterDescriptor;
                    foreach (var item in mktSelFilterItemsMarketTypeRCMarkets.Split(','))
                    {
                        if (item == "[empty]")
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(string.Empty);
                        }
                        else
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(item);
                        }
                    }
                }

                string mktSelFilterItemsRaceVenueMarkets = mainViewModel.MarketSettings.RaceVenueMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(mktSelFilterItemsRaceVenueMarkets))
                {
                    var distinctFilter = MarketsRadGridView.Columns["RaceVenue"].ColumnFilterDescriptor;
                    foreach (var item in mktSelFilterItemsRaceVenueMarkets.Split(','))
                    {
                        if (item == "[empty]")
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(string.Empty);
                        }
                        else
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(item);
                        }
                    }
                }

                string mktSelFilterItemsRaceNameMarkets = mainViewModel.MarketSettings.RaceNameMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(mktSelFilterItemsRaceNameMarkets))
                {
                    var distinctFilter = MarketsRadGridView.Columns["RaceName"].ColumnFilterDescriptor;
                    foreach (var item in mktSelFilterItemsRaceNameMarkets.Split(','))
                    {
                        if (item == "[empty]")
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(string.Empty);
                        }
                        else
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(item);
                        }
                    }
                }

                string mktSelFilterItemsRaceNumberMarkets = mainViewModel.MarketSettings.RaceNumberMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(mktSelFilterItemsRaceNumberMarkets))
                {
                    var distinctFilter = MarketsRadGridView.Columns["RaceNumber"].ColumnFilterDescriptor;
                    foreach (var item in mktSelFilterItemsRaceNumberMarkets.Split(','))
                    {
                        if (item == "[empty]")
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(string.Empty);
                        }
                        else
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(item);
                        }
                    }
                }

                string mktSelFilterItemsMarketTypeFBMarkets = mainViewModel.MarketSettings.MarketTypeFBMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(mktSelFilterItemsMarketTypeFBMarkets))
                {
                    var distinctFilter = MarketsRadGridView.Columns["MarketType"].ColumnFilterDescriptor;
                    foreach (var item in mktSelFilterItemsMarketTypeFBMarkets.Split(','))
                    {
                        if (item == "[empty]")
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(string.Empty);
                        }
                        else
                        {
                            distinctFilter.DistinctFilter.AddDistinctValue(item);
                        }
                    }
                }

                // Releases the suspension started after the clear; the grid now applies every
                // added value in one refilter.
                MarketsRadGridView.FilterDescriptors.ResumeNotifications();
            }
        }

        /// <summary>
        /// Shows the option panels of the chosen staking plan and hides all the others. The plan is
        /// matched by exact comparison of SelectedValue's text, so "KellyStake" shows the three
        /// pKellyStake panels and none of the pKellyLayStake ones. Hidden, not Collapsed, keeps
        /// each hidden panel's layout space.
        /// </summary>
        private void StakingPlanSelected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var stakingCombo = sender as RadComboBox;
            // With nothing selected, the first plan is selected, which raises SelectionChanged
            // again for that item before this call goes on. The combo box must hold at least one
            // item for SelectedValue to be set here.
            if (stakingCombo.SelectedValue == null)
                stakingCombo.SelectedIndex = 0;
            var selectionString = stakingCombo.SelectedValue.ToString();

            pFixedStake.Visibility = selectionString == "FixedStake" ? Visibility.Visible : Visibility.Hidden;
            pPercBankStakePercBank.Visibility = selectionString == "PercBankStake" ? Visibility.Visible : Visibility.Hidden;
            pPercBankStakeAdjustUpwardOnly.Visibility = selectionString == "PercBankStake" ? Visibility.Visible : Visibility.Hidden;
            pRecoveryStake_InitialStake.Visibility = selectionString == "RecoveryStake" ? Visibility.Visible : Visibility.Hidden;
            pRecoveryStake_Recovery.Visibility = selectionString == "RecoveryStake" ? Visibility.Visible : Visibility.Hidden;
            pRecoveryStake_Cycles.Visibility = selectionString == "RecoveryStake" ? Visibility.Visible : Visibility.Hidden;
            pRecoveryStake_Action.Visibility = selectionString == "RecoveryStake" ? Visibility.Visible : Visibility.Hidden;
            pRecoveryStake2_InitialStake.Visibility = selectionString == "RecoveryStake2" ? Visibility.Visible : Visibility.Hidden;
            pRecoveryStake2_Recovery.Visibility = selectionString == "RecoveryStake2" ? Visibility.Visible : Visibility.Hidden;
            pRecoveryStake2_Cycles.Visibility = selectionString == "RecoveryStake2" ? Visibility.Visible : Visibility.Hidden;
            pRecoveryStake2_Action.Visibility = selectionString == "RecoveryStake2" ? Visibility.Visible : Visibility.Hidden;
            pRecoveryStake2_BetsPerCycle.Visibility = selectionString == "RecoveryStake2" ? Visibility.Visible : Visibility.Hidden;
            pFixedLiabilityStake_Stake.Visibility = selectionString == "FixedLiabilityStake" ? Visibility.Visible : Visibility.Hidden;
            pFixedLiabilityStake_Recovery.Visibility = selectionString == "FixedLiabilityStake" ? Visibility.Visible : Visibility.Hidden;
            pFixedLiabilityStake_Cycles.Visibility = selectionString == "FixedLiabilityStake" ? Visibility.Visible : Visibility.Hidden;
            pFixedLiabilityStake_Action.Visibility = selectionString == "FixedLiabilityStake" ? Visibility.Visible : Visibility.Hidden;
            pTargetLiabilityStake_Stake.Visibility = selectionString == "TargetLiabilityStake" ? Visibility.Visible : Visibility.Hidden;
            pPercBankLiabilityStake_PercStake.Visibility = selectionString == "PercBankLiabilityStake" ? Visibility.Visible : Visibility.Hidden;
            pLossPotRecoveryStake_InitialStake.Visibility = selectionString == "LossPotRecoveryStake" ? Visibility.Visible : Visibility.Hidden;
            pLossPotRecoveryStake_Recovery.Visibility = selectionString == "LossPotRecoveryStake" ? Visibility.Visible : Visibility.Hidden;
            pLossPotRecoveryStake_Cycles.Visibility = selectionString == "LossPotRecoveryStake" ? Visibility.Visible : Visibility.Hidden;
            pLossPotRecoveryStake_Action.Visibility = selectionString == "LossPotRecoveryStake" ? Visibility.Visible : Visibility.Hidden;
            pLossPotRecoveryStake_MaxLiability.Visibility = selectionString == "LossPotRecoveryStake" ? Visibility.Visible : Visibility.Hidden;
            pFibonacciSequenceStake_InitialStake.Visibility = selectionString == "FibonacciSequenceStake" ? Visibility.Visible : Visibility.Hidden;
            pFibonacciSequenceStake_Cycles.Visibility = selectionString == "FibonacciSequenceStake" ? Visibility.Visible : Visibility.Hidden;
            pFibonacciSequenceStake_Action.Visibility = selectionString == "FibonacciSequenceStake" ? Visibility.Visible : Visibility.Hidden;
            pFibonacciSequenceStake_RevertAfterWin.Visibility = selectionString == "FibonacciSequenceStake" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band1LowOdds.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band1HighOdds.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band1PercBank.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band2LowOdds.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band2HighOdds.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band2PercBank.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band3LowOdds.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band3HighOdds.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band3PercBank.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band4LowOdds.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band4HighOdds.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRensatixStakingPlan_Band4PercBank.Visibility = selectionString == "RensatixStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pLay1to4StakingPlan_Stake.Visibility = selectionString == "Lay1to4StakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pLay88StakingPlan_Stake.Visibility = selectionString == "Lay88StakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pLay88StakingPlan_StakePerc.Visibility = selectionString == "Lay88StakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pTargetProfitStakingPlan_InitialStake.Visibility = selectionString == "TargetProfitStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pTargetProfitStakingPlan_Recovery.Visibility = selectionString == "TargetProfitStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pTargetProfitStakingPlan_Cycles.Visibility = selectionString == "TargetProfitStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pTargetProfitStakingPlan_Action.Visibility = selectionString == "TargetProfitStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pTargetProfitStakingPlan_BetsPerCycle.Visibility = selectionString == "TargetProfitStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pDAlembertStakingPlan_InitialStake.Visibility = selectionString == "DAlembertStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pDAlembertStakingPlan_ResetLimit.Visibility = selectionString == "DAlembertStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pProfitPerRaceStakingPlan_InitialStake.Visibility = selectionString == "ProfitPerRaceStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRetirementStakingPlan_PercStake.Visibility = selectionString == "RetirementStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRetirementStakingPlan_AvgOdds.Visibility = selectionString == "RetirementStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pRetirementStakingPlan_AdjustUpwardsOnly.Visibility = selectionString == "RetirementStakingPlan" ? Visibility.Visible : Visibility.Hidden;
            pAccumulatorStake_InitialStake.Visibility = selectionString == "AccumulatorStake" ? Visibility.Visible : Visibility.Hidden;
            pAccumulatorStake_WinnerBets.Visibility = selectionString == "AccumulatorStake" ? Visibility.Visible : Visibility.Hidden;
            pAccumulatorStake_MinimumOdds.Visibility = selectionString == "AccumulatorStake" ? Visibility.Visible : Visibility.Hidden;
            pAccumulatorStake_AdjustLastWinnerBet.Visibility = selectionString == "AccumulatorStake" ? Visibility.Visible : Visibility.Hidden;
            pAccumulatorStake_ProfitOnly.Visibility = selectionString == "AccumulatorStake" ? Visibility.Visible : Visibility.Hidden;
            pCustomMultiplier_InitialStake.Visibility = selectionString == "CustomMultiplier" ? Visibility.Visible : Visibility.Hidden;
            pCustomMultiplier_MultiplierSequence.Visibility = selectionString == "CustomMultiplier" ? Visibility.Visible : Visibility.Hidden;
            pFibonacci15StepStake_InitialStake.Visibility = selectionString == "Fibonacci15StepStake" ? Visibility.Visible : Visibility.Hidden;
            pFibonacci15StepStake_Cycles.Visibility = selectionString == "Fibonacci15StepStake" ? Visibility.Visible : Visibility.Hidden;
            pFibonacci15StepStake_Action.Visibility = selectionString == "Fibonacci15StepStake" ? Visibility.Visible : Visibility.Hidden;
            pFibonacci15StepStake_RevertAfterWin.Visibility = selectionString == "Fibonacci15StepStake" ? Visibility.Visible : Visibility.Hidden;
            pKellyStake_StartingBalance.Visibility = selectionString == "KellyStake" ? Visibility.Visible : Visibility.Hidden;
            pKellyStake_Divisor.Visibility = selectionString == "KellyStake" ? Visibility.Visible : Visibility.Hidden;
            pKellyStake_WinProbability.Visibility = selectionString == "KellyStake" ? Visibility.Visible : Visibility.Hidden;
            pKellyLayStake_StartingBalance.Visibility = selectionString == "KellyLayStake" ? Visibility.Visible : Visibility.Hidden;
            pKellyLayStake_Divisor.Visibility = selectionString == "KellyLayStake" ? Visibility.Visible : Visibility.Hidden;
            pKellyLayStake_WinProbability.Visibility = selectionString == "KellyLayStake" ? Visibility.Visible : Visibility.Hidden;
            pKellyLayStake_StakeOrLiability.Visibility = selectionString == "KellyLayStake" ? Visibility.Visible : Visibility.Hidden;
            pConsecutiveWins_InitialStake.Visibility = selectionString == "ConsecutiveWins" ? Visibility.Visible : Visibility.Hidden;
            pConsecutiveWinsSequence.Visibility = selectionString == "ConsecutiveWins" ? Visibility.Visible : Visibility.Hidden;
            pConsecutiveWins_CycleTarget.Visibility = selectionString == "ConsecutiveWins" ? Visibility.Visible : Visibility.Hidden;
            pConsecutiveWins_StayAtMax.Visibility = selectionString == "ConsecutiveWins" ? Visibility.Visible : Visibility.Hidden;
            pLayPercentUpDown_StartingBalance.Visibility = selectionString == "LayPercentUpDown" ? Visibility.Visible : Visibility.Hidden;
            pLayPercentUpDown_StakePercent.Visibility = selectionString == "LayPercentUpDown" ? Visibility.Visible : Visibility.Hidden;
            pLayPercentUpDown_IfBetWins.Visibility = selectionString == "LayPercentUpDown" ? Visibility.Visible : Visibility.Hidden;
            pLayPercentUpDown_IfBetLoses.Visibility = selectionString == "LayPercentUpDown" ? Visibility.Visible : Visibility.Hidden;
            pOnePoint_StakePercentage.Visibility = selectionString == "OnePoint" ? Visibility.Visible : Visibility.Hidden;
            pOnePoint_UseFixedPercentage.Visibility = selectionString == "OnePoint" ? Visibility.Visible : Visibility.Hidden;
            pProConservative_Target.Visibility = selectionString == "ProConservative" ? Visibility.Visible : Visibility.Hidden;
            pProConservative_Divisor.Visibility = selectionString == "ProConservative" ? Visibility.Visible : Visibility.Hidden;
            pProConservative_TLMultiplier.Visibility = selectionString == "ProConservative" ? Visibility.Visible : Visibility.Hidden;
            pProConservative_TLDivideBy4.Visibility = selectionString == "ProConservative" ? Visibility.Visible : Visibility.Hidden;
            pProConservative_MaxSeriesProfit.Visibility = selectionString == "ProConservative" ? Visibility.Visible : Visibility.Hidden;
            pProConservative_MinStake.Visibility = selectionString == "ProConservative" ? Visibility.Visible : Visibility.Hidden;
            pProConservative_MaxStake.Visibility = selectionString == "ProConservative" ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Shows the panels for the chosen selection option. pFsFavs appears for six options and
        /// pFsExcFavs for four of them: Manual Selection and the three Trap/SaddleCloth options.
        /// Each remaining panel belongs to one option, so "Order Selection" shows only pOsOrders,
        /// and "Last Trap/SaddleCloth Selection" shows pFsFavs, pFsExcFavs, pWaitForTwoInRow and
        /// pFirstTrapWin. A value must be selected when this runs.
        /// </summary>
        private void SelectionOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedSelectionCombo = sender as RadComboBox;
            var selectionString = selectedSelectionCombo.SelectedValue.ToString();
            pFsFavs.Visibility = selectionString == "Favourite Selection" || selectionString == "Manual Selection" || selectionString == "Money% Selection" || selectionString == "Trap/SaddleCloth Sequence" || selectionString == "Multiple Trap/SaddleCloth Selection" || selectionString == "Last Trap/SaddleCloth Selection" ? Visibility.Visible : Visibility.Hidden;
            pFsExcFavs.Visibility = selectionString == "Manual Selection" || selectionString == "Trap/SaddleCloth Sequence" || selectionString == "Multiple Trap/SaddleCloth Selection" || selectionString == "Last Trap/SaddleCloth Selection" ? Visibility.Visible : Visibility.Hidden;
            pOsOrders.Visibility = selectionString == "Order Selection" ? Visibility.Visible : Visibility.Hidden;
            pOsTrapStallSequence.Visibility = selectionString == "Trap/SaddleCloth Sequence" ? Visibility.Visible : Visibility.Hidden;
            pOsTrapStallCurrentSequence.Visibility = selectionString == "Trap/SaddleCloth Sequence" ? Visibility.Visible : Visibility.Hidden;
            pOsFavouriteSequence.Visibility = selectionString == "Favourite Sequence" ? Visibility.Visible : Visibility.Hidden;
            pOsFavouriteCurrentSequence.Visibility = selectionString == "Favourite Sequence" ? Visibility.Visible : Visibility.Hidden;
            pMultipleTrapStall.Visibility = selectionString == "Multiple Trap/SaddleCloth Selection" ? Visibility.Visible : Visibility.Hidden;
            pWaitForTwoInRow.Visibility = selectionString == "Last Trap/SaddleCloth Selection" ? Visibility.Visible : Visibility.Hidden;
            pFirstTrapWin.Visibility = selectionString == "Last Trap/SaddleCloth Selection" ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Like the other DropDownClosed handlers here, puts the box back on its first item
        /// whatever was picked while it was open. sender must be a RadComboBox.
        /// </summary>
        private void CountryRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }
        private void MarketTypeRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }
        private void EventTypeRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }
        private void FsFavsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }
        private void FsExcFavsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }
        private void OsOrdersRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }
        /// <summary>
        /// The quick-select box also saves MarketSettings after the reset; the other DropDownClosed
        /// handlers only reset.
        /// </summary>
        private void QuickSelectTypeRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;

            MainViewModel.MarketSettings.SaveSettings();
        }

        private void EventTypeMarketsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        private void CountryCodeMarketsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        private void EventNameMarketsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        private void MarketTypeRCMarketsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        private void RaceVenueMarketsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        private void RaceNameMarketsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        private void RaceNumberMarketsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        private void CompetitionMarketsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        private void MarketTypeFBMarketsRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Finds the first property grid presenter in the visual tree and turns off its horizontal
        /// scroll bar. If the template has not yet produced a presenter or a scroll viewer, nothing
        /// changes.
        /// </summary>
        private void propertyGridEventSettings_Loaded(object sender, RoutedEventArgs e)
        {
            var propertyGridPresenter = propertyGridEventSettings.ChildrenOfType<Telerik.Windows.Controls.Data.PropertyGrid.PropertyGridPresenter>().FirstOrDefault();

            if (propertyGridPresenter != null)
            {
                var scrollViewer = propertyGridPresenter.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                if (scrollViewer != null)
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
        }
        /// <summary>
        /// Same steps as propertyGridEventSettings_Loaded, applied to the quick-select property
        /// grid.
        /// </summary>
        private void propertyGridQuickSelectSettings_Loaded(object sender, RoutedEventArgs e)
        {
            var propertyGridPresenter = propertyGridQuickSelectSettings.ChildrenOfType<Telerik.Windows.Controls.Data.PropertyGrid.PropertyGridPresenter>().FirstOrDefault();

            if (propertyGridPresenter != null)
            {
                var scrollViewer = propertyGridPresenter.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                if (scrollViewer != null)
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
        }

        /// <summary>
        /// Only the MarketStartTime column is changed: its field filter editor takes both date and
        /// time. The editor for that column must be a RadDateTimePicker.
        /// </summary>
        private void MarketsRadGridView_FieldFilterEditorCreated(object sender, EditorCreatedEventArgs e)
        {
            if (e.Column.UniqueName == "MarketStartTime")
            {
                (e.Editor as RadDateTimePicker).InputMode = Telerik.Windows.Controls.InputMode.DateTimePicker;
            }
        }

        /// <summary>
        /// While the drop-down is closed, any change of selection is pushed back to the first item,
        /// as the DropDownClosed handlers do on closing; while it is open the change is left alone.
        /// If the index changes, the reset raises SelectionChanged again, and that second pass sets
        /// the same index, which changes nothing.
        /// </summary>
        private void EventTypeMarketsRadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lookUpCombo = sender as RadComboBox;
            if (!lookUpCombo.IsDropDownOpen)
            {
                lookUpCombo.SelectedIndex = 0;
            }
        }

        private void CountryCodeMarketsRadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lookUpCombo = sender as RadComboBox;
            if (!lookUpCombo.IsDropDownOpen)
            {
                lookUpCombo.SelectedIndex = 0;
            }
        }

        private void EventNameMarketsRadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lookUpCombo = sender as RadComboBox;
            if (!lookUpCombo.IsDropDownOpen)
            {
                lookUpCombo.SelectedIndex = 0;
            }
        }

        private void MarketTypeRCMarketsRadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lookUpCombo = sender as RadComboBox;
            if (!lookUpCombo.IsDropDownOpen)
            {
                lookUpCombo.SelectedIndex = 0;
            }
        }

        private void RaceVenueMarketsRadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lookUpCombo = sender as RadComboBox;
            if (!lookUpCombo.IsDropDownOpen)
            {
                lookUpCombo.SelectedIndex = 0;
            }
        }

        private void RaceNameMarketsRadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lookUpCombo = sender as RadComboBox;
            if (!lookUpCombo.IsDropDownOpen)
            {
                lookUpCombo.SelectedIndex = 0;
            }
        }

        private void RaceNumberMarketsRadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lookUpCombo = sender as RadComboBox;
            if (!lookUpCombo.IsDropDownOpen)
            {
                lookUpCombo.SelectedIndex = 0;
            }
        }

        private void MarketTypeFBMarketsRadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lookUpCombo = sender as RadComboBox;
            if (!lookUpCombo.IsDropDownOpen)
            {
                lookUpCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Applies a stored layout. The docking layout is loaded from its string, then each grid
        /// takes its saved PersistenceManager state when that string is not null or empty;
        /// otherwise the grid keeps its current state. The docking string has no such check and
        /// must hold a valid layout. The method ends by loading the palette for currentTheme and
        /// rebuilding the merged dictionaries, the same steps as ChangeTheme.
        /// </summary>
        private void UpdateLayout(LayoutSettingVariables layoutSettings)
        {
            // The string is turned back into bytes as UTF-8, the encoding the StreamReader in
            // SaveLayout reads with by default.
            var layoutDocking = new MemoryStream(Encoding.UTF8.GetBytes(layoutSettings.LayoutDocking));
            radDocking1.LoadLayout(layoutDocking);
            PersistenceManager persistenceManager = new PersistenceManager();

            if (!string.IsNullOrEmpty(layoutSettings.EventsGridView))
            {
                var eventsGridView = new MemoryStream(Encoding.UTF8.GetBytes(layoutSettings.EventsGridView));
                persistenceManager.Load(EventsRadGridView, eventsGridView);
            }

            if (!string.IsNullOrEmpty(layoutSettings.LiveGridView))
            {
                var liveGridView = new MemoryStream(Encoding.UTF8.GetBytes(layoutSettings.LiveGridView));
                persistenceManager.Load(LiveRadGridView, liveGridView);
            }

            if (!string.IsNullOrEmpty(layoutSettings.MarketsGridView))
            {
                var marketsGridView = new MemoryStream(Encoding.UTF8.GetBytes(layoutSettings.MarketsGridView));
                persistenceManager.Load(MarketsRadGridView, marketsGridView);
            }

            if (!string.IsNullOrEmpty(layoutSettings.CurrentOrdersGridView))
            {
                var currentOrdersGridView = new MemoryStream(Encoding.UTF8.GetBytes(layoutSettings.CurrentOrdersGridView));
                persistenceManager.Load(CurrentOrdersRadGridView, currentOrdersGridView);
            }

            if (!string.IsNullOrEmpty(layoutSettings.ClearedOrdersGridView))
            {
                var clearedOrdersGridView = new MemoryStream(Encoding.UTF8.GetBytes(layoutSettings.ClearedOrdersGridView));
                persistenceManager.Load(ClearedOrdersRadGridView, clearedOrdersGridView);
            }

            if (!string.IsNullOrEmpty(layoutSettings.MarketEventsGridView))
            {
                var marketEventsGridView = new MemoryStream(Encoding.UTF8.GetBytes(layoutSettings.MarketEventsGridView));
                persistenceManager.Load(MarketEventsRadGridView, marketEventsGridView);
            }

            if (!string.IsNullOrEmpty(layoutSettings.ConditionsGridView))
            {
                var conditionsGridView = new MemoryStream(Encoding.UTF8.GetBytes(layoutSettings.ConditionsGridView));
                persistenceManager.Load(ConditionsRadGridView, conditionsGridView);
            }

            if (!string.IsNullOrEmpty(layoutSettings.SystemPerformanceGridView))
            {
                var systemPerformanceGridView = new MemoryStream(Encoding.UTF8.GetBytes(layoutSettings.SystemPerformanceGridView));
                persistenceManager.Load(SystemPerformanceRadGridView, systemPerformanceGridView);
            }
            switch (currentTheme)
            {
                case ViewModels.ThemeName.Light:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Light);
                    break;
                case ViewModels.ThemeName.Blue:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Blue);
                    break;
                default:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Dark);
                    break;
            }
            Application.Current.Resources.MergedDictionaries.Clear();
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/BetBotPro;component/Views/MainRadWindowDictionary.xaml", UriKind.RelativeOrAbsolute) });
        }

        /// <summary>
        /// Applies the layout stored for this instance.
        /// </summary>
        private void LayoutOnLoad()
        {
            LayoutSettingVariables layoutSettings = new LayoutSettings().GetLayoutSettings(instanceName);
            UpdateLayout(layoutSettings);
        }

        /// <summary>
        /// Asks LayoutSettings for the default layout of this instance and applies it. It runs at
        /// start when the NewsPane check fails, and through ResetLayoutAction.
        /// </summary>
        private void ResetLayout()
        {
            LayoutSettingVariables layoutSettings = new LayoutSettings().ResetLayoutSettings(instanceName);
            UpdateLayout(layoutSettings);
        }

        /// <summary>
        /// Alert for a bet that cannot be placed, built from the runner, market id, side, price and
        /// size of betToPlace. ShowDuration is in milliseconds, so the alert stays 30 seconds.
        /// </summary>
        private void BetNotAllowedAlert(BetToPlace betToPlace)
        {
            radDesktopAlertManager.ShowAlert(new DesktopAlertParameters
            {
                Header = "Bet Not Allowed",
                Content = $"Bet cannot be placed for Runner: {betToPlace.RunnerName} Market: {betToPlace.MarketId} Side: {betToPlace.Side} Price: {betToPlace.Price} Size: {betToPlace.Size}",
                Icon = new Image
                {
                    Source = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Content/Other/alert-circle-outline.png") as ImageSource,
                    Width = 48,
                    Height = 48
                },
                IconColumnWidth = 48,
                IconMargin = new Thickness(10, 0, 20, 0),
                ShowDuration = 30000
            }, true);
        }

        /// <summary>
        /// General alert with the given header and message, shown for 30 seconds with the same icon
        /// and spacing as the other alerts.
        /// </summary>
        private void DesktopAlert(string header, string message)
        {
            radDesktopAlertManager.ShowAlert(new DesktopAlertParameters
            {
                Header = header,
                Content = message,
                Icon = new Image
                {
                    Source = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Content/Other/alert-circle-outline.png") as ImageSource,
                    Width = 48,
                    Height = 48
                },
                IconColumnWidth = 48,
                IconMargin = new Thickness(10, 0, 20, 0),
                ShowDuration = 30000
            }, true);
        }

        /// <summary>
        /// Same as DesktopAlert except that ShowDuration is 120000 ms, so a stop-condition alert
        /// stays two minutes, four times as long.
        /// </summary>
        private void DesktopStopConditionAlert(string header, string message)
        {
            radDesktopAlertManager.ShowAlert(new DesktopAlertParameters
            {
                Header = header,
                Content = message,
                Icon = new Image
                {
                    Source = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Content/Other/alert-circle-outline.png") as ImageSource,
                    Width = 48,
                    Height = 48
                },
                IconColumnWidth = 48,
                IconMargin = new Thickness(10, 0, 20, 0),
                ShowDuration = 120000
            }, true);
        }

        /// <summary>
        /// Builds a zip of the data path's subfolders at a file the user picks. The default name
        /// carries the UTC time as yyyyMMdd_HHmmss. A screenshot is saved first, every subfolder is
        /// copied into a DebugPackage folder, any EBWebView folder in the copy is removed, and the
        /// copy is zipped to the chosen file and then deleted. Cancelling the dialog does nothing;
        /// any other error is logged and ends the method.
        /// </summary>
        private void CreateDebugPackage()
        {
            try
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.FileName = string.Format("DebugPackage_{0:yyyyMMdd_HHmmss}.zip", DateTime.UtcNow);
                saveFileDialog.Filter = "Zip files (*.zip)|*.zip|All files (*.*)|*.*";
                var result = saveFileDialog.ShowDialog();
                if (result == true)
                {
                    // The screenshot is saved before the copy starts, with DebugPackageImage.png
                    // as its file name.
                    ScreenCaptureWindow("DebugPackageImage.png");
                    var filePath = saveFileDialog.FileName;
                    var dataPath = BetBotProVersion.BetBotProPath;
                    var debugPackagePath = Path.Combine(dataPath, "DebugPackage");
                    // A leftover DebugPackage folder is deleted before the subfolders are listed,
                    // so an old package is not copied into the new one.
                    if (Directory.Exists(debugPackagePath))
                    {
                        Directory.Delete(debugPackagePath, true);
                    }
                    DirectoryInfo directory = new DirectoryInfo(BetBotProVersion.BetBotProPath);
                    // Only subfolders of the data path are copied; files lying directly in it are
                    // not. The listing is an array taken once, so folders that the copy creates
                    // are not visited.
                    foreach (DirectoryInfo subDir in directory.GetDirectories())
                    {
                        // Swaps the data path prefix for the package path, so <data>\Logs becomes
                        // <data>\DebugPackage\Logs. Replace changes every occurrence of the data
                        // path text in the full name.
                        var newSubDir = subDir.FullName.Replace(dataPath, debugPackagePath);
                        CopyDir.Copy(subDir.FullName, newSubDir);
                    }
                    // WebView2 keeps its browser profile in folders named EBWebView, and these are
                    // removed from the copy. A failure here is logged without stopping the zip.
                    try
                    {
                        var dirsToDelete = Directory.GetDirectories(debugPackagePath, "EBWebView", SearchOption.AllDirectories);
                        foreach (var dir in dirsToDelete)
                        {
                            Directory.Delete(dir, true);
                        }
                    }
                    catch(Exception ex)
                    {
                        NLog.Log(LogLevel.Error, ex);
                    }
                    
                    // If no subfolder was copied, the package folder does not exist, this call
                    // throws, and the outer catch logs it. Otherwise the temporary copy is removed
                    // after zipping.
                    ZipFile.CreateFromDirectory(debugPackagePath, filePath);
                    if (Directory.Exists(debugPackagePath))
                    {
                        Directory.Delete(debugPackagePath, true);
                    }
                }
            }
            catch(Exception ex)
            {
                NLog.Log(LogLevel.Error, ex);
            }
        }

        /// <summary>
        /// Renders the whole window into a PNG under AppDataPath\ScreenCapture. The file is named
        /// with the local time as yyyyMMdd_HHmmssfff, a space, and the given file name, or
        /// "Image.png" when none is given. Errors are logged and swallowed.
        /// </summary>
        private void ScreenCaptureWindow(string filename = "")
        {
            try
            {
                if (string.IsNullOrEmpty(filename))
                {
                    filename = "Image.png";
                }
                var appDataPath = BetBotProVersion.AppDataPath;
                var dataPath = Path.Combine(appDataPath, $"ScreenCapture\\");
                if (!Directory.Exists(dataPath))
                {
                    Directory.CreateDirectory(dataPath);
                }
                var filenameWithPath = Path.Combine(dataPath, DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + " " + filename);

                // The bitmap is ActualWidth by ActualHeight pixels at 96 DPI, matching the
                // window's size in device-independent units. Convert.ToInt32 rounds halves to
                // even, so 1023.5 becomes 1024 and 1022.5 becomes 1022.
                int fullHeight = Convert.ToInt32(ActualHeight);
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(Convert.ToInt32(ActualWidth), fullHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                renderTargetBitmap.Render(this);
                PngBitmapEncoder pngImage = new PngBitmapEncoder();
                pngImage.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

                using (Stream fileStream = System.IO.File.Create(filenameWithPath))
                {
                    pngImage.Save(fileStream);
                }
            }
            catch(Exception ex)
            {
                NLog.Log(LogLevel.Error, ex);
            }
        }

        /// <summary>
        /// Writes eight grids to one workbook, one sheet each in a fixed order. The Results sheet
        /// comes from the view model's cleared-order data rather than from the grid, and each grid
        /// first gets a layout pass from PrepareForExport. With useSaveFileDialog the user picks
        /// the file, default ExcelExport.xlsx, and cancelling writes nothing; otherwise the file
        /// goes under AppDataPath\ExcelExport. The markets grid is not exported. Errors are logged
        /// and swallowed, and a failing sheet ends the whole export.
        /// </summary>
        private void ExcelExport(bool useSaveFileDialog)
        {
            try
            {
                PrepareForExport(EventsRadGridView);
                PrepareForExport(LiveRadGridView);
                PrepareForExport(CurrentOrdersRadGridView);
                PrepareForExport(ClearedOrdersRadGridView);
                PrepareForExport(SystemPerformanceRadGridView);
                PrepareForExport(ConditionsRadGridView);
                PrepareForExport(MarketEventsRadGridView);
                PrepareForExport(CycleSimLiveRadGridView);

                if (useSaveFileDialog)
                {
                    SaveFileDialog sfd = new SaveFileDialog();

                    // Set file name
                    sfd.FileName = "ExcelExport.xlsx";

                    // Set filter for file extension and default file extension
                    sfd.Filter = "Excel (*.xlsx)|*.xlsx|All files (*.*)|*.*";

                    // Set title for dialog window
                    sfd.Title = "Export Data to Excel";

                    // Show save file dialog box
                    Nullable<bool> result = sfd.ShowDialog();

                    // Process save file dialog box results
                    if (result == true)
                    {
                        Workbook wb = new Workbook();

                        ExportSheet(wb, EventsRadGridView, "Events");
                        ExportSheet(wb, LiveRadGridView, "Live Data");
                        ExportSheet(wb, CurrentOrdersRadGridView, "Current Orders");
                        ExportResults(wb, ClearedOrdersRadGridView, "Results");
                        ExportSheet(wb, SystemPerformanceRadGridView, "System Performance");
                        ExportSheet(wb, ConditionsRadGridView, "NoBet Reasons");
                        ExportSheet(wb, MarketEventsRadGridView, "Event Log");
                        ExportSheet(wb, CycleSimLiveRadGridView, "Cycle Sim Live");

                        // FileMode.Create overwrites an existing file of the same name.
                        IWorkbookFormatProvider formatProvider = new XlsxFormatProvider();
                        using (FileStream output = new FileStream(sfd.FileName, FileMode.Create))
                        {
                            formatProvider.Export(wb, output);
                        }
                    }
                }
                else
                {
                    var dataPath = Path.Combine(BetBotProVersion.AppDataPath, $"ExcelExport");
                    if (!Directory.Exists(dataPath))
                    {
                        Directory.CreateDirectory(dataPath);
                    }

                    // Local time with a trailing underscore, so the file is named
                    // <yyyyMMddHHmmss>_ExcelExport.xlsx.
                    var currentTime = DateTime.Now.ToString("yyyyMMddHHmmss_");
                    var filename = currentTime + "ExcelExport.xlsx";

                    var fileNamePath = Path.Combine(dataPath, filename);
                    Workbook wb = new Workbook();

                    ExportSheet(wb, EventsRadGridView, "Events");
                    ExportSheet(wb, LiveRadGridView, "Live Data");
                    ExportSheet(wb, CurrentOrdersRadGridView, "Current Orders");
                    ExportResults(wb, ClearedOrdersRadGridView, "Results");
                    ExportSheet(wb, SystemPerformanceRadGridView, "System Performance");
                    ExportSheet(wb, ConditionsRadGridView, "NoBet Reasons");
                    ExportSheet(wb, MarketEventsRadGridView, "Event Log");
                    ExportSheet(wb, CycleSimLiveRadGridView, "Cycle Sim Live");

                    IWorkbookFormatProvider formatProvider = new XlsxFormatProvider();
                    using (FileStream output = new FileStream(fileNamePath, FileMode.Create))
                    {
                        formatProvider.Export(wb, output);
                    }
                }
            }
            catch(Exception ex)
            {
                NLog.Log(LogLevel.Error, ex);
            }
        }

        /// <summary>
        /// Gives a grid that has never been laid out, with both actual dimensions zero, a size by
        /// running measure, arrange and UpdateLayout. It uses the explicit Width and Height when
        /// positive, else 500 by 300; an unset Width is NaN, which fails the &gt; 0 test, so it
        /// also becomes 500. A grid with any non-zero actual size is left as it is.
        /// </summary>
        private static void PrepareForExport(FrameworkElement element)
        {
            if (element.ActualWidth == 0d && element.ActualHeight == 0d)
            {
                double tempWidth = element.Width > 0d ? element.Width : 500;
                double tempHeight = element.Height > 0d ? element.Height : 300;
                element.Measure(Size.Empty);
                element.Measure(new Size(tempWidth, tempHeight));
                element.Arrange(new Rect(0, 0, tempWidth, tempHeight));
                element.UpdateLayout();
            }
        }

        /// <summary>
        /// Adds a sheet named sheetName. Row 0 holds each bound column's Header text, with
        /// Back1Price and Lay1Price written as BackPrice and LayPrice. Each later row is one item
        /// of gridView.Items, and the cell column equals the grid column index, so a column that is
        /// not bound leaves an empty spreadsheet column.
        /// </summary>
        private void ExportSheet(Workbook wb, RadGridView gridView, string sheetName)
        {
            Worksheet ws = wb.Worksheets.Add();
            ws.Name = sheetName;

            for (int i = 0; i < gridView.Columns.Count; i++)
            {
                var c = gridView.Columns[i] as GridViewBoundColumnBase;
                if (c != null)
                {
                    var val = "";
                    if(c.UniqueName == "Back1Price")
                    {
                        val = "BackPrice";
                    }
                    else if( c.UniqueName == "Lay1Price")
                    {
                        val = "LayPrice";
                    }
                    else
                    {
                        val = c.Header.ToString();
                    }
                    ws.Cells[0, i].SetValue(val);
                }
            }

            for (int i = 0; i < gridView.Items.Count; i++)
            {
                for (int y = 0; y < gridView.Columns.Count; y++)
                {
                    var c = gridView.Columns[y] as GridViewBoundColumnBase;
                    if (c != null)
                    {
                        // string.Format turns a null value into an empty string. Text containing
                        // "Imaging.BitmapImage" is left out, so image cells stay empty.
                        var val = string.Format("{0}", c.GetValueForItem(gridView.Items[i]));
                        if (!val.Contains("Imaging.BitmapImage"))
                        {
                            bool errorParsingString = false;
                            try
                            {
                                // SetValue with a string interprets the text the way typed input
                                // is read, so numbers become numbers. If that throws, the text is
                                // logged and written again with the "@" text format, so it is kept
                                // as plain text.
                                ws.Cells[i + 1, y].SetValue(val);
                            }
                            catch(Exception ex)
                            {
                                errorParsingString = true;
                                NLog.Log(LogLevel.Info, "Error parsing string:" + val);
                                NLog.Log(LogLevel.Error, ex);
                            }
                            if (errorParsingString)
                            {
                                ws.Cells[i + 1, y].SetFormat(new CellValueFormat("@"));
                                ws.Cells[i + 1, y].SetValue(val);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the Results sheet from mainViewModel's cleared-order list instead of the grid's
        /// items, so every cleared order is written, whatever the grid's filters show. Headers are
        /// column UniqueNames, and each value is read by reflection from the ClearedOrderData
        /// property of that name, so each bound column's UniqueName must name a public property of
        /// ClearedOrderData. An empty list gives a sheet with headers only.
        /// </summary>
        private void ExportResults(Workbook wb, RadGridView gridView, string sheetName)
        {
            Worksheet ws = wb.Worksheets.Add();
            ws.Name = sheetName;
            List<ClearedOrderData> clearedOrdersList = mainViewModel.GetClearedOrderDataList();
            List<string> columnList = new List<string>();
            for (int i = 0; i < gridView.Columns.Count; i++)
            {
                var c = gridView.Columns[i] as GridViewBoundColumnBase;
                if (c != null)
                {
                    var headerCaption = c.UniqueName;
                    ws.Cells[0, i].SetValue(headerCaption);
                    columnList.Add(headerCaption);
                }
            }
            if (clearedOrdersList.Count > 0)
            {
                for (int i = 0; i < clearedOrdersList.Count; i++)
                {
                    for (int y = 0; y < columnList.Count; y++)
                    {
                        var fieldName = columnList[y];
                        // GetProperty finds the public property whose name matches exactly; the
                        // value then gets the same image skip and text-format fallback as
                        // ExportSheet.
                        var val = string.Format("{0}", clearedOrdersList[i].GetType().GetProperty(fieldName).GetValue(clearedOrdersList[i]));
                        if (!val.Contains("Imaging.BitmapImage"))
                        {
                            bool errorParsingString = false;
                            try
                            {
                                ws.Cells[i + 1, y].SetValue(val);
                            }
                            catch (Exception ex)
                            {
                                errorParsingString = true;
                                NLog.Log(LogLevel.Info, "Error parsing string:" + val);
                                NLog.Log(LogLevel.Error, ex);
                            }
                            if (errorParsingString)
                            {
                                ws.Cells[i + 1, y].SetFormat(new CellValueFormat("@"));
                                ws.Cells[i + 1, y].SetValue(val);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serialises the docking layout and the saved state of eight grids into strings, stores
        /// them for this instance through LayoutSettings, and starts an application-settings save.
        /// It returns at once when there is no view model. It runs on every size and location
        /// change, so it writes often. The Cycle Sim Live grid is exported to Excel but its state
        /// is not saved here.
        /// </summary>
        private void SaveLayout()
        {
            if(MainViewModel == null)
            {
                return;
            }
            LayoutSettingVariables lsv = new LayoutSettingVariables();
            using (MemoryStream ms = new MemoryStream())
            {
                radDocking1.SaveLayout(ms);
                // The stream is rewound after radDocking1 wrote to it, so the reader starts at the
                // beginning.
                ms.Position = 0;
                StreamReader reader = new StreamReader(ms);
                lsv.LayoutDocking = reader.ReadToEnd();
            }
            PersistenceManager pm = new PersistenceManager();
            // PersistenceManager.Save returns a stream of the grid's state, and each stream is
            // read to the end into its string field.
            StreamReader streamReader = new StreamReader(pm.Save(EventsRadGridView));
            lsv.EventsGridView = streamReader.ReadToEnd();
            streamReader = new StreamReader(pm.Save(LiveRadGridView));
            lsv.LiveGridView = streamReader.ReadToEnd();
            streamReader = new StreamReader(pm.Save(MarketsRadGridView));
            lsv.MarketsGridView = streamReader.ReadToEnd();
            streamReader = new StreamReader(pm.Save(CurrentOrdersRadGridView));
            lsv.CurrentOrdersGridView = streamReader.ReadToEnd();
            streamReader = new StreamReader(pm.Save(ClearedOrdersRadGridView));
            lsv.ClearedOrdersGridView = streamReader.ReadToEnd();
            streamReader = new StreamReader(pm.Save(MarketEventsRadGridView));
            lsv.MarketEventsGridView = streamReader.ReadToEnd();
            streamReader = new StreamReader(pm.Save(ConditionsRadGridView));
            lsv.ConditionsGridView = streamReader.ReadToEnd();
            streamReader = new StreamReader(pm.Save(SystemPerformanceRadGridView));
            lsv.SystemPerformanceGridView = streamReader.ReadToEnd();


            // Stored under instanceName, the same key LayoutOnLoad and ResetLayout read with.
            new LayoutSettings().SaveLayoutSettings(lsv, instanceName);
#pragma warning disable 4014
            MainViewModel.ApplicationSettings.SaveSettings();
#pragma warning restore 4014
        }

        /// <summary>
        /// true shows the getting-started window, creating it on first use and reusing that
        /// instance afterwards; false closes it if one exists.
        /// </summary>
        private void WizardsGettingStarted(bool isVisible)
        {
            if (isVisible)
            {
                if (wizardsGettingStarted == null)
                {
                    wizardsGettingStarted = new GettingStartedWindow();
                }
                wizardsGettingStarted.Show();
            }
            else
            {
                if (wizardsGettingStarted != null)
                {
                    wizardsGettingStarted.Close();
                }
            }
        }

        /// <summary>
        /// Runs before the window closes, and during a rebuild it returns at once. Otherwise the
        /// getting-started window is closed, and unless CloseWindow or a rebuild asked for the
        /// close, the user is asked to confirm. Yes saves layout, application, market and system
        /// settings, closes all alerts, updates this instance through UpdateInstance and closes the
        /// model. No, or closing the dialog without an answer, sets e.Cancel so the window stays
        /// open. Errors are logged and swallowed.
        /// </summary>
        private void RadWindow_PreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            try
            {
                if (isResetting)
                {
                    return;
                }
                if (wizardsGettingStarted != null)
                {
                    wizardsGettingStarted.Close();
                }
                if (!programmaticallyCloseForm)
                {
                    // The dialog's Closed callback receives the answer: DialogResult true means
                    // Yes, false means No, and null means the dialog was closed without a choice.
                    RadWindow.Confirm(new DialogParameters
                    {
                        Content = "Are you sure you want to close BetBotPro?",
                        Owner = this,
                        Closed = delegate (object s, WindowClosedEventArgs args)
                        {
                            if (args.DialogResult.HasValue)
                            {
                                if (args.DialogResult.Value)
                                {
                                    SaveLayout();
#pragma warning disable 4014
                                    MainViewModel.ApplicationSettings.SaveSettings();
#pragma warning restore 4014
#pragma warning disable 4014
                                    // Market settings are saved with true here, unlike the plain
                                    // save in DisposeAndRetainUser.
                                    mainViewModel.MarketSettings.SaveSettings(true);
#pragma warning restore 4014
                                    mainViewModel.SystemSettings.Save();
                                    radDesktopAlertManager.CloseAllAlerts(false);
                                    new InstanceSettings().UpdateInstance(instanceName, true);
                                    mainViewModel.Model.Close();
                                }
                                else
                                {
                                    e.Cancel = true;
                                }
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        }
                    });
                }
            }
            catch(Exception ex)
            {
                NLog.Log(LogLevel.Error, ex);
            }
        }

        private void RadWindow_Closed(object sender, WindowClosedEventArgs e)
        {
        }

        /// <summary>
        /// Cells of the live grid never enter edit mode, because every begin-edit is cancelled.
        /// Instead, an edit gesture on the column at index 4 of the Columns collection sets up a
        /// manual Back bet for that row, index 5 sets up a Lay bet, and any other column does
        /// nothing. The row item must be a LiveData.
        /// </summary>
        private void LiveRadGridView_BeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            e.Cancel = true;
            int columnIndexOfSelectedCell = LiveRadGridView.Columns.IndexOf(LiveRadGridView.CurrentCell.Column);
            var liveData = (LiveData)LiveRadGridView.CurrentCell.ParentRow.Item;
            if (columnIndexOfSelectedCell == 4)
            {
                MainViewModel.SetupManualBetFromCellClick("Back", liveData);
            }
            else if (columnIndexOfSelectedCell == 5)
            {
                MainViewModel.SetupManualBetFromCellClick("Lay", liveData);
            }
        }

        private void MultipleTrapStallRadComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RadComboBox radComboBox = sender as RadComboBox;
            radComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// A value of 0 is shown as an empty box by setting Value to null. That raises ValueChanged
        /// again with a null NewValue, which does not equal 0, so the handler stops there.
        /// </summary>
        private void RadNumericUpDown_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            if (e.NewValue == 0)
            {
                (sender as RadNumericUpDown).Value = null;
            }
        }

        /// <summary>
        /// Closes without the confirmation dialog, and RadWindow_PreviewClosed then skips its saves
        /// too.
        /// </summary>
        private void CloseWindow()
        {
            programmaticallyCloseForm = true;
            Close();
        }

        /// <summary>
        /// Clears the flag so the close goes through the confirmation dialog and its saves, even if
        /// an earlier call had set it.
        /// </summary>
        private void ManualLogout()
        {
            programmaticallyCloseForm = false;
            Close();
        }

        private void RadWindow_Initialized(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Size and location changes each save the whole layout; RadWindow_Loaded attaches both
        /// handlers.
        /// </summary>
        private void RadWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SaveLayout();
        }

        private void RadWindow_LocationChanged(object sender, EventArgs e)
        {
            SaveLayout();
        }

        /// <summary>
        /// Any check or uncheck of a tree checkbox sets the view model's flag, and the view model
        /// decides what it means.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            mainViewModel.TreeViewNodeCheckedChange = true;

        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            mainViewModel.TreeViewNodeCheckedChange = true;

        }

        /// <summary>
        /// Every text change copies the notes into the current system settings, refreshes the
        /// system combo so its items show the new text, and starts a save, so a save begins on each
        /// keystroke.
        /// </summary>
        private void TextrBoxSystemNotes_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainViewModel.SystemSettings.CurrentControlSettings.SystemNotes = TextrBoxSystemNotes.Text;
            RadComboBoxSelectSystem.Items.Refresh();
#pragma warning disable 4014
            MainViewModel.SystemSettings.Save();
#pragma warning restore 4014
        }

        /// <summary>
        /// Sizes the columns of the grid in the newly active pane; a null argument or a null pane
        /// is ignored.
        /// </summary>
        private void radDocking1_ActivePaneChanged(object sender, Telerik.Windows.Controls.Docking.ActivePangeChangedEventArgs e)
        {
            if(e == null || e.NewPane == null)
            {
                return;
            }
            ResizeGrid(e.NewPane.Name);
        }

        /// <summary>
        /// Maps a pane name to its grid and, when the grid has rows, queues two Render-priority
        /// dispatcher operations. The first sets every column to SizeToHeader and then Auto, so
        /// widths follow header and content. The second, queued after it at the same priority,
        /// fixes each column at its ActualWidth as a plain pixel width, so later content no longer
        /// resizes it. Seven pane names are handled; any other name, and any grid without rows,
        /// does nothing. Errors are logged.
        /// </summary>
        private void ResizeGrid(string gridPane)
        {
            try
            {
                if(gridPane == "EventsPane")
                {
                    if (EventsRadGridView.Items.Count > 0)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in EventsRadGridView.Columns)
                            {
                                column.Width = GridViewLength.SizeToHeader;
                                column.Width = GridViewLength.Auto;
                            }
                        }));

                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in EventsRadGridView.Columns)
                            {
                                column.Width = column.ActualWidth;
                            }
                        }));
                    }
                }else if(gridPane == "LiveDataPane")
                {
                    if (LiveRadGridView.Items.Count > 0)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in LiveRadGridView.Columns)
                            {
                                column.Width = GridViewLength.SizeToHeader;
                                column.Width = GridViewLength.Auto;
                            }
                        }));

                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in LiveRadGridView.Columns)
                            {
                                column.Width = column.ActualWidth;
                            }
                        }));
                    }
                }
                else if(gridPane == "CurrentOrdersPane")
                {
                    if (CurrentOrdersRadGridView.Items.Count > 0)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in CurrentOrdersRadGridView.Columns)
                            {
                                column.Width = GridViewLength.SizeToHeader;
                                column.Width = GridViewLength.Auto;
                            }
                        }));

                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in CurrentOrdersRadGridView.Columns)
                            {
                                column.Width = column.ActualWidth;
                            }
                        }));
                    }
                }
                else if(gridPane == "ResultsPane")
                {
                    if (ClearedOrdersRadGridView.Items.Count > 0)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in ClearedOrdersRadGridView.Columns)
                            {
                                column.Width = GridViewLength.SizeToHeader;
                                column.Width = GridViewLength.Auto;
                            }
                        }));

                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in ClearedOrdersRadGridView.Columns)
                            {
                                column.Width = column.ActualWidth;
                            }
                        }));
                    }
                }
                else if(gridPane == "SystemPerformancePane")
                {
                    if (SystemPerformanceRadGridView.Items.Count > 0)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in SystemPerformanceRadGridView.Columns)
                            {
                                column.Width = GridViewLength.SizeToHeader;
                                column.Width = GridViewLength.Auto;
                            }
                        }));

                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in SystemPerformanceRadGridView.Columns)
                            {
                                column.Width = column.ActualWidth;
                            }
                        }));
                    }
                }
                else if(gridPane == "EventLogPane")
                {
                    if (MarketEventsRadGridView.Items.Count > 0)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in MarketEventsRadGridView.Columns)
                            {
                                column.Width = GridViewLength.SizeToHeader;
                                column.Width = GridViewLength.Auto;
                            }
                        }));

                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in MarketEventsRadGridView.Columns)
                            {
                                column.Width = column.ActualWidth;
                            }
                        }));
                    }
                }
                else if(gridPane == "SystemConditionsPane")
                {
                    if (ConditionsRadGridView.Items.Count > 0)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in ConditionsRadGridView.Columns)
                            {
                                column.Width = GridViewLength.SizeToHeader;
                                column.Width = GridViewLength.Auto;
                            }
                        }));

                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            foreach (var column in ConditionsRadGridView.Columns)
                            {
                                column.Width = column.ActualWidth;
                            }
                        }));
                    }
                }
            }
            catch(Exception ex)
            {
                NLog.Log(LogLevel.Error, ex);
            }

        }

        /// <summary>
        /// Attaches the size and location handlers only once the window is loaded, after the
        /// constructor has applied the stored bounds, and then starts the news browser. As an async
        /// void event handler it does not catch a failure from InitializeAsync.
        /// </summary>
        private async void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.SizeChanged += RadWindow_SizeChanged;
            this.LocationChanged += RadWindow_LocationChanged;
            await InitializeAsync();
        }

        /// <summary>
        /// Creates a WebView2 environment whose user data folder is AppDataPath, and initialises
        /// the news browser with it before setting Source. Setting Source first would make the
        /// control start with a default environment instead.
        /// </summary>
        async Task InitializeAsync()
        {
            var userDataFolder = BetBotProVersion.AppDataPath;
            var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
            await wpfBrowserNews.EnsureCoreWebView2Async(environment);
            wpfBrowserNews.Source = new Uri("https://www.vendor.example/news.html");
        }
        private void wpfBrowserNews_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Applies filters given as JSON in the FilterSetting shape to the markets grid, replacing
        /// all current column filters, and logs the JSON.
        /// </summary>
        private void SetGridFilter(string filtersToDeserialize)
        {
            var savedSettings = JsonConvert.DeserializeObject<IEnumerable<FilterSetting>>(filtersToDeserialize);
            LoadColumnFilters2(MarketsRadGridView, savedSettings);
            NLog.Log(LogLevel.Info, "SetGridFilter " + filtersToDeserialize);
        }

        /// <summary>
        /// Returns the markets grid's column filters as JSON, the form that SetGridFilter and
        /// ApplySavedFilter read back.
        /// </summary>
        public string GetGridFilter()
        {
            return JsonConvert.SerializeObject(SaveColumnFilters(MarketsRadGridView));
        }

        /// <summary>
        /// Captures each column filter of the grid as a FilterSetting: the column's unique name,
        /// its selected distinct values, the logical operator, and Filter1 and Filter2 only when
        /// active, otherwise left null. Descriptors that are not column filters are skipped.
        /// Serialised, an EventType filter on "Soccer" becomes one object with ColumnUniqueName
        /// "EventType", SelectedDistinctValues ["Soccer"], null Filter1 and Filter2, and the
        /// operator as its enum number.
        /// </summary>
        public static IEnumerable<FilterSetting> SaveColumnFilters(GridViewDataControl grid)
        {
            IList<FilterSetting> columnFilterSettings = new List<FilterSetting>();

            foreach (IFilterDescriptor filter in grid.FilterDescriptors)
            {
                IColumnFilterDescriptor columnFilter = filter as IColumnFilterDescriptor;
                if (columnFilter != null)
                {
                    var filterSetting = new FilterSetting();
                    filterSetting.ColumnUniqueName = columnFilter.Column.UniqueName;
                    // AddRange copies the distinct values present now, so later changes to the
                    // grid do not alter this setting.
                    filterSetting.SelectedDistinctValues.AddRange(columnFilter.DistinctFilter.DistinctValues);

                    if (columnFilter.FieldFilter.Filter1.IsActive)
                    {
                        filterSetting.Filter1 = new FilterDescriptorProxy();
                        filterSetting.Filter1.Operator = columnFilter.FieldFilter.Filter1.Operator;
                        filterSetting.Filter1.Value = columnFilter.FieldFilter.Filter1.Value;
                        filterSetting.Filter1.IsCaseSensitive = columnFilter.FieldFilter.Filter1.IsCaseSensitive;
                    }

                    filterSetting.FieldFilterLogicalOperator = columnFilter.FieldFilter.LogicalOperator;

                    if (columnFilter.FieldFilter.Filter2.IsActive)
                    {
                        filterSetting.Filter2 = new FilterDescriptorProxy();
                        filterSetting.Filter2.Operator = columnFilter.FieldFilter.Filter2.Operator;
                        filterSetting.Filter2.Value = columnFilter.FieldFilter.Filter2.Value;
                        filterSetting.Filter2.IsCaseSensitive = columnFilter.FieldFilter.Filter2.IsCaseSensitive;
                    }

                    columnFilterSettings.Add(filterSetting);
                }
            }

            return columnFilterSettings;
        }

        /// <summary>
        /// Replaces the filters of the markets grid with savedSettings in one batch. Notifications
        /// are suspended, every column of MarketsRadGridView is cleared, and each setting's
        /// distinct values and field filters are written to the column with its unique name; the
        /// resume then applies all of it in one refilter. Every caller in this class passes
        /// MarketsRadGridView, and every ColumnUniqueName must name an existing column. After a
        /// JSON round trip, object values come back as the JSON types Newtonsoft picks, such as
        /// long for whole numbers.
        /// </summary>
        public void LoadColumnFilters2(RadGridView grid, IEnumerable<FilterSetting> savedSettings)
        {
            grid.FilterDescriptors.SuspendNotifications();

            foreach (var col in MarketsRadGridView.Columns)
            {
                col.ClearFilters();
            }

            foreach (FilterSetting filterSetting in savedSettings)
            {
                IColumnFilterDescriptor columnFilter = grid.Columns[filterSetting.ColumnUniqueName].ColumnFilterDescriptor;

                foreach (object distinctValue in filterSetting.SelectedDistinctValues)
                {
                    columnFilter.DistinctFilter.AddDistinctValue(distinctValue);
                }

                // A missing Filter1 or Filter2 leaves that field filter as the clear above left
                // it.
                if (filterSetting.Filter1 != null)
                {
                    columnFilter.FieldFilter.Filter1.Operator = (FilterOperator)filterSetting.Filter1.Operator;
                    columnFilter.FieldFilter.Filter1.Value = filterSetting.Filter1.Value;
                    columnFilter.FieldFilter.Filter1.IsCaseSensitive = filterSetting.Filter1.IsCaseSensitive;
                }

                columnFilter.FieldFilter.LogicalOperator = filterSetting.FieldFilterLogicalOperator;

                if (filterSetting.Filter2 != null)
                {
                    columnFilter.FieldFilter.Filter2.Operator = (FilterOperator)filterSetting.Filter2.Operator;
                    columnFilter.FieldFilter.Filter2.Value = filterSetting.Filter2.Value;
                    columnFilter.FieldFilter.Filter2.IsCaseSensitive = filterSetting.Filter2.IsCaseSensitive;
                }
            }

            grid.FilterDescriptors.ResumeNotifications();
        }

        /// <summary>
        /// Keeps a snapshot of the current markets grid filters in memory, but only when at least
        /// one column filter exists, so saving with no filters keeps the earlier snapshot.
        /// </summary>
        private void SaveMarketFilter()
        {
            var savedSettings = SaveColumnFilters(MarketsRadGridView);
            if(savedSettings.ToList().Count > 0)
            {
                serializedSettings = savedSettings;
            }
        }

        /// <summary>
        /// Applies the snapshot from SaveMarketFilter; before any snapshot exists, nothing happens.
        /// </summary>
        private void LoadMarketFilter()
        {
            if(serializedSettings != null)
            {
                var savedSettings = serializedSettings;
                LoadColumnFilters2(MarketsRadGridView, savedSettings);
            }
        }

        /// <summary>
        /// Applies a JSON filter string to the markets grid from any thread, and empty input only
        /// returns the completion string. Otherwise the current pinned state of MarketSelectionPane
        /// is recorded and the pane pinned on the UI thread. The calling thread then sleeps one
        /// second before the filters are loaded on the UI thread. Calls must be paired with
        /// RestoreInitialMarketSelectionPinnedState, because a second call before the restore
        /// records the forced pinned state instead of the earlier one.
        /// </summary>
        private string ApplySavedFilter(string filterString)
        {
            if(!string.IsNullOrEmpty(filterString))
            {
                var deserializedFilter = JsonConvert.DeserializeObject<IEnumerable<FilterSetting>>(filterString);
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate {
                    initialMarketSelectionPinnedState = MarketSelectionPane.IsPinned;
                    MarketSelectionPane.IsPinned = true;
                });
                // Dispatcher.Invoke waits for the UI work, so this sleep blocks only the calling
                // thread; if it were called on the UI thread, it would hold the UI for that
                // second.
                System.Threading.Thread.Sleep(1000);
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate {
                    LoadColumnFilters2(MarketsRadGridView, deserializedFilter);
                });
            }
            return "ApplySavedFilterComplete";
        }

        /// <summary>
        /// Clears every column filter of the markets grid in one batch, so the grid refilters once.
        /// </summary>
        private void ResetMarketSelectionFilter()
        {
            MarketsRadGridView.FilterDescriptors.SuspendNotifications();
            foreach (var col in MarketsRadGridView.Columns)
            {
                col.ClearFilters();
            }
            MarketsRadGridView.FilterDescriptors.ResumeNotifications();
        }

        /// <summary>
        /// Runs its work on the UI thread through Dispatcher.Invoke, so it may be called from any
        /// thread.
        /// </summary>
        private void RestoreInitialMarketSelectionPinnedState()
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate {
                MarketSelectionPane.IsPinned = initialMarketSelectionPinnedState;
                initialMarketSelectionPinnedState = MarketSelectionPane.IsPinned;
            });
        }

        /// <summary>
        /// Closes the drop-down named cycleRadDropDownButton inside the first collection editor of
        /// the event settings grid. A collection editor and that button must both exist for the
        /// lookups to succeed.
        /// </summary>
        private void CollectionEditorClose_Click(object sender, RoutedEventArgs e)
        {
            var collectionEditorPicker = propertyGridEventSettings.ChildrenOfType<Telerik.Windows.Controls.Data.PropertyGrid.CollectionEditorPicker>().First();
            var dropDownButton = collectionEditorPicker.ChildrenOfType<RadDropDownButton>();
            var inputDropDownButton= dropDownButton.FirstOrDefault(x => x.Name == "cycleRadDropDownButton");
            inputDropDownButton.IsOpen = false;
        }
    }

    /// <summary>
    /// Serialisable form of one column's filter, produced by SaveColumnFilters and read by
    /// LoadColumnFilters2. It is the shape of the JSON used by SetGridFilter, GetGridFilter and
    /// ApplySavedFilter. SelectedDistinctValues starts as an empty list, so AddRange works and JSON
    /// without the property still yields an empty list. A null Filter1 or Filter2 means that field
    /// filter was inactive.
    /// </summary>
    public class FilterSetting
    {
        public string ColumnUniqueName { get; set; }
        public List<object> SelectedDistinctValues { get; set; } = new List<object>();
        public FilterDescriptorProxy Filter1 { get; set; }
        public LogicalFilterOperator FieldFilterLogicalOperator { get; set; }
        public FilterDescriptorProxy Filter2 { get; set; }
    }

    /// <summary>
    /// Carries the operator, value and case flag of one field filter so it can pass through JSON;
    /// only active field filters get one.
    /// </summary>
    public class FilterDescriptorProxy
    {
        public FilterOperator Operator { get; set; }
        public object Value { get; set; }
        public bool IsCaseSensitive { get; set; }
    }
}
