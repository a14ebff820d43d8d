/*
 * Fetches account funds from either the UK or the AUS exchange service and passes the raw response
 * to subscribers of the static OnGetAccountFunds event. The constructor turns an exchange id into
 * a BettingExchangeType. PerformTask borrows a session token from SessionTokenManager, or logs in
 * if none is pooled, then sends the request. It hands back the token carried in the response
 * header, and only one event argument is non-null, matching the exchange queried.
 */
using BetBot.betfair.UK.exchange;

namespace CSharpAPI5.Utils
{
    public class GetAccountFundsTask : IApiTask
    {
        public delegate void OnGetAccountFundsDelegate(GetAccountFundsResp respUK, BetBot.betfair.AU.exchange.GetAccountFundsResp respAU);

        public static event OnGetAccountFundsDelegate OnGetAccountFunds;

        /// <summary>
        /// Set only for ids 1 and 2. Any other id leaves the field at the enum's default value, and
        /// PerformTask sends a request only if that default equals UK or AUS.
        /// </summary>
        private BettingExchangeType m_exchange;

        public GetAccountFundsTask(int exchangeId)
        {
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
            try
            {
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(this.ToString());

                // A null token means none is pooled, so a login is made and its response header
                // supplies one.
                if (sessionToken == null)
                {
                    sessionToken = LoginTask.Login().header.sessionToken;
                }

                if (m_exchange == BettingExchangeType.UK)
                {
                    GetAccountFundsReq getAccountFundsReq = new GetAccountFundsReq();
                    getAccountFundsReq.header = new APIRequestHeader();
                    getAccountFundsReq.header.sessionToken = sessionToken;

                    GetAccountFundsResp response = Utilities.GetBFExchangeService_UK().getAccountFunds(getAccountFundsReq);
                    
                    // The token from the response header goes back to SessionTokenManager before
                    // subscribers are notified.
                    SessionTokenManager.ReturnSessionToken(response.header.sessionToken);

                    if (OnGetAccountFunds != null)
                    {
                        OnGetAccountFunds(response, null);
                    }
                }

                if(m_exchange == BettingExchangeType.AUS)
                {
                    BetBot.betfair.AU.exchange.GetAccountFundsReq getAccountFundsReq = new BetBot.betfair.AU.exchange.GetAccountFundsReq();
                    getAccountFundsReq.header = new BetBot.betfair.AU.exchange.APIRequestHeader();
                    getAccountFundsReq.header.sessionToken = sessionToken;

                    BetBot.betfair.AU.exchange.GetAccountFundsResp response = Utilities.GetBFExchangeService_AU().getAccountFunds(getAccountFundsReq);

                    SessionTokenManager.ReturnSessionToken(response.header.sessionToken);

                    if (OnGetAccountFunds != null)
                    {
                        OnGetAccountFunds(null, response);
                    }
                }
                
            }
            catch
            {
            }
        }
        
    }
}
