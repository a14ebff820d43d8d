using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using BetBot;
using BetBot.Utils;
using BetBot.Utils.Pipe;
using CSharpAPI5.Utils;
using GBE_Data;
using GBE_Data.DataObjects;

namespace CSharpAPI5
{
    /// <summary>
    /// The start and stop of the bot, Form1's own loop and timers, the replay of scenarios, the
    /// schedule and the handlers that the other parts call.
    /// </summary>
    public partial class Form1 : Form
    {
        private System.Timers.Timer scheduleTimer;
        private DateTime lastScheduledReload;

        private void StartButton_Click(object sender, EventArgs e)
        {
            bot = new Bot();
            Bot.Start();
        }

        private void StopButton_Click(object sender, EventArgs e)
        {
            Bot.Stop();
            bot = null;
        }

        /// <summary>
        /// Form1's own loop; it ends once Form1.thread is another thread. In replay it moves the
        /// clock to the next recorded time while the bot runs, and stops the bot after the last
        /// one. It asks for the prices of the ticked markets from MINUTES_BEFORE_PLACE_BET before
        /// their start until they are closed, and live it has the runner names of the markets
        /// loaded.
        /// </summary>
        private void OnTimer()
        {
            while (thread == Thread.CurrentThread)
            {
                Thread.Sleep(relive ? 200 : 1000);
                try
                {
                    if (relive && Bot.started && rl_tl.Count > 0)
                    {
                        if (rl_time < rl_tl[rl_tl_i])
                            rl_time = rl_tl[rl_tl_i];
                        else if (rl_tl_i + 1 < rl_tl.Count)
                            rl_time = rl_tl[++rl_tl_i];
                        else
                            Invoke(new StopButton_ClickDelegate(StopButton_Click), null, null);
                    }
                    if (!relive && !runnerNamesProcedureRunning && racesLoadsRunning <= 0 && mainGrid2.Rows.Exists(r => !AllRunners.ContainsKey(int.Parse(r.Cells["0"]))))
                    {
                        runnerNamesProcedureRunning = true;
                        threadNames = new Thread(GetRunnerNames) { IsBackground = true };
                        threadNames.Start();
                    }
                    foreach (GridRow row in mainGrid2.Rows.ToArray())
                    {
                        int marketId = int.Parse(row.Cells["0"]);
                        if (!rowsmap.ContainsKey(marketId) || rowsmap[marketId].Cells[0].Value == null || GetMarketStatus(marketId) == BetBot.betfair.UK.exchange.MarketStatusEnum.CLOSED)
                            continue;
                        if (Utilities.ToBST(Now()).Subtract(races_time[marketId.ToString()]).TotalMinutes < -double.Parse(Settings1.Default["MINUTES_BEFORE_PLACE_BET"].ToString(), culture_GB))
                            continue;
                        if (relive)
                            new GetMarketPricesTask_Relive(marketId, false).PerformTask();
                        if (!relive && betfair != false)
                            new GetMarketPricesTask(marketId, races_exchanges[marketId.ToString()] == "AUS" ? 2 : 1, false).PerformTask();
                        if (!relive && (betfair == false || betfair == null && marketsMap.ContainsKey(marketId) && marketsMap[marketId] != null))
                            new GetMarketPricesTask_BQ(_readonlyAgent, betfair == null ? marketsMap[marketId].Value : marketId, false).PerformTask();
                    }
                }
                catch (Exception ex)
                {
                    Utilities.Exc(ex);
                }
            }
        }

        private void OnTimerOneSecond(object source, ElapsedEventArgs e)
        {
            Utilities.SetControlPropertyThreadSafe(label_count, "Text", LoginTask.GetRequestsPerSecond().ToString());
        }

        /// <summary>
        /// Shows the clock in the chosen time zone (the replay clock in replay).
        /// </summary>
        private void OnTimerClock(object source, ElapsedEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new SetCurrentTime(OnTimerClock), source, e);
                    return;
                }
                DateTime local = relive ? rl_time : Utilities.GetLocalTime(Utilities.ToBST(DateTime.Now), api_time_diff);
                l_version2.Text = local.ToString("dd/MM HH:mm:ss", culture_GB);
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Asks for the results (which settle the simulated bets) and, live, for the funds of each
        /// exchange in use, whose replies ask for the bet history when they change.
        /// </summary>
        private void OnTimerFiveMinute(object source, ElapsedEventArgs e)
        {
            new Thread(() =>
            {
                try
                {
                    new GetResultsTask(betfair != false, false).PerformTask();
                    if (relive || loginStatus != BetBot.betfair.GlobalService.LoginErrorEnum.OK)
                        return;
                    if (betfair != false)
                        new GetAccountFundsTask(1).PerformTask();
                    if (betfair != false && IsAUSExchangeSelected())
                        new GetAccountFundsTask(2).PerformTask();
                    if (betfair != true && _secureAgent != null)
                    {
                        new GetAccountFundsTask_BQ(_secureAgent).PerformTask();
                        new GetMUBetsTask_BQ(_secureAgent, _maxSequenceNo).PerformTask();
                    }
                }
                catch (Exception ex)
                {
                    Utilities.Exc(ex);
                }
            }) { IsBackground = true }.Start();
        }

        private void OnTimerNtpSynch(object source, ElapsedEventArgs e)
        {
            OnTimerNtpSynch();
        }

        /// <summary>
        /// Sets the clock offset (api_time_diff) from the first NTP server that answers: the one
        /// USE_NTPSYNC names ("0" turns the synchronisation off), then the timeservers.
        /// </summary>
        private void OnTimerNtpSynch()
        {
            string first = Utilities.GetProperty("USE_NTPSYNC");
            if (first == "0")
                return;
            foreach (string server in new[] { first }.Concat(timeservers))
            {
                try
                {
                    api_time_diff = RegistrationPanel.GetNetworkTime(server).Subtract(DateTime.UtcNow);
                    Invoke(new MethodInvoker(() =>
                    {
                        l_ntpsync.Image = Bitmap.FromHicon(SystemIcons.Information.Handle);
                        l_ntpsync.ToolTipText = server + ": " + api_time_diff.TotalSeconds.ToString("0.000", culture_GB) + " s";
                    }));
                    return;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Shows the processor, memory and network use of this process in the tooltip of the
        /// status. The counter instance of the process is looked up again after the pipe has
        /// cleared performanceProcessId (another copy of the program started or ended).
        /// </summary>
        private void GetCPUPercentage(object process)
        {
            try
            {
                Process p = (Process)process;
                if (performanceProcessId == null)
                    performanceProcessId = ProcessPerformanceCounter.GetInstanceName(p.ProcessName, p.Id);
                if (performanceProcessId == "")
                    return;
                string text = "";
                if (Perf_Process)
                {
                    PerformanceCounter cpu = new PerformanceCounter("Process", "% Processor Time", performanceProcessId, true);
                    cpu.NextValue();
                    Thread.Sleep(1000);
                    text += "CPU: " + (cpu.NextValue() / Environment.ProcessorCount).ToString("0") + "%\n";
                }
                if (Perf_Memory)
                    text += "Memory: " + ProcessPerformanceCounter.FormatBytes(new PerformanceCounter("Process", "Working Set - Private", performanceProcessId, true).RawValue) + "\n";
                if (Perf_BytesReceived)
                    text += "Received: " + ProcessPerformanceCounter.FormatBytes(new PerformanceCounter(".NET CLR Networking", "Bytes Received", networkdperformanceid, true).RawValue) + "\n";
                if (Perf_BytesSent)
                    text += "Sent: " + ProcessPerformanceCounter.FormatBytes(new PerformanceCounter(".NET CLR Networking", "Bytes Sent", networkdperformanceid, true).RawValue) + "\n";
                BeginInvoke(new MethodInvoker(() => toolTip1.SetToolTip(STATUS, text)));
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Joins this copy of the program to the pipe between copies: a copy that is neither
        /// server nor client connects to the server as a client, and becomes the server when
        /// there is none, so the first copy serves and the later ones are clients.
        /// </summary>
        private void PipeStatus(object process)
        {
            try
            {
                if (Pipe.IamServer)
                    return;
                Pipe.StartClient();
                if (!Pipe.IamClient)
                    Pipe.StartServer();
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Brings properties.conf into the typed settings and the controls, as the start reads
        /// them: after a strategy is loaded, a scenario is put in place or the bot is reset.
        /// </summary>
        private void ReloadSettings()
        {
            foreach (KeyValuePair<string, string> property in Utilities.readAllProperties())
            {
                if (typeof(Settings1).GetProperty(property.Key) != null)
                    Settings1.Default[property.Key] = property.Value;
            }
            RefreshUISettings();
        }

        /// <summary>
        /// Replays, with the settings of the scenario that Form1_Load has just put in place
        /// (rl_scenario), each day of the date chooser from the oldest on that its results file
        /// (rl_scenario + ".res") does not list yet: the day is loaded, its races are selected,
        /// the bot runs to the end of the recorded day and the bets are settled; the day's P/L is
        /// added to the results file as "scenario, scenario:day, P/L".
        /// </summary>
        private void MoveToNext()
        {
            ReloadSettings();
            for (int i = datechooser.Items.Count - 1; i > 0; i--)
            {
                string date = DateTime.Parse(datechooser.Items[i].ToString(), culture_GB).ToString("yyyyMMdd");
                string day = rl_scenario + ":" + date;
                if (rl_sc_with_results.Contains(day))
                    continue;
                // Each scenario replays the day from an empty log.
                File.Delete("log" + date + ".txt");
                rl_batch = true;
                if (datechooser.SelectedIndex == i)
                    datechooser_SelectedIndexChanged(datechooser, EventArgs.Empty);
                else
                    datechooser.SelectedIndex = i;
                StartButton_Click(null, null);
                while (Bot.started)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                GetBetHistoryInSim(0);
                Application.DoEvents();
                File.AppendAllText(rl_scenario + ".res", rl_scenario + "\t" + day + "\t" + bot_wallet.ToString("0.00", culture_GB) + "\n");
                rl_sc_with_results.Add(day);
            }
        }

        /// <summary>
        /// Joins the no-bet reasons of a market into one line for the log and the tooltips:
        /// "runner|REASON#HH:mm:ss|..." per selection ("Market" for the market), ',' between them.
        /// </summary>
        public static void CalculateMarketReasons(int marketId)
        {
            Dictionary<int, Dictionary<int, List<Reason>>> reasons = highlight_bet;
            if (!reasons.ContainsKey(marketId))
                return;
            market_reason_explain[marketId] = string.Join(",", reasons[marketId].Select(s =>
                (s.Key == 0 ? "Market" : runnersNames.ContainsKey(s.Key) ? runnersNames[s.Key] : s.Key.ToString()) + "|" +
                string.Join("|", s.Value.Select(r => (reason_text.ContainsKey(r.Type) ? reason_text[r.Type] : r.Type.ToString()) + "#" + (r.Time.HasValue ? r.Time.Value.ToString("HH:mm:ss", culture_GB) : "-")))));
        }

        /// <summary>
        /// The bets not settled yet: the markets bet on less the settled ones.
        /// </summary>
        public static void SetUnsettledBets()
        {
            unsettled = placedBets.Count - settledUK - settledAU;
        }

        /// <summary>
        /// Arms the schedule set in ScheduleForm, checked every minute: the races are reloaded
        /// once a day at RELOADATTIME, or at the profit or loss limit (SCHEDULE_RELOAD_AT_PROFIT,
        /// _AT_LOSS); the application is closed when a checked limit is met (profit, loss,
        /// winners, losers, or x minutes after the last race). A shut-down is done only on Windows.
        /// </summary>
        private void SetScheduleTask()
        {
            if (scheduleTimer != null)
                return;
            scheduleTimer = new System.Timers.Timer(60000);
            scheduleTimer.Elapsed += (s, e) => BeginInvoke(new MethodInvoker(OnScheduleTask));
            scheduleTimer.Start();
        }

        private void OnScheduleTask()
        {
            try
            {
                DateTime now = Utilities.ToBST(Now());
                bool profit = bot_wallet >= double.Parse(Settings1.Default.MAXIMUM_PROFIT, culture_GB);
                bool loss = bot_wallet <= -double.Parse(Settings1.Default.MAXIMUM_LOSS, culture_GB);
                if (lastScheduledReload.Date != now.Date && (Utilities.GetProperty("SCHEDULE_RELOAD") == "1" && now.TimeOfDay >= TimeSpan.Parse(Utilities.GetProperty("RELOADATTIME"))
                    || profit && Utilities.GetProperty("SCHEDULE_RELOAD_AT_PROFIT") == "1" || loss && Utilities.GetProperty("SCHEDULE_RELOAD_AT_LOSS") == "1"))
                {
                    lastScheduledReload = now;
                    ReloadRaces(false);
                    return;
                }
                string action = profit && Utilities.GetProperty("CHECK_AFTER_PROFIT") == "1" ? "ACTION_AFTER_PROFIT"
                    : loss && Utilities.GetProperty("CHECK_AFTER_LOSS") == "1" ? "ACTION_AFTER_LOSS"
                    : int.Parse(Settings1.Default.MAX_WINNERS) > 0 && nowinners >= int.Parse(Settings1.Default.MAX_WINNERS) && Utilities.GetProperty("CHECK_AFTER_WINNERS") == "1" ? "ACTION_AFTER_WINNERS"
                    : int.Parse(Settings1.Default.MAX_LOSERS) > 0 && nolosers >= int.Parse(Settings1.Default.MAX_LOSERS) && Utilities.GetProperty("CHECK_AFTER_LOSERS") == "1" ? "ACTION_AFTER_LOSERS"
                    : races_time.Count > 0 && Utilities.GetProperty("CHECK_AFTER_LAST") == "1" && now >= races_time.Values.Max().AddMinutes(double.Parse(Utilities.GetProperty("NUMERIC_MINUTES_AFTER_LAST"), culture_GB)) ? "ACTION_AFTER_LAST"
                    : null;
                if (action == null)
                    return;
                Utilities.write("\nSchedule: " + action + " " + Utilities.GetProperty(action) + "\n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
                if (Utilities.GetProperty(action) == "Shutdown computer" && Environment.OSVersion.Platform == PlatformID.Win32NT)
                    ShutDownComputer();
                CloseApplication();
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// The Betdaq account reply, handled as the Betfair UK one: a changed balance or exposure
        /// asks for the account postings (outside simulation), and the first reply arms the
        /// schedule.
        /// </summary>
        private void GetAccountFundsTask_OnGetAccountFunds_BQ(AccountBalances balances)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new GetAccountFundsTask_BQ.OnGetAccountFundsDelegate_BQ(GetAccountFundsTask_OnGetAccountFunds_BQ), balances);
                    return;
                }
                if (balances == null)
                    return;
                if ((account != (double)balances.AvailableFunds || exposure[0] != (double)balances.Exposure) && Settings1.Default.SIMULATION_MODE == "0" && _secure != null)
                    new Thread(new GetBetHistoryTask_BQ(_secure).PerformTask) { IsBackground = true }.Start();
                if (!relive)
                    exposure[0] = (double)balances.Exposure;
                realaccount = (double)balances.AvailableFunds;
                account = Utilities.GetProperty("VIRTUAL_WALLET") != "1" ? realaccount : double.Parse(Utilities.GetProperty("VIRTUAL_WALLET_UK"), culture_GB) + exposure[0] + exposure[1];
                if (InitTime.Year == 1)
                {
                    SetScheduleTask();
                    InitTime = api_time;
                }
                accountFunds.Text = Utilities.ShowWithCurrency(account, currency);
                if (!relive)
                    EXPOSURE.Text = Utilities.ShowWithCurrency(exposure[0] + exposure[1], currency);
                notifyIcon1.Text = accountFunds.Text + " | " + EXPOSURE.Text;
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Loads the Betdaq races: the event tree of each sport that MARKET names (horses,
        /// greyhounds) is written by IterateEvent into races_bq&lt;date&gt;.txt, then, with BETDAQ, the
        /// grid is filled from it as after a Betfair load (with BOTH the grid holds the Betfair
        /// races, which their own load fills).
        /// </summary>
        private void GetEventTypesTask_OnGetEventTypes(ReadonlyServiceAgent _readonlyAgent)
        {
            try
            {
                if (File.Exists("races_bq" + Utilities.GetDateSuffix() + ".txt"))
                    File.Delete("races_bq" + Utilities.GetDateSuffix() + ".txt");
                foreach (Event sport in _readonlyAgent.GetTopLevelEvents())
                {
                    if (sport.EventId == long.Parse(Settings1.Default.BETDAQ_EVENT_TYPE_ID_HORSERACING) && MarketName.Contains("Horse")
                        || sport.EventId == long.Parse(Settings1.Default.BETDAQ_EVENT_TYPE_ID_GREYHOUNDS) && MarketName.Contains("Greyhound"))
                        IterateEvent(_readonlyAgent.GetEventSubTreeWithSelections(sport.EventId), "", "", 0);
                }
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
            if (betfair == false)
                Invoke(new MethodInvoker(ActAfterRaceReloadFromAPI));
            else
                Invoke(new MethodInvoker(delegate { if (racesLoadsRunning == 1) { ExchangesMapping.Map(); ReadMapping(); } racesLoadsRunning--; }));
        }
    }
}
