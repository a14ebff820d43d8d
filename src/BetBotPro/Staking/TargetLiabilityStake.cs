/*
 * Sizes Betfair bets so that a target total stake T is spread over one or more selections, then
 * keeps a running profit and balance record for one system. ResetStaking must run first: it loads
 * saved progress or starts a new record whose first bet and first result are placeholder rows that
 * later calculations build on. CalcBet solves a linear system for lay stakes and adds each leg
 * that has a BetId to BetsPlaced. UpdateResult, under a lock shared by all instances, turns
 * settled orders into a BetResult chained from the previous row, replays later rows when an
 * earlier one changes, and can save the progress.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    /// <summary>
    /// Staking plan whose lay stakes across n selections add up to TargetLiabilityStake_Stake and
    /// give the same net loss whichever selection wins.
    /// </summary>
    public class TargetLiabilityStake : IStakingPlan
    {
        /// <summary>
        /// Called by CalculateResult with the SystemIndex and the new balance after every result,
        /// so it must be set before any result is processed.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        private string instanceName { get; set; }

        /// <summary>
        /// Holds the BetsPlaced and BetResults lists; after ResetStaking each starts with a
        /// placeholder row that CalcBet and CalculateResult read through LastOrDefault.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private TargetLiabilityStakeArgs stakingPlanArgs { get; set; }

        /// <summary>
        /// Static, so one lock serializes UpdateResult across every instance of this class, not
        /// just per system.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// stakingPlanArgs and StakingProgress stay null until ResetStaking runs, so it must be
        /// called before CalcBet, UpdateResult or RecordBets.
        /// </summary>
        public TargetLiabilityStake(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            stakingPlanArgs = args as TargetLiabilityStakeArgs;

            // can clear history
            if (clearHistory)
            {
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);
            // Saved progress that already belongs to this plan is kept as loaded, including its
            // balance, so StartingBalance only takes effect when a new record is created here.
            if (StakingProgress.StakingPlanName != nameof(TargetLiabilityStake))
            {
                //new StakingProgress so create initial results of 0's
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = nameof(TargetLiabilityStake);

                // Placeholder bet with BetNo 0, so CalcBet numbers the first real bet 1 from
                // lastBetCalc.BetNo + 1.
                BetCalc betCalc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(betCalc);
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, $"Reset Fixed Liability Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : Liability={stakingPlanArgs.TargetLiabilityStake_Stake} : startingBalance={stakingPlanArgs.StartingBalance}"
                        , "Staking");
                    NLog.Log(global::NLog.LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // Placeholder result carrying the starting balance, so the first CalculateResult
                // can chain PLCum, Balance, BalanceMin, BalanceMax and the win/loss counts from
                // it.
                BetResult betResult = new BetResult
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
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
                    ToRecoverInCycle = 0
                };
                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(betResult);
                StakingProgress.StakingStats = betResult;
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
                }
            }
        }

        /// <summary>
        /// Replaces the arguments without touching StakingProgress: a new target applies from the
        /// next CalcBet, and a new StartingBalance does not change the current balance.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            stakingPlanArgs = args as TargetLiabilityStakeArgs;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, $"ChangeSettings Fixed Liability Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : Liability={stakingPlanArgs.TargetLiabilityStake_Stake} : startingBalance={stakingPlanArgs.StartingBalance}", "Staking");
            }
        }

        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> betCalcList = new List<BetCalc>();

            // All staking plans need a first dummy bet and result!
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                // Returns an empty list, rather than a skip entry, when the placeholder lists have
                // not been built.
                return betCalcList;
            }

            // While StopAllBets is set, a single zero-size entry with no BetId is returned and
            // nothing is added to BetsPlaced.
            if (StakingProgress.StopAllBets)
            {
                BetCalc betCalcSkipped = new BetCalc();
                betCalcSkipped.InstanceName = instanceName;
                betCalcSkipped.StakingPlan = StakingProgress.StakingPlanName;
                betCalcSkipped.BaseSize = 0;
                betCalcSkipped.RecoverySize = 0;
                betCalcSkipped.BetCalcInfo = "Stop All Bets";
                betCalcList.Add(betCalcSkipped);
                return betCalcList;
            }

            BetCalc lastBetCalc = StakingProgress.BetsPlaced.LastOrDefault();
            BetResult lastBetResult = StakingProgress.BetResults.LastOrDefault();
            // First throws on an empty list; the side, commission and tax of the first bet are
            // used for every leg.
            BetToPlace firstBetToCalc = betsToCalc.First();
            Side betSide = firstBetToCalc.Side;
            double smallestBetSize = double.MaxValue;
            // All legs of a dutch bet share one BetNo.
            int betNo = lastBetCalc.BetNo + 1;

            int n = betsToCalc.Count;
            Matrix<double> unknownMatrixStakes = null;

            // Unknowns are the n stakes s and a common net loss L. Row r reads price_r * s_r - L =
            // T and the last row reads the sum of all s = T. Example with prices 2 and 4 and T =
            // 10: s0 = 6.67, s1 = 3.33, L = 3.33. If selection 0 wins, the loss is 6.67 minus 3.33
            // won, and if selection 1 wins it is 10 minus 6.67; both come to 3.33. With one bet at
            // price P, s = T and L = T(P - 1).
            if (betSide == Side.LAY)
            {
                int nplus1 = n + 1;
                double[,] arrayA = new double[nplus1, nplus1];
                double[,] arrayB = new double[nplus1, 1];

                for (int r = 0; r < nplus1; r++)
                {
                    // Every equation, including the stake-sum row, has the same right-hand side T.
                    arrayB[r, 0] = stakingPlanArgs.TargetLiabilityStake_Stake;
                    for (int c = 0; c < nplus1; c++)
                    {
                        if (r == n && c == n)
                        {
                            arrayA[r, c] = 0;
                        }
                        else if (r == n)
                        {
                            arrayA[r, c] = 1;
                        }
                        else if (c == n)
                        {
                            arrayA[r, c] = -1;
                        }
                        else if (c == r)
                        {
                            arrayA[r, c] = betsToCalc[r].PriceForStakingCalcs;
                        }
                        else
                        {
                            arrayA[r, c] = 0;
                        }
                    }
                }
                var matrixA = DenseMatrix.OfArray(arrayA);
                // The solution vector has n + 1 rows; only the first n, the stakes, are read
                // below, and L is not stored on any bet.
                var matrixAinverse = matrixA.Inverse();
                var matrixB = DenseMatrix.OfArray(arrayB);

                // Multiply the inverse matrix by the target vector to get the stakes.
                unknownMatrixStakes = matrixAinverse.Multiply(matrixB);
            }
            else
            {
                // Initialise a zero array
                MathNet.Numerics.LinearAlgebra.Matrix<double> zeroArray = DenseMatrix.OfArray(new double[n, 1]);
                // For any side other than LAY every stake is zero, so smallestBetSize becomes 0
                // and the result is replaced by the minimum-stake skip entry.
                unknownMatrixStakes = DenseMatrix.OfArray(zeroArray.ToArray());
            }

            // Create BetCalc Array
            for (int r = 0; r < n; r++)
            {
                BetCalc betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BetId = betsToCalc[r].BetId;
                betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                if (n > 1)
                {
                    betCalc.BetCalcInfo = "OK - Dutch Bet";
                }
                else
                {
                    betCalc.BetCalcInfo = "OK - Single Bet";
                }
                betCalc.Side = betSide;
                betCalc.BasePrice = betsToCalc[r].PriceForStakingCalcs;
                betCalc.Commission = firstBetToCalc.Commission.GetValueOrDefault(0);
                betCalc.AusTax = firstBetToCalc.AusTax.GetValueOrDefault(0);
                // CalcBasedOn records which result row was the latest when this stake was worked
                // out.
                betCalc.CalcBasedOn = lastBetResult.BetNo;
                betCalc.BetNo = betNo;

                if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                {
                    betCalc.BaseSize = unknownMatrixStakes[r, 0];
                    betCalc.RecoverySize = 0;
                }
                else
                {
                    betCalc.BaseSize = unknownMatrixStakes[r, 0];
                    betCalc.RecoverySize = 0;
                }
                // Tracks the smallest TotalSize over all legs for the minimum check after the
                // loop.
                if (betCalc.TotalSize < smallestBetSize)
                {
                    smallestBetSize = betCalc.TotalSize;
                }
                betCalc.RecoveryIfBetWins = 0;
                betCalcList.Add(betCalc);

                // Only legs with a BetId go into BetsPlaced, where CalculateResult later finds
                // them by that id.
                if (betCalc.BetId != null)
                {
                    betCalc.BetId = betsToCalc[r].BetId;
                    StakingProgress.BetsPlaced.Add(betCalc);
                    if (stakingPlanArgs.RecordBets)
                    {
                        NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + betCalc.ToString(), "Staking");
                    }
                }
            }

            // If any leg is under 0.01 the whole set is replaced by one skip entry; legs already
            // appended to BetsPlaced above remain there.
            if (smallestBetSize < 0.01)
            {
                betCalcList.Clear();
                BetCalc betCalcSkipped = new BetCalc();
                betCalcSkipped.InstanceName = instanceName;
                betCalcSkipped.StakingPlan = StakingProgress.StakingPlanName;
                betCalcSkipped.BaseSize = 0;
                betCalcSkipped.RecoverySize = 0;
                betCalcSkipped.BetCalcInfo = "Minimum Stake less than 0.01";
                betCalcList.Add(betCalcSkipped);
            }

            return betCalcList;
        }


        /// <summary>
        /// Returns the BetResult for the given settled orders, or null when CalculateResult cannot
        /// match their first BetId to a placed bet.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();

            using (await _mutex.LockAsync()) // race may use this function
            {
                // Matches an existing row either by its own BetId or by any BetId in its stored
                // settled orders, using only the first order passed in.
                int index = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));
                if (index > -1)
                {
                    // first copy the rows before, but not including this row
                    List<BetResult> betResultsCopy = StakingProgress.BetResults.ToList();
                    // Rows from the match onward are rebuilt in order because each CalculateResult
                    // appends a row chained from the current last one. Example: for rows dummy,
                    // r1, r2, r3 with r2 updated, dummy and r1 are kept, r2 is recomputed from the
                    // new orders, then r3 is recomputed on top of it.
                    StakingProgress.BetResults.Clear();
                    for (int i = 0; i < betResultsCopy.Count; i++)
                    {
                        if (i < index)
                        {
                            StakingProgress.BetResults.Add(betResultsCopy[i]);
                        }
                        else if (i == index)
                        {
                            // this row is an update, so we need to redo the data (as could be a race update or user can change betStatus)
                            NLog.Log(global::NLog.LogLevel.Info, $"Recalculating Staking Plan...", "Staking");
                            // This recomputed row, built from the new orders and commission, is
                            // the one returned to the caller.
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > index)
                        {
                            // subsequent races so just recalc result, dont insert into collections - order is very important here
                            NLog.Log(global::NLog.LogLevel.Info, $"Recalculating Staking Plan...", "Staking");
                            // Replays a later row from the orders and commission it stored, so its
                            // cumulative values follow the corrected row before it.
                            CalculateResult(betResultsCopy[i].ClearedOrderSummaryList, betResultsCopy[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    //insert new result
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // Save staking results 
                if (stakingPlanArgs.PersistStaking)
                {
                    // Saving happens inside the lock, so the stored progress includes the whole
                    // replay.
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }

            return betResult;
        }

        /// <summary>
        /// Builds one result row from the settled orders of one bet or dutch, appends it to
        /// BetResults and makes it StakingStats.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            // Calc ProfitLoss          
            double profitLoss = clearedOrderSummaryList.Sum(o => o.Profit);

            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();
            int index = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            // When the first order's BetId is not in BetsPlaced, no row is appended and the caller
            // receives null.
            if (index == -1)
            {
                return null;
            }

            // this is the betfair style commission, deducted from winning bets only
            double commission = 0;
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && profitLoss > 0)
            {
                // The market's total deduction is shared in proportion to this result's winning
                // profit. Example: winning profit 20 of a market WinningProfitOnly of 50 with
                // TotalDeductionAmount 2.5 gives commission 1. It applies only when the summed
                // profit is positive.
                commission = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            BetResult betResultLast = StakingProgress.BetResults.LastOrDefault();

            BetResult betResult = new BetResult();
            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;
            betResult.InstanceName = instanceName;
            betResult.StakingPlan = StakingProgress.StakingPlanName;
            betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            betResult.BetNo = StakingProgress.BetsPlaced[index].BetNo;
            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            betResult.PL = profitLoss;
            // A profit of exactly zero is labelled W, though the counters below treat it as
            // neither a win nor a loss.
            betResult.Result = profitLoss < 0 ? "L" : "W";
            betResult.PLComm = profitLoss - commission;
            // Cumulative P/L and balance continue from the current last row, which is why rows
            // must be recalculated in order.
            betResult.PLCum = betResultLast.PLCum + betResult.PLComm;
            betResult.Balance = betResultLast.Balance + betResult.PLComm;
            // The wallet callback sees each new balance, replayed rows included.
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);
            // Running minimum and maximum balance carried forward from the previous row.
            betResult.BalanceMin = betResult.Balance < betResultLast.BalanceMin ? betResult.Balance : betResultLast.BalanceMin;
            betResult.BalanceMax = betResult.Balance > betResultLast.BalanceMax ? betResult.Balance : betResultLast.BalanceMax;

            // On a win, Recovered is RecoverySize / TotalSize of the matched bet times PLComm;
            // CalcBet here always sets RecoverySize to 0, so this is zero whenever TotalSize is
            // nonzero.
            if (profitLoss > 0)
            {
                betResult.Wins = betResultLast.Wins + 1;
                betResult.Losses = betResultLast.Losses;
                betResult.WinsConsec = betResultLast.WinsConsec + 1;
                betResult.LossesConsec = 0;
                if (!StakingProgress.StopAllBets)
                {
                    betResult.RecoveryAction = StakingAction.NOACTION; //if a win then no conditions - they all reset if lose
                }
                //this is the recovery made in this last win bet (if none recovery = 0)
                betResult.Recovered = (StakingProgress.BetsPlaced[index].RecoverySize / StakingProgress.BetsPlaced[index].TotalSize) * betResult.PLComm;

            }
            else if (profitLoss < 0)
            {
                betResult.Wins = betResultLast.Wins;
                betResult.Losses = betResultLast.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = betResultLast.LossesConsec + 1;
            }
            else
            {
                // A zero result keeps all counters and consecutive streaks unchanged.
                betResult.Wins = betResultLast.Wins;
                betResult.Losses = betResultLast.Losses;
                betResult.WinsConsec = betResultLast.WinsConsec;
                betResult.LossesConsec = betResultLast.LossesConsec;
                betResult.Recovered = 0;
            }
            betResult.Timestamp = DateTime.Now;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
            }

            // Appending to the end is what UpdateResult relies on when it rebuilds the list row by
            // row.
            StakingProgress.BetResults.Add(betResult);

            StakingProgress.StakingStats = betResult;
            return betResult;
        }

        /// <summary>
        /// Changes only the logging flag on the current arguments, which ResetStaking or
        /// ChangeSettings must already have set.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings for one system; SystemIndex keys the saved progress and fills SystemName on every
    /// row.
    /// </summary>
    public class TargetLiabilityStakeArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        /// <summary>
        /// The target T: the sum of the lay stakes CalcBet solves for and the right-hand side of
        /// every equation.
        /// </summary>
        public double TargetLiabilityStake_Stake { get; set; }
        public double StartingBalance { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }
    }
}
