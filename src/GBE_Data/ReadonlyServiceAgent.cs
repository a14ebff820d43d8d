/*
 * Wraps ReadOnlyService calls in blocking methods that check the reply status and copy the SOAP
 * items into DataObjects. Each public method sends one request and calls ThrowIfError. It then
 * maps the reply through Map and the To* converters, which recurse from events to markets to
 * selections to prices. Map turns every absent or empty list into null. The array-returning
 * top-level calls replace that null with an empty array.
 */
using System;
using GBE_Data.DataObjects;
using GBE_Data.GBE_API;

namespace GBE_Data
{
    /// <summary>
    /// The read-only Betdaq calls (event tree, prices, odds ladder) through ReadOnlyService at the
    /// given URL. Replies come back as DataObjects; a reply whose ReturnStatus code is not 0
    /// throws an exception with the status description as its message.
    /// </summary>
    public class ReadonlyServiceAgent
    {
        /// <summary>
        /// One proxy per agent; its Url and header are set once in the constructor and reused by
        /// every call.
        /// </summary>
        private readonly ReadOnlyService service = new ReadOnlyService();

        public ReadonlyServiceAgent(string url, string user)
        {
            service.Url = url;
            // The header is built once, with version 2, the given user name and language en. No
            // password is set on it here.
            service.ExternalApiHeaderValue = new ExternalApiHeader { version = 2, username = user, languageCode = "en" };
        }

        public Event[] GetTopLevelEvents()
        {
            ListTopLevelEventsResponse response = service.ListTopLevelEvents(new ListTopLevelEventsRequest());
            response.ThrowIfError();
            // Map gives null for an absent or empty list, and ?? turns that into an empty array,
            // so callers never get null here.
            return Map(response.Events, ToEvent) ?? new Event[0];
        }

        /// <summary>The event with its whole sub-tree: sub-events, markets and their selections.</summary>
        public Event GetEventSubTreeWithSelections(long eventId)
        {
            GetEventSubTreeWithSelectionsResponse response = service.GetEventSubTreeWithSelections(
                new GetEventSubTreeWithSelectionsRequest { EventId = eventId });
            response.ThrowIfError();
            // Only the first event in the reply is returned. With none, Map gives null and ?[0]
            // yields null instead of throwing.
            return Map(response.Events, ToEvent)?[0];
        }

        public Market[] GetPrices(long[] marketIds)
        {
            GetPricesResponse response = service.GetPrices(new GetPricesRequest { MarketIds = marketIds });
            response.ThrowIfError();
            return Map(response.Markets, ToMarket) ?? new Market[0];
        }

        public GetOddsLadderResponseItem[] GetOddsLadder()
        {
            GetOddsLadderResponse response = service.GetOddsLadder(new GetOddsLadderRequest());
            response.ThrowIfError();
            // Returned as the raw SOAP items, not mapped, and null when the reply sends no rungs.
            return response.Ladder;
        }

        /// <summary>An absent or empty list stays null, so an event without markets reads as a grouping event.</summary>
        private static TOut[] Map<TIn, TOut>(TIn[] items, Converter<TIn, TOut> convert)
        {
            // Example: null or a zero-length array gives null, while three items give a new
            // three-item array converted in order.
            return items == null || items.Length == 0 ? null : Array.ConvertAll(items, convert);
        }

        private static Event ToEvent(EventItem item)
        {
            // Recursion follows the reply's nesting, one level per sub-event.
            return new Event
            {
                EventId = item.EventId,
                Name = item.Name,
                Events = Map(item.Events, ToEvent),
                Markets = Map(item.Markets, ToMarket)
            };
        }

        private static Market ToMarket(MarketItem item)
        {
            // A missing TotalMatched becomes null rather than 0, so a market with nothing reported
            // stays distinct from one with 0 matched.
            return new Market
            {
                MarketId = item.MarketId,
                Name = item.Name,
                StartTime = item.StartTime,
                MarketStatus = item.MarketStatus,
                IsCurrentlyInRunning = item.IsCurrentlyInRunning,
                IsInRunningAllowed = item.IsInRunningAllowed,
                InRunningDelaySeconds = item.InRunningDelaySeconds,
                NoOfWinningSelections = item.NoOfWinningSelections,
                WithdrawalSeqNo = item.WithdrawalSeqNo,
                TotalMatched = item.TotalMatchedSpecified ? item.TotalMatched : (decimal?)null,
                Selections = Map(item.Selections, ToSelection)
            };
        }

        private static Selection ToSelection(SelectionItem item)
        {
            return new Selection
            {
                Id = item.Id,
                Name = item.Name,
                Status = item.Status,
                ResetCount = item.ResetCount,
                TotalMatched = item.TotalMatched,
                DeductionFactor = item.DeductionFactor,
                PricesFor = Map(item.PricesFor, ToPrice),
                PricesAgainst = Map(item.PricesAgainst, ToPrice)
            };
        }

        private static Price ToPrice(PriceItem item)
        {
            return new Price { Odds = item.Odds, Stake = item.Stake };
        }
    }
}
