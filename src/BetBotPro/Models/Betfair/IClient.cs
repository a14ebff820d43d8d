/*
 * Declares the exchange operations callers use through one interface. These cover browsing event
 * types, competitions, market catalogues and books; placing, cancelling and replacing orders;
 * reading current and cleared orders; account funds and details; race details; and application
 * subscription calls. Most parameters are optional with defaults, so a caller passes only the
 * filters it needs. Several arguments are nullable enums, where null means the caller gives no
 * value for that option.
 */
using BetBotPro.Models.Betfair.Methods;
using System.Collections.Generic;
using System.Web;

namespace BetBotPro.Models.Betfair
{
    public interface IClient
    {
        IList<CompetitionResult> listCompetitions(
            MarketFilter marketFilter, string locale = null);

        IList<EventTypeResult> listEventTypes(
            MarketFilter marketFilter, string locale = null);

        /// <summary>
        /// maxResult is typed as a string and defaults to "1", so a caller wanting more than one
        /// catalogue entry must pass a larger count as text.
        /// </summary>
        IList<MarketCatalogue> listMarketCatalogue(MarketFilter marketFilter,
            ISet<MarketProjection> marketProjections, MarketSort marketSort,
            string maxResult = "1", string locale = null);

        /// <summary>
        /// Only marketIds and priceProjection must be given; order and match projections are
        /// nullable, so leaving them out passes null rather than an enum value.
        /// </summary>
        IList<MarketBook> listMarketBook(IList<string> marketIds,
            PriceProjection priceProjection,
            OrderProjection? orderProjection = null,
            MatchProjection? matchProjection = null,
            string currencyCode = null,
            string locale = null);

        PlaceExecutionReport placeOrders(string marketId, string customerRef,
                    IList<PlaceInstruction> placeInstructions,
                    string locale = null);

        CancelExecutionReport cancelOrders(string marketId, string customerRef, IList<CancelInstruction> instructions);

        ReplaceExecutionReport replaceOrders(string marketId,
            string customerRef,
            IList<ReplaceInstruction> instructions);

        /// <summary>
        /// Every filter is optional; omitted arguments give market ordering, latest first, starting
        /// at record 0 with up to 1000 records, so paging is expressed through fromRecord and
        /// recordCount.
        /// </summary>
        CurrentOrderSummaryReport listCurrentOrders(IList<string> betIds = null,
           IList<string> marketIds = null, OrderProjection? orderProjection = null,
           TimeRange placedDateRange = null, TimeRange dateRange = null,
           OrderBy orderBy = OrderBy.BY_MARKET, SortDir sortDir = SortDir.LATEST_TO_EARLIEST,
           int fromRecord = 0, int recordCount = 1000);

        /// <summary>
        /// The defaults request settled bets grouped by individual bet, with item descriptions
        /// included; side is nullable, so omitting it passes null instead of choosing back or lay.
        /// </summary>
        ClearedOrderSummaryReport listClearedOrders(
            BetStatus betStatus = BetStatus.SETTLED, 
            IList<string> eventTypeIds = null, 
            IList<string> eventIds = null, 
            IList<string> marketIds = null,
            IList<string> runnerIds = null, 
            IList<string> betIds = null, 
            Side? side = null,
            TimeRange settledDateRange = null, 
            GroupBy groupBy = GroupBy.BET,
            bool includeItemDescription = true, 
            string locale = null, 
            int fromRecord = 0, 
            int recordCount = 1000);
        AccountFundsResponse getAccountFunds(Wallet wallet);
        AccountDetailsResponse getAccountDetails();

        IList<RaceDetails> listRaceDetails(
            IList<string> meetingIds = null,
            IList<string> raceIds = null);

        string getVendorClientId(string locale=null);
        List<SubscriptionHistory> getApplicationSubscriptionHistory(string applicationKey, string clientId, string locale=null);
        Status activateApplicationSubscription(string subscriptionToken, string locale=null);
    }
}
