/*
 * Implements an accumulator staking plan. Winnings are re-staked through a cycle of WinnerBets
 * bets, and a separate recovery stake after a loss spreads the running total still owed over
 * MinimumOdds^WinnerBets - 1. ResetStaking loads or seeds the per-system StakingProgress. CalcBet
 * sizes the next batch of bets from the latest settled BetResult and records them in BetsPlaced.
 * UpdateResult turns cleared orders into a new BetResult chained from the previous one, then
 * persists the progress. ResetStaking must run first, because every other member reads
 * stakingPlanArgs and StakingProgress.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;
using System.Linq;

namespace BetBotPro.Staking
{
    /*
            Warning!
            As a one-off, created staking plan argument in this code, for args object
            The normal procedure is in enums.cs - to set the StakingArg and StakingPlanArgs
            */
    public class AccumulatorStake : IStakingPlan
    {
        /// <summary>
        /// Called from CalculateResult with the system index and the new balance after every
        /// settled result, including replayed ones. It must be assigned before any result is
        /// settled, since it is invoked without a null check.
        /// </summary>
        public System.Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        private string instanceName { get; set; }
        /// <summary>
        /// Holds BetsPlaced (the sized bets) and BetResults (settled results, each derived from the
        /// one before it). Both lists start with a seed entry with BetNo 0.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        /// <summary>
        /// Loads, saves and deletes StakingProgress keyed by SystemIndex, scoped to the instance
        /// name passed to the constructor.
        /// </summary>
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        /// <summary>
        /// Set by ResetStaking and replaced by ChangeSettings. Every calculation reads its odds,
        /// cycle length and stake settings.
        /// </summary>
        private AccumulatorStakeArgs stakingPlanArgs { get; set; }
        public AccumulatorStake(string instance)
        {
            this.instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// Brings StakingProgress to a usable state for the system index in args. Any saved
        /// progress whose plan name is not this plan's is replaced with a fresh seeded history.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // args must be an AccumulatorStakeArgs. Otherwise the cast gives null and the
            // SystemIndex reads below throw.
            stakingPlanArgs = args as AccumulatorStakeArgs;

            if (clearHistory)
            {
                // Clearing the saved history first makes the Load below come back without this
                // plan's name, so the seeding branch runs.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);
            // Progress saved under another plan name is not reused. It is discarded and reseeded.
            if (StakingProgress.StakingPlanName != "AccumulatorStake")
            {
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = "AccumulatorStake";
                // Seed calc with BetNo 0, so the first CalcBet numbers its bets 1 via
                // lastBetCalc.BetNo + 1.
                var betCalc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                // Seeding BetsPlaced and BetResults with one entry each keeps LastOrDefault in
                // CalcBet and CalculateResult from returning null.
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(betCalc);
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(NLog.LogLevel.Info, $"Reset Accumulator Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : InitialStake={stakingPlanArgs.AccumulatorStake_InitialStake} : WinnerBets={stakingPlanArgs.AccumulatorStake_WinnerBets} : MinimumOdds={stakingPlanArgs.AccumulatorStake_MinimumOdds} : AdjustLastWinnerBet={stakingPlanArgs.AccumulatorStake_AdjustLastWinnerBet} : ProfitOnly={stakingPlanArgs.AccumulatorStake_ProfitOnly} : startingBalance={stakingPlanArgs.StartingBalance}", "Staking");
                    NLog.Log(NLog.LogLevel.Info, $"{betCalc}", "Staking");
                }

                // Seed result starting the chain. The balance and its min and max begin at
                // StartingBalance, and AcummSequence 1 makes the first CalcBet use the initial
                // stake.
                var betResult = new BetResult
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    PL = 0d,
                    PLComm = 0d,
                    PLCum = 0d,
                    Balance = stakingPlanArgs.StartingBalance,
                    BalanceMin = stakingPlanArgs.StartingBalance,
                    BalanceMax = stakingPlanArgs.StartingBalance,
                    Wins = 0,
                    Losses = 0,
                    WinsConsec = 0,
                    LossesConsec = 0,
                    BetNo = 0,
                    Timestamp = System.DateTime.Now,
                    BetId = "ResetStaking",
                    RecoveryNextCycle = 0,
                    RecoveryAction = StakingAction.NOACTION,
                    Recovered = 0,
                    ToRecoverTotal = 0,
                    ToRecoverInCycle = 0,
                    RecoveryBets = 0,
                    AcummSequence = 1d,
                };
                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(betResult);
                // StakingStats mirrors the latest BetResult, and CalculateResult updates it the
                // same way.
                StakingProgress.StakingStats = betResult;
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(NLog.LogLevel.Info, $"{betResult}", "Staking");
                }
            }
        }

        /// <summary>
        /// Swaps in new settings but always keeps the starting balance from the settings already
        /// held. ResetStaking must have run before this, so that the previous args and
        /// StakingProgress exist.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            // The previous args are kept only to read their StartingBalance, which is copied back
            // into the new object.
            AccumulatorStakeArgs keepStartingBalance = stakingPlanArgs;
            stakingPlanArgs = args as AccumulatorStakeArgs;
            // Any change in starting balance is refused: the old value is kept, and the latest
            // balance and its min and max are reset to it while no bet has settled.
            if (System.Math.Abs(keepStartingBalance.StartingBalance - stakingPlanArgs.StartingBalance) > 0)
            {
                stakingPlanArgs.StartingBalance = keepStartingBalance.StartingBalance;
                // A count of 1 means only the ResetStaking seed exists.
                if (StakingProgress.BetResults.Count == 1)
                {
                    StakingProgress.BetResults.Last().Balance = keepStartingBalance.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = keepStartingBalance.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = keepStartingBalance.StartingBalance;
                }
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(NLog.LogLevel.Info, $"ChangeSettings Accumulator Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : InitialStake={stakingPlanArgs.AccumulatorStake_InitialStake} : WinnerBets={stakingPlanArgs.AccumulatorStake_WinnerBets} : MinimumOdds={stakingPlanArgs.AccumulatorStake_MinimumOdds} : AdjustLastWinnerBet={stakingPlanArgs.AccumulatorStake_AdjustLastWinnerBet} : ProfitOnly={stakingPlanArgs.AccumulatorStake_ProfitOnly} : startingBalance={stakingPlanArgs.StartingBalance}", "Staking");
            }
        }

        /// <summary>
        /// Sizes every bet in betsToCalc from the last placed calc and the last settled result.
        /// Each sized bet with a BetId is appended to BetsPlaced so CalculateResult can match it
        /// later. An empty list means no progress exists. A single zero-size entry signals a stop
        /// or a stake too small to place.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> betCalcList = new List<BetCalc>();

            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return betCalcList;
            }

            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return betCalcList;
            }

            // While StopAllBets is set, no sizing happens and nothing is added to BetsPlaced.
            if (StakingProgress.StopAllBets)
            {
                BetCalc stat = new BetCalc();
                stat.InstanceName = instanceName;
                stat.StakingPlan = StakingProgress.StakingPlanName;
                stat.BaseSize = 0;
                stat.RecoverySize = 0;
                stat.BetCalcInfo = "Stop All Bets";
                betCalcList.Add(stat);
            }
            else
            {
                // Both reads rely on the seed entries from ResetStaking, so neither is null here.
                BetCalc lastBetCalc = StakingProgress.BetsPlaced.LastOrDefault();
                BetResult lastBetResult = StakingProgress.BetResults.LastOrDefault();
                // Side, Commission and AusTax are taken from the first bet only and applied to
                // every bet in the batch. betsToCalc must not be empty, because First throws on an
                // empty list.
                BetToPlace betToPlace = betsToCalc.First();
                Side side = betToPlace.Side;
                int calcOrderCount = betsToCalc.Count;

                Matrix<double> stakes = null;

                /* FIRST
                * Recovery stakes based on the total still to recover
                * */
                double calcForAcum = 0;
                // Recovery is sized only right after a losing result. After a win, calcForAcum
                // stays 0 even if ToRecoverTotal is still negative.
                if (lastBetResult.PL < 0)
                {
                    // Spreads the amount owed across a full winning cycle. For example,
                    // ToRecoverTotal -10, MinimumOdds 2 and WinnerBets 3 give 10 / (2^3 - 1) =
                    // 10/7, about 1.43 per bet.
                    calcForAcum = -lastBetResult.ToRecoverTotal / (System.Math.Pow(stakingPlanArgs.AccumulatorStake_MinimumOdds, stakingPlanArgs.AccumulatorStake_WinnerBets) - 1);
                }

                // Both sides build the same column: one row per bet, every row holding
                // calcForAcum. For a [n,1] array, Length is n, so the loop fills each row once.
                if (side == Side.LAY)
                {
                    double l = calcForAcum;
                    double[,] array = new double[calcOrderCount, 1];
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i, 0] = l;
                    }
                    stakes = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(array);
                }
                else
                {
                    double l = calcForAcum;
                    double[,] array = new double[calcOrderCount, 1];
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i, 0] = l;
                    }
                    stakes = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(array);
                }
                // end of First block

                if (stakes == null)
                {
                    BetCalc stat = new BetCalc();
                    stat.InstanceName = instanceName;
                    stat.StakingPlan = StakingProgress.StakingPlanName;
                    stat.BaseSize = 0;
                    stat.RecoverySize = 0;
                    stat.BetCalcInfo = "Stakes null";
                    betCalcList.Add(stat);
                    return betCalcList;
                }
                else
                {
                    /* START Of Second BLOCK */
                    double minTotalSize = double.MaxValue;
                    // Every bet in one batch gets the same BetNo, one above the last placed calc.
                    int lastBetNo = lastBetCalc.BetNo + 1;

                    for (int i = 0; i < calcOrderCount; i++)
                    {
                        BetCalc betCalc = new BetCalc();
                        betCalc.InstanceName = instanceName;
                        betCalc.StakingPlan = StakingProgress.StakingPlanName;
                        betCalc.BetId = betsToCalc[i].BetId;
                        betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                        if (calcOrderCount > 1)
                        {
                            betCalc.BetCalcInfo = "OK - Dutch Bet";
                        }
                        else
                        {
                            betCalc.BetCalcInfo = "OK - Single Bet";
                        }
                        betCalc.Side = side;
                        // BasePrice is used as the divisor (price - 1) in the last-bet adjustment
                        // below. A price of 1 there would divide by zero.
                        betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                        betCalc.Commission = betToPlace.Commission ?? 0;
                        betCalc.AusTax = betToPlace.AusTax ?? 0;
                        // CalcBasedOn records which settled result the sizing was derived from.
                        betCalc.CalcBasedOn = lastBetResult.BetNo;
                        betCalc.BetNo = lastBetNo;
                        // This branch and the else branch pick BaseSize by the position in the
                        // cycle. They differ in the last-bet test and in the fallback for a
                        // near-zero carry.
                        if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                        {
                            // AcummSequence and WinnerBets are doubles, so equality uses a 0.001
                            // tolerance. Sequence 1 is the first bet of a cycle and uses the flat
                            // initial stake.
                            if (System.Math.Abs(lastBetResult.AcummSequence - 1) < 0.001)
                            {
                                betCalc.BaseSize = stakingPlanArgs.AccumulatorStake_InitialStake;
                            }
                            else if (System.Math.Abs(lastBetResult.AcummSequence - stakingPlanArgs.AccumulatorStake_WinnerBets) < 0.001)
                            {
                                // This is the last bet of the cycle (sequence equals WinnerBets).
                                // Without adjustment, it simply re-stakes the carried amount like
                                // the middle bets.
                                if (!stakingPlanArgs.AccumulatorStake_AdjustLastWinnerBet)
                                {
                                    betCalc.BaseSize = lastBetResult.AcummToRecover;
                                }
                                else if (System.Math.Pow(stakingPlanArgs.AccumulatorStake_MinimumOdds, stakingPlanArgs.AccumulatorStake_WinnerBets) - 1 - lastBetResult.AcummToRecover <= 0)
								{
                                    // Here the fallback applies when MinimumOdds^WinnerBets - 1 is
                                    // not above AcummToRecover.
                                    betCalc.BaseSize = stakingPlanArgs.AccumulatorStake_InitialStake;
                                }
								else
								{
                                    // Same target as the no-commission path: InitialStake times
                                    // (odds^n - 1), less what is already carried, spread over
                                    // BasePrice - 1.
                                    betCalc.BaseSize = ((stakingPlanArgs.AccumulatorStake_InitialStake * (
                                        System.Math.Pow(stakingPlanArgs.AccumulatorStake_MinimumOdds, stakingPlanArgs.AccumulatorStake_WinnerBets) - 1) - lastBetResult.AcummToRecover) / (betCalc.BasePrice - 1));

                                }
                            }
                            else
                            {
                                // A middle bet re-stakes what the previous win produced, as set in
                                // CalculateResult.
                                betCalc.BaseSize = lastBetResult.AcummToRecover;
                                // A near-zero carry, such as after a zero-profit settle with
                                // ProfitOnly, falls back to the initial stake on this path only.
                                if (betCalc.BaseSize < 0.001)
                                {
                                    betCalc.BaseSize = stakingPlanArgs.AccumulatorStake_InitialStake;
                                }
                            }

                            // The recovery stake sits on top of BaseSize and comes from the column
                            // built above.
                            betCalc.RecoverySize = stakes[i, 0];
                        }
                        else
                        {
                            // With no commission or tax, the same cycle positions are handled. The
                            // last-bet test here does scale by InitialStake.
                            if (System.Math.Abs(lastBetResult.AcummSequence - 1) < 0.001)
                            {
                                betCalc.BaseSize = stakingPlanArgs.AccumulatorStake_InitialStake;
                            }
                            else if (System.Math.Abs(lastBetResult.AcummSequence - stakingPlanArgs.AccumulatorStake_WinnerBets) < 0.001)
                            {
                                if (!stakingPlanArgs.AccumulatorStake_AdjustLastWinnerBet)
                                {
                                    // With adjustment off, the final bet carries forward like any
                                    // middle bet.
                                    betCalc.BaseSize = lastBetResult.AcummToRecover;
                                }
                                else
								{
                                    var a = stakingPlanArgs.AccumulatorStake_InitialStake * (System.Math.Pow(stakingPlanArgs.AccumulatorStake_MinimumOdds, stakingPlanArgs.AccumulatorStake_WinnerBets) - 1) - lastBetResult.AcummToRecover;
                                    // When the carry already reaches the cycle target, the stake
                                    // drops back to the initial stake instead of going zero or
                                    // negative.
                                    if (a <= 0)
                                    {
                                        betCalc.BaseSize = stakingPlanArgs.AccumulatorStake_InitialStake;
                                    }
                                    else
									{
                                        // The target is scaled by InitialStake and divided by the
                                        // price minus one. For example, InitialStake 1, odds 2, n 3
                                        // and AcummToRecover 4 give a = 3, and at price 3 the stake
                                        // is 1.5.
                                        betCalc.BaseSize = a / (betCalc.BasePrice - 1);
                                    }
                                }
                            }
                            else
                            {
                                // Here a zero carry is staked as is, which the minimum-size check
                                // after the loop then catches.
                                betCalc.BaseSize = lastBetResult.AcummToRecover;
                            }

                            betCalc.RecoverySize = stakes[i, 0];
                        }

                        // The smallest TotalSize in the batch decides the minimum-stake check
                        // after the loop.
                        if (betCalc.TotalSize < minTotalSize)
                        {
                            minTotalSize = betCalc.TotalSize;
                        }

                        // Every bet in the batch reports the same recovery amount worked out
                        // before the loop.
                        betCalc.RecoveryIfBetWins = calcForAcum;
                        betCalcList.Add(betCalc);
                        // Bets without a BetId are returned but not recorded, so CalculateResult
                        // could never match them.
                        if (betCalc.BetId != null)
                        {
                            betCalc.BetId = betsToCalc[i].BetId;
                            StakingProgress.BetsPlaced.Add(betCalc);
                            if (stakingPlanArgs.RecordBets)
                            {
                                NLog.Log(NLog.LogLevel.Info, $"BetPlaced: {betCalc}", "Staking");
                            }
                        }
                    }

                    // If any bet in the batch totals under 0.01, the whole batch is replaced by
                    // one zero-size entry. Calcs already appended to BetsPlaced in the loop stay
                    // there.
                    if (minTotalSize < 0.01)
                    {
                        betCalcList.Clear();
                        BetCalc stat = new BetCalc();
                        stat.InstanceName = instanceName;
                        stat.StakingPlan = StakingProgress.StakingPlanName;
                        stat.BaseSize = 0;
                        stat.RecoverySize = 0;
                        stat.BetCalcInfo = "Minimum Stake less than 0.01";
                        betCalcList.Add(stat);
                    }
                }

            } // end of Stop All Bets
            return betCalcList;
        }

        /// <summary>
        /// Static, so it serializes UpdateResult across all AccumulatorStake instances in the
        /// process, not just this one.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// Settles one batch of cleared orders under the shared lock. If the batch is already
        /// recorded, that result is recomputed and every later result is replayed, because each
        /// BetResult builds on the one before it. Otherwise a new result is appended. The returned
        /// value is null when no placed calc matches.
        /// </summary>
        public async System.Threading.Tasks.Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            var betResult = new BetResult();
            using (await _mutex.LockAsync())
            {
                // A result matches when its own BetId equals the first cleared BetId, or when its
                // stored cleared orders contain that BetId. This covers multi-bet results, whose
                // BetId is not set.
                int indexBetResultFound = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));
                if (indexBetResultFound > -1)
                {
                    // A copy is taken because BetResults is cleared and rebuilt in order, and
                    // CalculateResult always chains from BetResults.Last().
                    var betResultsTemp = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();
                    for (int i = 0; i < betResultsTemp.Count; i++)
                    {
                        if (i < indexBetResultFound)
                        {
                            StakingProgress.BetResults.Add(betResultsTemp[i]);
                        }
                        else if (i == indexBetResultFound)
                        {
                            NLog.Log(NLog.LogLevel.Info, $"Recalculating Staking Plan...", "Staking");
                            // The value returned is the recomputed result at the matched position,
                            // not the last result after the replay.
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > indexBetResultFound)
                        {
                            NLog.Log(NLog.LogLevel.Info, $"Recalculating Staking Plan...", "Staking");
                            // The later results are replayed from their own stored orders and
                            // commission, so cumulative fields such as PLCum, Balance and
                            // ToRecoverTotal are rebuilt. Any entry whose calc no longer matches
                            // is dropped, and the wallet action fires again for each replayed
                            // result.
                            CalculateResult(betResultsTemp[i].ClearedOrderSummaryList, betResultsTemp[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                /* Saving Progress */
                if (stakingPlanArgs.PersistStaking)
                {
                    // Saved only when PersistStaking is set, and still inside the lock, so no
                    // other update interleaves with the write.
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);// Save in the database
                }
            }

            return betResult;
        }

        /// <summary>
        /// Builds the next BetResult from a batch of cleared orders and the last result, then
        /// appends it. The calc is matched through the first order's BetId, and null is returned
        /// when no placed calc matches.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            // Profit is summed over every order in the batch, so offsetting bets net out into one
            // result.
            double PLFromBet = clearedOrderSummaryList.Sum(o => o.Profit);
            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();
            int indexBetCalc = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);

            if (indexBetCalc == -1)
            {
                /* Can't stake without a matching calc */
                return null;
            }
            else
            {
                double commissionAmount = 0;

                // Commission applies only to a net-winning batch. The market's total deduction is
                // apportioned by this batch's share of the winning profit. For example, winning
                // profits 10, WinningProfitOnly 40 and TotalDeductionAmount 2 give 0.5.
                if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0
                    && PLFromBet > 0)
                {
                    /* If Winnings Only Set - Commission only applies on Winners
                    and is deducted on Commission calculations based on totals
                    */
                    commissionAmount = clearedOrderSummaryList.Where(x => x.Profit > 0)
                        .Sum(o => o.Profit) / marketCommission.WinningProfitOnly
                        * marketCommission.TotalDeductionAmount;
                }

                // The last result is never null here because ResetStaking seeds the list.
                var lastBetResult = StakingProgress.BetResults.LastOrDefault();

                var betResult = new BetResult();
                betResult.ClearedOrderSummaryList = clearedOrderSummaryList;

                betResult.MarketCommission = marketCommission;

                /* Update Staking Plan for Current Bet */
                betResult.InstanceName = instanceName;
                betResult.StakingPlan = StakingProgress.StakingPlanName;
                betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
                // BetNo is taken from the matched calc, so a result lines up with the batch that
                // CalcBet numbered.
                betResult.BetNo = StakingProgress.BetsPlaced[indexBetCalc].BetNo;



                /* This Methodology assume ClearedOrderSummaryList contain bets and bets to Offset that were created in the same Calc batch */

                betResult.Side = cosFirst.Side;
                betResult.BetsInResult = clearedOrderSummaryList.Count;
                // Price, size and BetId are set only for a single-order batch. For multiple
                // orders, matching in UpdateResult relies on the stored order list.
                if (betResult.BetsInResult == 1)
                {
                    betResult.BetId = clearedOrderSummaryList[0].BetId;
                    betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                    betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
                }



                betResult.PL = PLFromBet;
                // A zero profit is labelled "W", although the counters below treat it as neither a
                // win nor a loss.
                betResult.Result = PLFromBet < 0 ? "L" : "W";
                betResult.PLComm = PLFromBet - commissionAmount;

                // PLCum and Balance use the after-commission figure, while ToRecoverTotal below
                // uses the raw PL.
                betResult.PLCum = lastBetResult.PLCum + betResult.PLComm;
                betResult.Balance = lastBetResult.Balance + betResult.PLComm;
                UpdateAndSaveSimWalletAction.Invoke(stakingPlanArgs.SystemIndex, betResult.Balance);
                // BalanceMin and BalanceMax are running extremes carried from the previous result.
                betResult.BalanceMin = betResult.Balance < lastBetResult.BalanceMin ? betResult.Balance : lastBetResult.BalanceMin;
                betResult.BalanceMax = betResult.Balance > lastBetResult.BalanceMax ? betResult.Balance : lastBetResult.BalanceMax;

                // A zero profit leaves Wins, Losses and both streaks as they were.
                if (PLFromBet > 0)
                {
                    betResult.Wins = lastBetResult.Wins + 1;
                    betResult.Losses = lastBetResult.Losses;
                    betResult.WinsConsec = lastBetResult.WinsConsec + 1;
                    betResult.LossesConsec = 0;
                    betResult.Recovered = betResult.PL;
                }
                else if (PLFromBet < 0)
                {
                    betResult.Wins = lastBetResult.Wins;
                    betResult.Losses = lastBetResult.Losses + 1;
                    betResult.WinsConsec = 0;
                    betResult.LossesConsec = lastBetResult.LossesConsec + 1;
                    betResult.Recovered = 0;
                }
                else
                {
                    betResult.Wins = lastBetResult.Wins;
                    betResult.Losses = lastBetResult.Losses;
                    betResult.WinsConsec = lastBetResult.WinsConsec;
                    betResult.LossesConsec = lastBetResult.LossesConsec;
                    betResult.Recovered = 0;
                }

                betResult.Timestamp = System.DateTime.Now;

                // The amount owed clears only once the winning streak reaches WinnerBets.
                // Otherwise every result is added, wins included. For example, losses of -5 and -3
                // give -8, and a later win of 2 gives -6.
                if (betResult.WinsConsec >= stakingPlanArgs.AccumulatorStake_WinnerBets)
                {
                    betResult.ToRecoverTotal = 0;
                }
                else
                {
                    betResult.ToRecoverTotal = lastBetResult.ToRecoverTotal + betResult.PL;
                }

                if (betResult.PL < 0)
                {
                    /* Reset cycle as soon as the bet is negative*/
                    betResult.AcummSequence = 1;
                }
                else if (lastBetResult.AcummSequence >= stakingPlanArgs.AccumulatorStake_WinnerBets)
                {
                    /* Reset cycle as soon as reaches number of accumulated bets*/
                    betResult.AcummSequence = 1;
                }
                else
                {
                    // Wins and zero-profit results advance the sequence. With WinnerBets 3, the
                    // sequence runs 1, 2, 3, then back to 1 after the third bet settles.
                    betResult.AcummSequence = lastBetResult.AcummSequence + 1;
                }

                // AcummToRecover is what CalcBet stakes on the next middle or last bet of the
                // cycle.
                if (betResult.AcummSequence <= 1)
                {
                    /* First Bet in Cycle - No Summation */
                    betResult.AcummToRecover = 0;
                }
                else if(stakingPlanArgs.AccumulatorStake_ProfitOnly)
				{
                    // With ProfitOnly, only the after-commission winnings ride. For example,
                    // staking 1 at 2.0 for a profit of 1 carries 1.
                    betResult.AcummToRecover = betResult.PLComm;
                }
                else
                {
                    // Otherwise the stake is added back, so the full return rides. In the same
                    // example, that carries 2. MatchedSize is set only for single-order results.
                    betResult.AcummToRecover = betResult.PLComm + betResult.MatchedSize;
                }

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(NLog.LogLevel.Info, $"{betResult}", "Staking");
                }
                // Appending makes this the last result, which the next CalcBet and CalculateResult
                // read.
                StakingProgress.BetResults.Add(betResult);
                StakingProgress.StakingStats = betResult;

                return betResult;
            }
        }

        /// <summary>
        /// Changes logging on the current settings object, so ResetStaking must have set it first.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings for one system. WinnerBets is the cycle length and the exponent on MinimumOdds. The
    /// cycle target in CalcBet is InitialStake times (MinimumOdds^WinnerBets - 1).
    /// </summary>
    public class AccumulatorStakeArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double StartingBalance { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }
        public double AccumulatorStake_InitialStake { get; set; }
        /// <summary>
        /// Held as a double and compared to AcummSequence with a 0.001 tolerance, so whole numbers
        /// are expected.
        /// </summary>
        public double AccumulatorStake_WinnerBets { get; set; }
        public double AccumulatorStake_MinimumOdds { get; set; }
        /// <summary>
        /// When set, the last bet of a cycle is sized to top the run up to the cycle target rather
        /// than re-staking the carry.
        /// </summary>
        public bool AccumulatorStake_AdjustLastWinnerBet { get; set; }
        /// <summary>
        /// Selects whether the carried amount is the winnings alone or the winnings plus the
        /// returned stake.
        /// </summary>
        public bool AccumulatorStake_ProfitOnly { get; set; }
	}
}
