/*
 * Runs a Betfair exchange model over the ESA streaming client. The constructor picks regional
 * login, streaming and REST endpoints from the instance's settings and opens a session provider
 * from the user's existing token. It then builds the client cache, whose market, heartbeat and
 * order events feed ProcessMarket, lastMarketHealthUpdate and ProcessOrders. Four DispatcherTimers
 * started in the constructor (keep-alive, stream health, main and cleared orders) drive the
 * periodic work. Shared state lives in concurrent dictionaries keyed by values such as market id,
 * bet id or system name, and ResetData replaces them wholesale. StopClient detaches the event
 * handlers and drops the cache, and DisposeAndRetainUser stops every timer and the client and
 * hands back the User.
 */
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using BetBotPro.Views;
using Betfair.ESAClient;
using Betfair.ESAClient.Auth;
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Windows.Threading;

namespace BetBotPro.Models.Betfair
{
    /// <summary>
    /// Betfair API model
    /// </summary>
    public partial class BetfairStreamingModel : IBaseModel
    {
        private int _streamHealthReattempts;
        /// <summary>
        /// ResetData sets this back to null, dropping any subscription held from before the reset.
        /// </summary>
        private MarketSubscriptionMessage _marketSubscriptionMessage;

        #region Properties
        public string jsonMarketTree { get; private set; }
        public ConcurrentDictionary<string, MarketTreeJSONData> AllMarketsDict { get; set; }
        public TreeViewViewModel TreeView { get; set; }
        public ConcurrentDictionary<string, MarketCatalogue> MarketCatalogueDict { get; set; }

        public ConcurrentDictionary<string, Tuple<MarketCatalogue, bool>> UKMarkets { get; set; }
        public ConcurrentDictionary<string, string> RaceStatusDict { get; set; }
        public ConcurrentDictionary<string, ControlSettings> SystemSettingsDict { get; set; }
        public ConcurrentDictionary<string, CycleSimLiveState> CycleSimLiveStateDict { get; set; }
        /// <summary>
        /// Read once in the constructor to set mainTimer's interval, so assigning it later leaves
        /// the already-started timer ticking at the old interval unless that interval is set again.
        /// </summary>
        public int TimerIntervalMS { get; set; } = 200;
        public bool IsBettingActive { get; set; }
        public bool IsBettingLive { get; set; }
        public bool MonitorTimeEnabled { get; set; }
        public int MonitorTime { get; set; }
        public bool ExpireUnsettledBetsEnabled { get; set; }
        public int ExpireUnsettledBetsTime { get; set; }
        public bool ShowOnlyBetsSinceSessionStart { get; set; }
        public bool UnsubcribeInplayMarkets { get; set; }
        public bool SkipBetLogicInplayMarkets { get; set; }
        #endregion

        #region private properties
        private string instanceName { get; set; }
        private string instanceNameTruncated { get; set; }
        private AppKeyAndSessionProvider sessionProvider { get; set; }
        private ClientCache ClientCache { get; set; }
        public User User { get; set; }
        public string EventTypeId { get; set; }

        /// <summary>
        /// Used with host when SetupClientCache constructs the streaming Client.
        /// </summary>
        private readonly int port = 443;
        /// <summary>
        /// These initial values match the switch's default branch, and the constructor overwrites
        /// every one of them before any session or client is built.
        /// </summary>
        private string host = "stream-api.betfair.com";
        private string ssoHost = "identitysso.betfair.com";
        private string KeepAliveURL = "https://identitysso.betfair.com/api/keepAlive";
        /// <summary>
        /// Written by OnMarketHeartBeat with the arrival time of each heartbeat message from the
        /// market stream.
        /// </summary>
        private DateTime lastMarketHealthUpdate { get; set; }
        /// <summary>
        /// Set to the current UTC time on each ResetData call.
        /// </summary>
        private DateTime sessionStarted { get; set; }
        private ConcurrentDictionary<string, string> activeEvents { get; set; }
        /// <summary>
        /// Ids of the checked markets' events that start today (UTC); the main timer takes the
        /// next event time from their markets.
        /// </summary>
        private HashSet<string> todaysEvents = new HashSet<string>();
        public ConcurrentDictionary<string, string> BetIdToSystem { get; set; }

        public ConcurrentDictionary<string, MarketSnap> MarketSnapDict { get; set; }
        public ConcurrentDictionary<string, MarketSnap> ClosedMarketSnapDict { get; set; }   // List of closed markets
        public ConcurrentDictionary<string, bool> InplayMarketDict { get; set; }
        public ConcurrentDictionary<string, OrderMarketSnap> OrderMarketSnapDict { get; set; }
        public ConcurrentDictionary<string, Order> OrdersByBetId { get; set; }
        private ConcurrentDictionary<string, Order> CancelledOrdersByBetId { get; set; }
        private ConcurrentDictionary<string, string> belowMinCancelledBets { get; set; }      // Track bets that were cancelled because puyprice below min price, so that we don't attempt to apply these again

        public event EventHandler<MarketSnap> UpdateViewModelPricesRequest;
        public event Action UpdateViewModelOrdersRequest;
        public event EventHandler<BetToPlace> BetNotAllowedAlertEvent;

        private ConcurrentDictionary<string, string> BetNotAllowedAlertDict { get; set; }

        public MarketSnap updateViewModelPrices { get; private set; }
        public DateTime LastViewModelUpdate { get; set; }

        private Stopwatch timeResponseUK = new Stopwatch();
        private Stopwatch timeResponseMain = new Stopwatch();
        private DateTime prevTickTime = DateTime.UtcNow;
        public ConcurrentDictionary<string, StreamingModelStats> StreamingModelStatsDict { get; set; }
        public ConcurrentDictionary<string, MarketBook> MarketBookDict { get; set; }      // Holds latest marketBook for each market for bet decision logic - UK & AUS combined
        public ConcurrentDictionary<string, MarketBook> MarketBookDictUK { get; set; }    // Holds latest UK marketBook for each market as retrieved - BSP & other markets - used for BSP logic and closed market logic
        public ConcurrentDictionary<string, MarketBook> MarketBookDictAUS { get; set; }     // Holds latest AUS marketBook for each market as retrieved - BSP & other markets - used for AUS win prices
        public ConcurrentDictionary<string, MarketBook> BSPMarketBookDict { get; set; }      // Holds latest BSP marketBook for each market
        public ConcurrentDictionary<string, MarketBook> ClosedMarketBookDict { get; set; }      // Holds latest closed marketBook for each market
        public ConcurrentDictionary<string, BetToPlace> BetsNotSettledDict { get; set; }        // List of bets (inc cancelled bets, which may not be executable status) not yet settled
        /// <summary>
        /// Keyed by system name, as ResetStartingBank shows, and replaced with an empty dictionary
        /// whenever ResetStartingBank gets an empty system name, which ResetData does.
        /// </summary>
        private ConcurrentDictionary<string, TargetBalance> TargetBalanceDict { get; set; } = new ConcurrentDictionary<string, TargetBalance>();    // target balances
        public ConcurrentDictionary<string, BetToPlace> BetsCancelledVoidedLapsedDict { get; set; }
        public ConcurrentDictionary<string, CurrentOrderSummary> CurrentOrdersDict { get; set; }        // Current Orders
        public ConcurrentDictionary<string, ClearedOrderSummary> ClearedOrdersDict { get; set; }        // Cleared Orders
        public ConcurrentDictionary<string, SystemConditionsMonitor> ConditionsDict { get; set; }

        public ConcurrentDictionary<string, MarketEvents> MarketEventsDict { get; set; } // Dictionary of system markets for speciality use on combination / booster systems etc.
        public ConcurrentDictionary<string, NextStakeInfo> NextStakeInfoDict { get; set; } // Dictionary of next stake values for each system per market - used with combination / booster systems etc.
        public ConcurrentDictionary<string, SelectionData> ManualSelectedRunnersDict { get; set; }
        public ConcurrentDictionary<string, WinningTrapStall> WinningTrapStallNumbersDict { get; set; }
        public DateTime LastMarketClosed { get; set; }
        private ConcurrentDictionary<string, int> placeWinnersDict { get; set; }
        private ConcurrentDictionary<string, PotentialSelections> potentialSelectionsDict { get; set; }

        private DispatcherTimer clearedOrdersTimer = new DispatcherTimer();
        /// <summary>
        /// Drives clearedOrdersTimer's interval, set once in the constructor.
        /// </summary>
        private int clearedOrderIntervalMS = 10000; // 10 sec Betfair restriction

        private DispatcherTimer mainTimer = new DispatcherTimer();     // Main UI timer object
        /// <summary>
        /// Set to true only by DisposeAndRetainUser, before it stops the timers; Close leaves it
        /// false.
        /// </summary>
        private bool closing = false;
        private DispatcherTimer keepAliveTimer = new DispatcherTimer();    // Keep alive timer object
        private DispatcherTimer streamHealthTimer = new DispatcherTimer();

        /// <summary>
        /// Copied into Client.HeartbeatMs when SetupClientCache builds a client, so changing it
        /// later affects only clients built afterwards.
        /// </summary>
        private long? heartbeatMS = 5000; // Interval between heart beats (sent by Betfair streaming to confirm stream is still alive) - defualts to 5000 ms

        /// <summary>
        /// This is also the interval streamHealthTimer starts with in the constructor.
        /// </summary>
        private int _streamHealthTimerIntervalSecondsShort = 30;
        private int _streamHealthTimerIntervalSecondsBackOff = 600;
        private int _streamHealthReattemptsUntilBackOff = 5;
        private double _secondsToActWhenStreamHealthInTrouble = 30;
        private double MinBetSize = 1.0;

        private double MinBetSizeOverride = 0.01;
        private double MinBSPLiability = 10.0;
        /// <summary>
        /// Captured once in the constructor, which is why it can be readonly.
        /// </summary>
        private readonly int _currentProcessId;
        private const int maxStreamingAPIMarkets = 500;
        private double ausTax;
        private BetfairStreamingModel.MarketCatProgressStats marketCatProgressStats;

        /// <summary>
        /// Used for both the keep-alive timer's interval and the first nextKeepAlive: a model built
        /// at 10:00 UTC gets nextKeepAlive 10:19 and a first keep-alive tick about 10:19.
        /// </summary>
        private const int keepAliveMinutes = 19;
        private const int keepAliveSecondsRetry = 60;

        private DateTime nextKeepAlive;
        private const int maxAccountUpdateSec = 10;
        private DateTime nextAccountUpdate;
        // UK ONLY Requests URLs
        private string BettingURLUK = "https://api.betfair.com/exchange/betting";
        private string ScoresURLUK = "https://api.betfair.com/exchange/scores";
        private string FullMarketNavURL = "https://api.betfair.com/exchange/betting/rest/v1/en/navigation/menu.json"; // UK markets
        private string AccountURLUK = "https://api.betfair.com/exchange/account";
        public string SilksEndpoint { get; set; } = "https://content.betfair.com/feeds_images/Horses/SilkColours/";
        /// <summary>
        /// A fixed en-GB culture, independent of the machine's regional settings.
        /// </summary>
        private CultureInfo culture = new CultureInfo("en-gb");
        private Dictionary<string, BetAllowedInfo> _betfairBetAllowedDictionary = new Dictionary<string, BetAllowedInfo>();

        #endregion


        #region ***************** CONSTRUCTOR *****************

        // Model constructor
        public BetfairStreamingModel(User authorisedUser, string instance)
        {

            // authorisedUser must not be null, because its Token and AppKeyLive are read further
            // down to create the session provider.
            User = authorisedUser;
            instanceName = instance;
            // Keeps only the allowed customer-reference characters and then at most the first 24;
            // for example "My Bot #1" becomes "MyBot1".
            instanceNameTruncated = new string(RemoveUnwantedCharFromCustomerRef(instanceName).Take(24).ToArray());
            _currentProcessId = Process.GetCurrentProcess().Id;

            // Called before the endpoint setting is read, so it runs the same way for every
            // region.
            BuildBetfairBlockedAndAllowedPrices();

            // The endpoint setting chosen for this instance selects which group of hosts and URLs
            // is used below.
            string BetfairEndPointSetting = new ApplicationSettings(instance, Exchange.BetfairStreaming).GetBetfairEndPointSetting();

            // change URLs and Silks location depending of Betfair endpoint setting, otherwise defaults to UK
            switch (BetfairEndPointSetting)
            {
                // Matching is exact and case-sensitive on the setting string; this case keeps the
                // default streaming and REST hosts and changes only the login and keep-alive
                // hosts.
                case "Betfair.au":
                    host = "stream-api.betfair.com";
                    ssoHost = "identitysso.betfair.com.au";
                    KeepAliveURL = "https://identitysso.betfair.com.au/api/keepAlive";
                    BettingURLUK = "https://api.betfair.com/exchange/betting";
                    ScoresURLUK = "https://api.betfair.com/exchange/scores";
                    FullMarketNavURL = "https://api.betfair.com/exchange/betting/rest/v1/en/navigation/menu.json";
                    AccountURLUK = "https://api.betfair.com/exchange/account";
                    SilksEndpoint = "https://content.betfair.com/feeds_images/Horses/SilkColours/";
                    break;
                // The only case that moves the streaming host and the betting, scores, navigation,
                // account and silks locations to the .com.au domain as well as the login host.
                case "Betfair.au (NZ)":
                    host = "stream-api.betfair.com.au";
                    ssoHost = "identitysso.betfair.com.au";
                    KeepAliveURL = "https://identitysso.betfair.com.au/api/keepAlive";
                    BettingURLUK = "https://api.betfair.com.au/exchange/betting";
                    ScoresURLUK = "https://api.betfair.com.au/exchange/scores";
                    FullMarketNavURL = "https://api.betfair.com.au/exchange/betting/rest/v1/en/navigation/menu.json";
                    AccountURLUK = "https://api.betfair.com.au/exchange/account";
                    SilksEndpoint = "https://content.betfair.com.au/feeds_images/Horses/SilkColours/";
                    break;
                // Like the Spanish case, this one also moves the navigation menu URL to the
                // country domain, while betting, scores and account stay on the default hosts.
                case "Betfair.it":
                    host = "stream-api.betfair.com";
                    ssoHost = "identitysso.betfair.it";
                    KeepAliveURL = "https://identitysso.betfair.it/api/keepAlive";
                    BettingURLUK = "https://api.betfair.com/exchange/betting";
                    ScoresURLUK = "https://api.betfair.com/exchange/scores";
                    FullMarketNavURL = "https://api.betfair.it/exchange/betting/rest/v1/en/navigation/menu.json";
                    AccountURLUK = "https://api.betfair.com/exchange/account";
                    SilksEndpoint = "https://content.betfair.com/feeds_images/Horses/SilkColours/";
                    break;
                case "Betfair.es":
                    host = "stream-api.betfair.com";
                    ssoHost = "identitysso.betfair.es";
                    KeepAliveURL = "https://identitysso.betfair.es/api/keepAlive";
                    BettingURLUK = "https://api.betfair.com/exchange/betting";
                    ScoresURLUK = "https://api.betfair.com/exchange/scores";
                    FullMarketNavURL = "https://api.betfair.es/exchange/betting/rest/v1/en/navigation/menu.json";
                    AccountURLUK = "https://api.betfair.com/exchange/account";
                    SilksEndpoint = "https://content.betfair.com/feeds_images/Horses/SilkColours/";
                    break;
                case "Betfair.ro":
                    host = "stream-api.betfair.com";
                    ssoHost = "identitysso.betfair.ro";
                    KeepAliveURL = "https://identitysso.betfair.ro/api/keepAlive";
                    BettingURLUK = "https://api.betfair.com/exchange/betting";
                    ScoresURLUK = "https://api.betfair.com/exchange/scores";
                    FullMarketNavURL = "https://api.betfair.com/exchange/betting/rest/v1/en/navigation/menu.json";
                    AccountURLUK = "https://api.betfair.com/exchange/account";
                    SilksEndpoint = "https://content.betfair.com/feeds_images/Horses/SilkColours/";
                    break;
                case "Betfair.se":
                    host = "stream-api.betfair.com";
                    ssoHost = "identitysso.betfair.se";
                    KeepAliveURL = "https://identitysso.betfair.se/api/keepAlive";
                    BettingURLUK = "https://api.betfair.com/exchange/betting";
                    ScoresURLUK = "https://api.betfair.com/exchange/scores";
                    FullMarketNavURL = "https://api.betfair.com/exchange/betting/rest/v1/en/navigation/menu.json";
                    AccountURLUK = "https://api.betfair.com/exchange/account";
                    SilksEndpoint = "https://content.betfair.com/feeds_images/Horses/SilkColours/";
                    break;
                // Covers the default UK setting and any value not matched above; a null setting
                // also lands here, because a string switch on null takes the default branch.
                default:
                    host = "stream-api.betfair.com";
                    ssoHost = "identitysso.betfair.com";
                    KeepAliveURL = "https://identitysso.betfair.com/api/keepAlive";
                    BettingURLUK = "https://api.betfair.com/exchange/betting";
                    ScoresURLUK = "https://api.betfair.com/exchange/scores";
                    FullMarketNavURL = "https://api.betfair.com/exchange/betting/rest/v1/en/navigation/menu.json";
                    AccountURLUK = "https://api.betfair.com/exchange/account";
                    SilksEndpoint = "https://content.betfair.com/feeds_images/Horses/SilkColours/";
                    break;
            }



            // Uses the token overload (ssoid, ssohost, appkey), so no password is needed; it must
            // follow the switch so ssoHost is the regional one, and it must precede
            // SetupClientCache, which throws when sessionProvider is null.
            NewSessionProvider(User.Token, ssoHost, User.AppKeyLive);
            // Builds the client against the host and port chosen above; failures are logged inside
            // it rather than thrown, so construction carries on.
            SetupClientCache();
            // Set to true whether or not SetupClientCache succeeded, because that method swallows
            // its own exceptions.
            connectionUKOK = true;

            // Setup sevicePoint
            ServicePointManager.DefaultConnectionLimit = 10;
            // ServicePointManager settings are static and process-wide, so they apply to every
            // HttpWebRequest-based call in the process, not just this model: at most 10
            // connections per host, no waiting for a 100-Continue reply before sending a POST
            // body, Nagle batching off so small requests go out at once, and idle connections
            // dropped after 40 s.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.UseNagleAlgorithm = false;
            ServicePointManager.MaxServicePointIdleTime = 40000; // 40 seconds



            // Set flag that provides timer functionaility during changes
            marketCatRequestsInProgress = true;


            // Setup keep alive timer
            keepAliveTimer.Tick += OnKeepAliveTimer;
            // Fires every keepAliveMinutes (19) minutes; the same constant seeds nextKeepAlive
            // further down.
            keepAliveTimer.Interval = TimeSpan.FromMinutes(keepAliveMinutes);
            keepAliveTimer.Start();

            // Starts on the short 30 s interval; _streamHealthTimerIntervalSecondsBackOff holds
            // the 600 s alternative.
            streamHealthTimer.Tick += OnStreamHealthTimer;
            streamHealthTimer.Interval = TimeSpan.FromSeconds(_streamHealthTimerIntervalSecondsShort); // start off as short in case in problems on connection / streaming
            streamHealthTimer.Start();

            // Setup order handling timer
            mainTimer.Tick += OnMainTimer;
            // Runs every TimerIntervalMS, 200 ms by default; if the constructor runs on the
            // dispatcher's thread, no tick of any of these timers can run before the constructor
            // returns, even though they start before ResetData.
            mainTimer.Interval = TimeSpan.FromMilliseconds(TimerIntervalMS);
            mainTimer.Start();

            // Setup cleared orders timer
            clearedOrdersTimer.Tick += OnClearedOrdersTimer;
            // Ticks every clearedOrderIntervalMS, 10 s.
            clearedOrdersTimer.Interval = TimeSpan.FromMilliseconds(clearedOrderIntervalMS);
            clearedOrdersTimer.Start();

            // Setup data objects
            ResetData();

            //setup timer for keepAliveTime and Market Status

            nextKeepAlive = DateTime.UtcNow.AddMinutes(keepAliveMinutes);
            // Starts at the current UTC time, unlike nextKeepAlive, which starts keepAliveMinutes
            // ahead.
            nextRaceStatus = DateTime.UtcNow;
            // Called last, after ResetData has created the dictionaries.
            GetAccountInfo();
        }

        private DateTime nextRaceStatus;
        private bool nextRaceStatusUseFast;
        /// <summary>
        /// The slow and fast spacings in seconds, 10 and 1, which sit beside the
        /// nextRaceStatusUseFast flag.
        /// </summary>
        private const int nextRaceStatusSlowSeconds=10;
        private const int nextRaceStatusFastSeconds = 1;
        private int customerRef;
        /// <summary>
        /// Set to true in the constructor before any timer starts.
        /// </summary>
        private bool marketCatRequestsInProgress;
        /// <summary>
        /// Add dummy Results
        /// </summary>
        private void DummyResults()
        {
            ClearedOrderSummary clearedOrder1 = new ClearedOrderSummary();
            clearedOrder1.EventTypeId = "";
            clearedOrder1.EventId = "";
            clearedOrder1.MarketId = "1.213137528";
            clearedOrder1.SelectionId = 27;
            clearedOrder1.Handicap = "0";
            clearedOrder1.BetId = "1234";
            DateTime bfDT = DateTime.UtcNow;
            clearedOrder1.PlacedDate = bfDT;
            clearedOrder1.PersistenceType = PersistenceType.LAPSE;
            clearedOrder1.OrderType = OrderType.LIMIT;
            clearedOrder1.Side = Side.BACK;
            clearedOrder1.PriceRequested = 5.0;
            clearedOrder1.SettledDate = DateTime.UtcNow;
            clearedOrder1.BetCount = 1;
            clearedOrder1.Commission = 0.0;
            clearedOrder1.PriceReduced = false;
            clearedOrder1.PriceMatched = 2.0;
            clearedOrder1.SizeSettled = -2.0;
            clearedOrder1.SimulatedOrder = true;
            clearedOrder1.SimulatedOrderPlacedInLiveMode = false;
            clearedOrder1.SystemName = "++System1";
            // Add or Update Cleared orders
            ClearedOrdersDict.AddOrUpdate(clearedOrder1.BetId, clearedOrder1, (key, oldValue) => clearedOrder1);
            // update dictionary of betid/system to enable win/loss calcualtion at a system level
            BetIdToSystem.AddOrUpdate(clearedOrder1.BetId, clearedOrder1.SystemName, (key, oldValue) => clearedOrder1.SystemName);


            ClearedOrderSummary clearedOrder = new ClearedOrderSummary();
            clearedOrder.EventTypeId = "";
            clearedOrder.EventId = "";
            clearedOrder.MarketId = "1.213137528";
            clearedOrder.SelectionId = 27;
            clearedOrder.Handicap = "0";
            clearedOrder.BetId = "12345";
            clearedOrder.PlacedDate = bfDT;
            clearedOrder.PersistenceType = PersistenceType.LAPSE;
            clearedOrder.OrderType = OrderType.LIMIT;
            clearedOrder.Side = Side.BACK;
            clearedOrder.PriceRequested = 5.0;
            clearedOrder.SettledDate = DateTime.UtcNow;
            clearedOrder.BetCount = 1;
            clearedOrder.Commission = 0.0;
            clearedOrder.PriceReduced = false;
            clearedOrder.PriceMatched = 2.0;
            clearedOrder.SizeSettled = 2.0;
            clearedOrder.SimulatedOrder = true;
            clearedOrder.SimulatedOrderPlacedInLiveMode = false;
            clearedOrder.SystemName = "System1";
            // Add or Update Cleared orders
            ClearedOrdersDict.AddOrUpdate(clearedOrder.BetId, clearedOrder, (key, oldValue) => clearedOrder);
            // update dictionary of betid/system to enable win/loss calcualtion at a system level
            BetIdToSystem.AddOrUpdate(clearedOrder.BetId, clearedOrder.SystemName, (key, oldValue) => clearedOrder.SystemName);

        }

        /// <summary>
        /// Keeps only the characters allowed in a customer reference
        /// </summary>
        private string RemoveUnwantedCharFromCustomerRef(string input)
        {
            // Builds a new string of the input's characters that appear in the allowed set, in
            // their original order; a null input throws on input.Length.
            StringBuilder result = new StringBuilder(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                // Letters, digits and the listed punctuation are kept; spaces and any other
                // characters are dropped.
                if ("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789:-._+*:;~".Contains(input[i]))
                    result.Append(input[i]);
            }
            return result.ToString();
        }
        #endregion

        #region ***************** SETUP *****************

        /// <summary>
        /// Replaces every per-session dictionary with a new empty one instead of clearing it, so
        /// code still holding an old reference keeps the old contents.
        /// </summary>
        public void ResetData()
        {
            // Record the current time to (a) only show bets since then in viewmodel (if requested), 
            // (b) for stats calculations - in addtion we reset standard models below

            sessionStarted = DateTime.UtcNow;

            // Dropped before UpdateStreamingData runs, together with UKMarkets, so that call
            // starts from an empty market set.
            _marketSubscriptionMessage = null;
            UKMarkets = new ConcurrentDictionary<string, Tuple<MarketCatalogue, bool>>();

            // do a stream update to allow any offline updates to be picked up
            // reset stream data for changed date
            // For any changed event types / markets from logs update streamed data
            UpdateStreamingData();

            // These dictionaries are created only after UpdateStreamingData, so that call runs
            // while they still hold the previous session's data.
            SystemSettingsDict = new ConcurrentDictionary<string, ControlSettings>();
            CycleSimLiveStateDict = new ConcurrentDictionary<string, CycleSimLiveState>();
            MarketSnapDict = new ConcurrentDictionary<string, MarketSnap>();
            ClosedMarketSnapDict = new ConcurrentDictionary<string, MarketSnap>();
            InplayMarketDict = new ConcurrentDictionary<string, bool>();

            OrderMarketSnapDict = new ConcurrentDictionary<string, OrderMarketSnap>();
            OrdersByBetId = new ConcurrentDictionary<string, Order>();
            CancelledOrdersByBetId = new ConcurrentDictionary<string, Order>();
            belowMinCancelledBets = new ConcurrentDictionary<string, string>();
            placeWinnersDict = new ConcurrentDictionary<string, int>();
            BetNotAllowedAlertDict = new ConcurrentDictionary<string, string>();
            activeEvents = new ConcurrentDictionary<string, string>();
            ClearedOrdersDict = new ConcurrentDictionary<string, ClearedOrderSummary>();
            ConditionsDict = new ConcurrentDictionary<string, SystemConditionsMonitor>();
            MarketEventsDict = new ConcurrentDictionary<string, MarketEvents>();
            RaceStatusDict = new ConcurrentDictionary<string, string>();
            BetIdToSystem = new ConcurrentDictionary<string, string>();
            NextStakeInfoDict = new ConcurrentDictionary<string, NextStakeInfo>();
            BetsNotSettledDict = new ConcurrentDictionary<string, BetToPlace>();
            ManualSelectedRunnersDict = new ConcurrentDictionary<string, SelectionData>();
            BetsCancelledVoidedLapsedDict = new ConcurrentDictionary<string, BetToPlace>();
            WinningTrapStallNumbersDict = new ConcurrentDictionary<string, WinningTrapStall>();
            // Also initialised at its field declaration; this reset empties it again on each call.
            betPlaced = new ConcurrentDictionary<string, string>();
            StreamingModelStatsDict = new ConcurrentDictionary<string, StreamingModelStats>();
            potentialSelectionsDict = new ConcurrentDictionary<string, PotentialSelections>();

            // The empty systemName makes ResetStartingBank replace TargetBalanceDict for every
            // system, whatever the action string.
            ResetStartingBank("ResetStartingBalance");

            // Runs last, once all the dictionaries exist again.
            BuildMarketTree();
        }

        /// <summary>
        /// Shuts the model down and returns the User, whose token and app key can then build a new
        /// model without logging in again.
        /// </summary>
        public User DisposeAndRetainUser()
        {
            // Cleanly dispose of all necessary objects
            closing = true;
            // closing is set before the timers stop, so a tick already queued can still see that
            // shutdown has begun.
            mainTimer.Stop();
            clearedOrdersTimer.Stop();
            streamHealthTimer.Stop();

            timeResponseMain.Stop();

            keepAliveTimer.Stop();
            // StopClient always leaves ClientCache null, even if stopping throws.
            StopClient();
            // Runs after the client is stopped and after keepAliveTimer has stopped, so it is
            // called directly here rather than from the timer.
            KeepAlive();

            return User;
        }

        /// <summary>
        /// With an empty systemName every system's target balance is dropped; otherwise
        /// "ResetStartingBalance" removes that system's entry, and any other action keeps the entry
        /// but nulls its amount and percentage.
        /// </summary>
        public void ResetStartingBank(string action, string systemName = "")
        {
            // The action is ignored on this branch: ResetData and a blank system name both reset
            // every system.
            if (String.IsNullOrEmpty(systemName))
            {
                TargetBalanceDict = new ConcurrentDictionary<string, TargetBalance>();
                return;
            };

            // The comparison is ordinal and case-sensitive, so "resetstartingbalance" takes the
            // else branch.
            if (action.Equals("ResetStartingBalance"))
            {
                TargetBalance targetBalance;
                TargetBalanceDict.TryRemove(systemName, out targetBalance);
            }
            else
            {
                TargetBalance targetBalance;
                // A system with no entry is left as it is, with nothing added.
                if (TargetBalanceDict.TryGetValue(systemName, out targetBalance))
                {
                    targetBalance.TargetBalanceAmount = null;
                    targetBalance.TargetBalancePerc = null;
                }
            }
        }

        private string keepAliveMarketId = "";
        private bool connectionUKOK;
        private bool connectionClearedOrdersUKOK = true;
        private ConcurrentDictionary<string, string> betPlaced = new ConcurrentDictionary<string, string>(); // betplaced
        private ConcurrentDictionary<string, string> logMarketStatus = new ConcurrentDictionary<string, string>(); // log market status when in-play changes
        private ConcurrentDictionary<string, string> _fiveMinuteMarketCatalogueUpdate = new ConcurrentDictionary<string, string>();
        private System.DateTime lastMarketTreeUpdate = DateTime.MinValue;
        #endregion

        #region ***************** Streaming *****************


        /// <summary>
        /// Stops only the main and cleared-orders timers and the client; keepAliveTimer and
        /// streamHealthTimer keep running, and closing stays false.
        /// </summary>
        public void Close()
        {
            mainTimer.Stop();
            clearedOrdersTimer.Stop();
            StopClient();
        }

        /// <summary>
        /// Method to create a new session to betfair streaming API
        /// </summary>
        /// <param name="ssohost"></param>
        /// <param name="appkey"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public void NewSessionProvider(string ssohost, string appkey,
                                        string username, SecureString password)
        {
            // Replaces the provider; a client that already exists keeps the provider it was built
            // with, and only a later SetupClientCache picks up the new one.
            sessionProvider = new AppKeyAndSessionProvider(ssohost, appkey, username, password);
        }

        /// <summary>
        /// Method to create a new session to betfair streaming API using an existing token
        /// </summary>
        /// <param name="ssoid"></param>
        /// <param name="ssohost"></param>
        /// <param name="appkey"></param>
        public void NewSessionProvider(string ssoid, string ssohost, string appkey)
        {
            // The parameter order here is token, SSO host, app key, which is how the constructor
            // calls it.
            sessionProvider = new AppKeyAndSessionProvider(ssoid, ssohost, appkey);
        }

        /// <summary>
        /// Creates the streaming client and cache and subscribes to market and order changes
        /// </summary>
        private void SetupClientCache()
        {
            // Any failure below is logged and swallowed, so callers are never told whether
            // ClientCache was set up.
            try
            {
                // This throw is caught a few lines down and only logged, leaving ClientCache
                // unset.
                if (sessionProvider == null)
                    throw new ArgumentException("No Login Saved - Use SaveLogin");

                var client = new Client(host, port, sessionProvider);
                // Sets the heartbeat interval on the client before the cache wraps it.
                client.HeartbeatMs = heartbeatMS;

                ClientCache = new ClientCache(client);
                // The handlers are attached before SubscribeOrders, so the first order data to
                // arrive already reaches OnOrderMarketChanged; market prices are not subscribed
                // here.
                ClientCache.MarketCache.MarketChanged += OnMarketChanged;
                ClientCache.MarketCache.MarketHeartBeat += OnMarketHeartBeat;
                ClientCache.OrderCache.OrderMarketChanged += OnOrderMarketChanged;
                // Only the order stream is subscribed at this point.
                ClientCache.SubscribeOrders();

                // log to file endpoint and connection id
                NLog.Log(global::NLog.LogLevel.Info, ClientCache.Client.DebugConnection + " " + ClientCache.Client.ConnectionId, "Logs");
            }
            catch (Exception ex)
            {
                // Errors go to the Logs target; the constructor continues and sets connectionUKOK
                // afterwards.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
        }

        private void StopClient()
        {
            try
            {
                // Does nothing but clear ClientCache when no cache was ever set up.
                if (ClientCache != null)
                {
                    // Handlers are detached before Stop, so updates arriving during shutdown do
                    // not reach ProcessMarket or ProcessOrders.
                    ClientCache.MarketCache.MarketChanged -= OnMarketChanged;
                    ClientCache.OrderCache.OrderMarketChanged -= OnOrderMarketChanged;
                    // The connection details are logged after Stop, while ClientCache still refers
                    // to the stopped client.
                    ClientCache.Stop();

                    // log to file endpoint and connection id
                    NLog.Log(global::NLog.LogLevel.Info, ClientCache.Client.DebugConnection + " " + ClientCache.Client.ConnectionId, "Logs");
                }

            }
            catch (Exception ex)
            {
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
            finally
            {
                // Runs even if detaching or stopping threw, so the model never keeps a reference
                // to a client that may be half stopped.
                ClientCache = null;
            }
        }

        // Event fired when an order market snap has changed (bet matched/waters)
        private void OnOrderMarketChanged(object sender, OrderMarketChangedEventArgs e)
        {
            // Holds the whole order state Betfair reports for one market.
            OrderMarketSnap changedMarket = e.Snap;  // Betfair changed


            // Update Order market snap Dictionary for this order
            OrderMarketSnapDict.AddOrUpdate(changedMarket.MarketId, changedMarket, (key, oldValue) => changedMarket);

            ProcessOrders(changedMarket);

        }

        // Event fired when market prices change recieved from betfair.
        private async void OnMarketChanged(object sender, MarketChangedEventArgs e)
        {
            // As an async void handler it returns control to the market cache at the first await
            // that does not complete at once, so the cache does not wait for ProcessMarket to
            // finish.
            await ProcessMarket(e.Snap);
        }

        private void OnMarketHeartBeat(object sender, MarketHeartBeatEventArgs e)
        {
            // Records when the stream last showed signs of life, taken from the message's own
            // arrival time rather than the local clock.
            this.lastMarketHealthUpdate = e.changeMessage.ArrivalTime;
        }

        #endregion
    }
}
