/*
 * Performs one in-play market request as an IApiTask: it takes a session token, logging in for a
 * fresh one when none is available, sends the request to the UK exchange service and returns the
 * reply's token before it raises the static event.
 */
using BetBot.betfair.UK.exchange;
using System;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Fetches the UK exchange's in-play market list and raises OnGetInPlayMarketsTask with the
    /// reply, whose marketData Utilities.ParseMarketData reads.
    /// </summary>
    public class GetInPlayMarketsTask : IApiTask
    {
        public delegate void OnGetInPlayMarketsDelegate(GetInPlayMarketsResp resp);

        public static event OnGetInPlayMarketsDelegate OnGetInPlayMarketsTask;

        public void PerformTask()
        {
            try
            {
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(this.ToString());
                if (sessionToken == null)
                {
                    // Login's reply header supplies the token when SessionTokenManager has none.
                    sessionToken = LoginTask.Login().header.sessionToken;
                }

                GetInPlayMarketsReq req = new GetInPlayMarketsReq();
                req.header = new APIRequestHeader();
                req.header.sessionToken = sessionToken;
                GetInPlayMarketsResp resp = Utilities.GetBFExchangeService_UK().getInPlayMarkets(req);
                // The token handed back is the one in the reply header, not the one that was sent.
                SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);

                if (OnGetInPlayMarketsTask != null)
                {
                    OnGetInPlayMarketsTask(resp);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed login, goes to Utilities.Exc, and the event is
                // not raised.
                Utilities.Exc(ex);
            }
        }
    }
}
