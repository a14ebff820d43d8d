/*
 * Prices and places bets and builds a market tree for the Betdaq side of the model, storing the
 * results in Betfair-shaped objects. The two liability methods net back and lay stakes per runner
 * and add up each market's worst outcome: one uses only queued bets, the other adds a system's
 * current orders. Manual bets become BetToPlace items that go to either the simulated or the live
 * path. Both paths record each placed bet in BetsNotSettledDict and BetIdToSystem, then call the
 * staking plan of the first bet's system. BuildMarketTree must load topLevelEvents before
 * BuildTreeViewViewModel reads them, and AddEventsAndMarketsToThisNode fills MarketCatalogueDict
 * and the AllMarketsDict that BuildTreeViewViewModel resets.
 */
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using GBE_Data.DataObjects;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using OrderStatus = BetBotPro.Models.Betfair.Methods.OrderStatus;

namespace BetBotPro.Models.Betdaq
{
    public partial class BetdaqModel : IBaseModel
    {
        #region Properties

        /// <summary>
        /// Worst-case profit or loss of queued bets if they were all matched, summed over markets
        /// and rounded to 2 decimals; a negative result is a liability. Each runner keeps ifWin
        /// (net if it wins) and ifLose (net if it loses). Example: a single lay of 10 at 3 gives
        /// ifWin -20 and ifLose +10, and the result is -20. A single back of 10 at 3 gives ifWin
        /// +20 and ifLose -10, and the result is -10. On an exception it logs and returns whatever
        /// was summed before the failure.
        /// </summary>
        private double CalculateLiabilityofPotentialBets(List<BetToPlace> betsToPlaceList)
        {
            double returnValue = 0;
            try
            {
                // Keyed by market id, then selection id, so one runner's bets net out in a single
                // ProfitAndLossRunner.
                var localLiabilityPerMarketRunnerDict = new Dictionary<string, Dictionary<long, ProfitAndLossRunner>>();
                if (betsToPlaceList.Count > 0)
                {
                    foreach (var control in betsToPlaceList)
                    {
                        if (!localLiabilityPerMarketRunnerDict.TryGetValue(control.MarketId, out Dictionary<long, ProfitAndLossRunner> profitAndLossRunnerDictMarket))
                        {
                            profitAndLossRunnerDictMarket = new Dictionary<long, ProfitAndLossRunner>();
                            localLiabilityPerMarketRunnerDict.Add(control.MarketId, profitAndLossRunnerDictMarket);
                        }
                        if (!profitAndLossRunnerDictMarket.TryGetValue(control.SelectionId, out ProfitAndLossRunner profitAndLossRunner))
                        {
                            profitAndLossRunner = new ProfitAndLossRunner();
                            profitAndLossRunnerDictMarket.Add(control.SelectionId, profitAndLossRunner);
                        }
                        // A lay loses size*(price-1) if the runner wins and keeps the stake if it
                        // loses; a back is the mirror. A side other than these two still creates a
                        // runner entry, with zeros.
                        if (control.Side == Side.LAY)
                        {
                            profitAndLossRunner.ifWin -= control.Size * (control.Price - 1);
                            profitAndLossRunner.ifLose += control.Size;
                        }
                        else if (control.Side == Side.BACK)
                        {
                            profitAndLossRunner.ifWin += control.Size * (control.Price - 1);
                            profitAndLossRunner.ifLose -= control.Size;
                        }
                    }
                }
                foreach (var marketId in localLiabilityPerMarketRunnerDict.Keys)
                {
                    double worstifLose = 0;
                    // Sum of every runner's ifLose: the market result if none of the listed
                    // runners wins, which is also the starting worst case.
                    double localifLoseTotal = localLiabilityPerMarketRunnerDict[marketId].Values.Sum(x => x.ifLose);
                    worstifLose = localifLoseTotal;
                    foreach (var control in localLiabilityPerMarketRunnerDict[marketId].Values)
                    {
                        // If this runner wins, it gives ifWin in place of the ifLose that the
                        // total included. Example with the lay above: 10 + (-20) - 10 = -20.
                        double ifWinAtThis = localifLoseTotal + control.ifWin - control.ifLose;
                        if (ifWinAtThis < worstifLose)  
                        {
                            worstifLose = ifWinAtThis;
                        }
                    }
                    // Markets are settled separately, so their worst cases add up.
                    returnValue = returnValue + worstifLose;
                }
            }
            catch (Exception exc)
            {
                NLog.Log(NLog.LogLevel.Error, exc);
            }
            // Rounded to 2 decimals; CalculateLiabilityPerSystem leaves its result unrounded.
            return Math.Round(returnValue, 2);
        }

        /// <summary>
        /// Worst-case result for one system: its current orders plus the bets still queued for it.
        /// Runners are keyed by market and selection id, and the worst outcome of each market is
        /// added. Unlike the method above, the result is not rounded.
        /// </summary>
        private double CalculateLiabilityPerSystem(string systemName, List<BetToPlace> betsToPlaceList)
        {
            double returnValue = 0;
            try
            {
                // A tuple of market and selection id gives the same per-runner netting as the
                // nested dictionary above, with one lookup.
                var localLiabilityPerMarketRunnerDict = new Dictionary<(string, long), ProfitAndLossRunner>();
                // BetIdToSystem maps bet id to system name; ToArray copies the entries before
                // filtering, so later writes by the placing methods don't affect this pass.
                var systemBetIdList = BetIdToSystem.ToArray().Where(x => x.Value == systemName).Select(x => x.Key).ToList();
                // Only current orders whose bet id belongs to this system are counted. Contains on
                // a list scans it once per order.
                var marketBetsList = CurrentOrdersDict.ToArray().Where(x => systemBetIdList.Contains(x.Value.BetId)).Select(x => x.Value).ToList();
                if (marketBetsList.Count > 0)
                {
                    foreach (var x in marketBetsList)
                    {
                        // The unmatched part counts at the requested price as if it were fully
                        // matched. Simulated orders go in with SizeRemaining equal to the stake
                        // and SizeMatched 0, so they are priced here.
                        if (x.SizeRemaining.GetValueOrDefault(0) > 0)
                        {
                            if (!localLiabilityPerMarketRunnerDict.TryGetValue((x.MarketId, (long)x.SelectionId), out ProfitAndLossRunner profitAndLossRunner))
                            {
                                profitAndLossRunner = new ProfitAndLossRunner();
                                localLiabilityPerMarketRunnerDict.Add((x.MarketId, (long)x.SelectionId), profitAndLossRunner);
                            }
                            if (x.Side == Side.LAY)
                            {
                                profitAndLossRunner.ifWin -= x.SizeRemaining.Value * (x.PriceSize.Price - 1);
                                profitAndLossRunner.ifLose += x.SizeRemaining.Value;
                            }
                            else if (x.Side == Side.BACK)
                            {
                                profitAndLossRunner.ifWin += x.SizeRemaining.Value * (x.PriceSize.Price - 1);
                                profitAndLossRunner.ifLose -= x.SizeRemaining.Value;
                            }
                        }
                        // The matched part counts at the average matched price. A part-matched
                        // order adds to both. Example: a back of 10 at 4 with 6 matched at 4.2
                        // adds ifWin 12 and ifLose -4 for the rest, then ifWin 19.2 and ifLose -6.
                        if (x.SizeMatched.GetValueOrDefault(0) > 0)
                        {
                            if (!localLiabilityPerMarketRunnerDict.TryGetValue((x.MarketId, (long)x.SelectionId), out ProfitAndLossRunner profitAndLossRunner))
                            {
                                profitAndLossRunner = new ProfitAndLossRunner();
                                localLiabilityPerMarketRunnerDict.Add((x.MarketId, (long)x.SelectionId), profitAndLossRunner);
                            }
                            if (x.Side == Side.LAY)
                            {
                                profitAndLossRunner.ifWin -= x.SizeMatched.Value * (x.AveragePriceMatched.Value - 1);
                                profitAndLossRunner.ifLose += x.SizeMatched.Value;
                            }
                            else if (x.Side == Side.BACK)
                            {
                                profitAndLossRunner.ifWin += x.SizeMatched.Value * (x.AveragePriceMatched.Value - 1);
                                profitAndLossRunner.ifLose -= x.SizeMatched.Value;
                            }
                        }
                    }
                }
                //adding those bets that are in the queue to be sent, but not sent for whatever reason.
                if (betsToPlaceList.Count > 0)
                {
                    foreach (var control in betsToPlaceList)
                    {
                        // Queued bets join the same runner entries as the orders, so a queued bet
                        // and a live order on one runner net against each other.
                        if (!localLiabilityPerMarketRunnerDict.TryGetValue((control.MarketId, control.SelectionId), out ProfitAndLossRunner profitAndLossRunner))
                        {
                            profitAndLossRunner = new ProfitAndLossRunner();
                            localLiabilityPerMarketRunnerDict.Add((control.MarketId, control.SelectionId), profitAndLossRunner);
                        }
                        if (control.Side == Side.LAY)
                        {
                            profitAndLossRunner.ifWin -= control.Size * (control.Price - 1);
                            profitAndLossRunner.ifLose += control.Size;
                        }
                        else if (control.Side == Side.BACK)
                        {

                            profitAndLossRunner.ifWin += control.Size * (control.Price - 1);
                            profitAndLossRunner.ifLose -= control.Size;
                        }
                    }
                }

                // Groups the runner entries by market id (Item1), then takes the same worst case
                // per market as CalculateLiabilityofPotentialBets and adds them up.
                foreach (var market in localLiabilityPerMarketRunnerDict.GroupBy(x => x.Key.Item1))
                {
                    var localifLoseTotal = market.Sum(x => x.Value.ifLose);
                    var worstifLose = localifLoseTotal;
                    foreach (var control in market.Select(x => x.Value))
                    {
                        var ifWinAtThis = localifLoseTotal + control.ifWin - control.ifLose;
                        if (ifWinAtThis < worstifLose)
                        {
                            worstifLose = ifWinAtThis;
                        }
                    }
                    returnValue += worstifLose;
                }
            }
            catch (Exception exc)
            {
                NLog.Log(NLog.LogLevel.Error, exc);
            }
            return returnValue;
        }

        /// <summary>
        /// Builds one limit bet per given runner at the same price and size and sends the list live
        /// or simulated. The market id is taken from the first item, so an empty list throws and
        /// the exception is logged. Nothing is placed unless the market is in both MarketBookDictUK
        /// and MarketCatalogueDict.
        /// </summary>
        public void PlaceManualBets(List<LiveData> ManualBetsList, string betType, double price, double size, bool persitance)
        {
            try
            {
                var marketID = ManualBetsList[0].MarketId;
                if (MarketBookDictUK.TryGetValue(marketID, out MarketBook localMarketBookUK) && MarketCatalogueDict.TryGetValue(marketID, out MarketCatalogue localMarketCatalogue))
                {

                    // Read from the same market book the bets are built from, so live placement
                    // checks against the withdrawals these bets were priced on.
                    var localWithdrawalSequence = localMarketBookUK.WithdrawalSequence;
                    var betsToPlaceList = new List<BetToPlace>();
                    foreach (var x in ManualBetsList)
                    {
                        // Runners missing from the market book are skipped without a message.
                        var manualRunner = localMarketBookUK.Runners.Where(y => y.SelectionId == x.SelectionId).FirstOrDefault();
                        if (manualRunner != null)
                        {
                            // Only the exact text "Lay" gives a lay bet; any other betType backs.
                            // PERSIST is used only when the market can turn in play and
                            // persistence was asked for; otherwise the bet lapses. ResetCount
                            // comes from the book's runner for the same check as the withdrawal
                            // sequence.
                            var newBet = new BetToPlace
                            {
                                Side = betType == "Lay" ? Side.LAY : Side.BACK,
                                PersistenceType = localMarketCatalogue.Description.IsTurnInPlayEnabled == true ? (persitance == true ? PersistenceType.PERSIST : PersistenceType.LAPSE) : PersistenceType.LAPSE,
                                SelectionId = x.SelectionId,
                                ResetCount = manualRunner.ResetCount,
                                MarketId = marketID,
                                SystemName = "ManualBet",
                                SystemUniqueId = "ManualBet" + marketID + x.SelectionId,
                                Price = price,
                                Size = size,
                                OrderType = OrderType.LIMIT
                            };
                            betsToPlaceList.Add(newBet);
                        }
                    }
                    if (betsToPlaceList.Count > 0)
                    {
                        // The bool that PlaceBetsLive returns is not read here, so a backed-off or
                        // refused live placement is not retried.
                        if (IsBettingLive == true)
                        {
                            PlaceBetsLive(betsToPlaceList, localWithdrawalSequence);
                        }
                        else
                        {
                            PlaceBetsSim(betsToPlaceList, false);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
               NLog.Log(NLog.LogLevel.Error, exc);
            }
        }

        private DateTime ConvertBetdaqTimeToUTCTime(DateTime betdaqTime)
        {
            // A UTC input is kept; local or unspecified input is read as machine-local time.
            return betdaqTime.ToUniversalTime();
        }

        /// <summary>
        /// Fills orders locally without calling the exchange. Each bet at or above
        /// MinBetSizeOverride gets an id, goes into BetsNotSettledDict and BetIdToSystem, and
        /// becomes an unmatched current order; smaller bets are skipped.
        /// </summary>
        private void PlaceBetsSim(List<BetToPlace> bets, bool simulatedOrderPlacedInLiveMode)
        {
            int numberBetsPlaced = 0;
            for (int i = 0; i < bets.Count; i++)
            {
                if (bets[i].Size >= MinBetSizeOverride)
                {
                    // Thread.Sleep reads the value as milliseconds and blocks the calling thread
                    // before each qualifying bet.
                    Thread.Sleep(maxAccountUpdateSec);
                    // The id is the system name plus a UTC timestamp to the millisecond. Ids
                    // differ only when the timestamps do; with an equal id, AddOrUpdate replaces
                    // the earlier entries.
                    var simBetId = bets[i].SystemName + "_" + DateTime.UtcNow.ToString("yyMMddHHmmssfff");
                    bets[i].BetId = simBetId;
                    numberBetsPlaced += 1;
                    BetsNotSettledDict.AddOrUpdate(bets[i].BetId, bets[i], (key, oldValue) => bets[i]);
                    BetIdToSystem.AddOrUpdate(bets[i].BetId, bets[i].SystemName, (key, oldValue) => bets[i].SystemName);
                    // Recorded with nothing matched and the whole rounded stake remaining, so
                    // CalculateLiabilityPerSystem prices it at the requested price.
                    // SimulatedOrderPlacedInLiveMode marks sim orders created while live.
                    var newPlacedOrder = new CurrentOrderSummary()
                    {
                        BetId = bets[i].BetId,
                        MarketId = bets[i].MarketId,
                        SelectionId = bets[i].SelectionId,
                        Handicap = 0,
                        PriceSize = new PriceSize() { Price = bets[i].Price, Size = Math.Round(bets[i].Size, 2) },
                        BspLiability = null,
                        Side = bets[i].Side,
                        Status = OrderStatus.EXECUTION_COMPLETE,
                        PersistenceType = bets[i].PersistenceType,
                        OrderType = bets[i].OrderType,
                        PlacedDate = DateTime.UtcNow,
                        MatchedDate = DateTime.UtcNow,
                        AveragePriceMatched = 0,
                        SizeMatched = 0,
                        SizeRemaining = Math.Round(bets[i].Size, 2),
                        SizeLapsed = 0,
                        SizeCancelled = 0,
                        SizeVoided = 0,
                        RegulatorAuthCode = "",
                        RegulatorCode = "Simulator",
                        SimulatedOrder = true,
                        SimulatedOrderPlacedInLiveMode = simulatedOrderPlacedInLiveMode
                    };
                    CurrentOrdersDict.AddOrUpdate(newPlacedOrder.BetId, newPlacedOrder, (key, oldValue) => newPlacedOrder);
                }
            }
            // Copies the settings, looks each one up again by SystemName to get its current value,
            // and calls CalcBet once for the system of the first bet, then stops. The whole list
            // goes to CalcBet, including bets skipped for being below the minimum size.
            // bets.First() throws on an empty list, and this method has no catch.
            foreach (var controlSettings in SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
            {
                if (SystemSettingsDict.TryGetValue(controlSettings.SystemName, out ControlSettings localControlSettings))
                {
                    //only do it once per stakingplan not once per controlsetting!
                    if (localControlSettings.SystemName == bets.First().SystemName)
                    {
                        localControlSettings.StakingPlan.CalcBet(bets);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when requests are backed off, or when the failure's message
        /// mentions OrderAPIInProgress. Any other exception is logged along with every bet and
        /// still returns true.
        /// </summary>
        private bool PlaceBetsLive(List<BetToPlace> bets, short withdrawalSequence)
        {
            try
            {
                // While backed off nothing is sent and no bet is recorded, so the caller sees
                // false.
                if (IsAPIRequestAllowed == false)
                {
                    NLog.Log(NLog.LogLevel.Info, "API requests backed off for " + backOffPauseSeconds + " seconds due to errors. Back off time started:" + backOffAPIRequestTime + ".");
                    return false;
                }
                List<BetdaqBetToPlace> betdaqBetsToPlace = new List<BetdaqBetToPlace>();

                // Turns each bet into a Betdaq order: lay becomes PolarityId.No and any other side
                // Yes; stake and price are converted to decimal.
                foreach(var control in bets)
                {
                    BetdaqBetToPlace betdaqBetToPlace = new BetdaqBetToPlace();
                    betdaqBetToPlace.SelectionId = control.SelectionId;
                    if (control.Side == Side.LAY)
                        betdaqBetToPlace.Polarity = (byte)PolarityId.No;
                    else
                        betdaqBetToPlace.Polarity = (byte)PolarityId.Yes;
                    betdaqBetToPlace.Stake = Convert.ToDecimal(control.Size);
                    betdaqBetToPlace.Price = Convert.ToDecimal(control.Price);
                    // The expected reset count and withdrawal sequence let the exchange compare
                    // the selection and market state the bet was priced on with its own.
                    betdaqBetToPlace.ExpectedSelectionResetCount = control.ResetCount;
                    betdaqBetToPlace.ExpectedWithdrawalSequenceNumber = withdrawalSequence;
                    betdaqBetsToPlace.Add(betdaqBetToPlace);
                }
                // Passed to PlaceOrdersNoReceipt as true, allowing orders to be partly filled.
                var partialFill = true;
                NLog.Log(NLog.LogLevel.Info, "Session:" + sessionStarted + " ProcessId: " + _currentProcessId + " User.SecureAgent.PlaceOrdersNoReceipt: NumberOfBets:" + betdaqBetsToPlace.Count, "APICallLog");

                // Returns one id per order; ids are paired with bets by position, so bets[i] takes
                // matchIds[i].
                long[] matchIds = User.SecureAgent.PlaceOrdersNoReceipt(betdaqBetsToPlace, partialFill);

                // An empty result records nothing, skips the staking plan and still returns true.
                if (matchIds.Length > 0)
                {
                    int numberBetsPlaced = 0;
                    for (int i = 0; i < bets.Count; i++)
                    {
                        bets[i].BetId = matchIds[i].ToString();
                        if (bets[i].BetId != null)
                        {
                            numberBetsPlaced += 1;
                            BetsNotSettledDict.AddOrUpdate(bets[i].BetId, bets[i], (key, oldValue) => bets[i]);
                            BetIdToSystem.AddOrUpdate(bets[i].BetId, bets[i].SystemName, (key, oldValue) => bets[i].SystemName);
                        }
                    }

                    // Same single staking-plan call as in PlaceBetsSim, made only after ids were
                    // assigned.
                    foreach (var controlSettings in SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
                    {
                        if (SystemSettingsDict.TryGetValue(controlSettings.SystemName, out ControlSettings localControlSettings))
                        {
                            //only do it once per stakingplan not once per controlsetting!
                            if (localControlSettings.SystemName == bets.First().SystemName)
                            {
                                localControlSettings.StakingPlan.CalcBet(bets);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                NLog.Log(NLog.LogLevel.Error, exc);
                // Each bet is logged separately so the failed orders can be traced by market,
                // selection and system.
                foreach (var bet in bets)
                {
                    NLog.Log(NLog.LogLevel.Info, exc, "Failed Bet: Side:" + bet.Side + " Price:" + bet.Price + " Size:" + bet.Size + " MarketId:" + bet.MarketId + " SelectionId:" + bet.SelectionId + " SystemName:" + bet.SystemName + " SimulatedBet:" + bet.SimulatedBet);
                }
                // Only this message makes the method return false; any other failure falls through
                // to true.
                if (exc.Message.Contains("OrderAPIInProgress"))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Market Tree 

        /// <summary>
        /// Raised by SetIsMarketTreeLoading with the new flag value.
        /// </summary>
        public event EventHandler<bool> IsMarketTreeLoadingChanged;

        public bool IsMarketTreeLoading { get; private set; }
        public event EventHandler<string> MarketCatProgressChanged;
        public string MarketCatProgress { get; private set; }
        public ModelStats updateViewModel { get; private set; }
        public event EventHandler<ModelStats> UpdateViewModelRequest;
        /// <summary>
        /// Filled by MarketTree and read by BuildTreeViewViewModel; a failed fetch keeps the
        /// previous array.
        /// </summary>
        private GBE_Data.DataObjects.Event[] topLevelEvents { get; set; }
        /// <summary>
        /// The property is set before the event is raised, so handlers that read
        /// IsMarketTreeLoading see the new value.
        /// </summary>
        private void SetIsMarketTreeLoading(bool value)
        {
            IsMarketTreeLoading = value;
            if (IsMarketTreeLoadingChanged != null)
            {
                IsMarketTreeLoadingChanged(this, value);
            }
        }

        /// <summary>
        /// Cached tree view model. BuildMarketTree clears it so the next BuildTreeViewViewModel
        /// rebuilds it from fresh events.
        /// </summary>
        private TreeViewViewModel tvvm { get; set; }

        /// <summary>
        /// Loads the top-level events on a thread-pool task while IsMarketTreeLoading is set, so
        /// callers can await it without blocking. A call made while a load is running does no work.
        /// The finally block clears the flag even when the call returns early or the load throws.
        /// </summary>
        public async Task BuildMarketTree()
        {
            try
            {
                if (IsAPIRequestAllowed == false)
                {
                    NLog.Log(NLog.LogLevel.Info, "API requests backed off for " + backOffPauseSeconds + " seconds due to errors. Back off time started:" + backOffAPIRequestTime + ".");
                    return;
                }
                if (IsMarketTreeLoading == false)
                {
                    tvvm = null;
                    SetIsMarketTreeLoading(true);
                    // The bool from MarketTree is not checked; jsonMarketTree is set after the
                    // load whether or not it succeeded.
                    await Task.Run(() => MarketTree());
                    jsonMarketTree = "Dummy";
                }
            }
            catch (Exception exc)
            {
                NLog.Log(NLog.LogLevel.Error, exc);
            }
            finally
            {
                SetIsMarketTreeLoading(false);
            }
        }

        /// <summary>
        /// One API call fetches the top-level events. connectionUKOK and the returned bool are true
        /// only if the call did not throw; errors are logged, not thrown.
        /// </summary>
        private bool MarketTree()
        {
            bool mtOK = false;
            try
            {
                NLog.Log(NLog.LogLevel.Info, "Session:" + sessionStarted + " ProcessId: " + _currentProcessId + " User.ReadonlyAgent.GetTopLevelEvents()", "APICallLog");
                topLevelEvents = User.ReadonlyAgent.GetTopLevelEvents();

                mtOK = true;
                connectionUKOK = true;
            }
            catch (Exception exc)
            {
                NLog.Log(NLog.LogLevel.Error, exc);
                connectionUKOK = false;
            }

            return mtOK;
        }

        /// <summary>
        /// Builds the tree once and returns the cached model until BuildMarketTree clears it.
        /// topLevelEvents must have been loaded first. It adds only the first level under a root
        /// named Betdaq; deeper events and markets come from AddEventsAndMarketsToThisNode.
        /// </summary>
        public TreeViewViewModel BuildTreeViewViewModel()
        {
            if (tvvm == null)
            {
                var root = new Models.Betfair.TreeNode();
                root.Name = "Betdaq";
                root.Path = root.Name;
                root.IsChecked = false;
                root.FilterableData = new Models.Betfair.MarketTreeJSONData();
                // Replaced with an empty dictionary on each rebuild, so markets added for an
                // earlier tree are dropped.
                AllMarketsDict = new ConcurrentDictionary<string, Models.Betfair.MarketTreeJSONData>();

                for (int i = 0; i < topLevelEvents.Length; i++)
                {
                    var node = new Models.Betfair.TreeNode();
                    node.Name = topLevelEvents[i].Name;
                    node.Id = topLevelEvents[i].EventId;
                    // Paths join names with '|', e.g. "Betdaq|Soccer".
                    // AddEventsAndMarketsToThisNode splits on this character, so segment 1 is
                    // always the top-level event name.
                    node.Path = root.Path + "|" + node.Name;
                    node.FilterableData = new Models.Betfair.MarketTreeJSONData();

                    root.Children.Add(node);
                }
                tvvm = new TreeViewViewModel(root);
            }
            return tvvm;
        }

        /// <summary>
        /// Adds child events first, each fully expanded before it is attached, then one node per
        /// market. Every market starting after sessionStarted becomes a Betfair-shaped
        /// MarketCatalogue and MarketTreeJSONData, stored in MarketCatalogueDict and
        /// AllMarketsDict. nodeToAddTo's path needs at least two segments, because segment 1 is
        /// read before any length check.
        /// </summary>
        private void AddEventsAndMarketsToThisNode(Models.Betfair.TreeNode nodeToAddTo, GBE_Data.DataObjects.Event eventToExpand)
        {
            if (eventToExpand.Events != null)
            {
                for (int i = 0; i < eventToExpand.Events.Length; i++)
                {
                    var node = new Models.Betfair.TreeNode();
                    node.Name = eventToExpand.Events[i].Name;
                    node.Id = eventToExpand.Events[i].EventId;
                    node.Path = nodeToAddTo.Path + "|" + node.Name;
                    node.FilterableData = new Models.Betfair.MarketTreeJSONData();
                    AddEventsAndMarketsToThisNode(node, eventToExpand.Events[i]);

                    nodeToAddTo.Children.Add(node);
                }
            }
            if (eventToExpand.Markets != null)
            {
                for (int i = 0; i < eventToExpand.Markets.Length; i++)
                {
                    var node = new Models.Betfair.TreeNode();
                    node.Name = "Market: " + eventToExpand.Markets[i].Name;
                    node.Id = eventToExpand.Markets[i].MarketId;
                    // Market nodes keep the parent's path instead of adding their own name, so the
                    // split below sees only the event levels.
                    node.Path = nodeToAddTo.Path;

                    string[] splitFullPath = nodeToAddTo.Path.Split('|');

                    var newMarket = new MarketCatalogue();

                    newMarket.MarketId = eventToExpand.Markets[i].MarketId.ToString();
                    newMarket.MarketName = eventToExpand.Markets[i].Name;
                    var startTime = ConvertBetdaqTimeToUTCTime(eventToExpand.Markets[i].StartTime);
                    newMarket.MarketStartTime = startTime;
                    // Markets starting at or before the session start are skipped: no node, no
                    // catalogue entry.
                    if (newMarket.MarketStartTime > sessionStarted)
                    {
                        // Soccer markets take their competition from path segment 3. Example:
                        // "Betdaq|Soccer|England|Premier League" gives "Premier League".
                        if (splitFullPath[1] == "Soccer" && splitFullPath.Length >= 4)
                        {
                            var comp = new Competition();
                            comp.Name = splitFullPath[3];
                            newMarket.Competition = comp;
                        }

                        var desc = new MarketDescription();
                        desc.IsPersistenceEnabled = false;
                        desc.BettingType = MarketBettingType.FIXED_ODDS;
                        desc.IsBspMarket = false;
                        // In-running permission drives IsTurnInPlayEnabled, which PlaceManualBets
                        // checks before allowing PERSIST.
                        desc.IsTurnInPlayEnabled = eventToExpand.Markets[i].IsInRunningAllowed;
                        desc.MarketType = eventToExpand.Markets[i].Name;
                        desc.MarketTime = startTime;
                        newMarket.Description = desc;

                        var betfairEvent = new Models.Betfair.Methods.Event();
                        betfairEvent.Name = eventToExpand.Name;
                        betfairEvent.Id = eventToExpand.EventId.ToString();
                        // The country code is derived from the parent node's path.
                        betfairEvent.CountryCode = GetCountryCode(nodeToAddTo.Path);
                        newMarket.Event = betfairEvent;

                        var eventType = new Models.Betfair.Methods.EventType();
                        eventType.Name = splitFullPath[1].Trim();
                        eventType.Id = "";
                        newMarket.EventType = eventType;

                        newMarket.IsMarketDataDelayed = false;

                        var betfairRunners = new List<Models.Betfair.Methods.RunnerDescription>();
                        foreach (var betdaqSelection in eventToExpand.Markets[i].Selections)
                        {
                            RunnerDescription runnerToAdd = new RunnerDescription();
                            runnerToAdd.SelectionId = betdaqSelection.Id;

                            // For horse and greyhound racing, every run of digits or hyphens
                            // followed by a space is removed. Example: "12 Fast Lad" becomes "Fast
                            // Lad".
                            if (eventType.Name == "Horse Racing" || eventType.Name == "Greyhound Racing")
                                runnerToAdd.RunnerName = Regex.Replace(betdaqSelection.Name, @"[\d-]+ ", string.Empty).Trim();
                            else
                                runnerToAdd.RunnerName = betdaqSelection.Name.Trim();
                            betfairRunners.Add(runnerToAdd);
                        }
                        newMarket.RunnerNamesForImport = betfairRunners;

                        // A market seen again replaces its earlier catalogue entry.
                        MarketCatalogueDict.AddOrUpdate(newMarket.MarketId, newMarket, (key, oldValue) => newMarket);

                        // Blank fields have no Betdaq value. The market's start time, winner count
                        // and catalogue are kept so filters can read them without a second lookup.
                        var marketToAdd = new MarketTreeJSONData()
                        {
                            GroupType = "",
                            GroupName = "",
                            GroupId = "",
                            GroupFullpath = "",
                            EventTypeType = "",
                            EventTypeName = splitFullPath[1].Trim(),
                            EventTypeId = "",
                            EventTypeFullpath = "",
                            EventType = "",
                            EventName = eventToExpand.Name.Trim(),
                            EventId = eventToExpand.EventId.ToString(),
                            EventCountrycode = newMarket.Event.CountryCode,
                            EventFullpath = nodeToAddTo.Path,
                            RaceName = "",
                            RaceVenue = "",
                            RaceNumber = "",
                            MarketType = eventToExpand.Markets[i].Name.Trim(),
                            MarketName = eventToExpand.Markets[i].Name.Trim(),
                            MarketId = eventToExpand.Markets[i].MarketId.ToString(),
                            MarketExchangeid = "",
                            MarketStartTime = startTime,
                            MarketNumberofwinners = eventToExpand.Markets[i].NoOfWinningSelections.ToString(),
                            MarketFullpath = nodeToAddTo.Path,
                            node = node,
                            marketCatalogue = newMarket
                        };

                        // For racing, the market named exactly "Place Market" is marked main.
                        // Otherwise, a "2 Place Market" with 5–7 runners, a "3 Place Market" with
                        // 8–15, or a "4 Place Market" with 16 or more counts as main. Example: a
                        // "3 Place Market" with 10 runners is marked main. Runners is checked
                        // first; RunnerNamesForImport is used when Runners is null.
                        if (eventType.Name == "Horse Racing" || eventType.Name == "Greyhound Racing")
                        {
                            if (marketToAdd.MarketType == "Place Market")
                            {
                                marketToAdd.BetdaqIsMainPlaceMarket = true;
                            }
                            else if (newMarket.Runners != null)
                            {
                                if (marketToAdd.MarketType.Contains("2 Place Market") && newMarket.Runners.Count >= 5 && newMarket.Runners.Count <= 7)
                                {
                                    marketToAdd.BetdaqIsMainPlaceMarket = true;
                                }
                                else if (marketToAdd.MarketType.Contains("3 Place Market") && newMarket.Runners.Count >= 8 && newMarket.Runners.Count <= 15)
                                {
                                    marketToAdd.BetdaqIsMainPlaceMarket = true;
                                }
                                else if (marketToAdd.MarketType.Contains("4 Place Market") && newMarket.Runners.Count >= 16)
                                {
                                    marketToAdd.BetdaqIsMainPlaceMarket = true;
                                }
                            }
                            else if (newMarket.RunnerNamesForImport != null)
                            {
                                if (marketToAdd.MarketType.Contains("2 Place Market") && newMarket.RunnerNamesForImport.Count >= 5 && newMarket.RunnerNamesForImport.Count <= 7)
                                {
                                    marketToAdd.BetdaqIsMainPlaceMarket = true;
                                }
                                else if (marketToAdd.MarketType.Contains("3 Place Market") && newMarket.RunnerNamesForImport.Count >= 8 && newMarket.RunnerNamesForImport.Count <= 15)
                                {
                                    marketToAdd.BetdaqIsMainPlaceMarket = true;
                                }
                                else if (marketToAdd.MarketType.Contains("4 Place Market") && newMarket.RunnerNamesForImport.Count >= 16)
                                {
                                    marketToAdd.BetdaqIsMainPlaceMarket = true;
                                }
                            }
                        }

                        // Keyed by the market id string, so a repeated market replaces its earlier
                        // entry.
                        AllMarketsDict.AddOrUpdate(marketToAdd.MarketId, marketToAdd, (key, oldValue) => marketToAdd);

                        // The node carries its market data so a selected node can be resolved to
                        // its market.
                        node.FilterableData = marketToAdd;
                        nodeToAddTo.Children.Add(node);
                    }
                }
            }
        }
        #endregion 
    }
}
