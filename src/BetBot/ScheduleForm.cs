/*
 * Lets the user choose when races reload and what happens when a session-end trigger is hit, then
 * saves those choices. The triggers are profit target, stop loss, winner count, loser count and
 * minutes after the last race. The constructor builds the controls, passes a default value for
 * each settings key to Utilities.AddNewProperty, and disables the reload time picker when the
 * reload default is off. Every change handler only enables the Apply button. Apply disables it
 * again and hands the listed controls to Utilities.SaveControlProperty. On load, the time zone
 * label is filled in from the TIMEZONE setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using CSharpAPI5.Utils;
using TORDENEX.Utils;

namespace BetBot
{
    /// <summary>
    /// Settings dialog for race reloads and end-of-session actions. Each control's Name doubles as
    /// its settings key.
    /// </summary>
    public class ScheduleForm : Form
    {
        private IContainer components;

        /// <summary>
        /// While this box is checked, reloadattime can be edited; while it is clear,
        /// schedule_reload_CheckedChanged disables the picker.
        /// </summary>
        private CheckBox schedule_reload;

        private DateTimePicker reloadattime;

        private Button schedule_apply;

        private CheckBox autoselectall_reload;

        private CheckBox check_after_profit;

        private CheckBox check_after_loss;

        private CheckBox start_bot_after_reload;

        private CheckBox check_after_last;

        /// <summary>
        /// InitializeComponent sets no Minimum or Maximum, so the WinForms defaults of 0 to 100
        /// apply, and the default of 30 falls inside that range.
        /// </summary>
        private NumericUpDown numeric_minutes_after_last;

        private Label TZ_label;

        private CheckBox schedule_reload_at_profit;

        private CheckBox schedule_reload_at_loss;

        private Label label1;

        private Label label2;

        private Label label3;

        /// <summary>
        /// The five action combos are drop-down lists with the same two items, so each holds "Close
        /// application", "Shutdown computer", or no selection at all.
        /// </summary>
        private ComboBox action_after_profit;

        private ComboBox action_after_loss;

        private ComboBox action_after_last;

        private ComboBox action_after_losers;

        private ComboBox action_after_winners;

        private Label label4;

        private Label label5;

        private CheckBox check_after_losers;

        private CheckBox check_after_winners;

        public ScheduleForm()
        {
            InitializeComponent();
            schedule_reload.CheckedChanged += new EventHandler(schedule_reload_CheckedChanged);
            // Keys match control names, so each default pairs with one control. Action defaults
            // must equal a combo item text exactly ("Close application"). The minutes field starts
            // at 30.
            Utilities.AddNewProperty(this, new Dictionary<string, string>
            {
                { "reloadattime", "00:00:00" },
                { "schedule_reload", "0" },
                { "schedule_reload_at_profit", "0" },
                { "schedule_reload_at_loss", "0" },
                { "autoselectall_reload", "0" },
                { "check_after_profit", "0" },
                { "check_after_loss", "0" },
                { "check_after_losers", "0" },
                { "check_after_winners", "0" },
                { "start_bot_after_reload", "0" },
                { "check_after_last", "0" },
                { "action_after_losers", "Close application" },
                { "action_after_winners", "Close application" },
                { "action_after_profit", "Close application" },
                { "action_after_loss", "Close application" },
                { "action_after_last", "Close application" },
                { "numeric_minutes_after_last", "30" }
            }, new Dictionary<string, string>());
            // Settings are looked up by upper-cased key. The time picker starts disabled when the
            // schedule_reload default is "0".
            if (Settings1.Default.Properties["schedule_reload".ToUpper()].DefaultValue.ToString() == "0")
            {
                reloadattime.Enabled = false;
            }
        }

        /// <summary>
        /// The reload time can only be edited while the reload box is checked. Toggling it also
        /// counts as an unsaved edit.
        /// </summary>
        private void schedule_reload_CheckedChanged(object sender, EventArgs e)
        {
            if (schedule_reload.Checked)
            {
                reloadattime.Enabled = true;
            }
            else
            {
                reloadattime.Enabled = false;
            }
            schedule_apply.Enabled = true;
        }

        private void schedule_apply_Click(object sender, EventArgs e)
        {
            // Greyed out again right away, so Apply only lights up after the next change.
            schedule_apply.Enabled = false;
            // Every persisted control must be listed here and in the constructor's defaults. A
            // control left out of this list is never saved.
            List<Control> control = new List<Control>
            {
                schedule_reload,
                schedule_reload_at_profit,
                schedule_reload_at_loss,
                reloadattime,
                check_after_profit,
                check_after_loss,
                check_after_losers,
                check_after_winners,
                action_after_losers,
                action_after_winners,
                autoselectall_reload,
                start_bot_after_reload,
                check_after_last,
                action_after_profit,
                action_after_loss,
                action_after_last,
                numeric_minutes_after_last
            };
            // The same control list drives saving, and the empty dictionary mirrors the second
            // argument given to AddNewProperty in the constructor.
            Utilities.SaveControlProperty(control, new Dictionary<string, string>());
        }

        /// <summary>
        /// Each change handler below re-enables Apply so pending edits can be saved.
        /// </summary>
        private void reloadattime_ValueChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void autoselectall_reload_CheckedChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void start_bot_after_reload_CheckedChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        /// <summary>
        /// InitializeComponent also attaches this handler to schedule_reload_at_profit, so toggling
        /// either box enables Apply. In the same way, check_after_loss_CheckedChanged serves
        /// schedule_reload_at_loss.
        /// </summary>
        private void check_after_profit_CheckedChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void check_after_loss_CheckedChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void check_after_last_CheckedChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void numeric_minutes_after_last_ValueChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        /// <summary>
        /// Load fires before the form is first shown, so the designer text "UTC" is replaced with
        /// the configured zone's offset before the user sees it.
        /// </summary>
        private void ScheduleForm_Load(object sender, EventArgs e)
        {
            // TIMEZONE holds an index into TimeZoneNames. int.Parse throws if the stored value is
            // not a whole number.
            string displayName = TimeZoneInformation.GetTimeZone(TimeZoneInformation.TimeZoneNames[int.Parse(Utilities.GetProperty("TIMEZONE"))]).DisplayName;
            // Keeps the text up to and including the first ")". For example, "(UTC+01:00)
            // Amsterdam" becomes "(UTC+01:00)". With no ")", IndexOf returns -1 and the label
            // becomes empty.
            TZ_label.Text = displayName.Substring(0, displayName.IndexOf(")") + 1);
        }

        private void action_after_last_SelectedIndexChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void action_after_loss_SelectedIndexChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void action_after_profit_SelectedIndexChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void check_after_losers_CheckedChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void action_after_losers_SelectedIndexChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void action_after_winners_SelectedIndexChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        private void check_after_winners_CheckedChanged(object sender, EventArgs e)
        {
            schedule_apply.Enabled = true;
        }

        /// <summary>
        /// The child controls sit in Controls and are disposed by base.Dispose; components is
        /// disposed only when it is non-null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates each control, sets its Name to the settings key used by the constructor and
        /// Apply, and wires it to a handler that enables Apply, which itself starts disabled. Each
        /// trigger row has a check box with no text at x 12, an action combo at x 33, and a label
        /// at x 160 that carries the wording. Layout is suspended while controls are added and
        /// resumed at the end. The NumericUpDown is wrapped in BeginInit and EndInit so its
        /// properties are applied together.
        /// </summary>
        private void InitializeComponent()
        {
            schedule_reload = new CheckBox();
            reloadattime = new DateTimePicker();
            schedule_apply = new Button();
            autoselectall_reload = new CheckBox();
            check_after_profit = new CheckBox();
            check_after_loss = new CheckBox();
            start_bot_after_reload = new CheckBox();
            check_after_last = new CheckBox();
            numeric_minutes_after_last = new NumericUpDown();
            TZ_label = new Label();
            schedule_reload_at_profit = new CheckBox();
            schedule_reload_at_loss = new CheckBox();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            action_after_profit = new ComboBox();
            action_after_loss = new ComboBox();
            action_after_last = new ComboBox();
            action_after_losers = new ComboBox();
            action_after_winners = new ComboBox();
            label4 = new Label();
            label5 = new Label();
            check_after_losers = new CheckBox();
            check_after_winners = new CheckBox();
            ((ISupportInitialize)numeric_minutes_after_last).BeginInit();
            SuspendLayout();
            schedule_reload.AutoSize = true;
            schedule_reload.Location = new System.Drawing.Point(12, 12);
            schedule_reload.Name = "schedule_reload";
            schedule_reload.Size = new System.Drawing.Size(101, 17);
            schedule_reload.TabIndex = 0;
            schedule_reload.Text = "Reload races at";
            schedule_reload.UseVisualStyleBackColor = true;
            schedule_reload.CheckedChanged += new EventHandler(schedule_reload_CheckedChanged);
            reloadattime.CustomFormat = "HH:mm:ss";
            reloadattime.Format = DateTimePickerFormat.Custom;
            reloadattime.Location = new System.Drawing.Point(119, 9);
            reloadattime.Name = "reloadattime";
            reloadattime.ShowUpDown = true;
            reloadattime.Size = new System.Drawing.Size(80, 20);
            reloadattime.TabIndex = 1;
            reloadattime.ValueChanged += new EventHandler(reloadattime_ValueChanged);
            schedule_apply.Enabled = false;
            schedule_apply.Location = new System.Drawing.Point(134, 268);
            schedule_apply.Name = "schedule_apply";
            schedule_apply.Size = new System.Drawing.Size(75, 23);
            schedule_apply.TabIndex = 2;
            schedule_apply.Text = "Apply";
            schedule_apply.UseVisualStyleBackColor = true;
            schedule_apply.Click += new EventHandler(schedule_apply_Click);
            autoselectall_reload.AutoSize = true;
            autoselectall_reload.Location = new System.Drawing.Point(12, 90);
            autoselectall_reload.Name = "autoselectall_reload";
            autoselectall_reload.Size = new System.Drawing.Size(160, 17);
            autoselectall_reload.TabIndex = 3;
            autoselectall_reload.Text = "Select All Races after reload";
            autoselectall_reload.UseVisualStyleBackColor = true;
            autoselectall_reload.CheckedChanged += new EventHandler(autoselectall_reload_CheckedChanged);
            check_after_profit.AutoSize = true;
            check_after_profit.Location = new System.Drawing.Point(12, 136);
            check_after_profit.Name = "check_after_profit";
            check_after_profit.Size = new System.Drawing.Size(15, 14);
            check_after_profit.TabIndex = 4;
            check_after_profit.UseVisualStyleBackColor = true;
            check_after_profit.CheckedChanged += new EventHandler(check_after_profit_CheckedChanged);
            check_after_loss.AutoSize = true;
            check_after_loss.Location = new System.Drawing.Point(12, 159);
            check_after_loss.Name = "check_after_loss";
            check_after_loss.Size = new System.Drawing.Size(15, 14);
            check_after_loss.TabIndex = 5;
            check_after_loss.UseVisualStyleBackColor = true;
            check_after_loss.CheckedChanged += new EventHandler(check_after_loss_CheckedChanged);
            start_bot_after_reload.AutoSize = true;
            start_bot_after_reload.Location = new System.Drawing.Point(12, 113);
            start_bot_after_reload.Name = "start_bot_after_reload";
            start_bot_after_reload.Size = new System.Drawing.Size(123, 17);
            start_bot_after_reload.TabIndex = 6;
            start_bot_after_reload.Text = "Start Bot after reload";
            start_bot_after_reload.UseVisualStyleBackColor = true;
            start_bot_after_reload.CheckedChanged += new EventHandler(start_bot_after_reload_CheckedChanged);
            check_after_last.AutoSize = true;
            check_after_last.Location = new System.Drawing.Point(12, 228);
            check_after_last.Name = "check_after_last";
            check_after_last.Size = new System.Drawing.Size(15, 14);
            check_after_last.TabIndex = 7;
            check_after_last.UseVisualStyleBackColor = true;
            check_after_last.CheckedChanged += new EventHandler(check_after_last_CheckedChanged);
            numeric_minutes_after_last.Location = new System.Drawing.Point(34, 251);
            numeric_minutes_after_last.Name = "numeric_minutes_after_last";
            numeric_minutes_after_last.Size = new System.Drawing.Size(69, 20);
            numeric_minutes_after_last.TabIndex = 8;
            numeric_minutes_after_last.ValueChanged += new EventHandler(numeric_minutes_after_last_ValueChanged);
            TZ_label.AutoSize = true;
            TZ_label.Location = new System.Drawing.Point(205, 12);
            TZ_label.Name = "TZ_label";
            TZ_label.Size = new System.Drawing.Size(29, 13);
            TZ_label.TabIndex = 9;
            TZ_label.Text = "UTC";
            schedule_reload_at_profit.AutoSize = true;
            schedule_reload_at_profit.Location = new System.Drawing.Point(12, 35);
            schedule_reload_at_profit.Name = "schedule_reload_at_profit";
            schedule_reload_at_profit.Size = new System.Drawing.Size(183, 17);
            schedule_reload_at_profit.TabIndex = 10;
            schedule_reload_at_profit.Text = "Reload races after profit target hit";
            schedule_reload_at_profit.UseVisualStyleBackColor = true;
            schedule_reload_at_profit.CheckedChanged += new EventHandler(check_after_profit_CheckedChanged);
            schedule_reload_at_loss.AutoSize = true;
            schedule_reload_at_loss.Location = new System.Drawing.Point(12, 58);
            schedule_reload_at_loss.Name = "schedule_reload_at_loss";
            schedule_reload_at_loss.Size = new System.Drawing.Size(171, 17);
            schedule_reload_at_loss.TabIndex = 11;
            schedule_reload_at_loss.Text = "Reload races after stop loss hit";
            schedule_reload_at_loss.UseVisualStyleBackColor = true;
            schedule_reload_at_loss.CheckedChanged += new EventHandler(check_after_loss_CheckedChanged);
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(160, 136);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(103, 13);
            label1.TabIndex = 12;
            label1.Text = "when profit target hit";
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(160, 159);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(98, 13);
            label2.TabIndex = 13;
            label2.Text = "when loss target hit";
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(160, 228);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(113, 13);
            label3.TabIndex = 14;
            label3.Text = "at x min. after last race";
            action_after_profit.DropDownStyle = ComboBoxStyle.DropDownList;
            action_after_profit.FormattingEnabled = true;
            action_after_profit.Items.AddRange(new object[]
            {
                "Close application",
                "Shutdown computer"
            });
            action_after_profit.Location = new System.Drawing.Point(33, 133);
            action_after_profit.Name = "action_after_profit";
            action_after_profit.Size = new System.Drawing.Size(121, 21);
            action_after_profit.TabIndex = 15;
            action_after_profit.SelectedIndexChanged += new EventHandler(action_after_profit_SelectedIndexChanged);
            action_after_loss.DropDownStyle = ComboBoxStyle.DropDownList;
            action_after_loss.FormattingEnabled = true;
            action_after_loss.Items.AddRange(new object[]
            {
                "Close application",
                "Shutdown computer"
            });
            action_after_loss.Location = new System.Drawing.Point(33, 156);
            action_after_loss.Name = "action_after_loss";
            action_after_loss.Size = new System.Drawing.Size(121, 21);
            action_after_loss.TabIndex = 16;
            action_after_loss.SelectedIndexChanged += new EventHandler(action_after_loss_SelectedIndexChanged);
            action_after_last.DropDownStyle = ComboBoxStyle.DropDownList;
            action_after_last.FormattingEnabled = true;
            action_after_last.Items.AddRange(new object[]
            {
                "Close application",
                "Shutdown computer"
            });
            action_after_last.Location = new System.Drawing.Point(33, 225);
            action_after_last.Name = "action_after_last";
            action_after_last.Size = new System.Drawing.Size(121, 21);
            action_after_last.TabIndex = 17;
            action_after_last.SelectedIndexChanged += new EventHandler(action_after_last_SelectedIndexChanged);
            action_after_losers.DropDownStyle = ComboBoxStyle.DropDownList;
            action_after_losers.FormattingEnabled = true;
            action_after_losers.Items.AddRange(new object[]
            {
                "Close application",
                "Shutdown computer"
            });
            action_after_losers.Location = new System.Drawing.Point(33, 202);
            action_after_losers.Name = "action_after_losers";
            action_after_losers.Size = new System.Drawing.Size(121, 21);
            action_after_losers.TabIndex = 23;
            action_after_losers.SelectedIndexChanged += new EventHandler(action_after_losers_SelectedIndexChanged);
            action_after_winners.DropDownStyle = ComboBoxStyle.DropDownList;
            action_after_winners.FormattingEnabled = true;
            action_after_winners.Items.AddRange(new object[]
            {
                "Close application",
                "Shutdown computer"
            });
            action_after_winners.Location = new System.Drawing.Point(33, 179);
            action_after_winners.Name = "action_after_winners";
            action_after_winners.Size = new System.Drawing.Size(121, 21);
            action_after_winners.TabIndex = 22;
            action_after_winners.SelectedIndexChanged += new EventHandler(action_after_winners_SelectedIndexChanged);
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(160, 205);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(127, 13);
            label4.TabIndex = 21;
            label4.Text = "when number of losers hit";
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(160, 182);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(136, 13);
            label5.TabIndex = 20;
            label5.Text = "when number of winners hit";
            check_after_losers.AutoSize = true;
            check_after_losers.Location = new System.Drawing.Point(12, 205);
            check_after_losers.Name = "check_after_losers";
            check_after_losers.Size = new System.Drawing.Size(15, 14);
            check_after_losers.TabIndex = 19;
            check_after_losers.UseVisualStyleBackColor = true;
            check_after_losers.CheckedChanged += new EventHandler(check_after_losers_CheckedChanged);
            check_after_winners.AutoSize = true;
            check_after_winners.Location = new System.Drawing.Point(12, 182);
            check_after_winners.Name = "check_after_winners";
            check_after_winners.Size = new System.Drawing.Size(15, 14);
            check_after_winners.TabIndex = 18;
            check_after_winners.UseVisualStyleBackColor = true;
            check_after_winners.CheckedChanged += new EventHandler(check_after_winners_CheckedChanged);
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(331, 303);
            Controls.Add(action_after_losers);
            Controls.Add(action_after_winners);
            Controls.Add(label4);
            Controls.Add(label5);
            Controls.Add(check_after_losers);
            Controls.Add(check_after_winners);
            Controls.Add(action_after_last);
            Controls.Add(action_after_loss);
            Controls.Add(action_after_profit);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(schedule_reload_at_loss);
            Controls.Add(schedule_reload_at_profit);
            Controls.Add(TZ_label);
            Controls.Add(numeric_minutes_after_last);
            Controls.Add(check_after_last);
            Controls.Add(start_bot_after_reload);
            Controls.Add(check_after_loss);
            Controls.Add(check_after_profit);
            Controls.Add(autoselectall_reload);
            Controls.Add(schedule_apply);
            Controls.Add(reloadattime);
            Controls.Add(schedule_reload);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ScheduleForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += new EventHandler(ScheduleForm_Load);
            ((ISupportInitialize)numeric_minutes_after_last).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
