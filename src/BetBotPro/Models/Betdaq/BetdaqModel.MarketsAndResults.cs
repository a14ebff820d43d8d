/*
 * Collects Betdaq markets and settles their results. GetMarketData starts a background task:
 * GetMarketCatalogue fetches the event subtree for each top-level event, builds a TreeNode
 * hierarchy, reports progress, and MarketCatalogueRequestsComplete marks loading as finished.
 * UpdateCheckedMarkets turns the user's ticked market ids into UKMarkets and activeEvents, using
 * the MarketCatalogueDict that the load fills. A timer runs GetResults, which downloads public
 * horse and greyhound result pages, matches runner names against each pending MarketBook, and
 * marks winners. Settled books are closed, copied into the shared market dictionaries and removed
 * from marketsWhichRequireResults.
 */
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.ViewModels.Helpers;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace BetBotPro.Models.Betdaq
{
    public partial class BetdaqModel : IBaseModel
    {
        /// <summary>
        /// Maps a tree path to a two-letter country code by plain substring tests, returning the
        /// first match or an empty string. Order matters: "Australian Greyhound Racing" is tested
        /// before "Greyhound Racing". A path such as "Betdaq|Australian Greyhound Racing" therefore
        /// gives "AU" rather than "GB". Any new entry whose text contains another entry must go
        /// above it. The path must not be null, because Contains would throw.
        /// </summary>
        private string GetCountryCode(string path)
        {
            if (path.Contains("UK Racing")) return "GB";
            if (path.Contains("Australian Racing")) return "AU";
            if (path.Contains("French Racing")) return "FR";
            if (path.Contains("Swedish Racing")) return "SE";
            // This test has to stay above the general "Greyhound Racing" test below, since that
            // one would also match and return "GB".
            if (path.Contains("Australian Greyhound Racing")) return "AU";
            if (path.Contains("Greyhound Racing")) return "GB";
            if (path.Contains("English Soccer")) return "GB";
            if (path.Contains("Irish Racing")) return "IE";
            if (path.Contains("US Racing")) return "US";
            if (path.Contains("Scottish Soccer")) return "GB";
            if (path.Contains("Welsh Soccer")) return "GB";
            if (path.Contains("Spanish Soccer")) return "ES";
            if (path.Contains("Italian Soccer")) return "IT";
            if (path.Contains("German Soccer")) return "DE";
            if (path.Contains("French Soccer")) return "FR";
            if (path.Contains("Australian Soccer")) return "AU";
            if (path.Contains("NFL")) return "US";
            if (path.Contains("NHL")) return "US";
            if (path.Contains("NBA")) return "US";
            if (path.Contains("Brazilian Soccer")) return "BR";
            if (path.Contains("Argentinian Soccer")) return "AR";
            if (path.Contains("South African Racing")) return "ZA";
            if (path.Contains("US Soccer")) return "US";
            if (path.Contains("Belgian Soccer")) return "BE";
            if (path.Contains("Costa Rican Soccer")) return "CR";
            if (path.Contains("Cypriot Soccer")) return "CY";
            if (path.Contains("Greek Soccer")) return "GR";
            if (path.Contains("Honduran Soccer")) return "HN";
            if (path.Contains("Iranian Soccer")) return "IR";
            if (path.Contains("Israeli Soccer")) return "IL";
            if (path.Contains("Maltese Soccer")) return "MT";
            if (path.Contains("Mexican Soccer")) return "MX";
            if (path.Contains("Portuguese Soccer")) return "PT";
            if (path.Contains("Vietnam Soccer")) return "VN";
            // No known competition text matched.
            return "";
        }

        /// <summary>
        /// Stores the progress text and then raises MarketCatProgressChanged with the same value.
        /// Handlers run synchronously on the caller's thread, which during a catalogue load is the
        /// background task thread.
        /// </summary>
        private void SetMarketCatProgress(string value)
        {
            MarketCatProgress = value;
            MarketCatProgressChanged?.Invoke(this, value);
        }

        /// <summary>
        /// Stores the stats and then notifies UpdateViewModelRequest subscribers with the same
        /// value, on the calling thread.
        /// </summary>
        private void UpdateViewModel(ModelStats value)
        {
            updateViewModel = value;
            UpdateViewModelRequest?.Invoke(this, value);
        }

        #region Markets

        /// <summary>
        /// Brings UKMarkets into line with the user's ticked markets and rebuilds activeEvents from
        /// them. Each ticked market id is looked up in MarketCatalogueDict, so this only gives
        /// useful results after a catalogue load. A ticked id that has no catalogue entry is
        /// neither added nor removed here. If it was already in UKMarkets, it keeps its old tuple.
        /// </summary>
        public void UpdateCheckedMarkets(ConcurrentDictionary<string, string> checkedMarketsDict,
            List<string> userSelectedActiveMarkets)
        {
            //remove any previously checked markets which haven't been checked this time
            foreach (var ukMarket in UKMarkets.ToArray())
            {
                // Only keys are compared; the values in checkedMarketsDict are ignored.
                if (!checkedMarketsDict.TryGetValue(ukMarket.Key, out _))
                {
                    // ToArray above takes a snapshot, so removing entries while looping does not
                    // disturb the enumeration.
                    UKMarkets.TryRemove(ukMarket.Key, out _);
                }
            }

            //add, or update value if already added
            activeEvents.Clear();

            // activeEvents is emptied just above, so after this loop it holds only events that own
            // at least one ticked market with a known catalogue.
            foreach (var marketSelection in checkedMarketsDict.ToArray())
            {
                if (MarketCatalogueDict.TryGetValue(marketSelection.Key, out var marketCat))
                {
                    var eventId = marketCat.Event.Id;
                    if(!activeEvents.TryGetValue(eventId, out _))
                        activeEvents.AddOrUpdate(eventId, eventId, (key, oldValue) => eventId);

                    // The bool is true when the user also marked this market as active. For
                    // example, ticked ids {A, B} with active list {B} give (catA, false) and
                    // (catB, true).
                    var marketCatActive = new Tuple<MarketCatalogue, bool>(marketCat, userSelectedActiveMarkets.Contains(marketSelection.Key));
                    UKMarkets.AddOrUpdate(marketSelection.Key, marketCatActive, (key, oldValue) => marketCatActive);
                };
            }
        }

        /// <summary>
        /// Empties both collections, so no market or event stays selected until
        /// UpdateCheckedMarkets runs again.
        /// </summary>
        public void ClearAllMarkets()
        {
            activeEvents.Clear();
            UKMarkets.Clear();
        }

        #endregion

        /// <summary>
        /// Starts a fresh catalogue load unless API requests are currently backed off after errors.
        /// In that case it only logs the back-off.
        /// </summary>
        public void GetMarketData()
        {
            if (IsAPIRequestAllowed)
            {
                // The dictionary is replaced rather than cleared. Readers holding the old instance
                // keep the old contents, while new lookups see an empty catalogue until it is
                // refilled.
                MarketCatalogueDict = new ConcurrentDictionary<string, MarketCatalogue>();
                marketCatProgressStats = new MarketCatProgressStats(topLevelEvents.Count());

                // The load runs on a thread-pool task, so this method returns immediately.
                // Completion is signalled through the continuation below rather than by a return
                // value.
                var task1 = Task.Factory.StartNew(() => GetMarketCatalogue());
                var taskList = new List<Task> { task1 };

                // ContinueWhenAll also fires when the task faults, so the progress text always
                // reaches "COMPLETE".
                Task.Factory.ContinueWhenAll(taskList.ToArray(), done => MarketCatalogueRequestsComplete());
            }
            else
            {
                NLog.Log(LogLevel.Info,
                    $"API requests backed off for {backOffPauseSeconds} seconds due to errors. Back off time started:{backOffAPIRequestTime}.", "Logs");
            }
        }

        /// <summary>
        /// Builds the market tree: a root named "Betdaq" with one child per top-level event. Each
        /// child's Path extends its parent's with a pipe, e.g. "Betdaq|&lt;event name&gt;". Any
        /// exception stops the whole loop, sets connectionUKOK to false and leaves tvvm unchanged.
        /// Events already fetched before the failure are then not published.
        /// </summary>
        private void GetMarketCatalogue()
        {
            try
            {
                var rootNode = new TreeNode();
                rootNode.Name = "Betdaq";
                rootNode.Path = rootNode.Name;
                rootNode.IsChecked = false;
                rootNode.FilterableData = new MarketTreeJSONData();
                // AllMarketsDict is reset before any event is fetched, so it starts empty for this
                // load.
                AllMarketsDict = new ConcurrentDictionary<string, MarketTreeJSONData>();

                // Progress is counted in top-level events, one step per loop pass.
                marketCatProgressStats = new MarketCatProgressStats(topLevelEvents.Count());

                //Loop through the daily events and get the full tree of events and markets.
                for (int i = 0; i < topLevelEvents.Length; i++)
                {
                    var childNode = new TreeNode();
                    childNode.Name = topLevelEvents[i].Name;
                    childNode.Id = topLevelEvents[i].EventId;
                    childNode.Path = rootNode.Path + "|" + childNode.Name;
                    childNode.FilterableData = new MarketTreeJSONData();

                    NLog.Log(LogLevel.Info,
                        $"Session:{sessionStarted} ProcessId: {_currentProcessId} User.ReadonlyAgent.GetEventSubTreeNoSelections: eventId:{childNode.Id} totalEvents:{topLevelEvents.Length} currentEventIndex:{i}", "APICallLog");
                    // This is the network call made for each event. A successful return is what
                    // sets connectionUKOK back to true.
                    var fullEvent = User.ReadonlyAgent.GetEventSubTreeWithSelections(childNode.Id);
                    connectionUKOK = true;

                    // The subtree is attached only when the response has child events or markets.
                    // An empty event still gets a childless node under the root.
                    if (fullEvent.Events != null || fullEvent.Markets != null)
                    {
                        AddEventsAndMarketsToThisNode(childNode, fullEvent);
                    }
                    rootNode.Children.Add(childNode);

                    // The counter is advanced even for events with no content, so progress can
                    // reach its end.
                    marketCatProgressStats.MarketsLoaded++;
                    SetMarketCatProgress(marketCatProgressStats.Progress());
                }

                // A new view model is created only after every event has loaded.
                tvvm = new TreeViewViewModel(rootNode);
            }
            catch (Exception e)
            {
                NLog.Log(LogLevel.Error, e, "Logs");
                // This catch is the only handler for the load task, so any failure ends up here
                // rather than in the continuation.
                connectionUKOK = false; //have to catch exceptions here.
            }
        }


        /// <summary>
        /// Called when the market cat get task is complete
        /// </summary>
        private void MarketCatalogueRequestsComplete()
        {
            // Clears the in-progress flag and publishes the final "COMPLETE" progress text.
            marketCatRequestsInProgress = false;
            SetMarketCatProgress("COMPLETE");
        }

        /// <summary>
        /// Timer handler that stops the timer while GetResults runs, so ticks cannot overlap. The
        /// finally block restarts the timer whether the search succeeded, returned false or threw.
        /// </summary>
        private async void OnResultsSearchTimer(object sender, EventArgs e)
        {
            try
            {
                resultsSearchTimer.Stop();
                // GetResults runs on the thread pool. Its bool result is not used here, because
                // failures are already logged inside it.
                var getResultsComplete = await Task.Run(() => GetResults());

            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
            finally
            {
                resultsSearchTimer.Start();
            }
        }

        /// <summary>
        /// Tries to settle each market waiting for results by scraping one public results page per
        /// sport. It returns true when the pass completes and false if anything throws. An
        /// exception stops the pass, but markets settled earlier in the same pass stay settled. A
        /// market with no matching winner stays in marketsWhichRequireResults and is retried on the
        /// next timer tick.
        /// </summary>
        private async Task<bool> GetResults()
        {
            try
            {
                // Works on a snapshot, so removing settled markets at the end of each iteration
                // does not affect this loop.
                List<MarketBook> markets = marketsWhichRequireResults.ToArray().Select(x => x.Value).ToList();
                // Page cache for this pass, keyed by URL. Every horse market in one pass shares a
                // single download of the horse page, and likewise for greyhounds.
                Dictionary<string, string> sportingLifeFastResultsDict = new Dictionary<string, string>();

                foreach (var marketBook in markets)
                {
                    if (MarketCatalogueDict.TryGetValue(marketBook.MarketId, out var marketCatalogue))
                    {
                        List<string> winnerList = new List<string>();
                        var betfairSportName = marketCatalogue.EventType.Name;
                        int trapStallNumber = 0;

                        // Markets whose sport name is not a key in BetfairSportIdDict are skipped
                        // without settling.
                        if (BetfairSportIdDict.TryGetValue(betfairSportName, out var betfairSportId))
                        {
                            var hasResults = false;

                            var resultMatcher = GetBetfairResultMatcher(marketBook, marketCatalogue);

                            if (!hasResults)
                            {
                                string url = "";
                                bool isSportingLife = true;

                                // Only horse and greyhound racing set a URL. For any other sport
                                // url stays empty, nothing is fetched, and the market stays
                                // pending.
                                if (betfairSportName == "Horse Racing")
                                {
                                    isSportingLife = true;
                                    url = "https://www.sportinglife.com/racing/fast-results";
                                }
                                else if (betfairSportName == "Greyhound Racing")
                                {
                                    isSportingLife = false;
                                    url = "https://greyhounds.attheraces.com/results/today";
                                }

                                if (url != "")
                                {
                                    string response = "";
                                    if (!sportingLifeFastResultsDict.TryGetValue(url, out response))
                                    {
                                        // The horse page is requested with the first request
                                        // builder and the greyhound page with the second. The
                                        // using blocks dispose the response, stream and reader
                                        // even if reading fails.
                                        using (var httpResponse = (isSportingLife ? CreateWebRequest_SportingLife(new Uri(url)) : CreateWebRequest_AtTheRaces(new Uri(url))).GetResponse())
                                        using (var dataStream = httpResponse.GetResponseStream())
                                        using (var reader = new System.IO.StreamReader(dataStream, Encoding.UTF8))
                                        {
                                            response = await reader.ReadToEndAsync();
                                            sportingLifeFastResultsDict.Add(url, response);
                                        }
                                    }

                                    // An empty body leaves hasResults false, so the market is
                                    // tried again next pass.
                                    if (response != "")
                                    {
                                        if(betfairSportName == "Horse Racing")
                                        {
                                            // The meeting is identified by the event name before
                                            // its first "(", passed through Left(12) and trimmed.
                                            // The page header must contain this text after
                                            // RegexTextOnly.
                                            var trimmedEventName = marketCatalogue.Event.Name.Split('(')[0].Left(12).Trim();
                                            HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
                                            htmlDoc.LoadHtml(response);
                                            // Each result card on the page is a div whose class
                                            // starts with this prefix.
                                            HtmlAgilityPack.HtmlNodeCollection htmlNodes = htmlDoc.DocumentNode.SelectNodes("//div[starts-with(@class, 'FastResultsList__FastResultCardContainer')]");

                                            if (htmlNodes != null)
                                            {
                                                foreach (HtmlAgilityPack.HtmlNode htmlNode in htmlNodes)
                                                {
                                                    // Get the time and course header
                                                    HtmlAgilityPack.HtmlNode htmlEventNode = htmlNode.SelectSingleNode(".//span[starts-with(@class, 'FastResultCard__HeaderTimeCourseText')]");

                                                    // Only cards whose time/course header contains the
                                                    // trimmed event name are read.
                                                    if (htmlEventNode != null && htmlEventNode.InnerText.RegexTextOnly().Contains(trimmedEventName))
                                                    {
                                                        HtmlAgilityPack.HtmlNodeCollection tableNodes = htmlNode.SelectNodes(".//div[starts-with(@class, 'FastResultRide__RideRow')]");

                                                        if (tableNodes != null)
                                                        {
                                                            foreach (HtmlAgilityPack.HtmlNode tableNode in tableNodes)
                                                            {
                                                                HtmlAgilityPack.HtmlNode posNode = tableNode.SelectSingleNode(".//span[starts-with(@class, 'FastResultRide__RidePosition')]");
                                                                if (posNode != null)
                                                                {
                                                                    // Takes the first run of digits in the position
                                                                    // text, e.g. "1st" gives 1. A digit run too large
                                                                    // for Int32 makes Convert throw, which ends the pass
                                                                    // through the outer catch.
                                                                    Match match = Regex.Match(posNode.InnerText.RegexTextOnly(), @"\d+");
                                                                    // Only finishing positions up to the market's
                                                                    // NumberOfWinners count. With NumberOfWinners of 1
                                                                    // only the 1st row passes, and with 3 the rows for
                                                                    // 1st to 3rd pass.
                                                                    if (match.Success && Convert.ToInt32(match.Value) <= marketBook.NumberOfWinners)
                                                                    {
                                                                        HtmlAgilityPack.HtmlNode runnerNode = tableNode.SelectSingleNode(".//span[starts-with(@class, 'FastResultRide__RideHorseName')]");
                                                                        if (runnerNode != null)
                                                                        {
                                                                            // Cleans the page name: decode HTML entities, drop
                                                                            // apostrophes, cut at the first "(", then remove
                                                                            // digits and hyphens and trim. For example, "Red Rum
                                                                            // (IRE)" becomes "Red Rum".
                                                                            string trimmedRunnerName = Regex.Replace(WebUtility.HtmlDecode(runnerNode.InnerText).Replace("'", "").Split('(')[0], @"[\d-]+", string.Empty).Trim();

                                                                            foreach (Runner runner in marketBook.Runners)
                                                                            {
                                                                                bool isWinner = false;
                                                                                int tempTrapStallNumber = 0;
                                                                                string betdaqRunnerName = runner.BetdaqRunnerName.Trim().Replace("'", "");
                                                                                // Both sides lose apostrophes before the
                                                                                // case-insensitive compare, so "O'Neill's Pride" and
                                                                                // "ONEILLS PRIDE" match.
                                                                                string sportingLifeRunnerName = WebUtility.HtmlDecode(trimmedRunnerName).Trim().Replace("'", "");

                                                                                if (betdaqRunnerName.Equals(sportingLifeRunnerName, StringComparison.InvariantCultureIgnoreCase))
                                                                                {
                                                                                    isWinner = true;
                                                                                    if (runner.BetdaqRunnerTrapStallNumber > 0)
                                                                                    {
                                                                                        tempTrapStallNumber = runner.BetdaqRunnerTrapStallNumber;
                                                                                    }
                                                                                    // trapStallNumber keeps the first positive trap or
                                                                                    // stall number among matched winners. It is later
                                                                                    // passed to UpdateWinningTrapStallNumbers.
                                                                                    if (trapStallNumber == 0 && tempTrapStallNumber>0)
                                                                                    {
                                                                                        trapStallNumber = runner.BetdaqRunnerTrapStallNumber;
                                                                                    }
                                                                                }

                                                                                if (isWinner)
                                                                                {
                                                                                    hasResults = true;
                                                                                    runner.Status = RunnerStatus.WINNER;
                                                                                    // Each entry reads "<trap> <name>", e.g. "3 Red
                                                                                    // Rum". A runner with no trap number gives "0 Red
                                                                                    // Rum".
                                                                                    winnerList.Add(string.Format("{0} {1}", tempTrapStallNumber, runner.BetdaqRunnerName));
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (betfairSportName == "Greyhound Racing")
                                        {
                                            // Splits the trimmed event name on spaces into a start
                                            // time and a track word. For example, "18:05 Hove"
                                            // gives time "18:05" and eventName "Hove".
                                            string[] timeEventName = marketCatalogue.Event.Name.Split('(')[0].Left(12).Trim().Split(' ');
                                            string time = timeEventName[0];
                                            string eventName = timeEventName[1];
                                            HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();                                            
                                            htmlDoc.LoadHtml(response);
                                            // Meetings are children of the fixtures container. The
                                            // ?. gives null when the container is absent, and the
                                            // null check below then skips parsing.
                                            HtmlAgilityPack.HtmlNodeCollection htmlNodes = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='fixtures-grouped-by-meeting']")?.SelectNodes(".//div[contains(@class, 'country-filters-filter-')]");

                                            if (htmlNodes != null)
                                            {
                                                foreach (HtmlAgilityPack.HtmlNode htmlNode in htmlNodes)
                                                {
                                                    // Get the Time and Event
                                                    HtmlAgilityPack.HtmlNode timeEventNode = htmlNode.SelectSingleNode(".//span[@class='h6 visible']");
                                                    // The meeting header with "Results" removed must
                                                    // contain the track word, ignoring case.
                                                    if (timeEventNode != null && timeEventNode.InnerText.Replace("Results","").RegexTextOnly().IndexOf(eventName, StringComparison.OrdinalIgnoreCase) > -1)
                                                    {
                                                        HtmlAgilityPack.HtmlNode raceCardListNode = htmlNode.SelectSingleNode(".//div[contains(@class, 'meeting-list')]");
                                                        if (raceCardListNode != null)
                                                        {
                                                            HtmlAgilityPack.HtmlNodeCollection raceCardNodes = raceCardListNode.SelectNodes(".//article[contains(@class, 'country-filters-filter-')]");
                                                            if (raceCardNodes != null)
                                                            {
                                                            foreach (HtmlAgilityPack.HtmlNode raceCardNode in raceCardNodes)
                                                            {
                                                                HtmlAgilityPack.HtmlNode raceInfoNode = raceCardNode.SelectSingleNode(".//a");
                                                                if(raceInfoNode != null)
                                                                {
                                                                    // Takes a leading 24-hour time from the race link's
                                                                    // first span, e.g. "18:05". It must equal the
                                                                    // event's time exactly, so "18:05" does not match
                                                                    // "18:5".
                                                                    var matchInfo = Regex.Match(raceInfoNode.SelectSingleNode(".//span").InnerText.RegexTextOnly(), @"^[0-2][0-9]:[0-5][0-9]");
                                                                    if(matchInfo.Success && matchInfo.Value == time)
                                                                    {
                                                                        HtmlAgilityPack.HtmlNodeCollection tableNodes = raceCardNode.SelectNodes(".//div[contains(@class, 'card--greyhounds-result')]");

                                                                        if (tableNodes != null)
                                                                        {
                                                                            foreach (HtmlAgilityPack.HtmlNode tableNode in tableNodes)
                                                                            {
                                                                                // Inside each result card the child divs are read by
                                                                                // position: index 0 holds the finishing position and
                                                                                // index 2 the runner name.
                                                                                HtmlAgilityPack.HtmlNodeCollection firstLevelNodes = tableNode.SelectNodes("div");
                                                                                if (firstLevelNodes != null)
                                                                                {
                                                                                    Match match = Regex.Match(firstLevelNodes[0].InnerText.RegexTextOnly(), @"\d+");
                                                                                    // The same position rule as the horse branch: only
                                                                                    // positions up to NumberOfWinners count.
                                                                                    if (match.Success && Convert.ToInt32(match.Value) <= marketBook.NumberOfWinners)
                                                                                    {
                                                                                        // The same name cleanup as the horse branch, applied
                                                                                        // to the third child div.
                                                                                        string trimmedRunnerName = Regex.Replace(WebUtility.HtmlDecode(firstLevelNodes[2].InnerText).Replace("'", "").Split('(')[0], @"[\d-]+", string.Empty).Trim();

                                                                                        foreach (Runner runner in marketBook.Runners)
                                                                                        {
                                                                                            bool isWinner = false;
                                                                                            int tempTrapStallNumber = 0;
                                                                                            string betdaqRunnerName = runner.BetdaqRunnerName.Trim().Replace("'", "");
                                                                                            string atTheRacesRunnerName = HttpUtility.HtmlDecode(trimmedRunnerName).Trim().Replace("'", "");
                                                                                            if (betdaqRunnerName.Equals(atTheRacesRunnerName, StringComparison.InvariantCultureIgnoreCase))
                                                                                            {
                                                                                                isWinner = true;
                                                                                                if (runner.BetdaqRunnerTrapStallNumber > 0)
                                                                                                {
                                                                                                    tempTrapStallNumber = runner.BetdaqRunnerTrapStallNumber;
                                                                                                }
                                                                                                // Keeps the first positive trap number found among
                                                                                                // the winners, as in the horse branch.
                                                                                                if (trapStallNumber == 0 && tempTrapStallNumber>0)
                                                                                                {
                                                                                                    trapStallNumber = runner.BetdaqRunnerTrapStallNumber;
                                                                                                }
                                                                                            }

                                                                                            if (isWinner)
                                                                                            {
                                                                                                hasResults = true;
                                                                                                runner.Status = RunnerStatus.WINNER;
                                                                                                winnerList.Add(string.Format("{0} {1}", tempTrapStallNumber, runner.BetdaqRunnerName));
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }                                    
                                }
                            }

                            // A market is settled only when at least one runner was matched as a
                            // winner. A race with no matching name stays pending.
                            if (hasResults)
                            {
                                // Joins the winners with ", ", e.g. "3 Red Rum, 5 Blue Lad" for a
                                // market with two winners.
                                marketBook.Winners = string.Join(", ", winnerList);
                                marketBook.Status = MarketStatus.CLOSED;
                                // The same MarketBook instance is stored in all three
                                // dictionaries, replacing any existing entry for the id.
                                ClosedMarketBookDict.AddOrUpdate(marketBook.MarketId, marketBook, (key, oldValue) => marketBook);
                                MarketBookDictUK.AddOrUpdate(marketBook.MarketId, marketBook, (key, oldValue) => marketBook);
                                MarketBookDict.AddOrUpdate(marketBook.MarketId, marketBook, (key, oldValue) => marketBook);

                                if (trapStallNumber > 0)
                                {
                                    //set the winning trap or stall numbers
                                    UpdateWinningTrapStallNumbers(marketBook.MarketId, trapStallNumber);
                                }

                                //calculate sim results
                                await UpdateSimResults(marketBook);

                                // Removal comes last, so if UpdateSimResults throws the market
                                // stays pending and is retried on the next pass.
                                marketsWhichRequireResults.TryRemove(marketBook.MarketId, out _);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
                return false;
            }
        }

        /// <summary>
        /// Builds include and exclude text lists from the market's sport, start time and name. The
        /// month is formatted with a fixed en-GB culture, so it is English whatever the machine's
        /// culture. Racing gets one date-time string, e.g. a start of 21 March at 14:30 gives "21st
        /// Mar - 14:30". Sports other than the three handled return an empty matcher.
        /// </summary>
        private BetfairResultMatcher GetBetfairResultMatcher(MarketBook marketBook, MarketCatalogue marketCatalogue)
        {
            BetfairResultMatcher rm = new BetfairResultMatcher();
            var culture = new System.Globalization.CultureInfo("en-GB");
            if (marketCatalogue.EventType.Name == "Horse Racing")
            {                
                string eventDay = marketCatalogue.MarketStartTime.Day.ToString();
                string daySuffix = GetDaySuffix(marketCatalogue.MarketStartTime.Day);
                string evenMonth = marketCatalogue.MarketStartTime.ToString("MMM", culture);
                string eventTime = marketCatalogue.MarketStartTime.ToString("HH:mm", culture);

                rm.InludeStrings.Add(eventDay + daySuffix + " " + evenMonth + " - " + eventTime);

                // Win markets exclude texts that mark other bet types, such as place, match bets,
                // each way and forecasts.
                if (marketCatalogue.MarketName == "Win Market")
                {
                    rm.ExcludeStrings.Add("TO BE PLACED");
                    rm.ExcludeStrings.Add("TBP");
                    rm.ExcludeStrings.Add(" v ");
                    rm.ExcludeStrings.Add("Each Way");
                    rm.ExcludeStrings.Add("AvB");
                    rm.ExcludeStrings.Add("Reverse FC");
                }
                else if (marketCatalogue.MarketName == "Place Market")
                {
                    // Place markets must also contain "TO BE PLACED".
                    rm.InludeStrings.Add("TO BE PLACED");
                }
            }
            else if (marketCatalogue.EventType.Name == "Greyhound Racing")
            {
                string eventDay = marketCatalogue.MarketStartTime.Day.ToString();
                string daySuffix = GetDaySuffix(marketCatalogue.MarketStartTime.Day);
                string evenMonth = marketCatalogue.MarketStartTime.ToString("MMM", culture);
                string eventTime = marketCatalogue.MarketStartTime.ToString("HH:mm", culture);

                rm.InludeStrings.Add(eventDay + daySuffix + " " + evenMonth + " - " + eventTime);

                if (marketCatalogue.MarketName == "Win Market")
                {
                    rm.ExcludeStrings.Add("TO BE PLACED");
                    rm.ExcludeStrings.Add("TBP");
                    rm.ExcludeStrings.Add(" v ");
                    rm.ExcludeStrings.Add("Each Way");
                    rm.ExcludeStrings.Add("Forecast");
                    // Unlike the horse branch, this excludes "Forecast" in general and the
                    // parenthesised "(AvB)".
                    rm.ExcludeStrings.Add("(AvB)");
                }
                else if (marketCatalogue.MarketName == "Place Market")
                {
                    rm.InludeStrings.Add("TO BE PLACED");
                }
            }
            else if (marketCatalogue.EventType.Name == "Soccer")
            {
                string eventDay = marketCatalogue.MarketStartTime.Day.ToString();
                string evenMonth = marketCatalogue.MarketStartTime.ToString("MMM", culture);
                string eventTime = marketCatalogue.MarketStartTime.ToString("HH:mm", culture);
                // Soccer uses the day without a suffix and the time as separate entries, e.g. "21
                // Mar" and "14:30".
                rm.InludeStrings.Add(eventDay + " " + evenMonth);
                rm.InludeStrings.Add(eventTime ?? "");

                // Removes every parenthesised part and the space before it, then splits on " v ".
                // For example, "Home v Away (Live)" gives the entries "Home" and "Away".
                var eventNamewithoutTime = System.Text.RegularExpressions.Regex.Replace(marketCatalogue.Event.Name, @" ?\(.*?\)", string.Empty).Trim();
                var typeTeams = eventNamewithoutTime.Split(new string[] { " v " }, StringSplitOptions.None);

                foreach(var team in typeTeams)
                {
                    rm.InludeStrings.Add(team);
                }

                // Maps the market name to its text on the results side. For example, "Under/Over -
                // Goals (2.5)" becomes "Over/Under 2.5", and unlisted names add no market text.
                if (marketCatalogue.MarketName == "Match Odds")
                {
                    rm.InludeStrings.Add("Match Odds");
                }
                else if (marketCatalogue.MarketName == "Correct Score")
                {
                    rm.InludeStrings.Add("Correct Score");
                }
                else if (marketCatalogue.MarketName == "Under/Over - Goals (0.5)")
                {
                    rm.InludeStrings.Add("Over/Under 0.5");
                }
                else if (marketCatalogue.MarketName == "Under/Over - Goals (1.5)")
                {
                    rm.InludeStrings.Add("Over/Under 1.5");
                }
                else if (marketCatalogue.MarketName == "Under/Over - Goals (2.5)")
                {
                    rm.InludeStrings.Add("Over/Under 2.5");
                }
                else if (marketCatalogue.MarketName == "Under/Over - Goals (3.5)")
                {
                    rm.InludeStrings.Add("Over/Under 3.5");
                }
                else if (marketCatalogue.MarketName == "Under/Over - Goals (4.5)")
                {
                    rm.InludeStrings.Add("Over/Under 4.5");
                }
                else if (marketCatalogue.MarketName == "Under/Over - Goals (5.5)")
                {
                    rm.InludeStrings.Add("Over/Under 5.5");
                }
                else if (marketCatalogue.MarketName == "Under/Over - Goals (6.5)")
                {
                    rm.InludeStrings.Add("Over/Under 6.5");
                }
                else if (marketCatalogue.MarketName == "Under/Over - Goals (7.5)")
                {
                    rm.InludeStrings.Add("Over/Under 7.5");
                }
                else if (marketCatalogue.MarketName == "Under/Over - Goals (8.5)")
                {
                    rm.InludeStrings.Add("Over/Under 8.5");
                }
            }
            return rm;
        }

        /// <summary>
        /// Decides whether a soccer runner won by checking winnerList for the runner name converted
        /// to a lowercase form. The list must therefore hold lowercase entries in the same forms.
        /// Market names other than those below return false.
        /// </summary>
        private bool GetSoccerWinner(MarketBook marketBook, MarketCatalogue marketCatalogue, Runner runner, List<string> winnerList)
        {
            if (marketCatalogue.MarketName == "Match Odds")
            {
                // "Draw" becomes "the draw" after the replace and lowercasing.
                string runnerName = runner.BetdaqRunnerName.Replace("Draw", "The Draw").ToLower();
                return winnerList.Contains(runnerName);
            }
            else if (marketCatalogue.MarketName == "Correct Score")
            {
                string runnerName = runner.BetdaqRunnerName.ToLower();
                // Finds the first single-digit score from 0 to 3 on each side, and spaces the
                // hyphen. For example, "2-1" becomes "2 - 1". Without a match the full lowercase
                // name is used.
                var match = System.Text.RegularExpressions.Regex.Match(runnerName, @"[0-3]-[0-3]");

                if (match.Success)
                {
                    runnerName = match.Value.Replace("-", " - ");
                }

                return winnerList.Contains(runnerName);
            }
            else if(marketCatalogue.MarketName.Contains("Under/Over - Goals"))
            {
                // Strips the brackets and appends " goals". For example, "Over (2.5)" becomes
                // "over 2.5 goals".
                string runnerName = runner.BetdaqRunnerName.Replace("(", "").Replace(")", "").ToLower();
                return winnerList.Contains(runnerName + " goals");
            }

            return false;
        }

        #region Helpers

        /// <summary>
        /// Returns the English ordinal suffix for a day of the month. Days 11 to 13 fall to the
        /// default "th" because only 1, 21, 31, 2, 22, 3 and 23 are listed.
        /// </summary>
        private string GetDaySuffix(int day)
        {
            switch (day)
            {
                case 1:
                case 21:
                case 31:
                    return "st";
                case 2:
                case 22:
                    return "nd";
                case 3:
                case 23:
                    return "rd";
                default:
                    return "th";
            }
        }

        /// <summary>
        /// Creates a GET request for the horse-racing results page with browser-style headers and a
        /// fixed Host. Setting Proxy to null means no proxy is used. The caller must dispose the
        /// response it gets from this request.
        /// </summary>
        protected WebRequest CreateWebRequest_SportingLife(Uri uri)
        {
            var request = WebRequest.Create(uri);
            ((HttpWebRequest)request).UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64; rv:50.0) Gecko/20100101 Firefox/50.0";
            ((HttpWebRequest)request).Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            ((HttpWebRequest)request).Host = "www.sportinglife.com";
            ((HttpWebRequest)request).KeepAlive = true;
            // These header values are added with Headers.Add, so each can be set only once per
            // request.
            request.Headers.Add(HttpRequestHeader.AcceptLanguage, "en-US,en;q=0.5");
            request.Headers.Add("DNT", "1");
            request.Headers.Add("Cache-Control", "max-age=0");
            request.Proxy = null;
            request.Method = WebRequestMethods.Http.Get;
            request.UseDefaultCredentials = true;
            return request;
        }

        /// <summary>
        /// Builds the greyhound results request in the same way as the horse-racing one, with its
        /// own user agent string and Host value.
        /// </summary>
        private static WebRequest CreateWebRequest_AtTheRaces(Uri uri)
        {
            var request = WebRequest.Create(uri);
            ((HttpWebRequest)request).UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:133.0) Gecko/20100101 Firefox/133.0";
            ((HttpWebRequest)request).Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            ((HttpWebRequest)request).Host = "greyhounds.attheraces.com";
            ((HttpWebRequest)request).KeepAlive = true;
            request.Headers.Add(HttpRequestHeader.AcceptLanguage, "en-US,en;q=0.5");
            request.Headers.Add("DNT", "1");
            request.Headers.Add("Cache-Control", "max-age=0");
            // As in the other builder, no proxy is used, and the request sends the default
            // credentials of the current user.
            request.Proxy = null;
            request.Method = WebRequestMethods.Http.Get;
            request.UseDefaultCredentials = true;
            return request;
        }

        #endregion
    }
}
