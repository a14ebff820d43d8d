/*
 * Sizes back bets with a fractional Kelly formula and keeps, per betting system, a ledger of
 * placed bets and settled results. ResetStaking sets the arguments and loads or seeds the
 * StakingProgress. CalcBet then sizes each requested bet from the latest result's balance and
 * records it in BetsPlaced. UpdateResult matches settled orders back to those records and appends
 * a BetResult whose balance follows from the previous one. A settlement for a bet that already has
 * a result rebuilds every result from that point, with a static lock serializing all KellyStake
 * objects.
 */
using BetBotPro.Models.Betfair.Methods;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using BetBotPro.Models;

namespace BetBotPro.Staking
{
    /// <summary>
    /// Back-side Kelly plan. Each object works for one instance name and persists its progress per
    /// SystemIndex.
    /// </summary>
    public class KellyStake : IStakingPlan
    {
        /// <summary>
        /// Receives the system index and the new balance each time CalculateResult builds a result,
        /// including during a replay, so it must be assigned before any settlement arrives.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        string instanceName { get; set; }
        /// <summary>
        /// In this ledger, BetsPlaced lists the recorded calcs and BetResults chains the settled
        /// results. The last result's balance sizes new stakes, and StakingStats repeats that last
        /// result.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        /// <summary>
        /// As a static field, one lock is shared by every KellyStake object, so settlements from
        /// different objects never interleave.
        /// </summary>
        static readonly AsyncLock _mutex = new AsyncLock();
        StakingProgressDbTools stakingProgressDbTools { get; set; }
        KellyStakeArgs stakingPlanArgs { get; set; }

        public KellyStake(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// Loads this system's stored progress, optionally deleting it first, and builds a fresh
        /// ledger when the loaded progress is not this plan's. It must run before CalcBet,
        /// UpdateResult or RecordBets, which depend on the arguments and progress set here.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // Any argument type other than KellyStakeArgs leaves stakingPlanArgs null through the
            // as cast.
            stakingPlanArgs = args as KellyStakeArgs;

            if (clearHistory)
            {
                // Removes the stored history for this system index before it is loaded.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // Progress named KellyStake is kept as loaded, so StartingBalance only matters when
            // the ledger is rebuilt here.
            if (StakingProgress.StakingPlanName != "KellyStake")
            {
                //new staking plan selected
                //intantiate a new Staking Progress
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = "KellyStake";

                //reset bet calc list
                var calc1 = new BetCalc();
                calc1.InstanceName = instanceName;
                calc1.StakingPlan = StakingProgress.StakingPlanName;
                calc1.SystemName = stakingPlanArgs.SystemIndex.ToString();
                // The seed's BetNo 0 makes the first calculated bet number 1.
                calc1.BetNo = 0;
                calc1.BetId = "ResetStaking";
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(calc1);

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, $"Reset Kelly Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : StartingBalance={stakingPlanArgs.StartingBalance} : Divisor={stakingPlanArgs.Divisor} : WinProbability={stakingPlanArgs.WinProbability}", "Staking");
                    NLog.Log(LogLevel.Info, calc1.ToString(), "Staking");
                }

                //reset bet result list
                var result1 = new BetResult();
                result1.InstanceName = instanceName;
                result1.StakingPlan = StakingProgress.StakingPlanName;
                result1.SystemName = stakingPlanArgs.SystemIndex.ToString();
                result1.PL = 0;
                result1.PLComm = 0;
                result1.PLCum = 0;
                // The seed result's balance is the starting balance that the first stakes and the
                // first settlement build on.
                result1.Balance = stakingPlanArgs.StartingBalance;
                result1.BalanceMin = stakingPlanArgs.StartingBalance;
                result1.BalanceMax = stakingPlanArgs.StartingBalance;
                result1.Wins = 0;
                result1.Losses = 0;
                result1.WinsConsec = 0;
                result1.LossesConsec = 0;
                result1.BetNo = 0;
                result1.Timestamp = DateTime.Now;
                result1.BetId = "ResetStaking";
                result1.RecoveryNextCycle = 0;
                result1.RecoveryAction = StakingAction.NOACTION;
                result1.Recovered = 0;
                result1.ToRecoverTotal = 0;
                result1.ToRecoverInCycle = 0;

                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(result1);
                StakingProgress.StakingStats = result1;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, result1.ToString(), "Staking");
                }
            }
        }

        /// <summary>
        /// Replaces the arguments while leaving the ledger alone, so new stakes use the new Divisor
        /// and WinProbability on the current balance.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            stakingPlanArgs = args as KellyStakeArgs;
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, $"ChangeSettings Kelly Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : StartingBalance={stakingPlanArgs.StartingBalance} : Divisor={stakingPlanArgs.Divisor} : WinProbability={stakingPlanArgs.WinProbability}", "Staking");
            }
        }

        /// <summary>
        /// Produces one BetCalc per requested bet, all with the same new bet number, or else one
        /// zero-size BetCalc whose BetCalcInfo says why no bet should go out. At least one bet must
        /// be passed, since First() is read.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            var listBetCalc = new List<BetCalc>();

            //if instance has been running without the staking plan, start new list
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return listBetCalc;
            }

            // Stopping returns a single zero-size BetCalc and records nothing in BetsPlaced.
            if (StakingProgress.StopAllBets)
            {
                BetCalc calcStop = new BetCalc();
                calcStop.InstanceName = instanceName;
                calcStop.StakingPlan = StakingProgress.StakingPlanName;
                calcStop.BaseSize = 0;
                calcStop.RecoverySize = 0;
                calcStop.BetCalcInfo = "Stop All Bets";
                listBetCalc.Add(calcStop);
                return listBetCalc;
            }

            // The last calc supplies the bet number and the last result supplies the balance.
            var calcPrev = StakingProgress.BetsPlaced.LastOrDefault();
            var resultPrev = StakingProgress.BetResults.LastOrDefault();
            var firstBetToCalc = betsToCalc.First();
            // Side, Commission and AusTax of the first bet are used for every bet in a Dutch
            // group.
            Side side = firstBetToCalc.Side;
            var minTotalSize = double.MaxValue;
            // One number for the whole call, so Dutch bets are counted together.
            var betNo = calcPrev.BetNo + 1;
            var lenCalcs = betsToCalc.Count;
            // Declared outside the loop so the minimum-stake message shows the last bet's amount.
            var stakeSize = 0.0;

            for (int i = 0; i < lenCalcs; i++)
            {
                var singleBetCalc = new BetCalc();
                singleBetCalc.InstanceName = instanceName;
                singleBetCalc.StakingPlan = StakingProgress.StakingPlanName;
                singleBetCalc.BetId = betsToCalc[i].BetId;
                singleBetCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                if (lenCalcs > 1)
                {
                    singleBetCalc.BetCalcInfo = "OK - Dutch Bet";
                }
                else
                {
                    singleBetCalc.BetCalcInfo = "OK - Single Bet";
                }
                singleBetCalc.Side = side;
                singleBetCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                singleBetCalc.Commission = firstBetToCalc.Commission ?? 0;
                singleBetCalc.AusTax = firstBetToCalc.AusTax ?? 0;
                singleBetCalc.CalcBasedOn = resultPrev.BetNo;
                singleBetCalc.BetNo = betNo;
                // Recovery stays zero for every bet this plan sizes, so Recovered works out to
                // zero when they settle.
                singleBetCalc.RecoverySize = 0;

                // Turns the percentage into a fraction.
                var winProbPercent = stakingPlanArgs.WinProbability / 100.0;
                // Kelly fraction for a back bet at net odds b = price − 1 is (b·p − (1 − p)) / b,
                // multiplied by the balance and divided by Divisor. Example: balance 100, price 3
                // and WinProbability 50 give (2 × 0.5 − 0.5) / 2 = 0.25, so 25, and Divisor 2
                // makes 12.5. At a price of 1 / p or below, the amount is zero or negative.
                stakeSize = resultPrev.Balance * ((((singleBetCalc.BasePrice - 1) * winProbPercent) - (1 - winProbPercent)) / (singleBetCalc.BasePrice - 1)) / stakingPlanArgs.Divisor;
                // There is no liability option, so the Kelly amount is the back stake.
                singleBetCalc.BaseSize = stakeSize;

                if (singleBetCalc.TotalSize < minTotalSize)
                {
                    minTotalSize = singleBetCalc.TotalSize;
                }
                singleBetCalc.RecoveryIfBetWins = 0;
                listBetCalc.Add(singleBetCalc);

                // A calc enters BetsPlaced only with a BetId, which is how CalculateResult later
                // finds it.
                if (singleBetCalc.BetId != null)
                {
                    singleBetCalc.BetId = betsToCalc[i].BetId;
                    StakingProgress.BetsPlaced.Add(singleBetCalc);
                    if (stakingPlanArgs.RecordBets)
                        NLog.Log(LogLevel.Info, "BetPlaced: " + singleBetCalc.ToString(), "Staking");
                }
            }

            // If any bet's TotalSize is under 0.01, the whole group is swapped for one zero-size
            // BetCalc reporting the last Kelly amount. Example: balance 100, price 2 and
            // WinProbability 50 give (1 × 0.5 − 0.5) / 1 = 0.
            if (minTotalSize < 0.01)
            {
                listBetCalc.Clear();
                var calcMinReached = new BetCalc();
                calcMinReached.InstanceName = instanceName;
                calcMinReached.StakingPlan = StakingProgress.StakingPlanName;
                calcMinReached.BaseSize = 0;
                calcMinReached.RecoverySize = 0;
                calcMinReached.BetCalcInfo = $"Minimum Stake less than 0.01 - KellyStake Calc = {stakeSize}";
                listBetCalc.Add(calcMinReached);
            }

            return listBetCalc;
        }

        /// <summary>
        /// Records a settlement and returns its BetResult. When the first BetId already appears in
        /// a stored result, that result and all after it are recomputed in order, because balances
        /// and counters carry forward from result to result.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();
            // Held through the rebuild and the save, so the list is never seen half rebuilt.
            using (await _mutex.LockAsync())
            {
                // Matching relies on the first cleared order's BetId alone. The null check covers
                // the seed result, which has no cleared orders.
                int index = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));
                if (index > -1)
                {
                    //we need to recalculate - remove
                    List<BetResult> currentBetResults = StakingProgress.BetResults.ToList();
                    // The old results were copied first, since the loop refills the same list it
                    // empties here.
                    StakingProgress.BetResults.Clear();
                    for (int i = 0; i < currentBetResults.Count; i++)
                    {
                        if (i < index)
                        {
                            StakingProgress.BetResults.Add(currentBetResults[i]);
                        }
                        else if (i == index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // The incoming settlement replaces the matched result and becomes the
                            // return value.
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // Later results are rebuilt from their stored cleared orders and
                            // commission, so their balances follow the change. Any whose bet is
                            // missing from BetsPlaced yields null and is dropped.
                            CalculateResult(currentBetResults[i].ClearedOrderSummaryList, currentBetResults[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    //do normal calculation
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // PersistStaking saves the entire ledger after each settlement.
                if (stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }

            }

            return betResult;
        }

        /// <summary>
        /// Appends the BetResult for one settled group, with P/L, balance and counters continuing
        /// from the previous result. It returns null without appending when the first order's BetId
        /// is not in BetsPlaced.
        /// </summary>
        BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            //get profit in order to work out if win or lose
            var clearedOrderProfit = clearedOrderSummaryList.Sum(o => o.Profit);
            // The first order's BetId finds the placed calc, and its Side goes onto the result.
            var cosFirst = clearedOrderSummaryList.First();
            //find bet in betsplaced
            int indexCalc = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (indexCalc == -1)
            {
                //bet not found 
                return null;
            }

            double commissionAmount = 0.0;

            //Calcluate if result has commission rate and if this bet was a winning bet
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && clearedOrderProfit > 0)
            {
                // Commission is taken only when active, with a positive deduction and a net
                // profit. The group's share is its winning profit over the market's
                // WinningProfitOnly times the deduction, so 20 of 80 with a deduction of 4 gives
                // 1.
                commissionAmount = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            //calc result object
            var resultPrev = StakingProgress.BetResults.LastOrDefault();
            BetResult betResult = new BetResult();

            //set mkt total commision
            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;

            betResult.InstanceName = instanceName;
            betResult.StakingPlan = StakingProgress.StakingPlanName;
            betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            // The placed calc's BetNo is reused, so a Dutch group shares one number.
            betResult.BetNo = StakingProgress.BetsPlaced[indexCalc].BetNo;
            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;
            // Bet details are copied only for a single-bet result.
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }

            betResult.PL = clearedOrderProfit;
            // Any non-negative net profit is labelled W, even zero.
            if (clearedOrderProfit < 0)
            {
                betResult.Result = "L";
            }
            else
            {
                betResult.Result = "W";
            }
            // The after-commission profit feeds the cumulative P/L and the balance, and that
            // balance sizes the next CalcBet.
            betResult.PLComm = clearedOrderProfit - commissionAmount;
            betResult.PLCum = resultPrev.PLCum + betResult.PLComm;
            betResult.Balance = resultPrev.Balance + betResult.PLComm;
            // Runs for replayed results too, leaving the wallet at the final replayed balance.
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);

            // Running lowest and highest balances since the seed.
            if (betResult.Balance < resultPrev.BalanceMin)
            {
                betResult.BalanceMin = betResult.Balance;
            }
            else
            {
                betResult.BalanceMin = resultPrev.BalanceMin;
            }
            if (betResult.Balance > resultPrev.BalanceMax)
            {
                betResult.BalanceMax = betResult.Balance;
            }
            else
            {
                betResult.BalanceMax = resultPrev.BalanceMax;
            }

            //if this bet is a win
            if (clearedOrderProfit > 0)
            {
                // A win extends the winning streak and resets the losing one.
                betResult.Wins = resultPrev.Wins + 1;
                betResult.Losses = resultPrev.Losses;
                betResult.WinsConsec = resultPrev.WinsConsec + 1;
                betResult.LossesConsec = 0;

                //if stop all is pushed, stop recover bets also
                if (!StakingProgress.StopAllBets)
                {
                    // When StopAllBets is on, RecoveryAction is not touched.
                    betResult.RecoveryAction = StakingAction.NOACTION;
                }

                //Calculate Recovered if bet is successfull recovery
                betResult.Recovered = (StakingProgress.BetsPlaced[indexCalc].RecoverySize / StakingProgress.BetsPlaced[indexCalc].TotalSize) * betResult.PLComm;

            }
            //if this bet is a loss
            else if (clearedOrderProfit < 0)
            {
                // A loss extends the losing streak and resets the winning one.
                betResult.Wins = resultPrev.Wins;
                betResult.Losses = resultPrev.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = resultPrev.LossesConsec + 1;
            }
            //if this bet is a void
            else
            {
                // Counters carry over unchanged when the net profit is zero.
                betResult.Wins = resultPrev.Wins;
                betResult.Losses = resultPrev.Losses;
                betResult.WinsConsec = resultPrev.WinsConsec;
                betResult.LossesConsec = resultPrev.LossesConsec;

                betResult.Recovered = 0;
            }

            betResult.Timestamp = DateTime.Now;
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
            }
            // This result becomes the base for the next stake and the next settlement.
            StakingProgress.BetResults.Add(betResult);
            StakingProgress.StakingStats = betResult;

            return betResult;
        }

        /// <summary>
        /// Changes only the logging flag on the current arguments, which must already be set.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings for KellyStake, given to ResetStaking and ChangeSettings.
    /// </summary>
    public class KellyStakeArgs : IStakingPlanArgs
    {
        /// <summary>
        /// Identifies the stored progress and becomes SystemName.
        /// </summary>
        public int SystemIndex { get; set; }
        /// <summary>
        /// Read only when a new ledger is seeded.
        /// </summary>
        public double StartingBalance { get; set; }
        /// <summary>
        /// Fraction of full Kelly to bet, so 4 stakes a quarter.
        /// </summary>
        public double Divisor { get; set; }
        /// <summary>
        /// Win chance as a percentage, divided by 100 before use.
        /// </summary>
        public double WinProbability { get; set; }
        /// <summary>
        /// Turns Staking log entries on or off.
        /// </summary>
        public bool RecordBets { get; set; }
        /// <summary>
        /// When true, every settlement is followed by a save.
        /// </summary>
        public bool PersistStaking { get; set; }
    }
}
