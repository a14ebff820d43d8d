/*
 * Keeps a Betfair exchange stream subscription up to date and turns each incoming market snapshot
 * into shared model state. UpdateStreamingData builds a subscription for up to
 * maxStreamingAPIMarkets unclosed UK markets, ordered by start time, and sends it through
 * ClientCache. ReSubscribe rebuilds the session and cache and replays the stored
 * _marketSubscriptionMessage, so it relies on an earlier UpdateStreamingData call having set that
 * message. ProcessMarket stamps each snapshot, runs simulated matching, and updates stats,
 * catalogue, event and no-bet-reason entries. It then branches on market status: closed markets
 * are settled and archived, suspended ones merge starting prices into the stored snapshot, and
 * open ones run bet logic and flag potential selections. Closed markets feed back into the
 * subscription, because UpdateStreamingData leaves out ClosedMarketSnapDict keys and ProcessMarket
 * re-runs it every 100 closures.
 */
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MarketFilter = Betfair.ESASwagger.Model.MarketFilter;
using PriceSize = Betfair.ESAClient.Cache.PriceSize;

namespace BetBotPro.Models.Betfair
{
    /// <summary>
    /// This class provides methods to interact with the Betfair streaming api.
    /// </summary>
    public partial class BetfairStreamingModel : IBaseModel
    {
        /// <summary>
        /// Rebuilds the market subscription from UKMarkets and ClosedMarketSnapDict and sends it;
        /// every path returns true, so the result carries no failure signal.
        /// </summary>
        private bool UpdateStreamingData()
        {
            // Depth of the price ladder requested per runner: three best back and lay levels.
            int ladderLevels = 3;

            // Chooses between the virtual display best offers (ExBestOffersDisp) and raw best
            // offers (ExBestOffers); apart from that one field, both field lists are the same.
            bool useDisplayPrices = true;

            // Both dictionaries are copied with ToArray before querying, so the query runs over a
            // stable copy. Markets come out earliest ActualMarketStartTime first, closed ones are
            // dropped, and Take keeps the earliest; for example, with a limit of 200 and 250
            // unclosed markets, the 200 soonest are subscribed.
            List<string> activeMarkets = UKMarkets.ToArray().OrderBy(x => x.Value.Item1.ActualMarketStartTime).Where(x => !ClosedMarketSnapDict.ToArray().Any(c => c.Key == x.Key)).Select(x => x.Key).Take(maxStreamingAPIMarkets).ToList();
            // When every known market is closed, the market subscribed last time is reused so the
            // stream keeps one subscription; this needs keepAliveMarketId to hold a value from an
            // earlier call.
            if (activeMarkets.Count <= 0 && keepAliveMarketId != "")
            {
                activeMarkets.Add(keepAliveMarketId);
            }
            // With nothing to subscribe, returns without sending, and the previous
            // _marketSubscriptionMessage is left in place for ReSubscribe.
            if (activeMarkets.Count < 1)
            {
                return true;
            }

            // Remembers the earliest-starting market in the list as the fallback for the next call
            // that finds no open markets.
            keepAliveMarketId = activeMarkets.First();
            MarketFilter marketFilter = new MarketFilter { MarketIds = activeMarkets };
            MarketDataFilter marketDataFilter = new MarketDataFilter { LadderLevels = ladderLevels };
            if (useDisplayPrices)
            {
                marketDataFilter.Fields = new List<MarketDataFilter.FieldsEnum?>
                {
                    MarketDataFilter.FieldsEnum.ExBestOffersDisp,
                    MarketDataFilter.FieldsEnum.ExMarketDef,
                    MarketDataFilter.FieldsEnum.ExTradedVol,
                    MarketDataFilter.FieldsEnum.ExLtp,
                    MarketDataFilter.FieldsEnum.SpProjected,
                    MarketDataFilter.FieldsEnum.SpTraded,
                    MarketDataFilter.FieldsEnum.ExTraded
                };
            }
            else
            {
                marketDataFilter.Fields = new List<MarketDataFilter.FieldsEnum?>
                {
                    MarketDataFilter.FieldsEnum.ExBestOffers,
                    MarketDataFilter.FieldsEnum.ExMarketDef,
                    MarketDataFilter.FieldsEnum.ExTradedVol,
                    MarketDataFilter.FieldsEnum.ExLtp,
                    MarketDataFilter.FieldsEnum.SpProjected,
                    MarketDataFilter.FieldsEnum.SpTraded,
                    MarketDataFilter.FieldsEnum.ExTraded
                };
            }

            // The message is kept in a field so that ReSubscribe can replay exactly this
            // subscription after rebuilding the client.
            _marketSubscriptionMessage = new MarketSubscriptionMessage { MarketFilter = marketFilter, MarketDataFilter = marketDataFilter, HeartbeatMs = heartbeatMS, };

            ClientCache.SubscribeMarkets(_marketSubscriptionMessage);
            return true;
        }
        /// <summary>
        /// The steps run in a fixed order: stop the old client, open a new session, build a fresh
        /// cache, then subscribe it. Any exception is logged and swallowed, so callers get no sign
        /// that resubscription failed.
        /// </summary>
        private void ReSubscribe()
        {
            try
            {
                NLog.Log(LogLevel.Info, "ReSubscribe() Start", "Logs");
                StopClient();
                NewSessionProvider(User.Token, ssoHost, User.AppKeyLive);
                SetupClientCache();
                ClientCache.SubscribeMarkets(_marketSubscriptionMessage);
                NLog.Log(LogLevel.Info, $"ReSubscribe() ClientCache.Status:{ClientCache.Status}", "Logs");
                NLog.Log(LogLevel.Info, "ReSubscribe() End", "Logs");
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }
        /// <summary>
        /// Handles one streamed market update. Any exception is logged and swallowed, so the
        /// awaited task does not fault, and changes made before the failure stay in the shared
        /// dictionaries.
        /// </summary>
        private async Task ProcessMarket(MarketSnap marketSnap)
        {
            try
            {
                // Updated is the local UTC arrival time, not an exchange timestamp.
                // lastMarketHealthUpdate is shared across all markets and so holds the latest
                // arrival for any market.
                marketSnap.Updated = DateTime.UtcNow;
                lastMarketHealthUpdate = marketSnap.Updated;

                // Simulated matching runs before any status check, so it sees every update, closed
                // and suspended markets included.
                SimBetMatching(marketSnap);

                if (StreamingModelStatsDict is not null)
                {
                    // On first sight of a market the stats entry is created without a LastRefresh
                    // value. Later updates set LastRefresh to the gap between arrivals; for
                    // example, 12:00:00.000 then 12:00:00.250 gives 250 ms.
                    if (!StreamingModelStatsDict.TryGetValue(marketSnap.MarketId, out StreamingModelStats modelStats))
                    {
                        modelStats = new StreamingModelStats()
                        {
                            MarketId = marketSnap.MarketId,
                            LastUpdate = lastMarketHealthUpdate
                        };
                        StreamingModelStatsDict.AddOrUpdate(modelStats.MarketId,
                        modelStats, (key, oldValue) => modelStats);
                    }
                    else
                    {
                        var timeSpan = marketSnap.Updated - modelStats.LastUpdate;
                        modelStats.LastRefresh = timeSpan.TotalMilliseconds;
                        modelStats.LastUpdate = marketSnap.Updated;
                    }
                }
                MarketCatalogue marketCat = null;
                // marketCat stays null when no catalogue is cached; the provisional-result step
                // further down checks for that null.
                if (MarketCatalogueDict is not null && MarketCatalogueDict.TryGetValue(marketSnap.MarketId, out marketCat))
                {
                    HashSet<long> marketCatSelectionIds = marketCat.Runners.Select(x => x.SelectionId).ToHashSet();
                    HashSet<long> marketSnapSelectionIds = marketSnap.MarketRunners.Select(x => x.RunnerId.SelectionId).ToHashSet();
                    // A different runner set means the cached catalogue is out of date, for
                    // example 8 catalogue runners against 9 streamed ones. The catalogue is then
                    // fetched again; the fetched object is used for the rest of this call, but it
                    // is stored only when its MarketId matches.
                    if (!marketCatSelectionIds.SetEquals(marketSnapSelectionIds))
                    {
                        marketCat = GetSingleMarketCatalogue(marketSnap.MarketId);
                        if (marketCat.MarketId == marketSnap.MarketId)
                        {
                            MarketCatalogueDict.AddOrUpdate(marketCat.MarketId, marketCat, (key, oldValue) => marketCat);
                        }
                    }
                    // When the streamed market time differs from the amended start time, the new
                    // time is written into both the cached catalogue entry and the UKMarkets
                    // tuple. UKMarkets orders subscriptions only by ActualMarketStartTime, so this
                    // change does not affect that order.
                    if (marketCat.AmmendedMarketStartTime is not null
                        && marketSnap.MarketDefinition is not null && marketSnap.MarketDefinition.MarketTime is not null 
                        && marketCat.AmmendedMarketStartTime.Value != marketSnap.MarketDefinition.MarketTime.GetValueOrDefault())
                    {
                        if (MarketCatalogueDict.TryGetValue(marketSnap.MarketId, out MarketCatalogue testMarketCat))
                        {
                            testMarketCat.AmmendedMarketStartTime = marketSnap.MarketDefinition.MarketTime;
                        }
                        if (UKMarkets.TryGetValue(marketSnap.MarketId, out var values))
                        {
                            values.Item1.AmmendedMarketStartTime = marketSnap.MarketDefinition.MarketTime;
                        }
                    }
                }
                if (MarketEventsDict is not null && !string.IsNullOrEmpty(marketSnap.MarketId) && marketSnap.MarketDefinition is not null)
                {
                    // Events are collected once here, before any are added, so the status and
                    // in-play checks below only see events recorded by earlier updates.
                    List<MarketEvents> events = MarketEventsDict.ToArray().Where(x => (x.Value is not null && x.Value.MarketId == marketSnap.MarketId && x.Value.EventType is not null)).Select(x => x.Value).ToList();

                    // ********* Market Status Event **********************
                    MarketEvents newEvent = null;
                    // Picks the newest MarketStatus event. A new one is logged only when the
                    // status text differs from it, so the log records transitions: OPEN, OPEN,
                    // SUSPENDED, OPEN gives three events, not four.
                    MarketEvents lastEvent = events.Where(x => x.MarketId == marketSnap.MarketId && x.EventType == "MarketStatus").OrderByDescending(x => x.EventTimeStamp).FirstOrDefault();
                    if (marketSnap.MarketDefinition is not null && marketSnap.MarketDefinition.Status is not null)
                    {

                        if (!(lastEvent is not null && lastEvent.EventName == marketSnap.MarketDefinition.Status.ToString()))
                        {
                            // UniqueId joins arrival time, market id and status, so each
                            // transition gets its own key and earlier transitions are not
                            // overwritten.
                            newEvent = new MarketEvents
                            {
                                EventTimeStamp = marketSnap.Updated,
                                EventName = marketSnap.MarketDefinition.Status.ToString(),
                                EventType = "MarketStatus",
                                MarketId = marketSnap.MarketId,
                                SystemName = "",
                                SystemDisplayName = "",
                                EventDetails = "",
                                UniqueId = marketSnap.Updated.ToString() + marketSnap.MarketId + marketSnap.MarketDefinition.Status.ToString()
                            };
                            MarketEvents mEvent = newEvent;
                            MarketEventsDict.AddOrUpdate(mEvent.UniqueId, mEvent, (key, oldValue) => mEvent);
                        }
                    }


                    // ********* Inplay Event **********************
                    newEvent = null;
                    // The in-play event is written at most once per market, because it is skipped
                    // whenever any earlier Inplay event exists. It is recorded only when the
                    // market is both in play and Open.
                    lastEvent = events.Where(x => x.MarketId == marketSnap.MarketId && x.EventType == "Inplay").OrderByDescending(x => x.EventTimeStamp).FirstOrDefault();
                    if (lastEvent is null && marketSnap.MarketDefinition is not null)
                    {
                        if (marketSnap.MarketDefinition.InPlay is not null)
                        {
                            if (marketSnap.MarketDefinition.InPlay.Value)
                            {
                                if (marketSnap.MarketDefinition.Status is not null && marketSnap.MarketDefinition.Status == MarketDefinition.StatusEnum.Open)
                                {
                                    newEvent = new MarketEvents
                                    {
                                        EventTimeStamp = marketSnap.Updated,
                                        EventName = "INPLAY",
                                        EventType = "Inplay",
                                        MarketId = marketSnap.MarketId,
                                        SystemName = "",
                                        SystemDisplayName = "",
                                        EventDetails = "",
                                        UniqueId = marketSnap.Updated.ToString() + marketSnap.MarketId + "INPLAY"
                                    };
                                    MarketEvents mEvent = newEvent;
                                    MarketEventsDict.AddOrUpdate(mEvent.UniqueId, mEvent, (key, oldValue) => mEvent);

                                    // Registers the market in InplayMarketDict with false,
                                    // overwriting any value already stored.
                                    InplayMarketDict.AddOrUpdate(marketSnap.MarketId, false, (key, oldValue) => false);
                                }
                            }
                        }
                    }
                }
                else
                    NLog.Log(LogLevel.Info, $"Line 747: isMarketDefinitionNull: {marketSnap.MarketDefinition is null} ", "Logs");
                /// Looking if system has conditions met
                /// If conditions not met necessary description is added to
                /// the dictionary of market event that are shown in UI
                if (ConditionsDict is not null && SystemSettingsDict is not null && MarketEventsDict is not null)
                {
                    // Only conditions for this market are checked, and only for systems that still
                    // appear in SystemSettingsDict and whose betting window is still open.
                    List<SystemConditionsMonitor> newConditionsList = ConditionsDict.ToArray().Where(x => x.Value.MarketId == marketSnap.MarketId).Select(x => x.Value).ToList();
                    foreach (SystemConditionsMonitor condition in newConditionsList)
                    {
                        if (SystemSettingsDict.ToArray().Count(x => x.Value.SystemName == condition.System) > 0 && !condition.BetTimeWindowElapsed)
                        {
                            // The key holds no timestamp, so each market and system pair keeps a
                            // single NoBetReasons event that every update overwrites with the
                            // latest reasons.
                            string id = "NoBetReasons" + marketSnap.MarketId + condition.System;

                            MarketEvents mEvent = new()
                            {
                                EventTimeStamp = marketSnap.Updated,
                                EventName = "NOBETREASONS",
                                EventType = "NoBetReasons",
                                MarketId = marketSnap.MarketId,
                                SystemName = condition.System,
                                SystemDisplayName = condition.SystemDisplayName.Trim(),
                                EventDetails = condition.NoBetReasons,
                                UniqueId = id
                            };
                            MarketEventsDict.AddOrUpdate(id, mEvent, (key, oldValue) => mEvent);
                        }
                    }
                }

                // With no market definition or status, nothing below runs and the snapshot is not
                // stored in MarketSnapDict.
                if (marketSnap.MarketDefinition is not null && marketSnap.MarketDefinition.Status is not null)
                {
                    if (marketSnap.MarketDefinition.Status is not null && marketSnap.MarketDefinition.Status.Value == MarketDefinition.StatusEnum.Closed)
                    {
                        ////***** Market Closed
                        await UpdateSimResults(marketSnap);

                        // Winners and close time are set before archiving, so the stored closed
                        // snapshot carries its result.
                        marketSnap.Winners = GetWinnersAsString(marketSnap);
                        marketSnap.MarketClosed = marketSnap.Updated;
                        ClosedMarketSnapDict.AddOrUpdate(marketSnap.MarketId, marketSnap, (key, oldValue) => marketSnap);

                        // Re-runs the subscription when the closed count is a multiple of 100
                        // (100, 200 and so on), so closed markets stay in the feed until then. A
                        // market that closes again keeps the count the same, so repeat updates at
                        // a multiple re-run it each time.
                        if (ClosedMarketSnapDict.Count % 100 == 0)
                            UpdateStreamingData(); // Remove closed markets from streaming feed
                    }
                    else if (marketSnap.MarketDefinition.Status is not null && marketSnap.MarketDefinition.Status.Value == MarketDefinition.StatusEnum.Suspended)
                    {
                        ////***** Market Suspended
                        if (MarketSnapDict.TryGetValue(marketSnap.MarketId, out MarketSnap existingMarketSnap))
                        {
                            // Only status and BspReconciled are copied into the stored snapshot;
                            // its prices and runners otherwise stay as they were at the last open
                            // update.
                            existingMarketSnap.MarketDefinition.Status = marketSnap.MarketDefinition.Status;
                            existingMarketSnap.MarketDefinition.BspReconciled = marketSnap.MarketDefinition.BspReconciled;

                            // The loop bound is the smaller of the two runner counts. Runners are
                            // matched by selection id, but only that many runners of the new
                            // snapshot are examined; for example, with 10 new runners and 9
                            // stored, the tenth is skipped.
                            int marketRunnersCount = marketSnap.MarketRunners.Count;
                            if (existingMarketSnap.MarketRunners.Count < marketRunnersCount)
                                marketRunnersCount = existingMarketSnap.MarketRunners.Count;

                            for (int i = 0; i < marketRunnersCount; i++)
                            {
                                long selectionId = marketSnap.MarketRunners[i].RunnerId.SelectionId;
                                // When no runner matches, FirstOrDefault yields null and IndexOf
                                // returns -1, which the next check rejects; the nullable index is
                                // never null here.
                                int? existingMarketRunnerIndex = existingMarketSnap.MarketRunners.IndexOf(existingMarketSnap.MarketRunners.Where(p => p.RunnerId.SelectionId == selectionId).FirstOrDefault());
                                if (existingMarketRunnerIndex is not null && existingMarketRunnerIndex >= 0)
                                {
                                    // Once BSP is reconciled, a positive final Bsp is copied into
                                    // the runner definition. Before that, the projected near price
                                    // is stored as the first StartingPriceBack level with size 0.
                                    if (marketSnap.MarketDefinition.BspReconciled.GetValueOrDefault(false))
                                    {
                                        if (marketSnap.MarketRunners[i].Definition.Bsp.GetValueOrDefault(0) > 0)
                                            existingMarketSnap.MarketRunners[(int)existingMarketRunnerIndex].Definition.Bsp = marketSnap.MarketRunners[i].Definition.Bsp.Value;
                                    }
                                    else if (marketSnap.MarketRunners[i].Prices.StartingPriceNear > 0)
                                    {
                                        PriceSize newPrice = new PriceSize(marketSnap.MarketRunners[i].Prices.StartingPriceNear, 0);

                                        if (existingMarketSnap.MarketRunners[(int)existingMarketRunnerIndex].Prices.StartingPriceBack.Count > 0)
                                            existingMarketSnap.MarketRunners[(int)existingMarketRunnerIndex].Prices.StartingPriceBack[0] = newPrice;
                                        else
                                            existingMarketSnap.MarketRunners[(int)existingMarketRunnerIndex].Prices.StartingPriceBack = new List<PriceSize> { newPrice };
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A market first seen while suspended has nothing to merge into, so
                            // the whole snapshot is stored.
                            MarketSnapDict.AddOrUpdate(marketSnap.MarketId, marketSnap, (key, oldValue) => marketSnap);
                        }

                        // For suspended in-play WIN markets with no winners yet, provisional
                        // results run for each settings entry that uses results profit and loss.
                        // This happens only when a catalogue is known and no cleared orders exist
                        // for the market yet.
                        if (marketSnap.MarketDefinition.InPlay.GetValueOrDefault(false) && marketSnap.MarketDefinition.MarketType == "WIN")
                        {
                            ///// Update results from inplay suspended markets
                            ///// to account for matching after play has begun
                            if (marketSnap.MarketDefinition.Status.GetValueOrDefault(MarketDefinition.StatusEnum.Inactive) == MarketDefinition.StatusEnum.Suspended && string.IsNullOrEmpty(marketSnap.Winners))
                            {
                                foreach (ControlSettings settings in SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
                                {

                                    if (settings.UseResultsProfitLoss && marketCat is not null)
                                    {
                                        if (ClearedOrdersDict.ToArray().Count(x => x.Value.MarketId == marketSnap.MarketId) == 0)
                                        {
                                            // Maps each catalogue selection id to its runner
                                            // position; if an id appears twice, the later position
                                            // wins.
                                            var runnerIndex = new ConcurrentDictionary<long, int>();
                                            for (int i = 0; i < marketCat.Runners.Count; i++)
                                            {
                                                runnerIndex.AddOrUpdate(key: marketCat.Runners[i].SelectionId, addValue: i, (key, oldValue) => i);
                                            }

                                            await ProvisionalResult(marketSnap, settings, marketCat, runnerIndex);
                                        }
                                    }
                                }
                            }
                        }
                        // Suspended updates end here, so the open-market steps and the final store
                        // below do not run for them.
                        return;
                    }
                    else
                    {
                        ////***** Market Open

                        PotentialSelections potentialSelections = new(marketSnap.MarketId);
                        // A new, empty PotentialSelections replaces the previous one on each
                        // update, so the flags below reflect only this update's bet logic run.
                        potentialSelectionsDict.AddOrUpdate(marketSnap.MarketId, potentialSelections, (key, oldValue) => potentialSelections);

                        // Pre-off markets always run bet logic; in-play markets run it only when
                        // SkipBetLogicInplayMarkets is false.
                        if (!SkipBetLogicInplayMarkets || !marketSnap.MarketDefinition.InPlay.GetValueOrDefault(false))
                            BetLogicUK(marketSnap);

                        if (potentialSelectionsDict.TryGetValue(marketSnap.MarketId, out PotentialSelections found))
                        {
                            /// Runners that met system conditions - <MarketRunnerSnap>.PotentialSelection
                            /// Systems that each runner met conditions for - <MarketRunnerSnap>.SelectionInSystem

                            /// Runners that met system conditions
                            /// <PotentialSelections>.SelectionDict 
                            /// Key = selectionId .Value.SystemName
                            /// Value = SelectionInSystem
                            foreach (KeyValuePair<string, SelectionInSystem> selection in found.SelectionDict.ToArray())
                            {
                                long selectionId = selection.Value.SelectionId;
                                string systemName = selection.Value.SystemName;
                                // Runners are looked up by selection id; selections whose runner
                                // is not in this snapshot are ignored.
                                MarketRunnerSnap foundRunner = marketSnap.MarketRunners.Where(x => x.RunnerId.SelectionId == selectionId).FirstOrDefault();
                                if (foundRunner is not null)
                                {
                                    int index = marketSnap.MarketRunners.IndexOf(foundRunner);
                                    marketSnap.MarketRunners[index].PotentialSelection = true;

                                    // Appending to null gives " name"; later names are added only
                                    // if Contains does not already find the text. Contains is a
                                    // substring check, so a name that appears inside another
                                    // listed name counts as present.
                                    if (marketSnap.MarketRunners[index].SelectionInSystems is null)
                                        marketSnap.MarketRunners[index].SelectionInSystems += $" {systemName}";
                                    else if (!marketSnap.MarketRunners[index].SelectionInSystems.Contains(systemName))
                                        marketSnap.MarketRunners[index].SelectionInSystems += $" {systemName}";
                                }
                            }
                        }
                        // The open snapshot, with its PotentialSelection flags set, replaces the
                        // stored one as a whole.
                        MarketSnapDict.AddOrUpdate(marketSnap.MarketId, marketSnap, (key, oldValue) => marketSnap);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // Logs the exception and then whether the market definition was missing, the usual
                // case for partial updates.
                NLog.Log(LogLevel.Error, ex, "Logs");
                NLog.Log(LogLevel.Info, $"Line 942: isMarketDefinitionNull: {marketSnap.MarketDefinition is null} ", "Logs");
                return;
            }
        }
    }
}
