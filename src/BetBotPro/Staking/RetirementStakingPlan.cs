/*
 * Sizes stakes for one betting system and keeps a ledger of placed bets and settled results, which
 * it saves to a local SQLite database. ResetStaking must run first, because it sets the plan
 * arguments and loads or seeds the StakingProgress that every other method reads. CalcBet sizes
 * each new bet from the last result's Target2 and Divisor and appends it to BetsPlaced.
 * UpdateResult then turns settled orders into a BetResult chained to the one before it, replaying
 * later results when an earlier settlement is reported again. StakingProgressDbTools stores the
 * whole ledger as one JSON row per instance and system index.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    /// <summary>
    /// The staking plan for one instance. Its state lives in StakingProgress, whose BetsPlaced and
    /// BetResults lists both begin with a seed entry (BetNo 0) that later calculations chain from.
    /// </summary>
    public class RetirementStakingPlan : IStakingPlan
    {

        /// <summary>
        /// Static, so one lock is shared by every RetirementStakingPlan in the process. Result
        /// updates for all instances and systems therefore run one at a time.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();
        /// <summary>
        /// Called with the system index and the new balance for every result CalculateResult
        /// builds, including results rebuilt by a replay. It must be assigned before any settlement
        /// arrives, because invoking a null delegate throws.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        private string instanceName { get; set; }
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private RetirementStakingPlanArgs stakingPlanArgs { get; set; }

        // Methods

        public RetirementStakingPlan(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// Loads the saved ledger for this system, or builds a new one when nothing is saved for
        /// this plan. Setting clearHistory deletes the stored row first, which forces a fresh seed.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {

            // The cast yields null for any other args type, and the next dereference would then
            // throw. Callers must pass RetirementStakingPlanArgs.
            stakingPlanArgs = args as RetirementStakingPlanArgs;

            if (clearHistory)
            {
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            // Load returns an empty StakingProgress, with a null name and null lists, when no row
            // exists. The name check below then treats that the same as a ledger from a different
            // plan.
            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);


            // Builds the seed ledger. With PercStake 2, StartingBalance 1000 and AvgOdds 2.0,
            // Divisor is (2.0-1)*2 = 2 and both targets are 0.02*1000*2 = 40. CalcBet's base stake
            // of Target2/Divisor then starts at 20, which is 2% of the balance.
            if (StakingProgress.StakingPlanName != "RetirementStakingPlan")
            {

                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = "RetirementStakingPlan";

                // Seed placed-bet entry with BetNo 0, so the first real bet from CalcBet gets
                // BetNo 1.
                var betCalc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking",
                };

                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(betCalc);

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, $"Reset Retirement Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : PercStake={stakingPlanArgs.RetirementStakingPlan_PercStake} : AvgOdds={stakingPlanArgs.RetirementStakingPlan_AvgOdds} : AdjustUpwardsOnly={stakingPlanArgs.RetirementStakingPlan_AdjustUpwardsOnly} : startingBalance={stakingPlanArgs.StartingBalance}", "Staking");
                    NLog.Log(global::NLog.LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // Seed result that every later result chains from for balance, streaks, Divisor
                // and targets. Its Target1 is also the floor that Target1 never drops below.
                var betResult = new BetResult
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
                    RecoveryBets = 0,

                    Divisor = (stakingPlanArgs.RetirementStakingPlan_AvgOdds - 1) * 2,
                    //  Target   = TargetPctStart * Balance                 * Divisor
                    Target1 = (stakingPlanArgs.RetirementStakingPlan_PercStake / 100) * stakingPlanArgs.StartingBalance * ((stakingPlanArgs.RetirementStakingPlan_AvgOdds - 1) * 2),
                    Target2 = (stakingPlanArgs.RetirementStakingPlan_PercStake / 100) * stakingPlanArgs.StartingBalance * ((stakingPlanArgs.RetirementStakingPlan_AvgOdds - 1) * 2),
                };

                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(betResult);

                // StakingStats always points at the latest result.
                StakingProgress.StakingStats = betResult;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
                }
            }
        }

        // Change settings
        public void ChangeSettings(IStakingPlanArgs args)
        {

            // Requires ResetStaking to have run, since the old args and StakingProgress are read
            // here.
            var oldSettings = stakingPlanArgs;
            stakingPlanArgs = args as RetirementStakingPlanArgs;

            // With only the seed result present, no bet has settled yet. The seed is rebuilt from
            // the new settings, so a new starting balance, stake percentage or average odds takes
            // effect at once. BetsPlaced is left untouched.
            if (StakingProgress.BetResults.Count == 1)
            {
                var betResult = new BetResult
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
                    RecoveryBets = 0,

                    Divisor = (stakingPlanArgs.RetirementStakingPlan_AvgOdds - 1) * 2,
                    //  Target   = TargetPctStart * Balance                 * Divisor
                    Target1 = (stakingPlanArgs.RetirementStakingPlan_PercStake / 100) * stakingPlanArgs.StartingBalance * ((stakingPlanArgs.RetirementStakingPlan_AvgOdds - 1) * 2),
                    Target2 = (stakingPlanArgs.RetirementStakingPlan_PercStake / 100) * stakingPlanArgs.StartingBalance * ((stakingPlanArgs.RetirementStakingPlan_AvgOdds - 1) * 2),
                };

                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(betResult);

                StakingProgress.StakingStats = betResult;
            }
            else if (Math.Abs(oldSettings.StartingBalance - stakingPlanArgs.StartingBalance) > 0)
            {
                // After any settlement, a changed starting balance is ignored and the previous one
                // kept, because later balances are chained from the original seed. Other settings
                // still apply, but only through future calculations.
                stakingPlanArgs.StartingBalance = oldSettings.StartingBalance;
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, $"ChangeSettings Retirement Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : PercStake={stakingPlanArgs.RetirementStakingPlan_PercStake} : AvgOdds={stakingPlanArgs.RetirementStakingPlan_AvgOdds} : AdjustUpwardsOnly={stakingPlanArgs.RetirementStakingPlan_AdjustUpwardsOnly} : startingBalance={stakingPlanArgs.StartingBalance}", "Staking");
            }

        }


        // Calc bet
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {

            // Returns a list with one BetCalc per entry of betsToCalc. In the stop and
            // minimum-stake cases it instead returns a single zero-size entry whose BetCalcInfo
            // gives the reason.
            var betCalcList = new List<BetCalc>();
            // An unseeded ledger, meaning ResetStaking never ran or loaded nothing, yields an
            // empty list.
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return betCalcList;
            }

            // When StopAllBets is set, one zero-size entry is returned and nothing is added to
            // BetsPlaced.
            if (StakingProgress.StopAllBets)
            {
                var betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stop All Bets";
                betCalcList.Add(betCalc);

                return betCalcList;
            }

            // Both lists hold at least their seed entry here, so these reads are never null.
            var prevBetCalc = StakingProgress.BetsPlaced.LastOrDefault();
            var prevBetResult = StakingProgress.BetResults.LastOrDefault();

            var requiredReturn = prevBetResult.Target2;
            // The side of the first bet applies to all of them, so betsToCalc must hold at least
            // one entry.
            var side = betsToCalc.First().Side;
            var countBets = betsToCalc.Count;

            // matStakes is a column with one recovery stake per bet. recoveryAmount stays 0.0, so
            // each stake comes out zero, and each bet's size comes from BaseSize alone.
            Matrix<double> matStakes = null;
            var recoveryAmount = 0.0;
            if (side == Side.LAY)
            {
                // For lay bets the column is simply filled with recoveryAmount. Its Length equals
                // countBets, because the array has a single column.
                var baseMatrixLay = new double[countBets, 1];
                for (var j = 0; j < baseMatrixLay.Length; j++)
                {
                    baseMatrixLay[j, 0] = recoveryAmount;
                }
                matStakes = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(baseMatrixLay);
            }
            else
            {
                // For back bets, row i encodes the net result if selection i wins: (price_i - 1)
                // times its own stake, minus every other stake, equals recoveryAmount. Solving
                // this system dutches the stakes. For prices 3.0 and 2.0 the matrix is
                // [[2,-1],[-1,1]], the inverse is [[1,1],[1,2]], and a target r gives stakes 2r
                // and 3r. Either winner then nets exactly r.
                var baseMatrixBack = new double[countBets, countBets];
                var baseMatrix1D = new double[countBets, 1];
                for (var i = 0; i < countBets; i++)
                {
                    baseMatrix1D[i, 0] = recoveryAmount;
                    for (var j = 0; j < countBets; j++)
                    {
                        if (j == i)
                        {
                            baseMatrixBack[i, j] = betsToCalc[i].PriceForStakingCalcs - 1;
                        }
                        else
                        {
                            baseMatrixBack[i, j] = -1;
                        }
                    }
                }

                Matrix<double> baseMatrix2D = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(baseMatrixBack).Inverse();
                Matrix<double> baseMatrix1Dof = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(baseMatrix1D);

                // Inverse times the target column gives the stake for each selection.
                matStakes = baseMatrix2D.Multiply(baseMatrix1Dof);
            }

            if (matStakes == null)
            {
                var betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stakes null";
                betCalcList.Add(betCalc);

                return betCalcList;
            }

            // Tracks the smallest TotalSize across the bets so a stake under 0.01 can reject the
            // whole set.
            var smallestTotalSize = double.MaxValue;

            // Every leg of a dutch shares this BetNo, so the results of all legs map to the same
            // bet number.
            var nextBetNo = prevBetCalc.BetNo + 1;


            for (var i = 0; i < countBets; i++)
            {
                var betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BetId = betsToCalc[i].BetId;
                betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                if (countBets > 1)
                {
                    betCalc.BetCalcInfo = $"OK - Dutch Bet";
                }
                else
                {
                    betCalc.BetCalcInfo = $"OK - Single Bet";
                }
                betCalc.Side = side;
                betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                // Commission and AusTax come from the first bet and apply to every leg. A null
                // counts as 0.
                betCalc.Commission = betsToCalc.First().Commission ?? 0;
                betCalc.AusTax = betsToCalc.First().AusTax ?? 0;
                betCalc.CalcBasedOn = prevBetResult.BetNo;
                betCalc.BetNo = nextBetNo;

                // BaseSize is Target2/Divisor in both branches; only the recovery stake is grossed
                // up. With 5% commission, a recovery stake of 10 becomes 10/0.95, about 10.53, so
                // the net return still covers it.
                if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                {
                    betCalc.BaseSize = (prevBetResult.Target2 / prevBetResult.Divisor);
                    betCalc.RecoverySize = ((matStakes[i, 0] / (1.0 - betCalc.Commission)) / (1.0 - betCalc.AusTax));
                }
                else
                {
                    betCalc.BaseSize = (prevBetResult.Target2 / prevBetResult.Divisor);
                    betCalc.RecoverySize = (matStakes[i, 0]);
                }

                // TotalSize is read here to find the smallest total stake in the set.
                if (betCalc.TotalSize < smallestTotalSize)
                {
                    smallestTotalSize = betCalc.TotalSize;
                }

                betCalc.RecoveryIfBetWins = recoveryAmount;

                betCalcList.Add(betCalc);

                // Only entries with a BetId are recorded. CalculateResult later finds them by that
                // BetId to get the bet number and stake split.
                if (betCalc.BetId != null)
                {
                    betCalc.BetId = betsToCalc[i].BetId;
                    StakingProgress.BetsPlaced.Add(betCalc);

                    if (stakingPlanArgs.RecordBets)
                    {
                        NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + betCalc.ToString(), "Staking");
                    }
                }

            }

            // Only the returned list is replaced. The BetsPlaced entries added above stay in the
            // ledger.
            if (smallestTotalSize < 0.01)
            {
                betCalcList.Clear();

                var betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                betCalcList.Add(betCalc);
            }

            return betCalcList;
        }

        // Update Results
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {

            var newBetResult = new BetResult();
            // The whole update, including any replay and the save, runs under the shared static
            // lock, so concurrent settlements cannot interleave their changes to BetResults.
            using (await _mutex.LockAsync())
            {
                // A settlement whose first BetId matches a stored result replaces that result, and
                // every later result is replayed from its stored orders and commission so that
                // balance, streaks and targets chain again. Only single-bet results carry a BetId;
                // a dutched settlement matches by the stored result's orders.
                var indexCOS = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));

                // The seed result's BetId is "ResetStaking", so a real settlement matches index 1
                // or later.
                if (indexCOS > -1)
                {
                    // The ledger is rebuilt in order. Results before the match are kept, the match
                    // is recalculated from the new orders, and each later result is recomputed
                    // from its stored orders and commission. Each call appends, so every
                    // recomputed result chains from the one just rebuilt.
                    var listOfPrevBetResults = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();

                    for (var i = 0; i < listOfPrevBetResults.Count; i++)
                    {
                        if (i < indexCOS)
                        {
                            StakingProgress.BetResults.Add(listOfPrevBetResults[i]);
                        }
                        else if (i == indexCOS)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // This returns the recalculated result. newBetResult stays null if no
                            // BetsPlaced entry matches the BetId.
                            newBetResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > indexCOS)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // A stored result whose first BetId no longer matches any BetsPlaced
                            // entry makes CalculateResult return null, and that result drops out
                            // of the rebuilt list.
                            CalculateResult(listOfPrevBetResults[i].ClearedOrderSummaryList, listOfPrevBetResults[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    newBetResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // Save logs and swallows its own errors, so a failed write leaves the in-memory
                // ledger updated but not stored.
                if (stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }

            return newBetResult;
        }

        /// <summary>
        /// Builds one BetResult from a settlement and appends it to BetResults, chaining balance,
        /// streaks, recovery, Divisor and targets from the last stored result. Returns null, adding
        /// nothing, when the first order's BetId was never recorded by CalcBet.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {

            var plTotal = clearedOrderSummaryList.Sum(o => o.Profit);
            var cosFirst = clearedOrderSummaryList.First();

            // The first order's BetId stands for the whole settlement. For a dutch, any one leg
            // identifies the shared bet number.
            int indexBetsPlaced = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (indexBetsPlaced == -1)
            {
                return null;
            }

            // Commission
            double commission = 0;
            // Commission is charged only when the settlement is a net win. The market's total
            // deduction is split by this settlement's share of the market's winning profit. With
            // winning orders of 30, a market WinningProfitOnly of 60 and a deduction of 3, the
            // commission is (30/60)*3 = 1.5.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && plTotal > 0)
            {
                commission = (clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly) * marketCommission.TotalDeductionAmount;
            }

            // The last stored result, which is at least the seed, supplies every running total
            // below.
            var prevBetResult = StakingProgress.BetResults.LastOrDefault();


            var betResult = new BetResult();

            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;

            betResult.InstanceName = instanceName;
            betResult.StakingPlan = StakingProgress.StakingPlanName;
            betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            betResult.BetNo = StakingProgress.BetsPlaced[indexBetsPlaced].BetNo;

            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;
            // Only a single-order settlement stores its BetId, price and size. UpdateResult's
            // match for dutches therefore relies on ClearedOrderSummaryList.
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            betResult.PL = plTotal;
            // A break-even settlement is labelled "W", although it changes no win or loss counters
            // below.
            betResult.Result = plTotal < 0 ? "L" : "W";
            betResult.PLComm = plTotal - commission;
            betResult.PLCum = prevBetResult.PLCum + betResult.PLComm;
            betResult.Balance = prevBetResult.Balance + betResult.PLComm;
            // The simulated wallet receives the new balance before the result is appended.
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);
            betResult.BalanceMin = betResult.Balance < prevBetResult.BalanceMin ? betResult.Balance : prevBetResult.BalanceMin;
            betResult.BalanceMax = betResult.Balance > prevBetResult.BalanceMax ? betResult.Balance : prevBetResult.BalanceMax;

            if (plTotal > 0)
            {
                betResult.Wins = prevBetResult.Wins + 1;
                betResult.Losses = prevBetResult.Losses;
                betResult.WinsConsec = prevBetResult.WinsConsec + 1;
                betResult.LossesConsec = 0;
                // On a win, the part of the net profit credited to recovery is the recovery
                // stake's share of the total stake. A bet of 10 recovery out of 30 total with a
                // net profit of 15 credits 5.
                betResult.Recovered = (StakingProgress.BetsPlaced[indexBetsPlaced].RecoverySize / StakingProgress.BetsPlaced[indexBetsPlaced].TotalSize) * betResult.PLComm;
            }
            else if (plTotal < 0)
            {
                betResult.Wins = prevBetResult.Wins;
                betResult.Losses = prevBetResult.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = prevBetResult.LossesConsec + 1;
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

            double recoveryToAccount = 0;
            // ToRecoverTotal holds the outstanding deficit as zero or a negative number. Losses
            // deepen it and recovered profit reduces it, both rounded to cents.
            if (betResult.RecoveryAction != StakingAction.NOACTION)
            {
                betResult.ToRecoverTotal = 0;
            }
            else
            {
                // With a previous deficit of -20, a loss of 10 gives -30. A later win crediting 5
                // gives -25.
                recoveryToAccount = Math.Round(prevBetResult.ToRecoverTotal + betResult.Recovered, 2);
                if (betResult.PL < 0)
                {
                    recoveryToAccount += Math.Round(betResult.PL, 2);
                }

                // Anything above -0.001 counts as fully recovered and resets to 0, so small
                // rounding residue or a surplus never carries forward.
                if (recoveryToAccount > -0.001)
                {
                    betResult.ToRecoverTotal = 0;
                }
                else
                {
                    betResult.ToRecoverTotal = recoveryToAccount;
                }
            }

            // Divisor grows by one only when the losing streak becomes longer than the current
            // Divisor. With Divisor 2, the third loss in a row (3 > 2) raises it to 3, cutting the
            // next base stake from Target2/2 to Target2/3. A break-even result keeps the previous
            // streak, so it can also trigger the increase.
            if (betResult.PL > 0)
            {
                betResult.Divisor = prevBetResult.Divisor;
            }
            else if (betResult.LossesConsec > prevBetResult.Divisor)
            {
                betResult.Divisor = prevBetResult.Divisor + 1;
            }
            else
            {
                betResult.Divisor = prevBetResult.Divisor;
            }

            // Target1 moves by the gross PL: a loss of 20 lifts 40 to 60, and a later win of 30
            // would give 30. Target1 is floored at the seed's value, so that win leaves it at 40.
            var origTarget1 = StakingProgress.BetResults.First().Target1;
            if (prevBetResult.Target1 - betResult.PL < origTarget1)
            {
                betResult.Target1 = origTarget1;
            }
            else
            {
                betResult.Target1 = prevBetResult.Target1 - betResult.PL;
            }

            // With AdjustUpwardsOnly set, Target2 never drops below its previous value, so the
            // base stake can only stay level or grow until Divisor changes. Otherwise Target2
            // follows Target1 both ways.
            if (stakingPlanArgs.RetirementStakingPlan_AdjustUpwardsOnly)
            {
                if (betResult.Target1 < prevBetResult.Target2)
                {
                    betResult.Target2 = prevBetResult.Target2;
                }
                else
                {
                    betResult.Target2 = betResult.Target1;
                }
            }
            else
            {
                betResult.Target2 = betResult.Target1;
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
            }

            // Appending here is what lets UpdateResult's replay chain each recomputed result from
            // the previous one.
            StakingProgress.BetResults.Add(betResult);
            StakingProgress.StakingStats = betResult;


            return betResult;
        }

        /// <summary>
        /// Toggles logging on the current args, which ResetStaking must already have set.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings for one system of the plan.
    /// </summary>
    public class RetirementStakingPlanArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double StartingBalance { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }
        /// <summary>
        /// Given as a percentage; the plan divides it by 100 before use.
        /// </summary>
        public double RetirementStakingPlan_PercStake { get; set; }
        /// <summary>
        /// The seed Divisor is (AvgOdds - 1) * 2, so higher odds give a larger divisor and a
        /// smaller share of the target per bet.
        /// </summary>
        public double RetirementStakingPlan_AvgOdds { get; set; }
        /// <summary>
        /// When true, Target2 may rise after losses but is never lowered after wins.
        /// </summary>
        public bool RetirementStakingPlan_AdjustUpwardsOnly { get; set; }
    }

    // StakingProgress (the collection of Staking History records)
    public class StakingProgress
    {
        /// <summary>
        /// Must equal "RetirementStakingPlan" for ResetStaking to reuse a loaded ledger instead of
        /// seeding a new one.
        /// </summary>
        public string StakingPlanName { get; set; }
        public BetResult StakingStats { get; set; }
        /// <summary>
        /// Bets in the order CalcBet sized them, led by the seed entry. CalculateResult looks
        /// entries up by BetId.
        /// </summary>
        public List<BetCalc> BetsPlaced { get; set; }
        public List<BetResult> BetResults { get; set; }
        /// <summary>
        /// When true, CalcBet returns only a zero-size "Stop All Bets" entry.
        /// </summary>
        public bool StopAllBets { get; set; }
    }

    /// <summary>
    /// Reads and writes the ledger in Settings.db under the app data db folder, as one JSON row
    /// keyed by instance name and system index. Each method opens its own connection, creates the
    /// table if it is absent and works inside a transaction.
    /// </summary>
    public class StakingProgressDbTools
    {
        private string instanceName { get; set; }
        private string sqlCreateTable = @"CREATE TABLE IF NOT EXISTS tblStakingProgress (
                        StakingProgressIndex INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                        Instance STRING NOT NULL,
                        SystemIndex INTEGER NOT NULL,
                        StakingProgress STRING NOT NULL
                        )";
        private string sqlSelect = @"SELECT * FROM tblStakingProgress WHERE Instance = @Instance AND SystemIndex = @SystemIndex";
        private string sqlDelete = @"DELETE FROM tblStakingProgress WHERE Instance = @Instance AND SystemIndex = @SystemIndex";
        /// <summary>
        /// Removing the table's sqlite_sequence row lets SQLite take the next AUTOINCREMENT key
        /// from the largest key still in the table.
        /// </summary>
        private string sqlResetAutoIncrement = @"DELETE FROM sqlite_sequence WHERE NAME = 'tblStakingProgress'";
        private string sqlInsert = @"INSERT INTO tblStakingProgress (
                            Instance,
                            SystemIndex,
                            StakingProgress
                           ) VALUES (
                            @Instance,
                            @SystemIndex,
                            @StakingProgress
                            )";

        public StakingProgressDbTools(string instance)
        {
            instanceName = instance;
        }

        public StakingProgress Load(int systemIndex)
        {
            // The folder is created on demand, so a first run on a new machine works without
            // setup.
            var folder = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            DataTable dsTable = new DataTable("tblSavedStaking");
            const string dbName = "Settings.db";
            using (var conn = new SQLiteConnection($"Data Source={folder}{dbName};Version=3;"))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd5 = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd5.CommandType = CommandType.Text;
                        cmd5.ExecuteNonQuery();

                        cmd5.CommandText = sqlSelect;
                        cmd5.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                        cmd5.Parameters.Add(new SQLiteParameter("@SystemIndex", systemIndex));

                        using (SQLiteDataReader rdr = cmd5.ExecuteReader())
                        {
                            dsTable.Load(rdr);
                        }
                    }
                    tran.Commit();
                }
            }

            var stakingProgress = new StakingProgress();
            // Only the first matching row is read. With no row, an empty StakingProgress is
            // returned instead of null.
            if (dsTable.Rows.Count > 0)
            {
                // Type names are embedded with TypeNameHandling.All, so renaming or moving the
                // stored types stops older rows from deserializing.
                stakingProgress = JsonConvert.DeserializeObject<StakingProgress>(dsTable.Rows[0]["StakingProgress"].ToString(), new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple });
            }

            return stakingProgress;
        }

        /// <summary>
        /// Replaces the stored row for this instance and system, deleting and then inserting inside
        /// one transaction, so the stored JSON always reflects the whole ledger.
        /// </summary>
        public void Save(int systemIndex, StakingProgress stakingProgress)
        {
            try
            {
                var jsonString = JsonConvert.SerializeObject(stakingProgress, Formatting.Indented, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple });

                var folder = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                DataTable dsTable = new DataTable("tblSavedStaking");
                const string dbName = "Settings.db";
                using (var conn = new SQLiteConnection($"Data Source={folder}{dbName};Version=3;"))
                {
                    conn.Open();
                    using (var tran = conn.BeginTransaction())
                    {
                        using (SQLiteCommand cmd5 = new SQLiteCommand(sqlCreateTable, conn))
                        {
                            cmd5.CommandType = CommandType.Text;
                            cmd5.ExecuteNonQuery();

                            // The old row is removed first, which keeps at most one row per
                            // instance and system after each save.
                            cmd5.CommandText = sqlDelete;
                            cmd5.CommandType = CommandType.Text;
                            cmd5.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                            cmd5.Parameters.Add(new SQLiteParameter("@SystemIndex", systemIndex));
                            cmd5.ExecuteNonQuery();

                            cmd5.CommandText = sqlResetAutoIncrement;
                            cmd5.CommandType = CommandType.Text;
                            cmd5.ExecuteNonQuery();

                            cmd5.CommandText = sqlInsert;
                            cmd5.CommandType = CommandType.Text;
                            cmd5.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                            cmd5.Parameters.Add(new SQLiteParameter("@SystemIndex", systemIndex));
                            cmd5.Parameters.Add(new SQLiteParameter("@StakingProgress", jsonString));
                            cmd5.ExecuteNonQuery();
                        }
                        tran.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged and never rethrown, so callers cannot tell whether the
                // save succeeded.
                NLog.Log(global::NLog.LogLevel.Error, e, "Logs");
            }
        }

        /// <summary>
        /// Removes the stored ledger for this instance and system, so the next Load returns an
        /// empty StakingProgress. Errors are logged, not thrown.
        /// </summary>
        public void Delete(int systemIndex)
        {
            try
            {
                var folder = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                DataTable dsTable = new DataTable("tblSavedStaking");
                const string dbName = "Settings.db";
                using (var conn = new SQLiteConnection($"Data Source={folder}{dbName};Version=3;"))
                {
                    conn.Open();
                    using (var tran = conn.BeginTransaction())
                    {
                        using (SQLiteCommand cmd5 = new SQLiteCommand(sqlCreateTable, conn))
                        {
                            cmd5.CommandType = CommandType.Text;
                            cmd5.ExecuteNonQuery();

                            cmd5.CommandText = sqlDelete;
                            cmd5.CommandType = CommandType.Text;
                            cmd5.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                            cmd5.Parameters.Add(new SQLiteParameter("@SystemIndex", systemIndex));
                            cmd5.ExecuteNonQuery();

                            cmd5.CommandText = sqlResetAutoIncrement;
                            cmd5.CommandType = CommandType.Text;
                            cmd5.ExecuteNonQuery();

                            cmd5.ExecuteNonQuery();
                        }
                        tran.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                NLog.Log(global::NLog.LogLevel.Error, e, "Logs");
            }
        }
    }
}
