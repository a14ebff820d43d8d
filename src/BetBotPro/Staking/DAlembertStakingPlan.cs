/*
 * Sizes stakes for a D'Alembert progression and settles results against a running balance, keyed
 * by a system index. ResetStaking must run first: it loads the saved StakingProgress or seeds a
 * new one with a BetNo 0 entry in each history, so later calls always find a previous bet and
 * result. CalcBet reads the last result's StakeMultiplier to size each leg and records legs that
 * carry a BetId in BetsPlaced. UpdateResult, under a lock shared by every instance, turns cleared
 * orders into a BetResult that moves the multiplier, balance and recovery totals, then saves the
 * progress if asked to.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    /// <summary>
    /// The unit stays fixed while the multiplier grows by one per losing result and shrinks by one
    /// per non-losing result, so each stake is a whole number of units.
    /// </summary>
    public class DAlembertStakingPlan : IStakingPlan
    {
        /// <summary>
        /// Static, so settlements from every plan instance in the process run one at a time, not
        /// just those of one instance.
        /// </summary>
        static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// Called during each settlement with the system index and the new balance; it must be set
        /// before UpdateResult runs, because CalculateResult calls it without a null check.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        private string instanceName { get; set; }
        /// <summary>
        /// Holds the BetsPlaced and BetResults histories plus the latest stats; CalcBet and
        /// CalculateResult both expect the last entry of each history to be present.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private DAlembertStakingPlanArgs stakingPlanArgs { get; set; }

        public DAlembertStakingPlan(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // The args must be a DAlembertStakingPlanArgs, since the as cast yields null for any
            // other type and SystemIndex is read straight after.
            stakingPlanArgs = args as DAlembertStakingPlanArgs;

            if (clearHistory)
            {
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }
            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // A stored progress made by another plan, or nothing stored at all, is replaced, so an
            // existing D'Alembert history for this system is kept unless clearHistory deleted it
            // first.
            if (StakingProgress.StakingPlanName != "DAlembertStakingPlan")
            {
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = "DAlembertStakingPlan";
                // The seed bet uses BetNo 0, so the first bet CalcBet numbers becomes BetNo 1.
                var betPlaced = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(betPlaced);

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, String.Format("Reset D'Alembert Staking Plan: instanceName={0} : systemName=System{1} : initialStake={2} : resetLimit={3} : startingBalance={4}"
                        , instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.InitialStake, stakingPlanArgs.ResetLimit, stakingPlanArgs.StartingBalance), "Staking");
                    NLog.Log(LogLevel.Info, betPlaced.ToString(), "Staking");
                }

                // This seed result supplies the first previous balance, the running totals and the
                // multiplier that CalcBet and CalculateResult build on.
                var betResult = new BetResult()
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
                    ToRecoverInCycle = 0,
                    RecoveryBets = 0
                };
                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(betResult);
                StakingProgress.StakingStats = betResult;
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
                }
            }
        }

        public void ChangeSettings(IStakingPlanArgs args)
        {
            // Needs a prior ResetStaking, because the old args are read for StartingBalance.
            var lastStakeArgs = stakingPlanArgs;
            stakingPlanArgs = args as DAlembertStakingPlanArgs;
            // StartingBalance is not taken from the new args; the previous value is kept and
            // written back to the last result while no bet has settled.
            if (Math.Abs(lastStakeArgs.StartingBalance - stakingPlanArgs.StartingBalance) > 0)
            {
                stakingPlanArgs.StartingBalance = lastStakeArgs.StartingBalance;
                // A count of one means only the seed result exists.
                if (StakingProgress.BetResults.Count == 1)
                {
                    StakingProgress.BetResults.Last().Balance = lastStakeArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = lastStakeArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = lastStakeArgs.StartingBalance;
                }
            }
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, String.Format("ChangeSettings D'Alembert Staking Plan: instanceName={0} : systemName=System{1} : initialStake={2} : percStake={3} : startingBalance={4}"
                        , instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.InitialStake, stakingPlanArgs.ResetLimit, stakingPlanArgs.StartingBalance), "Staking");
            }
        }

        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            var betsToPlace = new List<BetCalc>();
            // An uninitialised progress yields an empty list rather than a stake.
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return betsToPlace;
            }
            // When stopped, one zero-size entry explaining why is returned instead of real stakes.
            if (StakingProgress.StopAllBets)
            {
                var betToPlace1 = new BetCalc();
                betToPlace1.InstanceName = instanceName;
                betToPlace1.StakingPlan = StakingProgress.StakingPlanName;
                betToPlace1.BaseSize = 0;
                betToPlace1.RecoverySize = 0;
                betToPlace1.BetCalcInfo = "Stop All Bets";
                betsToPlace.Add(betToPlace1);
            }
            else
            {
                // find last bet placed
                var betSetPrevious = StakingProgress.BetsPlaced.LastOrDefault();

                // find last bet result
                var betResultPrevious = StakingProgress.BetResults.LastOrDefault();

                // Note - these bets might only be 1 bet or it might be multiple bets in a race

                // all the main properties of these bets should be the same for all bets
                // so we can read them from the first item in the collection
                var betZero = betsToCalc.First();
                double commission = betZero.Commission ?? 0;
                double ausTax = betZero.AusTax ?? 0;
                var side = betZero.Side;
                int betCount = betsToCalc.Count;
                var stakeSizes = (MathNet.Numerics.LinearAlgebra.Matrix<double>)null;

                double defaultStake;

                // Back and lay use the same formula: unit times multiplier, grossed up for
                // commission and tax. Example: InitialStake 2, multiplier 3, commission 0.05, no
                // tax gives 6 / 0.95 = 6.3158.
                if (side == BetBotPro.Models.Betfair.Methods.Side.LAY)
                {
                    defaultStake = (stakingPlanArgs.InitialStake *  betResultPrevious.StakeMultiplier) / (1 - commission) / (1 - ausTax);
                }
                else
                {
                    defaultStake = (stakingPlanArgs.InitialStake * betResultPrevious.StakeMultiplier) / (1 - commission) / (1 - ausTax);
                }

                if (side == BetBotPro.Models.Betfair.Methods.Side.LAY)
                {
                    var recommendedStake = defaultStake;
                    // A dutch bet gives every leg the same stake; the per-leg price is only copied
                    // onto the result.
                    var stakes = new double[betCount, 1];
                    for (int i = 0; i < stakes.Length; i++)
                    {
                        stakes[i, 0] = recommendedStake;
                    }
                    stakeSizes = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(stakes);
                }
                else
                {
                    var recommendedStake = defaultStake;
               
                    var stakes = new double[betCount, 1];
                    for (int i = 0; i < stakes.Length; i++)
                    {
                        stakes[i, 0] = recommendedStake;
                    }
                    stakeSizes = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(stakes);
                }

                if (stakeSizes == null)
                {
                    BetCalc betToPlace1 = new BetCalc();
                    betToPlace1.InstanceName = instanceName;
                    betToPlace1.StakingPlan = StakingProgress.StakingPlanName;
                    betToPlace1.BaseSize = 0;
                    betToPlace1.RecoverySize = 0;
                    betToPlace1.BetCalcInfo = "Stakes null";
                    betsToPlace.Add(betToPlace1);
                }
                else
                {
                    double minSize = double.MaxValue;
                    // All legs of one call share a single BetNo, one higher than the last placed
                    // bet.
                    int newBetNo = betSetPrevious.BetNo + 1;
                    for (int i = 0; i < betCount; i++)
                    {
                        BetCalc betToPlace1 = new BetCalc();
                        betToPlace1.InstanceName = instanceName;
                        betToPlace1.StakingPlan = StakingProgress.StakingPlanName;
                        betToPlace1.BetId = betsToCalc[i].BetId;
                        betToPlace1.SystemName = stakingPlanArgs.SystemIndex.ToString();
                        if (betCount > 1)
                        {
                            betToPlace1.BetCalcInfo = "OK - Dutch Bet";
                        }
                        else
                        {
                            betToPlace1.BetCalcInfo = "OK - Single Bet";
                        }
                        betToPlace1.Side = side;
                        betToPlace1.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                        betToPlace1.Commission = betZero.Commission ?? 0;
                        betToPlace1.AusTax = betZero.AusTax ?? 0;
                        betToPlace1.CalcBasedOn = betResultPrevious.BetNo;
                        betToPlace1.BetNo = newBetNo;
                        if (betToPlace1.Commission > 0 || betToPlace1.AusTax > 0)
                        {
                            betToPlace1.BaseSize = stakingPlanArgs.InitialStake;
                            // RecoverySize holds the full progression stake, while BaseSize keeps
                            // the plain unit for reference.
                            betToPlace1.RecoverySize = stakeSizes[i, 0];
                        }
                        else
                        {
                            betToPlace1.BaseSize = stakingPlanArgs.InitialStake;
                            betToPlace1.RecoverySize = stakeSizes[i, 0];
                        }

                        // Tracks the smallest leg so one stake under 0.01 replaces the whole set
                        // with a single explanatory entry.
                        if (betToPlace1.TotalSize < minSize)
                        {
                            minSize = betToPlace1.TotalSize;
                        }

                        betToPlace1.RecoveryIfBetWins = defaultStake;

                        betsToPlace.Add(betToPlace1);

                        // Only legs with a BetId are added to BetsPlaced, which is what
                        // CalculateResult later searches to link a settlement back to its bet.
                        if (betToPlace1.BetId != null)
                        {
                            betToPlace1.BetId = betsToCalc[i].BetId;
                            StakingProgress.BetsPlaced.Add(betToPlace1);
                            if (stakingPlanArgs.RecordBets)
                            {
                                NLog.Log(LogLevel.Info, "BetPlaced: " + betToPlace1.ToString(), "Staking");
                            }
                        }
                    }
                    if (minSize < 0.01)
                    {
                        betsToPlace.Clear();
                        BetCalc betToPlace2 = new BetCalc();
                        betToPlace2.InstanceName = instanceName;
                        betToPlace2.StakingPlan = StakingProgress.StakingPlanName;
                        betToPlace2.BaseSize = 0;
                        betToPlace2.RecoverySize = 0;
                        betToPlace2.BetCalcInfo = "Minimum Stake less than 0.01";
                        betsToPlace.Add(betToPlace2);
                    }
                }
            }
            return betsToPlace;
        }

        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            var result = new BetResult();

            using (await _mutex.LockAsync())
            {
                // A result whose first leg has the same BetId as one already recorded is a
                // re-settlement.
                var index = StakingProgress.BetResults
                    .FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId);

                if (index > -1)
                {
                    // The history is cut back at the matching result and rebuilt in order: earlier
                    // results are kept, the new orders replace the matched one, and each later
                    // result is recomputed from its stored orders and commission, because each
                    // result builds on the one before it.
                    var recalc = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();

                    for (int i = 0; i < recalc.Count; i++)
                    {
                        if (i < index)
                        {
                            StakingProgress.BetResults.Add(recalc[i]);
                        }
                        else if (i == index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            result = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            CalculateResult(recalc[i].ClearedOrderSummaryList, recalc[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    result = CalculateResult(clearedOrderSummaryList, marketCommission);
                }


                // Saving happens inside the lock, so the stored progress matches the history as it
                // stands after this settlement.
                if (stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }

            }

            return result;
        }

        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            var profit = clearedOrderSummaryList.Sum(o => o.Profit);

            var cosFirst = clearedOrderSummaryList.First();

            // Returns null when the first leg's BetId matches no recorded bet, and UpdateResult
            // then passes that null on.
            int index = StakingProgress.BetsPlaced
                .FindIndex(p => p.BetId == cosFirst.BetId);

            if (index == -1)
            {
                return null;
            }

            double commissionPaid = 0;
            // Commission is split across markets in proportion to winning profit. Example: winners
            // total 10, WinningProfitOnly 20, TotalDeductionAmount 1 gives 10 / 20 * 1 = 0.5.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && profit > 0)
            {
                commissionPaid = clearedOrderSummaryList
                    .Where(x => x.Profit > 0)
                    .Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            // Balance, totals and multiplier all carry on from the previous result, which is the
            // seed after a reset.
            var betResultPrevious = StakingProgress.BetResults.LastOrDefault();
            var betResultNew = new BetResult();
            betResultNew.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResultNew.MarketCommission = marketCommission;
            betResultNew.InstanceName = instanceName;
            betResultNew.StakingPlan = StakingProgress.StakingPlanName;
            betResultNew.SystemName = stakingPlanArgs.SystemIndex.ToString();
            betResultNew.BetNo = StakingProgress.BetsPlaced[index].BetNo;
            betResultNew.Side = cosFirst.Side;
            betResultNew.BetsInResult = clearedOrderSummaryList.Count;

            // Every result stores the first leg's BetId, so the re-settlement lookup in
            // UpdateResult finds dutch results as well as single ones.
            betResultNew.BetId = cosFirst.BetId;
            if (betResultNew.BetsInResult == 1)
            {
                betResultNew.BetId = clearedOrderSummaryList[0].BetId;
                betResultNew.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResultNew.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            betResultNew.PL = profit;
            // A zero profit is marked W, yet it counts as neither a win nor a loss below.
            betResultNew.Result = profit < 0 ? "L" : "W";
            betResultNew.PLComm = (profit - commissionPaid);
            betResultNew.PLCum = betResultPrevious.PLCum + betResultNew.PLComm;
            betResultNew.Balance = betResultPrevious.Balance + (profit - commissionPaid);

            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResultNew.Balance);
            betResultNew.BalanceMin = betResultNew.Balance < betResultPrevious.BalanceMin ? betResultNew.Balance : betResultPrevious.BalanceMin;
            betResultNew.BalanceMax = betResultNew.Balance > betResultPrevious.BalanceMax ? betResultNew.Balance : betResultPrevious.BalanceMax;

            if (profit > 0)
            {

                betResultNew.Wins = betResultPrevious.Wins + 1;
                betResultNew.Losses = betResultPrevious.Losses;
                betResultNew.WinsConsec = betResultPrevious.WinsConsec +1;
                betResultNew.LossesConsec = 0;
                // The share of net profit that belongs to the recovery stake, rounded up to the
                // cent. Example: ratio 0.6 and PLComm 4.003 give 240.18, ceiled to 241, so 2.41.
                var recovered = ((Math.Ceiling(StakingProgress.BetsPlaced[index].RecoverySize / StakingProgress.BetsPlaced[index].TotalSize * betResultNew.PLComm * 100) / 100));
                betResultNew.Recovered = recovered;
            }
            else if (profit < 0)
            {
                betResultNew.Wins = betResultPrevious.Wins;
                betResultNew.Losses = betResultPrevious.Losses + 1; ;
                betResultNew.WinsConsec = 0;
                betResultNew.LossesConsec = betResultPrevious.LossesConsec + 1; ;
                betResultNew.Recovered = 0;
            }
            else
            {
                betResultNew.Wins = betResultPrevious.Wins;
                betResultNew.Losses = betResultPrevious.Losses;
                betResultNew.WinsConsec = betResultPrevious.WinsConsec;
                betResultNew.LossesConsec = betResultPrevious.LossesConsec;
                betResultNew.Recovered = 0;
            }

            betResultNew.Timestamp = DateTime.Now;

            if (betResultNew.RecoveryAction != StakingAction.NOACTION)
            {
                betResultNew.ToRecoverTotal = 0;
            }
            else
            {
                // ToRecoverTotal is a running deficit kept at or below zero: losses push it down
                // and recovered amounts lift it. Example: -5 then a loss of 3 gives -8; a later
                // win recovering 2.41 gives -5.59.
                var toRecoverTotalNew = Math.Round((betResultPrevious.ToRecoverTotal + betResultNew.Recovered), 2);
                if (betResultNew.PL < 0)
                {
                    toRecoverTotalNew += Math.Round(betResultNew.PL, 2);
                }
                // Anything above -0.001 is treated as fully recovered and clamped to zero, which
                // absorbs rounding left behind by earlier cent roundings.
                if (toRecoverTotalNew > -0.001)
                {
                    betResultNew.ToRecoverTotal = 0;
                }
                else
                {
                    betResultNew.ToRecoverTotal = toRecoverTotalNew;
                }

            }

            // The cycle target resets to zero once recovered, takes the whole deficit when
            // RecoveryNextCycle changes, and otherwise carries over from the previous result.
            if (betResultNew.ToRecoverTotal == 0)
            {
                betResultNew.ToRecoverInCycle = 0;
            }
            else if (betResultNew.RecoveryNextCycle != betResultPrevious.RecoveryNextCycle)
            {
                betResultNew.ToRecoverInCycle = betResultNew.ToRecoverTotal;
            }
            else
            {
                betResultNew.ToRecoverInCycle = betResultPrevious.ToRecoverInCycle;
            }



            if (betResultNew.PL <0)
            {
                // A loss raises the multiplier by one unless it has reached ResetLimit /
                // InitialStake; then it drops to zero. Example: ResetLimit 20 and InitialStake 2
                // give a cap of 10, so a loss at 10 resets to 0.
                if (betResultPrevious.StakeMultiplier >= (stakingPlanArgs.ResetLimit / stakingPlanArgs.InitialStake))
                {
                    betResultNew.StakeMultiplier = 0;
                } 
                else
                {
                    betResultNew.StakeMultiplier = (betResultPrevious.StakeMultiplier + 1);
                }

            } 
            else if (betResultPrevious.StakeMultiplier == 0)
            {
                betResultNew.StakeMultiplier = 0;
            } 
            else
            {
                betResultNew.StakeMultiplier = (betResultPrevious.StakeMultiplier - 1);
            }

            // RecoveryBets counts results spent in the current deficit; it restarts at 1 when the
            // cycle number increases and at 0 once recovered.
            if (betResultNew.ToRecoverTotal > -0.001)
            {
                betResultNew.RecoveryBets = 0;
            }
            else if (betResultNew.RecoveryNextCycle > betResultPrevious.RecoveryNextCycle)
            {
                betResultNew.RecoveryBets = 1;
            }
            else
            {
                betResultNew.RecoveryBets = (betResultPrevious.RecoveryBets + 1);
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, betResultNew.ToString(), "Staking");
            }
            // Appending here makes this result the previous one for the next CalcBet and the next
            // settlement.
            StakingProgress.BetResults.Add(betResultNew);
            StakingProgress.StakingStats = betResultNew;
            return betResultNew;
        }

        public void RecordBets(bool recordbets)
        {
            // Changes the logging flag on the live args, so it takes effect on the next call
            // without a reset.
            stakingPlanArgs.RecordBets = recordbets;
        }
    }
}
