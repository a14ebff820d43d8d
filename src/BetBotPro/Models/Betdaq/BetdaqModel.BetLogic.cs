/*
 * Scores one market snapshot against one system's settings and returns a BetLogic: SysCond holds
 * one pass/fail flag per betting condition, and BetsToPlaceList holds the candidate bets. First
 * the market-level filters are worked out from the catalogue entry (country, event type, market
 * type, timing, runner counts and books). Next the runners in marketBook.Runners are reordered for
 * the chosen selection option, and a list of 1-based positions into that order is built. Each
 * active runner at those positions is checked against the odds, reserve, spread and money%
 * filters, and each one that passes becomes a bet sized by the staking plan. Aggregate counts,
 * unsettled-bet limits, liability, P/L stops and target balances then fill the remaining flags.
 * The result is stored in ConditionsDict, and sequence pointers on the system advance only when
 * every condition is met while betting is active.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using BetBotPro.ViewModels;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.Staking;
using NLog;

namespace BetBotPro.Models.Betdaq
{
    public partial class BetdaqModel : IBaseModel
    {
        /// <summary>
        /// The market must be in MarketCatalogueDict; if it isn't, a BetLogic with default flags
        /// and no bets is returned. The method changes shared state as it runs: it reorders
        /// marketBook.Runners, sets fields on those runners, and writes to ControlSettings,
        /// WinningTrapStallNumbersDict, TargetBalanceDict, ConditionsDict and NextStakeInfoDict.
        /// </summary>
        private BetLogic CalcBetLogic(MarketBook marketBook, ControlSettings system)
        {
            // Created outside the try, so whatever has been filled in before an exception is still
            // returned to the caller.
            BetLogic betLogic = new BetLogic();

            try
            {
                // Every step below needs the catalogue entry for names, metadata, start times and
                // sort priorities.
                if (MarketCatalogueDict.TryGetValue(marketBook.MarketId, out MarketCatalogue marketCatalogue))
                {
                    // Maps selection id to its index in marketCatalogue.Runners. If a selection id
                    // appears twice, the later index wins, because the update lambda returns the
                    // current i.
                    var runnerLookup = new ConcurrentDictionary<long, int>();
                    for (int i = 0; i < marketCatalogue.Runners.Count; i++)
                        runnerLookup.AddOrUpdate(marketCatalogue.Runners[i].SelectionId, i, (key, oldValue) => i);

                    // Taken once, so betTime and any dummy trap timestamp share the same instant.
                    DateTime currentDate = DateTime.UtcNow;

                    // Seconds until the scheduled start: positive before the off, negative after
                    // it. Example: start 12:05:00 and now 12:04:30 give 30.
                    double betTime = marketCatalogue.MarketStartTime.Subtract(currentDate).TotalSeconds;

                    // betPlaced is keyed by market id joined directly to the system name. Only a
                    // missing key sets the flag; otherwise it keeps its default.
                    if (!betPlaced.TryGetValue(marketBook.MarketId + system.SystemName, out string _))
                        betLogic.SysCond.NoExisitingBetsforSystem = true;

                    betLogic.SysCond.LastUpdated = marketBook.lastUpdated;

                    betLogic.SysCond.MarketStatusOpen = marketBook.Status == MarketStatus.OPEN;

                    betLogic.SysCond.SystemActive = system.SystemActive;

                    // MarketSelected is set only when the market is listed in UKMarkets; for any
                    // other market it keeps its default.
                    if (UKMarkets.TryGetValue(marketBook.MarketId, out Tuple<MarketCatalogue, bool> ukTuple))
                        betLogic.SysCond.MarketSelected = ukTuple.Item2;

                    // With no country text, CountryMatch keeps its default. Entries are comma
                    // separated and compared exactly, so "GB,IE" matches code "IE" but "GB, IE"
                    // yields " IE" and does not.
                    if (system.CountryCheckedItemsText != null)
                    {
                        // This is a substring test on the whole text, so any entry containing
                        // "All" accepts every country.
                        if (system.CountryCheckedItemsText.Contains("All"))
                            betLogic.SysCond.CountryMatch = true;
                        else if (string.IsNullOrEmpty(marketCatalogue.Event.CountryCode))
                        {
                            // A market with no country code matches only when "No Country" (or
                            // "All") is among the chosen items.
                            if (system.CountryCheckedItemsText.Contains("All") || system.CountryCheckedItemsText.Contains("No Country"))
                                betLogic.SysCond.CountryMatch = true;
                        }
                        else
                        {
                            string[] countries = system.CountryCheckedItemsText.Split(',');
                            // Ordinal, case-sensitive comparison of each comma-separated entry
                            // against the event's country code.
                            betLogic.SysCond.CountryMatch = countries.Any(marketCatalogue.Event.CountryCode.Equals);
                        }
                    }

                    if (system.EventTypeCheckedItemsText != null)
                    {
                        string[] eventTypes = system.EventTypeCheckedItemsText.Split(',');
                        // Event type name must equal one entry exactly; a null text leaves
                        // EventTypeMatch at its default.
                        betLogic.SysCond.EventTypeMatch = eventTypes.Any(marketCatalogue.EventType.Name.Equals);
                    }

                    if (system.MarketTypeCheckedItemsText != null)
                    {
                        string[] mktTypes = system.MarketTypeCheckedItemsText.Split(',');
                        // Builds the label format used by the checked list, e.g. event type "Horse
                        // Racing" with MarketType "PLACE" gives "[Horse Racing] PLACE".
                        string checkName = "[" + marketCatalogue.EventType.Name + "] " + marketCatalogue.Description.MarketType;
                        betLogic.SysCond.MarketTypeMatch = mktTypes.Any(checkName.Equals);
                        // When the generic place entry is chosen and there is no exact match, the
                        // label is accepted if it is one of _allowedPlaceMarkets.
                        if (!betLogic.SysCond.MarketTypeMatch && mktTypes.Contains("[Horse Racing] Place Market"))
                        {
                            betLogic.SysCond.MarketTypeMatch = _allowedPlaceMarkets.Contains(checkName);
                        }
                    }

                    // Time mode. The window runs from BetTimeStart down to BetTimeEnd seconds
                    // before the start, inclusive. Example: start 300 and end 60 with betTime 120
                    // gives BetTime true. With betTime 30, BetTime is false and
                    // BetTimeWindowElapsed is true. RaceStatus is forced true because race status
                    // is not used here.
                    if (system.BetTimeOption == "OfficialOff / StartTime")
                    {
                        betLogic.SysCond.BetTime = betTime <= system.BetTimeStart && betTime >= system.BetTimeEnd;
                        betLogic.SysCond.BetTimeWindowElapsed = betTime < system.BetTimeEnd;
                        betLogic.SysCond.RaceStatus = true;
                    }
                    else
                    {
                        // Otherwise BetTimeOption names a race status, looked up by event id, a
                        // dot and the actual start time as HHmm. Example: event "123" starting
                        // 14:05 gives "123.1405".
                        string raceStatusLookupKey = marketCatalogue.Event.Id + "." + marketCatalogue.ActualMarketStartTime.ToString("HHmm");
                        string raceStatus = "";
                        if (RaceStatusDict.TryGetValue(raceStatusLookupKey, out raceStatus))
                        {
                            betLogic.SysCond.RaceStatus = true;
                            // Case-insensitive. BetTime is true only when the reported status
                            // equals the chosen option. Once that holds, an in-play market counts
                            // as having passed its window.
                            if (string.Equals(system.BetTimeOption, raceStatus, StringComparison.CurrentCultureIgnoreCase))
                            {
                                betLogic.SysCond.BetTime = true;
                                betLogic.SysCond.BetTimeWindowElapsed = marketBook.IsInplay ? true : false;
                            }
                        }
                        else
                            betLogic.SysCond.RaceStatus = false;

                    }

                    // Inclusive range. Example: Min 5 and Max 8 accept 5 through 8 active runners.
                    betLogic.SysCond.RunnerCount = marketBook.NumberOfActiveRunners >= system.MinRunners && marketBook.NumberOfActiveRunners <= system.MaxRunners;
                    betLogic.SysCond.MarketAmountMatched = marketBook.TotalMatched >= system.MinAmountMatched;

                    // Back book must not exceed the maximum, and lay book must be at least the
                    // minimum; both are inclusive.
                    betLogic.SysCond.MaxBackBook = marketBook.BackBook <= system.MaxBackBook;
                    betLogic.SysCond.MinLayBook = marketBook.LayBook >= system.MinLayBook;

                    // Any market type containing "place" (in any case) must have an inclusive
                    // NumberOfWinners range; other markets pass automatically.
                    if (marketCatalogue.Description.MarketType.IndexOf("place", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        betLogic.SysCond.PlaceWinners = marketBook.NumberOfWinners >= system.MinPlaceWinners && marketBook.NumberOfWinners <= system.MaxPlaceWinners;
                    }
                    else
                        betLogic.SysCond.PlaceWinners = true;

                    // A missing plan or progress, or StopAllBets, forces StakeBelowMin false. It
                    // also skips the staking block after the runner loop, so the flag stays false.
                    bool stakingPlanDefaultStopAllBets = false;
                    if ((system.StakingPlan == null) ||
                        (system.StakingPlan.StakingProgress == null) ||
                        (system.StakingPlan.StakingProgress.StopAllBets == true))
                    {
                        stakingPlanDefaultStopAllBets = true;
                        betLogic.SysCond.StakeBelowMin = false;
                    }

                    // Maps selection id to its 1-based rank after sorting by status and then best
                    // back price. The loop uses it to filter manual and trap-based selections by
                    // price rank.
                    Dictionary<long, int> runnerLastPriceRanking = new Dictionary<long, int>();
                    // Both lists are parsed once for that rank filter. Null text or a non-numeric
                    // entry throws, and the outer catch logs it.
                    List<int> fsFavRange = system.FSFavsCheckedItemsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    List<int> fsExcFavRange = system.FSExcFavsCheckedItemsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    // Orders by RunnerStatus value, then by best available back price ascending. A
                    // runner with no back offer counts as 1000, so it sorts after priced runners.
                    // Example: 3.5, none, 2.0 become 2.0, 3.5, none.
                    marketBook.Runners.Sort((x, y) =>
                    {
                        int value = x.Status.CompareTo(y.Status);
                        if (value == 0) // If status is the same, then sort by best back price
                        {
                            double priceA = (x.ExchangePrices.AvailableToBack.Count == 0) ? 1000 : x.ExchangePrices.AvailableToBack[0].Price;
                            double priceB = (y.ExchangePrices.AvailableToBack.Count == 0) ? 1000 : y.ExchangePrices.AvailableToBack[0].Price;
                            value = priceA.CompareTo(priceB);
                        }
                        return value;
                    });
                    // Dictionary.Add throws if the book holds the same selection id twice.
                    for (int i = 0; i < marketBook.Runners.Count; i++)
                    {
                        runnerLastPriceRanking.Add(marketBook.Runners[i].SelectionId, i+1);
                    }

                    // favRange holds 1-based positions into marketBook.Runners in the order left
                    // by the chosen branch. The runner loop reads the runners at those positions.
                    List<int> favRange = new List<int>();
                    // An index of -1 means no sequence is in use, so the sequence advance at the
                    // end of the method does nothing for that sequence.
                    int trapStallSequenceValue = 0;
                    int trapStallSequenceIndex = -1;
                    int trapStallNextValue = 0;
                    int trapStallNextIndex = -1;
                    int favouriteSequenceValue = 0;
                    int favouriteSequenceIndex = -1;
                    int favouriteNextValue = 0;
                    int favouriteNextIndex = -1;
                    // The runners are already in this order from the earlier sort. The chosen
                    // favourite positions apply to it, e.g. "1,2" picks the two shortest-priced
                    // runners.
                    if (system.SelectionOption == "Favourite Selection")
                    {
                        favRange = system.FSFavsCheckedItemsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                        //Sort by Status, then best back price (asc)
                        marketBook.Runners.Sort((x, y) =>
                        {
                            int value = x.Status.CompareTo(y.Status);
                            if (value == 0) // If status is the same, then sort by best back price
                            {
                                double priceA = (x.ExchangePrices.AvailableToBack.Count == 0) ? 1000 : x.ExchangePrices.AvailableToBack[0].Price;
                                double priceB = (y.ExchangePrices.AvailableToBack.Count == 0) ? 1000 : y.ExchangePrices.AvailableToBack[0].Price;
                                value = priceA.CompareTo(priceB);
                            }
                            return value;
                        });
                    }
                    else if (system.SelectionOption == "Order Selection")
                    {
                        // Positions follow catalogue SortPriority, copied onto each book runner. A
                        // runner missing from the catalogue keeps whatever SortPriority it already
                        // had.
                        favRange = system.OSOrderCheckedItemsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                        foreach (var runner in marketBook.Runners)
                        {
                            if (runnerLookup.TryGetValue(runner.SelectionId, out int catalogueRunnerIndex))
                            {
                                runner.SortPriority = marketCatalogue.Runners[catalogueRunnerIndex].SortPriority;
                            }
                        }
                        marketBook.Runners.Sort((x, y) =>
                        {
                            return x.SortPriority.CompareTo(y.SortPriority);
                        });
                    }
                    else if (system.SelectionOption == "Money% Selection")
                    {
                        favRange = system.FSFavsCheckedItemsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                        // Descending by PercentageMoney, so position 1 is the runner with the
                        // largest share of money.
                        marketBook.Runners.Sort((x, y) =>
                        {
                            return y.PercentageMoney.CompareTo(x.PercentageMoney);
                        });
                    }
                    else if (system.SelectionOption == "Manual Selection")
                    {
                        // An empty favourites list means every position. Positions in the
                        // exclusion list are then removed; Except also drops duplicates.
                        var fsFavsRange = system.FSFavsCheckedItemsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
                        if (fsFavsRange.Count() == 0)
                            fsFavsRange = Enumerable.Range(1, marketBook.Runners.Count).ToList();

                        var fsExcFavsRange = system.FSExcFavsCheckedItemsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);

                        // Example: no favourites, 5 runners and exclusions "1" give positions 2 to
                        // 5, still in the price order from the earlier sort.
                        favRange = fsFavsRange.Except(fsExcFavsRange).ToList();

                        List<int> manualSelectToRemove = new List<int>();
                        // Keeps only listed positions whose market id + selection id key is in
                        // ManualSelectedRunnersDict, and sets ManualSelection 1 or 0 on each
                        // runner examined. The runnerLookup indexer throws if a listed runner is
                        // absent from the catalogue.
                        for (int runnerInMarketIndex = 0; runnerInMarketIndex < marketBook.Runners.Count; runnerInMarketIndex++)
                        {
                            int runnerOrder = runnerInMarketIndex + 1;
                            if (favRange.Contains(runnerOrder))
                            {
                                int runnerIndex = runnerLookup[marketBook.Runners[runnerInMarketIndex].SelectionId];
                                string manualSelectDictKey = marketBook.MarketId + marketBook.Runners[runnerInMarketIndex].SelectionId.ToString();
                                if (ManualSelectedRunnersDict.TryGetValue(manualSelectDictKey, out SelectionData manualSelectedRunner))
                                {
                                    marketBook.Runners[runnerInMarketIndex].ManualSelection = 1;
                                    manualSelectToRemove.Add(runnerOrder);
                                }
                                else
                                    marketBook.Runners[runnerInMarketIndex].ManualSelection = 0;
                            }
                        }
                        // Example: if only the runners at positions 3 and 5 were manually picked,
                        // favRange becomes {3, 5}.
                        favRange = manualSelectToRemove.ToList<int>();
                    }
                    else if (system.SelectionOption == "1st Selection")
                    {
                        // Every position is listed, in price order. The runner loop stops once one
                        // bet has been created, so the first runner to pass every filter is the
                        // only bet.
                        marketBook.Runners.Sort((x, y) =>
                        {
                            int value = x.Status.CompareTo(y.Status);
                            if (value == 0) // If status is the same, then sort by best back price
                            {
                                double priceA = (x.ExchangePrices.AvailableToBack.Count == 0) ? 1000 : x.ExchangePrices.AvailableToBack[0].Price;
                                double priceB = (y.ExchangePrices.AvailableToBack.Count == 0) ? 1000 : y.ExchangePrices.AvailableToBack[0].Price;
                                value = priceA.CompareTo(priceB);
                            }
                            return value;
                        });
                        favRange = Enumerable.Range(1, marketBook.Runners.Count).ToList();
                    }
                    else if (system.SelectionOption == "All Trap Selection")
                    {
                        // Greyhound markets list every position. Horse markets do so only when the
                        // first catalogue runner has a non-null CLOTH_NUMBER. Any other case
                        // leaves favRange empty, so no bets are made.
                        if (marketCatalogue.EventType.Name.Contains("Greyhound"))
                        {
                            favRange = Enumerable.Range(1, marketBook.Runners.Count).ToList();
                        }
                        if (marketCatalogue.EventType.Name.Contains("Horse"))
                        {
                            if (marketCatalogue.Runners[0].Metadata.ContainsKey("CLOTH_NUMBER"))
                            {
                                if (marketCatalogue.Runners[0].Metadata["CLOTH_NUMBER"] != null)
                                {
                                    favRange = Enumerable.Range(1, marketBook.Runners.Count).ToList();
                                }
                            }
                        }
                    }
                    else if (system.SelectionOption == "Last Trap/SaddleCloth Selection")
                    {
                        // Zero means no trap/cloth was chosen, and favRange stays empty.
                        int trapStall = 0;
                        // Waiting mode picks a trap only when the two most recent recorded winners
                        // share the same number.
                        if (system.WaitForTwoInRow)
                        {
                            // With no winners recorded and FirstTrapWin > 0, a dummy winner keyed
                            // "DummyFirstTrap" is stored. The jump leaves trapStall at 0, so this
                            // call selects nothing. On later calls the dummy counts as one of the
                            // two latest, e.g. FirstTrapWin 4 followed by a real trap 4 win
                            // selects trap 4.
                            if (WinningTrapStallNumbersDict.Count == 0)
                            {
                                if (system.FirstTrapWin != null)
                                {
                                    if (system.FirstTrapWin > 0)
                                    {
                                        //Add a dummy entry so that when 1st Win Race is in 2 race sequence, the 1st Win Race will be used
                                        WinningTrapStall winningTrapStallItem = new WinningTrapStall();
                                        winningTrapStallItem.MarketId = "DummyFirstTrap";
                                        winningTrapStallItem.TrapStall = system.FirstTrapWin.Value;
                                        winningTrapStallItem.TimeStamp = currentDate;
                                        WinningTrapStallNumbersDict.AddOrUpdate(winningTrapStallItem.MarketId, winningTrapStallItem, (key, oldValue) => winningTrapStallItem);
                                        goto ChooseTraps;
                                    }
                                }
                            }
                            if (WinningTrapStallNumbersDict.Count >= 2)
                            {
                                // ToArray takes a snapshot of the concurrent dictionary. The two
                                // entries with the newest TimeStamp are compared.
                                List<int> selectionList = WinningTrapStallNumbersDict.ToArray().OrderByDescending(x => x.Value.TimeStamp).Take(2).Select(x => x.Value.TrapStall).ToList();
                                if (selectionList[0] == selectionList[1])
                                {
                                    trapStall = selectionList[0];
                                }
                            }
                        }
                        else
                        {
                            // Without waiting, FirstTrapWin is used directly when nothing has been
                            // recorded; otherwise the newest recorded winner's trap is used.
                            if (WinningTrapStallNumbersDict.Count == 0)
                            {
                                if (system.FirstTrapWin != null)
                                {
                                    if (system.FirstTrapWin.Value > 0)
                                    {
                                        trapStall = system.FirstTrapWin.Value;
                                        goto ChooseTraps;
                                    }
                                }
                            }
                            if (WinningTrapStallNumbersDict.Count >= 1)
                            {
                                KeyValuePair<string, WinningTrapStall> selectionKV = WinningTrapStallNumbersDict.ToArray().OrderByDescending(x => x.Value.TimeStamp).First();
                                trapStall = selectionKV.Value.TrapStall;
                            }
                        }
                        // Greyhounds match on catalogue SortPriority, horses on CLOTH_NUMBER
                        // through Convert.ToInt32 (a non-numeric value throws). The break means
                        // only the first matching runner is listed.
                        ChooseTraps:
                        if (trapStall > 0)
                        {
                            for (int runnerInMarketIndex = 0; runnerInMarketIndex < marketBook.Runners.Count; runnerInMarketIndex++)
                            {
                                int runnerIndex = runnerLookup[marketBook.Runners[runnerInMarketIndex].SelectionId];
                                if (marketCatalogue.EventType.Name.Contains("Greyhound"))
                                {
                                    if (marketCatalogue.Runners[runnerIndex].SortPriority == trapStall)
                                    {
                                        favRange.Add(runnerInMarketIndex+1);
                                        break;
                                    }
                                }
                                if (marketCatalogue.EventType.Name.Contains("Horse"))
                                {
                                    if (marketCatalogue.Runners[runnerIndex].Metadata.ContainsKey("CLOTH_NUMBER"))
                                    {
                                        if (marketCatalogue.Runners[runnerIndex].Metadata["CLOTH_NUMBER"] != null)
                                        {
                                            if (Convert.ToInt32(marketCatalogue.Runners[runnerIndex].Metadata["CLOTH_NUMBER"]) == trapStall)
                                            {
                                                favRange.Add(runnerInMarketIndex+1);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (system.SelectionOption == "Multiple Trap/SaddleCloth Selection")
                    {
                        // Every runner whose CLOTH_NUMBER is in the chosen list is added; there is
                        // no break. A greyhound value that fails int.TryParse is skipped. Example:
                        // list "1,4" adds the positions of cloths 1 and 4 in the current book
                        // order.
                        List<int> multipleTrapStallNumberList = system.MultipleTrapStallCheckedItemsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                        for (int runnerInMarketIndex = 0; runnerInMarketIndex < marketBook.Runners.Count; runnerInMarketIndex++)
                        {
                            int runnerIndex = runnerLookup[marketBook.Runners[runnerInMarketIndex].SelectionId];
                            if (marketCatalogue.EventType.Name.Contains("Greyhound"))
                            {
                                if (int.TryParse(marketCatalogue.Runners[runnerIndex].Metadata["CLOTH_NUMBER"],out int trapToSelect))
                                {
                                    if (multipleTrapStallNumberList.Contains(trapToSelect))
                                    {
                                        favRange.Add(runnerInMarketIndex + 1);
                                    }
                                }
                            }
                            if (marketCatalogue.EventType.Name.Contains("Horse"))
                            {
                                if (marketCatalogue.Runners[runnerIndex].Metadata.ContainsKey("CLOTH_NUMBER"))
                                {
                                    if (marketCatalogue.Runners[runnerIndex].Metadata["CLOTH_NUMBER"] != null)
                                    {
                                        if (multipleTrapStallNumberList.Contains(Convert.ToInt32(marketCatalogue.Runners[runnerIndex].Metadata["CLOTH_NUMBER"])))
                                        {
                                            favRange.Add(runnerInMarketIndex + 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (system.SelectionOption == "Trap/SaddleCloth Sequence")
                    {
                        // The current index is stored on the system, so it persists across calls;
                        // it starts at 0 the first time. It must lie within the list, or the
                        // indexer throws and the outer catch logs it.
                        if (!string.IsNullOrEmpty(system.TrapStallSequence))
                        {
                            List<int> sequenceList = system.TrapStallSequence.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                            if (sequenceList.Count > 0)
                            {
                                if (system.TrapStallCurrentSequenceIndex == null)
                                {
                                    system.TrapStallCurrentSequenceIndex = 0;
                                    system.TrapStallCurrentSequence = sequenceList.First();
                                }
                                trapStallSequenceIndex = (int)system.TrapStallCurrentSequenceIndex;
                                trapStallSequenceValue = sequenceList[trapStallSequenceIndex];
                                // The next index wraps. Example: "3,5,1" at index 2 targets trap
                                // 1, and the next value is 3 at index 0. The stored index changes
                                // only at the end of the method.
                                trapStallNextIndex = trapStallSequenceIndex + 1;
                                if (trapStallNextIndex > sequenceList.Count - 1)
                                    trapStallNextIndex = 0;
                                trapStallNextValue = sequenceList[trapStallNextIndex];
                            }

                            // Same matching as the last-trap branch: SortPriority for greyhounds,
                            // CLOTH_NUMBER for horses, first match only.
                            for (int runnerInMarketIndex = 0; runnerInMarketIndex < marketBook.Runners.Count; runnerInMarketIndex++)
                            {
                                int runnerIndex = runnerLookup[marketBook.Runners[runnerInMarketIndex].SelectionId];
                                if (marketCatalogue.EventType.Name.Contains("Greyhound"))
                                {
                                    if (marketCatalogue.Runners[runnerIndex].SortPriority == trapStallSequenceValue)
                                    {
                                        favRange.Add(runnerInMarketIndex + 1);
                                        break;
                                    }
                                }
                                if (marketCatalogue.EventType.Name.Contains("Horse"))
                                {
                                    if (marketCatalogue.Runners[runnerIndex].Metadata.ContainsKey("CLOTH_NUMBER"))
                                    {
                                        if (marketCatalogue.Runners[runnerIndex].Metadata["CLOTH_NUMBER"] != null)
                                        {
                                            if (Convert.ToInt32(marketCatalogue.Runners[runnerIndex].Metadata["CLOTH_NUMBER"]) == trapStallSequenceValue)
                                            {
                                                favRange.Add(runnerInMarketIndex + 1);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (system.SelectionOption == "Favourite Sequence")
                    {
                        // Favourite sequence. Each entry is a price-rank position, used directly
                        // against the price order from the earlier sort. Example: "1,2" targets
                        // the favourite, and after a qualifying market the second favourite.
                        if (!string.IsNullOrEmpty(system.FavouriteSequence))
                        {
                            List<int> sequenceList = system.FavouriteSequence.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                            if (sequenceList.Count > 0)
                            {
                                if (system.FavouriteCurrentSequenceIndex == null)
                                {
                                    system.FavouriteCurrentSequenceIndex = 0;
                                    system.FavouriteCurrentSequence = sequenceList.First();
                                }
                                favouriteSequenceIndex = (int)system.FavouriteCurrentSequenceIndex;
                                favouriteSequenceValue = sequenceList[favouriteSequenceIndex];
                                favouriteNextIndex = favouriteSequenceIndex + 1;
                                if (favouriteNextIndex > sequenceList.Count - 1)
                                    favouriteNextIndex = 0;
                                favouriteNextValue = sequenceList[favouriteNextIndex];
                            }
                            // The current value is added even when the parsed list is empty; it is
                            // then 0.
                            favRange.Add(favouriteSequenceValue);
                        }
                    }

                    // These counters cover every active listed runner, whether or not a bet is
                    // made for it. After the loop they decide the MinMaxOdds, DontBetOnReserves,
                    // MaxBackLayPriceRatio and MinMaxPercentMoney flags.
                    int runnersInMarketWithBetCritiria = 0;
                    int matchedFavRangeRunnersWithoutResCount = 0;
                    int bookRunnersCount = 0;
                    int percentMoneyRunnersCount = 0;
                    StringBuilder betRunnerList = new StringBuilder();
                    // Stays true unless a BSP bet is attempted, which this exchange path refuses.
                    bool bspLiability = true;
                    // Sum of implied percentages. Example: prices 2.0 and 4.0 give 50 + 25 = 75.
                    double bookOfSelections = 0;

                    foreach (int r in favRange)
                    {
                        // The loop stops at the first position beyond the runner count, so any
                        // positions listed after it are not examined either.
                        if (marketBook.Runners.Count < r)
                            break;
                        int rIndex = r - 1;
                        long selectionId = marketBook.Runners[rIndex].SelectionId;
                        // A runner missing from the catalogue is skipped, because names, metadata
                        // and sort priority come from there.
                        if (runnerLookup.TryGetValue(selectionId, out int runnerIndexValue))
                        {
                            if (marketBook.Runners[rIndex].Status == RunnerStatus.ACTIVE)
                            {
                                // Records every active listed runner, including those the filters
                                // below reject.
                                betLogic.RunnersCurrentlySelected.Add(selectionId);
                                // Checked before the filters, so in 1st Selection mode a later
                                // runner cannot add a second bet.
                                if (system.SelectionOption == "1st Selection" && betLogic.BetsToPlaceList.Count > 0)
                                    break;
                                // The price-rank filter applies only to manual and trap-based
                                // options. For those, a runner's rank must be in the favourites
                                // list (if non-empty) and not in the exclusions (if non-empty).
                                // Example: favourites "1,2" reject the third favourite. A runner
                                // without a rank passes.
                                if (!(system.SelectionOption == "Manual Selection" ||
                                    system.SelectionOption == "Trap/SaddleCloth Sequence" ||
                                    system.SelectionOption == "Multiple Trap/SaddleCloth Selection" ||
                                    system.SelectionOption == "Last Trap/SaddleCloth Selection") ||
                                    !runnerLastPriceRanking.TryGetValue(selectionId, out int lastPriceRank) ||
                                    ((fsFavRange.Count <= 0 || fsFavRange.Contains(lastPriceRank)) &&
                                    (fsExcFavRange.Count <= 0 || fsExcFavRange.Contains(lastPriceRank) == false)))
                                {
                                    // A side with no offers counts as price 0, which later fails
                                    // the odds range.
                                    double priceTypeBackPrice = 0;
                                    if (marketBook.Runners[rIndex].ExchangePrices.AvailableToBack.Count > 0)
                                        priceTypeBackPrice = marketBook.Runners[rIndex].ExchangePrices.AvailableToBack[0].Price;

                                    double priceTypeLayPrice = 0;
                                    if (marketBook.Runners[rIndex].ExchangePrices.AvailableToLay.Count > 0)
                                        priceTypeLayPrice = marketBook.Runners[rIndex].ExchangePrices.AvailableToLay[0].Price;

                                    double priceTypeLastPriceTraded = marketBook.Runners[rIndex].LastPriceTraded ?? 0;

                                    double priceTypeValue = 0;
                                    // An unrecognised PriceBasis leaves the value at 0, so the
                                    // runner fails the odds filter.
                                    switch (system.PriceBasis)
                                    {
                                        case "Back":
                                            priceTypeValue = priceTypeBackPrice;
                                            break;
                                        case "Lay":
                                            priceTypeValue = priceTypeLayPrice;
                                            break;
                                        case "LastPriceTraded":
                                            priceTypeValue = priceTypeLastPriceTraded;
                                            break;
                                    }

                                    // Inclusive MinOdds..MaxOdds range, with zero always rejected.
                                    bool priceTypeValueWithinRange = priceTypeValue > 0 && priceTypeValue >= system.MinOdds && priceTypeValue <= system.MaxOdds;
                                    if (priceTypeValueWithinRange)
                                        runnersInMarketWithBetCritiria++;

                                    //Don't bet on reserves filter
                                    bool skipReservesGood = true;
                                    // Lowercased checks: a name containing "(res)" or jockey
                                    // metadata containing "reserve" marks the runner as a reserve.
                                    if (system.SkipReserves)
                                    {
                                        string checkForRes = ((marketCatalogue.Runners[runnerIndexValue].RunnerName).ToLower());
                                        string checkForReserve = "";
                                        if ((marketCatalogue.Runners[runnerIndexValue].Metadata != null) && (marketCatalogue.Runners[runnerIndexValue].Metadata.ContainsKey("JOCKEY_NAME")))
                                        {
                                            checkForReserve = marketCatalogue.Runners[runnerIndexValue].Metadata["JOCKEY_NAME"]?.ToLower() ?? "";
                                        }
                                        skipReservesGood = !(checkForRes.Contains("(res)")) && !(checkForReserve.Contains("reserve"));
                                        if (skipReservesGood)
                                            matchedFavRangeRunnersWithoutResCount++;
                                    }

                                    //Book
                                    bool priceBookGood = true;
                                    // Spread as a percentage of the back price. Example: back 4.0
                                    // and lay 4.4 give 10. With no back price, the filter passes
                                    // but is not counted.
                                    if (priceTypeBackPrice > 0)
                                    {
                                        priceBookGood = ((priceTypeLayPrice - priceTypeBackPrice) / priceTypeBackPrice) * 100.0 <= system.MaxBackLayPriceRatio;
                                        if (priceBookGood)
                                            bookRunnersCount++;
                                    }
                                    //% Money
                                    bool priceMoneyGood = marketBook.Runners[rIndex].PercentageMoney >= system.MinPercentMoney && marketBook.Runners[rIndex].PercentageMoney <= system.MaxPercentMoney;
                                    // Inclusive MinPercentMoney..MaxPercentMoney range.
                                    if (priceMoneyGood)
                                        percentMoneyRunnersCount++;

                                    // The book adds up every priced listed runner, including
                                    // runners that fail other filters.
                                    if (priceTypeValue > 0)
                                    {
                                        bookOfSelections = bookOfSelections + 100 * (1 / priceTypeValue);
                                    }

                                    // Failing any filter clears PotentialSelection and moves to
                                    // the next position without building a bet.
                                    if (!priceTypeValueWithinRange || !skipReservesGood || !priceBookGood || !priceMoneyGood)
                                    {
                                        marketBook.Runners[rIndex].PotentialSelection = false;
                                        if ((marketBook.Runners[rIndex].SelectionInSystems != null) && (marketBook.Runners[rIndex].SelectionInSystems.Contains(system.SystemName)))
                                        {
                                            marketBook.Runners[rIndex].SelectionInSystems.Replace(" " + system.SystemName, "");
                                        }
                                        continue;
                                    }

                                    // Applied after the counters, so runners beyond the cap still
                                    // count toward the aggregate flags.
                                    if (betLogic.BetsToPlaceList.Count >= system.MaxNumberOfBets)
                                        continue;

                                    // Price ladder used to move the offered price by whole ticks.
                                    IPriceIncrements priceLookup = new BetdaqPriceIncrements();

                                    //Default Generic Bet
                                    BetToPlace betToPlace = new BetToPlace();
                                    // Only the exact text "Lay" gives a lay bet; any other value
                                    // backs.
                                    betToPlace.Side = (system.BetType == "Lay") ? Side.LAY : Side.BACK;
                                    if (system.IncludeCommission)
                                    {
                                        // ausTax is held as a percentage, e.g. 10 becomes 0.1.
                                        betToPlace.Commission = (system.LiveCommission);
                                        betToPlace.AusTax = ausTax / 100;
                                    }

                                    // No risk to use KEEP if in-play is not available.
                                    if (marketCatalogue.Description.IsTurnInPlayEnabled)
                                        betToPlace.PersistenceType = (system.KeepInplay) ? PersistenceType.KEEP : PersistenceType.LAPSE;
                                    else
                                        betToPlace.PersistenceType = PersistenceType.LAPSE;

                                    betToPlace.SelectionId = selectionId;
                                    betToPlace.ResetCount = marketBook.Runners[rIndex].ResetCount;
                                    betToPlace.MarketId = marketBook.MarketId;
                                    betToPlace.SystemName = system.SystemName;
                                    // Example: system "S1", market "1.23" and selection 45 give
                                    // "S11.2345".
                                    betToPlace.SystemUniqueId = system.SystemName + marketBook.MarketId + selectionId.ToString();

                                    // A fixed price overrides the market. Otherwise the price is
                                    // TickOffset ticks from the best lay (lay bets) or best back
                                    // (back bets), regardless of PriceBasis.
                                    if (system.FixedPriceBetEnabled)
                                    {
                                        betToPlace.Price = (system.FixedPriceBet);
                                    }
                                    else
                                    {
                                        if (betToPlace.Side == Side.LAY)
                                            betToPlace.Price = priceLookup.TickOffset(priceTypeLayPrice, system.TickOffset);
                                        else
                                            betToPlace.Price = priceLookup.TickOffset(priceTypeBackPrice, system.TickOffset);
                                    }

                                    // A bet is sized only when the plan and its progress exist;
                                    // otherwise Size keeps its default.
                                    if (system.StakingPlan != null && system.StakingPlan.StakingProgress != null)
                                    {

                                        if ((marketCatalogue.Description.IsBspMarket) && (system.BetonBSP))
                                        {
                                            // A BSP market with BetonBSP is not staked.
                                            // bspLiability false later fails SysCond.BSPLiability.
                                            NLog.Log(LogLevel.Info, "Error: BSP betting is not active in Betdaq.", "Logs");
                                            bspLiability = false;
                                        }
                                        else
                                        {
                                            List<BetToPlace> tempBetToPlaceList = new List<BetToPlace>
                                            {
                                                betToPlace
                                            };

                                            // Sizes this bet alone; First throws if CalcBet
                                            // returns nothing. Multi-bet sizing after the loop may
                                            // replace the size.
                                            List<BetCalc> betCalcList = system.StakingPlan.CalcBet(tempBetToPlaceList);

                                            betToPlace.Size = betCalcList.First().TotalSize;
                                            betToPlace.OrderType = OrderType.LIMIT;

                                        }
                                    };

                                    // The bet is kept only if the market has a PotentialSelections
                                    // entry and country, event type and market type all matched;
                                    // otherwise it is dropped after sizing. The selection is
                                    // recorded under the system's short display name.
                                    if (potentialSelectionsDict.TryGetValue(marketBook.MarketId, out PotentialSelections potentialSelection))
                                    {
                                        if (betLogic.SysCond.CountryMatch && betLogic.SysCond.EventTypeMatch && betLogic.SysCond.MarketTypeMatch)
                                        {
                                            betLogic.BetsToPlaceList.Add(betToPlace);

                                            if (betRunnerList.Length > 0)
                                                betRunnerList.Append(", " + marketCatalogue.Runners[runnerIndexValue].RunnerName);
                                            else
                                                betRunnerList.Append(marketCatalogue.Runners[runnerIndexValue].RunnerName);

                                            SelectionInSystem selectionInSystem = new SelectionInSystem();
                                            selectionInSystem.SelectionId = betToPlace.SelectionId;
                                            selectionInSystem.SystemName = system.SystemDisplayNameShort.Trim();
                                            potentialSelection.SelectionDict.AddOrUpdate(selectionInSystem.Key, selectionInSystem, (key, oldValue) => selectionInSystem);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Staking is skipped when it was stopped above. ToList copies references, so
                    // sizes written into the copy change the same BetToPlace objects held in
                    // BetsToPlaceList.
                    var currentSortedBetsToPlaceList = new List<BetToPlace>();
                    if (!stakingPlanDefaultStopAllBets)
                    {

                        currentSortedBetsToPlaceList = betLogic.BetsToPlaceList.ToList();
                        if (betLogic.BetsToPlaceList.Count > 1)
                        {

                            // With several bets, the plan sizes them together. Example: three bets
                            // and two results update only the first two sizes.
                            List<BetCalc> betCalcList = system.StakingPlan.CalcBet(betLogic.BetsToPlaceList);
                            int numToCalc = Math.Min(betCalcList.Count, currentSortedBetsToPlaceList.Count);
                            for (int betCalcIndex = 0; betCalcIndex < numToCalc; betCalcIndex++)
                            {
                                currentSortedBetsToPlaceList[betCalcIndex].Size = betCalcList[betCalcIndex].TotalSize;
                            }

                            // StakeBelowMin is false when the plan reports the below-minimum
                            // message for MinBetSizeOverride, and true otherwise.
                            if (betCalcList.Count > 0 && betCalcList.First().BetCalcInfo == string.Format("Minimum Stake less than {0}", MinBetSizeOverride))
                                betLogic.SysCond.StakeBelowMin = false;
                            else
                                betLogic.SysCond.StakeBelowMin = true;

                        }
                        else if (betLogic.BetsToPlaceList.Count > 0)
                        {
                            // Single bet: true when its size reaches MinBetSizeOverride. Example:
                            // minimum 2 and size 1.5 give false.
                            betLogic.SysCond.StakeBelowMin = (betLogic.BetsToPlaceList.First().Size >= MinBetSizeOverride);
                        }
                        else
                        {
                            // No bets leaves the stake condition satisfied.
                            betLogic.SysCond.StakeBelowMin = true;
                        }

                    }

                    // Largest-stake bet, or an empty BetToPlace when there are none; it is stored
                    // as the next stake for display.
                    BetToPlace betChanceOfWinning = new BetToPlace();
                    if (betLogic.BetsToPlaceList.Count > 0)
                        betChanceOfWinning = betLogic.BetsToPlaceList.OrderByDescending(x => x.Size).First();
                    betLogic.SysCond.BSPLiability = bspLiability;


                    // A minimum below 1 needs at least one runner per filter; otherwise the count
                    // must reach the minimum. Example: minimum 2 with three runners in the odds
                    // range gives MinMaxOdds true.
                    if (system.MinNumberofBets < 1)
                    {
                        betLogic.SysCond.MinMaxOdds = runnersInMarketWithBetCritiria > 0;
                        betLogic.SysCond.DontBetOnReserves = (system.SkipReserves == false || matchedFavRangeRunnersWithoutResCount > 0);
                        betLogic.SysCond.MaxBackLayPriceRatio = bookRunnersCount > 0;
                        betLogic.SysCond.MinMaxPercentMoney = percentMoneyRunnersCount > 0;
                    }
                    else
                    {
                        betLogic.SysCond.MinMaxOdds = runnersInMarketWithBetCritiria >= system.MinNumberofBets;
                        betLogic.SysCond.DontBetOnReserves = (system.SkipReserves == false || matchedFavRangeRunnersWithoutResCount >= system.MinNumberofBets);
                        betLogic.SysCond.MaxBackLayPriceRatio = bookRunnersCount >= system.MinNumberofBets;
                        betLogic.SysCond.MinMaxPercentMoney = percentMoneyRunnersCount >= system.MinNumberofBets;
                    }

                    // Counts bets that survived every filter, the MaxNumberOfBets cap and the
                    // match checks.
                    betLogic.SysCond.MinNumberofBets = betLogic.BetsToPlaceList.Count >= system.MinNumberofBets;

                    int BetsNotSettledForSystem = 0;
                    int BetsNotSettledMarketCountInclAllSystems = 0;
                    // With expiry on, only bets placed within the last ExpireUnsettledBetsTime
                    // seconds count; e.g. 3600 counts the last hour. Each entry adds one.
                    if (ExpireUnsettledBetsEnabled)
                    {
                        DateTime expireUnsetteledDT = DateTime.UtcNow.AddSeconds(-ExpireUnsettledBetsTime);
                        BetsNotSettledForSystem = (from x in BetsNotSettledDict.ToArray().Where(x => x.Value.SystemName == system.SystemName && x.Value.TimePlaced > expireUnsetteledDT) select x.Value.MarketId).Count();
                        BetsNotSettledMarketCountInclAllSystems = (from x in BetsNotSettledDict.ToArray().Where(x => x.Value.TimePlaced > expireUnsetteledDT) select x.Value.MarketId).Count();
                    }

                    else
                    {
                        BetsNotSettledForSystem = (from x in BetsNotSettledDict.ToArray().Where(x => x.Value.SystemName == system.SystemName) select x.Value.MarketId).Count();
                        BetsNotSettledMarketCountInclAllSystems = (from x in BetsNotSettledDict.ToArray() select x.Value.MarketId).Count();
                    }

                    // -1 disables the all-system limit. Both limits are inclusive, e.g. allowed 2
                    // with 2 unsettled passes.
                    if (system.UnsettledBetsAnySystem == -1)
                    {
                        betLogic.SysCond.UnsettledBetsAllowed = BetsNotSettledForSystem <= system.UnsettledBetsAllowed;
                    }
                    else
                        betLogic.SysCond.UnsettledBetsAllowed = BetsNotSettledForSystem <= system.UnsettledBetsAllowed && BetsNotSettledMarketCountInclAllSystems <= system.UnsettledBetsAnySystem;

                    betLogic.SysCond.MarketId = marketBook.MarketId;
                    betLogic.SysCond.EventName = marketCatalogue.Event.Name;
                    betLogic.SysCond.MarketName = marketCatalogue.MarketName;
                    betLogic.SysCond.System = system.SystemName;
                    betLogic.SysCond.SystemIndex = system.SystemIndex;

                    betLogic.SysCond.SystemDisplayName = (system.SystemDisplayNameShort.Trim());

                    // The negated result must stay strictly below MaxStakeLiability. Example: a
                    // result of -50 with a maximum of 100 passes.
                    double Bet = CalculateLiabilityofPotentialBets(betLogic.BetsToPlaceList);

                    betLogic.SysCond.LiabilityTotal = ((-Bet) < system.MaxStakeLiability);

                    betLogic.SysCond.Runners = betRunnerList.ToString();

                    // Inclusive. Example: a book of 75 with a maximum of 100 passes.
                    betLogic.SysCond.MaxBookOfSelections = bookOfSelections <= system.MaxBookOfSelections;

                    // Without stats, the P/L and win/loss flags keep their defaults.
                    if (system.StakingPlan != null && system.StakingPlan.StakingProgress != null && system.StakingPlan.StakingProgress.StakingStats != null)
                    {
                        if (system.TrailingStop)
                        {
                            // Trailing stop measures the fall from the peak balance. Example: peak
                            // 120 and balance 95 give 25, which passes with LossAmount 30.
                            double currentTrailLoss = system.StakingPlan.StakingProgress.StakingStats.BalanceMax - system.StakingPlan.StakingProgress.StakingStats.Balance;
                            betLogic.SysCond.LossAmount = currentTrailLoss < system.LossAmount;
                        }
                        else
                            betLogic.SysCond.LossAmount = system.StakingPlan.StakingProgress.StakingStats.PLCum > -system.LossAmount;

                        // Each limit is strict: reaching ProfitAmount, MaxLosers, MaxWinners or a
                        // consecutive count fails its flag.
                        betLogic.SysCond.ProfitAmount = system.StakingPlan.StakingProgress.StakingStats.PLCum < system.ProfitAmount;
                        betLogic.SysCond.MaxLosers = system.StakingPlan.StakingProgress.StakingStats.Losses < system.MaxLosers;
                        betLogic.SysCond.MaxWinners = system.StakingPlan.StakingProgress.StakingStats.Wins < system.MaxWinners;

                        betLogic.SysCond.ConsecLosers = system.StakingPlan.StakingProgress.StakingStats.LossesConsec < system.ConsecutiveLosers;
                        betLogic.SysCond.ConsecWinners = system.StakingPlan.StakingProgress.StakingStats.WinsConsec < system.ConsecutiveWinners;
                    }

                    // One TargetBalance per system, created on first use. Its fields are filled
                    // only while null, so the first values computed hold for the session.
                    if (!TargetBalanceDict.TryGetValue(system.SystemName, out TargetBalance targetBalance))
                    {
                        targetBalance = new TargetBalance();
                        TargetBalanceDict.AddOrUpdate(system.SystemName, targetBalance, (key, oldValue) => targetBalance);
                    }

                    // Live mode measures against the account balance alone.
                    if (IsBettingLive)
                    {
                        if (targetBalance.SessionStartingBalance == null)
                            targetBalance.SessionStartingBalance = Math.Round(User.TotalBalance, 2);

                        if (targetBalance.TargetBalanceAmount == null)
                            targetBalance.TargetBalanceAmount = Math.Round(system.BankIncrease, 2);

                        if (targetBalance.TargetBalancePerc == null)
                        {
                            if (system.BankPercIncrease > 0)
                            {
                                // Example: starting balance 200 with BankPercIncrease 10 gives 20,
                                // so the target is 220.
                                double percAmount = Math.Abs((double)(targetBalance.SessionStartingBalance) * (system.BankPercIncrease / 100.0));
                                targetBalance.TargetBalancePerc = Math.Round((double)targetBalance.SessionStartingBalance + percAmount, 2);
                            }
                            else
                                targetBalance.TargetBalancePerc = null;
                        }

                        // An amount below 0.00001 counts as unset. With no percentage target
                        // either, the check is switched off and control jumps past the rest of the
                        // balance logic.
                        if (targetBalance.TargetBalanceAmount.GetValueOrDefault() < 0.00001)
                        {
                            if (targetBalance.TargetBalancePerc == null)
                            {
                                betLogic.SysCond.BankIncrease = true; //Effectively turning off Bank Increase, as no amount values found and no perc balance value
                                goto SkipTotalBalanceCheck;
                            }

                        }

                        // True while the balance is below the set target or targets. With both
                        // set, the balance must be below both. Example: 250 and 220 with a balance
                        // of 230 fail.
                        if (targetBalance.TargetBalanceAmount.GetValueOrDefault() < 0.00001)
                        {
                            betLogic.SysCond.BankIncrease = User.TotalBalance < (double)targetBalance.TargetBalancePerc;
                        }
                        else if (targetBalance.TargetBalancePerc == null)
                        {
                            betLogic.SysCond.BankIncrease = User.TotalBalance < (double)targetBalance.TargetBalanceAmount;
                        }
                        else
                        {
                            betLogic.SysCond.BankIncrease = (User.TotalBalance < (double)targetBalance.TargetBalanceAmount) && (User.TotalBalance < (double)targetBalance.TargetBalancePerc);
                        }
                    }
                    else
                    {
                        // When not live, the balance is the account balance plus the P/L of every
                        // system that has a staking plan with progress and stats.
                        double aggregateProfitLoss = 0;
                        foreach (ControlSettings cs in SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
                        {
                            if (cs.StakingPlan != null && cs.StakingPlan.StakingProgress != null && cs.StakingPlan.StakingProgress.StakingStats != null)
                                aggregateProfitLoss += cs.StakingPlan.StakingProgress.StakingStats.PLCum;
                        }

                        // The non-live starting balance includes the aggregate P/L, so targets are
                        // measured on the same basis as the comparisons below.
                        if (targetBalance.SessionStartingBalance == null)
                            targetBalance.SessionStartingBalance = Math.Round(User.TotalBalance + aggregateProfitLoss, 2);

                        if (targetBalance.TargetBalanceAmount == null)
                            targetBalance.TargetBalanceAmount = Math.Round(system.BankIncrease, 2);

                        if (targetBalance.TargetBalancePerc == null)
                        {
                            if (system.BankPercIncrease > 0)
                            {
                                double percAmount = Math.Abs((double)(targetBalance.SessionStartingBalance) * (system.BankPercIncrease / 100.0));
                                targetBalance.TargetBalancePerc = Math.Round((double)(targetBalance.SessionStartingBalance) + percAmount, 2);
                            }
                            else
                                targetBalance.TargetBalancePerc = null;
                        }

                        // Same unset rule as in live mode: neither target set disables the check.
                        if (targetBalance.TargetBalanceAmount.GetValueOrDefault() < 0.00001)
                        {
                            if (targetBalance.TargetBalancePerc == null)
                            {
                                betLogic.SysCond.BankIncrease = true; //Effectively turning off Bank Increase, as no amount values found and no perc balance value
                                goto SkipTotalBalanceCheck;
                            }
                        }

                        // Same comparisons as in live mode, but against the account balance plus
                        // the aggregate P/L.
                        if (targetBalance.TargetBalanceAmount.GetValueOrDefault() < 0.00001)
                        {
                            betLogic.SysCond.BankIncrease = (User.TotalBalance + aggregateProfitLoss) < (double)targetBalance.TargetBalancePerc;
                        }
                        else if (targetBalance.TargetBalancePerc == null)
                        {
                            betLogic.SysCond.BankIncrease = (User.TotalBalance + aggregateProfitLoss) < (double)targetBalance.TargetBalanceAmount;
                        }
                        else
                        {
                            betLogic.SysCond.BankIncrease = ((User.TotalBalance + aggregateProfitLoss) < (double)targetBalance.TargetBalanceAmount)
                                && ((User.TotalBalance + aggregateProfitLoss) < (double)targetBalance.TargetBalancePerc);
                        }

                    }

                // Reached both normally and from the jumps above; the two extra-scenario flags are
                // always true.
                SkipTotalBalanceCheck:
                    betLogic.SysCond.ExtraScenarios = true;
                    betLogic.SysCond.ExtraScenarios2 = true;

                    // The latest SysCond replaces any earlier entry with the same UniqueId.
                    ConditionsDict.AddOrUpdate(betLogic.SysCond.UniqueId, betLogic.SysCond, (key, oldValue) => betLogic.SysCond);

                    //Show NextStake in All Bets History
                    if (betLogic.SysCond.NoExisitingBetsforSystem && betLogic.SysCond.MarketSelected && !betLogic.SysCond.BetTimeWindowElapsed)
                    {
                        // Keeps, per system, the earliest upcoming market. The entry is replaced
                        // when this market starts no later than the stored one, or when the stored
                        // one has already started.
                        if (NextStakeInfoDict.TryGetValue(system.SystemName, out NextStakeInfo nextStakeInfo))
                        {
                            if (marketCatalogue.MarketStartTime <= nextStakeInfo.MarketStartTime || nextStakeInfo.MarketStartTime < DateTime.UtcNow)
                            {
                                NextStakeInfo newNextStakeInfo = new NextStakeInfo();
                                newNextStakeInfo.SystemName = system.SystemName;
                                newNextStakeInfo.MarketId = marketBook.MarketId;
                                newNextStakeInfo.MarketStartTime = marketCatalogue.MarketStartTime;
                                newNextStakeInfo.BetToPlace = betChanceOfWinning;
                                NextStakeInfoDict.AddOrUpdate(system.SystemName, newNextStakeInfo, (key, oldValue) => newNextStakeInfo);
                            }
                        }
                        else
                        {
                            NextStakeInfo newNextStakeInfo = new NextStakeInfo();
                            newNextStakeInfo.SystemName = system.SystemName;
                            newNextStakeInfo.MarketId = marketBook.MarketId;
                            newNextStakeInfo.MarketStartTime = marketCatalogue.MarketStartTime;
                            newNextStakeInfo.BetToPlace = betChanceOfWinning;
                            NextStakeInfoDict.AddOrUpdate(system.SystemName, newNextStakeInfo, (key, oldValue) => newNextStakeInfo);
                        }
                    }

                    // Set true here, before the sequence advance that reads it.
                    betLogic.SysCond.AllBetsAllowed = true;

                    // Advances the trap sequence only when this evaluation meets every condition
                    // while betting is active. Example: "3,5,1" at index 2 moves to index 0 and
                    // value 3.
                    if (trapStallSequenceIndex > -1 && IsBettingActive && betLogic.SysCond.AllConditionsMet && betLogic.SysCond.AllBetsAllowed)
                    {
                        system.TrapStallCurrentSequence = trapStallNextValue;
                        system.TrapStallCurrentSequenceIndex = trapStallNextIndex;
                    }
                    // Same rule for the favourite sequence, which wraps in the same way.
                    if (favouriteSequenceIndex > -1 && IsBettingActive && betLogic.SysCond.AllConditionsMet && betLogic.SysCond.AllBetsAllowed)
                    {
                        system.FavouriteCurrentSequence = favouriteNextValue;
                        system.FavouriteCurrentSequenceIndex = favouriteNextIndex;
                    }

                }
            }
            catch (Exception ex)
            {
                // The error is logged, and the partly filled BetLogic is still returned.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }

            return betLogic;
        }

    }
}
