/*
 * Keeps two grid collections of the main view model in step with the model: the list of settled
 * orders and the per-system performance table. ClearedOrderRefresh reconciles
 * ClearedOrderDataSource with Model.ClearedOrdersDict. It first picks rows to drop, then updates
 * rows that match by bet id, builds the missing ones, and finally removes, adds and re-sorts in
 * bulk. GetClearedOrderDataList builds a separate list from the same dictionaries without the
 * display filters. SystemPerformanceUpdate sums each system's staking statistics into per-system
 * and TOTAL rows and sets TotalPL, VirtualWalletTotal, UnsettledBets and MaxNextStake. Each method
 * enumerates ToArray snapshots of the model dictionaries and logs exceptions instead of rethrowing
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using BetBotPro.Models;
using BetBotPro.Helpers;
using BetBotPro.Settings;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Staking;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        #region private methods

        /// <summary>
        /// Rebuilds the cleared-order view in place. Existing row objects are kept and updated,
        /// stale ones are removed, and new ones are appended, so the collection is never cleared
        /// and refilled.
        /// </summary>
        private void ClearedOrderRefresh()
        {
            try
            {
                List<ClearedOrderData> clearedOrderDataToRemove;

                // Filtered mode applies only when "display all" is off and an event row is
                // selected. Any other case falls through to the unfiltered branch, which removes
                // only rows whose bet no longer exists in the model.
                if (!ApplicationSettings.DisplayAllResults && EventDataSelectedItem != null)
                {
                    if (ApplicationSettings.ShowExternalBets)
                    {
                        // With external bets shown, the market is the only filter: every row from
                        // another market is dropped, whatever its system mapping.
                        clearedOrderDataToRemove = ClearedOrderDataSource
                            .Where(item => EventDataSelectedItem.MarketId != item.MarketId)
                            .ToList();
                    }
                    else
                    {
                        // Without external bets, a row also goes if its bet has no system mapping
                        // or if DisplayOrder rejects it for the current live/simulated mode.
                        // Matching the market alone is not enough to keep it.
                        clearedOrderDataToRemove = ClearedOrderDataSource
                            .Where(item => EventDataSelectedItem.MarketId != item.MarketId
                            || !Model.BetIdToSystem.ContainsKey(item.BetId)
                            || !item.DisplayOrder(Model.IsBettingLive)
                            ).ToList();
                    }
                }
                else
                {
                    // Nothing is dropped for market here. A row is dropped only when its bet id
                    // has left ClearedOrdersDict, plus the system and mode tests when external
                    // bets are hidden.
                    if (ApplicationSettings.ShowExternalBets)
                    {
                        clearedOrderDataToRemove = ClearedOrderDataSource
                            .Where(item => !Model.ClearedOrdersDict.ContainsKey(item.BetId))
                            .ToList();
                    }
                    else
                    {
                        // These are the same system and mode tests as the filtered branch, so a
                        // row that fails them is removed even though its bet is still in the
                        // model.
                        clearedOrderDataToRemove = ClearedOrderDataSource
                            .Where(item => !Model.ClearedOrdersDict.ContainsKey(item.BetId)
                            || !Model.BetIdToSystem.ContainsKey(item.BetId)
                            || !item.DisplayOrder(Model.IsBettingLive)
                            ).ToList();
                    }
                }

                // New rows are collected here and added after the loop, so ClearedOrderDataSource
                // is not changed while the removal list built above still refers to it.
                List<ClearedOrderData> clearedOrderDataToAdd = new List<ClearedOrderData>();

                // Iterates a ToArray snapshot so the loop works on a fixed copy of the
                // dictionary's entries.
                foreach (ClearedOrderSummary clearedOrderSummary in Model.ClearedOrdersDict.ToArray().Select(x => x.Value).ToList())
                {
                    // This is the same market condition as the removal step, so a summary is
                    // refreshed only if its row would survive that step.
                    if (ApplicationSettings.DisplayAllResults || EventDataSelectedItem == null || EventDataSelectedItem.MarketId == clearedOrderSummary.MarketId)
                    {
                        // Only display orders with either unknown or valid system context
                        if (ApplicationSettings.ShowExternalBets || Model.BetIdToSystem.TryGetValue(clearedOrderSummary.BetId, out string system) && clearedOrderSummary.DisplayOrder(Model.IsBettingLive))
                        {
                            // An order whose market catalogue is not in MarketCatalogueDict is
                            // skipped. No new row is built for it, and an existing row keeps its
                            // earlier values unless the removal step drops it.
                            if (Model.MarketCatalogueDict.TryGetValue(clearedOrderSummary.MarketId, out MarketCatalogue marketCatalogue))
                            {
                                // Maps selection id to position in the catalogue's runner list.
                                // For a duplicate selection id the later index wins, so ids [11,
                                // 22, 11] map 11 to 2 and 22 to 1.
                                ConcurrentDictionary<long, int> runnerIndex = new ConcurrentDictionary<long, int>();

                                for (var index = 0; index < marketCatalogue.Runners.Count; index++)
                                {
                                    runnerIndex.AddOrUpdate(marketCatalogue.Runners[index].SelectionId, index,
                                        (key, oldValue) => index);
                                }

                                // If the order's selection is not in the catalogue, the order is
                                // shown with an empty runner name and the rest of the refresh goes on.
                                string runnerName = runnerIndex.TryGetValue(clearedOrderSummary.SelectionId, out int runnerListPos) ? marketCatalogue.Runners[runnerListPos].RunnerName : "";

                                // These defaults apply to bets with no system mapping, such as
                                // external bets. Such a row shows empty system names and reports
                                // the raw Profit and Commission.
                                string systemName = "";
                                string systemDisplayName = "";
                                bool includeCommission = false;

                                if (Model.BetIdToSystem.TryGetValue(clearedOrderSummary.BetId, out string systemNm))
                                {
                                    systemName = systemNm;

                                    // The first control setting with a matching name is used. If
                                    // none matches, the display name stays empty and commission
                                    // stays off, even though the system name is filled in.
                                    ControlSettings controlSettings = SystemSettings.SystemControlSettings.Where(x => x.SystemName == systemName).FirstOrDefault();
                                    if (controlSettings != null)
                                    {
                                        // Only the short display name is shown, with surrounding
                                        // whitespace trimmed.
                                        systemDisplayName = controlSettings.SystemDisplayNameShort.Trim();
                                        includeCommission = controlSettings.IncludeCommission;
                                    }
                                }

                                // Finds an existing row by bet id. Updating that object in place
                                // keeps the same row instance in the collection rather than
                                // swapping it.
                                ClearedOrderData clearedOrderData = ClearedOrderDataSource.FirstOrDefault(x => x.BetId == clearedOrderSummary.BetId);

                                if (clearedOrderData != null)
                                {
                                    clearedOrderData.System = systemName;
                                    clearedOrderData.SystemDisplayName = systemDisplayName;
                                    clearedOrderData.BetId = clearedOrderSummary.BetId;
                                    clearedOrderData.Runner = runnerName;
                                    clearedOrderData.Price = clearedOrderSummary.PriceMatched;
                                    clearedOrderData.Size = clearedOrderSummary.SizeSettled;
                                    clearedOrderData.SizeCancelled = clearedOrderSummary.SizeCancelled;
                                    clearedOrderData.PriceReduced = clearedOrderSummary.PriceReduced;
                                    clearedOrderData.BetCount = clearedOrderSummary.BetCount;
                                    clearedOrderData.PlacedDate = clearedOrderSummary.PlacedDate;
                                    clearedOrderData.SettledDate = clearedOrderSummary.SettledDate;
                                    clearedOrderData.EventType = marketCatalogue.EventType.Name;
                                    clearedOrderData.EventName = marketCatalogue.Event.Name;
                                    clearedOrderData.Market = marketCatalogue.MarketName;
                                    clearedOrderData.MarketStartTime = marketCatalogue.ActualMarketStartTime;
                                    clearedOrderData.EventTypeId = clearedOrderSummary.EventTypeId;
                                    clearedOrderData.EventId = clearedOrderSummary.EventId;
                                    clearedOrderData.MarketId = clearedOrderSummary.MarketId;
                                    clearedOrderData.SelectionId = clearedOrderSummary.SelectionId;
                                    clearedOrderData.Handicap = clearedOrderSummary.Handicap;
                                    clearedOrderData.PersistenceType = clearedOrderSummary.PersistenceType.ToString();
                                    clearedOrderData.OrderType = clearedOrderSummary.OrderType.ToString();
                                    clearedOrderData.Side = clearedOrderSummary.Side.ToString();
                                    clearedOrderData.PriceRequested = clearedOrderSummary.PriceRequested;
                                    clearedOrderData.SimulatedOrder = clearedOrderSummary.SimulatedOrder;
                                    clearedOrderData.SimulatedOrderPlacedInLiveMode = clearedOrderSummary.SimulatedOrderPlacedInLiveMode;

                                    // With commission included, Profit is the after-commission
                                    // figure and Commission is derived from the two profits. For
                                    // example, Profit 10 and ProfitAfterCommission 9.5 give Profit
                                    // 9.5 and Commission 0.5. Otherwise Profit stays 10 and
                                    // Commission is copied from the summary.
                                    if (includeCommission)
                                    {
                                        clearedOrderData.Profit = clearedOrderSummary.ProfitAfterCommission;
                                        clearedOrderData.Commission = clearedOrderSummary.Profit - clearedOrderSummary.ProfitAfterCommission;
                                    }
                                    else
                                    {
                                        clearedOrderData.Profit = clearedOrderSummary.Profit;
                                        clearedOrderData.Commission = clearedOrderSummary.Commission;
                                    }
                                }
                                else
                                {
                                    // A bet with no row yet gets a new row carrying the same
                                    // fields as the update branch above.
                                    var dataItem = new ClearedOrderData
                                    {
                                        System = systemName,
                                        SystemDisplayName = systemDisplayName,
                                        BetId = clearedOrderSummary.BetId,
                                        Runner = runnerName,
                                        Price = clearedOrderSummary.PriceMatched,
                                        Size = clearedOrderSummary.SizeSettled,
                                        SizeCancelled = clearedOrderSummary.SizeCancelled,
                                        PriceReduced = clearedOrderSummary.PriceReduced,
                                        BetCount = clearedOrderSummary.BetCount,
                                        PlacedDate = clearedOrderSummary.PlacedDate,
                                        SettledDate = clearedOrderSummary.SettledDate,
                                        EventType = marketCatalogue.EventType.Name,
                                        EventName = marketCatalogue.Event.Name,
                                        Market = marketCatalogue.MarketName,
                                        MarketStartTime = marketCatalogue.ActualMarketStartTime,
                                        EventTypeId = clearedOrderSummary.EventTypeId,
                                        EventId = clearedOrderSummary.EventId,
                                        MarketId = clearedOrderSummary.MarketId,
                                        SelectionId = clearedOrderSummary.SelectionId,
                                        Handicap = clearedOrderSummary.Handicap,
                                        PersistenceType = clearedOrderSummary.PersistenceType.ToString(),
                                        OrderType = clearedOrderSummary.OrderType.ToString(),
                                        Side = clearedOrderSummary.Side.ToString(),
                                        PriceRequested = clearedOrderSummary.PriceRequested,
                                        SimulatedOrder = clearedOrderSummary.SimulatedOrder,
                                        SimulatedOrderPlacedInLiveMode = clearedOrderSummary.SimulatedOrderPlacedInLiveMode,                                        
                                    };

                                    // This is the same commission choice as in the update branch,
                                    // so new and refreshed rows report profit the same way.
                                    if (includeCommission)
                                    {
                                        dataItem.Profit = clearedOrderSummary.ProfitAfterCommission;
                                        dataItem.Commission = clearedOrderSummary.Profit - clearedOrderSummary.ProfitAfterCommission;
                                    }
                                    else
                                    {
                                        dataItem.Profit = clearedOrderSummary.Profit;
                                        dataItem.Commission = clearedOrderSummary.Commission;
                                    }

                                    // The row is queued rather than added directly, and it joins
                                    // the collection only after the removals below.
                                    clearedOrderDataToAdd.Add(dataItem);
                                }
                            }
                        }
                    }
                }

                // Stale rows are removed before new rows are added, so the bulk add runs against
                // an already reduced collection.
                if (clearedOrderDataToRemove.Count > 0)
                    ClearedOrderDataSource.Remove(clearedOrderDataToRemove);

                // Sorting happens only when something was added. Rows that were only updated or
                // removed leave the existing order unchanged.
                if (clearedOrderDataToAdd.Count > 0)
                {
                    ClearedOrderDataSource.AddRange(clearedOrderDataToAdd);

                    // The sort has its own try, so a failure while sorting is logged without
                    // affecting the rows already added.
                    try
                    {
                        // Comparing y to x orders rows by BetId descending as strings, not
                        // numbers. For example, "9" sorts ahead of "10" because the comparison is
                        // character by character.
                        ClearedOrderDataSource.Sort((x, y) =>
                        {
                            return string.Compare(y.BetId, x.BetId);
                        });
                    }
                    catch (Exception ex)
                    {
                        NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure in the refresh is logged and swallowed. Changes made before the
                // exception stay in place.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
        }

        /// <summary>
        /// Returns a new list of every cleared order whose market catalogue is known, ordered by
        /// PlacedDate ascending. It ignores DisplayAllResults, the selected event, ShowExternalBets
        /// and DisplayOrder, and it leaves ClearedOrderDataSource untouched.
        /// </summary>
        public List<ClearedOrderData> GetClearedOrderDataList()
        {
            // The list is created before the try so that, after an exception, the rows built so
            // far are still sorted and returned.
            List<ClearedOrderData> tempList = new List<ClearedOrderData>();

            try
            {
                // Works from a ToArray snapshot of ClearedOrdersDict, as the refresh does.
                foreach (ClearedOrderSummary clearedOrderSummary in Model.ClearedOrdersDict.ToArray().Select(x => x.Value).ToList())
                {
                    // Orders without a catalogue entry are left out of the result entirely,
                    // because runner, event and market names come from the catalogue.
                    if (Model.MarketCatalogueDict.TryGetValue(clearedOrderSummary.MarketId, out MarketCatalogue marketCatalogue))
                    {
                        // Maps selection id to position in the runner list; for a duplicate
                        // selection id the last index wins.
                        ConcurrentDictionary<long, int> runnerIndex = new ConcurrentDictionary<long, int>();

                        for (var index = 0; index < marketCatalogue.Runners.Count; index++)
                        {
                            runnerIndex.AddOrUpdate(marketCatalogue.Runners[index].SelectionId, index,
                                (key, oldValue) => index);
                        }

                        // An order whose selection is not in the catalogue gets an empty runner name, and the
                        // remaining orders are still built.
                        string runnerName = runnerIndex.TryGetValue(clearedOrderSummary.SelectionId, out int runnerListPos) ? marketCatalogue.Runners[runnerListPos].RunnerName : "";

                        // An order with no system mapping keeps empty names and the raw profit and
                        // commission figures.
                        string systemName = "";
                        string systemDisplayName = "";
                        bool includeCommission = false;

                        if (Model.BetIdToSystem.TryGetValue(clearedOrderSummary.BetId, out string systemNm))
                        {
                            systemName = systemNm;

                            // Uses the first control setting whose name matches. With no match,
                            // the display name stays empty and commission is not applied.
                            ControlSettings controlSettings = SystemSettings.SystemControlSettings.Where(x => x.SystemName == systemName).FirstOrDefault();
                            if (controlSettings != null)
                            {
                                systemDisplayName = controlSettings.SystemDisplayNameShort.Trim();
                                includeCommission = controlSettings.IncludeCommission;
                            }
                        }

                        // Builds the row with the same field mapping ClearedOrderRefresh uses, so
                        // both views show the same values for a given order.
                        var dataItem = new ClearedOrderData
                        {
                            System = systemName,
                            SystemDisplayName = systemDisplayName,
                            BetId = clearedOrderSummary.BetId,
                            Runner = runnerName,
                            Price = clearedOrderSummary.PriceMatched,
                            Size = clearedOrderSummary.SizeSettled,
                            SizeCancelled = clearedOrderSummary.SizeCancelled,
                            PriceReduced = clearedOrderSummary.PriceReduced,
                            BetCount = clearedOrderSummary.BetCount,
                            PlacedDate = clearedOrderSummary.PlacedDate,
                            SettledDate = clearedOrderSummary.SettledDate,
                            EventType = marketCatalogue.EventType.Name,
                            EventName = marketCatalogue.Event.Name,
                            Market = marketCatalogue.MarketName,
                            MarketStartTime = marketCatalogue.ActualMarketStartTime,
                            EventTypeId = clearedOrderSummary.EventTypeId,
                            EventId = clearedOrderSummary.EventId,
                            MarketId = clearedOrderSummary.MarketId,
                            SelectionId = clearedOrderSummary.SelectionId,
                            Handicap = clearedOrderSummary.Handicap,
                            PersistenceType = clearedOrderSummary.PersistenceType.ToString(),
                            OrderType = clearedOrderSummary.OrderType.ToString(),
                            Side = clearedOrderSummary.Side.ToString(),
                            PriceRequested = clearedOrderSummary.PriceRequested,
                            SimulatedOrder = clearedOrderSummary.SimulatedOrder,
                            SimulatedOrderPlacedInLiveMode = clearedOrderSummary.SimulatedOrderPlacedInLiveMode
                        };

                        // With commission included, Profit 10 and ProfitAfterCommission 9.5 become
                        // Profit 9.5 and Commission 0.5. Otherwise Profit is 10 and Commission
                        // comes from the summary.
                        if (includeCommission)
                        {
                            dataItem.Profit = clearedOrderSummary.ProfitAfterCommission;
                            dataItem.Commission = clearedOrderSummary.Profit - clearedOrderSummary.ProfitAfterCommission;
                        }
                        else
                        {
                            dataItem.Profit = clearedOrderSummary.Profit;
                            dataItem.Commission = clearedOrderSummary.Commission;
                        }

                        tempList.Add(dataItem);
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }

            // Sorting by PlacedDate ascending gives the oldest bet first, the reverse of the
            // BetId-descending order of the grid collection.
            return tempList.OrderBy(x => x.PlacedDate).ToList();
        }        

        /// <summary>
        /// Recomputes per-system rows and a TOTAL row from each system's staking statistics. It
        /// also sets the view model's summary figures for total profit, virtual wallet, unsettled
        /// bets and the largest next stake.
        /// </summary>
        private void SystemPerformanceUpdate()
        {
            try
            {
                // With no system settings dictionary the method does nothing, so all rows and
                // summary properties keep their previous values.
                if (Model.SystemSettingsDict != null)
                {
                    // TOTAL rows that IsBottomRowToRemove accepts are captured now but removed
                    // only near the end, after the new rows have been worked out.
                    var bottomRow = SystemPerformanceDataSource.Where(x => x.SystemName == "TOTAL").Where(IsBottomRowToRemove).ToList();

                    // Collects rows that did not exist yet, for a single add and sort at the end.
                    var tempList1 = new List<SystemPerformanceData>();

                    // These are running totals over every system, active or not, used for the
                    // TOTAL row and the summary properties.
                    int winsTotal = 0;
                    int lossesTotal = 0;
                    double profitLossTotal = 0;
                    double balanceTotal = 0;
                    double balanceMinTotal = 0;
                    double balanceMaxTotal = 0;
                    int unsettledBetsTotal = 0;
                    double maxNextStake = 0;

                    // Iterates a ToArray snapshot of the system settings.
                    foreach (var control in Model.SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
                    {
                        var systemName = control.SystemName;
                        var displayName = control.SystemDisplayNameShort.Trim();
                        var nextStake = 0d;

                        // Only active systems get a next stake. An inactive system, or an active
                        // one with no NextStakeInfo entry, shows 0.
                        if (control.SystemActive)
                        {
                            if (Model.NextStakeInfoDict.TryGetValue(systemName, out NextStakeInfo nextStakeInfo))
                                nextStake = nextStakeInfo.BetToPlace.Size;

                            // The maximum starts at 0 and tracks only active stakes. For example,
                            // active systems with stakes 2.0 and 5.0 plus an inactive one give
                            // 5.0.
                            if (nextStake > maxNextStake)
                                maxNextStake = nextStake;
                        }

                        // Counts distinct markets rather than bets, so two unsettled bets of one
                        // system on the same market count as 1.
                        var unsettledBets = Model.BetsNotSettledDict.ToArray().Where(x => x.Value.SystemName == systemName).Select(y => y.Value.MarketId).Distinct().Count();

                        BetResult stakingStats = control.StakingPlan.StakingProgress.StakingStats;

                        // Profit, wins, losses and balances come from the staking plan's
                        // statistics, not from the cleared orders.
                        profitLossTotal += stakingStats.PLCum;
                        winsTotal += stakingStats.Wins;
                        lossesTotal += stakingStats.Losses;

                        unsettledBetsTotal += unsettledBets;

                        balanceTotal += stakingStats.Balance;
                        balanceMinTotal += stakingStats.BalanceMin;
                        balanceMaxTotal += stakingStats.BalanceMax;

                        // An existing row is matched by the system name from settings.
                        SystemPerformanceData systemPerformanceData = SystemPerformanceDataSource.FirstOrDefault(x => x.SystemName == systemName);

                        if (systemPerformanceData != null)
                        {

                            // Each property is assigned only when its value differs, so an
                            // unchanged value does not go through the setter again. The stored
                            // name carries the "System" prefix.
                            if (systemPerformanceData.SystemName != "System" + stakingStats.SystemName)
                                systemPerformanceData.SystemName = "System" + stakingStats.SystemName;
                            if (systemPerformanceData.SystemDisplayName != displayName) systemPerformanceData.SystemDisplayName = displayName;
                            if (systemPerformanceData.PLCum != stakingStats.PLCum) systemPerformanceData.PLCum = stakingStats.PLCum;
                            if (systemPerformanceData.Balance != stakingStats.Balance) systemPerformanceData.Balance = stakingStats.Balance;
                            if (systemPerformanceData.BalanceMin != stakingStats.BalanceMin) systemPerformanceData.BalanceMin = stakingStats.BalanceMin;
                            if (systemPerformanceData.BalanceMax != stakingStats.BalanceMax) systemPerformanceData.BalanceMax = stakingStats.BalanceMax;
                            if (systemPerformanceData.Wins != stakingStats.Wins) systemPerformanceData.Wins = stakingStats.Wins;
                            if (systemPerformanceData.WinsConsec != stakingStats.WinsConsec) systemPerformanceData.WinsConsec = stakingStats.WinsConsec;
                            if (systemPerformanceData.Losses != stakingStats.Losses) systemPerformanceData.Losses = stakingStats.Losses;
                            if (systemPerformanceData.LossesConsec != stakingStats.LossesConsec) systemPerformanceData.LossesConsec = stakingStats.LossesConsec;
                            if (systemPerformanceData.ToRecoverTotal != stakingStats.ToRecoverTotal) systemPerformanceData.ToRecoverTotal = stakingStats.ToRecoverTotal;
                            if (systemPerformanceData.ToRecoverInCycle != stakingStats.ToRecoverInCycle) systemPerformanceData.ToRecoverInCycle = stakingStats.ToRecoverInCycle;
                            if (systemPerformanceData.NextStake != nextStake) systemPerformanceData.NextStake = nextStake;
                            if (systemPerformanceData.UnsettledBets != unsettledBets) systemPerformanceData.UnsettledBets = unsettledBets;
                            if (systemPerformanceData.BetNo != stakingStats.BetCount) systemPerformanceData.BetNo = stakingStats.BetCount;
                        }
                        else
                        {
                            // A system with no matching row gets a new one, which is queued for
                            // the bulk add below.
                            SystemPerformanceData newSystemPerformanceData = new SystemPerformanceData
                            {
                                SystemName= "System" + stakingStats.SystemName,
                                SystemDisplayName= displayName,
                                PLCum= stakingStats.PLCum,
                                Balance= stakingStats.Balance,
                                BalanceMin= stakingStats.BalanceMin,
                                BalanceMax= stakingStats.BalanceMax,
                                Wins= stakingStats.Wins,
                                WinsConsec= stakingStats.WinsConsec,
                                Losses= stakingStats.Losses,
                                LossesConsec= stakingStats.LossesConsec,
                                ToRecoverTotal= stakingStats.ToRecoverTotal,
                                ToRecoverInCycle= stakingStats.ToRecoverInCycle,
                                NextStake= nextStake,
                                UnsettledBets= unsettledBets
                            };
                            newSystemPerformanceData.BetNo = newSystemPerformanceData.BetCount;
                            tempList1.Add(newSystemPerformanceData);
                        }
                    }

                    // The largest stake among active systems, or 0 when none is active or has a
                    // next stake.
                    MaxNextStake = maxNextStake;

                    // Adds profit from cleared orders to the staking totals. Only orders in the
                    // model's current event type count, and orders mapped to "MANUAL_BET" are
                    // excluded.
                    double profitLossTotalAPI = 0;

                    List<string> manualBetIdList = Model.BetIdToSystem.ToArray().Where(x => x.Value == "MANUAL_BET").Select(x => x.Key).ToList();

                    // Orders without any system mapping are included here, since the exclusion
                    // tests only for manual bets. For example, two such orders with
                    // after-commission profits of 3 and -1 add 2.
                    foreach (var clearedOrder in Model.ClearedOrdersDict.ToArray().Where(x => x.Value.EventTypeId == Model.EventTypeId && !manualBetIdList.Contains(x.Key)).Select(x => x.Value).ToList())
                    {
                        profitLossTotalAPI += clearedOrder.ProfitAfterCommission;
                    }

                    // The headline total is the staking profit of every system plus the profit
                    // from the cleared orders above.
                    var totalProfitLoss = profitLossTotal + profitLossTotalAPI;

                    // A 0.001 tolerance keeps floating-point noise from reassigning the property
                    // on every pass.
                    if (Math.Abs(TotalPL - totalProfitLoss) > 0.001)
                        TotalPL = totalProfitLoss;

                    // This is the sum of the current balances across all systems in the settings
                    // dictionary, compared with the same 0.001 tolerance.
                    var ccVirtualBalanceTotal = Model.SystemSettingsDict.ToArray().Sum(x => x.Value.StakingPlan.StakingProgress.StakingStats.Balance);

                    if (Math.Abs(ccVirtualBalanceTotal - VirtualWalletTotal) > 0.001)
                        VirtualWalletTotal = ccVirtualBalanceTotal;

                    // Assigned on every pass, unlike the tolerance-checked totals above.
                    UnsettledBets = unsettledBetsTotal;

                    // Only the first TOTAL row found is updated. When one exists, its PLCum takes
                    // the summed staking profit, with the same 0.001 tolerance as above.
                    var performanceDataTotal = SystemPerformanceDataSource.Where(x => x.SystemName == "TOTAL").FirstOrDefault();

                    if (performanceDataTotal != null)
                    {
                        if (Math.Abs(performanceDataTotal.PLCum - profitLossTotal)  > 0.001)
                            performanceDataTotal.PLCum = profitLossTotal;
                        if (performanceDataTotal.Wins != winsTotal)
                            performanceDataTotal.Wins = winsTotal;
                        if (performanceDataTotal.Losses != lossesTotal)
                            performanceDataTotal.Losses = lossesTotal;
                        if (Math.Abs(performanceDataTotal.Balance - balanceTotal) > 0.001)
                            performanceDataTotal.Balance = balanceTotal;
                        if (performanceDataTotal.UnsettledBets != UnsettledBets)
                            performanceDataTotal.UnsettledBets = UnsettledBets;
                    }
                    else
                    {
                        // When no TOTAL row exists, one is created with its profit taken from
                        // TotalPL as set above.
                        SystemPerformanceData newSystemPerformanceData = new SystemPerformanceData
                        {
                            SystemName = "TOTAL",
                            SystemDisplayName = "TOTAL",
                            PLCum = TotalPL,
                            Wins = winsTotal,
                            Losses = lossesTotal,
                            Balance = balanceTotal,
                            UnsettledBets = UnsettledBets
                        };
                        tempList1.Add(newSystemPerformanceData);
                    }

                    // The TOTAL rows picked at the start are removed only now, after the totals
                    // have been read and written.
                    if (bottomRow.Count > 0)
                        SystemPerformanceDataSource.Remove(bottomRow);

                    // Sorting happens only when rows were added. SystemName is compared
                    // descending, so "TOTAL" sorts above names starting with "System" because "T"
                    // follows "S".
                    if (tempList1.Count > 0)
                    {
                        SystemPerformanceDataSource.AddRange(tempList1);
                        SystemPerformanceDataSource.Sort((x, y) => y.SystemName.CompareTo(x.SystemName));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, leaving the rows and properties as far as
                // the update had reached.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
        }
#endregion private methods
    }
}
