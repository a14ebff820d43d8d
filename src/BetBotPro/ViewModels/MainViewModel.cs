using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Data;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        public static Visibility IsDebug
        {
            get
            {
#if DEBUG
                return Visibility.Visible;
#else
                return Visibility.Collapsed;
#endif
            }
        }

        private Visibility bFStreamingAPIControlsVisibility;
        public Visibility BFStreamingAPIControlsVisibility
        {
            get
            {
                return bFStreamingAPIControlsVisibility;
            }
            set
            {
                if (bFStreamingAPIControlsVisibility != value)
                {
                    bFStreamingAPIControlsVisibility = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.BFStreamingAPIControlsVisibility));
                }
            }
        }

        private Visibility bFAPIControlsVisibility;
        public Visibility BFAPIControlsVisibility
        {
            get
            {
                return bFAPIControlsVisibility;
            }
            set
            {
                if (bFAPIControlsVisibility != value)
                {
                    bFAPIControlsVisibility = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.BFAPIControlsVisibility));
                }
            }
        }

        private string appHeader;
        public string AppHeader
        {
            get
            {
                return appHeader;
            }
            set
            {
                if (appHeader != value)
                {
                    appHeader = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.AppHeader));
                }
            }
        }

        private double maxNextStake;
        public double MaxNextStake
        {
            get
            {
                return maxNextStake;
            }
            set
            {
                if (maxNextStake != value)
                {
                    maxNextStake = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MaxNextStake));
                }
            }
        }



        private double totalPL;
        public double TotalPL
        {
            get
            {
                return totalPL;
            }
            set
            {
                if (totalPL != value)
                {
                    totalPL = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.TotalPL));
                }
            }
        }

        private double virtualWalletTotal;
        public double VirtualWalletTotal
        {
            get
            {
                return virtualWalletTotal;
            }
            set
            {
                if (virtualWalletTotal != value)
                {
                    virtualWalletTotal = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.VirtualWalletTotal));
                }
            }
        }

        private int unsettledBets;

        public int UnsettledBets
        {
            get
            {
                return unsettledBets;
            }
            set
            {
                if (unsettledBets != value)
                {
                    unsettledBets = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.UnsettledBets));
                }
            }
        }

        private DateTime oneOffResultsStart;
        public DateTime OneOffResultsStart
        {
            get
            {
                return oneOffResultsStart;
            }
            set
            {
                if (oneOffResultsStart != value)
                {
                    oneOffResultsStart = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.OneOffResultsStart));
                }
            }
        }

        private DateTime oneOffResultsEnd;
        public DateTime OneOffResultsEnd
        {
            get
            {
                return oneOffResultsEnd;
            }
            set
            {
                if (oneOffResultsEnd != value)
                {
                    oneOffResultsEnd = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.OneOffResultsEnd));
                }
            }
        }

        public TreeViewViewModel TreeView
        {
            get
            {
                return Model.TreeView;
            }
            set
            {
                if (Model.TreeView != value)
                {
                    Model.TreeView = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.TreeView));
                }
            }
        }

        private ObservableCollection<string> treeListViewSelectedItems;
        public ObservableCollection<string> TreeListViewSelectedItems
        {
            get
            {
                return treeListViewSelectedItems;
            }
            set
            {
                if (treeListViewSelectedItems != value)
                {
                    treeListViewSelectedItems = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.TreeListViewSelectedItems));
                }
            }
        }

        private DispatchedObservableCollection<EventData> eventDataSource;
        public DispatchedObservableCollection<EventData> EventDataSource
        {
            get
            {
                return eventDataSource;
            }
            set
            {
                if (eventDataSource != value)
                {
                    eventDataSource = value;
                }
            }
        }

        private EventData eventDataSelectedItem;
        public EventData EventDataSelectedItem
        {
            get
            {
                return eventDataSelectedItem;
            }
            set
            {
                if (eventDataSelectedItem != value)
                {
                    eventDataSelectedItem = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.EventDataSelectedItem));

                    if (mainExchange == Exchange.BetfairStreaming && eventDataSelectedItem != null)
                    {
                        OnEventDataSelectedStreaming(eventDataSelectedItem);
                    }
                }

                if (!AutoScrollInProgress)
                {
                    ApplicationSettings.AutoScrollMarkets = false;
                }
            }
        }
        private bool AutoScrollInProgress
        { get; set; }

        private LiveData liveDataSelectedItem;
        public LiveData LiveDataSelectedItem
        {
            get
            {
                return liveDataSelectedItem;
            }
            set
            {
                if (liveDataSelectedItem != value)
                {
                    liveDataSelectedItem = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.LiveDataSelectedItem));

                }
            }
        }
        private DispatchedObservableCollection<LiveData> liveDataSource;
        public DispatchedObservableCollection<LiveData> LiveDataSource
        {
            get
            {
                return liveDataSource;
            }
        }

        private DispatchedObservableCollection<CurrentOrderData> currentOrderDataSource;

        public DispatchedObservableCollection<CurrentOrderData> CurrentOrderDataSource
        {
            get
            {
                return currentOrderDataSource;
            }
        }
        private DispatchedObservableCollection<ClearedOrderData> clearedOrderDataSource;

        public DispatchedObservableCollection<ClearedOrderData> ClearedOrderDataSource
        {
            get
            {
                return clearedOrderDataSource;
            }
        }
        private DispatchedObservableCollection<SystemPerformanceData> systemPerformanceDataSource;

        public DispatchedObservableCollection<SystemPerformanceData> SystemPerformanceDataSource
        {
            get
            {
                return systemPerformanceDataSource;
            }
        }
        private DispatchedObservableCollection<CycleSimLiveState> cycleSimLiveDataSource;

        public DispatchedObservableCollection<CycleSimLiveState> CycleSimLiveDataSource
        {
            get
            {
                return cycleSimLiveDataSource;
            }
        }
        private DispatchedObservableCollection<MarketEvents> marketEventsDataSource;

        public DispatchedObservableCollection<MarketEvents> MarketEventsDataSource
        {
            get
            {
                return marketEventsDataSource;
            }
        }
        private DispatchedObservableCollection<MarketData> marketDataSource;

        public DispatchedObservableCollection<MarketData> MarketDataSource
        {
            get
            {
                return marketDataSource;
            }
        }

        public QueryableCollectionView MarketDataView
        { get; set; }

        private ConcurrentDictionary<string, CurrentOrderSummary> storedCurrentOrdersDict
        { get; set; }


        private SystemSettings systemSettings;
        public SystemSettings SystemSettings
        {
            get
            {
                return systemSettings;
            }
            set
            {
                if (systemSettings != value)
                {
                    systemSettings = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.SystemSettings));
                }
            }
        }

        private MarketSettings marketSettings;
        public MarketSettings MarketSettings
        {
            get
            {
                return marketSettings;
            }
            set
            {
                if (marketSettings != value)
                {
                    marketSettings = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MarketSettings));
                }
            }
        }

        private ApplicationSettings applicationSettings;
        public ApplicationSettings ApplicationSettings
        {
            get
            {
                return applicationSettings;
            }
            set
            {
                if (applicationSettings != value)
                {
                    applicationSettings = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ApplicationSettings));
                }
            }
        }

        private List<string> manualBetTypeItems;
        public List<string> ManualBetTypeItems
        {
            get
            {
                return manualBetTypeItems;
            }
            set
            {
                if (manualBetTypeItems != value)
                {
                    manualBetTypeItems = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ManualBetTypeItems));
                }
            }
        }

        private string manualBetType;
        public string ManualBetType
        {
            get
            {
                return manualBetType;
            }
            set
            {
                if (manualBetType != value)
                {
                    manualBetType = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ManualBetType));
                }
            }
        }

        private double manualBetSize;
        public double ManualBetSize
        {
            get
            {
                return manualBetSize;
            }
            set
            {
                if (manualBetSize != value)
                {
                    manualBetSize = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ManualBetSize));
                }
            }
        }

        private double manualBetOddsTickIncrement;
        public double ManualBetOddsTickIncrement
        {
            get
            {
                return manualBetOddsTickIncrement;
            }
            private set
            {
                if (!value.Equals(manualBetOddsTickIncrement))
                {
                    manualBetOddsTickIncrement = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ManualBetOddsTickIncrement));
                }
            }
        }


        private IPriceIncrements priceIncrements;

        private double manualBetPrice;
        public double ManualBetPrice
        {
            get
            {
                return manualBetPrice;
            }
            set
            {
                if (!value.Equals(manualBetPrice))
                {
                    var roundValue = priceIncrements.RoundtoNearestTick(value);
                    if (value > manualBetPrice)
                    {
                        if (roundValue.Equals(manualBetPrice))
                        {
                            manualBetPrice = priceIncrements.TicksUp(manualBetPrice);
                        }
                        else
                        {
                            manualBetPrice = roundValue;
                        }
                        ManualBetOddsTickIncrement = priceIncrements.TickIntervalUp(manualBetPrice);
                    }
                    else
                    {
                        if (roundValue.Equals(manualBetPrice))
                        {
                            manualBetPrice = priceIncrements.TicksDown(manualBetPrice);
                        }
                        else
                        {
                            manualBetPrice = roundValue;
                        }
                        ManualBetOddsTickIncrement = priceIncrements.TickIntervalDown(manualBetPrice);
                    }

                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ManualBetPrice));
                }
            }
        }

        private bool manualBetPersistence;
        public bool ManualBetPersistence
        {
            get
            {
                return manualBetPersistence;
            }
            set
            {
                if (manualBetPersistence != value)
                {
                    manualBetPersistence = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ManualBetPersistence));
                }
            }
        }

        private bool radExpanderIsExpanded;
        public bool RadExpanderIsExpanded
        {
            get
            {
                return radExpanderIsExpanded;
            }
            set
            {
                if (radExpanderIsExpanded != value)
                {
                    radExpanderIsExpanded = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.RadExpanderIsExpanded));

                }
            }
        }

        private bool controlVisible;

        public bool ControlVisible
        {
            get { return controlVisible; }
            set
            {
                if (controlVisible != value)
                {
                    controlVisible = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ControlVisible));
                }
            }
        }

        private string icon;
        public string Icon
        {
            get { return icon; }
            set
            {
                if (value != icon)
                {
                    icon = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.Icon));
                }
            }
        }

        private DateTime localTime;
        public DateTime LocalTime
        {
            get { return localTime; }
            set
            {
                if (value != localTime)
                {
                    localTime = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.LocalTime));
                }
            }
        }

        private string runTime;
        public string RunTime
        {
            get { return runTime; }
            set
            {
                if (value != runTime)
                {
                    runTime = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.RunTime));
                }
            }
        }

        private string marketBackBook;
        public string MarketBackBook
        {
            get { return marketBackBook; }
            set
            {
                if (value != marketBackBook)
                {
                    marketBackBook = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MarketBackBook));
                }
            }
        }

        private string marketLayBook;
        public string MarketLayBook
        {
            get { return marketLayBook; }
            set
            {
                if (value != marketLayBook)
                {
                    marketLayBook = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MarketLayBook));
                }
            }
        }

        public Action<string> BringIntoViewAction { get; set; }
        public Action<string> AutoSizeColumnsAction { get; set; }
        public Action<string> SelectPaneAction { get; set; }
        public Action<BetToPlace> BetNotAllowedAlertAction { get; set; }
        public Action MarketQuickFilterAction { get; set; }
        public Action<ThemeName> ChangeThemeAction { get; set; }
        public Action RestoreInitialMarketSelectionPinnedStateAction { get; set; }
        public Action DebugPackageAction { get; set; }
        public Action<bool> WizardsGettingStartedAction { get; set; }
        public Action ScreenCaptureAction { get; set; }
        public Action<DateTime?> DisposeAndRetainUserAction { get; set; }
        public Action<string, string> DesktopAlertAction { get; set; }
        public Action<string, string> DesktopStopConditionAlert { get; set; }
        public Action UnhidePanesAction { get; set; }

        public Action CloseAction { get; set; }

        public Action ManualLogoutAction { get; set; }

        public Action SaveMarketFilter { get; set; }
        public Action LoadMarketFilter { get; set; }

        public Action ResetMarketSelectionFilterAction { get; set; }

        public Action SaveLayoutAction { get; set; }

        public Action LoadLayoutAction { get; set; }

        public Action ResetLayoutAction { get; set; }

        public Action<bool> ExcelExportAction { get; set; }

        public List<MyMenuItem> TheMenu { get; set; }

        public DelegateCommand StartCommand { get; set; }
        public DelegateCommand ToggleMultipleMarketsCommand { get; set; }
        public DelegateCommand LogoutCommand { get; set; }
        public DelegateCommand LiveSimulatorCommand { get; set; }
        public DelegateCommand SelectPaneCommand { get; set; }
        public DelegateCommand UnhidePanesCommand { get; set; }
        public DelegateCommand RefreshMarketTreeCommand { get; set; }
        public DelegateCommand AddSystemCommand { get; set; }
        public DelegateCommand DeleteSystemCommand { get; set; }
        public DelegateCommand ResetSystemCommand { get; set; }
        public DelegateCommand CopySystemCommand { get; set; }

        public DelegateCommand LoadMarketsCommand { get; set; }
        public DelegateCommand InsertMarketsCommand { get; set; }
        public DelegateCommand ClearMarketsCommand { get; set; }
        public DelegateCommand ResetFiltersCommand { get; set; }
        public DelegateCommand LoadVisibleMarketsCommand { get; set; }
        public DelegateCommand InsertVisibleMarketsCommand { get; set; }
        public DelegateCommand ResetMarketSelectionFilterCommand { get; set; }
        public DelegateCommand SaveSettingsCommand { get; set; }
        public DelegateCommand ExtraScenariosCommand { get; set; }
        public DelegateCommand ExtraScenarios2Command { get; set; }
        public DelegateCommand SaveLayoutCommand { get; set; }
        public DelegateCommand ResetLayoutCommand { get; set; }
        public DelegateCommand GetResultsCommand { get; set; }

        public DelegateCommand ImportSystemCommand { get; set; }

        public DelegateCommand ExportSystemCommand { get; set; }

        public DelegateCommand AllMarketsActiveCommand { get; set; }
        public DelegateCommand SettingsCommand { get; set; }

        public DelegateCommand ManualBetSelectAllCommand { get; set; }

        public DelegateCommand PlaceManualBetsCommand { get; set; }

        public DelegateCommand ExportSelectionsCsvCommand { get; set; }

        public DelegateCommand ImportSelectionsCsvCommand { get; set; }

        public DelegateCommand ExportRunnersCsvCommand { get; set; }

        public DelegateCommand ExportResultsTSMCommand { get; set; }

        public DelegateCommand DebugPackageCommand { get; set; }

        public DelegateCommand WizardsGettingStartedCommand { get; set; }

        public DelegateCommand ScreenCaptureCommand { get; set; }

        public DelegateCommand OpenFolderLocationCommand { get; set; }

        public DelegateCommand ExcelExportCommand { get; set; }

        public DelegateCommand BetfairReadManualCommand { get; set; }

        public DelegateCommand BetfairChargesCommand { get; set; }

        public DelegateCommand BetfairStatusCommand { get; set; }

        public DelegateCommand BetdaqReadManualCommand { get; set; }

        public DelegateCommand BetdaqChargesCommand { get; set; }

        public DelegateCommand BetdaqStatusCommand { get; set; }

        public DelegateCommand ResetAllCommand { get; set; }

        public DelegateCommand ResetStartingBankCommand { get; set; }
        public DelegateCommand CycleSimLive_InitializeCommand { get; set; }
        public DelegateCommand ResetMarketPropertyGridItemCommand { get; set; }
        public bool TreeViewNodeCheckedChange { get; set; }

        public string AppVersion => System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + " " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();

        private bool forceAutoLoadFromTimedReset { get; set; }
        private DateTime appStarted { get; set; }

        private ConcurrentDictionary<string, string> stopConditionAlertDict
        { get; set; }

        private ConcurrentDictionary<string, DateTime> stopConditionResetTimeDict
        { get; set; }

        private ThemeName currentThemeName { get; set; }
        public IBaseModel Model
        {
            get
            {
                return model;
            }
            set
            {
                if (model != value)
                {
                    model = value;
                }
            }
        }

        private Exchange mainExchange;
        private Dispatcher dispatcher;
        private IMsgBoxService messageService;

        private IBaseModel model;
        private string instanceName { get; set; }

        private int _importedSelectionCount = 0;

        private DateTime? lastAutoLoadMarketsTime { get; set; }

        private DateTime? autoReloadMarkets;
        public DateTime? AutoReloadMarkets
        {
            get
            {
                return autoReloadMarkets;
            }
            set
            {
                if (autoReloadMarkets != value)
                {
                    autoReloadMarkets = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.AutoReloadMarkets));
                }
            }
        }

        private DateTime? autoImportCSV;
        public DateTime? AutoImportCSV
        {
            get
            {
                return autoImportCSV;
            }
            set
            {
                if (autoImportCSV != value)
                {
                    autoImportCSV = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.AutoImportCSV));
                }
            }
        }

        private bool isMarketRefreshButtonEnabled;

        private bool vMLiveSimulatorToggle;

        private string vMLiveSimulatorColor;

        private string vMLiveSimulatorText;

        private bool startToggle;

        private string startColor;

        private string startText;

        private bool multipleMarketsToggle;
        private string toggleMultipleMarketsColor;
        private string toggleMultipleMarketsText;
        private bool LoadVisibleMarketsOnCollectionChanged;
        private bool ResetFilterSkippedSoAbortOnCollectionChanged;

        private long m_InFunction;

        private ObservableCollection<IDictionary<string, object>> conditionsDataSource;

        private int systemColumnCount;

        private bool isReset;
        private ModelStats modelStats;

        public Func<string, string> ApplySavedFilterDelegate;

        private string statusBar1;
        private StreamingModelStats streamingModelStats;

        private DateTime licenceExpiry;
        const double maximumTimeVarianceAllowedMinutes = 120;

        private string licenceExpiryCountdown;

        private bool licenceExpiry10MinuteMessageShown;
        private bool licenceExpiry5MinuteMessageShown;
        private bool licenceExpiryLastMessageShown;


    }
}
