/*
 * Holds the model's shared state as concurrent dictionaries of market, order, bet and system data,
 * and runs three DispatcherTimers that the constructor starts: the main timer, a current-orders
 * timer every 1000 ms and a results timer every 60000 ms. Each main tick runs MainMarketUpdate and
 * then UpdateViewModel. Any exception in that work starts a 62-second back-off that suspends later
 * updates. ResetData recreates most of the stores as empty dictionaries, resets target balances
 * and rebuilds the market tree. Close and DisposeAndRetainUser set the closing flag and stop the
 * timers, so the main timer is not restarted after its current tick.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Windows.Threading;
using NLog;
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using BetBotPro.Views;

namespace BetBotPro.Models.Betdaq
{
    public partial class BetdaqModel :IBaseModel
    {
        public String jsonMarketTree { get; private set; }

        public event EventHandler<MarketSnap> UpdateViewModelPricesRequest;

        public event Action UpdateViewModelOrdersRequest;

        /// <summary>
        /// This dictionary and the four that follow are never recreated by ResetData, so their
        /// contents survive a reset.
        /// </summary>
        public ConcurrentDictionary<string, BetBotPro.Models.Betfair.MarketTreeJSONData> AllMarketsDict { get; set; }
        public ConcurrentDictionary<string, MarketSnap> MarketSnapDict { get; set; }
        public ConcurrentDictionary<string, MarketSnap> ClosedMarketSnapDict { get; set; }
        public ConcurrentDictionary<string, OrderMarketSnap> OrderMarketSnapDict { get; set; }
        public ConcurrentDictionary<string, Order> OrdersByBetId { get; set; }

        /// <summary>
        /// StreamingModelStatsDict is also left out of ResetData and keeps its entries across a
        /// reset.
        /// </summary>
        public ConcurrentDictionary<string, StreamingModelStats> StreamingModelStatsDict { get; set; }

        public event EventHandler<BetToPlace> BetNotAllowedAlertEvent;

        /// <summary>
        /// ResetData replaces this dictionary and the UK and AUS books below it with new empty
        /// instances.
        /// </summary>
        public ConcurrentDictionary<string, MarketBook> MarketBookDict { get; set; }
        public ConcurrentDictionary<string, MarketBook> MarketBookDictUK { get; set; }
        public ConcurrentDictionary<string, MarketBook> MarketBookDictAUS { get; set; }
        public ConcurrentDictionary<string, string> RaceStatusDict { get; set; }
        public DateTime LastViewModelUpdate { get; set; }

        public ConcurrentDictionary<string, MarketBook> ClosedMarketBookDict { get; set; }

        public ConcurrentDictionary<string, bool> InplayMarketDict { get; set; }

        public ConcurrentDictionary<string, MarketBook> BSPMarketBookDict { get; set; }

        public ConcurrentDictionary<string, MarketCatalogue> MarketCatalogueDict { get; set; }

        public ConcurrentDictionary<string, BetToPlace> BetsNotSettledDict { get; set; }

        public ConcurrentDictionary<string, BetToPlace> BetsCancelledVoidedLapsedDict { get; set; }

        public ConcurrentDictionary<string, CurrentOrderSummary> CurrentOrdersDict { get; set; }

        public ConcurrentDictionary<string, ClearedOrderSummary> ClearedOrdersDict { get; set; }

        public ConcurrentDictionary<string, SystemConditionsMonitor> ConditionsDict { get; set; }

        /// <summary>
        /// Key is marketid.selection id
        /// </summary>
        public ConcurrentDictionary<string, SelectionData> ManualSelectedRunnersDict { get; set; }

        //This will hold info regarding suggested next stake for each system
        public ConcurrentDictionary<string, NextStakeInfo> NextStakeInfoDict { get; set; }

        //This will hold the market events info
        public ConcurrentDictionary<string, MarketEvents> MarketEventsDict { get; set; }

        public ConcurrentDictionary<string, string> BetIdToSystem { get; set; }

        private ConcurrentDictionary<string, PotentialSelections> potentialSelectionsDict { get; set; }

        public TreeViewViewModel TreeView { get; set; }

        private bool connectionUKOK = false;

        private int listStartUK;

        private const int BETDAQ_MARKETCOST = 1;

        /// <summary>
        /// Keeps track of whether betting has been turned on
        /// </summary>
        public bool IsBettingActive { get; set; } = false;

        public bool IsBettingLive { get; set; } = false;

        public bool MonitorTimeEnabled { get; set; }

        public int MonitorTime { get; set; }

        public bool ExpireUnsettledBetsEnabled { get; set; }

        public Int32 ExpireUnsettledBetsTime { get; set; }

        public bool UnsubcribeInplayMarkets { get; set; }
        public bool SkipBetLogicInplayMarkets { get; set; }

        public String SilksEndpoint { get; set; }

        public bool ShowOnlyBetsSinceSessionStart { get; set; }

        /// <summary>
        /// Stamped with the UTC time on every ResetData call, so each reset starts a new session.
        /// </summary>
        private DateTime sessionStarted { get; set; }

        public DateTime LastMarketClosed { get; set; }

        public ConcurrentDictionary<string, ControlSettings> SystemSettingsDict { get; set; }

        public ConcurrentDictionary<String, CycleSimLiveState> CycleSimLiveStateDict { get; set; }

        //These are markets which we will request results for once they close. This way we don't keep requesting results
        //for all closed markets.
        public ConcurrentDictionary<String, MarketBook> marketsWhichRequireResults { get; set; }

        //keeping track of bets placed per market
        private ConcurrentDictionary<string, string> betPlaced = new ConcurrentDictionary<string, string>();

        //store reference to user
        public User User { get; set; }
        public string EventTypeId { get; set; }

        //Timing stats
        private Stopwatch timeResponseUK = new Stopwatch();
        /// <summary>
        /// In the code shown, DisposeAndRetainUser is the only method that touches this stopwatch,
        /// and it only stops it.
        /// </summary>
        private Stopwatch timeResponseMain = new Stopwatch();

        //store the last time the tick timer was called to monitor the responsiveness of the timer
        private DateTime prevTickTime = DateTime.UtcNow;

        /// <summary>
        /// Each value pairs a MarketCatalogue with a flag, and ResetData replaces the whole
        /// dictionary with an empty one.
        /// </summary>
        public ConcurrentDictionary<string, Tuple<MarketCatalogue, bool>> UKMarkets { get; set; }

        private ConcurrentDictionary<string, string> activeEvents { get; set; }

        private ConcurrentDictionary<string, bool> requestBSPforTheseMarketsUK { get; set; }

        public ConcurrentDictionary<string, SystemPerformanceData> TurnLiveSystemPerformanceCriteriaDict { get; set; }

        private int MaxPoints = 40;

        private double MinBetSize = 0.01;

        private double MinBetSizeOverride = 0.01;

        public ConcurrentDictionary<string, WinningTrapStall> WinningTrapStallNumbersDict { get; set; }

        /// <summary>
        /// The constructor sets this timer to fire every currentOrderIntervalMS (1000 ms), and
        /// Close and DisposeAndRetainUser stop it.
        /// </summary>
        private DispatcherTimer currentOrdersTimer = new DispatcherTimer();
        private int currentOrderIntervalMS = 1000;

        /// <summary>
        /// Fires every 60000 ms once the constructor starts it.
        /// </summary>
        private DispatcherTimer resultsSearchTimer = new DispatcherTimer();
        private int resultsSearchIntervalMS = 60000;

        //if we get an error we need to back off in case it is something weird so we don't exhaust all requests
        private DateTime backOffAPIRequestTime = DateTime.MinValue;
        private const double backOffPauseSeconds = 62;
        /// <summary>
        /// True once 62 seconds have passed since the last recorded error. For an error at time T,
        /// this is false at T+61.9 s and true from T+62 s. Because the field starts at
        /// DateTime.MinValue, the difference is huge before any error, so requests are allowed from
        /// the start.
        /// </summary>
        private bool IsAPIRequestAllowed { get => DateTime.UtcNow.Subtract(backOffAPIRequestTime).TotalSeconds >= backOffPauseSeconds; }

        /// <summary>
        /// The constructor starts this timer. OnMainTimer stops it at the start of each tick and
        /// restarts it at the end unless closing is set.
        /// </summary>
        private DispatcherTimer mainTimer = new DispatcherTimer();

        /// <summary>
        /// ResetStartingBank swaps this for a new empty instance when it is called with no system
        /// name, which ResetData does every time.
        /// </summary>
        private ConcurrentDictionary<string, TargetBalance> TargetBalanceDict { get; set; } = new ConcurrentDictionary<string, TargetBalance>();

        /// <summary>
        /// OnMainTimer reads this on every restart, so a value set through UpdateRefreshRate
        /// persists.
        /// </summary>
        public int TimerIntervalMS { get; set; } = 1000;

        /// <summary>
        /// The presence of the single "lock" key marks a main update as in progress, and the key is
        /// removed in a finally block.
        /// </summary>
        private ConcurrentDictionary<string, string> mainTimerLock = new ConcurrentDictionary<string, string>();
        private const string lockKey = "lock";

        /// <summary>
        /// The default HashSet comparer matches exact, case-sensitive strings, so a market name
        /// must match one of these five entries character for character.
        /// </summary>
        private HashSet<string> _allowedPlaceMarkets = new HashSet<string>()
        {
            "[Horse Racing] 2 Place Market",
            "[Horse Racing] 3 Place Market",
            "[Horse Racing] 4 Place Market",
            "[Horse Racing] 5 Place Market",
            "[Horse Racing] 6 Place Market"
        };

        /// <summary>
        /// Keys are sport display names and values are ids stored as strings. Lookups are exact and
        /// case-sensitive, and an unlisted sport has no entry.
        /// </summary>
        private Dictionary<string, string> BetfairSportIdDict = new Dictionary<string, string>()
        {
            { "Soccer", "1" },
            { "Tennis", "2" },
            { "Golf", "3" },
            { "Cricket", "4" },
            { "Rugby Union", "5" },
            { "Boxing", "6" },
            { "Horse Racing", "7" },
            { "Formula 1", "8" },
            { "Darts", "3503" },
            { "Greyhound Racing", "4339" },
            { "Snooker", "6422" },
            { "American Football", "6423" },
            { "Basketball", "7522" },
            { "Ice Hockey", "7524" },
            { "Politics", "2264869" }
        };

        public void UpdateRefreshRate(int newRefreshRatems)
        {
            // The new interval takes effect immediately. OnMainTimer also reapplies
            // TimerIntervalMS on every restart, so the change is not lost.
            TimerIntervalMS = newRefreshRatems;
            mainTimer.Interval = TimeSpan.FromMilliseconds(TimerIntervalMS);
        }

        /// <summary>
        /// Because the timer is stopped first and restarted in the finally block, the interval runs
        /// from the end of the work rather than from the last tick. With a 1000 ms interval and 300
        /// ms of work, ticks start about 1300 ms apart.
        /// </summary>
        private void OnMainTimer(object sender, EventArgs e)
        {
            // stop timer
            mainTimer.Stop();

            // The outer finally restarts the timer even if the inner block throws, so one failure
            // does not stop the loop for good.
            try
            {
                //The lock will stop the main timer tick being called again when the elapsed time is longer than the interval.
                if (!mainTimerLock.TryGetValue(lockKey, out var lockValue))
                {
                    try
                    {
                        // Setting the key before the work marks the update as busy, so a tick that
                        // finds the key already present skips the update entirely.
                        mainTimerLock.AddOrUpdate(lockKey, lockKey, (key, oldValue) => lockKey);

                        // if we are backing off after an API error we cannot do anything in this loop. 
                        if (IsAPIRequestAllowed)
                        {
                            //do the main market update
                            var modelStats = MainMarketUpdate();

                            //Update the view model with any changes from the model
                            UpdateViewModel(modelStats);
                        }
                        else
                        {
                            // This logs on every tick during a back-off. At a 1000 ms interval
                            // that is roughly 62 info lines per back-off.
                            NLog.Log(LogLevel.Info, $"API requests backed off for {backOffPauseSeconds} seconds due to errors. Back off time started:{backOffAPIRequestTime}.", "Logs");
                        }
                    }
                    catch (Exception ex)
                    {
                        //back off on API requests so we don't keep getting the same error.
                        backOffAPIRequestTime = DateTime.UtcNow;
                        // A failure in either MainMarketUpdate or UpdateViewModel starts the
                        // 62-second back-off.
                        NLog.Log(LogLevel.Error, ex, "Logs");
                    }
                    finally
                    {
                        // Removing the key in finally matters: if it stayed after an exception,
                        // every later tick would skip the update.
                        mainTimerLock.TryRemove(lockKey, out var removedKey);
                    }
                }
                //else not much we can do here other than just not run the timer do it next time.
            }
            finally
            {
                //Restart timer
                if (!closing)
                {
                    // The interval is rebuilt from the current TimerIntervalMS. When closing is
                    // true the timer stays stopped, including when Close runs during a tick.
                    mainTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)TimerIntervalMS);
                    mainTimer.Start();
                }
            }
        }

        private bool marketCatRequestsInProgress = false;

        private MarketCatProgressStats marketCatProgressStats;

        private long maxSequenceNo;

        // account details update control
        private const double milliSecPerMinute = 60000;

        private const double maxMarketsPerMinute = 600.0;
        private const double maxMarketsPerRequest = 8.0; // Maximum markets that can be processed per request
        private const double extraRefreshAllowance = 0; // Extra refresh time will check market status sooner than the minimum time

        public BetdaqModel(User authorisedUser)
        {
            // Captures the id of the current operating-system process once, for the lifetime of
            // the model.
            _currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;

            this.User = authorisedUser;

            //Start the main timer running
            mainTimer.Tick += new EventHandler(OnMainTimer);
            // Uses the property's default of 1000 ms, because TimerIntervalMS has not been changed
            // at this point.
            mainTimer.Interval = new TimeSpan(0, 0, 0, 0, this.TimerIntervalMS);
            mainTimer.Start();

            currentOrdersTimer.Tick += new EventHandler(OnCurrentOrdersTimer);
            currentOrdersTimer.Interval = new TimeSpan(0, 0, 0, 0, currentOrderIntervalMS);
            currentOrdersTimer.Start();

            resultsSearchTimer.Tick += new EventHandler(OnResultsSearchTimer);
            resultsSearchTimer.Interval = new TimeSpan(0, 0, 0, 0, resultsSearchIntervalMS);
            resultsSearchTimer.Start();

            // The first keep-alive is scheduled 55 minutes after construction.
            nextKeepAlive = DateTime.UtcNow.AddMinutes(keepAliveMinutes);

            // Runs after the timers are started. The dictionaries that the tick handlers read are
            // assigned here, and GetAccountInfo follows afterwards.
            ResetData();

            //Setup any account related info
            GetAccountInfo();
        }

        /// <summary>
        /// Rebuilds the state stores as new empty instances rather than clearing them, so code that
        /// still holds an old reference keeps seeing the old contents.
        /// </summary>
        public void ResetData()
        {
            sessionStarted = DateTime.UtcNow;

            UKMarkets = new ConcurrentDictionary<string, Tuple<MarketCatalogue, bool>>();

            activeEvents = new ConcurrentDictionary<string, string>();

            SystemSettingsDict = new ConcurrentDictionary<string, ControlSettings>();

            CycleSimLiveStateDict = new ConcurrentDictionary<string, CycleSimLiveState>();

            MarketBookDict = new ConcurrentDictionary<string, MarketBook>();
            MarketBookDictUK = new ConcurrentDictionary<string, MarketBook>();
            MarketBookDictAUS = new ConcurrentDictionary<string, MarketBook>();
            BSPMarketBookDict = new ConcurrentDictionary<string, MarketBook>();
            requestBSPforTheseMarketsUK = new ConcurrentDictionary<string, bool>();

            ClosedMarketBookDict = new ConcurrentDictionary<string, MarketBook>();

            InplayMarketDict = new ConcurrentDictionary<string, bool>();

            activeEvents = new ConcurrentDictionary<string, string>();

            CurrentOrdersDict = new ConcurrentDictionary<string, CurrentOrderSummary>();

            ClearedOrdersDict = new ConcurrentDictionary<string, ClearedOrderSummary>();

            ConditionsDict = new ConcurrentDictionary<string, SystemConditionsMonitor>();
            MarketEventsDict = new ConcurrentDictionary<string, MarketEvents>();

            RaceStatusDict = new ConcurrentDictionary<string, string>();

            BetIdToSystem = new ConcurrentDictionary<string, string>();
            NextStakeInfoDict = new ConcurrentDictionary<string, NextStakeInfo>();

            BetsNotSettledDict = new ConcurrentDictionary<string, BetToPlace>();
            BetsCancelledVoidedLapsedDict = new ConcurrentDictionary<string, BetToPlace>();

            ManualSelectedRunnersDict = new ConcurrentDictionary<string, SelectionData>();
            WinningTrapStallNumbersDict = new ConcurrentDictionary<string, WinningTrapStall>();
            marketsWhichRequireResults = new ConcurrentDictionary<string, MarketBook>();

            betPlaced = new ConcurrentDictionary<string, string>();

            potentialSelectionsDict = new ConcurrentDictionary<string, PotentialSelections>();

            TurnLiveSystemPerformanceCriteriaDict = new ConcurrentDictionary<string, SystemPerformanceData>();

            // Clears the flag set by Close or DisposeAndRetainUser, so a later main tick will
            // restart its timer. ResetData itself does not start any timer.
            closing = false;
            // Passing no system name takes the first branch of ResetStartingBank, which replaces
            // every target balance at once.
            ResetStartingBank("ResetStartingBalance");
            BuildMarketTree();

        }

        /// <summary>
        /// The finally block of OnMainTimer reads this flag to decide whether to restart the main
        /// timer.
        /// </summary>
        private bool closing = false;
        private DateTime nextAccountUpdate;
        private const int maxAccountUpdateSec = 10;
        private double ausTax = 0.0;

        private DateTime nextKeepAlive;
        private const int keepAliveMinutes = 55;
        private readonly int _currentProcessId;

        /// <summary>
        /// Same shutdown as Close, but it also stops timeResponseMain and hands back the User held
        /// by this model.
        /// </summary>
        public User DisposeAndRetainUser()
        {
            closing = true;

            mainTimer.Stop();
            resultsSearchTimer.Stop();
            currentOrdersTimer.Stop();
            timeResponseMain.Stop();
            return this.User;
        }

        /// <summary>
        /// Clears the stored starting bank info. Called when switching between live and simulated mode is switched or
        /// when reset button clicked
        /// </summary>
        public void ResetStartingBank(string action, string systemName = "")
        {
            if(String.IsNullOrEmpty(systemName))
            {
                TargetBalanceDict = new ConcurrentDictionary<string, TargetBalance>();
            }
            else if (action.Equals("ResetStartingBalance") && TargetBalanceDict.TryRemove(systemName, out var removedTargetBalance))
            {
                //this will allow them to be rebuilt from current bank and no further bets matched on market.
            }
            else
            {
                if (TargetBalanceDict.TryGetValue(systemName, out var targetBalance))
                {
                    // The entry itself is kept, so only the two targets are cleared.
                    targetBalance.TargetBalanceAmount = null;
                    targetBalance.TargetBalancePerc = null;
                }
            }
        }

        /// <summary>
        /// Sets closing before stopping the timers, so a tick already running will not restart the
        /// main timer in its finally block.
        /// </summary>
        public void Close()
        {
            closing = true;

            mainTimer.Stop();
            currentOrdersTimer.Stop();
            resultsSearchTimer.Stop();
        }

    }
}
