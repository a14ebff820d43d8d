/*
 * Handles the option controls of the main form. Picking a trap strategy in dbp_strategies shows or
 * hides its editors, loads their saved values and then locks or unlocks the favourite, selection
 * and stake-plan controls. Most other handlers copy the new control value into Settings1.Default
 * and write that one key through Utilities.writeProperties. Some then recalculate P/L or the next
 * stake. Several filter options only warn that races must be reloaded, because they apply to the
 * grid when races are next loaded. Closing the form saves the window size, unlocks the selected
 * instance and ends the process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using BetBot;
using CSharpAPI5.Utils;

namespace CSharpAPI5;

public partial class Form1 : Form
{

	/// <summary>
	/// Index 1 shows the sequence-trap grid, 2 the first-win-trap picker, 3 the multiple-traps
	/// grid, and 4 and 5 show no editor. Every value 1 to 5 disables the favourite and selection
	/// controls. Any other index, including none selected, hides everything and enables them again.
	/// Apply is disabled after each load, so it only becomes usable after the user edits a grid.
	/// </summary>
	public void Load_DBP_Strategies()
	{
		if (dbp_strategies.SelectedIndex == 1)
		{
			dbp_sequencetrap.Visible = true;
			dbp_labelfirstwintrap.Visible = false;
			dbp_lasttrap_two.Visible = false;
			dbp_apply.Visible = true;
			dbp_multipletraps.Visible = false;
			dbp_firstwintrap.Visible = false;
			((DataGridViewComboBoxColumn)dbp_sequencetrap.Columns[1]).Items.Clear();
			((DataGridViewComboBoxColumn)dbp_sequencetrap.Columns[1]).Items.AddRange("1", "2", "3", "4", "5", "6", "7", "8");
			Utilities.LoadGridValues(dbp_sequencetrap, "DBP_SEQUENCE_TRAP");
			// Count - 1 leaves out the grid's trailing new-row placeholder. With 3 saved rows,
			// Count is 4, so a current trap index of 3 or more wraps back to 0.
			if (dbp_sequencetrap.Rows.Count - 1 <= dbp_cur_trap_in_seq)
			{
				dbp_cur_trap_in_seq = 0;
			}
			// Highlights the trap the sequence is currently on. The IsNewRow check keeps the
			// placeholder row from being coloured when the index points at it.
			foreach (DataGridViewRow row in dbp_sequencetrap.Rows)
			{
				if (row.Index == dbp_cur_trap_in_seq && !row.IsNewRow)
				{
					row.DefaultCellStyle.BackColor = Color.LightBlue;
				}
			}
			dbp_apply.Enabled = false;
			EnableDisableBBP(onoff: false);
		}
		else if (dbp_strategies.SelectedIndex == 2)
		{
			dbp_labelfirstwintrap.Visible = true;
			dbp_lasttrap_two.Visible = true;
			dbp_firstwintrap.Visible = true;
			// The first-win trap can only be picked while "last trap two" is unchecked. This is
			// the same rule that dbp_lasttrap_two_CheckedChanged applies when the box is toggled.
			if (dbp_lasttrap_two.Checked)
			{
				dbp_firstwintrap.Enabled = false;
			}
			else
			{
				dbp_firstwintrap.Enabled = true;
			}
			dbp_apply.Visible = false;
			dbp_sequencetrap.Visible = false;
			dbp_multipletraps.Visible = false;
			dbp_firstwintrap.Items.Clear();
			dbp_firstwintrap.Items.AddRange(new object[] { "1", "2", "3", "4", "5", "6", "7", "8" });
			// IndexOf returns -1 when the stored value is not "1" to "8", and SelectedIndex -1
			// leaves the picker with nothing selected.
			dbp_firstwintrap.SelectedIndex = dbp_firstwintrap.Items.IndexOf(Utilities.GetProperty("DBP_FIRSTWINTRAP").ToString());
			EnableDisableBBP(onoff: false);
		}
		else if (dbp_strategies.SelectedIndex == 3)
		{
			dbp_labelfirstwintrap.Visible = false;
			dbp_lasttrap_two.Visible = false;
			dbp_firstwintrap.Visible = false;
			dbp_sequencetrap.Visible = false;
			dbp_apply.Visible = true;
			dbp_multipletraps.Visible = true;
			Utilities.LoadGridValues(dbp_multipletraps, "DBP_MULTIPLE_TRAPS");
			dbp_apply.Enabled = false;
			EnableDisableBBP(onoff: false);
		}
		else if (dbp_strategies.SelectedIndex == 4)
		{
			dbp_labelfirstwintrap.Visible = false;
			dbp_lasttrap_two.Visible = false;
			dbp_firstwintrap.Visible = false;
			dbp_sequencetrap.Visible = false;
			dbp_apply.Visible = false;
			dbp_multipletraps.Visible = false;
			dbp_apply.Enabled = false;
			EnableDisableBBP(onoff: false);
		}
		else if (dbp_strategies.SelectedIndex == 5)
		{
			dbp_labelfirstwintrap.Visible = false;
			dbp_lasttrap_two.Visible = false;
			dbp_firstwintrap.Visible = false;
			dbp_sequencetrap.Visible = false;
			dbp_apply.Visible = false;
			dbp_multipletraps.Visible = false;
			dbp_apply.Enabled = false;
			EnableDisableBBP(onoff: false);
		}
		else
		{
			dbp_labelfirstwintrap.Visible = false;
			dbp_lasttrap_two.Visible = false;
			dbp_firstwintrap.Visible = false;
			dbp_sequencetrap.Visible = false;
			dbp_multipletraps.Visible = false;
			dbp_apply.Visible = false;
			dbp_apply.Enabled = false;
			EnableDisableBBP(onoff: true);
		}
	}

	/// <summary>
	/// Toggles the favourite and multiple-selection controls together. The stake-plan combo is
	/// disabled only when onoff is true and strategy 4 is selected, and in that case it is also
	/// forced back to its first plan. With the calls in this file, onoff is true only when the
	/// index is outside 1 to 5, so the stake plans end up enabled.
	/// </summary>
	private void EnableDisableBBP(Boolean onoff)
	{
		C_WHICH_FAV.Enabled = onoff;
		multiple_selections.Enabled = onoff;
		if (onoff && dbp_strategies.SelectedIndex == 4)
		{
			C_Stake_Plans.Enabled = false;
		}
		else
		{
			C_Stake_Plans.Enabled = true;
		}
		if (onoff && dbp_strategies.SelectedIndex == 4 && C_Stake_Plans.SelectedIndex != 0)
		{
			C_Stake_Plans.SelectedIndex = 0;
		}
	}

	/// <summary>
	/// Any finished cell edit or removed row marks the grid as changed, so Apply becomes clickable.
	/// </summary>
	private void dbp_multipletraps_CellEndEdit(object sender, DataGridViewCellEventArgs e)
	{
		dbp_apply.Enabled = true;
	}

	private void dbp_multipletraps_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
	{
		dbp_apply.Enabled = true;
	}

	/// <summary>
	/// Only strategies 1 and 3 have a grid to save. Apply is disabled afterwards even when nothing
	/// was written.
	/// </summary>
	private void dbp_apply_Click(object sender, EventArgs e)
	{
		if (dbp_strategies.SelectedIndex == 1)
		{
			Utilities.SaveGridValues(dbp_sequencetrap, "DBP_SEQUENCE_TRAP", separateline: false);
		}
		else if (dbp_strategies.SelectedIndex == 3)
		{
			Utilities.SaveGridValues(dbp_multipletraps, "DBP_MULTIPLE_TRAPS", separateline: false);
		}
		dbp_apply.Enabled = false;
	}

	private void dbp_firstwintrap_SelectedIndexChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
	}

	private void dbp_lasttrap_two_CheckedChanged(object sender, EventArgs e)
	{
		if (dbp_lasttrap_two.Checked)
		{
			dbp_firstwintrap.Enabled = false;
		}
		else
		{
			dbp_firstwintrap.Enabled = true;
		}
		// Saves the checkbox after the picker's enabled state has been updated.
		Utilities.SaveControlProperty((Control)sender);
	}

	private void exitToolStripMenuItem1_Click(object sender, EventArgs e)
	{
		GetThisForm().Close();
	}

	private void scheduleMenuItem_Click(object sender, EventArgs e)
	{
		ScheduleForm scheduleForm = new ScheduleForm();
		scheduleForm.ShowDialog();
		// ShowDialog blocks until the schedule form closes, so SetScheduleTask sees whatever the
		// user saved there.
		SetScheduleTask();
	}

	private void saveToolStripMenuItem_Click(object sender, EventArgs e)
	{
		Utilities.SaveStrategy(this);
	}

	private void export_button_Click(object sender, EventArgs e)
	{
		// The year is padded to four digits and the month and day to two, which gives an
		// eight-digit date stamp for the selected day.
		string stradddate = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
		// The menu item's click supplies ToolStripItemClickedEventArgs and exports XLS. Any other
		// caller, such as the plain button, exports CSV.
		if (e is ToolStripItemClickedEventArgs)
		{
			Utilities.ExportGridToCSV(mainGrid, null, Utilities.ExportFileType.XLS, stradddate);
		}
		else
		{
			Utilities.ExportGridToCSV(mainGrid, null, Utilities.ExportFileType.CSV, stradddate);
		}
	}

	private void requestsps_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		string stradddate = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
		// Opens that day's log file through the shell. The name has no folder, so it resolves
		// against the current working directory.
		Process.Start("dlog" + stradddate + ".txt");
	}

	private void C_BACK_LAY_RATIO_SelectedIndexChanged(object sender, EventArgs e)
	{
		// The same three steps appear in many handlers below: update the in-memory setting, then
		// write that single key to the properties store.
		Settings1.Default.BACK_LAY_RATIO = C_BACK_LAY_RATIO.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("BACK_LAY_RATIO", Settings1.Default.BACK_LAY_RATIO);
		Utilities.writeProperties(dictionary);
	}

	private void check_reload_dogs_CheckedChanged(object sender, EventArgs e)
	{
		// The notice only appears when the grid holds more than one row. Changing the option with
		// no races loaded shows nothing.
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void check_reload_horses_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void last_day_recovery_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void r_uk_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void r_au_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void r_ire_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void r_nzl_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void r_us_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void r_fra_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void r_sin_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void r_uae_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void r_rsa_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void oncycles_stop_CheckedChanged(object sender, EventArgs e)
	{
		// Checked means the cycle counter stops when its limit is met. Unchecked stores "reset",
		// so the counter starts over instead.
		if (oncycles_stop.Checked)
		{
			Settings1.Default.WHEN_CYCLES_MET = "stop";
		}
		else
		{
			Settings1.Default.WHEN_CYCLES_MET = "reset";
		}
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("WHEN_CYCLES_MET", Settings1.Default.WHEN_CYCLES_MET);
		Utilities.writeProperties(dictionary);
	}

	private void stake_plan_dutching_oncycles_stop_CheckedChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
		// Both dutching radio buttons save their own state and then rerun the stake-plan change
		// handler, so the plan reflects the new choice.
		stake_plans_Changed(sender, e);
	}

	private void stake_plan_dutching_oncycles_reset_CheckedChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
		stake_plans_Changed(sender, e);
	}

	private void C_MAX_LOSERS_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.MAX_LOSERS = C_MAX_LOSERS.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("MAX_LOSERS", Settings1.Default.MAX_LOSERS);
		Utilities.writeProperties(dictionary);
		// The P/L is recalculated with all arguments null, so the new loser limit is applied to
		// the current figures straight away.
		CalculatePL(null, null, null, null, null, null);
	}

	private void stake_recovery_include_stake_CheckedChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
		// The flag is set before the recalculation so CalculateNextStake_Global treats this as a
		// fresh P/L calculation.
		lastPLCalculation = true;
		CalculateNextStake_Global();
	}

	private void multiple_selections_SelectedIndexChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
	}

	private void multiple_selections_exclude_fav_CheckedChanged(object sender, EventArgs e)
	{
		// Only one of the two favourite options may be on. Checking this box clears the other one.
		// The other box's handler is detached while its state changes, so the two handlers do not
		// call each other back. The other box is saved explicitly because its own handler does not
		// run.
		if (multiple_selections_exclude_fav.Checked)
		{
			multiple_selections_onlyif_fav.CheckedChanged -= multiple_selections_onlyif_fav_CheckedChanged;
			multiple_selections_onlyif_fav.Checked = !multiple_selections_exclude_fav.Checked;
			Utilities.SaveControlProperty((Control)multiple_selections_onlyif_fav);
			multiple_selections_onlyif_fav.CheckedChanged += multiple_selections_onlyif_fav_CheckedChanged;
		}
		Utilities.SaveControlProperty((Control)sender);
	}

	private void multiple_selections_onlyif_fav_CheckedChanged(object sender, EventArgs e)
	{
		// This mirrors the handler above: checking "only if favourite" clears "exclude favourite"
		// and saves it while that box's handler is detached.
		if (multiple_selections_onlyif_fav.Checked)
		{
			multiple_selections_exclude_fav.CheckedChanged -= multiple_selections_exclude_fav_CheckedChanged;
			multiple_selections_exclude_fav.Checked = !multiple_selections_onlyif_fav.Checked;
			Utilities.SaveControlProperty((Control)multiple_selections_exclude_fav);
			multiple_selections_exclude_fav.CheckedChanged += multiple_selections_exclude_fav_CheckedChanged;
		}
		Utilities.SaveControlProperty((Control)sender);
	}

	private void xthfavourite_SelectedIndexChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
	}

	private void max_liability_SelectedIndexChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
	}

	private void keep_bets_inplay_CheckedChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
	}

	private void stake_rensatix_options_SelectedIndexChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
	}

	private void fibonacci_revert_after_win_CheckedChanged(object sender, EventArgs e)
	{
		Utilities.SaveControlProperty((Control)sender);
		lastPLCalculation = true;
		CalculateNextStake_Global();
	}

	private void C_MAX_WINNERS_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.MAX_WINNERS = C_MAX_WINNERS.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("MAX_WINNERS", Settings1.Default.MAX_WINNERS);
		Utilities.writeProperties(dictionary);
		// Like the max-losers handler, this recalculates the P/L straight away with all arguments
		// null.
		CalculatePL(null, null, null, null, null, null);
	}

	private void TRAILING_CheckedChanged(object sender, EventArgs e)
	{
		if (TRAILING.Checked)
		{
			Settings1.Default.TRAILING = "1";
			// The checkbox text is blanked in both states. The meaning is shown through
			// L_MAX_LOSS, and the stop-on-loss readout resets to "..." until it is recalculated.
			TRAILING.Text = "";
			L_MAX_LOSS.Text = "Trailing Stop";
		}
		else
		{
			Settings1.Default.TRAILING = "0";
			TRAILING.Text = "";
			L_MAX_LOSS.Text = "Max Loss";
		}
		L_STOP_ON_LOSS.Text = "...";
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("TRAILING", Settings1.Default.TRAILING);
		Utilities.writeProperties(dictionary);
	}

	private void Form1_FormClosing(object sender, FormClosingEventArgs e)
	{
		_ = Size;
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// Stores the current size so the next start can restore the window size.
		dictionary.Add("WINDOW_SIZE_HEIGHT", base.Size.Height.ToString());
		dictionary.Add("WINDOW_SIZE_WIDTH", base.Size.Width.ToString());
		Utilities.writeProperties(dictionary);
		if (SelectedInstance != null)
		{
			// The instance unlock happens under lockThis, so it cannot run at the same time as
			// other code that holds the same lock.
			lock (lockThis)
			{
				InstanceManager.Unlock(SelectedInstance);
			}
		}
		try
		{
			// Kill ends the process right away, once the settings above have been written. Any
			// exception is passed to Utilities.Exc instead of stopping the close.
			Process currentProcess = Process.GetCurrentProcess();
			currentProcess.CloseMainWindow();
			currentProcess.Kill();
		}
		catch (Exception e2)
		{
			Utilities.Exc(e2);
		}
	}

	private void Form1_Resize(object sender, EventArgs e)
	{
		// Minimizing hides the form to the tray only when MINIMIZE_TRAY is "1". Otherwise it
		// minimizes normally.
		if (FormWindowState.Minimized == base.WindowState && Utilities.readProperty("MINIMIZE_TRAY") == "1")
		{
			Hide();
			notifyIcon1.Visible = true;
		}
	}

	private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
	{
		// This is the reverse of the tray minimize: show the form, restore its state, then hide
		// the tray icon.
		Show();
		base.WindowState = FormWindowState.Normal;
		notifyIcon1.Visible = false;
	}

	private void C_Place_only_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void C_Normal_markets_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void C_BSP_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
		if (C_BSP.Checked)
		{
			// Turning BSP on forces a fixed set of regions and race types. Some regions stay
			// enabled, RSA, NZL, France and Singapore are locked, dogs are switched off and
			// locked, and horses are forced on and locked. The guard skips the reset when the
			// tested controls already match.
			if (!r_au.Enabled || !r_us.Enabled || !r_fra.Enabled || !r_sin.Enabled || !r_uae.Enabled || r_uk.Enabled || r_rsa.Checked || r_rsa.Enabled || r_nzl.Checked || r_nzl.Enabled || r_ire.Enabled || check_reload_dogs.Checked || check_reload_dogs.Enabled || check_reload_horses.Enabled || !check_reload_horses.Checked)
			{
				r_au.Enabled = true;
				r_us.Enabled = true;
				r_fra.Enabled = false;
				r_sin.Enabled = false;
				r_uae.Enabled = true;
				r_uk.Enabled = true;
				r_rsa.Checked = false;
				r_rsa.Enabled = false;
				r_nzl.Checked = false;
				r_nzl.Enabled = false;
				r_ire.Enabled = true;
				check_reload_dogs.Checked = false;
				check_reload_dogs.Enabled = false;
				check_reload_horses.Enabled = false;
				check_reload_horses.Checked = true;
			}
		}
		else
		{
			// Turning BSP off unlocks every region and race type and resets the choices to UK only
			// and horses only.
			r_au.Checked = false;
			r_au.Enabled = true;
			r_nzl.Checked = false;
			r_nzl.Enabled = true;
			r_ire.Checked = false;
			r_ire.Enabled = true;
			r_us.Checked = false;
			r_sin.Checked = false;
			r_sin.Enabled = true;
			r_fra.Checked = false;
			r_fra.Enabled = true;
			r_uae.Checked = false;
			r_us.Enabled = true;
			r_uk.Checked = true;
			r_uk.Enabled = true;
			r_rsa.Checked = false;
			r_rsa.Enabled = true;
			check_reload_dogs.Checked = false;
			check_reload_dogs.Enabled = true;
			check_reload_horses.Enabled = true;
			check_reload_horses.Checked = true;
		}
	}

	private void Remote_Button_Click(object sender, EventArgs e)
	{
		WebClient webClient = new WebClient();
		_ = Encoding.ASCII.GetString(webClient.DownloadData("")) != "OK";
	}

	private void bf_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		Process.Start(Settings1.Default.BETFAIR_CHARGES_LINK);
		bf_link.LinkVisited = true;
	}

	private void bf_statuslink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		Process.Start("http://service.betfair.info");
		bf_statuslink.LinkVisited = true;
	}

	private void C_MAX_LAY_PRICE_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.MAX_LAY_PRICE = C_MAX_LAY_PRICE.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("MAX_LAY_PRICE", Settings1.Default.MAX_LAY_PRICE);
		Utilities.writeProperties(dictionary);
	}

	private void C_G_MAX_LAY_PRICE_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.G_MAX_LAY_PRICE = C_G_MAX_LAY_PRICE.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("G_MAX_LAY_PRICE", Settings1.Default.G_MAX_LAY_PRICE);
		Utilities.writeProperties(dictionary);
	}

	private void C_WHICH_FAV_SelectedIndexChanged(object sender, EventArgs e)
	{
		// This stores the selected index, not the item text as most of the other combos do.
		Settings1.Default.WHICH_FAV = C_WHICH_FAV.SelectedIndex.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("WHICH_FAV", Settings1.Default.WHICH_FAV);
		Utilities.writeProperties(dictionary);
	}

	private void C_MAX_NO_RUNNERS_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.MAX_NO_RUNNERS = C_MAX_NO_RUNNERS.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("MAX_NO_RUNNERS", Settings1.Default.MAX_NO_RUNNERS);
		Utilities.writeProperties(dictionary);
	}

	private void C_MIN_NO_RUNNERS_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.MIN_NO_RUNNERS = C_MIN_NO_RUNNERS.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("MIN_NO_RUNNERS", Settings1.Default.MIN_NO_RUNNERS);
		Utilities.writeProperties(dictionary);
	}

	private void C_LOSS_POT_RECOVER_SelectedIndexChanged(object sender, EventArgs e)
	{
	}

	private void C_INITIAL_STAKE_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.INITIAL_STAKE = C_INITIAL_STAKE.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("INITIAL_STAKE", Settings1.Default.INITIAL_STAKE);
		Utilities.writeProperties(dictionary);
		// Shifts the displayed next stake by the change in initial stake. With a current next
		// stake of 12, an old initial stake of 10 and a new setting of "5", the label shows 12 -
		// 10 + 5 = 7.
		if (initial_stake > 0.0)
		{
			NEXT_STAKE.Text = Utilities.ShowWithCurrency((next_stake_bet - initial_stake + double.Parse(Settings1.Default["INITIAL_STAKE"].ToString(), culture_GB)), currency);
			// The second market's stake is nullable. When it has no value, its label is left
			// unchanged.
			if (next_stake_betAU.HasValue)
			{
				Label nEXT_STAKEAU = NEXT_STAKEAU;
				double? num = (next_stake_betAU - initial_stake + double.Parse(Settings1.Default["INITIAL_STAKE"].ToString(), culture_GB));
				nEXT_STAKEAU.Text = Utilities.ShowWithCurrency(num, currency);
			}
		}
		lastPLCalculation = true;
		CalculateNextStake_Global();
	}

	private void C_UNSETTLED_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.UNSETTLED = C_UNSETTLED.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("UNSETTLED", Settings1.Default.UNSETTLED);
		Utilities.writeProperties(dictionary);
	}

	private void C_MAXIMUM_LOSS_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.MAXIMUM_LOSS = C_MAXIMUM_LOSS.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("MAXIMUM_LOSS", Settings1.Default.MAXIMUM_LOSS);
		Utilities.writeProperties(dictionary);
	}

	private void C_MAXIMUM_PROFIT_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.MAXIMUM_PROFIT = C_MAXIMUM_PROFIT.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("MAXIMUM_PROFIT", Settings1.Default.MAXIMUM_PROFIT);
		Utilities.writeProperties(dictionary);
	}

	private void check_simulation_CheckedChanged(object sender, EventArgs e)
	{
		if (mainGrid.Rows.Count > 1)
		{
			MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}
	}

	private void C_SECONDS_BEFORE_PLACE_BET_SelectedIndexChanged(object sender, EventArgs e)
	{
		try
		{
			// string2seconds maps the combo's display text to a number of seconds, and the number
			// is stored as text.
			Settings1.Default.SECONDS_BEFORE_PLACE_BET = string2seconds[C_SECONDS_BEFORE_PLACE_BET.SelectedItem.ToString()].ToString();
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("SECONDS_BEFORE_PLACE_BET", Settings1.Default.SECONDS_BEFORE_PLACE_BET);
			Utilities.writeProperties(dictionary);
			DateTime time = Utilities.ToBST(DateTime.Now);
			foreach (DataGridViewRow row in mainGrid.Rows)
			{
				_ = int.Parse(row.Cells["marketId"].Value.ToString());
				// The difference is negative while the race is still in the future. With a setting
				// of 60, a race 120 seconds away gives -120, which is below -60, so its favourite
				// and lay cells are cleared. A race 30 seconds away gives -30 and is left as it
				// is.
				if (time.Subtract(DateTime.Parse(row.Cells["startTime"].Value.ToString(), culture_GB)).TotalSeconds < (double)(-int.Parse(Settings1.Default["SECONDS_BEFORE_PLACE_BET"].ToString(), culture_GB)))
				{
					row.Cells["favourite"].Value = "";
					row.Cells["lay"].Value = "";
				}
			}
		}
		catch (Exception ex)
		{
			Utilities.Exc(ex);
		}
	}

	private void C_COMPETITIVENESS_SelectedIndexChanged(object sender, EventArgs e)
	{
		// This only updates the in-memory setting. Unlike its neighbours, it writes nothing to the
		// properties store.
		Settings1.Default.COMPETITIVENESS = C_COMPETITIVENESS.SelectedItem.ToString();
	}

	private void stake_bank_percentage_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.BANK_PERCENTAGE_STAKE = stake_bank_percentage.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("BANK_PERCENTAGE_STAKE", Settings1.Default.BANK_PERCENTAGE_STAKE);
		Utilities.writeProperties(dictionary);
		// Each stake-sizing option recalculates the next stake as soon as it is saved.
		CalculateNextStake_Global();
	}

	private void stake_liability_amount_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.LIABILITY_FIXED_AMOUNT = stake_liability_amount.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("LIABILITY_FIXED_AMOUNT", Settings1.Default.LIABILITY_FIXED_AMOUNT);
		Utilities.writeProperties(dictionary);
		CalculateNextStake_Global();
	}

	private void stake_bank_liability_percentage_SelectedIndexChanged(object sender, EventArgs e)
	{
		Settings1.Default.BANK_PERCENTAGE_LIABILITY = stake_bank_liability_percentage.SelectedItem.ToString();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("BANK_PERCENTAGE_LIABILITY", Settings1.Default.BANK_PERCENTAGE_LIABILITY);
		Utilities.writeProperties(dictionary);
		CalculateNextStake_Global();
	}
}
