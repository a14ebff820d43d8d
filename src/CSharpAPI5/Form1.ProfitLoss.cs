/*
 * Settles finished markets into profit-and-loss figures and feeds them into staking. CalculatePL
 * merges the UK, AU and UK quick market-to-bet-index maps with the pending *ToCalculate buffers,
 * then walks the grid rows. For each matched market it sums the bets' P&L net of commission,
 * styles and closes the row, and stores the result in wallet_pl. It then totals the wallet, logs
 * entries that differ from the day's stored figures, updates labels, stop limits and the virtual
 * wallet, and replays every stored result through the active stake plan or the built-in Fibonacci
 * and recovery counters before calling CalculateNextStake_Global. The *_old fields carry state
 * between calls so lastPLCalculation can flag a change in recovery state. FindFirstUnsettledMarket
 * picks the placed market with the earliest race time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BetBot;
using BetBot.betfair.UK.exchange;
using BetBot.betfair.AU.exchange;
using CSharpAPI5.Utils;
using BetBot.Stake_Plans;

namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Each dictionary maps a market key (the grid's "0" cell) to indexes into the bet array of
        /// the same region. A null or empty map is replaced by a copy of the matching pending
        /// buffer, so calling with all nulls recalculates from those buffers.
        /// </summary>
        public void CalculatePL(Dictionary<int, List<int>> marketsUK, Dictionary<int, List<int>> marketsAU, Dictionary<int, List<int>> marketsUKQuick, BetBot.betfair.UK.exchange.Bet[] betsUK, BetBot.betfair.AU.exchange.Bet[] betsAU, BetBot.betfair.UK.exchange.Bet[] betsUKQuick)
        {
            string date;
            // Builds the suffix of the daily log file name from selected_date, zero-padded to
            // four, two and two digits, for example month 3 and day 5 become "03" and "05".
            date = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");

            try
            {
                // Properties are reloaded only outside relive; readallprops stays false until the
                // calculation finishes and is set back to true near the end.
                if (!relive)
                    Utilities.readAllProperties();
                readallprops = false;
                // The recovery and Fibonacci counters restart from their *2 copies on every call,
                // because every stored market result is replayed through them further down;
                // without this reset, each call would count the same losses again.
                loss_to_recover = loss_to_recover2;
                loss_to_recover_id = 0;
                loss_in_recovery = loss_in_recovery2;
                countLossesInRecovery = countLossesInRecovery2;
                countWinsInRecovery = countWinsInRecovery2;
                countLossesInFibonacci = countLossesInFibonacci2;
                indexInFibonacci = indexInFibonacci2;

                // Index 0 holds the per-market P&L already stored for selected_date and index 1
                // the reinvest figures; both are updated from wallet_pl below and then replayed
                // into the stake plan.
                var wp_wr = Utilities.ReadPL(selected_date);
                Dictionary<int, double> _wallet_pl = wp_wr[0];
                Dictionary<int, double> _wallet_pl_reinvest = wp_wr[1];
                List<int> foundNew = new List<int>();

                double pl = 0;
                nowinners = 0;
                nolosers = 0;
                bool? win_loss = null;
                consnolosers = 0;
                consnowinners = 0;
                // The loss limit starts from MAXIMUM_LOSS on each call and can only be lowered by
                // the trailing logic inside the row loop.
                double currentMaxLoss = double.Parse(BetBot.Settings1.Default.MAXIMUM_LOSS, culture_GB);
                double? trailing_pl = null;
                double old_trailing_stoploss = 0;
               

                // Non-empty input is merged with the pending UK data by reference, so marketsUK
                // and betsUK may refer to new objects afterwards.
                if (marketsUK != null && marketsUK.Count > 0)
                {
                    MergeMarketsUKToCalculate(ref marketsUK, ref betsUK);
                }
                else
                {
                    // A copy is taken so the loop below is not affected if the pending buffer
                    // changes while this method runs.
                    marketsUK = new Dictionary<int, List<int>>(marketsUKToCalculate);
                    betsUK = betsUKToCalculate.ToArray();
                }

                if (marketsAU != null && marketsAU.Count > 0)
                {
                    MergeMarketsAUToCalculate(ref marketsAU, ref betsAU);
                }
                else
                {
                    marketsAU = new Dictionary<int, List<int>>(marketsAUToCalculate);
                    betsAU = betsAUToCalculate.ToArray();
                }

                if (marketsUKQuick != null && marketsUKQuick.Count > 0)
                {
                    MergeMarketsUKToCalculateQuick(ref marketsUKQuick, ref betsUKQuick);
                }
                else
                {
                    marketsUKQuick = new Dictionary<int, List<int>>(marketsUKToCalculateQuick);
                    betsUKQuick = betsUKToCalculateQuick.ToArray();
                }

                rl_pl = "";
                bool opened = false;
                // Holds per-trap P&L for the most recent UK or AU market only, because it is
                // reallocated for each such market; after the loop it is published to
                // dbp_lastselectionspl.
                Dictionary<int, double> _dbp_lastselectionspl = null;
                

                // Rows whose "0" cell does not parse as an int, or whose key is in none of the
                // three maps, are skipped.
                for (int i = 0; i < Form1.mainGrid2.Rows.Count; i++)
                {
                    GridRow dataGridViewRow = Form1.mainGrid2.Rows[i];

                    var upper_cell_key = dataGridViewRow.Cells["0"].ToString();
                    int int_cell_key;
                    var r = int.TryParse(upper_cell_key, out int_cell_key);

                    // && binds tighter than ||, so each of the three clauses checks its own map
                    // for null and the parse result separately.
                    if (marketsUK != null && r && marketsUK.ContainsKey(int_cell_key) || r && marketsAU != null && marketsAU.ContainsKey(int_cell_key) || r && marketsUKQuick != null && marketsUKQuick.ContainsKey(int_cell_key))
                    {
                        // In relive mode, markets in rl_pl are separated by ","; opened tells
                        // whether the previous market wrote anything, and it is reset so the next
                        // bet starts a new market header.
                        if (relive)
                        {
                            if (opened)
                                rl_pl += ",";
                            opened = false;
                        }

                        double prf2 = 0;
                        double reinvest_prf2 = 0;
                        bool found = false;

                        // The UK map is tested first, then AU, then quick; a key present in more
                        // than one map is handled only by the first branch that matches.
                        if (marketsUK.ContainsKey(int_cell_key) && betsUK != null)
                        {
                            List<int> c = marketsUK[int_cell_key];

                            if (dbp)
                                _dbp_lastselectionspl = new Dictionary<int, double>();

                            for (int j = 0; j < c.Count; j++)
                            {
                                // A bet counts when simulation mode is on, when its betId is in
                                // placedBetsIds, or when its betId is -1 or lower.
                                if (Settings1.Default.SIMULATION_MODE == "1" || placedBetsIds.Contains(betsUK[c[j]].betId) || betsUK[c[j]].betId <= -1)
                                {
                                    prf2 += betsUK[c[j]].profitAndLoss;
                                    // The reinvest figure adds the matched stake back onto a
                                    // winning bet, except for UK bets in relive mode. For example,
                                    // a 10 stake winning 15 adds 25, while a losing bet adds only
                                    // its negative P&L.
                                    reinvest_prf2 += betsUK[c[j]].profitAndLoss + (!relive && betsUK[c[j]].profitAndLoss > 0 ? betsUK[c[j]].matchedSize : 0);

                                    if (betsUK[c[j]].profitAndLoss > 0)
                                    {
                                        // Commission is charged only on positive P&L and is taken
                                        // off both totals by the same amount, so the reinvest
                                        // total minus prf2 stays equal to the stakes added back.
                                        prf2 -= CalcCommission(betsUK[c[j]].profitAndLoss, CommissionCondition.Always);
                                        reinvest_prf2 -= CalcCommission(betsUK[c[j]].profitAndLoss, CommissionCondition.Always);
                                    }

                                    if (dbp)
                                    {
                                        // The trap comes from the runner's name and is counted
                                        // only when the DBP_STRATEGIES property is not "No
                                        // strategy" and the runner is known for the market; trap 0
                                        // is ignored.
                                        if(betfair != false && Utilities.GetProperty("DBP_STRATEGIES") != "No strategy" && AllRunners[betsUK[c[j]].marketId].ContainsKey(betsUK[c[j]].selectionId))
                                        {
                                            int trap = Utilities.GetTrapFromName(AllRunners[betsUK[c[j]].marketId][betsUK[c[j]].selectionId]);
                                            if (trap != 0)
                                            {
                                                if (!_dbp_lastselectionspl.ContainsKey(trap))
                                                    _dbp_lastselectionspl.Add(trap, 0);
                                                _dbp_lastselectionspl[trap] += betsUK[c[j]].profitAndLoss;
                                                // Commission is removed from a trap's figure only in
                                                // simulation mode.
                                                if (Settings1.Default.SIMULATION_MODE == "1" && betsUK[c[j]].profitAndLoss > 0)
                                                    _dbp_lastselectionspl[trap] -= CalcCommission(betsUK[c[j]].profitAndLoss, CommissionCondition.Always);
                                            }
                                        }
                                    }

                                    // Builds the relive record. The first bet of a market writes
                                    // cell "4", the text between the parentheses of marketName
                                    // (empty if there are none) and NoRunners, each followed by
                                    // "^". Every bet then adds P&L@price with two decimals, and
                                    // bets after the first are separated by "|".
                                    if (relive)
                                    {
                                        if (opened)
                                            rl_pl += "|";
                                        else
                                        {
                                            string _dataGridViewRowCellText = dataGridViewRow.Cells["marketName"];
                                            // The substring runs from just after the first "(" to
                                            // just before the first ")", so "Race (A1) 480m"
                                            // yields "A1".
                                            rl_pl += dataGridViewRow.Cells["4"] + "^"
                                                + (_dataGridViewRowCellText.Contains("(") && _dataGridViewRowCellText.Contains(")") ? _dataGridViewRowCellText.Substring(_dataGridViewRowCellText.IndexOf("(") + 1, _dataGridViewRowCellText.IndexOf(")") - 1 - _dataGridViewRowCellText.IndexOf("(")) : "") + "^"
                                                + NoRunners[int_cell_key] + "^";
                                        }
                                        rl_pl += betsUK[c[j]].profitAndLoss.ToString("0.00", culture_GB) + "@" + betsUK[c[j]].price.ToString("0.00", culture_GB);
                                        opened = true;
                                    }
                                }
                            }

                            // A market settled on the UK path is dropped from wallet_plQuick,
                            // which only the quick branch adds to.
                            if (wallet_plQuick.Contains(int_cell_key))
                                wallet_plQuick.Remove(int_cell_key);
                        }
                        else if (marketsAU.ContainsKey(int_cell_key) && betsAU != null)
                        {
                            List<int> c = marketsAU[int_cell_key];

                            if (dbp)
                                _dbp_lastselectionspl = new Dictionary<int, double>();

                            for (int j = 0; j < c.Count; j++)
                            {
                                if (Settings1.Default.SIMULATION_MODE == "1" || placedBetsIds.Contains(betsAU[c[j]].betId) || betsAU[c[j]].betId <= -1)
                                {
                                    prf2 += betsAU[c[j]].profitAndLoss;
                                    reinvest_prf2 += betsAU[c[j]].profitAndLoss + (betsAU[c[j]].profitAndLoss > 0 ? betsAU[c[j]].matchedSize : 0);

                                    if (betsAU[c[j]].profitAndLoss > 0)
                                    {
                                        prf2 -= CalcCommission(betsAU[c[j]].profitAndLoss, CommissionCondition.Always);
                                        reinvest_prf2 -= CalcCommission(betsAU[c[j]].profitAndLoss, CommissionCondition.Always);
                                    }

                                    if (dbp)
                                    {
                                        // The runner is looked up directly here, so a market or
                                        // selection missing from AllRunners throws and ends the
                                        // calculation in the outer catch.
                                        int trap = Utilities.GetTrapFromName(AllRunners[betsAU[c[j]].marketId][betsAU[c[j]].selectionId]);
                                        if (trap != 0)
                                        {
                                            if (!_dbp_lastselectionspl.ContainsKey(trap))
                                                _dbp_lastselectionspl.Add(trap, 0);
                                            _dbp_lastselectionspl[trap] += betsAU[c[j]].profitAndLoss;
                                            if (Settings1.Default.SIMULATION_MODE == "1" && betsAU[c[j]].profitAndLoss > 0)
                                                _dbp_lastselectionspl[trap] -= CalcCommission(betsAU[c[j]].profitAndLoss, CommissionCondition.Always);
                                        }
                                    }
                                }
                            }
                        }
                        else if (marketsUKQuick.ContainsKey(int_cell_key) && betsUKQuick != null)
                        {
                            List<int> c = marketsUKQuick[int_cell_key];

                            // Quick markets collect no trap figures, and every counted bet is
                            // written to the weekly debug file with the running market total.
                            for (int j = 0; j < c.Count; j++)
                            {
                                if (Settings1.Default.SIMULATION_MODE == "1" || placedBetsIds.Contains(betsUKQuick[c[j]].betId) || betsUKQuick[c[j]].betId <= -1)
                                {
                                    prf2 += betsUKQuick[c[j]].profitAndLoss;

                                    if (!wallet_plQuick.Contains(int_cell_key))
                                        wallet_plQuick.Add(int_cell_key);

                                    reinvest_prf2 += betsUKQuick[c[j]].profitAndLoss + (betsUKQuick[c[j]].profitAndLoss > 0 ? betsUKQuick[c[j]].matchedSize : 0);

                                    if (betsUKQuick[c[j]].profitAndLoss > 0)
                                    {
                                        prf2 -= CalcCommission(betsUKQuick[c[j]].profitAndLoss, CommissionCondition.Always);
                                        reinvest_prf2 -= CalcCommission(betsUKQuick[c[j]].profitAndLoss, CommissionCondition.Always);
                                    }

                                    Utilities.write("\n" + betsUKQuick[c[j]].betId + " " + betsUKQuick[c[j]].matchedSize.ToString("0.00") + "@" + betsUKQuick[c[j]].price.ToString("0.00") + " = " + betsUKQuick[c[j]].profitAndLoss.ToString("0.00") + " : " + prf2.ToString("0.00") + "\n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
                                }
                            }
                        }
                        else
                            continue;

                        // rowsmap must contain every settled key; a missing key throws, and the
                        // outer catch ends the calculation for the remaining rows.
                        DataGridViewRow row = rowsmap[int_cell_key];

                        // The P&L cell is green for profit, red for loss and black for zero, and
                        // shows prf2 with two decimals in GB format with any image cleared.
                        if (prf2 > 0) row.Cells["pl"].Style.ForeColor = Color.Green;
                        else if (prf2 < 0) row.Cells["pl"].Style.ForeColor = Color.Red;
                        else row.Cells["pl"].Style.ForeColor = Color.Black;
                        row.Cells["pl"].Style.Font = new Font("Verdana", 8, GraphicsUnit.Point);
                        row.Cells["pl"].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                        row.Cells["pl"].ToolTipText = null;

                        row.Cells["pl"].Value = prf2.ToString("0.00", culture_GB);
                        ((TextAndImageCell)row.Cells["pl"]).Image = null;

                        // Pending highlights for a settled market are removed, and the first
                        // removal is logged to the weekly debug file.
                        if (highlight_bet.ContainsKey(int_cell_key))
                        {
                            Utilities.writeT("\n#33: " + int_cell_key.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
                            highlight_bet.Remove(int_cell_key);
                        }

                        if (highlight_bet_final.ContainsKey(int_cell_key))
                        {
                            highlight_bet_final.Remove(int_cell_key);
                        }

                        // win_loss holds the result of the previous settled market in grid order.
                        // A zero result changes neither the counters nor win_loss, so the sequence
                        // win, zero, win gives consnowinners 2.
                        if (prf2 > 0)
                        {
                            nowinners++;
                            if (win_loss.HasValue && (bool)win_loss)
                                consnowinners++;
                            else
                                consnowinners = 1;
                            consnolosers = 0;
                            win_loss = true;
                        }
                        else if (prf2 < 0)
                        {
                            nolosers++;
                            if (win_loss.HasValue && !((bool)win_loss))
                                consnolosers++;
                            else
                                consnolosers = 1;
                            consnowinners = 0;
                            win_loss = false;
                        }

                        // Each market settled here is marked in suspendedMarkets, and
                        // FirstUnsettledBet is cleared if it pointed at this market.
                        if (!suspendedMarkets.Contains(int_cell_key))
                            suspendedMarkets.Add(int_cell_key);

                        if (FirstUnsettledBet == int_cell_key)
                            FirstUnsettledBet = 0;

                        // Only UK and AU markets are removed from the unsettled and placed-time
                        // tracking; quick markets keep those entries.
                        if (r && (marketsUK.ContainsKey(int_cell_key) || marketsAU.ContainsKey(int_cell_key)))
                        {
                            if (unsettledMarketsSuspended.Contains(int_cell_key))
                                unsettledMarketsSuspended.Remove(int_cell_key);
                            if (GetBetHistoryTask.PlacedTime.ContainsKey(int_cell_key))
                                GetBetHistoryTask.PlacedTime.Remove(int_cell_key);
                        }

                        // The market is closed and a CLOSED event is registered each time its row
                        // is processed, including on later recalculations.
                        Utilities.CloseMarket(ref closedMarkets, int_cell_key, ref RequestResults, null);
                        RegisterMarketEvent(int_cell_key, BetBot.betfair.UK.exchange.MarketStatusEnum.CLOSED, false);

                        row.DefaultCellStyle.BackColor = Color.White;

                        // Results are keyed by market, so settling the same market again
                        // overwrites its figure instead of adding it twice.
                        wallet_pl[int_cell_key] = prf2;
                        wallet_pl_reinvest[int_cell_key] = reinvest_prf2;

                        // total_pl is rebuilt from the whole of wallet_pl after every settled row,
                        // so after the loop it equals the sum of all stored market results.
                        total_pl = 0;
                        pl = 0;
                        int countNoLossesInARow = 0;
                        foreach (KeyValuePair<int, double> wp in wallet_pl)
                        {
                            total_pl += wp.Value;
                            if (wp.Value > 0)
                            {
                                countNoLossesInARow++;
                            }
                            else
                                countNoLossesInARow = 0;


                            // An entry counts as new when it is absent from the stored figures, or
                            // when the two values differ after rounding to two decimals. New
                            // entries go to the daily log and are copied into the stored
                            // dictionaries, so the stake replay below uses the latest figures.
                            if (!_wallet_pl.ContainsKey(wp.Key) || Math.Round(_wallet_pl[wp.Key], 2) != Math.Round(wp.Value, 2, MidpointRounding.AwayFromZero))
                            {
                                foundNew.Add(wp.Key);
                                Utilities.write("pl\t" + wp.Key + "\t" + wp.Value.ToString("0.00", culture_GB) + "\t" + total_pl.ToString("0.00") + "\n", "log" + date + ".txt");
                                if (_wallet_pl.ContainsKey(wp.Key))
                                    _wallet_pl[wp.Key] = wp.Value;
                                else
                                    _wallet_pl.Add(wp.Key, wp.Value);
                                // The reinvest figure is logged only when positive but is always
                                // copied into the stored reinvest dictionary.
                                if (wallet_pl_reinvest[wp.Key] > 0)
                                    Utilities.write("pl_reinvest\t" + wp.Key + "\t" + wallet_pl_reinvest[wp.Key].ToString("0.00", culture_GB) + "\n", "log" + date + ".txt");
                                if (_wallet_pl_reinvest.ContainsKey(wp.Key))
                                    _wallet_pl_reinvest[wp.Key] = wallet_pl_reinvest[wp.Key];
                                else
                                    _wallet_pl_reinvest.Add(wp.Key, wallet_pl_reinvest[wp.Key]);
                            }
                        }

                        // trailing_pl is the running sum of this call's results in grid order.
                        // When a win brings it to a new non-negative high, the loss limit drops by
                        // the rise. Example: with MAXIMUM_LOSS 50 and results +10, -5, +20, the
                        // limit goes to 40 after +10, stays there after -5, and goes to 25 after
                        // +20 with a peak of 25.
                        if (Settings1.Default.TRAILING == "1")
                        {
                            if (!trailing_pl.HasValue)
                                trailing_pl = 0;
                            trailing_pl += prf2;
                            if (prf2 > 0)
                            {
                                if (trailing_pl >= 0)
                                {
                                    if (old_trailing_stoploss <= (double)trailing_pl)
                                    {
                                        currentMaxLoss -= ((double)trailing_pl - old_trailing_stoploss);
                                        old_trailing_stoploss = (double)trailing_pl;
                                    }
                                }
                            }
                        }
                    }
                }
                
                // Publishes a copy of the trap P&L from the last UK or AU market processed.
                if (dbp)
                    dbp_lastselectionspl = Utilities.CloneDictionary(_dbp_lastselectionspl);
                // In relive mode, exposure[0] tracks the lowest total seen and exposure[1] the
                // highest, and the label is refreshed whenever either changes.
                if (relive)
                {
                    if (total_pl < exposure[0])
                    {
                        exposure[0] = total_pl;
                        EXPOSURE.Text = Utilities.ShowWithCurrency(exposure[0], currency) + "/" + Utilities.ShowWithCurrency(exposure[1], currency);
                    }
                    if (total_pl > exposure[1])
                    {
                        exposure[1] = total_pl;
                        EXPOSURE.Text = Utilities.ShowWithCurrency(exposure[0], currency) + "/" + Utilities.ShowWithCurrency(exposure[1], currency);
                    }
                }

                // Only WALLET is set through the thread-safe helper; the other labels are set
                // directly.
                Utilities.SetControlPropertyThreadSafe(WALLET, "Text", Utilities.ShowWithCurrency(total_pl, currency));
                LOSSPOT.Text = Utilities.ShowWithCurrency(pl, currency);
                bot_wallet = total_pl;

                if (!relive)
                {
                    losseswins.Text = "W/L: " + nowinners.ToString() + "/" + nolosers.ToString();


                    l_no_losers.Text = "(" + nolosers.ToString() + ")";
                    l_no_winners.Text = "(" + nowinners.ToString() + ")";
                    conslosers.Text = "(" + consnolosers.ToString() + ")";
                    conswinners.Text = "(" + consnowinners.ToString() + ")";
                }
                else
                {
                    // In relive mode the first label shows the closed and suspended market counts
                    // instead of wins and losses.
                    losseswins.Text = closedMarkets.Count.ToString() + "/" + suspendedMarkets.Count.ToString();
                    l_no_losers.Text = "(" + nolosers.ToString() + ")";
                    l_no_winners.Text = "(" + nowinners.ToString() + ")";
                }

                // The virtual wallet base is fixed once, when any P&L or exposure exists, as the
                // stored balance minus the current figures; afterwards the balance is base plus
                // current figures. Example: stored 100 with bot_wallet 5 gives base 95, and a
                // later bot_wallet of 8 writes 103 back.
                if (Utilities.GetProperty("VIRTUAL_WALLET") == "1")
                {
                    if (!virtual_wallet_init.HasValue)
                        if (bot_wallet != 0 || exposure[0] != 0 || exposure[1] != 0)
                            virtual_wallet_init = double.Parse(Utilities.readProperty("VIRTUAL_WALLET_UK"), culture_GB) - (bot_wallet + exposure[0] + exposure[1]);
                    
                    if (virtual_wallet_init.HasValue)
                    {
                        account = (double)virtual_wallet_init + bot_wallet + exposure[0] + exposure[1];
                        if(account != double.Parse(Utilities.GetProperty("VIRTUAL_WALLET_UK"), culture_GB))
                        {
                            var _properties = new Dictionary<string, string>();
                            _properties.Add("VIRTUAL_WALLET_UK", account.ToString("0.00", culture_GB));
                            Utilities.writeProperties(_properties, true);
                        }
                    }
                }

                // Limits of zero disable these checks; reaching a non-zero winner or loser limit
                // colours its label and presses Stop if it is enabled.
                if ((nowinners >= int.Parse(Settings1.Default.MAX_WINNERS) && int.Parse(Settings1.Default.MAX_WINNERS) != 0) || (nolosers >= int.Parse(Settings1.Default.MAX_LOSERS) && int.Parse(Settings1.Default.MAX_LOSERS) != 0))
                {
                    if (nowinners >= int.Parse(Settings1.Default.MAX_WINNERS))
                        L_MAX_WINNERS.ForeColor = Color.Red;
                    if (nolosers >= int.Parse(Settings1.Default.MAX_LOSERS))
                        L_MAX_LOSERS.ForeColor = Color.Red;

                    if (StopButton.Enabled)
                        StopButton_Click(null, null);
                }

                // Same stop rule for consecutive results, with the limits read from the
                // CONS_WINNERS and CONS_LOSERS properties.
                if(int.Parse(Utilities.GetProperty("CONS_WINNERS")) > 0 && consnowinners >= int.Parse(Utilities.GetProperty("CONS_WINNERS")) || int.Parse(Utilities.GetProperty("CONS_LOSERS")) > 0 && consnolosers >= int.Parse(Utilities.GetProperty("CONS_LOSERS")))
                {
                    if (consnowinners >= int.Parse(Utilities.GetProperty("CONS_WINNERS")))
                        L_Cons_Winners.ForeColor = Color.Red;
                    if (consnolosers >= int.Parse(Utilities.GetProperty("CONS_LOSERS")))
                        L_Cons_Losers.ForeColor = Color.Red;

                    if (StopButton.Enabled)
                        StopButton_Click(null, null);
                }


                string SPT = Settings1.Default.STAKE_PLAN_TYPE.ToString();
                // Both values come from the same setting; the Fibonacci path uses the second one
                // and the recovery path the first.
                int RECOVERY_CIRCLES = int.Parse(Settings1.Default.RECOVERY_CIRCLES);
                int RECOVERY_CIRCLES2 = int.Parse(Settings1.Default.RECOVERY_CIRCLES);

                string reports = "";
                // The plan's reports string is saved before init resets the plan, so a change
                // after the replay can be detected below.
                if (StakePlans.ContainsKey(SPT))
                {
                    reports = StakePlans[SPT].i_reports;
                    StakePlans[SPT].init();
                }

                // For this plan, sel_price is the reinvest figure minus the plain P&L, which
                // equals the stakes of winning bets added back. For example, 25 minus 15 gives 10,
                // and a losing market gives 0.
                if(SPT == "ACCUMULATORS_BACKING")
                {
                    foreach (KeyValuePair<int, double> kvp in _wallet_pl_reinvest)
                    {
                        StakePlans[SPT].sel_price = kvp.Value - _wallet_pl[kvp.Key];
                        StakePlans[SPT].addPL(kvp.Value);
                        CalculateNextStake_Global();
                    }
                }
                else
                {
                    // Every stored result is replayed in dictionary order, and the next stake is
                    // recalculated after each one, so staking state ends as if the day were played
                    // through again.
                    foreach (KeyValuePair<int, double> wp in _wallet_pl)
                    {
                        if (StakePlans.ContainsKey(SPT))
                        {
                            StakePlans[SPT].addPL(wp.Value);
                        }
                        else if (wp.Value < 0)
                        {
                            // Each Fibonacci loss advances the index. Once it passes a positive
                            // RECOVERY_CIRCLES, Stop is pressed if oncycles_stop is checked;
                            // otherwise the sequence restarts at zero.
                            if (SPT == "STAKE_FIBONACCI")
                            {
                                countLossesInRecovery++;
                                indexInFibonacci++;
                                if (indexInFibonacci > RECOVERY_CIRCLES2 && RECOVERY_CIRCLES2 > 0)
                                {
                                    if (oncycles_stop.Checked)
                                    {
                                        L_RECOVERY_CYCLES.ForeColor = Color.Red;
                                        if (StopButton.Enabled)
                                            StopButton_Click(null, null);
                                    }
                                    else
                                    {
                                        countLossesInFibonacci = 0;
                                        indexInFibonacci = 0;
                                    }
                                }
                            }
                            else if(loss_to_recover < 0 && SPT == "STAKE_RECOVERY")
                            {
                                // While a recovery is open, each loss deepens it; for example, -10
                                // in recovery with a new loss of -5 gives -15.
                                loss_to_recover = (loss_in_recovery + wp.Value);
                                loss_in_recovery = loss_to_recover;
                                countLossesInRecovery++;
                                countWinsInRecovery = 0;
                                // When the count of recovery losses reaches a positive
                                // RECOVERY_CIRCLES, the bot either stops or abandons the recovery
                                // by zeroing all four recovery values.
                                if (countLossesInRecovery >= RECOVERY_CIRCLES && RECOVERY_CIRCLES > 0)
                                {
                                    if (oncycles_stop.Checked)
                                    {
                                        L_RECOVERY_CYCLES.ForeColor = Color.Red;
                                        if (StopButton.Enabled)
                                            StopButton_Click(null, null);
                                    }
                                    else
                                    {
                                        loss_to_recover = 0;
                                        loss_in_recovery = 0;
                                        countLossesInRecovery = 0;
                                        countWinsInRecovery = 0;
                                    }
                                }
                                CalculateNextStake_Global();

                            }
                            else if (loss_to_recover == 0 && SPT == "STAKE_RECOVERY")
                            {
                                // With no recovery open, the first loss opens one and remembers
                                // its market key for the in_recovery log line.
                                loss_to_recover = wp.Value;
                                loss_to_recover_id = wp.Key;
                                loss_in_recovery = wp.Value;
                                countLossesInRecovery = 0;
                                countWinsInRecovery = 0;

                            }
                        }
                        else if (wp.Value > 0 && SPT == "STAKE_FIBONACCI")
                        {
                            // A win steps the Fibonacci index back by two, for example from 5 to
                            // 3, or to zero when the index is 1 or lower. It also goes to zero
                            // when the setting's declared DefaultValue is "1".
                            if (indexInFibonacci <= 1)
                                indexInFibonacci = 0;
                            else
                            {
                                if (Settings1.Default.Properties["FIBONACCI_REVERT_AFTER_WIN"].DefaultValue.ToString() == "1")
                                    indexInFibonacci = 0;
                                else
                                    indexInFibonacci -= 2;
                            }

                        }
                        else if (wp.Value > 0 && loss_to_recover < 0)
                        {
                            // A win during recovery reduces the shortfall by its profit minus
                            // INITIAL_STAKE; for example, -15 with a win of 12 and a stake of 2
                            // becomes -5. The log line is written only when this result is new.
                            if (foundNew.Contains(wp.Key))
                                Utilities.write("in_recovery\t" + loss_to_recover_id.ToString() + "\n", "log" + date + ".txt");
                            loss_in_recovery += wp.Value - double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB);
                            countWinsInRecovery++;
                        }

                        CalculateNextStake_Global();
                    }
                }

                // A plan implementing IRecoveryPlan reports its own change; otherwise the six
                // counters are compared with the previous call's snapshot. A changed reports
                // string forces true in either case.
                if (StakePlans.ContainsKey(SPT) && StakePlans[SPT] is IRecoveryPlan)
                {                
                    lastPLCalculation = ((IRecoveryPlan)StakePlans[SPT]).RecoveryChangeCheck();
                }
                else if (
                        loss_to_recover_old == loss_to_recover
                        && loss_in_recovery_old == loss_in_recovery
                        && countLossesInRecovery_old == countLossesInRecovery
                        && countWinsInRecovery_old == countWinsInRecovery
                        && countLossesInFibonacci_old == countLossesInFibonacci
                        && indexInFibonacci_old == indexInFibonacci
                    )
                    lastPLCalculation = false;
                else
                    lastPLCalculation = true;
                if (
                    StakePlans.ContainsKey(SPT)
                    && reports != StakePlans[SPT].i_reports
                   )
                    lastPLCalculation = true;

                // The snapshot is saved for comparison on the next call.
                loss_to_recover_old = loss_to_recover;
                loss_in_recovery_old = loss_in_recovery;
                countLossesInRecovery_old = countLossesInRecovery;
                countWinsInRecovery_old = countWinsInRecovery;
                countLossesInFibonacci_old = countLossesInFibonacci;
                indexInFibonacci_old = indexInFibonacci;

                settledUK = 0;
                settledAU = 0;

                // This call sees lastPLCalculation as computed above; it is cleared afterwards, so
                // later stake calculations outside this method see false.
                CalculateNextStake_Global();
                lastPLCalculation = false;
                readallprops = true;

                // Outside simulation a placed market counts as settled once it is closed; in
                // simulation it counts once it appears in winners or quickWinners. settledAU stays
                // zero here.
                if (placedBets != null)
                {
                    if (closedMarkets.Contains(FirstUnsettledBet))
                        FirstUnsettledBet = 0;
                    if (Utilities.GetProperty("SIMULATION_MODE") != "1")
                        foreach (int placedBet in placedBets)
                        {
                            if (closedMarkets.Contains(placedBet))
                                settledUK++;
                        }
                    else
                        foreach (int placedBet in placedBets)
                        {
                            if (winners.ContainsKey(placedBet) || quickWinners.ContainsKey(placedBet))
                                settledUK++;
                        }

                    // A mismatch between unsettled and the count just derived is logged before
                    // SetUnsettledBets runs.
                    if (unsettled != (placedBets.Count - settledUK - settledAU))
                        Utilities.write("\n@2" + unsettled.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
                    SetUnsettledBets();
                    l_unsettled.Text = "(" + unsettled.ToString() + ")";

                    CalculateNextStake_Global();
                }

                // The trailing labels show the lowered limit and the peak reached. They are left
                // unchanged when no market was counted this call or when the TRAILING text is
                // "...".
                if (Settings1.Default.TRAILING == "1" && trailing_pl.HasValue && TRAILING.Text != "...")
                {
                    TRAILING.Text = (-currentMaxLoss).ToString("0.00", culture_GB);
                    L_STOP_ON_LOSS.Text = Utilities.ShowWithCurrency(-currentMaxLoss, currency) + " (" + Utilities.ShowWithCurrency(old_trailing_stoploss, currency) + ")";
                }
                else if (Settings1.Default.TRAILING != "1")
                    L_STOP_ON_LOSS.Text = Utilities.ShowWithCurrency(-double.Parse(Settings1.Default.MAXIMUM_LOSS, culture_GB), currency);

                trailing_pl = null;
                old_trailing_stoploss = 0;
                // The lowered limit is kept in trailing_stoploss for use outside this method.
                trailing_stoploss = currentMaxLoss;
            }
            catch (Exception ex)
            {
                // Any exception is passed to Utilities.Exc. State already changed before the throw
                // is kept, and readallprops stays false if the throw came before it was reset.
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Starts from FirstUnsettledBet and scans the placed markets that have a race time. It
        /// keeps a market whose race is earlier than the current candidate's; for example, a
        /// candidate at T+30 minutes is replaced by one at T. A candidate without a race time is
        /// replaced only when it is 0, and the result is 0 when nothing qualifies.
        /// </summary>
        public static int FindFirstUnsettledMarket()
        {
            int bet_in_consideration = FirstUnsettledBet;
            foreach (KeyValuePair<int, DateTime> kvp in GetBetHistoryTask.PlacedTime)
            {
                if (races_time.ContainsKey(kvp.Key.ToString()))
                {
                    if (
                        bet_in_consideration == 0
                        || (
                            races_time.ContainsKey(bet_in_consideration.ToString())
                            && races_time.ContainsKey(kvp.Key.ToString())
                            && races_time[bet_in_consideration.ToString()].Subtract(
                                races_time[kvp.Key.ToString()]).TotalSeconds > 0
                            )
                        )
                        bet_in_consideration = kvp.Key;
                }
            }

            return bet_in_consideration;
        }
    }
}
