/*
 * Builds a provisional settlement for a market from a stream snapshot, taking the active runner
 * with the lowest last traded price as the winner and turning the market's orders into cleared
 * order summaries with profit, commission and tax. Per-market commission totals sit in a static
 * dictionary keyed by market id, and CalculateMarketCommission must add a bet's profit there
 * before that bet's commission share is read. Finished summaries are stored by bet id, removed
 * from the unsettled bets, grouped by market and system name, and passed to the staking plan of
 * each system whose settings are found.
 */
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.ViewModels.Helpers;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BetBotPro.Staking;
using System.Threading.Tasks;

namespace BetBotPro.Models.Betfair
{
    public partial class BetfairStreamingModel : IBaseModel
    {
        /// <summary>
        /// Formats loading progress from a running count and a total fixed in the constructor, for
        /// example 3 loaded of 10 gives "Loading Market Data...3 of 10".
        /// </summary>
        class MarketCatProgressStats
        {
            public int MarketsLoaded { get; set; }

            int TotalMarkets { get; set; }

            public string Progress()
            {
                return "Loading Market Data..." + MarketsLoaded.ToString() + " of " + TotalMarkets.ToString();
            }

            public MarketCatProgressStats(int totalMarkets)
            {
                TotalMarkets = totalMarkets;
                MarketsLoaded = 0;
            }
        }

        /// <summary>
        /// Any exception is logged and swallowed, so a failure part way leaves earlier orders
        /// already stored and removed from BetsNotSettledDict while later ones are untouched.
        /// marketCatRunnerDict maps a selection id to its index in marketCat.Runners, and a missing
        /// id throws into the catch.
        /// </summary>
        private async Task ProvisionalResult(MarketSnap marketSnap, Settings.ControlSettings sys, MarketCatalogue marketCat, ConcurrentDictionary<long, int> marketCatRunnerDict)
        {
            try
            {
                // The runner with the lowest last traded price is taken as the winner, for example
                // prices 1.5 and 3.0 pick the 1.5 runner. On a tie the later runner is kept
                // because the comparison is strict. If no active runner has traded, Aggregate
                // throws on the empty sequence and nothing is settled.
                long selectionId = marketSnap.MarketRunners.Where(x => x.Definition.Status == RunnerDefinition.StatusEnum.Active && x.Prices.LastTradedPrice > 0).Aggregate((minItem, nextItem) =>
                    minItem.Prices.LastTradedPrice < nextItem.Prices.LastTradedPrice ? minItem : nextItem).RunnerId.SelectionId;
                int index = marketCatRunnerDict[selectionId];
                string marketName = marketCat.Runners[index].RunnerName;

                marketSnap.Winners = marketName + " (Provisional)";

                // Greyhound markets use the runner's SortPriority as the trap number, horse
                // markets use the CLOTH_NUMBER metadata only when present and not null, and other
                // event types record no number.
                if (marketCat.EventType.Name.Contains("Greyhound"))
                {
                    UpdateWinningTrapStallNumbers(marketSnap.MarketId, marketCat.Runners[index].SortPriority);
                }
                else if (marketCat.EventType.Name.Contains("Horse"))
                {
                    if (marketCat.Runners[index].Metadata.ContainsKey("CLOTH_NUMBER") && marketCat.Runners[index].Metadata["CLOTH_NUMBER"] != null)
                    {
                        int clothNumber = Convert.ToInt32(marketCat.Runners[index].Metadata["CLOTH_NUMBER"]);
                        UpdateWinningTrapStallNumbers(marketSnap.MarketId, clothNumber);
                    }
                }

                // marketCommission starts as a fresh object and is replaced by the market's stored
                // totals once a matching order has been processed; the staking updates at the end
                // receive it.
                List<ClearedOrderSummary> marketClearedOrders = new List<ClearedOrderSummary>();
                CalculateMarketCommission marketCommission = new CalculateMarketCommission();

                // Copying OrdersByBetId with ToArray gives a fixed snapshot, so orders added or
                // removed by other threads do not disturb the loop.
                var orderList = OrdersByBetId.ToArray().Select(x => x.Value).ToList();
                foreach (Order orderItem in orderList)
                {
                    if (marketSnap.MarketId == orderItem.MarketId)
                    {
                        foreach (MarketRunnerSnap runner in marketSnap.MarketRunners)
                        {
                            if (runner.RunnerId.SelectionId == orderItem.SelectionId)
                            {
                                ClearedOrderSummary clearedOrder = new ClearedOrderSummary();
                                clearedOrder.EventTypeId = "";
                                clearedOrder.EventId = "";
                                clearedOrder.MarketId = marketSnap.MarketId;
                                clearedOrder.SelectionId = orderItem.SelectionId;
                                clearedOrder.Handicap = "0";
                                clearedOrder.BetId = orderItem.Id;
                                if (BetIdToSystem.TryGetValue(clearedOrder.BetId, out string systemName))
                                {
                                    clearedOrder.SystemName = systemName;
                                }
                                // Pd holds the placed time in Unix milliseconds, and a null Pd
                                // makes Value throw into the catch.
                                DateTimeOffset dt = DateTimeOffset.FromUnixTimeMilliseconds(orderItem.Pd.Value);
                                DateTime utcDateTime = dt.UtcDateTime;
                                clearedOrder.PlacedDate = utcDateTime;
                                clearedOrder.PersistenceType = (PersistenceType)orderItem.Pt;
                                clearedOrder.OrderType = (OrderType)orderItem.Ot;
                                clearedOrder.Side = (Side)orderItem.Side;
                                clearedOrder.PriceRequested = orderItem.Avp ?? 0;
                                clearedOrder.SettledDate = DateTime.UtcNow;
                                clearedOrder.BetCount = 1;

                                clearedOrder.Commission = 0;

                                // Simulated LIMIT_ON_CLOSE orders settle at a starting price: the
                                // reconciled BSP if positive, otherwise the near starting price if
                                // positive, for either side, and otherwise the average price
                                // matched. Other simulated orders and real orders use the average
                                // price matched, with 0 when it is null.
                                if (orderItem.SimulatedOrder != null && orderItem.SimulatedOrder == true)
                                {
                                    clearedOrder.PriceReduced = false;
                                    if(clearedOrder.OrderType == OrderType.LIMIT_ON_CLOSE)
                                    {
                                        if(marketSnap.MarketDefinition.BspReconciled == true)
                                        {
                                            if (runner.Definition.Bsp > 0)
                                            {
                                                clearedOrder.PriceMatched = runner.Definition.Bsp.Value;
                                            }
                                            else
                                            {
                                                clearedOrder.PriceMatched = orderItem.Avp ?? 0;
                                            }
                                        }
                                        else
                                        {
                                            if (clearedOrder.Side == Side.LAY)
                                            {
                                                if (runner.Prices.StartingPriceNear > 0)
                                                {
                                                    clearedOrder.PriceMatched = runner.Prices.StartingPriceNear;
                                                }
                                                else
                                                {
                                                    clearedOrder.PriceMatched = orderItem.Avp ?? 0;
                                                }
                                            }
                                            else
                                            {
                                                if (runner.Prices.StartingPriceNear > 0)
                                                {
                                                    clearedOrder.PriceMatched = runner.Prices.StartingPriceNear;
                                                }
                                                else
                                                {
                                                    clearedOrder.PriceMatched = orderItem.Avp ?? 0;
                                                }
                                            }

                                        }
                                      
                                    }
                                    else
                                    {
                                        clearedOrder.PriceMatched = orderItem.Avp ?? 0;
                                    }
                                }
                                else
                                {
                                    clearedOrder.PriceReduced = false;
                                    clearedOrder.PriceMatched = orderItem.Avp ?? 0;
                                }
                                
                                // Only the matched size is settled, and a null matched size
                                // settles as 0.
                                clearedOrder.SizeSettled = orderItem.Sm ?? 0;
                                clearedOrder.SimulatedOrder = orderItem.SimulatedOrder;
                                clearedOrder.ProvisionalResult = true;
                                clearedOrder.SimulatedOrderPlacedInLiveMode = orderItem.SimulatedOrderPlacedInLiveMode;

                                // A lay wins its stake when the chosen runner loses and pays the
                                // liability when it wins, for example a 10 lay at 4.0 on the
                                // winner gives -30. A back loses its stake on a loser and wins
                                // (price - 1) times stake on the winner, so 10 at 4.0 gives +30.
                                if (clearedOrder.Side == Side.LAY)
                                {
                                    if (runner.RunnerId.SelectionId != selectionId)
                                    {
                                        clearedOrder.Profit = clearedOrder.SizeSettled;
                                    }
                                    else if (runner.RunnerId.SelectionId == selectionId)
                                    {
                                        clearedOrder.Profit = Math.Round(-(clearedOrder.PriceMatched - 1) * clearedOrder.SizeSettled, 2);
                                    }
                                }
                                else
                                {
                                    if (runner.RunnerId.SelectionId != selectionId)
                                    {
                                        clearedOrder.Profit = -clearedOrder.SizeSettled;
                                    }
                                    else if (runner.RunnerId.SelectionId == selectionId)
                                    {
                                        clearedOrder.Profit = Math.Round((clearedOrder.PriceMatched - 1) * clearedOrder.SizeSettled, 2);
                                    }
                                }

                              
                                clearedOrder.SizeCancelled = 0;
                                // Adds this bet's profit to the market totals before its
                                // commission share is computed below; a bet id already counted for
                                // the market is not added again.
                                CalculateMarketCommission(clearedOrder);

                                // The stored entry is keyed only by market id, so every order in
                                // this market yields the same commission object.
                                if (calculateMarketCommissionDict.TryGetValue(clearedOrder.MarketId, out CalculateMarketCommission calculateMarketCommission))
                                {
                                    marketCommission = calculateMarketCommission;
                                }

                                if (String.IsNullOrEmpty(clearedOrder.SystemName))
                                {
                                    clearedOrder.SystemName = "Unknown";
                                }
                                marketClearedOrders.Add(clearedOrder);
                                // A summary already stored under this bet id, such as from an
                                // earlier provisional run, is replaced.
                                ClearedOrdersDict.AddOrUpdate(clearedOrder.BetId, clearedOrder, (key, oldValue) => clearedOrder);

                                double commission = 0;
                                double tax = 0;
                                // Only winning bets carry commission and tax, so a losing bet
                                // keeps its profit unchanged as ProfitAfterCommission.
                                if(clearedOrder.Profit > 0)
                                {
                                    if(calculateMarketCommissionDict.TryGetValue(clearedOrder.MarketId, out CalculateMarketCommission cmc))
                                    {
                                    // This bet's share of the market commission is computed from
                                    // the winning profit accumulated so far, which already
                                    // includes this bet unless it was counted earlier. A zero
                                    // divisor gives no commission share. Example: Profit 30,
                                    // WinningProfitOnly 30, CommissionAmount 1.5 gives commission
                                    // 1.5.
                                    commission = cmc.WinningProfitOnly > 0 ? clearedOrder.Profit / cmc.WinningProfitOnly * cmc.CommissionAmount : 0;
                                    tax = cmc.WinningProfitOnly > 0 ? clearedOrder.Profit / cmc.WinningProfitOnly * cmc.AustralianTaxAmount : 0;
                                    }
                                }
                                // The stored summary is normally the object just added, so this
                                // also updates the copy in marketClearedOrders; for example Profit
                                // 30, commission 1.5 and tax 0 give 28.5.
                                if (ClearedOrdersDict.TryGetValue(clearedOrder.BetId, out ClearedOrderSummary cos))
                                {
                                    cos.ProfitAfterCommission = (clearedOrder.Profit - commission) - tax;
                                }

                                BetsNotSettledDict.TryRemove(clearedOrder.BetId, out BetToPlace betUnmatched);
                            }
                        }
                    }
                }

                // Groups are keyed by the market id with the system name appended, so each
                // system's orders in this market reach its staking plan together.
                ConcurrentDictionary<string, List<ClearedOrderSummary>> marketSystemclearedOrdersDict = new ConcurrentDictionary<string, List<ClearedOrderSummary>>();

                foreach (ClearedOrderSummary clearedOrder in marketClearedOrders)
                {
                    BetsNotSettledDict.TryRemove(clearedOrder.BetId, out BetToPlace betUnmatched);

                    string key = clearedOrder.MarketId + clearedOrder.SystemName;

                    if (marketSystemclearedOrdersDict.TryGetValue(key, out List<ClearedOrderSummary> orders))
                    {
                        orders.Add(clearedOrder);
                    }
                    else
                    {
                        List<ClearedOrderSummary> orderSum = new List<ClearedOrderSummary> { clearedOrder };
                        marketSystemclearedOrdersDict.AddOrUpdate(key, orderSum, (key, oldValue) => orderSum);
                    }
                }

                // The one shared commission object has its commission flag and tax rate set from
                // each group's system before that group's update is awaited, so each call sees its
                // own system's settings. Groups whose system name has no settings, including
                // "Unknown" unless configured, are skipped.
                foreach (List<ClearedOrderSummary> mco in marketSystemclearedOrdersDict.ToArray().Select(x => x.Value).ToList())
                {
                    if (SystemSettingsDict.TryGetValue(mco.First().SystemName, out Settings.ControlSettings setting))
                    {
                        marketCommission.CommissionActive = setting.IncludeCommission;
                        marketCommission.AustralianTaxRate = ausTax;
                        NLog.Log(LogLevel.Info, "ProvisionalResult SystemName:" + setting.SystemName + " marketCommission: " + marketCommission.ToString(), "Staking");
                        await setting.StakingPlan.UpdateResult(mco, marketCommission);
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        /// <summary>
        /// Static, so running commission totals are shared by every instance and persist across
        /// calls for the same market id; nothing in this code removes entries.
        /// </summary>
        private static ConcurrentDictionary<string, CalculateMarketCommission> calculateMarketCommissionDict = new ConcurrentDictionary<string, CalculateMarketCommission>();

        /// <summary>
        /// The first bet seen for a market creates the entry with its commission rate and tax rate,
        /// which later bets do not change. Each bet id is counted once through BetIdsProcessed, for
        /// example bets of +30 and -10 give Profit 20 and WinningProfitOnly 30.
        /// </summary>
        private void CalculateMarketCommission(ClearedOrderSummary clearedOrderSummary)
        {
            if (calculateMarketCommissionDict.TryGetValue(clearedOrderSummary.MarketId, out CalculateMarketCommission marketCommission))
            {
                if (!marketCommission.BetIdsProcessed.TryGetValue(clearedOrderSummary.BetId, out string id))
                {
                    marketCommission.BetIdsProcessed.Add(clearedOrderSummary.BetId, clearedOrderSummary.BetId);

                    marketCommission.Profit += clearedOrderSummary.Profit;
                    if (clearedOrderSummary.Profit > 0)
                    {
                        marketCommission.WinningProfitOnly += clearedOrderSummary.Profit;
                    }
                }
            }
            else
            {
                CalculateMarketCommission mc = new CalculateMarketCommission();
                mc.BetIdsProcessed.Add(clearedOrderSummary.BetId, clearedOrderSummary.BetId);
                mc.MarketId = clearedOrderSummary.MarketId;
                mc.CommissionRate = CalcMarketCommission(clearedOrderSummary.MarketId, User.AccDetails.DiscountRate);
                mc.AustralianTaxRate = ausTax;
                mc.Profit += clearedOrderSummary.Profit;
                if (clearedOrderSummary.Profit > 0)
                {
                    mc.WinningProfitOnly += clearedOrderSummary.Profit;
                }
                calculateMarketCommissionDict.AddOrUpdate(mc.MarketId, mc, (oldkey, oldvalue) => mc);
            }
        }

        /// <summary>
        /// Returns the commission rate as a fraction after the user's percentage discount. With a
        /// catalogue entry the market base rate percentage is used and the discount is dropped
        /// where the market disallows it, for example base 5 and discount 20 give 0.05 * 0.8 =
        /// 0.04. Without an entry, ids starting with "2" use 0.065 and all others 0.05.
        /// </summary>
        private double CalcMarketCommission(string marketId, double? userDiscountRate)
        {
            double marketBaseRate = .05; // default 5% commission
            double discount = userDiscountRate ?? 0;
            if (MarketCatalogueDict is not null && MarketCatalogueDict.TryGetValue(marketId, out Methods.MarketCatalogue mc))
            {
                marketBaseRate = (double)mc.Description.MarketBaseRate / 100; //apply betfair commission % to winnings.
                if (mc.Description.IsDiscountAllowed == false)
                {
                    discount = 0;
                }
            }
            else if (StringExtensions.Left(marketId, 1) == "2")
            {
                marketBaseRate = .065; // assume special market.
            }
            return marketBaseRate * (1 - (discount / 100));
        }

        /// <summary>
        /// The stored rate is applied to market commission entries created afterwards and to the
        /// commission object passed with each staking update.
        /// </summary>
        public void SetAustralianTax(double australianTaxRate)
        {
            ausTax = australianTaxRate;
        }

        public void UpdateRefreshRate(int newRefreshRatems)
        {
        }

        private class TradedVolDiff
        {
            public double Price { get; set; }

            public double Diff { get; set; }
        }
    }
}
