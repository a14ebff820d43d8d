/*
 * Sizes bets under a loss-recovery plan and keeps a ledger of placed bets and settled results for
 * each system index. ResetStaking must run first. It loads the ledger from the database, or seeds
 * it with a zero bet and a result holding the starting balance. CalcBet takes the outstanding
 * deficit from the last result, adds a recovery stake to the fixed initial stake, and appends each
 * calculated bet to BetsPlaced. UpdateResult runs under a lock and turns cleared orders into a new
 * result. That result tracks the deficit, recovery cycles and stop decisions that the next CalcBet
 * reads, and the ledger is then saved if persistence is on.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    public class LossPotRecoveryStake : IStakingPlan
    {
        /// <summary>
        /// The lock is static, so every instance of this plan shares it. UpdateResult holds it, so
        /// results are appended, replayed and saved one at a time.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// CalculateResult calls this with the system index and new balance on every settled
        /// result. It must be assigned before results arrive, because invoking a null delegate
        /// throws.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        private String instanceName { get; set; }
        /// <summary>
        /// Holds the BetsPlaced and BetResults ledgers, the StopAllBets flag and the latest result
        /// as StakingStats. CalcBet and CalculateResult both work from the last entries of these
        /// lists.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private LossPotRecoveryStakeArgs stakingPlanArgs { get; set; }

        /// <summary>
        /// Only stores the name and builds the database helper. Bets cannot be sized until
        /// ResetStaking sets the args and the ledger.
        /// </summary>
        public LossPotRecoveryStake(String instance)
        {
            instanceName = instance;

            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// The args must be a LossPotRecoveryStakeArgs. The as cast yields null for any other type,
        /// and the next read of SystemIndex then throws.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, Boolean clearHistory)
        {
            stakingPlanArgs = args as LossPotRecoveryStakeArgs;

            // clear down staking history
            if (clearHistory)
            {
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            // load staking progress from db
            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // test if loaded staking progress is this staking plan ... if not reset
            if (StakingProgress.StakingPlanName != typeof(LossPotRecoveryStake).Name)
            {
                // A ledger whose plan name differs from this class name is replaced with a fresh
                // one. A ledger saved by this plan is kept as loaded, so its balance, deficit and
                // cycle count carry on.
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = typeof(LossPotRecoveryStake).Name;

                // add initial betCalc record
                BetCalc betCalc = new BetCalc
                {
                    InstanceName = instanceName,

                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };

                // The seed bet has BetNo 0, so the first CalcBet numbers its bets 1.
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(betCalc);

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, $"Reset Loss Pot Recovery: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : " +
                        $"initialStake={stakingPlanArgs.InitialStake} : startingBalance={stakingPlanArgs.StartingBalance} : " +
                        $"recovery={stakingPlanArgs.Recovery} : cycles={stakingPlanArgs.Cycles} : action={stakingPlanArgs.Action} : Max Liability=" + stakingPlanArgs.LossPotRecoveryStake_MaxLiability
                        , "Staking");
                    NLog.Log(global::NLog.LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // add initial betResult record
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
                    ToRecoverInCycle = 0,
                    RecoveryBets = 0
                };

                // The seed result gives CalculateResult a previous entry with the starting balance
                // and a zero deficit, so the first settled bet has running totals to build on.
                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(betResult);
                StakingProgress.StakingStats = betResult;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
                }
            }
        }

        /// <summary>
        /// ResetStaking must have run first, because the previous args are read here. Every setting
        /// comes from the new args except StartingBalance, which is forced back to the previous
        /// value.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            // original args
            LossPotRecoveryStakeArgs argsOriginal = stakingPlanArgs;

            // convert new args
            stakingPlanArgs = args as LossPotRecoveryStakeArgs;

            // test if changed ... if so, reset some params
            if (Math.Abs(argsOriginal.StartingBalance - stakingPlanArgs.StartingBalance) > 0)
            {
                // do not change staking plan starting balance from GUI args ... ignore
                stakingPlanArgs.StartingBalance = argsOriginal.StartingBalance;

                // set new starting balance in staking plan
                if (StakingProgress.BetResults.Count == 1)
                {
                    // The balance is rewritten only while the ledger holds just the seed result.
                    // Once bets have settled, the running balances are left untouched.
                    StakingProgress.BetResults.Last().Balance = argsOriginal.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = argsOriginal.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = argsOriginal.StartingBalance;
                }
            }

            // log changes to staking plan
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, $"ChangeSettings Loss Pot Recovery: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : " +
                    $"initialStake={stakingPlanArgs.InitialStake} : startingBalance={stakingPlanArgs.StartingBalance} : " +
                    $"recovery={stakingPlanArgs.Recovery} : cycles={stakingPlanArgs.Cycles} : action={stakingPlanArgs.Action} : Max Liability=" + stakingPlanArgs.LossPotRecoveryStake_MaxLiability
                    , "Staking");
            }
        }

        /// <summary>
        /// Every selection in the list gets the same base and recovery stake, worked out once from
        /// the first bet's side and price. An empty list throws at First.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> betsCalculated = new List<BetCalc>();

            // Until ResetStaking has built the ledger, an empty list is returned and nothing is
            // sized.
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return betsCalculated;
            }

            // Once a result has set StopAllBets, every call returns one zero-stake record until
            // the ledger is reset.
            if (StakingProgress.StopAllBets)
            {
                BetCalc newbetCalc = new BetCalc();
                newbetCalc.InstanceName = instanceName;
                newbetCalc.StakingPlan = StakingProgress.StakingPlanName;
                newbetCalc.BaseSize = 0;
                newbetCalc.RecoverySize = 0;
                newbetCalc.BetCalcInfo = "Stop All Bets";
                betsCalculated.Add(newbetCalc);

                return betsCalculated;
            }

            var prevBetsPlaced = StakingProgress.BetsPlaced.LastOrDefault();
            var prevResults = StakingProgress.BetResults.LastOrDefault();

            BetToPlace marketBetToPlace = betsToCalc.First();
            Side marketSide = marketBetToPlace.Side;
            Int32 numberSelectionBets = betsToCalc.Count;

            double newRecoveryAmount = 0;
            double? newRecoveryAmountDutchBet = null;

            // Recovery is a percentage, so 50 becomes 0.5 and half of the outstanding deficit is
            // targeted.
            double newRecoveryPercent = stakingPlanArgs.Recovery / 100;

            // Deficits are stored as negative numbers, so the larger value is the smaller loss.
            // With ToRecoverTotal -20 and ToRecoverInCycle -30, sizing works from -20.
            double recoveryFromPreviousCycle = prevResults.ToRecoverTotal > prevResults.ToRecoverInCycle ? prevResults.ToRecoverTotal : prevResults.ToRecoverInCycle;
            double backPrice = marketBetToPlace.PriceForStakingCalcs;

            // These are net odds: the profit per unit on a back bet and the liability per unit on
            // a lay bet. At a price of 1 or less, the recovery amount stays 0 and only the initial
            // stake is bet.
            double tempPriceAdjForCommBack = backPrice - 1;

            if (tempPriceAdjForCommBack > 0)
            {
                if (marketSide == Side.LAY)
                {
                    // For a lay, a stake that wins the target carries a liability of target times
                    // net odds. Example: deficit -20, 50% and price 3 give liability 20 and stake
                    // 10. With MaxLiability 15, the stake is capped at 15 / 2 = 7.5.
                    if (recoveryFromPreviousCycle * newRecoveryPercent * (tempPriceAdjForCommBack) < -stakingPlanArgs.LossPotRecoveryStake_MaxLiability) // -ve is winnings
                    {
                        newRecoveryAmount = stakingPlanArgs.LossPotRecoveryStake_MaxLiability / tempPriceAdjForCommBack; // +ve for maxLiblity
                    }
                    else
                    {
                        newRecoveryAmount = -recoveryFromPreviousCycle * newRecoveryPercent;
                    }
                }
                else // BACK
                {
                    // For a back, the stake that wins the target is the target divided by net
                    // odds. Example: deficit -20, 50% and price 3 give a stake of 5 to win 10.
                    // When that stake would exceed MaxLiability, MaxLiability itself becomes the
                    // stake.
                    if (recoveryFromPreviousCycle * newRecoveryPercent / tempPriceAdjForCommBack < -stakingPlanArgs.LossPotRecoveryStake_MaxLiability) // -ve is winnings
                    {
                        newRecoveryAmount = stakingPlanArgs.LossPotRecoveryStake_MaxLiability; // +ve for maxLiblity ... back is straight forward
                    }
                    else
                    {
                        newRecoveryAmount = -recoveryFromPreviousCycle * newRecoveryPercent / tempPriceAdjForCommBack;
                    }
                }
            }

            newRecoveryAmountDutchBet = newRecoveryAmount;

            if (!newRecoveryAmountDutchBet.HasValue)
            {
                BetCalc newbetCalc = new BetCalc();
                newbetCalc.InstanceName = instanceName;
                newbetCalc.StakingPlan = StakingProgress.StakingPlanName;
                newbetCalc.BaseSize = 0;
                newbetCalc.RecoverySize = 0;
                newbetCalc.BetCalcInfo = "Stakes null";
                betsCalculated.Add(newbetCalc);

                return betsCalculated;
            }

            // Tracks the smallest total stake across the selections. It starts at the largest
            // double so that the first selection always sets it.
            Double minBetAmt = Double.MaxValue;
            // All selections in one call share a bet number, one past the last placed bet.
            // CalcBasedOn records which result the sizing came from.
            Int32 betNo = prevBetsPlaced.BetNo + 1;

            for (Int32 i = 0; i < numberSelectionBets; i++)
            {
                BetCalc betCalc = new BetCalc();

                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BetId = betsToCalc[i].BetId;
                betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                if (numberSelectionBets > 1)
                {
                    betCalc.BetCalcInfo = "OK - Dutch Bet";
                }
                else
                {
                    betCalc.BetCalcInfo = "OK - Single Bet";
                }
                betCalc.Side = marketSide;
                betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                betCalc.Commission = marketBetToPlace.Commission.GetValueOrDefault();
                betCalc.AusTax = marketBetToPlace.AusTax.GetValueOrDefault();
                betCalc.CalcBasedOn = prevResults.BetNo;
                betCalc.BetNo = betNo;

                // Only the recovery part is grossed up so it still reaches its target after
                // deductions. A stake of 5 with 5% commission becomes 5 / 0.95, about 5.26, and
                // tax is divided out the same way.
                if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                {
                    betCalc.BaseSize = stakingPlanArgs.InitialStake;
                    betCalc.RecoverySize = newRecoveryAmountDutchBet.GetValueOrDefault(0) / (1 - betCalc.Commission) / (1 - betCalc.AusTax);
                }
                else
                {
                    betCalc.BaseSize = stakingPlanArgs.InitialStake;
                    betCalc.RecoverySize = newRecoveryAmountDutchBet.GetValueOrDefault(0);
                }

                if (betCalc.TotalSize < minBetAmt)
                {
                    minBetAmt = betCalc.TotalSize;
                }

                // Stores the recovery stake before the commission and tax gross-up.
                betCalc.RecoveryIfBetWins = newRecoveryAmount;

                betsCalculated.Add(betCalc);

                // Only calculations that carry a bet id enter BetsPlaced, which is where
                // CalculateResult later finds them by id.
                if (betCalc.BetId != null)
                {
                    betCalc.BetId = betsToCalc[i].BetId;

                    // add betCalc to history 
                    StakingProgress.BetsPlaced.Add(betCalc);

                    if (stakingPlanArgs.RecordBets)
                    {
                        NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + betCalc.ToString(), "Staking");
                    }
                }
            }

            // If any selection's total stake is under 0.01, the whole set is replaced by one
            // zero-stake record, so no selection is returned for placing.
            if (minBetAmt < 0.01)
            {
                betsCalculated.Clear();

                BetCalc newbetCalc = new BetCalc();
                newbetCalc.InstanceName = instanceName;
                newbetCalc.StakingPlan = StakingProgress.StakingPlanName;
                newbetCalc.BaseSize = 0;
                newbetCalc.RecoverySize = 0;
                newbetCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                betsCalculated.Add(newbetCalc);
            }
            return betsCalculated;
        }

        /// <summary>
        /// If the first order's bet id matches an existing result, directly or inside its stored
        /// cleared orders, the ledger is cut at that point. Every later result is then rebuilt from
        /// its stored orders and commission. This is needed because each result builds on the
        /// previous one's balance, deficit and cycle count.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();
            using (await _mutex.LockAsync())
            {
                Int32 positionOfCurrentBet = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId
                    || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(o => o.BetId == clearedOrderSummaryList.First().BetId)));

                if (positionOfCurrentBet > -1)
                {
                    // recalc existing results
                    List<BetResult> betResultsTemp = StakingProgress.BetResults.ToList();
                    // The copy keeps the old entries while the live list is cleared and refilled
                    // in the same order.
                    StakingProgress.BetResults.Clear();
                    for (Int32 i = 0; i < betResultsTemp.Count; i++)
                    {
                        if (i < positionOfCurrentBet)
                        {
                            StakingProgress.BetResults.Add(betResultsTemp[i]);
                        }
                        else if (i == positionOfCurrentBet)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, $"Recalculating Staking Plan...", "Staking");
                            // The value returned is the result for the bet being settled, not for
                            // any of the replayed later bets.
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > positionOfCurrentBet)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, $"Recalculating Staking Plan...", "Staking");
                            // Each replayed result is appended by CalculateResult itself, so its
                            // return value is not needed here.
                            this.CalculateResult(betResultsTemp[i].ClearedOrderSummaryList, betResultsTemp[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // The ledger is saved only when PersistStaking is on. Otherwise the changes stay
                // in memory only.
                if (stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }
            return betResult;
        }

        /// <summary>
        /// Builds one result from the settled orders of a single bet or a Dutch set and appends it
        /// to the ledger. It returns null, without changing the ledger, when the first order's bet
        /// id is not in BetsPlaced.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            // This is the net profit across all orders in the set, and its sign decides win, loss
            // or push.
            Double clearedOrderSummaryProfit = clearedOrderSummaryList.Sum(o => o.Profit);

            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();

            int positionOfCurrentBet = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);

            if (positionOfCurrentBet == -1)
            {
                return null;
            }

            Double commissionDeducted = 0;

            // Commission is charged only on a net win and is shared out by this set's part of the
            // winning profit. Example: orders of +10 and -4, WinningProfitOnly 20 and deduction 1
            // give 10 / 20 × 1 = 0.5, so PLComm is 6 - 0.5 = 5.5.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && clearedOrderSummaryProfit > 0)
            {
                commissionDeducted = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            // Every running total comes from the previous result. ResetStaking's seed provides one
            // for a fresh ledger.
            var lastBetResult = StakingProgress.BetResults.LastOrDefault();

            var betResult = new BetResult
            {
                // save cleared orders for each bet placed (to trace commission for each bet wins/loss)
                ClearedOrderSummaryList = clearedOrderSummaryList,

                MarketCommission = marketCommission,

                InstanceName = instanceName,
                StakingPlan = StakingProgress.StakingPlanName,
                SystemName = stakingPlanArgs.SystemIndex.ToString(),
                BetNo = StakingProgress.BetsPlaced[positionOfCurrentBet].BetNo,
                Side = cosFirst.Side,
                BetsInResult = clearedOrderSummaryList.Count,
            };

            // Bet id, price and size are filled in only for a single bet. A Dutch result has
            // several of each and leaves them unset.
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }

            betResult.PL = clearedOrderSummaryProfit;
            betResult.Result = (clearedOrderSummaryProfit < 0 ? "L" : "W");
            betResult.PLComm = clearedOrderSummaryProfit - commissionDeducted;
            betResult.PLCum = lastBetResult.PLCum + betResult.PLComm;

            betResult.Balance = lastBetResult.Balance + betResult.PLComm;
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);
            betResult.BalanceMin = betResult.Balance < lastBetResult.BalanceMin ? betResult.Balance : lastBetResult.BalanceMin;
            betResult.BalanceMax = betResult.Balance > lastBetResult.BalanceMax ? betResult.Balance : lastBetResult.BalanceMax;

            // The deficit carries on only while the last result took no action or only a
            // max-liability action. After any other action it starts again from 0.
            if (lastBetResult.RecoveryAction == StakingAction.NOACTION || lastBetResult.RecoveryAction == StakingAction.MAXLIABILITY)
            {
                Double tempToRecoverTotal = 0;
                if (clearedOrderSummaryProfit >= 0)
                {
                    // After a win or push, only the recovery share of the net profit repays the
                    // deficit. Example: deficit -20, recovery 5 of a total stake 7, and PLComm 14
                    // give -20 + 5 / 7 × 14 = -10. Ceiling to cents moves negative values toward
                    // zero.
                    tempToRecoverTotal = Math.Ceiling((lastBetResult.ToRecoverTotal + (StakingProgress.BetsPlaced[positionOfCurrentBet].RecoverySize / StakingProgress.BetsPlaced[positionOfCurrentBet].TotalSize * betResult.PLComm)) * 100) / 100;
                }
                else
                {
                    tempToRecoverTotal = Math.Ceiling(lastBetResult.ToRecoverTotal * 100) / 100;
                }

                if (betResult.PL < 0)
                {
                    // A loss is added in full, rounded up to cents. A loss of -7.005 becomes
                    // -7.00, so a deficit of -10 becomes -17.
                    tempToRecoverTotal += Math.Ceiling(betResult.PL * 100) / 100;
                }

                // Anything above -0.001 counts as fully recovered and is stored as 0, so rounding
                // dust never opens a cycle.
                if (tempToRecoverTotal > -0.001)
                {
                    betResult.ToRecoverTotal = 0;
                }
                else
                {
                    betResult.ToRecoverTotal = tempToRecoverTotal;
                }
            }
            else
            {
                betResult.ToRecoverTotal = 0;
            }

            // update timestamp
            betResult.Timestamp = DateTime.Now;

            // calculate recovery bets
            if (betResult.ToRecoverTotal > -0.001)
            {
                // With nothing owed, the cycle count drops back to 0. A loss moves to the next
                // cycle unless the Cycles limit was already reached, in which case it also resets
                // to 0. A win keeps the current cycle.
                betResult.RecoveryNextCycle = 0;
            }
            else if (betResult.PL < 0 )
            {
                // loss ... so additional cycle
                if (lastBetResult.RecoveryNextCycle >= stakingPlanArgs.Cycles)
                {
                    // stop recovery
                    betResult.RecoveryNextCycle = 0;
                }
                else
                {
                    // add cycle
                    betResult.RecoveryNextCycle = lastBetResult.RecoveryNextCycle + 1;
                }
            }
            else
            {
                // draw .. so don't increment cycle
                betResult.RecoveryNextCycle = lastBetResult.RecoveryNextCycle;
            }

            // ToRecoverInCycle is a snapshot of the deficit taken when a cycle starts. It is held
            // until the cycle changes or the deficit clears, and CalcBet sizes from whichever of
            // it and the live total is smaller in magnitude.
            if (betResult.ToRecoverTotal == 0)
            {
                // must recover amount changed ... so reset count to zero
                betResult.ToRecoverInCycle = 0;
            }
            else if (betResult.RecoveryNextCycle != lastBetResult.RecoveryNextCycle)
            {
                // just changed to a new cycle ... so set cycle to amount to recover
                betResult.ToRecoverInCycle = betResult.ToRecoverTotal;
            }
            else
            {
                // not just changed to a new cycle ... so use last report
                betResult.ToRecoverInCycle = lastBetResult.ToRecoverInCycle;
            }

            // RecoveryBets counts bets within the current cycle. It is 1 on the bet that opened
            // the cycle, then rises by one per later result in the same cycle.
            if (betResult.ToRecoverTotal > -0.001)
            {
                betResult.RecoveryBets = 0;
            }
            else if (betResult.RecoveryNextCycle > lastBetResult.RecoveryNextCycle)
            {
                // new modification .. set back to one ... and drop out to standard again next time
                betResult.RecoveryBets = 1;
            }
            else
            {
                betResult.RecoveryBets = lastBetResult.RecoveryBets + 1;
            }

            // A win and a loss run the same stop check. A push skips the check and keeps the win
            // and loss counters and streaks as they were.
            if (clearedOrderSummaryProfit > 0)
            {
                betResult.Wins = lastBetResult.Wins + 1;
                betResult.Losses = lastBetResult.Losses;
                betResult.WinsConsec = lastBetResult.WinsConsec + 1;
                betResult.LossesConsec = 0;

                // if not already stopped then check if should stop all race runners
                if (!StakingProgress.StopAllBets)
                {
                    // Recovery stops when the cycle limit is reached, when the deficit reaches
                    // MaxLiability, or when the previous result was STOP. The configured Action is
                    // then recorded, and STOP also sets StopAllBets so that CalcBet refuses
                    // further bets. Example: with Cycles 3, a result at cycle 3 stops.
                    if (betResult.RecoveryNextCycle >= stakingPlanArgs.Cycles
                        || betResult.ToRecoverTotal <= - stakingPlanArgs.LossPotRecoveryStake_MaxLiability
                        || lastBetResult.RecoveryAction == StakingAction.STOP)
                    {
                        // stop recovery
                        betResult.RecoveryAction = stakingPlanArgs.Action;
                        if (stakingPlanArgs.Action == StakingAction.STOP)
                        {
                            StakingProgress.StopAllBets = true;
                        }
                    }
                    else
                    {
                        betResult.RecoveryAction = StakingAction.NOACTION;
                    }
                }

                // Recovered is the recovery share of the net win, worked out the same way as in
                // the deficit update above.
                betResult.Recovered = StakingProgress.BetsPlaced[positionOfCurrentBet].RecoverySize / StakingProgress.BetsPlaced[positionOfCurrentBet].TotalSize * betResult.PLComm;
            }
            else if (clearedOrderSummaryProfit < 0)
            {
                betResult.Wins = lastBetResult.Wins;
                betResult.Losses = lastBetResult.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = lastBetResult.LossesConsec + 1;

                // if not already stopped then check if should stop all race runners
                if (!StakingProgress.StopAllBets)
                {
                    if (betResult.RecoveryNextCycle >= stakingPlanArgs.Cycles
                        || betResult.ToRecoverTotal <= -stakingPlanArgs.LossPotRecoveryStake_MaxLiability
                        || lastBetResult.RecoveryAction == StakingAction.STOP)
                    {
                        // stop recovery
                        betResult.RecoveryAction = stakingPlanArgs.Action;
                        if (stakingPlanArgs.Action == StakingAction.STOP)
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
                // push
                betResult.Wins = lastBetResult.Wins;
                betResult.Losses = lastBetResult.Losses;
                betResult.WinsConsec = lastBetResult.WinsConsec;
                betResult.LossesConsec = lastBetResult.LossesConsec;
                betResult.Recovered = 0;
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
            }

            // Appended last, this result becomes the previous result for the next CalculateResult
            // and the next CalcBet.
            StakingProgress.BetResults.Add(betResult);

            // save last result to top level for GUI
            StakingProgress.StakingStats = betResult;

            return betResult;
        }

        /// <summary>
        /// Switches logging of bets and results by changing the live args object, so ResetStaking
        /// must have run first.
        /// </summary>
        public void RecordBets(Boolean recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }
}
