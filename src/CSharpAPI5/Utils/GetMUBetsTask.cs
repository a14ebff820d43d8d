/*
 * Fetches bets for one market, filtered by a chosen bet status, from the UK or AUS exchange. The
 * response and the market id go to subscribers of OnGetMUBets. The status arrives as the UK enum
 * and is translated member by member for the AUS request. Each request asks for up to 100 records
 * from record 0, ordered by bet id ascending, so one call returns a single page. Session tokens
 * are taken from and returned to SessionTokenManager around the call.
 */
using BetBot.betfair.UK.exchange;

namespace CSharpAPI5.Utils
{
    public class GetMUBetsTask : IApiTask
    {
        /// <summary>
        /// Exactly one of respUK and respAU is non-null per call, matching the exchange queried.
        /// </summary>
        public delegate void OnGetMUBetsDelegate(GetMUBetsResp respUK, BetBot.betfair.AU.exchange.GetMUBetsResp respAU, int m_market);

        public static event OnGetMUBetsDelegate OnGetMUBets;

        private int m_market;
        private BettingExchangeType m_exchange;
        /// <summary>
        /// Held as the UK enum even for AUS requests, where PerformTask maps it to the AU enum.
        /// </summary>
        private BetStatusEnum m_betstatus;

        public GetMUBetsTask(int marketID, int exchangeId, BetStatusEnum betstatus)
        {
            m_market = marketID;
            m_betstatus = betstatus;

            // Ids other than 1 and 2 leave m_exchange at its default. PerformTask then sends a
            // request only if that default is UK or AUS.
            if (exchangeId == 1)
            {
                m_exchange = BettingExchangeType.UK;
            }

            if (exchangeId == 2)
            {
                m_exchange = BettingExchangeType.AUS;
            }

        }

        public void PerformTask()
        {
            string sessionToken = SessionTokenManager.GetSessionToken();
            LoginTask.LogRequest(this.ToString());

            // A null token means none is pooled, so a login supplies one.
            if (sessionToken == null)
            {
                sessionToken = LoginTask.Login().header.sessionToken;
            }

            if (m_exchange == BettingExchangeType.UK)
            {
                GetMUBetsReq getMUBetsReq = new GetMUBetsReq();
                getMUBetsReq.betStatus = m_betstatus;
                getMUBetsReq.marketId = m_market;
                getMUBetsReq.orderBy = BetsOrderByEnum.BET_ID;
                getMUBetsReq.sortOrder = SortOrderEnum.ASC;
                // A single call returns at most 100 bets, and no further pages are requested.
                getMUBetsReq.recordCount = 100;
                getMUBetsReq.startRecord = 0;

                getMUBetsReq.header = new APIRequestHeader();
                getMUBetsReq.header.sessionToken = sessionToken;

                GetMUBetsResp response = Utilities.GetBFExchangeService_UK().getMUBets(getMUBetsReq);

                // The token from the response header goes back to SessionTokenManager before
                // subscribers are notified.
                SessionTokenManager.ReturnSessionToken(response.header.sessionToken);

                if (OnGetMUBets != null)
                {
                    OnGetMUBets(response, null, m_market);
                }
            }

            if (m_exchange == BettingExchangeType.AUS)
            {
                BetBot.betfair.AU.exchange.GetMUBetsReq getMUBetsReq = new BetBot.betfair.AU.exchange.GetMUBetsReq();
                getMUBetsReq.header = new BetBot.betfair.AU.exchange.APIRequestHeader();
                getMUBetsReq.header.sessionToken = sessionToken;

                // The AU request needs its own enum type, so each UK member is mapped to the AU
                // member of the same name. A status not listed falls to default and leaves
                // betStatus at the value the new request object started with.
                switch(m_betstatus)
                {
                    case BetStatusEnum.C:
                        getMUBetsReq.betStatus = BetBot.betfair.AU.exchange.BetStatusEnum.C;
                        break;
                    case BetStatusEnum.L:
                        getMUBetsReq.betStatus = BetBot.betfair.AU.exchange.BetStatusEnum.L;
                        break;
                    case BetStatusEnum.M:
                        getMUBetsReq.betStatus = BetBot.betfair.AU.exchange.BetStatusEnum.M;
                        break;
                    case BetStatusEnum.MU:
                        getMUBetsReq.betStatus = BetBot.betfair.AU.exchange.BetStatusEnum.MU;
                        break;
                    case BetStatusEnum.S:
                        getMUBetsReq.betStatus = BetBot.betfair.AU.exchange.BetStatusEnum.S;
                        break;
                    case BetStatusEnum.U:
                        getMUBetsReq.betStatus = BetBot.betfair.AU.exchange.BetStatusEnum.U;
                        break;
                    case BetStatusEnum.V:
                        getMUBetsReq.betStatus = BetBot.betfair.AU.exchange.BetStatusEnum.V;
                        break;
                    default:
                        break;
                }

                getMUBetsReq.marketId = m_market;
                getMUBetsReq.orderBy = BetBot.betfair.AU.exchange.BetsOrderByEnum.BET_ID;
                getMUBetsReq.sortOrder = BetBot.betfair.AU.exchange.SortOrderEnum.ASC;
                getMUBetsReq.recordCount = 100;
                getMUBetsReq.startRecord = 0;

                getMUBetsReq.header = new BetBot.betfair.AU.exchange.APIRequestHeader();
                getMUBetsReq.header.sessionToken = sessionToken;

                BetBot.betfair.AU.exchange.GetMUBetsResp response = Utilities.GetBFExchangeService_AU().getMUBets(getMUBetsReq);

                SessionTokenManager.ReturnSessionToken(response.header.sessionToken);

                if (OnGetMUBets != null)
                {
                    // The UK argument is null here, so handlers tell the exchange by which
                    // response is set.
                    OnGetMUBets(null, response, m_market);
                }
            }
        }
    }
}
