/*
 * Polls a rotating batch of UK markets for prices, turns the exchange's market data into
 * MarketBook objects, files them by status into shared concurrent dictionaries, then runs every
 * betting system over each tracked market. UpdateMarketBookUK prunes books for markets gone from
 * UKMarkets, sizes the batch with GetMarketsPerRequest, picks IDs round-robin from listStartUK,
 * calls GetPrices and converts the reply with ConvertToMarketBook. It then calls BetLogicUK, which
 * evaluates each ControlSettings entry against each book in MarketBookDictUK, places live or
 * simulated bets, records stop-condition events and tags chosen runners. The dictionaries and
 * cursors are fields of the partial class, kept between cycles.
 */
using System;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using NLog;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using GBE_Data.DataObjects;

namespace BetBotPro.Models.Betdaq
{
    public partial class BetdaqModel : IBaseModel
    {
        #region UpdateMarketBookUK And Support Methods
        /// <summary>
        /// Runs one polling cycle and returns the millisecond part of the time spent in the price
        /// request. An exception outside the inner price-call handler lands in the outer catch,
        /// which marks the connection down and skips BetLogicUK for that cycle.
        /// </summary>
        private int UpdateMarketBookUK()
        {
            // The stopwatch is reset at entry and runs only around GetPrices, so a cycle that
            // requests no markets returns 0.
            timeResponseUK.Reset();

            try
            {
                // MaxPoints is the budget of market weights for this request; each market costs
                // weightForThisMarket, which is 1 here, so the budget is in effect a market count.
                MaxPoints = GetMarketsPerRequest(TimerIntervalMS);

                #region Check MarketBookDictUK for MarketBooks no Longer in UKMarkets
                // Iterates a snapshot so entries can be removed from the concurrent dictionary
                // inside the loop. A market no longer in UKMarkets loses its book in both
                // dictionaries and every current order on it.
                foreach (var marketBookKeyValuePair in MarketBookDictUK.ToArray())
                {
                    var marketID = marketBookKeyValuePair.Key;
                    // See if the Market is still inlcuded in the updated UKMarkets dictionary
                    Tuple<MarketCatalogue, bool> catalogueTuple;
                    if (!UKMarkets.TryGetValue(marketID, out catalogueTuple))
                    {
                        MarketBook mb;
                        MarketBookDictUK.TryRemove(marketID, out mb);
                        MarketBookDict.TryRemove(marketID, out mb);

                        // The matching order keys are collected into a list before removal, and
                        // each key is removed from BetsNotSettledDict as well as
                        // CurrentOrdersDict.
                        foreach (var key in CurrentOrdersDict.ToArray().Where(x => x.Value.MarketId == marketID).Select(x => x.Key).ToList())
                        {
                            BetToPlace tb;
                            BetsNotSettledDict.TryRemove(key, out tb);
                            CurrentOrderSummary cb;
                            CurrentOrdersDict.TryRemove(key, out cb);
                        }
                    }
                }
                #endregion

                // The round-robin index listStartUK points into this snapshot, whose order is the
                // dictionary's enumeration order; if markets are added or removed, the same index
                // can point at a different market next cycle.
                List<Tuple<MarketCatalogue, bool>> catalogues = UKMarkets.ToArray().Select(x => x.Value).ToList();

                // When markets have been removed since the last cycle, or the previous pass
                // stopped exactly at the end of the list, the saved start is out of range and
                // restarts at 0.
                if (listStartUK >= catalogues.Count)
                {
                    listStartUK = 0;
                }

                int currentIDIndex = listStartUK;
                int totalPoints = 0;
                IList<string> currentIDsList = new List<string>();
                int weightForThisMarket = 1;

                #region Place MarketIds in a Dictionary if User wants Prices for requested BSP marketIds
                // Each key of the snapshot is looked up again; only a key no longer present is
                // written back as true and queued, each one counting toward MaxPoints, and queuing
                // stops once the budget is reached.
                var markets = requestBSPforTheseMarketsUK.ToArray();
                foreach (var pair in markets.Select(x=> x.Key).ToList())
                {
                    bool requestBSPforTheseMarketsUK_value;
                    if (!requestBSPforTheseMarketsUK.TryGetValue(pair, out requestBSPforTheseMarketsUK_value))
                    {
                        requestBSPforTheseMarketsUK.AddOrUpdate(pair, true, (key, oldValue) => true);

                        totalPoints = totalPoints + weightForThisMarket;
                        currentIDsList.Add(pair);
                        if (totalPoints >= MaxPoints)
                        {
                            break;
                        }
                    }
                }
                #endregion

                #region Calculate number of MarketBooks left in the pipeline

                // The round-robin runs only if one more market fits after the BSP requests. It
                // makes at most one lap of the list, starting at listStartUK, wrapping to 0 and
                // stopping once the budget is full. Example: with 5 catalogues, listStartUK 3 and
                // MaxPoints 2, indexes 3 and 4 are taken if eligible, currentIDIndex ends at 5 and
                // the next cycle restarts at 0.
                if (totalPoints + weightForThisMarket <= MaxPoints)
                {
                    var currentTime = DateTime.UtcNow;
                    for (int i = 0; i < catalogues.Count; i++)
                    {
                        if (currentIDIndex >= catalogues.Count)
                            currentIDIndex = 0;

                        var tmpMid = catalogues[currentIDIndex].Item1.MarketId;
                        // A market already queued by the BSP loop is not added twice, but the
                        // index still moves past it.
                        if (currentIDsList.Contains(tmpMid) == false)
                        {
                            MarketBook mb;
                            MarketCatalogue mc;
                            //If NOT in Closed Market Books & it IS in the Catalogues 
                            if (!ClosedMarketBookDict.TryGetValue(tmpMid, out mb) && MarketCatalogueDict.TryGetValue(tmpMid, out mc))
                            {
                                if (MonitorTimeEnabled == false)
                                {
                                    totalPoints = totalPoints + weightForThisMarket;
                                    currentIDsList.Add(tmpMid);
                                }   // Only add markets with time to go
                                else if ((catalogues[currentIDIndex].Item1.MarketStartTime - currentTime).TotalSeconds <= MonitorTime)
                                {
                                    totalPoints = totalPoints + weightForThisMarket;
                                    currentIDsList.Add(tmpMid);
                                }
                                else
                                {
                                    MarketBook mb2;
                                    MarketBookDictUK.TryRemove(tmpMid, out mb2);
                                    MarketBookDict.TryRemove(tmpMid, out mb2);
                                }
                            }
                        }
                        // The index advances for every visited market, queued or not, so the next
                        // cycle resumes after the last one examined.
                        currentIDIndex++;
                        if (totalPoints >= MaxPoints)
                        {
                            break;
                        }
                    }
                }
                // Stored even when the loop did not run, so the start position carries over
                // unchanged when the BSP requests filled the budget.
                listStartUK = currentIDIndex;
                #endregion

                #region Get the Latest prices for the selected Markets and SetandStore in MarketBook Object & Display On UI
                IList<MarketBook> marketBooksRead;
                if (currentIDsList.Count > 0)
                {
                    // IDs are kept as strings but the price call takes longs; an ID that is not
                    // numeric makes Convert.ToInt64 throw, which the outer handler catches,
                    // skipping the rest of the cycle including BetLogicUK.
                    long[] longCurrentIDs = new long[currentIDsList.Count];
                    for (var j = 0; j < currentIDsList.Count; j++)
                    {
                        longCurrentIDs[j] = Convert.ToInt64(currentIDsList[j]);
                    }

                    timeResponseUK.Start();
                    NLog.Log(LogLevel.Info, string.Format("Session:{0} ProcessId: {1} User.ReadonlyAgent.GetPrice: {2} TimerIntervalMS:{3}", sessionStarted, _currentProcessId, longCurrentIDs.Length, TimerIntervalMS), "APICallLog");
                    // Starts as an empty list so a failed GetPrices leaves nothing to process; the
                    // failure time goes into backOffAPIRequestTime and the exception is logged
                    // rather than rethrown.
                    marketBooksRead = new List<MarketBook>();
                    try
                    {
                        GBE_Data.DataObjects.Market[] currentMarkets = User.ReadonlyAgent.GetPrices(longCurrentIDs);
                        marketBooksRead = ConvertToMarketBook(currentMarkets);
                    }
                    catch (Exception e)
                    {
                        backOffAPIRequestTime = DateTime.UtcNow;
                        NLog.Log(LogLevel.Error, e, "Logs");
                    }
                   
                    timeResponseUK.Stop();

                    if (marketBooksRead != null)
                    {
                        // Every book from one response gets the same lastUpdated value, which
                        // BetLogicUK later uses as the timestamp of any stop-condition event.
                        var updateTimestamp = DateTime.UtcNow;
                        connectionUKOK = true;
                        foreach (var marketBook in marketBooksRead)
                        {
                            var id = marketBook.MarketId;
                            marketBook.lastUpdated = updateTimestamp;

                            // Each new book is handed to SimBetMatching before it is classified or
                            // stored.
                            SimBetMatching(marketBook);

                            //For SP Markets -- PreviousDayVolume = Over Under SP Volumne;  TotalMatched = Race Result SP Volume - MatchedAmount is overwritten
                            if (marketBook.Runners.Count(x => x.MatchedAmount > 0.0) > 0)
                            {
                                #region Monitor for the BSP Volume
                                // The book is copied into BSPMarketBookDict, replacing any earlier
                                // one, whenever at least one runner has a positive MatchedAmount.
                                BSPMarketBookDict.AddOrUpdate(marketBook.MarketId, marketBook, (key, oldValue) => marketBook);
                                #endregion
                            }

                            #region Reduce the number BSP Markets requested from the Exchange
                            // IsBspReconciled is filled from IsCurrentlyInRunning during
                            // conversion. An OPEN book with that flag set, with no BSP book and
                            // not yet in requestBSPforTheseMarketsUK, is registered there with
                            // false.
                            if (marketBook.IsBspReconciled == true && !BSPMarketBookDict.ContainsKey(id))
                            {
                                if (!requestBSPforTheseMarketsUK.ContainsKey(id) && marketBook.Status == MarketStatus.OPEN)
                                {
                                    requestBSPforTheseMarketsUK.AddOrUpdate(id, false, (key, oldValue) => false);
                                }
                            }
                            #endregion

                            //Open = Pre-Play || Suspended = Inplay, 
                            if (marketBook.Status == MarketStatus.OPEN)
                            {
                                // Open markets replace the stored book in both dictionaries with
                                // the same instance, so later edits through one dictionary show in
                                // the other.
                                MarketBookDictUK.AddOrUpdate(id, marketBook, (key, oldValue) => marketBook);
                                MarketBookDict.AddOrUpdate(id, marketBook, (key, oldValue) => marketBook);
                            }
                            else
                            {
                                MarketCatalogue catalogue;
                                // Non-open books are handled only while the market still has a
                                // catalogue; an INACTIVE book, or any book without a catalogue, is
                                // dropped here.
                                bool getMarketCatalogue = MarketCatalogueDict.TryGetValue(marketBook.MarketId, out catalogue);

                                if (getMarketCatalogue == true)
                                {
                                    {
                                        //If MarketBook is CLOSED and Not in the Dictionary
                                        if (marketBook.Status == MarketStatus.CLOSED && !ClosedMarketBookDict.ContainsKey(marketBook.MarketId))
                                        {
                                            //If marketBook is closing remove it from the BSP Requests
                                            bool values;
                                            // A closed market is processed once: after it enters
                                            // ClosedMarketBookDict the round-robin stops
                                            // requesting it. Its BSP request is dropped, and only
                                            // when a book was already tracked is that earlier
                                            // book, not the new one, marked CLOSED and
                                            // timestamped; a closed market never tracked before is
                                            // not recorded and stays eligible for requests.
                                            requestBSPforTheseMarketsUK.TryRemove(marketBook.MarketId, out values);
                                            if (MarketBookDictUK.TryGetValue(marketBook.MarketId, out MarketBook outMarketBookUK))
                                            {
                                                outMarketBookUK.Status = marketBook.Status;
                                                if (MarketBookDict.TryGetValue(marketBook.MarketId, out MarketBook outMarketBook))
                                                {
                                                    outMarketBook.Status = marketBook.Status;
                                                }
                                                outMarketBookUK.MarketClosed = DateTime.UtcNow;
                                                // The same stored instance goes into
                                                // marketsWhichRequireResults and
                                                // ClosedMarketBookDict, replacing any earlier entry
                                                // under that MarketId.
                                                marketsWhichRequireResults.AddOrUpdate(outMarketBookUK.MarketId, outMarketBookUK, (key, oldValue) => outMarketBookUK);
                                                ClosedMarketBookDict.AddOrUpdate(outMarketBookUK.MarketId, outMarketBookUK, (key, oldValue) => outMarketBookUK);
                                            }
                                        }
                                        else if (marketBook.Status == MarketStatus.SUSPENDED && catalogue.Description.IsTurnInPlayEnabled == true)
                                        {
                                            // A suspended market already tracked keeps its stored
                                            // book and last open prices, with only Status changed;
                                            // one seen for the first time is stored as received.
                                            // This branch and the next one apply the same handling
                                            // for either value of IsTurnInPlayEnabled.
                                            if (MarketBookDictUK.TryGetValue(id, out MarketBook outMarketBook))
                                            {
                                                outMarketBook.Status = marketBook.Status;
                                            }
                                            else
                                            {
                                                MarketBookDictUK.AddOrUpdate(id, marketBook, (key, oldValue) => marketBook);
                                                MarketBookDict.AddOrUpdate(id, marketBook, (key, oldValue) => marketBook);
                                            }
                                        }
                                        else if (marketBook.Status == MarketStatus.SUSPENDED && catalogue.Description.IsTurnInPlayEnabled == false)
                                        {
                                            if (MarketBookDictUK.TryGetValue(id, out MarketBook outMarketBook))
                                            {
                                                outMarketBook.Status = marketBook.Status;
                                            }
                                            else
                                            {
                                                MarketBookDictUK.AddOrUpdate(id, marketBook, (key, oldValue) => marketBook);
                                                MarketBookDict.AddOrUpdate(id, marketBook, (key, oldValue) => marketBook);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        connectionUKOK = false;
                    }
                }
                #endregion

                // Runs after the prices are filed, even when no markets were requested, so the
                // systems see every tracked book and not only the ones refreshed in this cycle.
                BetLogicUK();
            }
            catch (Exception ex)
            {
                connectionUKOK = false;

                NLog.Log(LogLevel.Error, ex, "Logs");
            }

            // TimeSpan.Milliseconds is the millisecond component of the elapsed time, from 0 to
            // 999.
            return timeResponseUK.Elapsed.Milliseconds;
        }

        /// <summary>
        /// Turns a per-minute market allowance into a per-request count for a polling interval in
        /// milliseconds, capped at maxMarketsPerRequest. For example, an allowance of 600 a minute,
        /// 60000 milliseconds a minute and a 1000 ms interval give 60 requests a minute and 10
        /// markets per request.
        /// </summary>
        private int GetMarketsPerRequest(int refreshRate)
        {
            double weightPerMarket = maxMarketsPerMinute / (milliSecPerMinute / refreshRate);

            // The subtracted term is multiplied by zero, so this equals weightPerMarket.
            var tempMarketsPerRequest = (maxMarketsPerMinute - (weightPerMarket * 0)) / (milliSecPerMinute / refreshRate);

            if (tempMarketsPerRequest > maxMarketsPerRequest)
            {
                tempMarketsPerRequest = maxMarketsPerRequest;
            }
            // The cast truncates toward zero: 7.5 becomes 7, and anything below 1 becomes 0, in
            // which case the round-robin in UpdateMarketBookUK adds no markets.
            return (int)tempMarketsPerRequest;
        }

        /// <summary>
        /// Maps each exchange market to a MarketBook with its runners and prices, and fills the
        /// catalogue's runner list when it is missing. Any exception is logged and the books
        /// converted so far are returned, so the result is never null but can be shorter than the
        /// input; a null array throws on Length and gives an empty list.
        /// </summary>
        private IList<MarketBook> ConvertToMarketBook(GBE_Data.DataObjects.Market[] currentMarkets)
        {
            List<MarketBook> marketBooks = new List<MarketBook>();
            
            try
            {
                if (currentMarkets.Length > 0)
                {
                    foreach (var currentMarket in currentMarkets)
                    {
                        MarketBook marketbook = new MarketBook();
                        //Initial Values
                        marketbook.MarketId = currentMarket.MarketId.ToString();
                        marketbook.IsMarketDataDelayed = false;
                        marketbook.WithdrawalSequence = currentMarket.WithdrawalSeqNo;

                        //MarketStatus: {0 = closed, 1 = inactive; 2 = open, 3 = suspended, 4 = in play and waiting for confirm,  5 = final confirm, 6 = shortened in play and waiting for confirm; 7 = shortened in play in play } 
                        switch (currentMarket.MarketStatus)
                        {
                            // The codes collapse onto four MarketStatus values: 2 is OPEN, 3 and 4
                            // are SUSPENDED, 1 and any unknown code are INACTIVE, and 0, 5, 6 and
                            // 7 are CLOSED, which UpdateMarketBookUK treats as final.
                            case 0:
                                //Final = Closed
                                marketbook.Status = MarketStatus.CLOSED;
                                break;

                            case 1:
                                //Created = InActive
                                marketbook.Status = MarketStatus.INACTIVE;
                                break;

                            case 2:
                                //Open = Open
                                marketbook.Status = MarketStatus.OPEN;
                                break;

                            case 3:
                                //Stopped = Suspended
                                marketbook.Status = MarketStatus.SUSPENDED;
                                break;

                            case 4:
                                //InRunning/InPlay = Suspended
                                marketbook.Status = MarketStatus.SUSPENDED;
                                break;

                            case 5:
                                //Finalised = Closed
                                marketbook.Status = MarketStatus.CLOSED;
                                break;

                            case 6:
                                //DelayedShorten = Closed
                                marketbook.Status = MarketStatus.CLOSED;
                                break;

                            case 7:
                                //Shortened = Closed
                                marketbook.Status = MarketStatus.CLOSED;
                                break;

                            default:
                                marketbook.Status = MarketStatus.INACTIVE;
                                break;
                        }

                        marketbook.BetDelay = currentMarket.InRunningDelaySeconds;
                        // IsBspReconciled and IsInplay both come from IsCurrentlyInRunning, so the
                        // BSP registration in UpdateMarketBookUK reacts to in-running markets.
                        marketbook.IsBspReconciled = currentMarket.IsCurrentlyInRunning;
                        marketbook.IsComplete = true;
                        marketbook.IsInplay = currentMarket.IsCurrentlyInRunning;
                        marketbook.NumberOfWinners = currentMarket.NoOfWinningSelections;
                        marketbook.TotalMatched = Convert.ToDouble(currentMarket.TotalMatched);
                        
                        #region Set the Chart Selection Dictionary
                        // The descriptions gathered here are used only to seed the catalogue's
                        // Runners at the end of the loop.
                        List<RunnerDescription> descriptionList = new List<RunnerDescription>();
                        #endregion

                        List<Runner> runnerList = new List<Runner>();
                        if (currentMarket.Selections != null)
                        {
                            marketbook.NumberOfRunners = currentMarket.Selections.Length;

                            // Soccer selection names are never split, so a team name starting with
                            // a digit stays whole; the comparison with "Soccer" is exact and
                            // case-sensitive.
                            bool isSoccerEvent = false;
                            MarketCatalogue tmpMarketCatalogue;
                            if (MarketCatalogueDict.TryGetValue(marketbook.MarketId, out tmpMarketCatalogue))
                            {
                                if (tmpMarketCatalogue.EventType.Name == "Soccer")
                                {
                                    isSoccerEvent = true;
                                }
                            }

                            // cnt gives each runner a 1-based SortPriority in the order the
                            // selections arrive.
                            int cnt = 0;
                            foreach (var selection in currentMarket.Selections)
                            {
                                cnt++;
                                //meta data values {"TRAP","CLOTH_NUMBER","STALL_DRAW","JOCKEY_NAME","CLOTH_NUMBER_ALPHA","COLOURS_FILENAME","JOCKEY_NAME","SADDLE",””WEIGHT_VALUE””, “JOCKEY_CLAIM”, “WEIGHT_UNITS”}
                                Dictionary<string, string> metaData = new Dictionary<string, string>();
                                // The name is trimmed before its first character is tested; a null
                                // name throws here and ends the conversion through the catch.
                                string runnerName = selection.Name.Trim();
                                string clothNumber = "";
                                string plainName = "";
                                //If there is more than one meta data added the name will require spliting of its name
                                //(alwasys numeric only) and its the cloth number (can be a String value like NR, RES, Sc) and in same the case it is the Horse Runner Name.
                                //The runner names start with alpha values only
                                if ((isSoccerEvent == false) && (!string.IsNullOrEmpty(runnerName))
                                    && (char.IsDigit(runnerName[0])))
                                {

                                    //in the case of Greyhound and Horse the cloth number has been added to the meta data dictionary
                                    //where USA dont have the no but beginning with 1 ..., it is added cause we have the meta data with 2 values
                                    string[] separate = runnerName.Split(new Char[] { ' ' }, 2);
                                    // A non-soccer name starting with a digit is split at its
                                    // first space: "3 Example Runner" gives cloth number "3" and
                                    // name "Example Runner". A name with no space, such as "12",
                                    // leaves both empty, yet CLOTH_NUMBER is still added with an
                                    // empty value.
                                    if (separate.Length >= 2)
                                    {
                                        clothNumber = separate[0];
                                        plainName = separate[1];
                                    }

                                    metaData.Add("CLOTH_NUMBER", clothNumber);
                                }
                                else
                                {
                                    // Other names are used whole and get no metadata.
                                    plainName = runnerName;
                                }
                                
                                var rd = new RunnerDescription
                                {
                                    SelectionId = selection.Id,
                                    RunnerName = plainName,
                                    SortPriority = cnt
                                };
                                // Metadata stays unset unless a cloth number entry was added, so
                                // most soccer and plain-named runners carry no dictionary.
                                if (metaData.Count > 0)
                                {
                                    rd.Metadata = metaData;
                                }


                                descriptionList.Add(rd);

                                var runner = new Runner
                                {
                                    SelectionId = selection.Id,
                                    BetdaqRunnerName = rd.RunnerName,
                                    SortPriority = cnt,
                                    ResetCount = selection.ResetCount,
                                    TotalMatched = Convert.ToDouble(selection.TotalMatched)
                                };
                                int number;
                                //Horse Racing and Greeyhound keep with the old Logic, the USA dont have the StallNumbers in the Cloths
                                if (int.TryParse(clothNumber, out number))
                                {
                                    runner.BetdaqRunnerTrapStallNumber = number;
                                }

                                //SelectionStatus:  {0 = removed; 1 = resetForTrading; 2 = forTrading; 3 = suspendedForIntertrade; 4 = pendingRemoval } 
                                switch (selection.Status)
                                {
                                    // Only codes 2 and 3 count as ACTIVE and raise
                                    // NumberOfActiveRunners; 0, 1, 4 and anything else map to
                                    // REMOVED.
                                    case 1: //ResetForTrading
                                        runner.Status = RunnerStatus.REMOVED;
                                        break;
                                    case 2: //ForTrading
                                        runner.Status = RunnerStatus.ACTIVE;
                                        marketbook.NumberOfActiveRunners += 1;
                                        break;
                                    case 3: //SusupendedForIntertrade
                                        runner.Status = RunnerStatus.ACTIVE;
                                        marketbook.NumberOfActiveRunners += 1;
                                        break;
                                    case 4: //PendingRemoval
                                        runner.Status = RunnerStatus.REMOVED;
                                        break;
                                    default:
                                        runner.Status = RunnerStatus.REMOVED;
                                        break;
                                }
                                runner.AdjustmentFactor = Convert.ToDouble(selection.DeductionFactor);

                                ExchangePrices exchangePrices = new ExchangePrices();

                                #region Available to Back
                                // PricesFor becomes the back side and PricesAgainst the lay side,
                                // in the order the exchange sends them; a null array gives an
                                // empty list, never null.
                                List<PriceSize> availableToBack = new List<PriceSize>();
                                if (selection.PricesFor != null)
                                {
                                    foreach (Price backprice in selection.PricesFor)
                                    {
                                        PriceSize pricesize = new PriceSize();
                                        pricesize.Price = Convert.ToDouble(backprice.Odds);
                                        pricesize.Size = Convert.ToDouble(backprice.Stake);
                                        availableToBack.Add(pricesize);
                                    }
                                }
                                exchangePrices.AvailableToBack = availableToBack;
                                #endregion

                                #region Available to Lay
                                List<PriceSize> availableToLay = new List<PriceSize>();
                                if (selection.PricesAgainst != null)
                                {
                                    foreach (Price layprice in selection.PricesAgainst)
                                    {
                                        PriceSize pricesize = new PriceSize();
                                        pricesize.Price = Convert.ToDouble(layprice.Odds);
                                        pricesize.Size = Convert.ToDouble(layprice.Stake);
                                        availableToLay.Add(pricesize);
                                    }
                                }
                                exchangePrices.AvailableToLay = availableToLay;

                                #endregion

                                runner.ExchangePrices = exchangePrices;

                                runnerList.Add(runner);
                            }
                        }
                        
                        marketbook.Runners = runnerList;
                        
                        marketBooks.Add(marketbook);

                        MarketCatalogue mcat;
                        //Set MarketCatalogue information
                        if (MarketCatalogueDict.TryGetValue(marketbook.MarketId, out mcat))
                        {
                            // The catalogue's runner list is filled only while it is null, so the
                            // names from the first conversion stay even if later responses differ.
                            if (mcat.Runners == null)
                            {
                                mcat.Runners = descriptionList;
                            }
                        }

                        
                    }
                }
            }
            catch (Exception e2)
            {
                NLog.Log(LogLevel.Error, e2, "Logs");
            }
            return marketBooks;
        }
        #endregion

        #region BetLogicUK, Models BetLogic and ByListClass
        /// <summary>
        /// For each tracked UK book, rebuilds its potential selections, runs each system's logic,
        /// sizes and places bets when every condition holds, records or clears a stop-condition
        /// event per market and system, then tags runners chosen by any system. It edits the stored
        /// book objects in place, so the runner changes show wherever the same instance is held.
        /// </summary>
        private void BetLogicUK()
        {

            // Works on a snapshot of the values and re-reads each book by MarketId, so a book
            // removed since the snapshot is skipped.
            foreach (var marketBook in MarketBookDictUK.ToArray().Select(x => x.Value).ToList())
            {
                MarketBook marketBookvalue;
                if (MarketBookDictUK.TryGetValue(marketBook.MarketId, out marketBookvalue))
                {
                    //Exclude InplayMarkets on User Request 
                    if (SkipBetLogicInplayMarkets == true && marketBookvalue.IsInplay == true) continue;

                    #region Create the PotentialSelections Object
                    // A new empty PotentialSelections replaces the previous one on each pass, so
                    // only selections added during this pass are applied to the runners
                    // afterwards.
                    PotentialSelections psc = new PotentialSelections(marketBookvalue.MarketId);
                    potentialSelectionsDict.AddOrUpdate(marketBookvalue.MarketId, psc, (key, oldValue) => psc);
                    #endregion

                    #region SystemSettingsDictionary ControlSettings Loopthrough
                    foreach (var systemSettings in SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
                    {
                        //First check that the Control Settings is still in the Dictionary
                        ControlSettings cs;
                        // Each setting is looked up again by its SystemName, so a system removed
                        // mid-pass, or one not stored under its own name, is skipped.
                        if (SystemSettingsDict.TryGetValue(systemSettings.SystemName, out cs))
                        {

                            #region Update Commisions for a specific Market
                            cs.LiveCommission = CalcMarketCommission(marketBookvalue.MarketId, User.AccDetails.DiscountRate);
                            #endregion
                            cs.LiveCommission = 0d;
                            #region BetLogic - Set BetsToPlaceList and SysCond with object initializer
                            // CalcBetLogic supplies both the candidate bets and the SysCond flags
                            // used for placement and for the stop-condition event.
                            BetLogic bl = CalcBetLogic(marketBookvalue, cs);
                            #endregion

                            #region Update the Backoffice Dictionary where the user can can bets
                            //Overrides the UI load setting that are determined by User selection
                            if (IsBettingActive && cs.StakingPlan != null && cs.StakingPlan.StakingProgress != null && bl.SysCond.AllConditionsMet && bl.BetsToPlaceList.Count > 0)
                            {
                                bool isOneOrMoreBetBelowMin = false;
                                // The CalcBet results are read by position, so they must line up
                                // one-to-one with BetsToPlaceList; a shorter list throws, and the
                                // exception ends the pass in UpdateMarketBookUK's outer handler.
                                var listOfBetCalcs = cs.StakingPlan.CalcBet(bl.BetsToPlaceList);

                                // Every candidate gets its size, time and simulated flag even
                                // after one is found below MinBetSize, so all such bets are
                                // flagged before the check.
                                for (int x = 0; x < bl.BetsToPlaceList.Count; x++)
                                {
                                    #region Set the Bet Size
                                    bl.BetsToPlaceList[x].Size = listOfBetCalcs[x].TotalSize;
                                    #endregion
                                    bl.BetsToPlaceList[x].TimePlaced = DateTime.UtcNow;

                                    #region Is any Bets below Minimum Stake value - stop process
                                    if (bl.BetsToPlaceList[x].Size < MinBetSize)
                                    {
                                        bl.BetsToPlaceList[x].BelowMin = true;
                                        isOneOrMoreBetBelowMin = true;
                                    }
                                    #endregion

                                    #region Set SimulatedBet Indicator
                                    if (IsBettingLive == true)
                                    {
                                        bl.BetsToPlaceList[x].SimulatedBet = false;
                                    }
                                    else
                                    {
                                        bl.BetsToPlaceList[x].SimulatedBet = true;
                                    }
                                    #endregion
                                }

                                //If any bet is not the minimum step out of the foreach loop
                                if (isOneOrMoreBetBelowMin)
                                {
                                    NLog.Log(LogLevel.Info, "Error: One or more Bets are below minimum stake size.", "Logs");
                                    // continue moves to the next system, so this system places
                                    // nothing on this market and its stop-condition event is
                                    // neither added nor cleared on this pass.
                                    continue;
                                }

                                // The key joins MarketId and SystemName with no separator, so
                                // "123" and "SysA" give "123SysA". It is recorded before placement
                                // and removed only when live placement reports failure, so
                                // simulated and cycle-mode bets always leave it set.
                                string marketSystemKey = marketBookvalue.MarketId + cs.SystemName;
                                //Decouple the check for the System/MarketId in the MarketMatrixDict from the timing to update betPlaced
                                string checkForMarketSystemBetPlaced;
                                if (!betPlaced.TryGetValue(marketSystemKey, out checkForMarketSystemBetPlaced))
                                {
                                    betPlaced.AddOrUpdate(marketSystemKey, marketSystemKey, (key, oldValue) => marketSystemKey);
                                }

                                //Place either Live Bets, Simulated Bets or both together Cycling Mode
                                if (IsBettingLive == true) //LIVE Bets being placed 
                                {
                                    //CycleMode is checked
                                    if(cs.CycleSimLive_Active == true)
                                    {
                                        // In cycle mode live betting is on, yet the bets go to
                                        // PlaceBetsSim with true; plain simulation passes false.
                                        PlaceBetsSim(bl.BetsToPlaceList, true);
                                    }
                                    else //LIVE Bet Mode only
                                    {
                                        // The WithdrawalSequence of the latest book is passed
                                        // along with the live bets.
                                        bool success = PlaceBetsLive(bl.BetsToPlaceList, marketBookvalue.WithdrawalSequence);
                                        //Need to remove the KeyValue if the bets failed
                                        if (!success)
                                        {
                                            string timeOut;
                                            betPlaced.TryRemove(marketSystemKey, out timeOut);
                                        }
                                    }
                                }
                                else //SIMULATED BETS being placed
                                {
                                    PlaceBetsSim(bl.BetsToPlaceList, false);
                                }
                            }
                            #endregion

                            #region Build a Stop Code Event for the Market
                            // Each false SysCond flag adds its name, comma-separated in a fixed
                            // order, and a staking plan with StopAllBets adds its own text; with
                            // LossAmount and MaxWinners false the details read "LossAmount,
                            // MaxWinners".
                            StringBuilder stopConditions = new StringBuilder();
                            if (bl.SysCond.LossAmount == false)
                            {
                                if (stopConditions.Length > 0)
                                {
                                    stopConditions.Append(", " + "LossAmount");
                                }
                                else
                                {
                                    stopConditions.Append("LossAmount");
                                }
                            }
                            if (bl.SysCond.ProfitAmount == false)
                            {
                                if (stopConditions.Length > 0)
                                {
                                    stopConditions.Append(", " + "ProfitAmount");
                                }
                                else
                                {
                                    stopConditions.Append("ProfitAmount");
                                }
                            }
                            if (bl.SysCond.MaxLosers == false)
                            {
                                if (stopConditions.Length > 0)
                                {
                                    stopConditions.Append(", " + "MaxLosers");
                                }
                                else
                                {
                                    stopConditions.Append("MaxLosers");
                                }
                            }
                            if (bl.SysCond.MaxWinners == false)
                            {
                                if (stopConditions.Length > 0)
                                {
                                    stopConditions.Append(", " + "MaxWinners");
                                }
                                else
                                {
                                    stopConditions.Append("MaxWinners");
                                }
                            }
                            if (bl.SysCond.ConsecLosers == false)
                            {
                                if (stopConditions.Length > 0)
                                {
                                    stopConditions.Append(", " + "ConsecLosers");
                                }
                                else
                                {
                                    stopConditions.Append("ConsecLosers");
                                }
                            }
                            if (bl.SysCond.ConsecWinners == false)
                            {
                                if (stopConditions.Length > 0)
                                {
                                    stopConditions.Append(", " + "ConsecWinners");
                                }
                                else
                                {
                                    stopConditions.Append("ConsecWinners");
                                }
                            }
                            if (bl.SysCond.BankIncrease == false)
                            {
                                if (stopConditions.Length > 0)
                                {
                                    stopConditions.Append(", " + "BankIncrease");
                                }
                                else
                                {
                                    stopConditions.Append("BankIncrease");
                                }
                            }
                            if (cs.StakingPlan != null && cs.StakingPlan.StakingProgress != null && cs.StakingPlan.StakingProgress.StopAllBets == true)
                            {
                                if (stopConditions.Length > 0)
                                {
                                    stopConditions.Append(", " + "StakingPlan STOP reached");
                                }
                                else
                                {
                                    stopConditions.Append("StakingPlan STOP reached");
                                }
                            }

                            #region Check if event already esxits
                            // One event per market and system under this key; it is replaced on
                            // each pass while any condition stops the system and removed once none
                            // does, so MarketEventsDict reflects only the latest evaluation.
                            string keyValue = "StopCondition" + marketBookvalue.MarketId + cs.SystemName;
                            if (stopConditions.Length > 0)
                            {
                                MarketEvents mEvent = new MarketEvents() { EventTimeStamp = marketBookvalue.lastUpdated, EventName = "STOPCONDITION", EventType = "StopCondition", MarketId = marketBookvalue.MarketId, SystemName = cs.SystemName, SystemDisplayName = cs.SystemDisplayNameShort, EventDetails = stopConditions.ToString(), UniqueId = keyValue };
                                MarketEventsDict.AddOrUpdate(keyValue, mEvent, (key, oldvalue) => mEvent);
                            }
                            else
                            {
                                MarketEvents eventBack;
                                MarketEventsDict.TryRemove(keyValue, out eventBack);
                            }
                            #endregion

                            #endregion
                        }
                    }
                    #endregion

                    #region Updates the Market.Runners with the Potential Selections for Query
                    // Each potential selection marks its runner, found by SelectionId, and appends
                    // its system name to SelectionInSystems; a selection whose runner is not in
                    // the book is ignored.
                    if (potentialSelectionsDict.TryGetValue(marketBookvalue.MarketId, out PotentialSelections tmpPS))
                    {
                        foreach (var pair in tmpPS.SelectionDict.ToArray())
                        {
                            var selectionId = pair.Value.SelectionId;
                            var keyValue = pair.Value.SystemName;
                            var runner = marketBookvalue.Runners.Where(x => x.SelectionId == selectionId).FirstOrDefault();
                            if (runner != null)
                            {
                                var index = marketBookvalue.Runners.IndexOf(runner);
                                marketBookvalue.Runners[index].PotentialSelection = true;
                                if (marketBookvalue.Runners[index].SelectionInSystems == null)
                                {
                                    // Concatenating null with " " gives a leading space, so the
                                    // first entry reads " SysA"; later names are appended only
                                    // when not already contained as a substring.
                                    marketBookvalue.Runners[index].SelectionInSystems = marketBookvalue.Runners[index].SelectionInSystems + " " + keyValue;
                                }
                                else if (!marketBookvalue.Runners[index].SelectionInSystems.Contains(keyValue))
                                {
                                    marketBookvalue.Runners[index].SelectionInSystems = marketBookvalue.Runners[index].SelectionInSystems + " " + keyValue;
                                }
                            }
                        }
                    }

                    #region Add or Update the MarketBook Running 

                    // The book is written back under its MarketId, which re-adds it if it was
                    // removed from MarketBookDictUK during the pass.
                    MarketBookDictUK.AddOrUpdate(marketBookvalue.MarketId, marketBookvalue, (key, oldValue) => marketBookvalue);
                    #endregion
                    #endregion
                }
            }
        }
        
        #endregion
    }
}
