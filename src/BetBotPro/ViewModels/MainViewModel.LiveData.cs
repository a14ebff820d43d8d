/*
 * Keeps the live price grid in step with the market data the model holds, and fetches runner silk
 * images from Betdaq. LiveDataRefresh reads Model.MarketBookDict and its catalogue, tree and BSP
 * dictionaries, updates existing LiveData rows in place, builds rows for new runners, then removes
 * stale rows, sorts and shows the overall book percentages. silkDictionary is shared by both
 * paths. GetBetdaqSilks and a file-name download fill it, and the refresh copies its bytes onto
 * rows. Rows with no silk yet are looked up again on each later refresh, so the download and the
 * refresh need not happen in any set order.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.ViewModels.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Downloads one market's silk XML from the Betdaq CDN and stores each selection's decoded
        /// image in silkDictionary under its selection id as a string. A market in
        /// failedSilkDictionary is never tried again. betdaqSilkDownloadRequest only marks a
        /// download in progress, so a second call for the same market is skipped while the first is
        /// running.
        /// </summary>
        private async Task GetBetdaqSilks(MarketCatalogue marketCatalogue)
        {
            try
            {
                // Any earlier exception for this market, such as a bad URL, a failed download,
                // malformed XML, or a missing attribute or base64 payload, put its id here, so
                // such markets are skipped for good.
                if (this.failedSilkDictionary.TryGetValue(marketCatalogue.MarketId, out _))
                {
                    return;
                }
                if (!betdaqSilkDownloadRequest.TryGetValue(marketCatalogue.MarketId, out _))
                {
                    // The in-progress marker is set before the first await, so a call made while
                    // this download is pending sees it and does nothing.
                    this.betdaqSilkDownloadRequest.AddOrUpdate(marketCatalogue.MarketId, marketCatalogue.MarketId, (key, oldValue) => marketCatalogue.MarketId);
                    // The eight-digit year, month and day of the market start forms part of the
                    // file name, together with the market id and a fixed image-size suffix.
                    string marketStartDate = marketCatalogue.MarketStartTime.ToString("yyyyMMdd");
                    string xUrl = $"https://cdn.betdaq.com/exchfilemanager/clothcolours/{marketStartDate}_{marketCatalogue.MarketId}_29x21_png.xml";
                    using (var cleanWeb = new SilkCustomWebClient())
                    {
                        byte[] myDataBuffer = await cleanWeb.DownloadDataTaskAsync(new Uri(xUrl));
                        string xmlSilkData = System.Text.Encoding.UTF8.GetString(myDataBuffer);
                        var silkxDoc = new System.Xml.XmlDocument();
                        silkxDoc.LoadXml(xmlSilkData);
                        // Each Selection node under Market gives one entry. A node without a
                        // selectionId attribute or a SelectionIcon child throws, and the catch
                        // then marks the whole market as failed, even if some silks were already
                        // stored.
                        foreach (System.Xml.XmlNode node in silkxDoc.SelectNodes("/Market/Selection"))
                        {
                            string selectionId = node.Attributes["selectionId"].Value;
                            var silkImage = node.SelectSingleNode("SelectionIcon").InnerText;
                            byte[] rawBytes = Convert.FromBase64String(silkImage);
                            // AddOrUpdate overwrites any bytes already held for the same selection
                            // id, so a repeat download replaces the earlier image.
                            silkDictionary.AddOrUpdate(selectionId, rawBytes, (key, oldValue) => rawBytes);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
                // Recording the failure here is what makes the check at the top of the method skip
                // this market on later calls.
                this.failedSilkDictionary.AddOrUpdate(marketCatalogue.MarketId, marketCatalogue.MarketId, (key, oldValue) => marketCatalogue.MarketId);
            }
            finally
            {
                // The marker is cleared on success and on failure alike. After a successful
                // download, a later call for the same market downloads it again.
                this.betdaqSilkDownloadRequest.TryRemove(marketCatalogue.MarketId, out _);
            }
        }

        /// <summary>
        /// Brings LiveDataSource into line with the current market books. Each runner becomes one
        /// row, keyed by market id plus selection id. Rows that already exist are updated field by
        /// field, and new rows are collected and added in a single batch. Any exception, such as a
        /// runner missing from its catalogue, is logged and ends this pass, leaving the grid partly
        /// updated until the next call.
        /// </summary>
        private void LiveDataRefresh()
        {
            try
            {
                List<LiveData> listRemove;
                // Rows to remove are chosen before the update loop. With DisplayAllMarkets off,
                // only rows of the selected event-data market stay, and with no selection every
                // row goes. With it on, rows stay while their market is still in MarketBookDict.
                if (!ApplicationSettings.DisplayAllMarkets)
                {
                    if (EventDataSelectedItem == null)
                    {
                        listRemove = LiveDataSource.ToList();
                    }
                    else
                    {
                        listRemove = LiveDataSource.Where(item => this.EventDataSelectedItem.MarketId != item.MarketId).ToList();
                    }
                }
                else
                {
                    listRemove = LiveDataSource.Where(item => !this.Model.MarketBookDict.ContainsKey(item.MarketId)).ToList();
                }
                // These hold the first usable book percentage, as a fraction, seen in this pass.
                // Once one is above 0.001, later runners and markets do not change it.
                double marketBackBook = 0.0;
                double marketLayBook = 0.0;
                var addList = new List<LiveData>();
                // ToArray takes a snapshot of the concurrent dictionary, so the loop is not
                // disturbed by books added or removed while it runs.
                foreach (var marketBook in Model.MarketBookDict.ToArray().Select(x => x.Value).ToList())
                {
                    // This filter mirrors the removal rule above: all markets, or only the
                    // selected one.
                    if (ApplicationSettings.DisplayAllMarkets || (EventDataSelectedItem != null && EventDataSelectedItem.MarketId == marketBook.MarketId))
                    {
                        // A book with no catalogue entry is skipped, so its runners get no rows in
                        // this pass.
                        if (this.Model.MarketCatalogueDict.TryGetValue(marketBook.MarketId, out MarketCatalogue catalogue))
                        {
                            // Maps each selection id to its position in catalogue.Runners, so the
                            // runner name, metadata and sort priority can be read for a book
                            // runner whose order may differ.
                            ConcurrentDictionary<long, int> indexLookup = new ConcurrentDictionary<long, int>();
                            for (int index = 0; index < catalogue.Runners.Count; index++)
                            {
                                indexLookup.AddOrUpdate(catalogue.Runners[index].SelectionId, index, (key, oldValue) => index);
                            }
                            MarketTreeJSONData marketTreeJsonData;
                            // marketTreeJsonData stays null if the market is not in
                            // AllMarketsDict. It is read only when a new row is built.
                            this.Model.AllMarketsDict.TryGetValue(marketBook.MarketId, out marketTreeJsonData);
                            MarketBook betSpMarketBook = null;
                            foreach (var runner in marketBook.Runners)
                            {
                                // The indexer throws if the book has a runner the catalogue lacks,
                                // which ends the pass through the outer catch.
                                int catalogueIndex = indexLookup[runner.SelectionId];
                                // String concatenation of the market id and the numeric selection
                                // id. For example, "1.234" and 5678 give "1.2345678". Rows are
                                // found by this key.
                                string uniqueId = marketBook.MarketId + runner.SelectionId;
                                // Three ladder levels are gathered, with null where the ladder is
                                // shorter, but only level 0 is copied onto rows below.
                                double?[] backPrice = new double?[3];
                                double?[] backVol = new double?[3];
                                double?[] layPrice = new double?[3];
                                double?[] layVol = new double?[3];
                                for (int exchange = 0; exchange < 3; exchange++)
                                {
                                    if (runner.ExchangePrices.AvailableToBack.Count > exchange)
                                    {
                                        backPrice[exchange] = runner.ExchangePrices.AvailableToBack[exchange].Price;
                                        backVol[exchange] = runner.ExchangePrices.AvailableToBack[exchange].Size;
                                    }
                                    if (runner.ExchangePrices.AvailableToLay.Count > exchange)
                                    {
                                        layPrice[exchange] = runner.ExchangePrices.AvailableToLay[exchange].Price;
                                        layVol[exchange] = runner.ExchangePrices.AvailableToLay[exchange].Size;
                                    }
                                }

                                // This is a linear search of the grid for each runner, so its cost
                                // grows with rows times runners.
                                var item = LiveDataSource.FirstOrDefault(x => x.UniqueId == uniqueId);
                                if (item != null)
                                {
                                    // This builds the same key as the one used for new rows. The
                                    // manual selection dictionary is the source of truth for
                                    // ManualBet on every refresh.
                                    var prefKey = item.MarketId + item.SelectionId.ToString();
                                    if (this.Model.ManualSelectedRunnersDict.TryGetValue(prefKey, out SelectionData selectionData))
                                    {
                                        // Each property is written only when its value differs, so
                                        // unchanged values are never reassigned.
                                        if (item.ManualBet != selectionData.IsSelected)
                                            item.ManualBet = selectionData.IsSelected;
                                    }

                                    if (item.StartTime != catalogue.ActualMarketStartTime)
                                        item.StartTime = catalogue.ActualMarketStartTime;

                                    if (item.LocalTimeOffset != this.ApplicationSettings.LocalTimeDisplay)
                                    {
                                        item.LocalTimeOffset = this.ApplicationSettings.LocalTimeDisplay;
                                    }
                                    //UpdateItems
                                    if (item.Back1Price != backPrice[0])
                                        item.Back1Price = backPrice[0];
                                    if (item.Lay1Price != layPrice[0])
                                        item.Lay1Price = layPrice[0];
                                    if (item.Back1Volume != backVol[0])
                                        item.Back1Volume = backVol[0];
                                    if (item.Lay1Volume != layVol[0])
                                        item.Lay1Volume = layVol[0];
                                    // Removed runners keep their last book values, and they do not
                                    // feed the market-level percentage.
                                    if (runner.Status != RunnerStatus.REMOVED)
                                    {
                                        if (item.BackBook != marketBook.BackBook)
                                            item.BackBook = marketBook.BackBook;
                                        if (item.LayBook != marketBook.LayBook)
                                            item.LayBook = marketBook.LayBook;
                                        // BackBook is divided by 100 so that the P1 format below,
                                        // which multiplies by 100, shows the same figure. For
                                        // example, 102.5 gives 1.025 and is shown as " 102.5%".
                                        if (marketBackBook <= 0.001)
                                            marketBackBook = marketBook.BackBook / 100;
                                        if (marketLayBook <= 0.001)
                                            marketLayBook = marketBook.LayBook / 100;
                                    }

                                    // In-play is held as display text, either "In Play" or empty.
                                    string newInPlay = marketBook.IsInplay ? "In Play" : "";
                                    if (item.Inplay != newInPlay)
                                        item.Inplay = newInPlay;
                                    string statusString = runner.Status.ToString();
                                    if (item.RunnerStatus != statusString)
                                        item.RunnerStatus = statusString;
                                    string marketStatusString = marketBook?.Status.ToString() ?? "";
                                    if (item.MarketStatus != marketStatusString)
                                        item.MarketStatus = marketStatusString;
                                    // Once IsBSPVisible is true, this block is skipped for the row
                                    // on later passes, so BSP is read at most once. If ActualSP
                                    // was not above zero at that time, BSP stays unset.
                                    if (!item.IsBSPVisible)
                                    {
                                        // The BSP book is looked up once per market and reused for
                                        // the rest of its runners in this pass.
                                        if (betSpMarketBook == null && this.Model.BSPMarketBookDict.TryGetValue(marketBook.MarketId, out MarketBook bspMarketBook))
                                        {
                                            betSpMarketBook = bspMarketBook;
                                        }
                                        if (betSpMarketBook != null)
                                        {
                                            item.IsBSPVisible = true;
                                            foreach (var item1 in betSpMarketBook.Runners)
                                            {
                                                // Only the runner with a matching selection id is
                                                // used, and the search stops at the first match.
                                                if (item1.SelectionId == runner.SelectionId)
                                                {
                                                    if (item1.StartingPrices.ActualSP > 0)
                                                        item.BSP = item1.StartingPrices.ActualSP;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Horse-racing rows that got no silk when they were built try
                                    // again here on every refresh, picking up images stored since
                                    // then by GetBetdaqSilks or the file-name download.
                                    if (item.EventTypeName.Contains("Horse Racing"))
                                    {
                                        if (item.SilkImage == null)
                                        {
                                            // Betdaq silks are keyed by selection id, and all
                                            // other silks by the runner's COLOURS_FILENAME
                                            // metadata. The WhiteSilkBackground flag differs
                                            // between the two sources.
                                            if (this.mainExchange == Exchange.Betdaq)
                                            {
                                                if (this.silkDictionary.TryGetValue(runner.SelectionId.ToString(), out var silkData))
                                                {
                                                    item.SilkImage = silkData;
                                                    item.WhiteSilkBackground = false;
                                                }
                                            }
                                            else
                                            {
                                                if (catalogue.Runners[catalogueIndex].Metadata.ContainsKey("COLOURS_FILENAME") && this.silkDictionary.TryGetValue(catalogue.Runners[catalogueIndex].Metadata["COLOURS_FILENAME"], out var silkData))
                                                {
                                                    item.SilkImage = silkData;
                                                    item.WhiteSilkBackground = true;
                                                }
                                            }
                                        }
                                    }
                                    if (item.PotentialSelection != runner.PotentialSelection)
                                        item.PotentialSelection = runner.PotentialSelection;
                                    if (item.SelectionInSystems != runner.SelectionInSystems)
                                        item.SelectionInSystems = runner.SelectionInSystems;
                                    // Traded volume only ever goes up. A lower TotalMatched from a
                                    // later book leaves the shown figure unchanged.
                                    if (runner.TotalMatched > item.TradedVolume)
                                        item.TradedVolume = runner.TotalMatched;
                                    if (runner.PercentageMoney != item.PercentageMoney)
                                        item.PercentageMoney = runner.PercentageMoney;
                                }
                                else
                                {
                                    // A new row is filled from the catalogue for static details,
                                    // from the tree data for race name and event type id, and from
                                    // the book for prices and status.
                                    LiveData td = new LiveData();

                                    // Wires the row back to UpdateManualSelectionDict, so ticking
                                    // ManualBet on the row can reach the model's manual selection
                                    // dictionary.
                                    if (td.ManualSelectionAction == null)
                                        td.ManualSelectionAction = this.UpdateManualSelectionDict;

                                    td.RunnerStatus = runner.Status.ToString();
                                    td.MarketStatus = marketBook?.Status.ToString() ?? "";
                                    td.Inplay = marketBook.IsInplay ? "In Play" : "";
                                    td.Runner = catalogue.Runners[catalogueIndex].RunnerName;
                                    td.MarketName = catalogue.MarketName;
                                    td.Country = catalogue.Event.CountryCode;
                                    td.EventId = catalogue.Event.Id;
                                    td.EventName = catalogue.Event.Name;
                                    td.EventTypeName = catalogue.EventType.Name;
                                    td.MarketId = catalogue.MarketId;
                                    td.MarketType = catalogue.Description.MarketType;
                                    td.RaceName = marketTreeJsonData.RaceName;
                                    td.StartTime = catalogue.ActualMarketStartTime;
                                    td.LocalTimeOffset = this.ApplicationSettings.LocalTimeDisplay;
                                    td.EventTypeId = marketTreeJsonData.EventTypeId;
                                    td.SelectionId = runner.SelectionId;
                                    td.UniqueId = uniqueId;
                                    td.SortPriority = catalogue.Runners[catalogueIndex].SortPriority;
                                    td.WhiteSilkBackground = false;
                                    var prefKey = td.MarketId + td.SelectionId;
                                    if (this.Model.ManualSelectedRunnersDict.TryGetValue(prefKey, out var selectionData))
                                        td.ManualBet = selectionData.IsSelected;

                                    if (td.EventTypeName.Contains("Horse Racing"))
                                    {
                                        // Runner metadata may be null, and then no cloth number or
                                        // silk is set at this point.
                                        if (catalogue.Runners[catalogueIndex].Metadata != null)
                                        {
                                            if (catalogue.Runners[catalogueIndex].Metadata.ContainsKey("CLOTH_NUMBER"))
                                                td.No = catalogue.Runners[catalogueIndex].Metadata["CLOTH_NUMBER"];
                                            if (this.mainExchange == Exchange.Betdaq)
                                            {
                                                if (this.silkDictionary.TryGetValue(runner.SelectionId.ToString(), out var silkData))
                                                {
                                                    td.SilkImage = silkData;
                                                    td.WhiteSilkBackground = false;
                                                }
                                            }
                                            else
                                            {
                                                // If the silk for this file name is not cached, an
                                                // asynchronous download is started. The file name is
                                                // passed as the user token, so the
                                                // DownloadDataCompleted handler can store the bytes
                                                // under that key. The row shows the image on a later
                                                // refresh.
                                                var iconUri = "";
                                                if (catalogue.Runners[catalogueIndex].Metadata.ContainsKey("COLOURS_FILENAME"))
                                                {
                                                    if (this.silkDictionary.ContainsKey(catalogue.Runners[catalogueIndex].Metadata["COLOURS_FILENAME"]))
                                                    {
                                                        if (this.silkDictionary.TryGetValue(catalogue.Runners[catalogueIndex].Metadata["COLOURS_FILENAME"], out var silkData))
                                                        {
                                                            td.SilkImage = silkData;
                                                            td.WhiteSilkBackground = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        iconUri = this.Model.SilksEndpoint + catalogue.Runners[catalogueIndex].Metadata["COLOURS_FILENAME"];
                                                        using (var cleanWeb = new System.Net.WebClient())
                                                        {
                                                            cleanWeb.DownloadDataCompleted += new System.Net.DownloadDataCompletedEventHandler(DownloadDataCompleted);
                                                            cleanWeb.DownloadDataAsync(new Uri(iconUri), catalogue.Runners[catalogueIndex].Metadata["COLOURS_FILENAME"]);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (td.EventTypeName.Contains("Greyhound"))
                                    {
                                        if (this.mainExchange == Exchange.Betdaq)
                                        {
                                            // For Betdaq greyhounds the trap number comes from
                                            // CLOTH_NUMBER metadata and picks a bundled trap image
                                            // by relative path. The bytes are cached in
                                            // silkDictionary under that path.
                                            var runnerNo = catalogue.Runners[catalogueIndex].Metadata["CLOTH_NUMBER"];
                                            td.No = runnerNo;
                                            var imageN = "Content/Sports/greyhoundTrap" + runnerNo + ".png";
                                            // The file is read only once per trap image. If the
                                            // file does not exist, nothing is cached and the row
                                            // has no silk.
                                            if (!this.silkDictionary.ContainsKey(imageN))
                                            {
                                                if (File.Exists(imageN))
                                                {
                                                    byte[] imageData = File.ReadAllBytes(imageN);
                                                    this.silkDictionary.AddOrUpdate(imageN, imageData, (key, oldValue) => imageData);
                                                }
                                            }
                                            if (this.silkDictionary.TryGetValue(imageN, out var silkData))
                                            {
                                                td.SilkImage = silkData;
                                            }

                                        }
                                        else
                                        {
                                            // Other exchanges put the trap number at the start of
                                            // the runner name. For example, "3. Name" gives trap
                                            // "3". A name of one character throws here.
                                            if (td.Runner[1].Equals('.'))
                                            {
                                                var runnerNo = td.Runner[0].ToString();
                                                td.No = runnerNo;
                                                var imageN = "Content/Sports/greyhoundTrap" + runnerNo + ".png";
                                                if (!this.silkDictionary.ContainsKey(imageN))
                                                {
                                                    if (File.Exists(imageN))
                                                    {
                                                        byte[] imageData = File.ReadAllBytes(imageN);
                                                        this.silkDictionary.AddOrUpdate(imageN, imageData, (key, oldValue) => imageData);
                                                    }
                                                }
                                                if (this.silkDictionary.TryGetValue(imageN, out var silkData))
                                                {
                                                    td.SilkImage = silkData;
                                                }
                                            }
                                        }
                                    }
                                    // Fallback for any row still without a number: the text before
                                    // the first dot. For example, "12. Name" gives "12".
                                    if (string.IsNullOrEmpty(td.No) && td.Runner.Contains("."))
                                    {
                                        td.No = td.Runner.Split(new char[] { '.' })[0];
                                    }
                                    td.Back1Price = backPrice[0];
                                    td.Lay1Price = layPrice[0];
                                    td.Back1Volume = backVol[0];
                                    td.Lay1Volume = layVol[0];
                                    // As for existing rows, a removed runner gets no book values
                                    // and does not set the market percentage.
                                    if (runner.Status != RunnerStatus.REMOVED)
                                    {
                                        td.BackBook = marketBook.BackBook;
                                        td.LayBook = marketBook.LayBook;
                                        if (marketBackBook <= 0.001)
                                            marketBackBook = marketBook.BackBook / 100;
                                        if (marketLayBook <= 0.001)
                                            marketLayBook = marketBook.LayBook / 100;
                                    }

                                    // This is the same one-time BSP lookup as for existing rows.
                                    // It shares the per-market cached BSP book.
                                    if (!td.IsBSPVisible)
                                    {
                                        if (betSpMarketBook == null && this.Model.BSPMarketBookDict.TryGetValue(marketBook.MarketId, out MarketBook bspMarketBook))
                                        {
                                            betSpMarketBook = bspMarketBook;
                                        }
                                        if (betSpMarketBook != null)
                                        {
                                            td.IsBSPVisible = true;
                                            foreach (var item1 in betSpMarketBook.Runners)
                                            {
                                                if (item1.SelectionId == runner.SelectionId)
                                                {
                                                    if (item1.StartingPrices.ActualSP > 0)
                                                        td.BSP = item1.StartingPrices.ActualSP;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    td.PotentialSelection = runner.PotentialSelection;
                                    td.SelectionInSystems = runner.SelectionInSystems;
                                    td.TradedVolume = runner.TotalMatched;
                                    td.PercentageMoney = runner.PercentageMoney;
                                    // New rows are collected here and added after the loop, so
                                    // LiveDataSource is not changed while it is being searched for
                                    // existing rows.
                                    addList.Add(td);
                                }
                            }
                        }
                    }
                }
                // Stale rows are removed after updating. Rows of markets left out by the filter
                // were never updated in this pass.
                if (listRemove.Count > 0)
                    this.LiveDataSource.Remove(listRemove);
                if (addList.Count > 0)
                {
                    this.LiveDataSource.AddRange(addList);
                    // Sorting happens only when rows were added: first by start time, then by
                    // market id, then by runner sort priority. A market's runners stay together in
                    // catalogue order.
                    LiveDataSource.Sort((x, y) =>
                    {
                        var v = DateTime.Compare(x.StartTimeSort, y.StartTimeSort);
                        if (v == 0) v = string.Compare(x.MarketIdSort, y.MarketIdSort);
                        if (v == 0) v = x.SortPrioritySort.CompareTo(y.SortPrioritySort);
                        return v;
                    });
                    // Columns are resized only when new rows may have added wider content.
                    AutoSizeColumnsAction.Invoke("LiveDataPane");
                }
                // The display text is changed only when some market gave a book above zero,
                // otherwise the previous text remains.
                if (marketBackBook > 0.0)
                    this.MarketBackBook = string.Format(" {0:P1}", marketBackBook);
                if (marketLayBook > 0.0)
                    this.MarketLayBook = string.Format(" {0:P1}", marketLayBook);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        #region Test

        /// <summary>
        /// The selected item is not used. Any selection change simply calls
        /// LiveDataStreamingRefresh with false.
        /// </summary>
        private void OnEventDataSelectedStreaming(EventData selectedItem)
        {
            LiveDataStreamingRefresh(false);
        }

        #endregion
    }
}
