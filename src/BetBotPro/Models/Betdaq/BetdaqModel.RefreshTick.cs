/*
 * Builds one refresh tick for the Betdaq model and returns a ModelStats snapshot of timing, market
 * counts, balances and the seconds until the next start. On each tick it records the gap since the
 * previous tick, refreshes UK market books unless a catalogue request is running, and works out
 * the next start time and LastMarketClosed from UKMarkets. It then walks every market book to log
 * status, in-play and no-bet-reason events into MarketEventsDict, and syncs RaceStatusDict.
 * Finally it prunes orphaned condition monitors, picks the latest winning trap or stall, and sets
 * up each system's bank target and its display string.
 */
using System;
using System.Collections.Generic;
using NLog;
using BetBotPro.Models.Betfair.Methods;
using System.Linq;
using BetBotPro.Settings;

namespace BetBotPro.Models.Betdaq
{
    public partial class BetdaqModel : IBaseModel
    {
        /// <summary>
        /// Called once per refresh; an exception inside the try is logged and the fallback stats
        /// returned below report ConnectionUKOK as false while keeping whatever counters were set
        /// before the failure.
        /// </summary>
        private ModelStats MainMarketUpdate()
        {
            DateTime timeNow = DateTime.UtcNow;
            // Milliseconds since the previous tick started, read before prevTickTime is
            // overwritten; for example ticks at 10:00:00.000 and 10:00:00.750 give 750.
            double refresh = timeNow.Subtract(prevTickTime).TotalMilliseconds;

            // These hold zero unless a later step fills them; betManTime is reported as
            // AUSResponse but nothing in this method assigns it.
            int dbTime = 0;
            double nextEvent = 0.0;
            int betManTime = 0;
            int trapStall = 0;

            try
            {
                // The stopwatch is reset per tick so RunTime covers only this tick's work, up to
                // the Stop near the end of the try.
                timeResponseMain.Reset();
                timeResponseMain.Start();

                prevTickTime = timeNow;
                // Market books are refreshed only while no catalogue request is in flight;
                // otherwise dbTime stays zero for this tick.
                if (!marketCatRequestsInProgress)
                {
                    dbTime = UpdateMarketBookUK();
                }

                // DateTime.MaxValue marks "no upcoming time found"; the checks below turn that
                // into nextEvent of zero.
                DateTime timeNext = DateTime.MaxValue;
                DateTime timeCatNext = DateTime.MaxValue;


                if (UKMarkets.Count > 0)
                {
                    // Looks for the earliest market whose start time is still in the future; a
                    // non-null key means one was found, and its start time is then read with the
                    // same query.
                    if (UKMarkets.ToArray().Where(x => x.Value.Item1.MarketStartTime > timeNow).OrderBy(x => x.Value.Item1.MarketStartTime).FirstOrDefault().Key != null)
                    {
                        timeNext = UKMarkets.ToArray().Where(x => x.Value.Item1.MarketStartTime > timeNow).OrderBy(x => x.Value.Item1.MarketStartTime).FirstOrDefault().Value.Item1.MarketStartTime;
                    }
                    if (!marketCatRequestsInProgress)
                    {
                        // Takes the market with the latest start time; if its book is already in
                        // ClosedMarketBookDict the close time is stamped as now, otherwise its
                        // scheduled start time is used.
                        var lastSettledMarket = UKMarkets.ToArray().OrderBy(x => x.Value.Item1.MarketStartTime).LastOrDefault();
                        string marketId = lastSettledMarket.Value.Item1.MarketId;

                        if (ClosedMarketBookDict.TryGetValue(marketId, out MarketBook closeMarket))
                        {
                            LastMarketClosed = DateTime.UtcNow;
                        }
                        else
                        {
                            LastMarketClosed = lastSettledMarket.Value.Item1.MarketStartTime;
                        }
                    }
                }

                // timeCatNext is still MaxValue at this point, so when a future UK start exists
                // the first branch runs and nextEvent is its distance in seconds, e.g. a start 90
                // seconds away gives 90.0.
                if (timeNext < timeCatNext)
                {
                    if (timeNext != DateTime.MaxValue && timeNext > timeNow)
                    {
                        nextEvent = timeNext.Subtract(timeNow).TotalSeconds;
                    }
                }
                else
                {
                    if (timeCatNext != DateTime.MaxValue && timeCatNext > timeNow)
                    {
                        nextEvent = timeCatNext.Subtract(timeNow).TotalSeconds;
                    }
                }

                

                // Iterates a snapshot of the book values so concurrent changes to MarketBookDict
                // during the loop do not affect it.
                foreach (MarketBook mb in MarketBookDict.ToArray().Select(x => x.Value).ToList())
                {
                    // Finds the most recent MarketStatus event logged for this market, so a new
                    // one is written only when the status has changed or none exists.
                    MarketEvents marketStatusEvent = MarketEventsDict.ToArray().Where(x => x.Value.MarketId == mb.MarketId
                            && x.Value.EventType == "MarketStatus")
                            .OrderByDescending(x => x.Value.EventTimeStamp)
                            .Select(x => x.Value).FirstOrDefault();

                    if (marketStatusEvent == null || marketStatusEvent.EventName != mb.Status.ToString())
                    {
                        // The unique id includes the tick time, so each status change adds a new
                        // entry and leaves the earlier ones in place as a history.
                        MarketEvents mEvent = new MarketEvents
                        {
                            EventTimeStamp = timeNow,
                            EventName = mb.Status.ToString(),
                            EventType = "MarketStatus",
                            MarketId = mb.MarketId,
                            SystemName = "",
                            SystemDisplayName = "",
                            EventDetails = "",
                            UniqueId = timeNow.ToString() + mb.MarketId + mb.Status.ToString()
                        };

                        MarketEventsDict.AddOrUpdate(mEvent.UniqueId, mEvent, (key, oldValue) => mEvent);

                    }

                    // An Inplay event is written only once per market: the first tick on which the
                    // book is open and in play while no Inplay event exists yet.
                    MarketEvents inPlayEvent = MarketEventsDict.ToArray().Where(x => x.Value.MarketId == mb.MarketId
                            && x.Value.EventType == "Inplay")
                            .OrderByDescending(x => x.Value.EventTimeStamp)
                            .Select(x => x.Value).FirstOrDefault();

                    if (inPlayEvent == null
                        && mb.IsInplay
                        && mb.Status == MarketStatus.OPEN)
                    {
                        MarketEvents mEvent = new MarketEvents
                        {
                            EventTimeStamp = timeNow,
                            EventName = "INPLAY",
                            EventType = "Inplay",
                            MarketId = mb.MarketId,
                            SystemName = "",
                            SystemDisplayName = "",
                            EventDetails = "",
                            UniqueId = timeNow.ToString() + mb.MarketId + "INPLAY"
                        };

                        MarketEventsDict.AddOrUpdate(mEvent.UniqueId, mEvent, (key, oldValue) => mEvent);
                        // Marks the market in InplayMarketDict with false when it first turns in
                        // play.
                        InplayMarketDict.AddOrUpdate(mb.MarketId, false, (key, oldValue) => false);
                    }

                     // Each condition monitor on this market whose system still has settings and
                     // whose bet time window has not elapsed gets its no-bet reasons published.
                     foreach (SystemConditionsMonitor condition in ConditionsDict.ToArray().Where(x => x.Value.MarketId == mb.MarketId).Select(x => x.Value).ToList())
                    {
                        if (SystemSettingsDict.ToArray().Count(x => x.Value.SystemName == condition.System) > 0
                            && !condition.BetTimeWindowElapsed)
                        {
                            // This id has no timestamp, so there is one NoBetReasons entry per
                            // market and system, overwritten each tick with the latest reasons.
                            string uniqueId = "NoBetReasons" + mb.MarketId + condition.System;
                            MarketEvents mEvent = new MarketEvents
                            {
                                EventTimeStamp = timeNow,
                                EventName = "NOBETREASONS",
                                EventType = "NoBetReasons",
                                MarketId = mb.MarketId,
                                SystemName = condition.System,
                                SystemDisplayName = condition.SystemDisplayName.Trim(),
                                EventDetails = condition.NoBetReasons,
                                UniqueId = uniqueId
                            };

                            MarketEventsDict.AddOrUpdate(mEvent.UniqueId, mEvent, (key, oldValue) => mEvent);
                            
                        }
                    }

                    // A missing entry leaves inPlayStatus null, which counts as not in play.
                    RaceStatusDict.TryGetValue(mb.MarketId, out string inPlayStatus);
                    bool isHomeInplay = inPlayStatus == "InPlay";

                    // RaceStatusDict holds "InPlay" for in-play markets and an empty string
                    // otherwise, and is written only when the book's in-play flag disagrees with
                    // it.
                    if (mb.IsInplay != isHomeInplay)
                    {
                        string status = "";
                        if (mb.IsInplay)
                        {
                            status = "InPlay";
                        }

                        RaceStatusDict.AddOrUpdate(mb.MarketId, status, (key, oldValue) => status);
                    }
                }

                if (ConditionsDict != null && ConditionsDict.Count > 0)
                {
                    // Removes condition monitors whose market book or system settings are gone;
                    // removal goes by the monitor's own UniqueId, and the second TryRemove simply
                    // fails if the first already removed it.
                    foreach (KeyValuePair<string, SystemConditionsMonitor> condition in ConditionsDict.ToArray())
                    {
                        if (!MarketBookDict.TryGetValue(condition.Value.MarketId, out MarketBook marketBook))
                        {
                            ConditionsDict.TryRemove(condition.Value.UniqueId, out SystemConditionsMonitor bet);
                        }

                        if (!SystemSettingsDict.TryGetValue(condition.Value.System, out ControlSettings setting))
                        {
                            ConditionsDict.TryRemove(condition.Value.UniqueId, out SystemConditionsMonitor bsp);
                        }
                    }
                }

                if (WinningTrapStallNumbersDict.Count > 0)
                {
                    // Reports the trap or stall number from the newest entry by timestamp;
                    // trapStall stays zero when the dictionary is empty.
                    WinningTrapStall stall = WinningTrapStallNumbersDict.ToArray().OrderByDescending(x => x.Value.TimeStamp).Select(x => x.Value).FirstOrDefault();
                    if (stall != null)
                    {
                        trapStall = stall.TrapStall;
                    }
                }

                if(SystemSettingsDict != null && SystemSettingsDict.Count > 0)
                {
                    foreach(ControlSettings system in SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
                    {
                        if (SystemSettingsDict.TryGetValue(system.SystemName, out ControlSettings controlSetting))
                        {
                            // Creates and stores an empty TargetBalance the first time a system is
                            // seen; its null fields are filled below only once and then kept for
                            // the session.
                            if (!TargetBalanceDict.TryGetValue(system.SystemName, out TargetBalance targetBalance))
                            {
                                targetBalance = new TargetBalance();
                                TargetBalanceDict.AddOrUpdate(system.SystemName, targetBalance, (key, oldValue) => targetBalance);
                            }

                            // With live betting the session start is the current total balance;
                            // otherwise the branch below adds every system's cumulative staking
                            // P/L to it.
                            if (IsBettingLive)
                            {
                                if (targetBalance.SessionStartingBalance == null)
                                {
                                    targetBalance.SessionStartingBalance = Math.Round(User.TotalBalance, 2);
                                }

                                if (targetBalance.TargetBalanceAmount == null)
                                {
                                    targetBalance.TargetBalanceAmount = Math.Round(controlSetting.BankIncrease, 2);
                                }

                                if (targetBalance.TargetBalancePerc == null)
                                {
                                    if (controlSetting.BankPercIncrease > 0)
                                    {
                                        // The percentage target is the starting balance plus
                                        // BankPercIncrease percent of it; for example 200 with 10
                                        // gives 20, so TargetBalancePerc becomes 220.
                                        double percIncrease = Math.Abs((double)targetBalance.SessionStartingBalance * (controlSetting.BankPercIncrease / 100));
                                        targetBalance.TargetBalancePerc = Math.Round((double)targetBalance.SessionStartingBalance + percIncrease, 2);
                                    }
                                    else
                                    {
                                        // A non-positive BankPercIncrease leaves the percentage
                                        // target switched off as null.
                                        targetBalance.TargetBalancePerc = null;
                                    }
                                }
                            }
                            else
                            {
                                if (targetBalance.SessionStartingBalance == null)
                                {
                                    // Sums PLCum across all systems, skipping any with no staking
                                    // plan, progress or stats; for example a total balance of 500
                                    // with PLCum of -20 and 30 gives a starting balance of 510.
                                    double totalPLCum = 0.0;
                                    foreach (ControlSettings setting in SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
                                    {
                                        if (setting.StakingPlan != null && setting.StakingPlan.StakingProgress != null && setting.StakingPlan.StakingProgress.StakingStats != null)
                                            totalPLCum += Convert.ToDouble(setting.StakingPlan.StakingProgress.StakingStats.PLCum);
                                    }
                                    targetBalance.SessionStartingBalance = Math.Round(User.TotalBalance + (double)totalPLCum, 2);
                                }

                                if (targetBalance.TargetBalanceAmount == null)
                                {
                                    targetBalance.TargetBalanceAmount = Math.Round(controlSetting.BankIncrease, 2);
                                }

                                if (targetBalance.TargetBalancePerc == null)
                                {
                                    if (controlSetting.BankPercIncrease > 0)
                                    {
                                        double percIncrease = Math.Abs((double)targetBalance.SessionStartingBalance * (controlSetting.BankPercIncrease / 100));
                                        targetBalance.TargetBalancePerc = Math.Round((double)targetBalance.SessionStartingBalance + percIncrease, 2);
                                    }
                                    else
                                    {
                                        targetBalance.TargetBalancePerc = null;
                                    }
                                }
                            }

                            // An amount below 0.00001 counts as switched off; if the percentage
                            // target is off too, the text shows both as Off and the rest of this
                            // system's setup is skipped.
                            if (targetBalance.TargetBalanceAmount == null || targetBalance.TargetBalanceAmount < 0.00001)
                            {
                                if (targetBalance.TargetBalancePerc == null)
                                {
                                    controlSetting.BankIncreaseTarget = string.Format("Start: {0} Target: Off / Off", Math.Round((double)targetBalance.SessionStartingBalance, 0));
                                    continue;
                                }
                            }

                            // The display string shows the start balance and then the fixed and
                            // percentage targets, each rounded to whole units or "Off"; for
                            // example a start of 200, amount 0 and percentage 220 gives "Start:
                            // 200 Target: Off / 220".
                            if (targetBalance.TargetBalanceAmount == null || targetBalance.TargetBalanceAmount < 0.00001)
                            {
                                controlSetting.BankIncreaseTarget = string.Format("Start: {0} Target: Off / {1}", Math.Round((double)targetBalance.SessionStartingBalance, 0), Math.Round((double)targetBalance.TargetBalancePerc, 0));
                            }
                            else
                            {
                                if (targetBalance.TargetBalancePerc == null)
                                {
                                    controlSetting.BankIncreaseTarget = string.Format("Start: {0} Target: {1} / Off", Math.Round((double)targetBalance.SessionStartingBalance, 0), Math.Round((double)targetBalance.TargetBalanceAmount, 0));
                                }
                                else
                                {
                                    controlSetting.BankIncreaseTarget = string.Format("Start: {0} Target: {1} / {2}", Math.Round((double)targetBalance.SessionStartingBalance, 0), Math.Round((double)targetBalance.TargetBalanceAmount, 0), Math.Round((double)targetBalance.TargetBalancePerc, 0));
                                }
                            }
                        }
                    }
                }

                // Stopped before the stats are built, so building the return value is not counted
                // in RunTime.
                timeResponseMain.Stop();

                return new ModelStats
                {
                    RefreshRate = refresh,
                    RunTime = timeResponseMain.ElapsedMilliseconds,
                    UKResponse = dbTime,
                    AUSResponse = betManTime,
                    EventsMonitored = activeEvents.Count,
                    MarketsMonitored = UKMarkets.Count,
                    ActiveMarkets = MarketBookDict.ToArray().Count(x => x.Value.Status != MarketStatus.CLOSED),
                    UKBalance = User.AccFundsUK != null ? User.AccFundsUK.AvailableToBetBalance : 0.00,
                    Exposure = User.AccFundsUK != null ? User.AccFundsUK.Exposure : 0.00,
                    SecondsUntilNextEvent = nextEvent,
                    ConnectionUKOK = connectionUKOK,
                    LastTrapStallWinnner = trapStall
                };

            }
            catch (System.Exception e)
            {
                NLog.Log(LogLevel.Error, e, "Logs");
            }

            // Reached only after an exception; counters keep whatever values they had at the point
            // of failure and the connection is reported as down.
            return new ModelStats
            {
                RefreshRate = refresh,
                RunTime = timeResponseMain.ElapsedMilliseconds,
                UKResponse = dbTime,
                AUSResponse = betManTime,
                EventsMonitored = activeEvents.Count,
                MarketsMonitored = UKMarkets.Count,
                ActiveMarkets = MarketBookDict.ToArray().Count(x => x.Value.Status != MarketStatus.CLOSED),
                UKBalance = User.AccFundsUK != null ? User.AccFundsUK.AvailableToBetBalance : 0.00,
                Exposure = User.AccFundsUK != null ? User.AccFundsUK.Exposure : 0.00,
                SecondsUntilNextEvent = nextEvent,
                ConnectionUKOK = false,
                LastTrapStallWinnner = trapStall
            };
        }

        private void RaceStatus()
        {
           
        }
    }
}
