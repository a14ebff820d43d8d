/*
 * Runs the periodic timer handlers of the streaming model. On each main tick it drops snapshots
 * and unsettled bets for markets no longer in UKMarkets. It then moves finished orders out of the
 * live order set and works out the seconds until the next event, schedules a background race
 * status check and fills in each system's starting-balance and target text. It ends by pushing a
 * ModelStats snapshot to the view model and requesting catalogue refreshes for markets starting
 * within five minutes. A keep-alive handler picks its next interval from whether KeepAlive
 * succeeded, and a stream health handler calls ReSubscribe, backing off after repeated failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Betfair.ESAClient.Cache;
using Betfair.ESAClient.Protocol;
using Betfair.ESASwagger.Model;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using NLog;

namespace BetBotPro.Models.Betfair
{
    public partial class BetfairStreamingModel : IBaseModel
    {
        private void OnMainTimer(Object sender, EventArgs e)
        {
            try
            {
                // Stopping the timer first stops ticks from overlapping while this pass runs, and
                // means the next interval counts from the end of the pass; the finally block
                // starts it again.
                mainTimer.Stop();

                timeResponseMain.Reset();
                timeResponseMain.Start();

                DateTime timeNow = DateTime.UtcNow;

                TimeSpan ts = timeNow.Subtract(prevTickTime);
                double msPassed = ts.TotalMilliseconds;

                // The current time is stored so that the next tick measures its gap from this
                // tick.
                prevTickTime = timeNow;

                // ToArray takes a snapshot, so entries can be removed from the dictionaries inside
                // these loops without breaking the enumeration.
                foreach (KeyValuePair<string, MarketSnap> snapPair in MarketSnapDict.ToArray())
                {
                    string marketId = snapPair.Key;

                    Tuple<MarketCatalogue, bool> ukRefMarket;

                    // A snapshot whose market is no longer in UKMarkets is dropped, along with the
                    // unsettled bets of any orders in that market; the orders themselves stay in
                    // OrdersByBetId.
                    if (!UKMarkets.TryGetValue(marketId, out ukRefMarket))
                    {
                        MarketSnap snapRemoved;
                        MarketSnapDict.TryRemove(marketId, out snapRemoved);

                        foreach (string betId in OrdersByBetId.ToArray().Where(ord => ord.Value.MarketId == marketId).Select(ord => ord.Key).ToList())
                        {
                            BetToPlace betNotSettled;

                            BetsNotSettledDict.TryRemove(betId, out betNotSettled);
                        }
                    }
                }

                foreach (KeyValuePair<string, Order> order in OrdersByBetId.ToArray())
                {
                    // An order counts as finished when Sr and Sm are both present and below 0.01
                    // and at least one of Sc, Sl or Sv is positive; a null Sr or Sm keeps it live.
                    if (order.Value.Sr != null && order.Value.Sr < 0.01 && order.Value.Sm != null && order.Value.Sm < 0.01 &&
                        (order.Value.Sc > 0.0 || order.Value.Sl > 0.0 || order.Value.Sv > 0.0))
                    {
                        BetToPlace betNotSettled;

                        if (BetsNotSettledDict.TryRemove(order.Key, out betNotSettled))
                        {
                            // Only bets that were still unsettled are moved, and AddOrUpdate
                            // replaces any earlier entry with the same bet id rather than failing.
                            BetsCancelledVoidedLapsedDict.AddOrUpdate(betNotSettled.BetId, betNotSettled, (key, existingVal) => { return betNotSettled; });
                        }

                        Order removedOrder;

                        // The order leaves OrdersByBetId whether or not a matching unsettled bet
                        // was found, so it is not checked again on later ticks.
                        OrdersByBetId.TryRemove(order.Key, out removedOrder);

                    }
                }

                double timeToNextEvent = 0;


                DateTime nextEventTime = DateTime.MaxValue;

                DateTime nextFiveMinTimeToUpdate = DateTime.MaxValue;

                if (UKMarkets.Count > 0)
                {
                    //if next event needs update
                    if (UKMarkets.ToArray().Where(market => todaysEvents.Contains(market.Value.Item1.Event.Id)).OrderBy(mark => mark.Value.Item1.ActualMarketStartTime).FirstOrDefault().Key != null)
                    {
                        nextEventTime = UKMarkets.ToArray().Where(market => todaysEvents.Contains(market.Value.Item1.Event.Id)).OrderBy(mark => mark.Value.Item1.ActualMarketStartTime).FirstOrDefault().Value.Item1.ActualMarketStartTime;
                    }

                    if (!marketCatRequestsInProgress)
                    {
                        // With at least one market present, LastOrDefault picks the market with
                        // the latest start time.
                        var lastMarket = UKMarkets.ToArray().OrderBy(mark => mark.Value.Item1.ActualMarketStartTime).LastOrDefault();

                        string marketId = lastMarket.Value.Item1.MarketId;

                        // If that latest market already has a closed snapshot, LastMarketClosed
                        // becomes the current time; otherwise it is that market's scheduled start
                        // time.
                        if (ClosedMarketSnapDict.TryGetValue(marketId, out var closedMarketSnap))
                        {
                            LastMarketClosed = DateTime.UtcNow;
                        }
                        else
                        {
                            LastMarketClosed = lastMarket.Value.Item1.ActualMarketStartTime;
                        }
                    }
                }

                // nextFiveMinTimeToUpdate keeps MaxValue throughout this method, so a found event
                // time always takes the first branch. If no event was found, both values are
                // MaxValue and the else branch runs, where the MaxValue check leaves
                // timeToNextEvent at 0. A past start time also leaves it at 0.
                if (nextEventTime < nextFiveMinTimeToUpdate)
                {
                    if (nextEventTime != DateTime.MaxValue && nextEventTime > timeNow)
                    {
                        timeToNextEvent = nextEventTime.Subtract(timeNow).TotalSeconds;
                    }
                }
                else
                {
                    if (nextFiveMinTimeToUpdate != DateTime.MaxValue && nextFiveMinTimeToUpdate > timeNow)
                    {
                        timeToNextEvent = nextFiveMinTimeToUpdate.Subtract(timeNow).TotalSeconds;
                    }
                }

                if (ConditionsDict != null && ConditionsDict.Count > 0)
                {
                    //check markets exist, if not remove from dict

                    foreach (KeyValuePair<string, SystemConditionsMonitor> cond in ConditionsDict.ToArray())
                    {
                        // A condition is removed when its market has no live snapshot or its
                        // system has no settings; if both checks fail, the second TryRemove finds
                        // nothing and does nothing.
                        if (!MarketSnapDict.TryGetValue(cond.Value.MarketId, out _))
                        {
                            SystemConditionsMonitor removedCondition;
                            ConditionsDict.TryRemove(cond.Value.UniqueId, out removedCondition);
                        }

                        if (!SystemSettingsDict.TryGetValue(cond.Value.System, out _))
                        {
                            SystemConditionsMonitor removedCondition;
                            ConditionsDict.TryRemove(cond.Value.UniqueId, out removedCondition);
                        }
                    }
                }

                // The race status check is fired on a background task without being awaited, and
                // the next check time is set before it starts. The fast or slow gap is chosen by
                // nextRaceStatusUseFast.
                if (timeNow >= nextRaceStatus)//next race status
                {
                    if (nextRaceStatusUseFast)
                    {
                        nextRaceStatus = timeNow.AddSeconds(nextRaceStatusFastSeconds);
                    }
                    else
                    {
                        nextRaceStatus = timeNow.AddSeconds(nextRaceStatusSlowSeconds);
                    }

                    Task.Run(RaceStatus);
                }

                int lastTrapStallWinnerNumber = 0;

                if (WinningTrapStallNumbersDict.Count > 0)
                {
                    // The winner with the latest TimeStamp supplies the trap or stall number
                    // shown; it stays 0 when the dictionary is empty.
                    WinningTrapStall winner = WinningTrapStallNumbersDict.ToArray().OrderByDescending(win => win.Value.TimeStamp).Select(win => win.Value).FirstOrDefault();

                    if (winner != null)
                        lastTrapStallWinnerNumber = winner.TrapStall;
                }


                // The stopwatch stops here, so RunTime in the stats covers the work above but not
                // the balance targets or the view model update below.
                timeResponseMain.Stop();

                // The connection is reported as up only when cleared orders succeeded and a client
                // cache exists whose status is neither DISCONNECTED nor NONE.
                if (!connectionClearedOrdersUKOK || ClientCache == null || ClientCache.Status == ConnectionStatus.DISCONNECTED || ClientCache.Status == ConnectionStatus.NONE)
                {
                    connectionUKOK = false;
                }
                else
                {
                    connectionUKOK = true;
                }

                if (SystemSettingsDict != null && SystemSettingsDict.Count > 0)
                {
                    foreach (ControlSettings settings in SystemSettingsDict.ToArray().Select(set => set.Value).ToList())
                    {
                        ControlSettings currentSettings;

                        // Settings are looked up again by system name, so a system removed since
                        // the snapshot was taken is skipped.
                        if (SystemSettingsDict.TryGetValue(settings.SystemName, out currentSettings))
                        {
                            //targetBalance
                            TargetBalance targetBalance;

                            // A new TargetBalance is stored on first sight of a system; its fields
                            // start null and are filled once below, then kept for later ticks.
                            if (!TargetBalanceDict.TryGetValue(settings.SystemName, out targetBalance))
                            {
                                targetBalance = new TargetBalance();
                                TargetBalanceDict.AddOrUpdate(settings.SystemName, targetBalance, (key, existingVal) => { return targetBalance; });
                            }

                            if (IsBettingLive)
                            {
                                // When live, the session start is the account's total balance
                                // rounded to two decimals and is set only once.
                                if (targetBalance.SessionStartingBalance == null)
                                {
                                    targetBalance.SessionStartingBalance = Math.Round(User.TotalBalance, 2);
                                }

                                if (targetBalance.TargetBalanceAmount == null)
                                {
                                    targetBalance.TargetBalanceAmount = Math.Round(currentSettings.BankIncrease, 2);
                                }

                                if (targetBalance.TargetBalancePerc == null)
                                {
                                    if (currentSettings.BankPercIncrease > 0)
                                    {
                                        // For example, a starting balance of 1000 with
                                        // BankPercIncrease 10 gives balToAdd 100 and
                                        // TargetBalancePerc 1100; a percentage of 0 or less leaves
                                        // the percentage target off.
                                        double balToAdd = Math.Abs(targetBalance.SessionStartingBalance.Value * (currentSettings.BankPercIncrease / 100));

                                        targetBalance.TargetBalancePerc = Math.Round(targetBalance.SessionStartingBalance.Value + balToAdd, 2);
                                    }
                                    else
                                    {
                                        targetBalance.TargetBalancePerc = null;
                                    }
                                }
                            }
                            else
                            {
                                if (targetBalance.SessionStartingBalance == null)
                                {
                                    // When not live, the starting balance adds the cumulative
                                    // profit or loss of every system with staking stats. For
                                    // example, a balance of 500 with PLCum values 20 and -5 starts
                                    // the session at 515.
                                    double backTestOffset = 0;
                                    foreach (ControlSettings set in SystemSettingsDict.ToArray().Select(set => set.Value).ToList())
                                    {
                                        if (set.StakingPlan != null && set.StakingPlan.StakingProgress != null && set.StakingPlan.StakingProgress.StakingStats != null)
                                            backTestOffset += set.StakingPlan.StakingProgress.StakingStats.PLCum;
                                    }

                                    targetBalance.SessionStartingBalance = Math.Round(User.TotalBalance + backTestOffset, 2);
                                }

                                if (targetBalance.TargetBalanceAmount == null)
                                {
                                    targetBalance.TargetBalanceAmount = Math.Round(currentSettings.BankIncrease, 2);
                                }

                                if (targetBalance.TargetBalancePerc == null)
                                {
                                    if (currentSettings.BankPercIncrease > 0)
                                    {
                                        double balToAdd = Math.Abs(targetBalance.SessionStartingBalance.Value * (currentSettings.BankPercIncrease / 100));

                                        targetBalance.TargetBalancePerc = Math.Round(targetBalance.SessionStartingBalance.Value + balToAdd, 2);
                                    }
                                    else
                                    {
                                        targetBalance.TargetBalancePerc = null;
                                    }
                                }
                            }

                            // An amount below 0.00001 counts as off. With both targets off the
                            // text reads like "Start: 1000 Target: Off / Off", and the rest of
                            // this system's handling is skipped.
                            if (targetBalance.TargetBalanceAmount.GetValueOrDefault(0) < 0.00001)
                            {
                                if (targetBalance.TargetBalancePerc == null)
                                {
                                    currentSettings.BankIncreaseTarget = string.Format("Start: {0} Target: Off / Off", Math.Round(targetBalance.SessionStartingBalance.Value, 0));
                                    continue;
                                }
                            }

                            // Here at least one target is on, and the text shows each target
                            // rounded to whole units, or Off where it is not set. For example:
                            // "Start: 1000 Target: 50 / 1100".
                            if (targetBalance.TargetBalanceAmount.GetValueOrDefault(0) < 0.00001)
                            {
                                currentSettings.BankIncreaseTarget = string.Format("Start: {0} Target: Off / {1}", Math.Round(targetBalance.SessionStartingBalance.Value, 0), Math.Round(targetBalance.TargetBalancePerc.Value, 0));
                            }
                            else
                            {
                                if (targetBalance.TargetBalancePerc == null)
                                {
                                    currentSettings.BankIncreaseTarget = string.Format("Start: {0} Target: {1} / Off", Math.Round(targetBalance.SessionStartingBalance.Value, 0), Math.Round(targetBalance.TargetBalanceAmount.Value, 0));
                                }
                                else
                                {
                                    currentSettings.BankIncreaseTarget = string.Format("Start: {0} Target: {1} / {2}", Math.Round(targetBalance.SessionStartingBalance.Value, 0), Math.Round(targetBalance.TargetBalanceAmount.Value, 0), Math.Round(targetBalance.TargetBalancePerc.Value, 0));
                                }
                            }
                        }
                    }
                }

                // ActiveMarkets counts only snapshots whose status is Open. The balance and
                // exposure fall back to 0 when no UK account funds have been loaded yet.
                ModelStats _modelStats = new ModelStats() { RefreshRate = 0, RunTime = timeResponseMain.ElapsedMilliseconds, UKResponse = 0, AUSResponse = 0, EventsMonitored = activeEvents.Count, MarketsMonitored = UKMarkets.Count, ActiveMarkets = MarketSnapDict.ToArray().Count(snap => snap.Value.Status == MarketDefinition.StatusEnum.Open), UKBalance = User.AccFundsUK != null ? User.AccFundsUK.AvailableToBetBalance : 0, Exposure = User.AccFundsUK != null ? User.AccFundsUK.Exposure : 0, SecondsUntilNextEvent = timeToNextEvent, ConnectionUKOK = connectionUKOK, LastTrapStallWinnner = lastTrapStallWinnerNumber };

                UpdateViewModel(_modelStats);

                LastViewModelUpdate = timeNow;

                //update marketcat in last 5 mins to live prices
                DateTime timeInFiveMinutes = timeNow.AddMinutes(5);

                // Candidates are OPEN markets that start later today by UTC date and no more than
                // five minutes from now, capped at the first 40.
                List<string> nextFiveMinsMarkets = UKMarkets.ToArray().Where(mark => (mark.Value.Item1.ActualMarketStartTime.Date == DateTime.UtcNow.Date && mark.Value.Item1.ActualMarketStartTime <= timeInFiveMinutes && mark.Value.Item1.ActualMarketStartTime > DateTime.UtcNow) && mark.Value.Item1.MarketStatus.Equals("OPEN", StringComparison.OrdinalIgnoreCase)).Select(mark => mark.Value.Item1.MarketId).Take(40).ToList();

                if (nextFiveMinsMarkets.Count > 0)
                {
                    List<string> existingMarkets = _fiveMinuteMarketCatalogueUpdate.ToArray().Select(pair => pair.Key).ToList();
                    // Only markets not already recorded in _fiveMinuteMarketCatalogueUpdate are
                    // requested, so each market is refreshed at most once while it stays recorded.
                    List<string> missingMarkets = nextFiveMinsMarkets.Except(existingMarkets).ToList();

                    if (missingMarkets.Count > 0)
                    {
                        ISet<string> tempList = new HashSet<string>();
                        foreach (string market in missingMarkets)
                        {
                            _fiveMinuteMarketCatalogueUpdate.AddOrUpdate(market, market, (key, existingVal) => { return market; });

                            tempList.Add(market);

                            GetlistMarketCatalogue(BettingURLUK, tempList, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure skips the rest of the pass. The next tick still runs because of
                // finally, unless the model is being disposed.
                LogManager.GetCurrentClassLogger().Error(ex, "Logs");
            }
            finally
            {
                // The timer is restarted after both a completed and a failed pass, but not once
                // closing is set.
                if (!closing) mainTimer.Start();
            }
        }

        private void OnKeepAliveTimer(Object sender, EventArgs e)
        {
            // After a successful keep-alive the next call waits keepAliveMinutes minutes; a
            // failure retries after keepAliveSecondsRetry seconds.
            if (KeepAlive())
                keepAliveTimer.Interval = TimeSpan.FromMinutes(keepAliveMinutes);
            else
            {
                keepAliveTimer.Interval = TimeSpan.FromSeconds(keepAliveSecondsRetry);
            }
        }


        private void OnStreamHealthTimer(Object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped while the check runs and always restarted in finally, so a
                // new interval set below takes effect from that restart.
                streamHealthTimer.Stop();

                DateTime timeNow = DateTime.UtcNow;

                // No health check is made until a market subscription message and a client cache
                // both exist.
                if (_marketSubscriptionMessage != null && ClientCache != null)
                {
                    bool reconnect = false;

                    if (ClientCache.Status != ConnectionStatus.SUBSCRIBED)
                    {
                        reconnect = true;
                        connectionUKOK = false;
                    }

                    // A stream that stays subscribed but has sent no market health update for
                    // longer than the threshold is also treated as failed.
                    if ((timeNow - lastMarketHealthUpdate).TotalSeconds > _secondsToActWhenStreamHealthInTrouble)
                    {
                        //Conditions arent being updated from stream, reset REST method
                        reconnect = true;
                        connectionUKOK = false;
                    }

                    if (reconnect)
                    {
                        _streamHealthReattempts++;

                        // Each failing check adds one to the count. Once the count passes
                        // _streamHealthReattemptsUntilBackOff, checks slow to the back-off
                        // interval; for example, with a limit of 3 the fourth failure in a row
                        // switches the interval.
                        if (_streamHealthReattempts > _streamHealthReattemptsUntilBackOff)
                        {
                            streamHealthTimer.Interval = TimeSpan.FromSeconds(_streamHealthTimerIntervalSecondsBackOff);
                        }

                        ReSubscribe();
                    }
                    else
                    {
                        // One healthy check resets the failure count and returns the timer to the
                        // short interval.
                        _streamHealthReattempts = 0;
                        streamHealthTimer.Interval = TimeSpan.FromSeconds(_streamHealthTimerIntervalSecondsShort);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "Logs");
            }
            finally
            {
                streamHealthTimer.Start();
            }
        }
    }
}
