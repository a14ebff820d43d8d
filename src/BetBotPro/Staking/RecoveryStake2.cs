/*
 * Implements a loss-recovery staking plan. CalcBet sizes the next stake, for one bet or a dutch,
 * so that a win returns a set share of the outstanding loss. UpdateResult folds each settled
 * market into a chain of BetResult records that track balance, streaks and what is still owed.
 * ResetStaking must run first: it loads saved progress or seeds it with a BetNo 0 "ResetStaking"
 * calc and result, so every step can read the last entry of BetsPlaced and BetResults as its
 * predecessor. CalcBet appends each stake to BetsPlaced, and CalculateResult finds that entry
 * again by BetId.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using MathNet.Numerics.LinearAlgebra;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    public class RecoveryStake2 : IStakingPlan
    {
        /// <summary>
        /// Static, so this one lock serialises UpdateResult across every RecoveryStake2 instance in
        /// the process, not just within one system.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// CalculateResult invokes this with the system index and each new balance, so it must be
        /// assigned before any result is processed; invoking a null delegate throws.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        private string instanceName { get; set; }

        /// <summary>
        /// The last entries of BetsPlaced and BetResults are the state that every calculation
        /// chains from; StopAllBets, once set, halts all later stakes.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }

        private StakingProgressDbTools stakingProgressDbTools { get; set; }

        /// <summary>
        /// Read at call time by CalcBet and CalculateResult, so a change made by ChangeSettings
        /// applies from the next call onward without recomputing past results.
        /// </summary>
        private RecoveryStake2Args stakingPlanArgs { get; set; }

        public RecoveryStake2(string instance)
        {
            this.instanceName = instance;
            this.stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }


        /// <summary>
        /// Must run before CalcBet, UpdateResult, ChangeSettings or RecordBets, since they all
        /// dereference stakingPlanArgs and StakingProgress. args must be a RecoveryStake2Args: any
        /// other type makes the cast give null, and the next use throws.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, Boolean clearHistory)
        {
            stakingPlanArgs = args as RecoveryStake2Args;

            // Without clearHistory, a loaded record already named RecoveryStake2 is kept as is,
            // including StopAllBets and any outstanding recovery, so staking resumes where it left
            // off.
            if (clearHistory)
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // initialise if new
            if (StakingProgress.StakingPlanName != "RecoveryStake2")
            {
                // A loaded record from any other plan is discarded, not converted.
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = "RecoveryStake2";

                // add pseudo BetCalc ResetStaking
                BetCalc betCalc = new BetCalc()
                {
                    InstanceName = this.instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
                    SystemName = this.stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(betCalc);

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, string.Format("Reset RecoveryStake: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3} : recovery={4} : cycles={5} : action={6} : betsPerCycle={7}",
                        instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.InitialStake, stakingPlanArgs.StartingBalance, stakingPlanArgs.Recovery, stakingPlanArgs.Cycles, stakingPlanArgs.Action, stakingPlanArgs.BetsPerCycle), "Staking");
                    NLog.Log(LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // add pseudo BetResult ResetStaking
                BetResult betResult = new BetResult()
                {
                    InstanceName = this.instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
                    SystemName = this.stakingPlanArgs.SystemIndex.ToString(),
                    PL = 0,
                    PLComm = 0,
                    PLCum = 0,
                    Balance = stakingPlanArgs.StartingBalance,
                    BalanceMin = stakingPlanArgs.StartingBalance,
                    BalanceMax = stakingPlanArgs.StartingBalance,
                    Wins = 0,
                    Losses = 0,
                    WinsConsec = 0,
                    LossesConsec = 0,
                    BetNo = 0,
                    Timestamp = DateTime.Now,
                    BetId = "ResetStaking",
                    RecoveryNextCycle = 0,
                    RecoveryAction = StakingAction.NOACTION,
                    Recovered = 0,
                    ToRecoverTotal = 0,
                    ToRecoverInCycle = 0,
                    RecoveryBets = 0
                };
                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(betResult);
                // StakingStats is kept equal to the latest entry in BetResults; CalculateResult
                // updates it the same way.
                StakingProgress.StakingStats = betResult;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
                }

            }


        }

        /// <summary>
        /// Replaces the whole argument set, including Recovery, Cycles, Action, BetsPerCycle and
        /// RecordBets. Existing progress is left untouched, and args must be a RecoveryStake2Args.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            var existingArgs = this.stakingPlanArgs;
            this.stakingPlanArgs = args as RecoveryStake2Args;

            // When the new arguments carry a different StartingBalance, the old value is kept. The
            // latest result's Balance, BalanceMin and BalanceMax are then reset to it while no bet has settled, so the next
            // result chains from that figure. ResetStaking must have run first.
            if (Math.Abs(existingArgs.StartingBalance - this.stakingPlanArgs.StartingBalance) > 0)
            {
                this.stakingPlanArgs.StartingBalance = existingArgs.StartingBalance;

                if (StakingProgress.BetResults.Count == 1)
                {
                    StakingProgress.BetResults.Last().Balance = existingArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = existingArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = existingArgs.StartingBalance;
                }
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, string.Format("ChangeSettings RecoveryStake2: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3} : recovery={4} : cycles={5} : action={6} : betsPerCycle={7}",
                    instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.InitialStake, stakingPlanArgs.StartingBalance, stakingPlanArgs.Recovery, stakingPlanArgs.Cycles, stakingPlanArgs.Action, stakingPlanArgs.BetsPerCycle), "Staking");
            }

        }


        /// <summary>
        /// Returns one BetCalc per entry in betsToCalc. When betting is stopped, or the smallest
        /// stake is under 0.01, it returns a single zero-size marker instead. betsToCalc must not
        /// be empty, and all legs take the side, commission and tax of the first.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            var betCalcs = new List<BetCalc>();
            if (StakingProgress.StopAllBets)
            {
                var noBet = new BetCalc();
                noBet.InstanceName = this.instanceName;
                noBet.StakingPlan = StakingProgress.StakingPlanName;

                noBet.BaseSize = 0;
                noBet.RecoverySize = 0;
                noBet.BetCalcInfo = "Stop All Bets";

                betCalcs.Add(noBet);
                return betCalcs;
            }

            // The ResetStaking seeds keep both lists non-empty, so these are the latest placed
            // calc and settled result, real or pseudo.
            var previousBetCalc = StakingProgress.BetsPlaced.LastOrDefault();
            var previousBetResult = StakingProgress.BetResults.LastOrDefault();
            var betToCalc = betsToCalc.First();
            var side = betToCalc.Side;
            var count = betsToCalc.Count;
            Matrix<double> sizes = null;

            // ToRecoverInCycle is negative while money is owed, so the target is positive.
            // Example: ToRecoverInCycle -20 with Recovery 50 gives 10. If ToRecoverTotal is -8,
            // then 8 < 10 and the target is capped at 8. When Recovery is above 100 the cap is
            // skipped.
            double newTarget = -previousBetResult.ToRecoverInCycle * stakingPlanArgs.Recovery / 100;
            if (stakingPlanArgs.Recovery <= 100 && (-previousBetResult.ToRecoverTotal < newTarget))
                newTarget = -previousBetResult.ToRecoverTotal;

            // A winning lay returns its stake, so each leg's recovery size is the target itself.
            if (side == Side.LAY)
            {
                double s = newTarget;
                var targets = new double[count, 1];

                for (int i = 0; i < targets.Length; i++)
                {
                    targets[i, 0] = s;
                }
                sizes = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(targets);
            }
            else
            {
                // For a back dutch, row i states the profit if runner i wins: (price_i - 1) times
                // its stake, minus the stakes lost on every other leg, equals the target. Example
                // at prices 3 and 4 with target 10: 2a - b = 10 and -a + 3b = 10 give a = 8 and b
                // = 6. Either winner then nets 10. A single bet at price 3 gives 10 / 2 = 5.
                var multipliers = new double[count, count];
                var targets = new double[count, 1];

                for (int i = 0; i < count; i++)
                {
                    targets[i, 0] = newTarget;
                    for (int j = 0; j < count; j++)
                    {
                        if (j == i)
                            multipliers[i, j] = betsToCalc[i].PriceForStakingCalcs - 1;
                        else
                            multipliers[i, j] = -1;
                    }
                }
                // Solving by inverse gives each leg's recovery stake as column i of the result,
                // before InitialStake and deductions are added.
                var inverse = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(multipliers).Inverse();
                var matrix = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(targets);
                sizes = inverse.Multiply(matrix);
            }

            if (sizes == null)
            {
                var nullBet = new BetCalc();
                nullBet.InstanceName = this.instanceName;
                nullBet.StakingPlan = StakingProgress.StakingPlanName;

                nullBet.BaseSize = 0;
                nullBet.RecoverySize = 0;
                nullBet.BetCalcInfo = "Stakes null";

                betCalcs.Add(nullBet);
                return betCalcs;
            }
            else
            {
                var tempLowestStakeCheck = Double.MaxValue;
                // Every leg of a dutch shares one bet number, one above the last placed calc.
                // CalcBasedOn records which result the stake was sized from.
                int newBetNo = previousBetCalc.BetNo + 1;
                for (int i = 0; i < count; i++)
                {
                    var betCalc = new BetCalc();
                    betCalc.InstanceName = this.instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;

                    betCalc.BetId = betsToCalc[i].BetId;
                    betCalc.SystemName = this.stakingPlanArgs.SystemIndex.ToString();

                    if (count > 1)
                        betCalc.BetCalcInfo = "OK - Dutch Bet";
                    else
                        betCalc.BetCalcInfo = "OK - Single Bet";

                    betCalc.Side = side;
                    betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                    // Commission and AusTax are fractions here, since the stake is divided by one
                    // minus each.
                    betCalc.Commission = betToCalc.Commission.GetValueOrDefault(0);
                    betCalc.AusTax = betToCalc.AusTax.GetValueOrDefault(0);
                    betCalc.CalcBasedOn = previousBetResult.BetNo;
                    betCalc.BetNo = newBetNo;
                    if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                    {
                        betCalc.BaseSize = this.stakingPlanArgs.InitialStake;
                        // This scales the recovery stake up so that, for a single bet, the
                        // winnings after deductions equal the amount sized above. Example: a back
                        // size of 5 at price 3 with Commission 0.05 becomes 5 / 0.95 ≈ 5.263. That
                        // wins 10.526, and 10 remains after 5% commission.
                        betCalc.RecoverySize = sizes[i, 0] / (1 - betCalc.Commission) / (1 - betCalc.AusTax);
                    }
                    else
                    {
                        betCalc.BaseSize = this.stakingPlanArgs.InitialStake;
                        betCalc.RecoverySize = sizes[i, 0];
                    }

                    // The smallest TotalSize over all legs decides the 0.01 check below.
                    if (betCalc.TotalSize < tempLowestStakeCheck)
                        tempLowestStakeCheck = betCalc.TotalSize;
                    // Every leg stores the same target, the amount its recovery part is sized to
                    // return.
                    betCalc.RecoveryIfBetWins = newTarget;

                    betCalcs.Add(betCalc);

                    // Only legs with a BetId go into BetsPlaced, where CalculateResult later finds
                    // them by BetId; a leg without one is returned but can never be matched to a
                    // result.
                    if (betCalc.BetId != null)
                    {
                        betCalc.BetId = betsToCalc[i].BetId;
                        StakingProgress.BetsPlaced.Add(betCalc);

                        if (stakingPlanArgs.RecordBets)
                        {
                            NLog.Log(LogLevel.Info, "BetPlaced: " + betCalc.ToString(), "Staking");
                        }
                    }
                }

                // Any leg under 0.01, which includes a negative size from the solve, makes the
                // caller get one zero marker instead. Only the returned list is replaced: legs
                // already appended to BetsPlaced above stay there.
                if (tempLowestStakeCheck < 0.01)
                {
                    betCalcs.Clear();
                    var newBetsZero = new BetCalc();
                    newBetsZero.InstanceName = this.instanceName;
                    newBetsZero.StakingPlan = StakingProgress.StakingPlanName;

                    newBetsZero.BaseSize = 0;
                    newBetsZero.RecoverySize = 0;
                    newBetsZero.BetCalcInfo = "Minimum Stake less than 0.01";

                    betCalcs.Add(newBetsZero);
                }

            }

            return betCalcs;

        }

        /// <summary>
        /// Settles one market's cleared orders under the shared lock. If an existing result already
        /// holds the first order's BetId, the chain is rebuilt from that point; otherwise a new
        /// result is appended. Returns the new or recalculated result, or null when no placed calc
        /// carries that BetId.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();

            using (await _mutex.LockAsync())          
            {
                // Matching uses only the first order's BetId. It is checked against a result's own
                // BetId or any order stored in its list, so a dutch result is found whichever
                // leg's id comes first.
                int indexFound = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));
                if (indexFound > -1)
                {
                    // Everything from the match onward is dropped and rebuilt in order, because
                    // each result's balance, streaks and recovery figures derive from its
                    // predecessor. Example: with [seed, A, B, C] and a correction for A, the seed
                    // is kept, A is recalculated from the new orders, then B and C are replayed
                    // from their stored orders and commission.
                    List<BetResult> tempResults = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();

                    for (int i = 0; i < tempResults.Count; i++)
                    {
                        if (i < indexFound)
                            StakingProgress.BetResults.Add(tempResults[i]);
                        else
                            if (i == indexFound)
                            {
                                NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                                // recalculate
                                betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                            }
                            else
                                if (i > indexFound)
                                {
                                    NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                                    // recalculate
                                    CalculateResult(tempResults[i].ClearedOrderSummaryList, tempResults[i].MarketCommission);
                                }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // Saving happens inside the lock after the whole chain is rebuilt, so the stored
                // snapshot reflects the complete replay.
                if (stakingPlanArgs.PersistStaking)
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
            }

            return betResult;
        }

        /// <summary>
        /// Builds the next result from the last one in BetResults and appends it. It returns null
        /// and appends nothing when the first order's BetId matches no placed calc. The order list
        /// must be non-empty.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            double profit = clearedOrderSummaryList.Sum(o => o.Profit);
            var cosFirst = clearedOrderSummaryList.First();
            int indexFound = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (indexFound == -1)
                return null;

            double adjustedProfitGain = 0;
            // Spreads the market's total deduction over results in proportion to positive profit.
            // Example: this list wins 20 of a market's 40 WinningProfitOnly, and
            // TotalDeductionAmount is 4, so 20 / 40 × 4 = 2 is deducted. On a loss nothing is
            // deducted.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && profit > 0)
            {
                adjustedProfitGain = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }
            

            // During a replay from UpdateResult, the predecessor is the result rebuilt just before
            // this one.
            BetResult prevBetResult = StakingProgress.BetResults.LastOrDefault();
            BetResult betResult = new BetResult();
            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;
            betResult.InstanceName = this.instanceName;
            betResult.StakingPlan = StakingProgress.StakingPlanName;
            betResult.SystemName = this.stakingPlanArgs.SystemIndex.ToString();
            betResult.BetNo = StakingProgress.BetsPlaced[indexFound].BetNo;
            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;

            // Id, price and size are filled only for a single order; a dutch result leaves them at
            // their defaults and keeps its orders in ClearedOrderSummaryList.
            if(betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }


            betResult.PL = profit; // P/L not including commission
            // A zero profit is marked W, but the counters below leave Wins and Losses unchanged
            // for it.
            if (profit < 0)
                betResult.Result = "L";
            else
                betResult.Result = "W";
                
            // On a loss adjustedProfitGain stays 0, so PLComm equals PL there.
            betResult.PLComm = profit - adjustedProfitGain;

            
            
            betResult.PLCum = prevBetResult.PLCum + betResult.PLComm;
            betResult.Balance = prevBetResult.Balance + betResult.PLComm;
            // The wallet callback fires for every result, including each one replayed by
            // UpdateResult.
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);
            

            // These extremes run over the whole chain, starting from StartingBalance in the seed
            // result.
            betResult.BalanceMin = betResult.Balance < prevBetResult.BalanceMin ? betResult.Balance : prevBetResult.BalanceMin;
            betResult.BalanceMax = betResult.Balance > prevBetResult.BalanceMax ? betResult.Balance : prevBetResult.BalanceMax;

            if (profit > 0)
            {
                betResult.Wins = prevBetResult.Wins + 1;
                betResult.Losses = prevBetResult.Losses;
                betResult.WinsConsec = prevBetResult.WinsConsec + 1;
                betResult.LossesConsec = 0;
                if (!this.StakingProgress.StopAllBets)
                    betResult.RecoveryAction = StakingAction.NOACTION;

                // Credits only the recovery share of the net win, rounded up to the cent. Example:
                // RecoverySize 8 of TotalSize 10 with PLComm 10.01 gives 0.8 × 10.01 = 8.008,
                // which becomes 8.01.
                double tempRecover = Math.Ceiling(StakingProgress.BetsPlaced[indexFound].RecoverySize / StakingProgress.BetsPlaced[indexFound].TotalSize * betResult.PLComm * 100) / 100;
                betResult.Recovered = tempRecover;
            }
            else if (profit < 0)
            {
                betResult.Wins = prevBetResult.Wins;
                betResult.Losses = prevBetResult.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = prevBetResult.LossesConsec + 1;
                if (!this.StakingProgress.StopAllBets)
                {
                    // Once RecoveryNextCycle has reached Cycles, the next loss applies the
                    // configured Action. With STOP, StopAllBets makes every later CalcBet return
                    // the "Stop All Bets" marker.
                    if (prevBetResult.RecoveryNextCycle >= this.stakingPlanArgs.Cycles)
                    {
                        betResult.RecoveryAction = stakingPlanArgs.Action;

                        if (betResult.RecoveryAction == StakingAction.STOP)
                            StakingProgress.StopAllBets = true;
                    }
                    else
                        betResult.RecoveryAction = StakingAction.NOACTION;
                }
                betResult.Recovered = 0;
            }
            else
            {
                betResult.Wins = prevBetResult.Wins;
                betResult.Losses = prevBetResult.Losses;
                betResult.WinsConsec = prevBetResult.WinsConsec;
                betResult.LossesConsec = prevBetResult.LossesConsec;
                betResult.Recovered = 0;
            }

            betResult.Timestamp = DateTime.Now;

            // Any action other than NOACTION writes off the outstanding amount. Otherwise the
            // previous total, negative while owed, adds what this win recovered and any loss, each
            // rounded to cents. Example: -30 plus a recovered 12 gives -18, and a further loss of
            // 10 then gives -28.
            if (betResult.RecoveryAction != StakingAction.NOACTION)
            {
                betResult.ToRecoverTotal = 0;
            }
            else
            {
                double tempRecoverTotal = Math.Round(prevBetResult.ToRecoverTotal + betResult.Recovered, 2);
                if (betResult.PL < 0)
                {
                    tempRecoverTotal += Math.Round(betResult.PL, 2);
                }

                // end cycle if maxed bets per cycle
                var maxBets = (prevBetResult.RecoveryBets >= stakingPlanArgs.BetsPerCycle) && betResult.PL > 0;

                // The -0.001 margin absorbs rounding, so anything within a tenth of a cent of zero
                // counts as fully recovered.
                if (tempRecoverTotal > -0.001 || maxBets)
                    betResult.ToRecoverTotal = 0;
                else
                    betResult.ToRecoverTotal = tempRecoverTotal;
            }




            // Counts loss cycles while money is owed. It resets when nothing is owed, rises by one
            // on each loss, drops to 0 on a loss once it has reached Cycles, and holds on a win or
            // zero result. Example with Cycles 2: losses take it 0→1→2, and the third loss applies
            // Action.
            if (betResult.ToRecoverTotal > -0.001)
                betResult.RecoveryNextCycle = 0;
            else if (betResult.PL < 0)
            {
                if (prevBetResult.RecoveryNextCycle >= this.stakingPlanArgs.Cycles)
                    betResult.RecoveryNextCycle = 0;
                else
                    betResult.RecoveryNextCycle = prevBetResult.RecoveryNextCycle + 1;
            }
            else
                betResult.RecoveryNextCycle = prevBetResult.RecoveryNextCycle;

            // The bet count for the cycle limit check below: 1 when a loss has just opened a new
            // cycle, otherwise one more than before.
            int newRecoveryBets = 0;
            if (betResult.ToRecoverTotal > -0.001)
                newRecoveryBets = 0;
            else
                if (betResult.RecoveryNextCycle > prevBetResult.RecoveryNextCycle)
                newRecoveryBets = 1;
            else
                newRecoveryBets = prevBetResult.RecoveryBets + 1;


            // A cycle's target is set to the whole outstanding total when the cycle opens, and is
            // carried unchanged until nothing is owed or more than BetsPerCycle bets are used.
            // Example with Recovery 50: a loss of 10 sets target -10, so the next calc aims at 5.
            // A win recovering 5 leaves -5 owed, and the next aim is again 5.
            if (betResult.ToRecoverTotal == 0 || newRecoveryBets > stakingPlanArgs.BetsPerCycle)
                betResult.ToRecoverInCycle = 0;
            else
                if (betResult.RecoveryNextCycle != prevBetResult.RecoveryNextCycle)
                betResult.ToRecoverInCycle = betResult.ToRecoverTotal;
            else
                betResult.ToRecoverInCycle = prevBetResult.ToRecoverInCycle;


            // RecoveryBets is the stored count that the next result compares with BetsPerCycle; it
            // is 0 whenever no cycle target is active.
            if (betResult.ToRecoverTotal > -0.001 || betResult.ToRecoverInCycle > -0.001)
                betResult.RecoveryBets = 0;
            else
                if (betResult.RecoveryNextCycle > prevBetResult.RecoveryNextCycle)
                betResult.RecoveryBets = 1;
            else
                betResult.RecoveryBets = prevBetResult.RecoveryBets + 1;



            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
            }

            // The new result becomes the predecessor for the next CalculateResult and the source
            // of CalcBet's recovery target.
            StakingProgress.BetResults.Add(betResult);
            StakingProgress.StakingStats = betResult;

            return betResult;
        }

        /// <summary>
        /// Changes logging on the current args only, so ResetStaking must have run first.
        /// </summary>
        public void RecordBets(Boolean recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }

    }

    /// <summary>
    /// Settings read by RecoveryStake2. Recovery is the percentage of the cycle's outstanding loss
    /// to aim for per bet. Cycles is how many loss cycles pass before Action applies. BetsPerCycle
    /// limits how many bets one cycle may use.
    /// </summary>
    public class RecoveryStake2Args : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }

        public double StartingBalance { get; set; }

        public Boolean RecordBets { get; set; }
        /// <summary>
        /// When true, UpdateResult saves progress after every settlement.
        /// </summary>
        public Boolean PersistStaking { get; set; }

        /// <summary>
        /// The base part of every stake, added on top of the recovery size.
        /// </summary>
        public double InitialStake { get; set; }


        public double Recovery { get; set; }
        public int Cycles { get; set; }
        public StakingAction Action { get; set; }
        public int BetsPerCycle { get; set; }
    }

    /// <summary>
    /// One computed stake, or a zero-size marker whose BetCalcInfo says why no bet should be
    /// placed.
    /// </summary>
    public class BetCalc
    {
        public String StakingPlan { get; set; }
        public String SystemName { get; set; }
        public String InstanceName { get; set; }
        public int BetNo { get; set; }

        public Side Side { get; set; }
        public double BasePrice { get; set; }

        public double BaseSize { get; set; }
        public double RecoverySize { get; set; }
        public double RecoveryIfBetWins { get; set; }

        public double TotalSize  => BaseSize + RecoverySize;

        /// <summary>
        /// Example at price 3 with TotalSize 10: a back wins 20 and loses 10, while a lay wins 10
        /// and loses its liability of 20.
        /// </summary>
        public double IfWin  => (Side == Side.LAY) ? TotalSize : TotalSize * (BasePrice - 1);

        public double IfLose  => (Side == Side.LAY) ? -TotalSize * (BasePrice - 1) : -TotalSize;

        /// <summary>
        /// The BetNo of the result this stake was sized from.
        /// </summary>
        public int CalcBasedOn { get; set; }

        public double Commission { get; set; }
        public double AusTax { get; set; }

        public String BetId { get; set; }

        public String BetCalcInfo { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}", StakingPlan + " BetCalc")
                .AppendFormat(" : InstanceName={0}", InstanceName)
                .AppendFormat(" : SystemName={0}", SystemName)
                .AppendFormat(" : BetNo={0}", BetNo)
                .AppendFormat(" : Side={0}", Side)
                .AppendFormat(" : BasePrice={0}", BasePrice)
                .AppendFormat(" : BaseSize={0}", BaseSize)
                .AppendFormat(" : RecoverySize={0}", RecoverySize)
                .AppendFormat(" : RecoveryIfBetWins={0}", RecoveryIfBetWins)
                .AppendFormat(" : TotalSize={0}", TotalSize)
                .AppendFormat(" : IfWin={0}", IfWin)
                .AppendFormat(" : IfLose={0}", IfLose)
                .AppendFormat(" : CalcBasedOn={0}", CalcBasedOn)
                .AppendFormat(" : Commission={0}", Commission)
                .AppendFormat(" : AusTax={0}", AusTax)
                .AppendFormat(" : BetId={0}", BetId)
                .AppendFormat(" : BetCalcInfo={0}", BetCalcInfo);
            return sb.ToString();
        }
    }

    /// <summary>
    /// One settled market in the chain; most numeric fields carry on from the previous entry in
    /// BetResults.
    /// </summary>
    public class BetResult
    {
        public String StakingPlan { get; set; }
        public String SystemName { get; set; }
        public String InstanceName { get; set; }
        public int BetNo { get; set; }
        /// <summary>
        /// Zero-profit results add to neither Wins nor Losses, so BetCount can be lower than the
        /// number of results.
        /// </summary>
        public int BetCount => Wins + Losses;

        public String BetId { get; set; }

        public Side Side { get; set; }
        public double MatchedPrice { get; set; }
        public double MatchedSize { get; set; }
        
        public String Result { get; set; }

        public double PL { get; set; }


        /// <summary>
        /// Profit net of this market's share of deductions; PLCum and Balance accumulate this
        /// figure.
        /// </summary>
        public double PLComm { get; set; }
        public double PLCum { get; set; }

        public double Balance { get; set; }
        public double BalanceMin { get; set; }
        public double BalanceMax { get; set; }

        public int Wins { get; set; }
        public int Losses { get; set; }
        public int WinsConsec { get; set; }
        public int LossesConsec { get; set; }

        public DateTime Timestamp { get; set; }

        public int RecoveryNextCycle { get; set; }
        public StakingAction RecoveryAction { get; set; }

        public double Recovered { get; set; }
        /// <summary>
        /// Negative while losses are owed; 0 means nothing is left to recover.
        /// </summary>
        public double ToRecoverTotal { get; set; }
        public double ToRecoverInCycle { get; set; }
        public int RecoveryBets { get; set; }

        public int BetsInResult { get; set; }

        //Aggregate Stats
        public double FibonacciSequence { get; set; }
        public double Divisor { get; set; }
        public double Target1 { get; set; }
        public double Target2 { get; set; }
        public double AcummSequence { get; set; }

        public double AcummToRecover { get; set; }
        public double StakeMultiplier { get; set; }
        public int StakeMultiplierIndex { get; set; }
        public int StakeMultiplierConsecWins { get; set; }

        public double ProConservative_Multiplier { get; set; }
        public double ProConservative_TargetPerRace { get; set; }
        public double ProConservative_TargetPlusLoss { get; set; }
        public double ProConservative_NextStake { get; set; }
        public double ProConservative_CumProfit { get; set; }
        public double ProConservative_SeriesProfit { get; set; }

        /// <summary>
        /// Kept so UpdateResult can replay this result when an earlier one is corrected.
        /// </summary>
        public List<ClearedOrderSummary> ClearedOrderSummaryList { get; set; }

        public CalculateMarketCommission MarketCommission { get; set; }


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}", StakingPlan + " BetResult")
                .AppendFormat(" : InstanceName={0}", InstanceName)
                .AppendFormat(" : SystemName={0}", SystemName)
                .AppendFormat(" : BetNo={0}", BetNo)
                .AppendFormat(" : BetId={0}", BetId)
                .AppendFormat(" : Side={0}", Side)
                .AppendFormat(" : MatchedSize={0}", MatchedSize)
                .AppendFormat(" : MatchedPrice={0}", MatchedPrice)
                .AppendFormat(" : Result={0}", Result)
                .AppendFormat(" : PL={0}", PL)
                .AppendFormat(" : PLComm={0}", PLComm)
                .AppendFormat(" : PLCum={0}", PLCum)
                .AppendFormat(" : Balance={0}", Balance)
                .AppendFormat(" : BalanceMin={0}", BalanceMin)
                .AppendFormat(" : BalanceMax={0}", BalanceMax)
                .AppendFormat(" : Wins={0}", Wins)
                .AppendFormat(" : Losses={0}", Losses)
                .AppendFormat(" : WinsConsec={0}", WinsConsec)
                .AppendFormat(" : LossesConsec={0}", LossesConsec)
                .AppendFormat(" : Timestamp={0}", Timestamp)
                .AppendFormat(" : RecoveryNextCycle={0}", RecoveryNextCycle)
                .AppendFormat(" : RecoveryAction={0}", RecoveryAction)
                .AppendFormat(" : Recovered={0}", Recovered)
                .AppendFormat(" : ToRecoverTotal={0}", ToRecoverTotal)
                .AppendFormat(" : ToRecoverInCycle={0}", ToRecoverInCycle)
                .AppendFormat(" : RecoveryBets={0}", RecoveryBets)
                .AppendFormat(" : BetsInResult={0}", BetsInResult)
                .AppendFormat(" : FibonacciSequence={0}", FibonacciSequence)
                .AppendFormat(" : Divisor={0}", Divisor)
                .AppendFormat(" : Target1={0}", Target1)
                .AppendFormat(" : Target2={0}", Target2)
                .AppendFormat(" : AcummSequence={0}", AcummSequence)
                .AppendFormat(" : AcummToRecover={0}", AcummToRecover)
                .AppendFormat(" : StakeMultiplier={0}", StakeMultiplier)
                .AppendFormat(" : StakeMultiplierIndex={0}", StakeMultiplierIndex)
                .AppendFormat(" : StakeMultiplierConsecWins={0}", StakeMultiplierConsecWins)
                .AppendFormat(" : ProConservative_CumProfit={0}", ProConservative_CumProfit)
                .AppendFormat(" : ProConservative_SeriesProfit={0}", ProConservative_SeriesProfit)
                .AppendFormat(" : ProConservative_Multiplier={0}", ProConservative_Multiplier)
                .AppendFormat(" : ProConservative_TargetPerRace={0}", ProConservative_TargetPerRace)
                .AppendFormat(" : ProConservative_TargetPlusLoss={0}", ProConservative_TargetPlusLoss)
                .AppendFormat(" : ProConservative_NextStake={0}", ProConservative_NextStake);
            return sb.ToString();
        }



    }

    /// <summary>
    /// Works out commission and tax on one market's profit. Example: Profit 100, CommissionRate
    /// 0.05 and AustralianTaxRate 10 give commission 5, tax (100 - 5) × 10% = 9.5, a total of 14.5
    /// and 85.5 left. A Profit of 0 or less has no deductions and is returned unchanged.
    /// </summary>
    public class CalculateMarketCommission
    {
        public string MarketId { get; set; }
        public double Profit { get; set; }
        /// <summary>
        /// CalculateResult divides by this to give one result its share of TotalDeductionAmount.
        /// </summary>
        public double WinningProfitOnly { get; set; }
        /// <summary>
        /// CommissionRate is a fraction of profit, while AustralianTaxRate is a percentage applied
        /// to profit after commission.
        /// </summary>
        public double CommissionRate { get; set; }
        public bool CommissionActive { get; set; }

        public double CommissionAmount
        {
            get
            {
                if (Profit <= 0)
                    return 0;

                return Profit * (this.CommissionRate);
            }
        }

        public double AustralianTaxRate { get; set; }
        public double AustralianTaxAmount
        {
            get
            {
                if (Profit <= 0)
                    return 0;

                return (Profit - this.CommissionAmount) * (this.AustralianTaxRate / 100);
            }
        }

        public double TotalDeductionAmount
        {
            get
            {
                if (Profit <= 0)
                    return 0;

                return this.CommissionAmount + this.AustralianTaxAmount;
            }
        }

        public double ProfitAfterDeduction
        {
            get
            {
                if (Profit <= 0)
                    return Profit;

                return Profit - this.TotalDeductionAmount;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0}", "CalculateMarketCommission")
                .AppendFormat(" : MarketId={0}", MarketId)
                .AppendFormat(" : Profit={0}", Profit)
                .AppendFormat(" : WinningProfitOnly={0}", WinningProfitOnly)
                .AppendFormat(" : CommissionRate={0}", CommissionRate)
                .AppendFormat(" : CommissionActive={0}", CommissionActive)
                .AppendFormat(" : CommissionAmount={0}", CommissionAmount)
                .AppendFormat(" : AustralianTaxRate={0}", AustralianTaxRate)
                .AppendFormat(" : AustralianTaxAmount={0}", AustralianTaxAmount)
                .AppendFormat(" : TotalDeductionAmount={0}", TotalDeductionAmount)
                .AppendFormat(" : ProfitAfterDeduction={0}", ProfitAfterDeduction);
            return sb.ToString();
        }

        public Dictionary<string, string> BetIdsProcessed = new Dictionary<string, string>();
    }
}
