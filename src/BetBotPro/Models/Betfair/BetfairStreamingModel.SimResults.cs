/*
 * Settles simulated orders against a market snapshot, and separately records the winning trap or
 * stall for a market. UpdateSimResults takes each simulated order in the snapshot's market and
 * prices it from its runner. It works out profit from the runner's status and moves the order out
 * of the open-order maps into ClearedOrdersDict. It then recomputes after-commission profit for
 * every cleared order in that market. The new settlements are grouped by market and system and
 * handed, one group at a time, to each system's staking plan with the market's commission object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.Staking;
using NLog;


namespace BetBotPro.Models.Betfair
{
    public partial class BetfairStreamingModel : IBaseModel
    {
        /// <summary>
        /// Every step sits inside one try, so an exception is logged and ends the update. Orders
        /// handled before the exception stay in ClearedOrdersDict and out of OrdersByBetId.
        /// </summary>
        private async Task UpdateSimResults(MarketSnap marketSnap)
        {
            try
            {
                // Starts as a fresh instance and is overwritten with the market's stored entry
                // each time an order settles. It is only passed to a staking plan once at least
                // one order has settled.
                CalculateMarketCommission cmc = new CalculateMarketCommission();
                List<ClearedOrderSummary> simClearedOrders = new List<ClearedOrderSummary>();
                // Loops over a snapshot array, so entries can be removed from OrdersByBetId inside
                // the loop without disturbing the iteration.
                foreach (var sim in OrdersByBetId.ToArray().Select(x => x.Value).ToList())
                {
                    if (sim.SimulatedOrder)
                    {
                        if (marketSnap.MarketId == sim.MarketId)
                        {
                            foreach (var r in marketSnap.MarketRunners)
                            {
                                if (r.RunnerId.SelectionId == sim.SelectionId)
                                {
                                    ClearedOrderSummary co = new ClearedOrderSummary();
                                    co.EventTypeId = "";
                                    co.EventId = "";
                                    co.MarketId = marketSnap.MarketId;
                                    co.SelectionId = sim.SelectionId;
                                    co.Handicap = "0";
                                    co.BetId = sim.Id;
                                    // Pd is read as Unix milliseconds and turned into a UTC time.
                                    co.PlacedDate = DateTimeOffset.FromUnixTimeMilliseconds((long)sim.Pd).UtcDateTime;
                                    // The order's numeric codes are cast straight to the swagger
                                    // enums, so their values must line up with those enum values.
                                    co.PersistenceType = (PersistenceType)sim.Pt;
                                    co.OrderType = (OrderType)sim.Ot;
                                    co.Side = (Side)sim.Side;
                                    // A null Avp becomes 0, and the same fallback is used for
                                    // PriceMatched below.
                                    co.PriceRequested = sim.Avp == null ? 0d : (double)sim.Avp;
                                    co.SettledDate = DateTime.UtcNow;
                                    co.BetCount = 1;
                                    co.Commission = 0;
                                    co.PriceReduced = false;
                                    // Limit-on-close orders settle at a starting price. When the
                                    // market is reconciled, a positive Bsp is used. Otherwise a
                                    // positive StartingPriceNear is used, on either side. If
                                    // neither applies, the price falls back to Avp.
                                    if (co.OrderType == OrderType.LIMIT_ON_CLOSE)
                                    {
                                        if (marketSnap.MarketDefinition.BspReconciled == true)
                                        {
                                            if (r.Definition.Bsp > 0)
                                                co.PriceMatched = (double)r.Definition.Bsp;
                                            else
                                                co.PriceMatched = sim.Avp == null ? 0d : (double)sim.Avp;
                                        }
                                        else
                                        {
                                            if (co.Side == Side.LAY)
                                            {
                                                if (r.Prices.StartingPriceNear > 0)
                                                    co.PriceMatched = r.Prices.StartingPriceNear;
                                                else
                                                    co.PriceMatched = sim.Avp == null ? 0d : (double)sim.Avp;
                                            }
                                            else
                                            {
                                                if (r.Prices.StartingPriceNear > 0)
                                                    co.PriceMatched = r.Prices.StartingPriceNear;
                                                else
                                                    co.PriceMatched = sim.Avp == null ? 0d : (double)sim.Avp;
                                            }
                                        }

                                    }
                                    else
                                        co.PriceMatched = sim.Avp == null ? 0d : (double)sim.Avp;


                                    // A null Sm becomes 0, which gives zero profit in every status
                                    // branch below.
                                    co.SizeSettled = sim.Sm == null ? 0d : (double)sim.Sm;
                                    co.SimulatedOrder = true;
                                    co.SimulatedOrderPlacedInLiveMode = sim.SimulatedOrderPlacedInLiveMode;
                                    // Each-way counts the stake twice: once as a win bet, and once
                                    // as a place bet at odds scaled by eachWay. For a back bet of
                                    // 10 at 5 with divisor 4, eachWay is 0.25, so Winner gives 40
                                    // + 10 = 50, Placed gives 10 - 10 = 0 and Loser gives -20. A
                                    // lay bet flips the signs.
                                    if (marketSnap.MarketDefinition.MarketType.Equals("EACH_WAY"))
                                    {
                                        double eachWay = 1;
                                        // A missing or non-positive divisor leaves the factor at
                                        // 1, so the place part is paid at full odds.
                                        if (marketSnap.MarketDefinition.EachWayDivisor != null
                                            && marketSnap.MarketDefinition.EachWayDivisor > 0)
                                            eachWay = 1 / (double)marketSnap.MarketDefinition.EachWayDivisor;

                                        // Statuses other than Loser, Winner and Placed leave
                                        // Profit unset here.
                                        if (co.Side == Side.LAY)
                                        {
                                            if (r.Definition.Status == RunnerDefinition.StatusEnum.Loser)
                                                co.Profit = Math.Round(co.SizeSettled * 2, 2);
                                            else if (r.Definition.Status == RunnerDefinition.StatusEnum.Winner)
                                                co.Profit = Math.Round(-co.SizeSettled * (co.PriceMatched - 1) + ((co.PriceMatched - 1) * -co.SizeSettled) * eachWay, 2);
                                            else if (r.Definition.Status == RunnerDefinition.StatusEnum.Placed)
                                                co.Profit = Math.Round((co.PriceMatched - 1) * -co.SizeSettled * eachWay + co.SizeSettled, 2);
                                        }
                                        else
                                        {
                                            if (r.Definition.Status == RunnerDefinition.StatusEnum.Loser)
                                                co.Profit = Math.Round(-co.SizeSettled * 2, 2);
                                            else if (r.Definition.Status == RunnerDefinition.StatusEnum.Winner)
                                                co.Profit = Math.Round(co.SizeSettled * (co.PriceMatched - 1) + ((co.PriceMatched - 1) * co.SizeSettled) * eachWay, 2);
                                            else if (r.Definition.Status == RunnerDefinition.StatusEnum.Placed)
                                                co.Profit = Math.Round((co.PriceMatched - 1) * co.SizeSettled * eachWay - co.SizeSettled, 2);
                                        }
                                    }
                                    else
                                    {
                                        // Win-only markets: a lay keeps the stake when the runner
                                        // loses and pays (PriceMatched - 1) * SizeSettled when it
                                        // wins. For example, 10 laid at 3.5 gives -25. A back bet
                                        // is the reverse.
                                        if (co.Side == Side.LAY)
                                        {
                                            if (r.Definition.Status == RunnerDefinition.StatusEnum.Loser)
                                                co.Profit = co.SizeSettled;
                                            else if (r.Definition.Status == RunnerDefinition.StatusEnum.Winner)
                                                co.Profit = Math.Round(-(co.PriceMatched - 1) * co.SizeSettled, 2);
                                        }
                                        else
                                        {
                                            if (r.Definition.Status == RunnerDefinition.StatusEnum.Loser)
                                                co.Profit = -co.SizeSettled;
                                            else if (r.Definition.Status == RunnerDefinition.StatusEnum.Winner)
                                                co.Profit = Math.Round((co.PriceMatched - 1) * co.SizeSettled, 2);
                                        }
                                    }
                                    co.SizeCancelled = 0;
                                    // Runs the commission calculation with the new order before
                                    // the market's stored commission entry is read.
                                    CalculateMarketCommission(co);

                                    // The indexer throws if the market has no entry, which ends
                                    // the update through the catch. The entry read last is the one
                                    // later passed to every staking plan.
                                    cmc = calculateMarketCommissionDict[co.MarketId];


                                    // Orders with no recorded system keep no SystemName, and the
                                    // check below never sends them to a staking plan.
                                    if (BetIdToSystem.TryGetValue(co.BetId, out string systemName))
                                        co.SystemName = systemName;
                                    simClearedOrders.Add(co);
                                    // Upsert, so a bet id that is settled again replaces its
                                    // earlier summary.
                                    ClearedOrdersDict.AddOrUpdate(co.BetId, co, (k, oldValue) => co);
                                    // Removing the order here stops a later snapshot from settling
                                    // the same order again.
                                    OrdersByBetId.TryRemove(co.BetId, out Order oldOrder);
                                    BetsNotSettledDict.TryRemove(co.BetId, out BetToPlace bsp);
                                }
                            }
                        }
                    }
                }
                // Work out commission
                foreach (ClearedOrderSummary co in ClearedOrdersDict.ToArray().Select(x => x.Value).ToList())
                {
                    // Covers every cleared order of this market, including ones settled earlier,
                    // so each share reflects the current totals.
                    if (co.MarketId != marketSnap.MarketId)
                        continue;
                    double commission = 0;
                    double australianTax = 0;
                    // Orders with zero or negative profit pay nothing, so their
                    // ProfitAfterCommission equals Profit. The same holds when no entry exists or
                    // WinningProfitOnly is not positive.
                    if (co.Profit > 0)
                    {
                        if (calculateMarketCommissionDict.TryGetValue(co.MarketId, out CalculateMarketCommission calc) && calc.WinningProfitOnly > 0)
                        {
                            // Commission is shared in proportion to profit. Profit 20 with
                            // WinningProfitOnly 50 and CommissionAmount 2.5 gives 1.0. Each
                            // winning order takes the same share of AustralianTaxAmount.
                            commission = co.Profit / calc.WinningProfitOnly * calc.CommissionAmount;
                            australianTax = co.Profit / calc.WinningProfitOnly * calc.AustralianTaxAmount;
                        }
                    }
                    if (ClearedOrdersDict.TryGetValue(co.BetId, out ClearedOrderSummary storedOrder))
                    {
                        // Writes to the instance held in ClearedOrdersDict, so the result stays
                        // with the stored summary.
                        storedOrder.ProfitAfterCommission = co.Profit - commission - australianTax;
                    }
                }
                // Only orders settled in this call are grouped, so earlier settlements are not
                // sent to the staking plans a second time.
                ConcurrentDictionary<string, List<ClearedOrderSummary>> ordersByMarketSystem = new ConcurrentDictionary<string, List<ClearedOrderSummary>>();
                foreach (ClearedOrderSummary o in simClearedOrders)
                {
                    // The key is a plain concatenation. A null SystemName adds nothing, so such
                    // orders group under the market id alone.
                    string key = o.MarketId + o.SystemName;
                    if (ordersByMarketSystem.TryGetValue(key, out List<ClearedOrderSummary> groupOrders))
                        groupOrders.Add(o);
                    else
                    {
                        List<ClearedOrderSummary> temp = new List<ClearedOrderSummary>();
                        temp.Add(o);
                        // Each new group starts with one order, so First below always has an
                        // element.
                        ordersByMarketSystem.AddOrUpdate(key, temp, (k, oldValue) => temp);
                    }
                }
                // Send to strategy
                foreach (List<ClearedOrderSummary> s in ordersByMarketSystem.ToArray().Select(x => x.Value).ToList())
                {
                    string systemName = s.First().SystemName;
                    // Groups without a system name, or whose system has no settings, are skipped
                    // and go to no staking plan.
                    if (!string.IsNullOrEmpty(systemName))
                    {
                        if (SystemSettingsDict.TryGetValue(systemName, out ControlSettings cs))
                        {
                            // The system's own settings set CommissionActive and the tax rate on
                            // the shared object before each call, so each plan sees its own
                            // system's commission flag.
                            cmc.CommissionActive = cs.IncludeCommission;
                            cmc.AustralianTaxRate = ausTax;
                            NLog.Log(LogLevel.Info, "UpdateSimResults SystemName:" + cs.SystemName + " marketCommission: " + cmc.ToString(), "Staking");

                            // Awaited one group at a time, so CycleSimLiveUpdate runs only after
                            // that plan has taken the results.
                            await cs.StakingPlan.UpdateResult(s, cmc);
                            CycleSimLiveUpdate(cs);

                        }
                    }
                }
                foreach (ClearedOrderSummary bet in simClearedOrders)
                {
                    BetsNotSettledDict.TryRemove(bet.BetId, out _);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so the caller never sees the failure and any orders not
                // yet processed stay open for a later snapshot.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }

        }
        /// <summary>
        /// Keeps one record per market. A later call replaces the earlier trap or stall along with
        /// its UTC timestamp.
        /// </summary>
        void UpdateWinningTrapStallNumbers(string marketId, int trapStall)
        {
            WinningTrapStall wts = new WinningTrapStall();
            wts.MarketId = marketId;
            wts.TrapStall = trapStall;
            wts.TimeStamp = DateTime.UtcNow;
            WinningTrapStallNumbersDict.AddOrUpdate(wts.MarketId, wts, (key, oldValue) => wts);

        }
    }

}
