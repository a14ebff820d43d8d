/*
 * Runs each staking plan through one full cycle against Settings.db and checks the stakes it
 * produces. Families supplies, per plan, the bet side, price, outcome, extra settings and the two
 * stakes expected; StakeSettleSaveAndReload selects the plan, takes a stake, settles it through
 * UpdateResult, then loads the same instance again and compares the profit, balance and next
 * stake. The other tests reuse the Bet helper to check that settling the same dutch twice counts
 * once, that a setting change keeps the settled balance, and that an unfavourable Kelly lay stakes
 * nothing. Every test takes a fresh instance name from SettingsDb, so the runs never share saved
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.Staking;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// Each staking plan family as the program runs it: chosen on a system of Settings.db, reset,
    /// a stake, the bet settled, the progress saved, and the system loaded again.
    /// </summary>
    [Collection(SettingsDb.Name)]
    public class StakingPlanTests
    {
        /// <summary>
        /// Every row except the Kelly rows prices at 3.0, so a losing back of stake s loses s and a
        /// losing lay loses 2s. Example: PercBankStake stakes 20 of a 1000 bank, loses 20, and 2%
        /// of the remaining 980 gives 19.6.
        /// </summary>
        public static IEnumerable<object[]> Families()
        {
            // plan, bet type, price, settled as a win, settings, first stake, stake after the result
            yield return Row("FixedStake", "Back", 3.0, false, cs => { }, 2, 2);
            yield return Row("PercBankStake", "Back", 3.0, false, cs => { }, 20, 19.6);
            // This lay's stake of 10 carries a liability of 20 at 3.0, and the loss takes 20.
            // Applying the same ratio to 980 gives a liability of 19.6 and a stake of 9.8.
            yield return Row("PercBankLiabilityStake", "Lay", 3.0, false, cs => { }, 10, 9.8);
            yield return Row("FixedLiabilityStake", "Lay", 3.0, false, cs => { }, 1, 1);
            yield return Row("RecoveryStake", "Back", 3.0, false, cs => cs.RecoveryStake_Recovery = 100, 2, 3);
            yield return Row("RecoveryStake2", "Back", 3.0, false, cs => cs.RecoveryStake2_Recovery = 100, 2, 3);
            yield return Row("FibonacciSequenceStake", "Back", 3.0, false, cs => { }, 2, 4);
            yield return Row("Fibonacci15StepStake", "Back", 3.0, false, cs => { }, 2, 3);
            yield return Row("RetirementStakingPlan", "Back", 3.0, false, cs => { }, 20, 23.33);
            yield return Row("KellyStake", "Back", 6.0, false, cs => { }, 4, 3.84);
            yield return Row("KellyLayStake", "Lay", 3.0, false, cs => { }, 40, 8);
            yield return Row("DAlembertStakingPlan", "Back", 3.0, false, cs => { }, 2, 4);
            yield return Row("Lay1to4StakingPlan", "Lay", 3.0, false, cs => { }, 2, 4);
            yield return Row("Lay88StakingPlan", "Lay", 3.0, false, cs => { }, 2, 4);
            yield return Row("CustomMultiplier", "Back", 3.0, false, cs => cs.CustomMultiplierSequence = "1,2,4", 2, 4);
            // This is one of only two rows settled as a win; the stake of 2 at 3.0 returns a
            // profit of 4.
            yield return Row("AccumulatorStake", "Back", 3.0, true, cs => { }, 2, 6);
            yield return Row("TargetProfitStakingPlan", "Back", 3.0, false, cs => cs.TargetProfitStakingPlan_Recovery = 100, 1, 1.5);
            yield return Row("TargetLiabilityStake", "Lay", 3.0, false, cs => { }, 2, 2);
            yield return Row("LossPotRecoveryStake", "Back", 3.0, false, cs => cs.LossPotRecoveryStake_Recovery = 100, 2, 3);
            yield return Row("RensatixStakingPlan", "Back", 3.0, false, cs => { }, 10, 9.9);
            yield return Row("ConsecutiveWins", "Back", 3.0, true, cs => { cs.ConsecutiveWinsSequence = "1,2,4"; cs.ConsecutiveWins_CycleTarget = 3; }, 2, 4);
            yield return Row("ProConservative", "Back", 3.0, false, cs => { }, 2, 2);
            yield return Row("LayPercentUpDown", "Lay", 3.0, false, cs => { }, 1, 2);
            yield return Row("OnePoint", "Back", 3.0, false, cs => { }, 10, 20);
            yield return Row("ProfitPerRaceStakingPlan", "Back", 3.0, false, cs => { }, 1, 2.5);
        }

        /// <summary>
        /// The row is packed in the parameter order of StakeSettleSaveAndReload, so the field order
        /// here must match that signature.
        /// </summary>
        private static object[] Row(string plan, string betType, double price, bool won, Action<ControlSettings> settings, double stake, double nextStake)
            => new object[] { plan, betType, price, won, settings, stake, nextStake };

        [Theory]
        [MemberData(nameof(Families))]
        public void StakeSettleSaveAndReload(string plan, string betType, double price, bool won, Action<ControlSettings> settings, double stake, double nextStake)
        {
            var instance = SettingsDb.NewInstance();
            var systems = new SystemSettings(Exchange.Betfair, 1000, instance);
            var system = systems.CurrentControlSettings;
            // PersistStaking is set so that the progress recorded below is kept in Settings.db and
            // can be checked after the reload at 436.
            system.PersistStaking = true;
            system.BetType = betType;
            settings(system);
            system.StakingPlanSelected = plan;
            systems.Save();
            // The system is read again after Save, so the stakes below come from the settings
            // object current once saved.
            system = systems.CurrentControlSettings;
            var side = betType == "Lay" ? Side.LAY : Side.BACK;

            var first = Bet(system.StakingPlan, "1", price, side);
            // For a back bet the outcome flag and the side agree, so a win pays first × (price −
            // 1) and a loss costs first. For a lay they are swapped, so a loss costs first ×
            // (price − 1) and a win pays first. Example: a lay of 10 at 3.0 that loses gives −20.
            var profit = (won ? 1 : -1) * (side == Side.BACK == won ? first * (price - 1) : first);
            system.StakingPlan.UpdateResult(new List<ClearedOrderSummary>
            {
                new ClearedOrderSummary { BetId = "1", MarketId = "1.1", Side = side, PriceMatched = price, SizeSettled = first, Profit = profit },
            }, new CalculateMarketCommission { MarketId = "1.1" }).Wait();
            var next = Bet(system.StakingPlan, "2", price, side);

            var stats = system.StakingPlan.StakingProgress.StakingStats;
            // A new SystemSettings with the same instance name reads the data folder that
            // SettingsDb set, so these asserts see only what was saved.
            var reloaded = new SystemSettings(Exchange.Betfair, 1000, instance).CurrentControlSettings;
            Assert.Equal(plan, reloaded.StakingPlanSelected);
            Assert.Equal(profit, reloaded.StakingPlan.StakingProgress.StakingStats.PL, 6);
            Assert.Equal(stats.Balance, reloaded.StakingPlan.StakingProgress.StakingStats.Balance, 6);
            // The reloaded plan must produce the same next stake as the live plan, which shows
            // that the saved progress fully drives the stake.
            Assert.Equal(next, Bet(reloaded.StakingPlan, "2", price, side), 6);
            Assert.Equal(stake, first, 2);
            Assert.Equal(nextStake, next, 2);
        }

        [Theory]
        [InlineData("PercBankStake")]
        [InlineData("CustomMultiplier")]
        public void ADutchSettledTwiceCountsOnce(string plan)
        {
            var system = new SystemSettings(Exchange.Betfair, 1000, SettingsDb.NewInstance()).CurrentControlSettings;
            system.BetType = "Back";
            system.StakingPlanSelected = plan;
            system.StakingPlan.CalcBet(new List<BetToPlace>
            {
                new BetToPlace { BetId = "1", MarketId = "1.1", SelectionId = 7, Price = 3.0, Side = Side.BACK },
                new BetToPlace { BetId = "2", MarketId = "1.1", SelectionId = 8, Price = 4.0, Side = Side.BACK },
            });
            // Both bets are in market 1.1, and the net of the dutch is 4 − 2 = +2.
            var settled = new List<ClearedOrderSummary>
            {
                new ClearedOrderSummary { BetId = "1", MarketId = "1.1", Side = Side.BACK, PriceMatched = 3.0, SizeSettled = 2, Profit = 4 },
                new ClearedOrderSummary { BetId = "2", MarketId = "1.1", Side = Side.BACK, PriceMatched = 4.0, SizeSettled = 2, Profit = -2 },
            };
            var start = system.StakingPlan.StakingProgress.StakingStats.Balance;
            system.StakingPlan.UpdateResult(settled, new CalculateMarketCommission { MarketId = "1.1" }).Wait();
            // Passing the identical settlement a second time must add nothing: the two results and
            // the +2 balance stay as they were after the first call.
            system.StakingPlan.UpdateResult(settled, new CalculateMarketCommission { MarketId = "1.1" }).Wait();

            Assert.Equal(2, system.StakingPlan.StakingProgress.BetResults.Count);
            Assert.Equal(start + 2, system.StakingPlan.StakingProgress.BetResults.Last().Balance, 6);
        }

        /// <summary>
        /// The simulator wallet follows the plan's balance, and a setting change hands the plan
        /// that wallet as its starting balance: the settled profit stays.
        /// </summary>
        [Theory]
        [InlineData("FixedLiabilityStake", "Lay")]
        [InlineData("RetirementStakingPlan", "Back")]
        public void ASettingChangeAfterASettledBetKeepsItsProfit(string plan, string betType)
        {
            var system = new SystemSettings(Exchange.Betfair, 1000, SettingsDb.NewInstance()).CurrentControlSettings;
            system.BetType = betType;
            system.StakingPlanSelected = plan;
            var side = betType == "Lay" ? Side.LAY : Side.BACK;
            var size = Bet(system.StakingPlan, "1", 3.0, side);
            system.StakingPlan.UpdateResult(new List<ClearedOrderSummary>
            {
                new ClearedOrderSummary { BetId = "1", MarketId = "1.1", Side = side, PriceMatched = 3.0, SizeSettled = size, Profit = -size },
            }, new CalculateMarketCommission { MarketId = "1.1" }).Wait();
            // After the losing bet this balance is 1000 − size, and it is what the simulator
            // wallet is set to next.
            var balance = system.StakingPlan.StakingProgress.BetResults.Last().Balance;

            system.RealWalletAmount = balance;
            // A setting change comes after the wallet update, and the last recorded balance must
            // still hold the loss.
            system.FixedLiabilityStake_Stake = 4;

            Assert.Equal(1000 - size, balance, 6);
            Assert.Equal(balance, system.StakingPlan.StakingProgress.BetResults.Last().Balance, 6);
        }

        /// <summary>
        /// A lay at 6 of a runner that wins one race in five loses more than it wins: no stake.
        /// </summary>
        [Fact]
        public void AnUnfavourableKellyLayGetsNoStake()
        {
            var system = new SystemSettings(Exchange.Betfair, 1000, SettingsDb.NewInstance()).CurrentControlSettings;
            system.BetType = "Lay";
            system.StakingPlanSelected = "KellyLayStake";

            // A lay at 6.0 is the case that must return a total size of exactly 0.
            Assert.Equal(0, Bet(system.StakingPlan, "1", 6.0, Side.LAY));
        }

        /// <summary>
        /// Each bet gets its own market, "1." + betId, on selection 7, so bets "1" and "2" never
        /// share a market. Single throws unless the plan returns exactly one bet for the one it was
        /// given.
        /// </summary>
        private static double Bet(IStakingPlan plan, string betId, double price, Side side)
        {
            var bet = new BetToPlace { BetId = betId, MarketId = "1." + betId, SelectionId = 7, Price = price, Side = side };
            return plan.CalcBet(new List<BetToPlace> { bet }).Single().TotalSize;
        }
    }
}
