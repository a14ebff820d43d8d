/*
 * Simulates the matching and settlement of paper orders against exchange market books, and polls
 * the exchange for changes to real orders. Simulated orders sit in CurrentOrdersDict beside live
 * ones. SimBetMatching fills them from top-of-book prices on each market update. UpdateSimResults,
 * given a market book with runner results, turns them into cleared orders with profit and a
 * commission share, then passes each market-and-system group to that system's staking plan. A
 * timer drives CurrentOrders, which bootstraps once, then fetches changes since the last sequence
 * number, upserting open bets and sending finished ones to ProcessResults.
 */
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Models.Licence;
using BetBotPro.Settings;
using GBE_Data.DataObjectConverters;
using GBE_Data.DataObjects;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.Models.Betdaq
{
    public partial class BetdaqModel : IBaseModel
    {
        /// <summary>
        /// Settles every simulated order on the given market against that book's runner statuses.
        /// It moves each one from CurrentOrdersDict and BetsNotSettledDict into ClearedOrdersDict.
        /// It then recomputes after-commission profit for all cleared orders on the market and
        /// feeds the new results to each system's staking plan. Any exception is logged and
        /// swallowed, so a partial settlement can remain.
        /// </summary>
        private async Task UpdateSimResults(BetBotPro.Models.Betfair.Methods.MarketBook market)
        {
            try
            {
                // Default commission object, used for the staking-plan calls when no per-market
                // entry is found below; otherwise it is replaced by the last match.
                var marketCommission = new BetBotPro.Staking.CalculateMarketCommission();
                List<BetBotPro.Models.Betfair.Methods.ClearedOrderSummary> simClearedOrders = new List<BetBotPro.Models.Betfair.Methods.ClearedOrderSummary>();
                // Iterates a snapshot, because matched entries are removed from CurrentOrdersDict
                // inside this loop.
                foreach (var order in CurrentOrdersDict.ToArray().Select(x => x.Value).ToList())
                {
                    // Non-short-circuit & is used, so both conditions are always evaluated; live
                    // orders and other markets are skipped.
                    if (order.SimulatedOrder & market.MarketId == order.MarketId)
                    {
                        foreach (var runner in market.Runners)
                        {
                            if (runner.SelectionId == order.SelectionId)
                            {
                                //create a cleared order
                                BetBotPro.Models.Betfair.Methods.ClearedOrderSummary clearedOrder = new BetBotPro.Models.Betfair.Methods.ClearedOrderSummary();
                                clearedOrder.EventTypeId = "";
                                clearedOrder.EventId = "";
                                clearedOrder.MarketId = market.MarketId;
                                clearedOrder.SelectionId = order.SelectionId;
                                clearedOrder.Handicap = "0";
                                clearedOrder.BetId = order.BetId;
                                clearedOrder.PlacedDate = order.PlacedDate ?? DateTime.MinValue;
                                clearedOrder.PersistenceType = order.PersistenceType;
                                clearedOrder.OrderType = order.OrderType;
                                clearedOrder.Side = order.Side;
                                // For a simulated order the requested price recorded here is the
                                // simulated average fill price, not the price originally asked
                                // for.
                                clearedOrder.PriceRequested = order.AveragePriceMatched.GetValueOrDefault();
                                clearedOrder.SettledDate = DateTime.UtcNow;
                                clearedOrder.BetCount = 1;
                                clearedOrder.Commission = 0;
                                clearedOrder.PriceReduced = false;
                                // Only LIMIT_ON_CLOSE orders use starting-price data; all other
                                // order types settle at their simulated average fill price.
                                if (clearedOrder.OrderType == OrderType.LIMIT_ON_CLOSE)
                                {
                                    //BSP bet
                                    BetBotPro.Models.Betfair.Methods.MarketBook bspMarket;
                                    if (BSPMarketBookDict.TryGetValue(clearedOrder.MarketId, out bspMarket))
                                    {
                                        foreach (var runnerBSP in bspMarket.Runners)
                                        {
                                            if (runnerBSP.SelectionId == clearedOrder.SelectionId)
                                            {
                                                // An ActualSP of zero or less is treated as not yet
                                                // set. The fallback is the best price on the bet's
                                                // own side of the book, then the average fill price.
                                                if (runnerBSP.StartingPrices != null && runnerBSP.StartingPrices.ActualSP > 0)
                                                {
                                                    // Each break leaves only the runner loop once the
                                                    // selection is found; the remaining settlement steps
                                                    // still run.
                                                    clearedOrder.PriceMatched = (double)runnerBSP.StartingPrices.ActualSP;
                                                    break;
                                                }
                                                else
                                                {
                                                    if (clearedOrder.Side == Side.LAY)
                                                    {
                                                        if (runnerBSP.ExchangePrices.AvailableToLay.Count > 0)
                                                        {
                                                            clearedOrder.PriceMatched = (double)runnerBSP.ExchangePrices.AvailableToLay[0].Price;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            clearedOrder.PriceMatched = order.AveragePriceMatched.GetValueOrDefault();
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (runnerBSP.ExchangePrices.AvailableToBack.Count > 0)
                                                        {
                                                            clearedOrder.PriceMatched = (double)runnerBSP.ExchangePrices.AvailableToBack[0].Price;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            clearedOrder.PriceMatched = order.AveragePriceMatched.GetValueOrDefault();
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No BSP book for this market, so the order falls back to
                                        // its simulated average fill price.
                                        clearedOrder.PriceMatched = order.AveragePriceMatched.GetValueOrDefault();
                                    }
                                }
                                else
                                {
                                    //no BSP bet
                                    clearedOrder.PriceMatched = order.AveragePriceMatched.GetValueOrDefault();
                                }
                                // A null matched size settles as 0, which gives zero profit on
                                // either outcome.
                                clearedOrder.SizeSettled = order.SizeMatched.GetValueOrDefault();
                                clearedOrder.SimulatedOrder = true;
                                clearedOrder.SimulatedOrderPlacedInLiveMode = order.SimulatedOrderPlacedInLiveMode;
                                // Exchange profit rules, for example at price 3.0 and size 10. A
                                // winning back gains (3-1)*10 = 20. A losing back loses 10. A lay
                                // loses 20 if the runner wins and gains 10 otherwise.
                                if (clearedOrder.Side == Side.LAY)
                                {
                                    // Any status other than WINNER, including removed runners,
                                    // settles as a losing selection.
                                    if (runner.Status == RunnerStatus.WINNER)
                                    {
                                        clearedOrder.Profit = Math.Round(-(clearedOrder.PriceMatched - 1) * clearedOrder.SizeSettled, 2);
                                    }
                                    else
                                    {
                                        clearedOrder.Profit = clearedOrder.SizeSettled;
                                    }
                                }
                                else
                                {
                                    if (runner.Status == RunnerStatus.WINNER)
                                    {
                                        clearedOrder.Profit = Math.Round((clearedOrder.PriceMatched - 1) * clearedOrder.SizeSettled, 2);
                                    }
                                    else
                                    {
                                        clearedOrder.Profit = -clearedOrder.SizeSettled;
                                    }
                                }
                                clearedOrder.SizeCancelled = 0;


                                // Called before the dictionary lookup below, so that a commission
                                // entry for this market can exist by the time it is read.
                                CalculateMarketCommission(clearedOrder);
                                if (calculateMarketCommissionDict.TryGetValue(clearedOrder.MarketId, out var _calculateMarketCommission))
                                {
                                    //found calculateMarketCommission
                                    marketCommission = _calculateMarketCommission;
                                }

                                if (BetIdToSystem.TryGetValue(clearedOrder.BetId, out var _systemName))
                                {
                                    clearedOrder.SystemName = _systemName;
                                }
                                // An order with no recorded system is grouped as "Unknown" rather
                                // than left empty.
                                if (string.IsNullOrEmpty(clearedOrder.SystemName))
                                {
                                    clearedOrder.SystemName = "Unknown";
                                }

                                simClearedOrders.Add(clearedOrder);
                                // Upserts so that a repeated settlement of the same BetId replaces
                                // the earlier cleared record.
                                ClearedOrdersDict.AddOrUpdate(clearedOrder.BetId, clearedOrder, (key, oldValue) => clearedOrder);
                                CurrentOrdersDict.TryRemove(clearedOrder.BetId, out var _co); //remove simulated bet from current bet list
                                BetsNotSettledDict.TryRemove(clearedOrder.BetId, out var _bet);
                            }
                        }
                    }
                }

                //re-calculate profit after commission now market is fully included
                foreach (var clearedOrder in ClearedOrdersDict.ToArray().Select(x => x.Value).ToList())
                {
                    // Covers every cleared order on this market, not just the ones settled in this
                    // call, so earlier results get the updated commission share as well.
                    if (clearedOrder.MarketId == market.MarketId)
                    {
                        double commission = 0;
                        // Only winning orders pay commission. It is shared in proportion to each
                        // order's profit, so profit 20 out of WinningProfitOnly 40 with
                        // CommissionAmount 2 gives commission 1 and ProfitAfterCommission 19.
                        if (clearedOrder.Profit > 0 && calculateMarketCommissionDict.TryGetValue(clearedOrder.MarketId, out var _mkt))
                        {
                            commission = (clearedOrder.Profit / _mkt.WinningProfitOnly) * _mkt.CommissionAmount;
                        }
                        if (ClearedOrdersDict.TryGetValue(clearedOrder.BetId, out var cos))
                        {
                            //update BetsInfo with Result
                            cos.ProfitAfterCommission = clearedOrder.Profit - commission;
                        }
                    }
                }

                // Groups this call's settlements by market ID concatenated with system name, so
                // each staking plan gets one list per market.
                ConcurrentDictionary<string, List<BetBotPro.Models.Betfair.Methods.ClearedOrderSummary>> concurrentDict = new ConcurrentDictionary<string, List<BetBotPro.Models.Betfair.Methods.ClearedOrderSummary>>();

                //group results by market for each system and process each system's results
                foreach (var res in simClearedOrders)
                {
                    var key = String.Concat(res.MarketId, res.SystemName);
                    List<BetBotPro.Models.Betfair.Methods.ClearedOrderSummary> clearedOrder;
                    if (concurrentDict.TryGetValue(key, out clearedOrder))
                    {
                        clearedOrder.Add(res);
                    }
                    else
                    {
                        List<BetBotPro.Models.Betfair.Methods.ClearedOrderSummary> newList = new List<BetBotPro.Models.Betfair.Methods.ClearedOrderSummary>();
                        newList.Add(res);
                        concurrentDict.AddOrUpdate(key, newList, (k, oldValue) => newList);
                    }
                }
                // Each group is non-empty by construction, so First() is safe here; groups whose
                // system is not found in SystemSettingsDict are skipped.
                foreach (var res in concurrentDict.ToArray().Select(x => x.Value).ToList())
                {
                    var systemName = res.First().SystemName;
                    if (!String.IsNullOrEmpty(systemName))
                    {
                        ControlSettings? system;
                        if (SystemSettingsDict.TryGetValue(systemName, out system))
                        {
                            // One commission object is shared by all groups; CommissionActive is
                            // set from each system's setting right before that system's awaited
                            // update.
                            marketCommission.CommissionActive = system.IncludeCommission;
                            await system.StakingPlan.UpdateResult(res, marketCommission);
                        }
                        system = null;
                    }
                }
                //remove bets from BetsNotSettledDict
                foreach (var bet in simClearedOrders)
                {
                    BetsNotSettledDict.TryRemove(bet.BetId, out var bet1);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so a failure stops settlement for this call without
                // reaching the caller.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
        }


        /// <summary>
        /// Paper-matches open simulated orders on this market against the current top of book. Each
        /// match fills up to the lesser of the displayed size and the order's remaining size. The
        /// method always returns true.
        /// </summary>
        private bool SimBetMatching(BetBotPro.Models.Betfair.Methods.MarketBook currentMarketBook)
        {
            //Process simulated bets
            foreach (var order in CurrentOrdersDict.ToArray().ToList().Select(x => x.Value).Where(x => x.MarketId == currentMarketBook.MarketId & x.SimulatedOrder == true & (double)x.SizeRemaining > 0).ToList())
            {
                // A selection missing from this book leaves the order untouched until a later
                // update includes it.
                BetBotPro.Models.Betfair.Methods.Runner? runner = currentMarketBook.Runners.Where(x => x.SelectionId == order.SelectionId).FirstOrDefault();
                CurrentOrderSummary os;
                // The order is read again from the dictionary, and the fill is written to that
                // entry.
                if (runner != null && CurrentOrdersDict.TryGetValue(order.BetId, out os))
                {
                    if (order.Side == BetBotPro.Models.Betfair.Methods.Side.LAY)
                    {
                        //check if match is possible
                        if (runner.ExchangePrices.AvailableToLay.Count > 0)
                        {
                            var oddsMatched = runner.ExchangePrices.AvailableToLay[0].Price;
                            // A lay fills when the best lay-available price is at or below the
                            // requested price; both sides are rounded to 2 decimals so
                            // floating-point noise does not block an equal-price match.
                            if (Math.Round(oddsMatched, 2) <= Math.Round(order.PriceSize.Price, 2))
                            {
                                var amountMatched = runner.ExchangePrices.AvailableToLay[0].Size;
                                // Caps the fill at the remaining stake, so remaining 10 against 15
                                // available fills 10 and leaves 0.
                                if (amountMatched > (double)os.SizeRemaining)
                                {
                                    amountMatched = (double)os.SizeRemaining;
                                }
                                os.SizeMatched += amountMatched;
                                os.SizeRemaining -= amountMatched;
                                //Not used in Live mode but must be calculated so betting can be restated
                                os.BetSimMatchedPrices += oddsMatched * amountMatched;
                                os.BetSimMatchedSizes += amountMatched;
                                os.AveragePriceMatched = os.BetSimAveragePriceMatched;
                                // Uses the book's update time rather than the clock, so replayed
                                // data gets consistent match times.
                                os.MatchedDate = currentMarketBook.lastUpdated;
                            }
                        }
                    }
                    else
                    {
                        //BACK
                        if (runner.ExchangePrices.AvailableToBack.Count > 0)
                        {
                            var oddsMatched = runner.ExchangePrices.AvailableToBack[0].Price;
                            // A back fills when the best back-available price is at or above the
                            // requested price, which is the mirror of the lay rule.
                            if (Math.Round(oddsMatched, 2) >= Math.Round(order.PriceSize.Price, 2))
                            {
                                var amountMatched = runner.ExchangePrices.AvailableToBack[0].Size;
                                if (amountMatched > (double)os.SizeRemaining)
                                {
                                    amountMatched = (double)os.SizeRemaining;
                                }
                                os.SizeMatched += amountMatched;
                                os.SizeRemaining -= amountMatched;
                                os.BetSimMatchedPrices += oddsMatched * amountMatched;
                                os.BetSimMatchedSizes += amountMatched;
                                os.AveragePriceMatched = os.BetSimAveragePriceMatched;
                                os.MatchedDate = currentMarketBook.lastUpdated;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Records the winning trap or stall for a market with the current UTC time, overwriting
        /// any earlier entry for the same market.
        /// </summary>
        private void UpdateWinningTrapStallNumbers(string marketId, int trapStall)
        {
            WinningTrapStall wts = new WinningTrapStall();
            wts.MarketId = marketId;
            wts.TrapStall = trapStall;
            wts.TimeStamp = DateTime.UtcNow;
            WinningTrapStallNumbersDict.AddOrUpdate(wts.MarketId, wts, (key, oldValue) => wts);
        }


        /// <summary>
        /// Timer callback. Because it is async void, exceptions are caught here instead of escaping
        /// to the caller.
        /// </summary>
        private async void OnCurrentOrdersTimer(Object? sender, EventArgs e)
        {
            try
            {
                // While requests are not allowed, the poll is skipped and the back-off window is
                // logged.
                if (IsAPIRequestAllowed)
                {
                    await CurrentOrders();
                }
                else
                {
                    NLog.Log(global::NLog.LogLevel.Info, String.Format("API requests backed off for {0} seconds due to errors. Back off time started:{1}.", backOffPauseSeconds, backOffAPIRequestTime), "Logs");
                }
            }
            catch (Exception ex)
            {
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
        }


        /// <summary>
        /// False until the first poll, which must bootstrap the full order list before incremental
        /// polling starts.
        /// </summary>
        private bool listBootstrapOrdersCalled { get; set; }

        /// <summary>
        /// Fetches order changes from the exchange and routes each bet. Finished bets are batched
        /// for ProcessResults, and open bets are upserted into CurrentOrdersDict. It returns true
        /// on success, and false after recording the failure time and marking the connection down.
        /// </summary>
        private async Task<bool> CurrentOrders()
        {
            try
            {
                Bet[]? availableBets = null;

                // Set before the calls, so a failure during the bootstrap does not repeat it on
                // the next poll.
                if (!listBootstrapOrdersCalled)
                {
                    //This is necessary otherwise all orders are not returned correctly
                    listBootstrapOrdersCalled = true;
                    NLog.Log(global::NLog.LogLevel.Info, String.Format("Session:{0} ProcessId: {1} User.SecureAgent.ListBootstrapOrders: maxSequenceNo {2}", sessionStarted, _currentProcessId, maxSequenceNo), "APICallLog");
                    // Returns the current orders and sets maxSequenceNo through its out parameter.
                    // Changes since that number are fetched next and merged, so nothing between
                    // the two calls is lost.
                    Bet[]? bootstrapOrders = User.SecureAgent.ListBootstrapOrders(out maxSequenceNo);
                    ExchangeTime.SetExchangeTime(User.SecureAgent.TimeStamp.ToUniversalTime());
                    NLog.Log(global::NLog.LogLevel.Info, String.Format("Session:{0} ProcessId: {1} User.SecureAgent.ListOrdersChangedSince: maxSequenceNo {2}", sessionStarted, _currentProcessId, maxSequenceNo), "APICallLog");
                    Bet[] ordersChanged = User.SecureAgent.ListOrdersChangedSince(maxSequenceNo);
                    availableBets = OrderConverter.CombineTwoBetArrays(bootstrapOrders, ordersChanged);
                }
                else
                {
                    NLog.Log(global::NLog.LogLevel.Info, String.Format("Session:{0} ProcessId: {1} User.SecureAgent.ListOrdersChangedSince: maxSequenceNo {2}", sessionStarted, _currentProcessId, maxSequenceNo), "APICallLog");
                    availableBets = User.SecureAgent.ListOrdersChangedSince(maxSequenceNo);
                    ExchangeTime.SetExchangeTime(User.SecureAgent.TimeStamp.ToUniversalTime());
                    // Advances the sequence number only when bets were returned, so an empty or
                    // null poll asks again from the same point.
                    if (availableBets != null)
                        maxSequenceNo = OrderConverter.GetMaxSequenceNoFromListOfBets(availableBets);
                }


                if (availableBets != null)
                {
                    List<Bet> clearedOrders = new List<Bet>();

                    foreach (Bet bet in availableBets)
                    {
                        // Exchange issue times are converted to UTC before they are compared with
                        // sessionStarted.
                        bet.IssuedAt = ConvertBetdaqTimeToUTCTime(bet.IssuedAt);
                        // When ShowOnlyBetsSinceSessionStart is set, bets issued before the
                        // session began are ignored entirely.
                        if (!ShowOnlyBetsSinceSessionStart || (!(bet.IssuedAt < sessionStarted)))
                        {

                            // These four statuses are treated as finished and routed to result
                            // processing instead of the open-order list.
                            if (bet.Status == GBE_Data.DataObjects.OrderStatus.Settled ||
                                bet.Status == GBE_Data.DataObjects.OrderStatus.Cancelled ||
                                bet.Status == GBE_Data.DataObjects.OrderStatus.Suspended ||
                                bet.Status == GBE_Data.DataObjects.OrderStatus.Void)
                            {
                                // A settled bet is held back only when its commission information
                                // is present and its gross settlement is zero; a settled bet with
                                // no commission information is still processed.
                                if (bet.Status == GBE_Data.DataObjects.OrderStatus.Settled && bet.OrderDetails.OrderCommissionInformation != null)
                                {
                                    if (Math.Abs(decimal.ToDouble(bet.OrderDetails.OrderCommissionInformation.GrossSettlementAmount)) > 0)
                                    {
                                        clearedOrders.Add(bet);
                                    }
                                    else
                                    {
                                        NLog.Log(global::NLog.LogLevel.Info, "Error: Settled bet with missing or zero GrossSettlementAmount : " + bet.ToString(), "Logs");
                                    }
                                }
                                else
                                {
                                    clearedOrders.Add(bet);
                                }
                            }
                            else
                            {
                                CurrentOrderSummary order = ConvertBetdaqBetToCurrentOrderSummary(bet);
                                List<string> marketsUpdatedList = new List<string>();
                                string marketIdOrder = order.MarketId;
                                marketsUpdatedList.Add(order.BetId);
                                // Upsert by BetId, so a later change to the same bet replaces its
                                // earlier snapshot.
                                CurrentOrdersDict.AddOrUpdate(order.BetId, order, (key, oldValue) => order);
                                // Account information is refreshed once for each open bet in the
                                // batch.
                                await Task.Run(() => GetAccountInfo());
                            }
                        }
                    }

                    if (clearedOrders.Count > 0)
                    {
                        // Finished bets are processed together, after the whole batch has been
                        // scanned.
                        await ProcessResults(clearedOrders);
                    }
                }
                connectionUKOK = true;
                return true;
            }
            catch (Exception ex)
            {
                // The timer handler's log reports this time as the start of the back-off.
                backOffAPIRequestTime = DateTime.UtcNow;
                connectionUKOK = false;
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
                return false;
            }
        }





        /// <summary>
        /// Maps an exchange bet onto the shared open-order shape. The requested size is the matched
        /// stake plus the unmatched stake, for example 5 + 3 = 8 with SizeRemaining 3 and status
        /// EXECUTABLE.
        /// </summary>
        private CurrentOrderSummary ConvertBetdaqBetToCurrentOrderSummary(Bet bet)
        {
            CurrentOrderSummary result = new CurrentOrderSummary();
            result.BetId = bet.OrderId.ToString();
            result.MarketId = bet.MarketId.ToString();
            result.SelectionId = bet.SelectionId;
            result.PriceSize = new PriceSize() { Price = Convert.ToDouble(bet.RequestedPrice), Size = Convert.ToDouble(bet.MatchedStake + bet.UnmatchedStake) };
            result.PlacedDate = bet.IssuedAt;

            // Polarity 2 means lay; any other value is treated as back.
            if (bet.Polarity == 2)
            {
                result.Side = Side.LAY;
            }
            else
            {
                result.Side = Side.BACK;
            }

            // Any unmatched stake keeps the order executable; none marks it as complete.
            if (bet.UnmatchedStake > 0)
            {
                result.Status = BetBotPro.Models.Betfair.Methods.OrderStatus.EXECUTABLE;
            }
            else
            {
                result.Status = BetBotPro.Models.Betfair.Methods.OrderStatus.EXECUTION_COMPLETE;
            }


            result.AveragePriceMatched = Convert.ToDouble(bet.MatchedPrice);
            result.SizeMatched = Convert.ToDouble(bet.MatchedStake);
            result.SizeRemaining = Convert.ToDouble(bet.UnmatchedStake);

            // Marked as live so the simulation paths, which filter on SimulatedOrder, never match
            // or settle it.
            result.SimulatedOrder = false;
            return result;
        }
    }
}
