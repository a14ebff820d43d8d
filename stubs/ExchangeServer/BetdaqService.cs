// Stand-in exchange server (stubs/ExchangeServer), not the real Betdaq: the ReadOnlyService and
// SecureService operations that GBE_Data's agents and the WinForms program call, with GBE_Data's
// own wire types (GBE_Data.GBE_API), on the shared exchange state. Betdaq shows the UK exchange's
// races under market and selection ids of its own (Exchange.Betdaq): Horse Racing (100004) and
// Greyhound Racing (100008), then "UK Racing" / "UK Greyhound Racing" (Irish likewise), the venue,
// the race ("HH:mm venue", UK time) and its "Win Market". Sign-in is a plain stand-in: any username in the
// ExternalApiHeader is an account. Polarity 1 backs, 2 lays.
using System;
using System.Collections.Generic;
using System.Linq;
using GBE_Data.GBE_API;

namespace ExchangeServer
{
    public class BetdaqService
    {
        private readonly Exchange exchange;

        public BetdaqService(Exchange exchange)
        {
            this.exchange = exchange;
        }

        public ListTopLevelEventsResponse ListTopLevelEvents(ListTopLevelEventsRequest request, string user) =>
            Ok(new ListTopLevelEventsResponse { Events = Tree().Select(e => new EventItem { EventId = e.EventId, Name = e.Name }).ToArray() });

        public GetEventSubTreeWithSelectionsResponse GetEventSubTreeWithSelections(GetEventSubTreeWithSelectionsRequest request, string user)
        {
            EventItem found = Find(Tree(), request.EventId);
            return found == null ? Error(new GetEventSubTreeWithSelectionsResponse(), 8, "EventClassifierDoesNotExist")
                : Ok(new GetEventSubTreeWithSelectionsResponse { Events = new[] { found } });
        }

        public GetPricesResponse GetPrices(GetPricesRequest request, string user) => Ok(new GetPricesResponse
        {
            Markets = (request.MarketIds ?? new long[0]).Select(id => exchange.Betdaq.FirstOrDefault(m => m.Id == id)).Where(m => m != null).Select(MarketItem).ToArray()
        });

        public GetOddsLadderResponse GetOddsLadder(GetOddsLadderRequest request, string user) =>
            Ok(new GetOddsLadderResponse { Ladder = Ladder.All().Select(p => new GetOddsLadderResponseItem { Price = (decimal)p }).ToArray() });

        public GetAccountBalancesResponse GetAccountBalances(GetAccountBalancesRequest request, string user)
        {
            if (user == "")
                return NotSignedIn(new GetAccountBalancesResponse());
            string wallet = "BQ:" + user;
            return Ok(new GetAccountBalancesResponse
            {
                Currency = "GBP",
                Balance = (decimal)exchange.Balance(wallet),
                Exposure = (decimal)exchange.Exposure(wallet),
                AvailableFunds = (decimal)exchange.Available(wallet)
            });
        }

        /// <summary>
        /// Places the orders in turn, matching each against the prices shown. The first that fails
        /// ends the call with its status; the ones before it stay only with PartialFill.
        /// </summary>
        public PlaceOrdersNoReceiptResponse PlaceOrdersNoReceipt(PlaceOrdersNoReceiptRequest request, string user)
        {
            if (user == "")
                return NotSignedIn(new PlaceOrdersNoReceiptResponse());
            var placed = new List<Bet>();
            foreach (PlaceOrderItem order in request.Orders ?? new PlaceOrderItem[0])
            {
                Market market = exchange.Betdaq.FirstOrDefault(m => m.Runners.Any(r => r.Id == order.SelectionId));
                Bet bet = exchange.Place("BQ:" + user, market, market?.Runners.First(r => r.Id == order.SelectionId), order.Polarity == 2,
                    (double)order.Price, (double)order.Stake, "E", order.KeepInRunning, 0.01, out string error);
                if (bet == null)
                {
                    if (!request.PartialFill)
                        placed.ForEach(b => exchange.Close(b, "C"));
                    return Error(new PlaceOrdersNoReceiptResponse(), error == "INSUFFICIENT_BALANCE" ? 17 : error == "INVALID_SIZE" ? 16 : 15,
                        error == "INSUFFICIENT_BALANCE" ? "PunterHasInsufficientFunds" : error == "INVALID_SIZE" ? "InvalidOrderStakeOrPrice" : "MarketNotActive");
                }
                placed.Add(bet);
            }
            return Ok(new PlaceOrdersNoReceiptResponse { OrderHandles = placed.Select(b => b.Id).ToArray() });
        }

        /// <summary>The orders that are unmatched or matched and not yet settled, and the sequence number reached.</summary>
        public ListBootstrapOrdersResponse ListBootstrapOrders(ListBootstrapOrdersRequest request, string user)
        {
            if (user == "")
                return NotSignedIn(new ListBootstrapOrdersResponse());
            string wallet = "BQ:" + user;
            return Ok(new ListBootstrapOrdersResponse
            {
                MaximumSequenceNumber = exchange.LastSequence(wallet),
                Orders = Orders(exchange.Bets.Where(b => b.Wallet == wallet && (b.Status == "U" || b.Status == "M")))
            });
        }

        public ListOrdersChangedSinceResponse ListOrdersChangedSince(ListOrdersChangedSinceRequest request, string user)
        {
            if (user == "")
                return NotSignedIn(new ListOrdersChangedSinceResponse());
            return Ok(new ListOrdersChangedSinceResponse { Orders = Orders(exchange.Bets.Where(b => b.Wallet == "BQ:" + user && b.Sequence > request.SequenceNumber)) });
        }

        /// <summary>Settled orders' profits and losses, and the commission on each market, in the time given.</summary>
        public ListAccountPostingsResponse ListAccountPostings(ListAccountPostingsRequest request, string user)
        {
            if (user == "")
                return NotSignedIn(new ListAccountPostingsResponse());
            DateTime from = BetfairExchangeService.Utc(request.StartTime), to = BetfairExchangeService.Utc(request.EndTime);
            return Ok(new ListAccountPostingsResponse
            {
                Orders = exchange.Postings.Where(p => p.Wallet == "BQ:" + user && p.Time >= from && (request.EndTime == default(DateTime) || p.Time <= to))
                    .Select(p => new ListAccountPostingsResponseItem { OrderId = p.BetId ?? 0, OrderIdSpecified = p.BetId.HasValue, Amount = (decimal)p.Amount }).ToArray()
            });
        }

        private static Order[] Orders(IEnumerable<Bet> bets)
        {
            Order[] orders = bets.OrderBy(b => b.Sequence).Select(b => new Order
            {
                OrderId = b.Id,
                MarketId = b.Market.Id,
                SelectionId = b.Runner.Id,
                SequenceNumber = b.Sequence,
                Polarity = (byte)(b.Lay ? 2 : 1),
                Status = b.Status == "S" ? 4 : b.Status == "U" ? 1 : b.Status == "M" ? 2 : 3,
                RequestedPrice = (decimal)b.Price,
                MatchedPrice = b.Matched > 0 ? (decimal)b.AveragePrice : 0,
                MatchedStake = (decimal)b.Matched,
                UnmatchedStake = (decimal)b.Unmatched,
                IssuedAt = b.Placed,
                TakeCommissionRate = (decimal)Exchange.CommissionRate(b.Wallet),
                GrossSettlementAmount = (decimal)(b.Profit ?? 0),
                GrossSettlementAmountSpecified = b.Profit.HasValue
            }).ToArray();
            return orders.Length == 0 ? null : orders;
        }

        /// <summary>The event tree of Betdaq's races that are not settled yet.</summary>
        private List<EventItem> Tree()
        {
            var tops = new List<EventItem>();
            foreach (var type in exchange.Betdaq.Where(m => !m.Settled).GroupBy(m => m.EventTypeId))
            {
                bool horses = type.Key == 7;
                tops.Add(new EventItem
                {
                    EventId = horses ? 100004 : 100008,
                    Name = horses ? "Horse Racing" : "Greyhound Racing",
                    Events = type.GroupBy(m => m.CountryEventId).Select(country => new EventItem
                    {
                        EventId = country.Key,
                        Name = (country.First().Country == "IRL" ? "Irish" : "UK") + (horses ? " Racing" : " Greyhound Racing"),
                        Events = country.GroupBy(m => m.MeetingEventId).Select(meeting => new EventItem
                        {
                            EventId = meeting.Key,
                            Name = meeting.First().Venue,
                            Events = meeting.Select(m => new EventItem
                            {
                                EventId = 5000000 + m.Id,
                                Name = ResultsFeed.UkTime(m.Start).ToString("HH:mm") + " " + m.Venue,
                                Markets = new[] { MarketItem(m) }
                            }).ToArray()
                        }).ToArray()
                    }).ToArray()
                });
            }
            return tops;
        }

        private static EventItem Find(IEnumerable<EventItem> events, long id)
        {
            foreach (EventItem e in events ?? new EventItem[0])
            {
                EventItem found = e.EventId == id ? e : Find(e.Events, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Market status 2 open, 3 suspended, 0 closed; selection status 2 for trading.</summary>
        private static MarketItem MarketItem(Market m)
        {
            DateTime now = DateTime.UtcNow;
            string status = m.Status(now);
            // Every market here reports one winning selection and in-running allowed, and every
            // selection reports status 2, whatever the race. The real Betdaq reports these for
            // each market and selection, for example a different status for a withdrawn selection.
            return new MarketItem
            {
                MarketId = m.Id,
                Name = "Win Market",
                StartTime = m.Start,
                MarketStatus = status == "ACTIVE" ? 2 : status == "SUSPENDED" ? 3 : 0,
                IsCurrentlyInRunning = m.InPlay(now),
                IsInRunningAllowed = true,
                InRunningDelaySeconds = m.InPlay(now) ? 1 : 0,
                NoOfWinningSelections = 1,
                TotalMatched = (decimal)m.Runners.Sum(r => r.TotalMatched),
                TotalMatchedSpecified = true,
                Selections = m.Runners.Select(r => new SelectionItem
                {
                    Id = r.Id,
                    Name = r.Name,
                    Status = 2,
                    TotalMatched = (decimal)r.TotalMatched,
                    PricesFor = r.ToBack.Reverse().Where(o => o.Value > 0).Select(o => new PriceItem { Odds = (decimal)o.Key, Stake = (decimal)o.Value }).ToArray(),
                    PricesAgainst = r.ToLay.Where(o => o.Value > 0).Select(o => new PriceItem { Odds = (decimal)o.Key, Stake = (decimal)o.Value }).ToArray()
                }).ToArray()
            };
        }

        private static T Ok<T>(T response) where T : BaseResponse => Error(response, 0, "Success");

        private static T NotSignedIn<T>(T response) where T : BaseResponse => Error(response, 406, "PunterNotAuthenticated");

        private static T Error<T>(T response, int code, string description) where T : BaseResponse
        {
            response.ReturnStatus = new RequestStatus { Code = code, Description = description };
            response.Timestamp = DateTime.UtcNow;
            return response;
        }
    }
}
