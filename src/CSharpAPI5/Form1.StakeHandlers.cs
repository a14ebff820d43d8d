/*
 * Event handlers for the stake and strategy controls of the main form. Most of them store a new
 * value in Settings1.Default or through Utilities.SaveControlProperty or writeProperties, and many
 * then set lastPLCalculation before they recalculate the next stake. The stake plan selector shows
 * and enables the controls of the chosen built-in plan, or hosts a registered plan from StakePlans
 * in groupBox3, and saves its type as STAKE_PLAN_TYPE, which other handlers read back later. The
 * ACCUMULATORS_BACKING plan gets its minimum odds from the two min lay price settings and the
 * MARKET property. The result-source checkboxes share one handler, which stops and disposes a
 * Timer kept in the checkbox's Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Web;
using Newtonsoft.Json;
using CSharpAPI5.Utils;
using BetBot;
using static CSharpAPI5.Utils.Utilities;
using static BetBot.Settings1;
using System.Reflection;
using BetBot.Utils;
using System.Data.SqlClient;
using System.Data.Common;
using BetBot.Stake_Plans;
using System.Management;

namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
		/// <summary>
		/// A new drift value discards selectionsToPlace by replacing it with an empty dictionary
		/// and hides selectionsGrid. Unlike the min lay price handlers, it only sets
		/// Settings1.Default and does not call writeProperties.
		/// </summary>
		private void C_SIGNIFICANT_DRIFT_SelectedIndexChanged(object sender, EventArgs e)
		{
			Settings1.Default.SIGNIFICANT_DRIFT = C_SIGNIFICANT_DRIFT.SelectedItem.ToString();
			selectionsToPlace = new Dictionary<int, List<int>>();
			selectionsGrid.Visible = false;
		}

		/// <summary>
		/// Saves MIN_LAY_PRICE both in Settings1.Default and through writeProperties. New minimum
		/// odds are pushed into the plan only while the stored STAKE_PLAN_TYPE is
		/// ACCUMULATORS_BACKING.
		/// </summary>
		private void C_MIN_LAY_PRICE_SelectedIndexChanged(object sender, EventArgs e)
		{
			Settings1.Default.MIN_LAY_PRICE = C_MIN_LAY_PRICE.SelectedItem.ToString();
			Dictionary<string, string> properties = new Dictionary<string, string>();
			properties.Add("MIN_LAY_PRICE", Settings1.Default.MIN_LAY_PRICE);
			Utilities.writeProperties(properties);
			if (Utilities.GetProperty("STAKE_PLAN_TYPE") == "ACCUMULATORS_BACKING")
			{
				Accumulator_backing_set_min_odds();
			}

		}

		/// <summary>
		/// Chooses one minimum odds value and imports it into the ACCUMULATORS_BACKING plan.
		/// Example on market "A" with MIN 1.50 and G 2.00: 1.50 &lt;= 2.00, so 1.50 is used. With
		/// MIN 3.00 and G 2.00, G's 2.00 is used, so market "A" gets the lower of the two. Market
		/// "H" always takes MIN_LAY_PRICE, and any other market takes G_MIN_LAY_PRICE.
		/// </summary>
		private void Accumulator_backing_set_min_odds()
		{
			double min_lay_price = 0;
			// For "A" both strings are parsed with culture_GB, and text that is not a number
			// throws FormatException. For "H" the comparison is short-circuited, so only
			// MIN_LAY_PRICE is parsed.
			if ((Utilities.GetProperty("MARKET") == "A" && double.Parse(Settings1.Default.MIN_LAY_PRICE, culture_GB) <= double.Parse(Settings1.Default.G_MIN_LAY_PRICE, culture_GB))  ||
				Utilities.GetProperty("MARKET") == "H")
			{
				min_lay_price = double.Parse(Settings1.Default.MIN_LAY_PRICE, culture_GB);
			}
			else
			{
				min_lay_price = double.Parse(Settings1.Default.G_MIN_LAY_PRICE, culture_GB);
			}
			// The loop goes over every registered plan, but the imports reach only the entry whose
			// key is ACCUMULATORS_BACKING.
			foreach (KeyValuePair<string, BetBot.Stake_Plans.IStake_Plan> entry in StakePlans)
			{
				if (entry.Key.Equals("ACCUMULATORS_BACKING"))
				{
					// Formatted with two decimals in culture_GB, so 1.5 is passed as "1.50".
					entry.Value.import(new KeyValuePair<string, string>("I_MIN_ODDS", min_lay_price.ToString("0.00", culture_GB)));
					// The stored no-win-bets count is forwarded only when the property exists.
					// Otherwise the plan keeps whatever it held before.
					if (Utilities.GetProperty("STAKE_PLAN_ACCUMULATORS_BACKING_NO_WIN_BETS") != null)
					{
						entry.Value.import(new KeyValuePair<string, string>("I_NO_WIN_BETS", Utilities.GetProperty("STAKE_PLAN_ACCUMULATORS_BACKING_NO_WIN_BETS")));
					}
				}
			}
			// Set before CalculateNextStake_Global, the same pattern the other recalculating
			// handlers follow.
			lastPLCalculation = true;
			CalculateNextStake_Global();
		}

		/// <summary>
		/// Mirror of the MIN_LAY_PRICE handler for the G_MIN_LAY_PRICE value. Both feed the same
		/// selection in Accumulator_backing_set_min_odds.
		/// </summary>
		private void C_G_MIN_LAY_PRICE_SelectedIndexChanged(object sender, EventArgs e)
		{
			Settings1.Default.G_MIN_LAY_PRICE = C_G_MIN_LAY_PRICE.SelectedItem.ToString();
			Dictionary<string, string> properties = new Dictionary<string, string>();
			properties.Add("G_MIN_LAY_PRICE", Settings1.Default.G_MIN_LAY_PRICE);
			Utilities.writeProperties(properties);
			if (Utilities.GetProperty("STAKE_PLAN_TYPE") == "ACCUMULATORS_BACKING")
			{
				Accumulator_backing_set_min_odds();
			}
		}

		/// <summary>
		/// The plan selector sets stake_fixed.Checked, which raises this event, but the handler
		/// changes no state. Setting Checked from there has no side effect here, and the same holds
		/// for the other empty radio handlers below.
		/// </summary>
		private void stake_fixed_CheckedChanged(object sender, EventArgs e)
		{
			if (stake_fixed.Checked)
			{
			
			}
		}

		private void stake_bank_CheckedChanged(object sender, EventArgs e)
		{
			if (stake_bank.Checked)
			{
				
			}
		}

		private void stake_liability_CheckedChanged(object sender, EventArgs e)
		{
			if (stake_liability.Checked)
			{
				
			}
		}

		private void stake_bank_liability_CheckedChanged(object sender, EventArgs e)
		{
			if (stake_bank_liability.Checked)
			{
			
			}
		}

		private void stake_recovery_CheckedChanged(object sender, EventArgs e)
		{
			if (stake_recovery.Checked)
			{
			
			}
		}

		/// <summary>
		/// Recalculates for every stored plan type except STAKE_FIXED. That includes the plans
		/// registered in StakePlans.
		/// </summary>
		private void stake_recovery_percentage_SelectedIndexChanged(object sender, EventArgs e)
		{
			Settings1.Default.RECOVERY_PERCENTAGE = stake_recovery_percentage.SelectedItem.ToString();
			Dictionary<string, string> properties = new Dictionary<string, string>();
			properties.Add("RECOVERY_PERCENTAGE", Settings1.Default.RECOVERY_PERCENTAGE);
			Utilities.writeProperties(properties);
			if (Utilities.GetProperty("STAKE_PLAN_TYPE") != "STAKE_FIXED")
			{
				lastPLCalculation = true;
				CalculateNextStake_Global();
			}
		}

		private void stake_recovery_bets_SelectedIndexChanged(object sender, EventArgs e)
		{
			Settings1.Default.RECOVERY_BETS = stake_recovery_bets.SelectedItem.ToString();
			Dictionary<string, string> properties = new Dictionary<string, string>();
			properties.Add("RECOVERY_BETS", Settings1.Default.RECOVERY_BETS);
			Utilities.writeProperties(properties);
			// Unlike the percentage handler, recalculation here happens only when the stored plan
			// type is not a key of StakePlans, which means only for the built-in plans.
			if (!StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
			{
				lastPLCalculation = true;
				CalculateNextStake_Global();
			}
		}

		/// <summary>
		/// Same rule as recovery bets: the value is saved, and the stake is recalculated only for a
		/// plan type that is not registered in StakePlans.
		/// </summary>
		private void stake_recovery_circles_SelectedIndexChanged(object sender, EventArgs e)
		{
			Settings1.Default.RECOVERY_CIRCLES = stake_recovery_circles.SelectedItem.ToString();
			Dictionary<string, string> properties = new Dictionary<string, string>();
			properties.Add("RECOVERY_CIRCLES", Settings1.Default.RECOVERY_CIRCLES);
			Utilities.writeProperties(properties);
			if (!StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
			{
				lastPLCalculation = true;
				CalculateNextStake_Global();
			}
		}

		private void stake_fibonacci_CheckedChanged(object sender, EventArgs e)
		{
			if (stake_fibonacci.Checked)
			{
			
			}
		}

		/// <summary>
		/// Shows only the options of the chosen plan, saves STAKE_PLAN_TYPE, and recalculates the
		/// next stake. Two if-chains run one after the other. The first chain handles the built-in
		/// plans. The second chain either sets up Rensatix or restores the shared controls and looks
		/// the selection up in StakePlans. The last step always sets bank_upwards_only.
		/// </summary>
		private void C_Stake_Plans_SelectedIndexChanged(object sender, EventArgs e)
        {
			// Called with two empty arrays before any plan-specific setup, so the branches below
			// decide the final state of groupBox3's controls.
			Utilities.EnableStakePlanControls(groupBox3, new List<string>().ToArray(), new string[0]);
			// Each plan that is a StakePlanBase user control is hidden and taken out of groupBox3.
			// It is removed only if groupBox3 holds it, so at most the plan re-added below ends up
			// hosted there.
			foreach (KeyValuePair<string, BetBot.Stake_Plans.IStake_Plan> entry in StakePlans)
			{
				if (entry.Value is BetBot.StakePlanBase)
				{
					((entry.Value as BetBot.StakePlanBase)).Visible = false;
					if (groupBox3.Controls.Contains((entry.Value as BetBot.StakePlanBase)))
					{
						groupBox3.Controls.Remove((entry.Value as BetBot.StakePlanBase));
					}
				}
			}

			// Visible by default. Each branch then decides again whether the initial stake
			// applies.
			C_INITIAL_STAKE.Visible = true;

            // Hidden for every selection; no branch below shows them again.
            text_recovery.Visible = false;
            check_recovery.Visible = false;
            // Each branch compares SelectedIndex with the position of a fixed item text. If a text
            // is missing from Items, IndexOf returns -1, which matches only when nothing is
            // selected.
            if (C_Stake_Plans.SelectedIndex == C_Stake_Plans.Items.IndexOf("Fixed stake"))
            {
                stake_fixed.Checked = true;
                stake_recovery_bets.Enabled = false;
                stake_recovery_circles.Enabled = false;
                stake_recovery_percentage.Enabled = false;
                oncycles_reset.Enabled = false;
                oncycles_stop.Enabled = false;

                stake_bank_liability_percentage.Visible = false;
                stake_liability_amount.Visible = false;
                stake_bank_percentage.Visible = false;
                C_INITIAL_STAKE.Visible = true;
                stake_recovery_include_stake.Visible = false;
				bank_upwards_only.Visible = false;
				rensatix_stake_plan_group.Visible = false;
				fibonacci_revert_after_win.Visible = false;
				stake_plan_dutching_fibonacci_custom.Visible = false;

                // The stored string is what other handlers read through
                // GetProperty("STAKE_PLAN_TYPE"); the recovery percentage handler, for example,
                // compares it with STAKE_FIXED.
                Settings1.Default.STAKE_PLAN_TYPE = "STAKE_FIXED";
				Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("STAKE_PLAN_TYPE", Settings1.Default.STAKE_PLAN_TYPE);
				Utilities.writeProperties(properties);

				// Fixed, recovery, Fibonacci, Rensatix and registered plans set lastPLCalculation
				// before recalculating; the two bank-percentage plans and the fixed liability plan
				// do not.
				lastPLCalculation = true;
                CalculateNextStake(STAKE_FIXED);
            }
            else if (C_Stake_Plans.SelectedIndex == C_Stake_Plans.Items.IndexOf("% of bank stake"))
            {
                // The only built-in branch that shows stake_bank_percentage and hides
                // C_INITIAL_STAKE while setting bank_upwards_only visible.
                stake_bank.Checked = true;
                stake_recovery_bets.Enabled = false;
                stake_recovery_circles.Enabled = false;
                stake_recovery_percentage.Enabled = false;
                oncycles_reset.Enabled = false;
                oncycles_stop.Enabled = false;

                stake_bank_liability_percentage.Visible = false;
                stake_liability_amount.Visible = false;
                stake_bank_percentage.Visible = true;
                C_INITIAL_STAKE.Visible = false;
                stake_recovery_include_stake.Visible = false;
				bank_upwards_only.Visible = true;
				rensatix_stake_plan_group.Visible = false;
				fibonacci_revert_after_win.Visible = false;
				stake_plan_dutching_fibonacci_custom.Visible = false;

				Settings1.Default.STAKE_PLAN_TYPE = "STAKE_BANK";
				Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("STAKE_PLAN_TYPE", Settings1.Default.STAKE_PLAN_TYPE);
				Utilities.writeProperties(properties);

				CalculateNextStake(STAKE_BANK);
            }
            else if (C_Stake_Plans.SelectedIndex == C_Stake_Plans.Items.IndexOf("Fixed liability stake"))
            {
                // Shows only the liability amount input; every recovery and cycle option is
                // disabled.
                stake_liability.Checked = true;
                stake_recovery_bets.Enabled = false;
                stake_recovery_circles.Enabled = false;
                stake_recovery_percentage.Enabled = false;
                oncycles_reset.Enabled = false;
                oncycles_stop.Enabled = false;

                stake_bank_liability_percentage.Visible = false;
                stake_liability_amount.Visible = true;
                stake_bank_percentage.Visible = false;
                C_INITIAL_STAKE.Visible = false;
                stake_recovery_include_stake.Visible = false;
				bank_upwards_only.Visible = false;
				rensatix_stake_plan_group.Visible = false;
				fibonacci_revert_after_win.Visible = false;
				stake_plan_dutching_fibonacci_custom.Visible = false;

				Settings1.Default.STAKE_PLAN_TYPE = "STAKE_LIABILITY";
				Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("STAKE_PLAN_TYPE", Settings1.Default.STAKE_PLAN_TYPE);
				Utilities.writeProperties(properties);

				CalculateNextStake(STAKE_LIABILITY);
            }
            else if (C_Stake_Plans.SelectedIndex == C_Stake_Plans.Items.IndexOf("% bank liability stake"))
            {
                // Shows only the bank liability percentage input, with the same disabled recovery
                // and cycle options as the other percentage plans.
                stake_bank_liability.Checked = true;
                stake_recovery_bets.Enabled = false;
                stake_recovery_circles.Enabled = false;
                stake_recovery_percentage.Enabled = false;
                oncycles_reset.Enabled = false;
                oncycles_stop.Enabled = false;
                
                stake_bank_liability_percentage.Visible = true;
                stake_liability_amount.Visible = false;
                stake_bank_percentage.Visible = false;
				fibonacci_revert_after_win.Visible = false;
				stake_plan_dutching_fibonacci_custom.Visible = false;
                C_INITIAL_STAKE.Visible = false;
                stake_recovery_include_stake.Visible = false;
				bank_upwards_only.Visible = false;
				rensatix_stake_plan_group.Visible = false;

				Settings1.Default.STAKE_PLAN_TYPE = "STAKE_BANK_LIABILITY";
				Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("STAKE_PLAN_TYPE", Settings1.Default.STAKE_PLAN_TYPE);
				Utilities.writeProperties(properties);

				CalculateNextStake(STAKE_BANK_LIABILITY);
            }
            else if (C_Stake_Plans.SelectedIndex == C_Stake_Plans.Items.IndexOf("Recovery stake"))
            {
                stake_recovery.Checked = true;

                // BET_TYPE is compared case-insensitively with "l". For lay bets, recovery bets
                // are enabled and the include-stake option is shown. For any other bet type both
                // stay off, and recovery percentage is enabled either way.
                if (Settings1.Default.BET_TYPE.ToLower() == "l")
                {
                    stake_recovery_bets.Enabled = true;
                    stake_recovery_percentage.Enabled = true;
                    stake_recovery_include_stake.Visible = true;
                }
                else
                {
                    stake_recovery_bets.Enabled = false;
                    stake_recovery_percentage.Enabled = true;
                    stake_recovery_include_stake.Visible = false;
                }
				bank_upwards_only.Visible = false;
				// Circles and the reset and stop options on cycles are enabled for recovery
				// whatever the bet type.
				stake_recovery_circles.Enabled = true;
                oncycles_reset.Enabled = true;
                oncycles_stop.Enabled = true;


                stake_bank_liability_percentage.Visible = false;
                stake_liability_amount.Visible = false;
                stake_bank_percentage.Visible = false;
				fibonacci_revert_after_win.Visible = false;
				stake_plan_dutching_fibonacci_custom.Visible = false;
                C_INITIAL_STAKE.Visible = true;
				rensatix_stake_plan_group.Visible = false;

				Settings1.Default.STAKE_PLAN_TYPE = "STAKE_RECOVERY";
				Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("STAKE_PLAN_TYPE", Settings1.Default.STAKE_PLAN_TYPE);
				Utilities.writeProperties(properties);

				lastPLCalculation = true;
                CalculateNextStake(STAKE_RECOVERY);
            }
            else if (C_Stake_Plans.SelectedIndex == C_Stake_Plans.Items.IndexOf("Fibonacci stake"))
            {
                // Fibonacci enables circles and cycle reset and stop but not recovery bets or
                // percentage. It is the only built-in branch that shows
                // fibonacci_revert_after_win.
                stake_fibonacci.Checked = true;
                stake_recovery_bets.Enabled = false;
                stake_recovery_circles.Enabled = true;
                stake_recovery_percentage.Enabled = false;
                oncycles_reset.Enabled = true;
                oncycles_stop.Enabled = true;
				bank_upwards_only.Visible = false;
				stake_bank_liability_percentage.Visible = false;
                stake_liability_amount.Visible = false;
                stake_bank_percentage.Visible = false;
                C_INITIAL_STAKE.Visible = true;
                stake_recovery_include_stake.Visible = false;
				rensatix_stake_plan_group.Visible = false;
				fibonacci_revert_after_win.Visible = true;
				stake_plan_dutching_fibonacci_custom.Visible = false;
				Settings1.Default.STAKE_PLAN_TYPE = "STAKE_FIBONACCI";
				Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("STAKE_PLAN_TYPE", Settings1.Default.STAKE_PLAN_TYPE);
				Utilities.writeProperties(properties);

				lastPLCalculation = true;
                CalculateNextStake(STAKE_FIBONACCI);
            }

            // This second chain runs after the first one whatever branch ran there. After a
            // built-in plan it falls into one of the two restoring branches, which make the shared
            // controls visible and re-enable the lay price limits.
            if (C_Stake_Plans.SelectedIndex == C_Stake_Plans.Items.IndexOf("Rensatix stake"))
            {
                // Hides the recovery, cycle and label controls; both branches below make them
                // visible again.
                stake_fibonacci.Visible = false;
                stake_recovery_bets.Visible = false;
                stake_recovery_circles.Visible = false;
                stake_recovery_percentage.Visible = false;
                oncycles_reset.Visible = false;
                oncycles_stop.Visible = false;
                stopreset_group.Visible = false;
                stake_plan_dutching_label14.Visible = false;
                stake_plan_dutching_label12.Visible = false;
                stake_plan_dutching_label22.Visible = false;
                label15.Visible = false;
                label13.Visible = false;
                L_RECOVERY_CYCLES.Visible = false;

                stake_bank_liability_percentage.Visible = false;
                stake_liability_amount.Visible = false;
                stake_bank_percentage.Visible = false;
                C_INITIAL_STAKE.Visible = false;
                stake_recovery_include_stake.Visible = false;
                rensatix_stake_plan_group.Visible = true;
                // Rensatix turns off all four lay price limits; the other branches switch them back
                // on.
                C_G_MIN_LAY_PRICE.Enabled = false;
                C_G_MAX_LAY_PRICE.Enabled = false;
                C_MIN_LAY_PRICE.Enabled = false;
                C_MAX_LAY_PRICE.Enabled = false;
                fibonacci_revert_after_win.Visible = false;
				stake_plan_dutching_fibonacci_custom.Visible = false;
				bank_upwards_only.Visible = false;

				Settings1.Default.STAKE_PLAN_TYPE = "STAKE_RENSATIX";
				Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("STAKE_PLAN_TYPE", Settings1.Default.STAKE_PLAN_TYPE);
				Utilities.writeProperties(properties);

				lastPLCalculation = true;
                // The stake is recalculated before highlight_bet is cleared.
                CalculateNextStake(STAKE_RENSATIX);
                // Rensatix clears the highlight reasons kept for earlier bets.
                highlight_bet.Clear();
            }
			else if (C_Stake_Plans.SelectedIndex == C_Stake_Plans.Items.IndexOf("STAKE_FIBONACCI"))
			{
				stake_fibonacci.Visible = true;
				stake_recovery_bets.Visible = true;
				stake_recovery_circles.Visible = true;
				stake_recovery_percentage.Visible = true;
				oncycles_reset.Visible = true;
				oncycles_stop.Visible = true;
				stopreset_group.Visible = true;
				stake_plan_dutching_label14.Visible = true;
				stake_plan_dutching_label12.Visible = true;
				stake_plan_dutching_label22.Visible = true;
				label15.Visible = true;
				label13.Visible = true;
				L_RECOVERY_CYCLES.Visible = true;
				bank_upwards_only.Visible = false;

				C_G_MIN_LAY_PRICE.Enabled = true;
				C_G_MAX_LAY_PRICE.Enabled = true;
				C_MIN_LAY_PRICE.Enabled = true;
				C_MAX_LAY_PRICE.Enabled = true;
			}
			else
            {
				stake_fibonacci.Visible = true;
				stake_recovery_bets.Visible = true;
				stake_recovery_circles.Visible = true;
				stake_recovery_percentage.Visible = true;
				oncycles_reset.Visible = true;
				oncycles_stop.Visible = true;
				stopreset_group.Visible = true;
				stake_plan_dutching_label14.Visible = true;
				stake_plan_dutching_label12.Visible = true;
				stake_plan_dutching_label22.Visible = true;
				label15.Visible = true;
				label13.Visible = true;
				L_RECOVERY_CYCLES.Visible = true;


				C_G_MIN_LAY_PRICE.Enabled = true;
				C_G_MAX_LAY_PRICE.Enabled = true;
				C_MIN_LAY_PRICE.Enabled = true;
				C_MAX_LAY_PRICE.Enabled = true;

				// A registered plan is found by comparing its display name with the selected item
				// text. When no name matches, the loop leaves the restored controls as they are
				// and nothing is saved or recalculated.
				foreach (KeyValuePair<string, BetBot.Stake_Plans.IStake_Plan> entry in StakePlans)
                {
                    if (entry.Value.name == C_Stake_Plans.SelectedItem.ToString())
                    {
						// Hides or disables every built-in stake option, so only what the
						// registered plan lists afterwards is shown.
						C_INITIAL_STAKE.Visible = true;
						stake_bank.Visible = false;
                        stake_bank_liability.Visible = false;
                        stake_bank_liability_percentage.Visible = false;
                        stake_bank_percentage.Visible = false;
                        stake_fibonacci.Visible = false;
                        stake_liability.Visible = false;
                        stake_fixed.Visible = false;
						stake_liability_amount.Visible = false;
                        stake_recovery_bets.Enabled = false;
                        stake_recovery_circles.Enabled = false;
                        stake_recovery_percentage.Enabled = false;
                        oncycles_reset.Enabled = false;
                        oncycles_stop.Enabled = false;
						stake_recovery_bets.Visible = false;
						stake_recovery_circles.Visible = false;
						stake_recovery_percentage.Visible = false;
						oncycles_reset.Visible = false;
						oncycles_stop.Visible = false;
						stopreset_group.Visible = false;
						stake_plan_dutching_label14.Visible = false;
						stake_plan_dutching_label12.Visible = false;
						stake_plan_dutching_label22.Visible = false;
						label15.Visible = false;
						label13.Visible = false;
						L_RECOVERY_CYCLES.Visible = false;
						rensatix_stake_plan_group.Visible = false;
						groupBox3.Visible = true;
						fibonacci_revert_after_win.Visible = false;
						stake_recovery_include_stake.Visible = false;
						bank_upwards_only.Visible = false;
						// A plan that is a user control is hosted in groupBox3 at (5, 35) and
						// brings its own stake inputs, so the initial stake is hidden. Every plan
						// then shows the controls it lists, in OptionsGroup or its own, minus the
						// ones listed as disabled.
						if (StakePlans[entry.Value.code] is BetBot.StakePlanBase)
						{
							groupBox3.Controls.Add(StakePlans[entry.Value.code] as BetBot.StakePlanBase);
							(StakePlans[entry.Value.code] as BetBot.StakePlanBase).Location = new Point(5, 35);
							(StakePlans[entry.Value.code] as BetBot.StakePlanBase).Enable();
							C_INITIAL_STAKE.Visible = false;
						}
						// Runs after the user control is added and enabled; PostEnable then runs
						// once the listed controls are set.
						Utilities.EnableStakePlanControls(OptionsGroup, StakePlans[entry.Value.code].controls, StakePlans[entry.Value.code].disabled);
						StakePlans[entry.Value.code].PostEnable();

						// Written before the min odds import, so the stored type already names
						// this plan when Accumulator_backing_set_min_odds recalculates.
						Settings1.Default.STAKE_PLAN_TYPE = entry.Key;
						Dictionary<string, string> properties = new Dictionary<string, string>();
						properties.Add("STAKE_PLAN_TYPE", Settings1.Default.STAKE_PLAN_TYPE);
						Utilities.writeProperties(properties);

						// For ACCUMULATORS_BACKING the stake is calculated twice: once through
						// CalculateNextStake_Global inside Accumulator_backing_set_min_odds, then
						// through CalculateNextStake(entry.Key).
						if (Settings1.Default.STAKE_PLAN_TYPE == "ACCUMULATORS_BACKING")
						{
							Accumulator_backing_set_min_odds();
						}

						lastPLCalculation = true;
						CalculateNextStake(entry.Key);
                        // Stops at the first matching name, so of two plans with the same name
                        // only the first in StakePlans order can be chosen.
                        break;
                    }
                }
            }
            // Overrides any visibility the branches set, so the STAKE_BANK branch's own setting
            // only matters until this point.
            if (C_Stake_Plans.SelectedIndex == C_Stake_Plans.Items.IndexOf("% of bank stake"))
            {
                bank_upwards_only.Visible = true;
            }
            else
            {
                bank_upwards_only.Visible = false;
            }
        }

		/// <summary>
		/// Shows the notice only when mainGrid has more than one row and lay has just been checked.
		/// Races are not reloaded here.
		/// </summary>
		private void bet_type_lay_CheckedChanged(object sender, EventArgs e)
		{
			if (mainGrid.Rows.Count > 1 && bet_type_lay.Checked)
				MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}

		/// <summary>
		/// Saves the sender's value before passing the event to the shared stake_plans_Changed,
		/// which the plan option handlers at the end of the class also call.
		/// </summary>
		private void fibonacci_custom_CheckedChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
			stake_plans_Changed(sender, e);
		}

		private void bet_type_back_CheckedChanged(object sender, EventArgs e)
		{
			if (mainGrid.Rows.Count > 1 && bet_type_back.Checked)
				MessageBox.Show("You have to Reload races in order the change to take effect.", "Notice");
		}

		/// <summary>
		/// LoadStrategy receives null and this form, and ReloadSettings runs only after it returns.
		/// </summary>
		private void loadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Utilities.LoadStrategy(null, this);
			ReloadSettings();
		}


		/// <summary>
		/// Saves first. MUBetInSim is rebuilt from matchedBets only when the box is checked and
		/// matchedBets is set; unchecking leaves MUBetInSim unchanged.
		/// </summary>
		private void use_quick_results_CheckedChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
				if (((CheckBox)sender).Checked && matchedBets != null)
				{
					MUBetInSim = Utilities.MatchedBetsToMUBets(matchedBets);
				}
		}

		/// <summary>
		/// Save-only handlers: the sender is cast to Control, so a sender of another type throws
		/// InvalidCastException before anything is saved.
		/// </summary>
		private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

		/// <summary>
		/// Static, which works because it uses nothing but its sender.
		/// </summary>
		private static void drifted_ticks_ValueChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}


		private void max_book_SelectedIndexChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

		private void max_no_bets_SelectedIndexChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

		private void min_no_bets_SelectedIndexChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

		private void max_back_book_ValueChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

		private void C_MAX_PLACEWINNERS_SelectedIndexChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

		/// <summary>
		/// Unlike the save-only handlers around it, this one also recalculates, because the
		/// bank-percentage plan reads this option.
		/// </summary>
		private void bank_upwards_only_CheckedChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
			lastPLCalculation = true;
			CalculateNextStake_Global();
		}

		private void C_CONS_WINNERS_SelectedIndexChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

		private void C_CONS_LOSERS_SelectedIndexChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

		private void MIN_MATCHED_AMOUNT_ValueChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

		private void PERC_BANK_STOP_ValueChanged(object sender, EventArgs e)
		{
			Utilities.SaveControlProperty((Control)sender);
		}

        /// <summary>
        /// Shared handler for the result-source checkboxes. Checking resets ForeColor to
        /// ControlText, while unchecking leaves the color. The tooltip is cleared in both cases.
        /// </summary>
        private void resultsource_CheckedChanged(object sender, EventArgs e)
        {
			if ((sender as CheckBox).Checked)
            	(sender as CheckBox).ForeColor = SystemColors.ControlText;
            CheckBox resultsource = (sender as CheckBox);
            resultsource_tooltip.SetToolTip(resultsource, null);
            // A Timer kept in Tag is stopped and disposed. Tag still holds it afterwards, so a
            // later toggle calls Stop and Dispose on the same Timer again.
            if (resultsource.Tag is Timer)
            {
                Timer timerToRemove = (resultsource.Tag as Timer);
                timerToRemove.Stop();
                timerToRemove.Dispose();
            }
            Utilities.SaveControlProperty((Control)sender);
        }

        /// <summary>
        /// This and the three handlers below pass their event unchanged to
        /// resultsource_CheckedChanged.
        /// </summary>
        private void sportinglife_results_CheckedChanged(object sender, EventArgs e)
        {
            resultsource_CheckedChanged(sender, e);
        }

        private void thedogs_results_CheckedChanged(object sender, EventArgs e)
        {
            resultsource_CheckedChanged(sender, e);
        }

        private void tab_results_CheckedChanged(object sender, EventArgs e)
        {
            resultsource_CheckedChanged(sender, e);
        }

        private void rssbetfair_results_CheckedChanged(object sender, EventArgs e)
        {
            resultsource_CheckedChanged(sender, e);
        }

        private void extrascenarios_CheckedChanged(object sender, EventArgs e)
        {
            // Checking opens ScenariosForm modally unless the EXTRASCENARIOS setting's default
            // value is "1"; the default, not the current value, is compared.
            if (((CheckBox)sender).Checked)
            {
				if (Settings1.Default.Properties["EXTRASCENARIOS"].DefaultValue.ToString() != "1")
				{
					BetBot.ScenariosForm scenariosForm = new BetBot.ScenariosForm();
					scenariosForm.ShowDialog();
				}
               
            }
			Utilities.SaveControlProperty((Control)sender);
			// The keys are copied to an array first, so the loop never enumerates highlight_bet
			// while RemoveReasons changes or replaces it. The reasons are removed on both checking
			// and unchecking.
			int[] keys = new int[highlight_bet.Keys.Count];
			highlight_bet.Keys.CopyTo(keys, 0);
			foreach (int key in keys)
			{
				highlight_bet = Utilities.RemoveReasons(highlight_bet, key, 0, NO_BET_EXTRA_ODDS_RANGE);
			}
		}

        /// <summary>
        /// Opens the same dialog whatever the state of the extra scenarios checkbox.
        /// </summary>
        private void extraScenariosToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BetBot.ScenariosForm scenariosForm = new BetBot.ScenariosForm();
			scenariosForm.ShowDialog();
        }

        private void loadRacesToolStripMenuItem_Click(object sender, EventArgs e)
        {
			// Passes null for both sender and event args, so Reload_Click must not depend on
			// either.
			Reload_Click(null, null);
		}

        private void timeZoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // theForm is set before ShowDialog so the dialog can reach this form while it is open.
            BetBot.TimeZoneForm tzone = new BetBot.TimeZoneForm();
			tzone.theForm = this;
			tzone.ShowDialog();
        }

		/// <summary>
		/// The stake plan option handlers from here to the end forward to stake_plans_Changed
		/// without saving first, unlike fibonacci_custom_CheckedChanged.
		/// </summary>
		private void stake_plan_target_profit_recover_loss_CheckedChanged(object sender, EventArgs e)
		{
			stake_plans_Changed(sender, e);
		}

		private void stake_plan_accumulators_backing_no_win_bets_SelectedIndexChanged(object sender, EventArgs e)
		{
			stake_plans_Changed(sender, e);
		}

		private void stake_plan_accumulators_backing_adjust_last_bet_CheckedChanged(object sender, EventArgs e)
		{
			stake_plans_Changed(sender, e);
		}

		private void stake_plan_accumulators_backing_include_loss_CheckedChanged(object sender, EventArgs e)
		{
			stake_plans_Changed(sender, e);
		}

		private void stake_plan_lay88_perc_SelectedIndexChanged(object sender, EventArgs e)
		{
			stake_plans_Changed(sender, e);
		}
		private void stake_plan_dutching_perc_SelectedIndexChanged(object sender, EventArgs e)
		{
			stake_plans_Changed(sender, e);
		}

		private void stake_plan_dutching_recovery_bets_SelectedIndexChanged(object sender, EventArgs e)
		{
			stake_plans_Changed(sender, e);
		}

		private void stake_plan_dutching_recovery_circles_SelectedIndexChanged(object sender, EventArgs e)
		{
			stake_plans_Changed(sender, e);
		}

		private void stake_plan_dutching_recovery_percentage_SelectedIndexChanged(object sender, EventArgs e)
		{
			stake_plans_Changed(sender, e);
		}
	}
}
