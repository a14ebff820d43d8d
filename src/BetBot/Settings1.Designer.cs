namespace BetBot
{
    /// <summary>
    /// The WinForms program's options. Each value is an application setting read from BetBot.exe.config (app.config); the code may still assign it at run time.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class Settings1 : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings1 defaultInstance = ((Settings1)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings1())));

        public static Settings1 Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.betfair.com/global/v3/BFGlobalService")]
        public string BetBot_betfair_api_BFGlobalService
        {
            get { return ((string)(this["BetBot_betfair_api_BFGlobalService"])); }
            set { this["BetBot_betfair_api_BFGlobalService"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.betfair.com/exchange/v5/BFExchangeService")]
        public string BetBot_betfair_uk_BFExchangeService
        {
            get { return ((string)(this["BetBot_betfair_uk_BFExchangeService"])); }
            set { this["BetBot_betfair_uk_BFExchangeService"] = value; }
        }
    

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string AUTOSELECTALL_RELOAD
        {
            get { return ((string)(this["AUTOSELECTALL_RELOAD"])); }
            set { this["AUTOSELECTALL_RELOAD"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public string BACK_LAY_RATIO
        {
            get { return ((string)(this["BACK_LAY_RATIO"])); }
            set { this["BACK_LAY_RATIO"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10.00")]
        public string BANK_PERCENTAGE_LIABILITY
        {
            get { return ((string)(this["BANK_PERCENTAGE_LIABILITY"])); }
            set { this["BANK_PERCENTAGE_LIABILITY"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10.00")]
        public string BANK_PERCENTAGE_STAKE
        {
            get { return ((string)(this["BANK_PERCENTAGE_STAKE"])); }
            set { this["BANK_PERCENTAGE_STAKE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://gbextrader.betdaq.co.uk/v2.0/")]
        public string BETDAQ_BASEURL
        {
            get { return ((string)(this["BETDAQ_BASEURL"])); }
            set { this["BETDAQ_BASEURL"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://gbextrader.betdaq.com/v2.0/")]
        public string BETDAQ_BASEURL_COM
        {
            get { return ((string)(this["BETDAQ_BASEURL_COM"])); }
            set { this["BETDAQ_BASEURL_COM"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100008")]
        public string BETDAQ_EVENT_TYPE_ID_GREYHOUNDS
        {
            get { return ((string)(this["BETDAQ_EVENT_TYPE_ID_GREYHOUNDS"])); }
            set { this["BETDAQ_EVENT_TYPE_ID_GREYHOUNDS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100004")]
        public string BETDAQ_EVENT_TYPE_ID_HORSERACING
        {
            get { return ((string)(this["BETDAQ_EVENT_TYPE_ID_HORSERACING"])); }
            set { this["BETDAQ_EVENT_TYPE_ID_HORSERACING"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ReadOnlyService.asmx")]
        public string BETDAQ_READONLYURL
        {
            get { return ((string)(this["BETDAQ_READONLYURL"])); }
            set { this["BETDAQ_READONLYURL"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Secure/SecureService.asmx")]
        public string BETDAQ_SECUREURL
        {
            get { return ((string)(this["BETDAQ_SECUREURL"])); }
            set { this["BETDAQ_SECUREURL"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BETFAIR_CHARGES_LINK
        {
            get { return ((string)(this["BETFAIR_CHARGES_LINK"])); }
            set { this["BETFAIR_CHARGES_LINK"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string BET_INPLAY
        {
            get { return ((string)(this["BET_INPLAY"])); }
            set { this["BET_INPLAY"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("L")]
        public string BET_TYPE
        {
            get { return ((string)(this["BET_TYPE"])); }
            set { this["BET_TYPE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BOT_VERSION
        {
            get { return ((string)(this["BOT_VERSION"])); }
            set { this["BOT_VERSION"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string BSP
        {
            get { return ((string)(this["BSP"])); }
            set { this["BSP"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16")]
        public string COMPETITIVENESS
        {
            get { return ((string)(this["COMPETITIVENESS"])); }
            set { this["COMPETITIVENESS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string COVER
        {
            get { return ((string)(this["COVER"])); }
            set { this["COVER"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string DEBUG_MODE
        {
            get { return ((string)(this["DEBUG_MODE"])); }
            set { this["DEBUG_MODE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string ENABLE_ACTIVATION
        {
            get { return ((string)(this["ENABLE_ACTIVATION"])); }
            set { this["ENABLE_ACTIVATION"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4339")]
        public string EVENT_TYPE_ID_GREYHOUNDS
        {
            get { return ((string)(this["EVENT_TYPE_ID_GREYHOUNDS"])); }
            set { this["EVENT_TYPE_ID_GREYHOUNDS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("7")]
        public string EVENT_TYPE_ID_HORSERACING
        {
            get { return ((string)(this["EVENT_TYPE_ID_HORSERACING"])); }
            set { this["EVENT_TYPE_ID_HORSERACING"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public string EVENT_TYPE_ID_TENNIS
        {
            get { return ((string)(this["EVENT_TYPE_ID_TENNIS"])); }
            set { this["EVENT_TYPE_ID_TENNIS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("BETFAIR")]
        public string EXCHANGE
        {
            get { return ((string)(this["EXCHANGE"])); }
            set { this["EXCHANGE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string EXTRASCENARIOS
        {
            get { return ((string)(this["EXTRASCENARIOS"])); }
            set { this["EXTRASCENARIOS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string EXTRA_SCENARIOS_DETAILS
        {
            get { return ((string)(this["EXTRA_SCENARIOS_DETAILS"])); }
            set { this["EXTRA_SCENARIOS_DETAILS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string FIBONACCI_REVERT_AFTER_WIN
        {
            get { return ((string)(this["FIBONACCI_REVERT_AFTER_WIN"])); }
            set { this["FIBONACCI_REVERT_AFTER_WIN"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12.00")]
        public string G_MAX_LAY_PRICE
        {
            get { return ((string)(this["G_MAX_LAY_PRICE"])); }
            set { this["G_MAX_LAY_PRICE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3.00")]
        public string G_MIN_LAY_PRICE
        {
            get { return ((string)(this["G_MIN_LAY_PRICE"])); }
            set { this["G_MIN_LAY_PRICE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2.00")]
        public string INITIAL_STAKE
        {
            get { return ((string)(this["INITIAL_STAKE"])); }
            set { this["INITIAL_STAKE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string LAST_DAY_RECOVERY
        {
            get { return ((string)(this["LAST_DAY_RECOVERY"])); }
            set { this["LAST_DAY_RECOVERY"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10.00")]
        public string LIABILITY_FIXED_AMOUNT
        {
            get { return ((string)(this["LIABILITY_FIXED_AMOUNT"])); }
            set { this["LIABILITY_FIXED_AMOUNT"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string LOSS_POT_RECOVER
        {
            get { return ((string)(this["LOSS_POT_RECOVER"])); }
            set { this["LOSS_POT_RECOVER"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("G")]
        public string MARKET
        {
            get { return ((string)(this["MARKET"])); }
            set { this["MARKET"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200.00")]
        public string MAXIMUM_LOSS
        {
            get { return ((string)(this["MAXIMUM_LOSS"])); }
            set { this["MAXIMUM_LOSS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200.00")]
        public string MAXIMUM_PROFIT
        {
            get { return ((string)(this["MAXIMUM_PROFIT"])); }
            set { this["MAXIMUM_PROFIT"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("13.00")]
        public string MAX_LAY_PRICE
        {
            get { return ((string)(this["MAX_LAY_PRICE"])); }
            set { this["MAX_LAY_PRICE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000.00")]
        public string MAX_LIABILITY
        {
            get { return ((string)(this["MAX_LIABILITY"])); }
            set { this["MAX_LIABILITY"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string MAX_LOSERS
        {
            get { return ((string)(this["MAX_LOSERS"])); }
            set { this["MAX_LOSERS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public string MAX_NO_RUNNERS
        {
            get { return ((string)(this["MAX_NO_RUNNERS"])); }
            set { this["MAX_NO_RUNNERS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public string MAX_PLACEWINNERS
        {
            get { return ((string)(this["MAX_PLACEWINNERS"])); }
            set { this["MAX_PLACEWINNERS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string MAX_WINNERS
        {
            get { return ((string)(this["MAX_WINNERS"])); }
            set { this["MAX_WINNERS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string MINIMIZE_TRAY
        {
            get { return ((string)(this["MINIMIZE_TRAY"])); }
            set { this["MINIMIZE_TRAY"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string MINUTES_AFTER_START_SHOW_PRICES
        {
            get { return ((string)(this["MINUTES_AFTER_START_SHOW_PRICES"])); }
            set { this["MINUTES_AFTER_START_SHOW_PRICES"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string MINUTES_BEFORE_PLACE_BET
        {
            get { return ((string)(this["MINUTES_BEFORE_PLACE_BET"])); }
            set { this["MINUTES_BEFORE_PLACE_BET"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4.00")]
        public string MIN_LAY_PRICE
        {
            get { return ((string)(this["MIN_LAY_PRICE"])); }
            set { this["MIN_LAY_PRICE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string MIN_NO_RUNNERS
        {
            get { return ((string)(this["MIN_NO_RUNNERS"])); }
            set { this["MIN_NO_RUNNERS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string MULTIPLE_SELECTIONS
        {
            get { return ((string)(this["MULTIPLE_SELECTIONS"])); }
            set { this["MULTIPLE_SELECTIONS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string PLACE_MARKET
        {
            get { return ((string)(this["PLACE_MARKET"])); }
            set { this["PLACE_MARKET"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.01")]
        public string QUICK_RESULTS_CUTOFF_BF
        {
            get { return ((string)(this["QUICK_RESULTS_CUTOFF_BF"])); }
            set { this["QUICK_RESULTS_CUTOFF_BF"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.01")]
        public string QUICK_RESULTS_CUTOFF_BQ
        {
            get { return ((string)(this["QUICK_RESULTS_CUTOFF_BQ"])); }
            set { this["QUICK_RESULTS_CUTOFF_BQ"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public string RECOVERY_BETS
        {
            get { return ((string)(this["RECOVERY_BETS"])); }
            set { this["RECOVERY_BETS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public string RECOVERY_CIRCLES
        {
            get { return ((string)(this["RECOVERY_CIRCLES"])); }
            set { this["RECOVERY_CIRCLES"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public string RECOVERY_PERCENTAGE
        {
            get { return ((string)(this["RECOVERY_PERCENTAGE"])); }
            set { this["RECOVERY_PERCENTAGE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("UK_IRE_")]
        public string REGION
        {
            get { return ((string)(this["REGION"])); }
            set { this["REGION"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string REGISTER_URL
        {
            get { return ((string)(this["REGISTER_URL"])); }
            set { this["REGISTER_URL"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("01/01/2000")]
        public string RELIVE_START_DAY
        {
            get { return ((string)(this["RELIVE_START_DAY"])); }
            set { this["RELIVE_START_DAY"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string SCHEDULE_RELOAD
        {
            get { return ((string)(this["SCHEDULE_RELOAD"])); }
            set { this["SCHEDULE_RELOAD"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public string SECONDS_BEFORE_PLACE_BET
        {
            get { return ((string)(this["SECONDS_BEFORE_PLACE_BET"])); }
            set { this["SECONDS_BEFORE_PLACE_BET"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.3")]
        public string SECONDS_BOT_TIMER
        {
            get { return ((string)(this["SECONDS_BOT_TIMER"])); }
            set { this["SECONDS_BOT_TIMER"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public string SECONDS_GET_RESULTS
        {
            get { return ((string)(this["SECONDS_GET_RESULTS"])); }
            set { this["SECONDS_GET_RESULTS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string SHOW_PRICES
        {
            get { return ((string)(this["SHOW_PRICES"])); }
            set { this["SHOW_PRICES"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.00")]
        public string SIGNIFICANT_DRIFT
        {
            get { return ((string)(this["SIGNIFICANT_DRIFT"])); }
            set { this["SIGNIFICANT_DRIFT"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string SIMULATION_MODE
        {
            get { return ((string)(this["SIMULATION_MODE"])); }
            set { this["SIMULATION_MODE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("STAKE_FIXED")]
        public string STAKE_PLAN_TYPE
        {
            get { return ((string)(this["STAKE_PLAN_TYPE"])); }
            set { this["STAKE_PLAN_TYPE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string STAKE_RECOVERY_INCLUDE_STAKE
        {
            get { return ((string)(this["STAKE_RECOVERY_INCLUDE_STAKE"])); }
            set { this["STAKE_RECOVERY_INCLUDE_STAKE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string START_BOT_AFTER_RELOAD
        {
            get { return ((string)(this["START_BOT_AFTER_RELOAD"])); }
            set { this["START_BOT_AFTER_RELOAD"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string TRAILING
        {
            get { return ((string)(this["TRAILING"])); }
            set { this["TRAILING"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string UNSETTLED
        {
            get { return ((string)(this["UNSETTLED"])); }
            set { this["UNSETTLED"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string URL_RSS_BETFAIR_AUS
        {
            get { return ((string)(this["URL_RSS_BETFAIR_AUS"])); }
            set { this["URL_RSS_BETFAIR_AUS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string URL_RSS_RESULTS_GREYHOUNDS
        {
            get { return ((string)(this["URL_RSS_RESULTS_GREYHOUNDS"])); }
            set { this["URL_RSS_RESULTS_GREYHOUNDS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string URL_RSS_RESULTS_HORSERACING_OTHER
        {
            get { return ((string)(this["URL_RSS_RESULTS_HORSERACING_OTHER"])); }
            set { this["URL_RSS_RESULTS_HORSERACING_OTHER"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string URL_RSS_RESULTS_HORSERACING_UK
        {
            get { return ((string)(this["URL_RSS_RESULTS_HORSERACING_UK"])); }
            set { this["URL_RSS_RESULTS_HORSERACING_UK"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string URL_RSS_RESULTS_HORSERACING_US
        {
            get { return ((string)(this["URL_RSS_RESULTS_HORSERACING_US"])); }
            set { this["URL_RSS_RESULTS_HORSERACING_US"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string USE_QUICK_RESULTS
        {
            get { return ((string)(this["USE_QUICK_RESULTS"])); }
            set { this["USE_QUICK_RESULTS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("reset")]
        public string WHEN_CYCLES_MET
        {
            get { return ((string)(this["WHEN_CYCLES_MET"])); }
            set { this["WHEN_CYCLES_MET"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string WHICH_FAV
        {
            get { return ((string)(this["WHICH_FAV"])); }
            set { this["WHICH_FAV"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string WINNER_MARKET
        {
            get { return ((string)(this["WINNER_MARKET"])); }
            set { this["WINNER_MARKET"] = value; }
        }
    }
}
