/*
 * Keeps the live-events list (EventDataSource) in step with the set of checked markets, and
 * downloads runner silk images into silkDictionary. The refresh reads the market catalogue, the
 * live and closed market snapshots, and the current, cleared and cancelled order dictionaries on
 * Model. From these it builds each market's status, flag, race status, bet summary text,
 * profit/loss and per-bet rows. It then updates the matching row in place or queues a new one,
 * removes rows for markets no longer checked, and re-sorts after any additions. Silk bytes arrive
 * either through a download-completed handler keyed by the request's user state, or through an
 * async loop that is throttled per market and ends by calling LiveDataStreamingRefresh.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Rebuilds the live-events rows from the checked-market keys; the values of checkedMarkets
        /// are never read. Rows are changed in place during the loop, while additions and removals
        /// are collected and applied to EventDataSource only after every market has been processed.
        /// Any exception abandons the rest of the pass, but changes already made to existing rows
        /// stay in place.
        /// </summary>
        private void LiveEventStreamingRefresh(ConcurrentDictionary<string, string> checkedMarkets)
        {
            try
            {
                // Computed before the loop, so a row is dropped only when its market id is no
                // longer a key in checkedMarkets.
                List<EventData> eventDataToRemove = EventDataSource.Where(item => !checkedMarkets.ContainsKey(item.MarketId)).ToList();
                List<EventData> eventDataToAdd = new List<EventData>();

                // Iterates over a snapshot of the keys, so markets checked or unchecked
                // concurrently do not disturb enumeration. A checked market with no catalogue
                // entry is skipped: it is neither updated nor added, and it is not removed either,
                // because it is still checked.
                foreach (string marketId in checkedMarkets.ToArray().Select(x => x.Key).ToList())
                {
                    // These defaults describe a market with no live snapshot: not existing,
                    // INACTIVE, not in play and with no winners text.
                    if (Model.MarketCatalogueDict.TryGetValue(marketId, out MarketCatalogue marketCat))
                    {
                        bool exists = false;
                        MarketStatus marketStatus = MarketStatus.INACTIVE;
                        bool inPlay = false;
                        string winners = "";

                        // Winners come only from the closed-market snapshot. The same local is
                        // then reused for the live snapshot lookup, which overwrites it.
                        if (Model.ClosedMarketSnapDict.TryGetValue(marketId, out MarketSnap market))
                        {
                            winners = market.Winners;
                        }

                        // Without a live snapshot, exists stays false and the status stays
                        // INACTIVE. Both later decide that no flag is set and that Status is left
                        // unchanged.
                        if (Model.MarketSnapDict.TryGetValue(marketId, out market))
                        {
                            exists = true;
                            // A missing status or in-play value falls back to the type's default
                            // instead of throwing.
                            marketStatus = (MarketStatus)market.MarketDefinition.Status.GetValueOrDefault();
                            inPlay = market.MarketDefinition.InPlay.GetValueOrDefault(false);
                        }

                        var displayedOrdersLive = new List<ClearedOrderSummary>();
                        // With external bets shown, every cleared order on the market counts.
                        // Otherwise an order counts only if its bet id maps to a system in
                        // BetIdToSystem and it passes DisplayOrder for the current live or
                        // simulated mode.
                        if (ApplicationSettings.ShowExternalBets)
                        {
                            displayedOrdersLive = Model.ClearedOrdersDict.ToArray().Where(x => x.Value.MarketId == marketId).Select(x => x.Value).ToList();
                        }
                        else
                        {
                            displayedOrdersLive = Model.ClearedOrdersDict.ToArray().Where(x => x.Value.MarketId == marketId
                                && Model.BetIdToSystem.ContainsKey(x.Value.BetId)
                                && x.Value.DisplayOrder(Model.IsBettingLive)).Select(x => x.Value).ToList();
                        }

                        // The number of cleared orders that are displayed. It takes priority over
                        // open orders when the bet count text is built.
                        int clearedBetCount = displayedOrdersLive.Count;
                        double profitLoss = 0;
                        string resultedBets = "";
                        int openBetCount = 0;

                        // Sums profit per bet. Commission is deducted only when the bet's system
                        // has settings with IncludeCommission set; a bet with no matching settings
                        // adds gross profit. Example: Profit 10 and ProfitAfterCommission 9.5 on a
                        // commission-included system add 9.5.
                        foreach (ClearedOrderSummary result in displayedOrdersLive)
                        {
                            bool include = false;
                            ControlSettings settings = SystemSettings.SystemControlSettings.Where(x => x.SystemName == result.SystemName).FirstOrDefault();
                            if (settings != null)
                            {
                                include = settings.IncludeCommission;
                            }

                            if (include)
                            {
                                profitLoss = profitLoss + result.ProfitAfterCommission;
                            }
                            else
                            {
                                profitLoss = profitLoss + result.Profit;
                            }

                            // Checks the running total, not the single bet. Once it becomes NaN it
                            // stays NaN for all later additions, so every later bet in this market
                            // logs again.
                            if (double.IsNaN(profitLoss) || double.IsInfinity(profitLoss))
                            {
                                NLog.Log(global::NLog.LogLevel.Info, "NaN1: " + result.ToString(), "Logs");
                            }
                        }

                        List<Order> orderList = new List<Order>();
                        List<BetToPlace> orderListCancelled = new List<BetToPlace>();

                        // Open and cancelled/voided/lapsed orders use the same external-bet
                        // switch. In filtered mode the cancelled list is checked only against
                        // BetIdToSystem, without DisplayOrder.
                        if (ApplicationSettings.ShowExternalBets)
                        {
                            orderList = Model.OrdersByBetId.ToArray().Where(x => x.Value.MarketId == marketId).Select(x => x.Value).ToList();
                            orderListCancelled = Model.BetsCancelledVoidedLapsedDict.ToArray().Where(x => x.Value.MarketId == marketId).Select(x => x.Value).ToList();
                        }
                        else
                        {
                            orderList = Model.OrdersByBetId.ToArray().Where(x => x.Value.MarketId == marketId
                                && Model.BetIdToSystem.ContainsKey(x.Value.Id) && x.Value.DisplayOrder(Model.IsBettingLive) ).Select(x => x.Value).ToList();
                            orderListCancelled = Model.BetsCancelledVoidedLapsedDict.ToArray().Where(x => x.Value.MarketId == marketId
                                && Model.BetIdToSystem.ContainsKey(x.Value.BetId)).Select(x => x.Value).ToList();
                        }

                        // Includes cancelled/voided/lapsed bets. A market with only such bets
                        // therefore still takes the open-bet branch below, where orderList is
                        // empty and no bet rows are touched.
                        openBetCount = orderList.Count + orderListCancelled.Count;

                        // When the market has no bets of any kind, resultedBets stays empty and
                        // the row's Bets text is cleared.
                        if (openBetCount > 0 || clearedBetCount > 0)
                        {
                            int betCount = 0;
                            int cancelledBetCount = 0;

                            // Cleared and open counts are not added together: cleared bets win
                            // when there are any. Example: 2 cleared, 3 open and 1 cancelled give
                            // "2 Bets. 1 Bet Cancelled/Voided/Lapsed."
                            if (clearedBetCount > 0)
                            {
                                betCount = betCount + clearedBetCount;
                            }
                            else if (orderList.Count > 0)
                            {
                                betCount = betCount + orderList.Count;
                            }
                            
                            if (orderListCancelled.Count > 0)
                            {
                                cancelledBetCount = cancelledBetCount + orderListCancelled.Count;
                            }

                            string orderString = "";

                            if (betCount > 0)
                            {
                                orderString = string.Format("{0} {1}", betCount, ((betCount == 1) ? "Bet" : "Bets"));
                            }

                            string orderStringCancelled = "";

                            if (cancelledBetCount > 0)
                            {
                                orderStringCancelled = string.Format("{0} {1}", cancelledBetCount, ((cancelledBetCount == 1) ? "Bet Cancelled/Voided/Lapsed" : "Bets Cancelled/Voided/Lapsed"));
                            }

                            // Joins the two parts with ". " and ends with a full stop. An empty
                            // part is left out entirely.
                            if (betCount > 0)
                            {
                                if (cancelledBetCount > 0)
                                {
                                    resultedBets = orderString + ". " + orderStringCancelled + ".";
                                }
                                else
                                {
                                    resultedBets = orderString + ".";
                                }
                            }
                            else if (cancelledBetCount > 0)
                            {
                                resultedBets = orderStringCancelled + ".";
                            }
                            else
                            {
                                resultedBets = "";
                            }
                        }

                        // Finds the existing row by market id; the first match wins if more than
                        // one row has that id.
                        EventData eventData = EventDataSource.Where(x => x.MarketId == marketId).FirstOrDefault();

                        if (eventData != null)
                        {
                            // Refreshed on every pass, outside the update gate that follows.
                            eventData.IsImportedSelection = _importedSelectionDict.ContainsKey(marketId);

                            string flagStatus;
                            string inplay;
                            string newStatus;
                            string raceStatus;

                            // Non-OPEN markets, including INACTIVE ones that have no snapshot, are
                            // refreshed on every pass. An OPEN market is refreshed only when its
                            // snapshot has changed since LastViewModelUpdate. Because of
                            // short-circuiting, the TryGetValue runs only for OPEN markets.
                            if (marketStatus != MarketStatus.OPEN || Model.MarketSnapDict.TryGetValue(marketId, out market) && market.Updated >= Model.LastViewModelUpdate)
                            {
                                // An INACTIVE status never overwrites the row, so the last known
                                // status is kept when the snapshot disappears.
                                if (marketStatus != MarketStatus.INACTIVE)
                                {
                                    newStatus = marketStatus.ToString() ?? "";

                                    if (eventData.Status != newStatus)
                                    {
                                        eventData.Status = newStatus;
                                    }
                                }

                                inplay = "";

                                // With no live snapshot, Inplay is cleared but FlagStatus keeps
                                // its previous value.
                                if (exists)
                                {
                                    inplay = (inPlay) ? "In Play" : "";

                                    flagStatus = "";

                                    // Flag precedence: in play and OPEN gives green, SUSPENDED
                                    // gives red, CLOSED gives finish, a turn-in-play market gives
                                    // yellow, anything else gives noflag. Example: an OPEN
                                    // pre-play market that will turn in play shows yellow.
                                    if (inPlay && marketStatus == MarketStatus.OPEN)
                                    {
                                        flagStatus = "flag_green";
                                    }
                                    else if (marketStatus == MarketStatus.SUSPENDED)
                                    {
                                        flagStatus = "flag_red";
                                    }
                                    else if (marketStatus == MarketStatus.CLOSED)
                                    {
                                        flagStatus = "flag_finish";
                                    }
                                    else if (marketCat.Description.IsTurnInPlayEnabled)
                                    {
                                        flagStatus = "flag_yellow";
                                    }
                                    else
                                    {
                                        flagStatus = "noflag";
                                    }

                                    if (eventData.FlagStatus != flagStatus)
                                    {
                                        eventData.FlagStatus = flagStatus;
                                    }
                                }

                                // Each property below is written only when its value differs, so
                                // unchanged values are not reassigned on every pass.
                                if (eventData.StartTime != marketCat.ActualMarketStartTime)
                                {
                                    eventData.StartTime = marketCat.ActualMarketStartTime;
                                }

                                if (eventData.LocalTimeOffset != ApplicationSettings.LocalTimeDisplay)
                                {
                                    eventData.LocalTimeOffset = ApplicationSettings.LocalTimeDisplay;
                                }

                                if (eventData.Inplay != inplay)
                                {
                                    eventData.Inplay = inplay;
                                }

                                if (eventData.Winners != winners)
                                {
                                    eventData.Winners = winners;
                                }
                                
                                if (eventData.Bets != resultedBets)
                                {
                                    eventData.Bets = resultedBets;
                                }

                                // Profit/loss is touched only once cleared bets exist. A market
                                // with only open bets keeps whatever ProfitLoss the row already
                                // had.
                                if (clearedBetCount > 0)
                                {
                                    if (eventData.ProfitLoss != profitLoss)
                                    {
                                        eventData.ProfitLoss = profitLoss;

                                        // The alert fires only when the total actually changes, so
                                        // repeated passes with the same settled total do not alert
                                        // again.
                                        if (ApplicationSettings.ShowDesktopAlerts && winners != null)
                                        {
                                            DesktopAlertAction("Result Alert", eventData.DisplayName + Environment.NewLine
                                               + string.Format("Profit/Loss: {0}", profitLoss) + Environment.NewLine
                                               + "Winner(s): " + winners);
                                            // Called after every result alert that is raised.
                                            StopConditionAlerts();
                                        }
                                    }
                                }

                                string raceKeyMatch = "";

                                // Builds the key for RaceStatusDict. For Betdaq this is the market
                                // id; otherwise it is the event id plus the start time as HHmm,
                                // e.g. event 123 starting 14:05 gives "123.1405".
                                switch (mainExchange)
                                {
                                    case BetBotPro.Models.Exchange.Betdaq:
                                        raceKeyMatch = marketId;
                                        break;
                                    default:
                                        raceKeyMatch = marketCat.Event.Id + "." + marketCat.ActualMarketStartTime.ToString("HHmm");
                                        break;
                                }

                                raceStatus = "";

                                // A known winner always shows RESULT. Otherwise TryGetValue sets
                                // raceStatus to null when the key is missing, so RaceStatus can
                                // become null rather than empty.
                                if (!string.IsNullOrEmpty(eventData.Winners))
                                {
                                    raceStatus = "RESULT";
                                }
                                else
                                {
                                    Model.RaceStatusDict.TryGetValue(raceKeyMatch, out raceStatus);
                                }

                                if (eventData.RaceStatus != raceStatus)
                                {
                                    eventData.RaceStatus = raceStatus;
                                }

                                // Open orders take precedence. Cleared orders are turned into bet
                                // rows only when the market has no open, cancelled, voided or
                                // lapsed bets.
                                if (openBetCount > 0)
                                {
                                    // Adds a bet row for each new open order, or updates the
                                    // existing one. Rows whose orders have disappeared are never
                                    // removed here.
                                    foreach (Order bet in orderList)
                                    {
                                        // Check if the EventBetData object with the specified BetId exists in eventData.BetData
                                        EventBetData betData = eventData.BetData.FirstOrDefault(x => x.BetId == bet.Id);
                                        if (betData != null)
                                        {
                                            // EventBetData object with the specified BetId exists, update its properties

                                            // Check if price different
                                            if (betData.Price != bet.P.GetValueOrDefault(0))
                                            {
                                                betData.Price = bet.P.GetValueOrDefault(0);
                                            }

                                            // Check if size different
                                            if (betData.Size != bet.S.GetValueOrDefault(0))
                                            {
                                                betData.Size = bet.S.GetValueOrDefault(0);
                                            }

                                            // Uses the gross cleared Profit, with no commission
                                            // setting applied, unlike the cleared-only branch
                                            // below.
                                            if (Model.ClearedOrdersDict.TryGetValue(bet.Id, out ClearedOrderSummary orderSummaryCleared))
                                            {
                                                // Check if profit and loss different
                                                if (betData.Profit != orderSummaryCleared.Profit)
                                                {
                                                    betData.Profit = orderSummaryCleared.Profit;
                                                }

                                                if (double.IsNaN(orderSummaryCleared.Profit) || double.IsInfinity(orderSummaryCleared.Profit))
                                                {
                                                    NLog.Log(global::NLog.LogLevel.Info, "NaN2: " + orderSummaryCleared.ToString(), "Logs");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            EventBetData newBet = new EventBetData();

                                            string systemName;
                                            string systemNameFixed = "";
                                            string systemDataFixed = "";

                                            // A row is created only when the bet maps to a system
                                            // and its market has a catalogue. The catalogue lookup
                                            // uses the bet's own market id.
                                            if (Model.BetIdToSystem.TryGetValue(bet.Id, out systemName) && Model.MarketCatalogueDict.TryGetValue(bet.MarketId, out MarketCatalogue runnersCatalogue))
                                            {
                                                systemNameFixed = systemName;
                                                systemDataFixed = "";

                                                ControlSettings control = SystemSettings.SystemControlSettings.Where(x => x.SystemName == systemNameFixed).FirstOrDefault();

                                                if (control != null)
                                                {
                                                    systemDataFixed = control.SystemDisplayNameShort.Trim();
                                                }

                                                // Maps selection id to its position in the
                                                // catalogue's runner list. If a selection id
                                                // repeats, the last index wins.
                                                ConcurrentDictionary<long, int> selectionIdToIndex = new ConcurrentDictionary<long, int>();

                                                for (int i = 0; i < runnersCatalogue.Runners.Count; i++)
                                                {
                                                    selectionIdToIndex.AddOrUpdate(runnersCatalogue.Runners[i].SelectionId, i, (key, oldValue) => i);
                                                }

                                                // Throws KeyNotFoundException when the bet's
                                                // selection is not among the catalogue runners. The
                                                // outer catch then ends the whole pass before any
                                                // rows are added or removed.
                                                int runnerIndex = selectionIdToIndex[bet.SelectionId];

                                                // Open-order rows show the system's short display
                                                // name, or an empty string when the system has no
                                                // settings. Cleared-order rows below use the raw
                                                // system name.
                                                newBet.System = systemDataFixed.Trim();
                                                newBet.Runner = runnersCatalogue.Runners[runnerIndex].RunnerName;
                                                newBet.Side = bet.Side.ToString();
                                                newBet.Price = bet.P.GetValueOrDefault(0);
                                                newBet.Size = bet.S.GetValueOrDefault(0);
                                                newBet.BetId = bet.Id;
                                                newBet.IsSimulatedOrder = bet.SimulatedOrder;
                                                
                                                if (Model.ClearedOrdersDict.TryGetValue(bet.Id, out ClearedOrderSummary orderSummaryCleared))
                                                {
                                                    newBet.Profit = orderSummaryCleared.Profit;
                                                }

                                                eventData.BetData.Add(newBet);
                                            }
                                            else
                                            {
                                                // Bets that cannot be tied to a system and catalogue
                                                // get no row; instead they are dropped from
                                                // storedCurrentOrdersDict.
                                                CurrentOrderSummary currentOrder;
                                                storedCurrentOrdersDict.TryRemove(bet.Id, out currentOrder);
                                            }
                                        }
                                    }
                                }
                                else if (clearedBetCount > 0)
                                {
                                    // Only reached when no open or cancelled bets exist. This loop
                                    // reads every cleared order on the market rather than
                                    // displayedOrdersLive, so the external-bet and DisplayOrder
                                    // filters do not apply here.
                                    string systemNameFixed = "";

                                    foreach (var bet in Model.ClearedOrdersDict.ToArray().Where(x => x.Value.MarketId == marketId).ToList())
                                    {
                                        bool include = false;
                                        ControlSettings control = SystemSettings.SystemControlSettings.Where(x => x.SystemName == bet.Value.SystemName).FirstOrDefault();
                                        if (control != null)
                                        {
                                            include = control.IncludeCommission;
                                        }

                                        double profit;

                                        // Same commission choice as the total above, but made per
                                        // bet, so each row shows its own net or gross profit.
                                        if (include)
                                        {
                                            profit = bet.Value.ProfitAfterCommission;
                                        }
                                        else
                                        {
                                            profit = bet.Value.Profit;
                                        }

                                        if (double.IsNaN(profit) || double.IsInfinity(profit))
                                        {
                                            NLog.Log(global::NLog.LogLevel.Info, "NaN3: " + bet.Value.ToString(), "Logs");
                                        }

                                        // Check if the EventBetData object with the specified BetId exists in eventData.BetData
                                        EventBetData betData = eventData.BetData.FirstOrDefault(x => x.BetId == bet.Value.BetId);
                                        // Cleared rows take their price and size from PriceMatched
                                        // and SizeSettled, not from the open order's P and S.
                                        if (betData != null)
                                        {
                                            // EventBetData object with the specified BetId exists, update its properties

                                            // Check if price different
                                            if (betData.Price != bet.Value.PriceMatched)
                                            {
                                                betData.Price = bet.Value.PriceMatched;
                                            }

                                            // Check if size different
                                            if (betData.Size != bet.Value.SizeSettled)
                                            {
                                                betData.Size = bet.Value.SizeSettled;
                                            }

                                            // Check if profit and loss different
                                            if (betData.Profit != profit)
                                            {
                                                betData.Profit = profit;
                                            }
                                        }
                                        else
                                        {
                                            EventBetData newBet = new EventBetData();

                                            string systemName;
                                            systemNameFixed = "";

                                            // As with open orders, a row is added only when the
                                            // bet maps to a system and its market has a catalogue.
                                            if (Model.BetIdToSystem.TryGetValue(bet.Value.BetId, out systemName) && Model.MarketCatalogueDict.TryGetValue(bet.Value.MarketId, out MarketCatalogue runnersCatalogue))
                                            {
                                                systemNameFixed = systemName;

                                                ConcurrentDictionary<long, int> selectionIdToIndex = new ConcurrentDictionary<long, int>();

                                                for (int i = 0; i < runnersCatalogue.Runners.Count; i++)
                                                {
                                                    selectionIdToIndex.AddOrUpdate(runnersCatalogue.Runners[i].SelectionId, i, (key, oldValue) => i);
                                                }

                                                // A selection id missing from the catalogue throws
                                                // here, with the same whole-pass effect as in the
                                                // open-order branch.
                                                int runnerIndex = selectionIdToIndex[bet.Value.SelectionId];

                                                newBet.System = systemNameFixed;
                                                newBet.Runner = runnersCatalogue.Runners[runnerIndex].RunnerName;
                                                newBet.Side = bet.Value.Side.ToString();
                                                newBet.Price = bet.Value.PriceMatched;
                                                newBet.Size = bet.Value.SizeSettled;
                                                newBet.BetId = bet.Value.BetId;
                                                newBet.IsSimulatedOrder = bet.Value.SimulatedOrder;
                                                newBet.Profit = profit;

                                                eventData.BetData.Add(newBet);
                                            }
                                            else
                                            {
                                                // Unmatched cleared bets are likewise dropped from
                                                // storedCurrentOrdersDict instead of being shown.
                                                CurrentOrderSummary currentOrder;
                                                storedCurrentOrdersDict.TryRemove(bet.Value.BetId, out currentOrder);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Locate MarketTreeData object with key marketCat.marketId and access RaceName
                            BetBotPro.Models.Betfair.MarketTreeJSONData marketData = Model.AllMarketsDict[marketId];
                            // A new row receives summary fields only. Its BetData stays empty
                            // until a later pass finds the row in EventDataSource and fills it
                            // through the update path.
                            EventData newMarket = new EventData();
                            // Always uses the event-id-plus-HHmm key, whatever mainExchange is set
                            // to.
                            string raceKeyMatch = marketCat.Event.Id + "." + marketCat.ActualMarketStartTime.ToString("HHmm");
                            newMarket.BettingActive = true;
                            newMarket.StartTime = marketCat.ActualMarketStartTime;
                            newMarket.LocalTimeOffset = ApplicationSettings.LocalTimeDisplay;
                            newMarket.Country = marketCat.Event.CountryCode;
                            newMarket.IsImportedSelection = _importedSelectionDict.ContainsKey(marketId);

                            // Status stays unset for INACTIVE markets, which includes markets with
                            // no live snapshot.
                            if (marketStatus != MarketStatus.INACTIVE)
                            {
                                newMarket.Status = marketStatus.ToString() ?? "";
                            }

                            // Without a live snapshot FlagStatus is not assigned. Otherwise the
                            // same precedence as the update path applies.
                            if (!exists)
                            {
                                newMarket.Inplay = "";
                            }
                            else
                            {
                                newMarket.Inplay = (inPlay) ? "In Play" : "";
                                if (inPlay && marketStatus == MarketStatus.OPEN)
                                {
                                    newMarket.FlagStatus = "flag_green";
                                }
                                else if (marketStatus == MarketStatus.SUSPENDED)
                                {
                                    newMarket.FlagStatus = "flag_red";
                                }
                                else if (marketStatus == MarketStatus.CLOSED)
                                {
                                    newMarket.FlagStatus = "flag_finish";
                                }
                                else if (marketCat.Description.IsTurnInPlayEnabled)
                                {
                                    newMarket.FlagStatus = "flag_yellow";
                                }
                                else
                                {
                                    newMarket.FlagStatus = "noflag";
                                }
                            }

                            newMarket.MarketName = marketCat.MarketName;
                            newMarket.EventId = marketCat.Event.Id;
                            newMarket.EventName = marketCat.Event.Name;
                            newMarket.EventTypeId = marketCat.EventType.Id;
                            newMarket.EventTypeName = marketCat.EventType.Name;
                            newMarket.Venue = marketCat.Event.Venue;
                            newMarket.MarketId = marketId;
                            newMarket.MarketName = marketCat.MarketName;
                            newMarket.MarketType = marketCat.Description.MarketType;
                            // RaceName comes from AllMarketsDict; every other field comes from the
                            // catalogue.
                            newMarket.RaceName = marketData.RaceName;
                            newMarket.SP = marketCat.Description.IsBspMarket;
                            newMarket.StartTime = marketCat.ActualMarketStartTime;
                            newMarket.Bets = resultedBets;
                            newMarket.Winners = winners;

                            // Same rule as for existing rows: a winner gives RESULT, otherwise the
                            // dictionary value is used, or null when the key is missing.
                            string raceStatus = "";
                            if (!string.IsNullOrEmpty(newMarket.Winners))
                            {
                                raceStatus = "RESULT";
                            }
                            else
                            {
                                Model.RaceStatusDict.TryGetValue(raceKeyMatch, out raceStatus);
                            }

                            newMarket.RaceStatus = raceStatus;

                            // ProfitLoss is set only when there are displayed cleared orders,
                            // matching the update path.
                            if (clearedBetCount > 0)
                            {
                                newMarket.ProfitLoss = profitLoss;
                            }

                            // Queued rather than added directly, so EventDataSource is not changed
                            // while the loop is still searching it.
                            eventDataToAdd.Add(newMarket);
                        }
                    }
                }

                // The whole list collected before the loop is passed in a single call.
                if (eventDataToRemove.Count > 0)
                {
                    EventDataSource.Remove(eventDataToRemove);
                }

                // Sorting happens only after additions; removals alone leave the remaining order
                // as it was.
                if (eventDataToAdd.Count > 0)
                {
                    EventDataSource.AddRange(eventDataToAdd);
                    // Orders rows by StartTimeSort, then by MarketIdSort when start times are
                    // equal, using String.Compare's culture-sensitive string ordering.
                    EventDataSource.Sort((x, y) =>
                    {
                        int result = DateTime.Compare(x.StartTimeSort, y.StartTimeSort);

                        if (result == 0)
                        {
                            result = String.Compare(x.MarketIdSort, y.MarketIdSort);
                        }
                        
                        return result;
                    });
                }
            }
            catch (Exception ex)
            {
                // Logged at Error level only. Nothing is rethrown, and the next refresh starts
                // again from scratch.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
        }

        /// <summary>
        /// Completion handler for a WebClient data download. The user state passed when the
        /// download started is used as the cache key for the downloaded bytes.
        /// </summary>
        private void DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // The cast assumes the download was started with a string as its user state.
                string runnerSilkPath = (string)e.UserState;
                byte[] raw = e.Result;
                // Replaces any bytes already cached under the same key. A download that failed
                // stores nothing and leaves the cache unchanged.
                silkDictionary.AddOrUpdate(runnerSilkPath, raw, (key, oldValue) => raw);
            }
        }

        /// <summary>
        /// Downloads the silk image for each runner in the catalogue into silkDictionary, then asks
        /// for a live-data refresh. Declaring silkKey outside the try lets the catch log which
        /// runner's metadata was being processed when the failure happened.
        /// </summary>
        private async Task GetBetfairHorseSilks(MarketCatalogue marketCat, MarketSnap marketSnap)
        {
            string silkKey = "";

            try
            {
                // Compared against TotalSeconds, so the throttle window is 10 seconds.
                double minuteDelay = 10;
                DateTime requestAllowedTime = DateTime.UtcNow;
                DateTime previousMarketRequest = DateTime.MinValue;
                // On a first request for a market, TryGetValue leaves DateTime.MinValue, so the
                // difference is huge and the download goes ahead.
                _previousSilksMarketRequest.TryGetValue(marketSnap.MarketId, out previousMarketRequest);
                // The timestamp is stored before the check, so a skipped call also restarts the
                // window. Example: calls at t=0, t=5 and t=12 seconds download only at t=0,
                // because each later call is within 10 seconds of the one before it.
                _previousSilksMarketRequest[marketSnap.MarketId] = requestAllowedTime;

                if ((requestAllowedTime - previousMarketRequest).TotalSeconds < minuteDelay)
                {
                    return;
                }

                // One client is used for all runners of this market and is disposed when the loop
                // finishes or an exception is thrown.
                using (HttpClient httpClient = new HttpClient())
                {
                    // Each request is limited to 10 seconds; a timeout throws and lands in the
                    // catch.
                    httpClient.Timeout = new TimeSpan(0, 0, 10);

                    foreach (RunnerDescription runner in marketCat.Runners)
                    {
                        // Throws if a runner has no COLOURS_FILENAME metadata. The catch then
                        // stops the loop, so later runners are not fetched.
                        silkKey = runner.Metadata["COLOURS_FILENAME"];
                        string silkPath = Model.SilksEndpoint + silkKey;

                        // Downloads run one at a time, one runner after another.
                        byte[] raw = await httpClient.GetByteArrayAsync(new Uri(silkPath));
                        // Keyed by the metadata file name alone, without the endpoint prefix.
                        silkDictionary.AddOrUpdate(silkKey, raw, (key, oldValue) => raw);
                    }
                }

                // Reached only when every runner downloaded successfully; after any failure no
                // refresh is requested.
                LiveDataStreamingRefresh(true);
            }
            catch (Exception ex)
            {
                // Logs the exception, then the metadata value that was last read, to help identify
                // the runner that failed.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
                NLog.Log(global::NLog.LogLevel.Info, "Metadata[COLOURS_FILENAME]=" + silkKey, "Logs");
            }
        }
    }
}
