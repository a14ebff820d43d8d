/*
 * Fetches the currency list from the global service with a pooled session token, logging in when
 * the pool is empty. It returns the reply's token to the pool, keeps the reply in resp and raises
 * OnGetAllCurrencies with it.
 */
using System;
using BetBot;
using BetBot.betfair.GlobalService;

namespace CSharpAPI5.Utils
{
	public class GetAllCurrenciesTask : IApiTask {

		public delegate void OnGetAllCurrenciesDelegate(GetCurrenciesV2Resp respUK);
		public static event OnGetAllCurrenciesDelegate OnGetAllCurrencies;

        public GetCurrenciesV2Resp resp;

		public GetAllCurrenciesTask() {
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
                GetCurrenciesV2Req req = new GetCurrenciesV2Req();
                req.header = new APIRequestHeader();
                req.header.sessionToken = sessionToken;
                resp = Utilities.GetBFGlobalService().getAllCurrenciesV2(req);
                SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                if (OnGetAllCurrencies != null)
                {
                    OnGetAllCurrencies(resp);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. When the service call itself throws, resp is not
                // updated and no event is raised.
                Utilities.Exc(ex);
            }
		}
    }
}
