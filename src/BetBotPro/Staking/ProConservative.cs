/*
 * Implements a progressive staking plan. ResetStaking seeds or reloads per-system progress.
 * CalcBet turns the latest settled result into stakes for one or more dutched legs. UpdateResult
 * records each settled market and decides whether the series resets. All state lives in
 * StakingProgress: its BetsPlaced and BetResults lists grow side by side, and the last BetResult
 * drives every next stake. CalcBet and CalculateResult apply the same multiplier and target rules
 * to the previous result, and ResetStaking must run first because every other method reads
 * stakingPlanArgs and the seeded lists.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BetBotPro.Staking;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    /// <summary>
    /// The plan's mutable state lives in StakingProgress and its settings in stakingPlanArgs. The
    /// instance name is passed to the database tools and stamped on every BetCalc and BetResult.
    /// </summary>
    public class ProConservative : IStakingPlan
    {
        //staking variables being passed and calculated:
        private string instanceName { get; set; }
        /// <summary>
        /// Holds the bet and result histories plus StopAllBets. ResetStaking replaces it wholesale,
        /// and UpdateResult saves it when PersistStaking is set.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }

        /// <summary>
        /// CalculateResult calls this with the system index and the new balance after every settled
        /// result. It must be assigned before results arrive, because invoking a null delegate
        /// throws.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        //tools
        private StakingProgressDbTools stakingProgressDbTools { get; set; }

        //used in staking calc:
        private static readonly AsyncLock _mutex = new AsyncLock();
        /// <summary>
        /// Set by ResetStaking and ChangeSettings through an as-cast. Any other IStakingPlanArgs
        /// type leaves it null, and the first member access then throws.
        /// </summary>
        private ProConservativeArgs stakingPlanArgs { get; set; }


        /// <summary>
        /// Only names the instance and builds the database helper; no progress exists until
        /// ResetStaking runs.
        /// </summary>
        public ProConservative(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }
        /// <summary>
        /// Loads the system's saved progress and keeps it if this plan wrote it, so a restart
        /// resumes the series. Otherwise it builds a fresh history: one seed BetCalc and one seed
        /// BetResult, both with BetNo 0 and BetId "ResetStaking". Later CalcBet and CalculateResult
        /// calls read these seeds as the previous bet and result.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            stakingPlanArgs = args as ProConservativeArgs;

            if (clearHistory)
            {
                // Delete runs before Load, so the load reflects the deleted record.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }
            this.StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // Progress saved under any other plan name, or with no name, is discarded rather than
            // reused.
            if (this.StakingProgress.StakingPlanName != "ProConservative")
            {
                this.StakingProgress = new StakingProgress();
                this.StakingProgress.StakingPlanName = "ProConservative";

                BetCalc betCalc = new BetCalc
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
                    NLog.Log(global::NLog.LogLevel.Info, string.Format("Reset ProConservative: instanceName={0} : systemName=System{1} : startingBalance={2} : Target={3} : Divisor={4} : TLMultiplier={5} : TLDivideBy4={6} : MaxSeriesProfit={7} : MaxStake={8}",
                        instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.StartingBalance, stakingPlanArgs.Target, stakingPlanArgs.Divisor, stakingPlanArgs.TLMultiplier, stakingPlanArgs.TLDivideBy4, stakingPlanArgs.MaxSeriesProfit, stakingPlanArgs.MaxStake), "Staking");

                    NLog.Log(global::NLog.LogLevel.Info, betCalc.ToString(), "Staking");
                }

                // The seed stake is Target divided by Divisor, raised to MinStake when smaller;
                // for example, Target 10 and Divisor 5 give 2.00. It is only stored on the seed
                // result, and unlike CalcBet no MaxStake cap is applied here.
                double stakeOnFirstBet = Math.Round(stakingPlanArgs.Target / stakingPlanArgs.Divisor, 2);
                if (stakeOnFirstBet < stakingPlanArgs.MinStake)
                {
                    stakeOnFirstBet = Math.Round(stakingPlanArgs.MinStake, 2);
                }

                // The seed result starts the balance extremes at StartingBalance, with multiplier
                // 1, zero series profit and RecoveryAction NOACTION. The first CalcBet therefore
                // takes the non-reset branches, which with these zeros and positive thresholds
                // give a stake target of exactly Target.
                BetResult betResult = new BetResult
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
                    Recovered = 0,
                    ToRecoverTotal = 0,
                    ToRecoverInCycle = 0,
                    RecoveryAction = StakingAction.NOACTION,
                    ProConservative_Multiplier = 1,
                    ProConservative_TargetPerRace = 0,
                    ProConservative_TargetPlusLoss = 0,
                    ProConservative_NextStake = stakeOnFirstBet,
                    ProConservative_CumProfit = 0,
                    ProConservative_SeriesProfit = 0
                };

                this.StakingProgress.BetResults = new List<BetResult>();

                this.StakingProgress.BetResults.Add(betResult);

                // StakingStats mirrors the latest result; CalculateResult keeps it updated the
                // same way.
                this.StakingProgress.StakingStats = betResult;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
                }
            }
        }
        /// <summary>
        /// Swaps the settings without touching StakingProgress. New values take effect from the
        /// next CalcBet and CalculateResult, while the history and the seed's stored stake stay as
        /// they were.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            stakingPlanArgs = args as ProConservativeArgs;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, string.Format("ChangeSettings ProConservative: instanceName={0} : systemName=System{1} : startingBalance={2} : Target={3} : Divisor={4} : TLMultiplier={5} : TLDivideBy4={6} : MaxSeriesProfit={7} : MaxStake={8}",
                    instanceName, stakingPlanArgs.SystemIndex, stakingPlanArgs.StartingBalance, stakingPlanArgs.Target, stakingPlanArgs.Divisor, stakingPlanArgs.TLMultiplier, stakingPlanArgs.TLDivideBy4, stakingPlanArgs.MaxSeriesProfit, stakingPlanArgs.MaxStake), "Staking");
            }

        }
        /// <summary>
        /// Returns one BetCalc per entry of betsToCalc, each leg sized independently from the last
        /// BetResult. When betting is stopped or a leg falls under 0.01, it returns a single
        /// zero-size informational BetCalc instead. Legs with a BetId are also appended to
        /// BetsPlaced so CalculateResult can find them later.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> betCalcs = new List<BetCalc>();

            if (this.StakingProgress.BetsPlaced == null || this.StakingProgress.BetResults == null)
                return betCalcs; //return no bets if no bets placed or no results

            // With StopAllBets set, the caller gets one zero-size BetCalc carrying the reason
            // rather than an empty list.
            if (this.StakingProgress.StopAllBets == true)
            {
                BetCalc betCalc = new BetCalc();
                betCalc.InstanceName = instanceName;
                betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                betCalc.BaseSize = 0;
                betCalc.RecoverySize = 0;
                betCalc.BetCalcInfo = "Stop All Bets";
                betCalcs.Add(betCalc);
            }
            else
            {
                //get the last bet and bet result
                BetCalc BetCalcLast = this.StakingProgress.BetsPlaced.LastOrDefault();
                // Both lookups rely on the lists being non-empty, which the ResetStaking seeds
                // ensure. The stake builds on the last result, not the last bet, so bets placed
                // before earlier ones settle all share the same basis.
                BetResult betResultLast = this.StakingProgress.BetResults.LastOrDefault();

                // betsToCalc must hold at least one entry, because First throws on an empty list.
                // This first entry's side, commission and tax are applied to every leg, while
                // price and BetId come from each leg.
                BetToPlace bet = betsToCalc.First();
                Models.Betfair.Methods.Side side = bet.Side;

                //default/minimum
                double minTotalSize = double.MaxValue;
                // Every leg in one call shares the same BetNo, one above the last placed bet.
                int betNo = BetCalcLast.BetNo + 1;

                int dutchingQty = betsToCalc.Count;
                for (int d = 0; d < dutchingQty; d++)
                {
                    //calculate the stake for each bet
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                    betCalc.BetId = betsToCalc[d].BetId;
                    betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();


                    if (dutchingQty > 1)
                    {
                        betCalc.BetCalcInfo = "OK - Dutch Bet";
                    }
                    else
                    {
                        betCalc.BetCalcInfo = "OK - Single Bet";
                    }

                    betCalc.Side = side;
                    betCalc.BasePrice = betsToCalc[d].PriceForStakingCalcs;

                    betCalc.Commission = bet.Commission ?? 0.0;
                    betCalc.AusTax = bet.AusTax ?? 0.0;

                    // CalcBasedOn records which result the stake came from, so it can lag BetNo
                    // while earlier bets are still unsettled.
                    betCalc.CalcBasedOn = betResultLast.BetNo;
                    betCalc.BetNo = betNo;

                    double multiplier = 1;
                    // used to prevent rounding errors
                    var comparer = 0.0001;
                    // Multiplier rules, mirrored in CalculateResult: after a RESET it returns to
                    // 1. After a profitable result it stays at 1, or goes to 0.90 if it had been
                    // lowered. After TLMultiplier or more consecutive losses it drops by 0.1,
                    // wrapping from 0.1 to 0.9. Otherwise it stays at 1 or drops by 0.1. For
                    // example, with TLMultiplier 3 the stake after a third straight loss moves 1
                    // to 0.9, and the stake after a fourth moves 0.9 to 0.8.
                    if (betResultLast.RecoveryAction == StakingAction.RESET)
                    {
                        multiplier = 1;
                    }
                    else if (betResultLast.PLComm > 0)
                    {
                        // The tolerance check treats values within 0.0001 of the target as equal,
                        // since multipliers built by 0.1 steps and rounding are not exact doubles.
                        if (Math.Abs(betResultLast.ProConservative_Multiplier - 1) <= comparer)
                        {
                            multiplier = 1;
                        }
                        else
                        {
                            multiplier = 0.90;
                        }
                    }
                    else if (betResultLast.LossesConsec >= stakingPlanArgs.TLMultiplier)
                    {
                        if (Math.Abs(betResultLast.ProConservative_Multiplier - 0.1) <= comparer)
                        {
                            multiplier = 0.9;
                        }
                        else
                        {
                            multiplier = Math.Round(betResultLast.ProConservative_Multiplier - 0.1, 2);
                        }
                    }
                    else
                    {
                        if (Math.Abs(betResultLast.ProConservative_Multiplier - 1) <= comparer)
                        {
                            multiplier = 1;
                        }
                        else
                        {
                            multiplier = Math.Round(betResultLast.ProConservative_Multiplier - 0.1, 2);
                        }
                    }


                    // The per-race target grows by Target with every result since the last RESET.
                    // With Target 10 it is 10 on the first bet of a series, 20 on the second, and
                    // so on.
                    double targetPerBet = stakingPlanArgs.Target;
                    if (betResultLast.RecoveryAction == StakingAction.RESET)
                    {
                        targetPerBet = stakingPlanArgs.Target;
                    }
                    else
                    {
                        targetPerBet = betResultLast.ProConservative_TargetPerRace + stakingPlanArgs.Target;
                    }

                    // The stake target is what the series still owes: the accumulated target minus
                    // the series profit, scaled by the multiplier and quartered once LossesConsec
                    // reaches TLDivideBy4. For example, a per-race target of 20, series profit of
                    // -2 and multiplier 1 give 22; with quartering the result is 5.5.
                    double targetTo = stakingPlanArgs.Target;

                    if (betResultLast.RecoveryAction == StakingAction.RESET)
                    {
                        targetTo = stakingPlanArgs.Target;
                    }
                    else if (betResultLast.LossesConsec >= stakingPlanArgs.TLDivideBy4)
                    {
                        targetTo = ((targetPerBet - betResultLast.ProConservative_SeriesProfit) / 4) * multiplier;
                    }
                    else
                    {
                        targetTo = ((targetPerBet - betResultLast.ProConservative_SeriesProfit) * multiplier);
                    }

                    // The stake is the target divided by Divisor, rounded to cents and then
                    // clamped. For example, 22 / 5 = 4.40; with MinStake 5 it becomes 5, and
                    // anything above MaxStake is cut to MaxStake.
                    double stake = Math.Round(targetTo / stakingPlanArgs.Divisor, 2);
                    if (stake < stakingPlanArgs.MinStake)
                    {
                        stake = stakingPlanArgs.MinStake;
                    }
                    else
                    if (stake > stakingPlanArgs.MaxStake)
                    {
                        stake = stakingPlanArgs.MaxStake;
                    }

                    betCalc.BaseSize = stake;

                    // This plan carries no separate recovery stake, so RecoverySize and
                    // RecoveryIfBetWins stay 0.
                    betCalc.RecoverySize = 0;

                    // Tracks the smallest leg size, so one undersized leg cancels the whole set
                    // below.
                    if (betCalc.TotalSize < minTotalSize)
                    {
                        minTotalSize = betCalc.TotalSize;
                    }
                    betCalc.RecoveryIfBetWins = 0;

                    betCalcs.Add(betCalc);

                    // Only legs that arrive with a BetId are recorded in BetsPlaced.
                    // CalculateResult later looks them up by that id and returns null for ids it
                    // cannot find.
                    if (betCalc.BetId != null) // this means a bet needs to be placed
                    {
                        betCalc.BetId = betsToCalc[d].BetId;
                        this.StakingProgress.BetsPlaced.Add(betCalc);
                        if (stakingPlanArgs.RecordBets)
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "BetPlaced: " + betCalc.ToString(), "Staking");
                        }
                    }
                }

                // When any leg's TotalSize is under 0.01, the returned list is replaced by one
                // zero-size BetCalc naming the reason.
                if (minTotalSize < 0.01)
                {
                    //min total size cannot be less that 0.01
                    betCalcs.Clear();
                    //set at least one bet to send back so the user knows why bet was not placed:
                    BetCalc betCalc = new BetCalc();
                    betCalc.InstanceName = instanceName;
                    betCalc.StakingPlan = this.StakingProgress.StakingPlanName;
                    betCalc.BaseSize = 0;
                    betCalc.RecoverySize = 0;
                    betCalc.BetCalcInfo = "Minimum Stake less than 0.01";
                    betCalcs.Add(betCalc);
                }

            }

            return betCalcs;
        }
        /// <summary>
        /// When a settlement arrives for a bet that already has a result, the history is rebuilt.
        /// Earlier results are kept, the matched one is recomputed from the new orders and
        /// commission, and every later one is replayed from its stored orders and commission, so
        /// balances and series state flow through again in order. Only the matched or new result is
        /// returned.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();

            // _mutex is static, so UpdateResult calls from every ProConservative instance run one
            // at a time, not just calls on this instance.
            using (await _mutex.LockAsync())
            {
                // if bet has already been calculated, recalculate future bets from this point
                var existingResult = this.StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(o => o.BetId == clearedOrderSummaryList.First().BetId)));

                // A match uses the first order's BetId, checked against a result's own BetId or
                // any order in its stored list. The stored-list check covers dutched results,
                // whose BetId CalculateResult leaves unset.
                if (existingResult > -1)
                {
                    List<BetResult> backupBetResults = this.StakingProgress.BetResults.ToList();
                    // Clearing before the replay matters because CalculateResult reads the last
                    // entry of BetResults as the previous result and appends its own.
                    this.StakingProgress.BetResults.Clear();

                    for (int i = 0; i < backupBetResults.Count; i++)
                    {
                        // add up to the affected bet back to BetResults
                        if (i < existingResult)
                        {
                            this.StakingProgress.BetResults.Add(backupBetResults[i]);
                        }
                        else if (i == existingResult) // update the balances on the affected bet
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > existingResult) // recalc future bets from this point
                        {
                            NLog.Log(global::NLog.LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // A replayed result that CalculateResult rejects with null is not
                            // re-added. The returned values are discarded because each result is
                            // already appended.
                            CalculateResult(backupBetResults[i].ClearedOrderSummaryList, backupBetResults[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // save to database
                if (stakingPlanArgs.PersistStaking)
                {
                    // Saved inside the lock, after the new result or the full rebuild is in place.
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }

            return betResult;
        }
        /// <summary>
        /// Builds the next BetResult from one market's settled orders and the previous result,
        /// appends it to BetResults and makes it the StakingStats. Returns null and appends nothing
        /// when the first order's BetId is not in BetsPlaced.
        /// </summary>
        private BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            double profitTotal = clearedOrderSummaryList.Sum(o => o.Profit);
            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();

            int indexBetCalc = this.StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (indexBetCalc == -1)
                return null; //recalc result from recalc bet - return no result

            double commission = 0;

            // Commission applies only to a net win and is this plan's share of the market's
            // deduction, in proportion to its winning orders. For example, winning profit of 30
            // out of WinningProfitOnly 60, with a deduction of 3, gives 1.5.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0)
            {
                if (profitTotal > 0)
                {
                    commission = (clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly) * marketCommission.TotalDeductionAmount;
                }
            }

            // Assumes a previous result exists, which the ResetStaking seed provides.
            BetResult betResultLast = this.StakingProgress.BetResults.LastOrDefault();

            BetResult betResult = new BetResult();
            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;
            betResult.InstanceName = instanceName;
            betResult.StakingPlan = this.StakingProgress.StakingPlanName;
            betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            betResult.BetNo = this.StakingProgress.BetsPlaced[indexBetCalc].BetNo;
            betResult.Side = cosFirst.Side;

            betResult.BetsInResult = clearedOrderSummaryList.Count;
            // Bet id, matched price and size are taken only for a single order. For a dutched set
            // they stay unset, which also leaves ProConservative_NextStake unset below.
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }

            betResult.PL = profitTotal;
            // A zero profit is labelled W, but it changes no win or loss counters below.
            betResult.Result = profitTotal < 0 ? "L" : "W";
            betResult.PLComm = profitTotal - commission;
            betResult.PLCum = betResultLast.PLCum + betResult.PLComm;
            betResult.Balance = betResultLast.Balance + betResult.PLComm;
            // Invoked before the result is appended to BetResults.
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);
            betResult.BalanceMin = betResult.Balance < betResultLast.BalanceMin ? betResult.Balance : betResultLast.BalanceMin;
            betResult.BalanceMax = betResult.Balance > betResultLast.BalanceMax ? betResult.Balance : betResultLast.BalanceMax;

            // A win clears the loss streak that drives the multiplier and quartering rules.
            if (profitTotal > 0)   //win
            {
                betResult.Wins = betResultLast.Wins + 1;
                betResult.Losses = betResultLast.Losses;
                betResult.WinsConsec = betResultLast.WinsConsec + 1;
                betResult.LossesConsec = 0;

                if (this.StakingProgress.StopAllBets == false)
                {
                    betResult.RecoveryAction = StakingAction.NOACTION;
                }
                // Recovered is the share of PLComm given by the placed bet's RecoverySize relative
                // to its TotalSize; a loss leaves it at its default.
                betResult.Recovered = (this.StakingProgress.BetsPlaced[indexBetCalc].RecoverySize / this.StakingProgress.BetsPlaced[indexBetCalc].TotalSize) * betResult.PLComm;
            }
            else if (profitTotal < 0)  //loss
            {
                betResult.Wins = betResultLast.Wins;
                betResult.Losses = betResultLast.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = betResultLast.LossesConsec + 1;

            }
            else //0
            {
                betResult.Wins = betResultLast.Wins;
                betResult.Losses = betResultLast.Losses;
                betResult.WinsConsec = betResultLast.WinsConsec;
                betResult.LossesConsec = betResultLast.LossesConsec;
                betResult.Recovered = 0;
            }

            // used to prevent rounding errors
            var comparer = 0.0001;
            // The same multiplier, per-race target and stake-target rules as in CalcBet are
            // applied to the same previous result. The stored values therefore reproduce the
            // figures the stake was sized from, and the next CalcBet builds on them.
            if (betResultLast.RecoveryAction == StakingAction.RESET)
            {
                betResult.ProConservative_Multiplier = 1;
            }
            else if (betResultLast.PLComm > 0)
            {
                if (Math.Abs(betResultLast.ProConservative_Multiplier - 1) <= comparer)
                {
                    betResult.ProConservative_Multiplier = 1;
                }
                else
                {
                    betResult.ProConservative_Multiplier = 0.90;
                }
            }
            else if (betResultLast.LossesConsec >= stakingPlanArgs.TLMultiplier)
            {
                if (Math.Abs(betResultLast.ProConservative_Multiplier - 0.1) <= comparer)
                {
                    betResult.ProConservative_Multiplier = 0.9;
                }
                else
                {
                    betResult.ProConservative_Multiplier = Math.Round(betResultLast.ProConservative_Multiplier - 0.1, 2);
                }
            }
            else
            {
                if (Math.Abs(betResultLast.ProConservative_Multiplier - 1) <= comparer)
                {
                    betResult.ProConservative_Multiplier = 1;
                }
                else
                {
                    betResult.ProConservative_Multiplier = Math.Round(betResultLast.ProConservative_Multiplier - 0.1, 2);
                }
            }

            if (betResultLast.RecoveryAction == StakingAction.RESET)
            {
                betResult.ProConservative_TargetPerRace = stakingPlanArgs.Target;
            }
            else
            {
                betResult.ProConservative_TargetPerRace = betResultLast.ProConservative_TargetPerRace + stakingPlanArgs.Target;
            }


            if (betResultLast.RecoveryAction == StakingAction.RESET)
            {
                betResult.ProConservative_TargetPlusLoss = stakingPlanArgs.Target;
            }
            else
            if (betResultLast.LossesConsec >= stakingPlanArgs.TLDivideBy4)
            {
                betResult.ProConservative_TargetPlusLoss = ((betResult.ProConservative_TargetPerRace - betResultLast.ProConservative_SeriesProfit) / 4) * betResult.ProConservative_Multiplier;
            }
            else
            {
                betResult.ProConservative_TargetPlusLoss = ((betResult.ProConservative_TargetPerRace - betResultLast.ProConservative_SeriesProfit) * betResult.ProConservative_Multiplier);
            }


            // NextStake stores the matched size of a single-order result and is compared with
            // MaxStake below.
            betResult.ProConservative_NextStake = betResult.MatchedSize;

            betResult.ProConservative_CumProfit = betResultLast.ProConservative_CumProfit + betResult.PLComm;

            // Series profit restarts from this result's PLComm after a RESET and otherwise
            // accumulates; CumProfit accumulates regardless.
            if (betResultLast.RecoveryAction == StakingAction.RESET)
            {
                betResult.ProConservative_SeriesProfit = betResult.PLComm;
            }
            else
            {
                betResult.ProConservative_SeriesProfit = betResultLast.ProConservative_SeriesProfit + betResult.PLComm;
            }

            // Reset rules: a series loss of MaxSeriesProfit or more resets, and any smaller
            // negative series continues. A non-negative series resets once this result's PLComm
            // exceeds the stake target, or when NextStake exceeds MaxStake. For example, with
            // MaxSeriesProfit 50 a series of -50 resets and -49 continues; with a stake target of
            // 22, a PLComm of 25 resets.
            betResult.RecoveryAction = StakingAction.NOACTION;
            if (betResult.ProConservative_SeriesProfit < 0 && betResult.ProConservative_SeriesProfit <= -stakingPlanArgs.MaxSeriesProfit)
            {
                betResult.RecoveryAction = StakingAction.RESET;
            }
            else
            {
                if (betResult.ProConservative_SeriesProfit < 0)
                {
                    betResult.RecoveryAction = StakingAction.NOACTION;
                }
                else
                if (betResult.PLComm > betResult.ProConservative_TargetPlusLoss)
                {
                    betResult.RecoveryAction = StakingAction.RESET;
                }
                else
                if (betResult.ProConservative_SeriesProfit <= -stakingPlanArgs.MaxSeriesProfit)
                {
                    betResult.RecoveryAction = StakingAction.RESET;
                }
                else
                if (betResult.ProConservative_NextStake > stakingPlanArgs.MaxStake)
                {
                    betResult.RecoveryAction = StakingAction.RESET;
                }
            }


            betResult.Timestamp = DateTime.Now;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(global::NLog.LogLevel.Info, betResult.ToString(), "Staking");
            }

            // Appending here makes this result the previous one for the next CalcBet and
            // CalculateResult, which UpdateResult relies on when replaying.
            this.StakingProgress.BetResults.Add(betResult);
            this.StakingProgress.StakingStats = betResult;
            return betResult;
        }
        /// <summary>
        /// Toggles logging on the current settings object; ResetStaking or ChangeSettings must
        /// already have set stakingPlanArgs.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings for one system. Target is the per-bet increment of the series target, Divisor turns
    /// a target into a stake, and MinStake and MaxStake clamp stakes. TLMultiplier and TLDivideBy4
    /// are consecutive-loss counts that start the multiplier step-down and the quartering of the
    /// target. MaxSeriesProfit is the series loss that forces a reset.
    /// </summary>
    public class ProConservativeArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double StartingBalance { get; set; }
        public double Target { get; set; }
        public double Divisor { get; set; }
        public int TLMultiplier { get; set; }
        public int TLDivideBy4 { get; set; }
        public double MaxSeriesProfit { get; set; }
        public double MinStake { get; set; }
        public double MaxStake { get; set; }
        /// <summary>
        /// Enables staking log entries in ResetStaking, ChangeSettings, CalcBet and
        /// CalculateResult.
        /// </summary>
        public bool RecordBets { get; set; }
        /// <summary>
        /// When true, UpdateResult saves StakingProgress after every result.
        /// </summary>
        public bool PersistStaking { get; set; }
    }

}
