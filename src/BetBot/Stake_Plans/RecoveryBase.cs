/*
 * Builds a Windows Forms panel for recovery stake settings: a loss percentage, a bet count, a
 * cycle count and a stop-or-reset choice. The constructor runs the designer setup first, then
 * fills each drop-down with numbers and selects a default. Only the bets list is public.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BetBot.Stake_Plans
{
    public class RecoveryBase : UserControl
    {
        private IContainer components;
        /// <summary>
        /// Starts checked. It shares a group box with the reset button, so the two are mutually
        /// exclusive.
        /// </summary>
        private System.Windows.Forms.RadioButton stake_plan_recoverybase_oncycles_stop;
        private GroupBox stopreset_group;
        private RadioButton stake_plan_recoverybase_oncycles_reset;
        private Label stake_plan_dutching_label22;
        private ComboBox stake_plan_recoverybase_circles;
        private Label stake_plan_dutching_label14;
        private ComboBox stake_plan_recoverybase_percentage;
        public System.Windows.Forms.ComboBox stake_plan_recoverybase_bets;
        private Label stake_plan_dutching_label12;
        private Label L_RECOVERY_CYCLES;
        private Label label15;
        private Label label13;

        public RecoveryBase()
        {
            // This must run first, because the lists filled below are only created here.
            InitializeComponent();

            for (int i = 1; i <= 200; i++)
            {
                stake_plan_recoverybase_percentage.Items.Add(i.ToString());
            }
            // Items start at 1, so index 50 selects "51".
            stake_plan_recoverybase_percentage.SelectedIndex = 50;

            for (int i = 1; i <= 100; i++)
            {
                stake_plan_recoverybase_bets.Items.Add(i.ToString());
            }
            // Index 2 selects "3".
            stake_plan_recoverybase_bets.SelectedIndex = 2;

            for (int i = 0; i <= 25; i++)
            {
                stake_plan_recoverybase_circles.Items.Add(i.ToString());
            }
            // This list starts at 0, so index 3 selects "3".
            stake_plan_recoverybase_circles.SelectedIndex = 3;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Nothing here assigns components, so it can be null.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.stake_plan_recoverybase_oncycles_stop = new System.Windows.Forms.RadioButton();
            this.stopreset_group = new System.Windows.Forms.GroupBox();
            this.stake_plan_recoverybase_oncycles_reset = new System.Windows.Forms.RadioButton();
            this.stake_plan_dutching_label22 = new System.Windows.Forms.Label();
            this.stake_plan_recoverybase_circles = new System.Windows.Forms.ComboBox();
            this.stake_plan_dutching_label14 = new System.Windows.Forms.Label();
            this.stake_plan_recoverybase_percentage = new System.Windows.Forms.ComboBox();
            this.stake_plan_recoverybase_bets = new System.Windows.Forms.ComboBox();
            this.stake_plan_dutching_label12 = new System.Windows.Forms.Label();
            this.L_RECOVERY_CYCLES = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.stopreset_group.SuspendLayout();
            this.SuspendLayout();
            // 
            // stake_plan_recoverybase_oncycles_stop
            // 
            this.stake_plan_recoverybase_oncycles_stop.AutoSize = true;
            this.stake_plan_recoverybase_oncycles_stop.Checked = true;
            this.stake_plan_recoverybase_oncycles_stop.Location = new System.Drawing.Point(11, 16);
            this.stake_plan_recoverybase_oncycles_stop.Name = "stake_plan_recoverybase_oncycles_stop";
            this.stake_plan_recoverybase_oncycles_stop.Size = new System.Drawing.Size(45, 17);
            this.stake_plan_recoverybase_oncycles_stop.TabIndex = 55;
            this.stake_plan_recoverybase_oncycles_stop.TabStop = true;
            this.stake_plan_recoverybase_oncycles_stop.Text = "stop";
            this.stake_plan_recoverybase_oncycles_stop.UseVisualStyleBackColor = true;
            // 
            // stopreset_group
            // 
            this.stopreset_group.Controls.Add(this.stake_plan_recoverybase_oncycles_stop);
            this.stopreset_group.Controls.Add(this.stake_plan_recoverybase_oncycles_reset);
            this.stopreset_group.Location = new System.Drawing.Point(147, 5);
            this.stopreset_group.Name = "stopreset_group";
            this.stopreset_group.Size = new System.Drawing.Size(67, 59);
            this.stopreset_group.TabIndex = 100;
            this.stopreset_group.TabStop = false;
            // 
            // stake_plan_recoverybase_oncycles_reset
            // 
            this.stake_plan_recoverybase_oncycles_reset.AutoSize = true;
            this.stake_plan_recoverybase_oncycles_reset.Location = new System.Drawing.Point(11, 37);
            this.stake_plan_recoverybase_oncycles_reset.Name = "stake_plan_recoverybase_oncycles_reset";
            this.stake_plan_recoverybase_oncycles_reset.Size = new System.Drawing.Size(48, 17);
            this.stake_plan_recoverybase_oncycles_reset.TabIndex = 56;
            this.stake_plan_recoverybase_oncycles_reset.Text = "reset";
            this.stake_plan_recoverybase_oncycles_reset.UseVisualStyleBackColor = true;
            // 
            // stake_plan_dutching_label22
            // 
            this.stake_plan_dutching_label22.AutoSize = true;
            this.stake_plan_dutching_label22.Location = new System.Drawing.Point(6, 53);
            this.stake_plan_dutching_label22.Name = "stake_plan_dutching_label22";
            this.stake_plan_dutching_label22.Size = new System.Drawing.Size(19, 13);
            this.stake_plan_dutching_label22.TabIndex = 99;
            this.stake_plan_dutching_label22.Text = "for";
            // 
            // stake_plan_recoverybase_circles
            // 
            this.stake_plan_recoverybase_circles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_plan_recoverybase_circles.FormattingEnabled = true;
            this.stake_plan_recoverybase_circles.Location = new System.Drawing.Point(42, 50);
            this.stake_plan_recoverybase_circles.Name = "stake_plan_recoverybase_circles";
            this.stake_plan_recoverybase_circles.Size = new System.Drawing.Size(52, 21);
            this.stake_plan_recoverybase_circles.TabIndex = 98;
            // 
            // stake_plan_dutching_label14
            // 
            this.stake_plan_dutching_label14.AutoSize = true;
            this.stake_plan_dutching_label14.Location = new System.Drawing.Point(7, 6);
            this.stake_plan_dutching_label14.Name = "stake_plan_dutching_label14";
            this.stake_plan_dutching_label14.Size = new System.Drawing.Size(15, 13);
            this.stake_plan_dutching_label14.TabIndex = 97;
            this.stake_plan_dutching_label14.Text = "%";
            // 
            // stake_plan_recoverybase_percentage
            // 
            this.stake_plan_recoverybase_percentage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_plan_recoverybase_percentage.FormattingEnabled = true;
            this.stake_plan_recoverybase_percentage.Location = new System.Drawing.Point(42, 3);
            this.stake_plan_recoverybase_percentage.Name = "stake_plan_recoverybase_percentage";
            this.stake_plan_recoverybase_percentage.Size = new System.Drawing.Size(52, 21);
            this.stake_plan_recoverybase_percentage.TabIndex = 95;
            // 
            // stake_plan_recoverybase_bets
            // 
            this.stake_plan_recoverybase_bets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_plan_recoverybase_bets.FormattingEnabled = true;
            this.stake_plan_recoverybase_bets.Location = new System.Drawing.Point(42, 26);
            this.stake_plan_recoverybase_bets.Name = "stake_plan_recoverybase_bets";
            this.stake_plan_recoverybase_bets.Size = new System.Drawing.Size(52, 21);
            this.stake_plan_recoverybase_bets.TabIndex = 101;
            // 
            // stake_plan_dutching_label12
            // 
            this.stake_plan_dutching_label12.AutoSize = true;
            this.stake_plan_dutching_label12.Location = new System.Drawing.Point(3, 29);
            this.stake_plan_dutching_label12.Name = "stake_plan_dutching_label12";
            this.stake_plan_dutching_label12.Size = new System.Drawing.Size(28, 13);
            this.stake_plan_dutching_label12.TabIndex = 96;
            this.stake_plan_dutching_label12.Text = "over";
            // 
            // L_RECOVERY_CYCLES
            // 
            this.L_RECOVERY_CYCLES.AutoSize = true;
            this.L_RECOVERY_CYCLES.Location = new System.Drawing.Point(100, 54);
            this.L_RECOVERY_CYCLES.Name = "L_RECOVERY_CYCLES";
            this.L_RECOVERY_CYCLES.Size = new System.Drawing.Size(37, 13);
            this.L_RECOVERY_CYCLES.TabIndex = 104;
            this.L_RECOVERY_CYCLES.Text = "cycles";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(100, 7);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(37, 13);
            this.label15.TabIndex = 103;
            this.label15.Text = "of loss";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(99, 30);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(27, 13);
            this.label13.TabIndex = 102;
            this.label13.Text = "bets";
            // 
            // RecoveryBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.L_RECOVERY_CYCLES);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.stopreset_group);
            this.Controls.Add(this.stake_plan_dutching_label22);
            this.Controls.Add(this.stake_plan_recoverybase_circles);
            this.Controls.Add(this.stake_plan_dutching_label14);
            this.Controls.Add(this.stake_plan_recoverybase_percentage);
            this.Controls.Add(this.stake_plan_recoverybase_bets);
            this.Controls.Add(this.stake_plan_dutching_label12);
            this.Name = "RecoveryBase";
            this.Size = new System.Drawing.Size(222, 100);
            this.stopreset_group.ResumeLayout(false);
            this.stopreset_group.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
