/*
 * Fetches silks data for a list of market ids from the UK or AU exchange with a pooled session
 * token, logging in when none is pooled, and returns the reply's token to the pool. The reply is
 * kept in resp or respAU, which both start null in the constructor. When the service call throws,
 * the chosen exchange's field stays null, because exceptions are logged and swallowed.
 */
using System;
using BetBot;
using BetBot.betfair.UK.exchange;
using betfair = BetBot.betfair;

namespace CSharpAPI5.Utils {
    public class GetSilksV2Task : IApiTask {
        public delegate void OnGetSilksV2Delegate(GetSilksV2Resp respUK, betfair.AU.exchange.GetSilksV2Resp respAU);

        public static event OnGetSilksV2Delegate OnGetSilksV2;

        public GetSilksV2Resp resp;
        public betfair.AU.exchange.GetSilksV2Resp respAU;

        private int?[] m_marketsID;
        private BettingExchangeType m_exchange;

        public GetSilksV2Task(int?[] marketsID, BettingExchangeType exchange) {
            m_marketsID = marketsID;
            m_exchange = exchange;
            resp = null;
            respAU = null;
        }

        public void PerformTask() {
            try {
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(ToString());
                if (sessionToken == null) {
                    sessionToken = LoginTask.Login().header.sessionToken;
                }
                // These are two separate ifs on one value, so at most one exchange is queried.
                if (m_exchange == BettingExchangeType.UK) {
                    GetSilksV2Req req = new GetSilksV2Req();
                    req.header = new APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    // The market ids go to the request as the same array the constructor received.
                    req.markets = m_marketsID;
                    resp = Utilities.GetBFExchangeService_UK().getSilksV2(req);
                    SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                    
                }
                if (m_exchange == BettingExchangeType.AUS) {
                    betfair.AU.exchange.GetSilksV2Req req = new betfair.AU.exchange.GetSilksV2Req();
                    req.header = new betfair.AU.exchange.APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.markets = m_marketsID;
                    respAU = Utilities.GetBFExchangeService_AU().getSilksV2(req);
                    // The token from the AU reply header goes back to the pool.
                    SessionTokenManager.ReturnSessionToken(respAU.header.sessionToken);
                }
            } catch (Exception ex) {
                Utilities.Exc(ex);
            }
        }
    }
}
