using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using NLog;
using NLog.Fluent;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    /// <summary>
    /// Staking plan where every bet is InitialStake plus a recovery stake of InitialStake ×
    /// (multiplier − 1). The multiplier is taken from the user's sequence at the position given by
    /// the current run of consecutive losses.
    /// </summary>
    public class CustomMultiplier : IStakingPlan
    {
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        /// <summary>
        /// Static, so one lock serialises UpdateResult across every CustomMultiplier instance, not
        /// just this one.
        /// </summary>
        static AsyncLock _mutex = new AsyncLock();

        string instanceName { get; set; }
        public StakingProgress StakingProgress { get; set; }
        StakingProgressDbTools stakingProgressDbTools { get; set; }
        CustomMultiplierArgs stakingPlanArgs { get; set; }

        /// <summary>
        /// Instantitate the staking plan.
        /// </summary>
        /// <param name="instance">The instance name, but it can be any string you like.</param>
        public CustomMultiplier(string instance)
        {
            this.instanceName = instance;
            this.stakingProgressDbTools = new StakingProgressDbTools(this.instanceName);
        }

        /// <summary>
        /// Resets the staking plan so it's like you are about to start a new staking plan.
        /// </summary>
        /// <param name="args">The staking plan args. You can use these, or override them by using ChangeSettings.</param>
        /// <param name="clearHistory">Even if you have chosen in staking settings to PersistStaking, this will reset the history to the starting value.</param>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        { 
            // args must be a CustomMultiplierArgs, since the lines below dereference the cast
            // result straight away.
            this.stakingPlanArgs = args as CustomMultiplierArgs;
            // Runs before Load so that a cleared history is not loaded back in.
            if (clearHistory) stakingProgressDbTools.Delete(this.stakingPlanArgs.SystemIndex);
            this.StakingProgress = this.stakingProgressDbTools.Load(this.stakingPlanArgs.SystemIndex);

            // Progress saved by this plan is kept as loaded and skips the rebuild below. Its
            // sequence list is then built lazily by CalcBet or CalculateResult.
            if (this.StakingProgress.StakingPlanName != "CustomMultiplier")
            {
                this.StakingProgress = new StakingProgress() { StakingPlanName = "CustomMultiplier" };

                // Bets Placed
                var betCalc = new BetCalc()
                {
                    InstanceName = this.instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
                    SystemName = this.stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                this.StakingProgress.BetsPlaced = new List<BetCalc>();
                // Seed entry with BetNo 0, so CalcBet always has a last placed bet and the first
                // real bet gets BetNo 1.
                this.StakingProgress.BetsPlaced.Add(betCalc);

                if (this.stakingPlanArgs.RecordBets)
                {
                    LogManager.GetLogger("Staking").Info(
                        $"Reset Custom Multiplier: instanceName={this.instanceName} : systemName=System{this.stakingPlanArgs.SystemIndex} : initialStake={this.stakingPlanArgs.InitialStake} : customMultiplierSequence={this.stakingPlanArgs.CustomMultiplierSequence}  : startingBalance={this.stakingPlanArgs.StartingBalance}");
                    LogManager.GetLogger("Staking").Info(betCalc.ToString());
                }

                // Must run before the result below, because StakeMultiplier reads First() from the
                // list. The sequence must therefore yield at least one number.
                BuildCustomMultiplierSequenceList();

                // Bet Results
                var betResult = new BetResult()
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
                    Recovered = 0, // This is the amount that's been recovered in the cycle so far
                    ToRecoverTotal = 0, // This is the amount that needs to be recovered
                    ToRecoverInCycle = 0, // When the cycle starts, this is the amount of ToRecoverTotal that needs to be recovered in the cycle
                    RecoveryBets = 0, // The total number of bets within the current recovery cycle
                    StakeMultiplier = this.stakingPlanArgs.CustomMultiplierSequenceList.DefaultIfEmpty(1).First() //Stakes to share out.
                };
                this.StakingProgress.BetResults = new List<BetResult>();
                this.StakingProgress.BetResults.Add(betResult);

                // StakingStats refers to the same object as the latest BetResults entry.
                this.StakingProgress.StakingStats = betResult;

                if (this.stakingPlanArgs.RecordBets)
                {
                    LogManager.GetLogger("Staking").Info(betResult.ToString());
                }
            }
        }

        /// <summary>
        /// This allows you to change the staking plan settings.
        /// </summary>
        /// <param name="args">The Staking Plan Args update you want to put in.</param>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            //We get these before we change the settings so that we can compare
            var previousArgs = this.stakingPlanArgs;

            // Allows one to change settings while bot is running.
            this.stakingPlanArgs = args as CustomMultiplierArgs;

            // A changed StartingBalance is not taken up. The previous value is put back into the
            // new args, and the latest result's Balance, BalanceMin and BalanceMax are reset to
            // it while no bet has settled. previousArgs is only set once ResetStaking has run.
            if(Math.Abs(previousArgs.StartingBalance - this.stakingPlanArgs.StartingBalance) > 0)
            {
                this.stakingPlanArgs.StartingBalance = previousArgs.StartingBalance;
                if (this.StakingProgress.BetResults.Count == 1)
                {
                    this.StakingProgress.BetResults.Last().Balance = previousArgs.StartingBalance;
                    this.StakingProgress.BetResults.Last().BalanceMin = previousArgs.StartingBalance;
                    this.StakingProgress.BetResults.Last().BalanceMax = previousArgs.StartingBalance;
                }
            }

            // The new args bring their own sequence string, so the list is rebuilt from it.
            BuildCustomMultiplierSequenceList();

            if (this.stakingPlanArgs.RecordBets)
            {
                LogManager.GetLogger("Staking").Info(
                        $"ChangeSettings Custom Multiplier: instanceName={this.instanceName} : systemName=System{this.stakingPlanArgs.SystemIndex} : initialStake={this.stakingPlanArgs.InitialStake} : customMultiplierSequence={this.stakingPlanArgs.CustomMultiplierSequence} : startingBalance={this.stakingPlanArgs.StartingBalance}");
            }
        }

        /// <summary>
        /// Build the current list of Stakes we can play, in line with our input.
        /// </summary>
        private void BuildCustomMultiplierSequenceList()
        {
            if (!String.IsNullOrEmpty(this.stakingPlanArgs.CustomMultiplierSequence))
            {
                // Collapses repeated separators, e.g. "1,,2..5" becomes "1,2.5".
                string s = string.Join(".", this.stakingPlanArgs.CustomMultiplierSequence
                             .Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries));

                string s2 = string.Join(",", s
                             .Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

                List<double> tempList = new List<double>();
                foreach (var item in s2.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList())
                {
                    var d = 0d;
                    if (double.TryParse(item, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d))
                    {
                        tempList.Add(d);
                    }
                }
                this.stakingPlanArgs.CustomMultiplierSequenceList = tempList;

                //Build based on comma seperated list
                tempList = new List<double>();
                // The stored list comes from this split of the raw string. Entries that fail to
                // parse are dropped and later values move up a position, e.g. "1, 2,x,4" gives [1,
                // 2, 4].
                foreach (var item in this.stakingPlanArgs.CustomMultiplierSequence.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList())
                {
                    var d = 0d;
                    if (double.TryParse(item, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d))
                    {
                        tempList.Add(d);
                    }
                }
                // This replaces the list assigned from the first pass.
                this.stakingPlanArgs.CustomMultiplierSequenceList = tempList;
            }
            else
            {
                // With no sequence the multiplier is always 1, which gives a recovery stake of
                // InitialStake × (1 − 1) = 0.
                this.stakingPlanArgs.CustomMultiplierSequenceList = new List<double>();
                this.stakingPlanArgs.CustomMultiplierSequenceList.Add(1);
            }
        }

        /// <summary>
        /// Calculates a bet
        /// </summary>
        /// <param name="betsToCalc">The bets to calculate. You can pass multiple bets at the same time, for dutching purposes. OR you can pass a single bet.</param>
        /// <returns>The list of calculated bets.</returns>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> betStakes = new List<BetCalc>();

            // No progress has been loaded, so nothing can be sized.
            if (this.StakingProgress.BetsPlaced == null || this.StakingProgress.BetResults == null)
            {
                return betStakes;
            }

            if (this.stakingPlanArgs.CustomMultiplierSequenceList == null)
            {
                BuildCustomMultiplierSequenceList();
            }

            // While stopped, the only thing returned is a single zero-size entry carrying the
            // reason.
            if (this.StakingProgress.StopAllBets)
            {
                var betCalc = new BetCalc();
                betCalc.InstanceName = this.instanceName;
                betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stop All Bets";
                betStakes.Add(betCalc);
                return betStakes;
            }

            // Get values we need for calculation
            var betCalcLast = this.StakingProgress.BetsPlaced.LastOrDefault();
            var betResultLast = this.StakingProgress.BetResults.LastOrDefault();
            // betsToCalc must not be empty. Side, commission and AusTax are all taken from the
            // first bet.
            var betToPlace = betsToCalc.First();
            var side = betToPlace.Side;
            var betCount = betsToCalc.Count;

            Matrix<double> stakes = null;

            var RequiredStake = 0.0;
            //0 Is used for initial build of BetResults.
            //Anything above 0 should be considered the base amount until we want to improve methods.
            if (betResultLast.StakeMultiplier > 0.001)
            {
                // InitialStake 2 and multiplier 3 give RequiredStake 4. A multiplier below 1 gives
                // a negative value, and one at or below 0.001 gives 0.
                RequiredStake = this.stakingPlanArgs.InitialStake * (betResultLast.StakeMultiplier - 1);
            }

            if (side == Side.LAY)
            {
                // Both sides split the recovery equally, e.g. 4 over two dutched bets is 2 each.
                // For a [n,1] array, Length is n.
                var q = (RequiredStake / betCount);
                var qList = new double[betCount, 1];
                for (int i = 0; i < qList.Length; i++)
                {
                    qList[i, 0] = q;
                }
                stakes = DenseMatrix.OfArray(qList);
            }
            else
            {
                var q = (RequiredStake / betCount);
                var qList = new double[betCount, 1];
                for (int i = 0; i < qList.Length; i++)
                {
                    qList[i, 0] = q;
                }
                stakes = DenseMatrix.OfArray(qList);
            }

            if (stakes == null)
            {
                var betCalc = new BetCalc();
                betCalc.InstanceName = this.instanceName;
                betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stakes null";
                betStakes.Add(betCalc);
                return betStakes;
            }

            // Tracks the smallest TotalSize. If it is under 0.01, the whole returned list is
            // replaced by a single zero-size entry.
            var lowestStake = Double.MaxValue;

            // Attempt to place all the bets here.
            var betNoCurrent = betCalcLast.BetNo + 1;
            // All bets in one dutch share the same BetNo, which is one more than the last placed
            // bet.
            for (int i = 0; i < betCount; ++i)
            {
                var betCalc = new BetCalc();
                betCalc.InstanceName = this.instanceName;
                betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                betCalc.BetId = betsToCalc[i].BetId;
                betCalc.SystemName = this.stakingPlanArgs.SystemIndex.ToString();
                if (betCount > 1)
                {
                    betCalc.BetCalcInfo = "OK - Dutch Bet";
                }
                else
                {
                    betCalc.BetCalcInfo = "OK - Single Bet";
                }
                betCalc.Side = side;
                betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                betCalc.Commission = betToPlace.Commission.GetValueOrDefault(0);
                betCalc.AusTax = betToPlace.AusTax.GetValueOrDefault(0);

                // Records which result's multiplier sized this bet.
                betCalc.CalcBasedOn = betResultLast.BetNo;
                betCalc.BetNo = betNoCurrent;
                if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                {
                    betCalc.BaseSize = this.stakingPlanArgs.InitialStake;
                    betCalc.RecoverySize = stakes[i, 0];
                }
                else
                {
                    betCalc.BaseSize = this.stakingPlanArgs.InitialStake;
                    betCalc.RecoverySize = stakes[i, 0];
                }

                if (betCalc.TotalSize < lowestStake)
                {
                    lowestStake = betCalc.TotalSize;
                }

                // This is the whole RequiredStake, not this bet's share of it.
                betCalc.RecoveryIfBetWins = RequiredStake;

                betStakes.Add(betCalc);

                // If BetCalc has any content then it was placed and successful.
                if (betCalc.BetId != null)
                {
                    // Update BetId for passed by reference item to store in db
                    betCalc.BetId = betsToCalc[i].BetId;

                    // CalculateResult looks placed bets up by BetId, so only entries with one are
                    // recorded.
                    this.StakingProgress.BetsPlaced.Add(betCalc);

                    if (this.stakingPlanArgs.RecordBets)
                    {
                        LogManager.GetLogger("Staking").Info($"BetPlaced: {betCalc.ToString()}");
                    }
                }
            }

            if (lowestStake < 0.01)
            {
                betStakes.Clear();
                var betCalcInner = new BetCalc();
                betCalcInner.InstanceName = this.instanceName;
                betCalcInner.StakingPlan = this.StakingProgress.StakingPlanName;
                betCalcInner.BaseSize = 0;
                betCalcInner.RecoverySize = 0;
                betCalcInner.BetCalcInfo = "Minimum Stake less than 0.01";
                betStakes.Add(betCalcInner);
            }

            return betStakes;
        }

        /// <summary>
        /// Updates the staking plans with the result of the bet.
        /// </summary>
        /// <param name="clearedOrderSummaryList">The result from Betfairs(Tm) settled bets.</param>
        /// <param name="marketCommission">The market commission structure.</param>
        /// <returns>The Staking Result descibed.</returns>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();
            using (await _mutex.LockAsync())
            {
                // If we have already calculated the result, re-calculate it to check for errors
                var index = this.StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId);
                // Each CalculateResult builds on the last BetResults entry. A re-settled bet
                // therefore keeps the earlier results, recalculates this one from the new data,
                // and then replays every later result in order using its stored orders and
                // commission.
                if (index > -1)
                {
                    // Get all the betResults after this and recalculate them again as the staking
                    // progress results would've changed.
                    var allOthers = this.StakingProgress.BetResults.ToList();
                    this.StakingProgress.BetResults.Clear();
                    for (int i = 0; i < allOthers.Count; ++i)
                    {
                        if (i < index)
                        {
                            this.StakingProgress.BetResults.Add(allOthers[i]);
                        }
                        else if (i == index)
                        {
                            LogManager.GetLogger("Staking").Info("Recalculating Staking Plan...");
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > index)
                        {
                            LogManager.GetLogger("Staking").Info("Recalculating Staking Plan...");
                            CalculateResult(allOthers[i].ClearedOrderSummaryList, allOthers[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // Saved while still holding the lock, so the snapshot includes any replayed
                // results.
                if (this.stakingPlanArgs.PersistStaking)
                {
                    this.stakingProgressDbTools.Save(this.stakingPlanArgs.SystemIndex, this.StakingProgress);
                }
            }
            return betResult;
        }

        /// <summary>
        /// Updates the Staking Plan with the result of a bet.
        /// </summary>
        /// <param name="clearedOrderSummaryList">The results from Betfair TM Bot. There can be multiple bet results if they were dutched.</param>
        /// <param name="marketCommission">Marker Commission.</param>
        /// <returns>The bet result.</returns>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();

            // On an exception the error is logged and the partly filled result is returned without
            // being added to BetResults.
            try
            {
                if (this.stakingPlanArgs.CustomMultiplierSequenceList == null)
                {
                    BuildCustomMultiplierSequenceList();
                }

                // Get the profit.
                var profit = clearedOrderSummaryList.Sum(o => o.Profit);

                // Get the cleared order
                var cosFirst = clearedOrderSummaryList.First();

                // Find the bet
                var index = this.StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
                // A result for an unknown BetId is ignored and changes nothing.
                if (index == -1) { return default(BetResult); }

                // Commission values.
                double totalCommissionAmount = 0;
                if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && profit > 0)
                {
                    // This result's share of the market deduction, in proportion to its winning
                    // profit. Winning profit 10 of a market WinningProfitOnly of 40, with a
                    // deduction of 2, gives 0.5.
                    totalCommissionAmount = (((clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit)) / marketCommission.WinningProfitOnly) * (marketCommission.TotalDeductionAmount));
                }

                // We need the last good .
                var betResultLast = this.StakingProgress.BetResults.LastOrDefault();

                // Generate Bet Result
                betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
                betResult.MarketCommission = marketCommission;
                betResult.InstanceName = this.instanceName;
                betResult.StakingPlan = this.StakingProgress.StakingPlanName;
                betResult.SystemName = this.stakingPlanArgs.SystemIndex.ToString();
                betResult.BetNo = this.StakingProgress.BetsPlaced[index].BetNo;
                betResult.Side = cosFirst.Side;
                betResult.BetsInResult = clearedOrderSummaryList.Count();
                betResult.BetId = cosFirst.BetId;
                if (betResult.BetsInResult == 1)
                {
                    betResult.BetId = clearedOrderSummaryList[0].BetId;
                    betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                    betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
                }

                betResult.PL = profit;
                // A zero profit is recorded as "W".
                betResult.Result = profit < 0 ? "L" : "W";
                betResult.PLComm = profit - totalCommissionAmount;
                // Running totals chain from the previous result, which is why results must be
                // recalculated in order.
                betResult.PLCum = betResultLast.PLCum + betResult.PLComm;
                betResult.Balance = betResultLast.Balance + betResult.PLComm;
                // Must be set before any result arrives. It is also called for every replayed
                // result.
                UpdateAndSaveSimWalletAction(this.stakingPlanArgs.SystemIndex, betResult.Balance);

                betResult.BalanceMin = betResult.Balance < betResultLast.BalanceMin ? betResult.Balance : betResultLast.BalanceMin;
                betResult.BalanceMax = betResult.Balance > betResultLast.BalanceMax ? betResult.Balance : betResultLast.BalanceMax;

                //Check to see if we have won, then build the correct recovery numbers.
                if (profit > 0)
                {
                    betResult.Wins = betResultLast.Wins + 1;
                    betResult.Losses = betResultLast.Losses;
                    betResult.WinsConsec = betResultLast.WinsConsec + 1;
                    betResult.LossesConsec = 0;

                    // Calculate the amount recovered.
                    var recoveryProportion = Math.Ceiling((this.StakingProgress.BetsPlaced[index].RecoverySize / this.StakingProgress.BetsPlaced[index].TotalSize) * betResult.PLComm * 100) / 100;
                    betResult.Recovered = recoveryProportion;
                }
                else if (profit < 0)
                {
                    betResult.Wins = betResultLast.Wins;
                    betResult.Losses = betResultLast.Losses + 1;
                    betResult.WinsConsec = 0;
                    betResult.LossesConsec = betResultLast.LossesConsec + 1;
                    betResult.Recovered = 0;
                }
                else
                {
                    // A zero profit leaves the win and loss runs unchanged, so the next multiplier
                    // stays the same.
                    betResult.Wins = betResultLast.Wins;
                    betResult.Losses = betResultLast.Losses;
                    betResult.WinsConsec = betResultLast.WinsConsec;
                    betResult.LossesConsec = betResultLast.LossesConsec;
                    betResult.Recovered = 0;
                }

                betResult.Timestamp = DateTime.Now;

                // Normal staking plan calculations
                switch (betResult.RecoveryAction)
                {
                    case StakingAction.NOACTION:
                        //This may be negative
                        var runningTotal = Math.Round(betResultLast.ToRecoverTotal + betResult.Recovered, 2);

                        //if we lost, then take away the losses
                        if (betResult.PL < 0)
                        {
                            runningTotal += Math.Round(betResult.PL, 2);
                        }

                        //Zeroed
                        if (runningTotal > -0.001)
                        {
                            betResult.ToRecoverTotal = 0;
                        }
                        else
                        {
                            //Negative
                            betResult.ToRecoverTotal = runningTotal;
                        }

                        break;

                    default:
                        // Re-calc the recovery
                        betResult.ToRecoverTotal = 0;
                        break;
                }

                // Recovery cycle number
                if (betResult.ToRecoverTotal == 0)
                {
                    // We've recovered it all and this is just back to normal betting
                    betResult.ToRecoverInCycle = 0;
                }
                else
                {
                    // A new cycle, detected by a change in RecoveryNextCycle, starts from the
                    // current total. Otherwise the cycle target carries over.
                    if (betResult.RecoveryNextCycle != betResultLast.RecoveryNextCycle)
                    {
                        betResult.ToRecoverInCycle = betResult.ToRecoverTotal;
                    }
                    else
                    {
                        betResult.ToRecoverInCycle = betResultLast.ToRecoverInCycle;
                    }
                }

                // The list index is the consecutive loss count, and past the end the last value is
                // held. With [1, 2, 4]: 0 losses gives 1, 2 losses give 4, and 5 losses give 4.
                if (betResult.LossesConsec +1> this.stakingPlanArgs.CustomMultiplierSequenceList.Count)
                {
                    betResult.StakeMultiplier = this.stakingPlanArgs.CustomMultiplierSequenceList.DefaultIfEmpty(1).Last();
                }
                else
                {
                    betResult.StakeMultiplier = this.stakingPlanArgs.CustomMultiplierSequenceList[betResult.LossesConsec];
                }

                // Recovery cycle bet number
                if (betResult.ToRecoverTotal > -0.001)
                {
                    // Set this so we know we're not in recovery mode any more
                    betResult.RecoveryBets = 0;
                }
                else
                {
                    // Starts the count at 1 when a new cycle begins. Otherwise it adds one to the
                    // previous count.
                    if (betResult.RecoveryNextCycle > betResultLast.RecoveryNextCycle)
                    {
                        // It's the first bet in the next cycle
                        betResult.RecoveryBets = 1;
                    }
                    else
                    {
                        betResult.RecoveryBets = betResultLast.RecoveryBets + 1;
                    }
                }

                if (this.stakingPlanArgs.RecordBets)
                {
                    LogManager.GetLogger("Staking").Info(betResult.ToString());
                }

                // Added before StakingStats is set, so both refer to the same latest result.
                this.StakingProgress.BetResults.Add(betResult);
                this.StakingProgress.StakingStats = betResult;
            }
            catch (Exception gex)
            {
                LogManager.GetLogger("Logs").Error(gex);
            }
            return betResult;
        }

        /// <summary>
        /// Sets if we are recording bets or not.
        /// </summary>
        /// <param name="recordbets"></param>
        public void RecordBets(bool recordbets)
        {
            this.stakingPlanArgs.RecordBets = recordbets;
        }
    }
}
