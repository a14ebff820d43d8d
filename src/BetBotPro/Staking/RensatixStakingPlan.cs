/*
 * Sizes each bet as a percentage of the latest recorded balance, picking the percentage from the
 * first of four odds bands that holds the bet's price. It also keeps a running record of placed
 * bets and settled results in StakingProgress. ResetStaking must run first: it loads saved
 * progress for the system index, or seeds a new record whose first calc has bet number 0 and whose
 * first result holds the starting balance. CalcBet reads the last calc and the last result, then
 * appends each new calc that has a BetId. UpdateResult later matches cleared orders to those calcs
 * by BetId and appends a result built from the previous one, so balances and win/loss counts form
 * a chain. It saves the progress when PersistStaking is set.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    public class RensatixStakingPlan : IStakingPlan
    {
        /// <summary>
        /// Called by CalculateResult with the system index and the new balance after every result,
        /// replays included. It must be assigned before any result arrives.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        private string instanceName { get; set; }
        public StakingProgress StakingProgress { get; set; }
        /// <summary>
        /// Created per instance in the constructor. Delete, Load and Save are all keyed by
        /// stakingPlanArgs.SystemIndex.
        /// </summary>
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        /// <summary>
        /// Null until ResetStaking or ChangeSettings assigns it. CalcBet, UpdateResult and
        /// RecordBets all dereference it.
        /// </summary>
        private RensatixStakingPlanArgs stakingPlanArgs { get; set; }

        public RensatixStakingPlan(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// Static, so one lock is shared by every instance of this class. UpdateResult calls are
        /// serialized across all plans, not only within this one.
        /// </summary>
        static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// If the stored progress carries another StakingPlanName, it is replaced by a fresh
        /// record. If the name matches, the loaded progress is kept as it is and StartingBalance is
        /// not applied.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // args must be RensatixStakingPlanArgs. Any other type gives null here, and the next
            // use throws.
            stakingPlanArgs = args as RensatixStakingPlanArgs;

            if (clearHistory)
            {
                // Runs before Load so that the history cleared here is not read back in.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            if (StakingProgress.StakingPlanName != "RensatixStakingPlan")
            {
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = "RensatixStakingPlan";

                // CalcBet numbers a new bet as the last placed calc's BetNo plus one, so this seed
                // makes the first real bet number 1.
                BetCalc betCalc = new BetCalc()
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
                    NLog.Log(global::NLog.LogLevel.Info, $"Reset Rensatix Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : startingBalance={stakingPlanArgs.StartingBalance}\r\n" +
                                                   $"                                             Band1: {stakingPlanArgs.RensatixStakingPlan_Band1LowOdds}/{stakingPlanArgs.RensatixStakingPlan_Band1HighOdds}/{stakingPlanArgs.RensatixStakingPlan_Band1PercBank}\r\n" +
                                                   $"                                             Band2: {stakingPlanArgs.RensatixStakingPlan_Band2LowOdds}/{stakingPlanArgs.RensatixStakingPlan_Band2HighOdds}/{stakingPlanArgs.RensatixStakingPlan_Band2PercBank}\r\n" +
                                                   $"                                             Band3: {stakingPlanArgs.RensatixStakingPlan_Band3LowOdds}/{stakingPlanArgs.RensatixStakingPlan_Band3HighOdds}/{stakingPlanArgs.RensatixStakingPlan_Band3PercBank}\r\n" +
                                                   $"                                             Band4: {stakingPlanArgs.RensatixStakingPlan_Band4LowOdds}/{stakingPlanArgs.RensatixStakingPlan_Band4HighOdds}/{stakingPlanArgs.RensatixStakingPlan_Band4PercBank}", "Staking");
                    NLog.Log(global::NLog.LogLevel.Info, $"{betCalc.ToString()}", "Staking");
                }

                // Seed result. CalcBet and CalculateResult read Balance, PLCum and the counters
                // from the last result, so the first stake is a share of StartingBalance. For
                // example, with 1000 and a band of 2 percent the stake is 20.
                BetResult betResult = new BetResult()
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
                };

                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(betResult);
                // StakingStats always refers to the newest result.
                StakingProgress.StakingStats = betResult;
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, $"{betResult.ToString()}", "Staking");
                }
            }
        }

        /// <summary>
        /// Swaps in new settings without reloading progress, so the history and balance carry on. A
        /// changed SystemIndex makes the next Save use the new index.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            stakingPlanArgs = args as RensatixStakingPlanArgs;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, $"ChangeSettings Rensatix Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : startingBalance={stakingPlanArgs.StartingBalance}\r\n" +
                                               $"                         Band1: {stakingPlanArgs.RensatixStakingPlan_Band1LowOdds}/{stakingPlanArgs.RensatixStakingPlan_Band1HighOdds}/{stakingPlanArgs.RensatixStakingPlan_Band1PercBank}\r\n" +
                                               $"                         Band2: {stakingPlanArgs.RensatixStakingPlan_Band2LowOdds}/{stakingPlanArgs.RensatixStakingPlan_Band2HighOdds}/{stakingPlanArgs.RensatixStakingPlan_Band2PercBank}\r\n" +
                                               $"                         Band3: {stakingPlanArgs.RensatixStakingPlan_Band3LowOdds}/{stakingPlanArgs.RensatixStakingPlan_Band3HighOdds}/{stakingPlanArgs.RensatixStakingPlan_Band3PercBank}\r\n" +
                                               $"                         Band4: {stakingPlanArgs.RensatixStakingPlan_Band4LowOdds}/{stakingPlanArgs.RensatixStakingPlan_Band4HighOdds}/{stakingPlanArgs.RensatixStakingPlan_Band4PercBank}", "Staking");
            }
        }

        /// <summary>
        /// Returns an empty list if either progress list is null, and one zero-size calc if
        /// StopAllBets is set. Otherwise it returns one calc per input bet, and more than one input
        /// means a dutch. Calcs with a BetId are also appended to BetsPlaced for UpdateResult to
        /// match later.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> outBetCalcs = new List<BetCalc>();

            // Both lists are needed because the last calc supplies the bet number and the last
            // result supplies the balance.
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return outBetCalcs;
            }

            // This calc has no BetId and is not added to BetsPlaced.
            if (StakingProgress.StopAllBets)
            {
                BetCalc betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stop All Bets";

                outBetCalcs.Add(betCalc);
            }
            else
            {
                BetCalc previousBetCalc = StakingProgress.BetsPlaced.LastOrDefault();
                BetResult previousBetResult = StakingProgress.BetResults.LastOrDefault();
                // First throws on an empty list. The side, commission and tax of the first bet are
                // applied to every bet in the set.
                BetToPlace betToPlace = betsToCalc.First();

                Side side = betToPlace.Side;

                //Calculate Base Size
                double minSize = double.MaxValue;
                // Computed once, so all calcs of a dutch share one BetNo.
                int CalcBetNo = previousBetCalc.BetNo + 1;

                for (int i = 0, len = betsToCalc.Count; i < len; i++)
                {
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BetId = betsToCalc[i].BetId;
                    betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                    if (len > 1)
                    {
                        betCalc.BetCalcInfo = "OK - Dutch Bet";
                    }
                    else
                    {
                        betCalc.BetCalcInfo = "OK - Single Bet";
                    }
                    betCalc.Side = side;
                    // The band lookup uses each bet's own PriceForStakingCalcs.
                    betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                    betCalc.Commission = betToPlace.Commission ?? 0;
                    betCalc.AusTax = betToPlace.AusTax ?? 0;
                    // Records which result's balance this stake was based on.
                    betCalc.CalcBasedOn = previousBetResult.BetNo;
                    betCalc.BetNo = CalcBetNo;

                    //Handle Commission/Tax case
                    if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                    {
                        // Bands are tested 1 to 4 with inclusive bounds, so overlapping bands
                        // resolve to the lower number. A price outside all bands leaves the stake
                        // at 0. The commission and no-commission branches run the same lookup, so
                        // commission or tax does not change the stake. Example: balance 1000 and
                        // price 3.0 in band 2 at 2.5 percent gives 1000 × 2.5 / 100 = 25.
                        betCalc.BaseSize = 0;
                        if (betCalc.BasePrice >= stakingPlanArgs.RensatixStakingPlan_Band1LowOdds && betCalc.BasePrice <= stakingPlanArgs.RensatixStakingPlan_Band1HighOdds)
                        {
                                // PercBank is a percentage, hence the division by 100.
                                betCalc.BaseSize = previousBetResult.Balance * (stakingPlanArgs.RensatixStakingPlan_Band1PercBank/100);
                        }
                        else if (betCalc.BasePrice >= stakingPlanArgs.RensatixStakingPlan_Band2LowOdds && betCalc.BasePrice <= stakingPlanArgs.RensatixStakingPlan_Band2HighOdds)
                        {
                            betCalc.BaseSize = previousBetResult.Balance * (stakingPlanArgs.RensatixStakingPlan_Band2PercBank / 100);
                        }
                        else if (betCalc.BasePrice >= stakingPlanArgs.RensatixStakingPlan_Band3LowOdds && betCalc.BasePrice <= stakingPlanArgs.RensatixStakingPlan_Band3HighOdds)
                        {
                            betCalc.BaseSize = previousBetResult.Balance * (stakingPlanArgs.RensatixStakingPlan_Band3PercBank / 100);
                        }
                        else if (betCalc.BasePrice >= stakingPlanArgs.RensatixStakingPlan_Band4LowOdds && betCalc.BasePrice <= stakingPlanArgs.RensatixStakingPlan_Band4HighOdds)
                        {
                            betCalc.BaseSize = previousBetResult.Balance * (stakingPlanArgs.RensatixStakingPlan_Band4PercBank / 100);
                        }

                        // This plan never stakes for recovery, so RecoverySize is always zero.
                        betCalc.RecoverySize = 0;
                    }
                    else //Normal Case (No Commission)
                    {
                        // Same band lookup as the commission branch above.
                        betCalc.BaseSize = 0;
                        if (betCalc.BasePrice >= stakingPlanArgs.RensatixStakingPlan_Band1LowOdds && betCalc.BasePrice <= stakingPlanArgs.RensatixStakingPlan_Band1HighOdds)
                        {
                            betCalc.BaseSize = previousBetResult.Balance * (stakingPlanArgs.RensatixStakingPlan_Band1PercBank / 100);
                        }
                        else if (betCalc.BasePrice >= stakingPlanArgs.RensatixStakingPlan_Band2LowOdds && betCalc.BasePrice <= stakingPlanArgs.RensatixStakingPlan_Band2HighOdds)
                        {
                            betCalc.BaseSize = previousBetResult.Balance * (stakingPlanArgs.RensatixStakingPlan_Band2PercBank / 100);
                        }
                        else if (betCalc.BasePrice >= stakingPlanArgs.RensatixStakingPlan_Band3LowOdds && betCalc.BasePrice <= stakingPlanArgs.RensatixStakingPlan_Band3HighOdds)
                        {
                            betCalc.BaseSize = previousBetResult.Balance * (stakingPlanArgs.RensatixStakingPlan_Band3PercBank / 100);
                        }
                        else if (betCalc.BasePrice >= stakingPlanArgs.RensatixStakingPlan_Band4LowOdds && betCalc.BasePrice <= stakingPlanArgs.RensatixStakingPlan_Band4HighOdds)
                        {
                            betCalc.BaseSize = previousBetResult.Balance * (stakingPlanArgs.RensatixStakingPlan_Band4PercBank / 100);
                        }

                        betCalc.RecoverySize = 0;
                    }

                    // Tracks the smallest TotalSize in the set, which the minimum check below
                    // uses.
                    if (betCalc.TotalSize < minSize)
                    {
                        minSize = betCalc.TotalSize;
                    }

                    betCalc.RecoveryIfBetWins = 0;

                    //Add bet to the output list
                    outBetCalcs.Add(betCalc);

                    // Only calcs with a BetId reach BetsPlaced, the list CalculateResult searches.
                    // A calc without one is returned but can never be matched to a result.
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

                //Check to see all bets are more than minimum
                if (minSize < 0.01)
                {
                    // One bet below 0.01 rejects the whole set, and a price outside every band
                    // counts as 0. Example: balance 0.40 at 1 percent gives 0.004. Calcs already
                    // appended to BetsPlaced above stay there when the output is cleared.
                    outBetCalcs.Clear();
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0;
                    betCalc.RecoverySize = 0;
                    betCalc.BetCalcInfo = "Minimum Stake less than 0.01";

                    outBetCalcs.Add(betCalc);
                }
            }

            return outBetCalcs;
        }

        /// <summary>
        /// Under the shared lock, looks for an existing result for the first cleared order's BetId.
        /// It can match either the result's own BetId or any order stored with that result. If
        /// found, results before it are kept, that one is recomputed from the new orders, and later
        /// ones are replayed from their stored orders and commission. Otherwise a new result is
        /// appended. Progress is saved afterwards when PersistStaking is set.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            // Replaced in both branches by CalculateResult, which returns null when no placed calc
            // has the bet's BetId.
            BetResult betResult = new BetResult();
            //Has to be Done Synchronously
            using (await _mutex.LockAsync())
            {
                //This is to redo calcs if result comes in out of order
                int resultForBetIdIndex = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));

                if (resultForBetIdIndex > -1)
                {
                    // Copied before clearing, because CalculateResult treats the last entry in
                    // BetResults as the previous result. Re-adding in the original order rebuilds
                    // the cumulative chain.
                    List<BetResult> tempBetResults = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();
                    for (int i = 0; i < tempBetResults.Count; i++)
                    {
                        if (i < resultForBetIdIndex)
                        {
                            StakingProgress.BetResults.Add(tempBetResults[i]);
                        }
                        else if (i == resultForBetIdIndex)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > resultForBetIdIndex)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // The return value is discarded because CalculateResult appends the
                            // result itself. Each replay also calls the wallet action, so the last
                            // call carries the final balance.
                            CalculateResult(tempBetResults[i].ClearedOrderSummaryList, tempBetResults[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                if (stakingPlanArgs.PersistStaking)
                {
                    // Saved under the lock so the rebuild and the save are not interleaved with
                    // another result.
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }
            return betResult;
        }

        /// <summary>
        /// Builds a result on top of the last entry of BetResults and appends it. Calls must
        /// therefore come in bet order, which is why UpdateResult replays later results after a
        /// change.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            //Sum Profit of Cleared Order Summary List
            double PL = clearedOrderSummaryList.Sum(o => o.Profit);

            // First throws on an empty list. The bet number comes from the placed calc matching
            // the first order's BetId.
            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();
            int betCalcIndex = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);

            // With no matching calc the progress is left untouched.
            if (betCalcIndex == -1)
            {
                return null;
            }

            double commissionAmountDeducted = 0;
            // Commission applies only when it is active, the deduction is positive and the net PL
            // is positive. The share is this set's winning profit over the market's
            // WinningProfitOnly, times TotalDeductionAmount. For example, 30 / 60 × 3 gives 1.5.
            if (marketCommission.CommissionActive && (marketCommission.TotalDeductionAmount > 0) && PL > 0)
            {
                commissionAmountDeducted = (clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly) * marketCommission.TotalDeductionAmount;
            }

            BetResult prevBetResult = StakingProgress.BetResults.LastOrDefault();

            BetResult betResult = new BetResult();

            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;
            betResult.InstanceName = instanceName;
            betResult.StakingPlan = StakingProgress.StakingPlanName;
            betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            betResult.BetNo = StakingProgress.BetsPlaced[betCalcIndex].BetNo;
            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;

            // Price, size and BetId are filled only for a single-order result and stay unset for a
            // dutch.
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }

            //Calc stats
            betResult.PL = PL;
            // A PL of exactly zero is labelled W here but counted as a push below.
            betResult.Result = PL < 0 ? "L" : "W";
            betResult.PLComm = PL - commissionAmountDeducted;
            betResult.PLCum = prevBetResult.PLCum + betResult.PLComm;
            betResult.Balance = prevBetResult.Balance + betResult.PLComm;
            // Called before the min and max are set, once for every result including replays.
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);
            // The minimum and maximum carry forward from the previous result, starting from
            // StartingBalance in the seed.
            betResult.BalanceMin = betResult.Balance < prevBetResult.BalanceMin ? betResult.Balance : prevBetResult.BalanceMin;
            betResult.BalanceMax = betResult.Balance > prevBetResult.BalanceMax ? betResult.Balance : prevBetResult.BalanceMax;

            //Calc result stats
            if (PL > 0)
            {
                // A win extends the win streak and resets the loss streak.
                betResult.Wins = prevBetResult.Wins + 1;
                betResult.Losses = prevBetResult.Losses;
                betResult.WinsConsec = prevBetResult.WinsConsec + 1;
                betResult.LossesConsec = 0;

                // While StopAllBets is set, RecoveryAction is left unset on a win.
                if (!StakingProgress.StopAllBets)
                {
                    betResult.RecoveryAction = StakingAction.NOACTION;
                }
                // Recovered is the recovery share of the stake times the net PL. CalcBet here
                // always sets RecoverySize to 0, so for its calcs this is 0.
                betResult.Recovered = ((StakingProgress.BetsPlaced[betCalcIndex].RecoverySize / StakingProgress.BetsPlaced[betCalcIndex].TotalSize) * betResult.PLComm);
            }
            else if (PL < 0)
            {
                // A loss extends the loss streak and resets the win streak. Recovered is not set.
                betResult.Wins = prevBetResult.Wins;
                betResult.Losses = prevBetResult.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = prevBetResult.LossesConsec + 1;
            }
            else //Push
            {
                // A push carries every counter forward unchanged.
                betResult.Wins = prevBetResult.Wins;
                betResult.Losses = prevBetResult.Losses;
                betResult.WinsConsec = prevBetResult.WinsConsec;
                betResult.LossesConsec = prevBetResult.LossesConsec;
                betResult.Recovered = 0;
            }

            betResult.Timestamp = DateTime.Now;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
            }

            // Appending makes this the previous result for the next call.
            StakingProgress.BetResults.Add(betResult);
            StakingProgress.StakingStats = betResult;

            return betResult;
        }

        /// <summary>
        /// Toggles logging on the current settings, so ResetStaking or ChangeSettings must have run
        /// first.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }
}
