/*
 * Builds and maintains the Betfair market data for the UK exchange: it polls race statuses, renews
 * the session token, downloads the market navigation JSON, turns that JSON into a tree of nodes
 * that carry market data, and requests market catalogues in paced batches. The order of calls
 * matters. BuildMarketTree fills jsonMarketTree, BuildTreeViewViewModel reads that text and
 * rebuilds AllMarketsDict through Json2Tree and LoadJSONData, and GetMarketData then reads
 * AllMarketsDict to fetch catalogues in the background. Several members read or write shared
 * state, among them User.Token, nextKeepAlive, nextRaceStatusUseFast, RaceStatusDict,
 * jsonMarketTree and AllMarketsDict.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BetBotPro.Models.Betfair.Methods;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

// the BetFair Models

namespace BetBotPro.Models.Betfair
{
    public partial class BetfairStreamingModel : IBaseModel
    {
        /// <summary>
        /// Refreshes RaceStatusDict from the race details service and decides whether the next
        /// status poll should be fast. It does this only when UKMarkets holds GB or IE horse or
        /// greyhound markets on the UK exchange, and only while the current time lies between one
        /// hour before the earliest start and one hour after the latest. For example, with first
        /// and last starts at 13:00 and 20:00 UTC, polling happens strictly between 12:00 and
        /// 21:00. Any exception is logged and swallowed.
        /// </summary>
        private void RaceStatus()
        {
            try
            {
                if (UKMarkets.Count > 0)
                {
                    // Works on an array copy and keeps four event type ids, market ids prefixed
                    // with the UK exchange id in decimal form, and GB or IE events. Sorting by
                    // actual start time makes the first and last elements the bounds of the time
                    // window.
                    var markets =
                        UKMarkets.ToArray().Where(x =>
                                x.Value.Item1.EventType.Id == EventTypeIdEnum.HorseRacing.ToString("d")
                                || x.Value.Item1.EventType.Id == EventTypeIdEnum.HorseRacingTodaysCard.ToString("d")
                                || x.Value.Item1.EventType.Id == EventTypeIdEnum.GreyhoundRacing.ToString("d")
                                || x.Value.Item1.EventType.Id == EventTypeIdEnum.GreyhoundTodaysCard.ToString("d"))
                            .Where(x => x.Value.Item1.MarketId.StartsWith(ExchangeIdEnum.UK.ToString("d")))
                            .Where(x => x.Value.Item1.Event.CountryCode == "GB" || x.Value.Item1.Event.CountryCode == "IE")
                            .OrderBy(x => x.Value.Item1.ActualMarketStartTime)
                            .Select(x => x.Value).ToList();
                    if (markets.Count > 0)
                    {
                        var firstMarketStartTime = markets.First().Item1.ActualMarketStartTime;
                        var lastMarketStartTime = markets.Last().Item1.ActualMarketStartTime;
                        DateTime currentTime = DateTime.UtcNow;
                        // Outside this window neither the dictionary nor nextRaceStatusUseFast is
                        // touched, so the flag keeps whatever value it had before.
                        if (currentTime > firstMarketStartTime.AddHours(-1) && currentTime < lastMarketStartTime.AddHours(1))
                        {
                            // A new client is created on every poll, using the scores URL, the
                            // live app key and the current session token.
                            IClient jsonRpcClient = new JsonRpcClient(ScoresURLUK, User.AppKeyLive, User.Token);
                            var raceDetails = jsonRpcClient.listRaceDetails(null, null);
                            bool useFastRaceStatus = false;
                            // A null result leaves useFastRaceStatus false, so the fast flag is
                            // cleared for the next poll.
                            if (raceDetails != null)
                            {
                                foreach (RaceDetails raceDetail in raceDetails)
                                {
                                    // Only entries with response code 0 are used; all others are
                                    // ignored.
                                    if (raceDetail.ResponseCode == 0)
                                    {
                                        // Races that are not started, weighed in, or resulted are
                                        // not written. A race that moves into one of these states
                                        // keeps the last status stored for it.
                                        if (raceDetail.RaceStatus != Methods.RaceStatus.NOTSTARTED && raceDetail.RaceStatus != Methods.RaceStatus.WEIGHEDIN && raceDetail.RaceStatus != Methods.RaceStatus.RESULT && raceDetail.RaceStatus != Methods.RaceStatus.FINALRESULT)
                                        {
                                            // A whole meeting being abandoned is stored under the
                                            // same ABANDONED value as a single abandoned race.
                                            if (raceDetail.RaceStatus == Methods.RaceStatus.MEETINGABANDONED)
                                            {
                                                raceDetail.RaceStatus = Methods.RaceStatus.ABANDONED;
                                            }                                       
                                            var raceStatus = raceDetail.RaceStatus.ToString();
                                            // The latest status always overwrites any earlier
                                            // entry for the race id.
                                            RaceStatusDict.AddOrUpdate(raceDetail.RaceId, raceStatus, (key, oldValue) => raceStatus);
                                            // Any single race in one of these eight pre-off or
                                            // running states is enough to switch on fast polling
                                            // for the next cycle.
                                            if (raceDetail.RaceStatus == Methods.RaceStatus.GOINGDOWN || raceDetail.RaceStatus == Methods.RaceStatus.GOINGBEHIND || raceDetail.RaceStatus == Methods.RaceStatus.APPROACHING || raceDetail.RaceStatus == Methods.RaceStatus.GOINGINTRAPS || raceDetail.RaceStatus == Methods.RaceStatus.HARERUNNING || raceDetail.RaceStatus == Methods.RaceStatus.ATTHEPOST || raceDetail.RaceStatus == Methods.RaceStatus.OFF || raceDetail.RaceStatus == Methods.RaceStatus.FALSESTART)
                                            {
                                                useFastRaceStatus = true;
                                            }                                         
                                        }
                                    }
                                }
                            }
                            if (useFastRaceStatus)
                            {
                                nextRaceStatusUseFast = true;
                            }
                            else
                            {
                                nextRaceStatusUseFast = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        /// <summary>
        /// Renews the session by posting to KeepAliveURL with the current token. On success it
        /// replaces User.Token with the returned token and moves nextKeepAlive forward. It returns
        /// true only when the reply parses and holds both "status" and "token". A network error, a
        /// missing key (the dictionary indexer throws) or a null parse result is logged and returns
        /// false, leaving the token and nextKeepAlive unchanged.
        /// </summary>
        private bool KeepAlive()
        {
            bool success = false;
            try
            {
                NLog.Log(LogLevel.Info, "KeepAlive Started...", "Logs");
                WebRequest keepAliveRequest = null;
                keepAliveRequest = WebRequest.Create(KeepAliveURL);
                keepAliveRequest.Method = "POST";
                keepAliveRequest.ContentType = "application/json-rpc";
                ((HttpWebRequest)keepAliveRequest).Accept = "application/json";
                keepAliveRequest.Headers.Add(HttpRequestHeader.AcceptCharset, "ISO-8859-1,utf-8");
                keepAliveRequest.Headers.Add("X-Authentication", User.Token);
                keepAliveRequest.Headers.Add("Accept-Encoding", "gzip,deflate,sdch");
                ((HttpWebRequest)keepAliveRequest).UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/36.0.1985.143 Safari/537.36";
                // A null proxy means the request bypasses any system default proxy.
                keepAliveRequest.Proxy = null;
                ((HttpWebRequest)keepAliveRequest).KeepAlive = true;
                ((HttpWebRequest)keepAliveRequest).ServicePoint.Expect100Continue = false;
                ((HttpWebRequest)keepAliveRequest).AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                // The application key header is sent only when a live app key is set.
                if (!string.IsNullOrEmpty(User.AppKeyLive))
                {
                    keepAliveRequest.Headers.Add("X-Application", User.AppKeyLive);
                }
                using (WebResponse keepAliveResponse = keepAliveRequest.GetResponse())
                {
                    using (StreamReader streamReader = new StreamReader(keepAliveResponse.GetResponseStream()))
                    {
                        Dictionary<string, string> Res = JsonConvert.DeserializeObject<Dictionary<string, string>>(streamReader.ReadToEnd());
                        string Status = "Status: " + Res["status"];
                        User.Token = Res["token"];
                        DateTime currentTime = DateTime.UtcNow;
                        // For example, with keepAliveMinutes at 15 and a reply at 10:00 UTC, the
                        // next keep-alive is due at 10:15 UTC.
                        nextKeepAlive = currentTime.AddMinutes(keepAliveMinutes);
                        success = true;
                        NLog.Log(LogLevel.Info, string.Format("KeepAlive Successful. Next KeepAlive: {0}", nextKeepAlive), "Logs");
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
            return success;
        }

        /// <summary>
        /// Raised with the new value on every call to SetIsMarketTreeLoading, even when the value
        /// does not change.
        /// </summary>
        public event EventHandler<bool> IsMarketTreeLoadingChanged;
        public bool IsMarketTreeLoading { get; private set; }

        private void SetIsMarketTreeLoading(bool value)
        {
            IsMarketTreeLoading = value;
            if (IsMarketTreeLoadingChanged != null) IsMarketTreeLoadingChanged(this, value);
        }

        /// <summary>
        /// Downloads the market navigation JSON at most once every 60 seconds, and skips the call
        /// while a load is flagged as running. lastMarketTreeUpdate is set before the download, so
        /// a failed download also waits the full 60 seconds before the next try. Exceptions are
        /// logged, and the finally block clears the loading flag.
        /// </summary>
        public async Task BuildMarketTree()
        {
            try
            {
                if (!IsMarketTreeLoading)
                {
                    SetIsMarketTreeLoading(true);
                    var currentTime = DateTime.UtcNow;                    
                    // For example, a last update at 10:00:00 and a call at 10:00:45 gives 45
                    // seconds, so nothing is downloaded; the loading flag still goes true and then
                    // false.
                    if ((currentTime - lastMarketTreeUpdate).TotalSeconds >= 60)
                    {
                        lastMarketTreeUpdate = currentTime;
                        // The blocking web request runs on a pool thread. Its bool result is not
                        // checked here; a failure shows only through connectionUKOK and an
                        // unchanged jsonMarketTree.
                        await Task.Run(() => MarketTree());                        
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
            finally
            {
                SetIsMarketTreeLoading(false);
            }
        }

        /// <summary>
        /// Fetches the full market navigation document into jsonMarketTree, trying up to three
        /// times and stopping at the first success. Each failed attempt logs the error and sets
        /// connectionUKOK to false; success does not set it back to true. After three failures the
        /// method returns false and jsonMarketTree keeps its previous text.
        /// </summary>
        private bool MarketTree()
        {
            bool success = false;
            int loopControl = 3;
            int loopCounter = 0;
            while (!success && loopCounter < loopControl)
            {
                loopCounter += 1;
                try
                {
                    WebRequest eventTypeRequest = null;
                    Uri eventTypeURI = new Uri(FullMarketNavURL);
                    eventTypeRequest = WebRequest.Create(eventTypeURI);
                    eventTypeRequest.Method = "GET";
                    eventTypeRequest.ContentType = "application/json-rpc";
                    ((HttpWebRequest)eventTypeRequest).Host = eventTypeURI.Host;
                    ((HttpWebRequest)eventTypeRequest).KeepAlive = true;
                    ((HttpWebRequest)eventTypeRequest).ServicePoint.Expect100Continue = false;
                    if (!string.IsNullOrEmpty(User.AppKeyLive))
                    {
                        eventTypeRequest.Headers.Add("X-Application", User.AppKeyLive);
                    }
                    ((HttpWebRequest)eventTypeRequest).UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/36.0.1985.143 Safari/537.36";
                    ((HttpWebRequest)eventTypeRequest).Accept = "*/*";
                    eventTypeRequest.Headers.Add("X-Authentication", User.Token);
                    eventTypeRequest.Headers.Add("Accept-Encoding", "gzip,deflate,sdch");
                    eventTypeRequest.Headers.Add("Accept-Language", "en-US,en;q=0.8,da;q=0.6");
                    eventTypeRequest.UseDefaultCredentials = true;
                    ((HttpWebRequest)eventTypeRequest).AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    using (WebResponse eventTypeResponse = eventTypeRequest.GetResponse())
                    {
                        using (StreamReader streamReader = new StreamReader(eventTypeResponse.GetResponseStream()))
                        {
                            // The raw JSON text is stored as is; parsing happens later in
                            // BuildTreeViewViewModel.
                            jsonMarketTree = streamReader.ReadToEnd();
                            success = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    NLog.Log(LogLevel.Error, ex, "Logs");
                    success = false;
                    connectionUKOK = false;
                }
            }  
            return success;
        }

        /// <summary>
        /// Parses jsonMarketTree and returns a view model whose root node Json2Tree has filled in.
        /// jsonMarketTree must already hold a JSON object, and parse errors are not caught here.
        /// AllMarketsDict is replaced with an empty dictionary first, so only markets found in this
        /// document are registered.
        /// </summary>
        public TreeViewViewModel BuildTreeViewViewModel()
        {
            StringReader strRdr = new StringReader(jsonMarketTree);
            // Turning off date parsing keeps date values as their original text. Json2Tree and
            // LoadJSONData then parse marketStartTime themselves with the invariant culture.
            JsonTextReader jsonTextReader = new JsonTextReader(strRdr) { DateParseHandling = DateParseHandling.None };
            JObject eventTypeObj = JObject.Load(jsonTextReader);
            TreeNode rootTreeNode = new TreeNode();
            rootTreeNode.Name = "Betfair";
            rootTreeNode.Path = "Betfair";
            rootTreeNode.IsChecked = false;
            rootTreeNode.FilterableData = new MarketTreeJSONData();
            AllMarketsDict = new ConcurrentDictionary<string, MarketTreeJSONData>();
            // The root node is passed as both rootNode and parent, and the four ancestor property
            // sets start as null.
            return new TreeViewViewModel(Json2Tree(eventTypeObj, rootTreeNode, rootTreeNode, rootTreeNode.Name, null, null, null, null));
        }

        /// <summary>
        /// Walks one JSON node recursively and writes its data into parent, then returns parent.
        /// Every property except "children" is copied as a string, and "fullPath" is added holding
        /// the caller's path. "name" and "type" must be present, or the indexers throw. The four
        /// ancestor dictionaries are passed down and replaced whenever the current node has that
        /// type, so each market ends up carrying its nearest group, event type, event and race.
        /// </summary>
        private TreeNode Json2Tree(JObject obj, TreeNode rootNode, TreeNode parent, string FullPath, Dictionary<string, string> groupProperties, Dictionary<string, string> eventTypeProperties, Dictionary<string, string> eventProperties, Dictionary<string, string> raceProperties)
        {
            var path = FullPath;
            Dictionary<string, string> currentObjProperties = new Dictionary<string, string>();
            foreach (JProperty prop in obj.Properties())
            {
                if (prop.Name == "children")
                {
                    continue;
                }
                var Key = prop.Name;
                var Value = prop.Value.ToString();
                currentObjProperties.Add(Key, Value);
            }
            currentObjProperties.Add("fullPath", FullPath);
            JToken children = obj["children"];
            // A node named ROOT is not described itself, but its children are still walked.
            var name = currentObjProperties["name"].ToString();
            if (name != "ROOT")
            {
                // groupProperties must be non-null here because LoadJSONData reads it without a
                // check.
                MarketTreeJSONData jsonData = LoadJSONData(parent, groupProperties, eventTypeProperties, eventProperties, raceProperties, currentObjProperties);
                // For example, FullPath "Betfair" and name "Horse Racing" give the path
                // "Betfair|Horse Racing", which becomes the prefix passed to the children.
                path = path + "|" + name;
                parent.Name = name;
                parent.Path = path;
                parent.IsChecked = false;
                parent.FilterableData = jsonData;
            }
            // For example, at an EVENT node the event set becomes this node's own properties,
            // while the group and event type sets carry on unchanged from above.
            var currentGroupProperties = currentObjProperties["type"] == "GROUP" ? currentObjProperties : groupProperties;
            var currentEventTypeProperties = currentObjProperties["type"] == "EVENT_TYPE" ? currentObjProperties : eventTypeProperties;
            var currentEventProperties = currentObjProperties["type"] == "EVENT" ? currentObjProperties : eventProperties;
            var currentRaceProperties = currentObjProperties["type"] == "RACE" ? currentObjProperties : raceProperties;
            if (currentObjProperties["type"] == "MARKET")
            {
                // DateTime.Parse throws on text it cannot read, and the exception leaves
                // Json2Tree. The result is in UTC.
                DateTime marketTime = DateTime.Parse(currentObjProperties["marketStartTime"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                // Markets starting before sessionStarted are not registered or renamed. Their node
                // still keeps the name, path and data set above, and the caller still adds it.
                if (marketTime >= sessionStarted)
                {
                    var eventName = currentObjProperties["name"];

                    MarketTreeJSONData mkt = LoadJSONData(parent, currentGroupProperties, currentEventTypeProperties, currentEventProperties, currentRaceProperties, currentObjProperties);
                    MarketTreeJSONData found;
                    // When a market id appears again under another branch, the first entry is
                    // kept. Only its empty race name, number or venue are filled in from this
                    // branch's race.
                    if (AllMarketsDict.TryGetValue(mkt.MarketId, out found))
                    {
                        if (currentRaceProperties != null)
                        {
                            if (found.RaceName.Length == 0 && currentRaceProperties.ContainsKey("name"))
                            {
                                found.RaceName = currentRaceProperties["name"];
                            }
                            if (found.RaceNumber.Length == 0 && currentRaceProperties.ContainsKey("raceNumber"))
                            {
                                found.RaceNumber = currentRaceProperties["raceNumber"];
                            }
                            if (found.RaceVenue.Length == 0 && currentRaceProperties.ContainsKey("venue"))
                            {
                                found.RaceVenue = currentRaceProperties["venue"];
                            }
                        }
                    }
                    else
                    {
                        // TryGetValue has just failed, so this call adds the market.
                        AllMarketsDict.AddOrUpdate(mkt.MarketId, mkt, (key, oldValue) => mkt);
                    }
                    // For example, a start of 14:30 UTC shown on a machine at UTC+1 with market
                    // name "Win" gives the label "15:30 Win".
                    parent.Name = marketTime.ToLocalTime().ToString("HH:mm") + " " + eventName;
                    // The path is built from FullPath and the display label, not from the raw
                    // name.
                    parent.Path = FullPath + "|" + parent.Name;
                    parent.IsChecked = false;
                    parent.FilterableData = mkt;
                }
            }
            else if (children.Type.ToString() != "Object")
            {
                if (children.Type.ToString() == "Array")
                {
                    int arrayCount = -1;
                    foreach (JToken childrens in children)
                    {
                        MarketTreeJSONData jsonData = LoadJSONData(parent, currentGroupProperties, currentEventTypeProperties, currentEventProperties, currentRaceProperties, currentObjProperties);
                        if (childrens.Type.ToString() == "Object")
                        {
                            TreeNode childTreeNode = new TreeNode();
                            JObject childObject = (JObject)childrens;
                            // The child receives path, which already ends with this node's name,
                            // as its FullPath.
                            childTreeNode = Json2Tree(childObject, rootNode, childTreeNode, path, currentGroupProperties, currentEventTypeProperties, currentEventProperties, currentRaceProperties);
                            parent.Children.Add(childTreeNode);
                            parent.FilterableData = jsonData;
                        }
                        else if (childrens.Type.ToString() == "Array")
                        {
                            arrayCount += 1;
                            /* Sturkture for Windows Treeview */
                            TreeNode childTreeNode = new TreeNode();
                            foreach (JToken arrayElement in childrens)
                            {
                                childTreeNode.Name = "Above";
                                TreeNode elementNode = new TreeNode();
                                elementNode.Name = arrayElement.ToString();
                                childTreeNode.Children.Add(elementNode);
                                childTreeNode.FilterableData = jsonData;
                            }
                        }
                    }
                }
            }
            return parent;
        }

        /// <summary>
        /// Copies the ancestor properties into a new MarketTreeJSONData that points back to parent.
        /// groupProperties and marketProperties must be non-null. The event type, event and race
        /// sets may be null, in which case their fields are skipped. A missing key makes the
        /// indexer throw. The "?? string.Empty" guards only against null values, which is why the
        /// optional keys raceNumber and exchangeId are checked with ContainsKey first.
        /// </summary>
        private MarketTreeJSONData LoadJSONData(TreeNode parent, Dictionary<string, string> groupProperties, Dictionary<string, string> eventTypeProperties, Dictionary<string, string> eventProperties, Dictionary<string, string> raceProperties, Dictionary<string, string> marketProperties)
        {
            MarketTreeJSONData data = new MarketTreeJSONData();
            data.GroupType = groupProperties["type"] ?? string.Empty;
            data.GroupName = groupProperties["name"] ?? string.Empty;
            data.GroupId = groupProperties["id"] ?? string.Empty;
            data.GroupFullpath = groupProperties["fullPath"] ?? string.Empty;
            if (eventTypeProperties != null)
            {
                data.EventTypeType = eventTypeProperties["type"] ?? string.Empty;
                data.EventTypeName = eventTypeProperties["name"] ?? string.Empty;
                data.EventTypeId = eventTypeProperties["id"] ?? string.Empty;
                data.EventTypeFullpath = eventTypeProperties["fullPath"] ?? string.Empty;
            }
            if (eventProperties != null)
            {
                data.EventType = eventProperties["type"] ?? string.Empty;
                data.EventName = eventProperties["name"] ?? string.Empty;
                data.EventId = eventProperties["id"] ?? string.Empty;
                data.EventCountrycode = eventProperties["countryCode"] ?? string.Empty;
                data.EventFullpath = eventProperties["fullPath"] ?? string.Empty;
            }
            if (raceProperties != null)
            {
                data.RaceName = raceProperties["name"] ?? string.Empty;
                if (raceProperties.ContainsKey("raceNumber"))
                {
                    data.RaceNumber = raceProperties["raceNumber"] ?? string.Empty;
                }
                data.RaceVenue = raceProperties["venue"] ?? string.Empty;
            }
            data.MarketType = marketProperties["type"] ?? string.Empty;
            data.MarketName = marketProperties["name"] ?? string.Empty;
            data.MarketFullpath = marketProperties["fullPath"] ?? string.Empty;
            if (marketProperties.ContainsKey("exchangeId"))
            {
                data.MarketExchangeid = marketProperties["exchangeId"] ?? string.Empty;
            }
            // Only market nodes get an id, winner count and start time. MarketType is then
            // overwritten with the "marketType" value; for example, type "MARKET" with marketType
            // "WIN" ends as "WIN".
            if (marketProperties["type"] == "MARKET")
            {
                data.MarketId = marketProperties["id"] ?? string.Empty;
                data.MarketType = marketProperties["marketType"] ?? string.Empty;
                data.MarketNumberofwinners = marketProperties["numberOfWinners"] ?? string.Empty;                
                DateTime marketStartTime;
                // When parsing fails, MarketStartTime keeps its default value and the failure is
                // logged at Info level.
                if (DateTime.TryParse(marketProperties["marketStartTime"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out marketStartTime))
                {
                    data.MarketStartTime = marketStartTime;
                }
                else
                {
                    NLog.Log(LogLevel.Info, "Failed Parsing MarketTime: MarketId: " + data.MarketId + " StartTime: " + marketProperties["marketStartTime"], "Logs");
                }
            }
            data.node = parent;
            return data;
        }

        /// <summary>
        /// Resets MarketCatalogueDict and the progress stats, sized to AllMarketsDict's count, and
        /// then returns at once while GetMarketCatalogueUK runs on a task. AllMarketsDict should
        /// already be built by BuildTreeViewViewModel. The continuation runs once the task ends,
        /// whether or not it faulted, clears marketCatRequestsInProgress and reports COMPLETE.
        /// </summary>
        public void GetMarketData()
        {
            MarketCatalogueDict = new ConcurrentDictionary<string, MarketCatalogue>();
            marketCatProgressStats = new MarketCatProgressStats(AllMarketsDict.Count);
            Task marketCatalogueUKTask = Task.Factory.StartNew(() => GetMarketCatalogueUK());
            List<Task> tasks = new List<Task> { marketCatalogueUKTask };
            Task.Factory.ContinueWhenAll(tasks.ToArray(), _ =>
            {
                MarketCatalogueRequestsComplete();
            });
        }

        private void MarketCatalogueRequestsComplete()
        {
            marketCatRequestsInProgress = false;
            SetMarketCatProgress("COMPLETE");
        }

        /// <summary>
        /// Returns how many milliseconds to wait so that each request cycle lasts at least
        /// minDelay. For example, t1 1000, t2 1030 and minDelay 100 give 70; a 150 ms request gives
        /// -50, which becomes 0. The result can exceed minDelay only if t2 is earlier than t1, and
        /// then it is capped at minDelay. Convert.ToInt32 rounds to the nearest whole number.
        /// </summary>
        private int CalcRequestDelay(double t1, double t2, double minDelay)
        {
            double delay = minDelay - (t2 - t1);
            if (delay < 0)
            {
                return 0;
            }
            else if (delay > minDelay)
            {
                return Convert.ToInt32(minDelay);
            }
            else
            {
                return Convert.ToInt32(delay);
            }
        }

        /// <summary>
        /// Requests catalogues for UK exchange markets in two passes over one copy of
        /// AllMarketsDict. Horse racing markets go in batches of 100 with the flag true, and all
        /// other markets except both horse racing ids go in batches of 200 with the flag false.
        /// Each pass has its own try block, so a failure in the first pass does not stop the
        /// second. The calls are paced with CalcRequestDelay.
        /// </summary>
        private void GetMarketCatalogueUK()
        {
            NLog.Log(LogLevel.Info, string.Format("AllMarketsDict Count: {0}", AllMarketsDict.Count), "Logs");
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            KeyValuePair<string, MarketTreeJSONData>[] marketTreeJSONDataArray = null;
            ISet<string> marketIds = new HashSet<string>();
            try
            {
                marketTreeJSONDataArray = AllMarketsDict.ToArray();
                var markets = marketTreeJSONDataArray
                    .Where(x => x.Value.EventTypeId == EventTypeIdEnum.HorseRacing.ToString("d"))
                    .Where(x => x.Value.EventTypeId != EventTypeIdEnum.HorseRacingTodaysCard.ToString("d"))
                    .Where(x => x.Key.StartsWith(ExchangeIdEnum.UK.ToString("d")))
                    .Select(pair => pair.Key)
                    .ToList();
                // An empty list makes Last() throw InvalidOperationException, which is logged, and
                // this pass is skipped.
                var lastMarket = markets.Last();
                foreach (var marketId in markets)
                {
                    marketIds.Add(marketId);
                    marketCatProgressStats.MarketsLoaded += 1;
                    // The ids are dictionary keys and so are unique, which means only the final id
                    // matches lastMarket. For example, 250 ids go out as batches of 100, 100 and
                    // 50.
                    if (marketIds.Count == 100 || marketId.Equals(lastMarket))
                    {
                        double t1 = stopWatch.ElapsedMilliseconds;
                        GetlistMarketCatalogue(BettingURLUK, marketIds, true);
                        double t2 = stopWatch.ElapsedMilliseconds;
                        // The set is cleared after each request so the next batch starts empty.
                        marketIds.Clear();
                        SetMarketCatProgress(marketCatProgressStats.Progress());
                        int delay = CalcRequestDelay(t1, t2, 100);
                        if (delay > 0)
                        {
                            // Waiting blocks the background task's thread, which keeps the
                            // requests at least 100 ms apart.
                            Task.Delay(delay).Wait();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
            try
            {
                var notMarkets = marketTreeJSONDataArray
                    .Where(x => x.Value.EventTypeId != EventTypeIdEnum.HorseRacing.ToString("d"))
                    .Where(x => x.Value.EventTypeId != EventTypeIdEnum.HorseRacingTodaysCard.ToString("d"))
                    .Where(x => x.Key.StartsWith(ExchangeIdEnum.UK.ToString("d")))
                    .Select(pair => pair.Key)
                    .ToList();                
                var notLastMarket = notMarkets.Last();
                foreach (var marketId in notMarkets)
                {
                    marketIds.Add(marketId);
                    marketCatProgressStats.MarketsLoaded += 1;
                    // For example, 450 other markets go out as batches of 200, 200 and 50.
                    if (marketIds.Count == 200 || marketId.Equals(notLastMarket))
                    {
                        double t1 = stopWatch.ElapsedMilliseconds;
                        GetlistMarketCatalogue(BettingURLUK, marketIds, false);
                        double t2 = stopWatch.ElapsedMilliseconds;
                        marketIds.Clear();
                        SetMarketCatProgress(marketCatProgressStats.Progress());
                        int delay = CalcRequestDelay(t1, t2, 100);
                        if (delay > 0)
                        {
                            Task.Delay(delay).Wait();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
            // The stopwatch is used only to time requests for pacing.
            stopWatch.Stop();
        }
    }
}
