/*
 * Sizes back-bet stakes for a fixed return at the selection's price and, when recovery is on, adds
 * a share of an earlier loss that `RecoveryData` tracks. The `Dutching` constructor links the plan
 * to `Form1` controls: a checkbox turns recovery on or off, and two combo boxes supply the
 * recovery percentage and the cycle limit. `import` restores the same values from saved key/value
 * pairs. Each read of `stake` first runs `CalculateNextStake`, which passes to
 * `RecoveryData.CalculateNextStake` while recovery is on, and `addPL` sends settled results to
 * `RecoveryData.ApplyPl`. `RecoveryData` keeps a negative `loss_to_recover` while recovering,
 * counts wins and losing cycles, raises `RecoveryStatus` and `StopBot`, and keeps prev_ copies
 * that `RecoveryChangeCheck` compares.
 */
using CSharpAPI5;
using CSharpAPI5.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Configuration;


namespace BetBot.Stake_Plans
{
    internal class Dutching : IStake_Plan, IRecoveryPlan
    {
        /// <summary>
        /// A null parent means no `RecoveryBase` control is created; `true` marks the data as
        /// tracking back bets.
        /// </summary>
        private RecoveryData recoverydata = new RecoveryData(null, true);
        private double botwallet = 0;
        private double botwallet2 = 0;
        public double recovery_percentage = 0;
        public int recovery_bets = 0;
        public int recovery_circles = 0;
        /// <summary>
        /// Set from the checkbox handler or from an imported "I_FIBONACCI_CUSTOM"; it gates both
        /// the recovery term in `stake` and the forwarding in `addPL`.
        /// </summary>
        private bool recovery;

        Dictionary<string, string> report = new Dictionary<string, string>();
        Dictionary<string, string> report_previous = new Dictionary<string, string>();

        /// <summary>
        /// Holds `Stop`, the enum's first member, until an import of "I_ONCYCLES_STOP" sets it.
        /// </summary>
        public RecoveryData.RecoveryChangeOnCycles oncycles;
        /// <summary>
        /// Null means no saved "I_Stake" was loaded.
        /// </summary>
        private double? cur_stake = null;

        public Form1 Form {get; set;}

        private double price;

        private double istake;

        /// <summary>
        /// Registers two upper-cased settings with their defaults if they are missing, attaches the
        /// control handlers and then calls `init`.
        /// </summary>
        public Dutching(Form1 form)
        {
            Form = form;
            Dictionary<string, string> properties = new Dictionary<string, string>() {
                { "stake_plan_dutching_oncycles_reset", "0" },
                { "stake_plan_dutching_oncycles_stop", "1" },
            };

            foreach (KeyValuePair<string, string> kvp in properties)
            {
                string key = kvp.Key.ToUpper();
                if (Settings1.Default.Properties[key] == null)
                {
                    Settings1.Default.Properties.Add(new SettingsProperty(key));
                    Settings1.Default.Properties[key].DefaultValue = kvp.Value;
                }
            }

            form.stake_plan_dutching_fibonacci_custom.CheckedChanged += stake_plan_dutching_fibonacci_custom_CheckedChanged;
            // The handler is attached before `Checked` is set, so the change event sets
            // `recovery`. If the box was already checked no event fires, which is why `PostEnable`
            // calls the handler directly.
            form.stake_plan_dutching_fibonacci_custom.Checked = true;

            form.stake_plan_dutching_recovery_percentage.SelectedValueChanged += stake_plan_dutching_recovery_percentage_SelectedValueChanged;
            form.stake_plan_dutching_recovery_circles.SelectedValueChanged += stake_plan_dutching_recovery_circles_SelectedValueChanged;

            init();
        }

        /// <summary>
        /// The selected item's text is parsed as an integer cycle limit; an empty selection leaves
        /// the current value.
        /// </summary>
        private void stake_plan_dutching_recovery_circles_SelectedValueChanged(object sender, EventArgs e)
        {
            if (Form.stake_plan_dutching_recovery_circles.SelectedItem != null)
            {
                this.recovery_circles = Int32.Parse(Form.stake_plan_dutching_recovery_circles.SelectedItem.ToString());
            }
        }

        private void stake_plan_dutching_recovery_percentage_SelectedValueChanged(object sender, EventArgs e)
        {
            if(Form.stake_plan_dutching_recovery_percentage.SelectedItem != null)
            {
                this.recovery_percentage = double.Parse(Form.stake_plan_dutching_recovery_percentage.SelectedItem.ToString(), Form1.culture_GB);
            }
        }

        /// <summary>
        /// Brings `recovery` and the enabled state of the recovery controls back in line with the
        /// checkbox.
        /// </summary>
        public void PostEnable()
        {
            stake_plan_dutching_fibonacci_custom_CheckedChanged(null, null);
        }

        private void stake_plan_dutching_fibonacci_custom_CheckedChanged(object sender, EventArgs e)
        {
            ComboBox stake_plan_dutching_recovery_circles = Form.stake_plan_dutching_recovery_circles;
            ComboBox stake_plan_dutching_recovery_percentage = Form.stake_plan_dutching_recovery_percentage;
            // The chained assignment updates both the `recovery` field and the local used for the
            // control states.
            bool recovery_state = recovery = Form.stake_plan_dutching_fibonacci_custom.Checked;
            Form.stake_plan_dutching_stopreset_group.Enabled = recovery_state;
            stake_plan_dutching_recovery_percentage.Enabled = recovery_state;
            stake_plan_dutching_recovery_circles.Enabled = recovery_state;
            // Turning recovery off only sends a `RecoveryStatus(false)` notice through
            // `DisableRecovery`; the loss figures in `rdata` are kept.
            if (!recovery)
            {
                if (rdata != null)
                {
                    rdata.DisableRecovery();
                }
            }
        }

        /// <summary>
        /// Reads `o[1]` as a row key in `Form1.rowsmap2`. A market whose name contains "(place)"
        /// gets the `NO_BET_NOT_SUPPORTED` flag as false, and every other call gets true.
        /// </summary>
        public Dictionary<int, bool> Check(Object[] o)
        {
            if (o.Length > 1 && o[1] is int)
            {
                int mcrow = (int)o[1];
                if (Form1.rowsmap2.ContainsKey(mcrow) && Form1.rowsmap2[mcrow].Cells.ContainsKey("marketName") && Form1.rowsmap2[mcrow].Cells["marketName"].ToLower().Contains("(place)"))
                {
                    return new Dictionary<int, bool>()
                    {
                        { Form1.NO_BET_NOT_SUPPORTED, false }
                    };
                }
            }
            return new Dictionary<int, bool>()
            {
                { Form1.NO_BET_NOT_SUPPORTED, true }
            };
        }

        public void reset()
        {
            report = new Dictionary<string, string>();
            report_previous = new Dictionary<string, string>();
            init();
        }

        /// <summary>
        /// Zeroes the recovery figures each time. Unless BET_TYPE is "l", one winning bet is enough
        /// to end a recovery.
        /// </summary>
        public void init()
        {
            recoverydata.Init();
            if(Utilities.GetProperty("BET_TYPE").ToLower() != "l")
            {
                recovery_bets = 1;
            }
            if (report_previous.Count > 0)
            {
                cur_stake = null;
                report = new Dictionary<string, string>(report_previous);
                // A snapshot without "I_Stake" gets "0.00" and leaves `cur_stake` null; otherwise
                // the stored stake is parsed.
                if (!report.ContainsKey("I_Stake"))
                {
                    report.Add("I_Stake", "0.00");
                }
                else
                {
                    cur_stake = double.Parse(report["I_Stake"], Form1.culture_GB);
                }
                if (!report.ContainsKey("I_PERC"))
                {
                    report.Add("I_PERC", "120.00");
                }
            }
            else
            {
                report = new Dictionary<string, string>();
                report.Add("I_Stake", "0.0");
                report.Add("I_PERC", "120.00");
                cur_stake = null;
                report_previous = new Dictionary<string, string>();
            }
        }

        public bool forlaybets
        {
            get { return false; }
        }

        public bool forbackbets
        {
            get { return true; }
        }

        public string name
        {
            get { return "Dutching stake"; }
        }

        public static string codename
        {
            get { return "DUTCHING"; }
        }

        public string code
        {
            get { return "DUTCHING"; }
        }

        public string[] disabled
        {
            get { return new string[] {"stake_plan_dutching_recovery_bets", "stake_plan_dutching_recovery_circles", "stake_plan_dutching_recovery_percentage", "stake_plan_dutching_stopreset_group"}; }
        }
        public RecoveryData rdata
        {
            get { return recoverydata; }
        }

        public string[] controls
        {
            get
            {
                string[] controls ={ "stake_plan_dutching_perc",
                        "stake_plan_dutching_l_stake_percentage", "stake_plan_dutching_l_stake_initial",
                        "stake_plan_dutching_recovery_percentage", "stake_plan_dutching_recovery_bets", "stake_plan_dutching_recovery_circles", "stake_plan_dutching_label14", "stake_plan_dutching_label12", "stake_plan_dutching_label22", "stake_plan_dutching_stopreset_group", "stake_plan_dutching_oncycles_reset", "stake_plan_dutching_oncycles_stop", "stake_plan_dutching_fibonacci_custom"
                };
                return controls;
            }
        }
        public bool dependsonprice
        {
            get { return true; }
        }
        public double bot_wallet
        {
            set { this.botwallet = value; }
        }
        public double bot_wallet2
        {
            set { this.botwallet2 = value; }
        }
        public int unit_stake
        {
            get { return 0; }
        }

        /// <summary>
        /// Joins the non-"I_" entries with ", " and removes the last separator. With only the keys
        /// that `init` adds, the result is empty.
        /// </summary>
        public string reports
        {
            get
            {
                string data = "";
                foreach (KeyValuePair<string, string> kvp in report)
                {
                    if (!kvp.Key.StartsWith("I_"))
                    {
                        data += kvp.Key + ": " + kvp.Value + ", ";
                    }
                }
                if (data.Contains(","))
                {
                    data = data.Remove(data.Length - 2, 2);
                }
                return data;
            }
        }
        public string i_reports
        {
            get
            {
                string data = "";
                foreach (KeyValuePair<string, string> kvp in report)
                {
                    if (kvp.Key.StartsWith("I_"))
                    {
                        data += kvp.Key + ": " + kvp.Value + "\n";
                    }
                }
                return data;
            }
        }
        /// <summary>
        /// Does nothing when recovery is off. Otherwise it calls `RecoveryData` with
        /// `include_stake` false, so any stake it computes covers one unit of `istake`.
        /// </summary>
        public void CalculateNextStake(bool lastPLCalculation)
        {
            if (rdata != null)
            {
                if (recovery)
                {
                    rdata.CalculateNextStake(lastPLCalculation, istake, recovery_percentage, false, recovery_circles, recovery_bets, oncycles);
                }
            }
        }
        public bool RecoveryChangeCheck()
        {
            return rdata.RecoveryChangeCheck();
        }
        /// <summary>
        /// Accepts a key only if its name appears somewhere in the `i_reports` text and the key
        /// already exists in `report`.
        /// </summary>
        public void set(KeyValuePair<string, string> kvp)
        {
            if (i_reports.Contains(kvp.Key) && report.ContainsKey(kvp.Key))
            {
                report[kvp.Key] = kvp.Value;
            }
        }
        public double[] sel_prices { protected get; set; }
        public double[] sel_stakes { get; protected set; }
        /// <summary>
        /// Every pair goes into the snapshot. Only a key whose name appears in the current
        /// `i_reports` text rebuilds `report` from the snapshot and reloads the fields, which
        /// replaces values changed through `set`. A new key therefore takes effect only after a
        /// later import of a key already present.
        /// </summary>
        public void import(KeyValuePair<string, string> kvp)
        {
            report_previous[kvp.Key] = kvp.Value;
            if (i_reports.Contains(kvp.Key))
            {
                report = new Dictionary<string, string>(report_previous);
                if (report_previous.ContainsKey("I_Stake"))
                {
                    report["I_Stake"] = report_previous["I_Stake"];
                    cur_stake = double.Parse(report["I_Stake"], Form1.culture_GB);
                }
                if (report_previous.ContainsKey("I_PERC"))
                {
                    report["I_PERC"] = report_previous["I_PERC"];
                }

                if (report_previous.ContainsKey("I_RECOVERY_PERCENTAGE"))
                {
                    report["I_RECOVERY_PERCENTAGE"] = report_previous["I_RECOVERY_PERCENTAGE"];
                    recovery_percentage = double.Parse(report["I_RECOVERY_PERCENTAGE"], Form1.culture_GB);
                }

                if (report_previous.ContainsKey("I_RECOVERY_BETS"))
                {
                    report["I_RECOVERY_BETS"] = report_previous["I_RECOVERY_BETS"];
                    // The imported bet count applies only when BET_TYPE is "l"; any other type
                    // keeps it at 1, as `init` does.
                    if (Utilities.GetProperty("BET_TYPE").ToLower() != "l")
                    {
                        recovery_bets = 1;
                    }
                    else
                    {
                        recovery_bets = Int32.Parse(report["I_RECOVERY_BETS"]);
                    }
                }

                if (report_previous.ContainsKey("I_RECOVERY_CIRCLES"))
                {
                    report["I_RECOVERY_CIRCLES"] = report_previous["I_RECOVERY_CIRCLES"];
                    recovery_circles = Int32.Parse(report["I_RECOVERY_CIRCLES"]);
                }

                if (report_previous.ContainsKey("I_ONCYCLES_STOP"))
                {
                    report["I_ONCYCLES_STOP"] = report_previous["I_ONCYCLES_STOP"];
                    // "1" selects `Stop`, and any other value selects `Reset`.
                    oncycles = (report["I_ONCYCLES_STOP"] == "1") ? RecoveryData.RecoveryChangeOnCycles.Stop : RecoveryData.RecoveryChangeOnCycles.Reset;
                }

                if (report_previous.ContainsKey("I_FIBONACCI_CUSTOM"))
                {
                    report["I_FIBONACCI_CUSTOM"] = report_previous["I_FIBONACCI_CUSTOM"];
                    // The controls are switched only when the pair being imported is
                    // "I_FIBONACCI_CUSTOM" itself, not when it is restored as a side effect of
                    // another key.
                    if (kvp.Key == "I_FIBONACCI_CUSTOM")
                    {
                        ComboBox stake_plan_dutching_recovery_circles = Form.stake_plan_dutching_recovery_circles;
                        ComboBox stake_plan_dutching_recovery_percentage = Form.stake_plan_dutching_recovery_percentage;
                        bool recovery_state = recovery = report["I_FIBONACCI_CUSTOM"] == "1";
                        Form.stake_plan_dutching_stopreset_group.Enabled = recovery_state;
                        stake_plan_dutching_recovery_percentage.Enabled = recovery_state;
                        stake_plan_dutching_recovery_circles.Enabled = recovery_state;
                        if (!recovery)
                        {
                            if (rdata != null)
                            {
                                rdata.DisableRecovery();
                            }
                        }
                    }
                }
            }
        }

        public double sel_price
        {
            set
            {
                price = value;
            }
        }

        /// <summary>
        /// Every read also runs `CalculateNextStake(true)`, which writes recovery lines to the
        /// day's log.
        /// </summary>
        public double stake
        {
            get
            {
                CalculateNextStake(true);
                // The base is `istake / price`. Recovery adds the set percentage of the loss
                // divided by (price - 1). For example, `istake` 10 at price 2.5 gives 4, and a
                // loss of -6 at 50% adds 6 * 0.5 / 1.5 = 2, for 6. A price of 0 returns `istake`
                // unchanged.
                return (price != 0) ? istake * 1 / price + (recovery ? -rdata.loss_to_recover * recovery_percentage / 100 / (price - 1) : 0) : istake;
            }
        }

        public double init_stake
        {
            set
            {
                istake = value;
            }
        }
        /// <summary>
        /// Handlers are forwarded to `rdata`, so they receive the events that `ApplyPl` and
        /// `DisableRecovery` raise.
        /// </summary>
        public event RecoveryData.StopBotEventHandler StopBot
        {
            add
            {
                rdata.StopBot += value;
            }

            remove
            {
                rdata.StopBot -= value;
            }
        }
        public event RecoveryData.RecoveryStatusEventHandler RecoveryStatus
        {
            add
            {
                rdata.RecoveryStatus += value;
            }

            remove
            {
                rdata.RecoveryStatus -= value;
            }
        }

        /// <summary>
        /// Results reach `rdata` only while recovery is on; the method always returns true.
        /// </summary>
        public bool addPL(double pl)
        {
            if (recovery)
            {
                rdata.ApplyPl(pl, istake, recovery_circles, oncycles);
            }
            return true;
        }

        public event StakePlanStatusEventHandler StakePlanStatusChanged;
    }

    /// <summary>
    /// Loss-recovery state shared by stake plans, with settled results applied through `ApplyPl`
    /// and stake and status updates made through `CalculateNextStake`.
    /// </summary>
    public class RecoveryData
    {
        /// <summary>
        /// Negative while a recovery is open (see `InRecovery`) and 0 otherwise; `ApplyPl` opens a
        /// recovery only from exactly 0.
        /// </summary>
        public double loss_to_recover
        {
            get;
            set;
        }
        /// <summary>
        /// Running balance inside a recovery: each win adds its P/L minus the initial stake, and
        /// each loss resets both loss figures to this balance plus the loss.
        /// </summary>
        public double loss_in_recovery
        {
            get;
            set;
        }
        public int countLossesInRecovery
        {
            get;
            set;
        }
        public int countWinsInRecovery
        {
            get;
            set;
        }
        /// <summary>
        /// Loss that opened the current recovery, written to the log when the recovery ends.
        /// </summary>
        public double loss_to_recover_id
        {
            get;
            set;
        }
        public bool useUI
        {
            get;
            private set;
        }
        public double stake { get; set; }

        public double stakeAU { get; set; }

        public delegate void StopBotEventHandler(List<string> markcontrols, string text);

        public event StopBotEventHandler StopBot;

        public delegate void RecoveryStatusEventHandler(bool inrecovery, string text);

        public event RecoveryStatusEventHandler RecoveryStatus;

        public bool InRecovery
        {
            get
            {
                return (loss_to_recover < 0);
            }
        }
        /// <summary>
        /// The prev_ values are the last values seen by `RecoveryChangeCheck`; `Init` does not
        /// reset them.
        /// </summary>
        public double prev_loss_to_recover
        {
            get;
            set;
        }
        public double prev_loss_in_recovery
        {
            get;
            set;
        }
        public int prev_countLossesInRecovery
        {
            get;
            set;
        }
        public int prev_countWinsInRecovery
        {
            get;
            set;
        }
        public double prev_loss_to_recover_id
        {
            get;
            set;
        }
        public RecoveryBase RecoveryControl { get; private set; }

        public bool BackBets
        {
            get;
            set;
        }

        /// <summary>
        /// With a non-null parent, a `RecoveryBase` control is added to it at (0, 50); otherwise
        /// `RecoveryControl` stays null.
        /// </summary>
        public RecoveryData(Control parent, bool backbets)
        {
            if(parent != null)
            {
                RecoveryControl = new RecoveryBase();
                parent.Controls.Add(RecoveryControl);
                RecoveryControl.Location = new System.Drawing.Point(0, 50);
            }
            BackBets = backbets;
        }
        public void Init()
        {
            loss_to_recover = 0;
            loss_in_recovery = 0;
            countLossesInRecovery = 0;
            countWinsInRecovery = 0;
            loss_to_recover_id = 0;
            stake = 0;
            stakeAU = 0;
        }
        /// <summary>
        /// Back-bet data leave out the win count, so the text shows only the loss and the cycle
        /// count.
        /// </summary>
        public override string ToString()
        {
            return "Recovery: " + Utilities.ShowWithCurrency(loss_to_recover, Form1.currency) + ", " + (BackBets ? "" : countWinsInRecovery + " bets, ") + countLossesInRecovery + " cycles.";
        }
        /// <summary>
        /// Reports true once for each change to any of the four compared figures, then stores them
        /// so that the next call returns false until something changes again.
        /// </summary>
        public bool RecoveryChangeCheck()
        {
            if (prev_loss_to_recover != loss_to_recover || prev_loss_in_recovery != loss_in_recovery || prev_countLossesInRecovery != countLossesInRecovery || prev_countWinsInRecovery != countWinsInRecovery)
            {
                prev_loss_to_recover = loss_to_recover;
                prev_loss_in_recovery = loss_in_recovery;
                prev_countLossesInRecovery = countLossesInRecovery;
                prev_countWinsInRecovery = countWinsInRecovery;
                return true;
            }
            return false;
        }

        public enum RecoveryChangeOnCycles
        {
            Stop,
            Reset,
        }

        /// <summary>
        /// Inside a recovery, it ends the recovery once enough wins or losing cycles have built up,
        /// then recomputes the stake unless BET_TYPE is "b". Outside a recovery, it sets the stake
        /// back to `istake` on the last calculation. Status events and log lines are raised only
        /// when `lastPLCalculation` is true.
        /// </summary>
        public void CalculateNextStake(bool lastPLCalculation, double istake, double rec_perc, bool include_stake, int rec_cycles, int rec_bets, RecoveryChangeOnCycles oncycles)
        {
            // Date as yyyyMMdd, used in the log file name.
            string date = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
            if (loss_to_recover < 0)
            {
                if (lastPLCalculation)
                {
                    if (RecoveryStatus != null)
                    {
                        RecoveryStatus(true, ToString());
                    }
                }

                // `&&` binds tighter than `||`, so a cycle limit of 0 disables the cycle test and
                // only the win count can end the recovery.
                if (countWinsInRecovery >= rec_bets || countLossesInRecovery >= rec_cycles && rec_cycles > 0)
                {
                    if (lastPLCalculation)
                    {
                        if (RecoveryStatus != null)
                        {
                            RecoveryStatus(true, ToString());
                        }
                        Utilities.write("end_recovery\t " + loss_to_recover_id + "\n", "log" + date + ".txt");
                    }
                    // The losing-cycle count is kept, so `ToString` still shows the cycles after
                    // the recovery ends.
                    loss_to_recover = 0;
                    loss_in_recovery = 0;
                    countWinsInRecovery = 0;
                }

                if (countWinsInRecovery == 0 && countLossesInRecovery == 0)
                {
                    if (lastPLCalculation)
                    {
                        if (RecoveryStatus != null)
                        {
                            RecoveryStatus(true, ToString());
                        }
                    }
                }

                if (Settings1.Default.BET_TYPE.ToLower() != "b")
                {
                    // The setting chooses the loss that opened the recovery, when it is "0", or
                    // the running balance.
                    double loss_to = (Utilities.GetProperty("stake_recovery_reduce_loss") == "0") ? loss_to_recover : loss_in_recovery;
                    double loss_to_recover_value = loss_to * rec_perc / 100;
                    // The loss is negative, so subtracting it raises the stake. For example,
                    // `istake` 10, a loss of -20 at 50% and no commission give 10 + 10 = 20, plus
                    // whatever `Form1.CalcCommission` returns for -10.
                    stake = istake * ((include_stake) ? countLossesInRecovery + 2 : 1) + -(loss_to_recover_value + Form1.CalcCommission(loss_to_recover_value, Form1.CommissionCondition.OnlyInLive));
                    stakeAU = istake * ((include_stake) ? countLossesInRecovery + 2 : 1) + -(loss_to_recover_value + Form1.CalcCommission(loss_to_recover_value, Form1.CommissionCondition.OnlyInLive));
                }
            }
            else
            {
                if (lastPLCalculation)
                {
                    stake = istake;
                    stakeAU = istake;
                    if (RecoveryStatus != null)
                    {
                        RecoveryStatus(true, ToString());
                    }
                }
            }
            if (lastPLCalculation)
            {
                Utilities.write("RECOVERY\tLOSS\t" + Math.Round(this.loss_to_recover, 2).ToString(Form1.culture_GB) + "\n", "log" + date + ".txt");
                Utilities.write("RECOVERY\tcountWinsRecovery\t" + countWinsInRecovery + "\n", "log" + date + ".txt");
                Utilities.write("RECOVERY\tcountLossesInRecovery\t" + countLossesInRecovery + "\n", "log" + date + ".txt");
                Utilities.write("RECOVERY\tlossInRecovery\t" + Math.Round(this.loss_in_recovery, 2).ToString(Form1.culture_GB) + "\n", "log" + date + ".txt");
            }
        }
        /// <summary>
        /// A loss either deepens an open recovery or, when `loss_to_recover` is 0, opens one. Any
        /// other result, including 0, counts as a win.
        /// </summary>
        public void ApplyPl(double pl, double istake, int rec_cycles, RecoveryChangeOnCycles oncycles)
        {
            if (pl < 0)
            {
                if (loss_to_recover < 0)
                {
                    // For example, a first loss of -10 opens a recovery at -10. A win of 15 with
                    // `istake` 10 moves the balance to -5. A second loss of -10 then gives -15 and
                    // one cycle.
                    loss_to_recover = loss_in_recovery + pl;
                    loss_in_recovery = loss_to_recover;
                    countLossesInRecovery++;
                    countWinsInRecovery = 0;
                    // At the cycle limit, `Stop` raises `StopBot` and names the recovery-cycles
                    // control, leaving the figures as they are; `Reset` clears them instead.
                    if (countLossesInRecovery >= rec_cycles && rec_cycles > 0)
                    {
                        if (oncycles == RecoveryChangeOnCycles.Stop)
                        {
                            if (StopBot != null)
                            {
                                StopBot(new List<string>() { "L_RECOVERY_CYCLES" }, "");
                            }
                        }
                        else
                        {
                            loss_to_recover = 0;
                            loss_in_recovery = 0;
                            countLossesInRecovery = 0;
                            countWinsInRecovery = 0;
                        }
                    }
                }
                else if (loss_to_recover == 0)
                {
                    loss_to_recover = pl;
                    loss_to_recover_id = pl;
                    loss_in_recovery = pl;
                    countLossesInRecovery = 0;
                    countWinsInRecovery = 0;
                }
            }
            else
            {
                // This branch runs whether or not a recovery is open, so wins are counted even
                // outside one.
                loss_in_recovery += pl - istake;
                countWinsInRecovery++;
                countLossesInRecovery = 0;
            }
        }

        /// <summary>
        /// Notifies listeners that recovery is off; the recovery figures themselves are left
        /// untouched.
        /// </summary>
        internal void DisableRecovery()
        {
            if (RecoveryStatus != null)
            {
                RecoveryStatus(false, "");
            }
        }
    }
}
