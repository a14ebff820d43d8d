/*
 * Lists markets for the given event type ids on the UK or AU exchange, with the request's toDate
 * set to one day after Form1.Now(). It borrows a pooled session token, or logs in when none is
 * pooled, and returns the reply's token to the pool. The reply is stored in respUK or respAU and
 * passed to OnGetAllMarkets with the other exchange's argument null. Exceptions are logged and
 * swallowed.
 */
using System;
using BetBot;
using BetBot.betfair.UK.exchange;
using betfair = BetBot.betfair;

namespace CSharpAPI5.Utils
{
	public class GetAllMarketsTask : IApiTask {

		public delegate void OnGetAllMarketsDelegate(GetAllMarketsResp respUK, betfair.AU.exchange.GetAllMarketsResp respAU);
        public static event OnGetAllMarketsDelegate OnGetAllMarkets;

        private int?[] m_eventTypeIds;
        private BettingExchangeType m_exchange;

        public GetAllMarketsResp respUK;
        public betfair.AU.exchange.GetAllMarketsResp respAU;

        public GetAllMarketsTask(int?[] eventTypeIds, BettingExchangeType exchange) {
            // The id array goes into the request as the same array object the caller passed in.
            m_eventTypeIds = eventTypeIds;
            m_exchange = exchange;
        }

		public void PerformTask() {
            try
            {
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(ToString());
                if (sessionToken == null)
                {
                    sessionToken = LoginTask.Login().header.sessionToken;
                }
                // These are two separate ifs, but m_exchange holds one value, so at most one
                // request is sent; any other value sends none.
                if (m_exchange == BettingExchangeType.UK)
                {
                    GetAllMarketsReq req = new GetAllMarketsReq();
                    req.header = new APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.eventTypeIds = m_eventTypeIds;
                    // The window comes from whatever time Form1.Now() reports, not from
                    // DateTime.Now.
                    req.toDate = Form1.Now().AddDays(1);
                    respUK = Utilities.GetBFExchangeService_UK().getAllMarkets(req);
                    SessionTokenManager.ReturnSessionToken(respUK.header.sessionToken);
                    if (OnGetAllMarkets != null)
                    {
                        OnGetAllMarkets(respUK, null);
                    }
                    
                }

                if (m_exchange == BettingExchangeType.AUS)
                {
                    betfair.AU.exchange.GetAllMarketsReq req = new betfair.AU.exchange.GetAllMarketsReq();
                    req.header = new betfair.AU.exchange.APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.eventTypeIds = m_eventTypeIds;
                    req.toDate = Form1.Now().AddDays(1);
                    respAU = Utilities.GetBFExchangeService_AU().getAllMarkets(req);
                    SessionTokenManager.ReturnSessionToken(respAU.header.sessionToken);
                    if (OnGetAllMarkets != null)
                    {
                        OnGetAllMarkets(null, respAU);
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
		}        
    }
}
