/*
 * Sizes back-bet stakes so that a run of consecutive winning bets reaches a target return, with
 * each win's profit staked again on the next bet. All state is held as strings in `report`. Keys
 * that start with "I_" are internal and the rest are shown to the user. `report_previous` is the
 * snapshot that `init` rebuilds from and that `import` writes into. `addPL` records each settled
 * result, updating the winner count, the winnings to reinvest and the running loss, then
 * recomputes `cur_stake` through `getstake`. The `stake` property calls `getstake` again when the
 * next bet is placed, so `init_stake`, and `sel_price` for the adjusted last bet, must be set
 * first.
 */
using CSharpAPI5;
using CSharpAPI5.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BetBot.Stake_Plans
{
    class AccumulatorsBack : IStake_Plan
    {
        /// <summary>
        /// Nothing in this class assigns this field, so `rdata` returns null.
        /// </summary>
        private RecoveryData recoverydata;
        /// <summary>
        /// Entries whose keys start with "I_" feed `i_reports`, `set` and the stake formulas; the
        /// others are listed by `reports`.
        /// </summary>
        Dictionary<string, string> report = new Dictionary<string, string>();
        /// <summary>
        /// Snapshot that `init` copies back into `report`; `stake` and `import` keep selected keys
        /// in it up to date.
        /// </summary>
        Dictionary<string, string> report_previous = new Dictionary<string, string>();
        private double istake;
        /// <summary>
        /// Integer part of `loss`, kept in step with `I_RECOVER_LOSS` by `addPL` and `init`.
        /// </summary>
        private int recover_loss = 0;
        private double botwallet, price;
        private int ustake = 1;
        /// <summary>
        /// Sum of the negative P/L values since the last completed run; `addPL` sets it back to 0
        /// when a run reaches `I_NO_WIN_BETS` winners.
        /// </summary>
        private double loss = 0;
        private double cur_stake;
        /// <summary>
        /// Holds "key = value" for any key that `set` does not accept; `stake` looks for
        /// "REQUEST_STAKE" in it before releasing the adjusted last stake.
        /// </summary>
        private string message = "";

        public AccumulatorsBack()
        {
            init();
        }

        /// <summary>
        /// Clearing both dictionaries before `init` makes it take the defaults branch, which then
        /// stores a fresh snapshot.
        /// </summary>
        public void reset()
        {
            ustake = 1;
            recover_loss = 0;
            report = new Dictionary<string, string>();
            report_previous = new Dictionary<string, string>();          
            init();
        }

        public Dictionary<int, bool> Check(Object[] o)
        {
            return null;
        }

        /// <summary>
        /// Restores `report` from the snapshot when one exists and adds any missing keys, so the
        /// later `Parse` calls always find their keys; with no snapshot it writes the defaults.
        /// </summary>
        public void init()
        {
            if (report_previous.Count > 0)
            {
                report = new Dictionary<string, string>(report_previous);
                // A snapshot without "I_Unit Stake" gives a unit stake of 0, while the defaults
                // branch uses 1.
                ustake = (report.ContainsKey("I_Unit Stake")) ? Int32.Parse(report["I_Unit Stake"], Form1.culture_GB) : 0;
                if (!report.ContainsKey("I_MIN_ODDS"))
                {
                    report.Add("I_MIN_ODDS", "0");
                }
                if (!report.ContainsKey("WINNERS"))
                {
                    report.Add("WINNERS", "0");
                }
                if (!report.ContainsKey("I_WINNERS"))
                {
                    report.Add("I_WINNERS", "0");
                }
                if (!report.ContainsKey("WINNINGS TO REINVEST"))
                {
                    report.Add("WINNINGS TO REINVEST", "0");
                }
                if (!report.ContainsKey("I_WIN_TO_REINVEST"))
                {
                    report.Add("I_WIN_TO_REINVEST", "0");
                }
                if (!report.ContainsKey("I_NO_WIN_BETS"))
                {
                    report.Add("I_NO_WIN_BETS", "3");
                }
                if (!report.ContainsKey("I_STAKE"))
                {
                    report.Add("I_STAKE", "0");
                }
                if (!report.ContainsKey("LOSS"))
                {
                    report.Add("LOSS", "0.00");
                }
                if (!report.ContainsKey("I_ADJUST_LAST_BET"))
                {
                    report.Add("I_ADJUST_LAST_BET", "0");
                }
                if (!report.ContainsKey("I_INCLUDE_LOSS"))
                {
                    report.Add("I_INCLUDE_LOSS", "0");
                }
                if (!report.ContainsKey("I_LOSS"))
                {
                    report.Add("I_LOSS", "0.00");
                }


                if (report_previous.ContainsKey("I_LOSS"))
                {
                    report["I_LOSS"] = report_previous["I_LOSS"];
                }

                if (!report.ContainsKey("I_RECOVER_LOSS"))
                {
                    report.Add("I_RECOVER_LOSS", "0");
                }
                if (report_previous.ContainsKey("I_RECOVER_LOSS"))
                {
                    report["I_RECOVER_LOSS"] = report_previous["I_RECOVER_LOSS"];
                }

                this.loss = (report.ContainsKey("I_LOSS")) ? double.Parse(report["I_LOSS"], Form1.culture_GB) : 0;
                recover_loss = (Int32.Parse(report["I_RECOVER_LOSS"]));
                // Computed with whatever `istake` holds at this point, which is 0 until
                // `init_stake` has been set.
                cur_stake = getstake;
            }
            else
            {
                // The default run needs 3 winners, and minimum odds of 0 make the accumulator odds
                // -1 until the odds are set.
                ustake = 1;
                recover_loss = 0;
                this.loss = 0;
                report = new Dictionary<string, string>();
                report.Add("I_RECOVER_LOSS", "0");
                report.Add("I_LOSS", "0.00");
                report.Add("I_Unit Stake", "1");
                report.Add("I_MIN_ODDS", "0");
                report.Add("I_WINNERS", "0");
                report.Add("I_NO_WIN_BETS", "3");
                report.Add("I_ADJUST_LAST_BET", "0");
                report.Add("I_WIN_TO_REINVEST", "0");
                report.Add("I_STAKE", "0");
                report.Add("I_INCLUDE_LOSS", "0");        
                report.Add("LOSS", "0.00");
                report.Add("WINNERS", "0");
                report.Add("WINNINGS TO REINVEST", "0");
                // Storing the defaults as the snapshot means the next `init` takes the restore
                // branch.
                report_previous = new Dictionary<string, string>(report);
            }
        }

        public void PostEnable()
        {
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
            get { return "Accumulators Backing"; }
        }
        public bool dependsonprice
        {
            get { return true; }
        }
        public static string codename
        {
            get { return "ACCUMULATORS_BACKING"; }
        }
        public string code
        {
            get { return "ACCUMULATORS_BACKING"; }
        }
        public string[] disabled
        {
            get { return new string[] {  }; }
        }
        public string[] controls
        {
            get
            {
                string[] controls ={ "stake_plan_accumulators_backing_no_win_bets", 
                        "stake_plan_accumulators_backing_l_no_win_bets", 
                        "stake_plan_accumulators_backing_adjust_last_bet"
                };
                return controls;
            }
        }

        public double init_stake
        {
            set
            {
                this.istake = value;
            }

        }

        /// <summary>
        /// Lists the non-"I_" entries and then the accumulator odds, I_MIN_ODDS raised to
        /// I_NO_WIN_BETS minus 1; for example, odds of 2 over 3 bets give 2^3 - 1 = "7.00". The
        /// trailing ", " is then removed.
        /// </summary>
        public string reports
        {
            get {
                string data = "";
                foreach (KeyValuePair<string, string> kvp in report)
                {
                    if (!kvp.Key.StartsWith("I_"))
                    {
                        data += kvp.Key + ": " + kvp.Value + ", ";
                    }
                }

                data += "ACCUMULATOR ODDS: " + ((Math.Pow(Double.Parse(report["I_MIN_ODDS"], Form1.culture_GB), Int32.Parse(report["I_NO_WIN_BETS"])) - 1).ToString("0.00", Form1.culture_GB));
                data += ", ";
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
        /// The key is looked up as a substring of the `i_reports` text, so a visible key such as
        /// "LOSS" also passes because it appears inside "I_LOSS: ...". Only keys that already exist
        /// are overwritten.
        /// </summary>
        public void set(KeyValuePair<string, string> kvp)
        {
            if (i_reports.Contains(kvp.Key))
            {

                if (report.ContainsKey(kvp.Key))
                {
                    report[kvp.Key] = kvp.Value;
                }

            }
            else
            {
                this.message = kvp.Key + " = " + kvp.Value;
            }
        }
        /// <summary>
        /// The `report_previous` write and the loop both end with the key stored in `report` and
        /// the snapshot. The three "I_" values that have visible twins are then copied to those
        /// twins in both dictionaries.
        /// </summary>
        public void import(KeyValuePair<string, string> kvp)
        {
            if (i_reports.Contains(kvp.Key))
            {
                report_previous[kvp.Key] = kvp.Value;
                foreach (KeyValuePair<string, string> kvp2 in report_previous)
                {
                    if (kvp.Key == kvp2.Key)
                    {
                        report[kvp2.Key] = kvp2.Value;
                    }
                }
                // sincroniza informacao duplicada
                if (kvp.Key == "I_LOSS")
                {
                    report["LOSS"] = report["I_LOSS"];
                    report_previous["LOSS"] = report["I_LOSS"];
                }
                else if (kvp.Key == "I_WINNERS")
                {
                    report["WINNERS"] = report["I_WINNERS"];
                    report_previous["WINNERS"] = report["I_WINNERS"];
                }
                else if (kvp.Key == "I_WIN_TO_REINVEST")
                {
                    report["WINNINGS TO REINVEST"] = report["I_WIN_TO_REINVEST"];
                    report_previous["WINNINGS TO REINVEST"] = report["I_WIN_TO_REINVEST"];
                }
            }
        }
        public double bot_wallet
        {
            set
            {
                this.botwallet = value;
            }
        }
        
        public int unit_stake
        {
            get
            {
                return ustake;
            }
        
        }

        public double[] sel_prices { protected get; set; }
        public double[] sel_stakes { get; protected set; }
        /// <summary>
        /// Three cases. Between runs, the stake is `istake` plus the stake needed to win back the
        /// loss at the accumulator odds. On the last bet of a run with adjustment on, the stake is
        /// the full target divided by the current price. Otherwise it is the previous win's profit.
        /// </summary>
        private double getstake {
            get
            {
                double stake_to_return = 0;
                if (Int32.Parse(report["I_WINNERS"]) == 0)
                {                   
                    double loss_t = double.Parse(report["I_LOSS"], Form1.culture_GB);                   
                    // `I_LOSS` is negative, so the extra stake is positive: with `istake` 10,
                    // `I_LOSS` -14, odds 2, 3 bets and no commission, the result is 10 + 14 / (8 -
                    // 1) = 12.
                    stake_to_return = istake + (double.Parse(report["I_LOSS"], Form1.culture_GB) == 0 ? 0 : - (loss_t + Form1.CalcCommission(loss_t, Form1.CommissionCondition.OnlyInLive)) / ((Math.Pow(Double.Parse(report["I_MIN_ODDS"], Form1.culture_GB), Int32.Parse(report["I_NO_WIN_BETS"])) - 1)));
                    if (stake_to_return < 0)
                    {
                        // A negative result falls back to the plain initial stake. Only the `loss`
                        // field is zeroed here; `report` keeps its old values.
                        stake_to_return = istake;
                        loss = 0;
                    }
                }
                else
                {
                    if (report["I_ADJUST_LAST_BET"] == "1" && Int32.Parse(report["I_WINNERS"]) == Int32.Parse(report["I_NO_WIN_BETS"]) - 1)
                    {
                        // Stakes so that the last win brings in the whole run's target, including
                        // the loss carried in `I_INCLUDE_LOSS`. For example, `istake` 10, odds 2,
                        // 3 bets, `I_INCLUDE_LOSS` -4 and price 2.5 give (70 + 4) / 2.5 = 29.6.
                        stake_to_return = (istake * ((Math.Pow(Double.Parse(report["I_MIN_ODDS"], Form1.culture_GB), Int32.Parse(report["I_NO_WIN_BETS"])) - 1)) - (double.Parse(report["I_INCLUDE_LOSS"], Form1.culture_GB))) / price;
                        if (stake_to_return < 0)
                        {
                            stake_to_return = istake;
                            loss = 0;
                        }
                    }
                    else
                    {
                        stake_to_return = Math.Abs(double.Parse(report["I_WIN_TO_REINVEST"], Form1.culture_GB));

                    }
                }
                // Tiny positive stakes are raised to the 0.01 minimum, while an exact 0 stays 0.
                if (stake_to_return < 0.01 && stake_to_return > 0.000001)
                {
                    stake_to_return = 0.01;
                }

                return stake_to_return;
            }
        }
        public double stake {
            get
            {
                double stake_to_return = 0;
                // On the adjusted last bet, 0 is returned until `set` has put "REQUEST_STAKE" into
                // `message`. The `else` branch clears `message`, so each later release needs a new
                // request.
                if(report["I_ADJUST_LAST_BET"] == "1" && Int32.Parse(report["I_WINNERS"]) == Int32.Parse(report["I_NO_WIN_BETS"]) - 1 && !message.Contains("REQUEST_STAKE"))
                {
                    stake_to_return = 0;
                }
                else
                {
                    stake_to_return = getstake;
                    message = "";
                }
                
                // The stake is recorded with three decimals before the minimum is applied, so the
                // report can show a value below 0.01.
                report["I_STAKE"] = stake_to_return.ToString("0.000", Form1.culture_GB);
                report_previous["I_STAKE"] = report["I_STAKE"];
                if (stake_to_return < 0.01 && stake_to_return > 0.000001)
                {
                    stake_to_return = 0.01;
                }

                return stake_to_return;
            }
        }

        public double sel_price
        {
            set
            {
                this.price = value;
            }
        }

        /// <summary>
        /// A loss adds to `loss` and restarts the run. A win increases the winner count and marks
        /// its profit to be staked next. Reaching `I_NO_WIN_BETS` winners completes the run and
        /// clears it. A zero P/L changes nothing before the sync. The method always returns false.
        /// </summary>
        public bool addPL(double pl)
        {
            bool stopbot = false;
            if (pl < 0)
            {
                loss += pl;
                report["I_INCLUDE_LOSS"] = loss.ToString("0.00", Form1.culture_GB);
                report["I_WIN_TO_REINVEST"] = "0";
                report["I_WINNERS"] = "0";
            }
            else if (pl > 0)
            {
                report["I_WINNERS"] = (Int32.Parse(report["I_WINNERS"]) + 1).ToString();
                report["I_WIN_TO_REINVEST"] = pl.ToString("0.00", Form1.culture_GB);
                // The counts are compared as strings, so they match only when both hold the same
                // digit text.
                if (report["I_WINNERS"] == report["I_NO_WIN_BETS"])
                {
                    report["I_WINNERS"] = "0";
                    report["I_WIN_TO_REINVEST"] = "0";
                    report["I_INCLUDE_LOSS"] = "0.00";
                    loss = 0;
                }
            }
            report["WINNINGS TO REINVEST"] = report["I_WIN_TO_REINVEST"];
            report["WINNERS"] = report["I_WINNERS"];
            report["I_RECOVER_LOSS"] = ((Int32)(Double.Parse(loss.ToString()))).ToString();
            report["I_LOSS"] = loss.ToString("0.00", Form1.culture_GB);
            report["LOSS"] = Utilities.ShowWithCurrency(loss, Form1.currency);
            // When the run is one winner short of the target, `cur_stake` is left as it is, and
            // `stake` handles that bet through the REQUEST_STAKE gate.
            if(Int32.Parse(report["I_WINNERS"]) != Int32.Parse(report["I_NO_WIN_BETS"]) - 1)
            {
                cur_stake = getstake;
            }
            return stopbot;
        }
        public event StakePlanStatusEventHandler StakePlanStatusChanged;
    }
}
