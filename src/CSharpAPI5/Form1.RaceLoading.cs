/*
 * Reloads the day's races for the form, either from the exchange APIs or from a hand-picked list
 * of detailed markets. ReloadRaces copies the region, market, bet-type and stake-plan controls
 * into Settings1.Default and deletes the day's runner, log and bet files. It also replaces the
 * per-day collections and counters with empty ones, and persists the settings once the load has
 * started. ReloadFromAPI stops the bot and timers, then either starts the event-type loads for the
 * selected exchange(s) or writes a races file from SelectedDetailedMarkets.
 * ActAfterRaceReloadFromAPI binds that file to the grids, resets recovery and mapping state,
 * restarts the timers and re-enables the controls.
 */
using BetBot;
using BetBot.betfair.AU.exchange;
using BetBot.betfair.UK.exchange;
using BetBot.Stake_Plans;
using CommonGenius.Collections;
using CSharpAPI5.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows.Forms;


namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Entry point for a reload. The detailed flag picks between loading from the exchange API
        /// (false) and writing the races file from SelectedDetailedMarkets (true). lock_properties
        /// stays set for the whole run, and the finally block clears it on every exit path,
        /// including the early returns. Settings changed before an early return stay in
        /// Settings1.Default but are not passed to Utilities.writeProperties.
        /// </summary>
        private void ReloadRaces(bool detailed)
        {
            try
            {
                // Set while settings are being rewritten. It is cleared when the method ends.
                lock_properties = true;
                Settings1.Default.REGION = "";
                if (r_us.Checked)
                {
                    Settings1.Default.REGION += "US_";
                }
                if (r_fra.Checked)
                {
                    Settings1.Default.REGION += "FRA_";
                }
                if (r_sin.Checked)
                {
                    Settings1.Default.REGION += "SIN_";
                }
                if (r_uae.Checked)
                {
                    Settings1.Default.REGION += "UAE_";
                }
                if (r_uk.Checked)
                {
                    Settings1.Default.REGION += "UK_";
                }
                if (r_rsa.Checked && betfair != false)
                {
                    Settings1.Default.REGION += "RSA_";
                }
                if (r_ire.Checked)
                {
                    Settings1.Default.REGION += "IRE_";
                }
                if (C_Place_markets.Checked)
                {
                    Settings1.Default.PLACE_MARKET = "1";
                }
                else
                {
                    Settings1.Default.PLACE_MARKET = "0";
                }
                if (C_Normal_markets.Checked)
                {
                    Settings1.Default.WINNER_MARKET = "1";
                }
                else
                {
                    Settings1.Default.WINNER_MARKET = "0";
                }
                if (r_au.Checked || r_nzl.Checked)
                {
                    if (r_au.Checked)
                    {
                        Settings1.Default.REGION += "AU_";
                    }
                    if (r_nzl.Checked)
                    {
                        Settings1.Default.REGION += "NZL_";
                    }
                }
                // With betfair false, South African races are refused in simulation mode. The RSA
                // box is unchecked, so the results-source checks below no longer count it.
                if (r_rsa.Checked && betfair == false)
                {
                    if (check_simulation.Checked)
                    {
                        MessageBox.Show("South Aftican races cannot load in simulation mode.", "Notice");
                        r_rsa.Checked = false;
                        // If none of the UK, US, IRE, FRA, SIN or UAE boxes remains checked, the
                        // reload stops here, before any file is deleted or state is reset. AU and
                        // NZL are not part of this test.
                        if (!r_uk.Checked && !r_us.Checked && !r_ire.Checked && !r_fra.Checked && !r_sin.Checked && !r_uae.Checked)
                        {
                            return;
                        }
                    }
                    else if (r_rsa.Checked)
                    {
                        Settings1.Default.REGION += "RSA_";
                    }
                }
                if (r_us.Checked || r_uk.Checked || r_rsa.Checked || r_ire.Checked || r_fra.Checked || r_uae.Checked || r_sin.Checked)
                {
                    source0_results.Checked = true;
                }
                else
                {
                    source0_results.Checked = false;
                }
                if (r_nzl.Checked || r_au.Checked)
                {
                    source0_results.Checked = true;
                    source3_results.Checked = true;
                }
                else
                {
                    source3_results.Checked = false;
                }
                if (r_uk.Checked && check_reload_dogs.Checked)
                {
                    source2_results.Checked = true;
                }
                else
                {
                    source2_results.Checked = false;
                }
                if (C_BSP.Checked)
                {
                    Settings1.Default.BSP = "1";
                }
                else
                {
                    Settings1.Default.BSP = "0";
                }
                // At least one of the winner or place market types must be chosen. Otherwise the
                // reload stops with only the settings above changed.
                if (!C_Normal_markets.Checked && !C_Place_markets.Checked)
                {
                    MessageBox.Show("Please check either Winner or Place market checkbox.", "Notice");
                    return;
                }
                // Returns silently when neither dogs nor horses is checked, so MARKET and
                // MarketName keep their old values.
                if (!check_reload_dogs.Checked && !check_reload_horses.Checked)
                {
                    return;
                }
                // MARKET gets "H" for horses only, "A" for both and "G" for dogs only. MarketName
                // holds the matching card name, or both names joined by "|" when both are chosen.
                if (!check_reload_dogs.Checked && check_reload_horses.Checked)
                {
                    Settings1.Default["MARKET"] = "H";
                    MarketName = "Horse Racing - Todays Card";
                }
                else if (check_reload_dogs.Checked && check_reload_horses.Checked)
                {
                    MarketName = "Greyhound - Todays Card|Horse Racing - Todays Card";
                    Settings1.Default["MARKET"] = "A";
                }
                else if (check_reload_dogs.Checked && !check_reload_horses.Checked)
                {
                    Settings1.Default["MARKET"] = "G";
                    MarketName = "Greyhound - Todays Card";
                }
                ReloadButton.Text = "Loading Races...";
                Dictionary<string, string> prs = new Dictionary<string, string>();
                prs.Add("MARKET", Settings1.Default.MARKET);
                Utilities.writeProperties(prs);
                // File deletions are best effort. A locked or missing file is ignored so the
                // reload carries on.
                try
                {
                    if (File.Exists("runners.txt"))
                    {
                        File.Delete("runners.txt");
                    }
                    if (File.Exists("runners_bq.txt"))
                    {
                        File.Delete("runners_bq.txt");
                    }
                }
                catch
                {
                }
                // Every per-day collection is replaced with a new empty one, so nothing from the
                // previous load remains keyed by market or selection id.
                runnersNames = new Dictionary<int, string>();
                runnersNamesMarkets = new List<int>();
                bspmarkets = new List<int>();
                AllRunners = new Dictionary<int, Dictionary<int, string>>();
                AllRunners_BQ = new Dictionary<int, Dictionary<int, string>>();
                MarketsCheckedForMapping = new List<int>();
                waitingforprices = new Dictionary<int, short>();
                closedMarkets = new List<int>();
                RequestResults = new Dictionary<int, List<int>>();
                AllPrices = new Dictionary<int, TimestampedPrices>();
                AllPrices2 = new Dictionary<int, TimestampedPrices>();
                // The _BQ names stay on the same dictionaries, as the window's start sets them.
                AllPrices_BQ = AllPrices;
                AllPrices2_BQ = AllPrices2;
                marketEvents = new Dictionary<int, OrderedDictionary<DateTime, BetBot.betfair.UK.exchange.MarketStatusEnum>>();

                // Builds the yyyyMMdd stamp: the year padded to four digits and the month and day
                // to two. It names the day's log, runners and races files.
                string date = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                try
                {
                    if (Settings1.Default.LAST_DAY_RECOVERY != "1" && File.Exists("log" + date + ".txt"))
                    {
                        File.Delete("log" + date + ".txt");
                    }
                    if (File.Exists("runners" + date + ".txt"))
                    {
                        File.Delete("runners" + date + ".txt");
                    }
                    if (File.Exists("runners_bq" + date + ".txt"))
                    {
                        File.Delete("runners_bq" + date + ".txt");
                    }
                    if (File.Exists("bets.txt"))
                    {
                        File.Delete("bets.txt");
                    }
                }
                catch
                {
                }
                if (detailed == false)
                {
                    ReloadFromAPI(detailed);
                }
                // The grid and buttons stay disabled until ActAfterRaceReloadFromAPI re-enables
                // them at the end of the load.
                mainGrid.Enabled = false;
                ReloadButton.Enabled = false;
                StartButton.Enabled = false;
                runnerNamesProcedureRunning = false;


                market_reason_explain = new Dictionary<int, string>();
                matchedBets = new Dictionary<int, string>();
                marketsAUToCalculate = new Dictionary<int, List<int>>();
                marketsUKToCalculate = new Dictionary<int, List<int>>();
                marketsUKToCalculateQuick = new Dictionary<int, List<int>>();
                betsUKToCalculate = new List<BetBot.betfair.UK.exchange.Bet>();
                betsAUToCalculate = new List<BetBot.betfair.AU.exchange.Bet>();
                betsUKToCalculateQuick = new List<BetBot.betfair.UK.exchange.Bet>();
                placedBetsSelectionsTree = new Dictionary<int, List<int>>();
                placedBetsSelections = new List<int>();
                unsettledMarketsSuspended = new List<int>();
                WithdrawalSeqNo_BQ = new Dictionary<int, short>();

                // Clears the queued result requests held by ResultsManager, along with the
                // bet-history placed times on the next line, so that no result or history lookup
                // from the previous load carries over.
                ResultsManager.ClientRequests = new OrderedDictionary<IClientRequests, List<string>>();

                Utils.GetBetHistoryTask.PlacedTime = new Dictionary<int, DateTime>();


                dbp_lastwintrap = "";
                winners = new Dictionary<int, string>();
                dbp_cur_trap_in_seq = 0;
                dbp_lastselectionspl = new Dictionary<int, double>();

                // The winner/loser counters and their labels restart at zero. For example,
                // losseswins reads "W/L: 0/0" and the consecutive labels read "(0)".
                nowinners = 0;
                nolosers = 0;
                losseswins.Text = "W/L: " + nowinners + "/" + nolosers;
                l_no_losers.Text = "(" + nolosers + ")";
                l_no_winners.Text = "(" + nowinners + ")";
                consnowinners = 0;
                consnolosers = 0;
                conswinners.Text = "(" + consnowinners + ")";
                conslosers.Text = "(" + consnolosers + ")";
                // mainGrid2 gets a new Grid here. ActAfterRaceReloadFromAPI later binds it to the
                // same table as mainGrid.
                trapssequence.Text = "."; mainGrid2 = new Grid();
                // Simulation mode hides the exposure display and disables keep_bets_inplay. Live
                // mode shows and enables them. SIMULATION_MODE is written as "1" or "0" either
                // way.
                if (check_simulation.Checked)
                {
                    Settings1.Default.SIMULATION_MODE = "1";
                    exposureLabel.Visible = false;
                    EXPOSURE.Visible = false;
                    bottitle.IsSimMode = true;
                    keep_bets_inplay.Enabled = false;
                }
                else if (!check_simulation.Checked)
                {
                    Settings1.Default.SIMULATION_MODE = "0";
                    Settings1.Default["SIMULATION_MODE"] = "0";
                    exposureLabel.Visible = true;
                    EXPOSURE.Visible = true;
                    bottitle.IsSimMode = false;
                    keep_bets_inplay.Enabled = true;
                }
                Text = bottitle.ToString();
                if (last_day_recovery.Checked)
                {
                    Settings1.Default.LAST_DAY_RECOVERY = "1";
                }
                else if (!last_day_recovery.Checked)
                {
                    Settings1.Default.LAST_DAY_RECOVERY = "0";
                }
                // Lay bets get the full built-in list, including the two liability plans, plus
                // every plan in StakePlans flagged forlaybets. The back-bet branch below leaves
                // out the liability entries and takes the plans flagged forbackbets.
                if (bet_type_lay.Checked)
                {
                    Settings1.Default.BET_TYPE = "L";
                    bottitle.IsLayBets = true;
                    string[] array = new string[]
                    {
                        "Fixed stake",
                        "% of bank stake",
                        "Fixed liability stake",
                        "% bank liability stake",
                        "Recovery stake",
                        "Fibonacci stake",
                        "Rensatix stake"
                    };
                    List<string> stakeplanTypes = new List<string>(array);
                    foreach (KeyValuePair<string, IStake_Plan> val in StakePlans)
                    {
                        if (val.Value.forlaybets)
                        {
                            stakeplanTypes.Add(val.Value.name);
                        }
                    }
                    // A saved custom plan that does not support lay bets falls back to
                    // STAKE_FIXED. The check reads through Utilities.GetProperty, while the
                    // fallback is written to Settings1.Default.
                    if (StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
                    {
                        if (!(StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")]).forlaybets)
                        {
                            Settings1.Default.STAKE_PLAN_TYPE = "STAKE_FIXED";
                        }
                    }
                    // The combo is refilled from scratch, so its item order is the built-in names
                    // first and then the matching custom plans in dictionary order.
                    C_Stake_Plans.Items.Clear();
                    foreach (string str in stakeplanTypes)
                    {
                        C_Stake_Plans.Items.Add(str);
                    }
                }
                else
                {
                    string[] array2 = new string[]
                    {
                        "Fixed stake",
                        "% of bank stake",
                        "Recovery stake",
                        "Fibonacci stake",
                        "Rensatix stake"
                    };
                    List<string> stakeplanTypes2 = new List<string>(array2);
                    foreach (KeyValuePair<string, IStake_Plan> val2 in StakePlans)
                    {
                        if (val2.Value.forbackbets)
                        {
                            stakeplanTypes2.Add(val2.Value.name);
                        }
                    }
                    // For back bets, the saved plan falls back to STAKE_FIXED in two cases. One is
                    // a custom plan not flagged forbackbets. The other is either liability plan,
                    // since neither has an entry in the back-bet list.
                    if ((StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")) && !StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")].forbackbets) || Utilities.GetProperty("STAKE_PLAN_TYPE") == "STAKE_LIABILITY" || Utilities.GetProperty("STAKE_PLAN_TYPE") == "STAKE_BANK_LIABILITY")
                    {
                        Settings1.Default.STAKE_PLAN_TYPE = "STAKE_FIXED";
                    }
                    C_Stake_Plans.Items.Clear();
                    foreach (string str2 in stakeplanTypes2)
                    {
                        C_Stake_Plans.Items.Add(str2);
                    }
                    Settings1.Default.BET_TYPE = "B";
                    bottitle.IsLayBets = false;
                }
                Text = bottitle.ToString();
                // Maps STAKE_PLAN_TYPE to its radio button and combo entry. IndexOf returns -1 for
                // a name not in the list, which leaves the combo with no selection.
                if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIXED")
                {
                    stake_fixed.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fixed stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK")
                {
                    stake_bank.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("% of bank stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_LIABILITY")
                {
                    stake_liability.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fixed liability stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK_LIABILITY")
                {
                    stake_bank_liability.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("% bank liability stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RECOVERY")
                {
                    stake_recovery.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Recovery stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIBONACCI")
                {
                    stake_fibonacci.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fibonacci stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RENSATIX")
                {
                    // Rensatix stake has no radio button here. Only the combo is set.
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Rensatix stake");
                }
                else if (StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
                {
                    // A custom plan is selected in the combo by its name. The fixed, bank,
                    // bank-liability, liability and Fibonacci radio buttons are cleared.
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf(StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")].name);
                    stake_bank.Checked = false;
                    stake_bank_liability.Checked = false;
                    stake_fibonacci.Checked = false;
                    stake_liability.Checked = false;
                    stake_fixed.Checked = false;
                }
                // Cuts the trailing separator. For example, US and UK checked give "US_UK_", which
                // becomes "US_UK". When no region is checked, REGION stays empty.
                if (Settings1.Default.REGION.ToString().EndsWith("_"))
                {
                    Settings1.Default.REGION = Settings1.Default.REGION.Substring(0, Settings1.Default.REGION.Length - 1);
                }
                prs = new Dictionary<string, string>()
                {
                    {
                        "SIMULATION_MODE",
                        Settings1.Default.SIMULATION_MODE
                    },
                    {
                        "PLACE_MARKET",
                        Settings1.Default.PLACE_MARKET
                    },
                    {
                        "WINNER_MARKET",
                        Settings1.Default.WINNER_MARKET
                    },
                    {
                        "STAKE_PLAN_TYPE",
                        Settings1.Default.STAKE_PLAN_TYPE
                    },
                    {
                        "LAST_DAY_RECOVERY",
                        Settings1.Default.LAST_DAY_RECOVERY
                    },
                    {
                        "BET_TYPE",
                        Settings1.Default.BET_TYPE
                    },
                    {
                        "REGION",
                        Settings1.Default.REGION
                    },
                    {
                        "BSP",
                        Settings1.Default.BSP
                    }
                };
                if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIXED")
                {
                    stake_fixed.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fixed stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK")
                {
                    stake_bank.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("% of bank stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_LIABILITY")
                {
                    stake_liability.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fixed liability stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK_LIABILITY")
                {
                    stake_bank_liability.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("% bank liability stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RECOVERY")
                {
                    stake_recovery.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Recovery stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIBONACCI")
                {
                    stake_fibonacci.Checked = true;
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fibonacci stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RENSATIX")
                {
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Rensatix stake");
                }
                else if (StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
                {
                    C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf(StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")].name);
                    stake_bank.Checked = false;
                    stake_bank_liability.Checked = false;
                    stake_fibonacci.Checked = false;
                    stake_liability.Checked = false;
                    stake_fixed.Checked = false;
                }


                MethodInvoker control = delegate
                {
                    Utils.Utilities.write("\n*Changing selected_date from " + selected_date.ToString() + " to " + Now().ToShortDateString(), "debug_" + CSharpAPI5.Utils.Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                    selected_date = Now();
                };
                date = (selected_date.ToString("yyyyMMdd"));
                try
                {
                    if (Settings1.Default.LAST_DAY_RECOVERY != "1" && File.Exists("log" + date + ".txt"))
                    {
                        File.Delete("log" + date + ".txt");
                    }
                    if (File.Exists("bets.txt"))
                    {
                        File.Delete("bets.txt");
                    }
                }
                catch
                {
                }
                ReadActiveRaces();
                // Profit and the bot wallet restart at zero. The virtual wallet start comes from
                // VIRTUAL_WALLET_UK, parsed with the British culture, and applies only when
                // VIRTUAL_WALLET is "1".
                total_pl = 0d;
                bot_wallet = 0d;
                if (Utilities.GetProperty("VIRTUAL_WALLET") == "1")
                {
                    virtual_wallet_init = new double?(double.Parse(Utilities.GetProperty("VIRTUAL_WALLET_UK"), culture_GB));
                }
                // The initial bank is the sum of the UK and AU account balances. It is persisted
                // with two decimals in British format, for example 1234.5 becomes "1234.50".
                initial_account = new double?((account + accountAU));
                Utilities.writeProperties(new Dictionary<string, string>()
                {
                    {
                        "INITIAL_ACCOUNT",
                        initial_account.Value.ToString("0.00", culture_GB)
                    }
                }, true);
                toolTip1.SetToolTip(L_PERC_BANK_STOP, "Initial bank amount: " + Utilities.ShowWithCurrency(initial_account, currency));
                L_PERC_BANK_STOP.ForeColor = Color.Black;
                WALLET.ForeColor = Color.Black;
                // bot_wallet was just set to 0, so the wallet label shows zero in the form's
                // currency.
                double revenue = bot_wallet;
                WALLET.Text = Utilities.ShowWithCurrency(new double?(revenue), currency);

                // Bet highlights are cleared, and the limit and streak labels go back to black,
                // undoing any colour set when a limit was reached.
                highlight_bet.Clear();
                highlight_bet_final.Clear();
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
                wallet_pl = new Dictionary<int, double>();
                wallet_pl_reinvest = new Dictionary<int, double>();
                wallet_plQuick = new List<int>();
                trailing_stoploss = 0;
                bank_rachet = 0;
                bank_rachetAU = 0;
                // Calls the trailing-stop handler directly so that it recomputes from the
                // trailing_stoploss and bank_rachet values just reset to zero.
                TRAILING_CheckedChanged(null, null);
                placedBetsIds = new List<long>();
                placedBetsIdsMapMarkets = new Dictionary<long, long>();
                // -1 means no bet sequence number has been seen yet in this load.
                _maxSequenceNo = -1L;
                placedBetsSelections = new List<int>();
                placedBetsSelectionsTree = new Dictionary<int, List<int>>();
                selectionsToPlace = new Dictionary<int, List<int>>();
                // BFMarkets is cleared here. It is cleared again in ActAfterRaceReloadFromAPI
                // before the races are read from file.
                BFMarkets = new Dictionary<int, BFMarket>();
                settledAU = 0;
                settledUK = 0;
                unsettled = 0;
                l_unsettled.Text = "(" + unsettled + ")";
                if (detailed == true)
                {
                    ReloadFromAPI(detailed);
                }
                // Recomputes the next stake from the freshly reset counters and plans.
                CalculateNextStake_Global();
                // Stamps this load with its British-time clock time.
                instanceIdLoaded = Utilities.ToBST(DateTime.Now).ToLongTimeString();
                Utilities.writeProperties(prs);
                // Cleared both here and in the finally block, so the flag is off after a normal
                // run, an early return or an exception.
                lock_properties = false;
            }
            catch (Exception ex)
            {
                Utils.Utilities.Exc(ex);
            }
            finally
            {
                lock_properties = false;
            }
        }

        /// <summary>
        /// Starts the race load. In the non-detailed path the work is handed off to a background
        /// thread and an asynchronous delegate. In the detailed path the races file is written and
        /// ActAfterRaceReloadFromAPI is called directly on this thread. Exceptions are passed to
        /// Utilities.Exc and are not rethrown.
        /// </summary>
        private void ReloadFromAPI(bool detailed)
        {
            try
            {
                // A running bot is stopped through the Stop button's handler. The three timers are
                // stopped too, and ActAfterRaceReloadFromAPI starts them again at its end.
                if (bot != null)
                {
                    StopButton_Click(null, null);
                }
                if (timer != null)
                {
                    timer.Stop();
                }
                if (timerClock != null)
                {
                    timerClock.Stop();
                }
                if (timerFiveMinute != null)
                {
                    timerFiveMinute.Stop();
                }
                // BeginInvoke posts to the status strip's thread and needs a created window
                // handle, so the loading label is shown only once the handle exists.
                if (statusStrip1.IsHandleCreated)
                {
                    statusStrip1.BeginInvoke(new MethodInvoker(delegate
                    {
                        loadingLabel.Visible = true;
                        loadingLabel.Text = "Loading markets. Please wait...";
                    }));
                }
                if (detailed == false)
                {
                    // betfair is a nullable flag: true for the UK exchange API, false for the
                    // second exchange, null for both. With both, racesLoadsRunning starts at 2 so
                    // that ActAfterRaceReloadFromAPI can tell the first of the two loads from the
                    // second.
                    racesLoadsRunning = betfair == null ? 2 : 0;
                    // The event-type task runs on a background thread, so it does not block form
                    // shutdown.
                    if (betfair == true || betfair == null)
                    {
                        IApiTask t = new GetEventTypesTask(GetEventTypesTask.eventTypesEnum.ACTIVE, false);
                        Thread t2 = new Thread(t.PerformTask);
                        t2.IsBackground = true;
                        t2.Start();
                    }
                    if (betfair == false || betfair == null)
                    {
                        label1.Text = "Loading Races...";
                        // The second exchange's load runs through an asynchronous delegate call
                        // with _readonlyAgent, so this method returns without waiting for it.
                        GetEventTypesTask_OnGetEventTypes_Thread d = new GetEventTypesTask_OnGetEventTypes_Thread(GetEventTypesTask_OnGetEventTypes);
                        d.BeginInvoke(_readonlyAgent, null, null);
                    }
                }
                else
                {
                    label1.Text = "Loading Races...";
                    // The races file is deleted and then rewritten in append mode, so it holds
                    // only the markets listed below.
                    string date = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                    if (File.Exists("races" + date + ".txt"))
                    {
                        File.Delete("races" + date + ".txt");
                    }
                    StreamWriter racesFile = new StreamWriter("races" + date + ".txt", true);
                    // Writes one semicolon-separated line of seven quoted fields per market. The
                    // fields are the handle, the display name, the start time in British time, a
                    // blank field, the event-type code, "UK" for exchange 1 or "AUS" for any
                    // other, and the number of winners.
                    foreach (BFMarket m in SelectedDetailedMarkets)
                    {
                        string suffix = "";
                        // The race number, when the market name has one, becomes a suffix. For
                        // example, race 3 of a place market whose second-to-last hierarchy name is
                        // X is written as "X R3 (Place)".
                        if (Utilities.GetRaceNumber(m.MarketName) != "")
                        {
                            suffix = Utilities.GetRaceNumber(m.MarketName);
                        }
                        // Takes the second-to-last entry of NamesHier, so the hierarchy needs at
                        // least two names.
                        string name = m.NamesHier[m.NamesHier.Length - 2];
                        racesFile.Write(String.Format("\"{0}\";\"{1}\";\"{2}\";\"{3}\";\"{4}\";\"{5}\";\"{6}\"\n", m.MarketBFHandle, name + (suffix != "" ? " R" + suffix : "") + (m.MarketName.Contains("To Be Placed") ? " (Place)" : ""), Utilities.ToBST(m.StartDate).ToString(culture_GB), " ", FindEventType(m.EventType), (m.ExchangeID == 1 ? "UK" : "AUS"), m.NumberOfWinners));
                    }

                    // The file is closed before ActAfterRaceReloadFromAPI reads it back through
                    // ReadRacesFromFile.
                    racesFile.Close();
                    ActAfterRaceReloadFromAPI();
                    Focus();
                    ReloadButton.Enabled = true;
                    ReloadButton.Text = "Load Races";
                    mainGrid.Enabled = true;
                }
            }
            catch (Exception e)
            {
                Utils.Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Turns an event-type id into the letter used for MARKET: 7 gives "H" and 4339 gives "G".
        /// Any other id is written as its number, for example 1 gives "1".
        /// </summary>
        private string FindEventType(int p)
        {
            switch (p)
            {
                case 7: return "H";
                case 4339: return "G";
            }
            return p.ToString();
        }

        /// <summary>
        /// Finishes a load once the races file is in place. It builds the grid from the file and
        /// resets the per-load recovery, Fibonacci and mapping state. It then reapplies last-day
        /// recovery, recomputes the stake and restarts the timers. The closing lines sit outside
        /// the try block, so the buttons and grid are re-enabled and the loading label is hidden
        /// even when a step throws.
        /// </summary>
        private void ActAfterRaceReloadFromAPI()
        {
            try
            {
                // Reads the DefaultValue of the MARKET setting, not its current value. When that
                // value is "T", the in-play markets task runs synchronously on this thread first.
                if (Settings1.Default.Properties["MARKET"].DefaultValue.ToString() == "T")
                {
                    IApiTask t = new GetInPlayMarketsTask();
                    t.PerformTask();
                }
                BFMarkets = new Dictionary<int, BFMarket>();
                DataTable dtb = null;

                // Builds the table from the races file written by the load. The row count is
                // logged to the week's debug file.
                dtb = ReadRacesFromFile(false);
                Utils.Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": datatable: " + dtb.Rows.Count.ToString(), "debug_" + CSharpAPI5.Utils.Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                InitializeDataTable(dtb);

                runnerNamesProcedureRunning = false;
                // Removes every grid column but the first, so the columns bound from the new table
                // are not added beside the old ones.
                while (mainGrid.Columns.Count > 1)
                {
                    mainGrid.Columns.RemoveAt(mainGrid.Columns.Count - 1);
                }

                // The grid stays hidden while it is rebound and reformatted, and is shown again
                // once the times are formatted.
                mainGrid.Visible = false;
                if (statusStrip1.IsHandleCreated)
                {
                    statusStrip1.BeginInvoke(new MethodInvoker(delegate
                    {
                        loadingLabel.Visible = true;
                    }));
                }

                mainGrid.DataSource = dtb;

                // mainGrid2 is bound to the same underlying table as mainGrid and then reformatted
                // separately.
                mainGrid2.DataSource = dtb.DefaultView.Table;
                mainGrid2_ReFormat(mainGrid2);
                mainGrid_reformat_times();
                mainGrid.Visible = true;

                // Auto-select and auto-start both read the setting's DefaultValue. Auto-start runs
                // after auto-select, so a started bot sees the rows it selected.
                if (Settings1.Default.Properties["AUTOSELECTALL_RELOAD"].DefaultValue.ToString() == "1")
                {
                    selectAll_Click(null, null);
                }

                if (Settings1.Default.Properties["START_BOT_AFTER_RELOAD"].DefaultValue.ToString() == "1")
                {
                    StartButton_Click(null, null);
                }
                ReadActiveRaces();

                // The counters ending in 2 and the unsuffixed ones are reset as two separate sets.
                loss_to_recover2 = 0;
                loss_in_recovery2 = 0;
                countLossesInRecovery2 = 0;
                countWinsInRecovery2 = 0;
                countLossesInFibonacci2 = 0;
                indexInFibonacci2 = 0;

                loss_to_recover = 0;
                loss_in_recovery = 0;
                countLossesInRecovery = 0;
                countWinsInRecovery = 0;
                // The market and selection maps between the exchanges are emptied before the
                // mapping is read again below.
                marketsMap = new Dictionary<int, int?>();
                marketsMap_rev = new Dictionary<int, int?>();
                selectionsMap = new Dictionary<int, int?>();
                // With BOTH the day's pairs are read again, as the program's start reads them; the
                // later of the Betfair and Betdaq loads first pairs the day's races.
                if (betfair == null)
                {
                    // With both exchanges, the first load to finish sees 2, so it skips Map, reads
                    // the mapping and leaves 1. The second sees 1, runs Map, reads again and
                    // leaves 0.
                    if (racesLoadsRunning <= 1)
                        ExchangesMapping.Map();
                    ReadMapping();
                    racesLoadsRunning--;
                }

                countLossesInFibonacci = 0;
                indexInFibonacci = 0;

                //reset stake plans
                foreach (KeyValuePair<string, IStake_Plan> p in StakePlans)
                {
                    // Each stake plan in StakePlans is reset, so none keeps its progression from
                    // the previous load.
                    p.Value.reset();
                }

                if (Utilities.GetProperty("STAKE_PLAN_TYPE") == "ACCUMULATORS_BACKING")
                {
                    Accumulator_backing_set_min_odds();
                }
                // With LAST_DAY_RECOVERY "1", the previous day's recovery is applied and the
                // checkbox is kept in step with the setting.
                if (Settings1.Default.LAST_DAY_RECOVERY == "1")
                {
                    Last_day_recovery(true);
                    last_day_recovery.Checked = true;
                }
                else
                {
                    last_day_recovery.Checked = false;
                }
                // lastPLCalculation is true only for the duration of this stake calculation.
                lastPLCalculation = true;
                CalculateNextStake_Global();
                lastPLCalculation = false;
                // Restarts the timers stopped in ReloadFromAPI. A timer that was never created is
                // skipped.
                if (timer != null)
                {
                    timer.Start();
                }
                if (timerClock != null)
                {
                    timerClock.Start();
                }
                if (timerFiveMinute != null)
                {
                    timerFiveMinute.Start();
                }
            }
            catch (Exception e)
            {
                Utils.Utilities.Exc(e);
            }
            // These lines run after the try/catch, so the grid and both buttons are re-enabled
            // even when a step above throws.
            label1.Text = "Finish";
            Focus();
            ReloadButton.Enabled = true;
            StartButton.Enabled = true;
            ReloadButton.Text = "Load Races";
            mainGrid.Enabled = true;
            // Hides the loading label through the status strip's thread, again only when its
            // handle exists.
            if (statusStrip1.IsHandleCreated)
            {
                statusStrip1.BeginInvoke(new MethodInvoker(delegate
                {
                    loadingLabel.Visible = false;
                }));
            }
        }
    }
}
