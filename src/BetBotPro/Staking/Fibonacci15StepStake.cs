/*
 * Computes stake sizes for a fifteen-step progressive staking plan and tracks profit and loss,
 * balance and recovery state across settled bets. ResetStaking must run first: it loads or seeds
 * the StakingProgress and the args that every other method reads. CalcBet then sizes the next bet
 * from the multiplier stored on the latest BetResult and records each sized bet in BetsPlaced.
 * UpdateResult later matches settled orders back to those records, and CalculateResult appends a
 * new cumulative BetResult whose step index and multiplier decide the size of the following bet.
 * All result updates are serialized through one static async lock and can be saved to the database
 * after each update.
 */
using System;
using System.Threading.Tasks;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Collections.Generic;
using System.Linq;
using NLog;
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using LogLevel = NLog.LogLevel;

namespace BetBotPro.Staking
{
    /// <summary>
    /// Each instance is bound to one instance name, and ResetStaking binds it to one system index,
    /// so a separate StakingProgress is kept for each system.
    /// </summary>
    public class Fibonacci15StepStake : IStakingPlan
    {
        /// <summary>
        /// Stake multipliers indexed by the recovery step, RecoveryNextCycle, which is clamped to
        /// 0..14. Index 0 is never read, because at step 0 the multiplier is set to 0 and CalcBet
        /// falls back to the base stake.
        /// </summary>
        private readonly double[] FifteenStepPlan = new double[] { 1, 1.5, 2, 2.5, 3, 4, 5, 6.5, 8, 10.5, 13, 17, 21, 27.5, 34 };

        /// <summary>
        /// Called from CalculateResult with the system index and the new balance on every settled
        /// result, including replays. It must be assigned before any result is processed, or
        /// invoking it throws.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        private string instanceName { get; set; }

        public StakingProgress StakingProgress { get; set; }

        private StakingProgressDbTools stakingProgressDbTools { get; set; }

        private Fibonacci15StepStakeArgs stakingPlanArgs { get; set; }

        public Fibonacci15StepStake(string instance)
        {
            this.instanceName = instance;
            this.stakingProgressDbTools = new StakingProgressDbTools(this.instanceName);
        }

        /// <summary>
        /// Loads saved progress for the system and keeps it only when it was written by this plan.
        /// Otherwise it starts fresh with a seed BetCalc and a seed BetResult at BetNo 0. Later
        /// methods depend on those seeds, because they read the last entries of both lists.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            this.stakingPlanArgs = args as Fibonacci15StepStakeArgs;

            // Deleting before loading is what lets a caller force the fresh-start branch for a
            // system with saved history.
            if (clearHistory) stakingProgressDbTools.Delete(this.stakingPlanArgs.SystemIndex);

            this.StakingProgress = stakingProgressDbTools.Load(this.stakingPlanArgs.SystemIndex);

            if (this.StakingProgress.StakingPlanName != nameof(Fibonacci15StepStake))
            {
                this.StakingProgress = new StakingProgress();
                this.StakingProgress.StakingPlanName = nameof(Fibonacci15StepStake);

                var bc = new BetCalc
                {
                    InstanceName = this.instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
                    SystemName = this.stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking",
                };

                this.StakingProgress.BetsPlaced = new List<BetCalc>();
                this.StakingProgress.BetsPlaced.Add(bc);

                if (this.stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, $"Reset Fibonacci 15Step Stake: instanceName={this.instanceName} : systemName=System{this.stakingPlanArgs.SystemIndex} : initialStake={this.stakingPlanArgs.InitialStake} : startingBalance={this.stakingPlanArgs.StartingBalance} : cycles={this.stakingPlanArgs.Cycles} : action={this.stakingPlanArgs.Action} : RevertAfterWin={this.stakingPlanArgs.RevertAfterWin}", "Staking");
                    NLog.Log(LogLevel.Info, bc.ToString(), "Staking");
                }

                // Seed result holding the starting balance. The first CalculateResult builds its
                // balance, min/max and counters from this entry.
                var br = new BetResult
                {
                    InstanceName = this.instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
                    SystemName = this.stakingPlanArgs.SystemIndex.ToString(),
                    PL = 0.00,
                    PLComm = 0.00,
                    PLCum = 0.00,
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
                    Recovered = 0.00,
                    ToRecoverTotal = 0.00,
                    ToRecoverInCycle = 0.00,
                    RecoveryBets = 0,
                };

                this.StakingProgress.BetResults = new List<BetResult>();
                this.StakingProgress.BetResults.Add(br);
                this.StakingProgress.StakingStats = br;

                if (this.stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, br.ToString(), "Staking");
                }
            }

        }

        /// <summary>
        /// Swaps in new args but keeps the old starting balance. A starting balance can only be set
        /// through ResetStaking, and ResetStaking must have run first so the old args exist.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            var origSPA = this.stakingPlanArgs;
            this.stakingPlanArgs = args as Fibonacci15StepStakeArgs;

            // Any difference in starting balance is discarded by copying the old value back. The
            // seed result's balances are rewritten only while it is still the only result.
            if (Math.Abs(origSPA.StartingBalance - this.stakingPlanArgs.StartingBalance) > 0.00)
            {
                this.stakingPlanArgs.StartingBalance = origSPA.StartingBalance;
                if (this.StakingProgress.BetResults.Count <= 1)
                {
                    this.StakingProgress.BetResults.Last().Balance = origSPA.StartingBalance;
                    this.StakingProgress.BetResults.Last().BalanceMin = origSPA.StartingBalance;
                    this.StakingProgress.BetResults.Last().BalanceMax = origSPA.StartingBalance;
                }
            }

            if (this.stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, $"ChangeSettings Fibonacci 15Step Stake: instanceName={this.instanceName} : systemName=System{this.stakingPlanArgs.SystemIndex} : initialStake={this.stakingPlanArgs.InitialStake} : startingBalance={this.stakingPlanArgs.StartingBalance} : cycles={this.stakingPlanArgs.Cycles} : action={this.stakingPlanArgs.Action} : RevertAfterWin={this.stakingPlanArgs.RevertAfterWin}", "Staking");
            }
        }

        /// <summary>
        /// Returns one BetCalc per selection, each with the same stake, so a multi-selection call
        /// is a dutch bet of equal stakes. When sizing is refused, a single BetCalc with zero sizes
        /// and a reason in BetCalcInfo is returned instead.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> betCalcList = new List<BetCalc>();

            // Without the lists set up by ResetStaking there is nothing to base a size on, so an
            // empty list is returned.
            if (this.StakingProgress.BetsPlaced == null || this.StakingProgress.BetResults == null)
            {
                return betCalcList;
            }

            // StopAllBets is set by CalculateResult when a STOP action fires. From then on every
            // call returns this zero-size marker.
            if (this.StakingProgress.StopAllBets)
            {
                var bc = new BetCalc();
                bc.InstanceName = this.instanceName;
                bc.StakingPlan = this.StakingProgress.StakingPlanName;
                bc.BaseSize = 0.00;
                bc.RecoverySize = 0.00;
                bc.BetCalcInfo = $"Stop All Bets";
                betCalcList.Add(bc);
                return betCalcList;
            }

            // The last placed bet gives the next bet number, and the last result gives the
            // multiplier for this stake.
            var betCalcLast = this.StakingProgress.BetsPlaced.LastOrDefault();
            var betResultLast = this.StakingProgress.BetResults.LastOrDefault();

            var bet = betsToCalc.First();
            var betSide = bet.Side;
            var numOfBetsToPlace = betsToCalc.Count();

            MathNet.Numerics.LinearAlgebra.Matrix<double> calcBetMatrix = null;
            // Example: InitialStake 2 and last multiplier 2.5 (step 3) give a recovery size of 5.0
            // on each selection. A multiplier of 0 gives 0 here, so the base stake is used below.
            double innerRecoverySize = this.stakingPlanArgs.InitialStake * betResultLast.FibonacciSequence;

            // The lay and back branches size stakes the same way: one column with the same amount
            // for every selection.
            if (betSide == Side.LAY)
            {
                double betAmount = innerRecoverySize;
                double[,] betSizeMatrix = new double[numOfBetsToPlace, 1];
                for (int i = 0; i < betSizeMatrix.Length; i++)
                {
                    betSizeMatrix[i, 0] = betAmount;
                }
                calcBetMatrix = DenseMatrix.OfArray(betSizeMatrix);
            }
            else
            {
                double betAmount = innerRecoverySize;
                double[,] betSizeMatrix = new double[numOfBetsToPlace, 1];
                for (int i = 0; i < betSizeMatrix.Length; i++)
                {
                    betSizeMatrix[i, 0] = betAmount;
                }
                calcBetMatrix = DenseMatrix.OfArray(betSizeMatrix);
            }

            if (calcBetMatrix == null)
            {
                var bc = new BetCalc();
                bc.InstanceName = this.instanceName;
                bc.StakingPlan = this.StakingProgress.StakingPlanName;
                bc.BaseSize = 0.00;
                bc.RecoverySize = 0.00;
                bc.BetCalcInfo = $"Stakes null";
                betCalcList.Add(bc);
                return betCalcList;
            }

            var minBetSize = double.MaxValue;
            // All selections in one call share the same bet number, one past the last placed bet.
            var betNo = betCalcLast.BetNo + 1;

            //Create BetCalc object and add to list
            for (int i = 0; i < numOfBetsToPlace; i++)
            {
                BetCalc bc = new BetCalc();
                bc.InstanceName = this.instanceName;
                bc.StakingPlan = this.StakingProgress.StakingPlanName;
                bc.BetId = betsToCalc[i].BetId;
                bc.SystemName = this.stakingPlanArgs.SystemIndex.ToString();

                if (numOfBetsToPlace > 1){ bc.BetCalcInfo = $"OK - Dutch Bet"; } else { bc.BetCalcInfo = $"OK - Single Bet"; }

                bc.Side = betSide;
                bc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                // Commission and tax come from the first bet in the list and are applied to every
                // selection.
                bc.Commission = bet.Commission.GetValueOrDefault();
                bc.AusTax = bet.AusTax.GetValueOrDefault();
                bc.CalcBasedOn = betResultLast.BetNo;
                bc.BetNo = betNo;

                // A positive recovery size replaces the base stake, so a bet carries either a
                // recovery amount or the initial stake.
                if (bc.Commission > 0.00 || bc.AusTax > 0.00)
                {
                    bc.RecoverySize = calcBetMatrix[i, 0];
                    if (bc.RecoverySize > 0.00) { bc.BaseSize = 0.00; }
                    else{ bc.BaseSize = stakingPlanArgs.InitialStake; }
                }
                else
                {
                    bc.RecoverySize = calcBetMatrix[i, 0];
                    if (bc.RecoverySize > 0.00) { bc.BaseSize = 0.00; }
                    else { bc.BaseSize = stakingPlanArgs.InitialStake; }
                }

                // Tracks the smallest total across selections for the 0.01 minimum check after the
                // loop.
                if (bc.TotalSize < minBetSize) { minBetSize = bc.TotalSize; }
                bc.RecoveryIfBetWins = innerRecoverySize;
                betCalcList.Add(bc);

                // Only bets with an id are added to BetsPlaced, where CalculateResult looks them
                // up by id. This happens before the minimum check, so these entries stay recorded
                // even if the returned list is replaced below.
                if (bc.BetId != null)
                {
                    bc.BetId = betsToCalc[i].BetId;
                    this.StakingProgress.BetsPlaced.Add(bc);
                    if (this.stakingPlanArgs.RecordBets)
                    {
                        NLog.Log(LogLevel.Info, "BetPlaced: " + bc.ToString(), "Staking");
                    }
                }
            }

            // Greater than 0.01
            if (minBetSize < 0.01)
            {
                // If any selection's total is under 0.01, every sized bet is dropped from the
                // returned list and a single refusal marker is returned.
                betCalcList.Clear();
                var bc = new BetCalc();
                bc.InstanceName = this.instanceName;
                bc.StakingPlan = this.StakingProgress.StakingPlanName;
                bc.BaseSize = 0.00;
                bc.RecoverySize = 0.00;
                bc.BetCalcInfo = $"Minimum Stake less than 0.01";
                betCalcList.Add(bc);
                return betCalcList;
            }

            return betCalcList;
        }

        /// <summary>
        /// Processes a settlement. If it matches an existing result, by id or by any order in a
        /// stored order list, that result and every later one are recalculated in order. Otherwise
        /// a new result is appended. Returns the result for these orders, or an empty or null
        /// BetResult when no matching placed bet exists.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult returnResult = new BetResult();
            // The lock is static, so updates from all instances in the process run one at a time.
            using (await _mutex.LockAsync())
            {
                var betResultIdx = this.StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));

                if (betResultIdx > -1)
                {
                    // A copy is taken because the live list is cleared and rebuilt. Each
                    // recalculation reads the last entry as its previous cumulative state, so
                    // earlier results must be restored first.
                    var betResultList = this.StakingProgress.BetResults.ToList();
                    this.StakingProgress.BetResults.Clear();

                    for (int i = 0; i < betResultList.Count; i++)
                    {
                        if (i < betResultIdx) { this.StakingProgress.BetResults.Add(betResultList[i]); continue; }
                        else if (i == betResultIdx)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            returnResult = this.CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > betResultIdx)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");

                            // Later results are replayed from their stored orders and commission,
                            // so balances, counters and steps carry forward from the corrected
                            // result. Their return values are discarded.
                            this.CalculateResult(betResultList[i].ClearedOrderSummaryList, betResultList[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    returnResult = this.CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // Saves the whole progress, including the placed bets, after each update when
                // persistence is enabled.
                if (this.stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(this.stakingPlanArgs.SystemIndex, this.StakingProgress);
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Builds the next cumulative BetResult from the previous one and the settled orders, then
        /// appends it. It returns null without changing anything when the first order's id is not
        /// in BetsPlaced.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {

            // Net profit across all orders in the settlement. Dutch bets settle as one result.
            var betResultPL = clearedOrderSummaryList.Sum(o => o.Profit);
            var cosFirst = clearedOrderSummaryList.First();
            var betCalcIdx = this.StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);

            if (betCalcIdx == -1) return null;

            double commPaid = 0.0;
            // Commission is charged only on a net win. It is this result's share of the market's
            // deduction. Example: winning profit 10 of a market's 40 winning profit, with a 2.0
            // deduction, gives commPaid 0.5.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0.0 && betResultPL > 0.0)
            {
                commPaid = (clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly) * marketCommission.TotalDeductionAmount;
            }

            // The previous result always exists after ResetStaking, because the seed entry is kept
            // first.
            var prevResultCum = this.StakingProgress.BetResults.LastOrDefault();

            var betResult = new BetResult();
            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;
            betResult.InstanceName = this.instanceName;
            betResult.StakingPlan = this.StakingProgress.StakingPlanName;
            betResult.SystemName = this.stakingPlanArgs.SystemIndex.ToString();
            betResult.BetNo = this.StakingProgress.BetsPlaced[betCalcIdx].BetNo;
            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            betResult.PL = betResultPL;
            // A zero result is labelled "W", but the counters below treat it as neither a win nor
            // a loss.
            betResult.Result = betResultPL < 0 ? "L" : "W";
            betResult.PLComm = betResultPL - commPaid;
            betResult.PLCum = prevResultCum.PLCum + betResult.PLComm;
            // Cumulative P/L and balance add the net-of-commission result to the previous entry,
            // and the new balance is passed to the simulated wallet.
            betResult.Balance = prevResultCum.Balance + betResult.PLComm;

            //Add new balance to simulated wallet
            this.UpdateAndSaveSimWalletAction(this.stakingPlanArgs.SystemIndex, betResult.Balance);

            betResult.BalanceMin = (betResult.Balance < prevResultCum.BalanceMin) ? betResult.Balance : prevResultCum.BalanceMin;
            betResult.BalanceMax = (betResult.Balance > prevResultCum.BalanceMax) ? betResult.Balance : prevResultCum.BalanceMax;

            if (betResultPL > 0)
            {
                betResult.Wins = prevResultCum.Wins + 1;
                betResult.Losses = prevResultCum.Losses;
                betResult.WinsConsec = prevResultCum.WinsConsec + 1;
                betResult.LossesConsec = 0;
                if (!this.StakingProgress.StopAllBets)
                {
                    betResult.RecoveryAction = StakingAction.NOACTION;
                }

                // The part of the net win credited to recovery is the recovery share of the placed
                // stake, rounded up to the cent. Example: recovery 5 of total 5 with PLComm 4.75
                // credits 4.75, while a pure base-stake bet credits 0.
                var winRecovered = (Math.Ceiling((this.StakingProgress.BetsPlaced[betCalcIdx].RecoverySize / this.StakingProgress.BetsPlaced[betCalcIdx].TotalSize) * betResult.PLComm * 100)) / 100;
                betResult.Recovered = winRecovered;
            }
            else if (betResultPL < 0)
            {
                betResult.Wins = prevResultCum.Wins;
                betResult.Losses = prevResultCum.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = prevResultCum.LossesConsec + 1;
                if (!this.StakingProgress.StopAllBets)
                {
                    // A loss taken when the previous step had already reached Cycles triggers the
                    // configured action. A STOP action halts all further bet sizing.
                    if (prevResultCum.RecoveryNextCycle >= stakingPlanArgs.Cycles)
                    {
                        betResult.RecoveryAction = stakingPlanArgs.Action;
                        if (betResult.RecoveryAction == StakingAction.STOP)
                            this.StakingProgress.StopAllBets = true;
                    }
                    else
                    {
                        betResult.RecoveryAction = StakingAction.NOACTION;
                    }
                }
                betResult.Recovered = 0.00;
            }
            else
            {
                betResult.Wins = prevResultCum.Wins;
                betResult.Losses = prevResultCum.Losses;
                betResult.WinsConsec = prevResultCum.WinsConsec;
                betResult.LossesConsec = prevResultCum.LossesConsec;
                betResult.Recovered = 0.00;
            }

            betResult.Timestamp = DateTime.Now;

            // The deficit is cleared when an action fired, or when the bet won and RevertAfterWin
            // is set.
            if (betResult.RecoveryAction != StakingAction.NOACTION || ((stakingPlanArgs.RevertAfterWin && betResult.PL > 0.0)))
            {
                betResult.ToRecoverTotal = 0.00;
            }
            else
            {
                // The deficit is kept as a negative number. Example: previous -6.00 and a -3.00
                // loss give -9.00, and a later win crediting 4.75 brings it to -4.25.
                var toRecoverTotal = Math.Round(prevResultCum.ToRecoverTotal + betResult.Recovered, 2);
                if (betResult.PL < 0.0)
                {
                    toRecoverTotal += Math.Round(betResult.PL, 2);
                }
                // Values above -0.001 are treated as fully recovered. Surplus is not carried
                // forward.
                if (toRecoverTotal > -0.001)
                {
                    betResult.ToRecoverTotal = 0.00;
                }
                else
                {
                    betResult.ToRecoverTotal = toRecoverTotal;
                }
            }

            // A win drops back two steps, or to 0 when RevertAfterWin is set or the step is below
            // 2. For example, a win at step 4 gives step 2.
            if (betResult.PL > 0)
            {
                if (stakingPlanArgs.RevertAfterWin)
                {
                    betResult.RecoveryNextCycle = 0;
                }
                else if (prevResultCum.RecoveryNextCycle < 2)
                {
                    betResult.RecoveryNextCycle = 0;
                }
                else
                {
                    betResult.RecoveryNextCycle = prevResultCum.RecoveryNextCycle - 2;
                }
            }
            else if (betResult.PL == 0)
            {
                // A zero result leaves the step unchanged.
                betResult.RecoveryNextCycle = prevResultCum.RecoveryNextCycle;
            }
            else if (prevResultCum.RecoveryNextCycle >= stakingPlanArgs.Cycles)
            {
                // With Cycles 5, losses from step 0 move through steps 1 to 5, and the next loss
                // resets to step 0 while the action above fires.
                betResult.RecoveryNextCycle = 0;
            }
            else
            {
                betResult.RecoveryNextCycle = prevResultCum.RecoveryNextCycle + 1;
            }

            // The clamp keeps the step a valid plan index. If Cycles is above 14, further losses
            // hold the step at 14.
            var maxIdx = FifteenStepPlan.Length - 1;
            if (betResult.RecoveryNextCycle > maxIdx)
            {
                betResult.RecoveryNextCycle = maxIdx;
            }
            else if (betResult.RecoveryNextCycle < 0)
            {
                betResult.RecoveryNextCycle = 0;
            }

            // The deficit for the current step resets to the total whenever the step changes, and
            // is carried forward otherwise.
            if (betResult.ToRecoverTotal == 0)
                betResult.ToRecoverInCycle = 0.00;
            else if (betResult.RecoveryNextCycle != prevResultCum.RecoveryNextCycle)
                betResult.ToRecoverInCycle = betResult.ToRecoverTotal;
            else
                betResult.ToRecoverInCycle = prevResultCum.ToRecoverInCycle;

            // Counts bets made at the current step while a deficit remains. A step increase
            // restarts the count at 1.
            if (betResult.ToRecoverTotal > -0.001)
            {
                betResult.RecoveryBets = 0;
            }
            else if (betResult.RecoveryNextCycle > prevResultCum.RecoveryNextCycle)
            {
                betResult.RecoveryBets = 1;
            }
            else
            {
                betResult.RecoveryBets = prevResultCum.RecoveryBets + 1;
            }

            // This multiplier is the one CalcBet reads from the last result for the next stake. A
            // value of 0 at step 0 means the base stake is used.
            if (betResult.RecoveryNextCycle > 0) { betResult.FibonacciSequence = FifteenStepPlan[betResult.RecoveryNextCycle]; } else { betResult.FibonacciSequence = 0; }

            if (this.stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
            }

            // The new result becomes both the latest entry, which the next calculation reads as
            // previous state, and the current statistics.
            this.StakingProgress.BetResults.Add(betResult);
            this.StakingProgress.StakingStats = betResult;

            return betResult;
        }

        /// <summary>
        /// Toggles bet logging on the current args, so ResetStaking must have set them.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            this.stakingPlanArgs.RecordBets = recordbets;
        }

        static readonly AsyncLock _mutex = new AsyncLock();
    }
    /// <summary>
    /// Settings read by the plan on every call. ChangeSettings replaces them, except for
    /// StartingBalance.
    /// </summary>
    public class Fibonacci15StepStakeArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }

        public double InitialStake { get; set; }

        public double StartingBalance { get; set; }

        /// <summary>
        /// Step at which a further loss triggers Action and resets the step to 0.
        /// </summary>
        public int Cycles { get; set; }

        public StakingAction Action { get; set; }

        public bool RecordBets { get; set; }

        /// <summary>
        /// When set, progress is saved after every UpdateResult.
        /// </summary>
        public bool PersistStaking { get; set; }

        /// <summary>
        /// When set, any win clears the deficit and returns the step to 0.
        /// </summary>
        public bool RevertAfterWin { get; set; }
    }
}
