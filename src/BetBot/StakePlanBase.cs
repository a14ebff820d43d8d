using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BetBot.Stake_Plans;

namespace BetBot
{
    /// <summary>
    /// A stake plan that brings its own inputs as a UserControl, hosted by Form1 in groupBox3.
    /// Its child controls named stake_plan_&lt;code&gt;_&lt;suffix&gt; are listed in controls; once
    /// Enable has run, a change to one of them raises ValueChanged with that control as sender,
    /// and Form1 imports the new value as I_&lt;SUFFIX&gt;.
    /// </summary>
    public abstract class StakePlanBase : UserControl, IStake_Plan
    {
        protected Dictionary<string, string> report = new Dictionary<string, string>();
        protected Dictionary<string, string> report_previous = new Dictionary<string, string>();

        public RecoveryData rdata { get; protected set; }
        public double recovery_percentage = 0;
        public int recovery_circles = 0;
        public int recovery_bets = 0;
        public RecoveryData.RecoveryChangeOnCycles oncycles;

        public event EventHandler ValueChanged;
        public virtual event StakePlanStatusEventHandler StakePlanStatusChanged;
        public event RecoveryData.StopBotEventHandler StopBot;
        public event RecoveryData.RecoveryStatusEventHandler RecoveryStatus;

        public abstract void init();
        public abstract bool forlaybets { get; }
        public abstract bool forbackbets { get; }
        public abstract string name { get; }
        public abstract string code { get; }
        public abstract bool dependsonprice { get; }
        public abstract double stake { get; }
        public abstract Dictionary<int, bool> Check(object[] o);

        public double init_stake { get; set; }
        public double sel_price { get; set; }
        public double[] sel_prices { get; set; }
        public double bot_wallet { get; set; }
        public int unit_stake { get { return 0; } }
        public string[] disabled { get { return new string[] { }; } }

        public string[] controls
        {
            get
            {
                List<string> names = new List<string>();
                foreach (Control c in Controls)
                {
                    if (c.Name.StartsWith("stake_plan_"))
                        names.Add(c.Name);
                }
                return names.ToArray();
            }
        }

        public string reports
        {
            get
            {
                string rep = "";
                foreach (var kvp in report)
                {
                    if (!kvp.Key.StartsWith("I_")) rep += kvp.Key + ": " + kvp.Value + ", ";
                }
                if (rep.Contains(","))
                    rep = rep.Remove(rep.Length - 2, 2);
                return rep;
            }
        }

        public string i_reports
        {
            get
            {
                string rep = "";
                foreach (var kvp in report)
                {
                    if (kvp.Key.StartsWith("I_")) rep += kvp.Key + ": " + kvp.Value + "\n";
                }
                return rep;
            }
        }

        public void reset()
        {
            report = new Dictionary<string, string>();
            report_previous = new Dictionary<string, string>();
            init();
        }

        public void PostEnable() { }

        /// <summary>
        /// Shows the plan and hooks its stake_plan_* inputs; Form1 calls this each time the plan
        /// is chosen, so a handler is taken off before it is added.
        /// </summary>
        public void Enable()
        {
            Visible = true;
            foreach (Control c in Controls)
            {
                if (!c.Name.StartsWith("stake_plan_")) continue;
                if (c is NumericUpDown n)
                {
                    n.ValueChanged -= StakePlanBase_ValueChanged;
                    n.ValueChanged += StakePlanBase_ValueChanged;
                }
                else if (c is ComboBox cb)
                {
                    cb.SelectedIndexChanged -= StakePlanBase_ValueChanged;
                    cb.SelectedIndexChanged += StakePlanBase_ValueChanged;
                }
                else if (c is CheckBox ch)
                {
                    ch.CheckedChanged -= StakePlanBase_ValueChanged;
                    ch.CheckedChanged += StakePlanBase_ValueChanged;
                }
                else if (c is RadioButton r)
                {
                    r.CheckedChanged -= StakePlanBase_ValueChanged;
                    r.CheckedChanged += StakePlanBase_ValueChanged;
                }
            }
        }

        protected void StakePlanBase_ValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(sender, e);
        }

        /// <summary>
        /// Internal values (I_*) that are already known are taken as import takes them, so the
        /// plan's stake follows the stored option Form1 hands over.
        /// </summary>
        public void set(KeyValuePair<string, string> kvp)
        {
            if (i_reports.Contains(kvp.Key) && report.ContainsKey(kvp.Key))
                import(kvp);
        }

        /// <summary>
        /// Keeps the value in report_previous, so init restores it, and in the live report.
        /// </summary>
        public virtual void import(KeyValuePair<string, string> kvp)
        {
            report_previous[kvp.Key] = kvp.Value;
            report[kvp.Key] = kvp.Value;
        }

        /// <summary>A result counts toward the loss to recover when the plan keeps one.</summary>
        public virtual bool addPL(double pl)
        {
            if (rdata != null)
                rdata.ApplyPl(pl, init_stake, recovery_circles, oncycles);
            return true;
        }
    }
}
