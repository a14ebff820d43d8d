/*
 * Turns the streamed snapshot for the selected market, or for every market when DisplayAllMarkets
 * is set, into rows of the live-data grid, and keeps the back and lay book labels current. Each
 * refresh joins the snapshot's runners with the market catalogue and other model dictionaries.
 * Rows are found by a market-plus-selection key: existing rows are updated in place, and runners
 * without one get a new row. Stale rows are then removed, and new ones are appended and sorted. An
 * interlocked flag lets only one refresh run at a time, and an overlapping call returns at once.
 * Manual runner selections live in a shared model dictionary, written through a callback each new
 * row receives and read back on every refresh.
 */
using BetBotPro.Helpers;
using Betfair.ESASwagger.Model;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        #region LiveData

        /// <summary>
        /// Refreshes LiveDataSource from Model.MarketSnapDict. With forceRefresh the grid is
        /// emptied first, so every runner of the market is rebuilt as a new row in this pass.
        /// Failures are logged, not rethrown.
        /// </summary>
        private void LiveDataStreamingRefresh(bool forceRefresh = false)
        {
            try
            {
                // Atomically moves m_InFunction from 0 to 1. If it was already 1, another refresh
                // is running, and this call is dropped rather than queued, so its data waits for
                // the next call.
                if (Interlocked.CompareExchange(ref m_InFunction, value: 1, comparand: 0) != 0)
                {
                    return;
                }

                try
                {
                    if (forceRefresh)
                    {
                        LiveDataSource.Clear();
                    }

                    // With nothing selected, the grid and both book labels are emptied. This
                    // happens in all-markets mode as well.
                    if (EventDataSelectedItem == null)
                    {
                        LiveDataSource.Clear();
                        MarketBackBook = "";
                        MarketLayBook = "";
                        return;
                    }

                    // When no snapshot exists yet for the selected market, the call returns with
                    // the grid untouched, so rows from an earlier pass stay visible.
                    if (!Model.MarketSnapDict.TryGetValue(EventDataSelectedItem.MarketId, out var marketSnap))
                    {
                        return;
                    }

                    List<LiveData> listToDelete;
                    // In single-market mode, rows belonging to any market other than the selected
                    // one are marked for removal.
                    if (!ApplicationSettings.DisplayAllMarkets)
                    {
                        if (EventDataSelectedItem == null)
                        {
                            listToDelete = LiveDataSource.ToList();
                        }
                        else
                        {
                            listToDelete = LiveDataSource.Where(item => EventDataSelectedItem.MarketId != item.MarketId).ToList();
                        }
                        // The first row belongs to this market, but the row count differs from the
                        // runner count, so every current row is marked. Marked rows are not
                        // matched in the loop below, so every runner gets a new row, and the
                        // marked rows are removed after it.
                        if (LiveDataSource.Count > 0 && LiveDataSource.First().MarketId == marketSnap.MarketId && LiveDataSource.Count != marketSnap.MarketRunners.Count)
                        {
                            listToDelete = LiveDataSource.ToList();
                        }
                    }
                    else
                    {
                        // In all-markets mode, only rows whose market has dropped out of the
                        // snapshot dictionary are marked.
                        listToDelete = LiveDataSource.Where(item => !Model.MarketSnapDict.ContainsKey(item.MarketId)).ToList();
                    }

                    var listToAdd = new List<LiveData>();

                    if (!ApplicationSettings.DisplayAllMarkets)
                    {
                        // Single-market mode continues only while the snapshot's id matches the
                        // selected market; otherwise pending deletions are applied and the call
                        // ends.
                        if (EventDataSelectedItem == null || EventDataSelectedItem.MarketId != marketSnap.MarketId)
                        {
                            if (listToDelete.Count > 0)
                            {
                                LiveDataSource.Remove(listToDelete);
                            }
                            return;
                        }
                    }

                    // Publishes this market's stream statistics to the StreamingModelStats
                    // property when the model holds them.
                    if (Model.StreamingModelStatsDict.TryGetValue(marketSnap.MarketId, out var streamingModelStats))
                    {
                        StreamingModelStats = streamingModelStats;
                    }

                    // Market book totals as fractions (the snapshot holds percentages), taken from
                    // the first non-removed runner that reaches the book step. They stay 0 when
                    // every runner is skipped, and a 0 leaves the labels unchanged at the end.
                    var BackBook = 0.0;
                    var LayBook = 0.0;
                    // All row work needs the catalogue entry. Without it no row is added or
                    // updated, though deletions are still applied further down.
                    if (Model.MarketCatalogueDict.TryGetValue(marketSnap.MarketId, out var marketCat))
                    {
                        // Maps each SelectionId to its index in the catalogue's runner list, so
                        // catalogue names, sort priority and metadata can be found for each
                        // streamed runner. A repeated SelectionId keeps the last index.
                        var runnerPositions = new ConcurrentDictionary<long, int>();
                        for (int i = 0; i < marketCat.Runners.Count; i++)
                        {
                            runnerPositions.AddOrUpdate(marketCat.Runners[i].SelectionId, i, (key, oldValue) => i);
                        }

                        // bspReconciled is true only if the market was already recorded as
                        // reconciled before this call. When the snapshot reports reconciliation
                        // for the first time, the market is recorded but the flag stays false.
                        // That pass therefore still refreshes unchanged rows to pick up the final
                        // BSP, and later passes may skip them.
                        bool bspReconciled = false;
                        string reconciled;
                        if (MarketsWithBSPReconciled.TryGetValue(marketSnap.MarketId, out reconciled))
                        {
                            bspReconciled = true;
                        }
                        else if (marketSnap.MarketDefinition.BspReconciled.GetValueOrDefault(false))
                        {
                            MarketsWithBSPReconciled.AddOrUpdate(marketSnap.MarketId, marketSnap.MarketId, (key, oldValue) => marketSnap.MarketId);
                        }

                        // The JSON market data is used only when building new rows, for the race
                        // name and event type id.
                        Model.AllMarketsDict.TryGetValue(marketSnap.MarketId, out var marketJSONData);

                        // Only one level of the price ladder is captured, so each array holds just
                        // the best back or lay entry.
                        int maxPrices = 1;

                        // Iterates a copy of the runner list, so changes to the snapshot's list
                        // during the loop do not break enumeration.
                        foreach (var runner in marketSnap.MarketRunners.ToList())
                        {
                            // The indexer throws if a streamed runner is absent from the
                            // catalogue. The exception ends the pass: the finally releases the
                            // guard and the outer catch logs it.
                            var pos = runnerPositions[runner.RunnerId.SelectionId];

                            // The row key joins the string market id and the numeric selection id
                            // with no separator; for example "1.2345" and 678 give "1.2345678".
                            // The same concatenation serves as the manual-selection key.
                            var id = marketSnap.MarketId + runner.RunnerId.SelectionId;
                            var BackPrices = new double?[maxPrices];
                            var BackVolumes = new double?[maxPrices];
                            var LayPrices = new double?[maxPrices];
                            var LayVolumes = new double?[maxPrices];
                            for (int i = 0; i < maxPrices; i++)
                            {
                                // With VirtualPrices the display ladders are read, otherwise the
                                // plain best-available ladders. A ladder shorter than the level
                                // leaves that entry null.
                                if (marketSnap.VirtualPrices)
                                {
                                    // Virtual prices
                                    if (runner.Prices.BestDisplayAvailableToBack.Count > i)
                                    {
                                        BackPrices[i] = runner.Prices.BestDisplayAvailableToBack[i].Price;
                                        BackVolumes[i] = runner.Prices.BestDisplayAvailableToBack[i].Size;
                                    }
                                    if (runner.Prices.BestDisplayAvailableToLay.Count > i)
                                    {
                                        LayPrices[i] = runner.Prices.BestDisplayAvailableToLay[i].Price;
                                        LayVolumes[i] = runner.Prices.BestDisplayAvailableToLay[i].Size;
                                    }
                                }
                                else
                                {
                                    if (runner.Prices.BestAvailableToBack.Count > i)
                                    {
                                        BackPrices[i] = runner.Prices.BestAvailableToBack[i].Price;
                                        BackVolumes[i] = runner.Prices.BestAvailableToBack[i].Size;
                                    }
                                    if (runner.Prices.BestAvailableToLay.Count > i)
                                    {
                                        LayPrices[i] = runner.Prices.BestAvailableToLay[i].Price;
                                        LayVolumes[i] = runner.Prices.BestAvailableToLay[i].Size;
                                    }
                                }
                            }

                            // Searches the grid linearly for this runner's row. A match takes the
                            // in-place update branch; no match builds a new row, which is inserted
                            // after the loop.
                            var liveData1 = LiveDataSource.FirstOrDefault(x => x.UniqueId == id && !listToDelete.Contains(x));
                            if (liveData1 != null)
                            {
                                // An existing row is skipped when its snapshot has not changed
                                // since Model.LastViewModelUpdate, unless this is the first pass
                                // to see the market reconciled. A skipped row keeps all its fields
                                // and adds nothing to the book totals.
                                if (!(marketSnap.Updated > Model.LastViewModelUpdate))
                                {
                                    if (!marketSnap.MarketDefinition.BspReconciled.GetValueOrDefault(false) || bspReconciled)
                                    {
                                        continue;
                                    }
                                }

                                var uniqueIdLiveData = liveData1.MarketId+ liveData1.SelectionId;

                                // Reapplies the stored manual selection. A runner with no entry
                                // keeps its current ManualBet value.
                                if (Model.ManualSelectedRunnersDict.TryGetValue(uniqueIdLiveData, out var selectionData))
                                {
                                    if (liveData1.ManualBet != selectionData.IsSelected)
                                    {
                                        liveData1.ManualBet = selectionData.IsSelected;
                                    }

                                }


                                // Each property is assigned only when it differs, so
                                // property-change work happens only for real changes.
                                if (liveData1.StartTime != marketCat.ActualMarketStartTime)
                                {
                                    liveData1.StartTime = marketCat.ActualMarketStartTime;
                                }

                                if (liveData1.LocalTimeOffset != ApplicationSettings.LocalTimeDisplay)
                                {
                                    liveData1.LocalTimeOffset = ApplicationSettings.LocalTimeDisplay;
                                }

                                // Numeric fields change only when they differ by more than 0.0001,
                                // so 2.5 against 2.50005 is kept and 2.5 against 2.52 is updated.
                                // Nulls compare as 0, so a move between 0 and null leaves the row
                                // as it was.
                                if (Math.Abs(liveData1.Back1Price.GetValueOrDefault() - BackPrices[0].GetValueOrDefault()) > 0.0001)
                                {
                                    liveData1.Back1Price = BackPrices[0];
                                }

                                if (Math.Abs(liveData1.Lay1Price.GetValueOrDefault() - LayPrices[0].GetValueOrDefault()) > 0.0001)
                                {
                                    liveData1.Lay1Price = LayPrices[0];
                                }

                                if (Math.Abs(liveData1.Back1Volume.GetValueOrDefault() - BackVolumes[0].GetValueOrDefault()) > 0.0001)
                                {
                                    liveData1.Back1Volume = BackVolumes[0];
                                }

                                if (Math.Abs(liveData1.Lay1Volume.GetValueOrDefault() - LayVolumes[0].GetValueOrDefault()) > 0.0001)
                                {
                                    liveData1.Lay1Volume = LayVolumes[0];
                                }

                                // Removed runners keep their last book values and do not feed the
                                // market totals. A missing status counts as Active.
                                if (runner.Definition.Status.GetValueOrDefault(RunnerDefinition.StatusEnum.Active) != RunnerDefinition.StatusEnum.Removed)
                                {
                                    if (Math.Abs(liveData1.BackBook.GetValueOrDefault() - marketSnap.BackBook) > 0.0001)
                                    {
                                        liveData1.BackBook = marketSnap.BackBook;
                                    }

                                    if (Math.Abs(liveData1.LayBook.GetValueOrDefault() - marketSnap.LayBook) > 0.0001)
                                    {
                                        liveData1.LayBook = marketSnap.LayBook;
                                    }

                                    // The first qualifying runner sets the totals. All runners
                                    // read the same market snapshot, so later ones would give the
                                    // same figures; a BackBook of 102.5 becomes 1.025.
                                    if (BackBook <= 0.001)
                                    {
                                        BackBook = marketSnap.BackBook / 100;
                                    }

                                    if (LayBook <= 0.001)
                                    {
                                        LayBook = marketSnap.LayBook / 100;
                                    }
                                }

                                var inPlay = marketSnap.MarketDefinition.InPlay.GetValueOrDefault(false) ? "In Play" : "";
                                if (liveData1.Inplay != inPlay)
                                {
                                    liveData1.Inplay = inPlay;
                                }

                                // New rows default a missing status to Active, but here a missing
                                // status becomes an empty string, because ToString of an empty
                                // nullable returns "".
                                var status = runner.Definition.Status.ToString();
                                if (liveData1.RunnerStatus != status)
                                {
                                    liveData1.RunnerStatus = status;
                                }
                                // A missing market status is shown as Inactive.
                                var marketStatus = (marketSnap.MarketDefinition.Status.GetValueOrDefault(MarketDefinition.StatusEnum.Inactive).ToString()) ?? "";
                                if (liveData1.MarketStatus != marketStatus)
                                {
                                    liveData1.MarketStatus = marketStatus;
                                }

                                // After reconciliation the runner definition's actual BSP is
                                // shown, and it is hidden when missing or not positive. Before
                                // that the near projected starting price from the ladder is shown,
                                // visible only when positive.
                                if (marketSnap.MarketDefinition.BspReconciled.GetValueOrDefault(false))
                                {
                                    if (runner.Definition.Bsp.GetValueOrDefault(0) > 0.0)
                                    {
                                        if (Math.Abs(liveData1.BSP.GetValueOrDefault() - runner.Definition.Bsp.Value) > 0.0001)
                                        {
                                            liveData1.BSP = runner.Definition.Bsp.Value;
                                        }
                                        if (runner.Definition.Bsp.Value > 0)
                                        {
                                            liveData1.IsBSPVisible = true;
                                        }
                                        else
                                        {
                                            liveData1.IsBSPVisible = false;
                                        }
                                    }
                                    else
                                    {
                                        liveData1.IsBSPVisible = false;
                                    }
                                }
                                else
                                {

                                    if (Math.Abs(liveData1.BSP.GetValueOrDefault() - runner.Prices.StartingPriceNear) > 0.0001)
                                    {
                                        liveData1.BSP = runner.Prices.StartingPriceNear;
                                    }
                                    if (runner.Prices.StartingPriceNear > 0.0)
                                    {
                                        liveData1.IsBSPVisible = true;
                                    }
                                    else
                                    {
                                        liveData1.IsBSPVisible = false;
                                    }
                                }
                                

                                // Silks are filled only while the row has none, so an image
                                // fetched in the background after the row was created is attached
                                // on a later refresh.
                                if (liveData1.EventTypeName.Contains("Horse Racing"))
                                {
                                    if (liveData1.SilkImage == null)
                                    {
                                        // Betdaq silks are keyed by selection id and drawn without
                                        // a white background. Other silks are keyed by the
                                        // catalogue's COLOURS_FILENAME metadata and drawn on
                                        // white.
                                        if (mainExchange == Models.Exchange.Betdaq)
                                        {
                                            if (silkDictionary.TryGetValue($"{runner.RunnerId.SelectionId}", out var silk))
                                            {
                                                liveData1.SilkImage = silk;
                                                liveData1.WhiteSilkBackground = false;
                                            }
                                        }
                                        else
                                        {
                                            if (marketCat.Runners[pos].Metadata.ContainsKey("COLOURS_FILENAME") && marketCat.Runners[pos].Metadata["COLOURS_FILENAME"] != null)
                                            {
                                                if (silkDictionary.TryGetValue(marketCat.Runners[pos].Metadata["COLOURS_FILENAME"], out var silk))
                                                {
                                                    liveData1.SilkImage = silk;
                                                    liveData1.WhiteSilkBackground = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                // These figures are copied straight from the snapshot runner
                                // whenever they differ.
                                if (liveData1.PotentialSelection != runner.PotentialSelection)
                                {
                                    liveData1.PotentialSelection = runner.PotentialSelection;
                                }

                                if (liveData1.SelectionInSystems != runner.SelectionInSystems)
                                {
                                    liveData1.SelectionInSystems = runner.SelectionInSystems;
                                }

                                // Traded volume only moves up; a lower value from the stream
                                // leaves the shown one in place.
                                if (runner.Prices.TradedVolume > liveData1.TradedVolume)
                                {
                                    liveData1.TradedVolume = runner.Prices.TradedVolume;
                                }

                                if (runner.PercentageMoney != liveData1.PercentageMoney)
                                {
                                    liveData1.PercentageMoney = runner.PercentageMoney;
                                }
                            }
                            else
                            {
                                // Builds a row for a runner not yet shown. It is collected in
                                // listToAdd and inserted after the loop, so the grid changes in
                                // one batch.
                                var liveData = new LiveData();

                                if (liveData.ManualSelectionAction == null)
                                {
                                    // Gives the row the callback that writes its manual selection
                                    // changes back into Model.ManualSelectedRunnersDict.
                                    liveData.ManualSelectionAction = UpdateManualSelectionDict;
                                }

                                liveData.RunnerStatus = runner.Definition.Status.GetValueOrDefault(RunnerDefinition.StatusEnum.Active).ToString();
                                liveData.MarketStatus = marketSnap.MarketDefinition.Status.GetValueOrDefault(MarketDefinition.StatusEnum.Inactive).ToString() ?? "";
                                liveData.Inplay = marketSnap.MarketDefinition.InPlay.GetValueOrDefault(false) ? "In Play" : "";
                                // Names, ids and sort priority come from the catalogue entry at
                                // the runner's index. Race name and event type id come from the
                                // JSON market data.
                                liveData.Runner = marketCat.Runners[pos].RunnerName;
                                liveData.MarketName = marketCat.MarketName;
                                liveData.Country = marketCat.Event.CountryCode;
                                liveData.EventId = marketCat.Event.Id;
                                liveData.EventName = marketCat.Event.Name;
                                liveData.EventTypeName = marketCat.EventType.Name;
                                liveData.MarketId = marketCat.MarketId;
                                liveData.MarketType = marketCat.Description.MarketType;
                                liveData.RaceName = marketJSONData.RaceName;
                                liveData.StartTime = marketCat.ActualMarketStartTime;
                                liveData.LocalTimeOffset = ApplicationSettings.LocalTimeDisplay;
                                liveData.EventTypeId = marketJSONData.EventTypeId;
                                liveData.SelectionId = runner.RunnerId.SelectionId;
                                liveData.UniqueId = id;
                                liveData.SortPriority = marketCat.Runners[pos].SortPriority;

                                // Starts with no white background; only a silk found by
                                // COLOURS_FILENAME switches it on.
                                liveData.WhiteSilkBackground = false;

                                var uniqueIdLiveData = liveData.MarketId + liveData.SelectionId;

                                if (Model.ManualSelectedRunnersDict.TryGetValue(uniqueIdLiveData, out var selectionData))
                                {
                                    liveData.ManualBet = selectionData.IsSelected;
                                }

                                // For horse racing, the CLOTH_NUMBER metadata becomes the No
                                // column, and a silk is attached when it is already cached.
                                if (liveData.EventTypeName.Contains("Horse Racing"))
                                {
                                    if (marketCat.Runners[pos].Metadata != null)
                                    {
                                        if (marketCat.Runners[pos].Metadata.ContainsKey("CLOTH_NUMBER") && marketCat.Runners[pos].Metadata["CLOTH_NUMBER"] != null)
                                        {
                                            liveData.No = marketCat.Runners[pos].Metadata["CLOTH_NUMBER"];
                                        }

                                        if (mainExchange == Models.Exchange.Betdaq)
                                        {
                                            if (silkDictionary.TryGetValue($"{runner.RunnerId.SelectionId}", out var silk))
                                            {
                                                liveData.SilkImage = silk;
                                                liveData.WhiteSilkBackground = false;
                                            }
                                        }
                                        else
                                        {
                                            if (marketCat.Runners[pos].Metadata.ContainsKey("COLOURS_FILENAME") && marketCat.Runners[pos].Metadata["COLOURS_FILENAME"] != null)
                                            {
                                                // When the silk is not cached yet, a background task
                                                // fetches the market's silks and the row is created
                                                // without one. The update branch attaches the silk
                                                // once it reaches the cache.
                                                if (!silkDictionary.ContainsKey(marketCat.Runners[pos].Metadata["COLOURS_FILENAME"]))
                                                {
                                                    Task.Run(() => GetBetfairHorseSilks(marketCat, marketSnap));
                                                }
                                                else
                                                {
                                                    if (silkDictionary.TryGetValue(marketCat.Runners[pos].Metadata["COLOURS_FILENAME"], out var silk))
                                                    {
                                                        liveData.SilkImage = silk;
                                                        liveData.WhiteSilkBackground = true;
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                                else if (liveData.EventTypeName.Contains("Greyhound"))
                                {
                                    if (mainExchange == Models.Exchange.Betdaq)
                                    {
                                        var cloth = marketCat.Runners[pos].Metadata["CLOTH_NUMBER"];

                                        liveData.No = cloth;

                                        // The relative path is both the file path, resolved
                                        // against the current working directory, and the cache
                                        // key. Each file is read once and then reused from the
                                        // cache. A missing file leaves the row without an image.
                                        var silkKey = $"Content/Sports/greyhoundTrap{cloth}.png";
                                        if (!silkDictionary.ContainsKey(silkKey) && File.Exists(silkKey))
                                        {
                                            var raw = File.ReadAllBytes(silkKey);
                                            // AddOrUpdate replaces an entry that another thread
                                            // cached between the check and the read, so the same
                                            // bytes end up stored either way.
                                            silkDictionary.AddOrUpdate(silkKey, raw, (key, oldValue) => raw);
                                        }

                                        if (silkDictionary.TryGetValue(silkKey, out var silk))
                                        {
                                            liveData.SilkImage = silk;
                                        }
                                    }
                                    else if (liveData.Runner[1].Equals('.'))
                                    {
                                        var cloth = liveData.Runner[0].ToString();
                                        liveData.No = cloth;

                                        var silkKey = $"Content/Sports/greyhoundTrap{cloth}.png";
                                        if (!silkDictionary.ContainsKey(silkKey) && File.Exists(silkKey))
                                        {
                                            var raw = File.ReadAllBytes(silkKey);
                                            silkDictionary.AddOrUpdate(silkKey, raw, (key, oldValue) => raw);
                                        }

                                        if (silkDictionary.TryGetValue(silkKey, out var silk))
                                        {
                                            liveData.SilkImage = silk;
                                        }
                                    }
                                }

                                // Fallback for any sport: the text before the first dot of the
                                // runner name becomes the No, e.g. "12. Quick Step" gives "12".
                                if (string.IsNullOrEmpty(liveData.No) && liveData.Runner.Contains("."))
                                {
                                    liveData.No = liveData.Runner.Split('.')[0];
                                }

                                // Only the best level from each array is stored on the row.
                                liveData.Back1Price = BackPrices[0];
                                liveData.Lay1Price = LayPrices[0];
                                liveData.Back1Volume = BackVolumes[0];
                                liveData.Lay1Volume = LayVolumes[0];

                                if (runner.Definition.Status.GetValueOrDefault(RunnerDefinition.StatusEnum.Active) != RunnerDefinition.StatusEnum.Removed)
                                {
                                    liveData.BackBook = marketSnap.BackBook;
                                    liveData.LayBook = marketSnap.LayBook;

                                    if (BackBook <= 0.001)
                                    {
                                        BackBook = marketSnap.BackBook / 100;
                                    }

                                    if (LayBook <= 0.001)
                                    {
                                        LayBook = marketSnap.LayBook / 100;
                                    }
                                }

                                // For a new row, the BSP source depends on in-play state rather
                                // than reconciliation. In play, the definition's BSP is shown when
                                // positive. Otherwise, including when in-play state is unknown,
                                // the near projected price is shown, visible only when positive.
                                if (marketSnap.MarketDefinition.InPlay.HasValue)
                                {
                                    if (marketSnap.MarketDefinition.InPlay.Value)
                                    {
                                        if (runner.Definition.Bsp.GetValueOrDefault(0) > 0.0)
                                        {
                                            liveData.BSP = runner.Definition.Bsp.Value;
                                            if (runner.Definition.Bsp.Value > 0)
                                            {
                                                liveData.IsBSPVisible = true;
                                            }
                                            else
                                            {
                                                liveData.IsBSPVisible = false;
                                            }
                                        }
                                        else
                                        {
                                            liveData.IsBSPVisible = false;
                                        }
                                    }
                                    else
                                    {
                                        liveData.BSP = runner.Prices.StartingPriceNear;
                                        if (runner.Prices.StartingPriceNear > 0.0)
                                        {
                                            liveData.IsBSPVisible = true;
                                        }
                                        else
                                        {
                                            liveData.IsBSPVisible = false;
                                        }
                                    }
                                }
                                else
                                {
                                    liveData.BSP = runner.Prices.StartingPriceNear;
                                    if (runner.Prices.StartingPriceNear > 0.0)
                                    {
                                        liveData.IsBSPVisible = true;
                                    }
                                    else
                                    {
                                        liveData.IsBSPVisible = false;
                                    }
                                }

                                liveData.PotentialSelection = runner.PotentialSelection;
                                liveData.SelectionInSystems = runner.SelectionInSystems;
                                liveData.TradedVolume = runner.Prices.TradedVolume;
                                liveData.PercentageMoney = runner.PercentageMoney;
                                listToAdd.Add(liveData);

                            }
                        }
                    }

                    // Deletions are applied after the runner loop. Rows marked for removal are not
                    // matched by UniqueId during this pass.
                    if (listToDelete.Count > 0)
                    {
                        LiveDataSource.Remove(listToDelete);
                    }

                    if (listToAdd.Count > 0)
                    {
                        // New rows are appended and the whole grid is re-sorted. When no row was
                        // added, rows updated in place are not re-sorted.
                        LiveDataSource.AddRange(listToAdd);
                        LiveDataSource.Sort((x, y) =>
                        {
                            // Orders by start time, then market id, then runner sort priority, so
                            // each market's runners stay together in catalogue order.
                            int sortValue = DateTime.Compare(x.StartTimeSort, y.StartTimeSort);
                            if (sortValue == 0)
                            {
                                sortValue = String.Compare(x.MarketIdSort, y.MarketIdSort);
                            }
                            if (sortValue == 0)
                            {
                                sortValue = x.SortPrioritySort.CompareTo(y.SortPrioritySort);
                            }
                            return sortValue;
                        });
                        // Refits the live-data pane's column widths to the new rows.
                        AutoSizeColumnsAction.Invoke("LiveDataPane");
                    }


                    // Book totals are formatted as percentages with one decimal in the current
                    // culture, with a leading space; 1.025 shows as about 102.5%.
                    var newBackBook = "";
                    if (BackBook > 0)
                    {
                        newBackBook = $" {BackBook:P1}";
                    }

                    var newLayBook = "";
                    if (LayBook > 0)
                    {
                        newLayBook = $" {LayBook:P1}";
                    }

                    // A zero total keeps the previous label. The labels are cleared only when
                    // nothing is selected.
                    if (newBackBook.Length > 0)
                    {
                        MarketBackBook = newBackBook;
                    }

                    if (newLayBook.Length > 0)
                    {
                        MarketLayBook = newLayBook;
                    }
                }
                finally
                {
                    // Releases the guard even when the body returns early or throws, so the next
                    // refresh can run.
                    Interlocked.CompareExchange(ref m_InFunction, value: 0, comparand: 1);

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at error level and swallowed, so a failing refresh does
                // not reach the caller.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        /// <summary>
        /// Callback handed to every new row. A selected runner is stored or replaced under its
        /// market-plus-selection key, and a deselected one is removed. The dictionary thus holds
        /// only selected runners, and the next refresh restores ManualBet from it.
        /// </summary>
        private void UpdateManualSelectionDict(string uniqueIdLiveData, SelectionData selectionData)
        {
            if (selectionData.IsSelected)
            {
                Model.ManualSelectedRunnersDict.AddOrUpdate(uniqueIdLiveData, selectionData, (key, oldValue) => selectionData);
                
            }
            else
            {
                // Removing a key that is not present returns false and changes nothing, so
                // deselecting twice is harmless.
                Model.ManualSelectedRunnersDict.TryRemove(uniqueIdLiveData, out _);
            }
        }

        #endregion

    }
}
