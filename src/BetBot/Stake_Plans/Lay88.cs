/*
 * Runs a lay staking plan that raises the money stake by the initial stake after each loss. After
 * each win it cuts the stake by perc percent of the initial stake, without going below that
 * initial stake. The current stake and percentage are kept in the report dictionary under I_Stake
 * and I_PERC in culture_GB format, and set, import and init feed them back into the fields. Until
 * a first result sets a current stake, stake returns the initial stake.
 */
using CSharpAPI5;
using CSharpAPI5.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BetBot.Stake_Plans
{
    class Lay88 : IStake_Plan
    {
        RecoveryData recoverydata;

        private double botwallet;
        private double botwallet2;
        /// <summary>
        /// Null or zero means no result has been counted yet; stake and addPL both treat either
        /// case as a signal to use istake.
        /// </summary>
        private double? cur_stake;
        private double price;
        private double istake;
        /// <summary>
        /// Percentage of istake taken off the stake after a win; it is 20 by default and is changed
        /// by set or import of I_PERC.
        /// </summary>
        private double perc = 20;

        private Dictionary<string, string> report = new Dictionary<string, string>();
        private Dictionary<string, string> report_previous = new Dictionary<string, string>();

        public Lay88()
        {
            init();
        }
        public Dictionary<int, bool> Check(object[] o)
        {
            return null;
        }
        /// <summary>
        /// Emptying report_previous before init makes the plan restart from the initial stake
        /// instead of reloading imported values.
        /// </summary>
        public void reset()
        {
            report = new Dictionary<string, string>();
            report_previous = new Dictionary<string, string>();
            init();
        }
        public void PostEnable() { }
        public void init()
        {
            // When restoring, a missing I_Stake or I_PERC is added with default text. cur_stake is
            // parsed only from an existing I_Stake, and perc is not touched here.
            if (report_previous.Count > 0)
            {
                cur_stake = null;
                report = new Dictionary<string, string>(report_previous);
                if (!report.ContainsKey("I_Stake")) report.Add("I_Stake", "0.00");
                else cur_stake = double.Parse(report["I_Stake"], Form1.culture_GB);
                if (!report.ContainsKey("I_PERC")) report.Add("I_PERC", "20.00");
            }
            else
            {
                report = new Dictionary<string, string>();
                report.Add("I_Stake", "0.0");
                report.Add("I_PERC", "20.00");
                cur_stake = null;
                report_previous = new Dictionary<string, string>();
            }
        }
        public RecoveryData rdata
        {
            get
            {
                return recoverydata;
            }
        }
        public void CalculateNextStake(bool lastPLCalculation)
        {
        }
        public bool forlaybets { get { return true; } }
        public bool forbackbets { get { return false; } }
        public string name { get { return "Lay88"; } }
        public static string codename
        {
            get
            {
                return "LAY88";
            }
        }
        public string code { get { return "LAY88"; } }
        public string[] disabled { get { return new string[] { }; } }
        public string[] controls
        {
            get
            {
                string[] controls = new string[]
                    {
                        "stake_plan_lay88_perc",
                        "stake_plan_lay88_l_stake_percentage",
                        "stake_plan_lay88_l_stake_initial"
                    };
                return controls;
            }
        }
        public bool dependsonprice { get { return false; } }
        public double bot_wallet
        {
            set
            {
                botwallet = value;
            }
        }
        public double bot_wallet2
        {
            set
            {
                botwallet2 = value;
            }
        }
        public int unit_stake { get { return 0; } }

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
        /// <summary>
        /// Only keys already in report are overwritten, and only I_PERC is also parsed into a
        /// field; an I_Stake value given here changes the text alone, and addPL later rewrites it
        /// from cur_stake.
        /// </summary>
        public void set(KeyValuePair<string, string> kvp)
        {
            if (i_reports.Contains(kvp.Key) && report.ContainsKey(kvp.Key))
            {
                report[kvp.Key] = kvp.Value;
                if (kvp.Key == "I_PERC") perc = double.Parse(kvp.Value, Form1.culture_GB);
            }
        }
        public double[] sel_prices { protected get; set; }
        public double[] sel_stakes { get; protected set; }
        public void import(KeyValuePair<string, string> kvp)
        {
            // Every imported pair is stored in report_previous, even one that fails the check
            // below, so it is still there if init restores later.
            report_previous[kvp.Key] = kvp.Value;
            if (i_reports.Contains(kvp.Key))
            {
                // report becomes a copy of report_previous, and the two tracked values are parsed
                // again from it so the fields match the text.
                report = new Dictionary<string, string>(report_previous);
                if (report_previous.ContainsKey("I_Stake"))
                {
                    report["I_Stake"] = report_previous["I_Stake"];
                    cur_stake = double.Parse(report["I_Stake"], Form1.culture_GB);
                }
                if (report_previous.ContainsKey("I_PERC"))
                {
                    report["I_PERC"] = report_previous["I_PERC"];
                    perc = double.Parse(report["I_PERC"], Form1.culture_GB);
                }
            }
        }

        public double stake
        {
            get
            {
                if (cur_stake != null && cur_stake!=0) return (double)cur_stake;
                return istake;
            }
        }

        public double sel_price
        {
            set
            {
                price = value;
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
        /// Example with istake 10 and perc 20: a first loss makes 10 + 10 = 20, and a win then
        /// gives 20 - 2 = 18. A win at 11 would give 9, which is not above 10, so the stake returns
        /// to 10.
        /// </summary>
        public bool addPL(double pl)
        {
            bool plcalculated = false;
            // The first result starts counting from the initial stake (a null or zero current stake, as the getter reads it).
            if (cur_stake == null || cur_stake == 0) cur_stake = istake;
            if (pl < 0)
            {
                cur_stake += istake;
                plcalculated = true;
            }
            else if (pl > 0)
            {
                // The cut is applied only if the result stays strictly above istake; otherwise the
                // stake is set to istake, so a win never leaves it below the initial stake.
                if (cur_stake - istake * perc / 100 > istake)
                    cur_stake -= istake * perc / 100;
                else cur_stake = istake;
                if (cur_stake < .01) cur_stake = istake;
                plcalculated = true;
            }
            // Both values are rewritten on every call, including for a pl of zero, so i_reports
            // matches the fields afterwards.
            report["I_Stake"] = ((double)cur_stake).ToString("0.00", Form1.culture_GB);
            report["I_PERC"] = perc.ToString("0.00", Form1.culture_GB);
            return plcalculated;
        }
        public event StakePlanStatusEventHandler StakePlanStatusChanged;
    }
}
