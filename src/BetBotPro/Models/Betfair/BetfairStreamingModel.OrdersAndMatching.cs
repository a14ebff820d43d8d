/*
 * Keeps the stream-fed order and market state in step with the exchange cache and the user's
 * market choices. ProcessOrders sorts the unmatched orders of each order snapshot into
 * OrdersByBetId or CancelledOrdersByBetId, and moves cancelled bets from BetsNotSettledDict to
 * BetsCancelledVoidedLapsedDict. SimBetMatching then fills simulated orders from OrdersByBetId
 * against the current market snapshot, using either the best prices or the reconciled Bsp.
 * UpdateCheckedMarkets and ClearAllMarkets rebuild UKMarkets, activeEvents and todaysEvents, and
 * call UpdateStreamingData only when the set of markets changes. The remaining methods store the
 * latest value and raise events for the view.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Betfair.ESAClient.Cache;
using BetBotPro.Models.Betfair.Methods;
using NLog;
using Order = Betfair.ESASwagger.Model.Order;

namespace BetBotPro.Models.Betfair
{
    public partial class BetfairStreamingModel : IBaseModel
    {
        /// <summary>
        /// Visits the unmatched orders of every runner in the snapshot. Each order is either
        /// recorded as cancelled or stored as live, and any order that passes the session filter
        /// triggers one account refresh at the end.
        /// </summary>
        void ProcessOrders(OrderMarketSnap orderMarketSnap)
        {
            // Becomes true for any order that gets past the session filter, cancelled ones
            // included.
            bool addOrUpdatedOrder = false;
            List<string> billedBetIds = new List<string>();
            // Taken once, so every order from this snapshot carries the same Updated time.
            DateTime now = DateTime.UtcNow;

            foreach (var orderMarketRunnerSnap in orderMarketSnap.OrderMarketRunners)
            {
                // Process Unmatched
                foreach (var order in orderMarketRunnerSnap.UnmatchedOrders)
                {
                    // Pd holds Unix milliseconds; it is converted to UTC for the session-start
                    // comparison.
                    DateTime placedDate = DateTimeOffset.FromUnixTimeMilliseconds(order.Value.Pd.Value).UtcDateTime;
                    // When the filter is on, older orders are skipped entirely. They are not
                    // stored, not marked as cancelled and do not count toward the account refresh.
                    if (ShowOnlyBetsSinceSessionStart && placedDate < sessionStarted)
                        continue;

                    string betid = order.Key;

                    // A bet found in belowMinCancelledBets is recorded as cancelled only the first
                    // time it shows up. Later snapshots leave the stored entry alone, and the
                    // check below keeps the bet out of OrdersByBetId.
                    if (belowMinCancelledBets.TryGetValue(betid, out var _))
                    {
                        if (!CancelledOrdersByBetId.TryGetValue(betid, out var _))
                        {
                            // The stored entry is this same order object, so the stamps below also
                            // land on it.
                            CancelledOrdersByBetId.AddOrUpdate(betid, order.Value, (key, oldValue) => order.Value);

                            OrdersByBetId.TryRemove(betid, out var _);
                        }
                    }
                    else if (order.Value.Sr < 0.01 && order.Value.Sm < 0.01 && (order.Value.Sc > 0 || order.Value.Sl > 0 || order.Value.Sv > 0)) //Cancelled, Lapsed or Void
                    {
                        CancelledOrdersByBetId.AddOrUpdate(betid, order.Value, (key, oldValue) => order.Value);
                        // The bet moves under its own BetId only if it was still waiting in
                        // BetsNotSettledDict.
                        if (BetsNotSettledDict.TryRemove(order.Key, out var bet)) //Move the bet to BetsCancelledVoidedLapsedDict
                            BetsCancelledVoidedLapsedDict.AddOrUpdate(bet.BetId, bet, (key, oldValue) => bet);

                        OrdersByBetId.TryRemove(betid, out var _);
                    }

                    // These stamps add fields that the snapshot order lacks. SimBetMatching relies
                    // on MarketId and SelectionId to find an order's market and runner.
                    order.Value.Updated = now;
                    order.Value.MarketId = orderMarketSnap.MarketId;
                    order.Value.SelectionId = orderMarketRunnerSnap.RunnerId.SelectionId;

                    // Once a bet id is in CancelledOrdersByBetId, a later snapshot cannot bring it
                    // back as live.
                    if (!CancelledOrdersByBetId.ContainsKey(betid))
                        OrdersByBetId.AddOrUpdate(betid, order.Value, (key, oldValue) => order.Value);

                    billedBetIds.Add(betid);

                    addOrUpdatedOrder = true;
                }
            }

            if (addOrUpdatedOrder)
            {
                // Runs on the thread pool without waiting, so this method returns at once and
                // nothing here sees the task's exceptions.
                Task.Run(() => { GetAccountInfo(); });
            }
        }

        /// <summary>
        /// Publishes the snapshot held in MarketSnapDict rather than the argument. An unknown
        /// market id raises no event.
        /// </summary>
        void UpdateViewModelPrices(MarketSnap marketSnap)
        {
            if (marketSnap == null || marketSnap.MarketId == null)
                return;

            if (MarketSnapDict.TryGetValue(marketSnap.MarketId, out var marketSnapFound))
            {
                // Kept so the latest published snapshot can be read after the event.
                updateViewModelPrices = marketSnapFound;
                UpdateViewModelPricesRequest?.Invoke(this, marketSnapFound);
            }
        }

        void RaiseUpdateViewModelOrders()
        {
            UpdateViewModelOrdersRequest?.Invoke();   
        }

        /// <summary>
        /// Works on a copy of OrdersByBetId, taking the simulated orders of this market with Sr
        /// above zero. For each one, it re-reads the stored order and fills that object, so orders
        /// removed since the copy are skipped. Each call fills no more than the top price level,
        /// leaving the rest for later snapshots. The method returns true in every case.
        /// </summary>
        bool SimBetMatching(MarketSnap currentMarketSnap)
        {
            foreach (var order in OrdersByBetId.ToArray().Where(x => x.Value.MarketId == currentMarketSnap.MarketId && x.Value.SimulatedOrder && x.Value.Sr.Value > 0).Select(x => x.Value).ToList())
            {
                // An order whose SelectionId is not among this snapshot's runners is left
                // unchanged.
                var currentRunnerDefinition = currentMarketSnap.MarketRunners.Where(x => x.RunnerId.SelectionId == order.SelectionId).FirstOrDefault();
                if (currentRunnerDefinition != null && OrdersByBetId.TryGetValue(order.Id, out var searchedOrder))
                {
                    if (order.Side == Order.SideEnum.L)
                    {
                        // Loc orders wait for a reconciled Bsp and then fill the whole remainder
                        // at that price.
                        if (order.Ot == Order.OtEnum.Loc)
                        {
                            if (currentMarketSnap.MarketDefinition.BspReconciled == true && currentRunnerDefinition.Definition.Bsp > 0)
                            {
                                if (searchedOrder.Sr > 0 && BetsNotSettledDict.TryGetValue(order.Id, out var bet))
                                {
                                    double startingPriceBack = currentRunnerDefinition.Definition.Bsp.Value;
                                    // For example, Liability_LIMIT_ON_CLOSE -10 and Bsp 5 give 10
                                    // / 4 = 2.5.
                                    double liabilityLimit = Math.Round(-bet.Liability_LIMIT_ON_CLOSE / (startingPriceBack - 1), 2);
                                    // Sr is reset from the limit on every pass until some size has
                                    // matched, even when the price test below fails.
                                    if (searchedOrder.Sm <= 0) //Sm is the sim matched bet size
                                        searchedOrder.Sr = liabilityLimit;

                                    // Both prices are rounded to two places so that tiny
                                    // floating-point differences do not decide the fill.
                                    if (Math.Round(startingPriceBack, 2) <= Math.Round(order.P.Value, 2))
                                    {
                                        var remainingSizeR = (double)(searchedOrder.Sr);
                                        searchedOrder.Sm = searchedOrder.Sm + remainingSizeR;
                                        searchedOrder.Sr = 0;

                                        // BetSimMatchedPrices and BetSimMatchedSizes are running
                                        // sums. Avp is then set from BetSimAveragePriceMatched
                                        // after they change.
                                        searchedOrder.BetSimMatchedPrices += startingPriceBack * remainingSizeR;
                                        searchedOrder.BetSimMatchedSizes += remainingSizeR;
                                        searchedOrder.Avp = searchedOrder.BetSimAveragePriceMatched;
                                        searchedOrder.Updated = currentMarketSnap.Updated;
                                    }
                                }
                            }
                        }
                        else if (currentMarketSnap.VirtualPrices)
                        {
                            // With VirtualPrices set, side L is matched against the display
                            // ladder; otherwise, it uses the plain ladder below.
                            if (currentRunnerDefinition.Prices.BestDisplayAvailableToLay.Count > 0)
                            {
                                double currPriceBack = currentRunnerDefinition.Prices.BestDisplayAvailableToLay[0].Price;
                                // Fills when the best lay-side price is at or below the order
                                // price.
                                if (Math.Round(currPriceBack, 2) <= Math.Round(order.P.Value, 2))
                                {
                                    // Takes the smaller of the level's size and Sr. For example,
                                    // with Sr 10 and 4 available at 3.0 against an order price of
                                    // 3.2, Sm grows by 4, Sr drops to 6 and BetSimMatchedPrices
                                    // grows by 12.
                                    double remainingSizeR = currentRunnerDefinition.Prices.BestDisplayAvailableToLay[0].Size;
                                    if (remainingSizeR > searchedOrder.Sr)
                                        remainingSizeR = (double)searchedOrder.Sr;

                                    searchedOrder.Sm = searchedOrder.Sm + remainingSizeR;
                                    searchedOrder.Sr = searchedOrder.Sr - remainingSizeR;
                                    
                                    searchedOrder.BetSimMatchedPrices += currPriceBack * remainingSizeR;
                                    searchedOrder.BetSimMatchedSizes += remainingSizeR;
                                    searchedOrder.Avp = searchedOrder.BetSimAveragePriceMatched;
                                    searchedOrder.Updated = currentMarketSnap.Updated;
                                }
                            }
                        }
                        else
                        {
                            if (currentRunnerDefinition.Prices.BestAvailableToLay.Count > 0)
                            {
                                double currPriceBack = currentRunnerDefinition.Prices.BestAvailableToLay[0].Price;
                                if (Math.Round(currPriceBack, 2) <= Math.Round(order.P.Value, 2))
                                {
                                    double remainingSizeR = currentRunnerDefinition.Prices.BestAvailableToLay[0].Size;
                                    if (remainingSizeR > searchedOrder.Sr)
                                        remainingSizeR = (double)searchedOrder.Sr;

                                    searchedOrder.Sm = searchedOrder.Sm + remainingSizeR;
                                    searchedOrder.Sr = searchedOrder.Sr - remainingSizeR;
                                    
                                    searchedOrder.BetSimMatchedPrices += currPriceBack * remainingSizeR;
                                    searchedOrder.BetSimMatchedSizes += remainingSizeR;
                                    searchedOrder.Avp = searchedOrder.BetSimAveragePriceMatched;
                                    searchedOrder.Updated = currentMarketSnap.Updated;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (order.Ot == Order.OtEnum.Loc)
                        {
                            // Non-L Loc orders fill in the same way, but the limit is used as the
                            // size without dividing by Bsp - 1.
                            if (currentMarketSnap.MarketDefinition.BspReconciled == true && currentRunnerDefinition.Definition.Bsp > 0)
                            {
                                if (searchedOrder.Sr > 0 && BetsNotSettledDict.TryGetValue(order.Id, out var bet))
                                {
                                    var startingPriceLay = currentRunnerDefinition.Definition.Bsp.Value;
                                    // For example, a limit of -20 gives an Sr of 20.
                                    var liabilityLimitR = Math.Round(-bet.Liability_LIMIT_ON_CLOSE, 2);

                                    if (searchedOrder.Sm <= 0)
                                        searchedOrder.Sr = liabilityLimitR;

                                    // For this side, the fill happens when Bsp is at or above the
                                    // order price.
                                    if (Math.Round(startingPriceLay, 2) >= Math.Round(order.P.Value, 2))
                                    {
                                        var remainingSizeR = (double)(searchedOrder.Sr);
                                        searchedOrder.Sm = searchedOrder.Sm + remainingSizeR;
                                        searchedOrder.Sr = 0;

                                        searchedOrder.BetSimMatchedPrices += startingPriceLay * remainingSizeR;
                                        searchedOrder.BetSimMatchedSizes += remainingSizeR;
                                        searchedOrder.Avp = searchedOrder.BetSimAveragePriceMatched;
                                        searchedOrder.Updated = currentMarketSnap.Updated;
                                        // Logs the reconciliation flag, the first starting price
                                        // back entry (if any) and the runner definition for each
                                        // BSP fill on this side.
                                        NLog.Log(LogLevel.Info, String.Format("BSP LAY SimBetMatching: BspReconciled:{0} StartingPriceBack:{1} currentRunnerDefinition:{2}"
                                            , currentMarketSnap.MarketDefinition.BspReconciled.GetValueOrDefault(false), (currentRunnerDefinition.Prices.StartingPriceBack.Count > 0 ? currentRunnerDefinition.Prices.StartingPriceBack[0].ToString() : ""), currentRunnerDefinition.Definition.ToString()), "Logs");
                                    }
                                }
                            }
                        }
                        else if (currentMarketSnap.VirtualPrices)
                        {
                            if (currentRunnerDefinition.Prices.BestDisplayAvailableToBack.Count > 0)
                            {
                                double currPriceLay = currentRunnerDefinition.Prices.BestDisplayAvailableToBack[0].Price;
                                // Non-L orders fill when the best back-side price is at or above
                                // the order price, taking the smaller of that level's size and Sr.
                                if (Math.Round(currPriceLay, 2) >= Math.Round(order.P.Value, 2))
                                {
                                    double remainingSizeL = currentRunnerDefinition.Prices.BestDisplayAvailableToBack[0].Size;
                                    if (remainingSizeL > searchedOrder.Sr)
                                        remainingSizeL = (double)searchedOrder.Sr;

                                    searchedOrder.Sm = searchedOrder.Sm + remainingSizeL;
                                    searchedOrder.Sr = searchedOrder.Sr - remainingSizeL;

                                    searchedOrder.BetSimMatchedPrices += currPriceLay * remainingSizeL;
                                    searchedOrder.BetSimMatchedSizes += remainingSizeL;
                                    searchedOrder.Avp = searchedOrder.BetSimAveragePriceMatched;
                                    searchedOrder.Updated = currentMarketSnap.Updated;
                                }
                            }
                        }
                        else
                        {
                            if (currentRunnerDefinition.Prices.BestAvailableToBack.Count > 0)
                            {
                                double currPriceLay = currentRunnerDefinition.Prices.BestAvailableToBack[0].Price;
                                if (Math.Round(currPriceLay, 2) >= Math.Round(order.P.Value, 2))
                                {
                                    double remainingSizeL = currentRunnerDefinition.Prices.BestAvailableToBack[0].Size;
                                    if (remainingSizeL > searchedOrder.Sr)
                                        remainingSizeL = (double)searchedOrder.Sr;

                                    searchedOrder.Sm = searchedOrder.Sm + remainingSizeL;
                                    searchedOrder.Sr = searchedOrder.Sr - remainingSizeL;

                                    searchedOrder.BetSimMatchedPrices += currPriceLay * remainingSizeL;
                                    searchedOrder.BetSimMatchedSizes += remainingSizeL;
                                    searchedOrder.Avp = searchedOrder.BetSimAveragePriceMatched;
                                    searchedOrder.Updated = currentMarketSnap.Updated;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Holds the last stats passed to UpdateViewModel, so code added after the event fired can
        /// still read them.
        /// </summary>
        public ModelStats updateViewModel { get; private set; }
        public event EventHandler<ModelStats> UpdateViewModelRequest;
        /// <summary>
        /// Stores the value before raising the event, so handlers that read the property see the
        /// new stats.
        /// </summary>
        void UpdateViewModel(ModelStats value)
        {
            updateViewModel = value;
            UpdateViewModelRequest?.Invoke(this, value);
        }

        /// <summary>
        /// Brings UKMarkets, activeEvents and todaysEvents in line with the checked markets. Streaming is
        /// refreshed only when a market is added or removed.
        /// </summary>
        public void UpdateCheckedMarkets(ConcurrentDictionary<string, string> checkedMarketsDict, List<string> userSelectedActiveMarkets)
        {
            // Set only when a market enters or leaves UKMarkets. A change in a market's active
            // flag alone does not set it.
            bool bigChanges = false;

            // Works on a copy so that entries can be removed during the loop. Any market the user
            // no longer has checked is dropped.
            foreach (var item in UKMarkets.ToArray())
            {
                if (!checkedMarketsDict.TryGetValue(item.Key, out var _))
                {
                    UKMarkets.TryRemove(item.Key, out var _);
                    bigChanges = true;
                }
            }

            //clear activeEvents then update from checkedMarkets
            activeEvents.Clear();
            // The event sets are rebuilt from scratch on every call, so events of dropped markets
            // disappear.
            todaysEvents.Clear();
            foreach (var item in checkedMarketsDict.ToArray())
            {
                var marketID = item.Key;

                // A closed market that is still checked is skipped. It is not re-added, and, being
                // checked, it was not removed above either.
                if (!ClosedMarketSnapDict.TryGetValue(marketID, out var _))
                {
                    // Checked markets missing from MarketCatalogueDict are ignored until their
                    // catalogue arrives.
                    if (MarketCatalogueDict.TryGetValue(marketID, out var mc))
                    {
                        // The event type traded, whose cleared orders the main view adds to its
                        // total; with several, the last market's.
                        EventTypeId = mc.EventType.Id;
                        var eventId = mc.Event.Id;
                        // activeEvents is used as a set, with the event id as both key and value.
                        if (!activeEvents.TryGetValue(eventId, out var _))
                            activeEvents.AddOrUpdate(eventId, eventId, (key, oldValue) => eventId);
                        // An event counts as today's when its actual start falls on the current
                        // UTC date. Several markets of one event can add the same id more than
                        // once.
                        if (mc.ActualMarketStartTime.Date == DateTime.UtcNow.Date)
                            todaysEvents.Add(eventId);

                        //mark if the item has been selected by the user in the historic markets grid
                        var markedAsActive = userSelectedActiveMarkets.Contains(marketID);
                        var marketCatActive = new Tuple<MarketCatalogue, bool>(mc, markedAsActive);

                        if (UKMarkets.TryGetValue(marketID, out var mcActive))
                        {
                            // The tuple is replaced only when the active flag differs, without
                            // restarting streaming.
                            if (mcActive.Item2 != marketCatActive.Item2)
                                UKMarkets.AddOrUpdate(marketID, marketCatActive, (key, oldValue) => marketCatActive);
                        }
                        else
                        {
                            UKMarkets.AddOrUpdate(marketID, marketCatActive, (key, oldValue) => marketCatActive);
                            // A newly added market changes the set of streamed markets.
                            bigChanges = true;
                        }
                    }
                }
            }

            if (bigChanges)
            {
                UpdateStreamingData();
            }
        }

        /// <summary>
        /// Empties every market and event collection. It always calls UpdateStreamingData, even
        /// when nothing was held.
        /// </summary>
        public void ClearAllMarkets()
        {
            // Remove all events
            activeEvents.Clear();
            todaysEvents.Clear();

            // Remove all markets
            UKMarkets.Clear();
            UpdateStreamingData();
        }
    }
}
