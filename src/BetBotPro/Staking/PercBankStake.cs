/*
 * Sizes bets as a fixed percentage of a running balance and keeps the chain of settled results
 * that balance comes from. ResetStaking loads the saved progress for a system, or starts a new one
 * seeded with a zero BetCalc and a BetResult holding the starting balance. CalcBet reads the
 * newest BetResult to size every bet in a batch and appends each sized bet to BetsPlaced.
 * UpdateResult, under a lock shared by every instance, turns settled orders into a new BetResult
 * through CalculateResult, then optionally saves the progress. ResetStaking must run before the
 * other methods, since they all read stakingPlanArgs and StakingProgress.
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
    public class PercBankStake : IStakingPlan
    {
        // Static mutex objects shared by all instances of this class
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// Called from CalculateResult with the system index and the new balance, so it must be
        /// assigned before any result is processed.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        string instanceName { get; set; }
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private PercBankStakeArgs stakingPlanArgs { get; set; }

        /// <summary>
        /// Only stores the name and builds the persistence helper; the plan has no args or progress
        /// until ResetStaking runs.
        /// </summary>
        public PercBankStake(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// ResetStaking - Resets the Staking Plan. Can optionally reset the staking history.
        /// </summary>
        /// <param name="args">Arguments for the Staking Plan</param>
        /// <param name="clearHistory">false = Staking Plan history untouched, true = Staking Plan history will be deleted.</param>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // The cast yields null for any other args type, and every later access to
            // stakingPlanArgs would then throw.
            stakingPlanArgs = args as PercBankStakeArgs;

            if (clearHistory)
            {
                // Deleting first means the Load below finds no history for this system, which
                // leads into the fresh-start branch.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }
            this.StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);
            // Progress that is not tagged with this plan's name is discarded and rebuilt, so
            // history saved by a different plan is never reused.
            if (this.StakingProgress.StakingPlanName != "PercBankStake")
            {
                this.StakingProgress = new StakingProgress();
                this.StakingProgress.StakingPlanName = nameof(PercBankStake);

                // BetNo 0 seeds BetsPlaced, so the first real bet from CalcBet is numbered 1.
                BetCalc betCalc = new BetCalc()
                {
                    InstanceName = instanceName,
                    StakingPlan = this.StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                this.StakingProgress.BetsPlaced = new List<BetCalc>();
                this.StakingProgress.BetsPlaced.Add(betCalc);
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, string.Format("Reset % Bank Stake: instanceName={0} : systemName=System{1} : % Bank={2} : AdjustUpwardsOnly={3} : startingBalance={4}", instanceName, stakingPlanArgs.SystemIndex.ToString(), stakingPlanArgs.PercBank, stakingPlanArgs.AdjustUpwardsOnly, stakingPlanArgs.StartingBalance), "Staking");
                    NLog.Log(LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // This baseline sets Balance, BalanceMin and BalanceMax to the starting balance,
                // so the first stake and the first min/max comparisons in CalculateResult start
                // from that figure.
                BetResult betResult = new BetResult()
                {
                    InstanceName = instanceName,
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
                    Timestamp = DateTime.Now,
                    BetId = "ResetStaking",
                    RecoveryNextCycle = 0,
                    RecoveryAction = StakingAction.NOACTION,
                    Recovered = 0,
                    ToRecoverTotal = 0,
                    ToRecoverInCycle = 0
                };
                this.StakingProgress.BetResults = new List<BetResult>();
                this.StakingProgress.BetResults.Add(betResult);
                this.StakingProgress.StakingStats = betResult;
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
                }
            }
        }

        /// <summary>
        /// ChangeSettings - Changes the Staking Plan Settings
        /// </summary>
        /// <param name="args">Arguments for the Staking Plan</param>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            // Replaces the args without touching StakingProgress, so a new PercBank or
            // AdjustUpwardsOnly takes effect on the next CalcBet using the existing balance
            // history.
            stakingPlanArgs = args as PercBankStakeArgs;
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, string.Format("ChangeSettings % Bank Stake: instanceName={0} : systemName=System{1} : % Bank={2} : AdjustUpwardsOnly={3} : startingBalance={4}", instanceName, stakingPlanArgs.SystemIndex.ToString(), stakingPlanArgs.PercBank, stakingPlanArgs.AdjustUpwardsOnly, stakingPlanArgs.StartingBalance), "Staking");
            }
        }

        /// <summary>
        /// CalcBet - Returns the size of the bets for the next BetCalculation
        /// </summary>
        /// <returns>List of BetCalculations, one for each bet in the BetToPlace list</returns>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> betCalcs = new List<BetCalc>();
            // Returns an empty list rather than a zero-size entry when ResetStaking has not built
            // the lists.
            if (this.StakingProgress.BetsPlaced == null || this.StakingProgress.BetResults == null)
            {
                return betCalcs;
            }

            // While StopAllBets is set, the caller gets one zero-size BetCalc tagged "Stop All
            // Bets" and nothing is added to BetsPlaced.
            if (this.StakingProgress.StopAllBets)
            {
                BetCalc betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stop All Bets";
                betCalcs.Add(betCalc);

                return betCalcs;
            }

            BetCalc lastBetCalc = this.StakingProgress.BetsPlaced.LastOrDefault();
            BetResult lastResult = this.StakingProgress.BetResults.LastOrDefault();

            // Side, Commission and AusTax come from the first bet and are applied to every bet in
            // the batch; an empty batch makes First throw.
            BetToPlace betToPlace = betsToCalc.First<BetToPlace>();
            BetBotPro.Models.Betfair.Methods.Side side = betToPlace.Side;

            double minTotalBetSize = double.MaxValue;
            // All bets in one batch share this number, which is how CalculateResult later links a
            // settled order back to its batch's BetNo.
            int nextBetNo = lastBetCalc.BetNo + 1;
            int numBets = betsToCalc.Count;
            for (int i = 0; i < numBets; i++)
            {
                BetCalc betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                betCalc.BetId = betsToCalc[i].BetId;
                betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();

                if (numBets > 1)
                    betCalc.BetCalcInfo = "OK - Dutch Bet";
                else betCalc.BetCalcInfo = "OK - Single Bet";
                betCalc.Side = side;

                betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                betCalc.Commission = betToPlace.Commission ?? 0.0;
                betCalc.AusTax = betToPlace.AusTax ?? 0.0;
                // Records which result's balance was used, so a stake can be traced to the
                // BetResult it was sized from.
                betCalc.CalcBasedOn = lastResult.BetNo;
                betCalc.BetNo = nextBetNo;

                // Both branches compute the stake the same way, so commission and tax do not
                // change the stake.
                if (betCalc.Commission > 0.0 || betCalc.AusTax > 0.0)
                {
                    if (stakingPlanArgs.AdjustUpwardsOnly)
                    {
                        // BalanceMax only ever rises in CalculateResult, so with AdjustUpwardsOnly
                        // stakes follow the peak balance and do not shrink after losses. Example:
                        // PercBank 2 with BalanceMax 600 gives 2 / 100 * 600 = 12.
                        betCalc.BaseSize = stakingPlanArgs.PercBank / 100 * lastResult.BalanceMax;
                    }
                    else
                    {
                        // Follows the current balance both up and down. Example: PercBank 2 with
                        // Balance 500 gives a stake of 10.
                        betCalc.BaseSize = stakingPlanArgs.PercBank / 100 * lastResult.Balance;
                    }
                    // This plan has no recovery component, so every stake is pure base size.
                    betCalc.RecoverySize = 0;
                }
                else 
                {
                    if (stakingPlanArgs.AdjustUpwardsOnly)
                    {
                        betCalc.BaseSize = stakingPlanArgs.PercBank / 100 * lastResult.BalanceMax;
                    }
                    else
                    {
                        betCalc.BaseSize = stakingPlanArgs.PercBank / 100 * lastResult.Balance;
                    }
                    betCalc.RecoverySize = 0;
                }
                if (betCalc.TotalSize < minTotalBetSize)
                {
                    minTotalBetSize = betCalc.TotalSize;
                }

                betCalc.RecoveryIfBetWins = 0;

                betCalcs.Add(betCalc);
                // Only bets with an id are stored in BetsPlaced; entries without one are returned
                // to the caller but cannot later be matched by CalculateResult.
                if(betCalc.BetId != null)
                {
                    betCalc.BetId = betsToCalc[i].BetId;
                    this.StakingProgress.BetsPlaced.Add(betCalc);
                    if (stakingPlanArgs.RecordBets)
                    {
                        NLog.Log(LogLevel.Info, "BetPlaced: " + betCalc.ToString(), "Staking");
                    }
                }
            }

            // If any bet's total falls below 0.01, the returned list is replaced by a single
            // zero-size entry explaining why. Example: PercBank 1 on a balance of 0.5 gives 0.005.
            if (minTotalBetSize < 0.01)
            {
                betCalcs.Clear();
                BetCalc betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                betCalcs.Add(betCalc);

                return betCalcs;
            }
            return betCalcs;
        }

        /// <summary>
        /// UpdateResult - Returns the new BetResult
        /// </summary>
        /// <returns>BetResult</returns>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();
            using (await _mutex.LockAsync())
            {
                // Check if ClearedOrderSummary bet is not in order returned from Betfair
                int index = this.StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));
                if (index > -1)
                {
                    // Results before the match are kept. The matched position is recomputed from
                    // the new summaries, and every later result is replayed from its stored
                    // summaries and commission, so PLCum, balances and counts chain on from the
                    // corrected entry.
                    List<BetResult> tmp = this.StakingProgress.BetResults.ToList<BetResult>();
                    this.StakingProgress.BetResults.Clear();
                    for (int i = 0; i < tmp.Count; i++)
                    {
                        if (i < index)
                        {
                            this.StakingProgress.BetResults.Add(tmp[i]);
                        }
                        else if (i == index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // Only this recomputed result is returned; the replayed later results
                            // are appended to BetResults without being returned.
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if(i > index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            CalculateResult(tmp[i].ClearedOrderSummaryList, tmp[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    // The normal path: the settlement is new and is appended after the latest
                    // result.
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // Saving inside the lock means the stored progress always reflects a completed
                // update.
                if (stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, this.StakingProgress);
                }
            }
            return betResult;
        }

        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            // A multi-order settlement, such as a dutch bet, is treated as one result with the
            // summed profit.
            double pl = clearedOrderSummaryList.Sum(o => o.Profit);

            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();
            // Settled orders whose first BetId was never stored by CalcBet produce null, and
            // nothing is appended to BetResults.
            int index = this.StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (index == -1)
            {
                return null;
            }

            // Calculate the marketCommission for the summary list
            double totalMarketCommission = 0d;

            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && pl > 0)
            {
                // This result's share of the market deduction is its winning profit over the
                // market's winning profit. Example: winners totalling 20 out of WinningProfitOnly
                // 40, with a deduction of 2, gives 20 / 40 * 2 = 1.
                totalMarketCommission = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            BetResult lastBetResult = this.StakingProgress.BetResults.LastOrDefault();
            BetResult newBetResult = new BetResult();
            // The summaries and commission are stored so UpdateResult can replay this result later
            // if an earlier one is recalculated.
            newBetResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            newBetResult.MarketCommission = marketCommission;
            newBetResult.InstanceName = instanceName;
            newBetResult.StakingPlan = this.StakingProgress.StakingPlanName;
            newBetResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            newBetResult.BetNo =  this.StakingProgress.BetsPlaced[index].BetNo;
            newBetResult.Side = cosFirst.Side;
            newBetResult.BetsInResult = clearedOrderSummaryList.Count;

            // Price, size and id are only filled for single-order results, since several orders
            // have no single value for them.
            if (newBetResult.BetsInResult == 1)
            {
                newBetResult.BetId = clearedOrderSummaryList[0].BetId;
                newBetResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                newBetResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            newBetResult.PL = pl;
            // A zero profit is labelled "W", while the win and loss counters below treat it as a
            // push.
            newBetResult.Result = (pl < 0) ? "L" : "W";
            newBetResult.PLComm = pl - totalMarketCommission;
            // Each result builds on the previous one: a prior Balance of 500 and a PLComm of 9
            // give 509, and the same amount is added to PLCum.
            newBetResult.PLCum = lastBetResult.PLCum + newBetResult.PLComm;
            newBetResult.Balance = lastBetResult.Balance + newBetResult.PLComm;
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, newBetResult.Balance);
            // Running extremes; BalanceMax is what AdjustUpwardsOnly sizes stakes from.
            newBetResult.BalanceMin = (newBetResult.Balance < lastBetResult.BalanceMin) ? newBetResult.Balance : lastBetResult.BalanceMin;
            newBetResult.BalanceMax = (newBetResult.Balance > lastBetResult.BalanceMax) ? newBetResult.Balance : lastBetResult.BalanceMax;

            if (pl > 0)
            {
                newBetResult.Wins = lastBetResult.Wins + 1;
                newBetResult.Losses = lastBetResult.Losses;
                newBetResult.WinsConsec = lastBetResult.WinsConsec + 1;
                newBetResult.LossesConsec = 0;
                if (!this.StakingProgress.StopAllBets)
                {
                    newBetResult.RecoveryAction = StakingAction.NOACTION;
                }
                // The recovery share of the placed stake times the net profit; because CalcBet
                // always sets RecoverySize to 0, the numerator here is 0.
                newBetResult.Recovered = ((this.StakingProgress.BetsPlaced[index].RecoverySize) / this.StakingProgress.BetsPlaced[index].TotalSize) * newBetResult.PLComm;
            }
            else if (pl < 0)
            {
                newBetResult.Wins = lastBetResult.Wins;
                newBetResult.Losses = lastBetResult.Losses + 1;
                newBetResult.WinsConsec = 0;
                newBetResult.LossesConsec = lastBetResult.LossesConsec + 1;
            }

            // Push
            else
            {
                newBetResult.Wins = lastBetResult.Wins;
                newBetResult.Losses = lastBetResult.Losses;
                newBetResult.WinsConsec = lastBetResult.WinsConsec;
                newBetResult.LossesConsec = lastBetResult.LossesConsec;
                newBetResult.Recovered = 0;
            }

            newBetResult.Timestamp = DateTime.Now;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, newBetResult.ToString(), "Staking");
            }

            // Appending here makes this the result the next CalcBet sizes from and the base for
            // the next CalculateResult.
            this.StakingProgress.BetResults.Add(newBetResult);
            this.StakingProgress.StakingStats = newBetResult;

            return newBetResult;
        }

        /// <summary>
        /// Writes into the current args object, so ResetStaking or ChangeSettings must have
        /// supplied it first.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings for this plan. SystemIndex keys persistence and names the system. PercBank is a
    /// percentage, so 2 means 2% of the balance. StartingBalance seeds the first result.
    /// PersistStaking controls saving after each update, and RecordBets controls logging.
    /// </summary>
    public class PercBankStakeArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double PercBank { get; set; }
        public double StartingBalance { get; set; }
        public bool AdjustUpwardsOnly { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }
    }
}
