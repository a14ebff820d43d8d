/*
 * Holds the shared state of the Form1 partial class: settings defaults, per-market and
 * per-selection caches, reason codes with their name maps, stake-plan and result-source constants,
 * a few small helper types, and delegate types whose signatures match the methods they wrap.
 * Nearly every field is static, so every Form1 instance and every thread sees a single copy. The
 * instance fields at the end hold the form's own timers, bot, dialogs and stake values. Static
 * initializers in one file run top to bottom, so the order of several declarations matters:
 * culture_GB comes before rl_time, the NO_BET constants before the two reason maps, and
 * dbp_strategy_names before myproperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Forms;
using CSharpAPI5.Utils;
using Newtonsoft.Json;
using System.IO.Compression;
using BetBot.betfair.UK.exchange;
using GBE_Data.GBE_API;
using GBE_Data;
using System.Xml.Serialization;
using BetBot;
using System.Net.Http;
using System.Drawing.Imaging;
using System.Management;
using Newtonsoft.Json.Linq;
using CommonGenius.Collections;

namespace CSharpAPI5
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Static, so one list serves every Form1 instance. It starts empty rather than null, so
        /// callers can add to it at once.
        /// </summary>
        public static List<CSharpAPI5.Utils.Result> NeedFullResults = new List<CSharpAPI5.Utils.Result>();

        /// <summary>
        /// Records of bets, shared across all Form1 code. Each record keeps the market, selection,
        /// bet id and the reasons attached to that bet.
        /// </summary>
        public static List<PlacedBotBets> BotBets = new List<PlacedBotBets>();
        /// <summary>
        /// Groups a bet id with its market and selection. BetId is Int64 while the market and
        /// selection ids are int, so bet ids can exceed the int range.
        /// </summary>
        public class PlacedBotBets
        {
            public int MarketId { get; set; }
            public int SelectionId { get; set; }
            public Int64 BetId { get; set; }
            public List<BetReason> Reason { get; set; }
            public PlacedBotBets()
            {

                // The constructor creates the Reason list, so a new record can take reasons
                // without a null check. Several reasons can build up on one bet, in the order they
                // are added.
                Reason = new List<BetReason>();
            }
        }

        /// <summary>
        /// The members have no explicit values, so they are numbered 0 to 7 in declaration order.
        /// Inserting a member in the middle renumbers every later one, which changes the meaning of
        /// any value stored as a number.
        /// </summary>
        public enum BetReason
        {
            PlacedBet,
            UpdateBet1NewId,
            UpdateBet1OldId,
            UpdateBet2NewId,
            UpdateBet2OldId,
            CancelBetId,
            UpdateBet,
            UpdatedLosingBet
        }


        //serialization for threads
        private delegate void GetEventTypesTask_OnGetEventTypes_Thread(ReadonlyServiceAgent _readonlyAgent);
        private delegate void GetEventsTask_OnGetEvents_Thread(ReadonlyServiceAgent _readonlyAgent, long eventid, string sport);
        private delegate void GetOpeningPricesDelegate();
        /// <summary>
        /// Has the same parameter list as a System.Timers.Timer Elapsed handler, so a handler's
        /// source and arguments can be passed on unchanged.
        /// </summary>
        private delegate void SetCurrentTime(object source, ElapsedEventArgs e);

        /// <summary>
        /// Carries the UK and the AU response types side by side in one call, together with the
        /// market id.
        /// </summary>
        private delegate void GetMarketInfoTask_OnGetGetMarketInfoDelegate(GetMarketInfoResp respUK, BetBot.betfair.AU.exchange.GetMarketInfoResp respAU, int marketId);
        /// <summary>
        /// Like the delegate above, it pairs the UK and AU market responses, here together with the
        /// UK and AU silks responses.
        /// </summary>
        private delegate void GetMarketTask_OnGetGetMarketDelegate(GetMarketResp respUK, BetBot.betfair.AU.exchange.GetMarketResp respAU, GetSilksV2Resp respsilkUK, BetBot.betfair.AU.exchange.GetSilksV2Resp respsilkAU);
        public delegate void OnTimerDelegate();
        public delegate void RestartOnTimeThreadDelegate();
        public delegate void SaveDebbugingZipDelegate();
        private delegate void StopButton_ClickDelegate(object sender, EventArgs e);

        /// <summary>
        /// Builds the window title text from the bot's settings. It is a struct, so each assignment
        /// or argument passes a copy.
        /// </summary>
        public struct BotTitle
        {
            public string BotName { get; set; }
            public bool IsLayBets { get; set; }
            public string StrategyName { get; set; }
            public bool IsSimMode { get; set; }
            public string InstanceName { get; set; }

            public override string ToString()
            {
                // Example: BotName "Bot", IsLayBets true, IsSimMode false and an empty
                // InstanceName give ":: Bot :: [Lay Bets / Live  Mode] ". "Live " carries its own
                // trailing space, so two spaces come before "Mode". With IsSimMode true and
                // InstanceName "A", the text ends "Simulation Mode]  | "A"".
                return ":: " + BotName + " :: [" + (IsLayBets ? "Lay" : "Back") + " Bets / " +
                    (IsSimMode ? "Simulation" : "Live ") + " Mode] " +
                    (!string.IsNullOrEmpty(InstanceName) ? " | \"" + InstanceName + "\"" : "");
            }
        }

        /// <summary>
        /// Bundles the inputs for one bet. As a struct it is copied when passed, so changing a
        /// field on the copy leaves the caller's value unchanged.
        /// </summary>
        private struct BetArguments
        {
            public bool bf_uk { get; set; }
            public bool bf_au { get; set; }
            public int marketId { get; set; }
            public int selectionId { get; set; }
            public string bettype { get; set; }
            public double price { get; set; }
            public double stake { get; set; }
            public double bsprangeodds { get; set; }
            /// <summary>
            /// An Int16, so it holds values only from -32768 to 32767. WithdrawalSeqNo_BQ stores
            /// the same short type.
            /// </summary>
            public Int16 withdrawalseqno { get; set; }
        }

        /// <summary>
        /// Three cases numbered 0, 1 and 2 in declaration order.
        /// </summary>
        public enum CommissionCondition
        {
            OnlyInSim,
            OnlyInLive,
            Always
        }



        /*******************************************************************/
        public static string cur_directory = InstanceManager.common_directory;
        public static bool remote_connection = false;
        /// <summary>
        /// Five distinct codes, 0 to 4. They are static fields, not constants, so any code can
        /// reassign them, and a switch cannot use them as case labels.
        /// </summary>
        public static int GREY_RESULTS = 0;
        public static int HORSE_RESULTS_UK = 1;
        public static int HORSE_RESULTS_US = 2;
        public static int HORSE_RESULTS_OTHER = 3;
        public static int BETFAIR_AUS = 4;


        public static bool relive = false;
        /// <summary>
        /// Fixes day-month date order and '.' as the decimal separator whatever the machine's
        /// culture. rl_time below relies on this field being set first, because it is declared
        /// first.
        /// </summary>
        public static CultureInfo culture_GB = CultureInfo.GetCultureInfoByIetfLanguageTag("en-GB");

        /// <summary>
        /// Parsed under culture_GB, so the literal is read day first, then month. Swapping
        /// culture_GB for the machine culture could swap day and month. The result is computed
        /// once, when the type is initialized.
        /// </summary>
        public static DateTime rl_time = Utilities.ToBST(DateTime.Parse("01/04/2009 00:00:00 GMT", culture_GB));
        public static string rl_log = "";
        public static int lastracechecked = 0;

        public static Dictionary<int, List<int>> quickWinners = new Dictionary<int, List<int>>();
        public static Dictionary<int, string> tradedinfo = new Dictionary<int, string>();
        public static string stake_plans_pre_i_reports = "";
        public static double rl_first_stop = 0.00;
        public static double rl_first_sc = 0.00;
        public static string rl_scenario = "";
        public static string rl_pl = "";
        public static DateTime rl_start_sc_day = new DateTime();
        public static List<string> rl_sc_with_results = new List<string>();
        /// <summary>
        /// The keys are doubles, so a lookup matches only an exactly equal value. A key built by a
        /// different calculation, such as 0.1 + 0.2 compared with 0.3, finds no entry.
        /// </summary>
        public static Dictionary<double, KeyValuePair<int, double>> rl_checkpoints = new Dictionary<double, KeyValuePair<int, double>>();
        public static bool rl_batch = false;

        public static Dictionary<int, List<int>> RequestResults = new Dictionary<int, List<int>>();

        /*******************************************************************/

        public static BetBot.betfair.GlobalService.LoginErrorEnum loginStatus = BetBot.betfair.GlobalService.LoginErrorEnum.LOGIN_UNAUTHORIZED;
        /// <summary>
        /// All three start as the same text "Unset", so any two of them compare equal until one is
        /// assigned.
        /// </summary>
        public static string instanceId = "Unset";
        public static string instanceIdLoaded = "Unset";
        public static string instanceIdIgnore = "Unset";


        public static string enckey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// Reads the default value declared for the DEBUG_MODE setting, not a value saved by the
        /// user. It is true only when that default is exactly "1", and it is evaluated once, at
        /// type initialization.
        /// </summary>
        public static bool DEBUG_MODE = Settings1.Default.Properties["DEBUG_MODE"].DefaultValue.ToString() == "1";
        /// <summary>
        /// Both start false and are private to Form1.
        /// </summary>
        static bool enable_dogs = false;
        static bool enable_horse = false;
        /// <summary>
        /// Pairs with string2seconds below as the reverse lookup. Both start empty, and nothing in
        /// this file keeps them in step.
        /// </summary>
        public static Dictionary<int, string> seconds2string =
            new Dictionary<int, string>();

        public static Dictionary<string, int> string2seconds =
            new Dictionary<string, int>();

        public static double total_pl = 0;
        public static String currency = null;
        public static Color ColorSuspended = Color.LightCoral;
        public static Color ColorActive = Color.LightGreen;
        public static Color ColorPlacedBet = Color.LightPink;
        public static Color ColorOpeningPrice = Color.LightCyan;
        public static Color ColorRunnerNames = Color.Beige;

        public static Dictionary<int, string> winners = new Dictionary<int, string>();

        public static bool lock_properties = false;
        public static List<int> wentInPlay = new List<int>();
        /// <summary>
        /// Captured once at type initialization, so on its own it does not move past midnight.
        /// </summary>
        public static DateTime selected_date = Utilities.ToBST(DateTime.Now);
        public static bool fetchedNextDayResults = false;
        /// <summary>
        /// Null until assigned, unlike most collections here, which start empty. Reading it needs a
        /// null check.
        /// </summary>
        public static MUBet[] MUBetInSim = null;
        public static Dictionary<int, short> waitingforprices = new Dictionary<int, short>();

        public static List<BFMarket> SelectedDetailedMarkets = new List<BFMarket>();
        public static int rl_init_i = 0;
        public static Dictionary<int, List<int>> marketsUKToCalculate =
            new Dictionary<int, List<int>>();
        public static Dictionary<int, List<int>> marketsUKToCalculateQuick =
            new Dictionary<int, List<int>>();
        public static Dictionary<int, List<int>> marketsAUToCalculate =
            new Dictionary<int, List<int>>();
        public static Dictionary<int, string> market_reason_explain =
            new Dictionary<int, string>();
        public static Dictionary<int, string> market_reason_explain_final =
            new Dictionary<int, string>();
        public static List<BetBot.betfair.UK.exchange.Bet> betsUKToCalculate =
            new List<BetBot.betfair.UK.exchange.Bet>();

        public static List<BetBot.betfair.UK.exchange.Bet> betsUKToCalculateQuick =
            new List<BetBot.betfair.UK.exchange.Bet>();

        public static List<BetBot.betfair.AU.exchange.Bet> betsAUToCalculate =
            new List<BetBot.betfair.AU.exchange.Bet>();

        //init rl
        public static Dictionary<DateTime, Dictionary<int, List<string>>> rl =
            new Dictionary<DateTime, Dictionary<int, List<string>>>(); //rl[date][marketid][hour_min]

        /// <summary>
        /// rl_tl_i starts at 0, the first index of this list. An index at or beyond Count throws
        /// when used on the list.
        /// </summary>
        public static List<DateTime> rl_tl = new List<DateTime>();
        public static int rl_tl_i = 0;
        public static Dictionary<int, Result> NonBF_UKResults = new Dictionary<int, Result>();
        public static Dictionary<int, Result> NonBF_AUSResults = new Dictionary<int, Result>();

        /// <summary>
        /// Two levels of int keys, each ending in a list of reasons. An entry needs both inner
        /// levels created before a reason can be added.
        /// </summary>
        public static Dictionary<int, Dictionary<int, List<Reason>>> highlight_bet = new Dictionary<int, Dictionary<int, List<Reason>>>();

        /// <summary>
        /// Same shape as highlight_bet. market_reason_explain has a _final partner in the same way.
        /// </summary>
        public static Dictionary<int, Dictionary<int, List<Reason>>> highlight_bet_final = new Dictionary<int, Dictionary<int, List<Reason>>>();

        public static Dictionary<int, Color> highlight_colors = new Dictionary<int, Color>(); //highlight_colors[selectionid];
        public static Dictionary<int, BFMarket> BFMarkets = new Dictionary<int, BFMarket>();
        public static Dictionary<string, List<BFMarket>> AllMarkets = new Dictionary<string, List<BFMarket>>();

        /// <summary>
        /// The values are nullable, so a key can be present with a null value. ContainsKey then
        /// returns true while the value is still null, which is a different state from a missing
        /// key.
        /// </summary>
        public static Dictionary<int, int?> marketsMap = new Dictionary<int, int?>();
        public static Dictionary<int, int?> marketsMap_rev = new Dictionary<int, int?>();
        public static Dictionary<int, int?> selectionsMap = new Dictionary<int, int?>();
        public static GBE_Data.GBE_API.GetOddsLadderResponseItem[] ladder = null;
        /// <summary>
        /// Starts at -1, below any non-negative sequence number.
        /// </summary>
        public static Int64 _maxSequenceNo = -1;
        /// <summary>
        /// Zero ticks, the same as DateTime.MinValue, so the time elapsed since this value is very
        /// large until it is first set.
        /// </summary>
        private static DateTime lastrefreshforprices = new DateTime(0);
        public static int nolosers = 0;
        public static int nowinners = 0;
        public static int consnolosers = 0;
        public static int consnowinners = 0;
        /// <summary>
        /// Null means not yet set, which keeps that state separate from a real value of zero.
        /// </summary>
        public static double? virtual_wallet_init = null;
        public static double? initial_account = null;
        public static double trailing_stoploss = 0;
        public static double bank_rachet = 0;
        public static double bank_rachetAU = 0;
        public static Dictionary<int, string> EventTypes = new Dictionary<int, string>();
        public static Dictionary<string, plcell> cached_plcell = new Dictionary<string, plcell>();
        public static Dictionary<int, DataGridViewRow> rowsmap =
            new Dictionary<int, DataGridViewRow>();

        public static Dictionary<int, GridRow> rowsmap2 = new Dictionary<int, GridRow>();
        public static List<object> CommonOddsCol = new List<object>();

        public static Dictionary<int, Dictionary<int, double>> last_liability =
            new Dictionary<int, Dictionary<int, double>>();

        //start tab1 reason avoid printing for unnecessay updates
        public static int NO_BET_UNSETTLED_BETS = 0;

        /// <summary>
        /// The codes are not contiguous: 8, 9, 18, 19 and many others are unused. Each code must be
        /// unique, because both maps below use them as keys.
        /// </summary>
        public static int NO_BET_MAX_NO_RUNNERS = 1;
        public static int NO_BET_MIN_NO_RUNNERS = 2;
        public static int NO_BET_BACK_LAY_RATIO = 3;
        public static int NO_BET_MAX_LAY_PRICE = 4;
        public static int NO_BET_MIN_LAY_PRICE = 5;
        public static int NO_BET_RENSATIX_STAKE_PRICE = 6;
        public static int NO_BET_EXTRA_ODDS_RANGE = 7;
        public static int NO_BET_EXCLUDE_FAVOURITE = 10;
        public static int NO_BET_BSB_OUT_OF_ODDS_RANGE = 11;
        public static int NO_BET_ONLYIF_FAVOURITE = 12;
        public static int NO_BET_OUTSIDE_BOOK = 13;
        public static int NO_BET_MAX_PLACEWINNERS = 14;
        public static int NO_BET_MIN_MATCHED_AMOUNT = 15;
        public static int NO_BET_NOT_SUPPORTED = 16;
        public static int NO_BET_DUTCHING_OUTSIDE_BOOK = 17;
        public static int NO_BET_TRAP_ZERO = 20;
        public static int NO_BET_EMPTY_PRICES = 21;
        public static int NO_BET_MAX_LIABILITY = 60;
        public static int NO_BET_NO_PLACED_BETS = 80;
        public static int NO_BET_INVALID_SIZE = 106;
        public static int NO_BET_INSUFFICIENT_FUNDS = 107;
        /// <summary>
        /// Maps each of the 22 codes to its own constant name. It is built from the constants'
        /// values at type initialization, so a later reassignment of a constant leaves this map
        /// with the old number. A duplicate key makes the collection initializer throw, and type
        /// initialization then fails.
        /// </summary>
        public static Dictionary<int, string> reason_text =
            new Dictionary<int, string>() {
										{NO_BET_UNSETTLED_BETS, "NO_BET_UNSETTLED_BETS"},//0
										{NO_BET_MAX_NO_RUNNERS, "NO_BET_MAX_NO_RUNNERS"},//1
										{NO_BET_MIN_NO_RUNNERS, "NO_BET_MIN_NO_RUNNERS"},
                                        {NO_BET_MAX_PLACEWINNERS, "NO_BET_MAX_PLACEWINNERS"},
                                        {NO_BET_MIN_MATCHED_AMOUNT, "NO_BET_MIN_MATCHED_AMOUNT"},
                                        {NO_BET_BACK_LAY_RATIO, "NO_BET_BACK_LAY_RATIO"},
										{NO_BET_MAX_LAY_PRICE, "NO_BET_MAX_LAY_PRICE"},
										{NO_BET_MIN_LAY_PRICE, "NO_BET_MIN_LAY_PRICE"},
										{NO_BET_MAX_LIABILITY, "NO_BET_MAX_LIABILITY"},
										{NO_BET_INVALID_SIZE, "NO_BET_INVALID_SIZE"},
										{NO_BET_INSUFFICIENT_FUNDS, "NO_BET_INSUFFICIENT_FUNDS"},
										{NO_BET_RENSATIX_STAKE_PRICE, "NO_BET_RENSATIX_STAKE_PRICE"},
										{NO_BET_EXTRA_ODDS_RANGE, "NO_BET_EXTRA_ODDS_RANGE"},
										{NO_BET_NO_PLACED_BETS, "NO_BET_NO_PLACED_BETS"},
										{NO_BET_TRAP_ZERO,"NO_BET_TRAP_ZERO"},
										{NO_BET_EXCLUDE_FAVOURITE,"NO_BET_EXCLUDE_FAVOURITE"},
										{NO_BET_ONLYIF_FAVOURITE,"NO_BET_ONLYIF_FAVOURITE"},
										{NO_BET_BSB_OUT_OF_ODDS_RANGE,"NO_BET_BSB_OUT_OF_ODDS_RANGE"},
										{NO_BET_EMPTY_PRICES,"NO_BET_EMPTY_PRICES"},
										{NO_BET_OUTSIDE_BOOK,"NO_BET_OUTSIDE_BOOK"},
										{NO_BET_NOT_SUPPORTED,"NO_BET_NOT_SUPPORTED"},
										{NO_BET_DUTCHING_OUTSIDE_BOOK,"NO_BET_DUTCHING_OUTSIDE_BOOK"}
		};

        /// <summary>
        /// The exact inverse of reason_text, with the same 22 entries. A new code needs an entry in
        /// both maps, or a lookup in one direction will fail.
        /// </summary>
        public static Dictionary<string, int> reason_numbers =
            new Dictionary<string, int>() {
										{"NO_BET_UNSETTLED_BETS", NO_BET_UNSETTLED_BETS},
										{"NO_BET_MAX_NO_RUNNERS", NO_BET_MAX_NO_RUNNERS},
										{"NO_BET_MIN_NO_RUNNERS", NO_BET_MIN_NO_RUNNERS},
										{"NO_BET_BACK_LAY_RATIO", NO_BET_BACK_LAY_RATIO},
										{"NO_BET_MAX_LAY_PRICE", NO_BET_MAX_LAY_PRICE},
										{"NO_BET_MIN_LAY_PRICE", NO_BET_MIN_LAY_PRICE},
										{"NO_BET_MAX_LIABILITY", NO_BET_MAX_LIABILITY},
										{"NO_BET_INVALID_SIZE", NO_BET_INVALID_SIZE},
										{"NO_BET_INSUFFICIENT_FUNDS", NO_BET_INSUFFICIENT_FUNDS},
										{"NO_BET_RENSATIX_STAKE_PRICE", NO_BET_RENSATIX_STAKE_PRICE},
										{"NO_BET_EXTRA_ODDS_RANGE", NO_BET_EXTRA_ODDS_RANGE},
										{"NO_BET_NO_PLACED_BETS", NO_BET_NO_PLACED_BETS},
										{"NO_BET_TRAP_ZERO",NO_BET_TRAP_ZERO},
										{"NO_BET_EXCLUDE_FAVOURITE",NO_BET_EXCLUDE_FAVOURITE},
										{"NO_BET_ONLYIF_FAVOURITE",NO_BET_ONLYIF_FAVOURITE},
										{"NO_BET_BSB_OUT_OF_ODDS_RANGE",NO_BET_BSB_OUT_OF_ODDS_RANGE},
										{"NO_BET_EMPTY_PRICES",NO_BET_EMPTY_PRICES},
                                        {"NO_BET_OUTSIDE_BOOK",NO_BET_OUTSIDE_BOOK},
                                        {"NO_BET_MAX_PLACEWINNERS",NO_BET_MAX_PLACEWINNERS},
                                        {"NO_BET_MIN_MATCHED_AMOUNT",NO_BET_MIN_MATCHED_AMOUNT},
                                        {"NO_BET_NOT_SUPPORTED",NO_BET_NOT_SUPPORTED},
                                        {"NO_BET_DUTCHING_OUTSIDE_BOOK",NO_BET_DUTCHING_OUTSIDE_BOOK}
		};
        //end tab1 reason avoid printing for unnecessay updates

        public static Dictionary<Strategies, string> dbp_strategy_namesEnum = new Dictionary<Strategies, string>()
        {
            {Strategies.NO_STRATEGY, "No strategy"},
            {Strategies.TRAP_SEQUENCE_SELECTION, "Trap sequence selection"},
            {Strategies.LAST_TRAP_SELECTION, "Last trap selection"},
            {Strategies.MULTIPLE_TRAP_SELECTION, "Multiple trap selection"},
            {Strategies.ALL_TRAP_STRATEGY, "All trap strategy"},
            {Strategies.FIRST_SELECTION_STRATEGY, "1st Selection strategy"}
        };
        /// <summary>
        /// Holds the same six texts as dbp_strategy_namesEnum, in the same order. The
        /// "dbp_strategies" default in myproperties indexes this array with
        /// (int)Strategies.NO_STRATEGY, so that enum value must be a valid index here. The array
        /// must also stay declared above myproperties, or that initializer would find it still
        /// null.
        /// </summary>
        public static string[] dbp_strategy_names = new string[] { "No strategy",
                                                                    "Trap sequence selection", "Last trap selection",
                                                                    "Multiple trap selection", "All trap strategy",
                                                                    "1st Selection strategy" };
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public static string dbp_lastwintrap = "";
        public static Dictionary<int, double> dbp_lastselectionspl = new Dictionary<int, double>();

        public static int dbp_cur_trap_in_seq = 0;
        public static int dbp_zero_applied = 0;

        /// <summary>
        /// All values are strings. Flags use "0" and "1", and numbers use '.' as the decimal
        /// separator, so parse them with culture_GB or the invariant culture rather than the
        /// machine's culture. use_ntpsync holds a host name, not a flag. The three stake_rensatix
        /// bands are contiguous: each min is the previous max plus 0.01 (3.59 to 3.60, 7.49 to
        /// 7.50), so any two-decimal value from 1.01 to 11.00 falls in exactly one band. Their bank
        /// percentages fall from 1.00 to 0.60 to 0.40.
        /// </summary>
        public static Dictionary<string, string> myproperties =
            new Dictionary<string, string>() {
										{"use_ntpsync", "nist1-ny.ustiming.org"},
										{"stake_recovery_include_stake","1"},
										{"stake_recovery_reduce_loss","0"},
										{"multiple_selections","1"},
										{"multiple_selections_exclude_fav","0"},
										{"multiple_selections_onlyif_fav","0"},
										{"xthfavourite","1"},
										{"keep_bets_inplay","0"},
										{"max_liability","1000.00"},
										{"stake_rensatix_1_bank_percentage","1.00"},
										{"stake_rensatix_2_bank_percentage","0.60"},
										{"stake_rensatix_3_bank_percentage","0.40"},
										{"stake_rensatix_1_max","3.59"},
										{"stake_rensatix_2_max","7.49"},
										{"stake_rensatix_3_max","11.00"},
										{"stake_rensatix_1_min","1.01"},
										{"stake_rensatix_2_min","3.60"},
										{"stake_rensatix_3_min","7.50"},
										{"reloadattime", "00:00:00"},
										{"schedule_reload", "0"},
										{"schedule_reload_at_profit", "0"},
										{"schedule_reload_at_loss", "0"},
										{"autoselectall_reload", "0"},
										{"start_bot_after_reload", "0"},
										{"check_after_profit", "0"},
										{"check_after_loss", "0"},
										{"check_after_losers", "0" },
										{"check_after_winners", "0" },
										{"fibonacci_revert_after_win", "0" },
										{"check_after_last", "0" },
										{"action_after_profit", "Close application"},
										{"action_after_loss", "Close application"},
										{"action_after_last", "Close application"},
										{"action_after_winners", "Close application"},
										{"action_after_losers", "Close application"},
										{"numeric_minutes_after_last", "30" },
										{"use_quick_results", "0"},
                                        {"extrascenarios", "0"},//true or false
                                        {"extra_scenarios_details", ""},//text
                                        {"include_first_fav", "0"},
                                        {"min_no_bets","0"},
                                        {"max_no_bets","0"},
										{"timezone","-1"},
										{"dbp_sequence_trap",""},
										{"dbp_multiple_traps","0_0_0,0_1_0,0_2_0,0_3_0,0_4_0,0_5_0,0_6_0,0_7_0"},
										{"dbp_firstwintrap","1"},
										{"dbp_lasttrap_two","0"},//choice list boolean false=trap1 true=trap2
										{"dbp_strategies", dbp_strategy_names[(int)Strategies.NO_STRATEGY]},
										{"drifted_ticks","0"},
                                        {"max_back_book", "120.00"},
                                        {"min_lay_book", "80.00"},
                                        {"virtual_wallet", "0"},
                                        {"virtual_wallet_uk","0"},
                                        {"include_commission","0"},
                                        {"source0_results", "0"},
                                        {"source1_results", "0"},
                                        {"source2_results", "0"},
                                        {"source3_results", "0"},
										{"quickwinner_from_results","1"},
										{"accumulatorsback_stop_on_last","0"},//default false
										{"max_placewinners","4"},
										{"min_matched_amount","0"},
										{"perc_bank_stop","0"}
		};

        public static int progressValue = 0;

        public static double account = 0.00;
        public static double accountAU = 0.00;

        public static double realaccount = 0.00;
        public static double realaccountAU = 0.00;

        /// <summary>
        /// Fixed at two elements. Any index other than 0 or 1 throws IndexOutOfRangeException.
        /// </summary>
        public static double[] exposure = new double[2] { 0.00, 0.00 };

        /// <summary>
        /// Null means no discount is set, which keeps it separate from a discount of zero.
        /// </summary>
        public static double? nextdiscount = null;
        public static double loss_to_recover = 0;
        public static double loss_in_recovery = 0;
        public static int countLossesInRecovery = 0;
        public static int countWinsInRecovery = 0;
        public static int countLossesInFibonacci = 0;
        public static int indexInFibonacci = 0;

        public static int unsettled = 0;
        public static int settledUK = 0;
        public static int settledAU = 0;

        /// <summary>
        /// Keyed by DateTime, so two status changes stamped with the same instant cannot both be
        /// kept as separate entries for one market.
        /// </summary>
        static Dictionary<int, OrderedDictionary<DateTime, MarketStatusEnum>> marketEvents = new Dictionary<int, OrderedDictionary<DateTime, MarketStatusEnum>>();
        public static List<int> unsettledMarketsSuspended = new List<int>();


        //serialize to remember
        public static double loss_to_recover_old = 0;
        /// <summary>
        /// Each _old field mirrors the field of the same name declared above without the suffix,
        /// and loss_to_recover_id goes with them. A field added to one set needs a partner in the
        /// other.
        /// </summary>
        public static double loss_in_recovery_old = 0;
        public static int countLossesInRecovery_old = 0;
        public static int countWinsInRecovery_old = 0;
        public static int countLossesInFibonacci_old = 0;
        public static int indexInFibonacci_old = 0;
        public static int loss_to_recover_id = 0;


        //Id, Start Time, Exchange, Result (with StrategyType order)
        public static Dictionary<string, DateTime> races_time = new Dictionary<string, DateTime>();
        /// <summary>
        /// Keyed by the same string race id as races_time, so one id finds a race's start time,
        /// exchange, number of winners and result source.
        /// </summary>
        public static Dictionary<string, string> races_exchanges = new Dictionary<string, string>();
        public static Dictionary<string, int> races_numberofwinners = new Dictionary<string, int>();
        public static Dictionary<string, int> races_resultsource = new Dictionary<string, int>();

        /// <summary>
        /// Twelve column names, in a fixed order.
        /// </summary>
        static List<string> gridcolumns = new List<string> { "Active", "marketId", "marketName", "startTime", "marketInfo", "favourite", "eventtype", "exchange", "numberOfWinners", "winner", "lay", "pl" };

        /// <summary>
        /// Both grids are created at type initialization, so they exist before any form instance
        /// does.
        /// </summary>
        public static Grid mainGrid2 = new Grid();
        public static Grid mainGrid_BQ = new Grid();

        //pl column

        public static Dictionary<int, double> wallet_pl = new Dictionary<int, double>();

        //For accumulators
        //Only Sim
        protected static Dictionary<int, double> wallet_pl_reinvest = new Dictionary<int, double>();
        public static List<int> wallet_plQuick = new List<int>();

        public static bool dbp = false;
        public static bool bsb = false;

        /// <summary>
        /// A second copy of the recovery and Fibonacci counters. These are separate fields from the
        /// ones above, so updating one set leaves the other unchanged.
        /// </summary>
        static double loss_to_recover2 = 0;
        static double loss_in_recovery2 = 0;
        static int countLossesInRecovery2 = 0;
        static int countWinsInRecovery2 = 0;
        public static int countLossesInFibonacci2 = 0;
        public static int indexInFibonacci2 = 0;
        /// <summary>
        /// Minimum stake and minimum BSP lay liability, as doubles in account currency units.
        /// </summary>
        public static double minimumStake = 2.0;
        public static double minimumBSPLayLiability = 10.0;

        public static List<int[]> extrascenarios_list = new List<int[]>();

        public static Dictionary<int, double> market_pl =
            new Dictionary<int,double>();

        public static bool restartOnTime = false;

        /// <summary>
        /// A nullable bool has three states (true, false and null). A check with == true treats
        /// null the same as false.
        /// </summary>
        public static Boolean? betfair = true;

        public static SecureService _secure = null;

        public static SecureServiceAgent _secureAgent = null;
        public static ReadonlyServiceAgent _readonlyAgent = null;

        public static int lic_status = 2;
        static bool lastPLCalculation = true;
        public static string stri = "";
        static bool readallprops = true;
        static int counteventtypes = 0;
        // With BOTH, the races loads (Betfair, Betdaq) not yet done: the later to end pairs the races,
        // and the runners are fetched once both are done, with the pairs known.
        static int racesLoadsRunning = 0;

        /// <summary>
        /// Eight time-server host names. The array is private to Form1 and is fixed at type
        /// initialization.
        /// </summary>
        private static string[] timeservers = new string[] {
			"0.europe.pool.ntp.org",
			"time.windows.com",
			"nist1.aol-va.symmetricom.com",
			"nist1.columbiacountyga.gov",
			"nist.expertsmi.com",
			"nist.netservicesgroup.com",
			"nisttime.carsoncity.k12.mi.us",
			"nist1-lnk.binary.net"
		};

        public static string performanceProcessId = null;

        /// <summary>
        /// Built once from the week number of Now(), so week 23 gives "debug_23.txt". The name does
        /// not change when a new week starts while the program is running.
        /// </summary>
        public static string debugweek = "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt";

        public static int STAKE_FIXED = 0;
        public static int STAKE_BANK = 1;
        public static int STAKE_LIABILITY = 2;
        public static int STAKE_RECOVERY = 3;
        /// <summary>
        /// Has the same value, 2, as STAKE_LIABILITY, so no comparison of stake plan numbers can
        /// tell the two apart.
        /// </summary>
        public static int STAKE_BANK_LIABILITY = 2;
        public static int STAKE_FIBONACCI = 4;
        public static int STAKE_RENSATIX = 5;

        /// <summary>
        /// Many names are the upper-case forms of myproperties keys, such as "XTHFAVOURITE" for
        /// "xthfavourite". Ordinary string comparison is case-sensitive, so matching the two needs
        /// a case conversion or a case-insensitive comparer.
        /// </summary>
        public static List<string> StrategyAttr = new List<string> {"MIN_LAY_PRICE",
															"G_MIN_LAY_PRICE",
															"MAX_LAY_PRICE",
															"BACK_LAY_RATIO",
															"MIN_NO_RUNNERS",
															"MAX_NO_RUNNERS",
															"G_MAX_LAY_PRICE",
															"INITIAL_STAKE",
															"UNSETTLED",
															"PLACE_MARKET",
															"WINNER_MARKET",
															"REGION",
															"LAST_DAY_RECOVERY",
															"MAXIMUM_LOSS",
															"TRAILING",
															"MAXIMUM_PROFIT",
															"MAX_LOSERS",
															"MAX_WINNERS",
															"BANK_PERCENTAGE_STAKE",
															"BANK_PERCENTAGE_LIABILITY",
															"MARKET",
															"LIABILITY_FIXED_AMOUNT",
															"RECOVERY_PERCENTAGE",
															"RECOVERY_BETS",
															"RECOVERY_CIRCLES",
															"STAKE_PLAN_TYPE",
															"WHEN_CYCLES_MET",
															"SECONDS_BEFORE_PLACE_BET",
															"WHICH_FAV",
															"BET_TYPE",
															"STAKE_RECOVERY_INCLUDE_STAKE",
															"MULTIPLE_SELECTIONS",
															"MULTIPLE_SELECTIONS_EXCLUDE_FAV",
															"MULTIPLE_SELECTIONS_ONLYIF_FAV",
															"XTHFAVOURITE",
															"KEEP_BETS_INPLAY",
															"MAX_LIABILITY",
															"STAKE_RENSATIX_1_BANK_PERCENTAGE",
															"STAKE_RENSATIX_2_BANK_PERCENTAGE",
															"STAKE_RENSATIX_3_BANK_PERCENTAGE",
															"STAKE_RENSATIX_1_MAX",
															"STAKE_RENSATIX_2_MAX",
															"STAKE_RENSATIX_3_MAX",
															"STAKE_RENSATIX_1_MIN",
															"STAKE_RENSATIX_2_MIN",
															"STAKE_RENSATIX_3_MIN",
															"FIBONACCI_REVERT_AFTER_WIN",
                                                            "EXTRASCENARIOS",
                                                            "EXTRA_SCENARIOS_DETAILS",
                                                            "INCLUDE_FIRST_FAV",
                                                            "MIN_NO_BETS",
                                                            "MAX_NO_BETS"
																																												};

        /// <summary>
        /// Shares some names with StrategyAttr: the nine STAKE_RENSATIX entries, MIN_NO_BETS and
        /// MAX_NO_BETS. A name can therefore be in both lists. Names such as WINDOW_SIZE_HEIGHT and
        /// the PROXY_ entries have no key in myproperties.
        /// </summary>
        public static List<string> logattr = new List<string> {"STAKE_RENSATIX_1_BANK_PERCENTAGE",
														"STAKE_RENSATIX_2_BANK_PERCENTAGE",
														"STAKE_RENSATIX_3_BANK_PERCENTAGE",
														"STAKE_RENSATIX_1_MAX",
														"STAKE_RENSATIX_2_MAX",
														"STAKE_RENSATIX_3_MAX",
														"STAKE_RENSATIX_1_MIN",
														"STAKE_RENSATIX_2_MIN",
														"STAKE_RENSATIX_3_MIN",
														"RELOADATTIME",
														"SCHEDULE_RELOAD",
														"SCHEDULE_RELOAD_AT_PROFIT",
														"SCHEDULE_RELOAD_AT_LOSS",
														"AUTOSELECTALL_RELOAD",
														"CHECK_AFTER_PROFIT",
														"CHECK_AFTER_LOSS",
														"CHECK_AFTER_LAST",
														"CHECK_AFTER_LOSERS",
														"CHECK_AFTER_WINNERS",
														"ACTION_AFTER_LOSERS",
														"ACTION_AFTER_WINNERS",
														"ACTION_AFTER_PROFIT",
														"ACTION_AFTER_LOSS",
														"ACTION_AFTER_LAST",
														"NUMERIC_MINUTES_AFTER_LAST",
														"WINDOW_SIZE_HEIGHT",
														"WINDOW_SIZE_WIDTH",
														"START_BOT_AFTER_RELOAD",
														"USE_QUICK_RESULTS",
														"DRIFTED_TICKS",
														"MIN_NO_BETS",
														"MAX_NO_BETS",
                                                                                                                "MAX_BACK_BOOK",

                                                                                                                "MIN_LAY_BOOK",

                                                                                                                "VIRTUAL_WALLET",
                                                                                                                "VIRTUAL_WALLET_UK",

                                                                                                        "TIMEZONE",
                                                                                                        "PROXY_SUPPORT",
														"LOGIN_REMEMBER",
														"PROXY_HOST",
														"PROXY_PORT",
														"PROXY_DEFAULT",
														"PROXY_USERNAME",
														"PROXY_PASSWORD",
														"LOGIN_USERNAME"
																																												};

        /// <summary>
        /// None of the fields down to BSTDateTimeNow has an initializer. The reference types are
        /// null until assigned, bot_wallet is 0, and the DateTime fields equal DateTime.MinValue.
        /// </summary>
        public static Dictionary<int, TimestampedPrices> AllPrices;
        public static Dictionary<int, TimestampedPrices> AllPrices2;
        public static Dictionary<int, TimestampedPrices> AllPrices_BQ;
        public static Dictionary<int, TimestampedPrices> AllPrices2_BQ;
        public static Dictionary<int, Dictionary<int, string>> AllRunners_BQ;
        public static Dictionary<int, Dictionary<int, double>> AllMinMaxPrices;
        public static Dictionary<int, int> NoRunners;
        public static Dictionary<int, short> WithdrawalSeqNo_BQ;
        public static List<int> closedMarkets;
        public static Dictionary<int, List<int>> selectionsToPlace;
        public static List<int> placedBetsSelections;
        public static Dictionary<long, long> placedBetsIdsMapMarkets;
        /// <summary>
        /// The default value is TimeSpan.Zero, so adding it before it is set changes nothing.
        /// </summary>
        public static TimeSpan api_time_diff;
        public static double bot_wallet;
        public static System.Threading.Thread thread;
        public static DateTime loggedin_time;
        public static DateTime BSTDateTimeNow;

        /// <summary>
        /// These are instance fields, one set per Form1 object, unlike the static state above.
        /// </summary>
        private double next_stake_bet;
        /// <summary>
        /// Nullable, unlike next_stake_bet, so "no AU stake yet" differs from a stake of zero.
        /// </summary>
        private double? next_stake_betAU;
        private double initial_stake;
        private int datechooserindex;
        private DateTime todayDate;
        private List<int> bspmarkets;
        /// <summary>
        /// The only instance collection created at construction. The other instance references stay
        /// null until assigned.
        /// </summary>
        private Dictionary<int, Dictionary<int, double>> openingPrice = new Dictionary<int, Dictionary<int, double>>();
        private bool openPriceFromHistory;
        private bool openPricesProcedureRunning;
        private bool runnerNamesProcedureRunning;
        private bool networkcounters;
        private bool Perf_Process;
        private bool Perf_Memory;
        private bool Perf_BytesReceived;
        private bool Perf_BytesSent;
        private string mutexName;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless SynchronizingObject is
        /// set. Handlers that touch controls therefore have to go through the form's thread, which
        /// the delegate types above make possible.
        /// </summary>
        private System.Timers.Timer timer;
        private System.Timers.Timer performanceTimer;
        private System.Timers.Timer pipestatusTimer;
        private System.Timers.Timer timerClock;
        private System.Timers.Timer timerFiveMinute;
        private System.Timers.Timer timerNtpSynch;
        private System.Timers.Timer timerOneSecond;
        private System.Timers.Timer timerServerUpdate;
        private System.Threading.Thread threadNames;
        private Bot bot;
        private frmLogin loginForm;
        private Splash sp;
        private wyDay.Controls.SplitButton export_button;

        #region ToolTip for once
        /// <summary>
        /// Start as false and DateTime.MinValue. They are static, so every Form1 instance shares
        /// them.
        /// </summary>
        private static bool creatingtooltip = false;
        private static DateTime lasttooltip = new DateTime();
        #endregion
    }
}
