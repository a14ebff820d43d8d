/*
 * Fetches one market's details from the UK or Australian exchange and raises OnGetMarket with the
 * result. It takes a session token from SessionTokenManager, logs in for a new one if the pool is
 * empty, and returns the response header's token to the pool afterwards. For event type 7 it also
 * runs a GetSilksV2Task inline and passes that task's response along. Each event call fills the
 * two slots for the exchange used and leaves the other two null.
 */
using BetBot.betfair.UK.exchange;
using System;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Loads one market's details and, for event type 7, also its silks, then reports both through
    /// OnGetMarket with one slot per exchange.
    /// </summary>
    public class GetMarketTask : IApiTask
    {
        private int m_marketID;
        private BettingExchangeType m_exchange;



        public delegate void OnGetMarketDelegate(BetBot.betfair.UK.exchange.GetMarketResp respUK, BetBot.betfair.AU.exchange.GetMarketResp respAU, BetBot.betfair.UK.exchange.GetSilksV2Resp respsilkUK, BetBot.betfair.AU.exchange.GetSilksV2Resp respsilkAU);
        public static event OnGetMarketDelegate OnGetMarket;

        /// <summary>
        /// The exchange chooses the branch in PerformTask. A value other than UK or AUS sends no
        /// request and raises no event.
        /// </summary>
        public GetMarketTask(int marketID, BettingExchangeType exchange)
        {
            m_marketID = marketID;
            m_exchange = exchange;
        }

        public void PerformTask()
        {
            try
            {
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(this.ToString());
                if (sessionToken == null)
                    sessionToken = LoginTask.Login().header.sessionToken;

                if (m_exchange == BettingExchangeType.UK)
                {

                    GetMarketReq req = new GetMarketReq();
                    req.header = new APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.marketId = m_marketID;
                    req.locale = "en_GB";
                    GetMarketResp res = Utilities.GetBFExchangeService_UK().getMarket(req);
                    // The token goes back to the pool before the silk request starts, not after
                    // the event.
                    SessionTokenManager.ReturnSessionToken(res.header.sessionToken);
                    GetSilksV2Task silkTask = null;
                    // Silks are fetched only for event type 7, synchronously on this thread, so
                    // OnGetMarket fires only after they arrive.
                    if (res.market.eventTypeId == 7)
                    {
						silkTask =new GetSilksV2Task(new int?[1] { m_marketID }, BettingExchangeType.UK);
                        silkTask.PerformTask();
                    }
                    // The event has no listener check beyond null. Slot three holds the UK silks,
                    // and it is null when the event type is not 7.
                    if (OnGetMarket != null)
                        OnGetMarket(res, null, silkTask != null? silkTask.resp: null, null);
                }
                if (m_exchange == BettingExchangeType.AUS)
                {

                    BetBot.betfair.AU.exchange.GetMarketReq req = new BetBot.betfair.AU.exchange.GetMarketReq();
                    req.header = new BetBot.betfair.AU.exchange.APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.marketId = m_marketID;
                    req.locale = "en_GB";
                    BetBot.betfair.AU.exchange.GetMarketResp res = Utilities.GetBFExchangeService_AU().getMarket(req);
                    SessionTokenManager.ReturnSessionToken(res.header.sessionToken);
					GetSilksV2Task silkTask = null;
					if (res.market.eventTypeId == 7)
					{
						// Uses the AUS exchange so the silk response lands in silkTask.respAU
						// rather than resp.
						silkTask = new GetSilksV2Task(new int?[1] { m_marketID }, BettingExchangeType.AUS);
						silkTask.PerformTask();
					}
					// This mirrors the UK call, with the market in slot two and the silks in slot
					// four.
					if (OnGetMarket != null)
						OnGetMarket(null, res, null, silkTask != null ? silkTask.respAU : null);
				}
            }
            catch (Exception ex)
            {
                // Any failure is logged here and OnGetMarket is not raised. This includes a
                // response with no market, which throws when eventTypeId is read.
                Utilities.Exc(ex);
            }
        }

    }
}
