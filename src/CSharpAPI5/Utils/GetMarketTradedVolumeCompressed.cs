/*
 * Requests the compressed traded volume of one market from the UK or AU exchange, chosen by a
 * numeric exchange id. It borrows a pooled session token, or logs in when none is pooled, and
 * returns the token from the reply to the pool. It then raises OnGetMarketTradedVolumeCompressed
 * with the reply on its exchange's side, null on the other side, and the market id. Exceptions are
 * logged and swallowed.
 */
using System;
using BetBot;
using BetBot.betfair.UK.exchange;
using betfair = BetBot.betfair;

namespace CSharpAPI5.Utils {
    public class GetMarketTradedVolumeCompressed : IApiTask {
        public delegate void OnGetMarketTradedVolumeCompressedDelegate(GetMarketTradedVolumeCompressedResp respUK, betfair.AU.exchange.GetMarketTradedVolumeCompressedResp respAUS, int marketId);

        public static event OnGetMarketTradedVolumeCompressedDelegate OnGetMarketTradedVolumeCompressed;

        private int m_market;
        private int m_exchange;

        public GetMarketTradedVolumeCompressed(int marketID, int exchangeId) {
            m_market = marketID;
            // Id 1 selects the UK service and id 2 the AU service. Any other id leaves m_exchange
            // at 0, so PerformTask takes a token but sends no request.
            if (exchangeId == 1) {
                m_exchange = 1;
            }
            if (exchangeId == 2) {
                m_exchange = 2;
            }
        }
        public void PerformTask() {
            try {
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(ToString());

                if (sessionToken == null) {
                    sessionToken = LoginTask.Login().header.sessionToken;
                }
                if (m_exchange == 1) {
                    GetMarketTradedVolumeCompressedReq req = new GetMarketTradedVolumeCompressedReq();
                    req.marketId = m_market;
                    req.header = new APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    GetMarketTradedVolumeCompressedResp resp = Utilities.GetBFExchangeService_UK().getMarketTradedVolumeCompressed(req);
                    SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                    // Subscribers get the market id this task asked for alongside the reply.
                    if (OnGetMarketTradedVolumeCompressed != null) {
                        OnGetMarketTradedVolumeCompressed(resp, null, m_market);
                    }
                } else if (m_exchange == 2) {
                    betfair.AU.exchange.GetMarketTradedVolumeCompressedReq req = new betfair.AU.exchange.GetMarketTradedVolumeCompressedReq();
                    req.marketId = m_market;
                    req.header = new betfair.AU.exchange.APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    betfair.AU.exchange.GetMarketTradedVolumeCompressedResp resp = Utilities.GetBFExchangeService_AU().getMarketTradedVolumeCompressed(req);
                    // As in the UK branch, the token that goes back to the pool is the one from
                    // the reply header.
                    SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                    if (OnGetMarketTradedVolumeCompressed != null) {
                        OnGetMarketTradedVolumeCompressed(null, resp, m_market);
                    }
                }
            } catch (Exception ex) {
                Utilities.Exc(ex);
            }
        }
    }
}
