/*
 * Runs the main window's startup. It hides the form, may show the login dialog, and sets the
 * nullable betfair flag from the EXCHANGE setting. It then loads the day's races file into the
 * grids while a splash thread shows progress. Next it starts background threads and System.Timers
 * timers for heartbeat, results, clock, server status, opening prices and optional NTP sync, and
 * shows the form again. betfair, relive and selected_date steer the file names, price columns and
 * stake minimums in the helpers below, so they must be set before ReadRacesFromFile and
 * ReadMapping run.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO.Compression;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using System.Threading;
using Newtonsoft.Json;
using BetBot.betfair.GlobalService;
using BetBot.Utils;
using BetBot.Utils.Pipe;
using CSharpAPI5.Utils;

using BetBot;


namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
        #region internals
        /// <summary>
        /// Load handler that runs the whole startup sequence in a fixed order. An exception
        /// anywhere in the body goes to Utilities.Exc and the remaining steps are skipped, so the
        /// form stays hidden if the failure comes before Visible is set back to true.
        /// </summary>
        void Form1_Load(object sender, EventArgs e)
        {
            // The form stays hidden while the login dialog and the splash are up, and is shown
            // again only after CloseSplash near the end.
            Form1.GetThisForm().Visible = false;
            api_time = Utilities.ToBST(DateTime.Now);
            // api_time_diff is the offset passed to Utilities.GetLocalTime wherever a local clock
            // or tooltip time is built below. It is taken from two successive BST readings.
            api_time_diff = api_time.Subtract(Utilities.ToBST(DateTime.Now));
            // Grid data errors go to mainGrid_DataError instead of the DataGridView default error
            // dialog.
            mainGrid.DataError += mainGrid_DataError;
            try
            {
                l_trapssequence.Visible = true;
                trapssequence.Visible = true;
                Text = " :: BetBotPRO ::  ";

                // With the RELIVE property set to "1", the login dialog is skipped and loginStatus
                // is forced to OK just after the dialog block.
                bool showLoginForm = true;
                if (Utilities.GetProperty("RELIVE") == "1")
                {
                    showLoginForm = false;
                }
                // betfair is three-valued: true for Betfair only, false for Betdaq only, null for
                // both. An EXCHANGE value outside these three leaves it as it was.
                if (BetBot.Settings1.Default.EXCHANGE == "BETFAIR")
                {
                    betfair = true;
                }
                else if(BetBot.Settings1.Default.EXCHANGE == "BETDAQ")
                {
                    betfair = false;
                }
                else if (BetBot.Settings1.Default.EXCHANGE == "BOTH")
                {
                    betfair = null;
                }

                // The dialog is shown only when loginStatus is not already OK, so an earlier
                // successful login skips it.
                if (showLoginForm && loginStatus != BetBot.betfair.GlobalService.LoginErrorEnum.OK)
                {
                    loginForm = new frmLogin();
                    // Betfair-only mode shrinks the dialog by 70 pixels. Every mode except
                    // Betdaq-only shows the server status row, which UpdateServerStatus fills
                    // before the dialog opens.
                    if (betfair == true)
                    {
                        loginForm.Height -= 70;
                    }
                    if (betfair == false)
                    {
                        loginForm.label_servicestatus.Visible = false;
                        loginForm.serverstatus.Visible = false;
                    }
                    else
                    {
                        loginForm.label_servicestatus.Visible = true;
                        loginForm.serverstatus.Visible = true;
                    }
                    UpdateServerStatus(null, null);
                    // ShowDialog blocks until the dialog closes. Success is judged by loginStatus
                    // afterwards, not by the returned DialogResult.
                    DialogResult result1 = loginForm.ShowDialog();
                    if (loginStatus != BetBot.betfair.GlobalService.LoginErrorEnum.OK)
                    {
                        // A failed login closes the form and ends the process at once with exit
                        // code 0.
                        Close();
                        Environment.Exit(0);

                    }

                    SelectedInstance = loginForm.SelectedInstance;

                    // With no instance chosen, or with the CreateNewInstance entry chosen,
                    // Application.Exit is called.
                    if (SelectedInstance == null || SelectedInstance is CreateNewInstance)
                    {
                        Application.Exit();
                    }

                    bottitle.InstanceName = SelectedInstance.Name;

                    loginForm.Close();
                }
                if (showLoginForm == false)
                {
                    loginStatus = BetBot.betfair.GlobalService.LoginErrorEnum.OK;
                }

                int wsize_height;
                int wsite_width;
                bool maximize = false;
                // The saved size is applied only when both WINDOW_SIZE_HEIGHT and
                // WINDOW_SIZE_WIDTH parse as integers. Otherwise maximize is set, and it is
                // applied after the form becomes visible.
                if (Int32.TryParse(Utilities.readProperty("WINDOW_SIZE_HEIGHT"), out wsize_height) && Int32.TryParse(Utilities.readProperty("WINDOW_SIZE_WIDTH"), out wsite_width))
                {
                    Height = wsize_height;
                    Width = wsite_width;
                }
                else
                {
                    maximize = true;
                }

                Visible = false;
                // The splash runs on its own thread. Progress text reaches it through
                // IncreaseProgressBar inside Invoke, and CloseSplash ends it just before the form
                // is shown.
                Thread splashthread = new Thread(new ThreadStart(DoSplash));
                splashthread.Start();

                Pipe.Form = this;
                // The version string gets the suffix _BF or _BQ. In both-exchanges mode it keeps
                // no suffix.
                if (betfair == true)
                {
                    BetBot.Settings1.Default.BOT_VERSION += "_BF";
                }
                else if (betfair == false)
                {
                    BetBot.Settings1.Default.BOT_VERSION += "_BQ";
                }

                // instanceId is the start time as HH:mm:ss in the en-GB culture, for example
                // 14:05:09.
                instanceId = Now().ToString("HH:mm:ss", culture_GB);

                string selected_date_str = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");

                // relive must be set before ReadRacesFromFile runs, because that method uses it to
                // prefix the file path and to filter rows.
                if (Utilities.GetProperty("RELIVE") == "1")
                {
                    relive = true;
                }

                // SendHeartBeat runs on a thread whose IsBackground is not set, unlike the bet
                // history and NTP threads further down.
                Thread thread2 = new Thread(SendHeartBeat);
                thread2.Start();

                // Betdaq-only mode loads the odds ladder from the read-only agent before any
                // prices are displayed.
                if (betfair == false)
                {
                    ladder = _readonlyAgent.GetOddsLadder();
                }

                // Load already runs on the UI thread, so each Invoke here runs its progress update
                // directly before startup continues.
                Invoke(new MethodInvoker(delegate
                    {
                        IncreaseProgressBar("Saving state ...");
                    }));

                // SHOW_PRICES is read from the setting's default value, not the saved user value.
                // With "1", the Betfair columns are shown in Betfair or both mode and the Betdaq
                // columns in Betdaq or both mode. Any other value hides all four.
                if (Settings1.Default.Properties["SHOW_PRICES"].DefaultValue.ToString() == "1")
                {
                    if (betfair == true || betfair == null)
                    {
                        selectionsGrid.Columns["bf_back"].Visible = true;
                        selectionsGrid.Columns["bf_lay"].Visible = true;
                    }
                    if (betfair == false || betfair == null)
                    {
                        selectionsGrid.Columns["bq_back"].Visible = true;
                        selectionsGrid.Columns["bq_lay"].Visible = true;
                    }
                }
                else
                {
                    selectionsGrid.Columns["bf_back"].Visible = false;
                    selectionsGrid.Columns["bf_lay"].Visible = false;
                    selectionsGrid.Columns["bq_back"].Visible = false;
                    selectionsGrid.Columns["bq_lay"].Visible = false;
                }

                // With no logged-in user name, currency falls back to GBP before the minimum stake
                // lookup below.
                if (LoginTask.username == null)
                {
                    currency = "GBP";
                }

                // In Betfair-only mode the minimums come from the exchange currency list. The
                // entry whose code matches currency, ignoring case, sets minimumStake,
                // minimumBSPLayLiability and the tooltip on both funds labels.
                if (betfair == true)
                {
                    GetAllCurrenciesTask task1 = new GetAllCurrenciesTask();
                    task1.PerformTask();
                    if (task1.resp != null)
                    {
                        foreach (CurrencyV2 cur in task1.resp.currencyItems)
                        {
                            if (cur.currencyCode.ToLower() == currency.ToLower())
                            {
                                minimumStake = (double)cur.minimumStake;
                                minimumBSPLayLiability = (double)cur.minimumBSPLayLiability;
                                string toolTiptext = "Currency: " + cur.currencyCode + "\n" +
                                    "Minimum bet size: " + Utilities.ShowWithCurrency(minimumStake, currency) + "\n" +
                                    "Minimum BSP Lay liability: " + Utilities.ShowWithCurrency(minimumBSPLayLiability, currency);
                                toolTip1.SetToolTip(accountFunds, toolTiptext);
                                toolTip1.SetToolTip(accountFundsAU, toolTiptext);
                            }
                        }
                    }
                    else
                    {
                        // With no response, a fixed per-currency table sets only minimumStake, and
                        // unlisted codes get 2. For example, HKD gives 25. minimumBSPLayLiability
                        // keeps its earlier value in this branch.
                        if (currency.Equals("GBP"))
                        {
                            minimumStake = 2;
                        }
                        else if (currency.Equals("EUR"))
                        {
                            minimumStake = 2;
                        }
                        else if (currency.Equals("USD"))
                        {
                            minimumStake = 4;
                        }
                        else if (currency.Equals("HKD"))
                        {
                            minimumStake = 25;
                        }
                        else if (currency.Equals("AUD"))
                        {
                            minimumStake = 6;
                        }
                        else if (currency.Equals("CAD"))
                        {
                            minimumStake = 6;
                        }
                        else if (currency.Equals("DKK"))
                        {
                            minimumStake = 30;
                        }
                        else if (currency.Equals("NOK"))
                        {
                            minimumStake = 30;
                        }
                        else if (currency.Equals("SEK"))
                        {
                            minimumStake = 30;
                        }
                        else
                        {
                            minimumStake = 2;
                        }
                    }
                }

                // ShowSymbol appends the currency symbol to the label, so currency has to be
                // settled by this point.
                stake_liability.Text = stake_liability.Text + " " + ShowSymbol();

                // initial_stake records next_stake_bet only after InitilizeSettings has loaded the
                // settings.
                InitilizeSettings();
                initial_stake = (double)next_stake_bet;

                if (LoginTask.username != null)
                {
                    L_USERNAME.Text = LoginTask.username.ToString();
                }

                Invoke(new MethodInvoker(delegate
                {
                    IncreaseProgressBar("Reading races from file ...");
                }));

                // ReadRacesFromFile returns null on any exception. In that case the grids below
                // are left unbound and the rest of startup still goes on.
                DataTable dt = ReadRacesFromFile(false);
                // In both-exchanges mode ExchangesMapping.Map runs first, then ReadMapping fills
                // the market and selection maps from the day's mapping file.
                if (betfair == null)
                {
                    ExchangesMapping.Map();
                    ReadMapping();
                }

                Invoke(new MethodInvoker(delegate
                {
                    IncreaseProgressBar("Initialize forms ...");
                }));

                // The grids are bound only when the parsed table has at least two columns.
                // Otherwise they stay unbound and startup continues.
                if (dt != null && dt.Columns.Count >= 2)
                {
                    // InitializeDataTable renames the columns by position, so the startTime name
                    // exists before ChangeToSortableDate and the sort use it.
                    InitializeDataTable(dt);

                    Utilities.ChangeToSortableDate(ref dt, "startTime", true);

                    dt.DefaultView.Sort = "startTime asc";

                    // mainGrid binds to the sorted view and mainGrid2 to the underlying table, so
                    // only mainGrid shows rows in startTime order.
                    mainGrid.DataSource = dt.DefaultView;
                    mainGrid2.DataSource = dt.DefaultView.Table;

                    mainGrid2_ReFormat(mainGrid2);

                    mainGrid_reformat_times();
                    ReadActiveRaces();

                    selectionsGrid.Visible = true;
                    InitSelectionsGrid();

                    // The selections grid is painted for the first selected row only when its
                    // MarketID cell has a value. That value must parse as an integer.
                    if((mainGrid.SelectedRows.Count >0) && (mainGrid.SelectedRows[0].Cells["MarketID"].Value!=null))
                        RePaintSelectionsGrid(Int32.Parse(mainGrid.SelectedRows[0].Cells["MarketID"].Value.ToString()), true);
                }

                // Result.SourcesName needs at least four entries for these labels. The four source
                // checkboxes start hidden, and only source 1 starts checked.
                source0_results.Text = Result.SourcesName[0];
                source1_results.Text = Result.SourcesName[1];
                source2_results.Text = Result.SourcesName[2];
                source3_results.Text = Result.SourcesName[3];


                source0_results.Visible = false;
                source1_results.Visible = false;
                source2_results.Visible = false;
                source3_results.Visible = false;

                use_quick_results.Visible = false;

                source0_results.CheckState = CheckState.Unchecked;
                source1_results.CheckState = CheckState.Checked;
                source2_results.CheckState = CheckState.Unchecked;
                source3_results.CheckState = CheckState.Unchecked;
                use_quick_results.CheckState = CheckState.Unchecked;

                // Runs the stake plan selection handler once, so its effects apply at startup
                // without any user change.
                C_Stake_Plans_SelectedIndexChanged(null, null);

                Invoke(new MethodInvoker(delegate
                {
                    IncreaseProgressBar("Reading previous logs ...");
                }));

                // The legend panels take the same colours the grids use for active, suspended,
                // placed-bet and opening-price rows.
                panel_active.BackColor = ColorActive;
                panel_suspended.BackColor = ColorSuspended;
                panel_placedbet.BackColor = ColorPlacedBet;
                panel_openingprice.BackColor = ColorOpeningPrice;

                ToolTip tooltipSmile = new ToolTip();

                // A TIMEZONE of "-1" is replaced with the index of the system's standard zone name
                // in TimeZoneNames, searched from the end. If that name is absent, 34 is used when
                // the list is long enough to hold that index, else 0. The index is then saved, so
                // this runs only until a value is stored.
                if (Utilities.GetProperty("TIMEZONE") == "-1")
                {
                    int tz = Array.LastIndexOf(TORDENEX.Utils.TimeZoneInformation.TimeZoneNames, System.TimeZone.CurrentTimeZone.StandardName);
                    if (tz == -1)
                    {
                        if (TORDENEX.Utils.TimeZoneInformation.TimeZoneNames.Length > 34)
                        {
                            tz = 34;
                        }
                        else
                        {
                            tz = 0;
                        }
                    }
                    Utilities.writeProperties(new Dictionary<string, string>() { { "TIMEZONE", (tz.ToString()) } }, true);
                }

                DateTime local_now = Utilities.GetLocalTime(Utilities.ToBST(DateTime.Now),(api_time_diff));
                string simple_date = local_now.ToString("M", culture_GB) + " " + local_now.ToString("HH:mm");
                string timezoname = TORDENEX.Utils.TimeZoneInformation.GetTimeZone(TORDENEX.Utils.TimeZoneInformation.TimeZoneNames[int.Parse(Utilities.GetProperty("TIMEZONE"))]).DisplayName;
                // The zone display name is cut after its first ")". For example, "(UTC+00:00)
                // Dublin, Edinburgh" gives "(UTC+00:00)", and a name with no ")" gives an empty
                // string.
                string date_to_use = simple_date + "\n" + timezoname.Substring(0, timezoname.IndexOf(")") + 1);
                // Debug lines go to a file named from Utilities.GetWeekNumber, so a new file
                // starts each week.
                Utilities.write("\n" + date_to_use, "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");

                // Saved results are restored before ReadLogs reads the earlier logs.
                RestoreSavedResults(null);

                ReadLogs();

                Invoke(new MethodInvoker(delegate
                {
                    IncreaseProgressBar("Starting timers ...");
                }));

                // The event is wired before the first direct call, so later raisers of
                // RestartOnTimeThreadEvent reach the same handler.
                RestartOnTimeThreadEvent += OnRestartOnTimeThread;
                OnRestartOnTimeThread();

                // OnTimer gets its own STA thread. The apartment state has to be set before Start,
                // and IsBackground lets the process exit without waiting for the thread.
                thread = new Thread(OnTimer);
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();

                Utilities.write("\nbefore networkcounters \n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
                // With networkcounters on, performanceTimer_Elapsed fires every 3,000 ms and
                // starts a fresh thread for each CPU reading.
                if (networkcounters)
                {
                    Utilities.write("\n1 networkcounters \n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
                    performanceTimer = new System.Timers.Timer();
                    performanceTimer.Elapsed += new System.Timers.ElapsedEventHandler(performanceTimer_Elapsed);
                    performanceTimer.Interval = 3000;
                    performanceTimer.Start();
                    Utilities.write("\n2 networkcounters \n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
                }

                Utilities.write("\n1 pipestatus \n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
                // The pipe status is checked every 5,000 ms, plus once right away so the status
                // does not wait for the first tick.
                pipestatusTimer = new System.Timers.Timer();
                pipestatusTimer.Elapsed += new System.Timers.ElapsedEventHandler(pipestatus_Elapsed);
                pipestatusTimer.Interval = 5000;
                pipestatusTimer.Start();
                pipestatus_Elapsed(null, null);

                Utilities.write("\n2 pipestatus \n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");

                // One results pass runs now, before timerFiveMinute below is started.
                OnTimerFiveMinute(null, null);

                // Outside simulation mode, two background threads each fetch bet history. Both
                // pass -99 as the first argument, one with 1 and one with 2 as the second.
                if (Utilities.GetProperty("SIMULATION_MODE") != "1")
                {
                    IApiTask task2 = new GetBetHistoryTask(-99, 1);
                    Thread thread3 = new Thread(new ThreadStart(task2.PerformTask));
                    thread3.IsBackground = true;
                    thread3.Start();

                    IApiTask task3 = new GetBetHistoryTask(-99, 2);
                    Thread thread4 = new Thread(new ThreadStart(task3.PerformTask));
                    thread4.IsBackground = true;
                    thread4.Start();

                }

                // The NTP label starts with the system exclamation icon.
                Image img = System.Drawing.Bitmap.FromHicon(System.Drawing.SystemIcons.Exclamation.Handle);
                l_ntpsync.Image = img;
                // Unless USE_NTPSYNC is "0", NTP sync runs every 1,200,000 ms (20 minutes), plus
                // once now on a background thread.
                if (Utilities.GetProperty("USE_NTPSYNC") != "0")
                {
                    timerNtpSynch = new System.Timers.Timer();
                    timerNtpSynch.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerNtpSynch);
                    timerNtpSynch.Interval = 20 * 60 * 1000;
                    timerNtpSynch.Start();

                    Thread thread5 = new Thread(OnTimerNtpSynch);
                    thread5.IsBackground = true;
                    thread5.Start();
                }

                manualbet_error.Image = System.Drawing.Bitmap.FromHicon(System.Drawing.SystemIcons.Exclamation.Handle);

                todayDate = Now();

                // The server status refreshes every 300,000 ms and is also queried once now, so
                // the label is filled before the first tick.
                timerServerUpdate = new System.Timers.Timer();
                timerServerUpdate.Elapsed += new System.Timers.ElapsedEventHandler(UpdateServerStatus);
                timerServerUpdate.Interval = 300000; // every five mins
                timerServerUpdate.Start();
                UpdateServerStatus(null, null);

                timerOneSecond = new System.Timers.Timer();
                timerOneSecond.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerOneSecond);
                timerOneSecond.Interval = 1000;
                timerOneSecond.Start();

                // OnTimerClock runs once before its 10,000 ms timer starts, so the clock shows at
                // once.
                OnTimerClock(null, null);
                timerClock = new System.Timers.Timer();
                timerClock.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerClock);
                timerClock.Interval = 10000;
                timerClock.Start();

                // The opening prices are gathered each minute of the 10:00 hour; GetOpeningPrices
                // stops this timer while it asks for them.
                timer = new System.Timers.Timer();
                timer.Elapsed += delegate { GetOpeningPrices(); };
                timer.Interval = 60000;
                timer.Start();

                timerFiveMinute = new System.Timers.Timer();
                timerFiveMinute.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerFiveMinute);
                // The results interval is SECONDS_GET_RESULTS seconds times 5, or times 1 in
                // simulation mode, in milliseconds, parsed in en-GB format. For example, 60 gives
                // 300,000 ms normally and 60,000 ms in simulation. Relive mode polls every 1,000
                // ms.
                if (!relive)
                {
                    timerFiveMinute.Interval = (double.Parse(BetBot.Settings1.Default["SECONDS_GET_RESULTS"].ToString(), culture_GB) * (BetBot.Settings1.Default.SIMULATION_MODE == "1" ? 1 : 5) * 1000);
                }
                else
                {
                    timerFiveMinute.Interval = 1000;
                }
                timerFiveMinute.Start();


                Invoke(new MethodInvoker(delegate
                {
                    IncreaseProgressBar("Opening form ...");
                }));


                // The splash closes on the UI thread before the form is made visible again.
                Invoke(new MethodInvoker(CloseSplash));
                Visible = true;
                // Maximized only once shown again: under Mono, without a window manager, a form
                // maximized while hidden never appears.
                if (maximize)
                {
                    WindowState = System.Windows.Forms.FormWindowState.Maximized;
                }

                // Pipe.Form is set a second time now that the form is visible, and ResultsManager
                // is created with this form.
                Pipe.Form = this;
                ResultsManager.CreateManager(this);

                // Each line of scenarios.txt is tab-separated with a scenario file name first, and
                // rl_scenario holds the current name. The loop stops when ReadLine returns null.
                if (relive && File.Exists("scenarios.txt"))
                {
                    StringReader scenarios = new StringReader(new StreamReader("scenarios.txt").ReadToEnd());
                    while (scenarios != null)
                    {
                        String scenarioline = scenarios.ReadLine();
                        if (scenarioline == null) { break; }
                        string[] scenariocols = scenarioline.Split('\t');
                        rl_scenario = scenariocols[0];

                        // If the scenario name plus ".res" exists, each non-blank second column in
                        // it is added once to rl_sc_with_results. Lines with a single column are
                        // skipped.
                        if (File.Exists(scenariocols[0] + ".res"))
                        {
                            StringReader rl_results = new StringReader(File.ReadAllText(scenariocols[0] + ".res"));
                            while (rl_results != null)
                            {
                                String rslt_res_line = rl_results.ReadLine();
                                if (rslt_res_line == null) { break; }
                                string[] rslt_cols = rslt_res_line.Split('\t');
                                if (rslt_cols.Length >1 && rslt_cols[1].Trim() != "" && !rl_sc_with_results.Contains(rslt_cols[1]))
                                {
                                    rl_sc_with_results.Add(rslt_cols[1]);
                                }
                            }
                            rl_results.Close();
                        }

                        //set files
                        File.Copy(scenariocols[0], "Init.strategy", true);
                        File.Copy(scenariocols[0], "properties.conf", true);
                        File.Copy(scenariocols[0], "First.strategy", true);
                        
                        // By now the scenario file has been copied over Init.strategy,
                        // properties.conf and First.strategy, replacing any existing copies.
                        // MoveToNext is then called once per scenario line.
                        MoveToNext();
                    }
                    scenarios.Close();
                }

                // Recurse starts as null so the lambda can call itself. It descends only into
                // GroupBox, TabControl and TabPage children. Every ComboBox it reaches, including
                // those directly on the form, gets UnFocus, so closing a drop-down returns focus
                // to mainGrid.
                Action<Control> Recurse = null;
                Recurse = (Control parent) =>
                {
                    foreach (Control child in parent.Controls)
                    {
                        if (child is GroupBox ||
                            child is TabControl ||
                            child is TabPage
                            )
                        {
                            Recurse(child);
                        }

                        if (child is ComboBox)
                        {
                            ((ComboBox)child).DropDownClosed += new EventHandler(UnFocus);
                        }

                    }
                };

                Recurse(this);


                // Startup ends with the first tab selected.
                tabControl1.SelectTab(0);
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Suspends one result source for 20 seconds. It stops that source's downloads, unchecks
        /// its box in red and shows the resume time in a tooltip, and a one-shot timer then checks
        /// the box again. Only 0 to 3 map to a checkbox.
        /// </summary>
        public void DisableResultSource(int resultsource)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            CheckBox checkbox = null;
            if(resultsource == 0)
            {
                checkbox = source0_results;
            }
            else if (resultsource == 1)
            {
                checkbox = source1_results;
            }
            else if (resultsource == 2)
            {
                checkbox = source2_results;
            }
            else if (resultsource == 3)
            {
                checkbox = source3_results;
            }

            // The timer is started inside Invoke, so this Windows Forms timer ticks on the UI
            // thread's message loop. The timer and checkbox point to each other through Tag.
            MethodInvoker disable = delegate
            {
                BetBot.ResultsManager.StopDownloading(resultsource);
                checkbox.Checked = false;
                checkbox.ForeColor = System.Drawing.Color.Red;
                timer.Tag = checkbox;
                checkbox.Tag = timer;
                timer.Interval = (int)TimeSpan.FromSeconds(20).TotalMilliseconds;
                // The resume time adds the 20,000 ms interval to the offset. For example, a call
                // at 14:05:00 local shows 14:05:20.
                DateTime tkDate = CSharpAPI5.Utils.Utilities.GetLocalTime(Utilities.ToBST(DateTime.Now), (api_time_diff.Add(TimeSpan.FromMilliseconds(timer.Interval))));
                resultsource_tooltip.SetToolTip(checkbox, "The result source is suspended until " + tkDate.ToString("HH:mm:ss"));
                // On the first tick the timer stops and disposes itself. It then finds its
                // checkbox through Tag, clears the tooltip and checks the box again.
                timer.Tick += delegate (object o, EventArgs e)
                {
                    System.Windows.Forms.Timer autoTimer = o as System.Windows.Forms.Timer;
                    autoTimer.Stop();
                    autoTimer.Dispose();
                    CheckBox checkbox1 = autoTimer.Tag as CheckBox;
                    resultsource_tooltip.SetToolTip(checkbox1, null);
                    checkbox1.Checked = true;
                };
                timer.Start();
            };
            Invoke(disable);
        }

        /// <summary>
        /// Each tick starts a new thread that gets the current process for the CPU reading, so a
        /// slow reading does not hold up the timer.
        /// </summary>
        void performanceTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(GetCPUPercentage));
            thread.Start(Process.GetCurrentProcess());
        }

        /// <summary>
        /// Like performanceTimer_Elapsed, each tick hands the current process to PipeStatus on a
        /// new thread.
        /// </summary>
        void pipestatus_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(PipeStatus));
            thread.Start(Process.GetCurrentProcess());
        }

        /// <summary>
        /// Attached to every ComboBox's DropDownClosed, so focus leaves the combo and goes back to
        /// the main grid.
        /// </summary>
        public void UnFocus(Object sender, EventArgs args)
        {
            mainGrid.Focus();
        }

        /// <summary>
        /// Renames the first seven columns by position, setting both Caption and ColumnName. A
        /// table with fewer columns renames only those it has. Column 3 is named favourite with the
        /// caption Selection. Exceptions go to Utilities.Exc.
        /// </summary>
        private void InitializeDataTable(DataTable dt)
        {
            try
            {
                if (dt.Columns.Count > 0)
                {
                    dt.Columns[0].Caption = "MarketId";
                    dt.Columns[0].ColumnName = "marketId";
                }
                if (dt.Columns.Count > 1)
                {
                    dt.Columns[1].Caption = "MarketName";
                    dt.Columns[1].ColumnName = "marketName";
                }
                if (dt.Columns.Count > 2)
                {
                    dt.Columns[2].Caption = "StartTime";
                    dt.Columns[2].ColumnName = "startTime";
                }
                if (dt.Columns.Count > 3)
                {
                    dt.Columns[3].Caption = "Selection";
                    dt.Columns[3].ColumnName = "favourite";
                }
                if (dt.Columns.Count > 4)
                {
                    dt.Columns[4].Caption = "Event Type";
                    dt.Columns[4].ColumnName = "eventtype";
                }
                if (dt.Columns.Count > 5)
                {
                    dt.Columns[5].Caption = "Exchange";
                    dt.Columns[5].ColumnName = "exchange";
                }
                if (dt.Columns.Count > 6)
                {
                    dt.Columns[6].Caption = "NumberOfWinners";
                    dt.Columns[6].ColumnName = "numberOfWinners";
                }

            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Fills the exchange id maps from the mapping file for selected_date, read as CSV.
        /// </summary>
        private void ReadMapping()
        {
            try
            {
                string fileContent = "";
                // The file name is mapping plus the eight-digit year, month and day. A missing
                // file leaves the content empty for ParseCSV.
                string date = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                string fileName = "mapping" + date + ".txt";
                if (File.Exists(fileName))
                {
                    StreamReader sr = new StreamReader(fileName);
                    fileContent = sr.ReadToEnd();
                    sr.Close();
                }
                DataTable dt1 = Utilities.ParseCSV(fileContent);

                // Only the two market maps are cleared, and selectionsMap keeps entries from
                // earlier calls.
                marketsMap.Clear();
                marketsMap_rev.Clear();
                foreach (DataRow row in dt1.Rows)
                {
                    // Only rows with at least three fields count: kind, source id and target id.
                    if (row.ItemArray.Length > 2)
                    {
                        if (row.ItemArray[0].ToString() == "market")
                        {
                            // A market pair is added only when neither id is already a key, which
                            // keeps marketsMap and marketsMap_rev one-to-one. An id that is not an
                            // integer throws, and the catch leaves the maps as filled so far.
                            if (!marketsMap.ContainsKey(Int32.Parse(row.ItemArray[1].ToString())) && !marketsMap_rev.ContainsKey(Int32.Parse(row.ItemArray[2].ToString())))
                            {
                                marketsMap.Add(Int32.Parse(row.ItemArray[1].ToString()), Int32.Parse(row.ItemArray[2].ToString()));
                                marketsMap_rev.Add(Int32.Parse(row.ItemArray[2].ToString()), Int32.Parse(row.ItemArray[1].ToString()));
                            }
                        }
                        else if (row.ItemArray[0].ToString() == "selection")
                        {
                            // For selection rows, the first mapping seen for a source id wins.
                            if (!selectionsMap.ContainsKey(Int32.Parse(row.ItemArray[1].ToString())))
                            {
                                selectionsMap.Add(Int32.Parse(row.ItemArray[1].ToString()), Int32.Parse(row.ItemArray[2].ToString()));
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                CSharpAPI5.Utils.Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Returns the parsed races or matches table for selected_date, or null after logging any
        /// exception. As side effects it enables the horse and dog groups and sets the back or lay
        /// book controls.
        /// </summary>
        private DataTable ReadRacesFromFile(bool force_bq)
        {
            try
            {
                string fileContent = "";
                string date = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                string filename;
                // The Betfair name races{date}.txt is used in Betfair or both mode, and
                // races_bq{date}.txt in Betdaq mode or when force_bq is set.
                if (force_bq == false && (betfair == true || betfair == null))
                {
                    filename = "races" + date + ".txt";
                }
                else
                {
                    filename = "races_bq" + date + ".txt";
                }

                // Relive mode prefixes the RELIVE_DATA_DIR property to the file name.
                if (relive)
                {
                    filename = Utilities.GetProperty("RELIVE_DATA_DIR") + filename;
                }


                // When the MARKET setting's default value is "T", the matches file is read
                // instead. Its name is built fresh, without the relive prefix.
                if (Settings1.Default.Properties["MARKET"].DefaultValue.ToString() == "T")
                {
                    if (force_bq == false && (betfair == true || betfair == null))
                    {
                        filename = "matches" + date + ".txt";
                    }
                    else
                    {
                        filename = "matches_bq" + date + ".txt";
                    }

                    if (File.Exists(filename))
                    {
                        StreamReader sr = new StreamReader(filename);
                        fileContent += sr.ReadToEnd();
                        sr.Close();
                    }
                }
                else if (File.Exists(filename))
                {
                    StreamReader sr = new StreamReader(filename);
                    fileContent = sr.ReadToEnd();
                    sr.Close();
                }

                // With no file found, fileContent stays empty and is still passed to ParseCSV.
                DataTable dt1 = Utilities.ParseCSV(fileContent);

                // In relive mode, column 4 holds the event type and column 1 the market name. A
                // row is deleted when its type is H or G and the MARKET property is neither that
                // type nor "A". It is also deleted when its name has a region tag such as "(aus)"
                // that the REGION property does not contain, compared ignoring case.
                if (relive)
                {
                    string filter_market_type = Utilities.readProperty("MARKET");
                    string filter_market_region = Utilities.readProperty("REGION");
                    int i = 0;
                    if (dt1.Rows.Count > 1)
                    {
                        // i advances only when a row is kept. The filter runs only when the table
                        // has more than one row.
                        while (i < dt1.Rows.Count)
                        {
                            if (dt1.Rows[i].ItemArray[4].ToString() == "G" && filter_market_type != "G" && filter_market_type != "A")
                            {
                                dt1.Rows[i].Delete();
                            }
                            else if (dt1.Rows[i].ItemArray[4].ToString() == "H" && filter_market_type != "H" && filter_market_type != "A")
                            {
                                dt1.Rows[i].Delete();
                            }
                            else if (dt1.Rows[i].ItemArray[1].ToString().ToLower().Contains("(rsa)") && !filter_market_region.ToLower().Contains("rsa"))
                            {
                                dt1.Rows[i].Delete();
                            }
                            else if (dt1.Rows[i].ItemArray[1].ToString().ToLower().Contains("(aus)") && !filter_market_region.ToLower().Contains("aus"))
                            {
                                dt1.Rows[i].Delete();
                            }
                            else if (dt1.Rows[i].ItemArray[1].ToString().ToLower().Contains("(us)") && !filter_market_region.ToLower().Contains("us"))
                            {
                                dt1.Rows[i].Delete();
                            }
                            else if (dt1.Rows[i].ItemArray[1].ToString().ToLower().Contains("(fra)") && !filter_market_region.ToLower().Contains("fra"))
                            {
                                dt1.Rows[i].Delete();
                            }
                            else if (dt1.Rows[i].ItemArray[1].ToString().ToLower().Contains("(sin)") && !filter_market_region.ToLower().Contains("sin"))
                            {
                                dt1.Rows[i].Delete();
                            }
                            else if (dt1.Rows[i].ItemArray[1].ToString().ToLower().Contains("(uae)") && !filter_market_region.ToLower().Contains("uae"))
                            {
                                dt1.Rows[i].Delete();
                            }
                            else
                            {
                                i += 1;
                            }
                        }
                    }
                }

                // The group boxes are enabled only for event types present in column 4: H for the
                // horse group and G for the dogs group.
                enable_horse = false;
                enable_dogs = false;
                foreach (DataRow row in dt1.Rows)
                {
                    if (row.ItemArray.Length > 4)
                    {
                        if (row.ItemArray[4].ToString() == "H")
                        {
                            enable_horse = true;
                        }
                        else if (row.ItemArray[4].ToString() == "G")
                        {
                            enable_dogs = true;
                        }
                    }
                }
                group_dogs.Enabled = false;
                group_horse.Enabled = false;
                if (enable_dogs)
                {
                    group_dogs.Enabled = true;
                }
                if (enable_horse)
                {
                    group_horse.Enabled = true;
                }

                // A BET_TYPE of "l" shows the lay book limit. Any other value shows the back book
                // limit, sets RECOVERY_BETS to "1" in the settings and the combo, and writes
                // RECOVERY_PERCENTAGE to the properties.
                if (BetBot.Settings1.Default.BET_TYPE.ToLower() == "l")
                {
                    l_max_back_book.Visible = false;
                    max_back_book.Visible = false;
                    l_min_lay_book.Visible = true;
                    min_lay_book.Visible = true;
                    C_BACK_LAY_RATIO.Enabled = true;
                }
                else
                {
                    l_max_back_book.Visible = true;
                    max_back_book.Visible = true;
                    l_min_lay_book.Visible = false;
                    min_lay_book.Visible = false;
                    C_BACK_LAY_RATIO.Enabled = true;
                    BetBot.Settings1.Default.RECOVERY_BETS = "1";
                    stake_recovery_bets.SelectedItem = "1";
                    Dictionary<string, string> dictionary = new Dictionary<string, string>
                        {
                            { "RECOVERY_BETS", BetBot.Settings1.Default.RECOVERY_BETS }
                        };
                    dictionary = new Dictionary<string, string>
                        {
                            { "RECOVERY_PERCENTAGE", BetBot.Settings1.Default.RECOVERY_PERCENTAGE }
                        };
                    Utilities.writeProperties(dictionary);
                    
                }
                // The table is returned even when empty, and the caller binds it only when it has
                // at least two columns.
                return dt1;
            }
            catch (Exception ex)
            {
                // Null here means an exception, not an empty file.
                Utilities.Exc(ex);
                return null;
            }
        }


        #endregion
    }
}
