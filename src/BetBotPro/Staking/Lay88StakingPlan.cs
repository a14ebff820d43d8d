/*
 * Sizes lay bets and back dutches from a stake multiplier that rises after each loss and falls
 * after each win, then settles the results and tracks balance and recovery figures. ResetStaking
 * has to run first, because it loads or seeds the StakingProgress and sets the arguments that
 * every other method reads. CalcBet takes the multiplier from the last entry in
 * StakingProgress.BetResults and appends the new bets to BetsPlaced. UpdateResult finds the placed
 * bet for each settlement, appends a BetResult whose multiplier the next CalcBet uses, and can
 * save the progress afterwards. When a settlement arrives again for a bet that already has a
 * result, that result and every later one are rebuilt in order.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    /// <summary>
    /// Both StakingProgress and stakingPlanArgs are null until ResetStaking runs, so calling
    /// CalcBet, ChangeSettings, UpdateResult or RecordBets before it throws a
    /// NullReferenceException.
    /// </summary>
    public class Lay88StakingPlan : IStakingPlan
    {
        /// <summary>
        /// The field is static, so every instance of the plan shares this one lock, and
        /// UpdateResult calls are serialized across all instances and systems.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();
        /// <summary>
        /// CalculateResult calls this with the system index and the new balance after every settled
        /// result, using Invoke without a null check, so it must be assigned before any result
        /// arrives.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        private string instanceName { get; set; }
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private Lay88StakingPlanArgs stakingPlanArgs { get; set; }
        public Lay88StakingPlan(string instance)
        {
            instanceName = instance;
            // Stored progress is kept per instance name and, within it, per SystemIndex.
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            stakingPlanArgs = args as Lay88StakingPlanArgs;

            // With clearHistory set, the saved progress for this system is deleted before the
            // load.
            if (clearHistory)
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);
            // Progress saved by a different plan, or with no plan name, is replaced by a fresh
            // seed rather than carried on.
            if (StakingProgress.StakingPlanName != nameof(Lay88StakingPlan))
            {
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = nameof(Lay88StakingPlan);
                // The seed BetCalc has BetNo 0, so the first CalcBet numbers its bets 1.
                var betCalc = new BetCalc()
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = nameof(ResetStaking),
                };
                StakingProgress.BetsPlaced = new List<BetCalc> { betCalc };
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, $"Reset Lay88 Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : initialStake={stakingPlanArgs.InitialStake} : percStake={stakingPlanArgs.PercStake} : startingBalance={stakingPlanArgs.StartingBalance}", nameof(Staking));
                    NLog.Log(LogLevel.Info, betCalc.ToString(), nameof(Staking));
                }
                // The seed result puts the starting balance into Balance, BalanceMin and
                // BalanceMax with every counter at zero, so the first real result in
                // CalculateResult builds on these values.
                var betResult = new BetResult()
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    PL = 0.0,
                    PLComm = 0.0,
                    PLCum = 0.0,
                    Balance = stakingPlanArgs.StartingBalance,
                    BalanceMin = stakingPlanArgs.StartingBalance,
                    BalanceMax = stakingPlanArgs.StartingBalance,
                    Wins = 0,
                    Losses = 0,
                    WinsConsec = 0,
                    LossesConsec = 0,
                    BetNo = 0,
                    Timestamp = DateTime.Now,
                    BetId = nameof(ResetStaking),
                    RecoveryNextCycle = 0,
                    RecoveryAction = StakingAction.NOACTION,
                    Recovered = 0.0,
                    ToRecoverTotal = 0.0,
                    ToRecoverInCycle = 0.0,
                    RecoveryBets = 0,
                };

                StakingProgress.BetResults = new List<BetResult> { betResult };
                StakingProgress.StakingStats = betResult;
                if (stakingPlanArgs.RecordBets)
                    NLog.Log(LogLevel.Info, betResult.ToString(), nameof(Staking));
            }
        }

        /// <summary>
        /// Takes the new arguments, but a changed StartingBalance is not allowed to take effect and
        /// is put back to the old value.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            var oldStakingPlanArgs = stakingPlanArgs;
            stakingPlanArgs = args as Lay88StakingPlanArgs;
            // Starting balance overridden
            if (Math.Abs(oldStakingPlanArgs.StartingBalance - stakingPlanArgs.StartingBalance) > 0.00)
            {
                stakingPlanArgs.StartingBalance = oldStakingPlanArgs.StartingBalance;
                // Only the seed result exists before any bet settles, so it is moved back to the
                // old balance; once real results exist, the balance history is left alone.
                if (StakingProgress.BetResults.Count == 1)
                {
                    StakingProgress.BetResults.Last().Balance = oldStakingPlanArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = oldStakingPlanArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = oldStakingPlanArgs.StartingBalance;
                }
            }
            if (stakingPlanArgs.RecordBets)
                NLog.Log(LogLevel.Info, $"ChangeSettings Lay88 Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : initialStake={stakingPlanArgs.InitialStake} : percStake={stakingPlanArgs.PercStake} : startingBalance={stakingPlanArgs.StartingBalance}", nameof(Staking));
        }

        /// <summary>
        /// Returns one BetCalc per bet to place, or a single zero-size BetCalc whose BetCalcInfo
        /// gives the reason it should not be placed. All bets in the list are treated as one dutch
        /// on a single side.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            var betCalcs = new List<BetCalc>();

            // We cant calculate stake without previous bets and wins/losses
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
                return betCalcs;
            // With StopAllBets set, a zero-size entry is returned before any stake is worked out.
            if (StakingProgress.StopAllBets)
            {
                var betCalc = new BetCalc()
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    BaseSize = 0,
                    RecoverySize = 0,
                    BetCalcInfo = $"Stop All Bets",
                };
                betCalcs.Add(betCalc);
                return betCalcs;
            }
            var lastBetCalc = StakingProgress.BetsPlaced.LastOrDefault();

            var lastResult = StakingProgress.BetResults.LastOrDefault();

            // betsToCalc must not be empty, because First throws InvalidOperationException on an
            // empty list.
            var firstBetToCalc = betsToCalc.First();

            // Commission and AusTax come from the first bet only and are applied to every bet in
            // the dutch.
            var comm = firstBetToCalc.Commission.GetValueOrDefault(0.0);
            var ausTax = firstBetToCalc.AusTax.GetValueOrDefault(0.0);


            Side bettingMethod = firstBetToCalc.Side;
            int betCount = betsToCalc.Count;
            Matrix<double> backerStakes = null;
            // New LAY Staking
            double stake = 0.0;
            // The lay stake grosses up the target for deductions. For example, InitialStake 2,
            // multiplier 1.5 and commission 0.05 give 2 × 1.5 / 0.95 ≈ 3.16. A multiplier of 0
            // makes every stake 0.
            if (bettingMethod == Side.LAY)
            {
                stake = stakingPlanArgs.InitialStake * lastResult.StakeMultiplier / (1.0 - comm) / (1.0 - ausTax);
            }
            else
            {
                // A back stake is also divided by the first bet's price. For example, InitialStake
                // 2, multiplier 1, no deductions and price 4 give 0.5.
                stake = stakingPlanArgs.InitialStake * lastResult.StakeMultiplier / (1.0 - comm) / (1.0 - ausTax) / firstBetToCalc.PriceForStakingCalcs;
            }

            if (bettingMethod == Side.LAY)
            {
                // Every lay bet in the dutch gets the same stake.
                var dkStakeLay = stake;
                var backerStakeLay = new double[betCount, 1];
                for (var i = 0; i < backerStakeLay.Length; i++)
                {
                    backerStakeLay[i, 0] = dkStakeLay;
                }
                backerStakes = DenseMatrix.OfArray(backerStakeLay);
            }
            else
            {
                // Row r states that if runner r wins, its stake times (price − 1) minus the stakes
                // lost on the other runners equals the target. For example, two runners at 3.0
                // with a target of 10 give 2x1 − x2 = 10 and −x1 + 2x2 = 10, so x1 = x2 = 10. A
                // single bet reduces to x = target / (price − 1).
                var probs = new double[betCount, betCount];
                var dk = new double[betCount, 1];
                for (var r = 0; r < betCount; r++)
                {
                    dk[r, 0] = stake;
                    for (var c = 0; c < betCount; c++)
                    {
                        if (c == r)
                            probs[r, c] = betsToCalc[r].PriceForStakingCalcs - 1.0;
                        else
                            probs[r, c] = -1.0;
                    }
                }
                var probsMtrx = DenseMatrix.OfArray(probs);
                var probsMtrxinv = probsMtrx.Inverse();
                var dkMtrx = DenseMatrix.OfArray(dk);

                // Multiplying by the inverse solves the system, giving one stake per runner in the
                // same order as betsToCalc.
                backerStakes = probsMtrxinv.Multiply(dkMtrx);
            }

            if (backerStakes == null)
            {
                var betCalc = new BetCalc()
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    BaseSize = 0,
                    RecoverySize = 0,
                    BetCalcInfo = $"Stakes null",
                };
                betCalcs.Add(betCalc);
            }
            else
            {
                var minTotal = double.MaxValue;
                // Every bet in one dutch gets the same BetNo, one higher than the last placed bet.
                var betsCount = lastBetCalc.BetNo;
                for (var r = 0; r < betCount; r++)
                {
                    var betCalc = new BetCalc()
                    {
                        InstanceName = instanceName,
                        StakingPlan = StakingProgress.StakingPlanName,
                        BetId = betsToCalc[r].BetId,
                        SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    };
                    if (betCount > 1)
                        betCalc.BetCalcInfo = "OK - Dutch Bet";
                    else
                        betCalc.BetCalcInfo = "OK - Single Bet";
                    betCalc.Side = bettingMethod;

                    betCalc.BasePrice = betsToCalc[r].PriceForStakingCalcs;
                    betCalc.Commission = firstBetToCalc.Commission.GetValueOrDefault(0.0);
                    betCalc.AusTax = firstBetToCalc.AusTax.GetValueOrDefault(0.0);
                    // CalcBasedOn records which result's StakeMultiplier produced this stake.
                    betCalc.CalcBasedOn = lastResult.BetNo;
                    betCalc.BetNo = betsCount + 1;
                    if (betCalc.Commission > 0 || betCalc.AusTax > 0.0)
                    {
                        betCalc.BaseSize = stakingPlanArgs.InitialStake; 
                        betCalc.RecoverySize = backerStakes[r, 0];
                    }
                    else
                    {
                        betCalc.BaseSize = stakingPlanArgs.InitialStake;
                        betCalc.RecoverySize = backerStakes[r, 0];
                    }
                    // minTotal keeps the smallest TotalSize in the dutch for the threshold check
                    // after the loop.
                    if (betCalc.TotalSize < minTotal)
                        minTotal = betCalc.TotalSize;
                    // RecoveryIfBetWins holds the target profit for any one winning runner, not
                    // this bet's own stake.
                    betCalc.RecoveryIfBetWins = stake;


                    betCalcs.Add(betCalc);
                    // Only a calc with a BetId is stored in BetsPlaced, which is where
                    // CalculateResult later finds it by that id.
                    if (betCalc.BetId != null)
                    {
                        betCalc.BetId = betsToCalc[r].BetId;
                        StakingProgress.BetsPlaced.Add(betCalc);
                        if (stakingPlanArgs.RecordBets)
                            NLog.Log(LogLevel.Info, $"BetPlaced: " + betCalc.ToString(), nameof(Staking));
                    }
                }
                // Minimum Stake which will not make a difference to the result. Don't bet and start again
                if (minTotal < 0.01)
                {
                    // Only the returned list is replaced with the zero-size entry, while any bets
                    // already appended to BetsPlaced in the loop stay there.
                    betCalcs.Clear();
                    var betCalc = new BetCalc()
                    {
                        InstanceName = instanceName,
                        StakingPlan = StakingProgress.StakingPlanName,
                        BaseSize = 0,
                        RecoverySize = 0,
                        BetCalcInfo = $"Minimum Stake less than 0.01",
                    };
                    betCalcs.Add(betCalc);
                }
            }

            return betCalcs;
        }

        /// <summary>
        /// Settles one market's cleared orders under the shared lock. A BetId that already has a
        /// result rebuilds the history from that point, and a new one appends a result.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();
            using (await _mutex.LockAsync())
            {
                // The lookup uses only the first summary's BetId, so all summaries in one dutch
                // are expected to share the result found by it.
                var index = StakingProgress.BetResults.FindIndex(
                p => p.BetId == clearedOrderSummaryList.First().BetId);
                if (index > -1)
                {
                    // The list is copied and cleared so that the results before the match are
                    // added back unchanged, and the others are recalculated in their original
                    // order. Each recalculation appends, so every later result builds on the
                    // corrected one before it.
                    var BetResultsList = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();
                    for (int i = 0; i < BetResultsList.Count; i++)
                    {
                        if (i < index)
                        {
                            StakingProgress.BetResults.Add(BetResultsList[i]);
                        }
                        else if (i == index)
                        {
                            // replace (only this one) and  recalculate all subsequent results
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", nameof(Staking));
                            // The matched result is replaced by one built from the new summaries;
                            // CalculateResult appends it.
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", nameof(Staking));
                            // The return value is not needed, because CalculateResult has already
                            // appended the recalculated result from the summaries and commission
                            // stored on the old one.
                            var result = CalculateResult(BetResultsList[i].ClearedOrderSummaryList, BetResultsList[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    // insert and  recalculate all subsequent results
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // Saving after the lock's work is done means the stored copy reflects the whole
                // rebuild.
                if (stakingPlanArgs.PersistStaking)
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
            }
            return betResult;
        }

        /// <summary>
        /// Builds the next BetResult from the previous last result and appends it, and returns null
        /// without recording anything when the BetId was never placed.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            // Takes a list of bets from a single customer strategy market (dutches)

            // SETTLEMENT
            var pl = clearedOrderSummaryList.Sum(o => o.Profit);
            var cosFirst = clearedOrderSummaryList.First();
            var index = StakingProgress.BetsPlaced.FindIndex(
                p => p.BetId == cosFirst.BetId);
            if (index == -1)
                return null;
            double comm = 0.0;
            // The market's commission is shared out by this strategy's winning profit. For
            // example, winning profits of 10 out of a market WinningProfitOnly of 40, with a
            // deduction of 2, give a commission of 10 / 40 × 2 = 0.5.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0.0 && pl > 0.0)
            {
                var plnotcomm = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit);
                comm = plnotcomm / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }
            var last = StakingProgress.BetResults.LastOrDefault();
            BetResult result = new BetResult();
            result.ClearedOrderSummaryList = clearedOrderSummaryList;
            result.MarketCommission = marketCommission;
            result.InstanceName = instanceName;
            result.StakingPlan = StakingProgress.StakingPlanName;
            result.SystemName = stakingPlanArgs.SystemIndex.ToString();
            result.BetNo = StakingProgress.BetsPlaced[index].BetNo;
            result.Side = cosFirst.Side;
            result.BetsInResult = clearedOrderSummaryList.Count;
            result.BetId = cosFirst.BetId;
            if (result.BetsInResult == 1)
            {
                result.BetId = clearedOrderSummaryList[0].BetId;
                result.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                result.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            result.PL = pl;
            // A zero P&L is labelled "W", but further down it counts as neither a win nor a loss.
            result.Result = pl < 0 ? "L" : "W";
            result.PLComm = pl - comm;
            result.PLCum = last.PLCum + result.PLComm;
            result.Balance = last.Balance + result.PLComm;
            // The simulated wallet is updated with the new balance as soon as it is known,
            // including during a rebuild.
            UpdateAndSaveSimWalletAction.Invoke(stakingPlanArgs.SystemIndex, result.Balance);
            result.BalanceMin = result.Balance < last.BalanceMin ? result.Balance : last.BalanceMin;
            result.BalanceMax = result.Balance > last.BalanceMax ? result.Balance : last.BalanceMax;
            if (pl > 0)
            {
                result.Wins = last.Wins + 1;
                result.Losses = last.Losses;
                result.WinsConsec = last.WinsConsec + 1;
                result.LossesConsec = 0;
                // A win credits the recovery part of its profit, rounded up to the cent. For
                // example, RecoverySize 3, TotalSize 5 and PLComm 4 give 0.6 × 4 = 2.4, so 2.40 is
                // recovered.
                result.Recovered = Math.Ceiling(StakingProgress.BetsPlaced[index].RecoverySize / StakingProgress.BetsPlaced[index].TotalSize * result.PLComm * 100) / 100;
            }
            else if (pl < 0)
            {
                result.Wins = last.Wins;
                result.Losses = last.Losses + 1;
                result.WinsConsec = 0;
                result.LossesConsec = last.LossesConsec + 1;
                result.Recovered = 0;
            }
            else
            {
                result.Wins = last.Wins;
                result.Losses = last.Losses;
                result.WinsConsec = last.WinsConsec;
                result.LossesConsec = last.LossesConsec;
                result.Recovered = 0;
            }
            result.Timestamp = DateTime.Now;

            // Stake Multiplier controls to what level to bet at. As we lose we increase it, otherwise we reduce it by the percentage stake
            if (result.RecoveryAction != StakingAction.NOACTION)
                result.ToRecoverTotal = 0.0;
            else
            {
                // $Update Recovery
                var toRecover = Math.Round(last.ToRecoverTotal + result.Recovered, 2);
                // $ LOST BET Subtract the cost of the bet from our recovery amount
                if (result.PL < 0.0)
                    toRecover += Math.Round(result.PL, 2);

                // Recovering more than is owed never leaves a positive balance owed, because the
                // total is clamped to 0.
                if (toRecover > -0.001)
                    result.ToRecoverTotal = 0.0;
                else
                    result.ToRecoverTotal = toRecover;
            }

            // $Update Recovery/Cycle
            if (result.ToRecoverTotal == 0.0)
            {
                result.ToRecoverInCycle = 0.0;
            }
            else if (result.RecoveryNextCycle != last.RecoveryNextCycle)
            {
                //we added to recovery in this bet
                result.ToRecoverInCycle = result.ToRecoverTotal;
            }
            else
            {
                // RecoveryNextCycle is never assigned in this method, so the cycle amount is
                // carried forward unless the two results differ in that field.
                result.ToRecoverInCycle = last.ToRecoverInCycle;
            }
            // Add Stake Multiplier
            if (result.PL < 0)
            {
                // Every loss adds one stake unit. For example, a multiplier of 1.5 becomes 2.5.
                result.StakeMultiplier = last.StakeMultiplier + 1.0;
            }
            else if (last.StakeMultiplier > 0.0)
            {
                // Wins and zero results remove PercStake percent of a unit, with a floor of 0. For
                // example, with PercStake 25, 2.0 becomes 1.75 and 0.2 becomes 0, since 0.2 − 0.25
                // < 0.001.
                if (last.StakeMultiplier - (stakingPlanArgs.PercStake / 100.0) < 0.001)
                    result.StakeMultiplier = 0.0;
                else
                    result.StakeMultiplier = last.StakeMultiplier - (stakingPlanArgs.PercStake / 100);
            }
            else
            {
                result.StakeMultiplier = 0.0;
            }

            // Num Recoveries
            if (result.ToRecoverTotal > -0.001)
            {
                // With nothing left to recover, the count of recovery bets starts again from zero.
                result.RecoveryBets = 0;
            }
            else if (result.RecoveryNextCycle > last.RecoveryNextCycle)
            {
                result.RecoveryBets = 1;
            }
            else
            {
                // Otherwise the count carries on from the previous result.
                result.RecoveryBets = last.RecoveryBets + 1;
            }

            if (stakingPlanArgs.RecordBets)
                NLog.Log(LogLevel.Info, result.ToString(), nameof(Staking));
            // Appending here is what feeds the next CalcBet, because it reads the StakeMultiplier
            // of this last entry.
            StakingProgress.BetResults.Add(result);
            StakingProgress.StakingStats = result;
            return result;
        }

        public void RecordBets(bool recordbets)
        {
            // Changes logging for the current arguments only; the flag is not saved by itself.
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings handed to ResetStaking and ChangeSettings; they must be this type, because any
    /// other IStakingPlanArgs becomes null through the as cast.
    /// </summary>
    public class Lay88StakingPlanArgs : IStakingPlanArgs
    {
        /// <summary>
        /// SystemIndex is the key under which progress is loaded, saved and deleted, and it is also
        /// the system name written on bets and results.
        /// </summary>
        public int SystemIndex { get; set; }
        public double StartingBalance { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }
        /// <summary>
        /// InitialStake is the amount for one multiplier unit, before the gross-up for commission
        /// and tax.
        /// </summary>
        public double InitialStake { get; set; }
        /// <summary>
        /// PercStake is a percentage, so 25 takes 0.25 off the multiplier after each bet that does
        /// not lose.
        /// </summary>
        public double PercStake { get; set; }
    }
}
