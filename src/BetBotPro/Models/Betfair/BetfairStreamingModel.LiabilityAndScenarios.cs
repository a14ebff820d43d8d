/*
 * Works out money at risk and picks runners for rule-driven scenarios from streamed market data.
 * The two liability methods build a win and a lose profit-and-loss for each runner, keyed by
 * market and selection. One uses only the bets about to be placed; the other also adds one
 * system's orders. Both take the worst outcome in each market and add the markets together.
 * DeterminePlaceWinners reads the number of place winners for racing markets and falls back to the
 * market catalogue. The two scenario methods sort the snapshot's runner list in place and turn
 * each active runner into a row of prices and volumes. One counts the rows a saved Telerik filter
 * keeps; the other hands the rows to a calculation engine with a formula.
 */
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.Views;
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Telerik.Windows.Data;
using Telerik.Windows.Persistence.Services;

namespace BetBotPro.Models.Betfair
{
    public partial class BetfairStreamingModel : IBaseModel
    {
        /// <summary>
        /// Returns the worst-case profit and loss of the bets in betsToPlaceList on their own,
        /// summed over markets and rounded to two places. A negative result is money at risk.
        /// Example: a single lay of 10 at 4.0 gives ifWin −30 and ifLose +10. The market's ifLose
        /// sum is 10, and the outcome where that runner wins is 10 − 30 − 10 = −30, so −30 is
        /// returned.
        /// </summary>
        private double CalculateLiabilityofPotentialBets(List<BetToPlace> betsToPlaceList)
        {
            // If an exception is thrown, this keeps whatever partial sum was reached, which is
            // then returned.
            double liabilityForPotentialBets = 0;
            try
            {
                
                // Keyed by market id, then by selection id, so every bet on the same runner in the
                // same market adds into one ProfitAndLossRunner.
                Dictionary<string, Dictionary<long, ProfitAndLossRunner>> profitAndLossDictionary = new Dictionary<string, Dictionary<long, ProfitAndLossRunner>>();

                // A null list throws here; the catch logs it and 0 is returned.
                if (betsToPlaceList.Count > 0)
                {
                    foreach (BetToPlace betItem in betsToPlaceList)
                    {
                        // profitAndLoss
                        if (!profitAndLossDictionary.TryGetValue(betItem.MarketId, out Dictionary<long, ProfitAndLossRunner> plRunnerDict))
                        {
                            // The new selection map is stored before use, so later bets on the
                            // same market find it through TryGetValue.
                            plRunnerDict = new Dictionary<long, ProfitAndLossRunner>();
                            profitAndLossDictionary.Add(betItem.MarketId, plRunnerDict);
                        }
                        // plRunnerDict and the market's entry in profitAndLossDictionary are the
                        // same object, so a runner added to plRunnerDict is visible through
                        // either.
                        if (profitAndLossDictionary[betItem.MarketId].TryGetValue(betItem.SelectionId, out ProfitAndLossRunner profitAndLossRunner))
                            profitAndLossRunner = plRunnerDict[betItem.SelectionId];
                        else
                        {
                            // A selection seen for the first time starts at zero for both
                            // outcomes.
                            profitAndLossRunner = new ProfitAndLossRunner();
                            plRunnerDict.Add(betItem.SelectionId, profitAndLossRunner);
                        }

                        // A lay pays size × (price − 1) if the runner wins and keeps the stake if
                        // it loses; a back is the mirror image. Example: a back of 10 at 3.0 adds
                        // +20 to ifWin and −10 to ifLose. A Side that is neither LAY nor BACK
                        // leaves the entry at zero, so it changes no outcome.
                        if (betItem.Side == Side.LAY)
                        {
                            profitAndLossRunner.ifWin -= (betItem.Size * (betItem.PriceForStakingCalcs - 1));
                            profitAndLossRunner.ifLose += betItem.Size;
                        }
                        else if (betItem.Side == Side.BACK)
                        {
                            profitAndLossRunner.ifWin += (betItem.Size * (betItem.PriceForStakingCalcs - 1));
                            profitAndLossRunner.ifLose -= (betItem.Size);
                        }
                    }
                }

                //now that we have our profitAndLoss dictionary, let's totals all of the profit and losses
                foreach (string key in profitAndLossDictionary.Keys)
                {
                    var profitAndLossRunners = profitAndLossDictionary[key];
                    var overallProfitAndLoss = 0.0;
                    // The starting outcome is the one where every tracked runner loses, which is
                    // the sum of all their ifLose values.
                    var worstCaseProfitAndLoss = profitAndLossRunners.Values.Sum(x => x.ifLose);
                    overallProfitAndLoss = worstCaseProfitAndLoss;
                    foreach (var runner in profitAndLossRunners.Values)
                    {
                        // For the outcome where this runner wins, its ifLose term is swapped for
                        // its ifWin while the others still lose. Example: back 10 at 3.0 on A and
                        // lay 10 at 4.0 on B. The ifLose sum is −10 + 10 = 0. A winning gives 0 +
                        // 20 + 10 = 30, and B winning gives 0 − 30 − 10 = −40. The market minimum
                        // is therefore −40.
                        var potentialProfitAndLoss = worstCaseProfitAndLoss + runner.ifWin - runner.ifLose;
                        if (potentialProfitAndLoss < overallProfitAndLoss)
                            overallProfitAndLoss = potentialProfitAndLoss;
                    }
                    // Each market settles on its own, so the worst cases of all markets are added.
                    liabilityForPotentialBets += overallProfitAndLoss;
                }

            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
            // Rounded to two places here; CalculateLiabilityPerSystem returns its total unrounded.
            return Math.Round(liabilityForPotentialBets, 2);
        }

        /// <summary>
        /// Uses the same worst-case sum as CalculateLiabilityofPotentialBets, but first loads the
        /// orders of one system, so the result covers both existing orders and betsToPlaceList. The
        /// system's bet ids come from BetIdToSystem by matching SystemName, and its orders from
        /// OrdersByBetId. On an exception, the total reached so far is returned.
        /// </summary>
        private double CalculateLiabilityPerSystem(ControlSettings system, List<BetToPlace> betsToPlaceList)
        {
            double liabilityPerSystem = 0;
            try
            {

                Dictionary<string, Dictionary<long, ProfitAndLossRunner>> profitAndLossDictionary = new Dictionary<string, Dictionary<long, ProfitAndLossRunner>>();

                // Each collection is copied to an array before filtering, so the query reads a
                // snapshot taken at this point rather than the live collection.
                List<string> systemBetIdList = BetIdToSystem
                    .ToArray()
                    .Where(x => x.Value == system.SystemName)
                    .Select(x => x.Key)
                    .ToList();

                // add the matched and unmatched activity
                List<Order> systemOrderList = OrdersByBetId
                        .ToArray()
                        .Where(x => systemBetIdList.Contains(x.Value.Id))
                        .Select(x => x.Value)
                        .ToList();


                // An order belongs to the system when its Id is in systemBetIdList. Contains scans
                // that list once for each order.
                if (systemOrderList.Count > 0)
                {
                    foreach (Order order in systemOrderList)
                    {
                        // Sr and Sm are handled in separate blocks, so one order can count twice:
                        // its Sr amount priced at P and its Sm amount priced at Avp. A null Sr or
                        // Sm makes the lifted comparison false, and that block is skipped.
                        if (order.Sr > 0)
                        {
                            // profitAndLoss
                            if (!profitAndLossDictionary.TryGetValue(order.MarketId, out Dictionary<long, ProfitAndLossRunner> plRunnerDict))
                            {
                                plRunnerDict = new Dictionary<long, ProfitAndLossRunner>();
                                profitAndLossDictionary.Add(order.MarketId, plRunnerDict);
                            }
                            if (profitAndLossDictionary[order.MarketId].TryGetValue(order.SelectionId, out ProfitAndLossRunner profitAndLossRunner))
                                profitAndLossRunner = plRunnerDict[order.SelectionId];
                            else
                            {
                                profitAndLossRunner = new ProfitAndLossRunner();
                                plRunnerDict.Add(order.SelectionId, profitAndLossRunner);
                            }

                            // L orders are charged the same way as LAY bets, and B orders the same
                            // way as BACK bets.
                            if (order.Side == Order.SideEnum.L)
                            {
                                profitAndLossRunner.ifWin -= (order.Sr.Value * (order.P.Value - 1));
                                profitAndLossRunner.ifLose += order.Sr.Value;
                            }
                            else if (order.Side == Order.SideEnum.B)
                            {
                                profitAndLossRunner.ifWin += (order.Sr.Value * (order.P.Value - 1));
                                profitAndLossRunner.ifLose -= (order.Sr.Value);
                            }

                        }
                        // This repeats the market and selection lookup, so a runner entry already
                        // created by the Sr block for this order is reused, not replaced.
                        if (order.Sm > 0)
                        {
                            // profitAndLoss
                            if (!profitAndLossDictionary.TryGetValue(order.MarketId, out Dictionary<long, ProfitAndLossRunner> plRunnerDict))
                            {
                                plRunnerDict = new Dictionary<long, ProfitAndLossRunner>();
                                profitAndLossDictionary.Add(order.MarketId, plRunnerDict);
                            }
                            if (profitAndLossDictionary[order.MarketId].TryGetValue(order.SelectionId, out ProfitAndLossRunner profitAndLossRunner))
                                profitAndLossRunner = plRunnerDict[order.SelectionId];
                            else
                            {
                                profitAndLossRunner = new ProfitAndLossRunner();
                                plRunnerDict.Add(order.SelectionId, profitAndLossRunner);
                            }

                            if (order.Side == Order.SideEnum.L)
                            {
                                // Avp is used here where the Sr block uses P. Example: Sm 20 on an
                                // L order with Avp 2.5 puts −30 on ifWin and +20 on ifLose.
                                profitAndLossRunner.ifWin -= (order.Sm.Value * (order.Avp.Value - 1));
                                profitAndLossRunner.ifLose += order.Sm.Value;
                            }
                            else if (order.Side == Order.SideEnum.B)
                            {
                                profitAndLossRunner.ifWin += (order.Sm.Value * (order.Avp.Value - 1));
                                profitAndLossRunner.ifLose -= (order.Sm.Value);
                            }
                        }
                    }
                }

                // now add potential bets for calc
                if (betsToPlaceList.Count > 0)
                {
                    // Potential bets land in the same runner entries as the orders, so a new back
                    // can offset an existing lay on the same selection before the minimum is
                    // taken.
                    foreach (BetToPlace betItem in betsToPlaceList)
                    {
                        // profitAndLoss
                        if (!profitAndLossDictionary.TryGetValue(betItem.MarketId, out Dictionary<long, ProfitAndLossRunner> plRunnerDict))
                        {
                            plRunnerDict = new Dictionary<long, ProfitAndLossRunner>();
                            profitAndLossDictionary.Add(betItem.MarketId, plRunnerDict);
                        }
                        if (profitAndLossDictionary[betItem.MarketId].TryGetValue(betItem.SelectionId, out ProfitAndLossRunner profitAndLossRunner))
                            profitAndLossRunner = plRunnerDict[betItem.SelectionId];
                        else
                        {
                            profitAndLossRunner = new ProfitAndLossRunner();
                            plRunnerDict.Add(betItem.SelectionId, profitAndLossRunner);
                        }

                        if (betItem.Side == Side.LAY)
                        {
                            profitAndLossRunner.ifWin -= (betItem.Size * (betItem.PriceForStakingCalcs - 1));
                            profitAndLossRunner.ifLose += betItem.Size;
                        }
                        else if (betItem.Side == Side.BACK)
                        {
                            profitAndLossRunner.ifWin += (betItem.Size * (betItem.PriceForStakingCalcs - 1));
                            profitAndLossRunner.ifLose -= (betItem.Size);
                        }


                    }
                }

                //now that we have our profitAndLoss dictionary, let's totals all of the profit and losses
                foreach (string key in profitAndLossDictionary.Keys)
                {
                    var profitAndLossRunners = profitAndLossDictionary[key];
                    var overallProfitAndLoss = 0.0;
                    // This is the same per-market minimum as in CalculateLiabilityofPotentialBets;
                    // a market whose entries are all zero adds 0.
                    var worstCaseProfitAndLoss = profitAndLossRunners.Values.Sum(x => x.ifLose);
                    overallProfitAndLoss = worstCaseProfitAndLoss;
                    foreach (var runner in profitAndLossRunners.Values)
                    {
                        var potentialProfitAndLoss = worstCaseProfitAndLoss + runner.ifWin - runner.ifLose;
                        if (potentialProfitAndLoss < overallProfitAndLoss)
                            overallProfitAndLoss = potentialProfitAndLoss;
                    }
                    liabilityPerSystem += overallProfitAndLoss;
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
            return liabilityPerSystem;
        }


        /// <summary>
        /// Returns how many places pay out for a horse or greyhound racing market. It returns 0 for
        /// any other event type, or when no count can be found.
        /// </summary>
        private int DeterminePlaceWinners(MarketSnap marketSnap)
        {
            int placeNumberOfWinners = 0;
            // EventTypeId is a string, so each enum value is formatted as decimal digits before it
            // is compared.
            if (marketSnap.MarketDefinition.EventTypeId == ((int)EventTypeIdEnum.HorseRacing).ToString("d") || marketSnap.MarketDefinition.EventTypeId == ((int)EventTypeIdEnum.HorseRacingTodaysCard).ToString("d") || marketSnap.MarketDefinition.EventTypeId == ((int)EventTypeIdEnum.GreyhoundRacing).ToString("d") || marketSnap.MarketDefinition.EventTypeId == ((int)EventTypeIdEnum.GreyhoundTodaysCard).ToString("d"))
            {
                // only do this for Horse & Greyhound Racing
                if ((marketSnap.MarketDefinition.MarketType == "PLACE" || marketSnap.MarketDefinition.MarketType == "OTHER_PLACE") && marketSnap.MarketDefinition.NumberOfWinners != null)
                {
                    // PLACE and OTHER_PLACE markets carry the count in their own definition. When
                    // NumberOfWinners is null, even these fall through to the catalogue lookup.
                    placeNumberOfWinners = marketSnap.MarketDefinition.NumberOfWinners.Value;
                }
                else
                {
                    // get the place number of winners for this market because NumberOfWinners will not be populated on WIN markets
                    var marketsForCalc = MarketCatalogueDict
                        .ToArray()
                        .Where(x => x.Value.Event.Id == marketSnap.MarketDefinition.EventId && x.Value.Description.MarketTime == marketSnap.MarketDefinition.MarketTime && x.Value.Description.MarketType == "PLACE")
                        .Select(x => x.Value)
                        .ToList();

                    // The matching PLACE catalogue entry is found by event id and market time. If
                    // several match, the first one's value is used. A value of 0 or less leaves
                    // the result at 0.
                    if (marketsForCalc.Count > 0)
                    {
                        if (marketsForCalc.First().PlaceNumberOfWinners > 0)
                            placeNumberOfWinners = marketsForCalc.First().PlaceNumberOfWinners;
                    }
                }
            }
            return placeNumberOfWinners;
        }

        /// <summary>
        /// Returns true when the saved Telerik filter in dataFilterXML keeps between minRecords and
        /// maxRecords active runners, both ends inclusive. Runners become ExtraScenariosSourceItems
        /// rows in a QueryableCollectionView, and the view's state is then loaded from the XML. Any
        /// exception, including XML that cannot be loaded, gives false.
        /// </summary>
        private bool ExtraScenariosConditionMet(MarketSnap marketSnap, string dataFilterXML, double minRecords, double maxRecords)
        {
            bool conditionMet = false;
            try
            {
                // This sorts marketSnap.MarketRunners itself, so callers see the new order
                // afterwards. Runners compare first by status, with a null status counted as
                // Active, then by best back price from low to high. A runner with no back price is
                // treated as 1000, placing it with the longest prices of its status. VirtualPrices
                // chooses the display ladder over the plain one.
                if (marketSnap.VirtualPrices)
                {
                    marketSnap.MarketRunners.Sort((x, y) =>
                    {
                        int result = (x.Definition.Status ?? RunnerDefinition.StatusEnum.Active).CompareTo((y.Definition.Status ?? RunnerDefinition.StatusEnum.Active));
                        if (result == 0)
                        {
                            double priceX = x.Prices.BestDisplayAvailableToBack.Count == 0 ? 1000 : x.Prices.BestDisplayAvailableToBack[0].Price;
                            double priceY = y.Prices.BestDisplayAvailableToBack.Count == 0 ? 1000 : y.Prices.BestDisplayAvailableToBack[0].Price;
                            result = priceX.CompareTo(priceY);
                        }
                        return result;
                    });
                }
                else
                {
                    marketSnap.MarketRunners.Sort((x, y) =>
                    {
                        int result = (x.Definition.Status ?? RunnerDefinition.StatusEnum.Active).CompareTo((y.Definition.Status ?? RunnerDefinition.StatusEnum.Active));
                        if (result == 0)
                        {
                            double priceX = x.Prices.BestAvailableToBack.Count == 0 ? 1000 : x.Prices.BestAvailableToBack[0].Price;
                            double priceY = y.Prices.BestAvailableToBack.Count == 0 ? 1000 : y.Prices.BestAvailableToBack[0].Price;
                            result = priceX.CompareTo(priceY);
                        }
                        return result;
                    });
                }


                List<ExtraScenariosSourceItems> runnersForCalc = new List<ExtraScenariosSourceItems>();

                // i indexes the sorted list, so Rank (i + 1) is the runner's position there. That
                // position also counts any non-active runners sorted ahead of it.
                for (int i = 0; i < marketSnap.MarketRunners.Count; i++)
                {
                    if ((marketSnap.MarketRunners[i].Definition.Status ?? RunnerDefinition.StatusEnum.Active) == RunnerDefinition.StatusEnum.Active)
                    {
                        ExtraScenariosSourceItems runner = new ExtraScenariosSourceItems();

                        // After reconciliation the definition's Bsp is used; before it,
                        // StartingPriceNear. A missing or non-positive value leaves BSP at its
                        // default.
                        if (marketSnap.MarketDefinition.BspReconciled == true)
                        {
                            if (marketSnap.MarketRunners[i].Definition.Bsp > 0)
                                runner.BSP = marketSnap.MarketRunners[i].Definition.Bsp.Value;
                        }
                        else
                        {
                            if (marketSnap.MarketRunners[i].Prices.StartingPriceNear > 0)
                                runner.BSP = marketSnap.MarketRunners[i].Prices.StartingPriceNear;
                        }

                        if (marketSnap.VirtualPrices)
                        {
                            if (marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToBack.Count > 0)
                                runner.BackPrice = marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToBack[0].Price;
                            if (marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToLay.Count > 0)
                                runner.LayPrice = marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToLay[0].Price;
                        }
                        else
                        {
                            if (marketSnap.MarketRunners[i].Prices.BestAvailableToBack.Count > 0)
                                runner.BackPrice = marketSnap.MarketRunners[i].Prices.BestAvailableToBack[0].Price;
                            if (marketSnap.MarketRunners[i].Prices.BestAvailableToLay.Count > 0)
                                runner.LayPrice = marketSnap.MarketRunners[i].Prices.BestAvailableToLay[0].Price;
                        }

                        runner.LastPriceTraded = marketSnap.MarketRunners[i].Prices.LastTradedPrice;
                        // Here TotalMatched is the runner's own traded volume, whereas in
                        // CalculateExtraScenarios2 the same name holds the market total.
                        runner.TotalMatched = marketSnap.MarketRunners[i].Prices.TradedVolume;

                        // This is the runner's share of the market volume as a percentage.
                        // Example: 250 out of 1000 gives 25. It is skipped when the market has no
                        // volume, so no infinite or NaN value is stored.
                        if (marketSnap.TradedVolume > 0)
                            runner.PercentageMoney = (100 * (runner.TotalMatched / marketSnap.TradedVolume));

                        runner.Rank = (i + 1);
                        runnersForCalc.Add(runner);

                    }
                }

                // Registered on every call, before the view's state is loaded, so the load uses
                // FilterDescriptorCustomPropertyProvider2 for QueryableCollectionView.
                ServiceProvider.RegisterPersistenceProvider<ICustomPropertyProvider>(typeof(QueryableCollectionView), new FilterDescriptorCustomPropertyProvider2());
                QueryableCollectionView qcv = new QueryableCollectionView(runnersForCalc);
                using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(dataFilterXML)))
                {
                    Telerik.Windows.Persistence.PersistenceManager pm = new Telerik.Windows.Persistence.PersistenceManager();
                    stream.Position = 0;
                    // Restores the saved state onto the view, so ItemCount below counts only the
                    // rows the filter lets through.
                    pm.Load(qcv, stream);
                }



                // Example: with minRecords 1 and maxRecords 3, two remaining rows give true and
                // zero rows give false.
                if (qcv.ItemCount >= minRecords && qcv.ItemCount <= maxRecords)
                {
                    conditionMet = true;
                }

            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
            return conditionMet;
        }

        /// <summary>
        /// Runs formula over the active runners of one market and returns the selection ids the
        /// engine marks as selected. Each row takes prices and volumes from the snapshot and names
        /// and metadata from marketCatalogue, after the same in-place sort as
        /// ExtraScenariosConditionMet. On an exception the list stays empty, because it is assigned
        /// only after the engine returns.
        /// </summary>
        private List<long> CalculateExtraScenarios2(MarketSnap marketSnap, MarketCatalogue marketCatalogue, string formula)
        {
            List<long> selectionIdsFound = new List<long>();
            try
            {
                // This uses the same ordering as ExtraScenariosConditionMet, so Rank means the
                // same position in both methods.
                if (marketSnap.VirtualPrices)
                {
                    marketSnap.MarketRunners.Sort((x, y) =>
                    {
                        int result = (x.Definition.Status ?? RunnerDefinition.StatusEnum.Active).CompareTo((y.Definition.Status ?? RunnerDefinition.StatusEnum.Active));
                        if (result == 0)
                        {
                            double priceX = x.Prices.BestDisplayAvailableToBack.Count == 0 ? 1000 : x.Prices.BestDisplayAvailableToBack[0].Price;
                            double priceY = y.Prices.BestDisplayAvailableToBack.Count == 0 ? 1000 : y.Prices.BestDisplayAvailableToBack[0].Price;
                            result = priceX.CompareTo(priceY);
                        }
                        return result;
                    });
                }
                else
                {
                    marketSnap.MarketRunners.Sort((x, y) =>
                    {
                        int result = (x.Definition.Status ?? RunnerDefinition.StatusEnum.Active).CompareTo((y.Definition.Status ?? RunnerDefinition.StatusEnum.Active));
                        if (result == 0)
                        {
                            double priceX = x.Prices.BestAvailableToBack.Count == 0 ? 1000 : x.Prices.BestAvailableToBack[0].Price;
                            double priceY = y.Prices.BestAvailableToBack.Count == 0 ? 1000 : y.Prices.BestAvailableToBack[0].Price;
                            result = priceX.CompareTo(priceY);
                        }
                        return result;
                    });
                }

                List<Runners> runnersOnTrackForCalc = new List<Runners>();

                for (int i = 0; i < marketSnap.MarketRunners.Count; i++)
                {
                    if ((marketSnap.MarketRunners[i].Definition.Status ?? RunnerDefinition.StatusEnum.Active) == RunnerDefinition.StatusEnum.Active)
                    {
                        Runners runner = new Runners();
                        
                        if (marketSnap.MarketDefinition.BspReconciled == true)
                        {
                            if (marketSnap.MarketRunners[i].Definition.Bsp > 0)
                                runner.BSP = marketSnap.MarketRunners[i].Definition.Bsp.Value;
                        }
                        else
                        {
                            if (marketSnap.MarketRunners[i].Prices.StartingPriceNear > 0)
                                runner.BSP = marketSnap.MarketRunners[i].Prices.StartingPriceNear;
                        }

                        // Back and lay sizes are taken from the same top level of the ladder as
                        // their prices.
                        if (marketSnap.VirtualPrices)
                        {
                            if (marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToBack.Count > 0)
                            {
                                runner.BackPrice = marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToBack[0].Price;
                                runner.BackSize = marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToBack[0].Size;
                            }
                            if (marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToLay.Count > 0)
                            {
                                runner.LayPrice = marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToLay[0].Price;
                                runner.LaySize = marketSnap.MarketRunners[i].Prices.BestDisplayAvailableToLay[0].Size;
                            }
                        }
                        else
                        {
                            if (marketSnap.MarketRunners[i].Prices.BestAvailableToBack.Count > 0)
                            {
                                runner.BackPrice = marketSnap.MarketRunners[i].Prices.BestAvailableToBack[0].Price;
                                runner.BackSize = marketSnap.MarketRunners[i].Prices.BestAvailableToBack[0].Size;
                            }
                            if (marketSnap.MarketRunners[i].Prices.BestAvailableToLay.Count > 0)
                            {
                                runner.LayPrice = marketSnap.MarketRunners[i].Prices.BestAvailableToLay[0].Price;
                                runner.LaySize = marketSnap.MarketRunners[i].Prices.BestAvailableToLay[0].Size;
                            }
                        }

                        runner.LastPriceTraded = marketSnap.MarketRunners[i].Prices.LastTradedPrice;
                        // Money is this runner's traded volume and TotalMatched, set below, is the
                        // whole market's. This is the reverse of how ExtraScenariosConditionMet
                        // uses TotalMatched.
                        runner.Money = marketSnap.MarketRunners[i].Prices.TradedVolume;
                        runner.Rank = (i + 1);

                        // used to show race context in grid
                        runner.Index = i;
                        runner.MarketName = marketCatalogue.MarketName;
                        runner.MarketType = marketCatalogue.Description.MarketType;
                        runner.EventName = marketCatalogue.Event.Name;
                        runner.Venue = marketCatalogue.Event.Venue;
                        runner.TotalMatched = marketSnap.TradedVolume;
                        


                        runner.SelectionId = marketSnap.MarketRunners[i].RunnerId.SelectionId;

                        // Example: Money 150 and TotalMatched 600 give 25. A market with no volume
                        // leaves PercentageMoney unset.
                        if (runner.TotalMatched > 0)
                            runner.PercentageMoney = (100 * runner.Money) / runner.TotalMatched;

                        // The runner is looked up by selection id. If it is missing from the
                        // catalogue, it gets no name, sort priority, cloth number or draw.
                        RunnerDescription runnerDesc = marketCatalogue.Runners.Where(x => x.SelectionId == marketSnap.MarketRunners[i].RunnerId.SelectionId).FirstOrDefault();
                        if (runnerDesc != null)
                        {
                            runner.RunnerName = runnerDesc.RunnerName;
                            runner.SortPriority = runnerDesc.SortPriority;
                            // The sport is told apart by a case-sensitive Contains on the event
                            // type name.
                            if (marketCatalogue.EventType.Name.Contains("Greyhound"))
                            {

                                // The digits before the first dot in a greyhound name are parsed;
                                // for example, "3. Name" gives 3, which fills both ClothNumber and
                                // StallDraw. A name with no dot, or with a non-numeric prefix,
                                // sets neither.
                                if (runnerDesc.RunnerName.Contains(".") && int.TryParse(runnerDesc.RunnerName.Split('.')[0], out int clothNumber))
                                {
                                    runner.ClothNumber = clothNumber;
                                    runner.StallDraw = clothNumber;
                                }
                            }
                            else if (marketCatalogue.EventType.Name.Contains("Horse"))
                            {
                                // Cloth Number should be in the metadata
                                if (runnerDesc.Metadata != null && runnerDesc.Metadata.ContainsKey("CLOTH_NUMBER") && runnerDesc.Metadata["CLOTH_NUMBER"] != null && int.TryParse(runnerDesc.Metadata["CLOTH_NUMBER"], out int clothNumber))
                                    runner.ClothNumber = clothNumber;

                                // Draw may be in the metadata
                                if (runnerDesc.Metadata != null && runnerDesc.Metadata.ContainsKey("STALL_DRAW") && runnerDesc.Metadata["STALL_DRAW"] != null && int.TryParse(runnerDesc.Metadata["STALL_DRAW"], out int stall))
                                    runner.StallDraw = stall;
                            }

                        }

                        // Formatted as a 24-hour time, in whatever time zone MarketTime holds. It
                        // is left unset when the definition has no time.
                        if (marketSnap.MarketDefinition.MarketTime.HasValue)
                            runner.StartTime = marketSnap.MarketDefinition.MarketTime.Value.ToString("HH:mm");

                        runnersOnTrackForCalc.Add(runner);

                    }
                }

                // selected
                var calcEngine = new BBPCalcEngineWrapper(runnersOnTrackForCalc);
                // The engine receives the rows in the sorted order built above; what formula
                // selects is decided inside BBPCalcEngineWrapper.
                List<Runners> runnersSelectedForBet = calcEngine.Calculate(formula);

                // only interested in runners for bet
                selectionIdsFound = runnersSelectedForBet.Where(x => x.Selection == true).Select(x => x.SelectionId).ToList();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the caller gets an empty list.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
            return selectionIdsFound;
        }

    }
}
