/*
 * Sends a getMarketInfo request for one market to the UK or Australian exchange service, using a
 * token from SessionTokenManager or logging in when none is available. It then hands the reply's
 * token back and raises the static event with the response in its exchange's slot and null in the
 * other. An exchange type other than UK or AUS sends nothing, and every failure goes to
 * Utilities.Exc instead of propagating.
 */
using System;
using BetBot;
using BetBot.betfair.UK.exchange;
using betfair = BetBot.betfair;

namespace CSharpAPI5.Utils {
    /// <summary>
    /// Requests one market's information from the UK or Australian exchange and raises
    /// OnGetMarketInfo with the reply in the slot of its exchange.
    /// </summary>
    public class GetMarketInfoTask : IApiTask {
        /// <summary>
        /// Exactly one of respUK and respAU is non-null on each raise, and marketId echoes the
        /// requested id.
        /// </summary>
        public delegate void OnGetMarketInfoDelegate(GetMarketInfoResp respUK, betfair.AU.exchange.GetMarketInfoResp respAU, int marketId);

        /// <summary>
        /// Static, so subscribers hear the replies of every instance.
        /// </summary>
        public static event OnGetMarketInfoDelegate OnGetMarketInfo;

        private int m_marketID;
        private BettingExchangeType m_exchange;

        public GetMarketInfoTask(int marketID, BettingExchangeType exchange) {
            m_marketID = marketID;
            m_exchange = exchange;
        }

        public void PerformTask() {
            try {
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(ToString());
                // With no token on hand, the task logs in and uses the token from the login
                // reply's header.
                if (sessionToken == null) {
                    sessionToken = LoginTask.Login().header.sessionToken;
                }
                if (m_exchange == BettingExchangeType.UK) {
                    GetMarketInfoReq req = new GetMarketInfoReq();
                    req.header = new APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.marketId = m_marketID;
                    GetMarketInfoResp resp = Utilities.GetBFExchangeService_UK().getMarketInfo(req);
                    // The token from the reply header, not the one sent, goes back to
                    // SessionTokenManager for later requests.
                    SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                    if (OnGetMarketInfo != null) {
                        OnGetMarketInfo(resp, null, m_marketID);
                    }
                } else if (m_exchange == BettingExchangeType.AUS) {
                    betfair.AU.exchange.GetMarketInfoReq req = new betfair.AU.exchange.GetMarketInfoReq();
                    req.header = new betfair.AU.exchange.APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.marketId = m_marketID;
                    betfair.AU.exchange.GetMarketInfoResp resp = Utilities.GetBFExchangeService_AU().getMarketInfo(req);
                    SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                    if (OnGetMarketInfo != null) {
                        OnGetMarketInfo(null, resp, m_marketID);
                    }
                }
            } catch (Exception ex) {
                // On any failure here, including a login error, the event is not raised.
                Utilities.Exc(ex);
            }
        }
    }
}
