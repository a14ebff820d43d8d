// Stand-in exchange server (stubs/ExchangeServer), not the real Betfair: the Betfair SOAP
// operations the WinForms program calls, on the shared exchange state, with the program's own
// wire types (BetBot.betfair.GlobalService, and BetBot.betfair.UK.exchange for both the UK and the
// AU exchange, whose XML is the same). Sign-in is a plain stand-in: any username gets a session
// token, which every exchange call must carry. A bet the market cannot take (unknown market or
// runner, market suspended or closed) is answered INVALID_SIZE, the nearest result code the types
// hold.
//
// Compressed strings: records are split by ':' and fields by '~', numbers in invariant culture.
// - getAllMarkets / getInPlayMarkets marketData: ":" then one record a market: id~name~type~status~
//   start (ms since 1970, UTC)~menu path~event hierarchy (/type/country/meeting/market)~bet delay~
//   exchange id~ISO3 country~last refresh (ms)~runners~winners~total matched~BSP (Y/N)~turns in play (Y/N).
// - getMarketPricesCompressed marketPrices: id~currency~status~in-play delay~winners~information~
//   discount allowed~base rate~last refresh (ms)~removed runners~BSP (Y/N), then ':' and one block a
//   runner: selection id~order~total matched~last price matched~handicap~reduction factor~vacant~
//   far SP~near SP~actual SP, then '|' and the prices to back, '|' and the prices to lay, each price
//   price~amount~type~depth, best first, the prices joined by '~'.
// - getMarketTradedVolumeCompressed tradedVolume: one block a runner, each after ':': selection id~
//   asian line id~actual SP~BSP back matched~BSP liability matched, then '|'-separated price~amount.
// getMarketTradedVolume (one runner, not compressed) gives the same amounts as priceItems, lowest price first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BetBot.betfair.GlobalService;
using UK = BetBot.betfair.UK.exchange;

namespace ExchangeServer
{
    public class BetfairGlobalService
    {
        private readonly Exchange exchange;
        private readonly Dictionary<string, string> sessions;

        public BetfairGlobalService(Exchange exchange, Dictionary<string, string> sessions)
        {
            this.exchange = exchange;
            this.sessions = sessions;
        }

        public LoginResp login(LoginReq request)
        {
            var resp = new LoginResp { currency = "GBP", header = new APIResponseHeader { timestamp = DateTime.UtcNow } };
            if (string.IsNullOrEmpty(request.username))
                resp.errorCode = LoginErrorEnum.LOGIN_UNAUTHORIZED;
            else
                sessions[resp.header.sessionToken = Guid.NewGuid().ToString("N")] = request.username;
            return resp;
        }

        /// <summary>
        /// Answers just as getAllEventTypes does in this stub. The real getActiveEventTypes gives
        /// only the event types that have open markets, while this one gives every event type with
        /// any market, even settled ones.
        /// </summary>
        public GetEventTypesResp getActiveEventTypes(GetEventTypesReq request) => getAllEventTypes(request);

        public GetEventTypesResp getAllEventTypes(GetEventTypesReq request) => Reply(new GetEventTypesResp
        {
            eventTypeItems = exchange.Markets.Select(m => m.EventTypeId).Distinct()
                .Select(id => new EventType { id = id, name = id == 7 ? "Horse Racing - Todays Card" : "Greyhound - Todays Card" }).ToArray()
        }, request);

        /// <summary>
        /// The races under an event type (or a meeting), flat, named by their meeting: the program
        /// files each one under this name and finds its result in the feeds by it.
        /// </summary>
        public GetEventsResp getEvents(GetEventsReq request) => Reply(new GetEventsResp
        {
            marketItems = exchange.Markets.Where(m => (m.EventTypeId == request.eventParentId || m.MeetingEventId == request.eventParentId) && !m.Settled)
                .Select(m => new MarketSummary { marketId = m.Id, marketName = m.Meeting, eventTypeId = m.EventTypeId, eventParentId = m.MeetingEventId, startTime = m.Start, numberOfWinners = 1 }).ToArray()
        }, request);

        public GetCurrenciesV2Resp getAllCurrenciesV2(GetCurrenciesV2Req request) => Reply(new GetCurrenciesV2Resp
        {
            currencyItems = new[] { new CurrencyV2 { currencyCode = "GBP", minimumStake = Exchange.MinimumStake, minimumBSPLayLiability = 10 } }
        }, request);

        private T Reply<T>(T resp, APIRequest request) where T : APIResponse
        {
            string token = request.header?.sessionToken;
            // A missing or unknown session token throws here, so the caller sees a fault. The real
            // Betfair service instead returns a response whose header carries the NO_SESSION error
            // code.
            if (token == null || !sessions.ContainsKey(token))
                throw new InvalidOperationException("NO_SESSION");
            resp.header = new APIResponseHeader { sessionToken = token, timestamp = DateTime.UtcNow };
            return resp;
        }
    }

    public class BetfairExchangeService
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly Exchange exchange;
        private readonly Dictionary<string, string> sessions;
        private readonly int exchangeId;

        public BetfairExchangeService(Exchange exchange, Dictionary<string, string> sessions, int exchangeId)
        {
            this.exchange = exchange;
            this.sessions = sessions;
            this.exchangeId = exchangeId;
        }

        public UK.GetAllMarketsResp getAllMarkets(UK.GetAllMarketsReq request)
        {
            Wallet(request);
            return Reply(new UK.GetAllMarketsResp
            {
                marketData = MarketData(Open().Where(m => (request.eventTypeIds == null || request.eventTypeIds.Length == 0 || request.eventTypeIds.Contains(m.EventTypeId))
                    && (request.toDate == default(DateTime) || m.Start <= Utc(request.toDate))))
            }, request);
        }

        public UK.GetInPlayMarketsResp getInPlayMarkets(UK.GetInPlayMarketsReq request)
        {
            Wallet(request);
            return Reply(new UK.GetInPlayMarketsResp { marketData = MarketData(Open().Where(m => m.InPlay(DateTime.UtcNow))) }, request);
        }

        public UK.GetMarketResp getMarket(UK.GetMarketReq request)
        {
            Wallet(request);
            Market m = exchange.Market(request.marketId, exchangeId);
            return Reply(new UK.GetMarketResp
            {
                market = m == null ? null : new UK.Market
                {
                    marketId = m.Id,
                    name = m.Name,
                    menuPath = m.MenuPath,
                    marketTime = m.Start,
                    eventHierarchy = new int?[] { m.EventTypeId, m.CountryEventId, m.MeetingEventId },
                    runners = m.Runners.Select(r => new UK.Runner { name = r.Name, selectionId = r.Id }).ToArray(),
                    eventTypeId = m.EventTypeId,
                    bspMarket = m.EventTypeId == 7
                }
            }, request);
        }

        public UK.GetSilksV2Resp getSilksV2(UK.GetSilksV2Req request)
        {
            Wallet(request);
            return Reply(new UK.GetSilksV2Resp
            {
                marketDisplayDetails = (request.markets ?? new int?[0]).Select(id => new UK.MarketDisplayDetailV2
                {
                    racingSilks = (exchange.Market(id ?? 0, exchangeId)?.Runners ?? new List<Runner>())
                        .Select(r => new UK.RacingSilkV2 { selectionId = r.Id, saddleCloth = r.Cloth.ToString() }).ToArray()
                }).ToArray()
            }, request);
        }

        public UK.GetMarketPricesCompressedResp getMarketPricesCompressed(UK.GetMarketPricesCompressedReq request)
        {
            Wallet(request);
            Market m = Find(request.marketId);
            DateTime now = DateTime.UtcNow;
            // The discount flag "true", the base rate "5" and the winners count 1 are fixed for
            // every market here. The real service reports each market's own values.
            var text = new List<string>
            {
                string.Join("~", m.Id, "GBP", m.Status(now), m.InPlay(now) ? 1 : 0, 1, "", "true", "5", Ms(now), "", m.EventTypeId == 7 ? "Y" : "N")
            };
            foreach (Runner r in m.Runners)
            {
                text.Add(string.Join("~", r.Id, r.Cloth - 1, F(r.TotalMatched), F(r.LastPrice), 0, 0, "false", F(r.Price), F(r.Price), m.Off ? F(r.Price) : "")
                    + "|" + Prices(r.ToBack.Reverse(), "L") + "|" + Prices(r.ToLay, "B"));
            }
            return Reply(new UK.GetMarketPricesCompressedResp { marketPrices = string.Join(":", text) }, request);
        }

        public UK.GetMarketTradedVolumeCompressedResp getMarketTradedVolumeCompressed(UK.GetMarketTradedVolumeCompressedReq request)
        {
            Wallet(request);
            Market m = Find(request.marketId);
            return Reply(new UK.GetMarketTradedVolumeCompressedResp
            {
                tradedVolume = string.Concat(m.Runners.Select(r => ":" + string.Join("~", r.Id, 0, m.Off ? F(r.Price) : "0", 0, 0)
                    + string.Concat(r.Traded.Select(t => "|" + F(t.Key) + "~" + F(t.Value)))))
            }, request);
        }

        public UK.GetMarketTradedVolumeResp getMarketTradedVolume(UK.GetMarketTradedVolumeReq request)
        {
            Wallet(request);
            Runner r = Find(request.marketId).Runners.Single(x => x.Id == request.selectionId);
            return Reply(new UK.GetMarketTradedVolumeResp
            {
                errorCode = UK.APIErrorEnum.OK,
                priceItems = r.Traded.Select(t => new UK.VolumeInfo { odds = t.Key, totalMatchedAmount = t.Value }).ToArray()
            }, request);
        }

        public UK.PlaceBetsResp placeBets(UK.PlaceBetsReq request)
        {
            string wallet = Wallet(request);
            var results = new List<UK.PlaceBetsResult>();
            foreach (UK.PlaceBets b in request.bets ?? new UK.PlaceBets[0])
            {
                Market m = exchange.Market(b.marketId, exchangeId);
                Bet bet = exchange.Place(wallet, m, m?.Runners.FirstOrDefault(r => r.Id == b.selectionId), b.betType == UK.BetTypeEnum.L, b.price,
                    b.size ?? 0, b.betCategoryType.ToString(), b.betPersistenceType == UK.BetPersistenceTypeEnum.IP, Exchange.MinimumStake, out string error);
                results.Add(new UK.PlaceBetsResult
                {
                    betId = bet?.Id ?? 0,
                    sizeMatched = bet?.Matched ?? 0,
                    resultCode = bet != null ? UK.PlaceBetsResultEnum.SUCCESS : error == "INSUFFICIENT_BALANCE" ? UK.PlaceBetsResultEnum.INSUFFICIENT_BALANCE : UK.PlaceBetsResultEnum.INVALID_SIZE
                });
            }
            return Reply(new UK.PlaceBetsResp { errorCode = UK.PlaceBetsErrorEnum.OK, betResults = results.ToArray() }, request);
        }

        /// <summary>
        /// A new price cancels what is unmatched and places it (or newSize) again at that price; a
        /// larger size places the difference as a new bet; a smaller one cancels that much of what is
        /// unmatched. Sizes below the minimum stake are taken here, as the exchange did for updates.
        /// </summary>
        public UK.UpdateBetsResp updateBets(UK.UpdateBetsReq request)
        {
            string wallet = Wallet(request);
            var results = new List<UK.UpdateBetsResult>();
            foreach (UK.UpdateBets u in request.bets ?? new UK.UpdateBets[0])
            {
                Bet bet = exchange.Bets.FirstOrDefault(b => b.Id == u.betId && b.Wallet == wallet && b.Unmatched > 0 && b.Market.ExchangeId == exchangeId);
                var result = new UK.UpdateBetsResult { betId = u.betId, resultCode = UK.UpdateBetsResultEnum.INVALID_SIZE };
                results.Add(result);
                if (bet == null)
                    continue;
                Bet placed = null;
                string error = null;
                bool keep = u.newBetPersistenceType == UK.BetPersistenceTypeEnum.IP;
                if (u.newPrice > 0 && Math.Abs(u.newPrice - bet.Price) > 1e-9)
                {
                    double size = u.newSize > 0 ? u.newSize : bet.Unmatched;
                    exchange.Close(bet, "C");
                    placed = exchange.Place(wallet, bet.Market, bet.Runner, bet.Lay, u.newPrice, size, bet.Category, keep, 0.01, out error);
                    result.resultCode = UK.UpdateBetsResultEnum.NEW_BET_SUBMITTED_SUCCESSFULLY;
                }
                else if (u.newSize > bet.Size)
                {
                    placed = exchange.Place(wallet, bet.Market, bet.Runner, bet.Lay, bet.Price, Math.Round(u.newSize - bet.Size, 2), bet.Category, keep, 0.01, out error);
                    result.resultCode = UK.UpdateBetsResultEnum.OK;
                }
                else
                {
                    double cut = Math.Min(bet.Unmatched, Math.Round(bet.Size - u.newSize, 2));
                    bet.Unmatched = Math.Round(bet.Unmatched - cut, 2);
                    bet.Size = Math.Round(bet.Size - cut, 2);
                    placed = bet;
                    result.resultCode = cut > 0 ? UK.UpdateBetsResultEnum.OK_REMAINING_CANCELLED : UK.UpdateBetsResultEnum.OK;
                }
                if (placed == null)
                    result.resultCode = error == "INSUFFICIENT_BALANCE" ? UK.UpdateBetsResultEnum.INSUFFICIENT_BALANCE : UK.UpdateBetsResultEnum.INVALID_SIZE;
                result.newBetId = placed?.Id;
                result.newSize = placed == null ? (double?)null : placed == bet ? bet.Unmatched : placed.Size;
            }
            return Reply(new UK.UpdateBetsResp { errorCode = UK.UpdateBetsErrorEnum.OK, betResults = results.ToArray() }, request);
        }

        public UK.CancelBetsResp cancelBets(UK.CancelBetsReq request)
        {
            string wallet = Wallet(request);
            foreach (UK.CancelBets c in request.bets ?? new UK.CancelBets[0])
            {
                Bet bet = exchange.Bets.FirstOrDefault(b => b.Id == c.betId && b.Wallet == wallet && b.Unmatched > 0);
                if (bet != null)
                    exchange.Close(bet, "C");
            }
            return Reply(new UK.CancelBetsResp { errorCode = UK.CancelBetsErrorEnum.OK }, request);
        }

        /// <summary>The open bets, one line for what is matched of a bet (at its average price) and one for what is not.</summary>
        public UK.GetMUBetsResp getMUBets(UK.GetMUBetsReq request)
        {
            string wallet = Wallet(request);
            var lines = new List<Tuple<Bet, UK.MUBet>>();
            foreach (Bet b in exchange.Bets.Where(b => b.Wallet == wallet && (request.marketId == 0 || b.Market.Id == request.marketId) && !b.Profit.HasValue))
            {
                if (b.Matched > 0 && (request.betStatus == UK.BetStatusEnum.M || request.betStatus == UK.BetStatusEnum.MU))
                    lines.Add(Tuple.Create(b, MUBet(b, UK.BetStatusEnum.M, b.Matched, b.AveragePrice)));
                if (b.Unmatched > 0 && (request.betStatus == UK.BetStatusEnum.U || request.betStatus == UK.BetStatusEnum.MU))
                    lines.Add(Tuple.Create(b, MUBet(b, UK.BetStatusEnum.U, b.Unmatched, b.Price)));
            }
            UK.MUBet[] bets = lines.OrderBy(l => request.orderBy == UK.BetsOrderByEnum.MATCHED_DATE ? l.Item1.MatchedAt ?? l.Item1.Placed : l.Item1.Placed)
                .ThenBy(l => l.Item1.Id).Select(l => l.Item2).Skip(request.startRecord).Take(request.recordCount > 0 ? request.recordCount : int.MaxValue).ToArray();
            return Reply(new UK.GetMUBetsResp
            {
                errorCode = bets.Length == 0 ? UK.GetMUBetsErrorEnum.NO_RESULTS : UK.GetMUBetsErrorEnum.OK,
                bets = bets.Length == 0 ? null : bets
            }, request);
        }

        private static UK.MUBet MUBet(Bet b, UK.BetStatusEnum status, double size, double price) => new UK.MUBet
        {
            betId = b.Id,
            transactionId = b.Sequence,
            betStatus = status,
            betType = b.Lay ? UK.BetTypeEnum.L : UK.BetTypeEnum.B,
            betCategoryType = (UK.BetCategoryTypeEnum)Enum.Parse(typeof(UK.BetCategoryTypeEnum), b.Category),
            bspLiability = b.Category == "E" ? (double?)null : b.Lay ? Math.Round(b.Size * (b.Price - 1), 2) : b.Size,
            marketId = b.Market.Id,
            selectionId = b.Runner.Id,
            price = price,
            size = size
        };

        /// <summary>Bets in one state (S settled, L lapsed, C cancelled, M, U or MU) placed between the two dates, in pages.</summary>
        public UK.GetBetHistoryResp getBetHistory(UK.GetBetHistoryReq request)
        {
            string wallet = Wallet(request);
            string status = request.betTypesIncluded.ToString();
            // Each bet with something matched gets one empty Match, and an unmatched bet gets
            // none. The real history lists every match with its own price, size and time.
            UK.Bet[] items = exchange.Bets.Where(b => b.Wallet == wallet && (status == "MU" ? b.Status == "M" || b.Status == "U" : b.Status == status)
                    && (request.eventTypeIds == null || request.eventTypeIds.Length == 0 || request.eventTypeIds.Contains(b.Market.EventTypeId))
                    && (request.placedDateFrom == default(DateTime) || b.Placed >= Utc(request.placedDateFrom))
                    && (request.placedDateTo == default(DateTime) || b.Placed <= Utc(request.placedDateTo)))
                .OrderBy(b => request.sortBetsBy == UK.BetsOrderByEnum.MATCHED_DATE ? b.MatchedAt ?? b.Placed : b.Placed).ThenBy(b => b.Id)
                .Skip(request.startRecord).Take(request.recordCount > 0 ? request.recordCount : int.MaxValue)
                .Select(b => new UK.Bet
                {
                    betId = b.Id,
                    betStatus = request.betTypesIncluded == UK.BetStatusEnum.MU ? (UK.BetStatusEnum)Enum.Parse(typeof(UK.BetStatusEnum), b.Status) : request.betTypesIncluded,
                    betType = b.Lay ? UK.BetTypeEnum.L : UK.BetTypeEnum.B,
                    marketId = b.Market.Id,
                    selectionId = b.Runner.Id,
                    matchedSize = b.Matched,
                    price = b.AveragePrice,
                    profitAndLoss = b.Profit ?? 0,
                    matches = b.Matched > 0 ? new[] { new UK.Match() } : new UK.Match[0]
                }).ToArray();
            return Reply(new UK.GetBetHistoryResp { errorCode = UK.APIErrorEnum.OK, betHistoryItems = items.Length == 0 ? null : items }, request);
        }

        public UK.GetAccountFundsResp getAccountFunds(UK.GetAccountFundsReq request)
        {
            string wallet = Wallet(request);
            return Reply(new UK.GetAccountFundsResp { availBalance = exchange.Available(wallet), exposure = exchange.Exposure(wallet), errorCode = UK.APIErrorEnumType0.OK }, request);
        }

        /// <summary>The wallet of the session's user on this exchange.</summary>
        private string Wallet(UK.APIRequest request)
        {
            string token = request.header?.sessionToken;
            // Like Reply on the global service, this throws on a bad token instead of returning
            // the NO_SESSION error code in the header as the real exchange does.
            if (token == null || !sessions.ContainsKey(token))
                throw new InvalidOperationException("NO_SESSION");
            return (exchangeId == 1 ? "UK:" : "AU:") + sessions[token];
        }

        private static T Reply<T>(T resp, UK.APIRequest request) where T : UK.APIResponse
        {
            // Only the session token is copied into the header, with no timestamp. The real
            // exchange stamps every response header, as this stub's global service does.
            resp.header = new UK.APIResponseHeader { sessionToken = request.header.sessionToken };
            return resp;
        }

        private IEnumerable<Market> Open() => exchange.Markets.Where(m => m.ExchangeId == exchangeId && !m.Settled);

        private Market Find(int marketId) => exchange.Market(marketId, exchangeId) ?? throw new InvalidOperationException("MARKET_NOT_FOUND " + marketId);

        private string MarketData(IEnumerable<Market> markets)
        {
            DateTime now = DateTime.UtcNow;
            return ":" + string.Join(":", markets.Select(m => string.Join("~", m.Id, m.Name, "O", m.Status(now), Ms(m.Start), m.MenuPath,
                "/" + m.EventTypeId + "/" + m.CountryEventId + "/" + m.MeetingEventId + "/" + m.Id, m.InPlay(now) ? 1 : 0, m.ExchangeId, m.Country,
                Ms(now), m.Runners.Count, 1, F(m.Runners.Sum(r => r.TotalMatched)), m.EventTypeId == 7 ? "Y" : "N", "Y")));
        }

        private static string Prices(IEnumerable<KeyValuePair<double, double>> offers, string type) =>
            string.Join("~", offers.Where(o => o.Value > 0).Select((o, i) => F(o.Key) + "~" + F(o.Value) + "~" + type + "~" + (i + 1)));

        private static string F(double d) => d.ToString("0.##", CultureInfo.InvariantCulture);

        private static long Ms(DateTime utc) => (long)(utc - Epoch).TotalMilliseconds;

        /// <summary>A request's date as UTC: one without a zone is taken as UK time, as the program sends it.</summary>
        internal static DateTime Utc(DateTime d) => d.Kind == DateTimeKind.Utc ? d : d.Kind == DateTimeKind.Local ? d.ToUniversalTime()
            : d == DateTime.MaxValue || d == DateTime.MinValue ? d : TimeZoneInfo.ConvertTimeToUtc(d, ResultsFeed.UkZone);
    }
}
