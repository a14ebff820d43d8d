/*
 * Sizes bets with a Fibonacci progression per system index: each loss moves the stake multiplier
 * one step forward, and a win by default moves it back two. ResetStaking must run first, because
 * it loads or seeds the shared StakingProgress, whose BetsPlaced and BetResults lists both start
 * from a "ResetStaking" entry. CalcBet reads the last result's multiplier to size every leg of a
 * single or dutch bet, and it records the legs that have a BetId. UpdateResult matches cleared
 * orders to those legs through CalculateResult, which appends the next result with its balance,
 * counters, deficit and multiplier. Settling an already-settled bet again rebuilds the result list
 * from that point.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

//Description: Fibonacci Sequence Stake Plan
//Table F(n) = { (φ^(n+2) - (1-φ)^(n+2) ) / sqrt(5) for n ≥ 0 } where φ = (1 + sqrt( 5 ))/2 is the golden ratio.

namespace BetBotPro.Staking
{
    /// <summary>
    /// Each instance tracks one system index, chosen by the args passed to ResetStaking.
    /// ChangeSettings, CalcBet, UpdateResult and RecordBets all dereference those args, so
    /// ResetStaking must have run before any of them.
    /// </summary>
    public class FibonacciSequenceStake : IStakingPlan
    {
        /// <summary>
        /// CalculateResult invokes this with the system index and the new balance for every
        /// computed result, including results replayed by UpdateResult. It is called without a null
        /// check, so it must be assigned before any settlement is processed.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        private string instanceName { get; set; }
        /// <summary>
        /// CalcBet and CalculateResult build on the last entries of these lists. BetsPlaced
        /// supplies the next BetNo and the legs that settlements are matched to; BetResults
        /// supplies the previous balance, cycle position and multiplier.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        private StakingProgressDbTools stakingProgressDbTools { get; set; }
        private FibonacciSequenceStakeArgs stakingPlanArgs { get; set; }
        /// <summary>
        /// The lock is static, so one lock serialises UpdateResult across every instance of this
        /// class, not just per system.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();
        /// <summary>
        /// φ ≈ 1.618, used together with 1 − φ in the closed form at the end of CalculateResult.
        /// </summary>
        private readonly double GoldenRatio = (1 + Math.Sqrt(5)) / 2;   

        public FibonacciSequenceStake(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // The as cast yields null for any other args type, and the next access to it then
            // throws.
            stakingPlanArgs = args as FibonacciSequenceStakeArgs;

            if (clearHistory)
            {
                // This runs before Load, so stored progress for this system index is removed
                // before anything is read back.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // Stored progress is kept only when this plan wrote it. Otherwise it is replaced by a
            // seed whose BetsPlaced and BetResults each hold one "ResetStaking" entry.
            if (StakingProgress.StakingPlanName != nameof(FibonacciSequenceStake))
            {
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = nameof(FibonacciSequenceStake);

                // BetNo 0 on the seed makes the first bet that CalcBet calculates BetNo 1.
                var betCalc = new BetCalc()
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
                    NLog.Log(LogLevel.Info,
                        string.Format("Reset Fibonacci Sequence Stake: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3} : cycles={4} : action={5} : RevertAfterWin={6}",
                            instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.InitialStake, stakingPlanArgs.StartingBalance, stakingPlanArgs.Cycles, stakingPlanArgs.Action, stakingPlanArgs.RevertAfterWin),
                        "Staking");
                    NLog.Log(LogLevel.Info, (betCalc).ToString(), "Staking");
                }
                // In the seed result, balance, minimum and maximum start at StartingBalance and
                // the cycle position starts at 0, and CalculateResult chains every later result
                // from it. FibonacciSequence is not assigned here, so the first stake from CalcBet
                // uses whatever BetResult holds by default.
                var betResult = new BetResult()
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
                // StakingStats mirrors the latest result; CalculateResult sets it the same way.
                StakingProgress.StakingStats = betResult;

                if (stakingPlanArgs.RecordBets)
                {                    
                    NLog.Log(LogLevel.Info, (betResult).ToString(), "Staking");
                }
            }
        }

        public void ChangeSettings(IStakingPlanArgs args)
        {
            // The old args are kept before being overwritten so the starting balance can be
            // restored from them.
            var previousSettings = stakingPlanArgs;

            stakingPlanArgs = args as FibonacciSequenceStakeArgs;

            // A changed starting balance is not accepted. The previous value is kept, and the
            // latest result's Balance, BalanceMin and BalanceMax are set back to it while no bet has settled. ResetStaking
            // must have run first so that previousSettings is not null.
            if (Math.Abs(previousSettings.StartingBalance - stakingPlanArgs.StartingBalance) > 0.00)
            {
                stakingPlanArgs.StartingBalance = previousSettings.StartingBalance;

                if (StakingProgress.BetResults.Count == 1)
                {
                    StakingProgress.BetResults.Last().Balance = previousSettings.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMin = previousSettings.StartingBalance;
                    StakingProgress.BetResults.Last().BalanceMax = previousSettings.StartingBalance;
                }
            }

            if (stakingPlanArgs.RecordBets)
                NLog.Log(LogLevel.Info,
                    string.Format("ChangeSettings Fibonacci Sequence Stake: instanceName={0} : systemName=System{1} : initialStake={2} : startingBalance={3} : cycles={4} : action={5} : RevertAfterWin={6}",
                        instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.InitialStake, stakingPlanArgs.StartingBalance, stakingPlanArgs.Cycles, stakingPlanArgs.Action, stakingPlanArgs.RevertAfterWin),
                    "Staking");
        }

        /// <summary>
        /// Returns one BetCalc per entry in betsToCalc. Otherwise it returns a single zero-size
        /// BetCalc whose BetCalcInfo gives the reason no bet should be placed.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> retval = new List<BetCalc>();

            // With either history list missing there is nothing to size from, so an empty list is
            // returned.
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
                return retval;

            // CalculateResult sets this when a loss at or beyond Cycles triggers the STOP action.
            // From then on, each call returns only this zero-size entry until a new
            // StakingProgress replaces it.
            if(StakingProgress.StopAllBets)
            {
                var betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0.00;
                betCalc.RecoverySize = 0.00;
                betCalc.BetCalcInfo = "Stop All Bets";
                retval.Add(betCalc);
            }
            else
            {

                var bcPrevious = StakingProgress.BetsPlaced.LastOrDefault();
                var resPrevious = StakingProgress.BetResults.LastOrDefault();
                // All legs take their side, commission and tax from the first bet; an empty list
                // makes First throw.
                var betFirst = betsToCalc.First();
                var betSizeSide = betFirst.Side;
                // A dutchNo above 1 means a dutch bet over several selections, and each selection
                // gets its own leg below.
                int dutchNo = betsToCalc.Count;
                Matrix<double> betSizeMatrix = null;

                // The multiplier is F(n+2) for the cycle position n stored with the last result,
                // or 0 at position 0. Example: InitialStake 2 at position 2 gives 2 × 3 = 6. At
                // position 0 calcSize is 0, and the leg falls back to a base stake.
                double calcSize = stakingPlanArgs.InitialStake * resPrevious.FibonacciSequence;

                // Lay and back build the same column: every selection gets the full calcSize, as
                // the liability for a lay or the stake for a back. tempList.Length equals dutchNo
                // because the array has a single column.
                if (betSizeSide == Side.LAY)
                {
                    double LOSS_IF_LAY_WIN = calcSize;
                    double[,] tempList = new double[dutchNo, 1];

                    for (int i = 0; i < tempList.Length; i++)
                    {
                        tempList[i, 0] = LOSS_IF_LAY_WIN;
                    }

                    betSizeMatrix = DenseMatrix.OfArray(tempList);
                }
                else
                {
                    double LOSS_IF_BACK_LOSES = calcSize;
                    double[,] tempList = new double[dutchNo, 1];

                    for (int i = 0; i < tempList.Length; i++)
                    {
                        tempList[i, 0] = LOSS_IF_BACK_LOSES;
                    }

                    betSizeMatrix = DenseMatrix.OfArray(tempList);
                }

                if (betSizeMatrix == null)
                {
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0.00;
                    betCalc.RecoverySize = 0.00;
                    betCalc.BetCalcInfo = "Stakes null";
                    retval.Add(betCalc);
                }
                else
                {
                    // Tracks the smallest TotalSize across legs for the 0.01 check after the loop.
                    double minStake = Double.MaxValue;
                    // Every leg of one call shares the same BetNo, one past the last placed entry.
                    int betNo = bcPrevious.BetNo + 1;

                    for (int i = 0; i < dutchNo; i++)
                    {

                        var betCalc = new BetCalc();
                        betCalc.InstanceName = instanceName;
                        betCalc.StakingPlan = StakingProgress.StakingPlanName;
                        betCalc.BetId = betsToCalc[i].BetId;
                        betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();

                        if (dutchNo > 1)
                        {
                            betCalc.BetCalcInfo = "OK - Dutch Bet";
                        }
                        else
                        {
                            betCalc.BetCalcInfo = "OK - Single Bet";
                        }

                        betCalc.Side = betSizeSide;
                        betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                        betCalc.Commission = betFirst.Commission ?? 0.00;
                        betCalc.AusTax = betFirst.AusTax ?? 0.00;

                        // CalcBasedOn records which settled result the size was derived from.
                        betCalc.CalcBasedOn = resPrevious.BetNo;
                        betCalc.BetNo = betNo;

                        // A positive RecoverySize makes the leg purely a recovery stake with
                        // BaseSize 0. A zero RecoverySize, as at cycle position 0, makes it a
                        // plain InitialStake base bet.
                        if (betCalc.Commission > 0.00 || betCalc.AusTax > 0.00)
                        {
                            betCalc.RecoverySize = betSizeMatrix[i, 0];

                            if (betCalc.RecoverySize > 0.00)
                            {
                                betCalc.BaseSize = 0;
                            }
                            else
                            {
                                betCalc.BaseSize = stakingPlanArgs.InitialStake;
                            }
                        }
                        else
                        {
                            betCalc.RecoverySize = betSizeMatrix[i, 0];

                            if (betCalc.RecoverySize > 0.00)
                            {
                                betCalc.BaseSize = 0;
                            }
                            else
                            {
                                betCalc.BaseSize = stakingPlanArgs.InitialStake;
                            }
                        }

                        if (betCalc.TotalSize < minStake)
                        {
                            minStake = betCalc.TotalSize;
                        }

                        // Every leg records the same full calcSize, however many legs share the
                        // bet.
                        betCalc.RecoveryIfBetWins = calcSize;

                        retval.Add(betCalc);

                        // Only legs with a BetId are recorded in BetsPlaced, and only those can
                        // later be matched by CalculateResult. Legs without one are returned for
                        // sizing only.
                        if (betCalc.BetId != null)
                        {
                            betCalc.BetId = betsToCalc[i].BetId;
                            StakingProgress.BetsPlaced.Add(betCalc);

                            if (stakingPlanArgs.RecordBets)
                                NLog.Log(LogLevel.Info,
                                    "BetPlaced: " + (betCalc).ToString(),
                                    "Staking");
                        }
                    }

                    // If any leg's TotalSize is below 0.01, the whole set is replaced by a single
                    // zero-size entry, so no partial dutch bet is returned.
                    if (minStake < 0.01)
                    {
                        retval.Clear();

                        var betCalc = new BetCalc();
                        betCalc.InstanceName = instanceName;
                        betCalc.StakingPlan = StakingProgress.StakingPlanName;
                        betCalc.BaseSize = 0.00;
                        betCalc.RecoverySize = 0.00;
                        betCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                        retval.Add(betCalc);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Settles one bet, single or dutch, from its cleared orders. Returns the result computed
        /// for those orders, which is null when CalculateResult finds no matching placed leg.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult outputBetResult = new BetResult();

            using (await _mutex.LockAsync())
            {
                // A match on the first cleared order's BetId, either as a result's own BetId or
                // inside its stored cleared orders, means this bet was already settled and is
                // being settled again.
                int foundIndex = StakingProgress.BetResults.FindIndex(
                    p => p.BetId == clearedOrderSummaryList.First().BetId
                        || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(c => c.BetId == clearedOrderSummaryList.First().BetId)));

                if (foundIndex > -1)
                {
                    // Each result is chained from the one before it, so a changed settlement
                    // invalidates all later results. Example: with results [seed, A, B, C] and a
                    // new settlement for B, the seed and A are kept, B is recomputed from the new
                    // orders, and C is replayed from its stored orders and commission.
                    List<BetResult> betResultList2 = StakingProgress.BetResults.ToList();

                    StakingProgress.BetResults.Clear();

                    for (int i = 0; i < betResultList2.Count; i++)
                    {
                        if (i < foundIndex)
                        {
                            StakingProgress.BetResults.Add(betResultList2[i]);
                        }
                        else if (i == foundIndex)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // CalculateResult appends to StakingProgress.BetResults, so this call
                            // must come after the earlier entries have been restored.
                            outputBetResult = CalculateResult(clearedOrderSummaryList, marketCommission);                            
                        }
                        else if (i > foundIndex)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // Replays use each result's stored cleared orders and commission.
                            // Their return values are discarded, and each replay calls the wallet
                            // callback again with the recomputed balance.
                            CalculateResult(betResultList2[i].ClearedOrderSummaryList, betResultList2[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    outputBetResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // The save happens inside the lock, so the stored copy reflects the fully rebuilt
                // list.
                if (stakingPlanArgs.PersistStaking)
                {
                    this.stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, this.StakingProgress);
                }
            }

            return outputBetResult;
        }

        /// <summary>
        /// Builds the next BetResult from the current last result and appends it to BetResults.
        /// Returns null, adding nothing, when no placed leg has the first cleared order's BetId.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            // Net profit over all cleared orders of the bet; for a dutch bet, the losing legs
            // offset the winning one.
            double betOutcome = clearedOrderSummaryList.Sum(o => o.Profit);
            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();
            int betCalcIndex = StakingProgress.BetsPlaced.FindIndex(
                    p => p.BetId == cosFirst.BetId);

            if (betCalcIndex == -1)
            {
                return null;
            }
            else
            {
                double commissionToPayForMarket = 0d;

                // Commission is charged only on a net win, and this result's share of the market
                // deduction is its winning profit over the market's winning profit. Example:
                // winning profit 10, WinningProfitOnly 40 and TotalDeductionAmount 2 give 10 / 40
                // × 2 = 0.50.
                if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0d && betOutcome > 0d)
                {
                    commissionToPayForMarket = clearedOrderSummaryList.Where(x => x.Profit > 0d).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
                }

                var resPrevious = StakingProgress.BetResults.LastOrDefault();

                var betResult = new BetResult();

                betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
                betResult.MarketCommission = marketCommission;
                betResult.InstanceName = instanceName;
                betResult.StakingPlan = StakingProgress.StakingPlanName;
                betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
                // BetNo comes from the matched leg rather than from the number of results, so a
                // replayed result keeps its original number.
                betResult.BetNo = StakingProgress.BetsPlaced[betCalcIndex].BetNo;
                betResult.Side = cosFirst.Side;
                betResult.BetsInResult = clearedOrderSummaryList.Count;

                // BetId, price and size are filled only for a single bet. A dutch result leaves
                // them unset and is identified through ClearedOrderSummaryList.
                if (betResult.BetsInResult == 1)
                {
                    betResult.BetId = clearedOrderSummaryList[0].BetId;
                    betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                    betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
                }

                betResult.PL = betOutcome;
                // A zero outcome is labelled W here, but the branches below leave the win and loss
                // counts unchanged for it.
                betResult.Result = (betOutcome < 0 ? "L" : "W");
                betResult.PLComm = betOutcome - commissionToPayForMarket;
                betResult.PLCum = resPrevious.PLCum + betResult.PLComm;
                // Balance, PLCum and the min/max values chain from the previous last result, so
                // results must be appended in settlement order.
                betResult.Balance = resPrevious.Balance + betResult.PLComm;
                UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);

                betResult.BalanceMin = betResult.Balance < resPrevious.BalanceMin ? betResult.Balance : resPrevious.BalanceMin;
                betResult.BalanceMax = betResult.Balance > resPrevious.BalanceMax ? betResult.Balance : resPrevious.BalanceMax;

                if (betOutcome > 0.00)
                {
                    betResult.Wins = resPrevious.Wins + 1;
                    betResult.Losses = resPrevious.Losses;
                    betResult.WinsConsec = resPrevious.WinsConsec + 1;
                    betResult.LossesConsec = 0;

                    if (!StakingProgress.StopAllBets)
                        betResult.RecoveryAction = StakingAction.NOACTION;

                    // This is the share of net profit credited to recovery: RecoverySize over
                    // TotalSize times PLComm, rounded up to whole cents. Example: a pure recovery
                    // leg where TotalSize equals RecoverySize, with PLComm 3.456, gives
                    // ceil(345.6) / 100 = 3.46.
                    var recovered = Math.Ceiling(StakingProgress.BetsPlaced[betCalcIndex].RecoverySize / StakingProgress.BetsPlaced[betCalcIndex].TotalSize * betResult.PLComm * 100d) / 100d;
                    betResult.Recovered = recovered;
                }
                else if (betOutcome < 0.00)
                {
                    betResult.Wins = resPrevious.Wins;
                    betResult.Losses = resPrevious.Losses + 1;
                    betResult.WinsConsec = 0;
                    betResult.LossesConsec = resPrevious.LossesConsec + 1;

                    if (!StakingProgress.StopAllBets)
                    {
                        // The position is checked before this loss is counted. Once the previous
                        // position has reached Cycles, the configured Action applies, and STOP
                        // blocks every later CalcBet.
                        if (resPrevious.RecoveryNextCycle >= stakingPlanArgs.Cycles)
                        {
                            betResult.RecoveryAction = stakingPlanArgs.Action;

                            if (betResult.RecoveryAction == StakingAction.STOP)
                            {
                                StakingProgress.StopAllBets = true;
                            }
                        }
                        else
                        {
                            betResult.RecoveryAction = StakingAction.NOACTION;
                        }
                    }

                    betResult.Recovered = 0.00;
                }
                else
                {
                    betResult.Wins = resPrevious.Wins;
                    betResult.Losses = resPrevious.Losses;
                    betResult.WinsConsec = resPrevious.WinsConsec;
                    betResult.LossesConsec = resPrevious.LossesConsec;
                    betResult.Recovered = 0.00;
                }

                betResult.Timestamp = DateTime.Now;

                // ToRecoverTotal is the running deficit, zero or negative. It is cleared when a
                // cycle action fired, or when RevertAfterWin is set and the bet won.
                if (betResult.RecoveryAction != StakingAction.NOACTION || (stakingPlanArgs.RevertAfterWin && betResult.PL > 0d))
                {
                    betResult.ToRecoverTotal = 0;
                }
                else
                {
                    // Example: a previous deficit of -8.00 and a win crediting Recovered 3.46 give
                    // -4.54; a loss of 3.00 from -5.00 gives -8.00. Anything above -0.001, such as
                    // a recovery that overshoots the deficit, is stored as 0.
                    double toRecover = Math.Round(resPrevious.ToRecoverTotal + betResult.Recovered, 2);

                    if (betResult.PL < 0d)
                    {
                        toRecover = toRecover + Math.Round(betResult.PL, 2);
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

                // A loss moves the cycle position one step forward, or wraps it to 0 once Cycles
                // was reached. A void bet keeps it. A win sets it to 0 under RevertAfterWin,
                // otherwise steps it back two, floored at 0. Example: a win at position 3 gives 1,
                // and a win at position 1 gives 0.
                if (betResult.PL < 0d)
                {
                    if (resPrevious.RecoveryNextCycle >= stakingPlanArgs.Cycles)
                    {
                        betResult.RecoveryNextCycle = 0;
                    }
                    else
                    {
                        betResult.RecoveryNextCycle = resPrevious.RecoveryNextCycle + 1;
                    }
                }
                else if (betResult.PL == 0d)
                {
                    betResult.RecoveryNextCycle = resPrevious.RecoveryNextCycle;
                }
                else if (stakingPlanArgs.RevertAfterWin)
                {
                    betResult.RecoveryNextCycle = 0;
                }
                else
                {
                    if (resPrevious.RecoveryNextCycle < 2)
                    {
                        betResult.RecoveryNextCycle = 0;
                    }
                    else
                    {
                        betResult.RecoveryNextCycle = resPrevious.RecoveryNextCycle - 2;
                    }
                }

                // The deficit for the current cycle is re-taken from the total whenever the
                // position moves, and otherwise carried over.
                if (betResult.ToRecoverTotal == 0d)
                {
                    betResult.ToRecoverInCycle = 0;
                }
                else
                {
                    if (betResult.RecoveryNextCycle != resPrevious.RecoveryNextCycle)
                    {
                        betResult.ToRecoverInCycle = betResult.ToRecoverTotal;
                    }
                    else
                    {
                        betResult.ToRecoverInCycle = resPrevious.ToRecoverInCycle;
                    }
                }

                // RecoveryBets counts bets since the position last moved forward. It is 1 on a
                // forward step, otherwise one more than before, and 0 once nothing is owed.
                if (betResult.ToRecoverTotal > -0.001)
                {
                    betResult.RecoveryBets = 0;
                }
                else
                {
                    if (betResult.RecoveryNextCycle > resPrevious.RecoveryNextCycle)
                    {
                        betResult.RecoveryBets = 1;
                    }
                    else
                    {
                        betResult.RecoveryBets = resPrevious.RecoveryBets + 1;
                    }
                }

                // Binet's formula gives F(n+2) for position n: 1 → 2, 2 → 3, 3 → 5, 4 → 8.
                // Computed in doubles, the value may differ from the whole number by a rounding
                // error that carries into the stake. Position 0 gives 0, so the next CalcBet
                // places a plain base stake.
                if (betResult.RecoveryNextCycle > 0)
                {
                    betResult.FibonacciSequence = (Math.Pow(GoldenRatio, betResult.RecoveryNextCycle + 2) - Math.Pow((1 - GoldenRatio), betResult.RecoveryNextCycle + 2)) / Math.Sqrt(5);
                }                
                else
                {
                    betResult.FibonacciSequence = 0.0;
                }

                if (stakingPlanArgs.RecordBets) NLog.Log(LogLevel.Info, (betResult).ToString(), "Staking");

                // Appending it makes this result the previous one for the next CalcBet and
                // CalculateResult.
                StakingProgress.BetResults.Add(betResult);
                StakingProgress.StakingStats = betResult;

                return betResult;
            }
        }

        /// <summary>
        /// Sets the logging flag on the current args object, so a later ChangeSettings with other
        /// args replaces it.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// These are the settings read by FibonacciSequenceStake. ResetStaking and ChangeSettings
    /// receive them as IStakingPlanArgs and cast them to this type.
    /// </summary>
    public class FibonacciSequenceStakeArgs : IStakingPlanArgs
    {
        public Int32 SystemIndex { get; set; }
        public double InitialStake { get; set; }
        public double StartingBalance { get; set; }
        /// <summary>
        /// The cycle position at which a further loss applies Action and resets the position to 0.
        /// </summary>
        public Int32 Cycles { get; set; }
        public StakingAction Action { get; set; }
        public Boolean RecordBets { get; set; }
        /// <summary>
        /// When set, UpdateResult saves the progress for SystemIndex after every settlement.
        /// </summary>
        public bool PersistStaking { get; set; }
        /// <summary>
        /// When set, a win resets the cycle position and clears the recorded deficit instead of
        /// stepping back two.
        /// </summary>
        public bool RevertAfterWin { get; set; }

        public FibonacciSequenceStakeArgs()
        {
        }
    }
}
