/*
 * Rebuilds a day's state from text files named by a date stamp and shows it on the form.
 * RestoreSavedResults turns the winners in "data<stamp>.txt" into result records. ImportCSVToGrid
 * first calls ReadLogs, which clears the bet bookkeeping and replays "log<stamp>.txt" line by
 * line, so for most tags a later line for the same market replaces an earlier one. ImportCSVToGrid
 * then copies chosen columns of the data file onto the grid rows with the same market id. The
 * remaining methods rename the columns of a replay grid, give the clock the program uses, shut the
 * machine down, and load saved settings into the controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Windows.Forms;
using BetBot;
using static CSharpAPI5.Utils.Utilities;

namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Reads the data file from the working directory. Its first line holds ';'-separated
        /// column names, and each later row with a winner becomes a Result stored by market id. A
        /// null datestamp is built from selected_date as four-digit year, two-digit month and
        /// two-digit day, so month 3 becomes "03".
        /// </summary>
        public void RestoreSavedResults(String datestamp)
        {
            List<Utils.Result> results;

            try
            {
                if (datestamp == null)
                    datestamp = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");

                // Concatenation never yields null, so the null test below never fails. A missing
                // file just skips the reading, with no exception.
                String filename = "data" + datestamp + ".txt";

                results = new List<CSharpAPI5.Utils.Result>();

                if (File.Exists(filename) && filename != null)
                {
                    StreamReader sr = new StreamReader(filename);
                    String line1 = sr.ReadLine();
                    // IndexOf gives -1 for a column the header lacks. A -1 index then throws on
                    // the first row, and the catch at the end ends the whole restore.
                    List<String> headers = new List<String>(line1.Split(';'));

                    int winnerIndex = headers.IndexOf("winner");
                    int marketIdIndex = headers.IndexOf("marketId");

                    while (!sr.EndOfStream)
                    {
                        line1 = sr.ReadLine();

                        if (line1.Trim() == "") continue;

                        String[] content = line1.Split(';');

                        // Rows too short to reach the winner column, or with an empty winner, are
                        // skipped and produce no Result.
                        if (content.Length <= winnerIndex || content[winnerIndex].Trim() == "") continue;

                        Utils.Result r = new Utils.Result();
                        r.Winner = new List<string>();
                        r.AllWinners = new List<string>();

                        // One winner field can hold several names joined by '|'. Each name may
                        // carry a "<...>" tail, which is cut off, and a "{n}" source number. For
                        // example, "Name{3}<x>" becomes "Name{3}", then src 3 and the name "Name".
                        foreach (String s1 in content[winnerIndex].Trim().Split('|'))
                        {
                            String s = s1;
                            if (s.Contains("<"))
                            {
                                s = s.Substring(0, s.IndexOf("<"));
                            }
                            int src = -1;
                            if (s.Contains("{"))
                            {
                                // If TryParse fails, src becomes 0. A '{' with no '}' after it
                                // gives a negative length, and the throw ends the restore through
                                // the catch.
                                int.TryParse(s.Substring(s.IndexOf("{") + 1, s.IndexOf("}") - s.IndexOf("{") - 1), out src);
                                s = s.Substring(0, s.IndexOf("{"));
                            }
                            r.Winner.Add(s.Trim());
                            // Source and races_resultsource are overwritten for each name, so the
                            // last name in the field decides both.
                            r.Source = src;
                            if (!races_resultsource.ContainsKey(content[marketIdIndex])) races_resultsource.Add(content[marketIdIndex], -1);
                            races_resultsource[content[marketIdIndex]] = src;
                        }

                        r.Info = content[headers.IndexOf("marketName")];
                        r.Name = content[headers.IndexOf("marketName")];
                        r.MarketId = int.Parse(content[marketIdIndex]);

                        // startTime is split at the first space. The third '/'-separated part of
                        // the first token goes to Day, and the second token is parsed as a
                        // TimeSpan. For example, "a/b/17 14:30" gives Day 17 and Time 14:30:00.
                        String[] stimes = content[headers.IndexOf("startTime")].Split(' ');
                        r.Day = int.Parse(stimes[0].Split('/')[2]);
                        r.Time = TimeSpan.Parse(stimes[1]);

                        // UKresults
                        if (r.Source != 3)
                        {
                            // Every source other than 3, including -1 and 0, goes to the UK
                            // dictionary. Add throws on a market id that is already there, for
                            // example when the same file is restored twice. Results added before
                            // that point are kept.
                            NonBF_UKResults.Add(int.Parse(content[marketIdIndex]), r);
                        }
                        else NonBF_AUSResults.Add(int.Parse(content[marketIdIndex]), r);


                    }
                    sr.Close();
                }

                if (results.Count > 0 || NonBF_UKResults.Count > 0)
                {
                    // BeginInvoke queues the callback on the UI thread, so this method can run on
                    // a worker thread. The callback only runs when NonBF_UKResults or results
                    // holds entries.
                    this.BeginInvoke((MethodInvoker)(() => GetResultsTask_OnGetResults(results.ToArray())));
                }

            }
            catch (Exception ex)
            {
                Exc(ex);
            }
        }

        /// <summary>
        /// Calls ReadLogs before reading the data file, so the bet state is rebuilt first. In
        /// relive mode the file is looked for under the RELIVE_DATA_DIR property. There is no
        /// existence check, so a missing file throws and goes to Exc.
        /// </summary>
        public void ImportCSVToGrid(DataGridView mainGrid, String datestamp)
        {
            try
            {
                ReadLogs(datestamp);
                String filename = "data" + datestamp + ".txt";

                if (relive) filename = GetProperty("RELIVE_DATA_DIR") + filename;

                if (filename != null)
                {
                    StreamReader sr = new StreamReader(filename);

                    // This checks the RELIVE property rather than the relive field. When it is
                    // "1", the eight lines before the header are dropped.
                    if (GetProperty("RELIVE") == "1")
                    {
                        // Skip non-CSV data
                        for (int i = 0; i < 8; i++) sr.ReadLine();
                    }


                    String line1 = sr.ReadLine();
                    String[] h = line1.Split(';');
                    List<String> headers = new List<String>(h);

                    while (!sr.EndOfStream)
                    {
                        // An escaped "\;" inside a field is swapped for "$$$" so that Split does
                        // not break the field there. It is shown as "," later, so "a\;b" shows as
                        // "a,b".
                        String[] content = sr.ReadLine().Replace(@"\;", "$$$").Split(';');

                        // A blank line, or one with no ';', splits into one element and is
                        // skipped.
                        if (content.Length == 1) continue;

                        if (relive)
                        {
                            int start_time;
                            // In relive mode, a row whose first field is not an integer is
                            // reordered by position from a copy of itself. Fields 5, 2, 3, 6 and 4
                            // move to 0, 1, 2, 5 and 7, and fields 3, 6, 8, 9 and 10 are cleared.
                            // The row needs at least 11 fields, or the import stops through the
                            // catch.
                            if (!int.TryParse(content[0], out start_time))
                            {
                                // non standard format
                                String[] content2 = (String[]) content.Clone();
                                content[0] = content2[5];
                                content[1] = content2[2];
                                content[2] = content2[3];
                                content[3] = "";
                                // content[10] still holds its original value here, because it is
                                // only cleared further down. Field 10 is moved to slot 4 only when
                                // it is longer than ten characters. Otherwise slot 4 keeps the
                                // row's own field 4.
                                if (content[10].Length > 10) content[4] = content2[10];
                                content[5] = content2[6];
                                content[6] = "";
                                content[7] = content2[4];
                                content[8] = "";
                                content[9] = "";
                                content[10] = "";
                            }
                        }


                        // Each field j is read by headers[j], so a row with more fields than the
                        // header throws.
                        int len = content.Length;

                        // Every data row scans all grid rows and acts only on those whose marketId
                        // cell text matches exactly. An empty marketId cell has a null Value, and
                        // ToString on it throws.
                        for (int i = 0; i < mainGrid.Rows.Count; i++)
                        {
                            if (mainGrid.Rows[i].Cells["marketId"].Value.ToString() != content[headers.IndexOf("marketId")]) continue;

                            int marketId = int.Parse(mainGrid.Rows[i].Cells["marketId"].Value.ToString());

                            // A matched row gets a white background again, whatever colour it had
                            // before.
                            mainGrid.Rows[i].DefaultCellStyle.BackColor = System.Drawing.Color.White;

                            for (int j = 0; j < len; j++)
                            {
                                // Only winner, pl, favourite and lay are copied with "$$$" turned
                                // back into ",". Active is copied as it stands, and all other
                                // columns are ignored.
                                if (headers[j] == "winner" || headers[j] == "pl" || headers[j] == "favourite" || headers[j] == "lay")
                                    mainGrid.Rows[i].Cells[headers[j]].Value = content[j].Replace("$$$", ",");

                                if (headers[j] == "lay")
                                {
                                    String tt = mainGrid.Rows[i].Cells[headers[j]].ToolTipText;
                                }

                                if (headers[j] == "pl")
                                {
                                    // P/L colour: an empty value or exactly "0.00" is black, any
                                    // '-' is red, anything else is green. So "-1.50" is red,
                                    // "2.00" is green, and "0.0" is also green.
                                    if (content[j] == "" || content[j] == "0.00")
                                        mainGrid.Rows[i].Cells[headers[j]].Style.ForeColor = System.Drawing.Color.Black;
                                    else
                                    if (content[j].Contains("-"))
                                        mainGrid.Rows[i].Cells[headers[j]].Style.ForeColor = System.Drawing.Color.Red;
                                    else
                                        mainGrid.Rows[i].Cells[headers[j]].Style.ForeColor = System.Drawing.Color.Green;
                                }

                                if (headers[j] == "Active")
                                    mainGrid.Rows[i].Cells[headers[j]].Value = content[j];
                            }
                        }

                    }
                    sr.Close();

                }

            }
            catch (Exception ex)
            {
                Exc(ex);
            }
        }

        /// <summary>
        /// Runs the select-all button handler with null sender and event arguments.
        /// </summary>
        public void SelectAndStart()
        {
            selectAll_Click(null, null);
        }

        /// <summary>
        /// Builds the stamp from selected_date in the same year-month-day form as
        /// RestoreSavedResults.
        /// </summary>
        public void ReadLogs()
        {
            String datestamp = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
            ReadLogs(datestamp);
        }

        /// <summary>
        /// Each log line is split on tabs, and its first field is a tag that picks the handling. A
        /// missing log file leaves the cleared collections empty.
        /// </summary>
        public void ReadLogs(String datestamp)
        {
            try
            {
                // Only the collections assigned here are cleared. market_reason_explain_final,
                // market_pl, marketEvents and highlight_bet_final are not cleared, so they keep
                // entries from earlier calls, and this pass only adds to them or overwrites them.
                matchedBets = new Dictionary<int, String>();
                selectionBets = new Dictionary<int, string>();
                placedBets = new List<int>();
                placedBetsIds = new List<long>();
                placedBetsIdsMapMarkets = new Dictionary<long, long>();
                market_reason_explain = new Dictionary<int, string>();
                _maxSequenceNo = -1;
                placedBetsSelections = new List<int>();
                placedBetsSelectionsTree = new Dictionary<int, List<int>>();
                highlight_bet = new Dictionary<int, Dictionary<int, List<Utils.Reason>>>();

                StreamReader sr = null;
                if (File.Exists("log" + datestamp + ".txt")) sr = new StreamReader("log" + datestamp + ".txt");

                bool importEverything = false;
                while (sr != null && !sr.EndOfStream)
                {
                    String l = sr.ReadLine();
                    String[] row = System.Text.RegularExpressions.Regex.Split(l, "\t");
                    if (row.Length == 0) continue;

                    // A tag naming a stake plan, in upper case, passes the pair (second field,
                    // third field) to that plan's import. Rows with two fields or fewer are
                    // ignored.
                    if (StakePlans.ContainsKey(row[0].ToUpper()))
                    {
                        if (row.Length > 2)
                            if ((row[0] == "TARGET_PROFIT" && StakePlans[row[0].ToUpper()].controls != null) && importEverything)
                            {
                                for (int i = 0; i < StakePlans[row[0].ToUpper()].controls.Length; i++)
                                {
                                    String ctrl = StakePlans[row[0].ToUpper()].controls[i];

                                    if (ctrl.Contains((row[0] + "_" + row[1].Replace("I_", "")).ToLower()))
                                    {
                                        StakePlans[row[0].ToUpper()].import(new KeyValuePair<string, string>(row[1], row[2]));
                                        break;
                                    }
                                }
                            }
                            else
                                StakePlans[row[0].ToUpper()].import(new KeyValuePair<string, string>(row[1], row[2]));
                    }

                    // After the first "_anchor" line, the filtering above applies to the rest of
                    // the file.
                    if (row[0].Equals("_anchor")) importEverything = true;
                    // A Place row adds its market once, and only when races_time knows that market
                    // id as a string. A non-numeric id throws, which ends ReadLogs and leaves the
                    // state half rebuilt.
                    if (row[0].Equals("Place") && !placedBets.Contains(int.Parse(row[1])) && races_time.ContainsKey(row[1]) && 		!placedBets.Contains(int.Parse(row[1])))
                    {
                        placedBets.Add(int.Parse(row[1]));
                    }
                    // Place is not part of this chain, so a line tagged Place is also tested
                    // against the tags below. The bet id comes from the third field. It is mapped
                    // to the market in the second field only when that field has no brackets.
                    if (row[0].Equals("PlaceFinal") && !placedBetsIds.Contains((Int64.Parse(row[1].Replace("[", "").Replace("]", "")))))
                    {
                        placedBetsIds.Add((Int64.Parse(row[2])));
                        if (!row[1].Contains("["))
                            placedBetsIdsMapMarkets[(Int64.Parse(row[2]))] = (Int64.Parse(row[1].Replace("[", "").Replace("]", "")));
                    }
                    else if (row[0].Equals("Sel"))
                    {
                        // For Sel rows, the last selection text for a market wins. The
                        // space-separated ids in the fourth field are added both to the overall
                        // list and to the per-market list, and each list then goes through
                        // removeDuplicates.
                        int market = int.Parse(row[1]);
                        if (!selectionBets.ContainsKey(market))
                        {
                            selectionBets.Add(market, row[2].Trim());
                        }
                        else selectionBets[market] = row[2].Trim();

                        int[] toadd = StringArToIntAr(row[3].Split(' '));
                        placedBetsSelections.AddRange(toadd);
                        removeDuplicates(ref placedBetsSelections);

                        if (!placedBetsSelectionsTree.ContainsKey(market))
                        {
                            placedBetsSelectionsTree.Add(market, new List<int>());
                        }
                        placedBetsSelectionsTree[market].AddRange(toadd);
                        // An indexer cannot be passed by ref, so the list is taken into a local,
                        // processed, and stored back.
                        List<int> l1 = placedBetsSelectionsTree[market];
                        removeDuplicates(ref l1);
                        placedBetsSelectionsTree[market] = l1;
                    }
                    else if (row[0].Equals("MatchedBets"))
                    {
                        int market = (int.Parse(row[1]));
                        if (!matchedBets.ContainsKey(market))
                            matchedBets.Add(market, row[2]);
                        else matchedBets[market] = row[2];
                    }
                    else if (row[0].Equals("MarketReasons"))
                    {
                        int market = (int.Parse(row[1]));
                        if (!market_reason_explain_final.ContainsKey(market))
                            market_reason_explain_final.Add(market, row[2]);
                        else market_reason_explain_final[market] = row[2];
                    }
                    else if (row[0].Equals("pl"))
                    {
                        // A pl row counts only when its date field equals ToBST(DateTime.Now)
                        // written as day-month-year without zero padding, such as "5-3-" followed
                        // by the year. This uses DateTime.Now, not Now(), so in relive mode it is
                        // not the replay clock. Amounts are parsed with culture_GB, and a later
                        // row replaces an earlier one.
                        String l1 = row[1];
                        if (l1.Equals(ToBST(DateTime.Now).Day.ToString() + "-" + ToBST(DateTime.Now).Month.ToString() + "-" + ToBST(DateTime.Now).Year.ToString()))
                        {
                            if (!market_pl.ContainsKey(int.Parse(row[2])))
                                market_pl.Add(int.Parse(row[2]), double.Parse(row[3], culture_GB));
                            else market_pl[int.Parse(row[2])] = double.Parse(row[3], culture_GB);
                        }
                    }
                    else if (row[0].Equals("NO_BET") && row.Length > 2)
                    {
                        // With three fields, the selection passed to AddHighlightReason is 0. With
                        // four fields, it is the third field. The last field is a comma list of
                        // "code#time" or plain "code" items, and a plain code gets
                        // default(DateTime).
                        if (row.Length == 3)
                        {
                            foreach (String r in row[2].Split(','))
                            {
                                String[] rd = r.Split('#');
                                highlight_bet_final = AddHighlightReason(int.Parse(row[1]), 0, int.Parse(rd[0]), (rd.Length != 1 ? DateTime.Parse(rd[1], culture_GB) : default(DateTime)), highlight_bet_final);
                            }
                        }
                        else if (row.Length == 4)
                        {
                            foreach (String r in row[3].Split(','))
                            {
                                String[] rd = r.Split('#');
                                highlight_bet_final = AddHighlightReason(int.Parse(row[1]), int.Parse(row[2]), int.Parse(rd[0]), (rd.Length != 1 ? DateTime.Parse(rd[1], culture_GB) : default(DateTime)), highlight_bet_final);
                            }
                        }
                    }
                    else if (row[0].Equals("MarketEvent") && row.Length == 4)
                    {
                        int market = int.Parse(row[1]);
                        DateTime t = DateTime.Parse(row[2], culture_GB);
                        BetBot.betfair.UK.exchange.MarketStatusEnum s = BetBot.betfair.UK.exchange.MarketStatusEnum.ACTIVE;

                        // Only SUSPENDED, CLOSED and INACTIVE are mapped. Any other text, ACTIVE
                        // included, is stored as ACTIVE.
                        switch (row[3])
                        {
                            case "SUSPENDED": s = BetBot.betfair.UK.exchange.MarketStatusEnum.SUSPENDED; break;
                            case "CLOSED": s = BetBot.betfair.UK.exchange.MarketStatusEnum.CLOSED; break;
                            case "INACTIVE": s = BetBot.betfair.UK.exchange.MarketStatusEnum.INACTIVE; break;
                            default: break;
                        }
                        if (!marketEvents.ContainsKey(market))
                        {
                            marketEvents.Add(market, new CommonGenius.Collections.OrderedDictionary<DateTime, BetBot.betfair.UK.exchange.MarketStatusEnum>());
                        }

                        // Each market keeps an ordered map from event time to status. A repeated
                        // time overwrites its status instead of adding an entry.
                        if (marketEvents[market].ContainsKey(t)) marketEvents[market][t] = s;
                        else
                            marketEvents[market].Add(t, s);
                    }
                    else if (row[0].Equals("bank_rachet") && row.Length == 2)
                    {
                        // The ratchet only moves up, and only when BANK_UPWARDS_ONLY is "1". With
                        // 100 stored, a logged 120 gives 120, while a logged 90 leaves 100.
                        if (GetProperty("BANK_UPWARDS_ONLY") == "1" && bank_rachet < double.Parse(row[1], culture_GB))
                            bank_rachet = double.Parse(row[1], culture_GB);
                    }
                    else if (row[0].Equals("bank_rachetAU") && row.Length == 2)
                    {
                        if (GetProperty("BANK_UPWARDS_ONLY") == "1" && bank_rachetAU < double.Parse(row[1], culture_GB))
                            bank_rachetAU = double.Parse(row[1], culture_GB);
                    }
                    else if (row[0].StartsWith("DBP_"))
                    {
                        // Among DBP_ tags, only DBP_SEQUENCE_TRAP is used. Its third field sets
                        // the current trap in the sequence.
                        if (row[0].Equals("DBP_SEQUENCE_TRAP") && row.Length > 2)
                            dbp_cur_trap_in_seq = int.Parse(row[2]);
                    }
                }
                if (sr != null) sr.Close();

                // matchedBets was just assigned a new dictionary, so only the property decides
                // whether MUBetInSim is rebuilt.
                if (GetProperty("USE_QUICK_RESULTS") == "1" && matchedBets != null)
                {
                    MUBetInSim = MatchedBetsToMUBets(matchedBets);
                }
                if (StakePlans.ContainsKey(GetProperty("STAKE_PLAN_TYPE")))
                    foreach (var s in StakePlans)
                    {
                        // The recovery text box is shown only when the configured plan is not a
                        // StakePlanBase and its reports text is not empty.
                        if (s.Key == GetProperty("STAKE_PLAN_TYPE") && !(s.Value is BetBot.StakePlanBase) && s.Value.reports != "")
                        {
                            text_recovery.Visible= true;
                            check_recovery.Checked = true;
                            text_recovery.Text = s.Value.reports;
                        }
                    }
            }
            catch (Exception ex)
            {
                Exc(ex);
            }
        }

        /// <summary>
        /// Used in relive mode to give grid cells stored under the keys "0", "1", "2", "4" and "5"
        /// their column names. It also rebuilds rowsmap2 by market id. Looking up a market id that
        /// rowsmap does not have throws, and the catch then drops the remaining rows.
        /// </summary>
        private void mainGrid2_ReFormat(Grid grid)
        {
            try
            {
                rowsmap2 = new Dictionary<int, GridRow>();

                // When the first row has no "winner" cell yet, a results fetch starts on its own
                // thread while the loop goes on.
                if (relive && grid.Rows.Count > 0 && !grid.Rows[0].Cells.ContainsKey("winner"))
                {
                    Utils.IApiTask apiTask = new Utils.GetResultsTask(betfair.HasValue == false || betfair.Value, true);
                    System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(apiTask.PerformTask));
                    thread.IsBackground = true;  //so that it doesn't hold up closing the app
                    thread.Start();
                }

                int total = grid.Rows.Count;

                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    grid.Rows[i].Cells["marketId"] = grid.Rows[i].Cells["0"];
                    grid.Rows[i].Cells["active"] = "true";
                    grid.Rows[i].Cells["startTime"] = grid.Rows[i].Cells["2"];
                    grid.Rows[i].Cells["marketName"] = grid.Rows[i].Cells["1"];
                    // The winner is taken from the row for the same market id in rowsmap. If that
                    // cell's Value is null, an empty string is used.
                    grid.Rows[i].Cells["winner"] = rowsmap[int.Parse(grid.Rows[i].Cells["0"])].Cells["winner"].Value != null ? rowsmap[int.Parse(grid.Rows[i].Cells["0"])].Cells["winner"].Value.ToString() : "";
                    grid.Rows[i].Cells["favourite"] = "";
                    grid.Rows[i].Cells["lay"] = "";
                    grid.Rows[i].Cells["pl"] = "";
                    grid.Rows[i].Cells["eventtype"] = grid.Rows[i].Cells["4"];
                    grid.Rows[i].Cells["exchange"] = grid.Rows[i].Cells["5"];

                    // Add throws if two rows have the same market id.
                    rowsmap2.Add(int.Parse(grid.Rows[i].Cells["0"]), grid.Rows[i]);

                    String tt = grid.Rows[i].Cells["startTime"].ToString();
                    DateTime dt = DateTime.Parse(tt, culture_GB);
                    // "M" is the month-and-day pattern. Times written like "dd:dd" or "dd.dd" are
                    // removed from the name, so "14:30 Race" becomes "Race", and the text starts
                    // with the literal "[]".
                    grid.Rows[i].Cells["marketInfo"] = "[]" + dt.ToString("M", culture_GB) + " " + dt.ToString("HH:mm", culture_GB) + " GMT " + System.Text.RegularExpressions.Regex.Replace(grid.Rows[i].Cells["marketName"], @"\d\d[:.]\d\d", "").Trim();

                    System.Threading.Thread.Sleep(1);
                    // DoEvents on every row lets the form handle messages during a long loop.
                    // Other handlers can therefore run while the grid is half converted.
                    Application.DoEvents();

                    // Show progress if it is taking its time
                    if (sp != null && sp.IsHandleCreated && sp.Visible) {
                        // Integer division gives whole percent, so i=25 and total=200 shows 12.
                        // Progress goes to the splash window when it is shown, and to the status
                        // strip label otherwise.
                        sp.progress_textedit.BeginInvoke((MethodInvoker)(() => sp.progress_textedit.Text = "Processing markets " + (i * 100 / total).ToString("0") + "%"));
                    } else
						if (statusStrip1.IsHandleCreated) 
                        statusStrip1.BeginInvoke((MethodInvoker)(() => loadingLabel.Text = "Processing markets " + (i * 100 / total).ToString("0") + "% Please wait..."));
                }

            }
            catch (Exception ex)
            {
                Exc(ex);
            }
        }

        /// <summary>
        /// Calls Win32Shutdown through WMI on every instance of Win32_OperatingSystem. Privileges
        /// are enabled on the scope before the call, and Flags is passed as given.
        /// </summary>
        private void ShutDownComputer()
        {
            ManagementBaseObject methodParams = null;
            ManagementClass win32 = new ManagementClass("Win32_OperatingSystem");
            win32.Get();
            win32.Scope.Options.EnablePrivileges = true;
            methodParams = win32.GetMethodParameters("Win32Shutdown");
            methodParams["Flags"] = "1";
            methodParams["Reserved"] = "0";
            foreach (ManagementObject manObj in win32.GetInstances())
            {
                manObj.InvokeMethod("Win32Shutdown", methodParams, null);
            }
        }

        private void CloseApplication()
        {
            Close();
        }

        /// <summary>
        /// Returns the last Form1 in Application.OpenForms, or null when none is open. Being
        /// static, it works without an instance.
        /// </summary>
        public static Form GetThisForm()
        {
            Form f = null;

            foreach (Form f1 in Application.OpenForms)
            {
                if (f1 is Form1)
                {
                    f = f1;
                }
            }
            return f;
        }

        /// <summary>
        /// In normal mode it returns the local clock shifted by api_time_diff. In relive mode it
        /// returns the stored rl_time.
        /// </summary>
        public static DateTime Now()
        {
            if (!relive)
            {
                return DateTime.Now.Add(api_time_diff);
            }
            else
            {
                return rl_time;
            }
        }

        /// <summary>
        /// Combo boxes are set by finding the saved value's text among their items. A value that is
        /// not listed gives IndexOf -1, which leaves the combo with no selection.
        /// </summary>
        private void RefreshUISettings()
        {
            C_MIN_LAY_PRICE.SelectedIndex = C_MIN_LAY_PRICE.Items.IndexOf(Settings1.Default.MIN_LAY_PRICE.ToString());
            C_MAX_LAY_PRICE.SelectedIndex = C_MAX_LAY_PRICE.Items.IndexOf(Settings1.Default.MAX_LAY_PRICE.ToString());
            C_G_MIN_LAY_PRICE.SelectedIndex = C_G_MIN_LAY_PRICE.Items.IndexOf(Settings1.Default.G_MIN_LAY_PRICE.ToString());
            C_G_MAX_LAY_PRICE.SelectedIndex = C_G_MAX_LAY_PRICE.Items.IndexOf(Settings1.Default.G_MAX_LAY_PRICE.ToString());
            C_BACK_LAY_RATIO.SelectedIndex = C_BACK_LAY_RATIO.Items.IndexOf(Settings1.Default.BACK_LAY_RATIO.ToString());
            C_MIN_NO_RUNNERS.SelectedIndex = C_MIN_NO_RUNNERS.Items.IndexOf(Settings1.Default.MIN_NO_RUNNERS.ToString());
            C_MAX_NO_RUNNERS.SelectedIndex = C_MAX_NO_RUNNERS.Items.IndexOf(Settings1.Default.MAX_NO_RUNNERS.ToString());
            // WHICH_FAV is used directly as an index, not looked up by text. CONS_WINNERS and
            // CONS_LOSERS below work the same way.
            C_WHICH_FAV.SelectedIndex = int.Parse(Settings1.Default.WHICH_FAV.ToString());

            C_COMPETITIVENESS.SelectedIndex = C_COMPETITIVENESS.Items.IndexOf(Settings1.Default.COMPETITIVENESS.ToString());

            stake_recovery_percentage.SelectedIndex = stake_recovery_percentage.Items.IndexOf(Settings1.Default.RECOVERY_PERCENTAGE.ToString());
            stake_recovery_bets.SelectedIndex = stake_recovery_bets.Items.IndexOf(Settings1.Default.RECOVERY_BETS.ToString());
            stake_recovery_circles.SelectedIndex = stake_recovery_circles.Items.IndexOf(Settings1.Default.RECOVERY_CIRCLES.ToString());
            stake_bank_percentage.SelectedIndex = stake_bank_percentage.Items.IndexOf(Settings1.Default.BANK_PERCENTAGE_STAKE.ToString());
            stake_bank_liability_percentage.SelectedIndex = stake_bank_liability_percentage.Items.IndexOf(Settings1.Default.BANK_PERCENTAGE_LIABILITY.ToString());
            stake_liability_amount.SelectedIndex = stake_liability_amount.Items.IndexOf(Settings1.Default.LIABILITY_FIXED_AMOUNT.ToString());
            C_LOSS_POT_RECOVER.SelectedIndex = C_LOSS_POT_RECOVER.Items.IndexOf(Settings1.Default.LOSS_POT_RECOVER.ToString());
            // Amounts are rewritten as "0.00" in culture_GB to match the item text. For example, a
            // saved "5" is looked up as "5.00".
            C_INITIAL_STAKE.SelectedIndex = C_INITIAL_STAKE.Items.IndexOf(Double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB).ToString("0.00", culture_GB));
            C_UNSETTLED.SelectedIndex = C_UNSETTLED.Items.IndexOf(int.Parse(Settings1.Default.UNSETTLED, culture_GB).ToString());
            C_MAXIMUM_LOSS.SelectedIndex = C_MAXIMUM_LOSS.Items.IndexOf(Double.Parse(Settings1.Default.MAXIMUM_LOSS, culture_GB).ToString("0.00", culture_GB));
            if (Settings1.Default.TRAILING == "1")
            {
                TRAILING.Checked = true;
            }
            else
            {
                TRAILING.Checked = false;
            }
            
            C_MAXIMUM_PROFIT.SelectedIndex = C_MAXIMUM_PROFIT.Items.IndexOf(Double.Parse(Settings1.Default.MAXIMUM_PROFIT, culture_GB).ToString("0.00", culture_GB));
            C_MAX_LOSERS.SelectedIndex = C_MAX_LOSERS.Items.IndexOf(Settings1.Default.MAX_LOSERS);
            C_MAX_WINNERS.SelectedIndex = C_MAX_WINNERS.Items.IndexOf(Settings1.Default.MAX_WINNERS);
            CONS_WINNERS.SelectedIndex = int.Parse(GetProperty("CONS_WINNERS"));
            CONS_LOSERS.SelectedIndex = int.Parse(GetProperty("CONS_LOSERS"));
            // seconds2string turns the saved number of seconds into the item's display text.
            C_SECONDS_BEFORE_PLACE_BET.SelectedIndex = C_SECONDS_BEFORE_PLACE_BET.Items.IndexOf(seconds2string[int.Parse(Settings1.Default.SECONDS_BEFORE_PLACE_BET)]);
            C_SIGNIFICANT_DRIFT.SelectedIndex = C_SIGNIFICANT_DRIFT.Items.IndexOf(Settings1.Default.SIGNIFICANT_DRIFT.ToString());
            // Each built-in plan type checks its radio button and selects its display name.
            // STAKE_RENSATIX only selects the combo item.
            if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIXED")
            {
                stake_fixed.Checked = true;
                C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fixed stake");
            }
            else
            if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK")
            {
                stake_bank.Checked = true;
                C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("% of bank stake");

            }
            else
            if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_LIABILITY")
            {
                stake_liability.Checked = true;
                C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fixed liability stake");

            }
            else
            if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK_LIABILITY")
            {
                stake_bank_liability.Checked = true;
                C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("% bank liability stake");

            }
            else
            if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RECOVERY")
            {
                stake_recovery.Checked = true;
                C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Recovery stake");


            }
            else
            if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIBONACCI")
            {
                stake_fibonacci.Checked = true;
                C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fibonacci stake");

            }
            else
            if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RENSATIX")
            {
                C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Rensatix stake");
            }
            else if (StakePlans.ContainsKey(GetProperty("STAKE_PLAN_TYPE"))){

                C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf(StakePlans[GetProperty("STAKE_PLAN_TYPE")].name);

                stake_bank.Checked = false;
                stake_bank_liability.Checked = false;
                stake_fibonacci.Checked = false;
                stake_liability.Checked = false;
                stake_fixed.Checked = false;
            }
            // Any value other than "stop" counts as reset.
            if (Settings1.Default.WHEN_CYCLES_MET == "stop")
            {
                oncycles_stop.Checked = true;
                oncycles_reset.Checked = false;

            }
            else
            {
                oncycles_stop.Checked = false;
                oncycles_reset.Checked = true;

            }


            // "l", in either case, means lay. Any other value means back.
            if (Settings1.Default.BET_TYPE.ToLower() == "l")
            {

                bet_type_lay.Checked = true;
                bet_type_back.Checked = false;
                l_max_back_book.Visible = false;
                max_back_book.Visible = false;
                l_min_lay_book.Visible = true;
                min_lay_book.Visible = true;

            }
            else
            {
                /* To hide because we're doing back only so there's a max, and if you also add a min, you risk
                 * entering a market in which there's no room, and you can't place the bet, so you lose the whole back, illogical.
                 * Merely updating to show that max is applicable here that was set in back .
                 * Also hiding the profit stakes options, these should not be used with back only methods
                 * */

                bet_type_back.Checked = true;
                bet_type_lay.Checked = false;

                // These items are removed after the plan selection above, so a saved plan using
                // one of them ends up unselected. Nothing here adds them back when lay is chosen
                // later.
                C_Stake_Plans.Items.Remove("Fixed liability stake");
                C_Stake_Plans.Items.Remove("% bank liability stake");
                l_max_back_book.Visible = true;
                max_back_book.Visible = true;
                l_min_lay_book.Visible = false;
                min_lay_book.Visible = false;

			}

            // lastPLCalculation is true only while CalculateNextStake_Global runs.
            lastPLCalculation = true;
            CalculateNextStake_Global();
            lastPLCalculation = false;

            if (Settings1.Default.TRAILING == "1")
            {
                label9.Text = "Trailing Stop";
            }
            else
            {
                label9.Text = "Max Loss";
            }
            // Called last, with an empty dictionary, once all controls above are set.
            AddNewProperty(this, myproperties, new Dictionary<string, string>());
        }



    }
}
