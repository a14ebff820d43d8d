/*
 * Sizes lay bets with a fractional Kelly formula and keeps a running ledger of placed bets and
 * settled results for one betting system. ResetStaking must run first, because it sets the
 * arguments and loads or seeds the StakingProgress that CalcBet and UpdateResult both read and
 * extend. CalcBet turns each requested bet into a BetCalc sized from the balance of the latest
 * result and appends it to BetsPlaced. UpdateResult later matches settled orders to those entries
 * by BetId and, through CalculateResult, appends a BetResult whose balance chains from the one
 * before. A settlement for a bet that already has a result rebuilds the results from that point
 * on, under a lock shared by every KellyLayStake object.
 */
using BetBotPro.Models.Betfair.Methods;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using BetBotPro.Models;

namespace BetBotPro.Staking
{
    /// <summary>
    /// Lay-side Kelly staking plan. Each object serves one instance name, and its progress is
    /// stored and loaded per SystemIndex through stakingProgressDbTools.
    /// </summary>
    public class KellyLayStake : IStakingPlan
    {
        /// <summary>
        /// CalculateResult invokes this with the system index and the new balance for every result
        /// it builds, replayed ones included, so it must be assigned before the first settlement is
        /// processed.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }
        string instanceName { get; set; }
        /// <summary>
        /// Ledger read and extended by every method. BetsPlaced holds one BetCalc per recorded bet,
        /// BetResults holds the chain of settled results whose last entry supplies the balance for
        /// new stakes, and StakingStats mirrors that last entry.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }
        /// <summary>
        /// The field is static, so this single lock serializes UpdateResult across every
        /// KellyLayStake object in the process, not only this one.
        /// </summary>
        static readonly AsyncLock _mutex = new AsyncLock();
        StakingProgressDbTools stakingProgressDbTools { get; set; }
        KellyLayStakeArgs stakingPlanArgs { get; set; }

        public KellyLayStake(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }

        /// <summary>
        /// Loads the stored progress for the system, optionally wiping it first, and seeds a fresh
        /// ledger when what was loaded does not belong to this plan. CalcBet, UpdateResult and
        /// RecordBets read the arguments and progress set here, so this must be called before them.
        /// </summary>
        public void ResetStaking(IStakingPlanArgs args, bool clearHistory)
        {
            // args must be a KellyLayStakeArgs, because the as cast leaves stakingPlanArgs null
            // for any other type.
            stakingPlanArgs = args as KellyLayStakeArgs;

            if (clearHistory)
            {
                // Deleting before the load discards the stored history for this system index.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // Stored progress from another plan, or progress with no plan name, is replaced.
            // Progress already named KellyLayStake is kept as loaded, so a new StartingBalance
            // only takes effect when a fresh ledger is seeded.
            if (StakingProgress.StakingPlanName != "KellyLayStake")
            {
                //new staking plan selected
                //intantiate a new Staking Progress
                StakingProgress = new StakingProgress();
                StakingProgress.StakingPlanName = "KellyLayStake";

                //reset bet calc list
                var calc1 = new BetCalc();
                calc1.InstanceName = instanceName;
                calc1.StakingPlan = StakingProgress.StakingPlanName;
                calc1.SystemName = stakingPlanArgs.SystemIndex.ToString();
                // With BetNo 0, the first CalcBet after a reset numbers its bets 1, since it adds
                // one to the last BetsPlaced entry.
                calc1.BetNo = 0;
                calc1.BetId = "ResetStaking";
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(calc1);

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, $"Reset Kelly Lay Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : StartingBalance={stakingPlanArgs.StartingBalance} : Divisor={stakingPlanArgs.Divisor} : WinProbability={stakingPlanArgs.WinProbability} StakeOrLiability={stakingPlanArgs.StakeOrLiability}", "Staking");
                    NLog.Log(LogLevel.Info, calc1.ToString(), "Staking");
                }

                //reset bet result list
                var result1 = new BetResult();
                result1.InstanceName = instanceName;
                result1.StakingPlan = StakingProgress.StakingPlanName;
                result1.SystemName = stakingPlanArgs.SystemIndex.ToString();
                result1.PL = 0;
                result1.PLComm = 0;
                result1.PLCum = 0;
                // The seed result carries StartingBalance. CalcBet reads it as the balance for the
                // first stake, and CalculateResult uses it as the base for Balance, BalanceMin and
                // BalanceMax.
                result1.Balance = stakingPlanArgs.StartingBalance;
                result1.BalanceMin = stakingPlanArgs.StartingBalance;
                result1.BalanceMax = stakingPlanArgs.StartingBalance;
                result1.Wins = 0;
                result1.Losses = 0;
                result1.WinsConsec = 0;
                result1.LossesConsec = 0;
                result1.BetNo = 0;
                result1.Timestamp = DateTime.Now;
                result1.BetId = "ResetStaking";
                result1.RecoveryNextCycle = 0;
                result1.RecoveryAction = StakingAction.NOACTION;
                result1.Recovered = 0;
                result1.ToRecoverTotal = 0;
                result1.ToRecoverInCycle = 0;

                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(result1);
                // StakingStats always points at the latest result, and at this point that is the
                // seed.
                StakingProgress.StakingStats = result1;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, result1.ToString(), "Staking");
                }
            }
        }

        /// <summary>
        /// Swaps the arguments without touching the ledger, so later stakes use the new Divisor,
        /// WinProbability and StakeOrLiability against the current balance. StartingBalance has no
        /// effect here.
        /// </summary>
        public void ChangeSettings(IStakingPlanArgs args)
        {
            stakingPlanArgs = args as KellyLayStakeArgs;
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, $"ChangeSettings Kelly Lay Stake: instanceName={instanceName} : systemName=System{stakingPlanArgs.SystemIndex} : StartingBalance={stakingPlanArgs.StartingBalance} : Divisor={stakingPlanArgs.Divisor} : WinProbability={stakingPlanArgs.WinProbability} StakeOrLiability={stakingPlanArgs.StakeOrLiability}", "Staking");
            }
        }

        /// <summary>
        /// Returns one BetCalc per entry in betsToCalc, all sharing the next bet number, or else a
        /// single zero-size BetCalc explaining why nothing should be placed. betsToCalc must hold
        /// at least one entry, since First() is read.
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            var listBetCalc = new List<BetCalc>();

            //if instance has been running without the staking plan, start new list
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return listBetCalc;
            }

            // With StopAllBets set, the only output is a zero-size BetCalc labelled Stop All Bets,
            // and nothing is added to BetsPlaced.
            if (StakingProgress.StopAllBets)
            {
                BetCalc calcStop = new BetCalc();
                calcStop.InstanceName = instanceName;
                calcStop.StakingPlan = StakingProgress.StakingPlanName;
                calcStop.BaseSize = 0;
                calcStop.RecoverySize = 0;
                calcStop.BetCalcInfo = "Stop All Bets";
                listBetCalc.Add(calcStop);
                return listBetCalc;
            }

            // The last calc gives the bet number and the last result gives the balance the stakes
            // are sized from. After a reset, the seeds make both lists non-empty.
            var calcPrev = StakingProgress.BetsPlaced.LastOrDefault();
            var resultPrev = StakingProgress.BetResults.LastOrDefault();
            var firstBetToCalc = betsToCalc.First();
            // Side, Commission and AusTax come from the first bet and are applied to every bet in
            // a Dutch group. Only the price varies per bet.
            Side side = firstBetToCalc.Side;
            // Holds the smallest TotalSize over the group. Starting at double.MaxValue lets the
            // first bet always replace it.
            var minTotalSize = double.MaxValue;
            // Every bet in one call shares this number, so a Dutch group counts as one bet in the
            // ledger.
            var betNo = calcPrev.BetNo + 1;
            var lenCalcs = betsToCalc.Count;
            // Declared outside the loop so the minimum-stake message can report the Kelly amount
            // of the last bet.
            var stakeSizeLay = 0.0;

            for (int i = 0; i < lenCalcs; i++)
            {
                var singleBetCalc = new BetCalc();
                singleBetCalc.InstanceName = instanceName;
                singleBetCalc.StakingPlan = StakingProgress.StakingPlanName;
                singleBetCalc.BetId = betsToCalc[i].BetId;
                singleBetCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                if (lenCalcs > 1)
                {
                    singleBetCalc.BetCalcInfo = "OK - Dutch Bet";
                }
                else
                {
                    singleBetCalc.BetCalcInfo = "OK - Single Bet";
                }
                singleBetCalc.Side = side;
                singleBetCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                singleBetCalc.Commission = firstBetToCalc.Commission ?? 0;
                singleBetCalc.AusTax = firstBetToCalc.AusTax ?? 0;
                // Records which result's balance this stake was sized from.
                singleBetCalc.CalcBasedOn = resultPrev.BetNo;
                singleBetCalc.BetNo = betNo;
                // This plan does no loss recovery: RecoverySize here and RecoveryIfBetWins below
                // are always zero, which makes Recovered in CalculateResult zero for these bets.
                singleBetCalc.RecoverySize = 0;

                // WinProbability is given in percent, so it is turned into a fraction first.
                var winProbPercent = stakingPlanArgs.WinProbability / 100.0;
                // Kelly fraction of a lay, which wins 1 for each price − 1 risked when the runner
                // loses (1 − p) and loses it when the runner wins (p): (1 − p) − p·(price − 1),
                // scaled by the balance and divided by Divisor. Example: balance 100, price 3 and
                // WinProbability 20 give 0.8 − 0.4 = 0.4, so the amount is 40, and Divisor 2 makes
                // it 20. From a price of 1 / p up the lay is unfavourable and the result is zero
                // or negative.
                stakeSizeLay = resultPrev.Balance * ((1 - winProbPercent) - (winProbPercent * (singleBetCalc.BasePrice - 1))) / stakingPlanArgs.Divisor;
                // The match ignores case, so "liability" also selects liability mode. Any other
                // value treats the Kelly amount as the stake itself.
                if (stakingPlanArgs.StakeOrLiability.Equals("Liability", StringComparison.OrdinalIgnoreCase))
                {
                    // Liability mode reads the Kelly amount as the lay liability and converts it
                    // to a stake, since liability = stake × (price − 1). With the example above, 20
                    // / 2 gives a stake of 10.
                    singleBetCalc.BaseSize = stakeSizeLay / (singleBetCalc.BasePrice - 1);
                }
                else
                {
                    singleBetCalc.BaseSize = stakeSizeLay;
                }

                if (singleBetCalc.TotalSize < minTotalSize)
                {
                    minTotalSize = singleBetCalc.TotalSize;
                }
                singleBetCalc.RecoveryIfBetWins = 0;
                listBetCalc.Add(singleBetCalc);

                // Only bets carrying a BetId are recorded in BetsPlaced, because CalculateResult
                // finds a settled bet there by that id. Calcs without an id are returned but not
                // tracked.
                if (singleBetCalc.BetId != null)
                {
                    singleBetCalc.BetId = betsToCalc[i].BetId;
                    StakingProgress.BetsPlaced.Add(singleBetCalc);
                    if (stakingPlanArgs.RecordBets)
                        NLog.Log(LogLevel.Info, "BetPlaced: " + singleBetCalc.ToString(), "Staking");
                }
            }

            // A group whose smallest TotalSize is under 0.01 is replaced by a single zero-size
            // BetCalc. Its message carries stakeSizeLay, the last bet's Kelly amount before any
            // liability conversion. For balance 100, price 6 and WinProbability 20, that amount is
            // 100 × (0.8 − 0.2 × 5) = −20.
            if (minTotalSize < 0.01)
            {
                listBetCalc.Clear();
                var calcMinReached = new BetCalc();
                calcMinReached.InstanceName = instanceName;
                calcMinReached.StakingPlan = StakingProgress.StakingPlanName;
                calcMinReached.BaseSize = 0;
                calcMinReached.RecoverySize = 0;
                calcMinReached.BetCalcInfo = $"Minimum Stake less than 0.01 - KellyLayStake Calc = {stakeSizeLay}";
                listBetCalc.Add(calcMinReached);
            }

            return listBetCalc;
        }

        /// <summary>
        /// Applies a settlement and returns its BetResult. If the first BetId already matches a
        /// result, directly or through that result's stored cleared orders, the settlement replaces
        /// that result and every later one is replayed in order, since each result's balance and
        /// counters chain from the one before.
        /// </summary>
        public async Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            BetResult betResult = new BetResult();
            // The lock covers the rebuild and the save, so no other result can be appended between
            // clearing the list and replaying it.
            using (await _mutex.LockAsync())
            {
                // Only the first cleared order's BetId is used for matching. The seed result has
                // no cleared orders, hence the null check.
                int index = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(o => o.BetId == clearedOrderSummaryList.First().BetId)));
                if (index > -1)
                {
                    //we need to recalculate - remove
                    List<BetResult> currentBetResults = StakingProgress.BetResults.ToList();
                    // A copy was taken before clearing, because the replay below appends to the
                    // same list the old results were read from.
                    StakingProgress.BetResults.Clear();
                    for (int i = 0; i < currentBetResults.Count; i++)
                    {
                        if (i < index)
                        {
                            StakingProgress.BetResults.Add(currentBetResults[i]);
                        }
                        else if (i == index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // The new settlement takes the matched result's place, and its return
                            // value is what the caller receives.
                            betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                        }
                        else if (i > index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // Each later result is recomputed from its stored cleared orders and
                            // commission, so its Balance and counters pick up the change. An entry
                            // whose bet is no longer in BetsPlaced returns null and drops out.
                            CalculateResult(currentBetResults[i].ClearedOrderSummaryList, currentBetResults[i].MarketCommission);
                        }
                    }
                }
                else
                {
                    //do normal calculation
                    betResult = CalculateResult(clearedOrderSummaryList, marketCommission);
                }

                // With PersistStaking set, the whole ledger is saved after every settlement,
                // replays included.
                if (stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }

            }

            return betResult;
        }

        /// <summary>
        /// Builds the next BetResult from a settled group and appends it, chaining P/L, balance and
        /// counters from the last result. Returns null and adds nothing when the first order's
        /// BetId has no entry in BetsPlaced.
        /// </summary>
        BetResult CalculateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission)
        {
            //get profit in order to work out if win or lose
            var clearedOrderProfit = clearedOrderSummaryList.Sum(o => o.Profit);
            // The first order stands for the whole group: its BetId locates the placed calc, and
            // its Side is copied to the result.
            var cosFirst = clearedOrderSummaryList.First();
            //find bet in betsplaced
            int indexCalc = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);
            if (indexCalc == -1)
            {
                //bet not found 
                return null;
            }

            double commissionAmount = 0.0;

            //Calcluate if result has commission rate and if this bet was a winning bet
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && clearedOrderProfit > 0)
            {
                // The group bears the share of the market deduction equal to its winning profit
                // over the market's WinningProfitOnly. Example: winning profit 30 out of a market
                // total of 60, with a deduction of 3, gives 30 / 60 × 3 = 1.5.
                commissionAmount = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit) / marketCommission.WinningProfitOnly * marketCommission.TotalDeductionAmount;
            }

            //calc result object
            var resultPrev = StakingProgress.BetResults.LastOrDefault();
            BetResult betResult = new BetResult();

            //set mkt total commision
            betResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            betResult.MarketCommission = marketCommission;

            betResult.InstanceName = instanceName;
            betResult.StakingPlan = StakingProgress.StakingPlanName;
            betResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            // BetNo comes from the placed calc, so all bets of a Dutch group report the same
            // number.
            betResult.BetNo = StakingProgress.BetsPlaced[indexCalc].BetNo;
            betResult.Side = cosFirst.Side;
            betResult.BetsInResult = clearedOrderSummaryList.Count;
            // Bet id, matched price and matched size are filled only for a single bet. A group
            // result leaves them unset.
            if (betResult.BetsInResult == 1)
            {
                betResult.BetId = clearedOrderSummaryList[0].BetId;
                betResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                betResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }

            betResult.PL = clearedOrderProfit;
            // Result is L only for a net loss. A zero net profit is marked W, although the
            // counters below treat it separately.
            if (clearedOrderProfit < 0)
            {
                betResult.Result = "L";
            }
            else
            {
                betResult.Result = "W";
            }
            // PLComm is the profit after commission, and both the cumulative P/L and the balance
            // grow by it from the previous result. The new balance is what CalcBet sizes the next
            // stakes from.
            betResult.PLComm = clearedOrderProfit - commissionAmount;
            betResult.PLCum = resultPrev.PLCum + betResult.PLComm;
            betResult.Balance = resultPrev.Balance + betResult.PLComm;
            // Because this runs for every result, replayed ones included, the wallet ends at the
            // last replayed balance.
            UpdateAndSaveSimWalletAction(stakingPlanArgs.SystemIndex, betResult.Balance);

            // BalanceMin and BalanceMax carry running extremes from the seed's StartingBalance
            // onward.
            if (betResult.Balance < resultPrev.BalanceMin)
            {
                betResult.BalanceMin = betResult.Balance;
            }
            else
            {
                betResult.BalanceMin = resultPrev.BalanceMin;
            }
            if (betResult.Balance > resultPrev.BalanceMax)
            {
                betResult.BalanceMax = betResult.Balance;
            }
            else
            {
                betResult.BalanceMax = resultPrev.BalanceMax;
            }

            //if this bet is a win
            if (clearedOrderProfit > 0)
            {
                // A win adds to total and consecutive wins and breaks the losing streak.
                betResult.Wins = resultPrev.Wins + 1;
                betResult.Losses = resultPrev.Losses;
                betResult.WinsConsec = resultPrev.WinsConsec + 1;
                betResult.LossesConsec = 0;

                //if stop all is pushed, stop recover bets also
                if (!StakingProgress.StopAllBets)
                {
                    // While StopAllBets is set, RecoveryAction keeps whatever value a new
                    // BetResult starts with.
                    betResult.RecoveryAction = StakingAction.NOACTION;
                }

                //Calculate Recovered if bet is successfull recovery
                betResult.Recovered = (StakingProgress.BetsPlaced[indexCalc].RecoverySize / StakingProgress.BetsPlaced[indexCalc].TotalSize) * betResult.PLComm;

            }
            //if this bet is a loss
            else if (clearedOrderProfit < 0)
            {
                // A loss adds to total and consecutive losses and breaks the winning streak.
                betResult.Wins = resultPrev.Wins;
                betResult.Losses = resultPrev.Losses + 1;
                betResult.WinsConsec = 0;
                betResult.LossesConsec = resultPrev.LossesConsec + 1;
            }
            //if this bet is a void
            else
            {
                // A zero net profit leaves every counter as it was.
                betResult.Wins = resultPrev.Wins;
                betResult.Losses = resultPrev.Losses;
                betResult.WinsConsec = resultPrev.WinsConsec;
                betResult.LossesConsec = resultPrev.LossesConsec;

                betResult.Recovered = 0;
            }

            betResult.Timestamp = DateTime.Now;
            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, betResult.ToString(), "Staking");
            }
            // Appending makes this the result that the next stake and the next settlement chain
            // from.
            StakingProgress.BetResults.Add(betResult);
            StakingProgress.StakingStats = betResult;

            return betResult;
        }

        /// <summary>
        /// Toggles logging on the current arguments, so ResetStaking or ChangeSettings must have
        /// set them first.
        /// </summary>
        public void RecordBets(bool recordbets)
        {
            stakingPlanArgs.RecordBets = recordbets;
        }
    }

    /// <summary>
    /// Settings for KellyLayStake, passed to ResetStaking and ChangeSettings.
    /// </summary>
    public class KellyLayStakeArgs : IStakingPlanArgs
    {
        /// <summary>
        /// Keys the stored progress and fills SystemName on every calc and result.
        /// </summary>
        public int SystemIndex { get; set; }
        /// <summary>
        /// Used only when a fresh ledger is seeded.
        /// </summary>
        public double StartingBalance { get; set; }
        /// <summary>
        /// Divides the full Kelly amount, so 2 halves every stake.
        /// </summary>
        public double Divisor { get; set; }
        /// <summary>
        /// Percent chance of the runner winning, divided by 100 before use.
        /// </summary>
        public double WinProbability { get; set; }
        /// <summary>
        /// "Liability", in any letter case, makes the Kelly amount the lay liability; any other
        /// value makes it the stake.
        /// </summary>
        public string StakeOrLiability { get; set; }
        /// <summary>
        /// Controls the Staking log entries. The recalculation notices in UpdateResult are logged
        /// regardless.
        /// </summary>
        public bool RecordBets { get; set; }
        /// <summary>
        /// When true, UpdateResult saves the ledger after each settlement.
        /// </summary>
        public bool PersistStaking { get; set; }
    }
}
