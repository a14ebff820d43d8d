/*
 * Requests compressed market prices for one market from either the UK or the Australian exchange
 * service and passes the response to subscribers of OnGetMarketPrices. The constructor maps the
 * exchange id to an exchange type. PerformTask then takes a session token from
 * SessionTokenManager, logging in if none is available, and builds the exchange-specific request
 * with the market id and Form1.currency. It gives back the token carried in the response header
 * and raises the event with the response in the slot for its exchange and null in the other.
 */
using BetBot.betfair.UK.exchange;
using System;

namespace CSharpAPI5.Utils
{
    public class GetMarketPricesTask : IApiTask
    {
        private int m_market;
        private BettingExchangeType m_exchange;
        /// <summary>
        /// Passed unchanged to subscribers as the toplace argument.
        /// </summary>
        private bool m_toplace;


        public delegate void OnGetMarketPricesDelegate(GetMarketPricesCompressedResp respUK, BetBot.betfair.AU.exchange.GetMarketPricesCompressedResp respAU, GBE_Data.DataObjects.Market market, bool toplace);
        public static event OnGetMarketPricesDelegate OnGetMarketPrices;

        public GetMarketPricesTask(int marketID, int exchangeId, bool toplace)
        {
            m_market = marketID;
            m_toplace = toplace;
            // Only 1 (UK) and 2 (AUS) are mapped; any other id leaves m_exchange at its default
            // value.
            if (exchangeId == 1)
                m_exchange = BettingExchangeType.UK;
            if (exchangeId == 2)
                m_exchange = BettingExchangeType.AUS;
        }

        public void PerformTask()
        {
            try
            {
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(this.ToString() + " " + m_market.ToString());
                if (sessionToken == null)
                    sessionToken = LoginTask.Login().header.sessionToken;
                if (m_exchange == BettingExchangeType.UK)
                {
                    GetMarketPricesCompressedReq req = new GetMarketPricesCompressedReq();
                    req.header = new APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.marketId = m_market;
                    req.currencyCode = Form1.currency;
                    GetMarketPricesCompressedResp res = Utilities.GetBFExchangeService_UK().getMarketPricesCompressed(req);
                    // The token from the response header, not the one taken above, goes back to
                    // SessionTokenManager.
                    SessionTokenManager.ReturnSessionToken(res.header.sessionToken);

                    // The market argument is always null here; the UK response fills the first
                    // slot and the AU slot is null.
                    if (OnGetMarketPrices != null)
                        OnGetMarketPrices(res, null, null, m_toplace);
                }
                if (m_exchange == BettingExchangeType.AUS)
                {
                    BetBot.betfair.AU.exchange.GetMarketPricesCompressedReq req = new BetBot.betfair.AU.exchange.GetMarketPricesCompressedReq();
                    req.header = new BetBot.betfair.AU.exchange.APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.marketId = m_market;
                    req.currencyCode = Form1.currency;
                    BetBot.betfair.AU.exchange.GetMarketPricesCompressedResp res = Utilities.GetBFExchangeService_AU().getMarketPricesCompressed(req);
                    SessionTokenManager.ReturnSessionToken(res.header.sessionToken);

                    if (OnGetMarketPrices != null)
                        OnGetMarketPrices(null, res, null, m_toplace);
                }
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

    }
}
