/*
 * Implements a fixed-stake staking plan: every bet is sized at the configured initial stake with
 * no recovery amount, and settled results are chained into a running profit, balance and win/loss
 * record. ResetStaking must run first, because it sets the arguments and loads or seeds the
 * StakingProgress that CalcBet and UpdateResult read. CalcBet records each sized bet in
 * BetsPlaced. UpdateResult later matches cleared orders back to those entries through
 * CalculateResult, appending one BetResult per settlement and rebuilding later results when an
 * earlier settlement arrives again. Progress is stored per system index through
 * StakingProgressDbTools when PersistStaking is on.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BetBotPro.Staking
{
    public class FixedStake : IStakingPlan
    {
        /// <summary>
        /// Called with the system index and the new balance after every calculated result,
        /// including each recalculated one. CalculateResult invokes it without a null check, so it
        /// must be assigned before any results are processed.
        /// </summary>
        public Action<int, Double> UpdateAndSaveSimWalletAction { get; set; }
        private String instanceName { get; set; }
        /// <summary>
        /// Holds the placed-bet and result histories for the current system. The last entry of each
        /// list is the base for the next calculation, which is why ResetStaking seeds both lists
        /// with a BetNo 0 entry.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private FixedStakeArgs stakingPlanArgs { get; set; }
        /// <summary>
        /// Static, so one lock is shared by every FixedStake instance and serialises result updates
        /// and saves across all of them, not just within one instance.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// The instance name keys the database tools and is stamped on every BetCalc and BetResult
        /// produced here.
        /// </summary>
        public FixedStake(String instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(this.instanceName);
        }

        public void ResetStaking(IStakingPlanArgs args, Boolean clearHistory)
        {
            // An argument that is not a FixedStakeArgs becomes null here, and the next dereference
            // throws.
            stakingPlanArgs = args as FixedStakeArgs;

            // Removes the stored progress for this system before it is reloaded below.
            if (clearHistory) stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // Stored progress from a different plan name, or with no name, is discarded and
            // replaced by a fresh one. Progress with a matching name is kept and continues from
            // its last entries.
            if (this.StakingProgress.StakingPlanName != "FixedStaking")
            {
                this.StakingProgress = new StakingProgress();

                this.StakingProgress.StakingPlanName = "FixedStaking";

                // Seed placed-bet entry with BetNo 0, so the first real bet from CalcBet gets
                // number 1.
                var betCalc = new BetCalc()
                {
                    InstanceName = this.instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                this.StakingProgress.BetsPlaced = new List<BetCalc>();
                this.StakingProgress.BetsPlaced.Add(betCalc);

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, String.Format("Reset FixedStaking: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3}",
                        this.instanceName,
                        stakingPlanArgs.SystemIndex,
                        stakingPlanArgs.InitialStake,
                        stakingPlanArgs.StartingBalance), "Staking");
                    NLog.Log(global::NLog.LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // Seed result with zero profit and the starting balance as balance, minimum and
                // maximum. The first settled result adds its profit to these values.
                var betResult = new BetResult()
                {
                    InstanceName = this.instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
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
                    Timestamp = System.DateTime.Now,
                    BetId = "ResetStaking",
                    RecoveryNextCycle = 0,
                    RecoveryAction = StakingAction.NOACTION,
                    Recovered = 0,
                    ToRecoverTotal = 0,
                    ToRecoverInCycle = 0,
                };
                this.StakingProgress.BetResults = new List<BetResult>();
                this.StakingProgress.BetResults.Add(betResult);
                this.StakingProgress.StakingStats = betResult;
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
                }
            }
        }

        /// <summary>
        /// Only swaps the arguments and leaves the stored progress untouched. A new StartingBalance
        /// therefore does not change the current balance, while a new InitialStake applies from the
        /// next CalcBet.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            stakingPlanArgs = args as FixedStakeArgs;
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, String.Format("ChangeSettings FixedStaking: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3}",
                    this.instanceName,
                    stakingPlanArgs.SystemIndex,
                    stakingPlanArgs.InitialStake,
                    stakingPlanArgs.StartingBalance), "Staking");
            }
        }

        /// <summary>
        /// Returns one BetCalc per entry in betsToCalc, or a single zero-size BetCalc that explains
        /// why nothing should be staked. Missing histories yield an empty list; otherwise
        /// betsToCalc must be non-empty, because First throws on an empty list.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            var toReturn = new List<BetCalc>();
            if (this.StakingProgress.BetsPlaced == null || this.StakingProgress.BetResults == null)
                return toReturn;
            // When StopAllBets is set, the whole request is refused with one zero-size entry and
            // nothing is added to BetsPlaced.
            if (StakingProgress.StopAllBets)
            {
                var retCalc = new BetCalc();
                retCalc.InstanceName = this.instanceName;
                retCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                retCalc.BaseSize = 0;
                retCalc.RecoverySize = 0;
                retCalc.BetCalcInfo = "Stop All Bets";
                toReturn.Add(retCalc);
                return toReturn;
            }
            else
            {
                var betPlacedLast = this.StakingProgress.BetsPlaced.LastOrDefault();
                var betResultLast = this.StakingProgress.BetResults.LastOrDefault();
                var btp = betsToCalc.First(); // all bets from same BetToPlace, so only need the described properties from 1st one.
                var betSide = btp.Side;
                var minTotalBetSize = Double.MaxValue; // Used to check whether less that 0.01 for dutching. If not set, ls/b will occasionally have 0.01.
                // All bets in one call share the same number, so a dutch of three bets after bet 4
                // gives three entries numbered 5.
                var betNo = betPlacedLast.BetNo + 1;
                for (int c = 0, len = betsToCalc.Count(); c < len; c++)
                {
                    var betCalc = new BetCalc();
                    betCalc.InstanceName = this.instanceName;
                    betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                    betCalc.BetId = betsToCalc[c].BetId;
                    betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                    if (len > 1)
                    {
                        betCalc.BetCalcInfo = "OK - Dutch Bet";
                    }
                    else
                    {
                        betCalc.BetCalcInfo = "OK - Single Bet";
                    }
                    betCalc.Side = betSide;
                    betCalc.BasePrice = betsToCalc[c].PriceForStakingCalcs;
                    betCalc.Commission = btp.Commission ?? 0;
                    betCalc.AusTax = btp.AusTax ?? 0;
                    // Records which result the stake was based on, here the BetNo of the last
                    // result.
                    betCalc.CalcBasedOn = betResultLast.BetNo;
                    betCalc.BetNo = betNo;
                    // Either branch stakes InitialStake with no recovery part, so commission and
                    // tax do not change the size.
                    if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                    {
                        betCalc.BaseSize = stakingPlanArgs.InitialStake;
                        betCalc.RecoverySize = 0;
                    }
                    else
                    {
                        betCalc.BaseSize = (stakingPlanArgs.InitialStake);
                        betCalc.RecoverySize = 0;
                    }
                    // Tracks the smallest total size across the dutch, so one bet that is too
                    // small rejects the whole set below.
                    if (betCalc.TotalSize < minTotalBetSize) minTotalBetSize = betCalc.TotalSize;
                    betCalc.RecoveryIfBetWins = 0;
                    toReturn.Add(betCalc);
                    // Dutching bets if more than one betsToCalc
                    if (betCalc.BetId != null)
                    {
                        betCalc.BetId = betsToCalc[c].BetId;
                        // Recording by id lets CalculateResult find this bet later. A bet without
                        // an id is returned but never recorded.
                        this.StakingProgress.BetsPlaced.Add(betCalc);
                        if (stakingPlanArgs.RecordBets)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + betCalc.ToString(), "Staking");
                        }
                    }
                }

                // If any of the BetCalc.not allowed, none are processed.
                if (minTotalBetSize < 0.01)
                {
                    // The sized entries are dropped from the returned list and replaced by one
                    // zero-size entry; for example, a smallest total of 0.005 leads to this
                    // refusal.
                    toReturn.Clear();
                    var retCalc = new BetCalc();
                    retCalc.InstanceName = this.instanceName;
                    retCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                    retCalc.BaseSize = (0);
                    retCalc.RecoverySize = (0);
                    retCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                    toReturn.Add(retCalc);
                }
                return toReturn;
            }
        }

        /// <summary>
        /// Matches settled orders to results by the first order's BetId. A new settlement is
        /// appended. A settlement already recorded rebuilds the history from that point: results
        /// before it are kept, it is recalculated from the new orders, and every later result is
        /// recalculated from its stored orders so the running totals chain again. Only the result
        /// for the incoming orders is returned, and it is null if the bet is not in BetsPlaced.
        /// </summary>
        public async System.Threading.Tasks.Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();
            using (await _mutex.LockAsync())
            {
                // Find the first betId in the betResults
                var resultIndex = this.StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));

                // The match also looks inside each result's order list, because dutch results
                // carry no single BetId.
                if (resultIndex > -1)
                {
                    //Create a copy of the all the results to keep if re-calculating
                    var oldResults = this.StakingProgress.BetResults.ToList();
                    //Clear out the current results as we will re-calculate and replace
                    this.StakingProgress.BetResults.Clear();
                    //Loop through all of the previous results
                    for (int i = 0; i < oldResults.Count; i++)
                    {
                        // Add all of the previous results before the new result
                        if (i < resultIndex)
                        {
                            this.StakingProgress.BetResults.Add(oldResults[i]);
                        }
                        // add the new result as the correct place in the result list
                        else if (i == resultIndex)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // Each CalculateResult call appends to the cleared list and chains
                            // from its last entry, so rebuilding in index order restores the
                            // running balance.
                            betResult = this.CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        // recalculate all of the subsequent results
                        else if (i > resultIndex)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // These recalculated results are not returned to the caller; they only
                            // rebuild BetResults and StakingStats.
                            this.CalculateResult(oldResults[i].ClearedOrderSummaryList, oldResults[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = this.CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // Saving inside the lock keeps the stored progress in step with the rebuilt lists.
                if (stakingPlanArgs.PersistStaking) stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
            }

            return betResult;
        }
        /// <summary>
        /// Builds one BetResult from the settled orders of a single placement, chains it onto the
        /// last result in BetResults, appends it and makes it the current StakingStats. Returns
        /// null without changes when the first order's BetId was never recorded in BetsPlaced.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            var PL = clearedOrderSummaryList.Sum(o => o.Profit);

            var cosFirst = clearedOrderSummaryList.First();
            var betPlacedIndex = this.StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (betPlacedIndex == -1) return null;

            //Winning commissions are read from the order and this is for each bet. If multiple bets prior to processing,
            //  then there is no way to know which of the bets winnings are able to be deducted.
            var Commission = 0D;
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && PL > 0)
            {

                // The market deduction is shared in proportion to this result's winning profit.
                // For example, a winning profit of 10 out of a market winning profit of 40, with a
                // deduction of 2, gives 10 / 40 * 2 = 0.5. Losing orders are left out of the share
                // but still count in PL.
                Commission = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            //StakingProgressis preloaded or currently contained from parent instance (UpdateResult). No other effort needed to calculate winning prior to plus the below.
            var previousResult = this.StakingProgress.BetResults.LastOrDefault();

            var x = new BetResult();
            x.ClearedOrderSummaryList = clearedOrderSummaryList;
            x.MarketCommission = marketCommission;
            x.InstanceName = this.instanceName;
            x.StakingPlan = this.StakingProgress.StakingPlanName;
            x.SystemName = this.stakingPlanArgs.SystemIndex.ToString();
            x.BetNo = this.StakingProgress.BetsPlaced[betPlacedIndex].BetNo;
            x.Side = cosFirst.Side;
            x.BetsInResult = clearedOrderSummaryList.Count;
            // Price, size and BetId are set only for single bets. A dutch result leaves them unset
            // and is matched later through its order list.
            if (x.BetsInResult == 1)
            {
                x.BetId = clearedOrderSummaryList[0].BetId;
                x.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                x.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            x.PL = PL;
            // A zero PL is marked W, but the counters below leave wins and losses unchanged for
            // it.
            x.Result = PL < 0 ? "L" : "W";
            // Continuing the example, a PL of 6 with a commission of 0.5 gives a PLComm of 5.5,
            // which is added to the previous cumulative PL and balance.
            x.PLComm = PL - Commission;
            x.PLCum = previousResult.PLCum + x.PLComm;
            x.Balance = previousResult.Balance + x.PLComm;
            // Called before the result is appended, with the new balance.
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, x.Balance);
            x.BalanceMin = x.Balance < previousResult.BalanceMin ? x.Balance : previousResult.BalanceMin;
            x.BalanceMax = x.Balance > previousResult.BalanceMax ? x.Balance : previousResult.BalanceMax;

            if (PL > 0)
            {
                x.Wins = previousResult.Wins + 1;
                x.Losses = previousResult.Losses;
                x.WinsConsec = previousResult.WinsConsec + 1;
                x.LossesConsec = 0;
                if (!this.StakingProgress.StopAllBets) x.RecoveryAction = StakingAction.NOACTION;
                // Share of the net profit attributed to the recovery part of the stake. CalcBet
                // always sets RecoverySize to 0, so this is 0 for bets sized here.
                x.Recovered = this.StakingProgress.BetsPlaced[betPlacedIndex].RecoverySize / this.StakingProgress.BetsPlaced[betPlacedIndex].TotalSize * x.PLComm;
            }
            else if (PL < 0)
            {
                // A loss resets the win streak, while Recovered and RecoveryAction keep their
                // defaults.
                x.Wins = previousResult.Wins;
                x.Losses = previousResult.Losses + 1;
                x.WinsConsec = 0;
                x.LossesConsec = previousResult.LossesConsec + 1;
            }
            else
            {
                x.Wins = previousResult.Wins;
                x.Losses = previousResult.Losses;
                x.WinsConsec = previousResult.WinsConsec;
                x.LossesConsec = previousResult.LossesConsec;
                x.Recovered = 0;
            }

            x.Timestamp = DateTime.Now;
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, x.ToString(), "Staking");
            }

            this.StakingProgress.BetResults.Add(x);
            this.StakingProgress.StakingStats = x;
            return x;
        }

        /// <summary>
        /// Changes logging on the current arguments, so ResetStaking or ChangeSettings must have
        /// run first.
        /// </summary>
        public void RecordBets(Boolean recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings for FixedStake. SystemIndex keys the stored progress and names the system on every
    /// entry, and InitialStake is the size of every bet.
    /// </summary>
    public class FixedStakeArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double InitialStake { get; set; }
        public double StartingBalance { get; set; }
        public Boolean RecordBets { get; set; }
        /// <summary>
        /// When true, UpdateResult saves the progress after each update.
        /// </summary>
        public Boolean PersistStaking { get; set; }
    }
}
