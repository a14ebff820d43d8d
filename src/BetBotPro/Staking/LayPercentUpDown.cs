/*
 * Sizes lay stakes as a fixed percentage of a starting balance, stepped up or down after each
 * settled result, and keeps a running ledger of placed bets and results. ResetStaking must run
 * first: it loads saved progress or seeds it with a bet-0 placeholder BetCalc and BetResult, which
 * CalcBet and CalculateResult then read as the latest entries. CalcBet appends accepted calcs to
 * BetsPlaced. UpdateResult matches cleared orders back to those calcs by BetId and appends a new
 * BetResult. If a result for that bet already exists, UpdateResult rebuilds the ledger from that
 * point by replaying the later results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;

namespace BetBotPro.Staking
{
    public class LayPercentUpDown : IStakingPlan
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of this class, and UpdateResult calls
        /// for different systems wait on each other too.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// Called by CalculateResult with the system index and the new balance on every
        /// calculation, replays included. It is invoked without a null check, so it must be set
        /// before any result is processed.
        /// </summary>
        public Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        private string instanceName { get; set; }

        /// <summary>
        /// The last entry of BetsPlaced and the last entry of BetResults together decide the next
        /// stake and the next balance.
        /// </summary>
        public StakingProgress StakingProgress { get; set; }

        private StakingProgressDbTools stakingProgressDbTools { get; set; }

        private LayPercentUpDownArgs stakingPlanArgs { get; set; }

        public LayPercentUpDown(string instance)
        {
            instanceName = instance;
            stakingProgressDbTools = new StakingProgressDbTools(instanceName);
        }


        public void ResetStaking(
           IStakingPlanArgs args,
           bool clearHistory)
        {
            // The `as` cast gives null for any other args type, and the member accesses below
            // would then throw, so callers must pass LayPercentUpDownArgs.
            stakingPlanArgs = args as LayPercentUpDownArgs;

            if (clearHistory)
            {
                // Removes the saved progress for this system before it is reloaded below.
                stakingProgressDbTools.Delete(stakingPlanArgs.SystemIndex);
            }

            StakingProgress = stakingProgressDbTools.Load(stakingPlanArgs.SystemIndex);

            // A record under another plan's name is discarded and reseeded. A record under this
            // name keeps its history and resumes from its last entries.
            if (StakingProgress.StakingPlanName != "LayPercentUpDown")
            {
                StakingProgress = new StakingProgress();

                StakingProgress.StakingPlanName = "LayPercentUpDown";

                // BetNo 0 makes CalcBet number the first real bet 1, and its zero-numbered result
                // makes CalcBet pick the plain base stake.
                BetCalc _betCalc = new BetCalc()
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    SystemName = stakingPlanArgs.SystemIndex.ToString(),
                    BetNo = 0,
                    BetId = "ResetStaking"
                };
                StakingProgress.BetsPlaced = new List<BetCalc>();
                StakingProgress.BetsPlaced.Add(_betCalc);
                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, string.Format("Reset {0}: instanceName={1} : systemName=System{2} : startingBalance={3} : stakePercent={4} : ifBetWins={5} : ifBetLoses={6}",
                        "LayPercentUpDown",
                        instanceName,
                        stakingPlanArgs.SystemIndex,
                        stakingPlanArgs.StartingBalance,
                        stakingPlanArgs.StakePercent,
                        stakingPlanArgs.IfBetWins,
                        stakingPlanArgs.IfBetLoses),
                    "Staking");

                    NLog.Log(LogLevel.Info, _betCalc.ToString(), "Staking");
                }

                // The seed result carries the starting balance, so the first real result adds its
                // PL to StartingBalance, and min and max are tracked from there.
                BetResult _betResult = new BetResult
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
                StakingProgress.BetResults = new List<BetResult>();
                StakingProgress.BetResults.Add(_betResult);
                StakingProgress.StakingStats = _betResult;

                if (stakingPlanArgs.RecordBets)
                {
                    NLog.Log(LogLevel.Info, _betResult.ToString(), "Staking");
                }
            }
        }

        public void ChangeSettings(IStakingPlanArgs args)
        {
            // Only the arguments are replaced and StakingProgress is left alone, so a new
            // StakePercent applies from the next CalcBet while balance and history continue.
            stakingPlanArgs = args as LayPercentUpDownArgs;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, string.Format("ChangeSettings {0}: instanceName={1} : systemName=System{2} : startingBalance={3} : stakePercent={4} : ifBetWins={5} : ifBetLoses={6}",
                    "LayPercentUpDown",
                    instanceName,
                    stakingPlanArgs.SystemIndex,
                    stakingPlanArgs.StartingBalance,
                    stakingPlanArgs.StakePercent,
                    stakingPlanArgs.IfBetWins,
                    stakingPlanArgs.IfBetLoses),
                "Staking");
            }
        }

        /// <summary>
        /// Returns one BetCalc per requested bet, all with the same stake, or a single zero-size
        /// info entry when betting is stopped or the stake is below 0.01. Side, commission and tax
        /// come from the first bet for every leg, and an empty list throws at First().
        /// </summary>
        public List<BetCalc> CalcBet(List<BetToPlace> betsToCalc)
        {
            List<BetCalc> _betCalcList = new List<BetCalc>();

            // Without a prior ResetStaking these lists are unset, and an empty list is returned
            // instead of a stake.
            if (StakingProgress.BetsPlaced == null || StakingProgress.BetResults == null)
            {
                return _betCalcList;
            }

            if (StakingProgress.StopAllBets)
            {
                BetCalc _betCalc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    BaseSize = 0,
                    RecoverySize = 0,
                    BetCalcInfo = "Stop All Bets",
                };

                _betCalcList.Add(_betCalc);
                return _betCalcList;
            }

            // The last placed bet may not be settled yet. The stake is stepped from the latest
            // placed BaseSize, but the direction comes from the latest settled result.
            BetCalc _cb = StakingProgress.BetsPlaced.LastOrDefault();
            BetResult lr = StakingProgress.BetResults.LastOrDefault();

            BetToPlace bfirst = betsToCalc.First();
            Models.Betfair.Methods.Side side = bfirst.Side;
            double smallestBetSize = double.MaxValue;
            // Every leg in this call gets the same BetNo, so a dutch group counts as one bet.
            int _nextBetNo = _cb.BetNo + 1;

            int numBetsInBetList = betsToCalc.Count;
            for (int i = 0; i < numBetsInBetList; i++)
            {
                BetCalc _betCalc = new BetCalc();
                _betCalc.InstanceName = instanceName;
                _betCalc.StakingPlan = StakingProgress.StakingPlanName;
                _betCalc.BetId = betsToCalc[i].BetId;
                _betCalc.SystemName = stakingPlanArgs.SystemIndex.ToString();
                if(numBetsInBetList > 1)
                {
                    _betCalc.BetCalcInfo = "OK - Dutch Bet";
                }
                else
                {
                    _betCalc.BetCalcInfo = "OK - Single Bet";
                }
                _betCalc.Side = side;
                _betCalc.BasePrice = betsToCalc[i].PriceForStakingCalcs;
                _betCalc.Commission = bfirst.Commission ?? 0;
                _betCalc.AusTax = bfirst.AusTax ?? 0;
                _betCalc.CalcBasedOn = lr.BetNo;
                _betCalc.BetNo = _nextBetNo;
                // The base is taken from StartingBalance, not the current balance, so it stays
                // fixed: 1000 × (2 / 100) = 20.
                double percSize = stakingPlanArgs.StartingBalance * (stakingPlanArgs.StakePercent / 100);
                double betSize = 0;

                // With base 20, IfBetLoses 50 and IfBetWins 25: a loss at 20 gives 20 + 20 × 0.5 =
                // 30, and a win at 30 gives 30 + 20 × 0.25 = 35. A win only changes the stake when
                // the last stake is more than 0.001 above the base; otherwise it holds. A void
                // result (PL of exactly 0) also holds the stake.
                if (lr.BetNo == 0)
                {
                    // first time; no previous results
                    betSize = percSize;
                }
                else if (lr.PL > 0)
                {
                    // last bet won, go the percentage UP
                    if ((_cb.BaseSize - percSize) > 0.001)
                    {
                        // last stake was above the base percentage stake
                        betSize = _cb.BaseSize + (percSize * (stakingPlanArgs.IfBetWins / 100));
                    }
                    else
                    {
                        // we've been doing the minimum
                        betSize = _cb.BaseSize;
                    }
                }
                else if (lr.PL < 0)
                {
                    // last bet lost, go the percentage DOWN
                    betSize = _cb.BaseSize + (percSize * (stakingPlanArgs.IfBetLoses / 100));
                }
                else
                {
                    // last bet was void
                    betSize = _cb.BaseSize;
                }

                // Commission and tax do not change the size here: either way the stepped size
                // becomes the base and the recovery is zero.
                if (_betCalc.Commission > 0 || _betCalc.AusTax > 0)
                {
                    _betCalc.BaseSize = betSize;
                    _betCalc.RecoverySize = 0;
                }
                else
                {
                    _betCalc.BaseSize = betSize;
                    _betCalc.RecoverySize = 0;
                }
                
                // Keeps the smallest TotalSize in the list for the minimum-stake check after the
                // loop.
                if (_betCalc.TotalSize < smallestBetSize)
                {
                    smallestBetSize = _betCalc.TotalSize;
                }

                _betCalc.RecoveryIfBetWins = 0;

                _betCalcList.Add(_betCalc);

                // Only calcs with a BetId go into BetsPlaced, which is the list CalculateResult
                // searches to settle cleared orders; calcs without an id are returned but not
                // recorded.
                if (_betCalc.BetId != null)
                {
                    // bet was accepted
                    _betCalc.BetId = betsToCalc[i].BetId;
                    StakingProgress.BetsPlaced.Add(_betCalc);
                    if (stakingPlanArgs.RecordBets)
                    {
                        NLog.Log(LogLevel.Info, "BetPlaced: " + _betCalc.ToString(), "Staking");
                    }
                }
            }

            if (smallestBetSize < 0.01)
            {
                // One leg below 0.01 replaces the whole returned list with a single zero-size info
                // entry.
                _betCalcList.Clear();
                BetCalc _betCalc = new BetCalc
                {
                    InstanceName = instanceName,
                    StakingPlan = StakingProgress.StakingPlanName,
                    BaseSize = 0,
                    RecoverySize = 0,
                    BetCalcInfo = "Minimum Stake less than 0.01",
                };

                _betCalcList.Add(_betCalc);
            }

            return _betCalcList;
        }

        /// <summary>
        /// Settles one bet or dutch group, found by the BetId of its first cleared order, while
        /// holding the shared lock. Returns the new result, or null when that bet was never
        /// recorded in BetsPlaced.
        /// </summary>
        public async Task<BetResult> UpdateResult(
            List<ClearedOrderSummary> clearedOrderSummaryList,
            CalculateMarketCommission marketCommission
        )
        {
            BetResult _newBetResult = new BetResult();

            using (await _mutex.LockAsync())
            {
                // A match means this bet, or one of its cleared orders, has already been settled
                // once, so this call is a resettlement.
                var index = StakingProgress.BetResults.FindIndex(p => p.BetId == clearedOrderSummaryList.First().BetId
                    || (p.ClearedOrderSummaryList != null && p.ClearedOrderSummaryList.Any(o => o.BetId == clearedOrderSummaryList.First().BetId)));

                if (index > -1)
                {
                    // The copy is cleared and rebuilt because CalculateResult chains from the last
                    // entry of BetResults. For example, with [reset, A, B] and a correction for A,
                    // reset is kept, A is recomputed from the new orders, and B is replayed on top
                    // of the new A, so cumulative PL, balance and counters stay consistent.
                    List<BetResult> _br = StakingProgress.BetResults.ToList();
                    StakingProgress.BetResults.Clear();
                    for (int i = 0; i < _br.Count; i++)
                    {
                        if (i < index)
                        {
                            StakingProgress.BetResults.Add(_br[i]);
                        }
                        else if (i == index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            _newBetResult = CalculateResult(
                                clearedOrderSummaryList,
                                marketCommission
                                );
                        }
                        else if (i > index)
                        {
                            NLog.Log(LogLevel.Info, "Recalculating Staking Plan...", "Staking");
                            // Replays a later result from the orders and commission it stored,
                            // appending a fresh entry in place of the old one.
                            CalculateResult(
                                _br[i].ClearedOrderSummaryList,
                                _br[i].MarketCommission
                            );
                        }
                    }
                }
                else
                {
                    _newBetResult = CalculateResult(
                        clearedOrderSummaryList,
                        marketCommission
                    );
                }

                // Saving happens inside the lock, after any replay, so the stored ledger is always
                // the finished one.
                if (stakingPlanArgs.PersistStaking)
                {
                    stakingProgressDbTools.Save(stakingPlanArgs.SystemIndex, StakingProgress);
                }
            }

            return _newBetResult;
        }

        /// <summary>
        /// Appends and returns a result built from the previous result plus this settlement's
        /// profit. Returns null and appends nothing when the first order's BetId is not among the
        /// placed bets.
        /// </summary>
        private BetResult CalculateResult(
            List<ClearedOrderSummary> clearedOrderSummaryList,
            CalculateMarketCommission marketCommission
        )
        {
            double _pl = clearedOrderSummaryList.Sum(o => o.Profit);
            ClearedOrderSummary cosFirst = clearedOrderSummaryList.First();

            // find betno
            var index = StakingProgress.BetsPlaced.FindIndex(p => p.BetId == cosFirst.BetId);

            if (index == -1)
            {
                return null;
            }

            double _commission = 0;
            // Commission is spread in proportion to this settlement's winning profit. For example,
            // winnings of 40 out of WinningProfitOnly 80 with a deduction of 4 gives 40 / 80 × 4 =
            // 2. It is charged only when the net PL is positive.
            if (marketCommission.CommissionActive && marketCommission.TotalDeductionAmount > 0 && _pl > 0)
            {
                _commission = clearedOrderSummaryList.Where(x => x.Profit > 0).Sum(o => o.Profit)
                    / marketCommission.WinningProfitOnly
                    * marketCommission.TotalDeductionAmount;
            }

            // The ResetStaking seed entry means there is at least one earlier result to chain
            // from.
            BetResult lastResult = StakingProgress.BetResults.LastOrDefault();

            BetResult _newBetResult = new BetResult();
            _newBetResult.ClearedOrderSummaryList = clearedOrderSummaryList;
            _newBetResult.MarketCommission = marketCommission;

            _newBetResult.InstanceName = instanceName;
            _newBetResult.StakingPlan = StakingProgress.StakingPlanName;
            _newBetResult.SystemName = stakingPlanArgs.SystemIndex.ToString();
            // The bet number comes from the placed calc, so every leg of a dutch group settles
            // under one BetNo.
            _newBetResult.BetNo = StakingProgress.BetsPlaced[index].BetNo;
            _newBetResult.Side = cosFirst.Side;
            _newBetResult.BetsInResult = clearedOrderSummaryList.Count;
            // Price, size and BetId are filled only for a single bet; a multi-leg result leaves
            // them at their defaults.
            if (_newBetResult.BetsInResult == 1)
            {
                _newBetResult.BetId = clearedOrderSummaryList[0].BetId;
                _newBetResult.MatchedPrice = clearedOrderSummaryList[0].PriceMatched;
                _newBetResult.MatchedSize = clearedOrderSummaryList[0].SizeSettled;
            }
            _newBetResult.PL = _pl;
            // A PL of exactly 0 is labelled "W" here, though the counters below treat it as void.
            _newBetResult.Result = _pl < 0 ? "L" : "W";
            _newBetResult.PLComm = _pl - _commission;
            _newBetResult.PLCum = lastResult.PLCum + _newBetResult.PLComm;
            _newBetResult.Balance = lastResult.Balance + _newBetResult.PLComm;
            UpdateAndSaveSimWalletAction.Invoke(stakingPlanArgs.SystemIndex, _newBetResult.Balance);
            _newBetResult.BalanceMin = _newBetResult.Balance < lastResult.BalanceMin ? _newBetResult.Balance : lastResult.BalanceMin;
            _newBetResult.BalanceMax = _newBetResult.Balance > lastResult.BalanceMax ? _newBetResult.Balance : lastResult.BalanceMax;
            if (_pl > 0)
            {
                // we won
                _newBetResult.Wins = lastResult.Wins + 1;
                _newBetResult.Losses = lastResult.Losses;
                _newBetResult.WinsConsec = lastResult.WinsConsec + 1;
                _newBetResult.LossesConsec = 0;
                if(!StakingProgress.StopAllBets) { _newBetResult.RecoveryAction = StakingAction.NOACTION; }
                // CalcBet always sets RecoverySize to 0, so for its bets with a non-zero TotalSize
                // this share is 0.
                _newBetResult.Recovered = (StakingProgress.BetsPlaced[index].RecoverySize / StakingProgress.BetsPlaced[index].TotalSize * _newBetResult.PLComm);
            }
            else if (_pl < 0)
            {
                // we lost
                _newBetResult.Wins = lastResult.Wins;
                _newBetResult.Losses = lastResult.Losses + 1;
                _newBetResult.WinsConsec = 0;
                _newBetResult.LossesConsec = lastResult.LossesConsec + 1;
            }
            else
            {
                // void
                _newBetResult.Wins = lastResult.Wins;
                _newBetResult.Losses = lastResult.Losses;
                _newBetResult.WinsConsec = lastResult.WinsConsec;
                _newBetResult.LossesConsec = lastResult.LossesConsec;
                _newBetResult.Recovered = 0;
            }
            _newBetResult.Timestamp = DateTime.Now;

            if (stakingPlanArgs.RecordBets)
            {
                NLog.Log(LogLevel.Info, _newBetResult.ToString(), "Staking");
            }

            // Once appended, this becomes the last result that the next CalcBet and
            // CalculateResult read.
            StakingProgress.BetResults.Add(_newBetResult);
            StakingProgress.StakingStats = _newBetResult;

            return _newBetResult;
        }

        public void RecordBets(bool recordbets)
        {
            // Changes logging only, without logging a settings change or touching any other
            // argument.
            stakingPlanArgs.RecordBets = recordbets;
        }
    }
}
