/*
 * Keeps the bindable order list CurrentOrderDataSource in step with the model's order
 * dictionaries, and does it in two ways. CurrentOrderRefresh reads Model.CurrentOrdersDict and
 * also maintains storedCurrentOrdersDict. CurrentOrderStreamingRefresh, reached through
 * OnUpdateViewModelOrdersRequest, reads Model.OrdersByBetId. Each pass first works out which rows
 * to drop, then walks a snapshot of the model's orders, updating matching rows in place and
 * collecting new ones, and only at the end removes, appends and re-sorts. Which rows qualify
 * depends on the display settings, the selected event's market, Model.BetIdToSystem and each
 * order's DisplayOrder(Model.IsBettingLive).
 */
using BetBotPro.Helpers;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Rebuilds the displayed order rows from Model.CurrentOrdersDict. Rows are keyed by BetId.
        /// An existing row is overwritten field by field on every call, with no freshness check.
        /// Orders with no row yet are gathered and appended after the loop. Any exception is logged
        /// and swallowed. In that case the removals and additions are not applied, though in-place
        /// updates already made stay.
        /// </summary>
        private void CurrentOrderRefresh()
        {
            try
            {
                // The rows to remove are chosen from the list as it stands before this pass, so
                // the update loop below may still refresh a row that is removed at the end.
                var removeOrders = new List<CurrentOrderData>();

                // The market filter applies only when the user has not asked for all orders and an
                // event is selected. With no selection, every market counts as visible.
                if (!ApplicationSettings.DisplayAllCurrentOrders && EventDataSelectedItem != null)
                {
                    if (ApplicationSettings.ShowExternalBets)
                    {
                        // With external bets shown, a row goes only if it belongs to another
                        // market or its bet has left the model's order dictionary.
                        removeOrders = CurrentOrderDataSource
                            .Where(item => (EventDataSelectedItem.MarketId != item.MarketId) || (!Model.CurrentOrdersDict.ContainsKey(item.BetId))).ToList();
                    }
                    else
                    {
                        // Without external bets, a row also goes when the bet has no entry in
                        // BetIdToSystem or when DisplayOrder rejects it for the current
                        // live/simulated mode. This mirrors the test used for adding rows below.
                        removeOrders = CurrentOrderDataSource
                            .Where(
                                item => (EventDataSelectedItem.MarketId != item.MarketId) || !Model.CurrentOrdersDict.ContainsKey(item.BetId)
                                                                                          || !Model.BetIdToSystem.ContainsKey(item.BetId)
                                                                                          || !item.DisplayOrder(Model.IsBettingLive)).ToList();
                    }
                }
                else
                {
                    // No market restriction here, so only disappearance from the model, or the
                    // system/DisplayOrder test, removes a row.
                    if (ApplicationSettings.ShowExternalBets)
                    {
                        removeOrders = CurrentOrderDataSource
                        .Where(item => !Model.CurrentOrdersDict.ContainsKey(item.BetId)).ToList();
                    }
                    else
                    {
                        removeOrders = CurrentOrderDataSource
                        .Where(item => !Model.CurrentOrdersDict.ContainsKey(item.BetId) || !Model.BetIdToSystem.ContainsKey(item.BetId) || !item.DisplayOrder(Model.IsBettingLive)).ToList();
                    }
                }

                // Keys are collected first and removed afterwards, so storedCurrentOrdersDict is
                // not changed while its entries are being looped over.
                List<string> deleteOrders = new List<string>();

                foreach (var cos1 in storedCurrentOrdersDict.ToArray())
                {
                    // Only orders with some size cancelled and nothing matched qualify. For
                    // example, SizeCancelled 5 with SizeMatched 0 passes, but SizeMatched 0.5
                    // keeps the entry.
                    if (cos1.Value.SizeCancelled > 0 && cos1.Value.SizeMatched == 0)
                    {
                        // The price test keeps ordinary prices. A price of 1000 or 1.01 qualifies,
                        // while 1.02 or 999 does not.
                        if (cos1.Value.PriceSize.Price > 999 || cos1.Value.PriceSize.Price < 1.02) //BSP orders
                        {
                            deleteOrders.Add(cos1.Key);
                        }
                    }
                }

                if (deleteOrders.Count > 0)
                {
                    foreach (var bet in deleteOrders)
                    {
                        // The removed value is discarded. A key that is already gone makes
                        // TryRemove return false without throwing.
                        storedCurrentOrdersDict.TryRemove(bet, out CurrentOrderSummary cos);
                    }
                }

                // New rows are buffered rather than added one at a time, so the list is changed
                // and sorted once per pass.
                var addOrders = new List<CurrentOrderData>();
                // Iterates a copy of the dictionary's values, so changes made to it by other code
                // during the loop do not affect this pass.
                foreach (var cos in Model.CurrentOrdersDict.ToArray().Select(x => x.Value).ToList())
                {
                    
                        // Every current order is stored or replaced here before any display
                        // filtering. An entry deleted just above comes back if the order is still
                        // in Model.CurrentOrdersDict.
                        storedCurrentOrdersDict.AddOrUpdate(cos.BetId, cos, (key, oldValue) => cos);

                        // Same market rule as the removal step. Display-all or no selection lets
                        // every order through, otherwise only the selected market's orders pass.
                        if (ApplicationSettings.DisplayAllCurrentOrders || EventDataSelectedItem == null || (EventDataSelectedItem.MarketId == cos.MarketId))
                        {
                            // With external bets hidden, an order needs a BetIdToSystem entry and
                            // must pass DisplayOrder for the current mode. The out variable is not
                            // used afterwards.
                            if (ApplicationSettings.ShowExternalBets || (Model.BetIdToSystem.TryGetValue(cos.BetId, out var system) && cos.DisplayOrder(Model.IsBettingLive)))
                            {
                                string systemName = "";
                                // Orders whose market is missing from the catalogue are neither
                                // added nor updated this pass. Their row, if any, keeps its old
                                // values until the market is known.
                                if (Model.MarketCatalogueDict.TryGetValue(cos.MarketId, out var mcd))
                                {
                                    // Maps SelectionId to its position in mcd.Runners so the
                                    // runner name can be looked up. With duplicate SelectionIds,
                                    // the later index overwrites the earlier one.
                                    var runnerIndexDict = new ConcurrentDictionary<long, int>();
                                    string runnerName = "";
                                    if (mcd.Runners != null)
                                    {
                                        for (var i = 0; i < mcd.Runners.Count; i++)
                                        {
                                            runnerIndexDict.AddOrUpdate(mcd.Runners[i].SelectionId, i, (key, oldValue) => i);
                                        }
                                        // For example, Runners [A with id 11, B with id 22] and an
                                        // order on selection 22 give index 1, so the name is B's.
                                        // An unknown selection leaves runnerName empty.
                                        if (runnerIndexDict.TryGetValue(cos.SelectionId, out int runnerIndex))
                                        {
                                            runnerName = mcd.Runners[runnerIndex].RunnerName;
                                        }
                                    }


                                    // An empty systemName marks a bet with no system entry, which
                                    // only reaches this point when external bets are shown.
                                    if (Model.BetIdToSystem.TryGetValue(cos.BetId, out var sysName))
                                    {
                                        systemName = sysName;
                                    }

                                    string systemDisplayNameShort = "";
                                    if (Model.BetIdToSystem.TryGetValue(cos.BetId, out var systemName1))
                                    {
                                        // The first control setting whose SystemName matches
                                        // supplies the short display name. With no match, the name
                                        // stays empty.
                                        var controlSettings = SystemSettings.SystemControlSettings.Where(x => x.SystemName == systemName1)
                                            .FirstOrDefault();

                                        if (controlSettings != null)
                                        {
                                            systemDisplayNameShort = controlSettings.SystemDisplayNameShort.Trim();
                                        }
                                    }

                                    // Rows are matched on BetId, so at most the first row with
                                    // that id is updated.
                                    var existingOrders = CurrentOrderDataSource.Where(x => x.BetId == cos.BetId)
                                        .FirstOrDefault();

                                    if (existingOrders != null)
                                    {
                                        // Every displayed field is refreshed from the model order,
                                        // including BetId itself. Enum values are stored as their
                                        // ToString text.
                                        existingOrders.System = systemName;
                                        existingOrders.SystemDisplayName = systemDisplayNameShort;
                                        existingOrders.MatchedDate = cos.MatchedDate;
                                        existingOrders.EventName = mcd.Event.Name;
                                        existingOrders.Market = mcd.MarketName;
                                        existingOrders.Runner = runnerName;
                                        existingOrders.BetId = cos.BetId;
                                        existingOrders.MarketId = cos.MarketId;
                                        existingOrders.SelectionId = cos.SelectionId;
                                        existingOrders.Side = cos.Side.ToString();
                                        existingOrders.AveragePriceMatched = cos.AveragePriceMatched;
                                        existingOrders.SizeMatched = cos.SizeMatched;
                                        existingOrders.SizeRemaining = cos.SizeRemaining;
                                        existingOrders.Handicap = cos.Handicap;
                                        existingOrders.Price = cos.PriceSize.Price;
                                        existingOrders.Size = cos.PriceSize.Size;
                                        existingOrders.BspLiability = cos.BspLiability;
                                        existingOrders.Status = cos.Status.ToString();
                                        existingOrders.PersistenceType = cos.PersistenceType.ToString();
                                        existingOrders.OrderType = cos.OrderType.ToString();
                                        existingOrders.PlacedDate = cos.PlacedDate;
                                        existingOrders.SizeCancelled = cos.SizeCancelled;
                                        existingOrders.SizeVoided = cos.SizeVoided;
                                        existingOrders.RegulatorAuthCode = cos.RegulatorAuthCode;
                                        existingOrders.RegulatorCode = cos.RegulatorCode;
                                        existingOrders.SimulatedOrder = cos.SimulatedOrder;
                                        existingOrders.SimulatedOrderPlacedInLiveMode = cos.SimulatedOrderPlacedInLiveMode;
                                    }
                                    else
                                    {
                                        // New rows carry the same field set as the update branch.
                                        // They are only buffered here and join the list after the
                                        // loop.
                                        addOrders.Add(new CurrentOrderData
                                        {
                                            System = systemName,
                                            SystemDisplayName = systemDisplayNameShort,
                                            MatchedDate = cos.MatchedDate,
                                            EventName = mcd.Event.Name,
                                            Market = mcd.MarketName,
                                            Runner = runnerName,
                                            BetId = cos.BetId,
                                            MarketId = cos.MarketId,
                                            SelectionId = cos.SelectionId,
                                            Side = cos.Side.ToString(),
                                            AveragePriceMatched = cos.AveragePriceMatched,
                                            SizeMatched = cos.SizeMatched,
                                            SizeRemaining = cos.SizeRemaining,
                                            Handicap = cos.Handicap,
                                            Price = cos.PriceSize.Price,
                                            Size = cos.PriceSize.Size,
                                            BspLiability = cos.BspLiability,
                                            Status = cos.Status.ToString(),
                                            PersistenceType = cos.PersistenceType.ToString(),
                                            OrderType = cos.OrderType.ToString(),
                                            PlacedDate = cos.PlacedDate,
                                            SizeCancelled = cos.SizeCancelled,
                                            SizeVoided = cos.SizeVoided,
                                            RegulatorAuthCode = cos.RegulatorAuthCode,
                                            RegulatorCode = cos.RegulatorCode,
                                            SimulatedOrder = cos.SimulatedOrder,
                                            SimulatedOrderPlacedInLiveMode = cos.SimulatedOrderPlacedInLiveMode
                                        });
                                    }
                                }
                            }
                        }
                }

                if (removeOrders.Count > 0)
                {
                    // Removal happens after the update loop. A row refreshed above is still
                    // dropped if it was chosen at the start.
                    CurrentOrderDataSource.Remove(removeOrders);
                }

                if (addOrders.Count > 0)
                {
                    CurrentOrderDataSource.AddRange(addOrders);
                    // Sorting runs only when rows were added. Ids are compared as strings in
                    // descending order, not as numbers, so "200" sorts ahead of "1000" because '2'
                    // compares above '1'.
                    CurrentOrderDataSource.Sort((x, y) => String.Compare(y.BetId, x.BetId));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at Error level and not rethrown, so a failing refresh leaves
                // the list partly updated, and the next call starts over.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        /// <summary>
        /// Handles the request to refresh orders from the view model by running the streaming-based
        /// refresh.
        /// </summary>
        private void OnUpdateViewModelOrdersRequest()
        {
            CurrentOrderStreamingRefresh();
        }

        /// <summary>
        /// Streaming counterpart of CurrentOrderRefresh. It reads Model.OrdersByBetId, whose order
        /// objects use short member names (Id, Avp, Sm, Sr, P, S, Sc, Sv, Md, Pd and so on). It
        /// skips the storedCurrentOrdersDict upkeep. Existing rows are only overwritten when the
        /// model order carries a newer Updated value.
        /// </summary>
        private void CurrentOrderStreamingRefresh()
        {
            try
            {
                // Same removal rules as CurrentOrderRefresh, tested against Model.OrdersByBetId
                // instead of Model.CurrentOrdersDict.
                var removeOrders = new List<CurrentOrderData>();

                if (!ApplicationSettings.DisplayAllCurrentOrders && EventDataSelectedItem != null)
                {
                    if (ApplicationSettings.ShowExternalBets)
                    {
                        removeOrders = CurrentOrderDataSource
                            .Where(item => (EventDataSelectedItem.MarketId != item.MarketId) || (!Model.OrdersByBetId.ContainsKey(item.BetId))).ToList();
                    }
                    else
                    {
                        removeOrders = CurrentOrderDataSource
                            .Where(
                                item => (EventDataSelectedItem.MarketId != item.MarketId) || !Model.OrdersByBetId.ContainsKey(item.BetId)
                                                                                          || !Model.BetIdToSystem.ContainsKey(item.BetId)
                                                                                          || !item.DisplayOrder(Model.IsBettingLive)).ToList();
                    }
                }
                else
                {
                    if (ApplicationSettings.ShowExternalBets)
                    {
                        removeOrders = CurrentOrderDataSource
                        .Where(item => !Model.OrdersByBetId.ContainsKey(item.BetId)).ToList();
                    }
                    else
                    {
                        removeOrders = CurrentOrderDataSource
                        .Where(item => !Model.OrdersByBetId.ContainsKey(item.BetId) || !Model.BetIdToSystem.ContainsKey(item.BetId) || !item.DisplayOrder(Model.IsBettingLive)).ToList();
                    }
                }
                    
                var addOrders = new List<CurrentOrderData>();
                // A copy of the pairs is taken with ToArray before the values are listed, so the
                // loop works on a fixed set of orders.
                var srcDict = Model.OrdersByBetId.ToArray();
                var cosList = srcDict.Select(x => x.Value).ToList();
                foreach (var cos in cosList)
                {
                    if (ApplicationSettings.DisplayAllCurrentOrders || EventDataSelectedItem == null || (EventDataSelectedItem.MarketId == cos.MarketId))
                    {
                        // Visibility test for adding or updating, keyed by the order's Id. Hidden
                        // orders are skipped, and the removal list decides whether their rows go.
                        if (ApplicationSettings.ShowExternalBets || (Model.BetIdToSystem.TryGetValue(cos.Id, out var system) && cos.DisplayOrder(Model.IsBettingLive)))
                        {
                            string systemName = "";

                            // Orders whose market is not in MarketCatalogueDict are skipped this
                            // pass, as in the non-streaming refresh.
                            if (Model.MarketCatalogueDict.TryGetValue(cos.MarketId, out var mcd))
                            {
                                // Same runner lookup as above: the last runner with a given
                                // SelectionId wins, and an unknown selection gives an empty name.
                                var runnerIndexDict = new ConcurrentDictionary<long, int>();
                                string runnerName = "";
                                if (mcd.Runners != null)
                                {
                                    for (var i = 0; i < mcd.Runners.Count; i++)
                                    {
                                        runnerIndexDict.AddOrUpdate(mcd.Runners[i].SelectionId, i, (key, oldValue) => i);
                                    }
                                    if (runnerIndexDict.TryGetValue(cos.SelectionId, out int runnerIndex))
                                    {
                                        runnerName = mcd.Runners[runnerIndex].RunnerName;
                                    }
                                }



                                if (Model.BetIdToSystem.TryGetValue(cos.Id, out var sysName))
                                {
                                    systemName = sysName;
                                }

                                string systemDisplayNameShort = "";
                                if (Model.BetIdToSystem.TryGetValue(cos.Id, out var systemName1))
                                {
                                    var controlSettings = SystemSettings.SystemControlSettings.Where(x => x.SystemName == systemName1)
                                        .FirstOrDefault();

                                    if (controlSettings != null)
                                    {
                                        systemDisplayNameShort = controlSettings.SystemDisplayNameShort.Trim();
                                    }
                                }

                                // Looks up the displayed row by BetId against the streaming
                                // order's Id.
                                var existingOrders = CurrentOrderDataSource.Where(x => x.BetId == cos.Id)
                                    .FirstOrDefault();

                                if (existingOrders != null)
                                {
                                    // Updates are applied only when Updated is strictly later than
                                    // the row's LastUpdated. An equal or older value leaves the
                                    // row untouched, so a repeated or late message cannot
                                    // overwrite newer data.
                                    if (cos.Updated > existingOrders.LastUpdated)
                                    {
                                        existingOrders.System = systemName;
                                        existingOrders.SystemDisplayName = systemDisplayNameShort;
                                        if (cos.Md != null)
                                        {
                                            // Md is a Unix time in milliseconds converted to a UTC
                                            // DateTime. For example, 60000 becomes one minute past
                                            // the Unix epoch. When Md is null, the row keeps its
                                            // previous MatchedDate.
                                            var dt = DateTimeOffset.FromUnixTimeMilliseconds((long)cos.Md).UtcDateTime;
                                            existingOrders.MatchedDate = dt;
                                        }
                                        existingOrders.EventName = mcd.Event.Name;
                                        existingOrders.Market = mcd.MarketName;
                                        existingOrders.Runner = runnerName;
                                        existingOrders.BetId = cos.Id;
                                        existingOrders.MarketId = cos.MarketId;
                                        existingOrders.SelectionId = cos.SelectionId;
                                        existingOrders.Side = cos.Side.ToString();
                                        existingOrders.AveragePriceMatched = cos.Avp;
                                        existingOrders.SizeMatched = cos.Sm;
                                        existingOrders.SizeRemaining = cos.Sr;
                                        existingOrders.Price = cos.P;
                                        existingOrders.Size = cos.S;
                                        existingOrders.BspLiability = cos.Bsp;
                                        existingOrders.Status = cos.Status.ToString();
                                        existingOrders.PersistenceType = cos.Pt.ToString();
                                        existingOrders.OrderType = cos.Ot.ToString();

                                        // Same conversion for the placed time. A null Pd leaves
                                        // the earlier PlacedDate in place.
                                        if (cos.Pd != null)
                                        {
                                            var dt = DateTimeOffset.FromUnixTimeMilliseconds((long)cos.Pd).UtcDateTime;
                                            existingOrders.PlacedDate = dt;
                                        }

                                        existingOrders.SizeCancelled = cos.Sc;
                                        existingOrders.SizeVoided = cos.Sv;
                                        existingOrders.RegulatorAuthCode = cos.Rac;
                                        existingOrders.RegulatorCode = cos.Rc;
                                        existingOrders.SimulatedOrder = cos.SimulatedOrder;
                                        existingOrders.SimulatedOrderPlacedInLiveMode = cos.SimulatedOrderPlacedInLiveMode;
                                        // LastUpdated is stamped last, and it is what the
                                        // freshness check above compares against on the next
                                        // message.
                                        existingOrders.LastUpdated = cos.Updated;
                                    }
                                }
                                else
                                {
                                    // Both dates start as null and are filled below only when the
                                    // stream supplied them. LastUpdated is seeded so later
                                    // messages are compared against this one.
                                    var item = new CurrentOrderData
                                    {
                                        System = systemName,
                                        SystemDisplayName = systemDisplayNameShort,
                                        MatchedDate = null,
                                        EventName = mcd.Event.Name,
                                        Market = mcd.MarketName,
                                        Runner = runnerName,
                                        BetId = cos.Id,
                                        MarketId = cos.MarketId,
                                        SelectionId = cos.SelectionId,
                                        Side = cos.Side.ToString(),
                                        AveragePriceMatched = cos.Avp,
                                        SizeMatched = cos.Sm,
                                        SizeRemaining = cos.Sr,
                                        Price = cos.P,
                                        Size = cos.S,
                                        BspLiability = cos.Bsp,
                                        Status = cos.Status.ToString(),
                                        PersistenceType = cos.Pt.ToString(),
                                        OrderType = cos.Ot.ToString(),
                                        PlacedDate = null,
                                        SizeCancelled = cos.Sc,
                                        SizeVoided = cos.Sv,
                                        RegulatorAuthCode = cos.Rac,
                                        RegulatorCode = cos.Rc,
                                        SimulatedOrder = cos.SimulatedOrder,
                                        SimulatedOrderPlacedInLiveMode = cos.SimulatedOrderPlacedInLiveMode,
                                        LastUpdated = cos.Updated
                                    };

                                    // MatchedDate is set only when Md is present, and is otherwise
                                    // left null.
                                    if (cos.Md != null)
                                    {
                                        var dt = DateTimeOffset.FromUnixTimeMilliseconds((long)cos.Md).UtcDateTime;
                                        item.MatchedDate = dt;
                                    }

                                    if (cos.Pd != null)
                                    {
                                        var dt = DateTimeOffset.FromUnixTimeMilliseconds((long)cos.Pd).UtcDateTime;
                                        item.PlacedDate = dt;
                                    }

                                    addOrders.Add(item);
                                }
                            }
                        }
                    }
                }

                if (removeOrders.Count > 0)
                {
                    // Removal runs after the loop, so rows chosen at the start go even if the loop
                    // refreshed them.
                    CurrentOrderDataSource.Remove(removeOrders);
                }

                if (addOrders.Count > 0)
                {
                    CurrentOrderDataSource.AddRange(addOrders);
                    // The sort has its own handler. If it fails, the added rows stay in the list
                    // in unsorted order and the error is logged.
                    try
                    {
                        // Descending string order of BetId, the same ordering as the non-streaming
                        // refresh.
                        CurrentOrderDataSource.Sort((x, y) => String.Compare(y.BetId, x.BetId));
                    }
                    catch (Exception ex)
                    {
                        NLog.Log(LogLevel.Error, ex, "Logs");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged and swallowed. Rows already updated in place keep
                // their new values, but queued removals and additions made after the failure point
                // are lost for this pass.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }
    }
}
