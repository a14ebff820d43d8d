/*
 * Cancels one bet by id on the UK or AU exchange service. PerformTask borrows a pooled session
 * token, or logs in when the pool is empty, and sends a cancel request for that single bet. It
 * then returns the token from the reply to the pool and hands the raw reply to OnCancelBet
 * subscribers. Nothing here catches exceptions, so a failed call reaches the caller and the
 * borrowed token does not go back to the pool.
 */
using BetBot;
using BetBot.betfair.UK.exchange;
using betfair = BetBot.betfair;

namespace CSharpAPI5.Utils {
    internal class CancelBetTask : IApiTask {
        public delegate void OnCancelBetDelegate(long betId, CancelBetsResp respUK, betfair.AU.exchange.CancelBetsResp respAUS);

        public static event OnCancelBetDelegate OnCancelBet;

        private long m_betID;
        private BettingExchangeType m_exchange;

        public CancelBetTask(long betID, BettingExchangeType exchangeId) {
            m_betID = betID;

            // Only UK and AUS are copied; any other value leaves m_exchange at its default.
            if (exchangeId == BettingExchangeType.UK) {
                m_exchange = BettingExchangeType.UK;
            }
            if (exchangeId == BettingExchangeType.AUS) {
                m_exchange = BettingExchangeType.AUS;
            }
        }

        public void PerformTask() {
            string sessionToken = SessionTokenManager.GetSessionToken();
            LoginTask.LogRequest(ToString());
            if (sessionToken == null) {
                sessionToken = LoginTask.Login().header.sessionToken;
            }

            // For any other exchange value, neither branch runs and no request is sent.
            if (m_exchange == BettingExchangeType.UK) {
                CancelBetsReq req = new CancelBetsReq();
                req.header = new APIRequestHeader();
                req.header.sessionToken = sessionToken;

                CancelBets bet = new CancelBets();
                bet.betId = m_betID;

                req.bets = new CancelBets[1] { bet };
                CancelBetsResp resp = Utilities.GetBFExchangeService_UK().cancelBets(req);

                bool success = resp.errorCode == CancelBetsErrorEnum.OK;
                // The token from the reply header goes back to the pool, and it need not be the
                // token that was sent.
                SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);

                // Subscribers get the UK reply in the second argument and null in the third; the
                // AU branch below swaps them.
                if (OnCancelBet != null) {
                    OnCancelBet(m_betID, resp, null);
                }
            } else if(m_exchange == BettingExchangeType.AUS) {
                betfair.AU.exchange.CancelBetsReq req = new betfair.AU.exchange.CancelBetsReq();
                req.header = new betfair.AU.exchange.APIRequestHeader();
                req.header.sessionToken = sessionToken;

                betfair.AU.exchange.CancelBets bet = new betfair.AU.exchange.CancelBets();
                bet.betId = m_betID;

                req.bets = new betfair.AU.exchange.CancelBets[1] { bet };
                betfair.AU.exchange.CancelBetsResp resp = Utilities.GetBFExchangeService_AU().cancelBets(req);

                bool success = resp.errorCode == betfair.AU.exchange.CancelBetsErrorEnum.OK;
                SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);

                if (OnCancelBet != null) {
                    OnCancelBet(m_betID, null, resp);
                }
            }
        }
    }
}
