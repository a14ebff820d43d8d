/*
 * Runs one traded-volume request as an IApiTask for the market, selection and exchange given to
 * the constructor. PerformTask takes a session token, logging in when none is available, and
 * builds the request type of the chosen exchange. It then returns the token from the reply header
 * and raises the static event with the reply in that exchange's slot and null in the other. The
 * market and selection ids go with it, so handlers can match replies to selections.
 */
using System;
using BetBot;
using BetBot.betfair.UK.exchange;
using betfair = BetBot.betfair;

namespace CSharpAPI5.Utils {
    /// <summary>
    /// Fetches the volume traded at each price on one selection; exchange id 1 means the UK
    /// service and 2 the Australian one.
    /// </summary>
    public class GetMarketTradedVolume : IApiTask {
        public delegate void OnGetMarketTradedVolumeDelegate(GetMarketTradedVolumeResp respUK, betfair.AU.exchange.GetMarketTradedVolumeResp respAU, int marketId, int selectionId);

        public static event OnGetMarketTradedVolumeDelegate OnGetMarketTradedVolume;

        private int m_market;
        private int m_selection;
        /// <summary>
        /// Only 1 and 2 send a request; any other value sends nothing and raises no event.
        /// </summary>
        private int m_exchange;

        public GetMarketTradedVolume(int marketID, int selectionID, int exchangeId) {
            m_market = marketID;
            m_selection = selectionID;
            m_exchange = exchangeId;
        }

        public void PerformTask() {
            try {
                string sessionToken = SessionTokenManager.GetSessionToken();
                // The request is logged before the token check, so it is logged even when the
                // login that follows fails.
                LoginTask.LogRequest(ToString());

                if (sessionToken == null) {
                    sessionToken = LoginTask.Login().header.sessionToken;
                }
                if (m_exchange == 1) {
                    GetMarketTradedVolumeReq req = new GetMarketTradedVolumeReq();
                    req.marketId = m_market;
                    req.selectionId = m_selection;
                    req.header = new APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    GetMarketTradedVolumeResp resp = Utilities.GetBFExchangeService_UK().getMarketTradedVolume(req);
                    SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                    if (OnGetMarketTradedVolume != null) {
                        OnGetMarketTradedVolume(resp, null, m_market, m_selection);
                    }
                } else if (m_exchange == 2) {
                    betfair.AU.exchange.GetMarketTradedVolumeReq req = new betfair.AU.exchange.GetMarketTradedVolumeReq();
                    req.marketId = m_market;
                    req.selectionId = m_selection;
                    req.header = new betfair.AU.exchange.APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    betfair.AU.exchange.GetMarketTradedVolumeResp resp = Utilities.GetBFExchangeService_AU().getMarketTradedVolume(req);
                    SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                    if (OnGetMarketTradedVolume != null) {
                        OnGetMarketTradedVolume(null, resp, m_market, m_selection);
                    }
                }
            } catch (Exception ex) {
                // Exceptions from login, either service or a handler go to Utilities.Exc, and the
                // event is not raised.
                Utilities.Exc(ex);
            }
        }
    }
}
