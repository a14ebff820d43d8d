/*
 * Sizes bets for one system so that each new stake aims to win InitialStake plus any loss still
 * owed, and keeps a running ledger of results. ResetStaking must run first: it sets the arguments
 * and loads or seeds the StakingProgress that every other member reads. CalcBet turns the
 * outstanding ToRecoverTotal into a recovery stake and records each sized bet in BetsPlaced.
 * UpdateResult later matches settled orders back to those records by BetId, appends a BetResult
 * with balance, counters and the new amount to recover, and can save the whole progress.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    public class ProfitPerRaceStakingPlan : IStakingPlan
    {
        /// <summary>
        /// Static, so one lock is shared by every instance in the process, and result updates for
        /// different systems wait on each other too.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();
        /// <summary>
        /// CalculateResult calls this with the system index and the new balance after each settled
        /// result; it must be assigned before results arrive, since invoking an unset delegate
        /// throws.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        private string instanceName { get; set; }
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private ProfitPerRaceStakingPlanArgs stakingPlanArgs { get; set; }


        /// <summary>
        /// Only stores the instance name and creates the store for it; StakingProgress and the
        /// arguments stay null until ResetStaking runs.
        /// </summary>
        public ProfitPerRaceStakingPlan(string instance)
        {
            this.instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// Must be called before the other members, since it sets the arguments and StakingProgress
        /// that they dereference.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // An argument object of another type becomes null here, and the next dereference
            // throws.
            stakingPlanArgs = args as ProfitPerRaceStakingPlanArgs;

            if (clearHistory)
            {
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            // Load must return an object, because its plan name is read at once. Progress saved
            // under another plan's name, or under no name, is discarded and replaced by a fresh
            // ledger below.
            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);
            if (StakingProgress.StakingPlanName != "ProfitPerRaceStakingPlan")
            {
                this.StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = "ProfitPerRaceStakingPlan";
                // The seed bet has BetNo 0, so the first sized bet gets number 1, and CalcBet has
                // a last bet to count from.
                BetCalc reset = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(reset);
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, string.Format("Reset Profit Per Race Staking Plan: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3}",
                        instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.InitialStake, stakingPlanArgs.StartingBalance),
                        "Staking");
                    NLog.Log(global::NLog.LogLevel.Info, reset.ToString(), "Staking");
                }
                // The seed result starts the ledger at StartingBalance with nothing to recover.
                // CalculateResult builds each balance, counter and recovery total on the previous
                // result, so this entry must exist before the first settlement.
                BetResult start = new BetResult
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
                StakingProgress.BetResults.Add(start);
                // StakingStats holds the latest result, and CalculateResult keeps it that way.
                StakingProgress.StakingStats = start;
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, start.ToString(), "Staking");
                }
            }
        }

        /// <summary>
        /// Needs a prior ResetStaking, because the old arguments and BetResults are dereferenced.
        /// The other new values are used from the next call that reads them.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            var oldargs = stakingPlanArgs;
            stakingPlanArgs = args as ProfitPerRaceStakingPlanArgs;
            // A new StartingBalance is ignored. When it differs, the old value is kept and written
            // over the latest result's balance, minimum and maximum while no bet has settled.
            if (Math.Abs(oldargs.StartingBalance - stakingPlanArgs.StartingBalance) > 0.0)
            {
                stakingPlanArgs.StartingBalance = oldargs.StartingBalance;
                if (StakingProgress.BetResults.Count == 1)
                {
                    StakingProgress.BetResults.Last().Balance = oldargs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = oldargs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = oldargs.StartingBalance;
                }
            }
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, string.Format("ChangeSettings Profit Per Race Staking Plan: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3}",
                instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.InitialStake, stakingPlanArgs.StartingBalance),
                "Staking");
            }
        }

        /// <summary>
        /// CalculateStake for a BetToPlace.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {

            List<BetCalc> staking = new List<BetCalc>();

            // Without a loaded ledger no stakes are produced, and the caller gets an empty list.
            if (this.StakingProgress.BetsPlaced is null || this.StakingProgress.BetResults is null)
            {
                return staking;
            }
            // When stopping is set, the caller gets one zero-size entry and nothing is added to
            // BetsPlaced.
            if (StakingProgress.StopAllBets)
            {
                BetCalc stopAll = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    BaseSize = 0.0,
                    RecoverySize = 0.0,
                    BetCalcInfo = "Stop All Bets"
                };
                staking.Add(stopAll);
            }
            else
            {
                BetCalc lastBet = StakingProgress.BetsPlaced.LastOrDefault();
                BetResult lastBetResult = StakingProgress.BetResults.LastOrDefault();
                // Side, commission, tax and the recovery price come from the first bet only and
                // apply to every bet in the list. An empty list throws here.
                BetToPlace bet = betsToCalc.First();
                double comm = bet.Commission ?? 0.0;
                double austax = bet.AusTax ?? 0.0;
                BetBotPro.Models.Betfair.Methods.Side side = bet.Side;

                int betsCount = betsToCalc.Count();
                MathNet.Numerics.LinearAlgebra.Matrix<double> dutchingStakes = null;

                double winToRecoverStake = 0.0;
                // ToRecoverTotal is kept at zero or below by CalculateResult, so negating it gives
                // the amount still owed. The stake is sized to win that amount after commission
                // and tax: a lay wins its stake, and a back wins stake times (price - 1). Example:
                // ToRecoverTotal -10, commission 0.05, no tax, back at 3.0 gives 10 / 0.95 / 2 =
                // 5.26.
                if (side == BetBotPro.Models.Betfair.Methods.Side.LAY)
                {
                    winToRecoverStake = (-1.0 * lastBetResult.ToRecoverTotal) / (1.0 - comm) / (1.0 - austax);
                }
                else
                {
                    winToRecoverStake = (-1.0 * lastBetResult.ToRecoverTotal) / (1.0 - comm) / (1.0 - austax) / (bet.PriceForStakingCalcs - 1.0);
                }

                //Create matrix of betAmounts array[betcount, 1]
                if (side == Side.LAY)
                {
                    // Every row gets the same recovery stake on either side, so with several bets
                    // each one carries the full amount rather than a share.
                    double stakes = winToRecoverStake;
                    var stakesList = new double[betsCount, 1];
                    for (var i = 0; i < stakesList.Length; ++i)
                    {
                        (stakesList)[i, 0] = stakes;
                    }
                    dutchingStakes = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(stakesList);
                }
                else
                {
                    double stakes = winToRecoverStake;
                    var stakesList = new double[betsCount, 1];
                    for (var i = 0; i < stakesList.Length; ++i)
                    {
                        (stakesList)[i, 0] = stakes;
                    }
                    dutchingStakes = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(stakesList);
                }

                #region dutchingstakes null

                if (dutchingStakes == null)
                {
                    BetCalc stakesNull = new BetCalc
                    {
                        InstanceName = instanceName,
                        StakingPlan = StakingProgress.StakingPlanName,
                        BaseSize = 0.0,
                        RecoverySize = 0.0,
                        BetCalcInfo = "Stakes null"
                    };
                    staking.Add(stakesNull);
                    return staking;
                }

                #endregion

                //Calculate minimum
                double min = double.MaxValue;
                // All bets in one call share the next bet number, one more than the last recorded
                // bet.
                int betNo = lastBet.BetNo + 1;
                for (var i = 0; i < betsCount; ++i)
                {
                    BetCalc stake = new BetCalc();
                    stake.InstanceName = instanceName;
                    stake.StakingPlan = StakingProgress.StakingPlanName;
                    stake.BetId = betsToCalc[i].BetId;
                    stake.SystemName = stakingPlanArgs.SystemIndex.ToString();
                    if (betsCount > 1)
                    {
                        stake.BetCalcInfo = "OK - Dutch Bet";
                    }
                    else
                    {
                        stake.BetCalcInfo = "OK - Single Bet";
                    }

                    stake.Side = side;
                    stake.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                    stake.Commission = bet.Commission ?? 0.0;
                    stake.AusTax = bet.AusTax ?? 0.0;
                    stake.CalcBasedOn = lastBetResult.BetNo;
                    stake.BetNo = betNo;
                    // adjust to include commissions into staking
                    if (stake.Commission > 0 || stake.AusTax > 0)
                    {
                        if (stake.Side == Side.LAY)
                        {
                            // A lay wins its stake, so InitialStake is only grossed up for
                            // commission and tax: 2 at 0.05 commission gives 2 / 0.95 = 2.11.
                            stake.BaseSize = stakingPlanArgs.InitialStake / (1 - stake.Commission) / (1 - stake.AusTax);
                            stake.RecoverySize = dutchingStakes[i, 0];
                        }
                        else
                        {
                            // A back wins stake times (price - 1), and here this bet's own price
                            // divides, while the recovery stake used the first bet's price.
                            // Example: InitialStake 2, commission 0.05, price 5.0 gives 2 / 0.95 /
                            // 4 = 0.53.
                            stake.BaseSize = stakingPlanArgs.InitialStake / (1 - stake.Commission) / (1 - stake.AusTax) / (stake.BasePrice - 1);
                            stake.RecoverySize = dutchingStakes[i, 0];
                        }
                    }
                    else
                    {
                        // With no commission or tax the divisors are one, so the result matches
                        // the branch above.
                        if (stake.Side == Side.LAY)
                        {
                            stake.BaseSize = stakingPlanArgs.InitialStake / (1 - stake.Commission) / (1 - stake.AusTax);
                            stake.RecoverySize = dutchingStakes[i, 0];
                        }
                        else
                        {
                            stake.BaseSize = stakingPlanArgs.InitialStake / (1 - stake.Commission) / (1 - stake.AusTax) / (stake.BasePrice - 1);
                            stake.RecoverySize = dutchingStakes[i, 0];
                        }
                    }
                    // Tracks the smallest TotalSize across the bets for the minimum-stake check
                    // below.
                    if (stake.TotalSize < min)
                    {
                        min = stake.TotalSize;
                    }
                    stake.RecoveryIfBetWins = winToRecoverStake;
                    staking.Add(stake);
                    // Bets with a BetId are recorded in BetsPlaced at once, before the minimum
                    // check, so they stay recorded even if the returned list is replaced below.
                    // CalculateResult later finds them by that BetId.
                    if (stake.BetId != null)
                    {
                        stake.BetId = betsToCalc[i].BetId;
                        StakingProgress.BetsPlaced.Add(stake);
                        if (stakingPlanArgs.RecordBets)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + stake.ToString(), "Staking");
                        }
                    }
                }

                #region check MinStake filter

                // If any bet's total falls under 0.01, the whole sized list is dropped and the
                // caller gets one zero-size entry instead.
                if (min < 0.01)
                {
                    staking.Clear();
                    BetCalc stakesNull = new BetCalc
                    {
                        InstanceName = instanceName,
                        StakingPlan = StakingProgress.StakingPlanName,
                        BaseSize = 0.0,
                        RecoverySize = 0.0,
                        BetCalcInfo = "Minimum Stake less than 0.01"
                    };
                    staking.Add(stakesNull);
                }

                #endregion
            }

            return staking;
        }



        /// <summary>
        /// Settles one group of cleared orders under the shared lock and returns the new result, or
        /// null when CalculateResult cannot match the orders to a placed bet. An empty list throws
        /// at First.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, 
            CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();
            using (await _mutex.LockAsync())
            {
                var firstBetId = clearedOrderSummaryList.First().BetId;
                // A stored result for these orders is found by its own BetId, or, for a multi-bet
                // result whose BetId stays unset, by the BetId of its first cleared order.
                int pos = StakingProgress.BetResults.FindIndex(p => p.BetId == firstBetId ||
                    (p.BetId == null && p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Count > 0 &&
                     p.ClearedOrderSummaryList.First().BetId == firstBetId));
                if (pos > -1)
                {
                    // A repeat settlement rebuilds the ledger. Results before the match are kept,
                    // the match is recalculated from the new orders, and each later result is
                    // replayed from its stored orders and commission so that balances and recovery
                    // totals chain forward again. Example: seed, A, B, C with new data for A
                    // becomes seed, A', B', C'.
                    var resultList = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();
                    for (int j = 0; j < resultList.Count; ++j)
                    {
                        if (j < pos)
                        {
                            StakingProgress.BetResults.Add(resultList[j]);
                        }
                        else if (j == pos)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (j > pos)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // The replay's return value is unused, because CalculateResult appends
                            // the new result itself; a result whose bet can no longer be found is
                            // dropped.
                            CalculateResult(resultList[j].ClearedOrderSummaryList, resultList[j].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }
                // Saves after the ledger has been rebuilt or extended, while still inside the
                // lock.
                if (stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }
            return betResult;
        }

        /// <summary>
        /// Builds the next result from the last one in BetResults and appends it, so results must
        /// be added in settlement order. Returns null without appending when the orders match no
        /// bet in BetsPlaced. Profit is summed over all orders, so a dutch group counts as one
        /// result.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList,
            CalculateMarketCommission marketCommission)
        {

            //PL and ProfitPL for all bets placed in each betid
            double profit = clearedOrderSummaryList.Sum(o => o.Profit);

            //Work out commission amounts on winning bets
            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();
            int posBetCalc = this.StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (posBetCalc == -1)
            { // not found - must have placed outside BotSim or other reason
              // ignore bet
                return null;
            }
            double sumCommission = 0.0;
            // The market's commission is shared out by winning profit: this group's share is its
            // winning profit over the market's WinningProfitOnly. Example: 20 of 50 winning profit
            // with a 2.5 deduction gives 1.0. Nothing is deducted when the group lost overall.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && profit > 0.0)
            {
                sumCommission = clearedOrderSummaryList.Where(x => x.Profit > 0.0).Sum(o => o.Profit) /
                    marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            BetResult lastBetResult = StakingProgress.BetResults.LastOrDefault();

            BetResult result = new BetResult();
            result.ClearedOrderSummaryList = clearedOrderSummaryList;
            result.MarketCommission = marketCommission;
            result.InstanceName = instanceName;
            result.StakingPlan = StakingProgress.StakingPlanName;
            result.SystemName = stakingPlanArgs.SystemIndex.ToString();
            // Takes the bet number of the matched BetCalc, which links the result to the stake
            // that produced it.
            result.BetNo = this.StakingProgress.BetsPlaced[posBetCalc].BetNo;
            result.Side = cosFirst.Side;
            result.BetsInResult = clearedOrderSummaryList.Count;
            if (result.BetsInResult == 1)
            {
                result.BetId = clearedOrderSummaryList[0].BetId;
                result.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                result.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            result.PL = profit;
            // A zero profit is labelled W, but the counters below treat it as neither a win nor a
            // loss.
            result.Result = profit < 0 ? "L" : "W";
            result.PLComm = profit - sumCommission;
            result.PLCum = lastBetResult.PLCum + result.PLComm;
            result.Balance = lastBetResult.Balance + result.PLComm;
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, result.Balance);
            result.BalanceMin = result.Balance < lastBetResult.BalanceMin ? result.Balance : lastBetResult.BalanceMin;
            result.BalanceMax = result.Balance > lastBetResult.BalanceMax ? result.Balance : lastBetResult.BalanceMax;
            if(profit > 0.0)
            {
                result.Wins = lastBetResult.Wins + 1;
                result.Losses = lastBetResult.Losses;
                result.WinsConsec = lastBetResult.WinsConsec + 1;
                result.LossesConsec = 0;
                // Only the recovery part of the stake counts as recovered: PLComm is scaled by
                // RecoverySize over TotalSize and rounded up to the cent. Example: RecoverySize 3,
                // TotalSize 4, PLComm 7.13 gives 5.3475, rounded up to 5.35.
                double recovered = Math.Ceiling(this.StakingProgress.BetsPlaced[posBetCalc].RecoverySize /
                    this.StakingProgress.BetsPlaced[posBetCalc].TotalSize * result.PLComm * 100.0) / 100.0;
                result.Recovered = recovered;
            }
            else if (profit < 0.0)
            {
                result.Wins = lastBetResult.Wins;
                result.Losses = lastBetResult.Losses + 1;
                result.WinsConsec = 0;
                result.LossesConsec = lastBetResult.LossesConsec + 1;
                result.Recovered = 0.0;
            }
            else
            {
                result.Wins = lastBetResult.Wins;
                result.Losses = lastBetResult.Losses;
                result.WinsConsec = lastBetResult.WinsConsec;
                result.LossesConsec = lastBetResult.LossesConsec;
                result.Recovered = 0.0;
            }

            result.Timestamp = DateTime.Now;
            // calculate Recovery and StakingAction var
            if (result.RecoveryAction != StakingAction.NOACTION)
            {
                result.ToRecoverTotal = 0.0;
            }
            else
            {
                // Otherwise the debt is rolled forward: what was recovered is added to the
                // previous total, which is zero or negative.
                double toRecover = Math.Round(lastBetResult.ToRecoverTotal + result.Recovered,2);                
                if (result.PL < 0)
                {
                    // A loss adds the loss plus one more InitialStake, so the next stake also aims
                    // to make up the target this bet did not win. Example: owed -10, PL -2,
                    // InitialStake 2 gives -10 + (-4) = -14.
                    toRecover = toRecover + Math.Round(result.PL - stakingPlanArgs.InitialStake,2);  
                }

                // Anything above -0.001 resets the total to zero, including an overshoot from a
                // large win. Surplus profit is therefore not carried into later stakes, and
                // ToRecoverTotal stays at zero or below.
                if (toRecover > (0.0 - 0.001))
                {
                    result.ToRecoverTotal = 0.0;
                }
                else
                {
                    result.ToRecoverTotal = toRecover;
                }
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, result.ToString(), "Staking");
            }

            StakingProgress.BetResults.Add(result);
            StakingProgress.StakingStats = result;
            return result;
        }

        /// <summary>
        /// Switches logging for the current arguments only; a later ChangeSettings or ResetStaking
        /// replaces them.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }
}
