/*
 * Decides, for one market snapshot and one betting system's settings, whether that system may bet
 * now and which bets it would place. The market's cached catalogue supplies runner names,
 * metadata, event details and start time. Market-level filters run first: country, event type,
 * market type, timing, runner count, traded volume, book, place winners and staking state. Runner
 * positions are then chosen by the system's selection option and filtered, priced and sized
 * through the staking plan. The method also updates shared dictionaries (conditions, next stake,
 * target balance, winning traps, potential selections), sorts the snapshot's runner list in place
 * and moves sequence indices on the settings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using NLog;

namespace BetBotPro.Models.Betfair
{
    public partial class BetfairStreamingModel : IBaseModel
    {
        #region Public Methods

        /// <summary>
        /// Returns a BetLogic whose SysCond flags and BetsToPlaceList say whether this system may
        /// bet on this market now. Every exception is caught at the end and logged, and the partly
        /// filled BetLogic is returned. Callers can therefore get flags still at their defaults, or
        /// bets with no size yet.
        /// </summary>
        private BetLogic CalcBetLogic(MarketSnap marketSnap, ControlSettings system)
        {
            BetLogic betLogic = new BetLogic();

            try
            {
                // Runner names, metadata, event type and start time all come from the catalogue.
                // Without a cached catalogue the new BetLogic is returned with every flag at its
                // default.
                if (!MarketCatalogueDict.TryGetValue(marketSnap.MarketId, out MarketCatalogue marketCatalogue))
                    return betLogic;

                #region Extract Parameters from MarketCatalogue

                // Create a mapping of unique SelectionId to their index
                var selectionIdMap = new ConcurrentDictionary<long, int>();
                // The map links each SelectionId to its index in the catalogue's runner list.
                // Later steps use it to reach catalogue metadata for a stream runner. If a
                // SelectionId appears twice, AddOrUpdate keeps the later index.
                for (int i = 0; i < marketCatalogue.Runners.Count; i++)
                {
                    selectionIdMap.AddOrUpdate(marketCatalogue.Runners[i].SelectionId, i, (key, oldValue) => i);
                }

                // This is positive before the scheduled start and negative after it. For example,
                // a start of 14:00:00 evaluated at 13:58:30 UTC gives 90.
                double remainingSecs = marketCatalogue.ActualMarketStartTime.Subtract(DateTime.UtcNow).TotalSeconds;

                #endregion

                #region Set System Conditions

                // The key is the market id followed by the system name, so each system on each
                // market gets its own entry. The out variable is reused at the
                // BetNotAllowedAlertDict lookup further down.
                if (!betPlaced.TryGetValue(marketSnap.MarketId + system.SystemName, out string marketIdbetPlaced))
                {
                    betLogic.SysCond.NoExisitingBetsforSystem = true;
                }

                betLogic.SysCond.LastUpdated = marketSnap.Updated;
                // A null status counts as Inactive, so only an explicit Open status passes.
                betLogic.SysCond.MarketStatusOpen = marketSnap.MarketDefinition.Status.GetValueOrDefault(MarketDefinition.StatusEnum.Inactive) == MarketDefinition.StatusEnum.Open;
                betLogic.SysCond.SystemActive = system.SystemActive;

                // MarketSelected keeps its default unless the market is in UKMarkets; Item2 of the
                // stored tuple carries the flag.
                if (UKMarkets.TryGetValue(marketSnap.MarketId, out Tuple<MarketCatalogue, bool> result))
                {
                    betLogic.SysCond.MarketSelected = result.Item2;
                }

                #region Country

                // When the checked-country text is null, CountryMatch keeps its default. "All" is
                // a substring test on the whole text, so it passes every market.
                if (system.CountryCheckedItemsText != null)
                {
                    if (system.CountryCheckedItemsText.Contains("All"))
                    {
                        betLogic.SysCond.CountryMatch = true;
                    }
                    else if (string.IsNullOrEmpty(marketCatalogue.Event.CountryCode))
                    {
                        // A market whose event has no country code passes only when "No Country"
                        // is among the checked items; "All" was already handled above.
                        if (system.CountryCheckedItemsText.Contains("All") || system.CountryCheckedItemsText.Contains("No Country"))
                        {
                            betLogic.SysCond.CountryMatch = true;
                        }
                    }
                    else
                    {
                        // The items are split on commas and not trimmed, and Equals is an exact,
                        // case-sensitive comparison. For example, "GB,IE" matches code "IE", but
                        // "GB, IE" does not because of the space.
                        var countryMatches = system.CountryCheckedItemsText.Split(',');
                        betLogic.SysCond.CountryMatch = countryMatches.Any(marketCatalogue.Event.CountryCode.Equals);
                    }
                }

                #endregion

                #region EventType

                if (system.EventTypeCheckedItemsText != null)
                {
                    // The event type name must equal one comma-separated item exactly, with no
                    // trimming.
                    var eventTypeMatches = system.EventTypeCheckedItemsText.Split(',');
                    betLogic.SysCond.EventTypeMatch = eventTypeMatches.Any(marketCatalogue.EventType.Name.Equals);
                }

                #endregion

                #region MarketType

                if (system.MarketTypeCheckedItemsText != null)
                {
                    var marketTypeMatches = system.MarketTypeCheckedItemsText.Split(',');
                    // The built string has the form "[event type name] market type", for example
                    // "[Horse Racing] WIN". It must equal one checked item exactly.
                    string marketType = string.Format("[{0}] {1}", marketCatalogue.EventType.Name, marketCatalogue.Description.MarketType);
                    betLogic.SysCond.MarketTypeMatch = marketTypeMatches.Any(marketType.Equals);
                }

                #endregion

                #region BetTime

                // With this option the window runs from BetTimeStart down to BetTimeEnd seconds
                // before the start, both bounds inclusive. For example, with Start 120 and End 10,
                // remaining 60 gives BetTime true; remaining 5 gives BetTime false and
                // BetTimeWindowElapsed true. No race-status feed is needed, so RaceStatus is set
                // true.
                if (system.BetTimeOption == "OfficialOff / StartTime")
                {
                    betLogic.SysCond.BetTime = remainingSecs <= system.BetTimeStart && remainingSecs >= system.BetTimeEnd;
                    betLogic.SysCond.BetTimeWindowElapsed = remainingSecs < system.BetTimeEnd;
                    betLogic.SysCond.RaceStatus = true;

                }
                else
                {
                    // The race status is looked up by event id, a dot and the start time as HHmm.
                    // For example, an event id of 123 starting at 14:30 gives the key "123.1430".
                    string key = marketCatalogue.Event.Id + "." + marketCatalogue.ActualMarketStartTime.ToString("HHmm");
                    string openRaceStatus = "";
                    if (RaceStatusDict.TryGetValue(key, out openRaceStatus))
                    {
                        betLogic.SysCond.RaceStatus = true;

                        // BetTime is true only when the recorded status equals the chosen option,
                        // ignoring case. The window counts as elapsed once the market definition
                        // reports in-play; a missing in-play value counts as not in play.
                        if (string.Equals(system.BetTimeOption, openRaceStatus, StringComparison.CurrentCultureIgnoreCase))
                        {
                            betLogic.SysCond.BetTime = true;
                            betLogic.SysCond.BetTimeWindowElapsed = marketSnap.MarketDefinition.InPlay.GetValueOrDefault(false);
                        }
                    }
                    else
                    {
                        // No status is recorded for this race yet, so RaceStatus fails and BetTime
                        // keeps its default.
                        betLogic.SysCond.RaceStatus = false;
                    }
                }

                #endregion

                #region Runners

                // Both bounds are inclusive. For example, min 6 and max 10 accept 6 through 10
                // active runners.
                betLogic.SysCond.RunnerCount = marketSnap.MarketDefinition.NumberOfActiveRunners >= system.MinRunners && marketSnap.MarketDefinition.NumberOfActiveRunners <= system.MaxRunners;

                #endregion

                #region Amount Matched

                betLogic.SysCond.MarketAmountMatched = marketSnap.TradedVolume >= system.MinAmountMatched;

                #endregion

                #region Book

                // The back book must not exceed the maximum, and the lay book must be at least the
                // minimum.
                betLogic.SysCond.MaxBackBook = marketSnap.BackBook <= system.MaxBackBook;
                betLogic.SysCond.MinLayBook = marketSnap.LayBook >= system.MinLayBook;

                #endregion

                #region Place Winners

                int placeWinners;
                // The place-winner count is cached per market id, so DeterminePlaceWinners runs
                // only on the first evaluation of each market.
                if (!placeWinnersDict.TryGetValue(marketSnap.MarketId, out placeWinners))
                {
                    placeWinners = DeterminePlaceWinners(marketSnap);
                    placeWinnersDict.AddOrUpdate(marketSnap.MarketId, placeWinners, (key, oldValue) => placeWinners);
                }

                betLogic.SysCond.PlaceWinners = true;

                // A count of zero or less is treated as unknown and passes. Otherwise the range is
                // inclusive; for example, 3 passes with min 2 and max 4.
                if (placeWinners > 0)
                {
                    betLogic.SysCond.PlaceWinners = placeWinners >= system.MinPlaceWinners && placeWinners <= system.MaxPlaceWinners ? true : false;
                }

                #endregion

                #region Staking

                bool stopAllBetsPlaced = false;

                // A missing staking plan, missing progress or StopAllBets sets stopAllBetsPlaced.
                // That makes the staking check below skip, so its CalcBet call only runs when the
                // plan and progress exist. StakeBelowMin is forced false.
                if (system.StakingPlan == null || system.StakingPlan.StakingProgress == null || system.StakingPlan.StakingProgress.StopAllBets)
                {
                    stopAllBetsPlaced = true;
                    betLogic.SysCond.StakeBelowMin = false;
                }

                #endregion

                #endregion

                #region Get Bets that meet specification

                #region Construct Potential Bets To Place

                // Maps each SelectionId to its 1-based rank in back-price order. The map is filled
                // from the sort below, before any option-specific re-sort changes the list order.
                var selectionNumberMap = new Dictionary<long, int>();
                // These are the rank numbers to include and to exclude. int.Parse throws on any
                // non-numeric item, and Split throws on null text; either exception goes to the
                // catch at the end.
                var favsCheckedItems = system.FSFavsCheckedItemsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                var excFavsCheckedItems = system.FSExcFavsCheckedItemsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

                // Runners are grouped by status in the enum's order, treating null as Active, then
                // ordered by best back price, lowest first. A runner with no back price is treated
                // as 1000, so it sorts after the priced runners. For example, prices 3.5, 2.0 and
                // none give the order 2.0, 3.5, none. VirtualPrices switches to the display
                // ladder.
                if (marketSnap.VirtualPrices)
                {
                    marketSnap.MarketRunners.Sort((x, y) =>
                    {
                        int statusComparison = (x.Definition.Status ?? RunnerDefinition.StatusEnum.Active).CompareTo(y.Definition.Status ?? RunnerDefinition.StatusEnum.Active);
                        if (statusComparison == 0)
                        {
                            var xPrice = x.Prices.BestDisplayAvailableToBack.Count == 0 ? 1000d : x.Prices.BestDisplayAvailableToBack[0].Price;
                            var yPrice = y.Prices.BestDisplayAvailableToBack.Count == 0 ? 1000d : y.Prices.BestDisplayAvailableToBack[0].Price;
                            statusComparison = xPrice.CompareTo(yPrice);
                        }
                        return statusComparison;
                    });
                }
                else
                {
                    marketSnap.MarketRunners.Sort((x, y) =>
                    {
                        int statusComparison = (x.Definition.Status ?? RunnerDefinition.StatusEnum.Active).CompareTo(y.Definition.Status ?? RunnerDefinition.StatusEnum.Active);
                        if (statusComparison == 0)
                        {
                            var xPrice = x.Prices.BestAvailableToBack.Count == 0 ? 1000d : x.Prices.BestAvailableToBack[0].Price;
                            var yPrice = y.Prices.BestAvailableToBack.Count == 0 ? 1000d : y.Prices.BestAvailableToBack[0].Price;
                            statusComparison = xPrice.CompareTo(yPrice);
                        }
                        return statusComparison;
                    });
                }

                // Ranks are stored 1-based. If a SelectionId repeats, the first position is kept.
                for (int i = 0; i < marketSnap.MarketRunners.Count; i++)
                {
                    if (!selectionNumberMap.ContainsKey(marketSnap.MarketRunners[i].RunnerId.SelectionId))
                    {
                        selectionNumberMap.Add(marketSnap.MarketRunners[i].RunnerId.SelectionId, i + 1);
                    }
                }


                // Holds 1-based positions into MarketRunners in whatever order the chosen option
                // leaves the list.
                List<int> betsToPlace = new List<int>();

                // indexToBet stays -1 unless the trap/saddlecloth sequence branch runs, and that
                // gates the sequence advance at the end. Note that indexToBetNext holds the next
                // trap value, while nextTrapStall holds the next index.
                int indexToBet = -1;
                int trapStall = 0;
                int indexToBetNext = 0;
                int nextTrapStall = -1;

                // favouriteIndexSequence stays -1 unless the favourite sequence branch runs, and
                // that gates the favourite sequence advance at the end.
                int favouriteToBet = 0;
                int favouriteIndexSequence = -1;
                int favouriteToBetNext = 0;
                int favouriteIndexNext = -1;

                // The checked rank numbers are used directly as positions in the price-sorted
                // list. For example, "1,2" means the two shortest-priced runners.
                if (system.SelectionOption == "Favourite Selection")
                {
                    betsToPlace = system.FSFavsCheckedItemsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                }
                else if (system.SelectionOption == "Order Selection")
                {
                    betsToPlace = system.OSOrderCheckedItemsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    // Positions now refer to SortPriority order; a runner with no priority is
                    // treated as 1000 and goes last.
                    marketSnap.MarketRunners.Sort((x, y) => (x.Definition.SortPriority ?? 1000).CompareTo(y.Definition.SortPriority ?? 1000));
                }
                else if (system.SelectionOption == "Money% Selection")
                {
                    betsToPlace = system.FSFavsCheckedItemsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    // Positions now refer to descending PercentageMoney, so position 1 holds the
                    // largest share of money.
                    marketSnap.MarketRunners.Sort((x, y) => y.PercentageMoney.CompareTo(x.PercentageMoney));
                }
                else if (system.SelectionOption == "Manual Selection")
                {
                    // An empty favourites list means every position from 1 to the runner count.
                    // Except removes the excluded ranks and also drops duplicates. For example,
                    // favourites "1,2,3" with exclusions "2" gives 1 and 3.
                    var favsCheckedText = system.FSFavsCheckedItemsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
                    if (favsCheckedText.Count() == 0)
                        favsCheckedText = Enumerable.Range(1, marketSnap.MarketRunners.Count).ToList();

                    var excFavsCheckedText = system.FSExcFavsCheckedItemsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
                    betsToPlace = favsCheckedText.Except(excFavsCheckedText).ToList();

                    List<int> betsToPlaceUserSelected = new List<int>();
                    // Among the candidate positions, only runners found in
                    // ManualSelectedRunnersDict are kept. That dictionary is keyed by market id
                    // followed by selection id. Each candidate runner's ManualSelection is set to
                    // 1 or 0 to match.
                    for (int i = 0; i < marketSnap.MarketRunners.Count; i++)
                    {
                        int selectionNum = i + 1;
                        if (betsToPlace.Contains(selectionNum))
                        {
                            _ = selectionIdMap.TryGetValue(marketSnap.MarketRunners[i].RunnerId.SelectionId, out _);
                            string manualDictKey = marketSnap.MarketId + marketSnap.MarketRunners[i].RunnerId.SelectionId.ToString();
                            if (ManualSelectedRunnersDict.TryGetValue(manualDictKey, out SelectionData selectedData))
                            {
                                marketSnap.MarketRunners[i].ManualSelection = 1;
                                betsToPlaceUserSelected.Add(selectionNum);
                                continue;
                            }
                            else
                            {
                                marketSnap.MarketRunners[i].ManualSelection = 0;
                            }
                        }
                    }

                    betsToPlace = betsToPlaceUserSelected.ToList();

                }
                else if (system.SelectionOption == "1st Selection")
                {
                    // The runners are re-sorted with the same price comparer and every position is
                    // offered. The loop below stops once one bet is in the list.
                    if (marketSnap.VirtualPrices)
                    {
                        marketSnap.MarketRunners.Sort((x, y) =>
                     {
                         int statusComparison = (x.Definition.Status ?? RunnerDefinition.StatusEnum.Active).CompareTo(y.Definition.Status ?? RunnerDefinition.StatusEnum.Active);
                         if (statusComparison == 0)
                         {
                             var xPrice = x.Prices.BestDisplayAvailableToBack.Count == 0 ? 1000d : x.Prices.BestDisplayAvailableToBack[0].Price;
                             var yPrice = y.Prices.BestDisplayAvailableToBack.Count == 0 ? 1000d : y.Prices.BestDisplayAvailableToBack[0].Price;
                             statusComparison = xPrice.CompareTo(yPrice);
                         }
                         return statusComparison;
                     });
                    }
                    else
                    {
                        marketSnap.MarketRunners.Sort((x, y) =>
                        {
                            int statusComparison = (x.Definition.Status ?? RunnerDefinition.StatusEnum.Active).CompareTo(y.Definition.Status ?? RunnerDefinition.StatusEnum.Active);
                            if (statusComparison == 0)
                            {
                                var xPrice = x.Prices.BestAvailableToBack.Count == 0 ? 1000d : x.Prices.BestAvailableToBack[0].Price;
                                var yPrice = y.Prices.BestAvailableToBack.Count == 0 ? 1000d : y.Prices.BestAvailableToBack[0].Price;
                                statusComparison = xPrice.CompareTo(yPrice);
                            }
                            return statusComparison;
                        });

                    }
                    betsToPlace = Enumerable.Range(1, marketSnap.MarketRunners.Count).ToList();
                }
                else if (system.SelectionOption == "All Trap Selection")
                {
                    // For greyhounds every position is offered. For horses, every position is
                    // offered only when the first catalogue runner has a non-null CLOTH_NUMBER.
                    // For any other event type the list stays empty.
                    if (marketCatalogue.EventType.Name.Contains("Greyhound"))
                    {
                        betsToPlace = Enumerable.Range(1, marketSnap.MarketRunners.Count).ToList();
                    }
                    else if (marketCatalogue.EventType.Name.Contains("Horse"))
                    {
                        var runner0 = marketCatalogue.Runners[0];
                        if (runner0.Metadata.ContainsKey("CLOTH_NUMBER") && runner0.Metadata["CLOTH_NUMBER"] != null)
                        {
                            betsToPlace = Enumerable.Range(1, marketSnap.MarketRunners.Count).ToList();
                        }
                    }


                }
                else if (system.SelectionOption == "Last Trap/SaddleCloth Selection")
                {
                    // Stays 0 unless a winning trap or saddlecloth number is found; 0 means no
                    // runner is matched below.
                    int winningTrapStallNumber = 0;

                    if (system.WaitForTwoInRow)
                    {
                        //if user supplied a winning trap number first time round then we are ready to bet
                        if (WinningTrapStallNumbersDict.Count == 0 && system.FirstTrapWin != null && system.FirstTrapWin > 0)
                        {
                            // With an empty history, the user's first winning trap is stored under
                            // the key "DummyFirstTrap" with the snapshot time. The number stays 0
                            // on this call, so this evaluation matches nothing.
                            WinningTrapStall winningTrapStallItem = new WinningTrapStall { MarketId = "DummyFirstTrap", TrapStall = (int)system.FirstTrapWin, TimeStamp = marketSnap.Updated };
                            WinningTrapStallNumbersDict.AddOrUpdate(winningTrapStallItem.MarketId, winningTrapStallItem, (key, oldValue) => winningTrapStallItem);
                        }
                        else if (WinningTrapStallNumbersDict.Count >= 2)
                        {
                            // The two most recent winners by TimeStamp must agree. For example, 4
                            // and 4 gives 4, while 4 and 2 leaves 0.
                            var values = WinningTrapStallNumbersDict.ToArray().OrderByDescending(x => x.Value.TimeStamp).Select(x => x.Value.TrapStall).Take(2).ToList();
                            if (values[0] == values[1])
                            {
                                winningTrapStallNumber = values[0];
                            }
                        }
                    }
                    else
                    {
                        //if user supplied a winning trap number first time round then we are ready to bet
                        if (WinningTrapStallNumbersDict.Count == 0 && system.FirstTrapWin != null && system.FirstTrapWin > 0)
                        {
                            // Without waiting for two in a row, the user's first trap is used only
                            // while no winner has been recorded.
                            winningTrapStallNumber = (int)system.FirstTrapWin;
                        }
                        else if (WinningTrapStallNumbersDict.Count >= 1)
                        {
                            // The most recently timestamped winner gives the trap or saddlecloth
                            // to back.
                            var lastItem = WinningTrapStallNumbersDict.ToArray().OrderByDescending(x => x.Value.TimeStamp).First();
                            winningTrapStallNumber = lastItem.Value.TrapStall;

                        }
                    }

                    // Runners missing from the catalogue map are skipped. A greyhound matches when
                    // its catalogue SortPriority equals the number, and a horse when its
                    // CLOTH_NUMBER metadata converts to that number. Only the first match is
                    // added, and its position refers to the price-sorted list.
                    if (winningTrapStallNumber > 0)
                    {
                        for (int i = 0; i < marketSnap.MarketRunners.Count; i++)
                        {
                            long selectionId = marketSnap.MarketRunners[i].RunnerId.SelectionId;
                            if (!selectionIdMap.TryGetValue(selectionId, out int rCatalogIndex)) continue;

                            if (marketCatalogue.EventType.Name.Contains("Greyhound"))
                            {
                                //SortPriority is the trap number
                                if (marketCatalogue.Runners[rCatalogIndex].SortPriority != winningTrapStallNumber)
                                    continue;

                                betsToPlace.Add(i + 1);
                                break;
                            }
                            else if (marketCatalogue.EventType.Name.Contains("Horse"))
                            {
                                RunnerDescription runner = marketCatalogue.Runners[rCatalogIndex];
                                if (runner.Metadata.ContainsKey("CLOTH_NUMBER"))
                                {
                                    if (runner.Metadata["CLOTH_NUMBER"] != null && Convert.ToInt32(runner.Metadata["CLOTH_NUMBER"]) == winningTrapStallNumber)
                                    {
                                        betsToPlace.Add(i + 1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (system.SelectionOption == "Multiple Trap/SaddleCloth Selection")
                {
                    // Unlike the last-trap option, every matching runner is added, not just the
                    // first.
                    var multipleTrapStallCheckedItems = system.MultipleTrapStallCheckedItemsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

                    for (int i = 0; i < marketSnap.MarketRunners.Count; i++)
                    {
                        long selectionId = marketSnap.MarketRunners[i].RunnerId.SelectionId;
                        if (!selectionIdMap.TryGetValue(selectionId, out int rCatalogIndex)) continue;

                        if (marketCatalogue.EventType.Name.Contains("Greyhound"))
                        {
                            // The greyhound trap number is read from the runner name before the
                            // first dot. For example, "3. Name" gives 3, and a name without a
                            // numeric prefix is skipped.
                            if (int.TryParse(marketCatalogue.Runners[rCatalogIndex].RunnerName.Split('.')[0], out int trap))
                            {
                                if (multipleTrapStallCheckedItems.Contains(trap))
                                {
                                    betsToPlace.Add(i + 1);
                                }
                            }
                        }
                        else if (marketCatalogue.EventType.Name.Contains("Horse"))
                        {
                            RunnerDescription runner = marketCatalogue.Runners[rCatalogIndex];
                            if (runner.Metadata.ContainsKey("CLOTH_NUMBER"))
                            {
                                if (runner.Metadata["CLOTH_NUMBER"] != null)
                                {
                                    // Convert.ToInt32 parses the metadata string and throws if it
                                    // is not numeric; the exception goes to the outer catch.
                                    int saddleNumber = Convert.ToInt32(runner.Metadata["CLOTH_NUMBER"]);
                                    if (multipleTrapStallCheckedItems.Contains(saddleNumber))
                                    {
                                        betsToPlace.Add(i + 1);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (system.SelectionOption == "Trap/SaddleCloth Sequence")
                {
                    if (!String.IsNullOrEmpty(system.TrapStallSequence))
                    {
                        // A stored index of null starts the sequence at its first entry. The
                        // current entry gives the trap to back, and the next index wraps to 0
                        // after the last entry. For example, "1,4,6" at index 2 backs trap 6, with
                        // next index 0 and next trap 1. An index beyond a shortened list throws
                        // and goes to the catch.
                        var trapStallSequence = system.TrapStallSequence.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                        if (trapStallSequence.Count > 0)
                        {
                            if (system.TrapStallCurrentSequenceIndex == null)
                            {
                                system.TrapStallCurrentSequenceIndex = 0;
                                system.TrapStallCurrentSequence = trapStallSequence.First();

                            }


                            indexToBet = (int)system.TrapStallCurrentSequenceIndex;
                            trapStall = trapStallSequence[indexToBet];
                            nextTrapStall = indexToBet + 1;
                            if (nextTrapStall > trapStallSequence.Count - 1)
                            {
                                nextTrapStall = 0;
                            }
                            indexToBetNext = trapStallSequence[nextTrapStall];



                        }

                        // Matching works as in the last-trap option: trap by SortPriority or
                        // saddlecloth by CLOTH_NUMBER, and only the first match is added.
                        for (int i = 0; i < marketSnap.MarketRunners.Count; i++)
                        {
                            long selectionId = marketSnap.MarketRunners[i].RunnerId.SelectionId;
                            if (!selectionIdMap.TryGetValue(selectionId, out int rCatalogIndex)) continue;

                            if (marketCatalogue.EventType.Name.Contains("Greyhound"))
                            {
                                //SortPriority is the trap number
                                if (marketCatalogue.Runners[rCatalogIndex].SortPriority != trapStall)
                                    continue;

                                betsToPlace.Add(i + 1);
                                break;
                            }
                            else if (marketCatalogue.EventType.Name.Contains("Horse"))
                            {
                                RunnerDescription runner = marketCatalogue.Runners[rCatalogIndex];
                                if (runner.Metadata.ContainsKey("CLOTH_NUMBER"))
                                {
                                    if (runner.Metadata["CLOTH_NUMBER"] != null && Convert.ToInt32(runner.Metadata["CLOTH_NUMBER"]) == trapStall)
                                    {
                                        betsToPlace.Add(i + 1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }



                else if (system.SelectionOption == "Favourite Sequence" && !String.IsNullOrEmpty(system.FavouriteSequence))
                {
                    // This branch runs only when FavouriteSequence is non-empty. It cycles through
                    // favourite ranks the same way the trap sequence does. For example, "1,2" at
                    // index 1 backs the second favourite and wraps back to index 0 for next time.
                    var favouriteSequence = system.FavouriteSequence.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    if (favouriteSequence.Count > 0)
                    {
                        if (system.FavouriteCurrentSequenceIndex == null)
                        {
                            system.FavouriteCurrentSequenceIndex = 0;
                            system.FavouriteCurrentSequence = favouriteSequence.First();

                        }

                        favouriteIndexSequence = (int)system.FavouriteCurrentSequenceIndex;
                        favouriteToBet = favouriteSequence[favouriteIndexSequence];
                        favouriteIndexNext = favouriteIndexSequence + 1;
                        if (favouriteIndexNext > favouriteSequence.Count - 1)
                        {
                            favouriteIndexNext = 0;
                        }
                        favouriteToBetNext = favouriteSequence[favouriteIndexNext];
                    }

                    // The rank is used as a position in the price-sorted runner list.
                    betsToPlace.Add(favouriteToBet);
                }




                #endregion

                // Each counter counts the candidates that pass one filter. The counts are compared
                // with MinNumberofBets after the loop, not per bet.
                int minMaxOddsCount = 0;
                int minMaxPercentMoneyCount = 0;
                int dontBetResevesCount = 0;
                int maxBackLayPriceRatioCount = 0;
                StringBuilder runnersSelected = new StringBuilder();

                // Starts true and becomes false when a starting-price bet's calculated loss is
                // under the minimum. sumOfBookOfSelectionPercentages adds up the implied
                // percentages of every candidate that reaches the book step.
                bool lessThanMaxBSP = true;
                double sumOfBookOfSelectionPercentages = 0;


                foreach (var runnerNum in betsToPlace)
                {


                    // A position beyond the runner count ends the loop, so any positions after it
                    // in the list are not examined either.
                    if (marketSnap.MarketRunners.Count < runnerNum)
                    {
                        break;
                    }

                    int index = runnerNum - 1;
                    long selectionId = marketSnap.MarketRunners[index].RunnerId.SelectionId;

                    // A runner the catalogue lacks triggers a catalogue refetch for this market
                    // through BettingURLUK. The runner is skipped on this evaluation.
                    if (!selectionIdMap.TryGetValue(selectionId, out int rCatalogIndex))
                    {
                        // we need to get the market catalogue again as it does not have the selection (e.g due to reduction)
                        var MarketIds = new HashSet<string>();
                        MarketIds.Add(marketSnap.MarketId);

                        var bettingURL = BettingURLUK;

                        GetlistMarketCatalogue(bettingURL, MarketIds, true);
                        continue;
                    }

                    // Non-active runners are skipped, with a null status treated as Active.
                    // RunnersCurrentlySelected is filled before the rank filters and bet
                    // conditions, so it can include runners that never become bets.
                    if ((marketSnap.MarketRunners[index].Definition.Status ?? RunnerDefinition.StatusEnum.Active) != RunnerDefinition.StatusEnum.Active) continue;
                    betLogic.RunnersCurrentlySelected.Add(selectionId);
                    // Because the list is in price order, the first runner that actually becomes a
                    // bet is the only one for 1st Selection.
                    if (system.SelectionOption == "1st Selection" && betLogic.BetsToPlaceList.Count > 0) break;
                    // For these options, the price-rank include and exclude lists act as a second
                    // filter on runners that have a rank. For example, traps 2 and 5 at price
                    // ranks 1 and 4, with favourites "1,2,3", keep only trap 2.
                    if (system.SelectionOption == "Manual Selection" || system.SelectionOption == "Trap/SaddleCloth Sequence" || system.SelectionOption == "Multiple Trap/SaddleCloth Selection" || system.SelectionOption == "Last Trap/SaddleCloth Selection")
                    {
                        //if selection number exists then apply selection filer, else pass through
                        if (selectionNumberMap.TryGetValue(selectionId, out int selectionMapNumber))
                        {
                            if (favsCheckedItems.Count > 0)
                            {
                                if (!favsCheckedItems.Contains(selectionMapNumber)) continue;
                            }

                            if (excFavsCheckedItems.Count > 0)
                            {
                                if (excFavsCheckedItems.Contains(selectionMapNumber)) continue;

                            }
                        }
                    }

                    #region Filter Odds


                    // These hold the top of the back and lay ladders, from the display ladder when
                    // VirtualPrices is set. Each is 0 when its ladder is empty.
                    double bestOddNotVirtual = 0;
                    double bestOddLayNotVirtual = 0;
                    if (marketSnap.VirtualPrices)
                    {
                        if (marketSnap.MarketRunners[index].Prices.BestDisplayAvailableToBack.Count > 0)
                        {
                            bestOddNotVirtual = marketSnap.MarketRunners[index].Prices.BestDisplayAvailableToBack[0].Price;
                        }
                        if (marketSnap.MarketRunners[index].Prices.BestDisplayAvailableToLay.Count > 0)
                        {
                            bestOddLayNotVirtual = marketSnap.MarketRunners[index].Prices.BestDisplayAvailableToLay[0].Price;
                        }
                    }
                    else
                    {
                        if (marketSnap.MarketRunners[index].Prices.BestAvailableToBack.Count > 0)
                        {
                            bestOddNotVirtual = marketSnap.MarketRunners[index].Prices.BestAvailableToBack[0].Price;
                        }

                        if (marketSnap.MarketRunners[index].Prices.BestAvailableToLay.Count > 0)
                        {
                            bestOddLayNotVirtual = marketSnap.MarketRunners[index].Prices.BestAvailableToLay[0].Price;
                        }

                    }

                    double bestOddLayVirtual = marketSnap.MarketRunners[index].Prices.LastTradedPrice;

                    double odds = 0;

                    // An unrecognised PriceBasis leaves odds at 0, which fails the odds range
                    // because odds must be positive.
                    switch (system.PriceBasis)
                    {
                        case "Back":
                            odds = bestOddNotVirtual;
                            break;
                        case "Lay":
                            odds = bestOddLayNotVirtual;
                            break;
                            case "LastPriceTraded":
                                odds= bestOddLayVirtual;
                            break;
                    }
                    

                    // The range is inclusive. For example, odds 5.0 with min 2 and max 10 passes.
                    bool minMaxOddsMet = odds > 0 && odds >= system.MinOdds && odds <= system.MaxOdds;

                    if (minMaxOddsMet) minMaxOddsCount++;

                    #endregion

                    #region No Reserves at TAB

                    // A runner is a reserve when its name contains "(res)" or its jockey name
                    // contains "reserve", compared in lower case. Reserves are not removed from
                    // the bet list here; only the non-reserve count changes.
                    if (system.SkipReserves)
                    {
                        var runner = marketCatalogue.Runners[rCatalogIndex];
                        string runnernameLower = runner.RunnerName.ToLower();
                        string jockeyNameLower = "";
                        if (runner.Metadata != null && runner.Metadata.ContainsKey("JOCKEY_NAME"))
                        {
                            jockeyNameLower = runner.Metadata["JOCKEY_NAME"]?.ToLower() ?? "";
                        }

                        if (!(runnernameLower.Contains("(res)") || jockeyNameLower.Contains("reserve")))
                        {
                            dontBetResevesCount++;
                        }
                    }


                    #endregion

                    #region MaxBackLayPriceRatio


                    if (bestOddNotVirtual > 0)
                    {
                        // The spread is (lay - back) / back * 100. For example, back 4.0 and lay
                        // 4.2 give 5, which counts when MaxBackLayPriceRatio is 10. An empty lay
                        // ladder gives lay 0 and a negative spread.
                        if (((bestOddLayNotVirtual - bestOddNotVirtual) / bestOddNotVirtual) * 100 <= system.MaxBackLayPriceRatio)
                        {
                            maxBackLayPriceRatioCount++;
                        }

                    }

                    #endregion

                    #region PercentMoney

                    // Both bounds are inclusive, and the runner's PercentageMoney is compared as
                    // it stands.
                    bool minMaxPercentMoney = marketSnap.MarketRunners[index].PercentageMoney >= system.MinPercentMoney && marketSnap.MarketRunners[index].PercentageMoney <= system.MaxPercentMoney;

                    if (minMaxPercentMoney) minMaxPercentMoneyCount++;

                    #endregion

                    #region Books

                    #region Check Book of Selections

                    if (odds > 0)
                    {
                        // Adds the implied percentage 100 / odds. For example, odds 2.0 and 4.0
                        // add 50 and 25, giving 75, which is checked against MaxBookOfSelections
                        // after the loop.
                        sumOfBookOfSelectionPercentages += 100 * (1 / odds);
                    }

                    #endregion

                    #endregion

                    // At most MaxNumberOfBets bets are built. Later candidates still add to the
                    // counters and the book sum above.
                    if (betLogic.BetsToPlaceList.Count < system.MaxNumberOfBets)
                    {
                        IPriceIncrements betfairPriceIncrements = new BetfairPriceIncrements();

                        BetToPlace betToPlace = new BetToPlace();

                        betToPlace.Side = system.BetType == "Lay" ? Side.LAY : Side.BACK;
                        if (system.IncludeCommission)
                        {
                            betToPlace.Commission = system.LiveCommission;
                            // ausTax is divided by 100 to turn a percentage into a fraction; for
                            // example, 10 becomes 0.1.
                            betToPlace.AusTax = ausTax / 100;
                        }

                        // A bet persists into in-play only when the market turns in play and
                        // KeepInplay is set; otherwise it lapses.
                        if (marketCatalogue.Description.IsTurnInPlayEnabled)
                        {
                            betToPlace.PersistenceType = system.KeepInplay ? PersistenceType.PERSIST : PersistenceType.LAPSE;
                        }
                        else
                        {
                            betToPlace.PersistenceType = PersistenceType.LAPSE;
                        }

                        betToPlace.SelectionId = selectionId;
                        betToPlace.MarketId = marketSnap.MarketId;
                        betToPlace.SystemName = system.SystemName;
                        // The system name, market id and selection id are joined.
                        // BetNotAllowedAlertDict uses this key so the same bet is not alerted
                        // twice.
                        betToPlace.SystemUniqueId = system.SystemName + marketSnap.MarketId + selectionId.ToString();

                        // Otherwise the price is the chosen odds moved by TickOffset ticks on the
                        // price ladder.
                        if (system.FixedPriceBetEnabled)
                        {
                            betToPlace.Price = system.FixedPriceBet;
                        }
                        else
                        {
                            betToPlace.Price = betfairPriceIncrements.TickOffset(odds, system.TickOffset); // Apply price offset to match betfair order price
                        }


                        if (system.StakingPlan != null)
                        {
                            if (system.StakingPlan.StakingProgress != null)
                            {
                                // Sizing happens only when a staking plan with progress exists;
                                // otherwise Size keeps its default. The starting-price route needs
                                // a BSP market, BetonBSP, and both best prices above 1.
                                if (marketCatalogue.Description.IsBspMarket && system.BetonBSP && bestOddLayNotVirtual > 1 && bestOddNotVirtual > 1)
                                {
                                    betToPlace.OrderType = OrderType.LIMIT_ON_CLOSE;

                                    if (betToPlace.Side == Side.LAY)
                                    {
                                        // For a lay on close, the order price becomes MaxOdds and
                                        // the current best lay is kept in Price_LIMIT_ON_CLOSE.
                                        // The bet is sized alone through CalcBet.
                                        betToPlace.Price = system.MaxOdds;
                                        betToPlace.Price_LIMIT_ON_CLOSE = bestOddLayNotVirtual;

                                        List<BetToPlace> betsToPlaceLOCCalc = new List<BetToPlace>() { betToPlace };
                                        var betCalcs = system.StakingPlan.CalcBet(betsToPlaceLOCCalc);
                                        if (betCalcs.Count > 0)
                                        {
                                            betToPlace.Size = betCalcs.First().TotalSize;
                                            // IfLose above -MinBSPLiability means the possible
                                            // loss is smaller than the minimum starting-price
                                            // liability. For example, with a minimum of 10, IfLose
                                            // -8 fails. An empty result also fails.
                                            if (betCalcs.First().IfLose > -MinBSPLiability) // min liability required to bet on BSP
                                            {
                                                lessThanMaxBSP = false;
                                            }
                                        }
                                        else
                                        {
                                            lessThanMaxBSP = false;
                                        }
                                    }
                                    else
                                    {
                                        // For a back on close, the order price becomes MinOdds,
                                        // the current best back is stored, and the bet is sized
                                        // alone.
                                        betToPlace.Price = system.MinOdds;
                                        betToPlace.Price_LIMIT_ON_CLOSE = bestOddNotVirtual;


                                        List<BetToPlace> betsToPlaceLOCCalc = new List<BetToPlace>() { betToPlace };
                                        var betCalcs = system.StakingPlan.CalcBet(betsToPlaceLOCCalc);
                                        if (betCalcs.Count > 0)
                                        {
                                            betToPlace.Size = betCalcs.First().TotalSize;
                                            // With MinBetSize 2, an IfLose of -1.5 fails, which
                                            // clears the BSP liability condition.
                                            if (betCalcs.First().IfLose > -MinBetSize)
                                            {
                                                lessThanMaxBSP = false;
                                            }
                                        }
                                        else
                                        {
                                            lessThanMaxBSP = false;
                                        }


                                    }

                                }
                                else
                                {
                                    // This is an ordinary limit order. If CalcBet returns nothing,
                                    // Size keeps its default.
                                    List<BetToPlace> betsToPlaceLOCCalc = new List<BetToPlace>() { betToPlace };
                                    var betCalcs = system.StakingPlan.CalcBet(betsToPlaceLOCCalc);
                                    if (betCalcs.Count > 0)
                                    {
                                        betToPlace.Size = betCalcs.First().TotalSize;
                                    }
                                    betToPlace.OrderType = OrderType.LIMIT;
                                }

                            }
                        }

                        // A bet is added only when the market has a potential-selections entry and
                        // the country, event type, market type, odds and money-percentage checks
                        // all pass. The reserve and spread filters only affect the counters.
                        if (potentialSelectionsDict.TryGetValue(marketSnap.MarketId, out PotentialSelections potentialSelections))
                        {
                            if (betLogic.SysCond.CountryMatch && betLogic.SysCond.EventTypeMatch && betLogic.SysCond.MarketTypeMatch && minMaxOddsMet && minMaxPercentMoney)
                            {
                                betLogic.BetsToPlaceList.Add(betToPlace);

                                if (runnersSelected.Length > 0)
                                {
                                    runnersSelected.Append(", " + marketCatalogue.Runners[rCatalogIndex].RunnerName);
                                }
                                else
                                {
                                    runnersSelected.Append(marketCatalogue.Runners[rCatalogIndex].RunnerName);
                                }

                                // Records the selection under this system's short display name in
                                // the market's potential selections, keyed by
                                // SelectionInSystem.Key.
                                SelectionInSystem selectionInSystem = new SelectionInSystem { SelectionId = betToPlace.SelectionId, SystemName = system.SystemDisplayNameShort.Trim() };
                                potentialSelections.SelectionDict.AddOrUpdate(selectionInSystem.Key, selectionInSystem, (key, oldValue) => selectionInSystem);
                            }


                        }


                    }


                }

                #region Check Staking 



                List<BetToPlace> betsToPlacebackup = new List<BetToPlace>();
                // This block runs only when a staking plan with progress exists and StopAllBets is
                // off.
                if (stopAllBetsPlaced == false)
                {
                    // ToList copies the list but not the BetToPlace objects, so the size updates
                    // below also change the bets in BetsToPlaceList.
                    betsToPlacebackup = betLogic.BetsToPlaceList.ToList();

                    if (betLogic.BetsToPlaceList.Count > 1)
                    {
                        // Several bets are sized together in one CalcBet call. Sizes are copied
                        // back by position, up to the shorter of the two lists.
                        var betCalcs = system.StakingPlan.CalcBet(betLogic.BetsToPlaceList);

                        for (int i = 0, len = Math.Min(betCalcs.Count, betsToPlacebackup.Count); i < len; i++)
                        {
                            betsToPlacebackup[i].Size = betCalcs[i].TotalSize;
                        }

                        // This message means the combined stake fell below MinBetSizeOverride, so
                        // the condition fails. If every calculated size is 0 or less, the dutch
                        // target is also marked impossible.
                        if (betCalcs.Count > 0 && betCalcs.First().BetCalcInfo == string.Format("Minimum Stake less than {0}", MinBetSizeOverride))
                        {
                            betLogic.SysCond.StakeBelowMin = false;
                            if (betCalcs.Max(x => x.TotalSize) <= 0)
                            {
                                betLogic.SysCond.DutchBetImpossibleTarget = true;
                            }
                        }
                        else
                        {
                            betLogic.SysCond.StakeBelowMin = true;
                        }

                    }
                    else if (betLogic.BetsToPlaceList.Count > 0)
                    {
                        // A single bet passes when its size is at least MinBetSizeOverride. For
                        // example, an override of 2 with a size of 1.5 fails.
                        betLogic.SysCond.StakeBelowMin = betLogic.BetsToPlaceList.First().Size >= MinBetSizeOverride;

                    }
                    else
                    {
                        // With no bets, the stake condition passes.
                        betLogic.SysCond.StakeBelowMin = true;
                    }
                }
                #endregion

                #region Minuimum Number Of Bets
                // The default bet is the largest-sized bet, taking the first on ties. It stays a
                // blank BetToPlace when there are no bets or staking was skipped. NextStakeInfo
                // stores it below.
                BetToPlace defaultBet = new BetToPlace();
                if (betLogic.BetsToPlaceList.Count > 0)
                {
                    if(betsToPlacebackup.Count>0)
                    {
                         //Bet with highest size
                    var defaultBet1 = betsToPlacebackup
    .Where(x => x.Size == betsToPlacebackup.Max(y => y.Size))
    .FirstOrDefault();
                        if(defaultBet1!=null)
                        {
                            defaultBet = defaultBet1;
                        }


                    }
                    
                }

                betLogic.SysCond.BSPLiability = lessThanMaxBSP;

                //minNumberofBets condition must come after Betslip is popuated
                if (system.MinNumberofBets < 1)
                {
                    // With MinNumberofBets below 1, a single passing candidate is enough. When
                    // SkipReserves is off, the reserves check passes regardless of the count.
                    betLogic.SysCond.MinMaxOdds = minMaxOddsCount > 0;
                    betLogic.SysCond.DontBetOnReserves = system.SkipReserves == false || dontBetResevesCount > 0;
                    betLogic.SysCond.MaxBackLayPriceRatio = maxBackLayPriceRatioCount > 0;
                    betLogic.SysCond.MinMaxPercentMoney = minMaxPercentMoneyCount > 0;
                }
                else
                {
                    // Otherwise each count must reach MinNumberofBets. For example, a minimum of 2
                    // with one runner in the odds range fails MinMaxOdds.
                    betLogic.SysCond.MinMaxOdds = minMaxOddsCount >= system.MinNumberofBets;
                    betLogic.SysCond.DontBetOnReserves = system.SkipReserves == false || dontBetResevesCount >= system.MinNumberofBets;
                    betLogic.SysCond.MaxBackLayPriceRatio = maxBackLayPriceRatioCount >= system.MinNumberofBets;
                    betLogic.SysCond.MinMaxPercentMoney = minMaxPercentMoneyCount >= system.MinNumberofBets;
                }
                betLogic.SysCond.MinNumberofBets = betLogic.BetsToPlaceList.Count >= system.MinNumberofBets;
                #endregion

                #region Unsettled Bets

                int unsettledBetsMatchingSystem = 0;
                int unsettledBetsMatchingSystemMarket = 0;
                // Counts unsettled bets for this system and, separately, for this market across
                // all systems. With expiry on, only bets placed within the last
                // ExpireUnsettledBetsTime seconds count.
                if (ExpireUnsettledBetsEnabled)
                {
                    var expireCutoff = DateTime.UtcNow.AddSeconds(-ExpireUnsettledBetsTime);
                    unsettledBetsMatchingSystem = BetsNotSettledDict.ToArray().Where(x => x.Value.SystemName == system.SystemName && x.Value.TimePlaced > expireCutoff).Select(x => x.Value.MarketId).Count();
                    unsettledBetsMatchingSystemMarket = BetsNotSettledDict.ToArray().Where(x => x.Value.MarketId.Equals(marketSnap.MarketId) && x.Value.TimePlaced > expireCutoff).Select(x => x.Value.MarketId).Count();
                }
                else
                {
                    unsettledBetsMatchingSystem = BetsNotSettledDict.ToArray().Where(x => x.Value.SystemName == system.SystemName).Select(x => x.Value.MarketId).Count();
                    unsettledBetsMatchingSystemMarket = BetsNotSettledDict.ToArray().Where(x => x.Value.MarketId.Equals(marketSnap.MarketId)).Select(x => x.Value.MarketId).Count();
                }

                #endregion
                #region Check Unsettled Bets

                // A value of -1 turns off the per-market limit. Both limits are inclusive; for
                // example, UnsettledBetsAllowed 1 still passes with one unsettled bet.
                if (system.UnsettledBetsAnySystem == -1)
                {
                    betLogic.SysCond.UnsettledBetsAllowed = unsettledBetsMatchingSystem <= system.UnsettledBetsAllowed ? true : false;
                }
                else
                {
                    betLogic.SysCond.UnsettledBetsAllowed = (unsettledBetsMatchingSystem <= system.UnsettledBetsAllowed && unsettledBetsMatchingSystemMarket <= system.UnsettledBetsAnySystem) ? true : false;
                }

                #endregion

                #region Check Book of Selections

                betLogic.SysCond.MaxBookOfSelections = sumOfBookOfSelectionPercentages <= system.MaxBookOfSelections;

                #endregion

                betLogic.SysCond.MarketId = marketSnap.MarketId;
                betLogic.SysCond.EventName = marketCatalogue.Event.Name;
                betLogic.SysCond.MarketName = marketCatalogue.MarketName;
                betLogic.SysCond.System = system.SystemName;
                betLogic.SysCond.SystemIndex = system.SystemIndex;
                betLogic.SysCond.SystemDisplayName = system.SystemDisplayNameShort.Trim();

                // The returned liability is negated before the comparison. For example, -30
                // against MaxStakeLiability 50 gives 30 < 50, which passes.
                var liability = CalculateLiabilityofPotentialBets(betLogic.BetsToPlaceList);
                string betInfo = "";
                foreach (var bet in betLogic.BetsToPlaceList)
                {
                    betInfo += string.Format(", P: {0} S: {1} Si: {2} L: {3}", bet.Price, bet.Size, bet.Size, bet.Liability);

                }


                betLogic.SysCond.LiabilityTotal = -liability < system.MaxStakeLiability;
                betLogic.SysCond.Runners = runnersSelected.ToString();

                #endregion

                // These stop conditions are set only when staking stats exist; otherwise they keep
                // their defaults.
                if (system.StakingPlan != null && system.StakingPlan.StakingProgress != null && system.StakingPlan.StakingProgress.StakingStats != null)
                {
                    var balance = system.StakingPlan.StakingProgress.StakingStats.Balance;
                    if (system.TrailingStop)
                    {
                        // With a trailing stop, the fall from the peak balance is compared. For
                        // example, BalanceMax 120 and Balance 100 give 20, which passes a
                        // LossAmount of 25.
                        var diff = system.StakingPlan.StakingProgress.StakingStats.BalanceMax - system.StakingPlan.StakingProgress.StakingStats.Balance;
                        betLogic.SysCond.LossAmount = diff < system.LossAmount;
                    }
                    else
                    {
                        // Otherwise cumulative profit must stay above minus LossAmount. For
                        // example, PLCum -20 passes a LossAmount of 25.
                        betLogic.SysCond.LossAmount = system.StakingPlan.StakingProgress.StakingStats.PLCum > -system.LossAmount;
                    }

                    // Each limit below is strict, so reaching ProfitAmount, MaxLosers, MaxWinners
                    // or a consecutive limit fails its condition.
                    betLogic.SysCond.ProfitAmount = system.StakingPlan.StakingProgress.StakingStats.PLCum < system.ProfitAmount;
                    betLogic.SysCond.MaxLosers = system.StakingPlan.StakingProgress.StakingStats.Losses < system.MaxLosers;
                    betLogic.SysCond.MaxWinners = system.StakingPlan.StakingProgress.StakingStats.Wins < system.MaxWinners;
                    betLogic.SysCond.ConsecLosers = system.StakingPlan.StakingProgress.StakingStats.LossesConsec < system.ConsecutiveLosers;
                    betLogic.SysCond.ConsecWinners = system.StakingPlan.StakingProgress.StakingStats.WinsConsec < system.ConsecutiveWinners;
                }



                #region Target / Bank Increase

                TargetBalance targetBalance;
                // A TargetBalance is created once per system name. Its fields are filled only
                // while null, so they keep their first values for the rest of the session.
                if (!TargetBalanceDict.TryGetValue(system.SystemName, out targetBalance))
                {
                    targetBalance = new TargetBalance();
                    TargetBalanceDict.AddOrUpdate(system.SystemName, targetBalance, (key, oldValue) => targetBalance);
                }
                if (IsBettingLive)
                {
                    if (targetBalance.SessionStartingBalance == null)
                    {
                        targetBalance.SessionStartingBalance = Math.Round(this.User.TotalBalance, 2);
                    }
                    if (targetBalance.TargetBalanceAmount == null)
                    {
                        targetBalance.TargetBalanceAmount = Math.Round(system.BankIncrease, 2);
                    }
                    if (targetBalance.TargetBalancePerc == null)
                    {
                        // The percentage target is the starting balance plus that percentage of
                        // it. For example, 500 with 10 gives 550; with no percentage the target
                        // stays null.
                        targetBalance.TargetBalancePerc = system.BankPercIncrease > 0 ? Math.Round((double)((double)targetBalance.SessionStartingBalance + Math.Abs((double)targetBalance.SessionStartingBalance * ((double)system.BankPercIncrease / 100))), 2) : (double?)null;
                    }


                    // An amount below 0.00001 counts as unset. The amount is compared directly
                    // with the balance, so it acts as a balance level. Betting continues while the
                    // balance is below every set target; with neither set, the condition passes.
                    if (targetBalance.TargetBalanceAmount < 0.00001 && targetBalance.TargetBalancePerc == null)
                    {
                        betLogic.SysCond.BankIncrease = true;
                    }
                    else if (targetBalance.TargetBalanceAmount < 0.00001)
                    {
                        betLogic.SysCond.BankIncrease = this.User.TotalBalance < targetBalance.TargetBalancePerc;
                    }
                    else if (targetBalance.TargetBalancePerc == null)
                    {
                        betLogic.SysCond.BankIncrease = this.User.TotalBalance < targetBalance.TargetBalanceAmount;
                    }
                    else
                    {
                        betLogic.SysCond.BankIncrease = this.User.TotalBalance < targetBalance.TargetBalanceAmount && this.User.TotalBalance < targetBalance.TargetBalancePerc;
                    }



                }
                else
                {
                    // For paper betting, the cumulative profit of every system in
                    // SystemSettingsDict is added to the account balance before the same target
                    // checks.
                    double totalSP = 0;
                    var paperBets = SystemSettingsDict.ToArray().Select(x => x.Value).ToList();

                    foreach (var item in paperBets)
                    {
                        if (item.StakingPlan != null && item.StakingPlan.StakingProgress != null && item.StakingPlan.StakingProgress.StakingStats != null)
                            totalSP += item.StakingPlan.StakingProgress.StakingStats.PLCum;
                    }
                    if (targetBalance.SessionStartingBalance == null)
                    {
                        targetBalance.SessionStartingBalance = Math.Round(this.User.TotalBalance + totalSP, 2);
                    }
                    if (targetBalance.TargetBalanceAmount == null)
                    {
                        targetBalance.TargetBalanceAmount = Math.Round(system.BankIncrease, 2);
                    }
                    if (targetBalance.TargetBalancePerc == null)
                    {
                        targetBalance.TargetBalancePerc = system.BankPercIncrease > 0 ? Math.Round((double)((double)targetBalance.SessionStartingBalance + Math.Abs((double)targetBalance.SessionStartingBalance * ((double)system.BankPercIncrease / 100))), 2) : (double?)null;
                    }



                    if (targetBalance.TargetBalanceAmount < 0.00001 && targetBalance.TargetBalancePerc == null)
                    {
                        betLogic.SysCond.BankIncrease = true;
                    }
                    else if (targetBalance.TargetBalanceAmount < 0.00001)
                    {
                        betLogic.SysCond.BankIncrease = this.User.TotalBalance + totalSP < targetBalance.TargetBalancePerc;
                    }
                    else if (targetBalance.TargetBalancePerc == null)
                    {
                        betLogic.SysCond.BankIncrease = this.User.TotalBalance + totalSP < targetBalance.TargetBalanceAmount;
                    }
                    else
                    {
                        betLogic.SysCond.BankIncrease = (this.User.TotalBalance + totalSP < targetBalance.TargetBalanceAmount) && (this.User.TotalBalance + totalSP < targetBalance.TargetBalancePerc);
                    }

                }
                #endregion


                // Here we check the extra scenario conditions
                if (system.ExtraScenariosFilter.Length == 0)
                {
                    // An empty filter passes. Otherwise ExtraScenariosConditionMet decides, using
                    // the minimum and maximum record counts.
                    betLogic.SysCond.ExtraScenarios = true;
                }
                else
                {


                    betLogic.SysCond.ExtraScenarios = ExtraScenariosConditionMet(marketSnap, system.ExtraScenariosFilter, system.ExtraScenariosRecordsMin, system.ExtraScenariosRecordsMax);

                }

                if (system.ExtraScenarios2Filter.Length == 0)
                {
                    betLogic.SysCond.ExtraScenarios2 = true;
                }
                else
                {

                    // Every bet's selection must be in the set CalculateExtraScenarios2 returns.
                    // With no bets, the condition passes.
                    var likelyToWinIds = CalculateExtraScenarios2(marketSnap, marketCatalogue, system.ExtraScenarios2Filter);
                    betLogic.SysCond.ExtraScenarios2 = true;
                    foreach (var betToPlace in betLogic.BetsToPlaceList)
                    {
                        if (!likelyToWinIds.Contains(betToPlace.SelectionId))
                        {
                            betLogic.SysCond.ExtraScenarios2 = false;
                            break;
                        }
                    }

                }
                // Stores this system's conditions for the market under SysCond.UniqueId, replacing
                // any earlier entry.
                ConditionsDict.AddOrUpdate(betLogic.SysCond.UniqueId, betLogic.SysCond, (key, oldValue) => betLogic.SysCond);

                // Only a market with no existing bet for this system, that is selected and whose
                // window has not elapsed, can become the system's next stake.
                if (betLogic.SysCond.NoExisitingBetsforSystem && betLogic.SysCond.MarketSelected && !betLogic.SysCond.BetTimeWindowElapsed)
                {
                    NextStakeInfo nextStakeInfoPrev;
                    if (NextStakeInfoDict.TryGetValue(system.SystemName, out nextStakeInfoPrev))
                    {
                        // The stored market is replaced when this market starts no later than it,
                        // or when the stored start has already passed. For example, stored 14:30
                        // and this market 14:10 replaces it.
                        if (marketCatalogue.ActualMarketStartTime <= nextStakeInfoPrev.MarketStartTime || nextStakeInfoPrev.MarketStartTime < DateTime.UtcNow)
                        {



                            NextStakeInfo newNextStakeInfo = new NextStakeInfo
                            {
                                SystemName = system.SystemName,
                                MarketId = marketSnap.MarketId,
                                MarketStartTime = marketCatalogue.ActualMarketStartTime,
                                BetToPlace = defaultBet
                            };
                            NextStakeInfoDict.AddOrUpdate(system.SystemName, newNextStakeInfo, (key, oldValue) => newNextStakeInfo);
                        }
                    }
                    else
                    {
                        NextStakeInfo newNextStakeInfo = new NextStakeInfo
                        {
                            SystemName = system.SystemName,
                            MarketId = marketSnap.MarketId,
                            MarketStartTime = marketCatalogue.ActualMarketStartTime,
                            BetToPlace = defaultBet
                        };
                        NextStakeInfoDict.AddOrUpdate(system.SystemName, newNextStakeInfo, (key, oldValue) => newNextStakeInfo);
                    }

                }

                #region Check Bet Allowed

                bool allAllowed = true;
                Dictionary<string, BetToPlace> betsNotAllowedToAlert = new Dictionary<string, BetToPlace>();
                foreach (var bet in betLogic.BetsToPlaceList)
                {

                    // Bet permission is looked up by price and size; with no entry the bet is
                    // allowed.
                    var key = GetBetAllowedDictionaryKey(bet.Price, bet.Size);
                    var betallowed = BetAllowedState.Allowed;
                    if (_betfairBetAllowedDictionary.TryGetValue(key, out BetAllowedInfo allowedBetsState))
                    {
                        betallowed = allowedBetsState.BetAllowed;
                        // A lay bet flagged BelowMin is checked again against the live best lay,
                        // or 1000 when there is none. For example, with BelowMinLAYPriceOffset 5,
                        // a live lay of 4.2 blocks the bet.
                        if (betallowed == BetAllowedState.Allowed && bet.Side == Side.LAY && bet.BelowMin)
                        {
                            //Get Live price
                            var marketRunner = marketSnap.MarketRunners.Where(x => x.RunnerId.SelectionId == bet.SelectionId).FirstOrDefault();
                            double betFairBSPLIABILITYLIMITCurrentPrice = 1000;
                            if (marketRunner != null)
                            {
                                if (marketSnap.VirtualPrices)
                                {
                                    if (marketRunner.Prices.BestDisplayAvailableToLay.Count > 0)
                                    {
                                        betFairBSPLIABILITYLIMITCurrentPrice = marketRunner.Prices.BestDisplayAvailableToLay[0].Price;
                                    }

                                }
                                else
                                {
                                    if (marketRunner.Prices.BestAvailableToLay.Count > 0)
                                    {
                                        betFairBSPLIABILITYLIMITCurrentPrice = marketRunner.Prices.BestAvailableToLay[0].Price;
                                    }

                                }
                            }

                            bet.CurrentLivePrice = (decimal)betFairBSPLIABILITYLIMITCurrentPrice;
                            if (bet.CurrentLivePrice < allowedBetsState.BelowMinLAYPriceOffset)
                            {
                                betallowed = BetAllowedState.Blocked;
                            }



                        }
                    }


                    // Fills in the runner name from the catalogue for the log line and alert
                    // event.
                    if (MarketCatalogueDict.TryGetValue(bet.MarketId, out MarketCatalogue betMarketCatalogue))
                    {

                        var runner = betMarketCatalogue.Runners.Where(x => x.SelectionId == bet.SelectionId).FirstOrDefault();
                        if (runner != null)
                        {
                            bet.RunnerName = runner.RunnerName;
                        }
                    }

                    // Only the first blocked bet in the list is recorded. It is skipped when its
                    // SystemUniqueId is already in BetNotAllowedAlertDict.
                    if (allAllowed && betallowed == BetAllowedState.Blocked)
                    {
                        allAllowed = false;

                        //add in bets not allowed so that here are no dupliocates from multiple bets where adding to allowedBets file
                        string betNotAllowdUniqueFileKey = bet.SystemUniqueId;
                        if (!BetNotAllowedAlertDict.TryGetValue(betNotAllowdUniqueFileKey, out marketIdbetPlaced))
                        {
                            betsNotAllowedToAlert.Add(betNotAllowdUniqueFileKey, bet);
                        }

                    }
                }
                betLogic.SysCond.AllBetsAllowed = allAllowed;


                // Alerts are sent only when TriggerAllBetsAllowedAlert is set. Each key is stored
                // so later evaluations do not repeat it. The bet is then logged and
                // BetNotAllowedAlertEvent is raised with it.
                if (!allAllowed && betLogic.SysCond.TriggerAllBetsAllowedAlert && betsNotAllowedToAlert.Count > 0)
                {
                    foreach (var bet in betsNotAllowedToAlert)
                    {
                        BetNotAllowedAlertDict.AddOrUpdate(bet.Key, bet.Key, (k, oldValue) => bet.Key);
                        NLog.Log(LogLevel.Info, string.Format("CalcBetLogic: Bet not allowed. Bet cannot be placed for Runner: {0} Market: {1} Side: {2} Price: {3} Size: {4}", bet.Value.RunnerName, bet.Value.MarketId, bet.Value.Side, bet.Value.Price, bet.Value.Size), "Logs");
                        BetNotAllowedAlertEvent?.Invoke(this, bet.Value);
                    }
                }

                #region Trap Stall Sequence reset


                // The sequence moves on only when betting is active, all conditions are met and
                // every bet is allowed. For example, "1,4,6" at index 2 moves to index 0, trap 1.
                if (indexToBet > -1)// Trap Stall Sequence Betting Option
                {

                    if ((IsBettingActive && betLogic.SysCond.AllConditionsMet && allAllowed))
                    {
                        system.TrapStallCurrentSequence = indexToBetNext;
                        system.TrapStallCurrentSequenceIndex = nextTrapStall; ;
                    }
                }

                #endregion

                #region Favourite Sequence reset


                // The favourite sequence advances under the same conditions, storing the next rank
                // and its wrapped index.
                if (favouriteIndexSequence > -1)// Favourite Sequence Betting Option
                {

                    if ((IsBettingActive && betLogic.SysCond.AllConditionsMet && allAllowed))
                    {
                        system.FavouriteCurrentSequence = favouriteToBetNext;
                        system.FavouriteCurrentSequenceIndex = favouriteIndexNext; ;
                    }
                }
                #endregion

                #endregion
            }
            catch (Exception ex)
            {
                // The exception is logged; the partly filled BetLogic is still returned below.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }

            return betLogic;


        }
        #endregion
    }
}
