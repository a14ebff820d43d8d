/*
 * Drives each stake plan as results arrive: addPL takes a profit or loss and stake gives the next
 * bet's size. A plan keeps its state between calls, so the assertions in a test form one trace,
 * each StakeAfter call continuing from the last. Settings reach a plan through import, set or
 * writeProperties before its stake is read. Dispose puts BET_TYPE back to lay after NewDutching
 * switched it to back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BetBot.Stake_Plans;
using CSharpAPI5;
using CSharpAPI5.Utils;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The stake plans as Form1 and Bot drive them: results go in through addPL, the next stake
    /// comes out of stake.
    /// </summary>
    public class StakePlanTests : IDisposable
    {
        /// <summary>
        /// The tests lay by default.
        /// </summary>
        public void Dispose()
        {
            // Both the current value and the property's default are reset, so a change to either
            // does not carry into the next test.
            Settings1.Default.BET_TYPE = "L";
            Settings1.Default.Properties["BET_TYPE"].DefaultValue = "L";
        }

        private static double StakeAfter(IStake_Plan plan, params double[] pls)
        {
            // Results are applied in order, and only the stake after the last one is returned.
            foreach (double pl in pls)
                plan.addPL(pl);
            return plan.stake;
        }

        private static KeyValuePair<string, string> Kvp(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }

        /// <summary>
        /// Dutching reads only its stake_plan_dutching_* controls from the form, so the form is
        /// left unbuilt and given just those.
        /// </summary>
        private static Dutching NewDutching(string recoveryPercentage, string recoveryCircles)
        {
            Settings1.Default.BET_TYPE = "B";
            Utilities.writeProperties(new Dictionary<string, string>() { { "BET_TYPE", "B" } });
            // GetUninitializedObject makes a Form1 without running its constructor, and
            // SuppressFinalize keeps the finalizer off this half-built form.
            var form = (Form1)FormatterServices.GetUninitializedObject(typeof(Form1));
            GC.SuppressFinalize(form);
            form.stake_plan_dutching_fibonacci_custom = new System.Windows.Forms.CheckBox();
            form.stake_plan_dutching_recovery_percentage = new ComboBox();
            form.stake_plan_dutching_recovery_circles = new ComboBox();
            form.stake_plan_dutching_stopreset_group = new GroupBox();
            var plan = new Dutching(form);
            // The combo boxes are filled only after the plan is built. The plan therefore reads
            // the recovery values when it works out a stake, not when it is constructed.
            form.stake_plan_dutching_recovery_percentage.Items.Add(recoveryPercentage);
            form.stake_plan_dutching_recovery_percentage.SelectedIndex = 0;
            form.stake_plan_dutching_recovery_circles.Items.Add(recoveryCircles);
            form.stake_plan_dutching_recovery_circles.SelectedIndex = 0;
            return plan;
        }

        [Fact]
        public void Lay14ClimbsOneUnitPerLossUpToFourAndResetsOnlyOnceTheDeficitIsWonBack()
        {
            IStake_Plan plan = new Lay14();

            // Starting at 1, each loss adds one unit: two losses give 3. Two more would give 5,
            // but the stake stops at 4.
            Assert.Equal(3, StakeAfter(plan, -10, -10));
            Assert.Equal(4, StakeAfter(plan, -10, -10));
            // After four losses of 10 the deficit is 40, and a win of 30 leaves 10 of it, so the
            // stake holds at 4. The win of 15 clears the deficit and the stake drops back to 1.
            Assert.Equal(4, StakeAfter(plan, 30));
            Assert.Equal(1, StakeAfter(plan, 15));
        }

        [Fact]
        public void Lay88AddsTheInitialStakePerLossAndTakesPercOfItOffPerWinDownToTheInitialStake()
        {
            IStake_Plan plan = new Lay88();
            plan.init_stake = 10;

            // From 10, each loss adds the initial stake: 10 + 10 + 10 = 30. A win then takes 2
            // off, to 28, and ten more wins would reach 8 but stop at the initial 10.
            Assert.Equal(30, StakeAfter(plan, -5, -5));
            Assert.Equal(28, StakeAfter(plan, 5));
            Assert.Equal(10, StakeAfter(plan, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5));
        }

        [Fact]
        public void Lay88ResumedFromAZeroStakeAddsTheInitialStakeOnTheFirstLoss()
        {
            IStake_Plan plan = new Lay88();
            plan.init_stake = 2;
            // Resumed at 0, the stake still reads as the initial 2, and the first loss lifts it to
            // 2 + 2 = 4.
            plan.import(Kvp("I_Stake", "0.00"));

            Assert.Equal(2, plan.stake);
            Assert.Equal(4, StakeAfter(plan, -3.8));
        }

        [Fact]
        public void TargetProfitBacksToWinTheInitialStakePlusTheLossWhileRecoveringIt()
        {
            IStake_Plan plan = new TargetProfit();
            plan.init_stake = 5;
            plan.sel_price = 3;
            plan.set(Kvp("I_RECOVER_LOSS", "1"));

            // At price 3 the stake is what wins the initial 5 plus the loss: (5 + 3) / (3 - 1) =
            // 4. After the win the loss is no longer counted and the stake is 5 / 2 = 2.5.
            Assert.Equal(4, StakeAfter(plan, -3), 6);
            Assert.Equal(2.5, StakeAfter(plan, 1), 6);
        }

        [Fact]
        public void DutchingAddsItsShareOfTheLossToRecoverOverThePriceLessOne()
        {
            IStake_Plan plan = NewDutching("50", "0");
            plan.init_stake = 10;
            plan.sel_price = 4;

            // With no loss the stake is the initial 10 over the price 4, which is 2.5. A loss of
            // 30 adds 50% of it over the price less one, 30 * 0.5 / 3 = 5, giving 7.5.
            Assert.Equal(2.5, plan.stake, 6);
            Assert.Equal(2.5 + 30 * 0.5 / 3, StakeAfter(plan, -30), 6);
        }

        [Fact]
        public void ARecoveryThatReachesItsCycleLimitStopsTheBot()
        {
            IStake_Plan plan = NewDutching("50", "2");
            List<string> marked = null;
            ((IRecoveryPlan)plan).StopBot += (controls, text) => marked = controls;

            // With a cycle limit of 2, two losses pass quietly and the third raises StopBot with
            // the control to mark.
            plan.addPL(-10);
            plan.addPL(-10);
            Assert.Null(marked);
            plan.addPL(-10);
            Assert.Equal(new[] { "L_RECOVERY_CYCLES" }, marked);
        }

        [Fact]
        public void AccumulatorsBackReinvestsEachWinAndSpreadsALossOverTheNextChain()
        {
            IStake_Plan plan = new AccumulatorsBack();
            plan.init_stake = 10;
            plan.import(Kvp("I_MIN_ODDS", "2.00"));

            // Each win's figure becomes the next leg's stake, 20 then 40, and after the third win
            // the chain starts over at the initial 10.
            Assert.Equal(10, plan.stake);
            Assert.Equal(20, StakeAfter(plan, 20));
            Assert.Equal(40, StakeAfter(plan, 40));
            Assert.Equal(10, StakeAfter(plan, 80));
            // three legs at odds 2 return 2^3 - 1 times the stake
            Assert.Equal(10 + 10 / 7.0, StakeAfter(plan, -10), 6);
        }

        [Fact]
        public void AccumulatorsBackAdjustedLastLegRecoversALossOnlyInTheChainAfterIt()
        {
            IStake_Plan plan = new AccumulatorsBack();
            plan.init_stake = 10;
            plan.import(Kvp("I_MIN_ODDS", "2.00"));
            plan.import(Kvp("I_ADJUST_LAST_BET", "1"));
            plan.sel_price = 2;

            StakeAfter(plan, -10, 20, 40);
            plan.set(Kvp("REQUEST_STAKE", "1"));
            // the chain's return at odds 2, 10 * (2^3 - 1), plus the loss, over the last leg's profit
            Assert.Equal(40, plan.stake, 6);
            StakeAfter(plan, 80, 20, 40);
            plan.set(Kvp("REQUEST_STAKE", "1"));
            // With no loss carried into the chain, the adjusted last leg comes to 35.
            Assert.Equal(35, plan.stake, 6);
        }

        [Fact]
        public void CustomMultiplierStepsThroughTheEditedSequenceOnLossesAndRestartsOnAWin()
        {
            var editor = new FibonacciForm();
            bool edited = false;
            editor.SequenceChanged += (s, e) => edited = true;
            // The editor's text box takes the steps separated by "|"; accepting it raises
            // SequenceChanged.
            editor.Controls.OfType<TextBox>().Single().Text = "1|2|4";
            editor.Show();
            ((Button)editor.AcceptButton).PerformClick();
            Assert.True(edited);

            IStake_Plan plan = new CustomMultiplier();
            plan.import(Kvp("I_INITIALSTAKE", "5.00"));
            Assert.Equal(5, plan.stake);
            // From the initial 5, each loss steps along 1, 2, 4, so two losses give 5 * 4 = 20. A
            // third loss stays at the end of the sequence, and a win goes back to 5.
            Assert.Equal(20, StakeAfter(plan, -1, -1));
            Assert.Equal(20, StakeAfter(plan, -1));
            Assert.Equal(5, StakeAfter(plan, 1));
        }

        [Fact]
        public void AStakePlanControlReportsAChangeOfItsOwnInputsOnceEnabled()
        {
            var plan = new CustomMultiplier();
            var senders = new List<string>();
            plan.ValueChanged += (s, e) => senders.Add(((Control)s).Name);
            var input = plan.Controls.OfType<NumericUpDown>().Single();

            // Changed before Enable, so no ValueChanged is raised for 11.
            input.Value = 11;
            plan.Visible = false;
            plan.Enable();
            // Enable runs twice, yet the change to 12 is reported only once, and the hidden
            // control is made visible.
            plan.Enable();
            input.Value = 12;

            Assert.Equal(new[] { "stake_plan_custommultiplier_initialstake" }, senders);
            // plan.controls lists the same names the event reported.
            Assert.Equal(senders.ToArray(), plan.controls);
            Assert.True(plan.Visible);
        }

        [Fact]
        public void DutchingSetProfitStakesEachRunnerForTheSameReturnAndRefusesABookOverItsLimit()
        {
            IStake_Plan plan = new DutchingSetProfit();
            plan.sel_prices = new[] { 2.0, 4.0 };
            plan.sel_price = 2;

            // Prices 2 and 4 make a book of 1/2 + 1/4 = 75%; the runner at 2 gets a stake of 20.
            Assert.Equal(20, plan.stake, 6);
            // The flag is true while the book is within the limit.
            Assert.True(plan.Check(new object[] { new[] { 2.0, 4.0 }, 0 })[Form1.NO_BET_DUTCHING_OUTSIDE_BOOK]);
            // a book of 100% or more can give no stakes, even under the limit
            Assert.False(plan.Check(new object[] { new[] { 1.8, 2.0 }, 0 })[Form1.NO_BET_DUTCHING_OUTSIDE_BOOK]);
            plan.import(Kvp("I_PERC", "70.00"));
            // With the limit set to 70% through I_PERC, the same 75% book gives false.
            Assert.False(plan.Check(new object[] { new[] { 2.0, 4.0 }, 0 })[Form1.NO_BET_DUTCHING_OUTSIDE_BOOK]);
        }

        [Fact]
        public void RensatixStakesTheBankPercentageOfThePricesBandAndMarksAPriceOutsideAllBands()
        {
            Utilities.writeProperties(new Dictionary<string, string>()
            {
                { "stake_rensatix_1_min", "1.01" }, { "stake_rensatix_1_max", "3.59" }, { "stake_rensatix_1_bank_percentage", "1.00" },
                { "stake_rensatix_2_min", "3.60" }, { "stake_rensatix_2_max", "7.49" }, { "stake_rensatix_2_bank_percentage", "0.60" },
                { "stake_rensatix_3_min", "7.50" }, { "stake_rensatix_3_max", "11.00" }, { "stake_rensatix_3_bank_percentage", "0.40" },
            });
            // Selection 1 is priced at 5.0 and selection 2 at 12.0.
            var rensatix = new StakeRensatix(new Dictionary<int, double>() { { 1, 5.0 }, { 2, 12.0 } });
            var highlight = new Dictionary<int, Dictionary<int, List<Reason>>>();

            // 5.0 falls in the 3.60 to 7.49 band at 0.60%, and 0.60% of 500 is 3. 12.0 is above
            // every band, so it gets no stake.
            Assert.Equal(3, rensatix.GetStake(1, 500).Value, 6);
            Assert.Null(rensatix.GetStake(2, 500));
            // The band check for selection 2 goes to ManageReasons, which files a
            // NO_BET_RENSATIX_STAKE_PRICE reason under key 9 and selection 2.
            rensatix.ManageReasons(9, 2, ref highlight, rensatix.IsPriceInBand(2));
            Assert.Equal(Form1.NO_BET_RENSATIX_STAKE_PRICE, highlight[9][2].Single().Type);
        }
    }
}
