/*
 * Sizes bets for one numbered system. The base part of each bet has a fixed liability for a lay or
 * a fixed stake for a back, and a recovery part wins back a share of earlier losses. ResetStaking
 * must run first, because it loads or creates the StakingProgress whose BetsPlaced and BetResults
 * lists every other method reads and appends to. CalcBet turns the last result's outstanding loss
 * into per-bet stakes and records them. UpdateResult matches settled orders back to those records
 * through CalculateResult, which chains balance, counters and recovery-cycle state from the
 * previous result. If an already settled bet is settled again, later results are replayed.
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
    public class FixedLiabilityStake : IStakingPlan
    {
        /// <summary>
        /// Static, so one lock is shared by every instance in the process; UpdateResult holds it so
        /// settlements for all systems are applied one at a time.
        /// </summary>
        static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// Invoked without a null check by CalculateResult with the system index and new balance
        /// after each computed result, including replayed ones, so it must be assigned before the
        /// first settlement.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        private string instanceName { get; set; }
        /// <summary>
        /// Its last BetResult is the state that the next CalcBet and CalculateResult build on.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        /// <summary>
        /// Set through an "as" cast, so args of any other type leave it null.
        /// </summary>
        private FixedLiabilityStakeArgs stakingPlanArgs { get; set; }

        public FixedLiabilityStake(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// Optionally deletes the stored progress for the system, then loads it; fresh state is
        /// created only when the loaded plan name is not "FixedLiabilityStake", so a saved run of
        /// this plan resumes as it was.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            stakingPlanArgs = args as FixedLiabilityStakeArgs;

            if (clearHistory)
            {
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // - Time to Reset Staking Plan??
            if (StakingProgress.StakingPlanName != "FixedLiabilityStake")
            {
                // New set of stats
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = "FixedLiabilityStake";

                // Sentinel bet with BetNo 0, so the first real bet from CalcBet gets number 1 and
                // the lists have an entry when CalcBet and CalculateResult read their last items.
                BetCalc betCalc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking",
                };

                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(betCalc);

                // Logging is controlled by RecordBets alone and does not change any staking state.
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, $"Reset FixedLiabilityStake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : initialStake={stakingPlanArgs.FixedLiabilityStake_Stake} : startingBalance={stakingPlanArgs.StartingBalance} : recovery={stakingPlanArgs.Recovery} : cycles={stakingPlanArgs.Cycles} : action={stakingPlanArgs.Action}", "Staking");
                    NLog.Log(global::NLog.LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // Seed result with zero P/L and nothing to recover; the first CalculateResult adds
                // to its Balance, BalanceMin, BalanceMax and counters, so it fixes the starting
                // balance of the run.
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
                };
            }
        }

        /// <summary>
        /// Reads the previous args without a null check, so ResetStaking must have run. Every
        /// setting can change except StartingBalance: a new value is overwritten with the old one,
        /// and while only the seed result exists its balances are rewritten to that old value.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            var oldargs = stakingPlanArgs;
            stakingPlanArgs = args as FixedLiabilityStakeArgs;

            if (Math.Abs(oldargs.StartingBalance - stakingPlanArgs.StartingBalance) > 0.00)
            {
                // Changed Starting Balance
                stakingPlanArgs.StartingBalance = oldargs.StartingBalance; // Restore Old Setting
                if (StakingProgress.BetResults.Count == 1)
                {
                    StakingProgress.BetResults.Last().Balance = oldargs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = oldargs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = oldargs.StartingBalance;
                }
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, $"ChangeSettings FixedLiabilityStake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : initialStake={stakingPlanArgs.FixedLiabilityStake_Stake} : startingBalance={stakingPlanArgs.StartingBalance} : recovery={stakingPlanArgs.Recovery} : cycles={stakingPlanArgs.Cycles} : action={stakingPlanArgs.Action}", "Staking");
            }
        }

        /// <summary>
        /// Returns one BetCalc per entry in betsToCalc, or a single zero-size record explaining why
        /// nothing should be placed. betsToCalc must be non-empty, and more than one entry is sized
        /// as a dutch across selections.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            var calcResults = new List<BetCalc>();

            // Without ResetStaking there is no history to build on, so an empty list is returned.
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null) { return calcResults; }

            // - Have We Been Instructed To Stop All Bets?
            if (StakingProgress.StopAllBets)
            {
                // Stop All Subsequent Bets
                BetCalc betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0.0;
                betCalc.RecoverySize = 0.0;
                betCalc.BetCalcInfo = "Stop All Bets";
                calcResults.Add(betCalc);
                return calcResults;
            }

            var lastBetCalc = StakingProgress.BetsPlaced.LastOrDefault();
            var lastBetResult = StakingProgress.BetResults.LastOrDefault(); ;

            // Only the first bet's side is read, so every entry is sized as that side.
            var betToCalc = betsToCalc.First();
            var side = betToCalc.Side;

            var numberOfBetsToSpan = betsToCalc.Count;

            Matrix<double> backOrLaySizes = null;

            // Amount To Be Recovered
            var amountRecovery = (-lastBetResult.ToRecoverInCycle * stakingPlanArgs.Recovery) / 100.0;

            // If Recovery <= 100%, If we place a bet and we win, We need to make sure we recover just enough so our total balance is always at zero or greater, ie, We do not try to recovery anymore than the total losses recognizing that we need to recover an amount equal to our base bet. 
            if (stakingPlanArgs.Recovery <= 100)
            {
                // Example: ToRecoverTotal -8 with amountRecovery 10 lowers it to 8. Above 100
                // percent this cap is skipped and more than the loss may be targeted.
                if (-lastBetResult.ToRecoverTotal < amountRecovery)
                {
                    amountRecovery = -lastBetResult.ToRecoverTotal;
                }
            }

            // A winning lay returns its stake, so each lay in the set gets the full recovery
            // amount as its recovery stake.
            if (side == Side.LAY)
            {
                var stakeRecovery = amountRecovery;
                var stakeRecoveryArray = new double[numberOfBetsToSpan, 1];

                for (var x = 0; x < stakeRecoveryArray.Length; x++)
                {
                    stakeRecoveryArray[x, 0] = stakeRecovery;
                }

                backOrLaySizes = DenseMatrix.OfArray(stakeRecoveryArray);
            }
            else
            {
                // - Matrix
                var backStakesArray = new double[numberOfBetsToSpan, numberOfBetsToSpan];
                var backAmountsArray = new double[numberOfBetsToSpan, 1];

                // Builds A·s = b, where row r says that if selection r wins, its stake times
                // (price - 1) minus all other stakes equals the recovery amount. Example: prices 3
                // and 4 with recovery 10 give 2a - b = 10 and -a + 3b = 10, so a = 8 and b = 6.
                for (var row = 0; row < numberOfBetsToSpan; row++)
                {
                    // Row Defines Stakes
                    backAmountsArray[row, 0] = amountRecovery;

                    for (var col = 0; col < numberOfBetsToSpan; col++)
                    {
                        // Column Defines Outcomes, Pre-Populate All Results As -1
                        if (col == row) // Stake = Main Stake
                        {
                            backStakesArray[row, col] = betsToCalc[row].PriceForStakingCalcs - 1;
                        }
                        else
                        {
                            backStakesArray[row, col] = -1;
                        }
                    }
                }

                var backStakes = DenseMatrix.OfArray(backStakesArray);
                // With one bet the inverse is just 1/(price - 1), so price 3 and recovery 10 give
                // a recovery stake of 5.
                var backStakesInverse = backStakes.Inverse();

                var backAmounts = DenseMatrix.OfArray(backAmountsArray);
                backOrLaySizes = backStakesInverse.Multiply(backAmounts);
            }

            if (backOrLaySizes == null)
            {
                BetCalc betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0.0;
                betCalc.RecoverySize = 0.0;
                betCalc.BetCalcInfo = "Stakes null";
                calcResults.Add(betCalc);
            }
            else
            {
                var minLiability = double.MaxValue;
                // All legs of a dutch share the next number after the last stored BetCalc.
                var calcBetNo = lastBetCalc.BetNo + 1;
                // - Prepare CalcBet Per Bet
                for (var numberBetsToCalc = 0; numberBetsToCalc < numberOfBetsToSpan; numberBetsToCalc++)
                {
                    var calcRecord = new BetCalc();
                    calcRecord.InstanceName = instanceName;
                    calcRecord.StakingPlan = StakingProgress.StakingPlanName;
                    calcRecord.BetId = betsToCalc[numberBetsToCalc].BetId;
                    calcRecord.SystemName = stakingPlanArgs.SystemIndex.ToString();
                    if (numberOfBetsToSpan > 1) { calcRecord.BetCalcInfo = "OK - Dutch Bet"; }
                    else { calcRecord.BetCalcInfo = "OK - Single Bet"; }
                    calcRecord.Side = side;
                    calcRecord.BasePrice = betsToCalc[numberBetsToCalc].PriceForStakingCalcs;
                    // Commission and tax are taken from the first bet and applied to every leg.
                    calcRecord.Commission = betToCalc.Commission.GetValueOrDefault();
                    calcRecord.AusTax = betToCalc.AusTax.GetValueOrDefault();
                    // Ties this calculation to the result it was based on.
                    calcRecord.CalcBasedOn = lastBetResult.BetNo;
                    calcRecord.BetNo = calcBetNo;

                    if (calcRecord.Commission > 0 || calcRecord.AusTax > 0)
                    {
                        // A lay's base stake is the fixed liability divided by (price - 1), so
                        // losing it costs exactly FixedLiabilityStake_Stake; for example, 20 at
                        // price 5 gives 5. A back stakes the fixed amount directly.
                        if (calcRecord.Side == Side.LAY) { calcRecord.BaseSize = (stakingPlanArgs.FixedLiabilityStake_Stake / (calcRecord.BasePrice - 1)); }
                        else { calcRecord.BaseSize = stakingPlanArgs.FixedLiabilityStake_Stake; }
                        // The recovery stake is grossed up so that a win still nets the planned
                        // amount after commission and tax; for example, 10 with 0.05 commission
                        // becomes about 10.53.
                        calcRecord.RecoverySize = backOrLaySizes[numberBetsToCalc, 0] / (1 - calcRecord.Commission) / (1 - calcRecord.AusTax);
                    }
                    else
                    {
                        if (calcRecord.Side == Side.LAY) { calcRecord.BaseSize = (stakingPlanArgs.FixedLiabilityStake_Stake / (calcRecord.BasePrice - 1)); }
                        else { calcRecord.BaseSize = stakingPlanArgs.FixedLiabilityStake_Stake; }
                        calcRecord.RecoverySize = backOrLaySizes[numberBetsToCalc, 0];
                    }

                    // Holds the smallest TotalSize among the legs for the size check below.
                    if (calcRecord.TotalSize < minLiability) { minLiability = calcRecord.TotalSize; }

                    // Stored so that CalculateResult can scale the recovery actually achieved when
                    // this bet wins.
                    calcRecord.RecoveryIfBetWins = amountRecovery;

                    calcResults.Add(calcRecord);

                    // Only records carrying a BetId go into BetsPlaced, where CalculateResult
                    // later finds them by that id.
                    if (calcRecord.BetId != null)
                    {
                        // Assign to ExchangeFacility Response BetId
                        calcRecord.BetId = betsToCalc[numberBetsToCalc].BetId;

                        // Save Bet
                        StakingProgress.BetsPlaced.Add(calcRecord);
                        if (stakingPlanArgs.RecordBets) { NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + calcRecord.ToString(), "Staking"); }
                    }
                }

                // If any leg is under 0.01, the whole set is replaced by one zero-size record, so
                // no leg is returned for placing; records already added to BetsPlaced stay there.
                if (minLiability < 0.01)
                {
                    calcResults.Clear();
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0.0;
                    betCalc.RecoverySize = 0.0;
                    betCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                    calcResults.Add(betCalc);
                }
            }

            // Return Result
            return calcResults;
        }

        /// <summary>
        /// Applies a settlement under the shared lock and returns its result. Afterwards the whole
        /// progress is saved when PersistStaking is set. Matching uses the BetId of the first order
        /// in the list.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            var betResult = new BetResult();

            using (await _mutex.LockAsync())
            {
                // A BetId already in the results, or among a stored dutch's orders, means this is a
                // resettlement.
                var x = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));

                // Results before x are kept, x is recomputed from the new orders, and each later
                // result is replayed from its stored orders and commission. CalculateResult chains
                // from the last entry in BetResults, so this order is what carries balances and
                // recovery state through.
                if (x > -1)
                {
                    // Recalculate the results based on a change to BetResult we have already processed
                    var brLst = StakingProgress.BetResults.ToList();

                    StakingProgress.BetResults.Clear();

                    for (var i = 0; i < brLst.Count; i++)
                    {
                        if (i < x) // < not <=
                        {
                            StakingProgress.BetResults.Add(brLst[i]);
                        }
                        else if (i == x)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");

                            // The caller receives this recomputed result, not the last replayed
                            // one.
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > x)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");

                            // Replays also call UpdateAndSaveSimWalletAction, so the wallet ends
                            // at the final replayed balance.
                            CalculateResult(brLst[i].ClearedOrderSummaryList, brLst[i].MarketCommission);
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
        /// Builds one BetResult from a set of settled orders, either a single bet or all legs of a
        /// dutch. Every running figure is chained from the last entry in BetResults, and the new
        /// result is appended there. Returns null and records nothing when the first order's BetId
        /// matches no stored BetCalc.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            var plTotal = clearedOrderSummaryList.Sum(o => o.Profit);

            var cosFirst = clearedOrderSummaryList.First();

            // ** Get Correct BetCalc
            int indexBetCalc = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);

            // ** Not found
            if (indexBetCalc == -1) { return null; }

            // ** Commission
            var commission = 0.0;

            // Market commission is shared out by this set's part of the market's winning profit;
            // for example, 30 of 60 winning profit against a 3.00 deduction is charged 1.50. A
            // losing or break-even set pays none.
            if (marketCommission.CommissionActive)
            {
                if (marketCommission.TotalDeductionAmount > 0 && plTotal > 0)
                {
                    commission = (clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly) * marketCommission.TotalDeductionAmount;
                }
            }

            // ** Get Last Recorded Result
            BetResult lastBetResult = StakingProgress.BetResults.LastOrDefault();

            BetResult betResult = new BetResult();



            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;

            betResult.InstanceName = instanceName;
            betResult.StakingPlan = StakingProgress.StakingPlanName;
            betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();

            // The bet number assigned in CalcBet, shared by every leg of a dutch.
            betResult.BetNo = StakingProgress.BetsPlaced[indexBetCalc].BetNo;

            betResult.Side = cosFirst.Side;
            // Price and size details are filled only for a single order; dutch results leave them
            // unset.
            betResult.BetsInResult = clearedOrderSummaryList.Count;

            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }

            betResult.PL = plTotal;
            // A zero P/L is labelled W, although the counters below treat it as even.
            betResult.Result = plTotal < 0 ? "L" : "W";
            betResult.PLComm = plTotal - commission;
            betResult.PLCum = lastBetResult.PLCum + betResult.PLComm;

            betResult.Balance = lastBetResult.Balance + betResult.PLComm;

            // Called before the counters and recovery fields are filled in and before the result
            // is stored.
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);

            betResult.BalanceMin = betResult.Balance < lastBetResult.BalanceMin ? betResult.Balance : lastBetResult.BalanceMin;
            betResult.BalanceMax = betResult.Balance > lastBetResult.BalanceMax ? betResult.Balance : lastBetResult.BalanceMax;

            if (plTotal > 0)
            {
                // - Win
                betResult.Wins = lastBetResult.Wins + 1;
                betResult.Losses = lastBetResult.Losses;
                betResult.WinsConsec = lastBetResult.WinsConsec + 1;
                betResult.LossesConsec = 0;

                // While bets are stopped, RecoveryAction is left as created.
                if (!StakingProgress.StopAllBets)
                {
                    betResult.RecoveryAction = StakingAction.NOACTION;
                }

                // The first order with Profit zero or above is taken as the winning leg; if its id
                // has no BetCalc, the first order's BetCalc is used.
                var cosWinner = clearedOrderSummaryList.First(o => o.Profit >= 0);
                int winnerCalcIndex = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosWinner.BetId);
                if (winnerCalcIndex == -1)
                {
                    winnerCalcIndex = indexBetCalc;
                }
                // Credited recovery scales with how much of the planned size was settled and is
                // rounded up to the cent; for example, 6 settled of TotalSize 8 with
                // RecoveryIfBetWins 10 gives 7.50.
                var rec = Math.Ceiling(cosWinner.SizeSettled / StakingProgress.BetsPlaced[winnerCalcIndex].TotalSize * StakingProgress.BetsPlaced[winnerCalcIndex].RecoveryIfBetWins * 100) / 100;
                betResult.Recovered = rec;
            }
            else if (plTotal < 0)
            {
                // - Loss
                betResult.Wins = lastBetResult.Wins;
                betResult.Losses = lastBetResult.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = lastBetResult.LossesConsec + 1;

                if (!StakingProgress.StopAllBets)
                {
                    // Once the cycle counter has reached Cycles, a further loss triggers the
                    // configured Action; STOP also makes every later CalcBet return "Stop All
                    // Bets".
                    if (lastBetResult.RecoveryNextCycle >= stakingPlanArgs.Cycles)
                    {
                        // Complete
                        betResult.RecoveryAction = stakingPlanArgs.Action;

                        if (betResult.RecoveryAction == StakingAction.STOP)
                        {
                            StakingProgress.StopAllBets = true;
                        }
                    }
                    else
                    {
                        // Recovery Mode
                        betResult.RecoveryAction = StakingAction.NOACTION;
                    }
                }

                betResult.Recovered = 0;
            }
            else
            {
                // - Even
                betResult.Wins = lastBetResult.Wins;
                betResult.Losses = lastBetResult.Losses;
                betResult.WinsConsec = lastBetResult.WinsConsec;
                betResult.LossesConsec = lastBetResult.LossesConsec;
                betResult.Recovered = 0;
            }


            betResult.Timestamp = DateTime.Now;


            // - Calc Rest
            if (betResult.RecoveryAction != StakingAction.NOACTION)
            {
                // Any action other than NOACTION drops the outstanding loss, so recovery starts
                // afresh.
                betResult.ToRecoverTotal = 0;
            }
            else
            {
                // The outstanding loss is negative: recovery adds back and a loss subtracts, both
                // rounded to cents, and anything above -0.001 counts as cleared. Example: -20 plus
                // 7.50 recovered gives -12.50, while -20 and a 5.00 loss give -25.00.
                var torecovertotal = Math.Round((lastBetResult.ToRecoverTotal + betResult.Recovered),2);

                if (betResult.PL < 0) { torecovertotal += Math.Round(betResult.PL,2); }

                if (torecovertotal > -0.001) { betResult.ToRecoverTotal = 0; }
                else { betResult.ToRecoverTotal = torecovertotal; }
            }

            // Cleared debt resets the counter, and wins or evens keep it. A loss raises it by one
            // until it has reached Cycles, and then the next loss resets it to 0; with Cycles 2,
            // three losses move it to 1, 2, then 0.
            if (betResult.ToRecoverTotal > -0.001 )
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

            // A snapshot of the total is taken whenever the counter changes and held between
            // changes, and CalcBet recovers its Recovery percent of this snapshot per bet.
            // Example: a snapshot of -20 stays -20 after a win brings the total to -12.50.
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

            if (stakingPlanArgs.RecordBets)
            {
                foreach(ClearedOrderSummary c in clearedOrderSummaryList)
                {
                    NLog.Log(global::NLog.LogLevel.Info, c.ToString(), "Staking");
                }
                NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
            }

            // ** Save Result
            StakingProgress.BetResults.Add(betResult);
            // StakingStats follows the newest result, including during replay.
            StakingProgress.StakingStats = betResult;

            return betResult;
        }

        /// <summary>
        /// Only switches logging, by editing the current args object, so ResetStaking or
        /// ChangeSettings must have set it.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }

    }


}
