/*
 * Sizes bets for one system as a fixed percentage of the latest balance, applied to the liability
 * for lays and to the stake for backs, and keeps a ledger of stakes and settled results.
 * ResetStaking must run first to load the stored progress for the system index or to seed a ledger
 * with zero-numbered entries that later calls read as previous values. CalcBet records each leg
 * that has a bet id in BetsPlaced. UpdateResult matches settled orders back to those legs, appends
 * a BetResult with the updated balance and win and loss counters, and replays later results when
 * an earlier one is resubmitted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using Newtonsoft.Json;
using System.Management;
using BetBotPro.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BetBotPro.Staking
{
    using Betfair = BetBotPro.Models.Betfair;

    /// <summary>
    /// Stakes depend only on the last result's Balance, so each settled result changes the size of
    /// the next bet.
    /// </summary>
    public class PercBankLiabilityStake : IStakingPlan
    {

        /// <summary>
        /// Receives the system index and new balance after each calculated result; it is invoked
        /// without a null check, so it has to be assigned before UpdateResult is used.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        /// <summary>
        /// Static, so UpdateResult is serialised across all instances of this class; OnePoint uses
        /// a separate lock.
        /// </summary>
        static readonly AsyncLock _mutex = new AsyncLock();

        private string instanceName { get; set; }

        public StakingProgress StakingProgress { get; set; }

        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        /// <summary>
        /// Null until ResetStaking or ChangeSettings runs with a PercBankLiabilityStakeArgs,
        /// because both assign it through an 'as' cast.
        /// </summary>
        private PercBankLiabilityStakeArgs stakingPlanArgs { get; set; }

        public PercBankLiabilityStake(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // Passing any other args type leaves this null, and reading SystemIndex then throws.
            stakingPlanArgs = args as PercBankLiabilityStakeArgs;

            // The stored progress is deleted before the load so that a cleared history is not
            // reloaded.
            if (clearHistory)
            {
                //clear staking data
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            if (StakingProgress.StakingPlanName != "PercBankLiabilityStake")     //StakingProgress contains stakingplan name used so if the loaded staking data doesn't match then set up new staking data
            {
                StakingProgress = new StakingProgress();

                StakingProgress.StakingPlanName = "PercBankLiabilityStake";

                // The reset entry has BetNo 0, so the first bet CalcBet numbers is 1.
                BetCalc bt = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                StakingProgress.BetsPlaced = new List<BetCalc> { bt };

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, $"Reset % Bank Liability Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : % Bank Liability Stake={stakingPlanArgs.PercBankLiabilityStake_PercStake} : startingBalance={stakingPlanArgs.StartingBalance}", "Staking");
                    NLog.Log(global::NLog.LogLevel.Info, bt.ToString(), "Staking");
                }

                // The seed result gives the first bet its base balance, StartingBalance; it sets
                // no Divisor or targets because this plan does not use them.
                BetResult br = new BetResult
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
                StakingProgress.BetResults = new List<BetResult> { br };
                // StakingStats follows the most recently added BetResult.
                StakingProgress.StakingStats = br;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, br.ToString(), "Staking");
                }

            }

        }

        public void ChangeSettings(IStakingPlanArgs args)
        {
            // The new percentage applies from the next CalcBet call, because stakes are computed
            // fresh from Balance rather than from a stored target.
            stakingPlanArgs = args as PercBankLiabilityStakeArgs;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, $"ChangeSettings % Bank Liability Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : % Bank Liability Stake={stakingPlanArgs.PercBankLiabilityStake_PercStake} : startingBalance={stakingPlanArgs.StartingBalance}", "Staking");
            }

        }

        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> stakesToPlace = new List<BetCalc>();

            // A ledger with either list missing gives back an empty list.
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return stakesToPlace;
            }

            // StopAllBets short-circuits to one zero-size entry carrying this message, and nothing
            // is recorded.
            if (StakingProgress.StopAllBets == true)
            {
                BetCalc bc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    BaseSize = 0.0d,
                    RecoverySize = 0.0d,
                    BetCalcInfo = "Stop All Bets"
                };
                stakesToPlace.Add(bc);
                return stakesToPlace;
            }

            BetCalc lastBetCalc = StakingProgress.BetsPlaced.LastOrDefault();
            BetResult lastBetResult = StakingProgress.BetResults.LastOrDefault();

            // The first leg supplies side, commission and tax for all legs; an empty list throws
            // at First.
            BetToPlace betToPlace1 = betsToCalc.First();
            Betfair.Methods.Side side = betToPlace1.Side;

            double minSize = Double.MaxValue;

            // Every leg in the call gets the same bet number, one past the last placed entry.
            int betNo = lastBetCalc.BetNo + 1;

            int countBetsToPlace = betsToCalc.Count;

            for (int i = 0; i < countBetsToPlace; i++)
            {
                BetCalc bc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    BetId = betsToCalc[i].BetId,
                    SystemName = stakingPlanArgs.SystemIndex.ToString()
                };

                if (countBetsToPlace > 1)
                {
                    bc.BetCalcInfo = "OK - Dutch Bet";
                }
                else
                {
                    bc.BetCalcInfo = "OK - Single Bet";
                }


                bc.Side = side;
                bc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                bc.Commission = (betToPlace1.Commission.HasValue) ? betToPlace1.Commission.Value : 0;
                bc.AusTax = (betToPlace1.AusTax.HasValue) ? betToPlace1.AusTax.Value : 0;
                bc.CalcBasedOn = lastBetResult.BetNo;
                bc.BetNo = betNo;

                // Both branches size a lay so that its liability, not its stake, is the percentage
                // of the balance, because a lay at price P risks stake times (P - 1). For example,
                // balance 1000 at 2 laid at 5.0 gives 20 / 4 = 5, which risks 20.
                if (bc.Commission > 0 || bc.AusTax > 0)
                {
                    if (bc.Side == Betfair.Methods.Side.LAY)
                    {
                        bc.BaseSize = stakingPlanArgs.PercBankLiabilityStake_PercStake / 100 * lastBetResult.Balance / (bc.BasePrice - 1);
                    }
                    else
                    {
                        // A back stakes the percentage of the balance directly; for example, 2 of
                        // 1000 gives 20.
                        bc.BaseSize = stakingPlanArgs.PercBankLiabilityStake_PercStake / 100 * lastBetResult.Balance;
                    }
                    
                    bc.RecoverySize = 0;
                }
                else
                {
                    if (bc.Side == Betfair.Methods.Side.LAY)
                    {
                        bc.BaseSize = stakingPlanArgs.PercBankLiabilityStake_PercStake / 100 * lastBetResult.Balance / (bc.BasePrice - 1);
                    }
                    else
                    {
                        bc.BaseSize = stakingPlanArgs.PercBankLiabilityStake_PercStake / 100 * lastBetResult.Balance;
                    }
                    
                    bc.RecoverySize = 0;
                }

                // Tracks the smallest TotalSize over all legs for the 0.01 check.
                if (bc.TotalSize < minSize) minSize = bc.TotalSize;

                bc.RecoveryIfBetWins = 0;

                stakesToPlace.Add(bc);

                // Only legs with a bet id are kept in BetsPlaced, where CalculateResult looks them
                // up.
                if (bc.BetId != null)
                {
                    bc.BetId = betsToCalc[i].BetId;       //placed bets only
                    StakingProgress.BetsPlaced.Add(bc);

                    if (stakingPlanArgs.RecordBets) NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + bc.ToString(), "Staking");
                }

            }

            // Any leg under 0.01, for example 2% of a 0.40 balance, replaces the whole set with
            // one zero-size entry; legs already added to BetsPlaced remain.
            if (minSize < 0.01)
            {
                stakesToPlace.Clear();
                BetCalc bc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    BaseSize = 0.0d,
                    RecoverySize = 0.0d,
                    BetCalcInfo = "Minimum Stake less than 0.01"
                };
                stakesToPlace.Add(bc);
            }

            return stakesToPlace;
        }

        public async Task<BetResult> UpdateResult(List<Betfair.Methods.ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            //we calc the results using the ClearedOrderSummary and the most recent BetsPlaced
            //need to recalc if we push in a past bet
            BetResult rBetResult = new BetResult();

            using (await _mutex.LockAsync())
            {
                // Results with more than one leg store no BetId; they match by their stored orders.
                int idx = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));
                // A match means the bet already has a result: earlier results are kept, the
                // matched one is recomputed from the new orders, and each later one is replayed in
                // order from its stored orders and commission.
                if (idx > -1)
                {
                    // The copy lets the list be cleared and rebuilt, since CalculateResult appends
                    // to it and uses its last entry as the previous result.
                    List<BetResult> backupBetResults = StakingProgress.BetResults.ToList();

                    StakingProgress.BetResults.Clear();

                    for (int i = 0; i < backupBetResults.Count; i++)
                    {
                        if (i < idx)
                        {
                            StakingProgress.BetResults.Add(backupBetResults[i]);
                        }
                        else if (i == idx)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            rBetResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > idx)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // Replay results are discarded; a replayed bet missing from BetsPlaced
                            // returns null and is not re-added.
                            CalculateResult(backupBetResults[i].ClearedOrderSummaryList, backupBetResults[i].MarketCommission);
                        }

                    }

                }
                else
                {
                    // A result not seen before is appended at the end; the return is null when the
                    // orders match no tracked bet.
                    rBetResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // save staking data
                if (stakingPlanArgs.PersistStaking)
                {
                    // The save runs while the lock is still held, so the stored ledger matches the
                    // rebuilt list.
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }

            return rBetResult;
        }

        private BetResult CalculateResult(List<Betfair.Methods.ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            // The legs count as one bet, with their profits summed, and the BetCalc is found by
            // the first leg's BetId.
            double totalProfit = clearedOrderSummaryList.Sum(o => o.Profit);
            Betfair.Methods.ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();

            int idx = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (idx == -1) return null;  //not our bet we don't want to record this result

            double comm = 0;
            // Commission is charged only on a net profit, as this bet's winning-leg profit over
            // the market's winning profit, times the market deduction; for example, 30 / 60 * 3 =
            // 1.5.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && totalProfit > 0)
            {

                comm = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            // The reset seed keeps this non-null for the first settled result.
            BetResult prevBetResult = StakingProgress.BetResults.LastOrDefault();

            BetResult br = new BetResult();

            br.ClearedOrderSummaryList = clearedOrderSummaryList;
            br.MarketCommission = marketCommission;
            br.InstanceName = instanceName;
            br.StakingPlan = StakingProgress.StakingPlanName;
            br.SystemName = stakingPlanArgs.SystemIndex.ToString();
            br.BetNo = StakingProgress.BetsPlaced[idx].BetNo;
            br.Side = cosFirst.Side;
            br.BetsInResult = clearedOrderSummaryList.Count;
            // Single-leg results store BetId, price and size; multi-leg results are matched later
            // through their stored orders.
            if (br.BetsInResult == 1)
            {
                br.BetId = clearedOrderSummaryList[0].BetId;
                br.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                br.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }

            br.PL = totalProfit;
            // A zero profit is marked W, yet below it changes neither the win nor the loss counts.
            br.Result = (br.PL < 0) ? "L" : "W";
            br.PLComm = totalProfit - comm;
            br.PLCum = prevBetResult.PLCum + br.PLComm;
            // The next CalcBet stakes from this Balance, which is after commission.
            br.Balance = prevBetResult.Balance + br.PLComm;

            // The callback fires before the append, once for each recomputed and replayed result.
            UpdateAndSaveSimWalletAction.Invoke(stakingPlanArgs.SystemIndex, br.Balance);

            br.BalanceMin = (br.Balance < prevBetResult.BalanceMin) ? br.Balance : prevBetResult.BalanceMin;
            br.BalanceMax = (br.Balance > prevBetResult.BalanceMax) ? br.Balance : prevBetResult.BalanceMax;

            if (totalProfit > 0)
            {
                br.Wins = prevBetResult.Wins + 1;
                br.Losses = prevBetResult.Losses;
                br.WinsConsec = prevBetResult.WinsConsec + 1;
                br.LossesConsec = 0;
                if (StakingProgress.StopAllBets == false) br.RecoveryAction = StakingAction.NOACTION;

                // The after-commission profit is split by the recovery part of the stake, which is
                // 0 here because CalcBet sets no recovery.
                br.Recovered = StakingProgress.BetsPlaced[idx].RecoverySize / StakingProgress.BetsPlaced[idx].TotalSize * br.PLComm;


            }
            else if (totalProfit < 0)
            {
                br.Wins = prevBetResult.Wins;
                br.Losses = prevBetResult.Losses + 1;
                br.WinsConsec = 0;
                br.LossesConsec = prevBetResult.LossesConsec + 1;

            }
            else
            {
                br.Wins = prevBetResult.Wins;
                br.Losses = prevBetResult.Losses;
                br.WinsConsec = prevBetResult.WinsConsec;
                br.LossesConsec = prevBetResult.LossesConsec;
                br.Recovered = 0;

            }

            br.Timestamp = DateTime.Now;


            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, br.ToString(), "Staking");
            }

            // Appending is what lets the next replayed result use this entry as its previous one.
            StakingProgress.BetResults.Add(br);
            StakingProgress.StakingStats = br;

            return br;
        }

        public void RecordBets(bool recordbets)
        {
            // The flag is set on the current args, so one of ResetStaking or ChangeSettings must
            // have run first.
            stakingPlanArgs.RecordBets = recordbets;
        }

    }

    public class PercBankLiabilityStakeArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        /// <summary>
        /// Percentage of the balance, divided by 100 before use, so 2 means 2%.
        /// </summary>
        public double PercBankLiabilityStake_PercStake { get; set; }
        /// <summary>
        /// The balance the seed result starts from when a fresh ledger is created.
        /// </summary>
        public double StartingBalance { get; set; }
        public bool RecordBets { get; set; }
        /// <summary>
        /// When true, the ledger is saved after each UpdateResult.
        /// </summary>
        public bool PersistStaking { get; set; }
    }

}
