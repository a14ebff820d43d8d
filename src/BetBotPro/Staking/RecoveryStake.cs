/*
 * Implements a recovery staking plan: each stake is a fixed base stake plus a recovery part sized
 * to win back a percentage of earlier losses, tracked per system index and optionally stored
 * through a database helper. ResetStaking must run first, because it sets the args and loads or
 * seeds the progress record whose last placed bet and last result every later step builds on.
 * CalcBet reads the last result's recovery targets, sizes single or dutched back and lay stakes,
 * and records the bets it sizes. UpdateResult turns settled orders into a new result chained from
 * the previous one, replays later results when an earlier bet settles again, and saves the
 * progress. RecoveryStakeArgs carries the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

using BetBotPro.Models;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;

namespace BetBotPro.Staking
{   
    //*************************************************************************************

    /// <summary>
    /// Recovery Staking
    /// </summary>
    public class RecoveryStake : IStakingPlan
    {
        /// <summary>
        /// Invoked by CalculateResult with the system index and the new balance after every settled
        /// result, including each replayed one. It must be assigned before any result is processed,
        /// since it is invoked without a null check.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        #region properties

        private String instanceName { get; set; }
        
        /// <summary>
        /// Holds the placed bets, the chain of results and the stop flag. ResetStaking replaces it,
        /// and every other method reads its last entries.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        /// <summary>
        /// Built from the instance name; loads, deletes and saves progress per system index.
        /// </summary>
        private StakingProgressDbTools stakingProgressDbTools { get; set; }

        /// <summary>
        /// Set by ResetStaking and replaced by ChangeSettings. Every other method reads it, so
        /// calling them before ResetStaking throws.
        /// </summary>
        private RecoveryStakeArgs stakingPlanArgs { get; set; }

        #endregion

        public RecoveryStake(string instance)
        {
            this.instanceName = instance;
            this.stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // The "as" cast gives null for any other args type, and the SystemIndex read below
            // then throws, so callers must pass RecoveryStakeArgs.
            this.stakingPlanArgs = args as RecoveryStakeArgs;

            // Deleting before loading makes the load below find nothing for this system, so a
            // fresh progress record is seeded.
            if (clearHistory)
            {
                this.stakingProgressDbTools.Delete(this.stakingPlanArgs.SystemIndex);                
            }
            this.StakingProgress = this.stakingProgressDbTools.Load(this.stakingPlanArgs.SystemIndex);

            // Progress stored under another plan name is discarded rather than reused, because its
            // results do not carry this plan's recovery fields.
            if (this.StakingProgress.StakingPlanName != "RecoveryStake")
            {
                this.StakingProgress = new StakingProgress();
                this.StakingProgress.StakingPlanName = "RecoveryStake";

                // add a dummy bets placed & results
                BetCalc betCalc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                // The seed bet has BetNo 0, so the first real bet CalcBet sizes gets BetNo 1. It
                // also keeps LastOrDefault in CalcBet from returning null.
                this.StakingProgress.BetsPlaced = new List<BetCalc>();
                this.StakingProgress.BetsPlaced.Add(betCalc);                

                if (this.stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, String.Format("Reset RecoveryStake: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3} : recovery={4} : cycles={5} : action={6}",
                        instanceName, this.stakingPlanArgs.SystemIndex, this.stakingPlanArgs.InitialStake, this.stakingPlanArgs.StartingBalance, this.stakingPlanArgs.Recovery, this.stakingPlanArgs.Cycles, this.stakingPlanArgs.Action), "Staking");
                    NLog.Log(global::NLog.LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // The seed result starts the chain that CalculateResult extends: balance, minimum
                // and maximum all equal the starting balance, and every counter and recovery
                // target is zero, so the first CalcBet sizes a recovery part of 0.
                BetResult betResult = new BetResult()
                {
                    InstanceName = this.instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
                    SystemName = this.stakingPlanArgs.SystemIndex.ToString(),
                    PL = 0,
                    PLComm = 0,
                    PLCum = 0,
                    Balance = this.stakingPlanArgs.StartingBalance,
                    BalanceMin = this.stakingPlanArgs.StartingBalance,
                    BalanceMax = this.stakingPlanArgs.StartingBalance,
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
                };
                this.StakingProgress.BetResults = new List<BetResult>();
                this.StakingProgress.BetResults.Add(betResult);
                // StakingStats always mirrors the newest result so callers can read the current
                // totals without walking the list.
                this.StakingProgress.StakingStats = betResult;

                if (this.stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
                }
            }
        }

        /// <summary>
        /// Apart from the starting balance, the new settings (stake, recovery percent, cycles,
        /// action, flags) take effect from the next CalcBet or CalculateResult. Results already
        /// recorded are not recalculated.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            RecoveryStakeArgs prevArgs = this.stakingPlanArgs;
            this.stakingPlanArgs = args as RecoveryStakeArgs;
            // A changed starting balance is ignored. The args keep the old value, and the last
            // result's balance, minimum and maximum are set back to it while no bet has settled. ResetStaking must have run
            // first so prevArgs is set.
            if (Math.Abs(((RecoveryStakeArgs)prevArgs).StartingBalance - stakingPlanArgs.StartingBalance) > 0.0)
            {
                // Starting Balance has changed - keep the original starting balance
                stakingPlanArgs.StartingBalance = ((RecoveryStakeArgs)prevArgs).StartingBalance;
                if (this.StakingProgress.BetResults.Count == 1)
                {
                    this.StakingProgress.BetResults.Last().Balance = ((RecoveryStakeArgs)prevArgs).StartingBalance;
                    this.StakingProgress.BetResults.Last().BalanceMin = ((RecoveryStakeArgs)prevArgs).StartingBalance;
                    this.StakingProgress.BetResults.Last().BalanceMax = ((RecoveryStakeArgs)prevArgs).StartingBalance;
                }
            }

            // The log line shows the starting balance after it has been restored, not the value
            // that was passed in.
            if(this.stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, String.Format("ChangeSettings RecoveryStake: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3} : recovery={4} : cycles={5} : action={6}",
                    this.instanceName, this.stakingPlanArgs.SystemIndex, this.stakingPlanArgs.InitialStake, this.stakingPlanArgs.StartingBalance, this.stakingPlanArgs.Recovery, this.stakingPlanArgs.Cycles, this.stakingPlanArgs.Action), "Staking");
            }
        }

        /// <summary>
        /// Returns one BetCalc per bet to place, or a single zero-size BetCalc whose BetCalcInfo
        /// gives the reason no stakes were sized. The side, commission and tax come from the first
        /// bet and apply to all of them.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> betCalcList = new List<BetCalc>();

            // An empty list means no progress is loaded yet; callers get no stakes rather than an
            // exception.
            if(this.StakingProgress.BetsPlaced == null || this.StakingProgress.BetResults == null)
            {
                return betCalcList;
            }

            // Once a loss has triggered the STOP action, every later call ends here until the
            // progress is reset.
            if (this.StakingProgress.StopAllBets)
            {
                BetCalc betCalc = new BetCalc();                
                betCalc.InstanceName = this.instanceName;
                betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stop All Bets";
                betCalcList.Add(betCalc);
            }
            else
            {
                BetCalc lastBetPlaced = this.StakingProgress.BetsPlaced.LastOrDefault();
                BetResult lastBetResult = this.StakingProgress.BetResults.LastOrDefault();

                // First() throws on an empty list, so at least one bet must be passed when betting
                // is not stopped.
                BetToPlace first = betsToCalc.First();
                Side stakingPlanSide = first.Side;
                int N = betsToCalc.Count;

                Matrix<double> matrixB = null;
                // ToRecoverInCycle is negative when money is owed, so negating it gives a positive
                // target. For example, ToRecoverInCycle -50 with Recovery 50 gives 25 to win back
                // on this bet.
                double toRecoverInCycleAmount = -(lastBetResult.ToRecoverInCycle) * this.stakingPlanArgs.Recovery / 100.0;                
                // With Recovery at or below 100 the target never exceeds what is still owed. For
                // example, if ToRecoverTotal is -20 and the target is 25, it is capped to 20.
                // Above 100 the cycle target may overshoot the remaining debt.
                if (this.stakingPlanArgs.Recovery <= 100.0 && -(lastBetResult.ToRecoverTotal) < toRecoverInCycleAmount)
                {
                    toRecoverInCycleAmount = -lastBetResult.ToRecoverTotal;
                }

                // For lays the recovery part of every selection is simply the target amount, with
                // no dependence on price.
                if (stakingPlanSide == Side.LAY)
                {
                    double recoveryIfBetWins = toRecoverInCycleAmount;
                    double[,] matrixBArray = new double[N, 1];
                    for (int i = 0; i < matrixBArray.Length; i++) { matrixBArray[i, 0] = recoveryIfBetWins; }
                    matrixB = DenseMatrix.OfArray(matrixBArray);
                }
                else
                {
                    // BACK Bets
                    double[,] matrixAArray = new double[N, N];
                    // For backs the code solves A·x = b, where row b says that if selection b
                    // wins, its profit (price − 1)·x_b minus the recovery stakes lost on every
                    // other selection equals the target. With one bet at price 3 and target 20
                    // this gives x = 10.
                    double[,] matrixBArray = new double[N, 1];
                    for (var b = 0; b < N; b++)
                    {
                        var recoveryIfBetWins = toRecoverInCycleAmount;
                        matrixBArray[b, 0] = recoveryIfBetWins;

                        for (var a = 0; a < N; a++)
                        {
                            if (a == b)
                            {
                                // Worked example of two backs at prices 3 and 4 with target 12:
                                // the rows are 2x1 − x2 = 12 and −x1 + 3x2 = 12. That gives x1 =
                                // 9.6 and x2 = 7.2, and whichever selection wins nets 12 on the
                                // recovery stakes.
                                matrixAArray[b, a] = betsToCalc[b].PriceForStakingCalcs - 1.0;
                            }
                            else
                            {
                                matrixAArray[b, a] = - 1.0;
                            }
                        }
                    }
                    Matrix<double> matrixA = DenseMatrix.OfArray(matrixAArray);
                    // Inverting then multiplying gives x = A⁻¹·b, one recovery stake per selection
                    // in the order of betsToCalc.
                    var matrixAInverse = matrixA.Inverse();
                    matrixB = DenseMatrix.OfArray(matrixBArray);
                    matrixB = matrixAInverse.Multiply(matrixB);
                }

                if (matrixB == null)
                {
                    BetCalc betCalc = new BetCalc();                    
                    betCalc.InstanceName = this.instanceName;
                    betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0;
                    betCalc.RecoverySize = 0;
                    betCalc.BetCalcInfo = "Stakes null";
                    betCalcList.Add(betCalc);
                }
                else
                {
                    double minStake = Double.MaxValue;
                    // Every selection in one dutch shares the same bet number, one above the last
                    // placed bet. CalcBet does not check the result chain before numbering the
                    // next bet.
                    int betNo = lastBetPlaced.BetNo + 1;

                    for (var i = 0; i < N; i++)
                    {
                        BetCalc betCalc = new BetCalc();
                        betCalc.InstanceName = this.instanceName;
                        betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                        betCalc.BetId = betsToCalc[i].BetId;
                        betCalc.SystemName = this.stakingPlanArgs.SystemIndex.ToString();

                        if (N > 1)
                        {
                            betCalc.BetCalcInfo = "OK - Dutch Bet";
                        }
                        else
                        {
                            betCalc.BetCalcInfo = "OK - Single Bet";
                        }
                        betCalc.Side = stakingPlanSide;
                        betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                        // Commission and tax default to 0 when not given and are taken from the
                        // first bet for all selections.
                        betCalc.Commission = first.Commission ?? 0.0;
                        betCalc.AusTax = first.AusTax ?? 0.0;
                        betCalc.CalcBasedOn = lastBetResult.BetNo;
                        betCalc.BetNo = betNo;

                        // The recovery part is grossed up so the net win still meets the target.
                        // For example, 10 with 5% commission and no tax becomes 10 / 0.95 ≈ 10.53.
                        // The base stake is never adjusted.
                        if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                        {
                            betCalc.BaseSize = this.stakingPlanArgs.InitialStake;
                            betCalc.RecoverySize = matrixB[i, 0] / (1.0 - betCalc.Commission) / (1.0 - betCalc.AusTax);
                        }
                        else
                        {
                            betCalc.BaseSize = this.stakingPlanArgs.InitialStake;
                            betCalc.RecoverySize = matrixB[i, 0];
                        }

                        // Tracks the smallest total stake across the selections for the
                        // minimum-stake check below.
                        if (betCalc.TotalSize < minStake)
                        {
                            minStake = betCalc.TotalSize;
                        }

                        // Stored on each placed bet so CalculateResult can later scale the amount
                        // actually recovered by how much of the stake was matched.
                        betCalc.RecoveryIfBetWins = toRecoverInCycleAmount;

                        betCalcList.Add(betCalc);
                        // Only bets with an id are added to BetsPlaced, since CalculateResult
                        // finds placed bets by id. Bets without one are returned but can never be
                        // matched to a result.
                        if (betCalc.BetId != null)
                        {
                            betCalc.BetId = betsToCalc[i].BetId;
                            this.StakingProgress.BetsPlaced.Add(betCalc);
                            if (this.stakingPlanArgs.RecordBets)
                            {
                                NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + betCalc.ToString(), "Staking");
                            }
                        }
                    }

                    // If any selection's total stake is below 0.01, the whole returned list is
                    // replaced by one zero-size entry. Bets already added to BetsPlaced above stay
                    // there.
                    if (minStake < 0.01)
                    {
                        betCalcList.Clear();
                        BetCalc betCalc = new BetCalc();
                        betCalc.InstanceName = this.instanceName;
                        betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                        betCalc.BaseSize = 0.0;
                        betCalc.RecoverySize = 0.0;
                        betCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                        betCalcList.Add(betCalc);
                    }
                }
            }
            return betCalcList;
        }


        /// <summary>
        /// Static, so it is shared by every RecoveryStake instance. Results for all instances and
        /// systems are processed one at a time.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// Settles one bet or one dutch and returns the new result. If the bet's placed record
        /// cannot be found, the result returned is null.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();

            using (await _mutex.LockAsync())
            {
                // A single bet's result carries its own BetId. A dutch result has a null BetId and
                // is matched through its stored cleared orders. A match means this bet was already
                // settled and its result must be replaced.
                int index = this.StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.BetId == null && p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));
                if (index > -1)
                {
                    // Results from the matched one onward are dropped and rebuilt in order,
                    // because each result's balance, counters and recovery targets are chained
                    // from the one before it.
                    List<BetResult> betResults = this.StakingProgress.BetResults.ToList();
                    this.StakingProgress.BetResults.Clear();
                    for (int i = 0; i < betResults.Count; i++)
                    {
                        if (i < index)
                        {
                            this.StakingProgress.BetResults.Add(betResults[i]);
                        }
                        else if (i == index)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // The matched position is recalculated from the newly received orders
                            // and commission; this is the result returned to the caller.
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > index)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // Each later result is replayed from its stored orders and commission
                            // so its figures follow the corrected one. Each replay also invokes
                            // the wallet action again.
                            CalculateResult(betResults[i].ClearedOrderSummaryList, betResults[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }
                // The save happens inside the lock, so the stored progress reflects a complete
                // chain.
                if (this.stakingPlanArgs.PersistStaking)
                {
                    this.stakingProgressDbTools.Save(this.stakingPlanArgs.SystemIndex, this.StakingProgress);
                }
            }
            return betResult;
        }

        /// <summary>
        /// Builds the next result from the previous one and appends it. It returns null, adding
        /// nothing, when the first order's BetId is not among the placed bets.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            // For a dutch, the profits of all selections are summed. For example, a winner's +12
            // and a loser's −9.6 give +2.4.
            double totalPL = clearedOrderSummaryList.Sum(o => o.Profit);

            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();
            int betPlacedIndex = this.StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (betPlacedIndex == -1)
            {
                return null;
            }

            double commissionToDeduct = 0;
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && totalPL > 0)
            {
                // Commission is charged only on a net win. This result bears the share of the
                // market's deduction that its winning profits make of WinningProfitOnly. For
                // example, winning profits 40 out of 100 with a deduction of 5 gives 2.
                commissionToDeduct = (clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly) * marketCommission.TotalDeductionAmount;
            }

            BetResult betResult;
            BetResult lastBetResult = this.StakingProgress.BetResults.LastOrDefault();
            betResult = new BetResult();
            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;
            betResult.InstanceName = this.instanceName;
            betResult.StakingPlan = this.StakingProgress.StakingPlanName;
            betResult.SystemName = this.stakingPlanArgs.SystemIndex.ToString();
            betResult.BetNo = this.StakingProgress.BetsPlaced[betPlacedIndex].BetNo;
            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            betResult.PL = totalPL;
            betResult.Result = totalPL < 0 ? "L" : "W";
            betResult.PLComm = totalPL - commissionToDeduct;
            // Cumulative P/L and balance use profit after commission, chained from the previous
            // result. That previous result is the seed right after a reset.
            betResult.PLCum = lastBetResult.PLCum + betResult.PLComm;
            betResult.Balance = lastBetResult.Balance + betResult.PLComm;

            this.UpdateAndSaveSimWalletAction.Invoke(this.stakingPlanArgs.SystemIndex, betResult.Balance);

            betResult.BalanceMin = betResult.Balance < lastBetResult.BalanceMin ? betResult.Balance : lastBetResult.BalanceMin;
            betResult.BalanceMax = betResult.Balance > lastBetResult.BalanceMax ? betResult.Balance : lastBetResult.BalanceMax;

            if (totalPL > 0)
            {
                // WIN
                betResult.Wins = lastBetResult.Wins + 1;
                betResult.Losses = lastBetResult.Losses;
                betResult.WinsConsec = lastBetResult.WinsConsec + 1;
                betResult.LossesConsec = 0;

                if (!this.StakingProgress.StopAllBets)
                {
                    betResult.RecoveryAction = StakingAction.NOACTION;
                }

                // The first order with non-negative profit is taken as the winner. If its placed
                // bet is not found, the bet found by the first order's id is used instead.
                ClearedOrderSummary cosWinner = clearedOrderSummaryList.First(o => o.Profit >= 0);
                int winnerPlacedIndex = this.StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosWinner.BetId);
                if (winnerPlacedIndex == -1)
                {
                    winnerPlacedIndex = betPlacedIndex;
                }
                // The recovered amount is the planned recovery scaled by the share of the stake
                // that settled, rounded up to whole cents. For example, 15 settled of a planned 20
                // with a recovery of 10 gives 7.50. A ratio giving 7.333 becomes 7.34.
                double betToRecover = Math.Ceiling((cosWinner.SizeSettled / this.StakingProgress.BetsPlaced[winnerPlacedIndex].TotalSize) * this.StakingProgress.BetsPlaced[winnerPlacedIndex].RecoveryIfBetWins * 100.0) / 100.0;
                betResult.Recovered = betToRecover;
            }
            else if (totalPL < 0)
            {
                // LOSS
                betResult.Wins = lastBetResult.Wins;
                betResult.Losses = lastBetResult.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = lastBetResult.LossesConsec + 1;

                if (!this.StakingProgress.StopAllBets)
                {
                    // A loss taken once the cycle counter has reached Cycles applies the
                    // configured action. Under STOP, CalcBet returns "Stop All Bets" from then on.
                    if (lastBetResult.RecoveryNextCycle >= this.stakingPlanArgs.Cycles)
                    {
                        betResult.RecoveryAction = this.stakingPlanArgs.Action;
                        if (betResult.RecoveryAction == StakingAction.STOP)
                        {
                            this.StakingProgress.StopAllBets = true;
                        }
                    }
                    else
                    {
                        betResult.RecoveryAction = StakingAction.NOACTION;
                    }
                }
                // A loss recovers nothing; the loss itself is added to the debt below.
                betResult.Recovered = 0.0;
            }
            else
            {
                // TIE
                betResult.Wins = lastBetResult.Wins;
                betResult.Losses = lastBetResult.Losses;
                betResult.WinsConsec = lastBetResult.WinsConsec;
                betResult.LossesConsec = lastBetResult.LossesConsec;
                betResult.Recovered = 0.0;
            }

            betResult.Timestamp = DateTime.Now;

            // Any action other than NOACTION writes the whole debt off, so recovery restarts from
            // zero.
            if (betResult.RecoveryAction != StakingAction.NOACTION)
            {
                betResult.ToRecoverTotal = 0.0;
            }
            else
            {
                // The debt is negative. Recovered amounts move it toward zero, and a loss pushes
                // it further down. For example, −30 with 12 recovered gives −18, and −18 with a
                // loss of −10 gives −28.
                double toRecover = Math.Round(lastBetResult.ToRecoverTotal + betResult.Recovered, 2);

                if (betResult.PL < 0)
                {
                    toRecover += Math.Round(betResult.PL, 2);
                }

                // Anything within 0.001 of zero, or any surplus, counts as fully recovered. For
                // example, −30 with 35 recovered gives +5, which is stored as 0.
                if (toRecover > -0.001)
                {
                    betResult.ToRecoverTotal = 0;
                }
                else
                {
                    betResult.ToRecoverTotal = toRecover;
                }
            }

            // The cycle counter resets when nothing is owed. Each loss advances it, wrapping to 0
            // once it has reached Cycles. A win or tie that leaves debt keeps it unchanged.
            if (betResult.ToRecoverTotal > -0.001)
            {
                betResult.RecoveryNextCycle = 0;
            }
            else if (betResult.PL < 0)
            {
                if (lastBetResult.RecoveryNextCycle >= this.stakingPlanArgs.Cycles)
                {
                    betResult.RecoveryNextCycle = 0;
                }
                else
                {
                    betResult.RecoveryNextCycle = lastBetResult.RecoveryNextCycle + 1;
                }
            }
            else
            {
                betResult.RecoveryNextCycle = lastBetResult.RecoveryNextCycle;
            }

            // When the cycle changes, the whole current debt becomes the cycle's target, and it
            // then stays fixed for that cycle. For example, with Recovery 50, a loss leaving −10
            // sets the target to −10, so CalcBet aims for 5 per bet, capped by what is still owed.
            if (betResult.ToRecoverTotal == 0)
            {
                betResult.ToRecoverInCycle = 0;
            }
            else if (betResult.RecoveryNextCycle != lastBetResult.RecoveryNextCycle)
            {
                betResult.ToRecoverInCycle = betResult.ToRecoverTotal;
            }
            else
            {
                betResult.ToRecoverInCycle = lastBetResult.ToRecoverInCycle;
            }

            if (this.stakingPlanArgs.RecordBets)
            {
                foreach (var cosRecord in clearedOrderSummaryList)
                {
                    NLog.Log(global::NLog.LogLevel.Info, cosRecord.ToString(), "Staking");
                }
                NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
            }

            // Appending and refreshing StakingStats makes this result the base for the next
            // CalcBet and the next CalculateResult.
            this.StakingProgress.BetResults.Add(betResult);
            this.StakingProgress.StakingStats = betResult;
            return betResult;
        }

        /// <summary>
        /// Writes the flag into the current args, so it only holds until ChangeSettings or
        /// ResetStaking supplies new ones.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            this.stakingPlanArgs.RecordBets = recordbets;
        }

    }
    //*************************************************************************************


    //*************************************************************************************
    /// <summary>
    /// RecoveryStake
    /// </summary>
    public class RecoveryStakeArgs : IStakingPlanArgs
    {
        /// <summary>
        /// System Number
        /// </summary>
        public int SystemIndex { get; set; }

        /// <summary>
        /// Used unchanged as the base part of every stake, whatever the price or debt.
        /// </summary>
        public double InitialStake { get; set; }

        /// <summary>
        /// Seeds the first result's balance; ChangeSettings keeps the earlier value if this
        /// changes.
        /// </summary>
        public double StartingBalance { get; set; }

        /// <summary>
        /// Percentage of the current cycle's debt to win back per bet. At or below 100, the amount
        /// is also capped by the total still owed.
        /// </summary>
        public double Recovery { get; set; }

        /// <summary>
        /// Number of losing results allowed in a recovery cycle before the action applies on the
        /// next loss.
        /// </summary>
        public int Cycles { get; set; }

        /// <summary>
        /// Applied on the loss that ends a cycle. STOP halts all betting, and any action other than
        /// NOACTION writes the debt off.
        /// </summary>
        public StakingAction Action { get; set; }

        /// <summary>
        /// Turns on logging of resets, settings changes, placed bets and results.
        /// </summary>
        public bool RecordBets { get; set; }

        /// <summary>
        /// When true, the progress is saved after every UpdateResult.
        /// </summary>
        public bool PersistStaking { get; set; }
    }
    //*************************************************************************************
}
