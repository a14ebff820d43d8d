/*
 * Runs a lay or back recovery staking plan for one numbered system. It sizes bets from an initial
 * stake times a stake multiplier and keeps a running ledger of placed bets and settled results.
 * ResetStaking must run first: it loads or seeds the StakingProgress that CalcBet and UpdateResult
 * read and extend, and it sets the args that the other methods use. CalcBet turns candidate bets
 * into BetCalc entries, with a linear solve for dutched back bets. UpdateResult settles cleared
 * orders through CalculateResult, which chains balance, deficit and multiplier from the previous
 * result. Settlements are serialised by a lock shared across all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using static BetBotPro.Models.AsyncLock;
using LogLevel = NLog.LogLevel;

namespace BetBotPro.Staking
{
    /// <summary>
    /// Holds the plan's state for one system: the current args plus a StakingProgress whose
    /// BetsPlaced and BetResults lists act as an append-only ledger, except when UpdateResult
    /// replays a re-settled bet.
    /// </summary>
    public class Lay1to4StakingPlan : IStakingPlan
    {
        /// <summary>
        /// Called from CalculateResult with the system index and the new balance after every
        /// settled result, including each result rebuilt during a replay.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        /// <summary>
        /// Static, so UpdateResult calls on every instance of this plan are serialised, not just
        /// calls on the same system.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();
        private string instanceName { get; set; }
        /// <summary>
        /// Last entries of BetsPlaced and BetResults are the base for the next bet number and for
        /// every running total.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        /// <summary>
        /// Keyed by instance name here and by SystemIndex on each call, so each system of an
        /// instance has its own stored progress.
        /// </summary>
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private Lay1to4StakingPlanArgs stakingPlanArgs { get; set; }

        public Lay1to4StakingPlan(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// args must be a Lay1to4StakingPlanArgs; the as-cast leaves stakingPlanArgs null for any
        /// other type and the SystemIndex read below then throws.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            stakingPlanArgs = args as Lay1to4StakingPlanArgs;

            if (clearHistory)
            {
                // With clearHistory set, stored progress is deleted before loading, so the fresh
                // seed below is built whenever the reloaded record does not carry this plan's
                // name.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // Stored progress is kept only when it was written by this plan; when kept, the args'
            // StartingBalance is not applied to it.
            if (StakingProgress.StakingPlanName != nameof(Lay1to4StakingPlan))
            {
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = nameof(Lay1to4StakingPlan);

                // Seed entry with BetNo 0, so the first calculated bet gets BetNo 1 from BetNo + 1
                // in CalcBet.
                BetCalc betCalc = new BetCalc()
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };

                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(betCalc);

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, $"Reset Lay 1-4 Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : initialStake={stakingPlanArgs.InitialStake} : startingBalance={stakingPlanArgs.StartingBalance}", "Staking");
                    NLog.Log(LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // Seed result that every later result chains from: balance, minimum and maximum
                // all begin at StartingBalance, and counts and deficit begin at zero.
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
                    RecoveryBets = 0
                };

                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(betResult);

                // StakingStats always mirrors the latest result in BetResults.
                StakingProgress.StakingStats = betResult;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
                }
            }
        }

        /// <summary>
        /// Other settings, such as InitialStake, RecordBets and PersistStaking, take effect at once
        /// from the new args.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            var oldArgs = stakingPlanArgs;

            stakingPlanArgs = args as Lay1to4StakingPlanArgs;

            // A changed starting balance is not applied. The old value is put back into the args
            // and written into the latest result's balance, min and max while no bet has settled. ResetStaking must have
            // run first so that the old args exist.
            if (Math.Abs(oldArgs.StartingBalance - stakingPlanArgs.StartingBalance) > 0)
            {
                stakingPlanArgs.StartingBalance = oldArgs.StartingBalance;

                if (StakingProgress.BetResults.Count == 1)
                {
                    StakingProgress.BetResults.Last().Balance = oldArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = oldArgs.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = oldArgs.StartingBalance;
                }
            }

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, $"ChangeSettings Lay 1-4 Staking Plan: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : initialStake={stakingPlanArgs.InitialStake} : startingBalance={stakingPlanArgs.StartingBalance}", "Staking");
            }
        }


        /// <summary>
        /// Returns one BetCalc per candidate bet, all sharing one BetNo and dutched when more than
        /// one is given. Otherwise it returns a single zero-size entry whose BetCalcInfo gives the
        /// reason. betsToCalc must be non-empty, and BetsPlaced must hold at least the seed entry.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> betsCalced = new List<BetCalc>();

            // Before ResetStaking has filled the lists, no bet is calculated and the list comes
            // back empty.
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return betsCalced;
            }
            
            if (StakingProgress.StopAllBets)
            {
                BetCalc betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stop All Bets";
                betsCalced.Add(betCalc);
            }
            else
            {
                BetCalc betCalcLast = StakingProgress.BetsPlaced.LastOrDefault();
                BetResult betResultLast = StakingProgress.BetResults.LastOrDefault();

                // Side, Commission and AusTax are taken from the first candidate only and applied
                // to every bet in the set.
                BetToPlace betToCalc0 = betsToCalc.First();
                Side side = betToCalc0.Side;
                int numberOfBetsInThisSet = betsToCalc.Count;

                Matrix<double> stakes = null;
                double recoveryOutcome = 0;

                // recoveryOutcome is the target gain if a bet wins: InitialStake times the last
                // multiplier. For a back bet it is divided by the first bet's price; e.g. stake 2,
                // multiplier 2, price 3 gives 4/3.
                if (side == Side.LAY)
                {
                    recoveryOutcome = stakingPlanArgs.InitialStake * betResultLast.StakeMultiplier;
                }
                else
                {
                    recoveryOutcome = stakingPlanArgs.InitialStake * betResultLast.StakeMultiplier / betToCalc0.PriceForStakingCalcs;
                }

                // A lay set gives every bet the same stake equal to recoveryOutcome; for an n-by-1
                // array vector.Length is n, so the loop fills every row.
                if (side == Side.LAY)
                {
                    double[,] vector = new double[numberOfBetsInThisSet, 1];

                    for (int i = 0; i < vector.Length; i++)
                    {
                        vector[i, 0] = recoveryOutcome;
                    }

                    stakes = DenseMatrix.OfArray(vector);
                }
                else
                {
                    // Builds the system (p_i - 1)*s_i - sum of other s_j = R for each bet i, so
                    // the profit is R whichever runner wins. E.g. two bets at price 3 with R = 1
                    // give 2s1 - s2 = 1 and -s1 + 2s2 = 1, so s1 = s2 = 1.
                    double[,] dim = new double[numberOfBetsInThisSet, numberOfBetsInThisSet];
                    double[,] vector = new double[numberOfBetsInThisSet, 1];

                    for (int iBS = 0; iBS < numberOfBetsInThisSet; iBS++)
                    {
                        vector[iBS, 0] = recoveryOutcome;

                        for (int iDN = 0; iDN < numberOfBetsInThisSet; iDN++)
                        {
                            if (iDN == iBS)
                            {
                                dim[iBS, iDN] = betsToCalc[iBS].PriceForStakingCalcs - 1;
                            }
                            else
                            {
                                dim[iBS, iDN] = -1;
                            }
                        }
                    }

                    // For a single bet this reduces to R / (price - 1); e.g. 4/3 at price 3 gives
                    // a recovery stake of 2/3.
                    Matrix<double> dimMatrix = DenseMatrix.OfArray(dim).Inverse();
                    Matrix<double> vectorMatrix = DenseMatrix.OfArray(vector);

                    stakes = dimMatrix.Multiply(vectorMatrix);
                }


                if (stakes == null)
                {
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0;
                    betCalc.RecoverySize = 0;
                    betCalc.BetCalcInfo = "Stakes null";
                    betsCalced.Add(betCalc);
                }
                else
                {
                    double sizeTotalSmallestBet = double.MaxValue;
                    // BetNo is not incremented inside the loop, so every leg of a dutch shares one
                    // BetNo, and CalculateResult later maps the whole set back to it.
                    int betIndex = betCalcLast.BetNo + 1;

                    for (int iBS = 0; iBS < numberOfBetsInThisSet; iBS++)
                    {
                        BetCalc betCalc = new BetCalc();

                        betCalc.InstanceName = instanceName;
                        betCalc.BetId = betsToCalc[iBS].BetId;
                        betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                        if (numberOfBetsInThisSet>1)
                        {
                            betCalc.BetCalcInfo = "OK - Dutch Bet";
                        }
                        else
                        {
                            betCalc.BetCalcInfo = "OK - Single Bet";
                        }
                        betCalc.StakingPlan = StakingProgress.StakingPlanName;
                        betCalc.Side = side;
                        betCalc.BasePrice = betsToCalc[iBS].PriceForStakingCalcs;
                        betCalc.Commission = betToCalc0.Commission.GetValueOrDefault(0);
                        betCalc.AusTax = betToCalc0.AusTax.GetValueOrDefault(0);
                        // Records which settled result the multiplier came from.
                        betCalc.CalcBasedOn = betResultLast.BetNo;
                        betCalc.BetNo = betIndex;
                        if (betCalc.Commission > 0 || betCalc.AusTax > 0)
                        {
                            betCalc.BaseSize = stakingPlanArgs.InitialStake;
                            betCalc.RecoverySize = stakes[iBS, 0];
                        }
                        else
                        {
                            betCalc.BaseSize = stakingPlanArgs.InitialStake;
                            betCalc.RecoverySize = stakes[iBS, 0];
                        }

                        // Tracks the smallest TotalSize in the set so that the whole set can be
                        // rejected if any leg is too small.
                        if (betCalc.TotalSize < sizeTotalSmallestBet)
                        {
                            sizeTotalSmallestBet = betCalc.TotalSize;
                        }

                        betCalc.RecoveryIfBetWins = recoveryOutcome;

                        betsCalced.Add(betCalc);

                        // Only bets with an id join the BetsPlaced ledger; CalculateResult later
                        // finds them there by BetId.
                        if (betCalc.BetId != null)
                        {
                            betCalc.BetId = betsToCalc[iBS].BetId;
                            StakingProgress.BetsPlaced.Add(betCalc);

                            if (stakingPlanArgs.RecordBets)
                            {
                                NLog.Log(LogLevel.Info, $"BetPlaced: {betCalc.ToString()}", "Staking");
                            }
                        }
                    }
                    // Only the returned list is replaced here; entries already appended to
                    // BetsPlaced in the loop above remain.
                    if (sizeTotalSmallestBet < 0.01)
                    {
                        betsCalced.Clear();
                        BetCalc betCalc = new BetCalc();
                        betCalc.InstanceName = instanceName;
                        betCalc.StakingPlan = StakingProgress.StakingPlanName;
                        betCalc.BaseSize = 0;
                        betCalc.RecoverySize = 0;
                        betCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                        betsCalced.Add(betCalc);
                    }
                }
            }

            return betsCalced;
        }

        /// <summary>
        /// Settles one bet set and returns its BetResult, which is empty when nothing was matched
        /// and null when CalculateResult finds no placed bet. Progress is saved under the lock when
        /// PersistStaking is set.
        /// </summary>
        public async System.Threading.Tasks.Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();

            using (await _mutex.LockAsync())
            {
                // The first summary's BetId tells whether this set already has a result, i.e. is
                // being settled again.
                var index = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId);

                if (index > -1)
                {
                    // When re-settled, the ledger is truncated at that result and rebuilt in
                    // order: earlier results are kept, this one is recalculated from the new
                    // summaries, and each later one is replayed from its stored summaries and
                    // commission so that balances and multipliers chain correctly.
                    var list = StakingProgress.BetResults.ToList();

                    StakingProgress.BetResults.Clear();

                    for (int i = 0; i < list.Count(); i++)
                    {
                        if (i < index)
                        {
                            StakingProgress.BetResults.Add(list[i]);
                        }
                        else if (i == index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // A replayed result whose bet is no longer in BetsPlaced returns null
                            // and is dropped from the rebuilt ledger.
                            CalculateResult(list[i].ClearedOrderSummaryList, list[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    // New settlement: appended after the current last result.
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
        /// Builds the next result from the previous one and appends it, returning null without
        /// change when the first summary's BetId matches no placed bet. Balance and P/L accumulate,
        /// while ToRecoverTotal is zero or negative and holds the unrecovered loss.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            Double totalProfit = clearedOrderSummaryList.Sum(o => o.Profit);
            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();

            var betCalcIndex = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (betCalcIndex == -1)
            {
                return null;
            }

            double commissionAmount = 0;

            // Commission is charged only on a net winning set, as this set's share of the market
            // deduction. E.g. positive profits 10 out of WinningProfitOnly 20 with a deduction of
            // 1 gives 0.5.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && totalProfit > 0)
            {
                commissionAmount = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            BetResult betResultLast = StakingProgress.BetResults.LastOrDefault();

            BetResult betResult = new BetResult();

            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;
            betResult.InstanceName = instanceName;
            betResult.StakingPlan = StakingProgress.StakingPlanName;
            betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            betResult.BetNo = StakingProgress.BetsPlaced[betCalcIndex].BetNo;
            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;
            betResult.BetId = cosFirst.BetId;

            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }

            betResult.PL = totalProfit;
            // A zero profit counts as "W" here, but leaves the win and loss counters unchanged
            // below.
            betResult.Result = totalProfit < 0 ? "L" : "W";

            betResult.PLComm = totalProfit - commissionAmount;

            // PLCum and Balance use profit after commission, so they drift from the PL column by
            // the commission taken.
            betResult.PLCum = betResultLast.PLCum + betResult.PLComm;
            betResult.Balance = betResultLast.Balance + betResult.PLComm;
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);

            betResult.BalanceMin = betResult.Balance < betResultLast.BalanceMin ? betResult.Balance : betResultLast.BalanceMin;
            betResult.BalanceMax = betResult.Balance > betResultLast.BalanceMax ? betResult.Balance : betResultLast.BalanceMax;

            if (totalProfit > 0)
            {
                betResult.Wins = betResultLast.Wins + 1;
                betResult.Losses = betResultLast.Losses;
                betResult.WinsConsec = betResultLast.WinsConsec + 1;
                betResult.LossesConsec = 0;

                // The net win is rounded up to the cent; e.g. 1.234 becomes 1.24. The sum below
                // rounds the new total to two places.
                betResult.Recovered = Math.Ceiling(betResult.PLComm * 100) / 100;
            }
            else if (totalProfit < 0)
            {
                betResult.Wins = betResultLast.Wins;
                betResult.Losses = betResultLast.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = betResultLast.LossesConsec + 1;
                betResult.Recovered = 0;
            }
            else
            {
                betResult.Wins = betResultLast.Wins;
                betResult.Losses = betResultLast.Losses;
                betResult.WinsConsec = betResultLast.WinsConsec;
                betResult.LossesConsec = betResultLast.LossesConsec;
                betResult.Recovered = 0;
            }

            betResult.Timestamp = DateTime.Now;

            // Neither RecoveryAction nor RecoveryNextCycle is assigned on betResult in this
            // method, so these checks and the later ones compare the values a new BetResult starts
            // with.
            if (betResult.RecoveryAction != StakingAction.NOACTION)
            {
                betResult.ToRecoverTotal = 0;
            }
            else
            {
                // A win reduces the deficit by Recovered, after commission. A loss deepens it by
                // PL, before commission. E.g. deficit -5, loss -3 gives -8, then a net win of
                // 2.004 gives -8 + 2.01 = -5.99.
                var toRecover = Math.Round(betResultLast.ToRecoverTotal + betResult.Recovered, 2);

                if (betResult.PL<0)
                {
                    toRecover += Math.Round(betResult.PL, 2);
                }

                // Anything above -0.001, including a win larger than the deficit, clears the
                // deficit to exactly zero rather than leaving a positive balance.
                if (toRecover > -0.001)
                {
                    betResult.ToRecoverTotal = 0;
                }
                else
                {
                    betResult.ToRecoverTotal = toRecover;
                }
            }

            // ToRecoverInCycle takes a snapshot of the deficit when the cycle value changes and
            // otherwise carries the previous one.
            if (betResult.ToRecoverTotal == 0)
            {
                betResult.ToRecoverInCycle = 0;
            }
            else if (betResult.RecoveryNextCycle != betResultLast.RecoveryNextCycle)
            {
                betResult.ToRecoverInCycle = betResult.ToRecoverTotal;
            }
            else
            {
                betResult.ToRecoverInCycle = betResultLast.ToRecoverInCycle;
            }


            // A deeper deficit, which follows from any loss, raises the multiplier by one up to a
            // cap of 3, so losses from a clear state step it 1, 2, 3, 3. A partial recovery or a
            // zero result keeps it. A cleared deficit resets it to 0, so CalcBet then sizes a
            // recovery of zero.
            if (betResult.ToRecoverTotal < betResultLast.ToRecoverTotal)
            {
                if (betResultLast.StakeMultiplier >= 3)
                {
                    betResult.StakeMultiplier = 3;
                }
                else
                {
                    betResult.StakeMultiplier = betResultLast.StakeMultiplier + 1;
                }
            }
            else if (betResult.ToRecoverTotal < -0.001)
            {
                betResult.StakeMultiplier = betResultLast.StakeMultiplier;
            }
            else
            {
                betResult.StakeMultiplier = 0;
            }


            // RecoveryBets counts consecutive results spent in deficit and is zero once the
            // deficit is cleared.
            if (betResult.ToRecoverTotal > -0.001)
            {
                betResult.RecoveryBets = 0;
            }
            else if (betResult.RecoveryNextCycle > betResultLast.RecoveryNextCycle)
            {
                betResult.RecoveryBets = 1;
            }
            else
            {
                betResult.RecoveryBets = betResultLast.RecoveryBets + 1;
            }


            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
            }

            // Appending here is what makes this result the base for the next CalcBet and
            // CalculateResult, and for the replay loop in UpdateResult.
            StakingProgress.BetResults.Add(betResult);

            StakingProgress.StakingStats = betResult;

            return betResult;
        }
        /// <summary>
        /// Changes logging on the current args only, so ResetStaking or ChangeSettings must have
        /// set them first.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }

    }
    /// <summary>
    /// Settings supplied to ResetStaking and ChangeSettings.
    /// </summary>
    public class Lay1to4StakingPlanArgs : IStakingPlanArgs
    {
        /// <summary>
        /// Keys the stored progress and fills SystemName on every bet and result.
        /// </summary>
        public int SystemIndex { get; set; }
        /// <summary>
        /// Used as BaseSize on every bet and, times the stake multiplier, as the recovery target.
        /// </summary>
        public double InitialStake { get; set; }
        /// <summary>
        /// Seeds the first result's balance; ChangeSettings keeps the first value that was set.
        /// </summary>
        public double StartingBalance { get; set; }
        /// <summary>
        /// Turns on NLog output for resets, placed bets and results.
        /// </summary>
        public bool RecordBets { get; set; }
        /// <summary>
        /// When set, UpdateResult saves the progress after every settlement.
        /// </summary>
        public bool PersistStaking { get; set; }
    }



}
