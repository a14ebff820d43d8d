/*
 * Automates bet placement on the markets listed in the main grid, in live, replay and simulation
 * modes. Start launches a foreground thread that runs OnTimer. OnTimer scans the rows every few
 * hundred milliseconds, adds or clears reasons in Form1.highlight_bet, and for a market that still
 * qualifies adds its id to toPlaceBets and requests fresh prices. The price answer reaches
 * GetMarketPricesTask_OnGetGetMarketPrices, which re-checks each selection, works out price and
 * stake from the stake plan, enforces liability, funds and profit or loss limits, marks the
 * selection placed, and then records a simulated bet or sends it through PlaceBet. Placement and
 * update callbacks log bet ids, run a two-step resize for stakes under the exchange minimum, and
 * on some failures queue the selection in placedBetsSelections_todelete, which OnTimer empties at
 * the start of its next pass. All state is static and shared with Form1, and the price, update and
 * BQ callbacks move onto the UI thread before they touch it.
 */
using BetBot;
using BetBot.betfair.UK.exchange;
using CSharpAPI5.Utils;
using GBE_Data.DataObjects;
using Market = GBE_Data.DataObjects.Market;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace CSharpAPI5
{
    /// <summary>
    /// Every member except CheckFunds is static. One bot state is therefore shared by the polling
    /// thread started in Start and by the event handlers that the API tasks raise.
    /// </summary>
    class Bot
    {
        public delegate void CheckTimerDelegate(Object source, System.Timers.ElapsedEventArgs e);
        public delegate void OnTimerDelegate(string id);
        private delegate void SetHeightCallBack(Object source, System.Timers.ElapsedEventArgs e);
        /// <summary>
        /// Matches the signature of Form1.UpdateStatus, so UpdateStatus can post that call to the
        /// UI thread with BeginInvoke.
        /// </summary>
        private delegate void SetStatusCallBack(bool start);

        /// <summary>
        /// Holds the most recently created loop thread. Each Start overwrites it. An older thread
        /// is not stopped through this field: it ends when OnTimer finds it is no longer on top of
        /// createdthreads.
        /// </summary>
        private static Thread thread;
        /// <summary>
        /// The main form. It is used to read the grid in Start and to move callbacks onto the UI
        /// thread with Invoke. It is set in the static constructor, and Start sets it again if it
        /// is still null.
        /// </summary>
        private static Form mForm;
        /// <summary>
        /// Managed thread ids of loop threads, in start order. OnTimer only ever compares the top
        /// entry with its own id. No code in this class removes entries, so the newest Start always
        /// owns the top.
        /// </summary>
        private static Stack<int> createdthreads = new Stack<int>();
        private static CultureInfo culture_GB;
        /// <summary>
        /// The run flag. OnTimer tests it before every row. Stop clears it, and the price callback
        /// clears it before calling Stop when a profit, loss or count limit is reached.
        /// </summary>
        public static bool started = false;

        /// <summary>
        /// Markets that passed every check in OnTimer and wait for their price answer. OnTimer adds
        /// the id just before it requests prices. The price callback removes it and places bets
        /// only for ids it finds here. An answer for any other market only releases held
        /// selections.
        /// </summary>
        private static List<int> toPlaceBets;
        private static List<int> placingBets;

        /// <summary>
        /// Set when Start launches a loop and again on every tick. It holds the local time of the
        /// latest activity of the loop.
        /// </summary>
        public static DateTime livetimer;

        /// <summary>
        /// Both values are parsed once in the static constructor with en-GB formatting. The loop in
        /// OnTimer sleeps a fixed 200 or 300 ms and reads SECONDS_BEFORE_PLACE_BET from the
        /// settings on every use instead.
        /// </summary>
        private static double minutes_before_place_bet;
        private static double seconds_bot_timer;

        /// <summary>
        /// Selection ids marked as placed by the price callback, grouped under their market id. The
        /// price callback adds to it just after it marks a selection in placedBetsSelections.
        /// </summary>
        private static Dictionary<int, List<int>> temp_selections_placed = new Dictionary<int, List<int>>();
        /// <summary>
        /// Queue of selection ids to take out of Form1.placedBetsSelections. Every access in this
        /// class holds a lock on the list itself. Failure callbacks add ids, and OnTimer removes
        /// them from placedBetsSelections and clears the queue at the start of each pass.
        /// </summary>
        private static List<int> placedBetsSelections_todelete = new List<int>();
        /// <summary>
        /// The event type, "G" or "H", of each market the selection loop in OnTimer has reached. It
        /// is recorded the first time only.
        /// </summary>
        private static Dictionary<int, string> eventtype = new Dictionary<int, string>();
        /// <summary>
        /// Scheduled start of each market, keyed by the market id as a string. Start fills it from
        /// the grid. OnTimer reads it to decide when a market enters its betting window, and skips
        /// any market without an entry.
        /// </summary>
        private static Dictionary<string, DateTime> races_time = new Dictionary<string, DateTime>();
        /// <summary>
        /// Read once when the type loads. Later changes to BET_INPLAY do not affect this field.
        /// </summary>
        private static bool bet_inplay = Settings1.Default.BET_INPLAY == "1";
        /// <summary>
        /// Runs once, before Bot is first used. The main job is to subscribe this class to the task
        /// events, so every later price, placement and update answer comes back here. An exception
        /// is logged and not rethrown. Fields assigned after the failing line, such as toPlaceBets,
        /// then stay unset.
        /// </summary>
        static Bot()
        {
            try
            {
                // Settings are parsed as en-GB so that "." is the decimal separator whatever the
                // machine culture.
                culture_GB = CultureInfo.GetCultureInfoByIetfLanguageTag("en-GB");
                // A missing or non-numeric setting throws a FormatException here. The catch below
                // logs it, and the subscriptions that follow are then skipped.
                minutes_before_place_bet = double.Parse(Settings1.Default["MINUTES_BEFORE_PLACE_BET"].ToString(), culture_GB);
                seconds_bot_timer = double.Parse(Settings1.Default["SECONDS_BOT_TIMER"].ToString(), culture_GB);
                started = false;
                // GetThisForm may run before the form exists, which is why Start checks mForm for
                // null again.
                mForm = Form1.GetThisForm();
                // Three different price tasks feed one handler. The handler tells them apart by
                // which of respUK, respAU and market it receives, and only bets when the task sets
                // toplace.
                GetMarketPricesTask.OnGetMarketPrices += GetMarketPricesTask_OnGetGetMarketPrices;
                GetMarketPricesTask_BQ.OnGetMarketPrices += GetMarketPricesTask_OnGetGetMarketPrices;
                // The single and batch placement events both name PlaceBetTask_OnPlaceBet. The
                // compiler picks the overload whose parameters match each event's delegate, so
                // single answers and array answers reach different methods.
                PlaceBetTask.OnPlaceBet += PlaceBetTask_OnPlaceBet;
                PlaceBetTaskMultiple.OnPlaceBet += PlaceBetTask_OnPlaceBet;
                UpdateBetTask.OnUpdateBet += UpdateBetTask_OnUpdateBet;
                // BQ placement answers have their own handler because they carry a different
                // response type and report success through order handles.
                PlaceBetTask_BQ.OnPlaceBet_BQ += PlaceBetTask_OnPlaceBet_BQ;
                GetMarketPricesTask_Relive.OnGetMarketPrices += GetMarketPricesTask_OnGetGetMarketPrices;
                toPlaceBets = new List<int>();
                placingBets = new List<int>();

            }
            catch (Exception ex1)
            {
                Utilities.Exc(ex1);
            }
        }
        /// <summary>
        /// Shows the bot's state on the form, also when the bot stops itself at a limit.
        /// </summary>
        private static void UpdateStatus(bool start)
        {
            // The cast gives null when mForm is not a Form1. Nothing is posted then, and no handle
            // check is made before the form is created.
            Form1 form = mForm as Form1;
            // BeginInvoke returns at once, so the loop thread or callback that changes the status
            // never waits for the UI thread.
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke(new SetStatusCallBack(form.UpdateStatus), start);
        }
        /// <summary>
        /// Caches start times from the grid and then launches a new loop thread. Calling it while a
        /// loop runs does not stop that loop directly: the new thread's id goes on top of
        /// createdthreads, and the older loop returns at its next tick.
        /// </summary>
        public static void Start()
        {
            // Set before the grid is read, so the flag is already true even if the rest of Start
            // throws and is only logged.
            started = true;
            try
            {
                if (mForm == null)
                {
                    mForm = Form1.GetThisForm();
                }
                // The grid is found by control name on the form. If "mainGrid" is not present, the
                // cast yields null, the loop below throws, and the catch only logs it. The status
                // is then not updated to started.
                DataGridView grid = (DataGridView)mForm.Controls["mainGrid"];

                // Every row must have non-null marketId and startTime values. Otherwise ToString
                // throws, and the remaining rows are not cached.
                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    // Start times are cached once per market id as strings. A later change of time
                    // in the grid is not picked up.
                    if (!races_time.ContainsKey(grid.Rows[i].Cells["marketId"].Value.ToString()))
                        races_time.Add(grid.Rows[i].Cells["marketId"].Value.ToString(), DateTime.Parse(grid.Rows[i].Cells["startTime"].Value.ToString(), culture_GB));
                }
                int id = Thread.CurrentThread.ManagedThreadId;


                // Debug files are named by the week number of Form1.Now(), for example
                // debug_12.txt, so one file collects all loop traces of a week.
                Utilities.write("\nThread ID:" + Thread.CurrentThread.ManagedThreadId.ToString() + ", " + Thread.CurrentThread.Name + " creates new thread\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                // OnTimer is the thread body. The thread name is the creation time in HH:mm:ss,
                // which makes log lines from different loops easy to tell apart.
                thread = new Thread(OnTimer);
                thread.Name = Form1.Now().ToString("HH:mm:ss");
                Utilities.write("\nThread ID:" + thread.ManagedThreadId.ToString() + ", " + thread.Name.ToString() + " created\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                // A foreground thread keeps the process alive until the loop returns after Stop
                // clears started.
                thread.IsBackground = false;
                thread.Start();
                // The push happens after thread.Start. The new thread still finds its own id on
                // top, because its first action is to sleep 200 or 300 ms before it reads
                // createdthreads.
                createdthreads.Push(thread.ManagedThreadId);
                // Also stamped here so the time of the latest activity is set before the first
                // tick.
                livetimer = DateTime.Now;
                UpdateStatus(true);
            }
            catch (Exception ex1)
            {
                Utilities.Exc(ex1);
            }
        }
        /// <summary>
        /// Only clears the flag and posts the stopped status. The loop thread is not joined or
        /// interrupted. It returns when it next reaches the row check in OnTimer.
        /// </summary>
        public static void Stop()
        {
            started = false;
            try
            {
                UpdateStatus(false);

            }
            catch (Exception ex1)
            {
                Utilities.Exc(ex1);
            }
        }
        /// <summary>
        /// Stands in for a real placement in simulation mode and for cover bets. It marks the
        /// market as placed, raises the unsettled count, and writes a tab-separated Place line to
        /// the daily log. asunmatched only chooses the trailing U or M flag in that line. Nothing
        /// is sent to any exchange.
        /// </summary>
        public static void PlaceBetInSimulation(int market_ID, int selectionId, string bettype, double price, double size, bool asunmatched = false)
        {
            try
            {
                // Log files are named by the selected date as yyyyMMdd, for example
                // log20240105.txt.
                string filepath = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
                // Adding the market to placedBets has the same effect as a real successful
                // placement: OnTimer no longer selects the market.
                if (!Form1.placedBets.Contains(market_ID))
                {
                    Form1.placedBets.Add(market_ID);
                }
                // The simulated bet counts towards the unsettled limit that OnTimer checks against
                // UNSETTLED.
                Form1.unsettled++;
                // Example: market 123, selection 45, price 3.5, stake 2 and bet type "l" give the
                // fields Place, 123, SIM, 45, 3.50, 2.00, L and M, joined by tabs. Price and stake
                // are always written with two decimals and a "." separator.
                string line = "Place\t" + market_ID.ToString() + "\tSIM\t" + selectionId + "\t" + price.ToString("0.00", culture_GB) + "\t" + size.ToString("0.00", culture_GB) + "\t" + bettype.ToUpper() + "\t" + (asunmatched ? "U" : "M") + "\n";
                Utilities.write(line, "log" + filepath + ".txt");
                // In replay the bets are also kept in memory (rl_log), where ReadMatchedBetsInSim
                // reads them.
                if (Form1.relive)
                    Form1.rl_log += line;



                
                // In replay, matched bets are read back at once so the simulated bet can settle.
                if (Form1.relive)
                {
                    Form1.ReadMatchedBetsInSim();
                }
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }
        /// <summary>
        /// Thread body started by Start. Each tick it sleeps, confirms it is still the newest loop,
        /// empties the removal queue, and scans every grid row. A row that passes all market and
        /// selection checks is queued in toPlaceBets, and a price request is sent. The bet itself
        /// is placed later, from the price callback.
        /// </summary>
        public static void OnTimer()
        {

            try
            {
                // backbet is true when BET_TYPE is "l". It is read once per loop thread, so a
                // change of BET_TYPE reaches the book checks only after Start runs a new loop.
                // When true the book checks use MIN_LAY_BOOK; otherwise they use MAX_BACK_BOOK.
                bool backbet = Utilities.GetProperty("BET_TYPE").ToLower() == "l";
                // The scan reads Form1.mainGrid2 and takes most cell values from Form1.rowsmap.
                // This is a different grid from the DataGridView that Start reads start times
                // from.
                Grid grid = Form1.mainGrid2;
                // Leaves only by return (a newer loop, or started cleared while a row is checked)
                // or by an exception reaching the outer catch, which calls Stop.
                while (true)
                {
                    // The sleep is a fixed pause between passes, not a schedule. The time between
                    // passes is therefore the sleep plus however long the row scan took.
                    if (Form1.relive)
                        System.Threading.Thread.Sleep((int)(200));
                    else
                        System.Threading.Thread.Sleep((int)(300));
                    livetimer = DateTime.Now;
                    // Each call to Start pushes a new thread id. The check compares this thread
                    // with the newest one so that two loops never place bets side by side.
                    if (createdthreads.Peek() != Thread.CurrentThread.ManagedThreadId)
                    {
                        Utilities.write("I am suspending my self...", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                        // An older loop thread whose id is no longer on top of createdthreads ends
                        // here, so only the most recently started thread keeps scanning the grid
                        // and no parked foreground thread keeps the program from exiting.
                        return;
                    }

                    // Removals are deferred to this loop. Failure callbacks only queue the
                    // selection ids, and this thread takes them out of placedBetsSelections at the
                    // start of each pass, then empties the queue.
                    lock (placedBetsSelections_todelete)
                    {
                        // Removing an id that another callback has just re-marked releases that
                        // newer mark too, because the queue holds selection ids without their
                        // market.
                        foreach (int s in placedBetsSelections_todelete)
                        {
                            if (Form1.placedBetsSelections.Contains(s))
                            {
                                Form1.placedBetsSelections.Remove(s);
                            }
                        }
                        placedBetsSelections_todelete.Clear();
                    }
                    // Rows are scanned top to bottom. A row whose checks end in continue only
                    // moves on to the next row, while the replay break further down ends the pass.
                    for (int i = 0; i < grid.Rows.Count; i++)
                    {
                        // Checked on every row, so Stop takes effect partway through a pass.
                        if (!started)
                        {
                            return;
                        }

                        DateTime BST = Utilities.ToBST(DateTime.Now);
                        if (grid.Rows[i].Cells["marketId"] != null)
                        {
                            // The marketId cell must hold an integer. Any other text throws a
                            // FormatException outside the inner try, which ends the loop through
                            // the outer catch and stops the bot.
                            int market_ID = int.Parse(grid.Rows[i].Cells["marketId"].ToString());

                            if (Form1.rowsmap.ContainsKey(market_ID) && Form1.rowsmap[market_ID].DefaultCellStyle.BackColor == Form1.ColorActive)
                            {
                                // Active rows are skipped in live mode unless in-play betting is
                                // on. In replay without in-play betting they are closed instead.
                                if (!bet_inplay && !Form1.relive)
                                    continue;
                                if (Form1.relive && (!bet_inplay))
                                {
                                    if (!Form1.suspendedMarkets.Contains(market_ID))
                                        Form1.suspendedMarkets.Add(market_ID);
                                    if (!Form1.closedMarkets.Contains(market_ID))
                                        Form1.closedMarkets.Add(market_ID);
                                }
                            }
                            // Closed markets and markets without a rowsmap entry are skipped. In
                            // replay the row must also have a value in its first cell.
                            if (!Form1.closedMarkets.Contains(market_ID) && Form1.rowsmap.ContainsKey(market_ID))
                            {
                                if (!Form1.relive || Form1.rowsmap[market_ID].Cells[0].Value != null)
                                {

                                    // A market added to the grid after Start has no cached start
                                    // time and is never bet on until Start runs again.
                                    if (races_time.ContainsKey(market_ID.ToString()))
                                    {
                                        // diff is negative before the scheduled start and positive
                                        // once the race is off. For example, 30 seconds before the
                                        // off it is -30. With SECONDS_BEFORE_PLACE_BET = 20 the
                                        // market is not yet eligible.
                                        TimeSpan diff =  Utilities.ToBST(Form1.Now()).Subtract(races_time[market_ID.ToString()]);
                                        if (Form1.relive)
                                        {
                                            // In replay, a market still more than
                                            // SECONDS_BEFORE_PLACE_BET before its start ends the
                                            // whole row scan for this pass with break, not just
                                            // this row. Rows after it are not examined until the
                                            // next tick.
                                            if (diff.TotalSeconds < -int.Parse(Settings1.Default["SECONDS_BEFORE_PLACE_BET"].ToString(), culture_GB))
                                                break;
                                            // In replay, a market more than 300 seconds past its
                                            // start is closed and suspended, so it drops out of
                                            // later passes.
                                            if (diff.TotalSeconds > 300) // more than 5 min inplay
                                            {
                                                if (!Form1.closedMarkets.Contains(market_ID))
                                                    Form1.closedMarkets.Add(market_ID);
                                                if (!Form1.suspendedMarkets.Contains(market_ID))
                                                    Form1.suspendedMarkets.Add(market_ID);
                                            }
                                        }
                                        // The window opens SECONDS_BEFORE_PLACE_BET seconds before
                                        // the start and has no upper end in live mode. With a
                                        // setting of 20, diff -15 passes and diff -25 does not.
                                        // The market also needs known runners, a non-empty lay
                                        // cell and no earlier placed bet.
                                        if (diff.TotalSeconds >= -int.Parse(Settings1.Default["SECONDS_BEFORE_PLACE_BET"].ToString(), culture_GB) &&
                                        Form1.AllRunners.ContainsKey(market_ID) &&
                                       grid.Rows[i].Cells["marketId"] != null &&
                                        Form1.rowsmap[market_ID].Cells["lay"].Value != null &&
                                        Form1.rowsmap[market_ID].Cells["lay"].Value.ToString().Length > 0 &&
                                        !Form1.placedBets.Contains(market_ID))
                                        {
                                            try
                                            {
                                                // A copy is iterated because Form1.selectionsToPlace
                                                // can change on other threads while this pass runs.
                                                Dictionary<int, List<int>> selectionsToPlace_copy = Utilities.CloneDictionary(Form1.selectionsToPlace);

                                                // A market with no chosen selections in
                                                // Form1.selectionsToPlace is passed over without any
                                                // reasons being recorded.
                                                if (selectionsToPlace_copy.ContainsKey(market_ID))
                                                {
                                                    // In replay, a market whose winner cell is empty is
                                                    // closed and suspended and then skipped for good.
                                                    if (Form1.relive && Form1.rowsmap2.ContainsKey(market_ID) && string.IsNullOrEmpty(Form1.rowsmap2[market_ID].Cells["winner"]))
                                                    {
                                                        if (!Form1.suspendedMarkets.Contains(market_ID))
                                                            Form1.suspendedMarkets.Add(market_ID);
                                                        if (!Form1.closedMarkets.Contains(market_ID))
                                                            Form1.closedMarkets.Add(market_ID);
                                                        continue;
                                                    }
                                                    // Both price maps must hold the market, and each
                                                    // must be newer than 3000000000 ticks. At 100 ns per
                                                    // DateTime tick, that is 300 seconds. Older or
                                                    // missing prices skip the market silently and leave
                                                    // its reasons unchanged.
                                                    if (!Form1.AllPrices.ContainsKey(market_ID)
                                                        || !Form1.AllPrices2.ContainsKey(market_ID)
                                                        || Form1.Now().Ticks - Form1.AllPrices[market_ID].TimeStamp > 3000000000
                                                        || Form1.Now().Ticks - Form1.AllPrices2[market_ID].TimeStamp > 3000000000)
                                                    {
                                                        continue;
                                                    }
                                                    // UNSETTLED caps open bets. A value of 0 or less
                                                    // disables the cap. With UNSETTLED = 3, a fourth
                                                    // market waits until one bet settles.
                                                    if (int.Parse(Settings1.Default.UNSETTLED) <= Form1.unsettled && int.Parse(Settings1.Default.UNSETTLED) > 0)
                                                    {
                                                        Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_UNSETTLED_BETS, Form1.highlight_bet);
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_UNSETTLED_BETS);
                                                    }


                                                    //------------BOOK MANAGEMENT -------------
                                                    if (double.Parse(Utilities.GetProperty(backbet ? "MIN_LAY_BOOK" : "MAX_BACK_BOOK"), culture_GB) > 0)
                                                    {
                                                        // GetBookPercentage is scaled by 100, so a value of
                                                        // 1.05 is compared as 105.
                                                        double currentbook = Utilities.GetBookPercentage(Form1.AllPrices[market_ID]) * 100;
                                                        // A book of 0 means no usable prices, so it is
                                                        // always treated as outside the limits.
                                                        if (currentbook == 0
                                                         || (backbet && currentbook < double.Parse(Utilities.GetProperty("MIN_LAY_BOOK"), culture_GB) ||
                                                            (!backbet && currentbook > double.Parse(Utilities.GetProperty("MAX_BACK_BOOK"), culture_GB))))
                                                        {
                                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_OUTSIDE_BOOK, Form1.highlight_bet);
                                                            continue;
                                                        }
                                                        else
                                                        {
                                                            Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_OUTSIDE_BOOK);
                                                        }
                                                    }

                                                    //------------BOOK MANAGEMENT -------------
                                                    if (selectionsToPlace_copy.ContainsKey(market_ID) &&
                                                        Form1.StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
                                                    {
                                                        List<double> prcs = new List<double>();
                                                        foreach (int i1 in selectionsToPlace_copy[market_ID])
                                                        {
                                                            if (Form1.AllPrices[market_ID].ContainsKey(i1))
                                                                prcs.Add(Form1.AllPrices[market_ID][i1]);
                                                        }

                                                        // The stake plan returns a pass or fail for each
                                                        // reason code. Each result adds or clears that
                                                        // market-level reason.
                                                        Dictionary<int, bool> retcheck = Form1.StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")].Check(new object[] { prcs.ToArray(), market_ID });
                                                        // A null result from Check leaves every plan reason
                                                        // as it was.
                                                        if (retcheck != null)
                                                            foreach (KeyValuePair<int, bool> p in retcheck)
                                                            {
                                                                if (!p.Value)
                                                                {
                                                                    Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, p.Key, Form1.highlight_bet);
                                                                }
                                                                else
                                                                {
                                                                    Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, p.Key);
                                                                }
                                                            }
                                                        //DUTCHING BOOK LIMITATION
                                                        if (Utilities.GetProperty("STAKE_PLAN_TYPE") == BetBot.Stake_Plans.Dutching.codename && double.Parse(Utilities.GetProperty("STAKE_PLAN_DUTCHING_PERC"), culture_GB) > 0)
                                                        {
                                                            double selected_book = Utilities.GetBookPercentage(prcs.ToArray()) * 100;
                                                            if (selected_book == 0
                                                            || (backbet && selected_book < double.Parse(Utilities.GetProperty("STAKE_PLAN_DUTCHING_PERC"), culture_GB) ||
                                                            (!backbet && selected_book > double.Parse(Utilities.GetProperty("STAKE_PLAN_DUTCHING_PERC"), culture_GB))))
                                                            {
                                                                Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_OUTSIDE_BOOK, Form1.highlight_bet);
                                                                continue;

                                                            }
                                                            else
                                                            {

                                                                Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_OUTSIDE_BOOK);
                                                            }
                                                        }
                                                    }

                                                    // An empty or zero MIN_MATCHED_AMOUNT turns the
                                                    // check off. A market with no matched total also
                                                    // passes.
                                                    if (Utilities.GetProperty("MIN_MATCHED_AMOUNT") != "" && int.Parse(Utilities.GetProperty("MIN_MATCHED_AMOUNT")) > 0)
                                                    {
                                                        if (Form1.BFMarkets.ContainsKey(market_ID) &&
                                                            Form1.BFMarkets[market_ID].TotalAmountMatched.HasValue &&
                                                            Form1.BFMarkets[market_ID].TotalAmountMatched.Value < int.Parse(Utilities.GetProperty("MIN_MATCHED_AMOUNT")))
                                                        {
                                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_MIN_MATCHED_AMOUNT, Form1.highlight_bet);
                                                            continue;
                                                        }
                                                        Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_MIN_MATCHED_AMOUNT);
                                                    }

                                                    // Only markets whose name contains "(place)" are
                                                    // limited by the number of winners.
                                                    if (Form1.rowsmap[market_ID].Cells["marketName"].Value != null &&
                                                        Form1.rowsmap[market_ID].Cells["marketName"].Value.ToString().ToLower().Contains("(place)") &&
                                                        Form1.races_numberofwinners.ContainsKey(market_ID.ToString()) &&
                                                        Form1.races_numberofwinners[market_ID.ToString()] > int.Parse(Utilities.GetProperty("MAX_PLACEWINNERS")))
                                                    {
                                                        Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_MAX_PLACEWINNERS, Form1.highlight_bet);
                                                        if (Form1.relive)
                                                        {
                                                            if (!Form1.suspendedMarkets.Contains(market_ID))
                                                                Form1.suspendedMarkets.Add(market_ID);
                                                            if (!Form1.closedMarkets.Contains(market_ID))
                                                                Form1.closedMarkets.Add(market_ID);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_MAX_PLACEWINNERS);
                                                    }

                                                    // The field-size limits apply only to horse ("H")
                                                    // markets.
                                                    if (grid.Rows[i].Cells["eventtype"].ToString() == "H")
                                                    {
                                                        if (Form1.NoRunners.ContainsKey(market_ID) && Form1.NoRunners[market_ID] > int.Parse(Settings1.Default.MAX_NO_RUNNERS))
                                                        {
                                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_MAX_NO_RUNNERS, Form1.highlight_bet);
                                                            if (Form1.relive)
                                                            {
                                                                if (!Form1.suspendedMarkets.Contains(market_ID))
                                                                    Form1.suspendedMarkets.Add(market_ID);
                                                                if (!Form1.closedMarkets.Contains(market_ID))
                                                                    Form1.closedMarkets.Add(market_ID);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_MAX_NO_RUNNERS);
                                                        }
                                                        if (Form1.NoRunners.ContainsKey(market_ID) && Form1.NoRunners[market_ID] < int.Parse(Settings1.Default.MIN_NO_RUNNERS))
                                                        {
                                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_MIN_NO_RUNNERS, Form1.highlight_bet);
                                                            if (Form1.relive)
                                                            {
                                                                if (!Form1.suspendedMarkets.Contains(market_ID))
                                                                    Form1.suspendedMarkets.Add(market_ID);
                                                                if (!Form1.closedMarkets.Contains(market_ID))
                                                                    Form1.closedMarkets.Add(market_ID);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_MIN_NO_RUNNERS);
                                                        }
                                                    }

                                                    if (Utilities.GetProperty("EXTRASCENARIOS") == "1")
                                                    {
                                                        bool outofrange = false;
                                                        // Each scenario holds three values: [0] is passed to
                                                        // GetTheFavourite, [1] picks the test (0 for a
                                                        // minimum, 1 for a maximum), and [2] is an index
                                                        // into CommonOddsCol for the limit. A favourite with
                                                        // no price also counts as out of range.
                                                        foreach (int[] scenario in Form1.extrascenarios_list)
                                                        {
                                                            // GetTheFavourite reads AllPrices for this market
                                                            // before the ContainsKey test. This relies on the
                                                            // stale-price check above, which has already
                                                            // required an AllPrices entry for the market.
                                                            int favId = Utilities.GetTheFavourite(Form1.AllPrices[market_ID], scenario[0]);
                                                            if (Form1.AllPrices.ContainsKey(market_ID) && Form1.AllPrices[market_ID].ContainsKey(favId))
                                                            {
                                                                double favprice = Form1.AllPrices[market_ID][favId];
                                                                // Example: a scenario {0, 1, 3} with
                                                                // CommonOddsCol[3] equal to 2.5 marks the market out
                                                                // of range when the favourite chosen with 0 is
                                                                // priced above 2.5.
                                                                double limit = double.Parse(Form1.CommonOddsCol[scenario[2]].ToString(), culture_GB);
                                                                if ((scenario[1] == 0 && favprice < limit) || (scenario[1] == 1 && favprice > limit))
                                                                    outofrange = true;
                                                            }
                                                            else
                                                            {
                                                                outofrange = true;
                                                            }
                                                        }
                                                        // A single failing scenario blocks the whole market.
                                                        if (outofrange)
                                                        {
                                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_EXTRA_ODDS_RANGE, Form1.highlight_bet);
                                                            continue;
                                                        }
                                                        Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_EXTRA_ODDS_RANGE);
                                                    }

                                                    // Key 0 holds reasons for the whole market. A
                                                    // blocking one skips the market before any selection
                                                    // is examined.
                                                    if (Form1.highlight_bet.ContainsKey(market_ID) && Form1.highlight_bet[market_ID].Count > 0 && Form1.highlight_bet[market_ID].ContainsKey(0))
                                                    {
                                                        int minreason = 99999;
                                                        // The lowest reason code decides. Any code at or
                                                        // below 50 blocks betting, while higher codes only
                                                        // highlight the row.
                                                        Form1.highlight_bet[market_ID][0].ForEach(r => minreason = Math.Min(minreason, r.Type));
                                                        // Example: reason types 30 and 70 together give
                                                        // minreason 30, so the market is skipped. Type 70
                                                        // alone gives 70, and the scan goes on.
                                                        if (minreason <= 50)//betting reasons, cannot bet
                                                        {
                                                            continue;
                                                        }
                                                    }


                                                    // Updates each chosen selection's own reasons. No
                                                    // bet is placed in this loop. Its outcome is only
                                                    // read back by the market checks after it.
                                                    foreach (int selectionId in selectionsToPlace_copy[market_ID])
                                                    {
                                                        // The favourite filters run when the row has no
                                                        // "active" value, or when a DBP strategy other than
                                                        // NO_STRATEGY is selected.
                                                        if (Form1.rowsmap[market_ID].Cells["active"].Value == null || Utilities.GetProperty("DBP_STRATEGIES") != Form1.dbp_strategy_namesEnum[Form1.Strategies.NO_STRATEGY])
                                                        {
                                                            if (Utilities.GetProperty("multiple_selections_exclude_fav") == "1")
                                                            {
                                                                // xthfavourite is 1-based, so 1 is passed as index
                                                                // 0.
                                                                int[] fav2 = Utilities.GetTheFavourites(Form1.AllPrices[market_ID], int.Parse(Utilities.GetProperty("xthfavourite")) - 1, 1);

                                                                // Only the selection at that favourite position gets
                                                                // NO_BET_EXCLUDE_FAVOURITE. When no favourite is
                                                                // found, the reason is cleared for every selection.
                                                                if (fav2 != null && fav2.Length > 0 && fav2[0] == selectionId)
                                                                {
                                                                    Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selectionId, Form1.NO_BET_EXCLUDE_FAVOURITE, Form1.highlight_bet);
                                                                }
                                                                else
                                                                {
                                                                    Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_EXCLUDE_FAVOURITE);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_EXCLUDE_FAVOURITE);
                                                            }

                                                            if (Utilities.GetProperty("multiple_selections_onlyif_fav") == "1")
                                                            {
                                                                int[] fav2 = Utilities.GetTheFavourites(Form1.AllPrices[market_ID], int.Parse(Utilities.GetProperty("xthfavourite")) - 1, 1);
                                                                // This is the opposite rule: every selection except
                                                                // the one at that position gets
                                                                // NO_BET_ONLYIF_FAVOURITE. With no favourite found,
                                                                // the reason is cleared.
                                                                if (fav2 != null && fav2.Length > 0 && fav2[0] != selectionId)
                                                                {
                                                                    Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selectionId, Form1.NO_BET_ONLYIF_FAVOURITE, Form1.highlight_bet);
                                                                }
                                                                else
                                                                {
                                                                    Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_ONLYIF_FAVOURITE);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_ONLYIF_FAVOURITE);
                                                            }
                                                        }

                                                        // G markets are checked against G_MIN_LAY_PRICE and
                                                        // G_MAX_LAY_PRICE. H markets use MIN_LAY_PRICE and
                                                        // MAX_LAY_PRICE. Any other event type gets neither
                                                        // price check.
                                                        if (grid.Rows[i].Cells["eventtype"].ToString() == "G")
                                                        {
                                                            if (!eventtype.ContainsKey(market_ID))
                                                            {
                                                                eventtype.Add(market_ID, "G");
                                                            }
                                                            // A selection with no current price is skipped. It
                                                            // keeps whatever reasons it had from earlier passes.
                                                            if (!Form1.AllPrices[market_ID].ContainsKey(selectionId))
                                                            {
                                                                Utilities.write("#1: " + selectionId.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                                                continue;
                                                            }
                                                            // STAKE_RENSATIX does its own price checks through
                                                            // StakeRensatix.ManageReasons, so the lay price limits
                                                            // are not applied.
                                                            if (Settings1.Default.STAKE_PLAN_TYPE != "STAKE_RENSATIX")
                                                            {
                                                                // Example: with G_MAX_LAY_PRICE 8, a price of 9 adds
                                                                // NO_BET_MAX_LAY_PRICE and a price of 7 clears it.
                                                                // The minimum below works the same way in the other
                                                                // direction.
                                                                if (Form1.AllPrices[market_ID][selectionId] > double.Parse(Settings1.Default["G_MAX_LAY_PRICE"].ToString(), culture_GB))
                                                                {
                                                                    // Under the DBP strategy at index 5, a price outside
                                                                    // the limits skips the selection silently instead of
                                                                    // recording a reason.
                                                                    if (Form1.dbp_strategy_names.Length >= 6 && Utilities.GetProperty("DBP_STRATEGIES") == Form1.dbp_strategy_names[(int)Form1.Strategies.FIRST_SELECTION_STRATEGY])
                                                                        continue;
                                                                    Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selectionId, Form1.NO_BET_MAX_LAY_PRICE, Form1.highlight_bet);
                                                                }
                                                                else
                                                                {
                                                                    Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_MAX_LAY_PRICE);
                                                                }
                                                                if (Form1.AllPrices[market_ID][selectionId] < double.Parse(Settings1.Default["G_MIN_LAY_PRICE"].ToString(), culture_GB))
                                                                {
                                                                    if (Form1.dbp_strategy_names.Length >= 6 && Utilities.GetProperty("DBP_STRATEGIES") == Form1.dbp_strategy_names[(int)Form1.Strategies.FIRST_SELECTION_STRATEGY])
                                                                        continue;
                                                                    Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selectionId, Form1.NO_BET_MIN_LAY_PRICE, Form1.highlight_bet);
                                                                }
                                                                else
                                                                {
                                                                    Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_MIN_LAY_PRICE);
                                                                }
                                                            }
                                                        }
                                                        else if (grid.Rows[i].Cells["eventtype"].ToString() == "H")
                                                        {
                                                            if (!eventtype.ContainsKey(market_ID))
                                                            {
                                                                eventtype.Add(market_ID, "H");
                                                            }
                                                            // Same rule as for G: a selection without a price is
                                                            // skipped and keeps its reasons.
                                                            if (!Form1.AllPrices[market_ID].ContainsKey(selectionId))
                                                            {
                                                                Utilities.writeT("#2: " + selectionId.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                if (Settings1.Default.STAKE_PLAN_TYPE != "STAKE_RENSATIX")
                                                                {
                                                                    // Example: with MAX_LAY_PRICE 10 and MIN_LAY_PRICE
                                                                    // 2, a price of 12 adds the maximum reason, 1.5 adds
                                                                    // the minimum reason, and 5 clears both.
                                                                    if (Form1.AllPrices[market_ID][selectionId] > double.Parse(Settings1.Default["MAX_LAY_PRICE"].ToString(), culture_GB))
                                                                    {
                                                                        if (Form1.dbp_strategy_names.Length >= 6 && Utilities.GetProperty("DBP_STRATEGIES") == Form1.dbp_strategy_names[(int)Form1.Strategies.FIRST_SELECTION_STRATEGY])
                                                                            continue;
                                                                        Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selectionId, Form1.NO_BET_MAX_LAY_PRICE, Form1.highlight_bet);

                                                                    }
                                                                    else
                                                                    {
                                                                        Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_MAX_LAY_PRICE);
                                                                    }
                                                                    if (Form1.AllPrices[market_ID][selectionId] < double.Parse(Settings1.Default["MIN_LAY_PRICE"].ToString(), culture_GB))
                                                                    {
                                                                        if (Form1.dbp_strategy_names.Length >= 6 && Utilities.GetProperty("DBP_STRATEGIES") == Form1.dbp_strategy_names[(int)Form1.Strategies.FIRST_SELECTION_STRATEGY])
                                                                            continue;
                                                                        Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selectionId, Form1.NO_BET_MIN_LAY_PRICE, Form1.highlight_bet);

                                                                    }
                                                                    else
                                                                    {
                                                                        Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_MIN_LAY_PRICE);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // A fresh StakeRensatix is built from the market's
                                                        // AllPrices for each selection. highlight_bet is
                                                        // passed by reference together with the result of
                                                        // IsPriceInBand, so that call can add or clear
                                                        // reasons in the shared map.
                                                        if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RENSATIX")
                                                        {
                                                            StakeRensatix rensatix = new StakeRensatix(Form1.AllPrices[market_ID]);
                                                            rensatix.ManageReasons(market_ID, selectionId, ref Form1.highlight_bet, rensatix.IsPriceInBand(selectionId));
                                                        }
                                                        // The back/lay ratio check is skipped for BSP and
                                                        // when BACK_LAY_RATIO is "0". In that case any
                                                        // earlier ratio reason is cleared.
                                                        if (Settings1.Default.BSP != "1" && (Utilities.GetProperty("BACK_LAY_RATIO") != "0"))
                                                        {
                                                            // A selection missing from either price map is
                                                            // skipped here. The checks above have already
                                                            // updated its reasons, but it gets no ratio or final
                                                            // check this pass.
                                                            if (!Form1.AllPrices.ContainsKey(market_ID) || !Form1.AllPrices[market_ID].ContainsKey(selectionId) || !Form1.AllPrices2[market_ID].ContainsKey(selectionId))
                                                                continue;
                                                            // For a lay the AllPrices price comes first. For a
                                                            // back the two price sources are swapped, so the
                                                            // ratio always compares the same pair of sides.
                                                            double? res = Utilities.CheckLayBackRatio(Settings1.Default.BET_TYPE.ToLower() == "l" ? Form1.AllPrices[market_ID][selectionId] : Form1.AllPrices2[market_ID][selectionId], Settings1.Default.BET_TYPE.ToLower() == "l" ? Form1.AllPrices2[market_ID][selectionId] : Form1.AllPrices[market_ID][selectionId]);
                                                            // A null ratio counts as a failure. BACK_LAY_RATIO
                                                            // is parsed here without culture_GB, so its decimal
                                                            // separator follows the machine culture.
                                                            if (!res.HasValue || res.Value > double.Parse(Settings1.Default.BACK_LAY_RATIO))
                                                            {
                                                                Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selectionId, Form1.NO_BET_BACK_LAY_RATIO, Form1.highlight_bet);
                                                            }
                                                            else
                                                            {
                                                                Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_BACK_LAY_RATIO);
                                                            }
                                                        }
                                                        else if (Form1.highlight_bet.ContainsKey(market_ID))
                                                        {
                                                            Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, Form1.NO_BET_BACK_LAY_RATIO);
                                                        }
                                                        // A selection with a blocking reason is skipped. Its
                                                        // reasons stay on the row so the grid shows why.
                                                        if (Form1.highlight_bet.ContainsKey(market_ID) && Form1.highlight_bet[market_ID].ContainsKey(selectionId))
                                                        {
                                                            int minreason = 99999;
                                                            Form1.highlight_bet[market_ID][selectionId].ForEach(r => minreason = Math.Min(minreason, r.Type));
                                                            if (minreason <= 50)//betting reasons, cannot bet
                                                            {
                                                                continue;
                                                            }
                                                        }


                                                        // Only writes diagnostics when the selection is
                                                        // already marked placed. It does not skip the
                                                        // selection.
                                                        if (Form1.placedBetsSelections.Contains(selectionId) &&
                                                            Form1.placedBetsSelectionsTree.ContainsKey(market_ID) &&
                                                            Form1.placedBetsSelectionsTree[market_ID].Contains(selectionId))
                                                        {
                                                            Utilities.writeT("#3: " + selectionId.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                                            Utilities.writeT("#4: " + Form1.placedBetsSelectionsTree.ContainsKey(market_ID).ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                                        }

                                                        // Reason type -50 is cleared for every selection
                                                        // that gets this far.
                                                        Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selectionId, -50);
                                                    }

                                                    {
                                                        // The count checks run after every selection has
                                                        // been updated, so QualifiedSelections sees this
                                                        // pass's reasons. Example: with MIN_NO_BETS 2 and
                                                        // one qualified selection, the market gets
                                                        // NO_BET_NO_PLACED_BETS.
                                                        int no_qualified_selections = Utilities.QualifiedSelections(market_ID).Length;
                                                        // The count covers qualified selections. A value of
                                                        // 0 for MIN_NO_BETS or MAX_NO_BETS disables that
                                                        // bound. Both bounds share the NO_BET_NO_PLACED_BETS
                                                        // reason.
                                                        if (Utilities.GetProperty("MIN_NO_BETS") != null && (int.Parse(Utilities.GetProperty("MIN_NO_BETS")) > 0) && (no_qualified_selections < int.Parse(Utilities.GetProperty("MIN_NO_BETS"))))
                                                        {
                                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_NO_PLACED_BETS, Form1.highlight_bet);
                                                            continue;
                                                        }
                                                        else
                                                        {
                                                            Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_NO_PLACED_BETS);
                                                        }
                                                        // A MAX pass clears the shared reason. This can
                                                        // never undo a MIN failure, because that path has
                                                        // already moved on with continue.
                                                        if (Utilities.GetProperty("MAX_NO_BETS") != null && (int.Parse(Utilities.GetProperty("MAX_NO_BETS")) > 0) && (no_qualified_selections > int.Parse(Utilities.GetProperty("MAX_NO_BETS"))))
                                                        {

                                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, 0, Form1.NO_BET_NO_PLACED_BETS, Form1.highlight_bet);
                                                            continue;
                                                        }
                                                        else
                                                        {
                                                            Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, 0, Form1.NO_BET_NO_PLACED_BETS);
                                                        }
                                                        // After the count checks, any remaining market-level
                                                        // reason at all stops the placement, not only a
                                                        // blocking one.
                                                        if (Form1.highlight_bet.ContainsKey(market_ID) && Form1.highlight_bet[market_ID].ContainsKey(0) && Form1.highlight_bet[market_ID][0].Count > 0)
                                                        {//at least one reason for 0, don't enter in way
                                                            continue;
                                                        }
                                                        // The market goes ahead if at least one selection
                                                        // has no blocking reason. The blocked ones are
                                                        // filtered again per selection at placement time.
                                                        bool dobet = false;
                                                        foreach (int selection_id1 in selectionsToPlace_copy[market_ID])
                                                        {
                                                            if (Form1.highlight_bet.ContainsKey(market_ID) && Form1.highlight_bet[market_ID].ContainsKey(selection_id1))
                                                            {
                                                                int minreason = 99999;
                                                                Form1.highlight_bet[market_ID][selection_id1].ForEach(r => minreason = Math.Min(minreason, r.Type));
                                                                if (minreason <= 50)//betting reasons, cannot bet
                                                                {
                                                                    continue;
                                                                }

                                                            }
                                                            dobet = true;
                                                            break;
                                                        }
                                                        if (!dobet)
                                                            continue;

                                                        // The market is queued before prices are requested.
                                                        // GetMarketPricesTask_OnGetGetMarketPrices only
                                                        // places bets for ids found in toPlaceBets and
                                                        // removes each one as it is handled.
                                                        toPlaceBets.Add(int.Parse(grid.Rows[i].Cells["marketId"].ToString()));
                                                        // Routing follows Form1.betfair. False sends the
                                                        // price request to BQ. True or null sends it to the
                                                        // replay task in replay, or to the exchange price
                                                        // task otherwise. The third argument true marks the
                                                        // request as one made for placement.
                                                        if (Form1.betfair != null && Form1.betfair == false)
                                                        {
                                                            //bq

                                                            IApiTask gmpt = new GetMarketPricesTask_BQ(Form1._readonlyAgent, Form1.betfair == null ? Form1.marketsMap[market_ID].Value : market_ID, true);
                                                            gmpt.PerformTask();
                                                        }
                                                        else if (Form1.betfair != null && Form1.betfair == true || Form1.betfair == null)
                                                        {
                                                            if (Form1.relive)
                                                            {
                                                                IApiTask gmpt_relive = new GetMarketPricesTask_Relive(market_ID, true);
                                                                gmpt_relive.PerformTask();
                                                            }
                                                            else if (Form1.races_exchanges[market_ID.ToString()] == "UK")
                                                            {
                                                                IApiTask gmpt1 = new GetMarketPricesTask(market_ID, 1, true);
                                                                gmpt1.PerformTask();
                                                            }
                                                            else
                                                            {
                                                                IApiTask gmpt1 = new GetMarketPricesTask(market_ID, 2, true);
                                                                gmpt1.PerformTask();
                                                            }
                                                        }
                                                    }

                                                }

                                            }
                                            catch (InvalidOperationException e)
                                            {
                                                Utilities.Exc(e);
                                            }
                                        }
                                    }
                                }

                            }
                        }

                    }

                }
            }
            catch (Exception ex1)
            {
                Utilities.Exc(ex1);
                // The loop has ended: the bot is shown stopped, so it can be started again.
                Stop();
            }
           
        }

        /// <summary>
        /// Handles every price answer. When toplace is true and the market waits in toPlaceBets, it
        /// applies the in-play rule and market status, then handles each chosen selection in turn:
        /// price, stake, limits, funds, marking as placed, and then a simulated bet or PlaceBet. In
        /// live batch mode, the collected bets go out together at the end.
        /// </summary>
        private static void GetMarketPricesTask_OnGetGetMarketPrices(GetMarketPricesCompressedResp respUK, BetBot.betfair.AU.exchange.GetMarketPricesCompressedResp respAU, Market market, bool toplace)
        {
            try
            {
                // Price callbacks can come from a worker thread. The call is re-posted to the UI
                // thread because the grids and shared dictionaries are touched below.
                if (mForm != null && mForm.InvokeRequired)
                {
                    // Invoke blocks the calling thread until the UI thread has run the whole
                    // handler, so the price task waits for the complete placement pass.
                    mForm.Invoke(new GetMarketPricesTask.OnGetMarketPricesDelegate(GetMarketPricesTask_OnGetGetMarketPrices), new object[] { respUK, respAU, market, toplace });
                }
                else
                {
                    // Answers to requests not made for placement carry toplace false and change
                    // nothing.
                    if (!toplace)
                        return;
                    // An exchange answer without marketPrices is dropped before anything is
                    // parsed, and the market stays queued in toPlaceBets.
                    if ((respUK != null && (respUK.marketPrices == null)) || (respAU != null && (respAU.marketPrices == null)))
                        return;
                    int market_ID = 0;
                    MarketStatusEnum mMarketStatus = MarketStatusEnum.ACTIVE;
                    bool inrunning = false;
                    int selections_prices_length = 0;
                    MarketPrices mkts = null;
                    // Replay price files may hold serialized XML instead of the compressed price
                    // string. Such a payload is deserialized directly.
                    if (Form1.relive && respUK != null && ((respUK.marketPrices as String).StartsWith("<?xml")))
                    {
                        StringReader sr = new StringReader(respUK.marketPrices);
                        XmlSerializer xs = new XmlSerializer(typeof(MarketPrices));
                        mkts = (MarketPrices)xs.Deserialize(sr);
                        market_ID = mkts.marketId;
                    }
                    else if (respUK != null)
                    {
                        mkts = Utilities.ParseMarketPrices(respUK.marketPrices.ToString());
                        market_ID = mkts.marketId;
                    }
                    else if (respAU != null)
                    {
                        mkts = Utilities.ParseMarketPrices(respAU.marketPrices.ToString());
                        market_ID = mkts.marketId;
                    }
                    else
                    {
                        // With no exchange response, the market id comes from the BQ market
                        // object.
                        market_ID = (int)market.MarketId;
                    }

                    // For exchange answers, status and in-running come from the parsed prices.
                    // mkts is set in every branch where respUK or respAU is non-null.
                    if (respUK != null || respAU != null)
                    {
                        mMarketStatus = mkts.marketStatus;
                        // A non-zero betting delay is taken as the sign that the market is in
                        // running.
                        inrunning = mkts.delay > 0 ? true : false;
                        selections_prices_length = mkts.runnerPrices == null ? 0 : mkts.runnerPrices.Length;
                    }
                    else // BQ
                    {
                        // BQ market status codes are mapped to the exchange enum: 2 is active, 0
                        // and 1 are closed, and 3 is suspended. Any other code leaves the ACTIVE
                        // default in place.
                        switch (market.MarketStatus)
                        {
                            case 2:
                                mMarketStatus = MarketStatusEnum.ACTIVE;
                                break;
                            case 0:
                                mMarketStatus = MarketStatusEnum.CLOSED;
                                break;
                            case 1:
                                mMarketStatus = MarketStatusEnum.CLOSED;
                                break;
                            case 3:
                                mMarketStatus = MarketStatusEnum.SUSPENDED;
                                break;
                        }
                        inrunning = market.IsCurrentlyInRunning;
                        selections_prices_length = market.Selections == null ? 0 : market.Selections.Length;
                    }

                    // BFMarkets is updated before the toPlaceBets check, so every answer made for
                    // placement refreshes the stored status and in-running flag, whether or not a
                    // bet follows.
                    if (Form1.BFMarkets.ContainsKey(market_ID))
                    {

                        Form1.BFMarkets[market_ID].Status = mMarketStatus;
                        Form1.BFMarkets[market_ID].InRunning = inrunning;
                    }


                    // A price answer for a market that was not queued for placement only releases
                    // any selections held for it, then returns without betting.
                    if (!toPlaceBets.Contains(market_ID))
                    {
                        if (Form1.selectionsToPlace.ContainsKey(market_ID))
                        {
                            foreach (int s in Form1.selectionsToPlace[market_ID])
                            {
                                if (Form1.placedBetsSelections.Contains(s))
                                {
                                    Form1.placedBetsSelections.Remove(s);
                                }
                                if (temp_selections_placed.ContainsKey(market_ID) && temp_selections_placed[market_ID].Contains(s))
                                {
                                    temp_selections_placed.Remove(s);
                                    if (temp_selections_placed[market_ID].Count == 0)
                                    {
                                        temp_selections_placed.Remove(market_ID);
                                    }
                                }
                            }
                        }
                        return;
                    }
                    // Dequeued before any checks, so each queued request produces at most one
                    // placement attempt.
                    toPlaceBets.Remove(market_ID);
                    // Bets go ahead in three cases. In live mode with in-play betting they go only
                    // while in running. In live mode without in-play betting they go only before
                    // the off. In replay they go only while the replayed market is in running.
                    if (
                        ((!Form1.relive && bet_inplay) && inrunning) ||
                          ((!Form1.relive && !bet_inplay && !inrunning) || (Form1.relive && inrunning))
                       )
                    {
                        // Only ACTIVE markets are bet on. A SUSPENDED or CLOSED answer ends the
                        // callback with the market already out of toPlaceBets.
                        if (mMarketStatus == MarketStatusEnum.ACTIVE)
                        {

                            // autostake keeps the first ReadNextStake result. Every selection of
                            // this market that falls through to the last stake branch then shares
                            // one stake.
                            Nullable<double> autostake = null;
                            // A fresh copy for this callback, for the same reason as in OnTimer.
                            Dictionary<int, List<int>> selectionsToPlace_copy = Utilities.CloneDictionary(Form1.selectionsToPlace);
                            try
                            {
                                PlaceBetTaskMultiple ptm = null;
                                if (!Form1.last_liability.ContainsKey(market_ID))
                                    Form1.last_liability.Add(market_ID, new Dictionary<int, double>());
                                else
                                    Form1.last_liability[market_ID] = new Dictionary<int, double>();

                                // Selections are read from the copy. If the market has left
                                // selectionsToPlace by now, a KeyNotFoundException reaches the
                                // outer catch and no selection is placed.
                                foreach (int selection_id in selectionsToPlace_copy[market_ID])
                                {
                                    // Reasons are re-checked at placement time because the
                                    // selection may have picked up a blocking reason since the
                                    // scan.
                                    if (Form1.highlight_bet.ContainsKey(market_ID) && Form1.highlight_bet[market_ID].ContainsKey(selection_id))
                                    {
                                        int minreason = 99999;
                                        Form1.highlight_bet[market_ID][selection_id].ForEach(r => minreason = Math.Min(minreason, r.Type));
                                        if (minreason <= 50)//betting reasons, cannot bet
                                        {
                                            Utilities.writeT("\n#14: " + selection_id.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                            continue;
                                        }

                                    }
                                    Dictionary<int, double> highest_lay_prices = null;
                                    // Price maps come from the exchange response or from the BQ
                                    // selections. For BET_TYPE "b" they hold back prices, although
                                    // the variable name says lay.
                                    if (respUK != null || respAU != null)
                                    {
                                        if (Settings1.Default.BET_TYPE.ToLower() == "l")
                                            highest_lay_prices = Utilities.GetAllLayPrices(mkts);
                                        else
                                            highest_lay_prices = Utilities.GetAllBackPrices(mkts);
                                    }
                                    else
                                    {
                                        if (Settings1.Default.BET_TYPE.ToLower() == "l")
                                            highest_lay_prices = Utilities.BQ_GetAllLayPrices(market.Selections);
                                        else
                                            highest_lay_prices = Utilities.BQ_GetAllBackPrices(market.Selections);
                                    }
                                    if (Form1.rowsmap[market_ID].Cells["eventtype"].Value.ToString() == "G")
                                    {

                                        //G
                                        if (Settings1.Default.STAKE_PLAN_TYPE != "STAKE_RENSATIX")
                                        {
                                            // A missing price, or one above the maximum, is
                                            // replaced by the maximum itself. Staking below then
                                            // always has a price to use.
                                            if (!highest_lay_prices.ContainsKey(selection_id) || highest_lay_prices[selection_id] > double.Parse(Settings1.Default["G_MAX_LAY_PRICE"].ToString(), culture_GB))
                                            {

                                                if (!highest_lay_prices.ContainsKey(selection_id))
                                                    highest_lay_prices.Add(selection_id, double.Parse(Settings1.Default["G_MAX_LAY_PRICE"].ToString(), culture_GB));
                                                else
                                                    highest_lay_prices[selection_id] = double.Parse(Settings1.Default["G_MAX_LAY_PRICE"].ToString(), culture_GB);
                                                Utilities.write("\n#8: " + selection_id + " : " + highest_lay_prices[selection_id].ToString("0.00", culture_GB) + " > " + (double.Parse(Settings1.Default["G_MAX_LAY_PRICE"].ToString(), culture_GB)).ToString("0.00", culture_GB), "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                            }
                                            // A missing price, or one below the minimum, is raised
                                            // to the minimum in the same way.
                                            if (!highest_lay_prices.ContainsKey(selection_id) || highest_lay_prices[selection_id] < double.Parse(Settings1.Default["G_MIN_LAY_PRICE"].ToString(), culture_GB))
                                            {
                                                if (!highest_lay_prices.ContainsKey(selection_id))
                                                    highest_lay_prices.Add(selection_id, double.Parse(Settings1.Default["G_MIN_LAY_PRICE"].ToString(), culture_GB));
                                                else
                                                    highest_lay_prices[selection_id] = double.Parse(Settings1.Default["G_MIN_LAY_PRICE"].ToString(), culture_GB);
                                                Utilities.write("\n#9: " + selection_id + " : " + highest_lay_prices[selection_id].ToString("0.00", culture_GB) + " < " + (double.Parse(Settings1.Default["G_MAX_LAY_PRICE"].ToString(), culture_GB)).ToString("0.00", culture_GB), "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                            }
                                        }
                                    }
                                    else if (Form1.rowsmap[market_ID].Cells["eventtype"].Value.ToString() == "H")
                                    {
                                        //H
                                        if (Settings1.Default.STAKE_PLAN_TYPE != "STAKE_RENSATIX")
                                        {
                                            // Example with MIN_LAY_PRICE 2 and MAX_LAY_PRICE 10:
                                            // 12 becomes 10 and 1.5 becomes 2. A missing price
                                            // becomes 10, because the maximum test runs first and
                                            // adds it.
                                            if (!highest_lay_prices.ContainsKey(selection_id) || highest_lay_prices[selection_id] > double.Parse(Settings1.Default["MAX_LAY_PRICE"].ToString(), culture_GB))
                                            {
                                                if (!highest_lay_prices.ContainsKey(selection_id))
                                                    highest_lay_prices.Add(selection_id, double.Parse(Settings1.Default["MAX_LAY_PRICE"].ToString(), culture_GB));
                                                else
                                                    highest_lay_prices[selection_id] = double.Parse(Settings1.Default["MAX_LAY_PRICE"].ToString(), culture_GB);

                                                Utilities.write("\n#18: " + selection_id + " : " + highest_lay_prices[selection_id].ToString("0.00", culture_GB) + " > " + (double.Parse(Settings1.Default["MAX_LAY_PRICE"].ToString(), culture_GB)).ToString("0.00", culture_GB), "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");

                                            }
                                            if (!highest_lay_prices.ContainsKey(selection_id) || highest_lay_prices[selection_id] < double.Parse(Settings1.Default["MIN_LAY_PRICE"].ToString(), culture_GB))
                                            {
                                                if (!highest_lay_prices.ContainsKey(selection_id))
                                                    highest_lay_prices.Add(selection_id, double.Parse(Settings1.Default["MIN_LAY_PRICE"].ToString(), culture_GB));
                                                else
                                                    highest_lay_prices[selection_id] = double.Parse(Settings1.Default["MIN_LAY_PRICE"].ToString(), culture_GB);
                                                Utilities.write("\n#19: " + selection_id + " : " + highest_lay_prices[selection_id].ToString("0.00", culture_GB) + " < " + (double.Parse(Settings1.Default["MIN_LAY_PRICE"].ToString(), culture_GB)).ToString("0.00", culture_GB), "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");

                                            }
                                        }
                                    }

                                    // Only one branch sets the stake. They are tried in order, and
                                    // the first that matches wins. A stake plan listed in
                                    // StakePlans without dependsonprice falls through to
                                    // ReadNextStake.
                                    double stake = 0;
                                    if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_LIABILITY")
                                    {
                                        // Fixed liability: the stake is LIABILITY_FIXED_AMOUNT /
                                        // (price - 1). For example, 20 / (5 - 1) = 5, so losing
                                        // the lay costs 20. A price of 1 would divide by zero.
                                        stake = double.Parse(Settings1.Default["LIABILITY_FIXED_AMOUNT"].ToString(), culture_GB) / (highest_lay_prices[selection_id] - 1);
                                    }
                                    else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK_LIABILITY")
                                    {
                                        // The stake is a percentage of the bank, turned into a
                                        // liability. In simulation the bank includes bot_wallet.
                                        // For example, 2% of 1000 = 20, and 20 / (4 - 1) ≈ 6.67.
                                        stake = ((double)(double.Parse(Settings1.Default["BANK_PERCENTAGE_LIABILITY"].ToString(), culture_GB) / 100) * ((respUK != null || market != null ? Form1.account : Form1.accountAU) + (Settings1.Default["SIMULATION_MODE"].ToString() == "1" ? Form1.bot_wallet : 0))) / (highest_lay_prices[selection_id] - 1);
                                    }
                                    else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK")
                                    {
                                        double bank = 0;
                                        if (Settings1.Default["SIMULATION_MODE"].ToString() == "1")
                                        {
                                            // In simulation the bot_wallet is added to the bank
                                            // unless VIRTUAL_WALLET is "1". STAKE_BANK_LIABILITY
                                            // above adds it whenever SIMULATION_MODE is "1".
                                            bank = (respUK != null || market != null ? Form1.account : Form1.accountAU) + (Utilities.GetProperty("VIRTUAL_WALLET") != "1" ? Form1.bot_wallet : 0);
                                        }
                                        else
                                        {
                                            bank = respUK != null || market != null ? Form1.account : Form1.accountAU;
                                        }
                                        // With BANK_UPWARDS_ONLY the bank figure only ever rises,
                                        // so losses do not shrink later stakes. Otherwise it
                                        // follows the current bank.
                                        if (Utilities.GetProperty("BANK_UPWARDS_ONLY") == "1")
                                        {
                                            // Example: a bank of 500 followed by a bank of 450
                                            // leaves bank_rachet at 500, so the stake stays at the
                                            // higher level.
                                            if (Form1.bank_rachet < bank)
                                            {
                                                Form1.bank_rachet = bank;
                                            }
                                        }
                                        else
                                        {
                                            Form1.bank_rachet = bank;
                                        }
                                        // For example, BANK_PERCENTAGE_STAKE 1 with bank_rachet
                                        // 500 gives a stake of 5.
                                        stake = ((double)double.Parse(Settings1.Default["BANK_PERCENTAGE_STAKE"].ToString(), culture_GB) / 100) * Form1.bank_rachet;
                                    }
                                    else if (Settings1.Default.BET_TYPE.ToLower() == "b" && Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RECOVERY" && Form1.loss_to_recover < 0)
                                    {
                                        double loss_to_recover_percentage = Form1.loss_to_recover * (double)double.Parse(Settings1.Default.RECOVERY_PERCENTAGE, culture_GB) / 100;
                                        // For example, loss_to_recover -40 at RECOVERY_PERCENTAGE
                                        // 50 gives -20. With INITIAL_STAKE 2 at price 3 the stake
                                        // is 2 - (-20 + commission) / 2, which is 12 plus the
                                        // commission share.
                                        stake = double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB) - (loss_to_recover_percentage + Form1.CalcCommission(loss_to_recover_percentage, Form1.CommissionCondition.OnlyInLive)) / (highest_lay_prices[selection_id] - 1);

                                    }
                                    else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RENSATIX")
                                    {
                                        // The bank is built as in STAKE_BANK. StakeRensatix gets
                                        // the clamped price map, but the price limits were not
                                        // applied to it above because of this plan type.
                                        StakeRensatix rensatix = new StakeRensatix(highest_lay_prices);
                                        double bank = 0;
                                        if (Settings1.Default["SIMULATION_MODE"].ToString() == "1")
                                        {
                                            bank = (respUK != null || market != null ? Form1.account : Form1.accountAU) + (Utilities.GetProperty("VIRTUAL_WALLET") != "1" ? Form1.bot_wallet : 0);
                                        }
                                        else
                                        {
                                            bank = respUK != null || market != null ? Form1.account : Form1.accountAU;
                                        }
                                        // A null stake from StakeRensatix skips the selection.
                                        Nullable<double> mariastake = rensatix.GetStake(selection_id, bank);
                                        if (mariastake == null)
                                        {
                                            Utilities.write("No rensatix stake\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                            continue;
                                        }
                                        stake = (double)mariastake;
                                    }
                                    else if (Form1.StakePlans.ContainsKey(Settings1.Default.STAKE_PLAN_TYPE) && Form1.StakePlans[Settings1.Default.STAKE_PLAN_TYPE].dependsonprice)
                                    {
                                        string spt = Settings1.Default.STAKE_PLAN_TYPE.ToString();
                                        // Every setting named "STAKE_PLAN_<type>_..." is passed to
                                        // the plan with its prefix renamed to "I". Setting
                                        // REQUEST_STAKE last makes the plan work out its stake.
                                        foreach (SettingsProperty p in Settings1.Default.Properties)
                                        {
                                            // Every setting named with this plan's prefix reaches
                                            // the plan with the prefix turned into "I". For
                                            // example, STAKE_PLAN_ABC_LEVEL reaches plan ABC as
                                            // I_LEVEL. The default value is passed, not the
                                            // current value.
                                            if (p.Name.StartsWith("STAKE_PLAN_" + spt + "_"))
                                            {
                                                Form1.StakePlans[spt].set(new KeyValuePair<string, string>(p.Name.Replace("STAKE_PLAN_" + spt, "I"), p.DefaultValue.ToString()));
                                            }
                                        }
                                        Form1.StakePlans[spt].init_stake = double.Parse(Settings1.Default["INITIAL_STAKE"].ToString(), culture_GB);
                                        // sel_price is the clamped price of this selection.
                                        // sel_prices holds the unclamped AllPrices of every chosen
                                        // selection that has a price.
                                        Form1.StakePlans[spt].sel_price = highest_lay_prices[selection_id];
                                        List<double> prices = new List<double>();
                                        foreach (int i in selectionsToPlace_copy[market_ID])
                                        {
                                            if (Form1.AllPrices[market_ID].ContainsKey(i))
                                                prices.Add(Form1.AllPrices[market_ID][i]);
                                        }
                                        Form1.StakePlans[spt].sel_prices = prices.ToArray();
                                        Form1.StakePlans[spt].bot_wallet = Form1.bot_wallet;
                                        Form1.StakePlans[spt].set(new KeyValuePair<string, string>("REQUEST_STAKE", "1"));
                                        stake = Form1.StakePlans[spt].stake;
                                        Utilities.write("\n$ :" + stake, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                    }


                                    else if (autostake == null)
                                    {

                                        stake = (double)Utilities.ReadNextStake(Form1.selected_date)[0].Value;
                                        autostake = stake;
                                    }
                                    else
                                    {
                                        stake = (double)autostake;
                                    }

                                    // Under the DBP strategy at index 4, for lays, the size of the
                                    // last won P/L is added to the stake of the runner in the same
                                    // trap.
                                    if (Form1.dbp && !((bool?)Form1.betfair == false) && Utilities.GetProperty("DBP_STRATEGIES") == Form1.dbp_strategy_names[(int)Form1.Strategies.ALL_TRAP_STRATEGY] && Settings1.Default.BET_TYPE.ToLower() == "l")
                                    {
                                        KeyValuePair<int, double> r = Utilities.DBP_GetLatestWonPL();
                                        // Example: the latest won P/L is -3 for trap 2, and the
                                        // stake is 4. The runner in trap 2 then gets a stake of 7,
                                        // while other traps keep 4.
                                        if (Utilities.GetTrapFromName(Form1.AllRunners[market_ID][selection_id]) == r.Key)
                                        {
                                            stake += Math.Abs(r.Value);
                                        }
                                    }
                                    // Liability and the order price both use the price moved by
                                    // DRIFTED_TICKS. For example, a lay at 5 drifted a few ticks
                                    // may be sent at 5.5.
                                    double driftedprice = Utilities.GetDriftedPrice(highest_lay_prices[selection_id], int.Parse(Utilities.GetProperty("DRIFTED_TICKS")));
                                    // This reads the default value of BET_TYPE, not the current
                                    // setting. For backs the stake itself is the liability
                                    // compared with MAX_LIABILITY.
                                    if (Settings1.Default.Properties["BET_TYPE"].DefaultValue.ToString().ToLower() == "b")
                                    {
                                        if (stake > double.Parse(Settings1.Default.Properties["MAX_LIABILITY"].DefaultValue.ToString(), culture_GB))
                                        {
                                            Utilities.write("MAX_LIABILITY\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_MAX_LIABILITY, Form1.highlight_bet);
                                            continue;
                                        }
                                        else
                                        {
                                            Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selection_id, Form1.NO_BET_MAX_LIABILITY);
                                        }
                                    }
                                    else
                                    {
                                        // For lays the liability is stake × (driftedprice - 1).
                                        // For example, 4 × (6 - 1) = 20, which is over a
                                        // MAX_LIABILITY of 15.
                                        if ((highest_lay_prices.ContainsKey(selection_id) && (stake * (driftedprice - 1) > double.Parse(Settings1.Default.Properties["MAX_LIABILITY"].DefaultValue.ToString(), culture_GB))))
                                        {
                                            Utilities.write("MAX_LIABILITY\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_MAX_LIABILITY, Form1.highlight_bet);
                                            continue;
                                        }
                                        else
                                        {
                                            Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selection_id, Form1.NO_BET_MAX_LIABILITY);
                                        }

                                    }
                                    // The liability is stored for each selection. The dictionary
                                    // is reset at the start of each callback, so it only holds
                                    // this round.
                                    double cur_liability = stake * (driftedprice - 1);
                                    if (!Form1.last_liability.ContainsKey(market_ID))
                                        Form1.last_liability.Add(market_ID, new Dictionary<int, double>());
                                    if (!Form1.last_liability[market_ID].ContainsKey(selection_id))
                                        Form1.last_liability[market_ID].Add(selection_id, 0);
                                    Form1.last_liability[market_ID][selection_id] = cur_liability;
                                    // The size, BSP and funds checks run only outside simulation.
                                    // A simulated bet goes ahead with whatever stake was worked
                                    // out.
                                    if (Utilities.GetProperty("SIMULATION_MODE") != "1")
                                    {
                                        if (Settings1.Default.BSP == "1" && Settings1.Default.BET_TYPE.ToLower() == "l")
                                        {
                                            // A BSP lay is checked by liability against
                                            // minimumBSPLayLiability, not by stake.
                                            if ((driftedprice - 1) * stake >= Form1.minimumBSPLayLiability)
                                            {

                                            }
                                            else
                                            {
                                                Utilities.write("\nNO_BET_INVALID_SIZE: " + driftedprice + " - 1.00 x " + stake, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                                Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);
                                                continue;
                                            }
                                        }
                                        else if ((market != null || Settings1.Default.BSP == "1") && stake < Form1.minimumStake)
                                        {
                                            Utilities.write("\nNO_BET_INVALID_SIZE: " + stake, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);
                                            continue;
                                        }
                                        // Example: a stake of 0.004 is blocked here, while 0.01
                                        // passes.
                                        if (stake < 0.01)
                                        {
                                            Utilities.write("\nNO_BET_INVALID_SIZE: " + stake, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);
                                            continue;
                                        }
                                        else
                                        {
                                            Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selection_id, -Form1.NO_BET_INVALID_SIZE);
                                        }

                                        // A below-minimum stake is placed as minimumStake + stake,
                                        // which is the largest amount the resize sequence needs.
                                        // For example, 2 + 1.5 = 3.5.
                                        double payout_stake = Settings1.Default.BSP != "1" && stake < Form1.minimumStake ? Form1.minimumStake + stake : stake;
                                        double minback = driftedprice;
                                        if (Settings1.Default.BET_TYPE.ToLower() == "b")
                                        {
                                            // The back test compares the raw balance with
                                            // payout_stake. With realaccount 3 and payout_stake
                                            // 3.5 the bet is blocked. For an answer with neither
                                            // exchange response, this test has nothing to compare
                                            // and passes.
                                            if ((respUK != null && Form1.realaccount < payout_stake) || (respAU != null && Form1.realaccountAU < payout_stake))
                                            {
                                                Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_INSUFFICIENT_FUNDS, Form1.highlight_bet);
                                                continue;
                                            }
                                        }
                                        if (Settings1.Default.BET_TYPE.ToLower() == "l")
                                        {
                                            // The lay funds test assumes the lowest price, 1.01.
                                            // For example, it needs 0.01 × payout_stake, or 0.035
                                            // for 3.5.
                                            if (((respUK != null || market != null) && Form1.realaccount < ((1.01 - 1) * payout_stake)) ||
                                               (respAU != null && Form1.realaccountAU < ((1.01 - 1) * payout_stake)))
                                            {
                                                Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_INSUFFICIENT_FUNDS, Form1.highlight_bet);
                                                continue;
                                            }
                                        }
                                    }
                                    Form1.highlight_bet = Utilities.RemoveReasons(Form1.highlight_bet, market_ID, selection_id, -Form1.NO_BET_INSUFFICIENT_FUNDS);


                                    if (Form1.placedBetsSelections.Contains(selection_id) &&
                                        Form1.placedBetsSelectionsTree.ContainsKey(market_ID) &&
                                        Form1.placedBetsSelectionsTree[market_ID].Contains(selection_id))
                                    {
                                        Utilities.writeT("\n#21: " + Form1.placedBetsSelectionsTree.ContainsKey(market_ID), "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                    }
                                    // Settings are re-read before each bet in live mode, so
                                    // changes made while running take effect.
                                    if (!Form1.relive)
                                        Utilities.readAllProperties(); //dynamic changes
                                    // The profit and loss limits are checked before the selection
                                    // is marked. A trailing stop only counts once bot_wallet is
                                    // non-zero.
                                    if ((Settings1.Default.TRAILING == "1" && ((Form1.bot_wallet <= -Form1.trailing_stoploss) && (Form1.bot_wallet != 0))) ||
                                                    (Form1.bot_wallet <= -double.Parse(Settings1.Default.MAXIMUM_LOSS, culture_GB)) ||
                                                        Form1.bot_wallet >= double.Parse(Settings1.Default.MAXIMUM_PROFIT, culture_GB))
                                    {
                                        // Returning here skips every later selection of the
                                        // market. Bets already added to ptm for this market are
                                        // not sent, because the batch is sent only after the loop.
                                        started = false;
                                        Stop();
                                        return;
                                    }
                                    Utilities.writeT("\n#22:" + selection_id.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");

                                    // The selection is marked as placed before the request is
                                    // answered, so the next scan does not pick it again. A failed
                                    // placement undoes this through placedBetsSelections_todelete.
                                    Form1.placedBetsSelections.Add(selection_id);
                                    if (!Form1.placedBetsSelectionsTree.ContainsKey(market_ID))
                                    {
                                        Utilities.writeT("\n#24: " + market_ID.ToString() + " , " + selection_id.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                        Form1.placedBetsSelectionsTree.Add(market_ID, new List<int>());
                                    }
                                    if (!Form1.placedBetsSelectionsTree[market_ID].Contains(selection_id))
                                    {
                                        Form1.placedBetsSelectionsTree[market_ID].Add(selection_id);
                                    }
                                    if (!temp_selections_placed.ContainsKey(market_ID) || !temp_selections_placed[market_ID].Contains(selection_id))
                                    {
                                        if (!temp_selections_placed.ContainsKey(market_ID))
                                        {
                                            temp_selections_placed.Add(market_ID, new List<int>());
                                        }
                                        temp_selections_placed[market_ID].Add(selection_id);
                                    }
                                    // Checked again after marking, as a stop before any bet is
                                    // sent.
                                    if ((Settings1.Default.TRAILING == "1" && ((Form1.bot_wallet <= -Form1.trailing_stoploss) && (Form1.bot_wallet != 0))) ||
                                                       (Form1.bot_wallet <= -double.Parse(Settings1.Default.MAXIMUM_LOSS, culture_GB)))
                                    {
                                        started = false;
                                        Stop();
                                        return;
                                    }
                                    if (Form1.bot_wallet >= double.Parse(Settings1.Default.MAXIMUM_PROFIT, culture_GB))
                                    {
                                        started = false;
                                        Stop();
                                        return;
                                    }
                                    // MAX_WINNERS or MAX_LOSERS of 0 means no limit.
                                    if ((Form1.nowinners >= int.Parse(Settings1.Default["MAX_WINNERS"].ToString()) && (int.Parse(Settings1.Default["MAX_WINNERS"].ToString()) != 0)) ||
                                        (Form1.nolosers >= int.Parse(Settings1.Default["MAX_LOSERS"].ToString()) && (int.Parse(Settings1.Default["MAX_LOSERS"].ToString()) != 0)))
                                    {
                                        started = false;
                                        Stop();
                                        return;
                                    }
                                    // Consecutive winner and loser limits are off at 0.
                                    if (
                                        (int.Parse(Utilities.GetProperty("CONS_WINNERS")) > 0 && Form1.consnowinners >= int.Parse(Utilities.GetProperty("CONS_WINNERS"))) ||
                                        (int.Parse(Utilities.GetProperty("CONS_LOSERS")) > 0 && Form1.consnolosers >= int.Parse(Utilities.GetProperty("CONS_LOSERS")))
                                       )
                                    {
                                        started = false;
                                        Stop();
                                        return;
                                    }

                                    {
                                        // Simulation never calls PlaceBet. For simulated bets,
                                        // placedBetsSelectionsTree is filled only by the marking
                                        // above.
                                        if (Settings1.Default.SIMULATION_MODE == "1")
                                        {
                                            // When COVER is set, simulation places cover bets
                                            // instead of the main bet.
                                            if (Settings1.Default.COVER != "0")
                                            {
                                                try
                                                {
                                                    if (Settings1.Default.COVER != "0")
                                                        PlaceCoverInSim(market_ID, selection_id, 1);
                                                }
                                                catch (Exception exc)
                                                {
                                                    Utilities.write("\nCOVER SIM::::" + DateTime.Now.ToLongTimeString() + ": " + MethodBase.GetCurrentMethod().Name + " :: " + exc.Source + "\n" + exc.Message + "\n" + exc.StackTrace + exc.InnerException + "\n" +
                                                    exc.TargetSite, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                                                }
                                            }
                                            else
                                            {
                                                // The simulated price is the drifted price, worked
                                                // out again from the same clamped price and
                                                // DRIFTED_TICKS. The stake is rounded to two
                                                // decimals.
                                                PlaceBetInSimulation(market_ID, selection_id, Settings1.Default.BET_TYPE.ToLower(),
                                                        Utilities.GetDriftedPrice(highest_lay_prices[selection_id], int.Parse(Utilities.GetProperty("DRIFTED_TICKS"))),
                                                        Math.Round(stake, 2), false);
                                            }
                                        }
                                        else
                                        {

                                            // Created lazily. It is sent only when
                                            // PLACETASKMULTIPLE is "1" and bets were added.
                                            if (ptm == null)
                                                ptm = new PlaceBetTaskMultiple();
                                            // minreturn stays 0 unless BSP is "1". The value
                                            // reaches PlaceBet as bsprangeodds.
                                            double minreturn = 0;
                                            // For BSP, the price limit passed on is the maximum
                                            // for lays and the minimum for backs, rounded to a
                                            // valid price.
                                            if (Settings1.Default.BSP == "1")
                                            {
                                                if (Form1.rowsmap[market_ID].Cells["eventtype"].Value.ToString() == "H")
                                                {

                                                    if (Settings1.Default.BET_TYPE.ToLower() == "l")
                                                        minreturn = double.Parse(Settings1.Default["MAX_LAY_PRICE"].ToString(), culture_GB);
                                                    else
                                                        minreturn = double.Parse(Settings1.Default["MIN_LAY_PRICE"].ToString(), culture_GB);

                                                }
                                                else if (Form1.rowsmap[market_ID].Cells["eventtype"].Value.ToString() == "G")
                                                {
                                                    if (Settings1.Default.BET_TYPE.ToLower() == "l")
                                                        minreturn = double.Parse(Settings1.Default["G_MAX_LAY_PRICE"].ToString(), culture_GB);
                                                    else
                                                        minreturn = double.Parse(Settings1.Default["G_MIN_LAY_PRICE"].ToString(), culture_GB);

                                                }
                                                minreturn = Utilities.RoundPrices(minreturn);

                                            }

                                            // The two flags tell PlaceBet which exchange to use,
                                            // and both false means BQ. WithdrawalSeqNo comes from
                                            // the BQ market object, or is 0 without one. The batch
                                            // is passed only when PLACETASKMULTIPLE is "1", and
                                            // PlaceBet then only adds the bet to it.
                                            PlaceBet(respUK != null, respAU != null, market_ID, selection_id, Settings1.Default.BET_TYPE.ToString(),
                                                driftedprice, stake, minreturn, market != null ? market.WithdrawalSeqNo : (short)0,
                                                Utilities.GetProperty("PLACETASKMULTIPLE") == "1" ? ptm : null);
                                        }
                                        // Under the sequence strategy, each placement moves on to
                                        // the next trap.
                                        if (Form1.dbp && Utilities.GetProperty("DBP_STRATEGIES") == Form1.dbp_strategy_names[(int)Form1.Strategies.TRAP_SEQUENCE_SELECTION])//SEQUENCE
                                        {
                                            Form1.dbp_cur_trap_in_seq++;
                                            Utilities.write("DBP_SEQUENCE_TRAP\t" + market_ID + "\t" + Form1.dbp_cur_trap_in_seq + "\n", null);
                                        }
                                    }
                                }
                                // The batch is sent once, after every selection of the market has
                                // been handled. Its answer comes back through
                                // PlaceBetTaskMultiple.OnPlaceBet.
                                if ((Utilities.GetProperty("PLACETASKMULTIPLE") == "1") && ptm != null && ptm.HasBets())
                                    ptm.PerformTask();
                            }
                            catch (InvalidOperationException ex)
                            {
                                Utilities.Exc(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                Utilities.Exc(ex1);
            }
           
        }
        
        /// <summary>
        /// Funds check. Below minimumStake, a back needs minimumStake + stake, and a lay is costed
        /// at 1.01. For example, stake 1 with minimum 2 gives payout 3, and a lay needs 0.03.
        /// </summary>
        public bool CheckFunds(bool isbf_uk, bool isbf_au, bool isbq, double stake, double price)
        {

            double payout_stake = stake < Form1.minimumStake ? Form1.minimumStake + stake : stake;
            double minback = (stake < Form1.minimumStake ? 1.01 : price);

            // Back and lay are told apart by the current BET_TYPE setting, not by a parameter.
            if (Settings1.Default.BET_TYPE.ToLower() == "b")
            {
                if ((isbf_uk && Form1.realaccount < payout_stake) || (isbf_au && Form1.realaccountAU < payout_stake))
                {
                    return false;
                }
            }
            if (Settings1.Default.BET_TYPE.ToLower() == "l")
            {
                // BQ bets count against the UK balance, realaccount. Example: a lay stake of 5 at
                // price 4, above the minimum, needs 5 × 3 = 15.
                if (((isbf_uk || isbq) && Form1.realaccount < (minback - 1) * payout_stake) ||
                   (isbf_au && Form1.realaccountAU < (minback - 1) * payout_stake))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The selection is recorded in placedBetsSelectionsTree before the request is sent, so
        /// repeat scans see it at once. A Betfair bet given a batch (ptm) is only added to it; the
        /// caller sends the batch.
        /// </summary>
        public static void PlaceBet(bool isbf_uk, bool isbf_au, int marketId, int selectionId, string bettype, double price, double stake, double bsprangeodds, short WithdrawalSeqNo, PlaceBetTaskMultiple ptm = null)
        {
            // This records the selection for every exchange, including bets that only go into a
            // batch.
            if (!Form1.placedBetsSelectionsTree.ContainsKey(marketId))
            {
                Form1.placedBetsSelectionsTree.Add(marketId, new List<int>());
            }
            if (!Form1.placedBetsSelectionsTree[marketId].Contains(selectionId))
            {
                Form1.placedBetsSelectionsTree[marketId].Add(selectionId);
            }
            if (isbf_uk || isbf_au)
            {
                PlaceBetTask placetask;
                // BSP orders use 0.1 as the minimum instead of minimumStake.
                double minimumstake = Settings1.Default.BSP != "1" ? Form1.minimumStake : 0.1;
                // Bets are kept in play only when KEEP_BETS_INPLAY is "1", the event type in
                // column 6 is "H", and the name in column 2 contains none of "(us)", "(rsa)" or
                // "(nzl)". Both columns are read by index, so a change in column order changes
                // this rule.
                bool keepinplay = Utilities.GetProperty("KEEP_BETS_INPLAY") == "1" && Form1.rowsmap[marketId].Cells[6].Value.ToString() == "H" &&
                        !Form1.rowsmap[marketId].Cells[2].Value.ToString().ToLower().Contains("(us)") &&
                            !Form1.rowsmap[marketId].Cells[2].Value.ToString().ToLower().Contains("(rsa)") &&
                            !Form1.rowsmap[marketId].Cells[2].Value.ToString().ToLower().Contains("(nzl)");
                if (ptm != null)
                {
                    // AddBet takes no BSP price limit, unlike the single PlaceBetTask below. The
                    // stake is rounded to two decimals, as on the single path.
                    ptm.AddBet(marketId, selectionId, 0, bettype.ToLower(), price, Math.Round(stake, 2), isbf_uk ? BettingExchangeType.UK : BettingExchangeType.AUS, minimumstake, price, keepinplay);
                    return;
                }
                placetask = new PlaceBetTask(marketId, selectionId, 0,
                        bettype.ToLower(), price, Math.Round(stake, 2), isbf_uk ? BettingExchangeType.UK : BettingExchangeType.AUS,
                        minimumstake, price, keepinplay, bsprangeodds);
                // The answer comes back through PlaceBetTask.OnPlaceBet to the single-answer
                // overload of PlaceBetTask_OnPlaceBet.
                placetask.PerformTask();
            }
            else
            {
                // With BOTH the bet goes to the Betdaq runner paired with the Betfair one.
                PlaceBetTask_BQ placetask = new PlaceBetTask_BQ(Form1._secure, marketId, Form1.betfair == null ? Form1.selectionsMap[selectionId].Value : selectionId,
                         0, bettype.ToLower(), price, Math.Round(stake, 2), BettingExchangeType.UK, Form1.minimumStake,
                                      price, WithdrawalSeqNo, Utilities.GetProperty("KEEP_BETS_INPLAY") == "1" ? true : false
                                      );
                placetask.PerformTask();


            }
        }

        /// <summary>
        /// Cover bets are placed on the first two favourites at the COVER price, with stake =
        /// liability / (COVER - 1). For example, 20 / (3 - 1) = 10. They are logged as unmatched.
        /// </summary>
        private static void PlaceCoverInSim(int marketId, int selectionId, int index)
        {
            if (!Form1.AllMinMaxPrices.ContainsKey(marketId))
            {
                Form1.AllMinMaxPrices.Add(marketId, new Dictionary<int, double>());
            }


            // The two favourites from position 0 each get a cover at the COVER price. Example:
            // with COVER 1.5 and a liability of 20, each stake is 20 / 0.5 = 40.
            foreach (int cover_id in Utilities.GetTheFavourites(Form1.AllPrices[marketId], 0, 2))
            {
                PlaceBetInSimulation(marketId, cover_id, Settings1.Default.BET_TYPE.ToLower(),
                 double.Parse(Settings1.Default.COVER, culture_GB),
                 Math.Round(double.Parse(Settings1.Default["LIABILITY_FIXED_AMOUNT"].ToString(), culture_GB) / (double.Parse(Settings1.Default.COVER, culture_GB) - 1), 2), true);
            }
        }
        private static void PlaceCoverInSim3(int marketId, int selectionId, int index)
        {
            if (!Form1.AllMinMaxPrices.ContainsKey(marketId))
            {
                Form1.AllMinMaxPrices.Add(marketId, new Dictionary<int, double>());
            }
        }
        /// <summary>
        /// Places one simulated back ("B") cover on the given selection. It is logged as unmatched.
        /// </summary>
        private static void PlaceCoverInSim2(int marketId, int selectionId)
        {
            if (!Form1.AllMinMaxPrices.ContainsKey(marketId))
            {
                Form1.AllMinMaxPrices.Add(marketId, new Dictionary<int, double>());
            }
            // The cover price sits halfway between 1 and the runner's price. For example, price 5
            // gives (4 / 2) + 1 = 3.
            double cover = Math.Round(((Form1.AllPrices[marketId][selectionId] - 1) / 2) + 1, 2);

            // The stake is LIABILITY_FIXED_AMOUNT divided by the cover price. For 20 at a cover of
            // 3, that is 6.67.
            PlaceBetInSimulation(marketId, selectionId, "B", cover,
                               Math.Round(double.Parse(Settings1.Default["LIABILITY_FIXED_AMOUNT"].ToString(), culture_GB) / cover, 2), true);
        }
      
        /// <summary>
        /// Maps exchange results to bot bets by bet id. A known id only gets the new reason added,
        /// so reasons are never duplicated.
        /// </summary>
        public static void RegisterBotBet(int mid, int sid, object o, Form1.BetReason r)
        {
            // Zero ids are logged to the test file, but the result is still recorded.
            if (mid == 0 || sid == 0)
                Utilities.write("\nmid or sid = 0 !!!!!!!!!!!!!!!!!!!!!!!", "test");

            // o must be an array of placement results or of update results. Any other object
            // records nothing.
            if (o is PlaceBetsResult[])
            {
                PlaceBetsResult[] results = (o as PlaceBetsResult[]);
                for (int i = 0; i < results.Length; i++)
                {
                    PlaceBetsResult res = results[i];
                    Form1.PlacedBotBets bet =
                        Form1.BotBets.Find(p => p.BetId == res.betId);
                    if (bet == null)
                    {
                        bet = new Form1.PlacedBotBets
                        {
                            MarketId = mid,
                            SelectionId = sid,
                            BetId = res.betId
                        };
                        Form1.BotBets.Add(bet);
                    }
                    if (!bet.Reason.Contains(r))
                        bet.Reason.Add(r);
                }

            }
            else if (o is UpdateBetsResult[])
            {
                UpdateBetsResult[] results = (o as UpdateBetsResult[]);
                for (int i = 0; i < results.Length; i++)
                {
                    UpdateBetsResult res = results[i];
                    Form1.PlacedBotBets bet =
                        Form1.BotBets.Find(p => p.BetId == res.newBetId);
                    if (bet == null)
                    {
                        bet = new Form1.PlacedBotBets
                        {
                            MarketId = mid,
                            SelectionId = sid,
                            BetId = res.newBetId.HasValue ? res.newBetId.Value : 0
                        };
                        Form1.BotBets.Add(bet);
                    }
                    if (!bet.Reason.Contains(r))
                        bet.Reason.Add(r);
                }
            }
        }


        /// <summary>
        /// Handles one placement answer. Success or in-progress marks the market placed. A success
        /// with a negative lessthanminimum starts the resize through UpdateBetTask; other successes
        /// log the bet id. After both, matched bets are fetched again. Failures log and add
        /// reasons, and AU result failures also release the market and selection for another try.
        /// </summary>
        private static void PlaceBetTask_OnPlaceBet(int market_ID, BetBot.betfair.UK.exchange.PlaceBetsResp respUK, BetBot.betfair.AU.exchange.PlaceBetsResp respAU, double lessthanminimum, double orig_price, int selection_id, string bettype)
        {
            try
            {
                if (respUK != null && respUK.betResults != null)
                {
                    // Only UK results are registered as bot bets here. AU answers add no BotBets
                    // entry.
                    RegisterBotBet(market_ID, selection_id, respUK.betResults, Form1.BetReason.PlacedBet);
                }
                Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": onPLACEBET running", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                // BET_IN_PROGRESS is counted with SUCCESS. The market is marked placed so the loop
                // does not submit it again while the exchange is still processing the first
                // request.
                if (((respUK != null && respUK.errorCode == 0 && respUK.betResults != null && respUK.betResults[0].resultCode == PlaceBetsResultEnum.SUCCESS) ||
                    (respAU != null && respAU.errorCode == 0 && respAU.betResults != null && respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.SUCCESS)) ||
                     (respUK != null && respUK.errorCode == PlaceBetsErrorEnum.BET_IN_PROGRESS || respAU != null && respAU.errorCode == BetBot.betfair.AU.exchange.PlaceBetsErrorEnum.BET_IN_PROGRESS)
                   )
                {
                    if (!Form1.placedBets.Contains(market_ID))
                    {
                        Form1.placedBets.Add(market_ID);
                    }
                    // An in-progress answer has no dependable bet id yet. Only diagnostics are
                    // written, and the id bookkeeping below is skipped.
                    if ((respUK != null && respUK.errorCode == PlaceBetsErrorEnum.BET_IN_PROGRESS || respAU != null && respAU.errorCode == BetBot.betfair.AU.exchange.PlaceBetsErrorEnum.BET_IN_PROGRESS))
                        DebugBET_IN_PROGRESS(respUK, respAU);
                    else
                    {

                        string filepath = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
                        // A negative lessthanminimum means the requested stake was under the
                        // minimum. The placed bet must go through the resize sequence before it is
                        // logged as final.
                        if (lessthanminimum < 0 && ((respUK != null && respUK.betResults.Length != 0) || (respAU != null && respAU.betResults.Length != 0)))
                        {
                            Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ", Place bet but call update (" + (respUK != null ? "uk" : "au") + "bet id):" + (respUK != null ? respUK.betResults[0].betId : respAU.betResults[0].betId).ToString(), "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                            // The stake is below the exchange minimum, so the bet was placed at
                            // the minimum size. It is now resized to 2 × minimumStake +
                            // lessthanminimum, at 1.01 for a lay or 1000 for a back. For example,
                            // with minimumStake 2 and lessthanminimum -0.5 the new size is 3.5.
                            // UpdateBetTask_OnUpdateBet then cancels the part that is not wanted
                            // and moves the rest back to orig_price.
                            IApiTask utask = new UpdateBetTask((respUK != null ? respUK.betResults[0].betId : respAU.betResults[0].betId), (bettype.ToLower() == "l") ? 1.01 : 1000, Math.Round(2 * Form1.minimumStake + lessthanminimum, 2), (bettype.ToLower() == "l") ? 1.01 : 1000, Form1.minimumStake, respUK != null ? BettingExchangeType.UK : BettingExchangeType.AUS, orig_price, market_ID, selection_id, Utilities.GetProperty("KEEP_BETS_INPLAY") == "1" && (respUK != null), bettype);
                            utask.PerformTask();
                        }
                        else
                        {
                            // Only the first result of the answer is read.
                            long id1 = respUK != null ? respUK.betResults[0].betId : respAU.betResults[0].betId;

                            // A PlaceFinal line pairs the market with the bet id, for example
                            // PlaceFinal, 123 and 987 separated by tabs. It is followed by a plain
                            // Place line for the market.
                            Utilities.write("PlaceFinal\t" + market_ID.ToString() + "\t" + id1.ToString() + "\n", "log" + filepath + ".txt");
                            if (!Form1.placedBetsIds.Contains(id1))
                            {
                                Form1.placedBetsIds.Add(id1);
                            }

                            if (!Form1.placedBetsIdsMapMarkets.ContainsKey(id1))
                            {
                                Form1.placedBetsIdsMapMarkets.Add(id1, market_ID);
                            }


                            Utilities.write("Place\t" + market_ID.ToString() + "\n", "log" + filepath + ".txt");
                        }
                    }

                    // Cached matched bets for the market are dropped and refreshed from the
                    // exchange.
                    if (Form1.matchedBets.ContainsKey(market_ID))
                    {
                        Form1.matchedBets.Remove(market_ID);
                    }
                    // Code 1 asks the UK exchange and 2 the AU one, the same codes the price
                    // request used. MU asks for both matched and unmatched bets.
                    IApiTask gmbt = new GetMUBetsTask(market_ID, respUK != null ? 1 : 2, BetStatusEnum.MU);
                    gmbt.PerformTask();


                }
                else if ((respUK != null && respUK.errorCode != PlaceBetsErrorEnum.OK) || (respAU != null && respAU.errorCode != BetBot.betfair.AU.exchange.PlaceBetsErrorEnum.OK))
                {
                    Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + (respUK != null ? respUK.errorCode.ToString() : respAU.errorCode.ToString()) + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                    if ((respUK != null && respUK.errorCode == PlaceBetsErrorEnum.AUTHORISATION_PENDING) || (respAU != null && respAU.errorCode == BetBot.betfair.AU.exchange.PlaceBetsErrorEnum.AUTHORISATION_PENDING))
                        Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);
                }
                else if (respUK != null)
                {
                    Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + respUK.betResults[0].resultCode.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");

                    if (respUK.betResults[0].resultCode == PlaceBetsResultEnum.INSUFFICIENT_BALANCE ||
                        respUK.betResults[0].resultCode == PlaceBetsResultEnum.EXPOSURE_OR_AVAILABLE_BALANCE_EXCEEDED ||
                        respUK.betResults[0].resultCode == PlaceBetsResultEnum.INVALID_SIZE ||
                        respUK.betResults[0].resultCode == PlaceBetsResultEnum.AUTHORISATION_PENDING)
                        Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, respUK.betResults[0].resultCode == PlaceBetsResultEnum.INSUFFICIENT_BALANCE || respUK.betResults[0].resultCode == PlaceBetsResultEnum.EXPOSURE_OR_AVAILABLE_BALANCE_EXCEEDED ? Form1.NO_BET_INSUFFICIENT_FUNDS : Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);

                }
                else if (respAU != null)
                {
                    Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + respAU.betResults[0].resultCode.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                    if (respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.INSUFFICIENT_BALANCE ||
                        respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.EXPOSURE_OR_AVAILABLE_BALANCE_EXCEEDED ||
                         respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.INVALID_SIZE ||
                        respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.AUTHORISATION_PENDING)
                        Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.INSUFFICIENT_BALANCE || respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.EXPOSURE_OR_AVAILABLE_BALANCE_EXCEEDED ? Form1.NO_BET_INSUFFICIENT_FUNDS : Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);
                    // Removing the market from placedBets lets the loop try it again after a
                    // rejection for funds or size.
                    if (Form1.placedBets.Contains(market_ID))
                    {
                        Form1.placedBets.Remove(market_ID);
                    }
                    // The id is queued rather than removed here. OnTimer deletes it from
                    // placedBetsSelections on its next pass, which lets the selection qualify
                    // again.
                    lock (placedBetsSelections_todelete)
                    if (!placedBetsSelections_todelete.Contains(selection_id))
                    {
                        placedBetsSelections_todelete.Add(selection_id);
                    }
                    if (temp_selections_placed.ContainsKey(market_ID) && temp_selections_placed[market_ID].Contains(selection_id))
                    {
                        temp_selections_placed.Remove(selection_id);
                        if (temp_selections_placed[market_ID].Count == 0)
                        {
                            temp_selections_placed.Remove(market_ID);
                        }
                    }


                }

                return;
            }
            catch (Exception ex1)
            {
                Utilities.Exc(ex1);
            }
            finally
            {
                // Runs on every path, so the unsettled count in the form stays current even after
                // an exception.
                Form1.SetUnsettledBets();
            }
        }

        /// <summary>
        /// Writes what an in-progress answer holds. Only one response is described, UK first, even
        /// when both are set.
        /// </summary>
        private static void DebugBET_IN_PROGRESS(BetBot.betfair.UK.exchange.PlaceBetsResp respUK, BetBot.betfair.AU.exchange.PlaceBetsResp respAU)
        {
            Utilities.write("\n" + PlaceBetsErrorEnum.BET_IN_PROGRESS.ToString() + " DEBUG ERROR\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");

            String profileinfo = "";
            if (respUK != null)
            {
                if (respUK.betResults != null)
                {
                    profileinfo += "respUK.betResults != null" + "\n";
                    if (respUK.betResults.Length != 0)
                    {
                        profileinfo += "respUK.betResults[0].resultCode: " + respUK.betResults[0].resultCode.ToString();
                        profileinfo += "respUK.betResults[0].betId: " + respUK.betResults[0].betId.ToString();
                    }
                }
                else
                    profileinfo += "respUK.betResults == null" + "\n";
                Utilities.write("\n" + profileinfo + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
            }
            else if (respAU != null)
            {
                if (respAU.betResults != null)
                {
                    profileinfo += "respAU.betResults != null" + "\n";
                    if (respAU.betResults.Length != 0)
                    {
                        profileinfo += "respAU.betResults[0].resultCode: " + respAU.betResults[0].resultCode.ToString();
                        profileinfo += "respAU.betResults[0].betId: " + respAU.betResults[0].betId.ToString();
                    }
                }
                else profileinfo += "respAU.betResults == null" + "\n";
                Utilities.write("\n" + profileinfo + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
            }
        }

        /// <summary>
        /// Batch version: each entry in the arrays is one bet, with its result at the same index.
        /// The whole-response error code applies to every entry.
        /// </summary>
        private static void PlaceBetTask_OnPlaceBet(int[] market_ID, BetBot.betfair.UK.exchange.PlaceBetsResp respUK, BetBot.betfair.AU.exchange.PlaceBetsResp respAU, double[] lessthanminimum, double[] orig_price, int[] selection_id, string[] bettype)
        {
            try
            {
                Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": onPLACEBET running", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                // The loop runs over market_ID.Length and reads betResults[i] at the same index.
                // Every array argument and the result array must therefore have at least that many
                // entries.
                for (int i = 0; i < market_ID.Length; i++)
                {
                    // Unlike the single overload, BET_IN_PROGRESS does not count as success. Such
                    // an answer has a non-OK error code and is only logged in the branch below.
                    if ((respUK != null && respUK.errorCode == 0 && respUK.betResults != null && respUK.betResults[i].resultCode == PlaceBetsResultEnum.SUCCESS) ||
                      (respAU != null && respAU.errorCode == 0 && respAU.betResults != null && respAU.betResults[i].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.SUCCESS))
                    {
                        if (!Form1.placedBets.Contains(market_ID[i]))
                        {
                            Form1.placedBets.Add(market_ID[i]);
                        }

                        string filepath = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
                        if (lessthanminimum[i] < 0 &&
                            ((respUK != null && respUK.betResults.Length != 0) ||
                            (respAU != null && respAU.betResults.Length != 0)))
                        {
                            Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ", Place bet but call update (" + (respUK != null ? "uk" : "au") + "bet id):" + (respUK != null ? respUK.betResults[i].betId : respAU.betResults[i].betId).ToString(), "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                            UpdateBetTask utask = new UpdateBetTask((respUK != null ? respUK.betResults[i].betId : respAU.betResults[i].betId),
                                bettype[i].ToLower() == "l" ? 1.01 : 1000, Math.Round(2 * Form1.minimumStake + lessthanminimum[i], 2), bettype[i].ToLower() == "l" ? 1.01 : 1000, Form1.minimumStake, respUK != null ? BettingExchangeType.UK : BettingExchangeType.AUS,
                                orig_price[i], market_ID[i], selection_id[i], Utilities.GetProperty("KEEP_BETS_INPLAY") == "1" && (respUK != null), bettype[i]);
                            utask.PerformTask();
                        }
                        else
                        {
                            long id1 = respUK != null ? respUK.betResults[i].betId : respAU.betResults[i].betId;


                            Utilities.write("PlaceFinal\t" + market_ID[i].ToString() + "\t" + id1.ToString() + "\n", "log" + filepath + ".txt");
                            if (!Form1.placedBetsIds.Contains(id1))
                            {
                                Form1.placedBetsIds.Add(id1);
                            }
                            if (!Form1.placedBetsIdsMapMarkets.ContainsKey(id1))
                            {
                                Form1.placedBetsIdsMapMarkets.Add(id1, market_ID[i]);
                            }

                            Utilities.write("Place\t" + market_ID[i].ToString() + "\n", "log" + filepath + ".txt");
                        }
                        if (Form1.matchedBets.ContainsKey(market_ID[i]))
                        {
                            Form1.matchedBets.Remove(market_ID[i]);
                        }
                        // A matched-bets request is sent for each successful entry. A batch of
                        // several bets on one market therefore refreshes that market once per bet.
                        IApiTask gmbt = new GetMUBetsTask(market_ID[i], respUK != null ? 1 : 2, BetStatusEnum.MU);
                        gmbt.PerformTask();


                    }
                    else if ((respUK != null && respUK.errorCode != PlaceBetsErrorEnum.OK) || (respAU != null && respAU.errorCode != BetBot.betfair.AU.exchange.PlaceBetsErrorEnum.OK))
                    {
                        Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + (respUK != null ? respUK.errorCode.ToString() : respAU.errorCode.ToString()) + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                        if ((respUK != null && respUK.errorCode == PlaceBetsErrorEnum.AUTHORISATION_PENDING) || (respAU != null && respAU.errorCode == BetBot.betfair.AU.exchange.PlaceBetsErrorEnum.AUTHORISATION_PENDING))
                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID[i], selection_id[i], Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);
                    }
                    else if (respUK != null)
                    {
                        Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + respUK.betResults[i].resultCode.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                        if (respUK.betResults[i].resultCode == PlaceBetsResultEnum.INSUFFICIENT_BALANCE ||
                            respUK.betResults[i].resultCode == PlaceBetsResultEnum.EXPOSURE_OR_AVAILABLE_BALANCE_EXCEEDED ||
                            respUK.betResults[i].resultCode == PlaceBetsResultEnum.INVALID_SIZE ||
                            respUK.betResults[i].resultCode == PlaceBetsResultEnum.AUTHORISATION_PENDING)
                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID[i], selection_id[i], respUK.betResults[i].resultCode == PlaceBetsResultEnum.INSUFFICIENT_BALANCE || respUK.betResults[i].resultCode == PlaceBetsResultEnum.EXPOSURE_OR_AVAILABLE_BALANCE_EXCEEDED ? Form1.NO_BET_INSUFFICIENT_FUNDS : Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);

                    }
                    else if (respAU != null)
                    {
                        Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + respAU.betResults[i].resultCode.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                        if (respAU.betResults[i].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.INSUFFICIENT_BALANCE ||
                        respAU.betResults[i].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.EXPOSURE_OR_AVAILABLE_BALANCE_EXCEEDED ||
                        respAU.betResults[i].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.INVALID_SIZE ||
                        respAU.betResults[i].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.AUTHORISATION_PENDING
                           )
                            Form1.highlight_bet = Utilities.AddHighlightReason(market_ID[i], selection_id[i], respAU.betResults[i].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.INSUFFICIENT_BALANCE || respAU.betResults[i].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.EXPOSURE_OR_AVAILABLE_BALANCE_EXCEEDED ? Form1.NO_BET_INSUFFICIENT_FUNDS : Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);
                        if (Form1.placedBets.Contains(market_ID[i]))
                        {
                            Form1.placedBets.Remove(market_ID[i]);
                        }
                        // As in the single overload, only AU result failures queue the selection
                        // for release and remove the market from placedBets.
                        lock (placedBetsSelections_todelete)
                        if (!placedBetsSelections_todelete.Contains(selection_id[i]))
                        {
                            placedBetsSelections_todelete.Add(selection_id[i]);
                        }
                        if (temp_selections_placed.ContainsKey(market_ID[i]) && temp_selections_placed[market_ID[i]].Contains(selection_id[i]))
                        {
                            temp_selections_placed.Remove(selection_id[i]);
                            if (temp_selections_placed[market_ID[i]].Count == 0)
                            {
                                temp_selections_placed.Remove(market_ID[i]);
                            }
                        }


                    }
                }

                return;
            }
            catch (Exception ex1)
            {
                Utilities.Exc(ex1);
            }
            finally
            {
                Form1.SetUnsettledBets();
            }
        }

        /// <summary>
        /// Runs the two-step resize started by the placement callbacks. The first answer has a
        /// non-zero orig_price: it cancels the old bet id and sends a second update that moves the
        /// new bet to orig_price. The second answer, with orig_price 0, records the final bet id.
        /// Failures only log and add reasons.
        /// </summary>
        private static void UpdateBetTask_OnUpdateBet(long bet_id, BetBot.betfair.UK.exchange.UpdateBetsResp respUK, BetBot.betfair.AU.exchange.UpdateBetsResp respAU, double orig_price, int marketID, int selectionId, string bettype)
        {
            // This line is written before the thread check, so a call moved to the UI thread logs
            // it twice.
            Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": onUpdateBET running", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
            try
            {
                // Re-posted to the UI thread, as with the price callback, before shared state is
                // changed.
                if (mForm != null && mForm.InvokeRequired)
                {
                    mForm.Invoke(new UpdateBetTask.OnUpdateBetDelegate(UpdateBetTask_OnUpdateBet), new object[] { bet_id, respUK, respAU, orig_price, marketID, selectionId, bettype });
                }
                else
                {
                    if (respUK != null && respUK.betResults != null)
                    {
                        // An orig_price of 0 identifies the follow-up update, so the bet is
                        // recorded as an updated losing bet instead of a plain update.
                        RegisterBotBet(marketID, selectionId, respUK.betResults, orig_price == 0 ? Form1.BetReason.UpdatedLosingBet : Form1.BetReason.UpdateBet);
                    }
                   
                    if (respUK != null)
                    {
                        // orig_price != 0 marks the first update of the below-minimum sequence.
                        // Only that answer triggers the cancel and the follow-up update.
                        if (respUK.errorCode == UpdateBetsErrorEnum.OK && orig_price != 0 && respUK.betResults != null)
                        {
                            if (respUK.betResults[0].resultCode == UpdateBetsResultEnum.OK ||
                                respUK.betResults[0].resultCode == UpdateBetsResultEnum.NEW_BET_SUBMITTED_SUCCESSFULLY ||
                                respUK.betResults[0].resultCode == UpdateBetsResultEnum.OK_REMAINING_CANCELLED)
                            {
                                string filepath = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");

                                IApiTask cancel = null;
                                // Cancelling the old bet id removes the leftover stake at 1.01 or
                                // 1000 before the new bet is moved to the real price.
                                cancel = new CancelBetTask(respUK.betResults[0].betId, BettingExchangeType.UK);
                                cancel.PerformTask();
                                Utilities.write("Cancel\t" + respUK.betResults[0].betId + "\n", "log" + filepath + ".txt");

                                // Second step of the resize sequence. The remaining new bet is
                                // moved back to the original price at its new size. orig_price is
                                // passed as 0 here, so when this update answers, the callback
                                // takes the logging branch instead of starting the sequence again.
                                IApiTask utask = new UpdateBetTask(respUK.betResults[0].newBetId.Value, orig_price, respUK.betResults[0].newSize.Value, bettype.ToLower() == "l" ? 1.01 : 1000, respUK.betResults[0].newSize.Value, BettingExchangeType.UK, 0, marketID, selectionId, Utilities.GetProperty("KEEP_BETS_INPLAY") == "1", bettype);
                                Utilities.write("Update\t" + respUK.betResults[0].betId + "\t" + respUK.betResults[0].newBetId + "\n", "log" + filepath + ".txt");
                                utask.PerformTask();
                                return;
                            }
                        }
                        // Reached by the second answer, or by a first answer that did not qualify
                        // for the resize. newBetId and its Value are read, so a result without a
                        // new bet id throws. The catch logs it, and nothing is recorded.
                        if (respUK.betResults[0].resultCode == UpdateBetsResultEnum.OK ||
                               respUK.betResults[0].resultCode == UpdateBetsResultEnum.NEW_BET_SUBMITTED_SUCCESSFULLY ||
                               respUK.betResults[0].resultCode == UpdateBetsResultEnum.OK_REMAINING_CANCELLED)
                        {
                            string filepath = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
                            Utilities.write("PlaceFinal\t[" + respUK.betResults[0].betId + "]\t" + respUK.betResults[0].newBetId + "\n", "log" + filepath + ".txt");
                            if (!Form1.placedBetsIds.Contains(respUK.betResults[0].newBetId.Value))
                            {
                                Form1.placedBetsIds.Add(respUK.betResults[0].newBetId.Value);
                            }
                            if (!Form1.placedBetsIdsMapMarkets.ContainsKey(respUK.betResults[0].newBetId.Value))
                            {
                                Form1.placedBetsIdsMapMarkets.Add(respUK.betResults[0].newBetId.Value, marketID);
                            }
                            // The Place line is written only when the selection has a known runner
                            // name.
                            if (Form1.runnersNames.ContainsKey(selectionId))
                            {
                                Utilities.write("Place\t" + marketID.ToString() + "\n", "log" + filepath + ".txt");
                            }

                        }
                        else if (respUK.errorCode != UpdateBetsErrorEnum.OK)
                        {

                            Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + respUK.errorCode.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                        }
                        else if (respUK.betResults[0].resultCode != UpdateBetsResultEnum.OK)
                        {

                            Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + respUK.betResults[0].resultCode.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                            if (
                                (
                                respUK.betResults[0].resultCode == UpdateBetsResultEnum.INSUFFICIENT_BALANCE ||
                                respUK.betResults[0].resultCode == UpdateBetsResultEnum.EXCEEDED_EXPOSURE_OR_AVAILABLE_TO_BET_BALANCE ||
                                respUK.betResults[0].resultCode == UpdateBetsResultEnum.NOT_PLACED_EXPOSURE_EXCEEDED ||
                                 respUK.betResults[0].resultCode == UpdateBetsResultEnum.INVALID_SIZE
                                ))
                                Form1.highlight_bet = Utilities.AddHighlightReason(marketID, selectionId, respUK.betResults[0].resultCode == UpdateBetsResultEnum.INSUFFICIENT_BALANCE || respUK.betResults[0].resultCode == UpdateBetsResultEnum.EXCEEDED_EXPOSURE_OR_AVAILABLE_TO_BET_BALANCE || respUK.betResults[0].resultCode == UpdateBetsResultEnum.NOT_PLACED_EXPOSURE_EXCEEDED ? Form1.NO_BET_INSUFFICIENT_FUNDS : Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);

                        }
                    }
                    else if (respAU != null)
                    {
                        // AU follows the same two steps as UK. Here the cancel is logged after it
                        // is sent, and the second update is sent before its log line.
                        if (respAU.errorCode == BetBot.betfair.AU.exchange.UpdateBetsErrorEnum.OK && orig_price != 0 && respAU.betResults != null)
                        {
                            if (respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.OK ||
                                respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.NEW_BET_SUBMITTED_SUCCESSFULLY ||
                                respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.OK_REMAINING_CANCELLED)
                            {

                                IApiTask cancel = null;
                                cancel = new CancelBetTask(respAU.betResults[0].betId, BettingExchangeType.AUS);
                                cancel.PerformTask();
                                string filepath = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");

                                Utilities.write("Cancel\t" + respAU.betResults[0].betId + "\n", "log" + filepath + ".txt");

                                IApiTask utask = new UpdateBetTask(respAU.betResults[0].newBetId.Value, orig_price, respAU.betResults[0].newSize.Value, bettype.ToLower() == "l" ? 1.01 : 1000, respAU.betResults[0].newSize.Value, BettingExchangeType.AUS, 0, marketID, selectionId, Utilities.GetProperty("KEEP_BETS_INPLAY") == "1", bettype);
                                utask.PerformTask();

                                Utilities.write("Update\t" + respAU.betResults[0].betId + "\t" + respAU.betResults[0].newBetId + "\n", "log" + filepath + ".txt");
                                return;
                            }
                        }
                        if (respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.OK ||
                                      respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.NEW_BET_SUBMITTED_SUCCESSFULLY ||
                                      respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.OK_REMAINING_CANCELLED)
                        {
                            string filepath = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
                            Utilities.write("PlaceFinal\t[" + respAU.betResults[0].betId + "]\t" + respAU.betResults[0].newBetId + "\n", "log" + filepath + ".txt");
                            if (!Form1.placedBetsIds.Contains(respAU.betResults[0].newBetId.Value))
                            {
                                Form1.placedBetsIds.Add(respAU.betResults[0].newBetId.Value);
                            }
                            if (!Form1.placedBetsIdsMapMarkets.ContainsKey(respAU.betResults[0].newBetId.Value))
                            {
                                Form1.placedBetsIdsMapMarkets.Add(respAU.betResults[0].newBetId.Value, marketID);
                            }
                            if (Form1.runnersNames.ContainsKey(selectionId))
                            {
                                Utilities.write("Place\t" + marketID.ToString() + "\n", "log" + filepath + ".txt");
                            }

                        }
                        else if (respAU.errorCode != BetBot.betfair.AU.exchange.UpdateBetsErrorEnum.OK)
                        {

                            Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + respAU.errorCode.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                        }
                        else if (respAU.betResults[0].resultCode != BetBot.betfair.AU.exchange.UpdateBetsResultEnum.OK)
                        {

                            Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + respAU.betResults[0].resultCode.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                            if (
                                (
                                respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.INSUFFICIENT_BALANCE ||
                                respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.EXCEEDED_EXPOSURE_OR_AVAILABLE_TO_BET_BALANCE ||
                                respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.NOT_PLACED_EXPOSURE_EXCEEDED ||
                                 respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.INVALID_SIZE
                                ))
                                Form1.highlight_bet = Utilities.AddHighlightReason(marketID, selectionId, respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.INSUFFICIENT_BALANCE || respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.NOT_PLACED_EXPOSURE_EXCEEDED || respAU.betResults[0].resultCode == BetBot.betfair.AU.exchange.UpdateBetsResultEnum.EXCEEDED_EXPOSURE_OR_AVAILABLE_TO_BET_BALANCE ? Form1.NO_BET_INSUFFICIENT_FUNDS : Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);

                        }
                    }
                }
                return;
            }
            catch (Exception ex1)
            {
                Utilities.Exc(ex1);
            }
            finally
            {
                Form1.SetUnsettledBets();
            }
        }

        /// <summary>
        /// Handles a BQ placement answer on the UI thread. Success marks the market placed, logs
        /// the first order handle as the bet id, and polls BQ for matched and unmatched bets.
        /// "NoUnmatchedAmount" undoes the placement marks, and code 241 adds
        /// NO_BET_INSUFFICIENT_FUNDS.
        /// </summary>
        private static void PlaceBetTask_OnPlaceBet_BQ(GBE_Data.GBE_API.PlaceOrdersNoReceiptResponse response, int market_ID, int selection_id)
        {
            // Same UI-thread marshalling for BQ placement results.
            if (mForm != null && mForm.InvokeRequired)
            {
                mForm.Invoke(new PlaceBetTask_BQ.OnPlaceBetDelegate_BQ(PlaceBetTask_OnPlaceBet_BQ), new object[] { response, market_ID, selection_id });
            }
            else
            {
                // Success is accepted either from status code 0 or from the presence of order
                // handles. orders[0] is taken as the bet id.
                if (response.ReturnStatus.Code == 0 || (response.OrderHandles != null && response.OrderHandles.Length != 0))
                {
                    if (!Form1.placedBets.Contains(market_ID))
                    {
                        Form1.placedBets.Add(market_ID);
                    }

                    string filepath = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
                    // The success test also accepts a Code of 0 on its own, and orders[0] is then
                    // read without checking OrderHandles again.
                    long[] orders = response.OrderHandles;
                    Utilities.write("PlaceFinal\t" + market_ID.ToString() + "\t" + orders[0].ToString() + "\n", "log" + filepath + ".txt");
                    if (!Form1.placedBetsIds.Contains(orders[0]))
                    {
                        Form1.placedBetsIds.Add(orders[0]);
                    }
                    if (!Form1.placedBetsIdsMapMarkets.ContainsKey(orders[0]))
                    {
                        Form1.placedBetsIdsMapMarkets.Add(orders[0], market_ID);
                    }


                    Utilities.write("Place\t" + market_ID.ToString() + "\n", "log" + filepath + ".txt");

                    // Polls BQ for matched and unmatched bets from the last sequence number, so
                    // the new order appears.
                    IApiTask t = new GetMUBetsTask_BQ(Form1._secureAgent, Form1._maxSequenceNo);
                    t.PerformTask();



                }
                else
                {
                    Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + response.ReturnStatus.Description + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                    // "NoUnmatchedAmount" undoes the placement marks so the selection can be tried
                    // again.
                    if (response.ReturnStatus.Description == "NoUnmatchedAmount")
                    {

                        Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_INVALID_SIZE, Form1.highlight_bet);
                        if (Form1.placedBets.Contains(market_ID))
                        {
                            Form1.placedBets.Remove(market_ID);
                        }
                        lock (placedBetsSelections_todelete)
                        if (!placedBetsSelections_todelete.Contains(selection_id))
                        {
                            placedBetsSelections_todelete.Add(selection_id);
                        }
                        if (temp_selections_placed.ContainsKey(market_ID) && temp_selections_placed[market_ID].Contains(selection_id))
                        {
                            temp_selections_placed.Remove(selection_id);
                            if (temp_selections_placed[market_ID].Count == 0)
                            {
                                temp_selections_placed.Remove(market_ID);
                            }
                        }
                    }
                    else if (response.ReturnStatus.Code == 241)
                    {
                        Form1.highlight_bet = Utilities.AddHighlightReason(market_ID, selection_id, Form1.NO_BET_INSUFFICIENT_FUNDS, Form1.highlight_bet);

                    }
                }
                // Refreshes the unsettled count after both success and failure. Unlike the other
                // callbacks, it is not in a finally block.
                Form1.SetUnsettledBets();
            }


        }
    }
}
