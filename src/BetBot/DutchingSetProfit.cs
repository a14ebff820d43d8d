/*
 * A WinForms stake-plan panel for back-bet dutching: it sizes each selection's stake so the whole
 * book returns a set target profit, and rejects bets when the book is out of range or the market
 * is a place market. The constructor seeds the profit and maximum-book fields from two numeric
 * inputs, then init rebuilds the report dictionary. After the base import, import re-reads
 * I_PROFIT and I_PERC from report. The stake getter combines profit, commission, the book of
 * sel_prices and any loss held in rdata.
 */
using CSharpAPI5;
using CSharpAPI5.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BetBot
{
    public class DutchingSetProfit : StakePlanBase, Stake_Plans.IStake_Plan

    {
        /// <summary>
        /// Maximum book percentage; Check rejects any book above it.
        /// </summary>
        double perc = 0;
        /// <summary>
        /// Target profit; it is set in the constructor before stake can cast it.
        /// </summary>
        double? profit = null;
        public DutchingSetProfit()
        {            
            InitializeComponent();

            this.stake_plan_dutchingprofit_profit.Minimum = 0.01m;
            this.stake_plan_dutchingprofit_profit.DecimalPlaces = 2;
            this.stake_plan_dutchingprofit_profit.Value = 10;
                        
            this.stake_plan_dutchingprofit_perc.Minimum = 0.01m;
            // Maximum is raised before Value is set, because NumericUpDown's default Maximum of
            // 100 would reject a value of 120.
            this.stake_plan_dutchingprofit_perc.Maximum = 500m;
            this.stake_plan_dutchingprofit_perc.DecimalPlaces = 2;
            this.stake_plan_dutchingprofit_perc.Value = 120;

            profit = (double)this.stake_plan_dutchingprofit_profit.Value;
            perc = (double)this.stake_plan_dutchingprofit_perc.Value;

            init();
        }

        public override void init()
        {
            // With a previous report, each missing key gets a default. An existing I_PROFIT
            // overrides the profit field, but I_PERC is not parsed here, so perc keeps its
            // constructor value until import.
            if (this.report_previous.Count > 0)
            {
                this.report = new Dictionary<string, string>( this.report_previous);
                if (!this.report.ContainsKey("I_PROFIT"))
                    this.report.Add("I_PROFIT", "10.00");
                else
                    this.profit = double.Parse(this.report["I_PROFIT"], Form1.culture_GB);

                if (!this.report.ContainsKey("I_PERC"))
                    this.report.Add("I_PERC", "120.00");                
            }
            else
            {
                // With no previous report, both keys get defaults and report_previous becomes an
                // empty dictionary.
                this.report = new Dictionary<string, string>();
                this.report.Add("I_PROFIT", "10.0");
                this.report.Add("I_PERC", "120.00");
                this.report_previous = new Dictionary<string, string>();

            }
        }

        public override bool forlaybets
        {
            get
            {
                return false;
            }
        }

        public override bool forbackbets
        {
            get
            {
                return true;
            }
        }

        public override string name
        {
            get
            {
                return "Dutching set profit";
            }
        }

        public static string codename
        {
            get
            {
                return "DUTCHINGPROFIT";
            }
        }

        public override string code
        {
            get
            {
                return "DUTCHINGPROFIT";
            }
        }


        /// ///////////////////////////////////////////////////////
        /// ///////////////////////////////////////////////////////



        public override bool dependsonprice
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Passes the current stake, which is computed from sel_price at call time, to rdata; it
        /// does nothing when rdata is null.
        /// </summary>
        public void CalculateNextStake(bool lastPLCalculation)
        {

            if (this.rdata != null)
                this.rdata.CalculateNextStake(lastPLCalculation, this.stake, this.recovery_percentage, false, this.recovery_circles, this.recovery_bets, this.oncycles);
        }

        /// <summary>
        /// Requires rdata to be set.
        /// </summary>
        public bool RecoveryChangeCheck()
        {
            return this.rdata.RecoveryChangeCheck();
        }

        public override void import(KeyValuePair<string, string> kvp)
        {
            // The base import runs first so that report already holds the incoming value before it
            // is parsed.
            base.import(kvp);

            if (this.report.ContainsKey("I_PROFIT"))
                this.profit = double.Parse(this.report["I_PROFIT"], Form1.culture_GB);

            if (this.report.ContainsKey("I_PERC"))
                this.perc = double.Parse(this.report["I_PERC"], Form1.culture_GB);
        }

        public void PostEnable()
        {
        }

        public override double stake
        {
            get
            {
                // With no selection price, the target profit itself is returned as the stake.
                if (this.sel_price != 0)
                {
                    double? getstake;
                    // r is the share of total payout left as profit. For example, a book value of
                    // 0.75 gives r = 0.25, so a profit of 10 with no commission needs a payout of
                    // 40, and a price of 2.0 gets a stake of 20.
                    double r = 1 - Utilities.GetBookPercentage(this.sel_prices);
                    getstake = ((double)profit + Form1.CalcCommission((double)profit, Form1.CommissionCondition.OnlyInLive)) / r;
                    
                    // The recovery part subtracts the chosen share of the loss over the net odds.
                    // For example, a loss of 10 at 50% and a price of 2.0 takes off 5.
                    return ((double)getstake / this.sel_price) - (rdata != null ? ((this.rdata.loss_to_recover * this.recovery_percentage) / 100.0) / (this.sel_price - 1) : 0);
                }
                else
                    return (double)this.profit;
            }
        }

        /// <summary>
        /// Each flag starts true. The first failing test sets its flag false and returns at once.
        /// o[0] holds the price array and o[1] holds the row id.
        /// </summary>
        public override Dictionary<int, bool> Check(object[] o)
        {
            Dictionary<int, bool> res = new Dictionary<int, bool>()
            {
                {Form1.NO_BET_DUTCHING_OUTSIDE_BOOK, true },
                {Form1.NO_BET_NOT_SUPPORTED, true },
            };

            if (o.Length >= 1 && o[0] is double[])
            {
                double[] pl = o[0] as double[];

                double? p = Utilities.GetBookPercentage(pl) * 100.0;

                // The book fraction is scaled to a percent, so 0.75 becomes 75, which passes a
                // limit of 120. Zero or any value of 100 or more fails regardless of perc.
                if (p == 0 || p >= 100.0 || p > this.perc)
                {
                    res[Form1.NO_BET_DUTCHING_OUTSIDE_BOOK] = false;
                    return res;
                }
            }

            if (o.Length >= 2 && o[1] is Int32)
            {
                int rowid = (int)o[1];

                // The market name is matched case-insensitively for "(place)".
                if (Form1.rowsmap2.ContainsKey(rowid) && Form1.rowsmap2[rowid].Cells.ContainsKey("marketName") && Form1.rowsmap2[rowid].Cells["marketName"].ToLower().Contains("(place)"))
                {
                    res[Form1.NO_BET_NOT_SUPPORTED] = false;
                    return res;
                }
            }

            return res;
        }

        public override bool addPL(double pl)
        {
            // After recording, it reports true in every case.
            base.addPL(pl);

            return true;
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;
        private NumericUpDown stake_plan_dutchingprofit_profit;
        private NumericUpDown stake_plan_dutchingprofit_perc;
        private Label label1;
        private Label label2;

        private void InitializeComponent()
        {
            this.stake_plan_dutchingprofit_profit = new System.Windows.Forms.NumericUpDown();
            this.stake_plan_dutchingprofit_perc = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.stake_plan_dutchingprofit_profit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stake_plan_dutchingprofit_perc)).BeginInit();
            this.SuspendLayout();
            // 
            // stake_plan_dutchingprofit_profit
            // 
            this.stake_plan_dutchingprofit_profit.Location = new System.Drawing.Point(91, 7);
            this.stake_plan_dutchingprofit_profit.Name = "stake_plan_dutchingprofit_profit";
            this.stake_plan_dutchingprofit_profit.Size = new System.Drawing.Size(92, 20);
            this.stake_plan_dutchingprofit_profit.TabIndex = 0;
            // 
            // stake_plan_dutchingprofit_perc
            // 
            this.stake_plan_dutchingprofit_perc.Location = new System.Drawing.Point(91, 34);
            this.stake_plan_dutchingprofit_perc.Name = "stake_plan_dutchingprofit_perc";
            this.stake_plan_dutchingprofit_perc.Size = new System.Drawing.Size(92, 20);
            this.stake_plan_dutchingprofit_perc.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Target Profit";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Max Book %";
            // 
            // DutchingSetProfit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.stake_plan_dutchingprofit_perc);
            this.Controls.Add(this.stake_plan_dutchingprofit_profit);
            this.Name = "DutchingSetProfit";
            this.Size = new System.Drawing.Size(201, 101);
            ((System.ComponentModel.ISupportInitialize)(this.stake_plan_dutchingprofit_profit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stake_plan_dutchingprofit_perc)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
