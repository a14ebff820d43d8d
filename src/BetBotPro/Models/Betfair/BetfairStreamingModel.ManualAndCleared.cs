/*
 * Handles order traffic to the betting exchange and turns settled results into staking updates.
 * PlaceBets, CancelBets and ReplaceBets each bump the shared customerRef and send one JSON-RPC
 * call. PlaceManualBets builds bets from user input and checks each price and size pair against
 * _betfairBetAllowedDictionary, the table that BuildBetfairBlockedAndAllowedPrices fills. A pair
 * missing from that table counts as allowed. A timer runs ClearedOrders, which stores settled bets
 * in ClearedOrdersDict, updates calculateMarketCommissionDict and each bet's profit after
 * commission, feeds the staking plans and prunes BetsNotSettledDict and OrdersByBetId.
 * OneOffResults pages through settled bets for a date range and writes them to a CSV file.
 */
using Betfair.ESAClient.Cache;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Staking;
using BetBotPro.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Order = Betfair.ESASwagger.Model.Order;

namespace BetBotPro.Models.Betfair
{
    public partial class BetfairStreamingModel : IBaseModel
    {

        /// <summary>
        /// Sends all place instructions for one market in a single call. The shared counter is
        /// bumped first, so each call sends a new customer reference: instanceNameTruncated
        /// followed by the counter, e.g. 41 becomes 42. A new client is built per call from the
        /// current app key and token, so a changed token takes effect on the next call. The fourth
        /// argument is passed as null and the report is returned unchecked.
        /// </summary>
        private PlaceExecutionReport PlaceBets(string marketId, IList<PlaceInstruction> placeInstructions)
        {
            this.customerRef++;

            IClient client = new JsonRpcClient(BettingURLUK, this.User.AppKeyLive, this.User.Token);
            return client.placeOrders(marketId, string.Format("{0}{1}", instanceNameTruncated, this.customerRef), placeInstructions, null);
        }


        /// <summary>
        /// Same pattern as PlaceBets for cancellations: bump the counter, build a client from the
        /// current credentials and return the report from cancelOrders as it is.
        /// </summary>
        private CancelExecutionReport CancelBets(string marketId, IList<CancelInstruction> cancelInstructions)
        {
            this.customerRef++;

            IClient client = new JsonRpcClient(BettingURLUK, this.User.AppKeyLive, this.User.Token);
            return client.cancelOrders(marketId, string.Format("{0}{1}", instanceNameTruncated, this.customerRef), cancelInstructions);
        }


        /// <summary>
        /// Same pattern again for replacements, with replaceOrders and its report returned without
        /// inspection.
        /// </summary>
        private ReplaceExecutionReport ReplaceBets(string marketId, IList<ReplaceInstruction> replaceInstructions)
        {
            this.customerRef++;

            IClient client = new JsonRpcClient(BettingURLUK, this.User.AppKeyLive, this.User.Token);
            return client.replaceOrders(marketId, string.Format("{0}{1}", instanceNameTruncated, this.customerRef), replaceInstructions);
        }


        /// <summary>
        /// Builds one bet per selected runner, all with the same side, price, size, persistence and
        /// UTC timestamp, then places the whole list live or simulated. The list is all-or-nothing:
        /// if any bet is blocked, none is placed. Only the first blocked bet is logged and raised
        /// through BetNotAllowedAlertEvent. betType is compared with "Lay" exactly, and any other
        /// text gives a back bet.
        /// </summary>
        public void PlaceManualBets(List<LiveData> ManualBetsList, string betType, double price, double size, bool persitance)
        {
            DateTime timePlaced = DateTime.UtcNow;
            List<BetToPlace> NewBetList = new List<BetToPlace>();
            bool betsAllowed = true;
            foreach (var manualBet in ManualBetsList)
            {
                BetToPlace bet = new BetToPlace();

                // A size under MinBetSize is only flagged here. The flag drives the extra lay
                // check below.
                if (size < MinBetSize)
                {  // betfair wont take bets that value < 2 for rule 4
                    bet.BelowMin = true;
                }

                bet.SystemName = "ManualBet";
                bet.MarketId = manualBet.MarketId;
                bet.OrderType = OrderType.LIMIT;
                bet.PersistenceType = persitance ? PersistenceType.PERSIST : PersistenceType.LAPSE;
                bet.SelectionId = manualBet.SelectionId;
                bet.Side = betType == "Lay" ? Side.LAY : Side.BACK;
                bet.Price = price;
                bet.Size = size;
                bet.TimePlaced = timePlaced;

                NewBetList.Add(bet);

                // check if bet is to be blocked on Rule4
                var key = GetBetAllowedDictionaryKey(price, size);
                // A pair missing from the table keeps this default of Allowed, so only pairs the
                // table marks Blocked can stop the list.
                BetAllowedState allowed = BetAllowedState.Allowed;
                if (_betfairBetAllowedDictionary.TryGetValue(key, out BetAllowedInfo allowedInfo))
                {
                    allowed = allowedInfo.BetAllowed;
                    // The extra check for small lay bets applies only to a table-allowed pair and
                    // needs a market snapshot. Without a snapshot the table result stands.
                    if (allowed == BetAllowedState.Allowed && bet.Side == Side.LAY && bet.BelowMin && this.MarketSnapDict.TryGetValue(bet.MarketId, out MarketSnap marketSnap))
                    {
                        // If the runner or its best lay price is missing, 1000 stays as the price
                        // used in the comparison below.
                        double currentPrice = 1000d;
                        MarketRunnerSnap theRunner = marketSnap.MarketRunners.Where(x => x.RunnerId.SelectionId == bet.SelectionId).FirstOrDefault();
                        if (theRunner != null)
                        {
                            // Markets with virtual prices read the display ladder, and the others
                            // read the raw best available to lay. In both cases index 0 is taken
                            // as the best price.
                            if (marketSnap.VirtualPrices)
                            {
                                if (theRunner.Prices.BestDisplayAvailableToLay.Count > 0)
                                {
                                    currentPrice = theRunner.Prices.BestDisplayAvailableToLay[0].Price;
                                }
                            }
                            else if (theRunner.Prices.BestAvailableToLay.Count > 0)
                            {
                                currentPrice = theRunner.Prices.BestAvailableToLay[0].Price;
                            }
                        }

                        bet.CurrentLivePrice = (decimal)currentPrice;

                        // BelowMinLAYPriceOffset is the lowest allowed price for this size moved
                        // by three ticks. With an offset of 1.53, a live lay price of 1.50 blocks
                        // the bet and 1.60 does not. A null offset makes the lifted comparison
                        // false, so the bet stays allowed.
                        if (bet.CurrentLivePrice < allowedInfo.BelowMinLAYPriceOffset)
                        {
                            allowed = BetAllowedState.Blocked;
                        }
                    }
                }

                // The runner name is used only in the log and the alert. A missing catalogue or
                // runner leaves it unset.
                if (MarketCatalogueDict.TryGetValue(bet.MarketId, out MarketCatalogue marketCatalogue))
                {
                    var runner = marketCatalogue.Runners.Where(x => x.SelectionId == bet.SelectionId).FirstOrDefault();
                    if (runner != null)
                    {
                        bet.RunnerName = runner.RunnerName;
                    }
                }

                // The betsAllowed guard makes this fire once. Later blocked bets pass silently,
                // since the list is already refused.
                if (betsAllowed && allowed == BetAllowedState.Blocked)
                {
                    betsAllowed = false;
                    NLog.Log(NLog.LogLevel.Info, string.Format("PlaceManualBets: Bet not allowed. Bet cannot be placed for Runner: {0} Market: {1} Side: {2} Price: {3} Size: {4}", bet.RunnerName, bet.MarketId, bet.Side, bet.Price, bet.Size));
                    BetNotAllowedAlertEvent?.Invoke(this, bet);
                }
            }

            // IsBettingLive is read once, at placement, to choose the live or the simulated path.
            if (betsAllowed)
            {
                if (IsBettingLive)
                {
                    PlaceBetsLive(NewBetList);
                }
                else
                {
                    PlaceBetsSim(NewBetList, false);
                }
            }
        }

        /// <summary>
        /// Turns a price and size into the table's text key. Each value is rounded to four places
        /// as a double, converted to decimal, then rounded to two places and printed with two
        /// decimals: price 2.5 and size 1.999 give "2.50-2.00". Rounding a decimal rounds half to
        /// even, so a size of 0.125 becomes 0.12. Converting NaN, infinity or a value too large for
        /// decimal throws; that is logged and "error" is returned, and PlaceManualBets looks it up
        /// like any other key.
        /// </summary>
        string GetBetAllowedDictionaryKey(double price, double size)
        {
            string key = "";
            try
            {
                decimal price1 = (decimal)Math.Round(price, 4);
                decimal size1 = (decimal)Math.Round(size, 4);

                key = $"{Math.Round(price1, 2):f2}-{Math.Round(size1, 2):f2}";
            }
            catch (Exception ex)
            {
                NLog.Log(NLog.LogLevel.Error, ex);
                NLog.Log(NLog.LogLevel.Info, $"GetBetAllowedDictionaryKey price: {price} size: {size}");
                key = "error";
            }

            return key;
        }

        /// <summary>
        ///  Builds the table of price and size combinations that are allowed or blocked by the rounding rule.
        /// </summary>
        void BuildBetfairBlockedAndAllowedPrices()
        {
            // The rule is that the payout (price − 1) × size, rounded to two places with halves
            // away from zero, may differ from the exact payout by −20% to +25%. At price 1.5 and
            // size 0.03 the exact 0.015 rounds to 0.02, which is +33.3%, so the pair is blocked.
            // Size 0.05 gives 0.025 rounded to 0.03, +20%, allowed. Price 1.01 with size 0.01
            // gives 0.0001 rounded to 0.00, −100%, blocked.
            decimal rule4DiffLower = new decimal(-20.0);
            decimal rule4DiffUpper = new decimal(25.0);
            decimal priceMin = new decimal(1.01);
            decimal sizeMin = new decimal(0.01);
            // The loop bounds are inclusive. priceLen 349 gives 350 prices, from 1.01 upward by
            // TicksUp, and sizeLen 159 gives 160 sizes from 0.01 to 1.60, so the table has 56,000
            // entries.
            int priceLen = 349;
            int sizeLen = 159;
            // The number of ticks by which the lowest allowed price is moved to get
            // BelowMinLAYPriceOffset.
            int tickOffset = 3;

            decimal upperPrice = priceMin;
            decimal lowerSize = sizeMin;

            BetfairPriceIncrements BetfairPriceIncrements = new BetfairPriceIncrements();


            // A size with no allowed price among the 350 gets no entry here, and its allowed cells
            // later carry null offset prices.
            Dictionary<decimal, decimal> priceToUpperSizeDict = new Dictionary<decimal, decimal>();  // key: size, Value: lowest allowed price at that size

            // first iterate over size to find the lowest allowed price for each size

            for (int i = 0; i <= sizeLen; i++)
            {
                // lowerSize is reset once before all sizes, and upperPrice is reset for each size,
                // so every size scans up from 1.01.
                if (i == 0)
                {
                    lowerSize = sizeMin;
                }

                for (int ii = 0; ii <= priceLen; ii++)
                {
                    if (ii == 0)
                    {
                        upperPrice = priceMin;
                    }

                    // percentCalc1 is the payout rounded as the rule requires and percentCalc2 is
                    // the exact payout. The difference is expressed as a percentage of the exact
                    // value.
                    decimal percentCalc1 = Math.Round(((upperPrice - 1) * lowerSize), 2, MidpointRounding.AwayFromZero);
                    decimal percentCalc2 = ((upperPrice - 1) * lowerSize);

                    decimal percentDiff = 100 * (percentCalc1 - percentCalc2) / percentCalc2;
                    var allowed = BetAllowedState.Blocked;
                    if (percentDiff >= rule4DiffLower && percentDiff <= rule4DiffUpper)
                    {
                        allowed = BetAllowedState.Allowed;
                    }
                     
                    // Breaking at the first allowed price keeps the smallest one. Each size is
                    // added at most once, so Add never meets a duplicate here.
                    if (allowed == BetAllowedState.Allowed)
                    {
                        // save lowest allowed price for this size
                        priceToUpperSizeDict.Add(lowerSize, upperPrice);
                        break;
                    }

                    upperPrice = BetfairPriceIncrements.TicksUp(upperPrice);
                }
                // Sizes step by 0.01 in decimal arithmetic, so they stay exact: 0.01, 0.02, up to
                // 1.60.
                lowerSize = lowerSize + new decimal(0.01); // increment size at end of price loop
            }


            // Each call rebuilds the table from scratch and replaces the field reference.
            this._betfairBetAllowedDictionary = new Dictionary<string, BetAllowedInfo>();

            // now record every price and size combination, with the lowest allowed price
            // and its tick offset for each allowed size

            for (int i = 0; i <= priceLen; i++)
            {
                // The second pass runs price-outer and size-inner and recomputes the same
                // percentage for every cell, keeping blocked cells as well as allowed ones.
                if (i == 0)
                {
                    upperPrice = priceMin;
                }

                for (int ii = 0; ii <= sizeLen; ii++)
                {
                    if (ii == 0)
                    {
                        lowerSize = sizeMin;
                    }
                    decimal percentCalc1 = Math.Round(((upperPrice - 1) * lowerSize), 2, MidpointRounding.AwayFromZero);
                    decimal percentCalc2 = ((upperPrice - 1) * lowerSize);

                    decimal percentDiff = 100 * (percentCalc1 - percentCalc2) / percentCalc2;

                    var allowed = BetAllowedState.Blocked;
                    decimal? price3AtMinPriceByOffset = null;
                    decimal? price3AtMinPriceByOffsetWithOffset = null;
                    if (percentDiff >= rule4DiffLower && percentDiff <= rule4DiffUpper)
                    {
                        allowed = BetAllowedState.Allowed;

                        // Only allowed cells get the lowest-allowed-price fields. Blocked cells
                        // keep both as null.
                        if (priceToUpperSizeDict.TryGetValue(lowerSize, out decimal bottomPrice))
                        {
                            price3AtMinPriceByOffset = bottomPrice;
                            // TickOffset moves bottomPrice by tickOffset (three) ticks.
                            price3AtMinPriceByOffsetWithOffset = BetfairPriceIncrements.TickOffset(bottomPrice, tickOffset);
                        }
                    }

                    BetAllowedInfo betAllowedInfo = new BetAllowedInfo()
                    {
                        Price = upperPrice,
                        Size = lowerSize,
                        PercentDifference = percentDiff,
                        BetAllowed = allowed,
                        BelowMinLAYPrice = price3AtMinPriceByOffset,
                        BelowMinLAYPriceOffset = price3AtMinPriceByOffsetWithOffset,
                    };
                    // Add throws on a duplicate Key, so two cells that produce the same key would
                    // abort the build.
                    this._betfairBetAllowedDictionary.Add(betAllowedInfo.Key, betAllowedInfo);

                    // Size advances after each cell, and price advances after each full row of 160
                    // sizes.
                    lowerSize = lowerSize + new decimal(0.01);
                }

                upperPrice = BetfairPriceIncrements.TicksUp(upperPrice);
            }

            // The third pass gives each blocked cell the keys of its nearest allowed sizes at the
            // same price: at most one below and one above.
            foreach (var key in this._betfairBetAllowedDictionary.Keys)
            {
                if (this._betfairBetAllowedDictionary[key].BetAllowed == BetAllowedState.Blocked)
                {
                    List<string> allowedBetKeys = new List<string>();

                    decimal lowerSizeBordering = this._betfairBetAllowedDictionary[key].Size;
                    decimal upperPriceBordering = this._betfairBetAllowedDictionary[key].Price;

                    decimal newSize = lowerSizeBordering;
                    for (int gg = 0; gg <= sizeLen; gg++)
                    {
                        newSize -= new decimal(0.01);
                        // The downward search stops below 0.01, so a blocked cell at the smallest
                        // size has no lower neighbour.
                        if (newSize < new decimal(0.01)) { break; }

                        // This key is built from the decimal values' own text, not through
                        // GetBetAllowedDictionaryKey.
                        var keyadd = $"{upperPriceBordering}-{newSize}";
                        if (this._betfairBetAllowedDictionary[keyadd].BetAllowed == BetAllowedState.Allowed)
                        {
                            allowedBetKeys.Add(keyadd);
                            break;
                        }
                    }

                    newSize = lowerSizeBordering;
                    for (int gg = 0; gg <= sizeLen; gg++)
                    {
                        newSize += new decimal(0.01);

                        var keysadd = $"{upperPriceBordering}-{newSize}";
                        // The upward search stops at the first key not in the table, for example
                        // past size 1.60.
                        if (!this._betfairBetAllowedDictionary.ContainsKey(keysadd)) { break; }
                        if (this._betfairBetAllowedDictionary[keysadd].BetAllowed == BetAllowedState.Allowed)
                        {
                            allowedBetKeys.Add(keysadd);
                            break;
                        }
                    }

                    // Only a property on the stored object changes, not the entry itself, so the
                    // key enumeration above stays valid.
                    this._betfairBetAllowedDictionary[key].NearestNeighboursAllowedBetKeys = allowedBetKeys;
                }
            }
        }

        /// <summary>
        /// Stops the timer so a slow poll cannot overlap the next tick, then runs ClearedOrders on
        /// the thread pool. The timer restarts in finally, so polling continues even after a
        /// failure. The bool result is discarded because ClearedOrders logs its own errors.
        /// </summary>
        private async void OnClearedOrdersTimer(object sender, EventArgs e)
        {
            try
            {
                clearedOrdersTimer.Stop();  //Restart timer after completion
                await Task.Run(() => { return ClearedOrders(); });
            }
            catch (Exception ex)
            {
                NLog.Log(NLog.LogLevel.Error, ex);
            }
            finally
            {
                clearedOrdersTimer.Start();
            }
        }



        /// <summary>
        /// Polls for settled bets since the session started and processes each new or newly final
        /// result once. It then spreads market commission and tax over the winning bets and passes
        /// each system's bets for each market to its staking plan. Returns false only when an
        /// exception escapes; a null report returns true but marks the connection as down.
        /// </summary>
        private async Task<bool> ClearedOrders()
        {
            try
            {
                bool newResults = false;

                IList<string> marketIds = new List<string>();
                IList<string> eventIds = new List<string>();
                IList<string> marketTypeCodes = new List<string>();
                IList<string> runnerIds = new List<string>();
                IList<string> betIds = new List<string>();

                GroupBy groupBy = GroupBy.BET;

                TimeRange timeRange = new TimeRange();

                // check all cleard orders 
                // needed when you restart Bot Pro again
                timeRange.From = sessionStarted;

                timeRange.To = DateTime.UtcNow;

                IClient client = new JsonRpcClient(BettingURLUK, this.User.AppKeyLive, this.User.Token);
                // A single request covers the whole session, with start record 0 and count 0. No
                // paging is done here.
                ClearedOrderSummaryReport clearedOrderSummaryReport = client.listClearedOrders(BetStatus.SETTLED, marketIds, eventIds, marketTypeCodes, runnerIds, betIds, null, timeRange, groupBy, true, null, 0, 0);

                // Any non-null report marks the connection as up, even when it holds no orders.
                if (clearedOrderSummaryReport != null)
                {
                    if (clearedOrderSummaryReport.ClearedOrders != null && clearedOrderSummaryReport.ClearedOrders.Count > 0)
                    {
                        CalculateMarketCommission marketCommission = new CalculateMarketCommission();
                        List<ClearedOrderSummary> cosList = new List<ClearedOrderSummary>();
                        //Begin Mark loop
                        foreach (var co in clearedOrderSummaryReport.ClearedOrders)
                        {
                            // Dont pass on orders from before dll start this session if dll has this function switched on
                            if (ShowOnlyBetsSinceSessionStart && co.PlacedDate < sessionStarted)
                            {
                                // Skipped orders are not stored. The commission pass below still
                                // looks them up by bet id but finds nothing unless they were
                                // stored before.
                                continue;
                            }
                            // check if two attepts at result while one is provisinal (minq) and one not (query size)
                            if (ClearedOrdersDict.TryGetValue(co.BetId, out ClearedOrderSummary clearedOrder))
                            {
                                // For a bet already stored, only a change from provisional to
                                // final is processed. Any other repeat, such as a second final
                                // result, is ignored, so a bet is counted once per state.
                                if (clearedOrder.ProvisionalResult && !co.ProvisionalResult)
                                {
                                    //new final result
                                    ClearedOrdersDict.AddOrUpdate(co.BetId, co, (key, oldValue) => co);

                                    // The provisional result is taken out of the market totals first, so this call counts the
                                    // confirmed result.
                                    if (calculateMarketCommissionDict.TryGetValue(co.MarketId, out CalculateMarketCommission pmc) && pmc.BetIdsProcessed.Remove(co.BetId))
                                    {
                                        // Removing the bet id first ensures the provisional profit
                                        // is backed out at most once per bet.
                                        pmc.Profit -= clearedOrder.Profit;
                                        if (clearedOrder.Profit > 0)
                                        {
                                            pmc.WinningProfitOnly -= clearedOrder.Profit;
                                        }
                                    }
                                    CalculateMarketCommission(co);

                                    marketCommission = calculateMarketCommissionDict[co.MarketId];

                                    // Bets with no recorded system still update the market totals
                                    // but go to no staking plan.
                                    if (BetIdToSystem.TryGetValue(co.BetId, out string systemName))
                                    {
                                        co.SystemName = systemName;  // update Info
                                        cosList.Add(co);
                                    }

                                    // no longer need these
                                    BetsNotSettledDict.TryRemove(co.BetId, out BetToPlace betToPlace);

                                    // The settled bet is dropped from the pending and order
                                    // lookups because it can no longer change.
                                    OrdersByBetId.TryRemove(co.BetId, out Order tOrder);

                                    newResults = true;
                                }
                            }
                            else
                            {
                                //new result
                                ClearedOrdersDict.AddOrUpdate(co.BetId, co, (key, oldValue) => co);

                                // A first sighting, whether provisional or final, is stored and
                                // counted in the market totals straight away.
                                CalculateMarketCommission(co);

                                marketCommission = calculateMarketCommissionDict[co.MarketId];

                                if (BetIdToSystem.TryGetValue(co.BetId, out string systemName))
                                {
                                    co.SystemName = systemName;  // update Info
                                    cosList.Add(co);
                                }

                                // no longer need these
                                BetsNotSettledDict.TryRemove(co.BetId, out BetToPlace betToPlace);

                                OrdersByBetId.TryRemove(co.BetId, out Order tOrder);

                                newResults = true;

                            }
                        }//End Mark for each

                        // This pass covers every order in the report, not only new ones, so each
                        // stored bet's ProfitAfterCommission is recomputed from the latest market
                        // totals on every poll.
                        foreach (var co in clearedOrderSummaryReport.ClearedOrders)
                        {
                            if (ClearedOrdersDict.TryGetValue(co.BetId, out ClearedOrderSummary clearedOrder))
                            {
                                // A losing or break-even bet, or a market with no winning profit,
                                // keeps commission and tax at 0, so its profit after commission
                                // equals its profit.
                                double commission = 0d;
                                double tax = 0d;

                                if (clearedOrder.Profit > 0 && calculateMarketCommissionDict.TryGetValue(co.MarketId, out CalculateMarketCommission marketComm) && marketComm.WinningProfitOnly > 0)
                                {
                                    // Commission is split by this bet's share of the market's
                                    // winning profit. With a winning profit of 100, commission of
                                    // 5 and a bet profit of 40, it takes 2. The market tax amount
                                    // is split by the same share.
                                    commission = clearedOrder.Profit / marketComm.WinningProfitOnly * marketComm.CommissionAmount;
                                    // Tax uses the same share: with a winning profit of 100, a tax
                                    // amount of 3 and a bet profit of 40, this bet takes 1.2.
                                    tax = clearedOrder.Profit / marketComm.WinningProfitOnly * marketComm.AustralianTaxAmount;
                                }

                                if (ClearedOrdersDict.TryGetValue(co.BetId, out ClearedOrderSummary tPlacedOrder))
                                {
                                    // The subtraction uses the report's profit, while the share
                                    // above uses the stored order's profit.
                                    tPlacedOrder.ProfitAfterCommission = co.Profit - commission - tax;
                                }
                            }
                        }

                        //Begin update system and result
                        if (cosList.Count > 0)
                        {
                            // Distinct on an anonymous type compares by value, so each system and
                            // market pair is handled once, with all of its bets together.
                            var systemMarkets = cosList.Select(x => new { x.SystemName, x.MarketId }).Distinct().ToArray();
                            foreach (var systemMarket in systemMarkets)
                            {
                                var systemName = systemMarket.SystemName;
                                var marketId = systemMarket.MarketId;

                                List<ClearedOrderSummary> groupBetList = cosList.Where(x => x.SystemName == systemName && x.MarketId == marketId).ToList();

                                // The values are copied before the scan, and the matching system
                                // is looked up again by name. If it has gone, the scan stops for
                                // this pair.
                                foreach (var system in SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
                                {
                                    if (system.SystemName == systemName)
                                    {
                                        if (!SystemSettingsDict.TryGetValue(system.SystemName, out Settings.ControlSettings systemToUpdate))
                                        {
                                            break;
                                        }

                                        marketCommission = calculateMarketCommissionDict[marketId];
                                        // These settings are written onto the shared market object
                                        // just before each plan update, so each system in the
                                        // market sees its own IncludeCommission.
                                        marketCommission.CommissionActive = systemToUpdate.IncludeCommission;
                                        marketCommission.AustralianTaxRate = ausTax;

                                        try
                                        {
                                            // A failing staking update is logged only.
                                            // CycleSimLiveUpdate and the removals below still run.
                                            await systemToUpdate.StakingPlan.UpdateResult(groupBetList, marketCommission);
                                        }
                                        catch (Exception e)
                                        {
                                            NLog.Log(NLog.LogLevel.Error, e);
                                            NLog.Log(NLog.LogLevel.Info, $"groupBetList.Count: {groupBetList.Count} marketCommissionNull: {marketCommission == null}");
                                        }
                                        // Now reduce the number of next bets based on actual result
                                        CycleSimLiveUpdate(system);

                                        break;
                                    }
                                }


                                // These removals repeat the ones made when the orders were stored.
                                // TryRemove on a missing key just returns false.
                                foreach (var betDone in groupBetList)
                                {
                                    BetsNotSettledDict.TryRemove(betDone.BetId, out BetToPlace removed);
                                    OrdersByBetId.TryRemove(betDone.BetId, out Order removedOrder);
                                }
                            }
                        } //End update system and result
                    }

                    // re-connect if offline
                    this.connectionClearedOrdersUKOK = true;
                }
                else
                {
                    this.connectionClearedOrdersUKOK = false;
                }

                // Account info is refreshed only when at least one bet was stored or made final on
                // this poll.
                if (newResults)
                {
                    GetAccountInfo();
                }

                return true;
            }
            catch (Exception ex)
            {
                NLog.Log(NLog.LogLevel.Error, ex);
                // Any exception, including one from the client call, returns false and leaves
                // connectionClearedOrdersUKOK unchanged.
                return false;
            }
        }



        /// <summary>
        /// Exports every settled bet in the given range to a CSV file, fetching one page at a time.
        /// All rows are collected in memory and written in one call, which creates or overwrites
        /// the file. Any failure is logged and returns false; the file is written only after every
        /// page has been read.
        /// </summary>
        public bool OneOffResults(DateTime OneOffResultsStart, DateTime OneOffResultsEnd, string filename)
        {
            try
            {
                IList<string> marketIds = new List<string>();
                IList<string> eventIds = new List<string>();
                IList<string> marketTypeCodes = new List<string>();
                IList<string> runnerIds = new List<string>();
                IList<string> betIds = new List<string>();

                GroupBy groupBy = GroupBy.BET;

                TimeRange timeRange = new TimeRange();
                timeRange.From = OneOffResultsStart;
                timeRange.To = OneOffResultsEnd;


                // ListClearedOrders only lets you have 1000 reocrds per pull. set offset to pull more until last page pulled
                int fromRecord = 0;
                // Pages hold 1000 records. For 2,350 records, pages start at 0, 1000 and 2000, and
                // the third page returns 350, which ends the loop.
                int recordCount = 1000;

                IClient client = new JsonRpcClient(BettingURLUK, this.User.AppKeyLive, this.User.Token);

                //Collection for strings to write to file. (Faster to write all result to file in one go instead of at each loop)
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The header row comes first, taken from an empty ClearedOrderSummary.
                sb.AppendFormat(new ClearedOrderSummary().CSVFieldNames());

                bool allDone = false;
                while (!allDone)
                {
                    var clearedOrderSummaryReport = client.listClearedOrders(BetStatus.SETTLED, marketIds, eventIds, marketTypeCodes, runnerIds, betIds, null, timeRange, groupBy, true, null, fromRecord, recordCount);
                    // A null report throws here. The catch returns false and no file is written.
                    if (clearedOrderSummaryReport.ClearedOrders != null && clearedOrderSummaryReport.ClearedOrders.Count > 0)
                    {
                        foreach (var co in clearedOrderSummaryReport.ClearedOrders)
                        {
                            sb.AppendFormat(co.ToCSVString());
                        }

                        // A page shorter than 1000 is the last one. When the total is an exact
                        // multiple of 1000, one more request comes back empty and ends the loop.
                        if (clearedOrderSummaryReport.ClearedOrders.Count < 1000)
                        {
                            allDone = true;
                        }
                        else
                        {
                            fromRecord = fromRecord + recordCount;
                            // The loop pauses 200 ms between full pages before requesting the next
                            // offset.
                            Thread.Sleep(200);
                        }
                    }
                    else
                    {
                        allDone = true;
                    }
                }

                //Write to .csv
                File.WriteAllText(filename, sb.ToString());

                return true;
            }
            catch (Exception ex)
            {
                NLog.Log(NLog.LogLevel.Error, ex);
                return false;
            }
        }

    }
}
