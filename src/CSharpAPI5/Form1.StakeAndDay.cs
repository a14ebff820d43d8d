/*
 * Works out the stake for the next bet, shows it on the form and logs it to a per-day file, and
 * reloads the form when the user picks another day. The string overload takes the stake from a
 * named plan in StakePlans, loading that plan's settings first; the int overload handles the
 * built-in types: fixed, bank percentage, Fibonacci, recovery and the liability types. Both
 * overloads read and then clear lastPLCalculation, which gates their UI updates and log writes, so
 * a caller sets it after a profit/loss calculation to get one logged refresh. The date handler can
 * reset the replay state, rebind the grid and start or stop timers and threads, depending on
 * whether the chosen day is today, the first entry or a replay.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BetBot;
using BetBot.betfair;
using BetBot.betfair.UK.exchange;
using BetBot.Stake_Plans;
using CommonGenius.Collections;
using CSharpAPI5.Utils;
using Newtonsoft.Json;

namespace CSharpAPI5
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// The stake starts as INITIAL_STAKE times the plan's unit_stake, or 0.0 for a plan that
		/// depends on price. For example, "2.00" with unit_stake 1.5 gives 3.0.
		/// </summary>
		public void CalculateNextStake(string type)
		{
			try
			{
				// Reloads all settings first so the values read below are current.
				if (readallprops)
				{
					Utilities.readAllProperties("", true);
				}

				var initialstake = double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB);
				// An unknown plan key throws here; the catch at the end sends the error to
				// Utilities.Exc, and no display is updated.
				var stakeplan = StakePlans[type];

				if (!stakeplan.dependsonprice)
				{
					initialstake = stakeplan.unit_stake * initialstake;
				}
				else
				{
					initialstake = 0.0;
				}

				// Zero-padded year, month and day joined into an eight-digit key; it names the log
				// file "log" + key + ".txt" used by every write below.
				var day = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
				next_stake_bet = initialstake;
				next_stake_betAU = new double?(next_stake_bet);
				// Without a fresh profit/loss calculation, the method only lets a recovery plan
				// recompute, in the else branch.
				if (lastPLCalculation)
				{
					double?[] sml = new double?[3];
					// This plan is the one named by the STAKE_PLAN_TYPE setting, which need not
					// equal `type`; the reports below still come from the plan chosen by `type`.
					if (StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
					{
						string plan = Settings1.Default["STAKE_PLAN_TYPE"].ToString();
						var enumerator = Settings1.Default.Properties.GetEnumerator();
						while (enumerator.MoveNext())
						{
							var prop = (SettingsProperty) enumerator.Current;
							// Each setting named STAKE_PLAN_<plan>_... is passed to the plan with
							// that prefix replaced by "I". The default value is passed, not the
							// user's value.
							if (prop.Name.StartsWith("STAKE_PLAN_" + plan + "_"))
							{
								StakePlans[plan].set(new KeyValuePair<string, string>(prop.Name.Replace("STAKE_PLAN_" + plan, "I"), prop.DefaultValue.ToString()));
								// Plans that don't depend on price, plus LAY88 and
								// ACCUMULATORS_BACKING, get init_stake reset from INITIAL_STAKE
								// and supply the next stake. This runs once per matching setting,
								// so the last pass sets the final value.
								if (!StakePlans[plan].dependsonprice || Utilities.GetProperty("STAKE_PLAN_TYPE") == "LAY88" || Utilities.GetProperty("STAKE_PLAN_TYPE") == "ACCUMULATORS_BACKING")
								{
									StakePlans[plan].init_stake = double.Parse(Utilities.GetProperty("INITIAL_STAKE"), culture_GB);
									next_stake_bet = StakePlans[plan].stake;
									next_stake_betAU = new double?(next_stake_bet);
								}
							}
						}

						// For plans that aren't StakePlanBase, a non-empty reports string shows
						// and ticks the recovery box; an empty one hides it.
						if ((stakeplan is StakePlanBase) == false)
						{
							if (!string.Equals(stakeplan.reports, ""))
							{
								text_recovery.Visible = true;
								check_recovery.Checked = true;
								text_recovery.Text = stakeplan.reports;
							}
							else
							{
								check_recovery.Checked = false;
								text_recovery.Visible = false;
								text_recovery.Text = "";
							}
						}

						// i_reports is logged only when it differs from the copy last logged. Each
						// non-empty line is written as the plan code, a tab, then the line with ":
						// " turned into a tab.
						if (!string.Equals(stakeplan.i_reports, stake_plans_pre_i_reports))
						{
							var enumerator2 = stakeplan.i_reports.Split('\n');
							for (int i = 0; i < enumerator2.Length; i++)
							{
								var str = enumerator2[i];
								if (!string.Equals(str, ""))
								{
									Utilities.write(stakeplan.code + "\t" + str.Replace(": ", "\t") + "\n", "log" + day + ".txt");
								}
							}

							stake_plans_pre_i_reports = stakeplan.i_reports;
						}
					}

					// A stake of zero is shown as "--" instead of an amount.
					if (next_stake_bet == 0.0)
					{
						NEXT_STAKE.Text = "--";
					}
					else
					{
						NEXT_STAKE.Text = Utilities.ShowWithCurrency(next_stake_bet, currency);
					}

					if (next_stake_betAU != 0.0)
					{
						NEXT_STAKEAU.Text = Utilities.ShowWithCurrency(next_stake_betAU, currency);
					}
					else
					{
						NEXT_STAKEAU.Text = "--";
					}

					// The recovery plan recomputes after the display update, while
					// lastPLCalculation is still true.
					if (StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
					{
						if (StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")] is IRecoveryPlan recovery)
						{
							recovery.CalculateNextStake(lastPLCalculation);
						}
					}

					// Index 0 of what ReadNextStake returns for the day is checked against the
					// main stake and index 1 against the AU stake, both rounded to 2 places, so a
					// stake line is logged only when it changes; index 2 decides whether "_anchor"
					// is written.
					sml = Utilities.ReadNextStake(selected_date);
					if (next_stake_betAU.HasValue)
					{
						var sumL = sml[1];
						if (sumL != Math.Round((double) next_stake_betAU.Value, 2) && lastPLCalculation)
						{
							Utilities.write("next_stakeAU\t" + Math.Round((double) next_stake_betAU.Value, 2).ToString(culture_GB) + "\n", "log" + day + ".txt");
						}
					}

					var sumLL = sml[0];
					if (sumLL != Math.Round(next_stake_bet, 2) && lastPLCalculation)
					{
						Utilities.write("next_stake\t" + Math.Round(next_stake_bet, 2).ToString(culture_GB) + "\n", "log" + day + ".txt");
					}

					var sumLLL = sml[2];
					if (sumLLL != 1.0)
					{
						Utilities.write("_anchor\n", "log" + day + ".txt");
					}

					// Clearing the flag means later calls skip logging until a new calculation
					// sets it again.
					lastPLCalculation = false;
				}
				else if (StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
				{
					// Without a fresh calculation, only a plan that implements IRecoveryPlan is
					// called, with false.
					if (StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")] is IRecoveryPlan)
					{
						((IRecoveryPlan) StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")]).CalculateNextStake(lastPLCalculation);
					}
				}

				return;
			}
			catch (Exception exception)
			{
				// Any exception is reported and swallowed; fields assigned before the throw keep
				// their new values.
				Utilities.Exc(exception);
			}
		}

		/// <summary>
		/// Chooses a stake by comparing `type` with the STAKE_* constants; types that no branch
		/// handles leave the stake at 0 and the AU stake null.
		/// </summary>
		public void CalculateNextStake(int type)
		{
			try
			{
				if (readallprops)
				{
					Utilities.readAllProperties("", true);
				}

				// Types other than recovery and Fibonacci hide the recovery widgets, through
				// Invoke.
				if (lastPLCalculation && type != STAKE_RECOVERY && type != STAKE_FIBONACCI)
				{
					Invoke((MethodInvoker) (() =>
					{
						check_recovery.Visible = false;
						text_recovery.Visible = false;
					}));
				}

				var stake = 0.0;
				double? stakeAU = null;
				if (type == STAKE_FIXED)
				{
					stake = double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB);
					stakeAU = new double?(double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB));
				}
				else if (type == STAKE_BANK)
				{
					var bank = 0.0;
					var bankAU = 0.0;
					// In simulation mode the bank is the account plus total_pl unless
					// VIRTUAL_WALLET is "1". For example, 500 plus 20 gives 520.
					if (Settings1.Default.SIMULATION_MODE == "1")
					{
						bank = account + (Utilities.GetProperty("VIRTUAL_WALLET") != "1" ? total_pl : 0.0);
						bankAU = accountAU + (Utilities.GetProperty("VIRTUAL_WALLET") != "1" ? total_pl : 0.0);
					}
					else
					{
						bank = account;
						bankAU = accountAU;
					}

					// With BANK_UPWARDS_ONLY the ratchet only rises. If it is 520 and the bank
					// falls to 480, it stays 520; replay resets it to zero on a day change.
					if (Utilities.GetProperty("BANK_UPWARDS_ONLY") == "1")
					{
						if (bank_rachet < bank)
						{
							bank_rachet = bank;
						}

						if (bank_rachetAU < bankAU)
						{
							bank_rachetAU = bankAU;
						}
					}
					else
					{
						bank_rachet = bank;
						bank_rachetAU = bankAU;
					}

					// BANK_PERCENTAGE_STAKE is a percentage of the ratchet, so 2 on 520 gives
					// 10.4.
					stake = double.Parse(Settings1.Default.BANK_PERCENTAGE_STAKE, culture_GB) / 100.0 * bank_rachet;
					stakeAU = new double?(double.Parse(Settings1.Default.BANK_PERCENTAGE_STAKE, culture_GB) / 100.0 * bank_rachetAU);
				}
				else if (type != STAKE_LIABILITY && type != STAKE_BANK_LIABILITY)
				{
					if (type == STAKE_FIBONACCI)
					{
						if (lastPLCalculation)
						{
							// Index 0 means no recovery. Otherwise the cycle count shown is index
							// minus 1, singular when the index is 2; index 3 gives "Recovery: 2
							// cycles.".
							if (indexInFibonacci == 0)
							{
								check_recovery.Visible = false;
								text_recovery.Visible = false;
								text_recovery.Text = "";
							}
							else
							{
								check_recovery.Visible = true;
								text_recovery.Visible = true;
								text_recovery.Text = "Recovery: " + (indexInFibonacci - 1).ToString() + " cycle" + (indexInFibonacci == 2 ? "" : "s") + ".";
							}
						}

						// INITIAL_STAKE is scaled by MultipleStake at position indexInFibonacci +
						// 1, and the AU stake copies the result.
						stake = double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB) * MultipleStake(indexInFibonacci + 1, false);
						stakeAU = new double?(stake);
						if (lastPLCalculation)
						{
							var day = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
							Utilities.write("FIBONACCI\tcountLossesInFibonacci\t" + countLossesInFibonacci.ToString() + "\n", "log" + day + ".txt");
							Utilities.write("FIBONACCI\tindexInFibonacci\t" + Math.Round((double) indexInFibonacci, 2).ToString(culture_GB) + "\n", "log" + day + ".txt");
						}
					}
					else if (type == STAKE_RECOVERY)
					{
						if (lastPLCalculation)
						{
							check_recovery.Visible = true;
							text_recovery.Visible = true;
						}

						var day = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
						// A negative loss_to_recover means a loss is being recovered; zero or
						// positive falls to the plain initial stake.
						if (loss_to_recover < 0.0)
						{
							if (lastPLCalculation)
							{
								check_recovery.Checked = true;
								text_recovery.Text = "Recovery: " + Utilities.ShowWithCurrency(loss_to_recover, currency) + ", " + countWinsInRecovery.ToString() + " bets, " + countLossesInRecovery.ToString() + " cycles.";
							}

							// Recovery ends when wins reach RECOVERY_BETS, or when cycles reach
							// RECOVERY_CIRCLES if that is above 0; 0 turns off the cycle limit.
							// The zeroed losses are already used by the stake worked out below in
							// the same call.
							if (countWinsInRecovery >= int.Parse(Settings1.Default.RECOVERY_BETS) || (countLossesInRecovery >= int.Parse(Settings1.Default.RECOVERY_CIRCLES) && int.Parse(Settings1.Default.RECOVERY_CIRCLES) > 0))
							{
								if (lastPLCalculation)
								{
									check_recovery.Checked = false;
									Utilities.write("end_recovery\t " + loss_to_recover_id.ToString() + "\n", "log" + day + ".txt");
									text_recovery.Text = "Recovery";
								}

								loss_to_recover = 0.0;
								loss_in_recovery = 0.0;
							}

							if (countWinsInRecovery == 0 && countLossesInRecovery == 0 && lastPLCalculation)
							{
								check_recovery.Checked = true;
								text_recovery.Text = "Recovery: " + Utilities.ShowWithCurrency(loss_to_recover, currency) + ", " + countWinsInRecovery.ToString() + " bets, " + countLossesInRecovery.ToString() + " cycles.";
							}

							// For BET_TYPE "b", in any case, the stake during recovery is 0 and is
							// shown as "--".
							if (Settings1.Default.BET_TYPE.ToLower() == "b")
							{
								stake = 0.0;
								stakeAU = new double?(0.0);
							}
							else
							{
								// The loss taken is loss_to_recover when
								// stake_recovery_reduce_loss is "0", else loss_in_recovery, scaled
								// by RECOVERY_PERCENTAGE. Losses are negative, so subtracting
								// raises the stake: with stake 2, loss -10 and 50%, ignoring
								// commission, 2 - (-5) = 7.
								var loss = (Utilities.GetProperty("stake_recovery_reduce_loss") == "0" ? loss_to_recover : loss_in_recovery) * double.Parse(Settings1.Default.RECOVERY_PERCENTAGE, culture_GB) / 100.0;
								// A missing STAKE_RECOVERY_INCLUDE_STAKE setting counts as off.
								// When it is on, the base stake is multiplied by losses + 2, so 2
								// with one loss gives 6 before the loss is added.
								var includeStake = Settings1.Default.Properties["STAKE_RECOVERY_INCLUDE_STAKE"] != null && Settings1.Default.Properties["STAKE_RECOVERY_INCLUDE_STAKE"].DefaultValue.ToString() == "1";
								stake = double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB) * (includeStake ? countLossesInRecovery + 2 : 1) - (loss + CalcCommission(loss, CommissionCondition.OnlyInLive));
								stakeAU = new double?(double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB) * (includeStake ? countLossesInRecovery + 2 : 1) - (loss + CalcCommission(loss, CommissionCondition.OnlyInLive)));
							}
						}
						else
						{
							stake = double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB);
							stakeAU = new double?(double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB));
							if (lastPLCalculation)
							{
								check_recovery.Checked = false;
								text_recovery.Text = "Recovery";
							}
						}

						// The recovery state is logged only on a fresh calculation.
						if (lastPLCalculation)
						{
							Utilities.write("RECOVERY\tLOSS\t" + Math.Round(loss_to_recover, 2).ToString(culture_GB) + "\n", "log" + day + ".txt");
							Utilities.write("RECOVERY\tcountWinsRecovery\t" + countWinsInRecovery.ToString() + "\n", "log" + day + ".txt");
							Utilities.write("RECOVERY\tcountLossesInRecovery\t" + countLossesInRecovery.ToString() + "\n", "log" + day + ".txt");
							Utilities.write("RECOVERY\tlossInRecovery\t" + Math.Round(loss_in_recovery, 2).ToString(culture_GB) + "\n", "log" + day + ".txt");
						}
					}
				}

				// Liability and RENSATIX types skip the stake logging and blank the stake labels
				// in the else branch.
				if (type != STAKE_LIABILITY && type != STAKE_BANK_LIABILITY && type != STAKE_RENSATIX)
				{
					var day = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
					var lastStakes = Utilities.ReadNextStake(selected_date);
					if (stakeAU.HasValue)
					{
						if (lastStakes[1] != Math.Round((double) stakeAU.Value, 2))
						{
							// Recovery and Fibonacci log and display only on a fresh calculation;
							// other types do so on every call.
							if (lastPLCalculation || (type != STAKE_RECOVERY && type != STAKE_FIBONACCI))
							{
								Utilities.write("next_stakeAU\t" + Math.Round((double) stakeAU.Value, 2).ToString(culture_GB) + "\n", "log" + day + ".txt");
								if (Utilities.GetProperty("BANK_UPWARDS_ONLY") == "1")
								{
									Utilities.write("bank_rachetAU\t" + bank_rachetAU.ToString("0.00") + "\n", "log" + day + ".txt");
								}
							}
						}
					}

					if (lastStakes[0] != Math.Round(stake, 2))
					{
						if (lastPLCalculation || (type != STAKE_RECOVERY && type != STAKE_FIBONACCI))
						{
							Utilities.write("next_stake\t" + Math.Round(stake, 2).ToString(culture_GB) + "\n", "log" + day + ".txt");
							if (Utilities.GetProperty("BANK_UPWARDS_ONLY") == "1")
							{
								Utilities.write("bank_rachet\t" + bank_rachet.ToString("0.00") + "\n", "log" + day + ".txt");
							}
						}
					}

					// The stored stakes update on every call, even when the display doesn't.
					next_stake_bet = stake;
					next_stake_betAU = stakeAU;
					if (lastPLCalculation || (type != STAKE_RECOVERY && type != STAKE_FIBONACCI))
					{
						var stakeText = "";
						var stakeTextAU = "";
						if (next_stake_bet == 0.0)
						{
							stakeText = "--";
						}
						else
						{
							stakeText = Utilities.ShowWithCurrency(next_stake_bet, currency);
						}

						if (next_stake_betAU == 0.0)
						{
							stakeTextAU = "--";
						}
						else
						{
							stakeTextAU = Utilities.ShowWithCurrency(next_stake_betAU, currency);
						}

						// The ratchet is shown in brackets only when the on-screen
						// bank_upwards_only box is checked, not when the setting is on.
						if (type == STAKE_BANK && bank_upwards_only.CheckState == CheckState.Checked)
						{
							stakeText = stakeText + " (" + Utilities.ShowWithCurrency(bank_rachet, currency) + ")";
							stakeTextAU = stakeTextAU + " (" + Utilities.ShowWithCurrency(bank_rachetAU, currency) + ")";
						}

						NEXT_STAKE.Text = stakeText;
						NEXT_STAKEAU.Text = stakeTextAU;
					}
				}
				else
				{
					NEXT_STAKE.ForeColor = Color.Black;
					NEXT_STAKEAU.ForeColor = Color.Black;
					bet_size.Text = "";
					NEXT_STAKE.Text = "--";
					NEXT_STAKEAU.Text = "--";
				}

				// Here "_anchor" is written on every fresh calculation, with no check against
				// ReadNextStake.
				if (lastPLCalculation)
				{
					var day = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
					Utilities.write("_anchor\n", "log" + day + ".txt");
				}

				lastPLCalculation = false;
			}
			catch (Exception exception)
			{
				Utilities.Exc(exception);
			}
		}

		/// <summary>
		/// Handles a new day picked in datechooser: it reloads that day's races and switches the
		/// form between live, past-day and replay modes.
		/// </summary>
		private void datechooser_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// An unauthorized login leaves the form unchanged.
				if (loginStatus == BetBot.betfair.GlobalService.LoginErrorEnum.LOGIN_UNAUTHORIZED)
				{
					return;
				}

				// Written before selected_date changes, so the old date goes into the week's debug
				// log.
				Utilities.write("\n*Changing selected_date from " + selected_date.ToString() + " to " + DateTime.Parse(datechooser.SelectedItem.ToString(), culture_GB).ToShortDateString(), "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
				// Text that won't parse throws to the catch at the end, after the debug line but
				// before selected_date changes.
				selected_date = DateTime.Parse(datechooser.SelectedItem.ToString(), culture_GB);
				var day = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
				datechooserindex = datechooser.SelectedIndex;
				// In replay mode, all per-day market, price, bet and replay state is rebuilt empty
				// before the new day loads.
				if (relive)
				{
					Utilities.LoadStrategy(cur_directory + "\\Init.strategy", this);
					runnersNames = new Dictionary<int, string>();
					runnersNamesMarkets = new List<int>();
					bspmarkets = new List<int>();
					AllRunners = new Dictionary<int, Dictionary<int, string>>();
					AllRunners_BQ = new Dictionary<int, Dictionary<int, string>>();
					MarketsCheckedForMapping = new List<int>();
					waitingforprices = new Dictionary<int, short>();
					closedMarkets = new List<int>();
					RequestResults = new Dictionary<int, List<int>>();
					suspendedMarkets = new List<int>();
					AllPrices = new Dictionary<int, TimestampedPrices>();
					AllPrices2 = new Dictionary<int, TimestampedPrices>();
					wentInPlay = new List<int>();
					AllMinMaxPrices = new Dictionary<int, Dictionary<int, double>>();
					MUBetInSim = null;
					runnerNamesProcedureRunning = false;
					marketEvents = new Dictionary<int, OrderedDictionary<DateTime, MarketStatusEnum>>();
					market_reason_explain = new Dictionary<int, string>();
					matchedBets = new Dictionary<int, string>();
					marketsAUToCalculate = new Dictionary<int, List<int>>();
					marketsUKToCalculate = new Dictionary<int, List<int>>();
					marketsUKToCalculateQuick = new Dictionary<int, List<int>>();
					betsUKToCalculate = new List<Bet>();
					betsAUToCalculate = new List<BetBot.betfair.AU.exchange.Bet>();
					betsUKToCalculateQuick = new List<Bet>();
					rl_init_i = 0;
					rl_tl = new List<DateTime>();
					rl_tl_i = 0;
					rl_time = Utilities.ToBST(DateTime.Parse("01/04/2009 00:00:00 GMT", culture_GB));
					rl_start_sc_day = DateTime.Now;
					rl_first_stop = 0.0;
					rl_first_sc = 0.0;
					rl_checkpoints = new Dictionary<double, KeyValuePair<int, double>>();
					var dateTime = default(DateTime);
					InitTime = dateTime;
					lastracechecked = 0;
					// With LAST_DAY_RECOVERY "1", the wallet, total profit/loss and replay log
					// carry over between replayed days; the second check also keeps wallet_pl.
					if (string.Equals(Utilities.GetProperty("LAST_DAY_RECOVERY"), "1") == false)
					{
						rl_log = "";
						bot_wallet = 0.0;
						total_pl = 0.0;
					}

					WALLET.Text = Utilities.ShowWithCurrency(bot_wallet, currency);
					highlight_bet.Clear();
					highlight_bet_final.Clear();
					rl_pl = "";
					if (string.Equals(Utilities.GetProperty("LAST_DAY_RECOVERY"), "1") == false)
					{
						rl_log = "";
						total_pl = 0.0;
						bot_wallet = 0.0;
						wallet_pl = new Dictionary<int, double>();
						wallet_plQuick = new List<int>();
					}

					L_STOP_ON_LOSS.Text = "...";
					L_MAX_PROFIT.ForeColor = Color.Black;
					L_MAX_LOSS.ForeColor = Color.Black;
					L_RECOVERY_CYCLES.ForeColor = Color.Black;
					L_MAX_WINNERS.ForeColor = Color.Black;
					L_MAX_LOSERS.ForeColor = Color.Black;
					L_Cons_Losers.ForeColor = Color.Black;
					L_Cons_Winners.ForeColor = Color.Black;
					matchedBets = new Dictionary<int, string>();
					selectionBets = new Dictionary<int, string>();
					placedBets = new List<int>();
					trailing_stoploss = 0.0;
					// Zeroing the ratchets makes the next bank stake start again from the current
					// bank.
					bank_rachetAU = 0.0;
					bank_rachet = 0.0;
					TRAILING_CheckedChanged(null, null);
					placedBetsIds = new List<long>();
					placedBetsIdsMapMarkets = new Dictionary<long, long>();
					_maxSequenceNo = -1L;
					placedBetsSelections = new List<int>();
					placedBetsSelectionsTree = new Dictionary<int, List<int>>();
					selectionsToPlace = new Dictionary<int, List<int>>();
					settledAU = 0;
					settledUK = 0;
					unsettled = 0;
					l_unsettled.Text = "(" + unsettled.ToString() + ")";
					exposure = new double[2];
					EXPOSURE.Text = Utilities.ShowWithCurrency(0.0, currency);
					// The stake is recomputed once the state is reset.
					CalculateNextStake_Global();
				}

				// A null result from ReadRacesFromFile becomes an empty table, so the binding
				// below still works.
				var dataTable = ReadRacesFromFile(false) ?? new System.Data.DataTable();
				InitializeDataTable(dataTable);
				// Sorted by startTime only when there are two or more rows, after the column is
				// turned into a sortable date.
				if (dataTable.Rows.Count > 1)
				{
					Utilities.ChangeToSortableDate(ref dataTable, "startTime", true);
					dataTable.DefaultView.Sort = "startTime asc";
				}

				runnerNamesProcedureRunning = false;
				try
				{
					// Removes extra columns, "favourite" and "lay" before rebinding; any failure
					// here is ignored.
					if (mainGrid.Columns.Count > 7)
					{
						for (int i = 8; i < mainGrid.Columns.Count; i++)
							mainGrid.Columns.RemoveAt(i);
					}

					if (mainGrid.Columns.Contains("favourite"))
					{
						mainGrid.Columns.Remove("favourite");
					}

					if (mainGrid.Columns.Contains("lay"))
					{
						mainGrid.Columns.Remove("lay");
					}
				}
				catch (Exception ex)
				{
				}

				mainGrid.DataSource = dataTable.DefaultView;
				ReadActiveRaces();
				// Replay setting lastPLCalculation makes the next stake calculation log. The odds
				// file is sorted once and cached as ".sorted", and bets.txt is deleted.
				if (relive)
				{
					ReadMatchedBetsInSim();
					mainGrid2 = new Grid();
					mainGrid2.DataSource = dataTable.DefaultView.Table;
					mainGrid2_ReFormat(mainGrid2);
					lastPLCalculation = true;
					if (!System.IO.File.Exists(Utilities.GetProperty("RELIVE_DATA_DIR") + "odds" + day + ".txt.sorted"))
					{
						Utilities.sortDataFile(Utilities.GetProperty("RELIVE_DATA_DIR") + "odds" + day + ".txt");
					}

					Utilities.loadRelive(Utilities.GetProperty("RELIVE_DATA_DIR") + "odds" + day + ".txt.sorted");
					if (System.IO.File.Exists("bets.txt"))
					{
						System.IO.File.Delete("bets.txt");
					}
				}

				if (timer != null)
				{
					// The non-short-circuit | evaluates all three tests; the timer runs for today,
					// the first entry or replay.
					if (Utilities.IsToday(selected_date) | datechooser.SelectedIndex == 0 | relive)
					{
						timer.Start();
					}
					else
					{
						if (timer != null)
						{
							timer.Stop();
						}
					}
				}

				if (thread != null)
				{
					// The worker thread is resumed if suspended, or rebuilt as a background STA
					// thread running OnTimer if dead; errors are ignored.
					if (Utilities.IsToday(selected_date) | datechooser.SelectedIndex == 0 | relive)
					{
						try
						{
							if (thread.IsAlive)
							{
								if ((thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
								{
									thread.Resume();
								}
							}
							else
							{
								thread = new Thread(OnTimer);
								thread.SetApartmentState(ApartmentState.STA);
								thread.IsBackground = true;
								thread.Start();
							}
						}
						catch (Exception ex2)
						{
						}
					}
					else if (thread != null)
					{
						if (thread.IsAlive)
						{
							thread.Suspend();
						}
					}
				}

				// The names thread doesn't use the replay test: it starts or resumes only for
				// today or the first entry, and is suspended otherwise.
				if (threadNames != null)
				{
					if (Utilities.IsToday(selected_date) | datechooser.SelectedIndex == 0)
					{
						try
						{
							if ((threadNames.ThreadState & ThreadState.Unstarted) != 0)
							{
								threadNames.Start();
							}
							else if ((threadNames.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
							{
								threadNames.Resume();
							}
						}
						catch (Exception ex3)
						{
						}
					}
					else if (threadNames != null)
					{
						if (threadNames.IsAlive)
						{
							threadNames.Suspend();
						}
					}
				}

				// The clock and five-minute timers start in every mode.
				if (timerClock != null)
				{
					timerClock.Start();
				}

				if (timerFiveMinute != null)
				{
					timerFiveMinute.Start();
				}

				// A past day is read-only: running work stops, controls are disabled (Start and
				// Stop stay enabled in replay), and the day's results come from the CSV import.
				if (Utilities.IsToday(selected_date) == false && datechooser.SelectedIndex != 0)
				{
					if (StopButton.Enabled)
					{
						StopButton_Click(null, null);
					}

					ReloadButton.Enabled = false;
					if (!relive)
					{
						StartButton.Enabled = false;
						StopButton.Enabled = false;
						selectAll.Enabled = false;
						invertSelections.Enabled = false;
					}

					mainGrid_reformat_times();
					ImportCSVToGrid(mainGrid, day);
					if (relive)
					{
						// Builds winners keyed by marketId from the grid rows; a repeated market
						// keeps the last row's trimmed value.
						var enumerator = ((System.Collections.IEnumerable)mainGrid.Rows).GetEnumerator();
						while (enumerator.MoveNext())
						{
							var dr = (DataGridViewRow) enumerator.Current;
							if (dr.Cells["winner"].Value != null && dr.Cells["winner"].Value.ToString() != "")
							{
								var key = int.Parse(dr.Cells["marketId"].Value.ToString());
								if (!winners.ContainsKey(key))
								{
									winners.Add(key, "");
								}

								winners[key] = dr.Cells["winner"].Value.ToString().Trim();
							}
						}
						// The replay grid takes the imported winners; a replayed market
						// without one is not bet on.
						mainGrid2_ReFormat(mainGrid2);
					}

					// The wallet shows the sum of the values in ReadPL's first collection for the
					// day.
					double sum = 0;
					var enumerator2 = Utilities.ReadPL(selected_date)[0].GetEnumerator();
					while (enumerator2.MoveNext())
					{
						var p = enumerator2.Current;
						sum += p.Value;
					}

					WALLET.Text = Utilities.ShowWithCurrency(sum, currency);
					WALLET.ForeColor = Color.Black;
					EXPOSURE.Visible = false;
					NEXT_STAKE.Visible = false;
					NEXT_STAKEAU.Visible = false;
					OptionsGroup_MouseHover(null, null);
				}
				else
				{
					// Today or the first entry re-enables the live controls and refreshes through
					// OnTimerFiveMinute and CalculatePL.
					mainGrid_reformat_times();
					if (StopButton.Enabled)
					{
						StopButton_Click(null, null);
					}

					ReloadButton.Enabled = true;
					StartButton.Enabled = true;
					StopButton.Enabled = true;
					selectAll.Enabled = true;
					invertSelections.Enabled = true;
					EXPOSURE.Visible = true;
					NEXT_STAKE.Visible = true;
					NEXT_STAKEAU.Visible = true;
					WALLET.Text = "--";
					OnTimerFiveMinute(null, null);
					CalculatePL(null, null, null, null, null, null);
				}

				// Replay re-enables the controls that the past-day branch disabled. A batch replay
				// calls SelectAndStart once, then clears rl_batch.
				if (relive)
				{
					if (StopButton.Enabled)
					{
						StopButton_Click(null, null);
					}

					ReloadButton.Enabled = true;
					StartButton.Enabled = true;
					StopButton.Enabled = true;
					selectAll.Enabled = true;
					invertSelections.Enabled = true;
					EXPOSURE.Visible = true;
					NEXT_STAKE.Visible = true;
					NEXT_STAKEAU.Visible = true;
					WALLET.Text = "--";
					CalculateNextStake_Global();
					if (rl_batch)
					{
						Invoke((MethodInvoker) SelectAndStart);
					}

					rl_batch = false;
				}

				return;
			}
			catch (Exception exception)
			{
				Utilities.Exc(exception);
			}
		}
	}
}
