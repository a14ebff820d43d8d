/*
 * Event handlers that take exchange data fetched by background tasks and fold it into the form's
 * shared dictionaries, its grid and dated text files. IterateEvent walks the Betdaq event tree and
 * appends one line per kept market to the day's races or matches file. The runner callback then
 * appends runner lines, names grid cells and, when betfair is null, pairs runners with the other
 * exchange's market through marketsMap. Bet updates rebuild per-market summaries in matchedBets
 * and the MUBetInSim snapshot, while result and bet-history callbacks store winners and feed
 * CalculatePL. Three callbacks re-invoke themselves through Invoke, so their grid and dictionary
 * work runs on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CSharpAPI5.Utils;
using BetBot;
using System.IO;
using System.Threading;
using System.Web;
using System.Net.Mail;
using System.Xml.Serialization;
using BetBot.Utils.Pipe;
using BetBot.betfair.UK.exchange;
using System.Text.RegularExpressions;

using BetBot.Utils;
using GBE_Data.GBE_API;
using System.Reflection;

using System.Management;

using System.Xml.Serialization;
using System.Text;


namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Walks one node of the Betdaq event tree and appends a line for each kept market to the
        /// day's races or matches file. Child events without markets are walked recursively with
        /// depth one higher. sport and region come from the caller and may be changed here before
        /// they are passed down.
        /// </summary>
        void IterateEvent(GBE_Data.DataObjects.Event anevent, string sport, string region, int depth)
        {
            try
            {
                // The region filter applies only to top-level nodes (depth 1) outside sport T, and
                // deeper calls inherit region from their parent. A name mapped to UK, IRE, US or
                // RSA is kept only when the REGION setting contains that code; for example "US
                // Racing" with REGION "UK,IRE" returns without writing anything.
                if (depth == 1 && sport != "T")
                {
                    if (anevent.Name == "UK Racing" || anevent.Name == "Ante Post" || anevent.Name.Contains("UK Greyhound"))
                    {
                        if (!BetBot.Settings1.Default.REGION.Contains("UK")) return;
                        else region = "UK";
                    }
                    else if (anevent.Name.Contains("Irish") || anevent.Name.Contains("Irish Greyhound"))
                    {
                        if (!BetBot.Settings1.Default.REGION.Contains("IRE")) return;
                        else region = "IRE";
                    }
                    else if (anevent.Name == "US Racing")
                    {
                        if (!BetBot.Settings1.Default.REGION.Contains("US")) return;
                        else region = "US";
                    }
                    else if (anevent.Name == "South African Racing" && r_rsa.Checked)
                    {
                        if (!BetBot.Settings1.Default.REGION.Contains("RSA")) return;
                        else region = "RSA";
                    }
                    else if (!anevent.Name.ToLower().Contains("fra") 
                        && !anevent.Name.ToLower().Contains("dubai"))
                    {
                        region = "";
                        return;
                    }
                }
                
                // sport is taken from the node's own id. The horse-racing and greyhound ids from
                // settings give H and G, the fixed id 100005 gives T, and any other id keeps the
                // caller's sport.
                if (anevent.EventId == Int64.Parse(BetBot.Settings1.Default.BETDAQ_EVENT_TYPE_ID_HORSERACING))
                    sport = "H";
                else if (anevent.EventId == Int32.Parse(BetBot.Settings1.Default.BETDAQ_EVENT_TYPE_ID_GREYHOUNDS))
                    sport = "G";
                else if (anevent.EventId == 100005)
                    sport = "T";

                // Four-digit year followed by two-digit month and two-digit day of selected_date,
                // so every file for the chosen day shares one suffix.
                string file = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                string location = "UK";

                StreamWriter sw;
                
                // Sport T appends to matches_bq and other sports append to races_bq. Both files
                // are opened relative to the current directory and never truncated, so each load
                // adds to what earlier loads wrote.
                if (sport == "T")
                    sw = new StreamWriter("matches_bq" + file + ".txt", true); // append file
                else
                    sw = new StreamWriter("races_bq" + file + ".txt", true); // append file

                for (int i = 0; i < anevent.Events.Length; i++)
                {
                    GBE_Data.DataObjects.Event aevent = anevent.Events[i];
                    // Each child event is logged with its 1-based position, name and id to the
                    // current week's debug file before its markets are read.
                    Utilities.write("\nEvent :" + (i + 1) + " " + aevent.Name + " " + aevent.EventId, "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
                    if (aevent.Markets != null)
                    {
                        foreach (GBE_Data.DataObjects.Market market in aevent.Markets)
                        {
                            // Without load_next_day, only markets whose start date equals today's
                            // BST date pass. With it, tomorrow's markets also pass, because today
                            // minus a next-day start date is -1 day. Any other difference skips
                            // the market.
                            if (!load_next_day.Checked)
                            { if (Utilities.ToBST(System.DateTime.Now).Date.Subtract((market.StartTime).Date) == TimeSpan.FromDays(0)) { } else continue; }
                            if (load_next_day.Checked)
                            { if (Utilities.ToBST(System.DateTime.Now).Date.Subtract((market.StartTime).Date) == TimeSpan.FromDays(0)) { } else if (Utilities.ToBST(System.DateTime.Now).Date.Subtract((market.StartTime).Date) == TimeSpan.FromDays(-1)) { } else continue; }


                            // Sport T keeps only "Match Betting" markets. Racing keeps Win Market
                            // and Place Market, and each is dropped when its WINNER_MARKET or
                            // PLACE_MARKET setting is "0".
                            if (sport == "T")
                            {
                                if (market.Name != "Match Betting")
                                    continue;
                            }
                            else // Horse or Dog Racing
                            {
                                if (market.Name != "Win Market" && market.Name != "Place Market" ||
                                    market.Name == "Win Market" && BetBot.Settings1.Default.WINNER_MARKET == "0" ||
                                    market.Name == "Place Market" && BetBot.Settings1.Default.PLACE_MARKET == "0"
                                    ) continue;
                            }
                            // Writes seven quoted, semicolon-separated fields: market id, event
                            // name with suffixes, start time converted to BST in GB format, a
                            // blank, sport, location "UK" and the number of winning selections.
                            // For example, a US place market of event "Race 1" is written as "Race
                            // 1 (US) (Place)".
                            sw.Write(string.Format("\"{0}\";\"{1}\";\"{2}\";\"{3}\";\"{4}\";\"{5}\";\"{6}\"\n", market.MarketId, aevent.Name + (region == "US" ? " (US)" : region == "RSA" ? " (RSA)" : "") + (market.Name == "Place Market" ? " (Place)" : ""), Utilities.ToBST(market.StartTime.ToUniversalTime()).ToString((IFormatProvider)culture_GB), " ", sport, location, market.NoOfWinningSelections));
                            // When betfair is null, each written market id gets a marketsMap key
                            // with a null value. The ContainsKey check stops a second load of the
                            // same market from adding it twice.
                            if (betfair == null && !marketsMap.ContainsKey((int)market.MarketId))
                                marketsMap.Add((int)market.MarketId, null);
                        }
                    }
                    else
                        if (aevent.Events != null && aevent.Events.Length > 0)
                        {
                            // The writer is closed before recursing because the nested call opens
                            // the same file for appending; it is reopened once the nested call
                            // returns so later sibling events can still be written.
                            Thread.Sleep(200);
                            if (sw != null)
                                sw.Close();
                            // Passing depth + 1 makes the child skip the region filter and reuse
                            // this node's sport and region.
                            IterateEvent(aevent, sport, region, (depth + 1));
                            sw = new StreamWriter((sport == "T" ? "matches_bq" : "races_bq") + file + ".txt", true); // append file

                        }
                }
                sw.Close();
            }
            catch (Exception ex)
            {
                // An exception stops the walk of this node and its remaining siblings and goes to
                // Utilities.Exc. It is not rethrown, so a parent call carries on with its own next
                // sibling.
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Handles one fetched Betdaq market. It stores its runner names, appends them to the
        /// runners file, colours matching grid rows and fills pending favourite cells. When betfair
        /// is null it also pairs runners of mapped markets and writes the pairs to the mapping
        /// file.
        /// </summary>
        void GetMarketTask_OnGetGetMarket_BQ(GBE_Data.DataObjects.Market market, int market_Id)
        {
            try
            {
                // The callback may arrive on a worker thread. Invoke re-runs it on the UI thread
                // and waits for it, so the grid and shared dictionaries below are touched only
                // there.
                if (this.InvokeRequired)
                {
                    this.Invoke(new GetMarketTask_BQ.OnGetMarketDelegate_BQ(GetMarketTask_OnGetGetMarket_BQ), new object[] { market, market_Id });
                }
                else
                {
                    try
                    {
                        // A null market only adds market_Id to suspendedMarkets, once, and nothing
                        // is written.
                        if (market == null)
                        {
                            if (!suspendedMarkets.Contains(market_Id))
                                suspendedMarkets.Add(market_Id);
                            return;
                        }
                        int marketId = (int)market.MarketId;

                        // The files below are opened by relative name, so the working directory is
                        // reset to cur_directory first.
                        Directory.SetCurrentDirectory(cur_directory);
                        string file = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                        StreamWriter sw_files = new StreamWriter("runners_bq" + file + ".txt", true); // append file
                        // The market's runner dictionary is replaced rather than merged, so a
                        // re-fetch drops runners that are no longer present. runnersNames is only
                        // added to or overwritten.
                        if (!AllRunners_BQ.ContainsKey(marketId))
                            AllRunners_BQ.Add(marketId, new Dictionary<int, string>());
                        else
                            AllRunners_BQ[marketId] = new Dictionary<int, string>();
                        for (int i = 0; i < market.Selections.Length; i++)
                        {
                            runnersNames[(int)market.Selections[i].Id] = market.Selections[i].Name;
                            AllRunners_BQ[marketId][(int)market.Selections[i].Id] = market.Selections[i].Name;
                            // Appends four quoted, semicolon-separated fields: market id,
                            // selection id, trimmed name and an empty fourth field.
                            sw_files.Write(string.Format((IFormatProvider)culture_GB, "\"{0}\";\"{1}\";\"{2}\";\"{3}\"\n", marketId.ToString(), market.Selections[i].Id, market.Selections[i].Name.Trim(), ""));
                            
                        }
                        sw_files.Close();
                        runnersNamesMarkets.Add(marketId);
                        // Every grid row whose marketId cell equals this market gets the
                        // runner-names colour. Int32.Parse throws on a row without a numeric
                        // marketId, and the exception is caught below.
                        foreach (DataGridViewRow row in mainGrid.Rows)
                        {
                            int cellValue = Int32.Parse(row.Cells["marketId"].Value.ToString());
                            if (cellValue == marketId)
                            {
                                row.DefaultCellStyle.BackColor = ColorRunnerNames;
                            }
                        }


                        List<int> hash_keys_to_delete = new List<int>();
                        // namesToShow maps a grid row index to a selection id whose name is still
                        // awaited. Once the name is known, it is appended to that row's favourite
                        // cell, followed by "|" when the row's lay cell contains "|".
                        foreach (KeyValuePair<int, int> kvp in namesToShow)
                        {
                            if (runnersNames.ContainsKey(kvp.Value))
                            {
                                hash_keys_to_delete.Add(kvp.Key);
                                DataGridViewCell contentcell = mainGrid.Rows[kvp.Key].Cells["favourite"];
                                contentcell.Value = contentcell.Value?.ToString() + runnersNames[kvp.Value].Trim();
                                if (mainGrid.Rows[kvp.Key].Cells["lay"].Value.ToString().Contains("|"))
                                {
                                    DataGridViewCell contentcell2 = mainGrid.Rows[kvp.Key].Cells["favourite"];
                                    contentcell2.Value = contentcell2.Value?.ToString() + "|";
                                }
                            }
                        }
                        // Resolved entries are removed only after the loop, because removing from
                        // a Dictionary while enumerating it throws.
                        foreach (int ht in hash_keys_to_delete)
                            namesToShow.Remove(ht);

                        // With betfair false, AllRunners becomes the same dictionary object as
                        // AllRunners_BQ, so a later change through either name is seen through
                        // both.
                        if (betfair == false)
                            AllRunners = AllRunners_BQ;

                        // With betfair null, each AllRunners market that has a marketsMap entry is
                        // compared runner by runner with its mapped Betdaq market. Every pair
                        // found is added to selectionsMap and written as a "selection" line to the
                        // day's mapping file.
                        if (betfair == null)
                        {
                            file = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                            sw_files = new StreamWriter("mapping" + file + ".txt", true); // append file
                            foreach (KeyValuePair<int, Dictionary<int, string>> runnersName_betex in AllRunners)
                            {
                                // Markets already in MarketsCheckedForMapping are skipped, which
                                // only affects calls after the one that added them.
                                if (MarketsCheckedForMapping.Contains(runnersName_betex.Key))
                                    continue;
                                if (marketsMap.ContainsKey(runnersName_betex.Key))
                                {
                                    if (AllRunners_BQ.ContainsKey((int)marketsMap[runnersName_betex.Key]))
                                    {
                                        foreach (KeyValuePair<int, string> runnersName_bq in AllRunners_BQ[(int)marketsMap[runnersName_betex.Key]])
                                        {
                                            // The Betdaq runner name is split on spaces into words
                                            // for the opponent comparison.
                                            List<string> opponentsOfBq = new List<string>(runnersName_bq.Value.ToString().Split((char)' '));
                                            foreach (KeyValuePair<int, string> runner_betex in runnersName_betex.Value)
                                            {
                                                // When the MARKET setting's default value is "T",
                                                // runners are paired by
                                                // Utilities.MatchMarketFromOpponents on the
                                                // space-separated words of both names. A selection
                                                // id already in selectionsMap is never paired a
                                                // second time.
                                                if (BetBot.Settings1.Default.Properties["MARKET"].DefaultValue.ToString() == "T")
                                                {
                                                    List<string> opponentsOfBetex = new List<string>(runner_betex.Value.ToString().Split((char)' '));
                                                    
                                                    if (Utilities.MatchMarketFromOpponents(new List<string>[] { opponentsOfBetex }, new List<string>[] { opponentsOfBq }) 
                                                       && !selectionsMap.ContainsKey(runner_betex.Key)
                                                       )
                                                    {
                                                        selectionsMap.Add(runner_betex.Key, runnersName_bq.Key);
                                                        sw_files.Write(string.Format("\"selection\";\"{0}\";\"{1}\"\n", runner_betex.Key, runnersName_bq.Key));
                                                        if (MarketsCheckedForMapping.Contains(runnersName_betex.Key))
                                                            break;
                                                        MarketsCheckedForMapping.Add(runnersName_betex.Key);
                                                        // break leaves only the loop over the other
                                                        // exchange's runners. The remaining Betdaq runners
                                                        // of the same market are still tried in this call.
                                                        break;
                                                    }
                                                }
                                                // Match where Trap = Number, or by name
                                                else if ((runnersName_bq.Value.Contains("Trap") && runner_betex.Value.IndexOf(".") >= 0 && runner_betex.Value.Substring(0, runner_betex.Value.IndexOf(".")) == (runnersName_bq.Value.Replace("Trap", "").Trim()))
                                                    || (runnersName_bq.Value.ToLower().Replace("\'", "").Contains(runner_betex.Value.ToLower().Replace("\'", "").Trim())))
                                                {
                                                    // Examples of the rule above: Betdaq "Trap 3" pairs
                                                    // with "3. Swift Lad", because the text before the
                                                    // first "." equals "3". Betdaq "King's Star" pairs
                                                    // with "Kings Star" after lowercasing and removing
                                                    // apostrophes. The name test is containment, so a
                                                    // shorter name such as "Star" also pairs with "Blue
                                                    // Star".
                                                    if (!selectionsMap.ContainsKey(runner_betex.Key))
                                                    {
                                                        selectionsMap.Add(runner_betex.Key, runnersName_bq.Key);
                                                        sw_files.Write(string.Format("\"selection\";\"{0}\";\"{1}\"\n", runner_betex.Key, runnersName_bq.Key));
                                                        if (MarketsCheckedForMapping.Contains(runnersName_betex.Key))
                                                            break;
                                                        MarketsCheckedForMapping.Add(runnersName_betex.Key);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Closes the mapping writer. When betfair is not null, this closes the
                        // already closed runners writer again, which StreamWriter allows.
                        sw_files.Close();
                    }
                    catch (Exception ex)
                    {
                        Utilities.Exc(ex);
                    }


                }

            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Adds every priced selection of the market at or below QUICK_RESULTS_CUTOFF_BQ to
        /// quickWinners, each id once. For example, a cutoff of 1.05 with prices {11: 1.01, 12:
        /// 4.0} adds only 11. A market missing from AllPrices leaves quickWinners unchanged. The
        /// cutoff is parsed with GB culture, so a decimal point is expected.
        /// </summary>
        void DecideAboutQuickWinner(int marketId)
        {
            double cut_off = double.Parse(BetBot.Settings1.Default.QUICK_RESULTS_CUTOFF_BQ.ToString(), (IFormatProvider)culture_GB);
            if (AllPrices.ContainsKey(marketId))
            {
                if (!quickWinners.ContainsKey(marketId))
                    quickWinners.Add(marketId, new List<int>());
                foreach (KeyValuePair<int, double> kvp in AllPrices[marketId])
                {
                    if (kvp.Value <= cut_off && !quickWinners[marketId].Contains(kvp.Key))
                        quickWinners[marketId].Add(kvp.Key);
                }
            }
        }

        /// <summary>
        /// Folds a batch of Betdaq bet updates into MUBetInSim, matchedBets and selectionBets and
        /// logs what changed. m_maxSequenceNo is stored before anything else, even when the batch
        /// is empty.
        /// </summary>
        void GetMUBetsTask_OnGetMUBets_BQ(GBE_Data.DataObjects.Bet[] obets, Int64 m_maxSequenceNo)
        {
            _maxSequenceNo = m_maxSequenceNo;
            try
            {
                // A null or empty batch returns here and leaves every other field as it was.
                if (obets == null || obets.Count() == 0)
                    return;
                // With BOTH the bets of a paired Betdaq market are its Betfair race's, as they were placed.
                foreach (GBE_Data.DataObjects.Bet pairedBet in obets.Where(b => betfair == null && marketsMap_rev.ContainsKey((int)b.MarketId)))
                    pairedBet.MarketId = marketsMap_rev[(int)pairedBet.MarketId].Value;
                // mubets starts as a copy of the previous snapshot. Entries for markets in this
                // batch are dropped and rebuilt, and entries for other markets are carried over
                // unchanged.
                List<MUBet> mubets = null;
                if (MUBetInSim != null)
                    mubets = new List<MUBet>(MUBetInSim);
                else
                    mubets = new List<MUBet>();

                // A copy of matchedBets from before this batch, compared further down to find
                // markets whose summary changed.
                Dictionary<int, string> MatchedBetsBeforeUpd = new Dictionary<int, string>(matchedBets);
                List<long> filled = new List<long>();
                List<int> af = new List<int>();
                foreach (long marketId in (from p in new List<GBE_Data.DataObjects.Bet>(obets) select p.MarketId).Distinct())
                {
                    af.Clear();
                    for (int i = 0; i < mubets.Count; i++)
                    {
                        if (mubets[i].marketId == marketId)
                            af.Add(i);
                    }
                    if (af.Count > 0)
                    {
                        // af holds indexes in ascending order, and each RemoveAt shifts later
                        // items down by one, so each index is reduced by the number already
                        // removed. For example, af {1, 3} removes index 1 and then index 2.
                        int haveRem = 0;
                        foreach (int rr in af)
                        {
                            mubets.RemoveAt(rr - haveRem);
                            haveRem++;
                        }
                    }
                    GBE_Data.DataObjects.Bet[] abets =
                        (from p in new List<GBE_Data.DataObjects.Bet>(obets) where p.MarketId == marketId select p).ToArray();

                    string file = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");

                    string t = "";
                    string participants = "";

                    List<int> inter = new List<int>();
                    int n1 = abets.Length;
                    int j1 = 0;
                    for (int n = 0; n < n1; n++)
                    {
                        // Only bets whose order id is in placedBetsIds are counted; the rest of
                        // the batch is ignored.
                        if (placedBetsIds.Contains(abets[n].OrderId))
                        {
                            if (runnersNames.ContainsKey((int)abets[n].SelectionId) &&
                                                        !inter.Contains((int)abets[n].SelectionId))
                                participants = participants + (!participants.Equals("") ? " | " : "")
                                        + runnersNames[(int)abets[n].SelectionId];

                            if (!inter.Contains((int)abets[n].SelectionId))
                                inter.Add((int)abets[n].SelectionId);

                            MUBet theBet = new MUBet();

                            theBet.marketId = (int)abets[n].MarketId;
                            theBet.selectionId = (int)abets[n].SelectionId;

                            theBet.betId = abets[n].OrderId;
                            // Polarity 2 is treated as a lay and any other value as a back.
                            if (abets[n].Polarity == 2)
                                theBet.betType = BetTypeEnum.L;
                            else
                                theBet.betType = BetTypeEnum.B;
                            // A bet with unmatched stake is recorded as U at the requested price
                            // and is not added to mubets. Only bets with no unmatched stake enter
                            // mubets, as M at the matched price and stake.
                            if (abets[n].UnmatchedStake > 0)
                            {
                                theBet.size = (double)(Double)abets[n].UnmatchedStake;
                                theBet.betStatus = BetStatusEnum.U;
                                theBet.price = (double)(Double)abets[n].RequestedPrice;
                            }
                            else
                            {
                                theBet.size = (double)(Double)abets[n].MatchedStake;
                                theBet.betStatus = BetStatusEnum.M;
                                theBet.price = (double)(Double)abets[n].MatchedPrice;
                                mubets.Add(theBet);
                            }

                            t = t +
                                (
                                    (theBet.selectionId != j1) ? "," + (runnersNames.ContainsKey(theBet.selectionId) ? runnersNames[theBet.selectionId] : "?") : ""
                                )
                                + (abets[n].UnmatchedStake > 0 ? ("|U" +
                                        (abets[n].Polarity == 2 ? "L" : "B") +
                                        abets[n].UnmatchedStake.ToString("0.00", (IFormatProvider)culture_GB)) + "@" + abets[n].RequestedPrice
                                                .ToString("0.00", (IFormatProvider)culture_GB) : "")
                                + (abets[n].MatchedStake > 0 ? ("|M" +
                                        (abets[n].Polarity == 2 ? "L" : "B") +
                                        abets[n].MatchedStake.ToString("0.00", (IFormatProvider)culture_GB)) + "@" + abets[n].MatchedPrice
                                                .ToString("0.00", (IFormatProvider)culture_GB) : "");

                            j1 = theBet.selectionId;
                        }
                    }
                    if (t.StartsWith(","))
                        t = t.Substring(1);

                    // The summary replaces any earlier one for the market. An empty string is
                    // stored when none of the market's bets is in placedBetsIds.
                    if (abets.Length > 0 && !matchedBets.ContainsKey((int)abets[0].MarketId))
                        matchedBets.Add((int)abets[0].MarketId, t);
                    else if (abets.Length > 0 && matchedBets.ContainsKey((int)abets[0].MarketId))
                    {
                        matchedBets.Remove((int)abets[0].MarketId);
                        matchedBets.Add((int)abets[0].MarketId, t);
                    }

                    // A second pass records each placed selection in placedBetsSelectionsTree and
                    // rebuilds participants as names joined by " | ", each selection once.
                    inter = new List<int>();

                    String od = "";
                    if (abets.Length > 0)
                    {
                        participants = "";
                        foreach (GBE_Data.DataObjects.Bet betdaqBet in abets)
                        {
                            if (placedBetsIds.Contains(betdaqBet.OrderId))
                            {
                                if (!placedBetsSelectionsTree.ContainsKey((int)betdaqBet.MarketId))
                                    placedBetsSelectionsTree.Add((int)betdaqBet.MarketId, new List<int>());
                                if (!placedBetsSelectionsTree[(int)betdaqBet.MarketId].Contains((int)betdaqBet.SelectionId))
                                    placedBetsSelectionsTree[(int)betdaqBet.MarketId].Add((int)betdaqBet.SelectionId);
                                if (runnersNames.ContainsKey((int)betdaqBet.SelectionId) &&
                                                            !inter.Contains((int)betdaqBet.SelectionId) &&
                                                            runnersNames.ContainsKey((int)betdaqBet.SelectionId))
                                    participants = participants + (!participants.Equals("") ? " | " : "")
                                            + runnersNames[(int)betdaqBet.SelectionId];

                                if (!inter.Contains((int)betdaqBet.SelectionId))
                                    inter.Add((int)betdaqBet.SelectionId);
                            }
                        }

                        if (!matchedBets.ContainsKey((int)abets[0].MarketId))
                            od = "MatchedBets" + "\t" + abets[0].MarketId.ToString() + "\t" + matchedBets[(int)abets[0].MarketId] + "\n";

                        // A Sel line goes to the day's log only for a new market or when the
                        // trimmed participants differ from what selectionBets last held.
                        // selectionBets is then updated to the new participants.
                        if (!selectionBets.ContainsKey((int)abets[0].MarketId) || (selectionBets.ContainsKey((int)abets[0].MarketId) && !selectionBets[(int)abets[0].MarketId].Trim().Equals(participants.Trim())))
                            Utilities.write("Sel" + "\t" + abets[0].MarketId.ToString() + "\t" + participants + "\t" + Utilities.ImplodeList(" ", placedBetsSelectionsTree[(int)abets[0].MarketId]) + "\n"
                                    + (!string.IsNullOrEmpty(od) ? od : ""), "log" + file + ".txt");
                        if (!selectionBets.ContainsKey((int)abets[0].MarketId))
                            selectionBets.Add((int)abets[0].MarketId, participants);
                        else
                            selectionBets[(int)abets[0].MarketId] = participants;
                    }
                }

                string s = "";
                // The copy is enumerated because matchedBets values are rewritten inside the loop,
                // which would break enumeration of matchedBets itself.
                Dictionary<int, string> MatchedBetsCopy = Utilities.CloneDictionary(matchedBets);
                foreach (KeyValuePair<int, string> kvp in MatchedBetsCopy)
                {
                    // Only markets that are new, or whose summary differs from the copy taken
                    // before this batch, are handled.
                    if (!MatchedBetsBeforeUpd.ContainsKey(kvp.Key) || (MatchedBetsBeforeUpd.ContainsKey(kvp.Key) && matchedBets.ContainsKey(kvp.Key) && MatchedBetsBeforeUpd[kvp.Key] != matchedBets[kvp.Key]))
                    {
                        if (MatchedBetsBeforeUpd.ContainsKey(kvp.Key) && matchedBets.ContainsKey(kvp.Key))
                        {
                            string[] b = MatchedBetsBeforeUpd[kvp.Key].Split(new char[] { ',' });
                            foreach (string f in b)
                            {
                                string fv = f.Split(new char[] { '|' })[0];
                                if (!matchedBets[kvp.Key].Contains(fv))
                                    matchedBets[kvp.Key] += "," + f;
                            }
                        }

                        s += "MatchedBets" + "\t" + kvp.Key + "\t" + matchedBets[kvp.Key] + "\n";
                        // Each new or changed market is also passed to Utilities.DoRequestResult
                        // with the result type read from its grid row in rowsmap.
                        Utilities.DoRequestResult(kvp.Key, ref RequestResults,
                            Utilities.GetResultType(rowsmap[kvp.Key].Cells), false);
                    }
                }

                foreach (long hh in (from p in new List<GBE_Data.DataObjects.Bet>(obets) select p.MarketId).Distinct())
                {
                    // A placed market qualifies when its summary contains "SP?" and the BSP
                    // property is "1". Each of its placed selections with no entry in mubets,
                    // matched on selection id alone, then gets the NO_BET_BSB_OUT_OF_ODDS_RANGE
                    // highlight.
                    if (matchedBets.ContainsKey((int)hh) && matchedBets[(int)hh].Contains("SP?")
                        && placedBets.Contains((int)hh)
                        && placedBetsSelectionsTree.ContainsKey((int)hh)
                        && Utilities.GetProperty("BSP") == "1")
                    {
                        foreach (int s1 in placedBetsSelectionsTree[(int)hh])
                        {
                            bool found = false;
                            foreach (MUBet m1 in mubets)
                            {
                                if (m1.selectionId == s1)
                                {
                                    found = true;
                                }
                            }
                            if (!found)
                            {
                                highlight_bet =
                                    Utilities.AddHighlightReason((int)hh, s1, NO_BET_BSB_OUT_OF_ODDS_RANGE, highlight_bet);
                            }
                        }
                    }

                    // s is non-empty only when some market changed. It is then written to the
                    // day's log, and market reasons are computed and written for highlighted
                    // markets.
                    if (s != "")
                    {
                        string file =
                            selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") +
                            selected_date.Day.ToString("00");
                        Utilities.write(s, "log" + file + ".txt");
                        if (highlight_bet.ContainsKey((int)hh))
                        {
                            CalculateMarketReasons((int)hh);
                            if (market_reason_explain.ContainsKey((int)hh)) Utilities.write("MarketReasons" + "\t" + hh.ToString() + "\t" + market_reason_explain[(int)hh] + "\n", null);
                        }
                    }
                }
                // The rebuilt list becomes the snapshot that the next batch starts from.
                MUBetInSim = mubets.ToArray();
            }
            catch (Exception ex1)
            {
                // On an exception MUBetInSim keeps its old value, while matchedBets and the other
                // dictionaries keep whatever was changed before the failure.
                Utilities.Exc(ex1);
            }
        }

        public void GetResultsTask_OnGetResults_NonBF(string marketId, Utils.Result result)
        {
            // Stores the result in NonBF_UKResults through the shared handler below.
            GetResultsTask_OnGetResults_NonBF(marketId, result, NonBF_UKResults);
        }

        /// <summary>
        /// A result of source 3 (AU races), kept in NonBF_AUSResults as sources 1 and 2 are kept in
        /// NonBF_UKResults.
        /// </summary>
        public void GetResultsTask_OnGetResults_NonBF_AUS(string marketId, Utils.Result result)
        {
            GetResultsTask_OnGetResults_NonBF(marketId, result, NonBF_AUSResults);
        }

        /// <summary>
        /// Checks that enough placings arrived and trims the winners to the market's winner count.
        /// It then stores the result in the chosen dictionary, forwards it to pipe clients when
        /// this instance is the server, and applies it to the grid.
        /// </summary>
        private void GetResultsTask_OnGetResults_NonBF(string marketId, Utils.Result result, Dictionary<int, Utils.Result> nonBFResults)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // nonBFResults is passed along, so the UI-thread call writes to the dictionary
                    // the caller chose.
                    this.Invoke(new Action<string, Utils.Result, Dictionary<int, Utils.Result>>(GetResultsTask_OnGetResults_NonBF), new object[] { marketId, result, nonBFResults });
                }
                else
                {
                    // A result with no winners is ignored entirely.
                    if (result.AllWinners != null && result.AllWinners.Count() > 0)
                    {
                        if (races_numberofwinners.ContainsKey(marketId))
                        {
                            // If the market expects more winners than were reported, the result is
                            // queued in NeedFullResults once per market and source and is not
                            // stored. For example, 3 expected and 2 reported defers it.
                            if ((races_numberofwinners[marketId] > result.AllWinners.Count()))
                            {
                                Utilities.write("\n: Not all Place Results Available for " + marketId, "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
                                int mr = Int32.Parse(marketId);
                                if (NeedFullResults.Find(p => (p.MarketId == mr && p.Source == result.Source)) == null)
                                    NeedFullResults.Add(result);
                                return;
                            }
                        }

                        // Winner keeps the first N placings, where N comes from
                        // races_numberofwinners or is 1 when the market is unknown. For example, 4
                        // reported for 3 expected keeps the first 3.
                        if (races_numberofwinners.ContainsKey(marketId))
                            result.Winner = result.AllWinners.GetRange(0, races_numberofwinners[marketId]);
                        else
                            result.Winner = result.AllWinners.GetRange(0, 1);

                        // A later result for the same market replaces the earlier one. Int32.Parse
                        // throws on a non-numeric id, and the exception reaches Utilities.Exc
                        // below.
                        if (!nonBFResults.ContainsKey(Int32.Parse(marketId)))
                            nonBFResults.Add(Int32.Parse(marketId), result);
                        else
                            nonBFResults[Int32.Parse(marketId)] = result;

                        if (Pipe.IamServer)
                        {
                            // The request with the same source and market is looked up, the result
                            // is attached to it when found, and PostResults is then called.
                            RequestResult rr = ResultsManager.IsAllreadyRequested(
                                new RequestResult
                                {
                                    Source = result.Source,
                                    MarketId = result.MarketId
                                }
                                ) as RequestResult;
                            if (rr != null)
                            {
                                rr.ServerResult = result;
                            }
                            ResultsManager.PostResults(rr);
                        }

                        int marketIdInt = Int32.Parse(marketId);
                        // QuickResult runs only for markets shown in the grid and when the
                        // source's property is "1"; for example, source 2 reads SOURCE2_RESULTS.
                        if (rowsmap.ContainsKey(marketIdInt))
                            if (Utilities.GetProperty("SOURCE" + result.Source.ToString() + "_RESULTS") == "1")
                                QuickResult(marketIdInt, result, rowsmap[marketIdInt]);
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
            }
        }


        /// <summary>
        /// Turns Betdaq account postings into settled bets for CalculatePL. sb traces the run and
        /// is written to the weekly debug file in finally, including after an exception or on the
        /// Invoke branch.
        /// </summary>
        void GetBetHistoryTask_OnGetBetHistory_BQ(ListAccountPostingsResponse resp)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new GetBetHistoryTask_BQ.OnGetBetHistoryDelegate_BQ(GetBetHistoryTask_OnGetBetHistory_BQ), new object[] { resp });
                }
                else
                {
                    sb.Append("InHistory In");

                    if (placedBetsIdsMapMarkets == null)
                    {
                        // ReadLogs is called first when placedBetsIdsMapMarkets is null, since the
                        // lookup below reads that map.
                        ReadLogs();
                    }

                    Dictionary<int, List<int>> matchedBetsInHistory =
                        new Dictionary<int, List<int>>();
                    List<Bet> fin_horses = new List<Bet>();
                    bool isPartiallyMatched = false;

                    if (resp != null && resp.Orders != null && resp.Orders.Length > 0)
                    {
                        sb.Append("\nTotalOrders:" + resp.Orders.Length.ToString());
                        for (int i = 0; i < resp.Orders.Length; i++)
                        {
                            ListAccountPostingsResponseItem betdaqBet = resp.Orders[i];
                            // An order counts only if its id is set, maps to a market, and that
                            // market is in placedBets.
                            if (betdaqBet.OrderIdSpecified && placedBetsIdsMapMarkets.ContainsKey(betdaqBet.OrderId))
                            {
                                int marketId = (int)placedBetsIdsMapMarkets[betdaqBet.OrderId];
                                if (placedBets.Contains(marketId))
                                {

                                    // Each counted posting becomes a Bet whose profitAndLoss is
                                    // the posted amount, with matched size and price set to 0.
                                    Bet betfairBet = new Bet();

                                    betfairBet.betId = betdaqBet.OrderId;
                                    betfairBet.profitAndLoss = (Double)betdaqBet.Amount;
                                    betfairBet.matchedSize = 0;
                                    betfairBet.price = 0;
                                    sb.Append("\n" + marketId.ToString() + " " + betfairBet.betId.ToString() + " " + betfairBet.profitAndLoss);

                                    fin_horses.Add(betfairBet);
                                    // matchedBetsInHistory maps market id to indexes into
                                    // fin_horses. For example, postings for markets 5, 9 and 5
                                    // give {5: [0, 2], 9: [1]}.
                                    if (!matchedBetsInHistory.ContainsKey(marketId))
                                    {
                                        List<int> l_ = new List<int>();
                                        l_.Add(fin_horses.Count - 1);
                                        matchedBetsInHistory.Add(marketId, l_);
                                    }
                                    else
                                    {
                                        List<int> l_ = matchedBetsInHistory[marketId];
                                        l_.Add(fin_horses.Count - 1);
                                        matchedBetsInHistory[marketId] = l_;
                                    }
                                    sb.Append("-ok");
                                }
                            }
                        }
                    }

                    Bet[] fin_horses_final = new Bet[fin_horses.Count];
                    for (int i1 = 0; i1 < fin_horses.Count; i1++)
                        fin_horses_final[i1] = fin_horses[i1];

                    // CalculatePL runs when postings were found or placedBets is non-empty. The
                    // bet array is passed only when it has items, and null otherwise.
                    if (matchedBetsInHistory.Count > 0 || matchedBetsInHistory.Count > 0 || (placedBets != null && placedBets.Count > 0))
                        CalculatePL(matchedBetsInHistory, null, null, (resp != null && fin_horses_final != null && fin_horses_final.Length > 0) ? fin_horses_final : null, null, null);
                }
            }
            catch (Exception ex1)
            {
                Utilities.Exc(ex1);
                return;
            }
            finally
            {
                Utilities.writeT("\n" + sb.ToString() + "\n", "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
            }
        }
    }
}
