/*
 * Sizes bets as an initial stake times a multiplier that Form1.MultipleStake returns for a
 * position in a sequence. The position is a static field shared by every instance. addPL moves it
 * one step on each loss and back to the start on each win, and the stake property reads it on
 * every call. init resets the position and restores the initial stake from the saved report, and
 * import refreshes it. Editing the sequence in the dialog raises the base change event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CSharpAPI5;
using CSharpAPI5.Utils;

namespace BetBot
{
    public class CustomMultiplier : StakePlanBase, BetBot.Stake_Plans.IStake_Plan, BetBot.Stake_Plans.IRecoveryPlan
    {
        private System.ComponentModel.IContainer components = null;
        private Button custommultiplieropen;
        private NumericUpDown stake_plan_custommultiplier_initialstake;

        public CustomMultiplier()
        {
            InitializeComponent();
            // A decimal with scale 2 makes 1 into 0.01, the smallest value the box accepts.
            stake_plan_custommultiplier_initialstake.Minimum = new decimal(1, 0, 0, false, 2);
            stake_plan_custommultiplier_initialstake.DecimalPlaces = 2;
            stake_plan_custommultiplier_initialstake.Value = new decimal(10);
            // Matches the box's starting value of 10; init or import may later replace it from the
            // report.
            custom_init_stake = 10.00;
            
            custommultiplieropen.Click += custommultiplieropen_Click;

            init();
        }

        private void custommultiplieropen_Click(object sender, EventArgs e)
        {
            var f = new FibonacciForm();
            // The handler is attached to each new dialog, and ShowDialog blocks until that dialog
            // closes.
            f.SequenceChanged += f_SequenceChanged;
            f.ShowDialog();
        }

        public void PostEnable()
        {

        }

        private void f_SequenceChanged(object sender, EventArgs e)
        {
            // Passes a sequence edit on as a change to this plan, with this control as the sender.
            this.StakePlanBase_ValueChanged(this, e);
        }

        /// <summary>
        /// Zero-based, so 0 picks the first multiplier; being static, every instance steps the same
        /// position.
        /// </summary>
        public static int indexInSequence = 0;
        /// <summary>
        /// The last position seen by RecoveryChangeCheck.
        /// </summary>
        public static int indexInSequence2 = 0;

        double custom_init_stake { get; set; }

        public override void init()
        {
         
            indexInSequence = 0;
            // A non-empty previous report is copied into a new dictionary, so later changes to
            // report leave report_previous as it was. A missing initial stake is added as default
            // text, while a stored one is parsed with the GB culture.
            if (report_previous.Count > 0)
            {
                report = new System.Collections.Generic.Dictionary<string, string>(report_previous);
                if (!report.ContainsKey("I_INITIALSTAKE"))
                    report.Add("I_INITIALSTAKE", "10.00");
                else
                    custom_init_stake = double.Parse(report["I_INITIALSTAKE"], Form1.culture_GB);
            }
            else
            {
                // With no previous report, both dictionaries start fresh and custom_init_stake
                // keeps its current value.
                report = new System.Collections.Generic.Dictionary<string, string>();
                report.Add("I_INITIALSTAKE", "10.00");
                report_previous = new System.Collections.Generic.Dictionary<string, string>();
            }
        }

        public override bool forlaybets
        {
            get
            {
                return true;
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
                return "Custom Multiplier";
            }
        }

        public static string codename
        {
            get
            {
                return "CUSTOMMULTIPLIER";
            }
        }

        public override string code
        {
            get
            {
                return "CUSTOMMULTIPLIER";
            }
        }

        public override bool dependsonprice
        {
            get
            {
                return false;
            }
        }

        public override event StakePlanStatusEventHandler StakePlanStatusChanged;

        public void CalculateNextStake(bool lastPLCalculation)
        {
            // Status and logging happen only for the last PL calculation; the status shows the
            // position one-based.
            if (lastPLCalculation)
            { 
                if (StakePlanStatusChanged != null)
                    StakePlanStatusChanged(true, "Multiplier Index: " + (indexInSequence + 1).ToString());

                string betfile = CSharpAPI5.Form1.selected_date.Year.ToString("0000") + CSharpAPI5.Form1.selected_date.Month.ToString("00") + CSharpAPI5.Form1.selected_date.Day.ToString("00");
                // Appends a tab-separated line with the zero-based index to a log file named from
                // the selected date as yyyyMMdd.
                Utilities.write(code + "\t" + "indexInSequence" + "\t" + Math.Round((double)indexInSequence, 2).ToString(Form1.culture_GB) + "\n", "log" + betfile + ".txt");
            }

        }

        public bool RecoveryChangeCheck()
        {
            // Returns true once per change of indexInSequence and records the new value, so repeat
            // calls with no new change return false.
            if (indexInSequence2 != indexInSequence) indexInSequence2 = indexInSequence; else return false;
            return true;
        }

        public override void import(KeyValuePair<string, string> kvp)
        {
            base.import(kvp);
            // The stake is re-read only when the report holds the key.
            if(report.ContainsKey("I_INITIALSTAKE"))
                custom_init_stake = double.Parse(this.report["I_INITIALSTAKE"], Form1.culture_GB);
        }

        public override double stake
        {
            get
            {
                // Passes a one-based position: with a 10.00 initial stake and two straight losses,
                // the index is 2, so the stake is 10.00 times MultipleStake(3, true).
                return custom_init_stake * Form1.MultipleStake(indexInSequence + 1, true);
            }
        }

        public override Dictionary<int,bool> Check(object[] o)
        {
            return null;
        }

        public override bool addPL(double pl)
        {
            // A PL of exactly 0 leaves the position unchanged.
            if (pl < 0)
            {
                CustomMultiplier.indexInSequence++;
            }
            else
            if (pl > 0)
            {
                CustomMultiplier.indexInSequence = 0;
            }
            
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // Frees designer components only on an explicit dispose, not during finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.custommultiplieropen = new System.Windows.Forms.Button();
            this.stake_plan_custommultiplier_initialstake = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.stake_plan_custommultiplier_initialstake)).BeginInit();
            this.SuspendLayout();
            // 
            // custommultiplieropen
            // 
            this.custommultiplieropen.Location = new System.Drawing.Point(48, 51);
            this.custommultiplieropen.Name = "custommultiplieropen";
            this.custommultiplieropen.Size = new System.Drawing.Size(107, 23);
            this.custommultiplieropen.TabIndex = 0;
            this.custommultiplieropen.Text = "Edit Sequence";
            this.custommultiplieropen.UseVisualStyleBackColor = true;
            // 
            // stake_plan_custommultiplier_initialstake
            // 
            this.stake_plan_custommultiplier_initialstake.Location = new System.Drawing.Point(48, 11);
            this.stake_plan_custommultiplier_initialstake.Name = "stake_plan_custommultiplier_initialstake";
            this.stake_plan_custommultiplier_initialstake.Size = new System.Drawing.Size(107, 20);
            this.stake_plan_custommultiplier_initialstake.TabIndex = 1;
            // 
            // CustomMultiplier
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.stake_plan_custommultiplier_initialstake);
            this.Controls.Add(this.custommultiplieropen);
            this.Name = "CustomMultiplier";
            this.Size = new System.Drawing.Size(201, 101);
            ((System.ComponentModel.ISupportInitialize)(this.stake_plan_custommultiplier_initialstake)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
