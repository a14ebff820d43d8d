/*
 * Runs a lay staking plan that counts stakes in whole units from 1 to 4. Each losing result adds a
 * unit, and a win resets to one unit only once the running deficit is back at or above zero. State
 * lives in the report dictionary, where I_-prefixed keys keep culture_GB values for import and
 * i_reports, and the other keys hold display text. init rebuilds that state from report_previous
 * when values have been imported, and otherwise starts fresh.
 */
using CSharpAPI5;
using CSharpAPI5.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BetBot.Stake_Plans
{
    class Lay14 : IStake_Plan
    {
        RecoveryData recoverydata;
        private double botwallet;
        private double deficit;
        private double price;
        private double istake;

        int ustake = 1;
        private Dictionary<string, string> report = new Dictionary<string, string>();
        /// <summary>
        /// Values received through import; when it is non-empty, init restores from it instead of
        /// starting fresh.
        /// </summary>
        private Dictionary<string, string> report_previous = new Dictionary<string, string>();

        public Lay14()
        {
            init();
        }

        /// <summary>
        /// report_previous is emptied before init runs, so init takes its fresh branch and the plan
        /// goes back to one unit and zero deficit instead of reloading imported values.
        /// </summary>
        public void reset()
        {
            ustake = 1;
            deficit = 0;
            report = new Dictionary<string, string>();
            report_previous = new Dictionary<string, string>();
            init();
        }
        public Dictionary<int, bool> Check(object[] o)
        {
            return null;
        }



        public void init()
        {
            // Restoring reads I_Deficit and I_Unit Stake through the dictionary indexer, so
            // report_previous must hold both keys or a KeyNotFoundException is thrown.
            if (report_previous.Count > 0)
            {
                report = new Dictionary<string, string>(report_previous);
                deficit = double.Parse(report["I_Deficit"], Form1.culture_GB);
                ustake = int.Parse(report["I_Unit Stake"], Form1.culture_GB);

                report["Deficit"] = Utilities.ShowWithCurrency(deficit, Form1.currency);
                report["Unit Stake"] = ustake.ToString();


            }
            else
            {
                ustake = 1;
                deficit = 0;

                report = new Dictionary<string, string>();
                report.Add("Deficit", "0");
                report.Add("Unit Stake", "1");

                report.Add("I_Deficit", "0");
                report.Add("I_Unit Stake", "1");

                report_previous = new Dictionary<string, string>();
            }


        }

        public void PostEnable() { }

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
        public string[] disabled { get { return new string[] { }; } }
        public bool forlaybets { get { return true; } }
        public bool forbackbets { get { return false; } }
        public string name { get { return "Lay 1-4"; } }
        public static string codename
        {
            get
            {
                return "LAY14";
            }
        }
        public string code { get { return "LAY14"; } }
        public string[] controls { get { return null; } }
        public bool dependsonprice { get { return false; } }
        public double bot_wallet
        {
            set
            {
                botwallet = value;
            }
        }
        /// <summary>
        /// Joins only the display keys as "Key: Value, " and trims the final comma and space, so
        /// the fresh state shows Deficit and Unit Stake, both at their start values.
        /// </summary>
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


        public void set(KeyValuePair<string, string> kvp)
        {
        }
        public void import(KeyValuePair<string, string> kvp)
        {
            // A key is accepted when its name appears anywhere in the i_reports text, so only
            // names matching the I_ entries currently held pass.
            if (i_reports.Contains(kvp.Key))
            {
                report_previous[kvp.Key] = kvp.Value;
                // report is replaced by a copy of report_previous, and then the four tracked keys
                // are rewritten from the fields, so a key missing from the imported pairs keeps
                // the current field value.
                report = new Dictionary<string, string>(report_previous);

                if (report_previous.ContainsKey("I_Deficit"))
                {
                    deficit = double.Parse(report_previous["I_Deficit"], Form1.culture_GB);
                }

                //get unit stake from report
                if (report_previous.ContainsKey("I_Unit Stake"))
                {
                    ustake = int.Parse(report_previous["I_Unit Stake"], Form1.culture_GB);
                }

                report["Deficit"] = Utilities.ShowWithCurrency(deficit, Form1.currency);
                report["Unit Stake"] = ustake.ToString();

                report["I_Deficit"] = deficit.ToString("0.00", Form1.culture_GB);
                report["I_Unit Stake"] = ustake.ToString();
            }
        }
        public int unit_stake { get { return ustake; } }


        public double stake
        {
            get
            {
                return ustake;
            }
        }
        public double sel_price
        {
            set
            {
                price = value;
            }
        }
        public double[] sel_prices { protected get; set; }
        public double[] sel_stakes { get; protected set; }
        public double init_stake
        {
            set
            {
                istake = value;
            }
        }
        /// <summary>
        /// Adds pl to deficit. A loss raises the unit count, capped at 4, and a win resets both
        /// only when deficit has reached zero or above. Example: losses of -1 and -1 give deficit
        /// -2 and 3 units, a win of 1.5 leaves -0.5 and 3 units, and a further win of 1 makes 0.5,
        /// so units return to 1 and deficit to 0.
        /// </summary>
        public bool addPL(double pl)
        {
            // A pl of exactly zero changes neither value and leaves the method returning false.
            bool plcalculated = false;
            deficit += pl;
            if (pl < 0)
            {
                if (ustake < 4)
                    ustake++;
                plcalculated = true;
            }
            else if (pl > 0)
            {
                if (deficit >= 0)
                {
                    ustake = 1;
                    deficit = 0;
                }
                plcalculated = true;
            }
            report["Deficit"] = Utilities.ShowWithCurrency(deficit, Form1.currency);
            report["Unit Stake"] = ustake.ToString();

            report["I_Deficit"] = deficit.ToString("0.00", Form1.culture_GB);
            report["I_Unit Stake"] = ustake.ToString();
            return plcalculated;
        }
        public event StakePlanStatusEventHandler StakePlanStatusChanged;
    }

}
