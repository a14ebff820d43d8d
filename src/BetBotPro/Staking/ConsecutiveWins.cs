/*
 * Runs a staking plan that raises the stake after consecutive winning results, following a
 * user-supplied multiplier sequence, and tracks a running balance and recovery figures for one
 * system. ResetStaking loads or seeds the shared StakingProgress, which must exist before CalcBet,
 * UpdateResult or ChangeSettings run. CalcBet reads the last stored result's StakeMultiplier to
 * size each leg and appends legs that carry a BetId to BetsPlaced. UpdateResult later matches
 * settled orders to those placed bets and appends a new BetResult, whose multiplier then sizes the
 * next CalcBet. ConsecutiveWinsArgs carries the settings, including the sequence string and the
 * list parsed from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using BetBotPro.Models.Betfair.Methods;

using BetBotPro.Models;
using System.Threading.Tasks;
using System.Globalization;

namespace BetBotPro.Staking
{
    /// <summary>
    /// Stake for a bet is InitialStake as the base plus InitialStake * (multiplier - 1) as the
    /// extra, where the multiplier comes from the sequence entry chosen by the current run of wins.
    /// </summary>
    public class ConsecutiveWins : IStakingPlan
    {
        /// <summary>
        /// Static, so one lock is shared by every instance; UpdateResult calls for all systems run
        /// one at a time while it is held.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// Called by CalculateResult with the system index and the new balance after every settled
        /// result; it must be set before results arrive.
        /// </summary>
        public System.Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        private string instanceName { get; set; }
        /// <summary>
        /// Holds the placed bets, the settled results and the latest result as StakingStats;
        /// persisted per system index when PersistStaking is on.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }


        /// <summary>
        /// Set by ResetStaking and replaced by ChangeSettings; every other method reads it, so
        /// ResetStaking must run first.
        /// </summary>
        ConsecutiveWinsArgs stakingPlanArgs { get; set; }

        public ConsecutiveWins(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// Loads stored progress for the system; it is kept as-is when it already belongs to this
        /// plan, otherwise a fresh progress is seeded with one placeholder bet and one placeholder
        /// result.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            {
                stakingPlanArgs = args as ConsecutiveWinsArgs;

                // Deleting first means the Load below finds nothing for this system, so the plan
                // name check fails and a fresh progress is built.
                if (clearHistory == true)
                {
                    stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
                }

                StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

                // Progress saved by another plan, or an empty one, has a different name and is
                // discarded rather than mixed with this plan's counters.
                if (StakingProgress.StakingPlanName != "ConsecutiveWins")
                {
                    StakingProgress = new StakingProgress();
                    StakingProgress.StakingPlanName = "ConsecutiveWins";

                    // Placeholder with BetNo 0, so the first real bet from CalcBet gets BetNo 1
                    // and every later bet counts up from the last placed one.
                    BetCalc betCalc = new BetCalc
                    {
                        InstanceName = instanceName,
                        StakingPlan = StakingProgress.StakingPlanName,
                        SystemName = stakingPlanArgs.SystemIndex.ToString(),
                        BetNo = 0,
                        BetId = "ResetStaking"
                    };
                    StakingProgress.BetsPlaced = new List<BetCalc>();
                    StakingProgress.BetsPlaced.Add(betCalc);

                    if (stakingPlanArgs.RecordBets == true)
                    {
                        NLog.Log(global::NLog.LogLevel.Info, "Reset ConsecutiveWins: instanceName=" + instanceName + " : systemName=System" + stakingPlanArgs.SystemIndex
                        + " : initialStake=" + stakingPlanArgs.InitialStake + " : consecutiveWinsSequence=" + stakingPlanArgs.ConsecutiveWinsSequence + " : cycleTarget=" + stakingPlanArgs.CycleTarget + " : stayAtMax=" + stakingPlanArgs.StayAtMax + " : startingBalance=" + stakingPlanArgs.StartingBalance, "Staking");
                        NLog.Log(global::NLog.LogLevel.Info, betCalc.ToString(), "Staking");
                    }

                    // Only built on a fresh start; when stored progress is kept, the list stays as
                    // the caller supplied it and CalcBet or CalculateResult build it later if it
                    // is null.
                    BuildConsecutiveWinsSequenceList();

                    // Placeholder result that gives CalculateResult a previous balance, counters
                    // and multiplier to build on; BalanceMin and BalanceMax start equal to the
                    // starting balance.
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
                        Recovered = 0,  // amount recovered
                        ToRecoverTotal = 0,   // remaining amount to recover in total
                        ToRecoverInCycle = 0,  // remaining amount to recover in current cycle
                        RecoveryBets = 0,  // number of bets during recovery

                        StakeMultiplier = stakingPlanArgs.ConsecutiveWinsSequenceList.DefaultIfEmpty(1.0).First(),
                        StakeMultiplierIndex = 0,
                        StakeMultiplierConsecWins = 0,
                    };

                    StakingProgress.BetResults = new List<BetResult>();
                    StakingProgress.BetResults.Add(betResult);
                    // StakingStats always points at the newest result, here the seed.
                    StakingProgress.StakingStats = betResult;

                    if (stakingPlanArgs.RecordBets == true)
                    {
                        NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
                    }
                }
            }
        }
        /// <summary>
        /// Expects ResetStaking to have run, since it reads the previous arguments and
        /// StakingProgress; stored results are not recalculated with the new settings.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            {
                var oldstakingPlanArgs = stakingPlanArgs;
                stakingPlanArgs = args as ConsecutiveWinsArgs;
                // A changed starting balance is not taken up. The old value is kept, and the last
                // result's balance, min and max are set to it while no bet has settled.
                if (Math.Abs(oldstakingPlanArgs.StartingBalance - stakingPlanArgs.StartingBalance) > 0)
                {
                    stakingPlanArgs.StartingBalance = oldstakingPlanArgs.StartingBalance;
                    // A single stored result means only the seed from ResetStaking exists, so its
                    // balance can be overwritten without disturbing any settled history.
                    if (StakingProgress.BetResults.Count == 1)
                    {
                        StakingProgress.BetResults.Last().Balance = oldstakingPlanArgs.StartingBalance;
                        StakingProgress.BetResults.Last().BalanceMin = oldstakingPlanArgs.StartingBalance;
                        StakingProgress.BetResults.Last().BalanceMax = oldstakingPlanArgs.StartingBalance;
                    }
                }

                // The new args object carries its own sequence string, so the list is parsed again
                // from it.
                BuildConsecutiveWinsSequenceList();

                if (stakingPlanArgs.RecordBets == true)
                {
                    NLog.Log(global::NLog.LogLevel.Info, "ChangeSettings ConsecutiveWins: instanceName=" + instanceName + " : systemName=System" + stakingPlanArgs.SystemIndex
                        + " : initialStake=" + stakingPlanArgs.InitialStake + " : consecutiveWinsSequence=" + stakingPlanArgs.ConsecutiveWinsSequence + " : cycleTarget=" + stakingPlanArgs.CycleTarget + " : stayAtMax=" + stakingPlanArgs.StayAtMax + " : startingBalance=" + stakingPlanArgs.StartingBalance, "Staking");
                }
            }
        }

        /// <summary>
        /// Fills ConsecutiveWinsSequenceList from the comma-separated ConsecutiveWinsSequence; a
        /// null or empty string gives the single entry 1.0, which leaves every stake at
        /// InitialStake.
        /// </summary>
        private void BuildConsecutiveWinsSequenceList()
        {
            if (!string.IsNullOrEmpty(stakingPlanArgs.ConsecutiveWinsSequence))
            {
                //Remove redundant . characters
                var seqSingleSep = string.Join(".", stakingPlanArgs.ConsecutiveWinsSequence.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries));

                //Remove redundant , characters
                var seqCommaSep = string.Join(",", seqSingleSep.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

                // Parsing uses the invariant culture, so a dot is the decimal mark whatever the
                // machine's locale.
                var loSteps = new List<double>();
                foreach (string s in seqCommaSep.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList())
                {
                    double d;
                    if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                        loSteps.Add(d);
                }

                stakingPlanArgs.ConsecutiveWinsSequenceList = loSteps;

                // The list left in place is parsed from the raw sequence split on commas; entries
                // that fail to parse are dropped, so "1,2,x,4" gives [1, 2, 4] and an all-invalid
                // string gives an empty list.
                loSteps = new List<double>();
                foreach (string s in stakingPlanArgs.ConsecutiveWinsSequence.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList())
                {
                    double d;
                    if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                        loSteps.Add(d);
                }

                stakingPlanArgs.ConsecutiveWinsSequenceList = loSteps;
            }
            else
            {
                stakingPlanArgs.ConsecutiveWinsSequenceList = new List<double>();
                stakingPlanArgs.ConsecutiveWinsSequenceList.Add(1.0);
            }
        }


        /// <summary>
        /// Returns one BetCalc per bet to place, or a single marker BetCalc with zero sizes and a
        /// reason in BetCalcInfo when no bet should go on; every bet in the list is treated as one
        /// market, sharing the side, commission and tax of the first.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> loBetCalc = new List<BetCalc>();

            {
                // Without seeded progress there is nothing to base a stake on, so an empty list
                // comes back rather than a marker.
                if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
                {
                    return loBetCalc;
                }

                if (stakingPlanArgs.ConsecutiveWinsSequenceList == null)
                {
                    BuildConsecutiveWinsSequenceList();
                }


                // The marker carries no BetId, so nothing is added to BetsPlaced.
                if (StakingProgress.StopAllBets == true)
                {
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0;
                    betCalc.RecoverySize = 0;
                    betCalc.BetCalcInfo = "Stop All Bets";
                    loBetCalc.Add(betCalc);
                    return loBetCalc;
                }


                var betLast = StakingProgress.BetsPlaced.LastOrDefault();
                var resLast = StakingProgress.BetResults.LastOrDefault();
                // Requires at least one bet; an empty list throws here.
                var firstBet = betsToCalc.First();

                Side side = firstBet.Side;

                int betsInMarket = betsToCalc.Count;


                Matrix<double> result = null;

                double additionalStake = 0.0;

                // The extra stake follows the newest result's multiplier. With InitialStake 2 and
                // multiplier 3 the extra is 2 * (3 - 1) = 4; a multiplier of 1 gives 0, and one at
                // or below 0.001 is treated as no multiplier and also gives 0.
                if (resLast.StakeMultiplier > 0.001)
                {
                    additionalStake = stakingPlanArgs.InitialStake * (resLast.StakeMultiplier - 1);
                }

                if (side == Side.LAY)
                {
                    double baseStake = additionalStake;
                    double[,] array = new double[betsInMarket, 1];
                    // For a betsInMarket by 1 array, Length equals betsInMarket, so each leg gets
                    // the same extra stake.
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i, 0] = baseStake;
                    }
                    result = DenseMatrix.OfArray(array);
                }
                else
                {
                    double baseStake = additionalStake;
                    double[,] array = new double[betsInMarket, 1];
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i, 0] = baseStake;
                    }
                    result = DenseMatrix.OfArray(array);
                }

                if (result == null)
                {
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0;
                    betCalc.RecoverySize = 0;
                    betCalc.BetCalcInfo = "Stakes null";
                    loBetCalc.Add(betCalc);
                    return loBetCalc;
                }


                double minStake = System.Double.MaxValue;

                // All legs of one call share the same BetNo, one above the last placed bet, so a
                // Dutch bet counts as a single bet number.
                int thisBetNo = betLast.BetNo + 1;

                for (int i = 0; i < betsInMarket; i++)
                {
                    BetCalc betCalc = new BetCalc();

                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BetId = betsToCalc[i].BetId;
                    betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();

                    if (betsInMarket > 1)
                    {
                        betCalc.BetCalcInfo = "OK - Dutch Bet";
                    }
                    else
                    {
                        betCalc.BetCalcInfo = "OK - Single Bet";
                    }

                    betCalc.Side = side;
                    betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                    betCalc.Commission = firstBet.Commission.GetValueOrDefault(0.0);
                    betCalc.AusTax = firstBet.AusTax.GetValueOrDefault(0.0);
                    // Records which settled result the stake was sized from.
                    betCalc.CalcBasedOn = resLast.BetNo;
                    betCalc.BetNo = thisBetNo;

                    if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                    {
                        // BaseSize is always InitialStake and RecoverySize the extra stake from
                        // the multiplier.
                        betCalc.BaseSize = stakingPlanArgs.InitialStake;
                        betCalc.RecoverySize = result[i, 0];
                    }
                    else
                    {
                        betCalc.BaseSize = stakingPlanArgs.InitialStake;
                        betCalc.RecoverySize = result[i, 0];
                    }

                    // Tracks the smallest leg so the whole set can be rejected below if any leg is
                    // too small.
                    if (betCalc.TotalSize < minStake)
                    {
                        minStake = betCalc.TotalSize;
                    }

                    betCalc.RecoveryIfBetWins = additionalStake;

                    loBetCalc.Add(betCalc);

                    // Only legs with a BetId are recorded, since CalculateResult later finds the
                    // placed bet by BetId.
                    if (betCalc.BetId != null)
                    {
                        betCalc.BetId = betsToCalc[i].BetId;
                        StakingProgress.BetsPlaced.Add(betCalc);

                        if (stakingPlanArgs.RecordBets == true)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + betCalc.ToString(), "Staking");
                        }
                    }

                }


                // Replaces every leg with one marker; legs already added to BetsPlaced above stay
                // there.
                if (minStake < 0.01)
                {
                    loBetCalc.Clear();
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0;
                    betCalc.RecoverySize = 0;
                    betCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                    loBetCalc.Add(betCalc);
                }
            }

            return loBetCalc;
        }

        /// <summary>
        /// Settles one market's cleared orders; expects at least one order and uses the first
        /// order's BetId to decide whether this market was already settled.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();

            using (await _mutex.LockAsync())
            {
                // A match on a result's own BetId or on any BetId in its stored cleared orders
                // means the market is being settled again, for example after a correction.
                var resultIndex = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));
                if (resultIndex > -1)
                {
                    // Results before the match are kept, the matched one is recalculated from the
                    // new orders, and each later one is replayed from its own stored orders and
                    // commission, so balances and win counts run on from the corrected figure.
                    var olBetResults = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();
                    for (int i = 0; i < olBetResults.Count; i++)
                    {
                        if (i < resultIndex)
                        {
                            StakingProgress.BetResults.Add(olBetResults[i]);
                        }
                        else if (i == resultIndex)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > resultIndex)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // The replayed results are appended by CalculateResult itself; only
                            // the recalculated result for the given orders is returned.
                            CalculateResult(olBetResults[i].ClearedOrderSummaryList, olBetResults[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // Saved after any replay, so the stored progress always matches the rebuilt result
                // list.
                if (stakingPlanArgs.PersistStaking == true)
                {

                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }

            return betResult;
        }

        /// <summary>
        /// Builds the next BetResult from the newest stored result and appends it; returns null
        /// without appending when the orders match no placed bet, and on an exception logs it and
        /// returns the partly filled result without appending it.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();

            try
            {
                if (stakingPlanArgs.ConsecutiveWinsSequenceList == null)
                {
                    BuildConsecutiveWinsSequenceList();
                }

                // The market's profit is the sum over all cleared orders, so a Dutch bet settles
                // as one result.
                double total = clearedOrderSummaryList.Sum(o => o.Profit);

                var cosFirst = clearedOrderSummaryList.First();
                var placedIndex = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
                if (placedIndex == -1)
                {
                    return null;
                }


                double commission = 0.0;
                // do calculations...
                if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0.0 && total > 0.0)
                {
                    // The market's commission deduction is shared in proportion to winning profit.
                    // Orders of 10 and -4 give total 6; with WinningProfitOnly 20 and deduction 1,
                    // commission is (10 / 20) * 1 = 0.5 and PLComm is 5.5.
                    commission = ((clearedOrderSummaryList.Where(x => x.Profit > 0.0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly) * marketCommission.TotalDeductionAmount);
                }

                var resLast = StakingProgress.BetResults.LastOrDefault();

                betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
                betResult.MarketCommission = marketCommission;

                betResult.InstanceName = instanceName;
                betResult.StakingPlan = StakingProgress.StakingPlanName;
                betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
                betResult.BetNo = StakingProgress.BetsPlaced[placedIndex].BetNo;
                betResult.Side = cosFirst.Side;
                // Bet id, price and size are only filled for single-bet results; Dutch results
                // leave them unset.
                betResult.BetsInResult = clearedOrderSummaryList.Count();
                if (betResult.BetsInResult == 1)
                {
                    betResult.BetId = clearedOrderSummaryList[0].BetId;
                    betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                    betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
                }
                betResult.PL = total;
                // A total of exactly zero is labelled "W" here, though the counters below treat it
                // as neither win nor loss.
                betResult.Result = total < 0 ? "L" : "W";
                betResult.PLComm = total - commission;
                betResult.PLCum = resLast.PLCum + betResult.PLComm;
                betResult.Balance = resLast.Balance + betResult.PLComm;

                // A null delegate throws here, and the catch below then drops this result.
                UpdateAndSaveSimWalletAction.Invoke(stakingPlanArgs.SystemIndex, betResult.Balance);

                betResult.BalanceMin = betResult.Balance < resLast.BalanceMin ? betResult.Balance : resLast.BalanceMin;
                betResult.BalanceMax = betResult.Balance > resLast.BalanceMax ? betResult.Balance : resLast.BalanceMax;
                if (total > 0)
                {
                    betResult.Wins = resLast.Wins + 1;
                    betResult.Losses = resLast.Losses;
                    betResult.WinsConsec = resLast.WinsConsec + 1;
                    betResult.LossesConsec = 0;
                    // Share of the net profit credited to the recovery part of the stake, rounded
                    // up to the cent: if RecoverySize is two thirds of TotalSize and PLComm is
                    // 5.5, the recovered amount is 3.666 rounded up to 3.67.
                    double recoveredAmount = Math.Ceiling((StakingProgress.BetsPlaced[placedIndex].RecoverySize / StakingProgress.BetsPlaced[placedIndex].TotalSize) * betResult.PLComm * 100) / 100;
                    betResult.Recovered = recoveredAmount;
                }
                else if (total < 0)
                {
                    betResult.Wins = resLast.Wins;
                    betResult.Losses = resLast.Losses + 1;
                    betResult.WinsConsec = 0;
                    betResult.LossesConsec = resLast.LossesConsec + 1;
                    betResult.Recovered = 0;
                }
                else
                {
                    betResult.Wins = resLast.Wins;
                    betResult.Losses = resLast.Losses;
                    betResult.WinsConsec = resLast.WinsConsec;
                    betResult.LossesConsec = resLast.LossesConsec;
                    betResult.Recovered = 0;
                }
                betResult.Timestamp = DateTime.Now;

                // recovery tracking
                if ((StakingAction)betResult.RecoveryAction != StakingAction.NOACTION)
                {
                    betResult.ToRecoverTotal = 0;
                }
                else
                {
                    // ToRecoverTotal is a running deficit kept at zero or below. From -10, a loss
                    // of -3 gives -13; a later win recovering 3.67 gives -9.33; anything above
                    // -0.001 is cleared to 0.
                    double toRecover = Math.Round(resLast.ToRecoverTotal + betResult.Recovered, 2);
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

                // recovery cycle
                if (betResult.ToRecoverTotal == 0)
                {
                    betResult.ToRecoverInCycle = 0;
                }
                else if (betResult.RecoveryNextCycle != resLast.RecoveryNextCycle)
                {
                    //new cycle
                    betResult.ToRecoverInCycle = betResult.ToRecoverTotal;
                }
                else
                {
                    //carry over from last bet
                    betResult.ToRecoverInCycle = resLast.ToRecoverInCycle;
                }

                // StakeMultiplier...
                // lastbet consecutive wins
                if (betResult.PL == 0.0)
                {
                    // nochange
                    betResult.StakeMultiplierConsecWins = resLast.StakeMultiplierConsecWins;
                }
                else if (betResult.PL < 0.0)
                {
                    // loss
                    betResult.StakeMultiplierConsecWins = 0;
                }
                else
                {
                    // win...
                    if (stakingPlanArgs.StayAtMax == true)
                    {
                        // stay at the last step of the sequence
                        if ((resLast.StakeMultiplierConsecWins + 1) < stakingPlanArgs.ConsecutiveWinsSequenceList.Count)
                        {
                            betResult.StakeMultiplierConsecWins = resLast.StakeMultiplierConsecWins + 1;
                        }
                        else
                        {
                            betResult.StakeMultiplierConsecWins = resLast.StakeMultiplierConsecWins;
                        }
                    }
                    else
                    {
                        // reset at cyclic target
                        if ((resLast.StakeMultiplierConsecWins + 1) >= stakingPlanArgs.CycleTarget)
                        {
                            betResult.StakeMultiplierConsecWins = 0;
                        }
                        else
                        {
                            betResult.StakeMultiplierConsecWins = resLast.StakeMultiplierConsecWins + 1;
                        }
                    }
                }


                // index
                if (stakingPlanArgs.ConsecutiveWinsSequenceList.Count == 0)
                {
                    betResult.StakeMultiplierIndex = 0;
                }
                else if (betResult.StakeMultiplierConsecWins >= stakingPlanArgs.ConsecutiveWinsSequenceList.Count)
                {
                    betResult.StakeMultiplierIndex = stakingPlanArgs.ConsecutiveWinsSequenceList.Count - 1;
                }
                else
                {
                    betResult.StakeMultiplierIndex = betResult.StakeMultiplierConsecWins;
                }

                // StakeMultiplier...
                if (stakingPlanArgs.ConsecutiveWinsSequenceList.Count == 0)
                {
                    betResult.StakeMultiplier = 1.0;
                }
                else if (betResult.StakeMultiplierIndex > stakingPlanArgs.ConsecutiveWinsSequenceList.Count - 1)
                {
                    betResult.StakeMultiplier = 1.0;
                }
                else
                {
                    betResult.StakeMultiplier = stakingPlanArgs.ConsecutiveWinsSequenceList[betResult.StakeMultiplierIndex];
                }

                // recovery bets
                if (betResult.ToRecoverTotal > -0.001)
                {
                    // no recovery
                    betResult.RecoveryBets = 0;
                }
                else if (betResult.RecoveryNextCycle > resLast.RecoveryNextCycle)
                {
                    // new recovery
                    betResult.RecoveryBets = 1;
                }
                else
                {
                    // continuing
                    betResult.RecoveryBets = resLast.RecoveryBets + 1;
                }


                if (stakingPlanArgs.RecordBets == true)
                {
                    NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
                }

                // Appending here is what lets UpdateResult replay later results in order, and
                // StakingStats always follows the newest result.
                StakingProgress.BetResults.Add(betResult);
                StakingProgress.StakingStats = betResult;
            }
            catch(Exception e)
            {
                NLog.Log(global::NLog.LogLevel.Error, e, "Logs");
            }
            return betResult;
        }

        /// <summary>
        /// Changes logging on the current settings only; the setting is replaced by the next
        /// ResetStaking or ChangeSettings call.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }

    }



    /// <summary>
    /// Settings for the plan; ConsecutiveWinsSequenceList is derived from ConsecutiveWinsSequence
    /// by the plan and rebuilt whenever settings are reset or changed.
    /// </summary>
    public class ConsecutiveWinsArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        /// <summary>
        /// Once settings are in use, a different value passed to ChangeSettings is ignored and the
        /// existing value kept.
        /// </summary>
        public double StartingBalance { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }
        public double InitialStake { get; set; }
        public string ConsecutiveWinsSequence { get; set; }

        /// <summary>
        /// Holds the multipliers in sequence order; entry n is used after n consecutive wins,
        /// clamped to the last entry.
        /// </summary>
        public List<double> ConsecutiveWinsSequenceList { get; set; }
        /// <summary>
        /// Number of consecutive wins after which the count returns to zero; only used when
        /// StayAtMax is false.
        /// </summary>
        public int CycleTarget { get; set; }
        public bool StayAtMax { get; set; }
    }

}
