/*
 * Handles how races and their runners are chosen for betting, plus the manual bet panel, a full
 * reset, opening-price capture and stake multipliers. The mainGrid checkbox column marks whole
 * markets. selectionsToPlace maps a market id to the selection ids picked one by one. Most changes
 * to either end in UpdateActiveRaces. Runner names and opening prices are requested on background
 * threads that these methods start but do not wait for, and the answers come back through handlers
 * such as the traded-volume one here. A manual bet needs two steps in order: a click in
 * selectionsGrid stores a BetArguments in manualbet_confirm.Tag, and manualbet_confirm_Click later
 * reads it back and places the bet.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Management;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using BetBot;
using BetBot.betfair.UK.exchange;
using CSharpAPI5.Utils;
using CSharpAPI5;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Ticks every market row in mainGrid, with one exception. In relive mode a row that
        /// already has a winner is ticked only when its type allows it: type "H" needs
        /// check_reload_horses ticked, and type "G" needs check_reload_dogs ticked. Otherwise the
        /// tick is cleared. The market of the last highlighted row is repainted in selectionsGrid
        /// at the end.
        /// </summary>
        private void selectAll_Click(object sender, EventArgs e)
        {
            try
            {
                // Holds the market of the highlighted row. If several rows are selected, the last
                // one in grid order wins, and if none is selected the selections grid is not
                // repainted.
                int? sId = null;

                for (int i = 0; i < mainGrid.Rows.Count; i++)
                {
                    DataGridViewRow row = mainGrid.Rows[i];
                    
                    if (relive && row.Cells["winner"].Value != null && row.Cells["winner"].Value.ToString() != "")
                    {
                        int tmpmarketId = int.Parse(row.Cells["marketId"].Value.ToString());
                        // The type code is read from column 6 of the row that rowsmap holds for
                        // this market, which need not be the row being looped over.
                        if ( (rowsmap[tmpmarketId].Cells[6].Value.ToString() == "H" && check_reload_horses.Checked) || (rowsmap[tmpmarketId].Cells[6].Value.ToString() == "G" && check_reload_dogs.Checked))
                        {
                            row.Cells[0].Value = true;
                            // Keeps lastracechecked on the latest start time among the re-enabled
                            // races. For example, if the stored race starts at 14:00 and this one
                            // at 14:30, the difference is +30 minutes, so this market id replaces
                            // it. A value of 0 means nothing is stored yet.
                            if (lastracechecked == 0 || DateTime.Parse(rowsmap[tmpmarketId].Cells["startTime"].Value.ToString(), culture_GB).Subtract(DateTime.Parse(rowsmap[lastracechecked].Cells["startTime"].Value.ToString(), culture_GB)).TotalMinutes > 0)
                            {
                                lastracechecked = tmpmarketId;
                            }
                        }
                        else
                        {
                            row.Cells[0].Value = null;
                        }
                    }
                    else
                    {
                        row.Cells[0].Value = true;
                    }

                    if (row.Selected)
                    {
                        sId = int.Parse(row.Cells["marketId"].Value.ToString());                    
                    }

                    // Only for the username equal to this literal, every runner known for the
                    // market is added to selectionsToPlace. A runner already present is not added
                    // twice. AllRunners must hold the market, or the lookup throws and the outer
                    // catch ends the whole loop.
                    if (LoginTask.username == "xxx1xxx")
                    {
                        int marketid = int.Parse(row.Cells["marketId"].Value.ToString());
                        foreach (KeyValuePair<int, string> kvp in AllRunners[marketid])
                        {
                            if (!selectionsToPlace.ContainsKey(marketid))
                            {
                                selectionsToPlace.Add(marketid, new List<int>());
                            }
                            if (!selectionsToPlace[marketid].Contains(kvp.Key))
                            {
                                selectionsToPlace[marketid].Add(kvp.Key);
                            }
                        }
                    }

                }

                // For every other user, individual picks are dropped once whole markets are
                // ticked, so the market-level ticks are the only choice left.
                if (LoginTask.username != "xxx1xxx")
                {
                    selectionsToPlace = new Dictionary<int, List<int>>();
                }

                UpdateActiveRaces();

                if (sId != null)
                {
                    RePaintSelectionsGrid(sId.Value, true, false);
                }

            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        /// <summary>
        /// Flips every mainGrid checkbox: an empty cell becomes true and anything else becomes
        /// null. It then handles selectionsToPlace and the repaint the same way selectAll_Click
        /// does.
        /// </summary>
        private void invertSelections_Click(object sender, EventArgs e)  // toggle checkbox cells
        {
            try
            {
                int? sId = null;

                for (int i = 0; i < mainGrid.Rows.Count; i++)
                {
                    DataGridViewRow row = mainGrid.Rows[i];

                    if (row.Cells[0].Value == null)  
                    {
                        row.Cells[0].Value = true;
                    }
                    else
                    {
                        row.Cells[0].Value = null;
                    }

                    if (row.Selected)
                    {
                        sId = int.Parse(row.Cells["marketId"].Value.ToString());
                    }

                    if(LoginTask.username == "xxx1xxx")
                    {
                        int marketid = int.Parse(row.Cells["marketId"].Value.ToString());
                        foreach (KeyValuePair<int, string> kvp in AllRunners[marketid])
                        {
                            // For the special username, once any runner of the market is found
                            // among the picks, that market's pick list is replaced by an empty
                            // list. The market key itself stays in the dictionary.
                            if(selectionsToPlace.ContainsKey(marketid) && selectionsToPlace[marketid].Contains(kvp.Key))
                            {
                                selectionsToPlace[marketid] = new List<int>();                                
                            }
                        }
                    }
                }

                if (LoginTask.username != "xxx1xxx")
                {
                    selectionsToPlace = new Dictionary<int, List<int>>();
                }

                UpdateActiveRaces();

                if (sId != null)
                {
                    RePaintSelectionsGrid(sId.Value, true, false);
                }
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        /// <summary>
        /// Has the shape of a ThreadExceptionEventHandler. It writes a marker line into this week's
        /// debug file, debug_&lt;week number&gt;.txt, and then hands the exception to Utilities.Exc
        /// for the details.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Utilities.write("\nUnhandled Exception Log1: ", "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
            Utilities.Exc(e.Exception);
        }

        /// <summary>
        /// Has the shape of an UnhandledExceptionEventHandler. ExceptionObject is typed object, so
        /// it is cast to Exception before being logged after its own marker line.
        /// </summary>
        private static void AppDomain_ThreadException(object sender, UnhandledExceptionEventArgs e)
        {
            Utilities.write("\nUnhandled Exception Log2: ", "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
            Utilities.Exc((Exception)e.ExceptionObject);
        }

        /// <summary>
        /// After a Yes in the confirm box, wipes the bot's state. The order matters: the bot and
        /// the three timers stop first, so no tick runs against half-cleared collections, and the
        /// timers start again only at the very end.
        /// </summary>
        private void resetButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show("Do you really want to reset all the previous bot activity?", "Confirm Bot Reset", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {

                    if(bot != null)
                    {
                        StopButton_Click(null, null);
                    }

                    if(timer != null)
                    {
                        timer.Stop();
                    }

                    if(timerClock != null)
                    {
                        timerClock.Stop();
                    }

                    if(timerFiveMinute != null)
                    {
                        timerFiveMinute.Stop();
                    }

                    // Builds the selected date as eight zero-padded digits, year then month then
                    // day. These digits name the per-day log and runner files deleted below.
                    string basedate = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");

                    // The files are looked up relative to the working directory. Each one is
                    // deleted only if it exists, so a missing file is not an error.
                    if (File.Exists("race.txt")) File.Delete("race.txt");
                    if (File.Exists("bets.txt")) File.Delete("bets.txt");
                    if (File.Exists("log" + basedate + ".txt")) File.Delete("log" + basedate + ".txt");
                    if (File.Exists("runners" + basedate + ".txt")) File.Delete("runners" + basedate + ".txt");

                    // Reloads the race table. When ReadRacesFromFile returns null, an empty
                    // DataTable is set up in its place, so the grid always gets a data source.
                    DataTable dt = ReadRacesFromFile(false) ?? new DataTable();
                    InitializeDataTable(dt);

                    mainGrid.DataSource = dt.DefaultView;

                    Settings1.Default["MAX_LAY_PRICE"] = "13.00";
                    Settings1.Default["MIN_LAY_PRICE"] = "4.00";
                    Settings1.Default["MAX_NO_RUNNERS"] = "30";
                    Settings1.Default["MIN_NO_RUNNERS"] = "1";
                    Settings1.Default["G_MAX_LAY_PRICE"] = "12.00";
                    Settings1.Default["G_MIN_LAY_PRICE"] = "3.00";
                    Settings1.Default["WHICH_FAV"] = "0";
                    Settings1.Default["BACK_LAY_RATIO"] = "10";
                    Settings1.Default["LOSS_POT_RECOVER"] = "0";
                    Settings1.Default["INITIAL_STAKE"] = "2.00";
                    Settings1.Default["COMPETITIVENESS"] = "16";
                    Settings1.Default["MAXIMUM_LOSS"] = "200.00";
                    Settings1.Default["BANK_PERCENTAGE_STAKE"] = "10.00";
                    Settings1.Default["BANK_PERCENTAGE_LIABILITY"] = "10.00";
                    Settings1.Default["SECONDS_BEFORE_PLACE_BET"] = "60";

                    // The plans start afresh and the controls are reloaded from the stored
                    // options, as the start leaves them; the defaults above stand for options
                    // not stored.
                    foreach (var plan in StakePlans.Values) plan.reset();
                    ReloadSettings();

                    // Both stake counters restart from INITIAL_STAKE. It is parsed with culture_GB
                    // so a stored value like "2.00" reads as 2 whatever the machine's locale.
                    next_stake_bet = double.Parse(Settings1.Default["INITIAL_STAKE"].ToString(), culture_GB);
                    next_stake_betAU = double.Parse(Settings1.Default["INITIAL_STAKE"].ToString(), culture_GB);
                    initial_stake = next_stake_bet;
                    WALLET.Text = Utilities.ShowWithCurrency(0, currency);
                    LOSSPOT.Text = Utilities.ShowWithCurrency(0, currency);

                    // A zero stake is shown as "--" rather than as a currency amount of nothing.
                    if (next_stake_bet == 0)
                    {
                        NEXT_STAKE.Text = "--";
                    }
                    else
                    {
                        NEXT_STAKE.Text = Utilities.ShowWithCurrency(next_stake_bet, currency);
                    }

                    if (next_stake_betAU == 0)
                    {
                        NEXT_STAKEAU.Text = "--";
                    }
                    else
                    {
                        NEXT_STAKEAU.Text = Utilities.ShowWithCurrency(next_stake_betAU, currency);
                    }
                    // Clears the wallet and every record of matched, selection and placed bets. It
                    // also drops the simulated unmatched bet, so the next round starts with
                    // nothing outstanding.
                    bot_wallet = 0;
                    matchedBets = new Dictionary<int, string>();
                    selectionBets = new Dictionary<int, string>();
                    placedBets = new List<int>();
                    placedBetsSelections = new List<int>();
                    placedBetsSelectionsTree = new Dictionary<int, List<int>>();
                    MUBetInSim = null;
                    if (timer != null)
                    {
                        timer.Start();
                    }
                    if (timerClock != null)
                    {
                        timerClock.Start();
                    }
                    if (timerFiveMinute != null)
                    {
                        timerFiveMinute.Start();
                    }
                }
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        /// <summary>
        /// Asks for the runners of each market in mainGrid2 whose names are not yet known. A market
        /// is skipped when it is suspended, already requested (runnersNamesMarkets) or already
        /// present in AllRunners. runnerNamesProcedureRunning is set while the loop runs.
        /// </summary>
        private void GetRunnerNames()
        {
            try
            {
                runnerNamesProcedureRunning = true;

                foreach (GridRow row in mainGrid2.Rows)
                {
                    int marketId = int.Parse(row.Cells["marketId"].ToString());

                    if (!suspendedMarkets.Contains(marketId) && !runnersNamesMarkets.Contains(marketId) && !AllRunners.ContainsKey(marketId))
                    {
                        // The 500 ms pause before each request and the 1000 ms pause after it
                        // space out calls to the exchanges. Each market that needs names therefore
                        // costs at least 1.5 seconds.
                        Thread.Sleep(500);
                        
                        if (betfair != false)   // BETFAIR, or BOTH
                        {
                            if (mainGrid.Columns.Contains("exchange"))
                            {
                                // The row's exchange cell picks the Betfair exchange: "AUS" goes
                                // to the AUS exchange and any other value to UK. The task runs on
                                // a background thread that is started but not joined, so its
                                // answer arrives later, elsewhere.
                                IApiTask getMarketTask = new GetMarketTask(marketId, (row.Cells["exchange"].ToString() == "AUS" ? BettingExchangeType.AUS : BettingExchangeType.UK));
                                Thread getMarketTaskThread = new Thread(getMarketTask.PerformTask);
                                getMarketTaskThread.IsBackground = true;
                                getMarketTaskThread.Start();
                            }
                        }
                        // Because && binds tighter than ||, this reads as Betdaq-only, or both
                        // exchanges with a non-null paired entry in marketsMap. With both, the
                        // Betdaq request uses the paired id from marketsMap instead of the grid's
                        // market id.
                        if (betfair == false || betfair == null && marketsMap.ContainsKey(marketId) && marketsMap[marketId] != null)   // BETDAQ, or with BOTH the Betdaq market paired with it
                        {
                            IApiTask getMarketTask = new GetMarketTask_BQ(_readonlyAgent, betfair == null ? marketsMap[marketId].Value : marketId);
                            Thread getMarketTaskThread = new Thread(getMarketTask.PerformTask);
                            getMarketTaskThread.IsBackground = true;
                            getMarketTaskThread.Start();
                        }

                        Thread.Sleep(1000);
                    }                    
                }

                runnerNamesProcedureRunning = false;
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }





        /// <summary>
        /// Collects opening prices one market at a time. It does nothing outside hour 10 in BST
        /// unless openPriceFromHistory has been set, as the opening-prices button does.
        /// </summary>
        private void GetOpeningPrices()   // only betfair
        {
            try
            {
                DateTime dt = Utilities.ToBST(DateTime.Now);
                if (dt.Hour != 10 && !openPriceFromHistory)
                {
                    return;
                }

                bool hasPrices = false;
                foreach (DataGridViewRow row in mainGrid.Rows)
                {
                    int marketId = int.Parse(row.Cells["marketId"].Value.ToString());

                    // Adds a null placeholder for each new market. After this the next test
                    // reduces to "no prices stored yet for this market".
                    if (!openingPrice.ContainsKey(marketId))
                    {
                        openingPrice.Add(marketId, null);
                    }

                    if (!openingPrice.ContainsKey(marketId) || openingPrice[marketId] == null)
                    {
                        if (!suspendedMarkets.Contains(marketId))
                        {
                            // The main timer is stopped while prices are fetched and started again
                            // after the loop. openPricesProcedureRunning shows that the pass is
                            // under way.
                            timer.Stop();
                            hasPrices = true;
                            openPricesProcedureRunning = true;
                            openPriceContinue = false;
                            // Each request is preceded by a 10-second pause. The loop then polls
                            // openPriceContinue every 5 seconds and moves on only after other code
                            // sets it true, so requests never overlap. If the flag is never set,
                            // this loop does not end.
                            Thread.Sleep(10000);
                            IApiTask getMarketPricesTask = new GetMarketPricesTask(marketId, 1, false);
                            Thread getMarketPricesTaskThread = new Thread(getMarketPricesTask.PerformTask);
                            getMarketPricesTaskThread.IsBackground = true;
                            getMarketPricesTaskThread.Start();
                            while (!openPriceContinue)
                            {
                                Thread.Sleep(5000);
                            }
                        }
                    }
                }

                // The timer restarts and the flags clear only if at least one request was made. If
                // no market needed one, the timer was never stopped and openPriceFromHistory keeps
                // its value.
                if (hasPrices)
                {
                    timer.Start();
                    openPricesProcedureRunning = false;
                    openPriceFromHistory = false;
                }
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        /// <summary>
        /// Receives traded volumes for one selection and records its opening price. It only reads
        /// the UK response; the AUS one is passed along by Invoke but not used.
        /// </summary>
        private void GetMarketTradedVolumeTask_OnGetMarketTradedVolume(GetMarketTradedVolumeResp respUK, BetBot.betfair.AU.exchange.GetMarketTradedVolumeResp respAU, int marketId, int selectionId)
        {
            try
            {
                // Calls from a worker thread are sent to the UI thread with Invoke, which runs
                // this same method again there and waits for it. That way the dictionaries, the
                // file and the row colour are only touched on the UI thread.
                if (InvokeRequired)
                {
                    Invoke(new GetMarketTradedVolume.OnGetMarketTradedVolumeDelegate(GetMarketTradedVolumeTask_OnGetMarketTradedVolume), new object[] { respUK, respAU, marketId, selectionId }); 
                }
                else
                {
                    GetMarketTradedVolumeResp resp = respUK;
                                        
                    if (resp.errorCode != APIErrorEnum.OK)
                    {
                        return;
                    }
                    // Uses the first price level, in the order returned, whose matched amount is
                    // at least 100. For example, levels with 40, 150 and 300 matched give the odds
                    // of the second one. If no level reaches 100, nothing is stored.
                    for (int i = 0; i < resp.priceItems.Length; i++)
                    {
                        if (resp.priceItems[i].totalMatchedAmount >= 100)
                        {
                            // Replaces the null placeholder left by GetOpeningPrices, or creates
                            // the entry when the market was never seen, before the selection's
                            // odds are written in.
                            if (!openingPrice.ContainsKey(marketId) || openingPrice[marketId] == null)
                            {
                                openingPrice[marketId] = new Dictionary<int, double>();
                            }
                            openingPrice[marketId][selectionId] = resp.priceItems[i].odds;
                            // Appends one line per recorded price to opening.txt, written as
                            // "marketId";"selectionId";"price" with culture_GB number formatting.
                            StreamWriter w = new StreamWriter("opening.txt", true);
                            w.Write(string.Format(culture_GB, "\"{0}\";\"{1}\";\"{2}\"\n", marketId, selectionId, openingPrice[marketId][selectionId]));
                            w.Close();
                            // The row takes the colour of the "Opening price" legend.
                            rowsmap[marketId].DefaultCellStyle.BackColor = ColorOpeningPrice;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        /// <summary>
        /// Sets openPriceFromHistory so GetOpeningPrices skips its hour check. It then runs that
        /// method on a background thread, so its 10- and 5-second sleeps do not freeze the form.
        /// </summary>
        private void openPricesButton_Click(object sender, EventArgs e)
        {
            try
            {
                openPriceFromHistory = true;
                Thread openPricesTask = new Thread(GetOpeningPrices);
                openPricesTask.IsBackground = true;
                openPricesTask.Start();
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        /// <summary>
        /// Rebuilds selectionsToPlace from the rows that Oddscheker.Parse returns. If Parse returns
        /// null, the method ends before the reset and the existing picks stay as they are.
        /// </summary>
        private void FindOddscheckerMatch()
        {
            try
            {
                List<Dictionary<string, string>> ds_odds = Oddscheker.Parse();
                if (ds_odds == null)
                {
                    return;
                }

                selectionsToPlace = new Dictionary<int, List<int>>();

                // Every parsed row is checked against every market whose runners are known. A
                // match needs the same first three letters of the race name, ignoring case, and
                // the same start time.
                foreach (Dictionary<string, string> odds in ds_odds)
                {
                    foreach (DataGridViewRow row in mainGrid.Rows)
                    {
                        int marketId = int.Parse(row.Cells["marketId"].Value.ToString());
                        if (AllRunners.ContainsKey(marketId))
                        {
                            string marketname = row.Cells["marketName"].Value.ToString();
                            // Only three letters are compared, so "Ascot" and "ascension" would
                            // both give "asc" and match. A name shorter than three characters
                            // makes Substring throw. The outer catch logs it and the whole pass
                            // ends with only the picks found so far.
                            if (marketname.Trim().Substring(0, 3).ToLower().Equals(odds["race"].Trim().Substring(0, 3).ToLower()))
                            {
                                string orig_time = row.Cells["startTime"].Value.ToString();
                                // The grid's start time is re-formatted to 24-hour "HH:mm" so it
                                // can be compared as text with the parsed time.
                                orig_time = DateTime.Parse( orig_time, culture_GB ).ToString("HH:mm", culture_GB);
                                if (orig_time.Equals(odds["time"]))
                                {
                                    int? selection = null;

                                    // Hyphens in the parsed runner name become spaces before the
                                    // three-letter compare. The loop does not stop at the first
                                    // hit, so if several runners match, the last one in AllRunners
                                    // wins.
                                    foreach (KeyValuePair<int, string> kvp in AllRunners[marketId])
                                    {
                                        if (kvp.Value.Trim().Substring(0, 3).ToLower().Equals(odds["selection"].Replace("-", " ").Trim().Substring(0, 3).ToLower()))
                                        {
                                            selection = new int?(kvp.Key);
                                        }
                                    }

                                    if (selection != null)
                                    {
                                        if (!selectionsToPlace.ContainsKey(marketId))
                                        {
                                            selectionsToPlace.Add(marketId, new List<int>());
                                        }
                                        if (!selectionsToPlace[marketId].Contains(selection.Value))
                                        {
                                            selectionsToPlace[marketId].Add(selection.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }


        /// <summary>
        /// Clicking a back or lay price cell in a data row fills the manual bet panel and stores
        /// the bet's arguments on manualbet_confirm. A click in row 0 toggles that column's pick
        /// for every row. A click elsewhere in a data row toggles that row's pick in the last
        /// column. The column header (row -1) matches none of these.
        /// </summary>
        private void selectionsGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.ColumnIndex > 2 && e.ColumnIndex < 7 && e.RowIndex > 0)
                {
                    string bettype = "";
                    try
                    {
                        // The column name is split on '_' and its second part says back or lay. A
                        // name with no '_' throws here, and the inner catch turns that into a
                        // quiet return.
                        string s = selectionsGrid.Columns[e.ColumnIndex].Name.ToLower().Split('_')[1];
                        if (s == "back")
                        {
                            bettype = "b";
                        }
                        else if (s == "lay")
                        {
                            bettype = "l";
                        }
                        else
                        {
                            return;
                        }
                    }
                    catch
                    {
                        return;
                    }

                    int selectionId = 0;
                    int marketId = 0;
                    if (int.TryParse(selectionsGrid.Rows[e.RowIndex].Cells["selectionId"].Value.ToString(), out selectionId)
                        && int.TryParse(selectionsGrid.Rows[e.RowIndex].Cells["marketId"].Value.ToString(), out marketId)
                        && bettype != "")
                    {
                        double price = 0;
                        string selection_name = null;

                        // When the clicked side equals the BET_TYPE setting, the price comes from
                        // AllPrices; otherwise it comes from AllPrices2. If neither holds the
                        // selection, the price stays 0 and the panel is not filled.
                        if (bettype.ToLower() == Settings1.Default.BET_TYPE.ToString().ToLower() && AllPrices.ContainsKey(marketId) && AllPrices[marketId].ContainsKey(selectionId))
                        {
                            price = AllPrices[marketId][selectionId];
                        }
                        else if (bettype.ToLower() != Settings1.Default.BET_TYPE.ToString().ToLower() && AllPrices2.ContainsKey(marketId) && AllPrices2[marketId].ContainsKey(selectionId))
                        {
                            price = AllPrices2[marketId][selectionId];
                        }

                        if (AllRunners.ContainsKey(marketId) && AllRunners[marketId].ContainsKey(selectionId))
                        {
                            selection_name = AllRunners[marketId][selectionId];
                        }

                        double next_stake = 0;

                        // The panel is filled only when every check passes: the market is in
                        // BFMarkets and is active and not in-running, INITIAL_STAKE parses, the
                        // price is above 0 and the runner has a name. Otherwise the panel keeps
                        // whatever it showed before.
                        if (BFMarkets != null && BFMarkets.ContainsKey(marketId) && IsMarketStatusGoodForManualBet(marketId) &&
                            double.TryParse(Utilities.GetProperty("INITIAL_STAKE").ToString(), System.Globalization.NumberStyles.Float, culture_GB, out next_stake)
                           && price > 0 && !String.IsNullOrEmpty(selection_name))
                        {
                            manualbet_error.Visible = false;
                            placebet_groupbox.Enabled = true;
                            manualbet_confirm.Enabled = true;
                            bettypeLabel.Text = (bettype == "l" ? "Lay" : "Back") + " bet for " + AllRunners[marketId][selectionId];
                            bettypeLabel.BackColor = (bettype == "l" ? Color.FromArgb(255, 192, 255) : Color.FromArgb(192, 192, 255));

                            // The price box is locked when BSP is "1", but it still shows the
                            // current price.
                            manual_priceEdit.Enabled = Settings1.Default.BSP != "1";
                            manual_priceEdit.Value = (decimal)Utilities.GetDriftedPrice(price, 0);

                            manual_stakeEdit.Value = (decimal)next_stake;
                            // bf_uk and bf_au can be true only in Betfair-only mode, and they
                            // depend on the race's exchange recorded in races_exchanges. The
                            // withdrawal sequence number comes from WithdrawalSeqNo_BQ only in
                            // Betdaq-only mode; every other case gets 0.
                            manualbet_confirm.Tag = new BetArguments
                            {
                                bf_uk = ((betfair.HasValue && betfair.Value == true) && (races_exchanges.ContainsKey(marketId.ToString()) && races_exchanges[marketId.ToString()] == "UK")),
                                bf_au = ((betfair.HasValue && betfair.Value == true) && (races_exchanges.ContainsKey(marketId.ToString()) && races_exchanges[marketId.ToString()] == "AUS")),
                                marketId = marketId,
                                selectionId = selectionId,
                                bettype = bettype,
                                price = Utilities.GetDriftedPrice(price, 0),
                                stake = next_stake,
                                bsprangeodds = 0,
                                withdrawalseqno = (betfair.HasValue && betfair.Value == false && WithdrawalSeqNo_BQ.ContainsKey(marketId) ? WithdrawalSeqNo_BQ[marketId] : (short)0)
                            };
                        }
                    }
                }
                else if (e.RowIndex == 0)
                {
                    // Row 0 works as a toggle-all for the clicked column. It runs
                    // updateselectioncell on every row, row 0 included.
                    foreach (DataGridViewRow row in selectionsGrid.Rows)
                    {
                        updateselectioncell(row.Index, e.ColumnIndex);
                    }
                }
                else if (e.RowIndex > 0)
                {
                    updateselectioncell(e.RowIndex, ((DataGridView)sender).ColumnCount - 1) ;
                }
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }


        /// <summary>
        /// Returns the latest status recorded in marketEvents for the market, or null when none is
        /// recorded.
        /// </summary>
        private MarketStatusEnum? GetMarketStatus(int marketId)
        {
            if (marketEvents.ContainsKey(marketId) && marketEvents[marketId].Count > 0)
            {
                return marketEvents[marketId][marketEvents[marketId].Count - 1];
            }
            return null;
        }

        /// <summary>
        /// True only when BFMarkets holds the market, its status is ACTIVE and it is not
        /// in-running. Both the cell click and the confirm button check this, so a market that
        /// turns in-running between the two clicks is refused.
        /// </summary>
        private bool IsMarketStatusGoodForManualBet(int marketId)
        {
            if (!BFMarkets.ContainsKey(marketId))
                return false;

            MarketStatusEnum status = MarketStatusEnum.ACTIVE;
            bool inRunning = false;

            status = BFMarkets[marketId].Status;
            inRunning = BFMarkets[marketId].InRunning;

            if(status == MarketStatusEnum.ACTIVE &&  ! inRunning) // market must be active and not yet in running
                return true;

            return false;
        }




        /// <summary>
        /// Places the bet set up by the last cell click, using the values now in the price and
        /// stake boxes. A market that is no longer good for a manual bet makes it return with the
        /// button still enabled.
        /// </summary>
        private void manualbet_confirm_Click(object sender, EventArgs e)
        {
            manualbet_error.Visible = false;
            if (sender is Button && (sender as Button).Tag is BetArguments)
            {
                BetArguments argums = (BetArguments)(sender as Button).Tag;
                if (!IsMarketStatusGoodForManualBet(argums.marketId))
                    return;
                argums.price = (double)(double)manual_priceEdit.Value;
                argums.stake = (double)(double)manual_stakeEdit.Value;

                (sender as Button).Enabled = false;


                // Simulation mode skips every funds and size check. The button, already disabled,
                // stays that way until a later cell click enables it again.
                if (Utilities.GetProperty("SIMULATION_MODE") == "1")
                {
                    Bot.PlaceBetInSimulation(argums.marketId, argums.selectionId, argums.bettype, argums.price, argums.stake);
                    return;
                }
                
                // When BSP is off and the stake is below minimumStake, the funds check uses
                // minimumStake plus the stake at price 1.01. For example, with a minimum of 2 and
                // a stake of 0.5, it checks 2.5 at 1.01. These two values are used only for the
                // checks below; the bet itself is placed with the arguments as entered.
                double minimumSTAKE = (Settings1.Default.BSP != "1" && argums.stake < minimumStake ? minimumStake + argums.stake : argums.stake);
                double price = (Settings1.Default.BSP != "1" && argums.stake < minimumStake ? 1.01 : argums.price);

                if (argums.bettype.ToLower() == "b")   // if back bet
                {
                    if ((argums.bf_uk && realaccount < minimumSTAKE) || (argums.bf_au && realaccountAU < minimumSTAKE))
                    {
                        Utilities.write("\nManual Bet: NO_BET_INSUFFICIENT_FUNDS ", "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
                        manualbet_error.Visible = true;
                        toolTip1.SetToolTip(manualbet_error, ("NO_BET_INSUFFICIENT_FUNDS").ToString());
                        return;
                    }
                }
                else if (argums.bettype.ToLower() == "l")   // if lay bet
                {
                    // A lay risks (price − 1) × stake. For example, at price 5 with stake 2 the
                    // balance must cover 8. Only the account of the exchange the bet goes to is
                    // checked.
                    if ((argums.bf_uk && realaccount < ((price - 1) * minimumSTAKE)) || (argums.bf_au && realaccountAU < ((price - 1) * minimumSTAKE)))   // minimumSTAKE stake as the liability value swaps with stake on lay bets
                    {
                        Utilities.write("\nManual Bet: NO_BET_INSUFFICIENT_FUNDS ", "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
                        manualbet_error.Visible = true;
                        toolTip1.SetToolTip(manualbet_error, ("NO_BET_INSUFFICIENT_FUNDS").ToString());
                        return;
                    }
                }


                // A stake below minimumStake is refused when the bet goes to neither Betfair
                // exchange, or when BSP is on. On Betfair without BSP, such a stake is not refused
                // here.
                if ((!argums.bf_uk && !argums.bf_au) || Settings1.Default.BSP == "1")
                {
                    if (argums.stake < minimumStake)
                    {
                        Utilities.write("\nManual Bet: NO_BET_INVALID_SIZE: " + argums.stake.ToString(), "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
                        manualbet_error.Visible = true;
                        toolTip1.SetToolTip(manualbet_error, ("nNO_BET_INVALID_SIZE").ToString());
                        return;
                    }
                }

                // In BSP mode a lay must meet the BSP liability minimum. The range odds are then
                // set to 1.01 for a back and 1000 for a lay, in place of the 0 stored at the cell
                // click.
                if (Settings1.Default.BSP == "1")
                {
                    if (!CheckBSPSizes(argums.price, argums.stake, argums.bettype, argums.bf_uk, argums.bf_au))
                    {
                        return;
                    }

                    if (argums.bettype.ToString() == "b")
                    {
                        argums.bsprangeodds = 1.01;
                    }
                    else
                    {
                        argums.bsprangeodds = 1000;
                    }
                }

                Bot.PlaceBet(argums.bf_uk, argums.bf_au, argums.marketId, argums.selectionId, argums.bettype, argums.price, argums.stake, argums.bsprangeodds, argums.withdrawalseqno);
            }
        }

        /// <summary>
        /// Checks only lays: a liability of (price − 1) × stake below minimumBSPLayLiability is
        /// refused and shown on the error icon. For example, price 3 and stake 2 give a liability
        /// of 4. A back always passes.
        /// </summary>
        private bool CheckBSPSizes(double price, double stake, string bettype, bool bf_uk, bool bf_au)
        {
            if (bettype.ToLower() == "l" && ((price - 1) * stake) < minimumBSPLayLiability)
            {
                Utilities.write("\nManual Bet: NO_BET_INVALID_SIZE: " + price.ToString() + " - 1.00 x " + stake.ToString(), "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
                manualbet_error.Visible = true;
                toolTip1.SetToolTip(manualbet_error, ("NO_BET_INVALID_SIZE").ToString());
                return false;
            }            
            return true;
        }





        /// <summary>
        /// Toggles one runner pick in selectionsGrid. It first clears the mainGrid tick of that
        /// runner's market, so a market cannot be chosen both as a whole and runner by runner.
        /// </summary>
        private void updateselectioncell(int rowindex, int cellindex)
        {
            try
            {
                DataGridViewRow selectionRow = selectionsGrid.Rows[rowindex];
                DataGridViewCell selectionCell = selectionRow.Cells[cellindex];
                int selectionMarketID = int.Parse(selectionRow.Cells["MarketID"].Value.ToString());
                int selectionSelectionID = int.Parse(selectionRow.Cells["SelectionID"].Value.ToString());

                foreach (DataGridViewRow row in mainGrid.Rows)
                {
                    int marketId = int.Parse(row.Cells["marketId"].Value.ToString());

                    if (marketId == selectionMarketID)
                    {
                        row.Cells[0].Value = null;
                    }
                }

                // An empty cell means not yet picked. The pick is added once, with no duplicates,
                // and the cell is set to true.
                if (selectionCell.Value == null)
                {                 
                    if (!selectionsToPlace.ContainsKey(selectionMarketID))
                    {
                        selectionsToPlace.Add(selectionMarketID, new List<int>());
                    }
                    if (!selectionsToPlace[selectionMarketID].Contains(selectionSelectionID))
                    {
                        selectionsToPlace[selectionMarketID].Add(selectionSelectionID);
                    }
                    selectionCell.Value = true;
                    UpdateActiveRaces();
                    
                }
                else
                {
                    // Removes the pick, and removes the market's entry once its list is empty.
                    // That way a market with no picks left never stays in selectionsToPlace as an
                    // empty list.
                    if (selectionsToPlace.ContainsKey(selectionMarketID) && selectionsToPlace[selectionMarketID].Contains(selectionSelectionID))
                    {
                        selectionsToPlace[selectionMarketID].Remove(selectionSelectionID);
                    }
                    if (selectionsToPlace.ContainsKey(selectionMarketID) && selectionsToPlace[selectionMarketID].Count == 0)
                    {
                        selectionsToPlace.Remove(selectionMarketID);
                    }                    
                    selectionCell.Value = null;
                    UpdateActiveRaces();
                }
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        /// <summary>
        /// Logs only data errors raised while committing a cell value, with the exception's source,
        /// message, stack, inner exception and target site. Errors from any other context are
        /// ignored here.
        /// </summary>
        private void mainGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (e.Exception != null)
            {
                if (e.Context == DataGridViewDataErrorContexts.Commit)
                {
                    Utilities.write("\nDATAERROR: " + DateTime.Now.ToLongTimeString() + ": " + MethodBase.GetCurrentMethod().Name + " :: " + e.Exception.Source + "\n" + e.Exception.Message + "\n" + e.Exception.StackTrace + e.Exception.InnerException + "\n" + e.Exception.TargetSite, "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
                }
            }
        }

        private void OptionsGroup_MouseHover(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// x is 1-based and is shifted to a 0-based index. A custom sequence is '|'-separated.
        /// Positions past its end reuse the last value, and an unparsable entry, or no sequence
        /// saved, gives 1. For example, "1|1|2|3" with x = 6 uses index 5, which is past the
        /// end, so it returns 3.
        /// </summary>
        public static int MultipleStake(int x, bool iscustom)
        {
            x--;
            if (iscustom)
            {
                // When nothing is saved, the empty string splits into one empty entry. That entry
                // fails to parse, which is what leads to the fallback of 1.
                string s = Utilities.readProperty("FIBONACCI_CUSTOM_SEQ") ?? "";
                string[] values = s.Split('|');
                int p = 0;
                if(values.Length > x)
                {
                    if(int.TryParse(values[x], out p))
                        return p;
                }
                else if (int.TryParse(values[values.Length - 1], out p))
                    return p;
                return 1;
            }
            else
                return Fibonacci(x);
        }

        /// <summary>
        /// Any x below 1 returns 1, so both base cases give 1. For example, Fibonacci(1) =
        /// Fibonacci(0) + Fibonacci(−1) = 2, and Fibonacci(2) = 2 + 1 = 3.
        /// </summary>
        private static int Fibonacci(int x)
        {
            if (x < 1) return 1;
            return Fibonacci(x - 1) + Fibonacci(x - 2);
        }

        /// <summary>
        /// Runs the stake plan named by STAKE_PLAN_TYPE. The tests are separate ifs rather than
        /// else-if, so a name that is both a key in StakePlans and one of the fixed names below
        /// makes CalculateNextStake run twice.
        /// </summary>
        private void CalculateNextStake_Global()
        {
            try
            {
                if (StakePlans.ContainsKey(Settings1.Default.STAKE_PLAN_TYPE))
                {
                    CalculateNextStake(Settings1.Default.STAKE_PLAN_TYPE);
                }
                // Each fixed plan name is handed over as the field of the same name, not as the
                // string held in the setting.
                if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIXED")
                {
                    CalculateNextStake(STAKE_FIXED);
                }
                if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK")
                {
                    CalculateNextStake(STAKE_BANK);
                }
                if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_LIABILITY")
                {
                    CalculateNextStake(STAKE_LIABILITY);
                }
                if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK_LIABILITY")
                {
                    CalculateNextStake(STAKE_BANK_LIABILITY);
                }
                if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RECOVERY")
                {
                    CalculateNextStake(STAKE_RECOVERY);
                }
                if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIBONACCI")
                {
                    CalculateNextStake(STAKE_FIBONACCI);
                }
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }
    }
}
