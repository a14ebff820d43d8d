/*
 * Startup and restore code for the main window. The constructor makes the working directory and
 * reads its properties, checks for performance counters, adds the export split button, creates the
 * shared market and price collections, and subscribes this form to the static reply and error
 * events of the fetch tasks. Last_day_recovery reads the dated log files from newest to oldest to
 * restore recovery and Fibonacci counters and stake plan state, then writes the stake plans back
 * to the selected day's log. PopulateDateChooser fills the date list from races files, and the
 * splash helpers show progress while startup runs. Callbacks that may arrive on other threads pass
 * their UI changes to the window's thread through BeginInvoke.
 */
using BetBot;
using BetBot.Stake_Plans;
using BetBot.Utils;
using CSharpAPI5.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace CSharpAPI5
{
  public partial class Form1 : Form
  {
    private object lockThis = new object();
    /// <summary>
    /// Set in the constructor from the first letter of the MARKET setting; when it is neither G nor
    /// H, both card names are joined with a pipe.
    /// </summary>
    private string MarketName = "";
    protected List<int> MarketsCheckedForMapping = new List<int>();
    public bool openPriceContinue = true;
    private ToolTip resultsource_tooltip = new ToolTip();
    /// <summary>
    /// Process instance name used for the networking counters; it stays empty if the counter check
    /// in the constructor throws first.
    /// </summary>
    private string networkdperformanceid = "";

    /// <summary>
    /// BeginInvoke queues the control changes on the window's thread and returns at once, so a
    /// caller on a worker thread is not blocked waiting for the UI.
    /// </summary>
    private void Form1_RecoveryStatus(bool inrecovery, string text)
    {
      this.BeginInvoke((Delegate) new MethodInvoker(() =>
      {
        this.check_recovery.Checked = inrecovery;
        this.text_recovery.Visible = inrecovery;
        this.text_recovery.Text = text;
      }));
    }

    /// <summary>
    /// The recovery cycles label turns red only when the caller lists it. The bot is stopped
    /// through the Stop button's own handler, with null sender and args, and only while that button
    /// is enabled, so a bot that is already stopped is not stopped again.
    /// </summary>
    private void Form1_StopBot(List<string> markcontrols, string text)
    {
      this.BeginInvoke((Delegate) new MethodInvoker(() =>
      {
        if (markcontrols.Contains("L_RECOVERY_CYCLES"))
          this.L_RECOVERY_CYCLES.ForeColor = Color.Red;
        if (!this.StopButton.Enabled)
          return;
        this.StopButton_Click((object) null, (EventArgs) null);
      }));
    }

    /// <summary>
    /// Today's date is always the first item and is selected; older dates found in races files
    /// follow it, newest first.
    /// </summary>
    private void PopulateDateChooser()
    {
      List<DateTime> dateTimeList = new List<DateTime>();
      this.datechooser.Visible = true;
      this.datechooser.Items.Clear();
      this.datechooser.Items.Add((object) Utilities.ToBST(DateTime.Now).ToString("D", (IFormatProvider) Form1.culture_GB));
      this.datechooser.SelectedItem = (object) Utilities.ToBST(DateTime.Now).ToString("D", (IFormatProvider) Form1.culture_GB);
      DirectoryInfo directoryInfo;
      // In relive mode the races files are read from RELIVE_DATA_DIR; otherwise they come from the
      // working directory set in the constructor.
      if (Utilities.GetProperty("RELIVE") == "1")
        directoryInfo = new DirectoryInfo(Utilities.GetProperty("RELIVE_DATA_DIR"));
      else
        directoryInfo = new DirectoryInfo(".");
      foreach (FileInfo file in directoryInfo.GetFiles("races*.txt"))
      {
        if (file.Name.EndsWith(".txt"))
        {
          try
          {
            // A name of the form races + yyyyMMdd + .txt is 17 characters, so characters 5 to 12
            // are read as year, month and day. Any name that fails to parse throws, and the empty
            // catch skips that file.
            if (file.Name.Length > 16)
            {
              string s = file.Name.Substring(5, 8);
              DateTime dateTime = new DateTime(int.Parse(s.Substring(0, 4)), int.Parse(s.Substring(4, 2)), int.Parse(s.Substring(6, 2)));
              // In relive mode, days before RELIVE_START_DAY are skipped, and any existing log
              // file for a kept day is deleted.
              if (Form1.relive && DateTime.Parse(BetBot.Settings1.Default.RELIVE_START_DAY).CompareTo(dateTime) > 0)
                continue;
              dateTimeList.Add(dateTime);
              if (Form1.relive && File.Exists("log" + dateTime.Year.ToString("0000") + dateTime.Month.ToString("00") + dateTime.Day.ToString("00") + ".txt"))
                File.Delete("log" + dateTime.Year.ToString("0000") + dateTime.Month.ToString("00") + dateTime.Day.ToString("00") + ".txt");
            }
          }
          catch
          {
          }
        }
      }
      // Sorting and then reversing gives descending order, newest day first.
      dateTimeList.Sort();
      dateTimeList.Reverse();
      foreach (DateTime dateTime in dateTimeList)
      {
        // Today is already the first item, so it is not added a second time.
        if (!Utilities.IsToday(dateTime))
          this.datechooser.Items.Add((object) dateTime.ToString("D", (IFormatProvider) Form1.culture_GB));
      }
    }

    /// <summary>
    /// Restores counters from the log of today or of up to five earlier days (offsets 0 to 5),
    /// stopping at the first file that holds a pl or pl_anchor marker. When delete_current is set,
    /// the selected day's log is then rebuilt.
    /// </summary>
    private void Last_day_recovery(bool delete_current)
    {
      try
      {
        DateTime dateTime1 = Utilities.ToBST(DateTime.Now);
        // The configured plan is reset before any import, so the values read from the logs land on
        // a fresh state.
        if (Form1.StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
          Form1.StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")].init();
        bool flag = false;
        bool isCurrent = false;
        int? nullable = new int?();
        for (int index = 0; index <= 5; ++index)
        {
          DateTime dateTime2 = dateTime1.AddDays(-index);
          string str1 = dateTime2.Year.ToString("0000") + dateTime2.Month.ToString("00") + dateTime2.Day.ToString("00");
          flag = false;
          // isCurrent is set true for each file, so the first pl or pl_anchor line met while
          // reading from the end stops that file's scan.
          isCurrent = true;
          if (File.Exists("log" + str1 + ".txt"))
          {
            StreamReader streamReader = new StreamReader("log" + str1 + ".txt");
            string[] strArray = streamReader.ReadToEnd().Split('\n');
            streamReader.Close();
            // Lines are read from last to first, so only entries written after the newest marker
            // are applied. For a key that repeats, later assignments come from earlier lines, so
            // the oldest line after the marker sets the final value.
            Array.Reverse(strArray);
            foreach (string input in strArray)
            {
              string[] strArray2 = Regex.Split(input, "\t");
              // Stake plan lines are matched by their upper-cased first field, and fields two and
              // three are imported as a key/value pair.
              if (strArray2.Length != 0 && Form1.StakePlans.ContainsKey(strArray2[0].ToUpper()))
              {
                if (strArray2.Length > 2)
                  Form1.StakePlans[strArray2[0].ToUpper()].import(new KeyValuePair<string, string>(strArray2[1], strArray2[2]));
              }
              else if (strArray2.Length != 0 && string.Compare(strArray2[0], "recovery", true) == 0)
              {
                // Doubles are parsed with the GB culture; int.Parse uses the thread culture, which
                // the constructor sets to GB. A malformed number throws to the outer catch and
                // abandons the rest of the recovery.
                if (strArray2.Length > 2 && string.Compare(strArray2[1], "loss", true) == 0)
                  Form1.loss_to_recover2 = double.Parse(strArray2[2], (IFormatProvider) Form1.culture_GB);
                else if (strArray2.Length > 2 && string.Compare(strArray2[1], "countwinsrecovery", true) == 0)
                  Form1.countWinsInRecovery2 = int.Parse(strArray2[2]);
                else if (strArray2.Length > 2 && string.Compare(strArray2[1], "countlossesinrecovery", true) == 0)
                  Form1.countLossesInRecovery2 = int.Parse(strArray2[2]);
                else if (strArray2.Length > 2 && string.Compare(strArray2[1], "lossinrecovery", true) == 0)
                  Form1.loss_in_recovery2 = double.Parse(strArray2[2], (IFormatProvider) Form1.culture_GB);
              }
              else if (strArray2.Length != 0 && string.Compare(strArray2[0], "fibonacci", true) == 0)
              {
                if (strArray2.Length > 2 && string.Compare(strArray2[1], "countlossesinfibonacci", true) == 0)
                  Form1.countLossesInFibonacci2 = int.Parse(strArray2[2]);
                else if (strArray2.Length > 2 && string.Compare(strArray2[1], "indexinfibonacci", true) == 0)
                  Form1.indexInFibonacci2 = int.Parse(strArray2[2]);
              }
              else if (strArray2.Length > 1 && string.Compare(strArray2[0], "bank_rachet", true) == 0)
              {
                // The bank ratchet only ever rises, and only when BANK_UPWARDS_ONLY is "1". Its
                // value is the second field.
                if (Utilities.GetProperty("BANK_UPWARDS_ONLY") == "1" && Form1.bank_rachet < double.Parse(strArray2[1], (IFormatProvider) Form1.culture_GB))
                  Form1.bank_rachet = double.Parse(strArray2[1], (IFormatProvider) Form1.culture_GB);
              }
              else if (strArray2.Length > 1 && string.Compare(strArray2[0], "bank_rachetAU", true) == 0)
              {
                if (Utilities.GetProperty("BANK_UPWARDS_ONLY") == "1" && Form1.bank_rachetAU < double.Parse(strArray2[1], (IFormatProvider) Form1.culture_GB))
                  Form1.bank_rachetAU = double.Parse(strArray2[1], (IFormatProvider) Form1.culture_GB);
              }
              else
              {
                // A pl marker needs more than two fields, while pl_anchor only needs its name.
                if (strArray2.Length > 2 && string.Compare(strArray2[0], "pl", true) == 0)
                {
                  flag = true;
                  if (isCurrent)
                    break;
                  continue;
                }
                if (strArray2.Length != 0 && string.Compare(strArray2[0], "pl_anchor", true) == 0)
                {
                  flag = true;
                  if (isCurrent)
                    break;
                  continue;
                }
                if (strArray2.Length != 0 && string.Compare(strArray2[0], "_anchor", true) == 0)
                  isCurrent = true;
              }
            }
            // When a marker is found, the staged *2 values become the live ones, the day offset is
            // kept and the search ends. Otherwise the staged values are zeroed so a file without a
            // marker passes nothing on. Stake plan imports and bank ratchet values are not staged,
            // so they remain even from such a file. If no file has a marker, the live fields are
            // left unchanged.
            if (flag & isCurrent)
            {
              nullable = new int?(index);
              Form1.loss_to_recover = Form1.loss_to_recover2;
              Form1.countLossesInRecovery = Form1.countLossesInRecovery2;
              Form1.countWinsInRecovery = Form1.countWinsInRecovery2;
              Form1.loss_in_recovery = Form1.loss_in_recovery2;
              Form1.countLossesInFibonacci = Form1.countLossesInFibonacci2;
              Form1.indexInFibonacci = Form1.indexInFibonacci2;
              break;
            }
            Form1.loss_to_recover2 = 0.0;
            Form1.loss_in_recovery2 = 0.0;
            Form1.countLossesInRecovery2 = 0;
            Form1.countWinsInRecovery2 = 0;
            Form1.countLossesInFibonacci2 = 0;
            Form1.indexInFibonacci2 = 0;
          }
        }
        if (delete_current)
        {
          string str2 = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
          try
          {
            if (File.Exists("log" + str2 + ".txt"))
              File.Delete("log" + str2 + ".txt");
            // True only when the marker was found in today's file (offset 0). A marker found in
            // yesterday's log, for example, gives offset 1, and the rebuilt file gets no anchor.
            if (nullable.GetValueOrDefault() == 0 && nullable.HasValue)
              Utilities.write("pl_anchor\n", "log" + str2 + ".txt");
          }
          catch
          {
          }
        }
        // Each line of a plan's i_reports is appended as its code, a tab, and the line with ": "
        // turned into a tab, so "x: 3" becomes code, x and 3 separated by tabs: the layout the
        // loop above reads back.
        string str3 = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
        foreach (KeyValuePair<string, IStake_Plan> stakePlan in Form1.StakePlans)
        {
          foreach (string str4 in Form1.StakePlans[stakePlan.Key].i_reports.Split('\n'))
          {
            if (str4 != "")
              Utilities.write((Form1.StakePlans[stakePlan.Key].code + "\t" + str4.Replace(": ", "\t") + "\n"), "log" + str3 + ".txt");
          }
        }
        // If the configured plan type is unknown, the recovery display below is skipped.
        if (!Form1.StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
          return;
        foreach (KeyValuePair<string, IStake_Plan> stakePlan in Form1.StakePlans)
        {
          // Only the configured plan, when it is not a StakePlanBase and has non-empty reports,
          // shows the recovery text. These controls are set directly, without BeginInvoke.
          if (stakePlan.Key == Utilities.GetProperty("STAKE_PLAN_TYPE") && !(stakePlan.Value is StakePlanBase) && stakePlan.Value.reports != "")
          {
            this.text_recovery.Visible = true;
            this.check_recovery.Checked = true;
            this.text_recovery.Text = stakePlan.Value.reports;
          }
        }
      }
      catch (Exception ex)
      {
        // Any exception ends the remaining steps and is logged.
        Utilities.Exc(ex);
      }
    }

    /// <summary>
    /// Does nothing before the splash exists. ProgressBar throws if Value goes past its Maximum, so
    /// the number of calls must fit within the bar's range.
    /// </summary>
    private void IncreaseProgressBar(string text)
    {
      if (this.sp == null)
        return;
      ProgressBar progressBar1 = this.sp.progressBar1;
      int num = progressBar1.Value;
      int progress_textedit = num + 1;
      progressBar1.Value = progress_textedit;
      this.sp.progress_textedit.Text = text;
      string debuglog = "\n>" + this.sp.progressBar1.Value.ToString() + " / " + text + "<";
      // The debug file is named by week number, so all steps in one week go to the same file.
      Utilities.write(debuglog, "debug_" + (object) Utilities.GetWeekNumber(Form1.Now()) + ".txt");
    }

    private void CloseSplash()
    {
      Utilities.write("Close", "debug_" + (object) Utilities.GetWeekNumber(Form1.Now()) + ".txt");
      // Expects sp to have been created by DoSplash.
      this.sp.Close();
    }

    /// <summary>
    /// ShowDialog blocks the calling thread until the splash is closed, which CloseSplash does. The
    /// alternative logo is shown only when betfair is exactly false; null or true give the default
    /// logo.
    /// </summary>
    private void DoSplash()
    {
      this.sp = new Splash();
      bool? betfair = Form1.betfair;
      bool flag = false;
      if (!(betfair.GetValueOrDefault() == flag & betfair.HasValue))
        this.sp.pictureBox1.Image = (Image) BetBot.Properties.Resources.logo;
      else
        this.sp.pictureBox1.Image = (Image) BetBot.Properties.Resources.logobq;
      this.sp.Focus();
      this.sp.ShowDialog();
    }

    /// <summary>
    /// Unsubscribes itself so the handler runs once for each process it was attached to.
    /// </summary>
    private void p_Exited(object sender, EventArgs e)
    {
      ((Process) sender).Exited -= new EventHandler(this.p_Exited);
    }

    private void TAIsActivated()
    {
    }

    public InstanceInfo SelectedInstance { get; set; }

    public Form1()
    {
      try
      {
        // Creates the parent folder of cur_directory (the folder itself if the path ends with a
        // separator) and makes cur_directory the working directory. Every relative file name used
        // here, such as logs, races and debug files, then resolves inside it.
        FileInfo fileInfo = new FileInfo(Form1.cur_directory);
        fileInfo.Directory.Create();
        Directory.SetCurrentDirectory(Form1.cur_directory);
        // The options of this working directory (properties.conf) are read before any is asked for.
        Utilities.readAllProperties();
        // Writes the installed .NET Framework setup subkeys to the debug log; if the registry key
        // is missing, only "Version: " is written.
        RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
        string[] subKeyNames = registryKey?.GetSubKeyNames();
        string debuglog = "Version: ";
        if (subKeyNames != null)
        {
          foreach (string str in subKeyNames)
            debuglog = debuglog + str + " | ";
        }
        Utilities.write(debuglog, "debug_" + (object) Utilities.GetWeekNumber(Form1.Now()) + ".txt");
        try
        {
          // A missing counter category makes CounterExists throw. Any failure sets networkcounters
          // to false, and flags assigned before the throw keep their values.
          this.Perf_Process = PerformanceCounterCategory.CounterExists("% Processor Time", "Process");
          this.Perf_Memory = PerformanceCounterCategory.CounterExists("Working Set - Private", "Process");
          this.Perf_BytesReceived = PerformanceCounterCategory.CounterExists("Bytes Received", ".NET CLR Networking");
          this.Perf_BytesSent = PerformanceCounterCategory.CounterExists("Bytes Sent", ".NET CLR Networking");
          this.networkdperformanceid = ProcessPerformanceCounter.GetInstanceName();
          this.networkcounters = true;
        }
        catch (Exception ex)
        {
          Utilities.Exc(ex);
          this.networkcounters = false;
        }
        if (Utilities.GetProperty("BOTNAME") == "BSB")
          Form1.bsb = true;
        Form1.dbp = true;
        this.Icon = null;
        // Sets the thread culture to GB, so parsing and formatting without an explicit provider
        // also use GB rules.
        Thread.CurrentThread.CurrentCulture = Form1.culture_GB;
        // The split button is in the form before the designer's controls, so it is scaled to the
        // screen's font with them and lies in their row under the grid, next to Invert, where a
        // wider font leaves its arrow clear of Reset.
        this.export_button = new wyDay.Controls.SplitButton();
        this.export_button.Location = new Point(442, 674);
        this.export_button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        this.export_button.Name = "export_button";
        this.export_button.Size = new Size(89, 25);
        this.export_button.TabIndex = 65;
        this.export_button.Text = "Export to CSV";
        this.export_button.UseVisualStyleBackColor = true;
        this.export_button.ContextMenuStrip = new ContextMenuStrip();
        this.export_button.ContextMenuStrip.Items.Add("Export to Excel (.xls)");
        this.export_button.ContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.export_button_Click);
        this.export_button.Click += new EventHandler(this.export_button_Click);
        this.export_button.AutoSize = true;
        this.export_button.ShowSplit = true;
        this.export_button.Visible = true;
        this.Controls.Add((Control) this.export_button);
        this.InitializeComponent();
        this.registerToolStripMenuItem.Visible = BetBot.Settings1.Default.ENABLE_ACTIVATION == "1";
        if (BetBot.Settings1.Default["MARKET"].ToString().StartsWith("G"))
          this.MarketName = "Greyhound - Todays Card";
        else if (BetBot.Settings1.Default["MARKET"].ToString().StartsWith("H"))
          this.MarketName = "Horse Racing - Todays Card";
        else
          this.MarketName = "Greyhound - Todays Card|Horse Racing - Todays Card";
        // Fresh shared collections are created. Each _BQ field set from another field refers to
        // the same object, so changes made through either name are seen through both.
        Form1.runnersNames = new Dictionary<int, string>();
        this.runnersNamesMarkets = new List<int>();
        this.bspmarkets = new List<int>();
        Form1.AllRunners = new Dictionary<int, Dictionary<int, string>>();
        Form1.AllRunners_BQ = Form1.AllRunners;
        this.namesToShow = new Dictionary<int, int>();
        Form1.suspendedMarkets = new List<int>();
        Form1.closedMarkets = new List<int>();
        Form1.RequestResults = new Dictionary<int, List<int>>();
        Form1.selectionsToPlace = new Dictionary<int, List<int>>();
        Form1.AllPrices = new Dictionary<int, TimestampedPrices>();
        Form1.AllPrices2 = new Dictionary<int, TimestampedPrices>();
        Form1.AllPrices_BQ = Form1.AllPrices;
        Form1.AllPrices2_BQ = Form1.AllPrices2;
        Form1.WithdrawalSeqNo_BQ = new Dictionary<int, short>();
        Form1.NoRunners = new Dictionary<int, int>();
        Form1.AllMinMaxPrices = new Dictionary<int, Dictionary<int, double>>();
        // Today's date is listed and selected before any races file has been read.
        this.datechooser.Items.Add((object) Utilities.ToBST(DateTime.Now).ToString("D", (IFormatProvider) Form1.culture_GB));
        this.datechooser.SelectedItem = (object) Utilities.ToBST(DateTime.Now).ToString("D", (IFormatProvider) Form1.culture_GB);
        // These events are static, so each subscription keeps this form referenced from the task
        // classes. Several price tasks share one handler, Sporting Life and TheDogs results share
        // one, Tab has its own, and all four result tasks report errors to DisableResultSource.
        GetEventsTask.OnGetEvents += new GetEventsTask.OnGetEventsDelegate(this.GetEventsTask_OnGetEvents);
        GetEventTypesTask.OnGetEventTypes += new GetEventTypesTask.OnGetEventTypesDelegate(this.GetEventTypesTask_OnGetEventTypes);
        GetMarketPricesTask_BQ.OnGetMarketPrices += new GetMarketPricesTask_BQ.OnGetMarketPricesDelegate(this.GetMarketPricesTask_OnGetGetMarketPrices);
        GetMarketTradedVolumeCompressed.OnGetMarketTradedVolumeCompressed += new GetMarketTradedVolumeCompressed.OnGetMarketTradedVolumeCompressedDelegate(this.GetMarketTradedVolumeCompressed_OnGetMarketTradedVolumeCompressed);
        GetMarketPricesTask.OnGetMarketPrices += new GetMarketPricesTask.OnGetMarketPricesDelegate(this.GetMarketPricesTask_OnGetGetMarketPrices);
        GetMarketTask_BQ.OnGetMarket_BQ += new GetMarketTask_BQ.OnGetMarketDelegate_BQ(this.GetMarketTask_OnGetGetMarket_BQ);
        GetMarketPricesTask_Relive.OnGetMarketPrices += new GetMarketPricesTask_Relive.OnGetMarketPricesReliveDelegate(this.GetMarketPricesTask_OnGetGetMarketPrices);
        GetMarketTask.OnGetMarket += new GetMarketTask.OnGetMarketDelegate(this.GetMarketTask_OnGetGetMarket);
        GetBetHistoryTask.OnGetBetHistory += new GetBetHistoryTask.OnGetBetHistoryDelegate(this.GetBetHistoryTask_OnGetBetHistory);
        GetBetHistoryTask_BQ.OnGetBetHistory_BQ += new GetBetHistoryTask_BQ.OnGetBetHistoryDelegate_BQ(this.GetBetHistoryTask_OnGetBetHistory_BQ);
        GetMUBetsTask.OnGetMUBets += new GetMUBetsTask.OnGetMUBetsDelegate(this.GetMUBetsTask_OnGetMUBets);
        GetMUBetsTask_BQ.OnGetMUBets_BQ += new GetMUBetsTask_BQ.OnGetMUBetsDelegate_BQ(this.GetMUBetsTask_OnGetMUBets_BQ);
        GetAccountFundsTask.OnGetAccountFunds += new GetAccountFundsTask.OnGetAccountFundsDelegate(this.GetAccountFundsTask_OnGetAccountFunds);
        GetAccountFundsTask_BQ.OnGetAccountFunds_BQ += new GetAccountFundsTask_BQ.OnGetAccountFundsDelegate_BQ(this.GetAccountFundsTask_OnGetAccountFunds_BQ);
        GetMarketTradedVolume.OnGetMarketTradedVolume += new GetMarketTradedVolume.OnGetMarketTradedVolumeDelegate(this.GetMarketTradedVolumeTask_OnGetMarketTradedVolume);
        GetResultsTask.OnGetResults += new GetResultsTask.OnGetResultsDelegate(this.GetResultsTask_OnGetResults);
        GetResultsTask_SportingLife.OnGetResults_SportingLife += new GetResultsTask_SportingLife.OnGetResultsDelegate_SportingLife(this.GetResultsTask_OnGetResults_NonBF);
        GetResultsTask_TheDogs.OnGetResults_TheDogs += new GetResultsTask_TheDogs.OnGetResultsDelegate_TheDogs(this.GetResultsTask_OnGetResults_NonBF);
        GetResultsTask_Tab.OnGetResults_Tab += new GetResultsTask_Tab.OnGetResultsDelegate_Tab(this.GetResultsTask_OnGetResults_NonBF_AUS);
        GetInPlayMarketsTask.OnGetInPlayMarketsTask += new GetInPlayMarketsTask.OnGetInPlayMarketsDelegate(this.GetInPlayMarketsTask_OnGetInPlayMarketsTask);
        GetResultsTask_SportingLife.OnError += new GetResultsTask_SportingLife.ErrorHandler(this.DisableResultSource);
        GetResultsTask.OnError += new GetResultsTask.ErrorHandler(this.DisableResultSource);
        GetResultsTask_Tab.OnError += new GetResultsTask_Tab.ErrorHandler(this.DisableResultSource);
        GetResultsTask_TheDogs.OnError += new GetResultsTask_TheDogs.ErrorHandler(this.DisableResultSource);
        // A value that is not an integer throws into the catch below, which ends the program.
        this.AfterStart = int.Parse(BetBot.Settings1.Default["MINUTES_AFTER_START_SHOW_PRICES"].ToString(), (IFormatProvider) Form1.culture_GB);
        // Derived from the install folder, with backslashes replaced because a backslash separates
        // the namespace prefix in kernel object names. Each install folder therefore gets its own
        // name.
        this.mutexName = Application.StartupPath.Replace("\\", "_");
        // The window is made before it is shown: under Mono a form made by Show runs its Load
        // before it knows its thread, so the replies that tasks raise on their threads during
        // Form1_Load would not be passed to the window's thread (InvokeRequired).
        this.CreateHandle();
      }
      catch (Exception ex)
      {
        // Any startup failure shows its message, is logged, and ends the process with exit code 0.
        MessageBox.Show(ex.Message);
        Utilities.Exc(ex);
        Environment.Exit(0);
      }
    }

    /// <summary>
    /// Thread.Abort raises a ThreadAbortException inside Form1.thread; nothing happens if no thread
    /// has been set.
    /// </summary>
    private void OnRestartOnTimeThread()
    {
      if (Form1.thread == null)
        return;
      Form1.thread.Abort();
    }

    /// <summary>
    /// Posts Form1.stri, URL-encoded, as uid, with the bot version in the query string. The reply
    /// is not used, and errors are logged rather than rethrown.
    /// </summary>
    public void SendHeartBeat()
    {
      try
      {
        string str = "http://....../hbr.php?v=" + BetBot.Settings1.Default.BOT_VERSION;
        string HttpPost = Utilities.HttpPost(str, "uid=" + HttpUtility.UrlEncode(Form1.stri));
      }
      catch (Exception ex)
      {
        Utilities.Exc(ex);
      }
    }

    public string CheckLogIntegrity(double totalpl)
    {
      return "!";
    }

    /// <summary>
    /// Looks back from yesterday for up to 30 days and summarises only the newest log found, as
    /// "pl;yyyyMMdd;nomarkets;sim" with pl to two decimals, so a pl of 12.5 gives "12.50;...". The
    /// result is empty when no log is found or anything throws.
    /// </summary>
    private string AnalyzePrevious()
    {
      string str1 = "";
      try
      {
        Dictionary<string, float> dictionary1 = new Dictionary<string, float>();
        string str2 = "";
        DateTime now = Utilities.ToBST(DateTime.Now);
        for (int index = 1; index <= 30; ++index)
        {
          DateTime dateTime = now.AddDays(-index);
          str2 = dateTime.Year.ToString("0000") + dateTime.Month.ToString("00") + dateTime.Day.ToString("00");
          if (File.Exists("log" + str2 + ".txt"))
          {
            Dictionary<string, float> dictionary2 = Utilities.AnalizeLogs("log" + str2 + ".txt");
            dictionary1.Add("maxloss", dictionary2["maxloss"]);
            dictionary1.Add("pl", dictionary2["pl"]);
            dictionary1.Add("nomarkets", dictionary2["nomarkets"]);
            dictionary1.Add("sim", dictionary2["sim"]);
            // Stopping after the first file found also keeps each key from being added twice,
            // which Dictionary.Add would reject.
            break;
          }
        }
        if (dictionary1.Count > 0)
          str1 = dictionary1["pl"].ToString("0.00", (IFormatProvider) Form1.culture_GB) + ";" + str2 + ";" + dictionary1["nomarkets"].ToString() + ";" + dictionary1["sim"].ToString();
      }
      catch (Exception)
      {
      }
      return str1;
    }
  }
}
