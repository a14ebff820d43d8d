/*
 * Sizes back bets so that a win at the selection price earns the initial stake as profit,
 * optionally enlarged to win back accumulated losses. addPL adds each losing result into loss and
 * clears it on a win. stake divides that target, plus the amount Form1.CalcCommission gives for
 * it, by the price minus one. recover_loss, loss and the unit count are kept under I_ keys in the
 * report dictionary in culture_GB format and are restored by init, set and import, while Loss
 * holds the currency display text.
 */
using CSharpAPI5;
using CSharpAPI5.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BetBot.Stake_Plans
{
    class TargetProfit : IStake_Plan
    {
        RecoveryData recoverydata;

        double istake;
        /// <summary>
        /// Unit count; the code here only sets it to 1 or restores it from I_Unit Stake, and stake
        /// does not use it.
        /// </summary>
        int ustake = 1;
        /// <summary>
        /// Any nonzero value turns on loss recovery in stake.
        /// </summary>
        int recover_loss = 0; //yes1 no0
        double botwallet;
        double price;
        /// <summary>
        /// Sum of the negative results passed to addPL since the last win; stake subtracts it when
        /// recovery is on.
        /// </summary>
        double loss;

        private Dictionary<string, string> report = new Dictionary<string, string>();
        private Dictionary<string, string> report_previous = new Dictionary<string, string>();

        public TargetProfit()
        {
            init();
        }

        /// <summary>
        /// Emptying report_previous first sends init down its fresh branch, which clears loss and
        /// the recovery setting.
        /// </summary>
        public void reset()
        {
            ustake = 1;
            recover_loss = 0;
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
            if (report_previous.Count > 0)
            {
                report = new Dictionary<string, string>(report_previous);
                // Restoring requires I_RECOVER_LOSS, which is parsed with the current culture.
                // I_LOSS falls back to 0 when it is missing or cannot be parsed, and I_Unit Stake
                // falls back to 1 when it is missing.
                recover_loss = int.Parse(report["I_RECOVER_LOSS"]);
                if (!report.ContainsKey("I_LOSS") ||
                    (report.ContainsKey("I_LOSS") &&
                        !double.TryParse(report["I_LOSS"], System.Globalization.NumberStyles.Float, Form1.culture_GB, out loss))) loss = 0;
                
                ustake = report.ContainsKey("I_Unit Stake") ? int.Parse(report["I_Unit Stake"], Form1.culture_GB) : 1;

                report["Loss"] = Utilities.ShowWithCurrency(loss, Form1.currency);
                report["I_LOSS"] = loss.ToString("0.00", Form1.culture_GB);

                report["Unit Stake"] = ustake.ToString();

            }
            else
            {
                ustake = 1;
                recover_loss = 0;
                loss = 0;

                report = new Dictionary<string, string>();
                report.Add("Loss", "0");

                report.Add("I_RECOVER_LOSS", "0");
                report.Add("I_LOSS", "0");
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
        public bool forlaybets { get { return false; } }
        public bool forbackbets { get { return true; } }
        public string name { get { return "Target Profit"; } }
        public static string codename
        {
            get
            {
                return "TARGET_PROFIT";
            }
        }
        public string code { get { return "TARGET_PROFIT"; } }

        public bool dependsonprice { get { return true; } }

        public string[] controls
        {
            get
            {
                string[] controls = new string[]
                    {
                        "stake_plan_target_profit_recover_loss"
                    };
                return controls;
            }
        }
        public double init_stake
        {
            set
            {
                istake = value;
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


        /// <summary>
        /// Overwrites only keys already in report, then re-reads recover_loss from I_RECOVER_LOSS
        /// whichever key was set; loss and the unit count are not parsed again.
        /// </summary>
        public void set(KeyValuePair<string, string> kvp)
        {
            if (i_reports.Contains(kvp.Key))
            {
                if (report.ContainsKey(kvp.Key))
                    report[kvp.Key] = kvp.Value;
                if (report.ContainsKey("I_RECOVER_LOSS"))
                {
                    recover_loss = int.Parse(report["I_RECOVER_LOSS"]);
                }
            }
        }
        public void import(KeyValuePair<string, string> kvp)
        {
            // Each pair stored in report_previous is copied over report, so keys absent from the
            // imported pairs keep their current text.
            if (i_reports.Contains(kvp.Key))
            {
                report_previous[kvp.Key] = kvp.Value;
                foreach (var r in report_previous)
                    report[r.Key] = r.Value;
                if (report_previous.ContainsKey("I_RECOVER_LOSS"))
                {
                    recover_loss = int.Parse(report_previous["I_RECOVER_LOSS"]);
                }
                // When I_LOSS is present, TryParse writes loss directly and sets 0 on failure;
                // when it is absent, loss keeps its current value.
                if (report_previous.ContainsKey("I_LOSS") &&
                    !double.TryParse(report_previous["I_LOSS"], System.Globalization.NumberStyles.Float, Form1.culture_GB, out loss)) loss = 0;
                
                report["Loss"] = Utilities.ShowWithCurrency(loss, Form1.currency);

                report["Unit Stake"] = ustake.ToString();
            }
        }

        public double bot_wallet
        {
            set
            {
                botwallet = value;
            }
        }
        public int unit_stake { get { return ustake; } }
        public double[] sel_prices { protected get; set; }
        public double[] sel_stakes { get; protected set; }

        /// <summary>
        /// Example with istake 10, recover_loss 1, loss -5 and price 3: the target is 10 - (-5) =
        /// 15, and the stake is (15 + commission on 15) / 2. A win of that stake at price 3 earns
        /// twice the stake, which equals the target plus commission.
        /// </summary>
        public double stake
        {
            get
            {
                double stk= 0;

                // Each read appends the inputs to a debug file named from the current week number,
                // so this getter writes to disk every time it is called.
                Utilities.write("\n* :istake: " + istake + " ,recover_loss: " + recover_loss + " , -loss" + -loss + ", price: " + price + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()).ToString() + ".txt");

                double stake = istake + (recover_loss != 0 ? -loss : 0);
                //calculate commission

                stk = (stake + Form1.CalcCommission(stake, Form1.CommissionCondition.OnlyInLive))/ (price - 1);
                return stk;
            }
        }

        public double sel_price
        {
            set
            {
                price = value;
            }
        }

        public bool addPL(double pl)
        {
            bool plcalculated = false;
            // A pl of zero changes nothing except the report refresh below.
            if (pl < 0)
            {
                loss += pl;
            }
            else if (pl > 0)
            {
                loss = 0;
            }
            // All report keys are rewritten on every call, so reports and i_reports follow the
            // fields.
            report["Unit Stake"] = ustake.ToString();

            report["I_RECOVER_LOSS"] = recover_loss.ToString();
            report["I_LOSS"] = loss.ToString("0.00", Form1.culture_GB);
            report["Loss"] = Utilities.ShowWithCurrency(loss, Form1.currency);
            report["I_Unit Stake"] = ustake.ToString();
            return plcalculated;
        }
        public event StakePlanStatusEventHandler StakePlanStatusChanged;
    }
}
