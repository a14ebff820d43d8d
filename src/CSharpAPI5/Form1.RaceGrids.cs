/*
 * Shows the form's races grid and, for a clicked race, a runners grid with back and lay prices
 * from one or both exchanges, depending on the three-state betfair flag (true, false or null).
 * Prices come from the static AllPrices and AllPrices2 caches. When prices are needed they are
 * requested on background threads, and waitingforprices counts the replies expected per market.
 * The tick column and the runners chosen in selectionsToPlace are saved to bets.txt and read back
 * from it: UpdateActiveRaces truncates the file before UpdateActiveRacesSelections appends to it.
 * RePaintSelectionsGrid clears the runner rows before ShowSelectionPrices refills them and
 * InitSelectionsGrid styles the first row. When the races grid is bound, its columns are reordered
 * and per-market lookups are built from its rows.
 */
using BetBot;
using BetBot.betfair.UK.exchange;
using CSharpAPI5.Utils;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
namespace CSharpAPI5
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Handles a click in the races grid. A click on column 0 toggles that race's tick, clears
        /// its chosen runners and resaves bets.txt. A click in any column then opens the runners
        /// tab for that race. A click on column 0 of a market in suspendedMarkets returns before
        /// anything changes, so the runners tab is not opened either.
        /// </summary>
        private void mainGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Header clicks report row -1 and would make the Rows lookup below throw.
                if (e.RowIndex < 0)
                {
                    return;
                }
                DataGridViewRow dataGridViewRow;
                int num;
                TimeSpan t;
                DataGridViewCell dataGridViewCell;
                // Column 0 is the tick column ("active" in the saved file), which holds either
                // true or null.
                if (e.ColumnIndex == 0)
                {
                    dataGridViewRow = this.mainGrid.Rows[e.RowIndex];
                    num = int.Parse(dataGridViewRow.Cells["marketId"].Value.ToString());
                    t = Utilities.ToBST(DateTime.Now).Subtract(DateTime.Parse(dataGridViewRow.Cells["startTime"].Value.ToString(), Form1.culture_GB));
                    if (Form1.suspendedMarkets.Contains(num))
                    {
                        return;
                    }
                    dataGridViewCell = dataGridViewRow.Cells[e.ColumnIndex];
                    dataGridViewCell.Style.BackColor = Color.White;
                    // An empty cell becomes ticked and the runners grid is locked; a ticked cell
                    // is cleared and the grid unlocked.
                    if (dataGridViewCell.Value == null)
                    {
                        this.selectionsGrid.Enabled = false;
                        dataGridViewCell.Value = true;
                    }
                    else
                    {
                        this.selectionsGrid.Enabled = true;
                        dataGridViewCell.Value = null;
                    }
                    // Changing the race tick clears any runner choices for that market before the
                    // file is saved, so no runner line of it is reloaded.
                    if (Form1.selectionsToPlace.ContainsKey(num))
                    {
                        Form1.selectionsToPlace[num] = new List<int>();
                    }
                    this.UpdateActiveRaces();
                }
                // Runs for every column, including column 0 after the toggle above, so a tick
                // click also opens the runners view.
                DataGridViewRow dataGridViewRow2 = this.mainGrid.Rows[e.RowIndex];
                int num2 = int.Parse(dataGridViewRow2.Cells["marketId"].Value.ToString());
                bool flag = false;
                if (dataGridViewRow2.Cells[0].Value == null)
                {
                    flag = true;
                }
                bool flag2 = false;
                // Only a market whose status reads ACTIVE enables the runners grid. An unknown
                // (null) status counts as not active. RePaintSelectionsGrid later sets
                // selectionsGrid.Enabled to this value.
                MarketStatusEnum? marketStatusEnum = this.GetMarketStatus(num2);
                if (!marketStatusEnum.HasValue)
                {
                    flag2 = false;
                }
                else
                {
                    MarketStatusEnum? marketStatusEnum2 = marketStatusEnum;
                    MarketStatusEnum marketStatusEnum3 = MarketStatusEnum.ACTIVE;
                    bool flag3 = marketStatusEnum2 == marketStatusEnum3;
                    flag2 = (flag3 && true);
                }
                // Tab 1 must be selected before RePaintSelectionsGrid runs, because that method
                // returns at once on any other tab.
                this.selectionsGrid.Visible = true;
                this.InitSelectionsGrid();
                this.selectionsGrid.BringToFront();
                this.tabControl1.SelectTab(1);
                this.placebet_groupbox.Enabled = false;
                this.manualbet_error.Visible = false;
                // Passing pricesready = false lets RePaintSelectionsGrid start a price request for
                // this market, unless the SHOW_PRICES setting or relive mode rules it out.
                this.RePaintSelectionsGrid(num2, flag2, false, null);
            }
            catch (Exception e2)
            {
                Utilities.Exc(e2);
            }
        }

        /// <summary>
        /// Sets the price column headers and shows or hides the columns of each exchange. Columns
        /// whose names start with bf show when betfair is true or null. Columns whose names start
        /// with bq show when betfair is false or null. When the grid has more than one row, row 0
        /// is drawn as the Book % header row.
        /// </summary>
        private void InitSelectionsGrid()
        {
            // With BSP set to "1", the price headers read "SP L" / "SP B"; otherwise they read "L"
            // / "B".
            if (Utilities.GetProperty("BSP") == "1")
            {
                this.selectionsGrid.Columns["bf_lay"].HeaderText = "SP L";
                this.selectionsGrid.Columns["bf_back"].HeaderText = "SP B";
                this.selectionsGrid.Columns["bq_lay"].HeaderText = "SP L";
                this.selectionsGrid.Columns["bq_back"].HeaderText = "SP B";
                if (Utilities.GetProperty("BET_TYPE") == "L")
                {
                    // With both exchanges (betfair null) the columns of both are shown.
                    this.selectionsGrid.Columns["bf_back"].Visible = Form1.betfair != false;
                    this.selectionsGrid.Columns["bf_lay"].Visible = Form1.betfair != false;
                    if (Form1.betfair == true)
                    {
                        this.selectionsGrid.Columns["bq_back"].Visible = false;
                        this.selectionsGrid.Columns["bq_lay"].Visible = false;
                    }
                    else
                    {
                        this.selectionsGrid.Columns["bq_back"].Visible = true;
                        this.selectionsGrid.Columns["bq_lay"].Visible = true;
                    }
                }
                else
                {
                    this.selectionsGrid.Columns["bf_lay"].Visible = Form1.betfair != false;
                    this.selectionsGrid.Columns["bf_back"].Visible = Form1.betfair != false;
                    if (Form1.betfair == true)
                    {
                        this.selectionsGrid.Columns["bq_back"].Visible = false;
                        this.selectionsGrid.Columns["bq_lay"].Visible = false;
                    }
                    else
                    {
                        this.selectionsGrid.Columns["bq_back"].Visible = true;
                        this.selectionsGrid.Columns["bq_lay"].Visible = true;
                    }
                }
            }
            else
            {
                this.selectionsGrid.Columns["bf_lay"].HeaderText = "L";
                this.selectionsGrid.Columns["bf_back"].HeaderText = "B";
                this.selectionsGrid.Columns["bq_lay"].HeaderText = "L";
                this.selectionsGrid.Columns["bq_back"].HeaderText = "B";
                // betfair != false holds for both true and null, so the bf columns are hidden only
                // when betfair is false.
                this.selectionsGrid.Columns["bf_back"].Visible = Form1.betfair != false;
                if (Form1.betfair == true)
                {
                    this.selectionsGrid.Columns["bq_back"].Visible = false;
                    this.selectionsGrid.Columns["bq_lay"].Visible = false;
                }
                else
                {
                    this.selectionsGrid.Columns["bq_back"].Visible = true;
                    this.selectionsGrid.Columns["bq_lay"].Visible = true;
                }
                this.selectionsGrid.Columns["bf_lay"].Visible = Form1.betfair != false;
            }
            // Row 0 is the Book % row inserted by ShowSelectionPrices. With a single row it is not
            // restyled, so an empty or runner-less market gets no black header row.
            if (this.selectionsGrid.Rows.Count > 1)
            {
                DataGridViewRow dataGridViewRow = this.selectionsGrid.Rows[0];
                dataGridViewRow.DefaultCellStyle.BackColor = Color.Black;
                dataGridViewRow.Cells["selectionName"].Style.ForeColor = Color.White;
                dataGridViewRow.Cells["bf_lay"].Style.ForeColor = Color.Gray;
                dataGridViewRow.Cells["bf_back"].Style.ForeColor = Color.Gray;
                dataGridViewRow.Cells["bq_back"].Style.ForeColor = Color.Gray;
                dataGridViewRow.Cells["bq_lay"].Style.ForeColor = Color.Gray;
                dataGridViewRow.Cells["check"].Style.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Adds one row per runner of the market from AllRunners, then inserts a Book % row at
        /// index 0, and sizes the grid so that every row shows without a scroll bar. When the
        /// market has no runners entry, no rows are added and only the column setup is reapplied.
        /// </summary>
        public void ShowSelectionPrices(int marketId)
        {
            if (Form1.AllRunners.ContainsKey(marketId))
            {
                int num = 0;
                Dictionary<int, double> bfLayPrices = new Dictionary<int, double>();
                Dictionary<int, double> bfBackPrices = new Dictionary<int, double>();
                Dictionary<int, double> bqLayPrices = new Dictionary<int, double>();
                Dictionary<int, double> bqBackPrices = new Dictionary<int, double>();
                // AllPrices and AllPrices2 swap roles with BET_TYPE. With "l", AllPrices feeds the
                // lay columns and AllPrices2 the back columns; otherwise the reverse. Once
                // AllPrices has the market, AllPrices2 is indexed for it as well.
                if (Form1.AllPrices.ContainsKey(marketId))
                {
                    if (Settings1.Default.BET_TYPE.ToLower() == "l")
                    {
                        bfLayPrices = Form1.AllPrices[marketId];
                        bfBackPrices = Form1.AllPrices2[marketId];
                    }
                    else
                    {
                        bfLayPrices = Form1.AllPrices2[marketId];
                        bfBackPrices = Form1.AllPrices[marketId];
                    }
                }
                // With both exchanges in use (null), the second exchange's prices are stored under
                // the linked market id from marketsMap. A market with no link keeps empty
                // second-exchange dictionaries, so its bq cells stay blank.
                if (!Form1.betfair.HasValue)
                {
                    if (Form1.marketsMap.ContainsKey(marketId))
                    {
                        if (Settings1.Default.BET_TYPE.ToLower() == "l")
                        {
                            bqLayPrices = Form1.AllPrices[Form1.marketsMap[marketId].Value];
                        }
                        else
                        {
                            bqLayPrices = Form1.AllPrices2[Form1.marketsMap[marketId].Value];
                        }

                        if (Settings1.Default.BET_TYPE.ToLower() == "l")
                        {
                            bqBackPrices = Form1.AllPrices2[Form1.marketsMap[marketId].Value];
                        }
                        else
                        {
                            bqBackPrices = Form1.AllPrices[Form1.marketsMap[marketId].Value];
                        }
                    }
                }
                else if (Form1.betfair == false)
                {
                    // With only the second exchange (false), its prices sit under the same market
                    // id, and a missing entry gives an empty dictionary instead of a lookup
                    // failure.
                    if (Settings1.Default.BET_TYPE.ToLower() == "l")
                    {
                        bqLayPrices = (AllPrices.ContainsKey(marketId) ? Form1.AllPrices[marketId] : new Dictionary<int, double>());
                        bqBackPrices = (AllPrices2.ContainsKey(marketId) ? Form1.AllPrices2[marketId] : new Dictionary<int, double>());
                    }
                    else
                    {
                        bqLayPrices = (AllPrices2.ContainsKey(marketId) ? Form1.AllPrices2[marketId] : new Dictionary<int, double>());
                        bqBackPrices = (AllPrices.ContainsKey(marketId) ? Form1.AllPrices[marketId] : new Dictionary<int, double>());
                    }
                }
                // Runners are enumerated in the AllRunners dictionary's order, and that order
                // becomes the row order of the grid.
                using (Dictionary<int, string>.Enumerator enumerator = Form1.AllRunners[marketId].GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<int, string> current = enumerator.Current;
                        string runnerName = Form1.AllRunners[marketId][current.Key];
                        // The check cell is true for runners already chosen in selectionsToPlace
                        // and null otherwise, matching the true/null convention of the races
                        // grid's tick column.
                        bool? flag5 = null;
                        if (Form1.selectionsToPlace.ContainsKey(marketId) && Form1.selectionsToPlace[marketId].Contains(current.Key))
                        {
                            flag5 = true;
                        }
                        // When betfair is true or null, runner ids are this exchange's. The second
                        // exchange's prices are reached through selectionsMap, which maps each
                        // runner to its id there. A runner without a mapping shows blank bq cells.
                        // When betfair is false, the runner ids already belong to the second
                        // exchange and index its prices directly.
                        if (Form1.betfair != false)
                        {
                            this.selectionsGrid.Rows.Add(new object[]
                            {
                                current.Key.ToString(),
                                marketId.ToString(),
                                runnerName,
                                bfBackPrices.ContainsKey(current.Key) ? bfBackPrices[current.Key].ToString("0.00", Form1.culture_GB) : "",
                                bfLayPrices.ContainsKey(current.Key) ? bfLayPrices[current.Key].ToString("0.00", Form1.culture_GB) : "",
                                (Form1.selectionsMap.ContainsKey(current.Key) && bqBackPrices.ContainsKey(Form1.selectionsMap[current.Key].Value)) ? bqBackPrices[Form1.selectionsMap[current.Key].Value].ToString("0.00", Form1.culture_GB) : "",
                                (Form1.selectionsMap.ContainsKey(current.Key) && bqLayPrices.ContainsKey(Form1.selectionsMap[current.Key].Value)) ? bqLayPrices[Form1.selectionsMap[current.Key].Value].ToString("0.00", Form1.culture_GB) : "",
                                flag5
                            });
                            // Row heights are summed so that the grid's Height can later fit every
                            // row exactly.
                            num += this.selectionsGrid.Rows[this.selectionsGrid.Rows.Count - 1].Height;
                        }
                        else
                        {
                            this.selectionsGrid.Rows.Add(new object[]
                            {
                                current.Key.ToString(),
                                marketId.ToString(),
                                runnerName,
                                bfBackPrices.ContainsKey(current.Key) ? bfBackPrices[current.Key].ToString("0.00", Form1.culture_GB) : "",
                                bfLayPrices.ContainsKey(current.Key) ? bfLayPrices[current.Key].ToString("0.00", Form1.culture_GB) : "",
                                bqBackPrices.ContainsKey(current.Key) ? bqBackPrices[current.Key].ToString("0.00", Form1.culture_GB) : "",
                                bqLayPrices.ContainsKey(current.Key) ? bqLayPrices[current.Key].ToString("0.00", Form1.culture_GB) : "",
                                flag5
                            });
                            num += this.selectionsGrid.Rows[this.selectionsGrid.Rows.Count - 1].Height;
                        }
                    }
                }
                // The book is taken from the bf dictionaries only when betfair is true; false and
                // null both use the bq ones. Row values go in the order SelectionID, marketId,
                // name, bf back, bf lay, bq back, bq lay, check.
                double bookPercentage = Utilities.GetBookPercentage(((Form1.betfair == true) ? bfBackPrices : bqBackPrices));
                double bookPercentage2 = Utilities.GetBookPercentage(((Form1.betfair == true) ? bfLayPrices : bqLayPrices));
                // The Book % row carries selection id "0" and an unchecked box. Its figures appear
                // in the bf cells when betfair is true and in the bq cells when betfair is false.
                // With null, all four cells stay blank. A book value of 1.05 shows as "105.0 %",
                // and 0 shows as an empty cell.
                this.selectionsGrid.Rows.Insert(0, new object[]
                {
                    "0",
                    marketId.ToString(),
                    "Book %",
                    (Form1.betfair == true) ? ((bookPercentage != 0.0) ? (bookPercentage * 100.0).ToString("0.0", Form1.culture_GB) + " %" : "") : "",
                    (Form1.betfair == true) ? ((bookPercentage2 != 0.0) ? (bookPercentage2 * 100.0).ToString("0.0", Form1.culture_GB) + " %" : "") : "",
                    (Form1.betfair == false) ? ((bookPercentage != 0.0) ? (bookPercentage * 100.0).ToString("0.0", Form1.culture_GB) + " %" : "") : "",
                    (Form1.betfair == false) ? ((bookPercentage2 != 0.0) ? (bookPercentage2 * 100.0).ToString("0.0", Form1.culture_GB) + " %" : "") : "",
                    false
                });
                num += this.selectionsGrid.Rows[0].Height;
                // With scroll bars off and row resizing locked, the summed height plus the column
                // header height shows every row.
                this.selectionsGrid.AllowUserToResizeRows = false;
                this.selectionsGrid.ScrollBars = ScrollBars.None;
                this.selectionsGrid.Height = num + this.selectionsGrid.ColumnHeadersHeight;
            }
            // Runs even when the market has no runners, so headers and column visibility always
            // follow the current settings.
            this.selectionsGrid.Visible = true;
            this.InitSelectionsGrid();
        }

        /// <summary>
        /// Rebuilds the runners grid for a market from the price caches. When prices are not yet
        /// marked ready, it first starts a price request per exchange on background threads and
        /// records in waitingforprices how many replies to expect. Rows matching highlightid are
        /// painted yellow.
        /// </summary>
        private void RePaintSelectionsGrid(int marketId, bool enabled = true, bool pricesready = false, int? highlightid = null)
        {
            try
            {
                // Does nothing unless the runners tab (index 1) is showing. This is why callers
                // select that tab first.
                if (this.tabControl1.SelectedIndex != 1)
                {
                    return;
                }
                // Reads the DefaultValue of the SHOW_PRICES setting, not its current user value.
                // Anything other than "1" treats prices as ready, so no request is made.
                if (Settings1.Default.Properties["SHOW_PRICES"]
                    .DefaultValue.ToString() != "1")
                {
                    pricesready = true;
                }
                // Any older entry for the market is removed first, because Dictionary.Add throws
                // on a duplicate key.
                if (!pricesready && !Form1.relive)
                {
                    if (waitingforprices.ContainsKey(marketId))
                    {
                        waitingforprices.Remove(marketId);
                    }
                    // 2 means one reply from each exchange is expected. This happens only with
                    // both exchanges and a linked market. Every other case expects 1.
                    if (!Form1.betfair.HasValue)
                    {
                        waitingforprices.Add(marketId, Form1.marketsMap.ContainsKey(marketId) ? (short)2 : (short)1);
                    }
                    else
                    {
                        waitingforprices.Add(marketId, (short)1);
                    }
                    if (Form1.betfair != false)
                    {
                        if (Form1.relive)
                        {
                            IApiTask apiTask = new GetMarketPricesTask_Relive(marketId, false);
                            apiTask.PerformTask();
                        }
                        else
                        {
                            // The race's "exchange" cell picks the region argument: "AUS" gives 2,
                            // anything else gives 1. rowsmap must already hold the market, which
                            // mainGrid_DataBindingComplete arranges.
                            IApiTask apiTask2 = new GetMarketPricesTask(marketId, (Form1.rowsmap[marketId].Cells["exchange"].Value.ToString() == "AUS") ? 2 : 1, false);
                            Thread thread = new Thread(new ThreadStart(apiTask2.PerformTask));
                            thread.IsBackground = true;
                            thread.Start();
                        }
                    }
                    // With both exchanges the second exchange is queried by the linked market id,
                    // and only for a market that has one, as waitingforprices counts.
                    if (Form1.betfair == false || (Form1.betfair == null && Form1.marketsMap.ContainsKey(marketId)))
                    {
                        IApiTask apiTask3 = new GetMarketPricesTask_BQ(_readonlyAgent, (Form1.betfair == null) ? Form1.marketsMap[marketId].Value : marketId, false);
                        Thread thread2 = new Thread(new ThreadStart(apiTask3.PerformTask));
                        thread2.IsBackground = true;
                        thread2.Start();
                    }
                    // Records when this round of price requests was started.
                    Form1.lastrefreshforprices = DateTime.Now;
                }
                else
                {
                    // A call with prices marked ready removes the market's pending entry, so the
                    // market no longer counts as waiting for prices.
                    if (pricesready && waitingforprices.ContainsKey(marketId))
                    {
                        waitingforprices.Remove(marketId);
                    }
                }
                // The grid is rebuilt right away from the cached dictionaries, without waiting for
                // the threads just started.
                this.selectionsGrid.Rows.Clear();
                this.ShowSelectionPrices(marketId);
                this.selectionsGrid.Enabled = enabled;
                if (this.tabControl1.SelectedIndex != 1)
                {
                    this.tabControl1.SelectTab(1);
                }
                // highlightid is compared as text with each SelectionID cell, so an id of 0 would
                // match the Book % row.
                if (highlightid.HasValue)
                {
                    foreach (DataGridViewRow obj in (IEnumerable)this.selectionsGrid.Rows)
                    {
                        if (obj.Cells["SelectionID"].Value.ToString() == highlightid.ToString())
                        {
                            obj.DefaultCellStyle.BackColor = Color.Yellow;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Writes one line per ticked race to bets.txt, then has UpdateActiveRacesSelections add
        /// the runner lines. The file holds exactly the current state after each change.
        /// </summary>
        private void UpdateActiveRaces()
        {
            try
            {
                // Opened with append set to false, so the old file is truncated. This must happen
                // before the runner lines are appended.
                StreamWriter streamWriter = new StreamWriter("bets.txt", false);
                for (int i = 0; i < this.mainGrid.Rows.Count; i++)
                {
                    DataGridViewRow dataGridViewRow = this.mainGrid.Rows[i];
                    dataGridViewRow.Cells["active"].Style.BackColor = Color.White;
                    // A race line is four quoted fields separated by semicolons, and its fourth
                    // field is a single space. ReadActiveRaces trims that space to empty and so
                    // treats the line as a ticked race rather than a runner.
                    if (dataGridViewRow.Cells["active"].Value != null)
                    {
                        streamWriter.Write(string.Format("\"{0}\";\"{1}\";\"{2}\";\"{3}\"\n", new object[]
                        {
                            dataGridViewRow.Cells["marketId"].Value,
                            dataGridViewRow.Cells["marketName"].Value,
                            dataGridViewRow.Cells["startTime"].Value,
                            " "
                        }));
                    }
                }
                streamWriter.Close();
                // Runs after Close, so the runner lines land after the race lines in the same
                // file.
                this.UpdateActiveRacesSelections();
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Appends one line to bets.txt per chosen runner. Each line repeats the race's id, name
        /// and start time, with the runner id as the fourth field. Races that have chosen runners
        /// but no tick get a light blue tick cell.
        /// </summary>
        private void UpdateActiveRacesSelections()
        {
            try
            {
                // Append mode keeps the race lines that UpdateActiveRaces has just written.
                StreamWriter streamWriter = new StreamWriter("bets.txt", true);
                for (int i = 0; i < this.mainGrid.Rows.Count; i++)
                {
                    DataGridViewRow dataGridViewRow = this.mainGrid.Rows[i];
                    // Every tick cell is reset to white first, so only races with runners still
                    // chosen end up blue.
                    dataGridViewRow.Cells["active"].Style.BackColor = Color.White;
                    if (dataGridViewRow.Cells["marketId"].Value != null)
                    {
                        int key = int.Parse(dataGridViewRow.Cells["marketId"].Value.ToString());
                        if (Form1.selectionsToPlace.ContainsKey(key))
                        {
                            // flag3 stays true while no runner line has been written. An empty
                            // list, as left by clearing a race in mainGrid_CellContentClick,
                            // leaves the race white.
                            bool flag3 = true;
                            foreach (int num in Form1.selectionsToPlace[key])
                            {
                                streamWriter.Write(string.Format("\"{0}\";\"{1}\";\"{2}\";\"{3}\"\n", new object[]
                                {
                                    dataGridViewRow.Cells["marketId"].Value,
                                    dataGridViewRow.Cells["marketName"].Value,
                                    dataGridViewRow.Cells["startTime"].Value,
                                    num.ToString()
                                }));
                                flag3 = false;
                            }
                            // A ticked race stays white even when it has runner lines.
                            if (!flag3 && dataGridViewRow.Cells["active"].Value == null)
                            {
                                dataGridViewRow.Cells["active"].Style.BackColor = Color.LightSkyBlue;
                            }
                        }
                    }
                }
                streamWriter.Close();
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Restores ticks and chosen runners from bets.txt into the races grid and
        /// selectionsToPlace. A missing file leaves everything unchanged.
        /// </summary>
        private void ReadActiveRaces()
        {
            try
            {
                string text = "";
                if (File.Exists("bets.txt"))
                {
                    StreamReader streamReader = new StreamReader("bets.txt");
                    text = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                else
                {
                    return;
                }
                // Each parsed row is expected to hold marketId, marketName, startTime and a fourth
                // field that is blank for a race line or a runner id for a runner line.
                DataTable dataTable = Utilities.ParseCSV(text);
                // Every file line is checked against every grid row. An empty races grid therefore
                // loads no chosen runners at all.
                for (int i = 0; i < this.mainGrid.Rows.Count; i++)
                {
                    this.mainGrid.Rows[i].Cells["active"].Style.BackColor = Color.White;
                    for (int j = 0; j < dataTable.Rows.Count; j++)
                    {
                        // Runner line: for a line of market 123 with fourth field "45", 45 is
                        // added to selectionsToPlace[123], and the row of market 123 is painted
                        // light blue.
                        if (dataTable.Rows[j].ItemArray.Length >= 4 && dataTable.Rows[j].ItemArray[3].ToString().Trim() != "")
                        {
                            int key = int.Parse(dataTable.Rows[j].ItemArray[0].ToString());
                            if (key == int.Parse(this.mainGrid.Rows[i].Cells["marketId"].Value.ToString()))
                            {
                                this.mainGrid.Rows[i].Cells["active"].Style.BackColor = Color.LightSkyBlue;
                            }
                            // This runs once per grid row for the same line, so the Contains check
                            // below keeps a runner id from being added more than once.
                            if (!Form1.selectionsToPlace.ContainsKey(key))
                            {
                                Form1.selectionsToPlace.Add(key, new List<int>());
                            }
                            int item = int.Parse(dataTable.Rows[j].ItemArray[3].ToString());
                            if (!Form1.selectionsToPlace[key].Contains(item))
                            {
                                Form1.selectionsToPlace[key].Add(item);
                            }
                        }
                        else
                        {
                            // Race line: a blank fourth field ticks the active cell of the row
                            // whose marketId matches the first field.
                            if (this.mainGrid.Rows[i].Cells["marketId"].Value != null && this.mainGrid.Rows[i].Cells["marketId"].Value.Equals(dataTable.Rows[j].ItemArray[0].ToString()))
                            {
                                this.mainGrid.Rows[i].Cells["active"].Value = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Puts the columns in the order of gridcolumns, which the code's column indexes follow,
        /// adding those that the race file does not hold (the market info and P/L cells show an
        /// image beside their text), and indexes the rows and their start time, exchange and
        /// number of winners by market.
        /// </summary>
        private void mainGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Only a DataTable source, either direct or behind a DataView, with a marketId column
            // is handled. Any other binding leaves the grid untouched.
            DataTable table = mainGrid.DataSource as DataTable ?? (mainGrid.DataSource as DataView)?.Table;
            if (table == null || !table.Columns.Contains("marketId"))
                return;
            // Names match without regard to case. A column found at the wrong index is removed and
            // reinserted at index i. A new column has Index -1, so it is always inserted. If
            // marketId is found at index 3 but listed second in gridcolumns, it ends up at index
            // 1.
            for (int i = 0; i < gridcolumns.Count; i++)
            {
                DataGridViewColumn column = mainGrid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => string.Equals(c.Name, gridcolumns[i], StringComparison.OrdinalIgnoreCase));
                // marketInfo and pl get TextAndImageCell cells; every other added column gets a
                // plain text cell.
                if (column == null)
                    column = new DataGridViewColumn(gridcolumns[i] == "marketInfo" || gridcolumns[i] == "pl" ? new TextAndImageCell() : new DataGridViewTextBoxCell()) { Name = gridcolumns[i], HeaderText = gridcolumns[i] };
                else if (column.Index != i)
                    mainGrid.Columns.Remove(column);
                if (column.Index != i)
                    mainGrid.Columns.Insert(i, column);
            }
            // rowsmap is rebuilt from scratch on each binding. The three races_ maps are keyed by
            // the id as text and are only overwritten per id, never cleared.
            rowsmap = new Dictionary<int, DataGridViewRow>();
            foreach (DataGridViewRow row in mainGrid.Rows)
            {
                string id = row.Cells["marketId"].Value.ToString();
                DateTime start = DateTime.Parse(row.Cells["startTime"].Value.ToString(), culture_GB);
                int winners;
                rowsmap[int.Parse(id)] = row;
                // Start times are parsed with the GB culture, the same culture
                // mainGrid_CellContentClick uses for this cell.
                races_time[id] = start;
                races_exchanges[id] = row.Cells["exchange"].Value.ToString();
                // A numberOfWinners value that is not a whole number counts as one winner.
                races_numberofwinners[id] = int.TryParse(row.Cells["numberOfWinners"].Value.ToString(), out winners) ? winners : 1;
                // An empty marketInfo is filled with "[]", then the start time as the culture's
                // month-day form and HH:mm, then " GMT ", then the market name. Any "dd:dd" or
                // "dd.dd" time in the name is stripped first, so "14:30 Ascot Handicap" becomes
                // "Ascot Handicap".
                if (row.Cells["marketInfo"].Value == null)
                    row.Cells["marketInfo"].Value = "[]" + start.ToString("M", culture_GB) + " " + start.ToString("HH:mm", culture_GB) + " GMT " + System.Text.RegularExpressions.Regex.Replace(row.Cells["marketName"].Value.ToString(), @"\d\d[:.]\d\d", "").Trim();
            }
        }

        /// <summary>
        /// Forwards the reload button click to ReloadRaces with its argument set to false.
        /// </summary>
        private void Reload_Click(object sender, EventArgs e)
        {
            ReloadRaces(false);
        }
    }
}
