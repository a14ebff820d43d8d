/*
 * Sizes back or lay bets so that a win returns a fixed target profit plus a share of earlier
 * losses, and keeps a running ledger of placed bets and settled results for each system.
 * ResetStaking must run first: it sets the arguments and loads saved progress for the system
 * index, seeding a zero bet and a starting-balance result when that progress does not belong to
 * this plan. CalcBet reads the last result's outstanding loss to build stakes and appends the new
 * calcs to BetsPlaced. UpdateResult later matches settled orders to those calcs by bet id and
 * chains a new result from the previous one. Balance, win and loss counters and the loss-recovery
 * cycle all live in the shared StakingProgress, which is saved after each settlement when
 * persistence is on.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    public class TargetProfitStakingPlan : IStakingPlan
    {
        /// <summary>
        /// Invoked from CalculateResult with the system index and the new balance for every result
        /// it builds, including results replayed during a recalculation, so it must be assigned
        /// before any result is settled.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        private String instanceName { get; set; }
        /// <summary>
        /// All mutable state: the placed-bet calcs, the chain of results (each derived from the one
        /// before), the latest result as StakingStats, and the StopAllBets flag; this whole object
        /// is what gets saved and loaded per system index.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        /// <summary>
        /// Set by ResetStaking and replaced by ChangeSettings; null until then, and also null if an
        /// args object of another type is passed, since both use an as-cast.
        /// </summary>
        private TargetProfitStakingPlanArgs stakingPlanArgs { get; set; }

        public TargetProfitStakingPlan(String instance)
        {
            // The instance name scopes the database tools and is stamped on every calc and result.
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        public void ResetStaking(IStakingPlanArgs args, Boolean clearHistory)
        {
            stakingPlanArgs = args as TargetProfitStakingPlanArgs;

            if (clearHistory)
            {
                // With clearHistory the saved progress for this system is deleted before the load,
                // so a previous run is not resumed.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // Saved progress from this plan is kept untouched and resumed from its last result;
            // anything else, including progress saved by another plan type, is discarded and
            // reseeded below.
            if (StakingProgress.StakingPlanName != nameof(TargetProfitStakingPlan))
            {
                StakingProgress = new StakingProgress();

                StakingProgress.StakingPlanName = nameof(TargetProfitStakingPlan);

                // The seed calc has BetNo 0, so the first CalcBet numbers its bets 1.
                var resetBetCalc = new BetCalc()
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                // CalcBet returns nothing while either list is null, so both are created here with
                // their seed entry.
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(resetBetCalc);

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, $"Reset Target Profit Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : targetProfit={stakingPlanArgs.TargetProfit} : startingBalance={stakingPlanArgs.StartingBalance} : recovery={stakingPlanArgs.Recovery} : cycles={stakingPlanArgs.Cycles} : action={stakingPlanArgs.Action} : betsPerCycle={stakingPlanArgs.BetsPerCycle}", "Staking");
                    NLog.Log(LogLevel.Info, resetBetCalc.ToString(), "Staking");
                }

                // The seed result is the baseline the first CalculateResult chains from: balance
                // equal to the starting balance, zero counters and no outstanding recovery, so the
                // first stake covers the target profit alone.
                var resetBetResult = new BetResult()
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
                StakingProgress.BetResults.Add(resetBetResult);
                StakingProgress.StakingStats = resetBetResult;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, resetBetResult.ToString(), "Staking");
                }
            }
        }

        public void ChangeSettings(IStakingPlanArgs args)
        {
            // ResetStaking must have run first. The starting balance cannot change mid-run: a new
            // value is reverted, and the last result's balance, minimum and maximum are set back
            // to the old starting balance while no bet has settled.
            var oldStakingPlanArgs = stakingPlanArgs;
            stakingPlanArgs = args as TargetProfitStakingPlanArgs;

            // Any difference at all counts as a change, and the incoming args object itself is
            // written back, so the caller's instance ends up holding the old starting balance.
            if (Math.Abs(oldStakingPlanArgs.StartingBalance - stakingPlanArgs.StartingBalance) > 0)
            {
                stakingPlanArgs.StartingBalance = oldStakingPlanArgs.StartingBalance;
                if (StakingProgress.BetResults.Count == 1)
                {
                    StakingProgress.BetResults.Last().Balance = oldStakingPlanArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = oldStakingPlanArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = oldStakingPlanArgs.StartingBalance;
                }
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, $"ChangeSettings Target Profit Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : targetProfit={stakingPlanArgs.TargetProfit} : startingBalance={stakingPlanArgs.StartingBalance} : recovery={stakingPlanArgs.Recovery} : cycles={stakingPlanArgs.Cycles} : action={stakingPlanArgs.Action} : betsPerCycle={stakingPlanArgs.BetsPerCycle}", "Staking");
            }
        }

        /// <summary>
        /// Returns one calc per bet to place, or a single zero-stake calc explaining why nothing
        /// should be placed; the list is empty when either progress list is null. betsToCalc must
        /// hold at least one bet, as First throws on an empty list, and every bet is sized with the
        /// side and commission of the first.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> listBetCalc = new List<BetCalc>();

            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return listBetCalc;
            }

            // Once a STOP action has fired in CalculateResult, each later call returns only this
            // zero-size calc; nothing here clears the flag except replacing StakingProgress in
            // ResetStaking.
            if (StakingProgress.StopAllBets)
            {
                var betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stop All Bets";
                listBetCalc.Add(betCalc);
                return listBetCalc;
            }

            // The last calc supplies the next bet number and the last result supplies the
            // outstanding loss.
            var lastBetCalc = StakingProgress.BetsPlaced.LastOrDefault();
            var lastBetResult = StakingProgress.BetResults.LastOrDefault();

            var firstBetToBet = betsToCalc.First();
            var side = firstBetToBet.Side;
            var betsToPlaceCount = betsToCalc.Count;

            Matrix<double> amountsToRecoverSizeMatrix = null;
            // ToRecoverInCycle is a negative debt, so negating it gives a positive amount:
            // Recovery percent of the loss captured for the current cycle. With ToRecoverInCycle
            // -50 and Recovery 40 this is 20.
            double amountToRecoverIfBetWins = -lastBetResult.ToRecoverInCycle * stakingPlanArgs.Recovery / 100;
            // At or below 100 percent the amount is capped at the whole outstanding debt: with
            // ToRecoverTotal -15 the 20 above becomes 15. Above 100 percent no cap applies.
            if (stakingPlanArgs.Recovery <= 100   &&  -lastBetResult.ToRecoverTotal < amountToRecoverIfBetWins)
            {
                amountToRecoverIfBetWins = -lastBetResult.ToRecoverTotal;
            }
            // A winning lay bet earns its stake, so each lay bet's recovery size is the amount
            // itself, repeated for every bet rather than split.
            if (side == Side.LAY)
            {
                double parameter1 = amountToRecoverIfBetWins;

                double[,] parameter2 = new double[betsToPlaceCount, 1];

                for (int i = 0; i < parameter2.Length; i++)
                {
                    parameter2[i, 0] = parameter1;
                }

                amountsToRecoverSizeMatrix = Matrix<double>.Build.DenseOfArray(parameter2);
            }
            else
            {
                // For back bets the stakes are solved so every possible winner nets the same
                // amount: row k says the winner's stake times (price - 1) minus all other stakes
                // equals the amount. With prices 3 and 4 and an amount of 10, 2x1 - x2 = 10 and
                // 3x2 - x1 = 10 give x1 = 8 and x2 = 6, and either winner nets 10. A single bet
                // reduces to amount / (price - 1).
                var parameter1 = new double[betsToPlaceCount, betsToPlaceCount];
                var parameter2 = new double[betsToPlaceCount, 1];

                for (int k = 0; k < betsToPlaceCount; k++)
                {
                    parameter2[k, 0] = amountToRecoverIfBetWins;

                    for (int j = 0; j < betsToPlaceCount; j++)
                    {
                        if (j == k)
                        {
                            parameter1[k, j] = betsToCalc[k].PriceForStakingCalcs - 1;
                        }
                        else
                        {
                            parameter1[k, j] = -1;
                        }
                    }
                }

                Matrix<double> diffMatrix = Matrix<double>.Build.DenseOfArray(parameter1).Inverse();
                var backStakeMatrix = Matrix<double>.Build.DenseOfArray(parameter2);
                // The product is an n-by-1 column whose row i is the stake for betsToCalc[i].
                amountsToRecoverSizeMatrix = diffMatrix * backStakeMatrix;
            }

            if (amountsToRecoverSizeMatrix == null)
            {
                var betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stakes null";
                listBetCalc.Add(betCalc);
            }
            else
            {
                Matrix<double> amountsToWinSizeMatrix = null;
                // The target-profit part repeats the same solve with TargetProfit in place of the
                // recovery amount, except that for lay bets the target is split evenly: two lay
                // bets with a target of 10 get 5 each.
                double amountToWin = stakingPlanArgs.TargetProfit;
                if (side == Side.LAY)
                {
                    double parameter1 = amountToWin / betsToPlaceCount;

                    double[,] parameter2 = new double[betsToPlaceCount, 1];

                    for (int i = 0; i < parameter2.Length; i++)
                    {
                        parameter2[i, 0] = parameter1;
                    }

                    amountsToWinSizeMatrix = Matrix<double>.Build.DenseOfArray(parameter2);
                }
                else
                {
                    var parameter1 = new double[betsToPlaceCount, betsToPlaceCount];
                    var parameter2 = new double[betsToPlaceCount, 1];

                    for (int k = 0; k < betsToPlaceCount; k++)
                    {
                        parameter2[k, 0] = amountToWin;

                        for (int j = 0; j < betsToPlaceCount; j++)
                        {
                            if (j == k)
                            {
                                parameter1[k, j] = betsToCalc[k].PriceForStakingCalcs - 1;
                            }
                            else
                            {
                                parameter1[k, j] = -1;
                            }
                        }
                    }

                    Matrix<double> diffMatrix = Matrix<double>.Build.DenseOfArray(parameter1).Inverse();
                    var backStakeMatrix = Matrix<double>.Build.DenseOfArray(parameter2);
                    amountsToWinSizeMatrix = diffMatrix * backStakeMatrix;
                }

                // Tracks the smallest total size across the bets, so one tiny stake rejects the
                // whole set below.
                double lowestAmountToHedge = double.MaxValue;
                // All bets of one call share this number, one more than the last placed calc.
                int betNo = lastBetCalc.BetNo + 1;

                for (int i = 0; i < betsToPlaceCount; i++)
                {
                    var betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BetId = betsToCalc[i].BetId;
                    betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                    if (betsToPlaceCount > 1)
                    {
                        betCalc.BetCalcInfo = "OK - Dutch Bet";
                    }
                    else
                    {
                        betCalc.BetCalcInfo = "OK - Single Bet";
                    }
                    betCalc.Side = side;
                    betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                    betCalc.Commission = firstBetToBet.Commission ?? 0;
                    betCalc.AusTax = firstBetToBet.AusTax ?? 0;
                    // Records which result's recovery figures the stake was built from.
                    betCalc.CalcBasedOn = lastBetResult.BetNo;
                    betCalc.BetNo = betNo;

                    // Grossed up so the stake nets the wanted amount after deductions: a base of 5
                    // with Commission 0.05 becomes 5 / 0.95, about 5.26, so both values are
                    // fractions, not percents.
                    if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                    {
                        betCalc.BaseSize = amountsToWinSizeMatrix[i, 0] / (1 - betCalc.Commission) / (1 - betCalc.AusTax);
                        betCalc.RecoverySize = amountsToRecoverSizeMatrix[i, 0] / (1 - betCalc.Commission) / (1 - betCalc.AusTax);
                    }
                    else
                    {
                        betCalc.BaseSize = amountsToWinSizeMatrix[i, 0];
                        betCalc.RecoverySize = amountsToRecoverSizeMatrix[i, 0];
                    }

                    if (betCalc.TotalSize < lowestAmountToHedge)
                    {
                        lowestAmountToHedge = betCalc.TotalSize;
                    }

                    // Stored for reference; the recovery share later credited on a win is derived
                    // from RecoverySize and TotalSize, not from this value.
                    betCalc.RecoveryIfBetWins = amountToRecoverIfBetWins;

                    listBetCalc.Add(betCalc);

                    // Calcs are added to BetsPlaced here so CalculateResult can later find them by
                    // the settled order's bet id; a calc without an id is returned but never
                    // recorded.
                    if (betCalc.BetId != null)
                    {
                        betCalc.BetId = betsToCalc[i].BetId;
                        StakingProgress.BetsPlaced.Add(betCalc);
                        if (stakingPlanArgs.RecordBets)
                        {
                            NLog.Log(LogLevel.Info, $"BetPlaced: {betCalc.ToString()}", "Staking");
                        }
                    }
                }

                // If any bet's total size is under 0.01, the per-bet calcs are dropped and one
                // zero-size calc is returned in their place.
                if (lowestAmountToHedge < 0.01)
                {
                    listBetCalc.Clear();
                    var betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0;
                    betCalc.RecoverySize = 0;
                    betCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                    listBetCalc.Add(betCalc);
                }
            }

            return listBetCalc;
        }

        /// <summary>
        /// Static, so one lock covers every instance of this plan in the process, not just this
        /// system.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();
        /// <summary>
        /// Settles one market's cleared orders under the lock, then saves progress when persistence
        /// is on. Returns the result built for these orders, which is null when CalculateResult
        /// finds no placed calc for them.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();
            using (await _mutex.LockAsync())
            {
                //recalc if older bets found
                var olderBetResultIndex = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));

                // Everything from that result on is rebuilt: earlier results are kept, the matched
                // one is recalculated from the new orders, and each later one is replayed from its
                // stored orders and commission. Because CalculateResult chains from the last entry
                // in BetResults, replaying in order rederives balances, counters and recovery
                // figures, and the wallet callback fires again for each.
                if (olderBetResultIndex > -1)
                {
                    // A copy is taken because the live list is cleared and refilled while
                    // iterating.
                    var oldBetResultList = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();
                    for (int i = 0; i < oldBetResultList.Count; i++)
                    {
                        if (i < olderBetResultIndex)
                        {
                            StakingProgress.BetResults.Add(oldBetResultList[i]);
                        }
                        else if (i == olderBetResultIndex)
                        {
                            NLog.Log(LogLevel.Info, $"Recalculating Staking Plan...", "Staking");
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > olderBetResultIndex)
                        {
                            NLog.Log(LogLevel.Info, $"Recalculating Staking Plan...", "Staking");
                            CalculateResult(oldBetResultList[i].ClearedOrderSummaryList, oldBetResultList[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                if (stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }

            return betResult;
        }

        /// <summary>
        /// Builds the next result from the previous entry in BetResults and appends it; returns
        /// null and appends nothing when the first order's bet id matches no placed calc. All
        /// orders in the list form one result, numbered after the matched calc and sided after the
        /// first order.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            var PL = clearedOrderSummaryList.Sum(o => o.Profit);

            var cosFirst = clearedOrderSummaryList.First();
            var betCalc = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (betCalc == -1)
            {
                return null;
            }

            var deduction = 0d;
            // Deduction applies only to a winning market: this result takes the share of the
            // market's total deduction that its winning profit is of WinningProfitOnly. With 30
            // winning profit, WinningProfitOnly 60 and a total deduction of 3, the deduction is
            // 1.5.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && PL > 0)
            {
                deduction = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            var lastBetResult = StakingProgress.BetResults.LastOrDefault();
            var betResult = new BetResult();
            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;
            betResult.InstanceName = instanceName;
            betResult.StakingPlan = StakingProgress.StakingPlanName;
            betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            betResult.BetNo = StakingProgress.BetsPlaced[betCalc].BetNo;
            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            betResult.PL = PL;
            // A zero PL is marked W, but the counters below treat it as neither a win nor a loss.
            betResult.Result = PL < 0 ? "L" : "W";
            betResult.PLComm = PL - deduction;
            betResult.PLCum = lastBetResult.PLCum + betResult.PLComm;
            betResult.Balance = lastBetResult.Balance + betResult.PLComm;
            UpdateAndSaveSimWalletAction((int)stakingPlanArgs.SystemIndex, betResult.Balance);
            // Minimum and maximum run over every balance since the seed, which starts both at the
            // starting balance.
            betResult.BalanceMin = betResult.Balance < lastBetResult.BalanceMin ? betResult.Balance : lastBetResult.BalanceMin;
            betResult.BalanceMax = betResult.Balance > lastBetResult.BalanceMax ? betResult.Balance : lastBetResult.BalanceMax;

            if (PL > 0)
            {
                betResult.Wins = lastBetResult.Wins + 1;
                betResult.Losses = lastBetResult.Losses;
                betResult.WinsConsec = lastBetResult.WinsConsec + 1;
                betResult.LossesConsec = 0;
                if (!StakingProgress.StopAllBets)
                {
                    betResult.RecoveryAction = StakingAction.NOACTION;
                }
                // The part of the net profit credited to recovery is the calc's recovery share of
                // its total size, rounded up to the cent: a share of 0.5 and PLComm 24.51 give
                // 12.26.
                var recovered = Math.Ceiling(StakingProgress.BetsPlaced[betCalc].RecoverySize / StakingProgress.BetsPlaced[betCalc].TotalSize * betResult.PLComm * 100) / 100;
                betResult.Recovered = recovered;
            }
            else if (PL < 0)
            {
                betResult.Wins = lastBetResult.Wins;
                betResult.Losses = lastBetResult.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = lastBetResult.LossesConsec + 1;
                if (!StakingProgress.StopAllBets)
                {
                    // Reaching the configured number of losing cycles applies Action on this loss;
                    // STOP also sets StopAllBets, which makes CalcBet return only zero stakes from
                    // then on.
                    if (lastBetResult.RecoveryNextCycle >= stakingPlanArgs.Cycles)
                    {
                        betResult.RecoveryAction = stakingPlanArgs.Action;
                        if (betResult.RecoveryAction == StakingAction.STOP)
                        {
                            StakingProgress.StopAllBets = true;
                        }
                    }
                    else
                    {
                        betResult.RecoveryAction = StakingAction.NOACTION;
                    }
                }
                betResult.Recovered = 0;
            }
            else
            {
                // A zero PL keeps every counter and leaves RecoveryAction at its default value.
                betResult.Wins = lastBetResult.Wins;
                betResult.Losses = lastBetResult.Losses;
                betResult.WinsConsec = lastBetResult.WinsConsec;
                betResult.LossesConsec = lastBetResult.LossesConsec;
                betResult.Recovered = 0;
            }

            betResult.Timestamp = DateTime.Now;

            // Any action other than the enum's zero value writes the whole debt off. Otherwise
            // ToRecoverTotal, a negative running debt, is reduced by the amount recovered and
            // grows by a loss, each rounded to the cent: from -40, a win recovering 12.26 leaves
            // -27.74, and a loss of 10 then makes it -37.74. Anything above -0.001 counts as
            // cleared.
            if (betResult.RecoveryAction != 0)
            {
                betResult.ToRecoverTotal = 0;
            }
            else
            {
                var toRecover = Math.Round(lastBetResult.ToRecoverTotal + betResult.Recovered, 2);
                if (betResult.PL < 0)
                {
                    toRecover += Math.Round(betResult.PL, 2);
                }
                if (toRecover > -0.001)
                {
                    betResult.ToRecoverTotal = 0;
                }
                else
                {
                    betResult.ToRecoverTotal = toRecover;
                }
            }

            // RecoveryNextCycle counts losing cycles while a debt is open: each loss advances it,
            // wrapping to 0 on the loss after it reaches Cycles, the same point where Action fires
            // above; a win or zero PL keeps it, and clearing the debt resets it. With Cycles 3 it
            // runs 1, 2, 3 and the fourth loss sets it back to 0.
            if (betResult.ToRecoverTotal > -0.001)
            {
                betResult.RecoveryNextCycle = 0;
            }
            else if (betResult.PL < 0)
            {
                if (lastBetResult.RecoveryNextCycle >= stakingPlanArgs.Cycles)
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

            // Local count of results in the current cycle, used only to decide whether the cycle's
            // bet allowance is spent; it restarts at 1 when a loss advances the cycle.
            var recoveryBets = 0;

            if (betResult.ToRecoverTotal > -0.001)
            {
                recoveryBets = 0;
            }
            else if (betResult.RecoveryNextCycle > lastBetResult.RecoveryNextCycle)
            {
                recoveryBets = 1;
            }
            else
            {
                recoveryBets = lastBetResult.RecoveryBets + 1;
            }

            // ToRecoverInCycle is the debt CalcBet draws its recovery stake from. It is captured
            // from ToRecoverTotal when the cycle counter changes, carried while the cycle lasts,
            // and zeroed once more than BetsPerCycle results have passed, so no recovery is staked
            // until the next loss. With BetsPerCycle 2, a loss captures -10, a following partial
            // win still carries -10, and a second partial win zeroes it.
            if (betResult.ToRecoverTotal == 0 || recoveryBets > stakingPlanArgs.BetsPerCycle)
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

            // The stored count also resets once ToRecoverInCycle has been zeroed, so after a spent
            // allowance the count restarts while the carried cycle debt stays zero until a loss
            // starts a new cycle.
            if (betResult.ToRecoverTotal > -0.001 || betResult.ToRecoverInCycle > -0.001)
            {
                betResult.RecoveryBets = 0;
            }
            else if (betResult.RecoveryNextCycle > lastBetResult.RecoveryNextCycle)
            {
                betResult.RecoveryBets = 1;
            }
            else
            {
                betResult.RecoveryBets = lastBetResult.RecoveryBets + 1;
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
            }

            // The newest result becomes both StakingStats and the lastBetResult of the next
            // CalculateResult or CalcBet call.
            StakingProgress.BetResults.Add(betResult);
            StakingProgress.StakingStats = betResult;
            return betResult;
        }

        /// <summary>
        /// Only toggles logging on the current args, so ResetStaking must have set them first.
        /// </summary>
        public void RecordBets(Boolean recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings read by the plan; StartingBalance is fixed for a run because ChangeSettings reverts
    /// any change to it.
    /// </summary>
    public class TargetProfitStakingPlanArgs : IStakingPlanArgs
    {
        /// <summary>
        /// Keys the saved progress and is passed to the wallet callback.
        /// </summary>
        public Int32 SystemIndex { get; set; }
        public Double StartingBalance { get; set; }
        public Boolean RecordBets { get; set; }
        public Boolean PersistStaking { get; set; }
        /// <summary>
        /// For back bets every possible winner nets this amount; lay bets split it evenly across
        /// the bets.
        /// </summary>
        public Double TargetProfit { get; set; }
        /// <summary>
        /// A percentage of the cycle's debt added to each stake; above 100 the amount is not capped
        /// at the total debt.
        /// </summary>
        public Double Recovery { get; set; }
        /// <summary>
        /// Losing cycles allowed before Action is applied on the next loss.
        /// </summary>
        public Int32 Cycles { get; set; }
        public StakingAction Action { get; set; }
        /// <summary>
        /// Results per cycle that may carry a recovery stake before ToRecoverInCycle is zeroed.
        /// </summary>
        public Int32 BetsPerCycle { get; set; }
    }
}
