/*
 * Loads the bot's saved settings into the main form at startup and fills its option controls.
 * InitilizeSettings first sets up shared lookups: the no-bet highlight colours and the StakePlans
 * registry with its event wiring. It then reconciles each named setting between the property store
 * (readProperty and writeProperties) and Settings1.Default, and persists defaults for keys the
 * store lacks. Next it fills combo boxes with value ladders and selects each stored value, sets
 * checkboxes, radios and the window title, and attaches change handlers. Last it picks the stake
 * plan. The order matters: settings must be reconciled before the lists are filled, and plan
 * control names must be registered before the final AddNewProperty call.
 */
namespace CSharpAPI5
{
    using BetBot;
    using BetBot.Properties;
    using BetBot.Stake_Plans;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Drawing;
    using System.Windows.Forms;
    using CSharpAPI5.Utils;

    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs every startup step inside one try block. An exception stops the method at that step
        /// and goes to Utilities.Exc, leaving any later lists unfilled and later handlers
        /// unattached. Progress text goes through this.Invoke, which runs the update on the thread
        /// that owns the form and blocks until it has run.
        /// </summary>
        public void InitilizeSettings()
        {
            try
            {
                // This runs first inside the try, so if it throws, nothing below it runs.
                ExchangesMapping.Init();
                // Each no-bet reason code gets the colour used to highlight it. The indexer
                // replaces an existing entry instead of throwing, so if two codes were equal the
                // later colour would win.
                highlight_colors[NO_BET_BACK_LAY_RATIO] = Color.Red;
                highlight_colors[NO_BET_MAX_LAY_PRICE] = Color.Purple;
                highlight_colors[NO_BET_MAX_NO_RUNNERS] = Color.Yellow;
                highlight_colors[NO_BET_MIN_LAY_PRICE] = Color.Blue;
                highlight_colors[NO_BET_MIN_NO_RUNNERS] = Color.Black;
                highlight_colors[NO_BET_UNSETTLED_BETS] = Color.Violet;
                highlight_colors[NO_BET_INSUFFICIENT_FUNDS] = Color.Gray;
                highlight_colors[NO_BET_INVALID_SIZE] = Color.Brown;
                highlight_colors[NO_BET_MAX_LIABILITY] = Color.Silver;
                highlight_colors[NO_BET_RENSATIX_STAKE_PRICE] = Color.DarkGreen;
                highlight_colors[NO_BET_EXTRA_ODDS_RANGE] = Color.Gold;
                highlight_colors[NO_BET_NO_PLACED_BETS] = Color.Coral;
                highlight_colors[NO_BET_TRAP_ZERO] = Color.MediumAquamarine;
                highlight_colors[NO_BET_EXCLUDE_FAVOURITE] = Color.LightBlue;
                highlight_colors[NO_BET_ONLYIF_FAVOURITE] = Color.Fuchsia;
                highlight_colors[NO_BET_BSB_OUT_OF_ODDS_RANGE] = Color.Lime;
                highlight_colors[NO_BET_EMPTY_PRICES] = Color.CadetBlue;
                highlight_colors[NO_BET_OUTSIDE_BOOK] = Color.Cyan;
                highlight_colors[NO_BET_MAX_PLACEWINNERS] = Color.Chocolate;
                highlight_colors[NO_BET_MIN_MATCHED_AMOUNT] = Color.CornflowerBlue;
                highlight_colors[NO_BET_NOT_SUPPORTED] = Color.DarkOliveGreen;
                highlight_colors[NO_BET_DUTCHING_OUTSIDE_BOOK] = Color.DarkCyan;

                // When betfair is false, the controls this mode does not use are hidden. The
                // Checked values set here on C_BSP and the region boxes are overwritten further
                // down from the BSP and REGION settings, so only the visibility set here lasts.
                // r_rsa and r_ire stay visible; r_au, r_nzl and r_sin are hidden.
                if (betfair == false)
                {
                    this.C_BSP.Checked = false;
                    this.C_BSP.Visible = false;
                    this.r_au.Checked = false;
                    this.r_au.Visible = false;
                    this.r_ire.Checked = true;
                    this.r_ire.Visible = true;
                    this.r_nzl.Checked = false;
                    this.r_nzl.Visible = false;
                    this.r_rsa.Checked = false;
                    this.r_rsa.Visible = true;

                    this.r_sin.Checked = false;
                    this.r_sin.Visible = false;

                    this.requestsps.Visible = false;
                    this.bf_link.Visible = false;
                    this.bf_statuslink.Visible = false;
                    this.serverstatus.Visible = false;
                    this.label_servicestatus.Visible = false;

                    this.label_count.Visible = false;
                    this.label6.Visible = false;

                    this.NEXT_STAKEAU.Visible = false;
                    this.L_NEXT_STAKEAU.Visible = false;

                    this.L_AccountFundsAU.Visible = false;
                    this.accountFundsAU.Visible = false;

                    // The window icon depends on the exchange mode, while the tray icon is the
                    // same in both branches.
                    this.Icon = global::BetBot.Properties.Resources.betdaq;
                    this.notifyIcon1.Icon = global::BetBot.Properties.Resources.bot;
                }
                else
                {
                    this.Icon = global::BetBot.Properties.Resources.betfair;
                    this.notifyIcon1.Icon = global::BetBot.Properties.Resources.bot;
                }

                // minimumStake is only assigned when betfair is false; otherwise it keeps whatever
                // value it already had. GBP, EUR or USD give 0.5. SGD and every other code give 1,
                // so the SGD branch gives the same result as the fallback. The comparisons are
                // exact and case-sensitive, so "gbp" gets 1.
                if (betfair == false)
                {
                    if (currency == "GBP" || currency == "EUR" || currency == "USD")
                    {
                        minimumStake = 0.5;
                    }
                    else if (currency == "SGD")
                    {
                        minimumStake = 1;
                    }
                    else
                    {
                        minimumStake = 1;
                    }
                }

                // The seven built-in plan names come first in C_Stake_Plans. The STAKE_PLAN_TYPE
                // mapping at the end selects them by this exact text, so renaming one here breaks
                // that selection.
                var items = new[] { "Fixed stake", "% of bank stake", "Fixed liability stake", "% bank liability stake", "Recovery stake", "Fibonacci stake", "Rensatix stake" };

                List<string> available_stakeplans = new List<string>(items);

                // The registry is keyed by each class's codename. Dictionary.Add throws
                // ArgumentException on a repeated codename, which would send control to the catch
                // and skip the rest of the setup. Only Dutching receives the form itself.
                StakePlans = new Dictionary<string, IStake_Plan>();
                StakePlans.Add(Lay14.codename, new Lay14());
                StakePlans.Add(Lay88.codename, new Lay88());
                StakePlans.Add(TargetProfit.codename, new TargetProfit());
                StakePlans.Add(Dutching.codename, new Dutching(this));
                StakePlans.Add(DutchingSetProfit.codename, new DutchingSetProfit());
                StakePlans.Add(CustomMultiplier.codename, new CustomMultiplier());

                // A plan can pass more than one of these type tests and then gets every matching
                // subscription. Both the recovery status event and StakePlanStatusChanged route to
                // Form1_RecoveryStatus.
                foreach (var stake_plan in StakePlans)
                {
                    // Recovery plans can ask the form to stop the bot and can report recovery
                    // progress through these two events.
                    if (StakePlans[stake_plan.Key] is IRecoveryPlan)
                    {
                        (StakePlans[stake_plan.Key] as IRecoveryPlan).StopBot += new RecoveryData.StopBotEventHandler(Form1_StopBot);
                        (StakePlans[stake_plan.Key] as IRecoveryPlan).RecoveryStatus += new RecoveryData.RecoveryStatusEventHandler(Form1_RecoveryStatus);
                    }
                    // Plans deriving from StakePlanBase report edits to their own inputs through
                    // ValueChanged, which is handled by stake_plans_Changed.
                    if (StakePlans[stake_plan.Key] is StakePlanBase)
                    {
                        (StakePlans[stake_plan.Key] as StakePlanBase).ValueChanged += new EventHandler(stake_plans_Changed);
                    }
                    if (StakePlans[stake_plan.Key] != null)
                    {
                        StakePlans[stake_plan.Key].StakePlanStatusChanged += new StakePlanStatusEventHandler(Form1_RecoveryStatus);
                    }
                }

                // AccumulatorsBack is added after the wiring loop, so it gets none of the event
                // subscriptions above. It is still included in every later loop over StakePlans:
                // the display names, the bet-type filter and the control defaults.
                StakePlans.Add(AccumulatorsBack.codename, new AccumulatorsBack());

                // Each registered plan's display name is appended after the built-ins. With seven
                // built-ins and seven registered plans, the combo box holds fourteen names before
                // the bet-type filter removes some.
                foreach (var stake_plan in StakePlans)
                {
                    available_stakeplans.Add(stake_plan.Value.name);
                }

                items = available_stakeplans.ToArray();

                foreach (var item in items)
                {
                    this.C_Stake_Plans.Items.Add(item);
                }

                // These are results-source keys in the static myproperties table. They are set
                // through the indexer, so an existing key is replaced rather than causing an
                // exception.
                if (betfair == true)
                {
                    Form1.myproperties["source0_results"] = "1";
                }
                else
                {
                    Form1.myproperties["source1_results"] = "1";
                    Form1.myproperties["source3_results"] = "3";
                }

                // One of fourteen progress steps shown while the options load.
                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 1/14 ..."); });

                // Supplies defaults for three keys. The int.Parse calls for CONS_WINNERS and
                // CONS_LOSERS further down depend on those keys holding an integer, because
                // int.Parse(null) throws ArgumentNullException.
                Utilities.AddNewProperty(this, new Dictionary<string, string> { { "BANK_UPWARDS_ONLY", "0" }, { "CONS_WINNERS", "5" }, { "CONS_LOSERS", "5" } }, new Dictionary<string, string>());

                String value = null;

                // temp collects, as key and value, the Settings1 defaults of every setting the
                // store does not yet hold; they are written out in one call after BSP.
                Dictionary<String, String> temp = new Dictionary<String, String>();

                // Every setting below follows one pattern. A non-null stored value replaces the
                // Settings1.Default value; null means the key is missing, so the Settings1 default
                // is queued in temp. For example, if MINIMIZE_TRAY is missing and Settings1 holds
                // "0", temp gets MINIMIZE_TRAY = "0". Each key is queued at most once, because
                // temp.Add throws on a key it already holds.
                value = Utilities.readProperty("MINIMIZE_TRAY");
                if (value != null)
                {
                    Settings1.Default.MINIMIZE_TRAY = value;
                }
                else { temp.Add("MINIMIZE_TRAY", Settings1.Default.MINIMIZE_TRAY); }

                value = Utilities.readProperty("MIN_LAY_PRICE");
                if (value != null)
                {
                    Settings1.Default.MIN_LAY_PRICE = value;
                }
                else { temp.Add("MIN_LAY_PRICE", Settings1.Default.MIN_LAY_PRICE); }

                value = Utilities.readProperty("G_MIN_LAY_PRICE");
                if (value != null)
                {
                    Settings1.Default.G_MIN_LAY_PRICE = value;
                }
                else { temp.Add("G_MIN_LAY_PRICE", Settings1.Default.G_MIN_LAY_PRICE); }

                value = Utilities.readProperty("MAX_LAY_PRICE");
                if (value != null)
                {
                    Settings1.Default.MAX_LAY_PRICE = value;
                }
                else { temp.Add("MAX_LAY_PRICE", Settings1.Default.MAX_LAY_PRICE); }

                value = Utilities.readProperty("BACK_LAY_RATIO");
                if (value != null)
                {
                    Settings1.Default.BACK_LAY_RATIO = value;
                }
                else { temp.Add("BACK_LAY_RATIO", Settings1.Default.BACK_LAY_RATIO); }

                value = Utilities.readProperty("MIN_NO_RUNNERS");
                if (value != null)
                {
                    Settings1.Default.MIN_NO_RUNNERS = value;
                }
                else { temp.Add("MIN_NO_RUNNERS", Settings1.Default.MIN_NO_RUNNERS); }

                value = Utilities.readProperty("MAX_NO_RUNNERS");
                if (value != null)
                {
                    Settings1.Default.MAX_NO_RUNNERS = value;
                }
                else { temp.Add("MAX_NO_RUNNERS", Settings1.Default.MAX_NO_RUNNERS); }

                value = Utilities.readProperty("G_MAX_LAY_PRICE");
                if (value != null)
                {
                    Settings1.Default.G_MAX_LAY_PRICE = value;
                }
                else { temp.Add("G_MAX_LAY_PRICE", Settings1.Default.G_MAX_LAY_PRICE); }

                // INITIAL_STAKE is later parsed with culture_GB, so the stored text must use a dot
                // as the decimal separator, for example "2.50".
                value = Utilities.readProperty("INITIAL_STAKE");
                if (value != null)
                {
                    Settings1.Default.INITIAL_STAKE = value;
                }
                else { temp.Add("INITIAL_STAKE", Settings1.Default.INITIAL_STAKE); }

                value = Utilities.readProperty("UNSETTLED");
                if (value != null)
                {
                    Settings1.Default.UNSETTLED = value;
                }
                else { temp.Add("UNSETTLED", Settings1.Default.UNSETTLED); }

                value = Utilities.readProperty("SIMULATION_MODE");
                if (value != null)
                {
                    Settings1.Default.SIMULATION_MODE = value;
                }
                else { temp.Add("SIMULATION_MODE", Settings1.Default.SIMULATION_MODE); }

                value = Utilities.readProperty("PLACE_MARKET");
                if (value != null)
                {
                    Settings1.Default.PLACE_MARKET = value;
                }
                else { temp.Add("PLACE_MARKET", Settings1.Default.PLACE_MARKET); }

                value = Utilities.readProperty("WINNER_MARKET");
                if (value != null)
                {
                    Settings1.Default.WINNER_MARKET = value;
                }
                else { temp.Add("WINNER_MARKET", Settings1.Default.WINNER_MARKET); }

                value = Utilities.readProperty("REGION");
                if (value != null)
                {
                    Settings1.Default.REGION = value;
                }
                else { temp.Add("REGION", Settings1.Default.REGION); }

                value = Utilities.readProperty("LAST_DAY_RECOVERY");
                if (value != null)
                {
                    Settings1.Default.LAST_DAY_RECOVERY = value;
                }
                else { temp.Add("LAST_DAY_RECOVERY", Settings1.Default.LAST_DAY_RECOVERY); }

                // Selected Stake Plan Props

                value = Utilities.readProperty("MAXIMUM_LOSS");
                // MAXIMUM_LOSS and MAXIMUM_PROFIT are later parsed with culture_GB and matched
                // against two-decimal ladders, so "25" still finds "25.00".
                if (value != null)
                {
                    Settings1.Default.MAXIMUM_LOSS = value;
                }
                else { temp.Add("MAXIMUM_LOSS", Settings1.Default.MAXIMUM_LOSS); }

                value = Utilities.readProperty("TRAILING");
                if (value != null)
                {
                    Settings1.Default.TRAILING = value;
                }
                else { temp.Add("TRAILING", Settings1.Default.TRAILING); }

                value = Utilities.readProperty("MAXIMUM_PROFIT");
                if (value != null)
                {
                    Settings1.Default.MAXIMUM_PROFIT = value;
                }
                else { temp.Add("MAXIMUM_PROFIT", Settings1.Default.MAXIMUM_PROFIT); }

                value = Utilities.readProperty("MAX_LOSERS");
                if (value != null)
                {
                    Settings1.Default.MAX_LOSERS = value;
                }
                else { temp.Add("MAX_LOSERS", Settings1.Default.MAX_LOSERS); }

                value = Utilities.readProperty("MAX_WINNERS");
                if (value != null)
                {
                    Settings1.Default.MAX_WINNERS = value;
                }
                else { temp.Add("MAX_WINNERS", Settings1.Default.MAX_WINNERS); }

                value = Utilities.readProperty("BANK_PERCENTAGE_STAKE");
                if (value != null)
                {
                    Settings1.Default.BANK_PERCENTAGE_STAKE = value;
                }
                else { temp.Add("BANK_PERCENTAGE_STAKE", Settings1.Default.BANK_PERCENTAGE_STAKE); }

                value = Utilities.readProperty("BANK_PERCENTAGE_LIABILITY");
                if (value != null)
                {
                    Settings1.Default.BANK_PERCENTAGE_LIABILITY = value;
                }
                else { temp.Add("BANK_PERCENTAGE_LIABILITY", Settings1.Default.BANK_PERCENTAGE_LIABILITY); }

                value = Utilities.readProperty("MARKET");
                if (value != null)
                {
                    Settings1.Default.MARKET = value;
                }
                else { temp.Add("MARKET", Settings1.Default.MARKET); }

                value = Utilities.readProperty("LIABILITY_FIXED_AMOUNT");
                if (value != null)
                {
                    Settings1.Default.LIABILITY_FIXED_AMOUNT = value;
                }
                else { temp.Add("LIABILITY_FIXED_AMOUNT", Settings1.Default.LIABILITY_FIXED_AMOUNT); }

                value = Utilities.readProperty("RECOVERY_PERCENTAGE");
                if (value != null)
                {
                    Settings1.Default.RECOVERY_PERCENTAGE = value;
                }
                else { temp.Add("RECOVERY_PERCENTAGE", Settings1.Default.RECOVERY_PERCENTAGE); }

                value = Utilities.readProperty("RECOVERY_BETS");
                if (value != null)
                {
                    Settings1.Default.RECOVERY_BETS = value;
                }
                else { temp.Add("RECOVERY_BETS", Settings1.Default.RECOVERY_BETS); }

                value = Utilities.readProperty("RECOVERY_CIRCLES");
                if (value != null)
                {
                    Settings1.Default.RECOVERY_CIRCLES = value;
                }
                else { temp.Add("RECOVERY_CIRCLES", Settings1.Default.RECOVERY_CIRCLES); }

                // STAKE_PLAN_TYPE holds either one of the built-in codes, such as STAKE_FIXED, or
                // a registered plan's codename. Both forms are resolved at the end of the method.
                value = Utilities.readProperty("STAKE_PLAN_TYPE");
                if (value != null)
                {
                    Settings1.Default.STAKE_PLAN_TYPE = value;
                }
                else { temp.Add("STAKE_PLAN_TYPE", Settings1.Default.STAKE_PLAN_TYPE); }

                value = Utilities.readProperty("WHEN_CYCLES_MET");
                if (value != null)
                {
                    Settings1.Default.WHEN_CYCLES_MET = value;
                }
                else { temp.Add("WHEN_CYCLES_MET", Settings1.Default.WHEN_CYCLES_MET); }

                // This is stored as a whole number of seconds. It must be one of the values in the
                // time grid built further down, or the seconds2string lookup throws.
                value = Utilities.readProperty("SECONDS_BEFORE_PLACE_BET");
                if (value != null)
                {
                    Settings1.Default.SECONDS_BEFORE_PLACE_BET = value;
                }
                else { temp.Add("SECONDS_BEFORE_PLACE_BET", Settings1.Default.SECONDS_BEFORE_PLACE_BET); }

                // WHICH_FAV is used directly as a zero-based index into the favourite list, so "0"
                // means the first favourite.
                value = Utilities.readProperty("WHICH_FAV");
                if (value != null)
                {
                    Settings1.Default.WHICH_FAV = value;
                }
                else { temp.Add("WHICH_FAV", Settings1.Default.WHICH_FAV); }

                // BET_TYPE drives the lay/back switch further down. There it is lower-cased and
                // compared with "l", so any value other than L or l counts as back.
                value = Utilities.readProperty("BET_TYPE");
                if (value != null)
                {
                    Settings1.Default.BET_TYPE = value;
                }
                else { temp.Add("BET_TYPE", Settings1.Default.BET_TYPE); }

                value = Utilities.readProperty("BSP");
                if (value != null)
                {
                    Settings1.Default.BSP = value;
                }
                else { temp.Add("BSP", Settings1.Default.BSP); }

                // betdaq doesnt support bsp

                if (betfair == false)
                {
                    // The indexer on temp replaces or adds the key. So BSP = "0" is written even
                    // when the store already held "1". Forcing Settings1 as well means C_BSP ends
                    // up unchecked further down.
                    temp["BSP"] = "0";
                    Settings1.Default.BSP = "0";
                }

                // Persists every default queued above in one call.
                Utilities.writeProperties(temp);

                // The plan-specific keys are checked one by one. ToUpper turns each literal into
                // the stored key, for example STAKE_PLAN_LAY88_PERC. temp still holds the entries
                // queued above, so each writeProperties call here passes them again together with
                // the new key.
                value = Utilities.readProperty("stake_plan_accumulators_backing_no_win_bets".ToUpper());
                if (value == null)
                {
                    temp.Add("stake_plan_accumulators_backing_no_win_bets".ToUpper(), "3");
                    Utilities.writeProperties(temp);
                }

                value = Utilities.readProperty("stake_plan_lay88_perc".ToUpper());
                if (value == null)
                {
                    temp.Add("stake_plan_lay88_perc".ToUpper(), "20.00");
                    Utilities.writeProperties(temp);
                }

                // The defaults use the formats of the matching lists: "20.00" and "120.00" match
                // the two-decimal lay88 and dutching percentage ladders, while the recovery
                // percentage, bets and circles are plain whole numbers.
                value = Utilities.readProperty("stake_plan_dutching_perc".ToUpper());
                if (value == null)
                {
                    temp.Add("stake_plan_dutching_perc".ToUpper(), "120.00");
                    Utilities.writeProperties(temp);
                }

                value = Utilities.readProperty("stake_plan_dutching_recovery_percentage".ToUpper());
                if (value == null)
                {
                    temp.Add("stake_plan_dutching_recovery_percentage".ToUpper(), "20");
                    Utilities.writeProperties(temp);
                }

                value = Utilities.readProperty("stake_plan_dutching_recovery_bets".ToUpper());
                if (value == null)
                {
                    temp.Add("stake_plan_dutching_recovery_bets".ToUpper(), "5");
                    Utilities.writeProperties(temp);
                }

                value = Utilities.readProperty("stake_plan_dutching_recovery_circles".ToUpper());
                if (value == null)
                {
                    temp.Add("stake_plan_dutching_recovery_circles".ToUpper(), "2");
                    Utilities.writeProperties(temp);
                }

                // These two flags decide which of the dutching on-cycles radios is checked near
                // the end: "1" for stop means stop is checked.
                value = Utilities.readProperty("STAKE_PLAN_DUTCHING_ONCYCLES_STOP".ToUpper());
                if (value == null)
                {
                    temp.Add("STAKE_PLAN_DUTCHING_ONCYCLES_STOP".ToUpper(), "1");
                    Utilities.writeProperties(temp);
                }

                value = Utilities.readProperty("STAKE_PLAN_DUTCHING_ONCYCLES_RESET".ToUpper());
                if (value == null)
                {
                    temp.Add("STAKE_PLAN_DUTCHING_ONCYCLES_RESET".ToUpper(), "0");
                    Utilities.writeProperties(temp);
                }

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 2/14 ..."); });

                // RELIVE_START_DAY goes through the same read-or-queue step as the settings above.
                value = Utilities.readProperty("RELIVE_START_DAY");
                if (value != null)
                {
                    Settings1.Default.RELIVE_START_DAY = value;
                }
                else { temp.Add("RELIVE_START_DAY", Settings1.Default.RELIVE_START_DAY); }

                // The handler is detached while PopulateDateChooser fills the list, so filling it
                // does not run datechooser_SelectedIndexChanged, and is attached again afterwards.
                this.datechooser.SelectedIndexChanged -= new System.EventHandler(this.datechooser_SelectedIndexChanged);
                this.PopulateDateChooser();
                this.datechooser.SelectedIndexChanged += new System.EventHandler(this.datechooser_SelectedIndexChanged);

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 3/14 ..."); });

                // The second set of recovery and Fibonacci counters starts from zero each time the
                // settings are loaded.
                loss_to_recover2 = 0;
                loss_in_recovery2 = 0;
                countLossesInRecovery2 = 0;
                countWinsInRecovery2 = 0;
                countLossesInFibonacci2 = 0;
                indexInFibonacci2 = 0;
                // The checkbox is only ever checked here, never cleared, so it keeps its designer
                // state unless the setting is "1".
                if (Settings1.Default.LAST_DAY_RECOVERY == "1")
                {
                    last_day_recovery.Checked = true;
                }

                // Logs the old and new selected date to a debug file whose name includes the
                // current week number.
                Utilities.write($"\n*Changing selected_date from {selected_date.ToString()} to {DateTime.Parse(datechooser.SelectedItem.ToString(), culture_GB).ToShortDateString()}", "debug_" + Utilities.GetWeekNumber(Now()).ToString() + ".txt");
                // Parsing with culture_GB reads the item as day/month/year. If PopulateDateChooser
                // left nothing selected, SelectedItem is null, and the ToString call throws into
                // the catch.
                selected_date = DateTime.Parse(datechooser.SelectedItem.ToString(), culture_GB);

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 4/14 ..."); });

                // The menu item mirrors MINIMIZE_TRAY exactly: only "1" checks it.
                if (Utilities.GetProperty("MINIMIZE_TRAY").ToString() == "1")
                {
                    this.minimizeToTrayOnlyToolStripMenuItem.Checked = true;
                }
                else
                {
                    this.minimizeToTrayOnlyToolStripMenuItem.Checked = false;
                }

                // Builds the odds ladder from 1.01 up to just below 1000. Each step moves one tick
                // through GetDriftedPrice, so the spacing follows that function's price
                // increments. Each price is written with two decimals in culture_GB and appended
                // to the static CommonOddsCol, which other Form1 code also reads.
                for (double i = 1.01; i < 1000; i = Utilities.GetDriftedPrice(i, 1))
                {
                    Form1.CommonOddsCol.Add((i.ToString("0.00", culture_GB)));
                }

                // The ladder is copied to an array once so that AddRange can fill all four price
                // boxes with the same items.
                object[] odds = new object[CommonOddsCol.Count];
                CommonOddsCol.CopyTo(odds, 0);
                this.C_MAX_LAY_PRICE.Items.AddRange(odds);
                this.C_MIN_LAY_PRICE.Items.AddRange(odds);
                this.C_G_MIN_LAY_PRICE.Items.AddRange(odds);
                this.C_G_MAX_LAY_PRICE.Items.AddRange(odds);
                // RoundPrices moves the stored price onto the ladder before the lookup. The parse
                // and the ToString("0.00") here use the current culture, not culture_GB. When the
                // text is not found, IndexOf returns -1, and setting SelectedIndex to -1 leaves
                // the box with nothing selected. The two minimum prices are selected near the end
                // of the method.
                this.C_MAX_LAY_PRICE.SelectedIndex = (this.C_MAX_LAY_PRICE.Items.IndexOf(Utilities.RoundPrices(double.Parse(Settings1.Default.MAX_LAY_PRICE.ToString())).ToString("0.00")));
                this.C_G_MAX_LAY_PRICE.SelectedIndex = (this.C_G_MAX_LAY_PRICE.Items.IndexOf(Utilities.RoundPrices(double.Parse(Settings1.Default.G_MAX_LAY_PRICE.ToString())).ToString("0.00")));

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 5/14 ..."); });

                // Items run from "0" to "500", so an item's index equals its value. The stored
                // ratio must be plain integer text: "7" matches, but "07" does not.
                for (int i = 0; i <= 500; i++)
                {
                    this.C_BACK_LAY_RATIO.Items.Add((i.ToString()));
                }
                this.C_BACK_LAY_RATIO.SelectedIndex = (this.C_BACK_LAY_RATIO.Items.IndexOf(Settings1.Default.BACK_LAY_RATIO.ToString()));

                // The minimum-runners list runs from 1 to 30 and the maximum-runners list from 1
                // to 100. Both are matched on the raw stored text.
                for (int i = 1; i <= 30; i++)
                {
                    this.C_MIN_NO_RUNNERS.Items.Add((i.ToString()));
                }
                this.C_MIN_NO_RUNNERS.SelectedIndex = (this.C_MIN_NO_RUNNERS.Items.IndexOf(Settings1.Default.MIN_NO_RUNNERS.ToString()));

                for (int i = 1; i <= 100; i++)
                {
                    this.C_MAX_NO_RUNNERS.Items.Add((i.ToString()));
                }
                this.C_MAX_NO_RUNNERS.SelectedIndex = (this.C_MAX_NO_RUNNERS.Items.IndexOf(Settings1.Default.MAX_NO_RUNNERS.ToString()));

                // Builds ordinal labels from 1 to 24. The suffix depends on the case list: 2 gives
                // "2nd favourite", 23 gives "23rd favourite" and 4 gives "4th favourite".
                string fav = "";
                for (int i = 1; i <= 24; i++)
                {
                    fav = i.ToString();
                    switch (i)
                    {
                        case 1:
                        case 11:
                        case 21:
                            fav += "st favourite";
                            break;
                        case 2:
                        case 12:
                        case 22:
                            fav += "nd favourite";
                            break;
                        case 3:
                        case 13:
                        case 23:
                            fav += "rd favourite";
                            break;
                        default:
                            fav += "th favourite";
                            break;
                    }
                    this.C_WHICH_FAV.Items.Add((fav));
                }
                // The stored integer becomes the index directly, so "0" selects "1st favourite". A
                // value outside -1 to 23 throws ArgumentOutOfRangeException.
                this.C_WHICH_FAV.SelectedIndex = int.Parse(Settings1.Default.WHICH_FAV.ToString());

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 6/14 ..."); });

                // COMPETITIVENESS, LOSS_POT_RECOVER, MAX_PLACEWINNERS and SIGNIFICANT_DRIFT are
                // not reconciled with the store above, so their selections come straight from
                // Settings1.Default.
                for (int i = 1; i <= 100; i++)
                {
                    this.C_COMPETITIVENESS.Items.Add((i.ToString()));
                }
                this.C_COMPETITIVENESS.SelectedIndex = (this.C_COMPETITIVENESS.Items.IndexOf(Settings1.Default.COMPETITIVENESS.ToString()));

                // The recovery percentage runs from 1 to 200, recovery bets from 1 to 100 and
                // recovery circles from 0 to 25, each selected by its raw stored text.
                for (int i = 1; i <= 200; i++)
                {
                    this.stake_recovery_percentage.Items.Add((i.ToString()));
                }
                this.stake_recovery_percentage.SelectedIndex = (this.stake_recovery_percentage.Items.IndexOf(Settings1.Default.RECOVERY_PERCENTAGE.ToString()));

                for (int i = 1; i <= 100; i++)
                {
                    this.stake_recovery_bets.Items.Add((i.ToString()));
                }
                this.stake_recovery_bets.SelectedIndex = (this.stake_recovery_bets.Items.IndexOf(Settings1.Default.RECOVERY_BETS.ToString()));


                for (int i = 0; i <= 25; i++)
                {
                    this.stake_recovery_circles.Items.Add((i.ToString()));
                }
                this.stake_recovery_circles.SelectedIndex = (this.stake_recovery_circles.Items.IndexOf(Settings1.Default.RECOVERY_CIRCLES.ToString()));

                // The dutching recovery lists get the same ranges as the recovery lists above. No
                // selection is set for them in this method.
                for (int i = 1; i <= 200; i++)
                {
                    this.stake_plan_dutching_recovery_percentage.Items.Add((i.ToString()));
                }

                for (int i = 1; i <= 100; i++)
                {
                    this.stake_plan_dutching_recovery_bets.Items.Add((i.ToString()));
                }

                for (int i = 0; i <= 25; i++)
                {
                    this.stake_plan_dutching_recovery_circles.Items.Add((i.ToString()));
                }

                // Decimal steps stay exact. The list runs from 0.50 to 19.50 in halves, then from
                // 20.00 to 100.00 in whole steps. The raw stored text is matched, so "2.50" is
                // selected but "2.5" finds nothing and leaves the box empty.
                for (decimal i = 0.5m; i < 20; i += 0.5m)
                {
                    this.stake_bank_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 20; i <= 100; i++)
                {
                    this.stake_bank_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }
                this.stake_bank_percentage.SelectedIndex = (this.stake_bank_percentage.Items.IndexOf(Settings1.Default.BANK_PERCENTAGE_STAKE.ToString()));

                // The bank-liability percentage list uses the same ladder and the same raw
                // two-decimal match as the bank stake percentage.
                for (decimal i = 0.5m; i < 20; i += 0.5m)
                {
                    this.stake_bank_liability_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 20; i <= 100; i++)
                {
                    this.stake_bank_liability_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }
                this.stake_bank_liability_percentage.SelectedIndex = (this.stake_bank_liability_percentage.Items.IndexOf(Settings1.Default.BANK_PERCENTAGE_LIABILITY.ToString()));

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 7/14 ..."); });

                // The liability amount ladder runs in tenths below 1, whole numbers up to 99, tens
                // from 100 to 1000 and fifties from 1000 to 2500. The raw stored text is matched,
                // so "150.00" selects but "155.00" does not.
                for (double i = 0.1; i < 1; i += 0.1)
                {
                    this.stake_liability_amount.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 1; i < 100; i++)
                {
                    this.stake_liability_amount.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 100; i <= 1000; i += 10)
                {
                    this.stake_liability_amount.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 1000; i <= 2500; i += 50)
                {
                    this.stake_liability_amount.Items.Add((i.ToString("0.00", culture_GB)));
                }
                this.stake_liability_amount.SelectedIndex = (this.stake_liability_amount.Items.IndexOf(Settings1.Default.LIABILITY_FIXED_AMOUNT.ToString()));

                // The loss-to-recover list runs from 0 to 100 in steps of 5.
                for (int i = 0; i <= 100; i += 5)
                {
                    this.C_LOSS_POT_RECOVER.Items.Add((i.ToString()));
                }
                this.C_LOSS_POT_RECOVER.SelectedIndex = (this.C_LOSS_POT_RECOVER.Items.IndexOf(Settings1.Default.LOSS_POT_RECOVER.ToString()));

                // The initial-stake ladder runs in hundredths below 5, tenths up to 99.9, whole
                // numbers to 199, tens to 990 and fifties from 1000 to 2500. The double loops are
                // formatted to two decimals so that floating-point drift does not show in the
                // labels.
                for (double i = 0.01; i < 0.1; i += 0.01)
                {
                    this.C_INITIAL_STAKE.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (double i = 0.1; i < 5; i += 0.01)
                {
                    this.C_INITIAL_STAKE.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (double i = 5; i < 100; i += 0.1)
                {
                    this.C_INITIAL_STAKE.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 100; i < 200; i++)
                {
                    this.C_INITIAL_STAKE.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 200; i < 1000; i += 10)
                {
                    this.C_INITIAL_STAKE.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 1000; i <= 2500; i += 50)
                {
                    this.C_INITIAL_STAKE.Items.Add((i.ToString("0.00", culture_GB)));
                }
                // The stored stake is parsed with culture_GB and formatted again before the
                // lookup, so "2.5" becomes "2.50" and matches.
                this.C_INITIAL_STAKE.SelectedIndex = (this.C_INITIAL_STAKE.Items.IndexOf(double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB).ToString("0.00", culture_GB)));

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 8/14 ..."); });

                // The three Rensatix bank-percentage lists share one ladder: tenths from 0.10 to
                // 19.90, then whole numbers from 20 to 100. They get no selection here; their
                // handlers are attached below.
                for (double i = 0.1; i < 20; i += 0.1)
                {
                    this.stake_rensatix_1_bank_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 20; i <= 100; i++)
                {
                    this.stake_rensatix_1_bank_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }

                for (double i = 0.1; i < 20; i += 0.1)
                {
                    this.stake_rensatix_2_bank_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 20; i <= 100; i++)
                {
                    this.stake_rensatix_2_bank_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (double i = 0.1; i < 20; i += 0.1)
                {
                    this.stake_rensatix_3_bank_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 20; i <= 100; i++)
                {
                    this.stake_rensatix_3_bank_percentage.Items.Add((i.ToString("0.00", culture_GB)));
                }

                // The Rensatix price lists start at 1.01 in hundredths up to 29.99, then whole
                // numbers up to 50. The second pair continues in tens up to 100, and the third
                // pair goes further in hundreds up to 1000.
                for (double i = 1.01; i < 30; i += 0.01)
                {
                    this.stake_rensatix_1_min.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 30; i <= 50; i++)
                {
                    this.stake_rensatix_1_min.Items.Add((i.ToString("0.00", culture_GB)));
                }

                for (double i = 1.01; i < 30; i += 0.01)
                {
                    this.stake_rensatix_1_max.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 30; i <= 50; i++)
                {
                    this.stake_rensatix_1_max.Items.Add((i.ToString("0.00", culture_GB)));
                }

                for (double i = 1.01; i < 30; i += 0.01)
                {
                    this.stake_rensatix_2_min.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 30; i <= 50; i++)
                {
                    this.stake_rensatix_2_min.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 50; i <= 100; i += 10)
                {
                    this.stake_rensatix_2_min.Items.Add((i.ToString("0.00", culture_GB)));
                }

                for (double i = 1.01; i < 30; i += 0.01)
                {
                    this.stake_rensatix_2_max.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 30; i <= 50; i++)
                {
                    this.stake_rensatix_2_max.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 50; i <= 100; i += 10)
                {
                    this.stake_rensatix_2_max.Items.Add((i.ToString("0.00", culture_GB)));
                }

                for (double i = 1.01; i < 30; i += 0.01)
                {
                    this.stake_rensatix_3_min.Items.Add(i.ToString("0.00", culture_GB));
                }
                for (decimal i = 30; i <= 50; i++)
                {
                    this.stake_rensatix_3_min.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 50; i <= 100; i += 10)
                {
                    this.stake_rensatix_3_min.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 100; i <= 1000; i += 100)
                {
                    this.stake_rensatix_3_min.Items.Add((i.ToString("0.00", culture_GB)));
                }

                for (double i = 1.01; i < 30; i += 0.01)
                {
                    this.stake_rensatix_3_max.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 30; i <= 50; i++)
                {
                    this.stake_rensatix_3_max.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 50; i <= 100; i += 10)
                {
                    this.stake_rensatix_3_max.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (decimal i = 100; i <= 1000; i += 100)
                {
                    this.stake_rensatix_3_max.Items.Add((i.ToString("0.00", culture_GB)));
                }

                // The ninth progress step comes once all Rensatix lists are filled.
                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 9/14 ..."); });

                // Selects the stake again after the Rensatix lists are filled, using the same lookup
                // as before.
                this.C_INITIAL_STAKE.SelectedIndex = (this.C_INITIAL_STAKE.Items.IndexOf(double.Parse(Settings1.Default.INITIAL_STAKE, culture_GB).ToString("0.00", culture_GB)));

                // The list runs from 0 to 100. The stored value goes through int.Parse and back to
                // text, so "05" becomes "5" and matches.
                for (int i = 0; i < 101; i++)
                {
                    this.C_UNSETTLED.Items.Add((i.ToString()));
                }
                this.C_UNSETTLED.SelectedIndex = (this.C_UNSETTLED.Items.IndexOf(int.Parse(Settings1.Default.UNSETTLED, culture_GB).ToString()));

                // The ladder runs in whole numbers from 1 to 999, hundreds from 1000 to 9900 and
                // thousands from 10000 to 50000. A stored 1250 formats as "1250.00", which is not
                // on the ladder, so IndexOf gives -1 and nothing is selected.
                for (int i = 1; i < 1000; i++)
                {
                    this.C_MAXIMUM_LOSS.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (int i = 1000; i < 10000; i += 100)
                {
                    this.C_MAXIMUM_LOSS.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (int i = 10000; i <= 50000; i += 1000)
                {
                    this.C_MAXIMUM_LOSS.Items.Add((i.ToString("0.00", culture_GB)));
                }
                this.C_MAXIMUM_LOSS.SelectedIndex = (this.C_MAXIMUM_LOSS.Items.IndexOf(double.Parse(Settings1.Default.MAXIMUM_LOSS, culture_GB).ToString("0.00", culture_GB)));
                // TRAILING also picks the label9 text further down: "Trailing Stop" when it is
                // "1", "Max Loss" otherwise.
                if (Settings1.Default.TRAILING == "1")
                {
                    TRAILING.Checked = true;
                }
                else
                {
                    TRAILING.Checked = false;
                }

                // Maximum profit uses the same three-part ladder and the same normalised lookup as
                // maximum loss.
                for (int i = 1; i < 1000; i++)
                {
                    this.C_MAXIMUM_PROFIT.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (int i = 1000; i < 10000; i += 100)
                {
                    this.C_MAXIMUM_PROFIT.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (int i = 10000; i <= 50000; i += 1000)
                {
                    this.C_MAXIMUM_PROFIT.Items.Add((i.ToString("0.00", culture_GB)));
                }
                this.C_MAXIMUM_PROFIT.SelectedIndex = (this.C_MAXIMUM_PROFIT.Items.IndexOf(double.Parse(Settings1.Default.MAXIMUM_PROFIT, culture_GB).ToString("0.00", culture_GB)));

                // The maximum-losers list runs from 0 to 100 in ones, then up to 500 in tens. It
                // is matched on the raw stored text, as is the maximum-winners list.
                for (int i = 0; i <= 100; i++)
                {
                    this.C_MAX_LOSERS.Items.Add((i.ToString()));
                }
                for (int i = 100; i <= 500; i += 10)
                {
                    this.C_MAX_LOSERS.Items.Add((i.ToString()));
                }
                this.C_MAX_LOSERS.SelectedIndex = (this.C_MAX_LOSERS.Items.IndexOf(Settings1.Default.MAX_LOSERS));

                for (int i = 0; i <= 100; i++)
                {
                    this.C_MAX_WINNERS.Items.Add((i.ToString()));
                }
                for (int i = 100; i <= 500; i += 10)
                {
                    this.C_MAX_WINNERS.Items.Add((i.ToString()));
                }
                this.C_MAX_WINNERS.SelectedIndex = (this.C_MAX_WINNERS.Items.IndexOf(Settings1.Default.MAX_WINNERS));

                // Place winners can only be chosen from 2 to 10.
                for (int i = 2; i <= 10; i++)
                {
                    this.MAX_PLACEWINNERS.Items.Add((i.ToString()));
                }
                this.MAX_PLACEWINNERS.SelectedIndex = (this.MAX_PLACEWINNERS.Items.IndexOf(Settings1.Default.MAX_PLACEWINNERS));

                // Setting Minimum and Maximum on a NumericUpDown clamps its current Value into the
                // new range.
                this.MIN_MATCHED_AMOUNT.Minimum = 0;
                this.MIN_MATCHED_AMOUNT.Maximum = 10000000;

                for (int i = 0; i <= 100; i++)
                {
                    this.CONS_WINNERS.Items.Add((i.ToString()));
                }

                // Items run from 0 to 100, so the stored number is used as the index directly: "5"
                // selects "5". A value above 100 throws ArgumentOutOfRangeException, and a missing
                // key makes int.Parse throw.
                this.CONS_WINNERS.SelectedIndex = (int.Parse(Utilities.readProperty("CONS_WINNERS")));

                for (int i = 0; i <= 100; i++)
                {
                    this.CONS_LOSERS.Items.Add((i.ToString()));
                }

                this.CONS_LOSERS.SelectedIndex = (int.Parse(Utilities.readProperty("CONS_LOSERS")));

                // Allows a percentage from 0 to 1000 with two decimal places.
                this.PERC_BANK_STOP.Minimum = 0;
                this.PERC_BANK_STOP.Maximum = 1000;
                this.PERC_BANK_STOP.DecimalPlaces = 2;

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 10/14 ..."); });

                // Builds a time grid for the bet-timing list, with both lookup tables kept in
                // step. In this first range, negative TimeSpans give negative parts: -300 gives
                // "-5m 0s" and -70 gives "-1m -10s", in steps of 10 seconds.
                for (int i = -300; i < -60; i += 10)
                {
                    TimeSpan t = System.TimeSpan.FromSeconds(i);
                    C_SECONDS_BEFORE_PLACE_BET.Items.Add((t.Minutes + "m " + t.Seconds + "s"));

                    // Dictionary.Add throws on an existing key, so seconds2string and
                    // string2seconds must be empty when this loop starts. Within the grid every
                    // second value and every label is distinct.
                    seconds2string.Add(i, t.Minutes + "m " + t.Seconds + "s");
                    string2seconds.Add(t.Minutes + "m " + t.Seconds + "s", i);
                }

                // Each second from -60 to 59 gets a plain seconds label: -60 gives "-60s", 0 gives
                // "0s" and 59 gives "59s".
                for (int i = -60; i < 60; i++)
                {
                    TimeSpan t = System.TimeSpan.FromSeconds(i);
                    C_SECONDS_BEFORE_PLACE_BET.Items.Add((t.TotalSeconds + "s"));

                    seconds2string.Add(i, t.TotalSeconds + "s");
                    string2seconds.Add(t.TotalSeconds + "s", i);
                }

                // The range from 60 to 3590 seconds is in steps of 10: 90 gives "1m 30s" and 3590
                // gives "59m 50s".
                for (int i = 60; i < 3600; i += 10)
                {
                    TimeSpan t = System.TimeSpan.FromSeconds(i);
                    C_SECONDS_BEFORE_PLACE_BET.Items.Add((t.Minutes + "m " + t.Seconds + "s"));

                    seconds2string.Add(i, t.Minutes + "m " + t.Seconds + "s");
                    string2seconds.Add(t.Minutes + "m " + t.Seconds + "s", i);
                }

                // Whole hours from 1 to 24 use TotalHours, so 3600 gives "1h" rather than a
                // minutes label.
                for (int i = 3600; i <= 3600 * 24; i += 3600)
                {
                    TimeSpan t = System.TimeSpan.FromSeconds(i);
                    C_SECONDS_BEFORE_PLACE_BET.Items.Add((t.TotalHours + "h"));

                    seconds2string.Add(i, t.TotalHours + "h");
                    string2seconds.Add(t.TotalHours + "h", i);
                }

                // The stored seconds must lie on the grid. A value such as 65 or -65 has no entry,
                // and the dictionary indexer throws KeyNotFoundException. Text that is not an
                // integer makes int.Parse throw FormatException.
                this.C_SECONDS_BEFORE_PLACE_BET.SelectedIndex = (this.C_SECONDS_BEFORE_PLACE_BET.Items.IndexOf(seconds2string[int.Parse(Settings1.Default.SECONDS_BEFORE_PLACE_BET)]));

                // The drift list runs from 0.00 to 10.00 in double steps of 0.05, formatted to two
                // decimals. It is matched on the raw stored text.
                for (double i = 0.00; i <= 10.00; i += 0.05)
                {
                    this.C_SIGNIFICANT_DRIFT.Items.Add((i.ToString("0.00", culture_GB)));
                }
                this.C_SIGNIFICANT_DRIFT.SelectedIndex = (this.C_SIGNIFICANT_DRIFT.Items.IndexOf(Settings1.Default.SIGNIFICANT_DRIFT.ToString()));

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 11/14 ..."); });

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 12/14 ..."); });

                // The comparison is exact and case-sensitive, so only "stop" checks the stop
                // radio; any other value, "Stop" included, checks reset.
                if (Settings1.Default.WHEN_CYCLES_MET == "stop")
                {
                    this.oncycles_stop.Checked = true;
                    this.oncycles_reset.Checked = false;
                }
                else
                {
                    this.oncycles_stop.Checked = false;
                    this.oncycles_reset.Checked = true;
                }

                // "l" configures the form for lay bets; every other value falls to the back-bet
                // branch. Each branch swaps which book-limit control is visible and filters the
                // plan list by the forlaybets and forbackbets flags.
                switch (Settings1.Default.BET_TYPE.ToLower())
                {
                    case "l":
                        l_max_back_book.Visible = false;
                        max_back_book.Visible = false;

                        l_min_lay_book.Visible = true;
                        min_lay_book.Visible = true;

                        this.bet_type_lay.Checked = true;
                        this.bet_type_back.Checked = false;

                        foreach (var stake_plan in StakePlans)
                        {
                            // For lay bets, a lay-capable plan is added if it is missing, and a
                            // back-only plan is removed. A plan marked for both stays in the list.
                            if (stake_plan.Value.forlaybets && !C_Stake_Plans.Items.Contains(stake_plan.Value.name))
                            {
                                this.C_Stake_Plans.Items.Add(stake_plan.Value.name);
                            }

                            if (stake_plan.Value.forbackbets && !stake_plan.Value.forlaybets)
                            {
                                this.C_Stake_Plans.Items.Remove(stake_plan.Value.name);
                            }
                        }

                        break;
                    case "b":
                    default:
                        l_max_back_book.Visible = true;
                        max_back_book.Visible = true;

                        l_min_lay_book.Visible = false;
                        min_lay_book.Visible = false;

                        this.bet_type_back.Checked = true;
                        this.bet_type_lay.Checked = false;

                        // For back bets, the built-in "% bank liability stake" entry and every
                        // lay-only plan are removed. Items.Remove does nothing when the item is
                        // absent.
                        this.C_Stake_Plans.Items.Remove("% bank liability stake");

                        foreach (var stake_plan in StakePlans)
                        {
                            if (stake_plan.Value.forlaybets && !stake_plan.Value.forbackbets)
                            {
                                this.C_Stake_Plans.Items.Remove(stake_plan.Value.name);
                            }

                            if (stake_plan.Value.forbackbets && !C_Stake_Plans.Items.Contains(stake_plan.Value.name))
                            {
                                this.C_Stake_Plans.Items.Add(stake_plan.Value.name);
                            }
                        }
                        break;
                }

                // lastPLCalculation is raised only for this one CalculateNextStake_Global call. If
                // the call throws, the line that clears the flag is skipped and the catch runs.
                lastPLCalculation = true;
                CalculateNextStake_Global();
                lastPLCalculation = false;

                String version = "v. " + Settings1.Default.BOT_VERSION;
                this.l_version2.Text = version;

                // bsb chooses which bot name the title shows.
                if (bsb)
                {
                    bottitle.BotName = "Black Swan Bot";
                }
                else
                {
                    bottitle.BotName = "BetBotPRO";
                }

                // ToUpper makes this test case-insensitive, so "l" and "L" both mark the title as
                // lay bets.
                if (Utilities.GetProperty("BET_TYPE").ToUpper() == "L")
                {
                    bottitle.IsLayBets = true;
                }
                else
                {
                    bottitle.IsLayBets = false;
                }

                // The title is rebuilt after each change to bottitle, so Text always shows its
                // latest state.
                this.Text = bottitle.ToString();

                // Simulation mode checks its box and disables keep_bets_inplay. Nothing in this
                // method enables that control again when simulation is off.
                if (Settings1.Default.SIMULATION_MODE == "1")
                {
                    this.check_simulation.Checked = true;
                    this.keep_bets_inplay.Enabled = false;
                    bottitle.IsSimMode = true;
                }
                else
                {
                    bottitle.IsSimMode = false;
                }

                this.Text = bottitle.ToString();

                if (Settings1.Default.PLACE_MARKET == "1")
                {
                    this.C_Place_markets.Checked = true;
                }
                else
                {
                    this.C_Place_markets.Checked = false;
                }

                if (Settings1.Default.WINNER_MARKET == "1")
                {
                    this.C_Normal_markets.Checked = true;
                }
                else
                {
                    this.C_Normal_markets.Checked = false;
                }

                // Each region box is set on its own from a substring test, so a REGION value
                // containing both UK and IRE checks both boxes. These tests overwrite the Checked
                // values set in the betfair-false block.
                if (Settings1.Default.REGION.Contains("UK"))
                {
                    this.r_uk.Checked = true;
                }
                else
                {
                    this.r_uk.Checked = false;
                }

                if (Settings1.Default.REGION.Contains("IRE"))
                {
                    this.r_ire.Checked = true;
                }
                else
                {
                    this.r_ire.Checked = false;
                }

                if (Settings1.Default.REGION.Contains("US"))
                {
                    this.r_us.Checked = true;
                }
                else
                {
                    this.r_us.Checked = false;
                }

                if (Settings1.Default.REGION.Contains("FRA"))
                {
                    this.r_fra.Checked = true;
                }
                else
                {
                    this.r_fra.Checked = false;
                }

                if (Settings1.Default.REGION.Contains("SIN"))
                {
                    this.r_sin.Checked = true;
                }
                else
                {
                    this.r_sin.Checked = false;
                }

                if (Settings1.Default.REGION.Contains("UAE"))
                {
                    this.r_uae.Checked = true;
                }
                else
                {
                    this.r_uae.Checked = false;
                }

                if (Settings1.Default.REGION.Contains("AU"))
                {
                    this.r_au.Checked = true;
                }
                else
                {
                    this.r_au.Checked = false;
                }

                if (Settings1.Default.REGION.Contains("NZL"))
                {
                    this.r_nzl.Checked = true;
                }
                else
                {
                    this.r_nzl.Checked = false;
                }

                if (Settings1.Default.REGION.Contains("RSA"))
                {
                    this.r_rsa.Checked = true;
                }
                else
                {
                    this.r_rsa.Checked = false;
                }

                // Any BSP value containing "1" checks the box. When betfair is false, BSP was
                // forced to "0" above, so the box stays unchecked.
                if (Settings1.Default.BSP.Contains("1"))
                {
                    this.C_BSP.Checked = true;
                }
                else
                {
                    this.C_BSP.Checked = false;
                }

                // The bet-type radios are set again. Here only "b" gives back, and every other
                // value checks lay.
                if (Settings1.Default.BET_TYPE.ToLower() == "b")
                {
                    this.bet_type_lay.Checked = false;
                    this.bet_type_back.Checked = true;
                }
                else
                {
                    this.bet_type_lay.Checked = true;
                    this.bet_type_back.Checked = false;
                }

                this.Text = bottitle.ToString();

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 13/14 ..."); });

                // "A" checks both reload boxes. There is no else branch, so an unmatched MARKET
                // value leaves each box in its designer state.
                if (Settings1.Default.MARKET.Contains("G") || Settings1.Default.MARKET.Contains("A"))
                {
                    this.check_reload_dogs.Checked = true;
                }

                if (Settings1.Default.MARKET.Contains("H") || Settings1.Default.MARKET.Contains("A"))
                {
                    this.check_reload_horses.Checked = true;
                }

                // Remote_Button is shown only when the logged-in username equals one fixed
                // literal.
                if (LoginTask.username == "xxx1xxx")
                {
                    this.Remote_Button.Visible = true;
                }
                else
                {
                    this.Remote_Button.Visible = false;
                }

                if (Settings1.Default.TRAILING == "1")
                {
                    label9.Text = "Trailing Stop";
                }
                else
                {
                    label9.Text = "Max Loss";
                }

                // When betfair is false, the list copy drops the first "All trap strategy" entry
                // and is assigned back to dbp_strategy_names, so later readers of that field see
                // the shorter array. If the name is absent, the array stays unchanged.
                if (dbp)
                {
                    if (betfair == false)
                    {
                        List<string> linq = new List<string>(dbp_strategy_names);
                        linq.Remove("All trap strategy");
                        dbp_strategy_names = linq.ToArray();
                    }

                    dbp_strategies.Items.AddRange(dbp_strategy_names);
                }

                #region Listeners

                // These handlers are attached after most lists are filled. Any selection or check
                // change made after this point, including those made by the calls below, raises
                // them.
                stake_plan_dutching_fibonacci_custom.CheckedChanged += this.fibonacci_custom_CheckedChanged;
                stake_recovery_include_stake.CheckedChanged += this.stake_recovery_include_stake_CheckedChanged;
                bank_upwards_only.CheckedChanged += this.bank_upwards_only_CheckedChanged;
                multiple_selections.SelectedIndexChanged += new EventHandler(this.multiple_selections_SelectedIndexChanged);
                multiple_selections_exclude_fav.CheckedChanged += new EventHandler(this.multiple_selections_exclude_fav_CheckedChanged);
                multiple_selections_onlyif_fav.CheckedChanged += new EventHandler(this.multiple_selections_onlyif_fav_CheckedChanged);
                xthfavourite.SelectedIndexChanged += new EventHandler(this.xthfavourite_SelectedIndexChanged);
                keep_bets_inplay.CheckedChanged += new EventHandler(this.keep_bets_inplay_CheckedChanged);
                max_liability.SelectedIndexChanged += new EventHandler(this.max_liability_SelectedIndexChanged);
                use_quick_results.CheckedChanged += new EventHandler(this.use_quick_results_CheckedChanged);
                // drifted_ticks is handled by a static Form1 method, not an instance one.
                drifted_ticks.ValueChanged += new EventHandler(Form1.drifted_ticks_ValueChanged);

                // Rensatix strategy changes
                stake_rensatix_1_bank_percentage.SelectedIndexChanged += new EventHandler(this.stake_rensatix_options_SelectedIndexChanged);
                stake_rensatix_2_bank_percentage.SelectedIndexChanged += new EventHandler(this.stake_rensatix_options_SelectedIndexChanged);
                stake_rensatix_3_bank_percentage.SelectedIndexChanged += new EventHandler(this.stake_rensatix_options_SelectedIndexChanged);
                stake_rensatix_1_max.SelectedIndexChanged += new EventHandler(this.stake_rensatix_options_SelectedIndexChanged);
                stake_rensatix_2_max.SelectedIndexChanged += new EventHandler(this.stake_rensatix_options_SelectedIndexChanged);
                stake_rensatix_3_max.SelectedIndexChanged += new EventHandler(this.stake_rensatix_options_SelectedIndexChanged);
                stake_rensatix_1_min.SelectedIndexChanged += new EventHandler(this.stake_rensatix_options_SelectedIndexChanged);
                stake_rensatix_2_min.SelectedIndexChanged += new EventHandler(this.stake_rensatix_options_SelectedIndexChanged);
                stake_rensatix_3_min.SelectedIndexChanged += new EventHandler(this.stake_rensatix_options_SelectedIndexChanged);

                // end Rensatix strategy changes

                fibonacci_revert_after_win.CheckedChanged += new EventHandler(this.fibonacci_revert_after_win_CheckedChanged);
                // A selection in dbp_strategies is handled by comboBox2_SelectedIndexChanged.
                dbp_strategies.SelectedIndexChanged += new EventHandler(this.comboBox2_SelectedIndexChanged);

                // The choices run from 2 to 10 and include the default "3" written above.
                stake_plan_accumulators_backing_no_win_bets.Items.AddRange(new object[] { "2", "3", "4", "5", "6", "7", "8", "9", "10" });

                // Decimal half steps keep the labels exact: lay88 runs from 0.50 to 100.00, and
                // dutching from 0.50 to 200.00, which includes the default "120.00".
                for (decimal i = 0.5m; i <= 100; i += 0.5m)
                {
                    stake_plan_lay88_perc.Items.Add((i.ToString("0.00", culture_GB)));
                }

                for (decimal i = 0.5m; i <= 200; i += 0.5m)
                {
                    stake_plan_dutching_perc.Items.Add((i.ToString("0.00", culture_GB)));
                }

                #endregion

                // The list offers from 1 to 24 selections, the same range as the favourite list.
                for (int i = 1; i <= 24; i++)
                {
                    multiple_selections.Items.Add((i.ToString()));
                }

                // max_liability gets the same three-part ladder as maximum loss and profit, with
                // no selection set here.
                for (int i = 1; i < 1000; i++)
                {
                    this.max_liability.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (int i = 1000; i < 10000; i += 100)
                {
                    this.max_liability.Items.Add((i.ToString("0.00", culture_GB)));
                }
                for (int i = 10000; i <= 50000; i += 1000)
                {
                    this.max_liability.Items.Add((i.ToString("0.00", culture_GB)));
                }

                // Every control name a plan declares gets a default of "0", but a plan that is a
                // control registers its own inputs, their first values being the defaults, and
                // they show the stored ones. myproperties.Add throws if two plans declare the
                // same control or a name is already present, for example a results source key.
                foreach (var stake_plan in StakePlans)
                {
                    if (stake_plan.Value is StakePlanBase planControl)
                    {
                        // ToDictionary throws ArgumentException if a plan lists the same control
                        // name twice.
                        Utilities.AddNewProperty(planControl, planControl.controls.ToDictionary(control => control, control => Utilities.GetControlValue(planControl.Controls[control])), new Dictionary<string, string>());
                    }
                    else if (stake_plan.Value.controls != null)
                    {
                        foreach (string control in stake_plan.Value.controls)
                        {
                            // A plan whose controls list is null adds nothing.
                            Form1.myproperties.Add(control, "0");
                        }
                    }
                }

                // Only the exact text "1" checks the box; a missing key gives null, and the box is
                // unchecked.
                this.includeCommission.Checked = (Utilities.readProperty("INCLUDE_COMMISSION") == "1");
                // This call receives the whole myproperties table, including the plan control
                // names added by the loop, so it must come after that loop.
                Utilities.AddNewProperty(this, myproperties, new Dictionary<string, string>());

                // Exactly one of the two dutching on-cycles radios is checked, depending on the
                // stop flag.
                if (Utilities.GetProperty("STAKE_PLAN_DUTCHING_ONCYCLES_STOP") == "1")
                {
                    this.stake_plan_dutching_oncycles_stop.Checked = true;
                    this.stake_plan_dutching_oncycles_reset.Checked = false;
                }
                else
                {
                    this.stake_plan_dutching_oncycles_stop.Checked = false;
                    this.stake_plan_dutching_oncycles_reset.Checked = true;
                }

                // Each built-in code checks its radio and selects the combo item with the matching
                // display text. Rensatix has no radio here. If bet-type filtering removed the
                // name, for example "% bank liability stake" with back bets, IndexOf gives -1 and
                // nothing is selected.
                if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIXED")
                {
                    this.stake_fixed.Checked = true;
                    this.C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fixed stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK")
                {
                    this.stake_bank.Checked = true;
                    this.C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("% of bank stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_LIABILITY")
                {
                    this.stake_liability.Checked = true;
                    this.C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fixed liability stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_BANK_LIABILITY")
                {
                    this.stake_bank_liability.Checked = true;
                    this.C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("% bank liability stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RECOVERY")
                {
                    this.stake_recovery.Checked = true;
                    this.C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Recovery stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_FIBONACCI")
                {
                    this.stake_fibonacci.Checked = true;
                    this.C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Fibonacci stake");
                }
                else if (Settings1.Default.STAKE_PLAN_TYPE == "STAKE_RENSATIX")
                {
                    this.C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf("Rensatix stake");
                }
                else
                {
                    // Any other value is treated as a plan codename. A known codename selects that
                    // plan's display name and clears five of the built-in radios. An unknown value
                    // selects nothing and leaves the radios as they were.
                    if (StakePlans.ContainsKey(Utilities.GetProperty("STAKE_PLAN_TYPE")))
                    {
                        this.C_Stake_Plans.SelectedIndex = C_Stake_Plans.Items.IndexOf(StakePlans[Utilities.GetProperty("STAKE_PLAN_TYPE")].name);
                        this.stake_bank.Checked = false;
                        this.stake_bank_liability.Checked = false;
                        this.stake_fibonacci.Checked = false;
                        this.stake_liability.Checked = false;
                        this.stake_fixed.Checked = false;
                    }
                }

                // Both minimum lay prices are selected with the same RoundPrices lookup used for
                // the maximum prices.
                this.C_G_MIN_LAY_PRICE.SelectedIndex = (this.C_G_MIN_LAY_PRICE.Items.IndexOf(Utilities.RoundPrices(double.Parse(Settings1.Default.G_MIN_LAY_PRICE.ToString())).ToString("0.00")));
                this.C_MIN_LAY_PRICE.SelectedIndex = (this.C_MIN_LAY_PRICE.Items.IndexOf(Utilities.RoundPrices(double.Parse(Settings1.Default.MIN_LAY_PRICE.ToString())).ToString("0.00")));

                // The stored extra-scenario text is turned into extrascenarios_list by
                // ParseGridValues, called with 3 as its second argument.
                extrascenarios_list = Utilities.ParseGridValues(Utilities.GetProperty("EXTRA_SCENARIOS_DETAILS"), 3);

                // A missing or empty INITIAL_ACCOUNT leaves initial_account unchanged. Other text
                // is parsed with culture_GB; text that is not a number throws FormatException into
                // the catch. The tooltip shows the amount in the account currency.
                if (Utilities.readProperty("INITIAL_ACCOUNT") != null && Utilities.readProperty("INITIAL_ACCOUNT") != "")
                {
                    initial_account = double.Parse(Utilities.readProperty("INITIAL_ACCOUNT"), culture_GB);
                    toolTip1.SetToolTip(L_PERC_BANK_STOP, $"Initial bank amount: {Utilities.ShowWithCurrency(initial_account, currency)}");
                }

                // Tab indexes start at zero, so this opens the third tab.
                this.tabControl1.SelectTab(2);

                this.Invoke((MethodInvoker)delegate { IncreaseProgressBar("Adding options values 14/14 ..."); });
            }
            catch (Exception ex)
            {
                // Any exception from any step above ends up here, so the remaining setup is
                // skipped rather than retried.
                Utilities.Exc(ex);
            }
        }

    }
}
