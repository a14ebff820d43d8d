/*
 * Keeps per-market bet and result state for the main grid in step with exchange responses. Market
 * status changes go into a timestamped history per market and show as an image in the market's
 * grid row. Matched and unmatched bet responses from the UK or AU exchange are turned into the UK
 * bet type and filtered to bets this program placed. They are then folded into a per-market
 * summary string, which is written to a dated log when it changes. Result responses are matched to
 * grid rows by day, time, place/win and name. Rows with no match fall back to cached non-exchange
 * results or to result requests through the pipe, and the static dictionaries below carry state
 * from the bets handler to the results handler.
 */
using BetBot.betfair.UK.exchange;
using BetBot.Utils.Pipe;
using CommonGenius.Collections;
using CSharpAPI5.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using static CSharpAPI5.Utils.Utilities;

namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Records a status change for a market and copies it onto BFMarkets. The first call for a
        /// market only creates an empty history. After that, an entry is added only when the status
        /// differs from the last recorded one and the last one is not CLOSED, so repeated statuses
        /// are dropped and nothing is recorded after a close.
        /// </summary>
        private void RegisterMarketEvent(int marketId, MarketStatusEnum marketStatus, bool isinrunning)
        {
            if (!marketEvents.ContainsKey(marketId))
            {
                marketEvents.Add(marketId, new OrderedDictionary<DateTime, MarketStatusEnum>());
            }
            else if (marketEvents[marketId].Count == 0 || (marketEvents[marketId][marketEvents[marketId].Count - 1] != marketStatus && marketEvents[marketId][marketEvents[marketId].Count - 1] != MarketStatusEnum.CLOSED))
            {
                // ACTIVE passes only while the market is in running; any other status passes this
                // check. For example, ACTIVE with isinrunning false is skipped, while SUSPENDED is
                // logged, stored and shown as the row's image.
                if (marketStatus != MarketStatusEnum.ACTIVE || isinrunning)
                {
                    // Writes a tab-separated MarketEvent line (market id, time as HH:mm:ss in
                    // en-GB, status) to the log file named by the current date suffix.
                    Utilities.write("MarketEvent\t" + marketId + "\t" + Now().ToString("HH:mm:ss", culture_GB) + "\t" + marketStatus.ToString() + "\n", "log" + Utilities.GetDateSuffix() + ".txt");
                    // The key is Now(), so the history is in the order the changes were seen.
                    // rowsmap[marketId] is indexed directly on the next line, so a grid row for
                    // this market must already exist.
                    marketEvents[marketId].Add(Now(), marketStatus);

                    (rowsmap[marketId].Cells["marketInfo"] as BetBot.TextAndImageCell).Image = Utilities.OutputMarketStatusWithImages(marketStatus, isinrunning).image;
                }
            }
            // BFMarkets is updated on every call, including the first call and repeated statuses
            // that add no history entry.
            if (BFMarkets.ContainsKey(marketId))
            {
                BFMarkets[marketId].Status = marketStatus;
                BFMarkets[marketId].InRunning = isinrunning;
            }
        }

        /// <summary>
        /// Rebuilds the bet state for one market from a matched/unmatched bets response. respUK is
        /// read whenever it is non-null, otherwise respAU. All work is done on copies of MUBetInSim
        /// and matchedBets, and the copy of the bet list replaces MUBetInSim only at the end.
        /// </summary>
        void GetMUBetsTask_OnGetMUBets(GetMUBetsResp respUK, BetBot.betfair.AU.exchange.GetMUBetsResp respAU, int marketId)
        {
            try
            {
                // Working copy of the shared simulated-bet array. If an exception is thrown before
                // the end, MUBetInSim keeps its previous contents.
                List<MUBet> n_mubetinsim = null;
                if (MUBetInSim != null)
                {
                    n_mubetinsim = new List<MUBet>(MUBetInSim);
                }
                else
                {
                    n_mubetinsim = new List<MUBet>();
                }

                // Snapshot of the summaries before this response. It is compared after the update
                // to find markets whose summary is new or changed.
                Dictionary<int, string> n_MatchedBets = new Dictionary<int, string>(matchedBets);

                // Transaction ids already added to the working list during this call.
                List<long> transaction_ids = new List<long>();

                // Every existing entry for this market is removed, so the bets in this response
                // replace them.
                List<int> indexes_to_be_removed = new List<int>();
                for (int i = 0; i < n_mubetinsim.Count; i++)
                {
                    if (n_mubetinsim[i].marketId == marketId)
                    {
                        indexes_to_be_removed.Add(i);
                    }
                }
                if (indexes_to_be_removed.Count > 0)
                {
                    // Indexes were collected in ascending order, and each RemoveAt shifts later
                    // items left by one, hence index - x. For example, indexes 1 and 3 remove
                    // positions 1 and then 2.
                    int x = 0;
                    foreach (int index in indexes_to_be_removed)
                    {
                        n_mubetinsim.RemoveAt(index - x);
                        x++;
                    }
                }

                string resp_key = "";
                // The bets are processed when either exchange reports OK. Any other code goes to
                // the NO_RESULTS check below.
                if ((respUK != null && respUK.errorCode == BetBot.betfair.UK.exchange.GetMUBetsErrorEnum.OK) || (respAU != null && respAU.errorCode == BetBot.betfair.AU.exchange.GetMUBetsErrorEnum.OK))
                {
                    // Date key yyyyMMdd from the selected date, used to name the daily log file.
                    string _key_suffix = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                    string _matchedBets = "";
                    string _selectionBets = "";
                    // Selection ids already seen in this pass, so each runner name is added once.
                    List<int> leagues = new List<int>();

                    MUBet[] bets_UK = null;
                    BetBot.betfair.AU.exchange.MUBet[] bets_AU = null;
                    int bets_n = 0;
                    if (respUK != null)
                    {
                        bets_UK = respUK.bets;
                        bets_n = bets_UK.Length;
                    }
                    else
                    {
                        bets_AU = respAU.bets;
                        bets_n = bets_AU.Length;
                    }

                    int _transactionid = 0;
                    // Each bet whose betId is not in placedBetsIds is skipped entirely. It adds
                    // nothing to the working list or the summary.
                    for (int i = 0; i < bets_n; i++)
                    {
                        if (respUK != null)
                        {
                            if (!placedBetsIds.Contains(bets_UK[i].betId))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!placedBetsIds.Contains(bets_AU[i].betId))
                            {
                                continue;
                            }
                        }

                        if (respUK != null)
                        {
                            if (runnersNames.ContainsKey(bets_UK[i].selectionId))
                            {
                                if (!leagues.Contains(bets_UK[i].selectionId))
                                {
                                    _selectionBets += (!_selectionBets.Equals("") ? " | " : "") + runnersNames[bets_UK[i].selectionId];
                                }
                            }
                        }
                        else
                        {
                            if (runnersNames.ContainsKey(bets_AU[i].selectionId))
                            {
                                if (!leagues.Contains(bets_AU[i].selectionId))
                                {
                                    _selectionBets += (!_selectionBets.Equals("") ? " | " : "") + runnersNames[bets_AU[i].selectionId];
                                }
                            }
                        }

                        if (respUK != null)
                        {
                            if (!leagues.Contains(bets_UK[i].selectionId))
                            {
                                leagues.Add(bets_UK[i].selectionId);
                            }
                        }
                        else
                        {
                            if (!leagues.Contains(bets_AU[i].selectionId))
                            {
                                leagues.Add(bets_AU[i].selectionId);
                            }
                        }

                        // AU bets are converted into the UK MUBet type, so MUBetInSim holds a
                        // single type. Bet type and status are mapped value by value, and the
                        // category is cast by its numeric value.
                        MUBet bet = new MUBet();
                        if (respUK != null)
                        {
                            bet.marketId = bets_UK[i].marketId;
                            bet.price = bets_UK[i].price;
                            bet.selectionId = bets_UK[i].selectionId;
                            bet.size = bets_UK[i].size;
                            bet.betType = bets_UK[i].betType;
                            bet.betStatus = bets_UK[i].betStatus;
                            bet.betCategoryType = bets_UK[i].betCategoryType;
                            bet.bspLiability = bets_UK[i].bspLiability;
                            bet.betId = bets_UK[i].betId;
                            bet.transactionId = bets_UK[i].transactionId;
                            // A transaction already added in this call is not added to the working
                            // list again, but it still adds text to the summary below.
                            if (!transaction_ids.Contains(bet.transactionId))
                            {
                                n_mubetinsim.Add(bet);
                                transaction_ids.Add(bet.transactionId);
                            }
                        }
                        else
                        {
                            bet.marketId = bets_AU[i].marketId;
                            bet.price = bets_AU[i].price;
                            bet.selectionId = bets_AU[i].selectionId;
                            bet.size = bets_AU[i].size;
                            if (bets_AU[i].betType == BetBot.betfair.AU.exchange.BetTypeEnum.B)
                            {
                                bet.betType = BetBot.betfair.UK.exchange.BetTypeEnum.B;
                            }
                            else if (bets_AU[i].betType == BetBot.betfair.AU.exchange.BetTypeEnum.L)
                            {
                                bet.betType = BetBot.betfair.UK.exchange.BetTypeEnum.L;
                            }
                            if (bets_AU[i].betStatus == BetBot.betfair.AU.exchange.BetStatusEnum.M)
                            {
                                bet.betStatus = BetBot.betfair.UK.exchange.BetStatusEnum.M;
                            }
                            else if (bets_AU[i].betStatus == BetBot.betfair.AU.exchange.BetStatusEnum.U)
                            {
                                bet.betStatus = BetBot.betfair.UK.exchange.BetStatusEnum.U;
                            }
                            bet.betCategoryType = (BetBot.betfair.UK.exchange.BetCategoryTypeEnum)bets_AU[i].betCategoryType;
                            bet.bspLiability = bets_AU[i].bspLiability;
                            bet.betId = bets_AU[i].betId;
                            bet.transactionId = bets_AU[i].transactionId;
                            if (!transaction_ids.Contains(bet.transactionId))
                            {
                                n_mubetinsim.Add(bet);
                                transaction_ids.Add(bet.transactionId);
                            }
                        }

                        _matchedBets += (bet.selectionId != _transactionid ? "," + (runnersNames.ContainsKey(bet.selectionId) ? runnersNames[bet.selectionId] : "?") : "") +
                                       "|" + (bet.betStatus == BetBot.betfair.UK.exchange.BetStatusEnum.M ? "M" : "U") + (bet.betType == BetBot.betfair.UK.exchange.BetTypeEnum.B ? "B" : "L") + (((bet.betCategoryType == BetBot.betfair.UK.exchange.BetCategoryTypeEnum.L || bet.betCategoryType == BetBot.betfair.UK.exchange.BetCategoryTypeEnum.M) && bet.betStatus == BetBot.betfair.UK.exchange.BetStatusEnum.U) ? "[" + bet.bspLiability.Value.ToString("0.00", culture_GB) + "]" : bet.size.ToString("0.00", culture_GB)) + "@" + (((bet.betCategoryType == BetBot.betfair.UK.exchange.BetCategoryTypeEnum.L || bet.betCategoryType == BetBot.betfair.UK.exchange.BetCategoryTypeEnum.M) && bet.betStatus == BetBot.betfair.UK.exchange.BetStatusEnum.U) ? "[SP?]" : bet.price.ToString("0.00", culture_GB));

                        if (respUK != null)
                        {
                            _transactionid = bet.selectionId;
                        }
                        else
                        {
                            _transactionid = bet.selectionId;
                        }
                    }

                    // Drops the comma written before the first group.
                    if (_matchedBets.StartsWith(","))
                    {
                        _matchedBets = _matchedBets.Substring(1);
                    }

                    // The summary is stored under the market id of the first bet, replacing any
                    // earlier one. An empty bets array leaves matchedBets unchanged.
                    if (respUK != null)
                    {
                        if ((bets_UK.Length > 0 && !matchedBets.ContainsKey(bets_UK[0].marketId)))
                        {
                            matchedBets.Add(bets_UK[0].marketId, _matchedBets);
                        }
                        else if (bets_UK.Length > 0 && matchedBets.ContainsKey(bets_UK[0].marketId))
                        {
                            matchedBets.Remove(bets_UK[0].marketId);
                            matchedBets.Add(bets_UK[0].marketId, _matchedBets);
                        }
                    }
                    else
                    {
                        if ((bets_AU.Length > 0 && !matchedBets.ContainsKey(bets_AU[0].marketId)))
                        {
                            matchedBets.Add(bets_AU[0].marketId, _matchedBets);
                        }
                        else if (bets_AU.Length > 0 && matchedBets.ContainsKey(bets_AU[0].marketId))
                        {
                            matchedBets.Remove(bets_AU[0].marketId);
                            matchedBets.Add(bets_AU[0].marketId, _matchedBets);
                        }
                    }

                    // Second pass over the same bets. It records every placed selection under its
                    // market in placedBetsSelectionsTree and builds the runner-name list again
                    // from an empty string.
                    leagues = new List<int>();
                    string sel_line = "";

                    if (respUK != null)
                    {
                        if (bets_UK.Length > 0)
                        {
                            _selectionBets = "";
                            foreach (MUBet bet in bets_UK)
                            {
                                if (placedBetsIds.Contains(bet.betId))
                                {
                                    if (!placedBetsSelectionsTree.ContainsKey(bet.marketId))
                                    {
                                        placedBetsSelectionsTree.Add(bet.marketId, new List<int>());
                                    }
                                    if (!placedBetsSelectionsTree[bet.marketId].Contains(bet.selectionId))
                                    {
                                        placedBetsSelectionsTree[bet.marketId].Add(bet.selectionId);
                                    }

                                    if (runnersNames.ContainsKey(bet.selectionId))
                                    {
                                        if (!leagues.Contains(bet.selectionId))
                                        {
                                            _selectionBets += (!_selectionBets.Equals("") ? " | " : "") + runnersNames[bet.selectionId];
                                        }
                                    }
                                    if (!leagues.Contains(bet.selectionId))
                                    {
                                        leagues.Add(bet.selectionId);
                                    }
                                }
                            }
                            if (!matchedBets.ContainsKey(bets_UK[0].marketId))
                            {
                                sel_line = "MatchedBets\t" + bets_UK[0].marketId.ToString() + "\t" + matchedBets[bets_UK[0].marketId] + "\n";
                            }
                            // A Sel line is logged only when no list is stored for the market yet,
                            // or the new list differs from the stored one after trimming. The
                            // stored list is then overwritten either way.
                            if (!selectionBets.ContainsKey(bets_UK[0].marketId) ||
                                (selectionBets.ContainsKey(bets_UK[0].marketId) && !selectionBets[bets_UK[0].marketId].Trim().Equals(_selectionBets.Trim()))
                                )
                            {
                                Utilities.write("Sel\t" + bets_UK[0].marketId.ToString() + "\t" + _selectionBets + "\t" + Utilities.ImplodeList(" ", placedBetsSelectionsTree[bets_UK[0].marketId]) + "\n" + (!string.IsNullOrEmpty(sel_line) ? sel_line : ""), "log" + _key_suffix + ".txt");
                            }
                            if (!selectionBets.ContainsKey(bets_UK[0].marketId))
                            {
                                selectionBets.Add(bets_UK[0].marketId, _selectionBets);
                            }
                            else
                            {
                                selectionBets[bets_UK[0].marketId] = _selectionBets;
                            }
                        }
                    }
                    else
                    {
                        // Same steps as the UK branch, using the AU bet type.
                        if (bets_AU.Length > 0)
                        {
                            _selectionBets = "";
                            foreach (BetBot.betfair.AU.exchange.MUBet bet in bets_AU)
                            {
                                if (placedBetsIds.Contains(bet.betId))
                                {
                                    if (!placedBetsSelectionsTree.ContainsKey(bet.marketId))
                                    {
                                        placedBetsSelectionsTree.Add(bet.marketId, new List<int>());
                                    }
                                    if (!placedBetsSelectionsTree[bet.marketId].Contains(bet.selectionId))
                                    {
                                        placedBetsSelectionsTree[bet.marketId].Add(bet.selectionId);
                                    }

                                    if (runnersNames.ContainsKey(bet.selectionId))
                                    {
                                        if (!leagues.Contains(bet.selectionId))
                                        {
                                            _selectionBets += (!_selectionBets.Equals("") ? " | " : "") + runnersNames[bet.selectionId];
                                        }
                                    }
                                    if (!leagues.Contains(bet.selectionId))
                                    {
                                        leagues.Add(bet.selectionId);
                                    }
                                }
                            }
                            if (!matchedBets.ContainsKey(bets_AU[0].marketId))
                            {
                                sel_line = "MatchedBets\t" + bets_AU[0].marketId.ToString() + "\t" + matchedBets[bets_AU[0].marketId] + "\n";
                            }
                            if (!selectionBets.ContainsKey(bets_AU[0].marketId) ||
                                (selectionBets.ContainsKey(bets_AU[0].marketId) && !selectionBets[bets_AU[0].marketId].Trim().Equals(_selectionBets.Trim()))
                                )
                            {
                                Utilities.write("Sel\t" + bets_AU[0].marketId.ToString() + "\t" + _selectionBets + "\t" + Utilities.ImplodeList(" ", placedBetsSelectionsTree[bets_AU[0].marketId]) + "\n" + (!string.IsNullOrEmpty(sel_line) ? sel_line : ""), "log" + _key_suffix + ".txt");
                            }
                            if (!selectionBets.ContainsKey(bets_AU[0].marketId))
                            {
                                selectionBets.Add(bets_AU[0].marketId, _selectionBets);
                            }
                            else
                            {
                                selectionBets[bets_AU[0].marketId] = _selectionBets;
                            }
                        }
                    }
                }
                else
                {
                    // NO_RESULTS adds the market to checkMarketStatus, at most once.
                    if ((respUK != null && respUK.errorCode == BetBot.betfair.UK.exchange.GetMUBetsErrorEnum.NO_RESULTS) || (respAU != null && respAU.errorCode == BetBot.betfair.AU.exchange.GetMUBetsErrorEnum.NO_RESULTS))
                    {
                        if (!checkMarketStatus.Contains(marketId))
                        {
                            checkMarketStatus.Add(marketId);
                        }
                    }
                }

                resp_key = "";
                // The loop runs over a clone so that matchedBets entries can be extended inside
                // it.
                Dictionary<int, string> n_age = Utilities.CloneDictionary(matchedBets);
                foreach (KeyValuePair<int, string> kvp in n_age)
                {
                    // Acts only on markets whose summary is new or differs from the snapshot taken
                    // at the start.
                    if ((!n_MatchedBets.ContainsKey(kvp.Key) || (n_MatchedBets.ContainsKey(kvp.Key) && matchedBets.ContainsKey(kvp.Key) && (n_MatchedBets[kvp.Key] != matchedBets[kvp.Key]))))
                    {
                        // Old groups whose runner name is no longer found in the new summary are
                        // appended back, so runners missing from the latest response stay listed.
                        // The name is the text before the first "|" of each comma-separated group,
                        // and the test is a substring search over the whole new summary.
                        if (n_MatchedBets.ContainsKey(kvp.Key) && matchedBets.ContainsKey(kvp.Key))
                        {
                            string[] old_bets = n_MatchedBets[kvp.Key].Split(',');
                            foreach (string old_bet in old_bets)
                            {
                                string old_runner = old_bet.Split('|')[0];
                                if (!matchedBets[kvp.Key].Contains(old_runner))
                                {
                                    matchedBets[kvp.Key] += "," + old_bet;
                                }
                            }
                        }
                        // Each changed market adds a MatchedBets log line and triggers a result
                        // request. The result type for the request is read from the market's grid
                        // row.
                        resp_key += "MatchedBets\t" + kvp.Key + "\t" + matchedBets[kvp.Key] + "\n";
                        DoRequestResult(kvp.Key, ref RequestResults, GetResultType(rowsmap[kvp.Key].Cells), false);
                    }
                }

                //SP reasons for not placing
                if (matchedBets.ContainsKey(marketId))
                {
                    // Applies only when the summary holds an unmatched SP bet, the market is in
                    // placedBets and has placed selections, and the BSP setting is "1".
                    if (matchedBets[marketId].Contains("SP?"))
                    {
                        if (placedBets.Contains(marketId))
                        {
                            if (placedBetsSelectionsTree.ContainsKey(marketId))
                            {
                                if (Utilities.GetProperty("BSP") == "1")
                                {
                                    // Each placed selection with no entry in the working bet list
                                    // gets the NO_BET_BSB_OUT_OF_ODDS_RANGE highlight reason. The
                                    // check compares selection ids only, whatever market the
                                    // entries belong to.
                                    foreach (int selectionId in placedBetsSelectionsTree[marketId])
                                    {
                                        bool found = false;
                                        foreach (BetBot.betfair.UK.exchange.MUBet b in n_mubetinsim)
                                        {
                                            if (b.selectionId == selectionId)
                                            {
                                                found = true;
                                            }
                                        }
                                        if (!found)
                                        {
                                            highlight_bet = Utilities.AddHighlightReason(marketId, selectionId, NO_BET_BSB_OUT_OF_ODDS_RANGE, highlight_bet);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Logging happens only when some summary changed. Market reasons are then
                // recalculated and logged, but only for this response's market and only if it has
                // highlights.
                if (resp_key != "")
                {
                    string _key_suffix2 = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                    Utilities.write(resp_key, "log" + _key_suffix2 + ".txt");
                    if (highlight_bet.ContainsKey(marketId))
                    {
                        CalculateMarketReasons(marketId);
                        if (market_reason_explain.ContainsKey(marketId))
                        {
                            Utilities.write("MarketReasons\t" + marketId + "\t" + market_reason_explain[marketId] + "\n", null);
                        }
                    }
                }
                // Publishes the rebuilt list in one assignment.
                MUBetInSim = n_mubetinsim.ToArray();
            }
            catch (Exception e)
            {
                // An exception is reported, and the remaining steps, including the assignment to
                // MUBetInSim, are skipped.
                Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Markets checked in the results loop before a suspended row's winner trap is added in dbp
        /// mode.
        /// </summary>
        public static List<int> suspendedMarkets;
        /// <summary>
        /// Markets with placed bets; the SP check in the bets handler requires the market to be
        /// listed here.
        /// </summary>
        public static List<int> placedBets;
        /// <summary>
        /// Markets whose bets request returned NO_RESULTS, each listed once.
        /// </summary>
        public static List<int> checkMarketStatus;
        /// <summary>
        /// Market id to the selection ids carrying bets from placedBetsIds. It is filled by the
        /// bets handler and read to build the favourite column.
        /// </summary>
        public static Dictionary<int, List<int>> placedBetsSelectionsTree = null;
        /// <summary>
        /// Ids of bets this program placed; the bets handler ignores every other betId.
        /// </summary>
        public static List<long> placedBetsIds = null;

        private DataGridView mainGrid;

        /// <summary>
        /// Market id to the bet summary string built by the bets handler.
        /// </summary>
        public static Dictionary<int, string> matchedBets;
        /// <summary>
        /// Market id to the runner-name list last compared for the Sel log line.
        /// </summary>
        public static Dictionary<int, string> selectionBets;

        private Label trapssequence;

        private ComboBox datechooser;

        private DataGridViewTextBoxColumn selectionId;

        /// <summary>
        /// Applies a batch of results to the main grid, fills the favourite column, collects winner
        /// traps in dbp mode and, for the current day, saves the grid.
        /// </summary>
        public void GetResultsTask_OnGetResults(Result[] results)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // Grid cells are changed below, so a call from another thread is re-run on the
                    // UI thread through Invoke, which waits for it to finish.
                    this.Invoke(new GetResultsTask.OnGetResultsDelegate(GetResultsTask_OnGetResults), new object[] { results });
                }
                else
                {

                    // In relive mode, with no rows or no winner in the first row of mainGrid2, the
                    // results are emptied. No row can then match a result, and each row falls back
                    // to HandleResultRequest.
                    if (relive)
                    {
                        if (mainGrid.Rows.Count == 0 || string.IsNullOrEmpty(mainGrid2.Rows[0].Cells["winner"]))
                        {
                            results = new List<Result>().ToArray();
                        }
                    }

                    // Both tab result caches are reset on every call, even when results is null.
                    GetResultsTask_Tab.TabResults_Dictionary = null;
                    GetResultsTask_Tab.TabResults_Dictionary_G = null;

                    if (results != null)
                    {
                        string dbp_winnertraps = "";

                        for (int i = 0; i < mainGrid.Rows.Count; i++)
                        {
                            DataGridViewRow row = mainGrid.Rows[i];

                            if (row.Cells["marketId"].Value == null || row.Cells["marketId"].Value.ToString() == "")
                            {
                                continue;
                            }

                            int marketId = int.Parse(row.Cells["marketId"].Value.ToString());

                            // Names of runners carrying placed bets, joined by " | ".
                            // Remove(Length - 2) drops the final "| ", so "A | B | " becomes "A |
                            // B ".
                            string favourite_ = "";
                            try
                            {
                                if (placedBetsSelectionsTree != null)
                                {
                                    if (placedBetsSelectionsTree.ContainsKey(marketId))
                                    {
                                        foreach (int selId in placedBetsSelectionsTree[marketId])
                                        {
                                            if (runnersNames.ContainsKey(selId))
                                            {
                                                favourite_ += runnersNames[selId] + " | ";
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Utilities.Exc(e);
                            }
                            if (!favourite_.Equals(""))
                            {
                                row.Cells["favourite"].Value = favourite_.Remove(favourite_.Length - 2);
                            }

                            //find race results
                            if ((races_exchanges[marketId.ToString()] == "AUS"
                                    && (GetProperty("SOURCE3_RESULTS") != "1" && GetProperty("SOURCE0_RESULTS") != "1"))
                                || (row.DataGridView.Columns.Contains("winner") && row.Cells["winner"].Value != null
                                && !string.IsNullOrEmpty(row.Cells["winner"].Value.ToString())
                                && !row.Cells["winner"].Value.ToString().Contains("[")))
                            {
                                // Rows skipped here are AUS races when neither SOURCE3 nor SOURCE0
                                // results are enabled, and rows whose winner is already set
                                // without a "[". In dbp mode they still add their winner trap, or
                                // "_" when not active, so the sequence keeps one entry per row.
                                if (dbp)
                                {
                                    if (row.Cells["active"].Value != null)
                                    {
                                        dbp_winnertraps += GetWinnerTrap(marketId);
                                    }
                                    else
                                    {
                                        dbp_winnertraps += "_";
                                    }
                                }
                                continue;
                            }

                            //only work out race results for races in the past
                            if (CSharpAPI5.Utils.Utilities.ToBST(Now()).Subtract(races_time[marketId.ToString()]).TotalSeconds < 0) { break; }

                            // Rows reaching this point have a start time in the past. The loop
                            // breaks at the first race whose BST start time is still ahead,
                            // leaving later rows for a later call.
                            CheckQuickWinners(marketId, row);

                            if (row.Cells["startTime"].Value == null || row.Cells["marketName"].Value == null)
                            {
                                continue;
                            }

                            // The start time is parsed with en-GB rules, and only the day of month
                            // and the time of day are used for matching.
                            int date_day = DateTime.Parse(row.Cells["startTime"].Value.ToString(), culture_GB).Day;
                            TimeSpan date_time = DateTime.Parse(row.Cells["startTime"].Value.ToString(), culture_GB).TimeOfDay;
                            string name = row.Cells["marketName"].Value.ToString();

                            string FullName = name;
                            // Text from the "(" onward, plus the space before it, is cut so the
                            // name can be prefix-matched. FullName keeps the whole text for the
                            // place test, e.g. "Abc (xyz)" becomes "Abc".
                            if (name.Contains("("))
                            {
                                name = name.Substring(0, name.IndexOf("(") - 1);
                            }

                            // A result matches when the market name and the result info both
                            // contain "place" or neither does, and the day and time are equal.
                            // When betfair is true, the result name must also start with the short
                            // name. When betfair is false the name is not tested, and when it is
                            // null nothing matches. Array.Find returns the first match.
                            Result matchedresult = Array.Find(results, delegate (Result result)
                            {
                                return ((FullName.ToLower().Contains("place") ? true : !result.Info.ToLower().Contains("place"))
                                     && (!FullName.ToLower().Contains("place") ? true : result.Info.ToLower().Contains("place"))
                                     && date_day == result.Day
                                     && date_time.Equals(result.Time)
                                     && (Form1.betfair.HasValue && !Form1.betfair.Value ? true : (Form1.betfair.HasValue && Form1.betfair.Value == true ? result.Name.ToLower().Trim().StartsWith(name.ToLower().Trim()) : false))
                                     );
                            });
                            // A blank Result with a null Name stands for no match.
                            if (matchedresult == null)
                            {
                                matchedresult = new Result();
                            }

                            // HandleResultRequest is called only when no result matched. This
                            // branch runs unless a request is pending: a matched or cached result
                            // is shown through QuickResult, and in dbp mode a suspended market
                            // adds its trap.
                            if (matchedresult.Name != null || !HandleResultRequest(ref matchedresult, int.Parse(row.Cells["marketId"].Value.ToString()), row.Cells["eventtype"].Value.ToString(), row.Cells["marketName"].Value.ToString()))
                            {
                                if (matchedresult.Name != null)
                                {
                                    QuickResult(marketId, matchedresult, row);
                                }
                                if (dbp && suspendedMarkets.Contains(marketId))
                                {
                                    if (row.Cells["active"].Value != null)
                                    {
                                        dbp_winnertraps += GetWinnerTrap(marketId);
                                    }
                                    else
                                    {
                                        dbp_winnertraps += "_";
                                    }
                                }
                            }
                        }

                        // The trap sequence is shown unless no strategy is set or the selected
                        // strategy is the first-selection one. That second check runs only when
                        // there are at least six strategy names.
                        if (dbp && dbp_winnertraps != "" && GetProperty("DBP_STRATEGIES") != "No strategy")
                        {
                            if (dbp_strategy_names.Length < 6 || (GetProperty("DBP_STRATEGIES") != dbp_strategy_names[(int)Strategies.FIRST_SELECTION_STRATEGY]))
                            {
                                dbp_lastwintrap = dbp_winnertraps;
                                trapssequence.Text = dbp_lastwintrap;
                            }
                        }

                        if (relive)
                        {
                            mainGrid2_ReFormat(mainGrid2);
                        }
                    }

                    // Runs for today, the first date entry, or relive mode. Simulation mode queues
                    // GetBetHistoryInSim(0) with BeginInvoke, so it runs on the UI thread after
                    // this handler returns. Outside relive, the grid is saved under "data" +
                    // yyyyMMdd + ".txt".
                    if ((IsToday(selected_date) || datechooser.SelectedIndex == 0) || relive)
                    {
                        if (BetBot.Settings1.Default["SIMULATION_MODE"].ToString() == "1")
                        {
                            MethodInvoker del = delegate { GetBetHistoryInSim(0); };
                            this.BeginInvoke(del);
                        }

                        if (!relive)
                        {
                            string dk = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                            string key_prefix = "data" + dk + ".txt";
                            ExportGridToCSV(mainGrid, key_prefix, ExportFileType.CSV, dk);//save datagrid to local
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the handler is reported and not rethrown.
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Finds a result for a row the exchange results did not match. It first checks the UK
        /// cache and then the AUS non-exchange cache, and a cached entry replaces matchedresult
        /// through ref. If neither has a name, a request is made for each enabled source: 1 and 2
        /// for UK races, 3 for AUS races. Returns true only on the pipe server, meaning the caller
        /// should wait; a client sends the request and gets false.
        /// </summary>
        private bool HandleResultRequest(ref Result matchedresult, int marketId, string eventtype, string marketname)
        {
            if (matchedresult.Name == null && NonBF_UKResults.ContainsKey(marketId))
            {
                matchedresult = NonBF_UKResults[marketId];
            }
            if (matchedresult.Name == null && NonBF_AUSResults.ContainsKey(marketId))
            {
                matchedresult = NonBF_AUSResults[marketId];
            }

            if (matchedresult.Name == null)
            {
                bool requestresult = false;

                if (GetProperty("SOURCE1_RESULTS") == "1" && races_exchanges.ContainsKey(marketId.ToString()) && races_exchanges[marketId.ToString()] == "UK")
                {
                    RequestResult request = new RequestResult
                    {
                        EventType = eventtype,
                        MarketId = marketId,
                        MarketName = marketname,
                        RaceTime = races_time[marketId.ToString()],
                        Source = 1
                    };
                    // The server keeps each request in ResultsManager.ClientRequests and adds it
                    // only if it is not already there. A client forwards it over the pipe with the
                    // "R:::" prefix.
                    if (BetBot.Utils.Pipe.Pipe.IamServer)
                    {
                        if (BetBot.ResultsManager.IsAllreadyRequested(request) == null)
                        {
                            BetBot.ResultsManager.ClientRequests.Add(request, new List<string>());
                        }
                        requestresult = true;
                    }
                    else
                    {
                        Pipe.SendMessage("R:::" + request.ToString());
                    }
                }

                // Same request for source 2, again only for UK races.
                if (GetProperty("SOURCE2_RESULTS") == "1" && races_exchanges.ContainsKey(marketId.ToString()) && races_exchanges[marketId.ToString()] == "UK")
                {
                    RequestResult request = new RequestResult
                    {
                        EventType = eventtype,
                        MarketId = marketId,
                        MarketName = marketname,
                        RaceTime = races_time[marketId.ToString()],
                        Source = 2
                    };
                    if (BetBot.Utils.Pipe.Pipe.IamServer)
                    {
                        if (BetBot.ResultsManager.IsAllreadyRequested(request) == null)
                        {
                            BetBot.ResultsManager.ClientRequests.Add(request, new List<string>());
                        }
                        requestresult = true;
                    }
                    else
                    {
                        Pipe.SendMessage("R:::" + request.ToString());
                    }
                }

                // Source 3 needs an AUS race and a non-empty race number taken from the market
                // name.
                if (GetProperty("SOURCE3_RESULTS") == "1" && races_exchanges.ContainsKey(marketId.ToString()) && races_exchanges[marketId.ToString()] == "AUS" && GetRaceNumber(marketname) != "")
                {
                    RequestResult request = new RequestResult
                    {
                        EventType = eventtype,
                        MarketId = marketId,
                        MarketName = marketname,
                        RaceTime = races_time[marketId.ToString()],
                        Source = 3
                    };
                    if (BetBot.Utils.Pipe.Pipe.IamServer)
                    {
                        if (BetBot.ResultsManager.IsAllreadyRequested(request) == null)
                        {
                            BetBot.ResultsManager.ClientRequests.Add(request, new List<string>());
                        }
                        requestresult = true;
                    }
                    else
                    {
                        Pipe.SendMessage("R:::" + request.ToString());
                    }
                }

                // Only the server path sets requestresult, so a client never waits here.
                if (requestresult)
                {
                    return true; //continue - we are waiting for results
                }
            }

            return false;
        }
    }
}
