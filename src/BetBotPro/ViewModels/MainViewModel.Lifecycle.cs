/*
 * Builds and tears down the main view model for one exchange instance. The constructor picks a
 * Betdaq or Betfair model and price increments, creates the settings objects, and copies the saved
 * application settings into the model. It then subscribes to model and settings events, creates
 * the commands and menu tree, and sets up the licence and market-filter timers.
 * DisposeAndRetainUser undoes those subscriptions, stops the timers, disposes the model while
 * handing back its User, and clears the collections. ResetViewModel clears the same data but keeps
 * the model and its subscriptions. OnIsMarketTreeLoadingChanged builds the tree view once loading
 * finishes with market tree JSON present, then asks the model for market data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using BetBotPro.Models;
using BetBotPro.Models.Betdaq;
using BetBotPro.Models.Betfair;
using BetBotPro.Helpers;
using BetBotPro.Views;
using BetBotPro.Settings;
using System.Windows;
using BetBotPro.Models.Betfair.Methods;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        #region Private Fields
        private ConcurrentDictionary<string, string> checkedMarkets = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Cleared by both DisposeAndRetainUser and ResetViewModel, so imported selections do not
        /// carry over into a reset or a new instance.
        /// </summary>
        private ConcurrentDictionary<string, string> _importedSelectionDict = new ConcurrentDictionary<string, string>();
        private ConcurrentDictionary<string, byte[]> silkDictionary = new ConcurrentDictionary<string, byte[]>();
        private ConcurrentDictionary<string, string> failedSilkDictionary = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// ResetViewModel replaces this dictionary with a fresh instance rather than clearing it.
        /// Any reference taken before a reset keeps pointing at the old contents.
        /// </summary>
        private ConcurrentDictionary<string, string> MarketsWithBSPReconciled = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Starts at DateTime.MinValue, so the first comparison against it treats the last filter
        /// change as infinitely long ago.
        /// </summary>
        private DateTime lastFilterChange = DateTime.MinValue;
        /// <summary>
        /// The constructor gives it a one-second interval and hooks
        /// OnWaitForMarketFilterCompleteTimer, but does not start it. DisposeAndRetainUser stops it
        /// and detaches the handler.
        /// </summary>
        private DispatcherTimer waitForMarketFilterCompleteTimer = new DispatcherTimer();

        private Dictionary<string, DateTime> _previousSilksMarketRequest = new Dictionary<string, DateTime>();

        private ConcurrentDictionary<string, string> betdaqSilkDownloadRequest = new ConcurrentDictionary<string, string>();

        private Dictionary<int, string> expandoLookupKeyDict = new Dictionary<int, string>();

        /// <summary>
        /// SetupLicenceExpiry configures this timer. DisposeAndRetainUser stops it and removes its
        /// OnLicenceExpiryTimer handler.
        /// </summary>
        private DispatcherTimer licenceExpiryTimer = new DispatcherTimer();
        #endregion

        #region Constructors
        /// <summary>
        /// lstAutoLoadMarketsTime is optional and stays null unless a caller passes it. The
        /// exchange decides which model, icon, price increments and help menu are used for the
        /// whole lifetime of this instance.
        /// </summary>
        public MainViewModel(Exchange exchange, User authorisedUser, string instance, DateTime? lstAutoLoadMarketsTime = null)
        {
            mainExchange = exchange;
            instanceName = instance;
            lastAutoLoadMarketsTime = lstAutoLoadMarketsTime;

            messageService = new MsgBoxService();

            // For an instance named "A", the header reads AppName followed by " - Instance: A".
            AppHeader = BetBotProVersion.AppName + " - Instance: " + instanceName;

            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread. The view
            // model therefore binds to whichever thread constructs it, normally the UI thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            liveDataSource = new DispatchedObservableCollection<LiveData>();
            eventDataSource = new DispatchedObservableCollection<EventData>();
            currentOrderDataSource = new DispatchedObservableCollection<CurrentOrderData>();
            clearedOrderDataSource = new DispatchedObservableCollection<ClearedOrderData>();
            systemPerformanceDataSource = new DispatchedObservableCollection<SystemPerformanceData>();
            cycleSimLiveDataSource = new DispatchedObservableCollection<CycleSimLiveState>();
            marketEventsDataSource = new DispatchedObservableCollection<MarketEvents>();

            // Recorded in UTC, so it does not depend on the local time zone.
            appStarted = DateTime.UtcNow;

            // In each branch, Model must be assigned before SystemSettings, because the
            // SystemSettings constructor reads Model.User.TotalBalance.
            if (mainExchange == Exchange.Betdaq)
            {
                Icon = @"/Views/bbpBq.ico";
                ControlVisible = false;
                Model = new BetdaqModel(authorisedUser);


                priceIncrements = new BetdaqPriceIncrements();
                SystemSettings = new SystemSettings(mainExchange, Model.User.TotalBalance, instanceName);
            }
            else
            {
                // The Betfair branch uses the streaming model, which also receives the instance
                // name. It shows the streaming controls and collapses the plain API controls.
                Icon = @"/Views/bbpBf.ico";
                ControlVisible = true;
                BFStreamingAPIControlsVisibility = Visibility.Visible;
                BFAPIControlsVisibility = Visibility.Collapsed;
                Model = new BetfairStreamingModel(authorisedUser, instance);

                priceIncrements = new BetfairPriceIncrements();
                SystemSettings = new SystemSettings(mainExchange, Model.User.TotalBalance, instanceName);
            }

            // Each action is assigned only while still null, so an action already set on
            // SystemSettings is kept. The lambdas read Model and this when invoked, not when
            // created.
            if (SystemSettings.ResetStartingBankAction == null)
                SystemSettings.ResetStartingBankAction = () => Model.ResetStartingBank(@"ResetStartingBalance", "");

            if (SystemSettings.ResetStopConditionAlertsAction == null)
                SystemSettings.ResetStopConditionAlertsAction = (string systemName) => ResetStopConditionAlerts(systemName);

            // The same dictionary instance is later cleared in place by both DisposeAndRetainUser
            // and ResetViewModel.
            storedCurrentOrdersDict = new ConcurrentDictionary<string, CurrentOrderSummary>();

            MarketSettings = new MarketSettings(instanceName, mainExchange);

            ApplicationSettings = new ApplicationSettings(instanceName, mainExchange);
            // The PropertyChanged handler is attached before ReloadSavedSettings, so any change
            // notifications raised during the reload reach it.
            ApplicationSettings.PropertyChanged += OnApplicationSettingsPropertyChanged;
            ApplicationSettings.ReloadSavedSettings();
            // Detached again in DisposeAndRetainUser, together with the PropertyChanged handler.
            ApplicationSettings.ShowExternalBetsAction += OnShowExternalBetsAction;

            // These values are copied after ReloadSavedSettings, so the model starts with the
            // saved settings rather than the defaults. They are one-time copies; later changes
            // must be pushed separately.
            Model.UpdateRefreshRate(ApplicationSettings.RefreshRateMS);
            Model.ShowOnlyBetsSinceSessionStart = ApplicationSettings.ShowOnlyBetsSinceSessionStart;
            Model.MonitorTimeEnabled = ApplicationSettings.MonitorTimeEnabled;
            Model.ExpireUnsettledBetsEnabled = ApplicationSettings.ExpireUnsettledBetsEnabled;
            Model.ExpireUnsettledBetsTime = ApplicationSettings.ExpireUnsettledBetsTime;
            Model.MonitorTime = ApplicationSettings.MonitorTime;
            Model.UnsubcribeInplayMarkets = ApplicationSettings.UnsubcribeInplayMarkets;
            Model.SkipBetLogicInplayMarkets = ApplicationSettings.SkipBetLogicInplayMarkets;

            // Every model subscription made here has a matching removal in DisposeAndRetainUser. A
            // new subscription needs the same treatment, or the disposed model would keep this
            // view model reachable through its handler.
            Model.IsMarketTreeLoadingChanged += OnIsMarketTreeLoadingChanged;

            Model.MarketCatProgressChanged += OnMarketCatProgressChanged;

            Model.UpdateViewModelRequest += OnUpdateViewModelRequest;
            Model.UpdateViewModelPricesRequest += OnUpdateViewModelPricesRequest;
            Model.UpdateViewModelOrdersRequest += OnUpdateViewModelOrdersRequest;

            MarketSettings.QuickMarketSettingsChangedEvent += OnQuickMarketSettingsChanged;

            Model.BetNotAllowedAlertEvent += OnBetNotAllowedAlertEvent;

            // Only LogoutCommand passes an explicit can-execute predicate, which always returns
            // true. The other commands use the single-argument constructor.
            LogoutCommand = new DelegateCommand(DoLogout, _ => true);
            StartCommand = new DelegateCommand(DoStartCommand);
            ToggleMultipleMarketsCommand = new DelegateCommand(DoToggleMultipleMarketsCommand);
            LiveSimulatorCommand = new DelegateCommand(DoLiveSimulatorCommand);
            SelectPaneCommand = new DelegateCommand(DoSelectPaneCommand);
            LoadMarketsCommand = new DelegateCommand(DoLoadMarketsCommand);
            InsertMarketsCommand = new DelegateCommand(DoInsertMarketsCommand);
            ClearMarketsCommand = new DelegateCommand(DoClearMarketsCommand);
            ResetFiltersCommand = new DelegateCommand(DoResetFiltersCommand);
            LoadVisibleMarketsCommand = new DelegateCommand(DoLoadVisibleMarketsCommand);
            InsertVisibleMarketsCommand = new DelegateCommand(DoInsertVisibleMarketsCommand);
            ResetMarketSelectionFilterCommand = new DelegateCommand(DoResetMarketSelectionFilterCommand);
            SaveSettingsCommand = new DelegateCommand(DoSaveSettingsCommand);
            ExtraScenariosCommand = new DelegateCommand(DoExtraScenariosCommand);
            ExtraScenarios2Command = new DelegateCommand(DoExtraScenarios2Command);
            SaveLayoutCommand = new DelegateCommand(DoSaveLayoutCommand);
            ImportSystemCommand = new DelegateCommand(DoImportSystemCommand);
            ExportSystemCommand = new DelegateCommand(DoExportSystemCommand);
            ResetLayoutCommand = new DelegateCommand(DoResetLayoutCommand);
            GetResultsCommand = new DelegateCommand(DoGetResultsCommand);
            AllMarketsActiveCommand = new DelegateCommand(DoAllMarketsActiveCommand);
            ManualBetSelectAllCommand = new DelegateCommand(DoManualBetSelectAllCommand);
            PlaceManualBetsCommand = new DelegateCommand(DoPlaceManualBetsCommand);
            ExportSelectionsCsvCommand = new DelegateCommand(DoExportSelectionsCsvCommand);
            ImportSelectionsCsvCommand = new DelegateCommand(DoImportSelectionsCsvCommand);
            ExportRunnersCsvCommand = new DelegateCommand(DoExportRunnersCsvCommand);
            ExportResultsTSMCommand = new DelegateCommand(DoExportResultsTSMCommand);
            DebugPackageCommand = new DelegateCommand(DoDebugPackageCommand);
            WizardsGettingStartedCommand = new DelegateCommand(DoWizardsGettingStartedCommand);
            ScreenCaptureCommand = new DelegateCommand(DoScreenCaptureCommand);
            OpenFolderLocationCommand = new DelegateCommand(DoOpenFolderLocationCommand);
            ExcelExportCommand = new DelegateCommand(DoExcelExportCommand);
            BetfairReadManualCommand = new DelegateCommand(DoBetfairReadManualCommand);
            BetfairChargesCommand = new DelegateCommand(DoBetfairChargesCommand);
            BetfairStatusCommand = new DelegateCommand(DoBetfairStatusCommand);
            BetdaqReadManualCommand = new DelegateCommand(DoBetdaqReadManualCommand);
            BetdaqChargesCommand = new DelegateCommand(DoBetdaqChargesCommand);
            BetdaqStatusCommand = new DelegateCommand(DoBetdaqStatusCommand);
            SettingsCommand = new DelegateCommand(DoSettingsCommand);
            ResetMarketPropertyGridItemCommand = new DelegateCommand(DoResetMarketPropertyGridItemCommand);
            UnhidePanesCommand = new DelegateCommand(DoUnhidePanesCommand);
            ResetAllCommand = new DelegateCommand(DoResetAllCommand);
            ResetStartingBankCommand = new DelegateCommand(DoResetStartingBankCommand);
            CycleSimLive_InitializeCommand = new DelegateCommand(DoCycleSimLive_InitializeCommand);

            // Both dictionaries are emptied on dispose and on reset, so stop-condition alert state
            // never survives either one.
            stopConditionAlertDict = new ConcurrentDictionary<string, string>();
            stopConditionResetTimeDict = new ConcurrentDictionary<string, DateTime>();

            // The empty list is replaced in both branches. Betdaq gets two help entries (charges,
            // manual); Betfair gets three (API status, charges, manual).
            List<MyMenuItem> helpMenuItems = new List<MyMenuItem>();
            if (mainExchange == Exchange.Betdaq)
            {
                helpMenuItems = new List<MyMenuItem>
                {
                    new MyMenuItem()
                    {
                        Header = "Betdaq Charges",
                        Command = BetdaqChargesCommand
                    },
                    new MyMenuItem()
                    {
                        Header = "Support & Manual",
                        Command = BetdaqReadManualCommand
                    }
                };

            }
            else
            {
                helpMenuItems = new List<MyMenuItem>
                {
                    new MyMenuItem()
                    {
                        Header = "Betfair API Status",
                        Command = BetfairStatusCommand
                    },
                    new MyMenuItem()
                    {
                        Header = "Betfair Charges",
                        Command = BetfairChargesCommand
                    },
                    new MyMenuItem()
                    {
                        Header = "Support & Manual",
                        Command = BetfairReadManualCommand
                    }
                };
            }

            // Five top-level entries: Settings, Tools, Help, Wizards and Log Off. Help uses the
            // exchange-specific list built above, and the Tools children contain null entries
            // between groups of items.
            TheMenu = new List<MyMenuItem>() {

                new MyMenuItem()
                {
                    Header = "Settings",
                    Command = SettingsCommand
                },
                new MyMenuItem()
                {
                    Header = "Tools",
                    Children = new List<MyMenuItem>()
                    {
                        new MyMenuItem()
                        {
                            Header = "Create Debug Package",
                            Command = DebugPackageCommand
                        },
                        null,
                        new MyMenuItem()
                        {
                            Header = "Screen Capture",
                            Command = ScreenCaptureCommand
                        },
                        null,
                        new MyMenuItem()
                        {
                            Header = "Open Folder Location",
                            Command = OpenFolderLocationCommand
                        },
                        null,
                        new MyMenuItem()
                        {
                            Header = "Excel Export",
                            Command = ExcelExportCommand
                        },
                        null,
                        new MyMenuItem()
                        {
                            Header = "Export Runners to Csv",
                            Command = ExportRunnersCsvCommand
                        },
                        new MyMenuItem()
                        {
                            Header = "Export Selections to Csv",
                            Command = ExportSelectionsCsvCommand
                        },
                        new MyMenuItem()
                        {
                            Header = "Import Selections from Csv",
                            Command = ImportSelectionsCsvCommand
                        },
                        null,
                        new MyMenuItem()
                        {
                            Header = "Export System",
                            Command = ExportSystemCommand
                        },
                        new MyMenuItem()
                        {
                            Header = "Import System",
                            Command = ImportSystemCommand
                        },
                        null,
                        new MyMenuItem()
                        {
                             Header = "Export Results to TSM",
                             Command = ExportResultsTSMCommand
                        },
                    }
                },
                 new MyMenuItem()
                {
                    Header = "Help",
                    Children = helpMenuItems
                },
                new MyMenuItem()
                {
                    Header = "Wizards",
                    Children = new List<MyMenuItem>()
                    {
                         new MyMenuItem()
                         {
                             // The checked state is read from ApplicationSettings once, at
                             // construction. This is why ApplicationSettings must already be
                             // created and reloaded above.
                             Header = "Getting Started",
                             Command = WizardsGettingStartedCommand,
                             IsCheckable = true,
                             IsChecked = ApplicationSettings.WizardsGettingStarted
                         }
                    }
                },

                new MyMenuItem()
                {
                    Header = "Log Off",
                    Command = LogoutCommand
                }

            };

            RefreshMarketTreeCommand = new DelegateCommand(DoRefreshMarketTreeCommand);

            AddSystemCommand = new DelegateCommand(DoAddSystem);
            DeleteSystemCommand = new DelegateCommand(DoDeleteSystem);
            ResetSystemCommand = new DelegateCommand(DoResetSystem);
            CopySystemCommand = new DelegateCommand(DoCopySystem);

            // The toggles start off. Manual bets default to a Back of size 2.0 at price 1.01.
            VMLiveSimulatorToggle = false;
            StartToggle = false;
            MultipleMarketsToggle = false;
            conditionsDataSource = new ObservableCollection<IDictionary<string, object>>();
            ManualBetTypeItems = new List<string> { "Back", "Lay" };
            ManualBetType = "Back";
            ManualBetSize = 2.0;
            ManualBetPrice = 1.01;
            // DateTime.Now is read once so both bounds use the same day. At 14:30 local time,
            // start is 00:00:00 and end is 23:59:59 of that same date.
            DateTime now = DateTime.Now;
            OneOffResultsStart = now.Date;
            OneOffResultsEnd = now.Date.AddDays(1).AddSeconds(-1);

            // Called after the settings and model exist, near the end of construction.
            SetupLicenceExpiry();

            // The handler is attached by method group. DisposeAndRetainUser removes it with a new
            // delegate to the same method on the same target, which delegate equality matches.
            waitForMarketFilterCompleteTimer.Tick += new EventHandler(OnWaitForMarketFilterCompleteTimer);
            waitForMarketFilterCompleteTimer.Interval = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Tears this instance down and returns the model's User to the caller. After this call
        /// Model is null and the collections are empty, so the instance should not be used again.
        /// </summary>
        public User DisposeAndRetainUser()
        {
            // Runs first, while Model is still assigned.
            ExcelExportAction(false);

            licenceExpiryTimer.Stop();
            waitForMarketFilterCompleteTimer.Stop();
            waitForMarketFilterCompleteTimer.Tick -= new EventHandler(OnWaitForMarketFilterCompleteTimer);

            MarketSettings.QuickMarketSettingsChangedEvent -= OnQuickMarketSettingsChanged;
            // This detaches a CollectionChanged handler that is not attached in this constructor;
            // the subscription is made elsewhere on MarketDataView.
            MarketDataView.CollectionChanged -= OnCollectionChanged;
            ApplicationSettings.PropertyChanged -= OnApplicationSettingsPropertyChanged;
            ApplicationSettings.ShowExternalBetsAction -= OnShowExternalBetsAction;
            licenceExpiryTimer.Tick -= OnLicenceExpiryTimer;

            Model.IsMarketTreeLoadingChanged -= OnIsMarketTreeLoadingChanged;
            Model.MarketCatProgressChanged -= OnMarketCatProgressChanged;
            Model.UpdateViewModelRequest -= OnUpdateViewModelRequest;
            Model.UpdateViewModelPricesRequest -= OnUpdateViewModelPricesRequest;
            Model.UpdateViewModelOrdersRequest -= OnUpdateViewModelOrdersRequest;
            Model.BetNotAllowedAlertEvent -= OnBetNotAllowedAlertEvent;

            // The User is taken from the model's own dispose call before Model is set to null, so
            // the account survives the model's disposal.
            User returnUser = Model.DisposeAndRetainUser();
            Model = null;

            // The observable collections and dictionaries are cleared in place rather than
            // replaced, so any binding still holding them sees them empty.
            LiveDataSource.Clear();

            EventDataSource.Clear();

            CurrentOrderDataSource.Clear();

            ClearedOrderDataSource.Clear();

            SystemPerformanceDataSource.Clear();

            MarketEventsDataSource.Clear();

            storedCurrentOrdersDict.Clear();

            ConditionsDataSource.Clear();

            stopConditionAlertDict.Clear();

            stopConditionResetTimeDict.Clear();

            _importedSelectionDict.Clear();

            return returnUser;

        }
        /// <summary>
        /// Clears all runtime data while keeping the same Model, event subscriptions, commands and
        /// menu. It differs from DisposeAndRetainUser in that the model is reset rather than
        /// disposed.
        /// </summary>
        private void ResetViewModel()
        {
            ExcelExportAction(false);
            // The model is reset before the local collections are cleared. The rebuilt
            // SystemSettings below then reads the balance after the reset.
            Model.ResetData();
            LiveDataSource.Clear();
            EventDataSource.Clear();
            CurrentOrderDataSource.Clear();
            ClearedOrderDataSource.Clear();
            SystemPerformanceDataSource.Clear();
            MarketEventsDataSource.Clear();
            storedCurrentOrdersDict.Clear();

            ConditionsDataSource.Clear();
            stopConditionAlertDict.Clear();
            stopConditionResetTimeDict.Clear();
            _importedSelectionDict.Clear();

            // A fresh SystemSettings starts with null actions, so the two checks below always
            // reassign them here. The assignments mirror the constructor.
            SystemSettings = new SystemSettings(mainExchange, Model.User.TotalBalance, instanceName);

            if (SystemSettings.ResetStartingBankAction == null)
                SystemSettings.ResetStartingBankAction = () => Model.ResetStartingBank(@"ResetStartingBalance", "");

            if (SystemSettings.ResetStopConditionAlertsAction == null)
                SystemSettings.ResetStopConditionAlertsAction = (string systemName) => ResetStopConditionAlerts(systemName);

            // A new instance rather than Clear, so references taken before the reset keep the old
            // contents.
            MarketsWithBSPReconciled = new ConcurrentDictionary<string, string>();
        }
        #endregion
        #region Public Event Handlers

        /// <summary>
        /// Acts only when loading has finished (newValue false) and the model holds non-empty
        /// market tree JSON. A true value, or a null or empty tree, leaves the view untouched.
        /// </summary>
        private void OnIsMarketTreeLoadingChanged(object sender, bool newValue)
        {
            if (newValue == false && !String.IsNullOrEmpty(Model.jsonMarketTree))
            {
                if (mainExchange == Exchange.Betdaq)
                {
                    // FirstGeneration[0] needs at least one top-level node, since indexing an
                    // empty list throws. The first node is expanded so the tree opens one level
                    // deep.
                    TreeView = Model.BuildTreeViewViewModel();
                    TreeView.FirstGeneration[0].IsExpanded = true;
                    // The bring-into-view action is attached only if the new tree view does not
                    // already have one.
                    if (TreeView.BringIntoViewAction == null) TreeView.BringIntoViewAction = (string path) => BringIntoView(path);

                    Model.GetMarketData();
                }
                else
                {
                    // Betfair follows the same tree steps as Betdaq. It also loads incomplete
                    // market data and fills the quick market settings combo boxes, both before
                    // requesting market data.
                    TreeView = Model.BuildTreeViewViewModel();
                    TreeView.FirstGeneration[0].IsExpanded = true;
                    if (TreeView.BringIntoViewAction == null) TreeView.BringIntoViewAction = (string path) => BringIntoView(path);

                    LoadIncompleteMarketData();
                    LoadQuickMarketSettingsComboBoxes();
                    Model.GetMarketData();
                }

                // newValue is always false here, so this line always enables the refresh button.
                // The handler does nothing when loading starts, so it never disables the button.
                IsMarketRefreshButtonEnabled = !newValue;
            }
        }
        #endregion Public Event Handlers
    }
}
