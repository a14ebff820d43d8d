using BetBotPro.Helpers.JSON;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Models.Licence;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;

namespace BetBotPro.Models.Betfair
{
    /// <summary>
    /// Sends each API operation as one JSON-RPC POST to EndPoint, with the app key and session
    /// token carried as headers rather than in the params.
    /// </summary>
    public class JsonRpcClient : HttpWebClientProtocol, IClient
    {
        private static readonly string LIST_COMPETITIONS_METHOD = "SportsAPING/v1.0/listCompetitions";
        private static readonly string LIST_EVENT_TYPES_METHOD = "SportsAPING/v1.0/listEventTypes";
        private static readonly string LIST_MARKET_CATALOGUE_METHOD = "SportsAPING/v1.0/listMarketCatalogue";
        private static readonly string LIST_MARKET_BOOK_METHOD = "SportsAPING/v1.0/listMarketBook";
        private static readonly string PLACE_ORDERS_METHOD = "SportsAPING/v1.0/placeOrders";
        private static readonly string CANCEL_ORDERS_METHOD = "SportsAPING/v1.0/CancelOrders";
        private static readonly string REPLACE_ORDERS_METHOD = "SportsAPING/v1.0/ReplaceOrders";
        private static readonly string LIST_CURRENT_ORDERS = "SportsAPING/v1.0/listCurrentOrders";
        private static readonly string GET_ACCOUNT_FUNDS = "AccountAPING/v1.0/getAccountFunds";
        private static readonly string GET_ACCOUNT_DETAILS = "AccountAPING/v1.0/getAccountDetails";
        private static readonly string LIST_CLEARED_ORDERS = "SportsAPING/v1.0/listClearedOrders";

        private static readonly string LIST_RACE_DETAILS = "ScoresAPING/v1.0/listRaceDetails";

        private static readonly string FILTER = "filter";
        private static readonly string LOCALE = "locale";
        private static readonly string CURRENCY_CODE = "currencyCode";
        private static readonly string MARKET_PROJECTION = "marketProjection";
        private static readonly string MATCH_PROJECTION = "matchProjection";
        private static readonly string ORDER_PROJECTION = "orderProjection";
        private static readonly string PRICE_PROJECTION = "priceProjection";
        private static readonly string SORT = "sort";
        private static readonly string MAX_RESULTS = "maxResults";
        private static readonly string MARKET_IDS = "marketIds";
        private static readonly string MARKET_ID = "marketId";
        private static readonly string INSTRUCTIONS = "instructions";
        private static readonly string CUSTOMER_REFERENCE = "customerRef";
        private static readonly string WALLET = "wallet";

        private static readonly string GET_VENDOR_CLIENT_ID = "AccountAPING/v1.0/getVendorClientId";
        private static readonly string GET_APPLICATION_SUBSCRIPTION_HISTORY = "AccountAPING/v1.0/getApplicationSubscriptionHistory";

        private static readonly string SUBSCRIPTION_TOKEN = "subscriptionToken";
        private static readonly string APPLICATION_KEY = "applicationKey";
        private static readonly string VENDOR_CLIENTID = "vendorClientId";
        private static readonly string ACTIVATE_APPLICATION_SUBSCRIPTION = "AccountAPING/v1.0/activateApplicationSubscription";

        public string EndPoint { get; private set; }
        
        public const string APPKEY_HEADER = "X-Application";
        public const string SESSION_TOKEN_HEADER = "X-Authentication";
        /// <summary>
        /// Copied into every request in CreateWebRequest, so changing a value here affects all
        /// later calls on this instance.
        /// </summary>
        public NameValueCollection CustomHeaders { get; set; }

        public JsonRpcClient(string endPoint, string appKey, string sessionToken)
        {
            this.EndPoint = endPoint + "/json-rpc/v1";
            CustomHeaders = new NameValueCollection();

            // A null key or token leaves its header out entirely rather than sending an empty one.
            if (appKey != null)
                CustomHeaders[APPKEY_HEADER] = appKey;

            if (sessionToken != null)
                CustomHeaders[SESSION_TOKEN_HEADER] = sessionToken;
        }

        #region public endpoints

        /// <summary>
        /// Returns a list of competitions (i.e. World Cup 2013) that match the filter.
        /// </summary>
        /// <param name="marketFilter">The filter to select desired markets</param>
        /// <param name="locale">The language that data should be returned in.</param>
        public IList<CompetitionResult> listCompetitions(MarketFilter marketFilter, string locale = null)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args[FILTER] = marketFilter;
            args[LOCALE] = locale;

            return Invoke<List<CompetitionResult>>(LIST_COMPETITIONS_METHOD, args);
        }

        /// <summary>
        /// Returns a list of Event Type (i.e. Sports) associated with the markets selected by the MarketFilter.
        /// </summary>
        /// <param name="marketFilter">The filter to select desired markets</param>
        /// <param name="locale">The language that data should be returned in.</param>
        public IList<EventTypeResult> listEventTypes(MarketFilter marketFilter, string locale = null)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args[FILTER] = marketFilter;
            args[LOCALE] = locale;

            return Invoke<List<EventTypeResult>>(LIST_EVENT_TYPES_METHOD, args);
        }

        /// <summary>
        /// Returns a list of information about markets that do not change (i.e. Venue, Competition name, Market Start Time, Total Matched etc.). Maximum number of markets returned is capped at 1000. (Api request can be 7 Mb for 1000 markets). Try to filter down the request as much as possible before pulling back data .If you need more than 1000 MarketCatalogues, you can do multiple requests via the 'marketStartTime' VALUE TO GROUP RESULTS.
        /// Only one sort is allowed. 
        /// If none is specified the result will be randomly sorted. 
        /// Use MAXIMUM_TRADED to return win markets sorted by their total matched volume. 
        /// </summary>
        /// <param name="marketFilter">The filter to select desired markets</param>
        /// <param name="marketProjections">The type and amount of data returned about the market</param>
        /// <param name="marketSort">The order of the results returned</param>
        /// <param name="maxResult">Maximum number of markets returned is capped at 1000</param>
        /// <param name="locale">The language that data should be returned in.</param>
        public IList<MarketCatalogue> listMarketCatalogue(MarketFilter marketFilter, ISet<MarketProjection> marketProjections, MarketSort marketSort, string maxResult = "1", string locale = null)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args[FILTER] = marketFilter;
            args[MARKET_PROJECTION] = marketProjections;
            args[SORT] = marketSort;
            // Sent as a string, and the default of "1" returns a single market unless the caller
            // asks for more.
            args[MAX_RESULTS] = maxResult;
            args[LOCALE] = locale;

            return Invoke<List<MarketCatalogue>>(LIST_MARKET_CATALOGUE_METHOD, args);
        }

        /// <summary>
        /// Returns a list of dynamic data about markets. Dynamic data includes prices , the status of the market, the status of selections, the traded volume, and the status of any orders you have placed in the market
        /// </summary>
        /// <param name="marketIds">One or more markets selected for the request</param>
        /// <param name="priceProjection">The projection of price data you want to receive in the response</param>
        /// <param name="orderProjection">The orders you want to receive in the response</param>
        /// <param name="matchProjection">If you ask for orders, specifies the representation of matches</param>
        /// <param name="currencyCode">A Betfair standard currency code. If not specified, default to the client's currency</param>
        /// <param name="locale">The language that data should be returned in.</param>
        public IList<MarketBook> listMarketBook(IList<string> marketIds, PriceProjection priceProjection, OrderProjection? orderProjection = null, MatchProjection? matchProjection = null, string currencyCode = null, string locale = null)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args[MARKET_IDS] = marketIds;
            args[PRICE_PROJECTION] = priceProjection;
            args[ORDER_PROJECTION] = orderProjection;
            args[MATCH_PROJECTION] = matchProjection;
            args[LOCALE] = locale;
            args[CURRENCY_CODE] = currencyCode;

            return Invoke<List<MarketBook>>(LIST_MARKET_BOOK_METHOD, args);
        }

        #endregion //public endpoints

        #region secure endpoints

        /// <summary>
        /// Place new orders into market.
        /// </summary>
        /// <param name="marketId">The market id these orders are to be placed on</param>
        /// <param name="customerRef">Optional parameter allowing the client to pass a unique string (up to 32 chars) that is used to de-dupe mistaken re-submissions</param>
        /// <param name="placeInstructions">The number of place instructions should be in range of 1 - 60</param>
        /// <param name="locale">The language that data should be returned in.</param>
        public PlaceExecutionReport placeOrders(string marketId, string customerRef, IList<PlaceInstruction> placeInstructions, string locale = null)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args[MARKET_ID] = marketId;
            args[INSTRUCTIONS] = placeInstructions;
            args[CUSTOMER_REFERENCE] = customerRef;
            args[LOCALE] = locale;

            return Invoke<PlaceExecutionReport>(PLACE_ORDERS_METHOD, args);
        }

        /// <summary>
        /// Cancel all bets OR cancel all bets on a market OR fully or partially cancel particular orders on a market
        /// </summary>
        /// <param name="marketId">The market id these orders are to be placed on. If no marketID is supplied then all unmatched bets will be cancelled.</param>
        /// <param name="customerRef">Optional parameter allowing the client to pass a unique string (up to 32 chars) that is used to de-dupe mistaken re-submissions</param>
        /// <param name="instructions">The number of cancellation instructions should be in range of 1 - 60</param>
        public CancelExecutionReport cancelOrders(string marketId, string customerRef, IList<CancelInstruction> instructions)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args[MARKET_ID] = marketId;
            args[INSTRUCTIONS] = instructions;
            args[CUSTOMER_REFERENCE] = customerRef;

            return Invoke<CancelExecutionReport>(CANCEL_ORDERS_METHOD, args);
        }

        /// <summary>
        /// This operation is logically a bulk cancel followed by a bulk place.
        /// The cancel is completed first then the new orders are placed.
        /// </summary>
        /// <param name="marketId">The market id these orders are to be placed on. If no marketID is supplied then all unmatched bets will be cancelled.</param>
        /// <param name="customerRef">Optional parameter allowing the client to pass a unique string (up to 32 chars) that is used to de-dupe mistaken re-submissions.</param>
        /// <param name="instructions">The number of replace instructions should be in range of 1 - 60.</param>
        public ReplaceExecutionReport replaceOrders(string marketId, string customerRef, IList<ReplaceInstruction> instructions)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args[MARKET_ID] = marketId;
            args[INSTRUCTIONS] = instructions;
            args[CUSTOMER_REFERENCE] = customerRef;

            return Invoke<ReplaceExecutionReport>(REPLACE_ORDERS_METHOD, args);
        }

        /// <summary>
        /// Returns details about the funds in the account.
        /// </summary>
        /// <param name="wallet">Default is UK wallet, If specified wallet type must belong to a wallet.If you are trying to retrieve your Australian wallet funds, specify 'AUSTRALIAN' as the 'wallet' parameter in the request.</param>
        public AccountFundsResponse getAccountFunds(Wallet wallet)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args[WALLET] = wallet;

            return Invoke<AccountFundsResponse>(GET_ACCOUNT_FUNDS, args);
        }

        /// <summary>
        /// Extended details about the account.
        /// </summary>
        public AccountDetailsResponse getAccountDetails()
        {
            Dictionary<string, object> args = new Dictionary<string, object>();

            return Invoke<AccountDetailsResponse>(GET_ACCOUNT_DETAILS, args);
        }

        /// <summary>
        /// Returns a list of your current orders.
        /// The maximum number of bets returned is capped at 1000.
        /// </summary>
        /// <param name="betIds">One or more bet Ids to filter the orders for. If no selection is made, all bets are returned</param>
        /// <param name="marketIds">One or more market Ids to filter the orders for. If no selection is made, orders from all markets are returned</param>
        /// <param name="orderProjection">Optionally restricts the results to the specified order status</param>
        /// <param name="placedDateRange">Optionally restricts the results to be from/to the specified date. These dates are contextual to the orders being returned and therefore the dates used to filter on will be placed date for unsettled and settled date for settled bets</param>
        /// <param name="dateRange">Optionally restricts the results to be from/to the specified date. These dates are contextual to the orders being returned and therefore the dates used to filter on will be placed date for unsettled and settled date for settled bets</param>
        /// <param name="orderBy">Specifies how the results will be ordered. If no value is passed in, it defaults to BY_BET</param>
        /// <param name="sortDir">Specifies the direction the results will be sorted in</param>
        /// <param name="fromRecord">Specifies the first record that will be returned. Records start at index zero, not 1. This operation supports paging and therefore Betfair recommend for all Listing operations that the fromRecord and recordCount are specified</param>
        /// <param name="recordCount">Specifies how many records will be returned from the index position 'fromRecord'. The maximum number is 1000. This operation supports paging and therefore Betfair recommend for all Listing operations that the fromRecord and recordCount are specified</param>
        public CurrentOrderSummaryReport listCurrentOrders(IList<string> betIds = null, IList<string> marketIds = null, OrderProjection? orderProjection = null, TimeRange placedDateRange = null, TimeRange dateRange = null, OrderBy orderBy = OrderBy.BY_MARKET, SortDir sortDir = SortDir.LATEST_TO_EARLIEST, int fromRecord = 0, int recordCount = 1000)
        {
            // orderBy always has a value here, so the server's own default ordering described
            // above never applies; BY_MARKET is sent unless the caller overrides it.
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["betIds"] = betIds;
            args["marketIds"] = marketIds;
            args["orderProjection"] = orderProjection;
            args["placedDateRange"] = placedDateRange;
            args["dateRange"] = dateRange;
            args["orderBy"] = orderBy;
            args["sortDir"] = sortDir;
            // Paging walks fromRecord by recordCount: 0, 1000, 2000 and so on, until a page comes
            // back short.
            args["fromRecord"] = fromRecord;
            args["recordCount"] = recordCount;

            return Invoke<CurrentOrderSummaryReport>(LIST_CURRENT_ORDERS, args);
        }

        /// <summary>
        /// Returns a list of settled bets based on the bet status, ordered by settled date. Only one of betIds, marketIds orderDateRange can be set to a non nil value, in addition settledDateRange can also be set
        /// </summary>
        /// <param name="betStatus">Restricts the results to the specified status</param>
        /// <param name="eventTypeIds">Optionally restricts the results to the specified Event Type IDs. If no value is set, orders associated with all event types are returned</param>
        /// <param name="eventIds">Optionally restricts the results to the specified Event IDs. If no value isset, all the Event are returned</param>
        /// <param name="marketIds">Optionally restricts the results to the specified market IDs. If no value is set, orders associated with all markets are returned</param>
        /// <param name="runnerIds">Optionally restricts the results to the specified Runners. If no value isset, all the Runners are returned</param>
        /// <param name="betIds">Optionally restricts the results to the specified bet Ids. If this is set no other filter can be set</param>
        /// <param name="side">Optionally restricts the results to the specified side</param>
        /// <param name="settledDateRange">Optionally restricts the results to be from/to the specified settled date, if the start date is not specified then it will return everything settled before the end date.</param>
        /// <param name="groupBy">How to aggregate the lines, if not supplied then the lowest level is returned (ie settled bets)</param>
        /// <param name="includeItemDescription">If true then returns rich item description</param>
        /// <param name="locale">optionally localise rich item description</param>
        /// <param name="fromRecord">Specifies the first record that will be returned. Records start at index zero, not 1. This operation supports paging and therefore Betfair recommend for all Listing operations that the fromRecord and recordCount are specified</param>
        /// <param name="recordCount">Specifies how many records will be returned from the index position 'fromRecord'. The maximum number is 1000. This operation supports paging and therefore Betfair recommend for all Listing operations that the fromRecord and recordCount are specified</param>
        public ClearedOrderSummaryReport listClearedOrders(BetStatus betStatus = BetStatus.SETTLED, IList<string> eventTypeIds = null, IList<string> eventIds = null, IList<string> marketIds = null, IList<string> runnerIds = null, IList<string> betIds = null, Side? side = null, TimeRange settledDateRange = null, GroupBy groupBy = GroupBy.BET, bool includeItemDescription = true, string locale = null, int fromRecord = 0, int recordCount = 1000)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["betStatus"] = betStatus;
            args["eventTypeIds"] = eventTypeIds;
            args["eventIds"] = eventIds;
            args["marketIds"] = marketIds;
            args["runnerIds"] = runnerIds;
            args["betIds"] = betIds;
            args["side"] = side;
            args["settledDateRange"] = settledDateRange;
            args["groupBy"] = groupBy;
            args["includeItemDescription"] = includeItemDescription;
            args["locale"] = locale;
            args["fromRecord"] = fromRecord;
            args["recordCount"] = recordCount;

            return Invoke<ClearedOrderSummaryReport>(LIST_CLEARED_ORDERS, args);
        }

        public IList<RaceDetails> listRaceDetails(IList<string> meetingIds = null, IList<string> raceIds = null)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["meetingIds"] = meetingIds;
            args["raceIds"] = raceIds;

            return Invoke<List<RaceDetails>>(LIST_RACE_DETAILS, args);
        }

        public string getVendorClientId(string locale = null)
        {
            Dictionary<string, object> args = new Dictionary<string, object>
            {

                [LOCALE] = locale

            };
            return Invoke<string>(GET_VENDOR_CLIENT_ID, args);
        }

        public List<SubscriptionHistory> getApplicationSubscriptionHistory(string applicationKey, string clientId, string locale = null)
        {
            Dictionary<string, object> args = new Dictionary<string, object>
            {
                [LOCALE] = locale,
                [APPLICATION_KEY] = applicationKey,
                [VENDOR_CLIENTID] = clientId

            };
            return Invoke<List<SubscriptionHistory>>(GET_APPLICATION_SUBSCRIPTION_HISTORY, args);
        }

        /// <summary>
        /// Never throws; any failure, including a null result, is reported as FAILED.
        /// </summary>
        public Status activateApplicationSubscription(string subscriptionToken, string locale = null)
        {
            try
            {
                Dictionary<string, object> args = new Dictionary<string, object>
                {
                    [LOCALE] = locale,
                    [SUBSCRIPTION_TOKEN] = subscriptionToken
                };

                var result = Invoke<object>(ACTIVATE_APPLICATION_SUBSCRIPTION, args);
                // The result arrives untyped, so it is compared by text against the enum name; any
                // other text counts as failure.
                if (result != null && result.ToString() == Status.SUCCESS.ToString())
                {
                    return Status.SUCCESS;
                }
                else
                {
                    return Status.FAILED;
                }
            }
            catch (Exception ex)
            {
                // Invoke catches its own errors, so this mainly covers failures in building args
                // or reading the result.
                NLog.Log(LogLevel.Error, ex);
                return Status.FAILED;
            }
        }

        #endregion //secure endpoints

        #region webrequest and members
        /// <summary>
        /// Builds a fresh POST for every call. KeepAlive reuses connections. Expect100Continue off
        /// sends the body without waiting for a 100 reply. Nagle off stops small writes being held
        /// back. These two apply to the whole ServicePoint, so every request to that host shares
        /// them. The default timeout is 30000 ms, or 30 s.
        /// </summary>
        protected WebRequest CreateWebRequest(Uri uri)
        {
            var result = WebRequest.Create(new Uri(this.EndPoint));
            ((HttpWebRequest)result).UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/36.0.1985.143 Safari/537.36";
            ((HttpWebRequest)result).Accept = "*/*";
            ((HttpWebRequest)result).Host = uri.Host;
            // A null proxy bypasses any system proxy settings.
            result.Proxy = null;
            result.Method = "POST";
            result.ContentType = "application/json-rpc";
            result.Headers.Add(HttpRequestHeader.AcceptCharset, "ISO-8859-1,utf-8");
            // Paired with AutomaticDecompression below, so compressed bodies are inflated before
            // the JSON reader sees them.
            result.Headers.Add("Accept-Encoding", "gzip,deflate,sdch");
            result.UseDefaultCredentials = true;
            //add the custom headers
            result.Headers.Add(this.CustomHeaders);

            ((HttpWebRequest)result).KeepAlive = true;
            ((HttpWebRequest)result).ServicePoint.Expect100Continue = false;
            ((HttpWebRequest)result).ServicePoint.UseNagleAlgorithm = false;
            ((HttpWebRequest)result).AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            ((HttpWebRequest)result).Timeout = 30000;
            return result;
        }
        #endregion //webrequest

        /// <summary>
        /// Copies the args so only the logged text is masked; the dictionary actually sent keeps
        /// the real values. Session and app-key headers never reach the log because only args are
        /// serialized.
        /// </summary>
        private static IDictionary<string, object> MaskSecrets(IDictionary<string, object> args)
        {
            if (args == null)
                return null;
            // The copy is shallow: nested objects are shared with the caller's args.
            var masked = new Dictionary<string, object>(args);
            if (masked.ContainsKey(SUBSCRIPTION_TOKEN))
                masked[SUBSCRIPTION_TOKEN] = "***";
            if (masked.ContainsKey(APPLICATION_KEY))
                masked[APPLICATION_KEY] = "***";
            return masked;
        }
        
        /// <summary>
        /// Returns default(T) on any failure, whether a transport error, a parse error or a bad
        /// header, so callers must treat null or zero as "no answer". A server-side error is
        /// logged, not thrown.
        /// </summary>
        public T Invoke<T>(string method, IDictionary<string, object> args = null)
        {
            // Set before the try so the catch can always log it, even if the failure comes before
            // the text is built.
            string requestString = "";
            try
            {
                if (string.IsNullOrEmpty(method))
                    throw new ArgumentNullException("method IsNullOrEmpty");
                // Built before the request is sent so the catch can report which call failed.
                requestString = $"Request: {method} With args: {JsonConvert.Serialize(MaskSecrets(args))} EndPoint: {this.EndPoint}";
                var request = CreateWebRequest(new Uri(this.EndPoint));
                // Activation gets 120 s instead of 30 s. It must be set after CreateWebRequest,
                // which would otherwise overwrite it.
                if (method == ACTIVATE_APPLICATION_SUBSCRIPTION)
                {
                    request.Timeout = 120000;
                }
                using (var requestStream = request.GetRequestStream())
                using (var requestWriter = new StreamWriter(requestStream, Encoding.UTF8))
                {
                    // Disposing the writer flushes and closes the request stream, which must
                    // happen before GetWebResponse is called.
                    JsonConvert.Export(new JsonRequest() { Method = method, Params = args }, requestWriter);
                }

                using (var wr = this.GetWebResponse(request))
                using (var outputStream = wr.GetResponseStream())
                using (var outputReader = new StreamReader(outputStream, Encoding.UTF8))
                {
                    // Updating the exchange time

                    DateTime currentTime = DateTime.Parse(wr.Headers.Get("Date"), new System.Globalization.CultureInfo("en-gb"), System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
                    
                    // The server's Date header, read as UTC, becomes the exchange clock. Without
                    // that header the parse above throws, and the whole call returns default(T).
                    ExchangeTime.SetExchangeTime(currentTime);
                     
                    var response = JsonConvert.Import<T>(outputReader);
                    // The error is only logged; Result is still returned, and the caller sees
                    // whatever it holds, usually default.
                    if (response.HasError)
                    {
                        var error = $"{response.Error} {((Methods.ApiNgError)response.Error).Data} {((Methods.ApiNgError)response.Error).Detail}";
                        NLog.Log(LogLevel.Error, requestString);
                        NLog.Log(LogLevel.Error, error);

                    }
                    return response.Result;
                }
            }
            catch(Exception ex)
            {
                NLog.Log(LogLevel.Error, ex);
                NLog.Log(LogLevel.Error, requestString);
            }
            // Reached only from the catch; successful paths return inside the using blocks.
            return default(T);
        }
    }
}
