/*
 * Keeps the live event grid (EventDataSource) in step with the set of checked market ids on each
 * refresh. Rows whose market is no longer checked are collected first. Each checked market that
 * has a catalogue entry then either updates its existing row from the market book, stored current
 * orders and cleared orders, or gets a new row built. New rows are added in one batch and the grid
 * is re-sorted by start time and then market id. The method reads the shared Model dictionaries
 * and storedCurrentOrdersDict, may remove entries from storedCurrentOrdersDict, and logs any
 * exception instead of throwing.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair;
using BetBotPro.Helpers;
using BetBotPro.Settings;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using BetBotPro.Models.Betfair.Methods;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Only the keys of checkedMarkets are read; the values are ignored. A checked market with
        /// no MarketCatalogueDict entry is neither updated nor added, and because it is still
        /// checked it is also not removed, so its existing row keeps its old values.
        /// </summary>
        private void LiveEventRefresh(ConcurrentDictionary<string, string> checkedMarkets)
        {
            try
            {
                // The remove list is taken before any rows are added, so rows created in this pass
                // can never be removed in the same pass.
                List<EventData> removeList = EventDataSource
                      .Where(item => !checkedMarkets.ContainsKey(item.MarketId))
                      .ToList();

                // New rows are gathered here and added once after the loop, so the sort below runs
                // at most once per refresh.
                List<EventData> addList = new List<EventData>();

                // The keys are copied to a list first, so other threads changing checkedMarkets
                // during the loop do not affect the iteration.
                foreach (string marketId in checkedMarkets.ToArray().Select(x => x.Key).ToList())
                {
                    if (Model.MarketCatalogueDict.TryGetValue(marketId, out MarketCatalogue mCatalogue))
                    {
                        // These defaults hold when there is no market book yet: INACTIVE later
                        // becomes an empty status string, the row is not in play and there are no
                        // winners.
                        bool marketBookAvailable = false;
                        MarketStatus status = MarketStatus.INACTIVE;
                        bool inplay = false;
                        string winners = "";

                        if (Model.MarketBookDict.TryGetValue(marketId, out MarketBook mBook))
                        {
                            marketBookAvailable = true;
                            status = mBook.Status;
                            inplay = mBook.IsInplay;
                            winners = mBook.Winners;
                        }

                        string betSummary = "";
                        int matchedBetsCount = 0; ;

                        // A snapshot of the stored current orders for this market; every order
                        // counts here, whether or not it passes the display filter below.
                        List<CurrentOrderSummary> retrievedBets = storedCurrentOrdersDict.ToArray()
                            .Where(x => x.Value.MarketId == marketId)
                            .Select(x => x.Value)
                            .ToList();

                        if (retrievedBets.Count > 0)
                        {
                            // matchedBetsCount is the unfiltered order count and only decides
                            // whether the per-bet rows are refreshed further down.
                            matchedBetsCount = retrievedBets.Count;

                            int betCount = 0;
                            int casBetCount = 0;
                            foreach (CurrentOrderSummary bet in retrievedBets)
                            {
                                // An order is counted when external bets are shown, or when it
                                // maps to a known system and DisplayOrder accepts it for the
                                // current live or simulated mode.
                                if (ApplicationSettings.ShowExternalBets || (Model.BetIdToSystem.TryGetValue(bet.BetId, out string systemName) && bet.DisplayOrder(Model.IsBettingLive)))
                                {
                                    // Orders present in BetsCancelledVoidedLapsedDict go to the
                                    // cancelled/voided/lapsed count; all other counted orders go
                                    // to the normal count.
                                    if(Model.BetsCancelledVoidedLapsedDict.TryGetValue(bet.BetId, out BetToPlace cancelledBet))
                                    {
                                        casBetCount++;
                                    }
                                    else
                                    {
                                        betCount++;
                                    }
                                }
                            }

                            string betString = "";
                            if (betCount > 0)
                            {
                                betString = $"{betCount} {(betCount == 1 ? "Bet" : "Bets")}";
                            }

                            string casBetString = "";
                            if (casBetCount > 0)
                            {
                                casBetString = $"{casBetCount} {(casBetCount == 1 ? "Bet Cancelled/Voided/Lapsed" : "Bets Cancelled/Voided/Lapsed")}";
                            }

                            // Example: 2 normal and 1 cancelled order give "2 Bets. 1 Bet
                            // Cancelled/Voided/Lapsed."; only 1 cancelled gives "1 Bet
                            // Cancelled/Voided/Lapsed."; none passing the filter gives an empty
                            // summary.
                            if (betCount > 0)
                            {
                                if (casBetCount > 0)
                                {
                                    betSummary = $"{betString}. {casBetString}.";
                                }
                                else
                                {
                                    betSummary = $"{betString}.";
                                }
                            }
                            else if (casBetCount > 0)
                            {
                                betSummary = $"{casBetString}.";
                            }
                            else
                            {
                                betSummary = "";
                            }
                        }

                        List<ClearedOrderSummary> retrievedClearedOrders;

                        // The cleared orders use the same visibility rule as the current orders:
                        // with external bets hidden, an order must map to a system and pass
                        // DisplayOrder.
                        if (ApplicationSettings.ShowExternalBets)
                        {
                            retrievedClearedOrders = Model.ClearedOrdersDict.ToArray()
                                .Where(x => x.Value.MarketId == marketId)
                                .Select(x => x.Value)
                                .ToList();
                        }
                        else
                        {
                            retrievedClearedOrders = Model.ClearedOrdersDict.ToArray()
                                .Where(x => x.Value.MarketId == marketId && Model.BetIdToSystem.ContainsKey(x.Value.BetId) && x.Value.DisplayOrder(Model.IsBettingLive))
                                .Select(x => x.Value)
                                .ToList();
                        }

                        int clearedBetsCount = retrievedClearedOrders.Count;
                        double profitLoss = 0;

                        // Each cleared order uses the commission setting of its own system. A
                        // system with no ControlSettings entry uses the gross Profit. Example:
                        // 5.00 gross and 4.75 after commission with IncludeCommission on, plus
                        // -2.00 from an unknown system, sums to 2.75.
                        foreach (ClearedOrderSummary result in retrievedClearedOrders)
                        {
                            bool useCommission = false;
                            ControlSettings controlSettings = SystemSettings.SystemControlSettings
                                .Where(x => x.SystemName == result.SystemName)
                                .FirstOrDefault();

                            if (controlSettings != null)
                            {
                                useCommission = controlSettings.IncludeCommission;
                            }

                            if (useCommission)
                            {
                                profitLoss += result.ProfitAfterCommission;
                            }
                            else
                            {
                                profitLoss += result.Profit;
                            }
                        }

                        // The existing row is found by market id; if several rows share the id,
                        // only the first is updated.
                        EventData matchingItem = EventDataSource.Where(x => x.MarketId == marketId).FirstOrDefault();
                        if (matchingItem != null)
                        {
                            // update EventData object with current data
                            // at this point we already know it's a Betting event market

                            matchingItem.IsImportedSelection = _importedSelectionDict.ContainsKey(marketId);

                            // A status of INACTIVE, whether real or the default used when there is
                            // no market book, is shown as an empty string.
                            string marketStatus = "";
                            if (status != MarketStatus.INACTIVE)
                            {
                                marketStatus = status.ToString();
                            }

                            // Each field below is compared before it is assigned, so a refresh
                            // that finds nothing new writes nothing to the row.
                            if (matchingItem.Status != marketStatus)
                            {
                                matchingItem.Status = marketStatus;
                            }

                            string alert = "";
                            // The flag is only recomputed when a market book exists. Without one,
                            // FlagStatus keeps its previous value, while Inplay is still cleared
                            // to an empty string at the comparison further down.
                            if (marketBookAvailable)
                            {
                                alert = inplay ? "In Play" : "";

                                string flag = "";
                                // The checks run in priority order: in play and OPEN, then
                                // SUSPENDED, then CLOSED, then a market that will turn in play.
                                // For example, a suspended in-play market gets flag_red, and an
                                // open pre-play market with IsTurnInPlayEnabled gets flag_yellow.
                                if (inplay && status == MarketStatus.OPEN)
                                {
                                    flag = "flag_green";
                                }
                                else if (status == MarketStatus.SUSPENDED)
                                {
                                    flag = "flag_red";
                                }
                                else if (status == MarketStatus.CLOSED)
                                {
                                    flag = "flag_finish";
                                }
                                else if (mCatalogue.Description.IsTurnInPlayEnabled) // not inplay, check if in-play upcoming
                                {
                                    flag = "flag_yellow";
                                }
                                else
                                {
                                    flag = "noflag";
                                }

                                if (matchingItem.FlagStatus != flag)
                                {
                                    matchingItem.FlagStatus = flag;
                                }
                            }

                            if (matchingItem.StartTime != mCatalogue.ActualMarketStartTime)
                            {
                                matchingItem.StartTime = mCatalogue.ActualMarketStartTime;
                            }

                            if (matchingItem.LocalTimeOffset != ApplicationSettings.LocalTimeDisplay)
                            {
                                matchingItem.LocalTimeOffset = ApplicationSettings.LocalTimeDisplay;
                            }

                            if (matchingItem.Inplay != alert)
                            {
                                matchingItem.Inplay = alert;
                            }

                            if (matchingItem.Winners != winners)
                            {
                                matchingItem.Winners = winners;
                            }

                            if (matchingItem.Bets != betSummary)
                            {
                                matchingItem.Bets = betSummary;
                            }

                            // The change is captured before the assignment just below, so the
                            // alert block further down still sees it even though the row already
                            // holds the new value.
                            bool profitLossChanged = matchingItem.ProfitLoss != profitLoss;
                            // ProfitLoss is only written when the market has visible cleared
                            // orders; with none, the row keeps whatever value it had.
                            if (clearedBetsCount > 0)
                            {
                                if (matchingItem.ProfitLoss != profitLoss)
                                {
                                    matchingItem.ProfitLoss = profitLoss;
                                }
                            }

                            if (clearedBetsCount > 0)
                            {
                                if (profitLossChanged)
                                {
                                    matchingItem.ProfitLoss = profitLoss;
                                    // The alert needs desktop alerts switched on and a non-null
                                    // winners value. It sends the row name, profit/loss and
                                    // winners, then calls StopConditionAlerts. It fires only on
                                    // the refresh where the total changes, because later refreshes
                                    // compare equal.
                                    if (ApplicationSettings.ShowDesktopAlerts && winners != null)
                                    {
                                        DesktopAlertAction.Invoke("Result Alert", matchingItem.DisplayName + Environment.NewLine + $"Profit/Loss: {profitLoss}" + Environment.NewLine + "Winner(s): " + winners);
                                        StopConditionAlerts();
                                    }
                                }
                            }

                            // update race status
                            string marketIdCleansed = "";

                            // The race status lookup key is the market id on Betdaq, and otherwise
                            // the event id plus the start time as HHmm. For example, event 123
                            // starting at 14:05 gives "123.1405". The new-row path further down
                            // always uses the second form.
                            if(mainExchange == Exchange.Betdaq)
                            {
                                marketIdCleansed = marketId;
                            }
                            else
                            {
                                marketIdCleansed = mCatalogue.Event.Id + "." + mCatalogue.ActualMarketStartTime.ToString("HHmm");
                            }

                            string raceStatus = "";

                            // Any non-empty Winners forces "RESULT". Otherwise the status comes
                            // from RaceStatusDict, and a miss leaves raceStatus null, because
                            // TryGetValue sets the out string to its default.
                            if(!string.IsNullOrEmpty(matchingItem.Winners))
                            {
                                raceStatus = "RESULT";
                            }
                            else
                            {
                                Model.RaceStatusDict.TryGetValue(marketIdCleansed, out raceStatus);
                            }

                            if (matchingItem.RaceStatus != raceStatus)
                            {
                                matchingItem.RaceStatus = raceStatus;
                            }

                            // Per-bet rows are refreshed for every stored order on this market,
                            // without the ShowExternalBets filter used for the summary; the
                            // filtering happens when a new row is created.
                            if (matchedBetsCount > 0)
                            {
                                // A fresh snapshot is taken because the loop body may remove
                                // entries from storedCurrentOrdersDict.
                                foreach (KeyValuePair<string, CurrentOrderSummary> bet in storedCurrentOrdersDict.ToArray().Where(x => x.Value.MarketId == marketId).ToList())
                                {
                                    // Bet rows are matched to orders by BetId; only the first
                                    // matching row is updated.
                                    EventBetData eventBetDataRowMatching = matchingItem.BetData
                                        .Where(x => x.BetId == bet.Value.BetId)
                                        .FirstOrDefault();

                                    if (eventBetDataRowMatching != null)
                                    {
                                        // update stored eventbetdata row with updated price/size as price possibly updated
                                        if (eventBetDataRowMatching.Price != bet.Value.PriceSize.Price)
                                        {
                                            eventBetDataRowMatching.Price = bet.Value.PriceSize.Price;
                                        }

                                        if (eventBetDataRowMatching.Size != bet.Value.PriceSize.Size)
                                        {
                                            eventBetDataRowMatching.Size = bet.Value.PriceSize.Size;
                                        }

                                        // fetch and update cleared order info
                                        if (Model.ClearedOrdersDict.TryGetValue(bet.Value.BetId, out ClearedOrderSummary cOrder))
                                        {
                                            // The profit shown on a bet row follows the same
                                            // commission rule as the market total, using the
                                            // cleared order's own system.
                                            bool useCommission = false;
                                            ControlSettings controlSettings = SystemSettings.SystemControlSettings
                                                .Where(x => x.SystemName == cOrder.SystemName)
                                                .FirstOrDefault();

                                            if (controlSettings != null)
                                            {
                                                useCommission = controlSettings.IncludeCommission;
                                            }

                                            double useProfit;
                                            if (useCommission)
                                            {
                                                useProfit = cOrder.ProfitAfterCommission;
                                            }
                                            else
                                            {
                                                useProfit = cOrder.Profit;
                                            }

                                            if (eventBetDataRowMatching.Profit != useProfit)
                                            {
                                                eventBetDataRowMatching.Profit = useProfit;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // new bet was added
                                        EventBetData newMatching = new EventBetData();

                                        // A new bet row needs both a system mapping for the bet
                                        // and a catalogue for its market. If either is missing,
                                        // the order is dropped from storedCurrentOrdersDict, so
                                        // later refreshes neither count it nor retry it.
                                        if (Model.BetIdToSystem.TryGetValue(bet.Value.BetId, out string systemNameOrig) && Model.MarketCatalogueDict.TryGetValue(bet.Value.MarketId, out MarketCatalogue mCatalogueBet))
                                        {
                                            // shorten systemname if possible
                                            string systemNameFixed = systemNameOrig;
                                            // The system column stays empty when the system has no
                                            // ControlSettings entry.
                                            string systemName = "";
                                            ControlSettings controlSettings = SystemSettings.SystemControlSettings
                                                .Where(x => x.SystemName == systemNameFixed)
                                                .FirstOrDefault();

                                            if (controlSettings != null)
                                            {
                                                systemName = controlSettings.SystemDisplayNameShort.Trim();
                                            }

                                            // fetch selectionId index for relevant runner in market catalogue
                                            ConcurrentDictionary<long, int> indexDictTemp = new ConcurrentDictionary<long, int>();
                                            // This builds a map from SelectionId to its position
                                            // in the catalogue runner list. If a SelectionId
                                            // repeats, the last index wins.
                                            for (int i = 0; i < mCatalogueBet.Runners.Count; i++)
                                            {
                                                indexDictTemp.AddOrUpdate(mCatalogueBet.Runners[i].SelectionId, i, (key, oldValue) => i);
                                            }

                                            // A bet whose SelectionId is not among the catalogue
                                            // runners is shown with an empty runner name.
                                            newMatching.System = systemName.Trim();
                                            newMatching.Runner = indexDictTemp.TryGetValue(bet.Value.SelectionId, out int runnerIndex) ? mCatalogueBet.Runners[runnerIndex].RunnerName : "";
                                            newMatching.Side = bet.Value.Side.ToString();
                                            newMatching.Price = bet.Value.PriceSize.Price;
                                            newMatching.Size = bet.Value.PriceSize.Size;
                                            newMatching.BetId = bet.Value.BetId;
                                            newMatching.IsSimulatedOrder = bet.Value.SimulatedOrder;

                                            // fetch and update cleared order info
                                            if (Model.ClearedOrdersDict.TryGetValue(bet.Value.BetId, out ClearedOrderSummary cOrder))
                                            {


                                                bool useCommission = false;
                                                ControlSettings controlSettings2 = SystemSettings.SystemControlSettings
                                                    .Where(x => x.SystemName == cOrder.SystemName)
                                                    .FirstOrDefault();

                                                if (controlSettings2 != null)
                                                {
                                                    useCommission = controlSettings2.IncludeCommission;
                                                }

                                                double useProfit;
                                                if (useCommission)
                                                {
                                                    useProfit = cOrder.ProfitAfterCommission;
                                                }
                                                else
                                                {
                                                    useProfit = cOrder.Profit;
                                                }

                                                // Without a cleared order, Profit keeps the default
                                                // value of a new EventBetData.
                                                newMatching.Profit = useProfit;
                                            }

                                            // The new bet row is appended to the end of the row's
                                            // BetData in the order the snapshot yields it.
                                            matchingItem.BetData.Add(newMatching);
                                        }
                                        else
                                        {
                                            // if new selection fails, remove from live current order data
                                            storedCurrentOrdersDict.TryRemove(bet.Value.BetId, out CurrentOrderSummary removedBet);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // new betting market, add to EventData
                            // fetch market data
                            Model.AllMarketsDict.TryGetValue(marketId, out MarketTreeJSONData marketData);
                            // A checked market with a catalogue but no existing row gets a new row
                            // here. Its per-bet BetData rows are not built in this branch; they
                            // are appended by the update path on a later refresh, once the row
                            // exists.
                            EventData addDerivative = new EventData();

                            // This branch always keys the race status by the event id plus the
                            // start time as HHmm, whatever the main exchange is.
                            string marketIdCleansed = mCatalogue.Event.Id + "." + mCatalogue.ActualMarketStartTime.ToString("HHmm");

                            // New rows start with BettingActive set to true.
                            addDerivative.BettingActive = true;
                            addDerivative.StartTime = mCatalogue.ActualMarketStartTime;
                            addDerivative.LocalTimeOffset = ApplicationSettings.LocalTimeDisplay;
                            addDerivative.Country = mCatalogue.Event.CountryCode;
                            addDerivative.IsImportedSelection = _importedSelectionDict.ContainsKey(marketId);
                            addDerivative.Status = "";

                            if (status != MarketStatus.INACTIVE)
                            {
                                addDerivative.Status = status.ToString();
                            }

                            // With no market book, the row starts with an empty Inplay and
                            // FlagStatus is left unset. The flag rules otherwise match the update
                            // path.
                            if (!marketBookAvailable)
                            {
                                addDerivative.Inplay = "";
                            }
                            else
                            {
                                addDerivative.Inplay = inplay ? "In Play" : "";

                                string flag = "";
                                if (inplay && status == MarketStatus.OPEN)
                                {
                                    flag = "flag_green";
                                }
                                else if (status == MarketStatus.SUSPENDED)
                                {
                                    flag = "flag_red";
                                }
                                else if (status == MarketStatus.CLOSED)
                                {
                                    flag = "flag_finish";
                                }
                                else if (mCatalogue.Description.IsTurnInPlayEnabled) // not inplay, check if in-play upcoming
                                {
                                    flag = "flag_yellow";
                                }
                                else
                                {
                                    flag = "noflag";
                                }

                                addDerivative.FlagStatus = flag;
                            }

                            addDerivative.MarketName = mCatalogue.MarketName;
                            addDerivative.EventId = mCatalogue.Event.Id;
                            addDerivative.EventName = mCatalogue.Event.Name;
                            addDerivative.EventTypeId = mCatalogue.EventType.Id;
                            addDerivative.EventTypeName = mCatalogue.EventType.Name;
                            addDerivative.Venue = mCatalogue.Event.Venue;
                            addDerivative.MarketId = marketId;
                            addDerivative.MarketName = mCatalogue.MarketName;
                            addDerivative.MarketType = mCatalogue.Description.MarketType;
                            // RaceName comes from the AllMarketsDict entry fetched for this
                            // market.
                            addDerivative.RaceName = marketData.RaceName;
                            addDerivative.SP = mCatalogue.Description.IsBspMarket;
                            addDerivative.StartTime = mCatalogue.ActualMarketStartTime;
                            // The bet summary and winners computed above are copied straight onto
                            // the new row.
                            addDerivative.Bets = betSummary;
                            addDerivative.Winners = winners;

                            // update race status
                            string raceStatus = "";

                            // As in the update path, winners force "RESULT", and a lookup miss
                            // leaves RaceStatus null.
                            if (!string.IsNullOrEmpty(addDerivative.Winners))
                            {
                                raceStatus = "RESULT";
                            }
                            else
                            {
                                Model.RaceStatusDict.TryGetValue(marketIdCleansed, out raceStatus);
                            }

                            addDerivative.RaceStatus = raceStatus;

                            // A new row only gets a ProfitLoss when the market already has visible
                            // cleared orders.
                            if (clearedBetsCount > 0)
                            {
                                addDerivative.ProfitLoss = profitLoss;
                            }

                            // add the new row to addlist to be bulk added at the end
                            addList.Add(addDerivative);
                        }
                    }
                }

                // remove list of any completed events
                if (removeList.Count > 0)
                {
                    // Removal happens before additions, so rows for markets that were unchecked
                    // are gone before the new rows are merged in.
                    EventDataSource.Remove(removeList);
                }

                // if any new active markets then add to source and update active dict
                if (addList.Count > 0)
                {
                    EventDataSource.AddRange(addList);
                    // The grid is sorted only when rows were added. Rows are ordered by
                    // StartTimeSort; ties fall back to a culture-sensitive string comparison of
                    // MarketIdSort, so two markets with the same start time are ordered by that
                    // key.
                    EventDataSource.Sort((x, y) =>
                    {
                        int result = DateTime.Compare(x.StartTimeSort, y.StartTimeSort);
                        if (result == 0)
                        {
                            result = string.Compare(x.MarketIdSort, y.MarketIdSort);
                        }
                        return result;
                    });
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere is logged at Error level and ends the pass. Rows already
                // updated keep their changes, but the removals and additions after the failure
                // point are skipped until the next refresh.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
        }
    }
}
