/*
 * Sends one bet-update request to either the UK or the Australian exchange and hands the response
 * to subscribers of the static OnUpdateBet event. The constructor stores all bet values.
 * PerformTask takes a session token from SessionTokenManager, logging in through LoginTask when it
 * gets none, then sends the update and gives the response's token back to SessionTokenManager
 * before raising the event. The event carries the UK or the AU response with the other one null,
 * plus the original price, market, selection and bet type from the constructor.
 */
using BetBot.betfair.UK.exchange;
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace CSharpAPI5.Utils
{
    internal class UpdateBetTask : IApiTask
    {
        /// <summary>
        /// In the calls shown, exactly one of resp and respAU is non-null, chosen by the exchange.
        /// </summary>
        public delegate void OnUpdateBetDelegate(long betId, UpdateBetsResp resp, BetBot.betfair.AU.exchange.UpdateBetsResp respAU, double orig_price, int marketId, int selectionId, string bettype);

        private long m_betID;

        private double m_newPrice;

        private double m_newSize;

        private double m_oldPrice;

        private double m_oldSize;

        /// <summary>
        /// Not sent to the exchange: this value, together with market, selection and bet type, is
        /// only passed on to OnUpdateBet.
        /// </summary>
        private double m_orig_price;

        private int m_marketId;

        private int m_selectionId;

        /// <summary>
        /// Sets in-play persistence on UK updates only; AU updates always use NONE.
        /// </summary>
        private bool m_keepinplay;

        private string m_bettype;

        private BettingExchangeType m_exchange;

        /// <summary>
        /// Static, so every handler receives the result of every UpdateBetTask instance.
        /// </summary>
        public static event OnUpdateBetDelegate OnUpdateBet;

        public UpdateBetTask(long betID, double newPrice, double newSize, double oldPrice, double oldSize, BettingExchangeType exchange, double orig_price, int marketId, int selectiondId, bool keepinplay, string bettype)
        {
            this.m_betID = betID;
            this.m_newPrice = newPrice;
            this.m_newSize = newSize;
            this.m_oldPrice = oldPrice;
            this.m_oldSize = oldSize;
            this.m_exchange = exchange;
            this.m_orig_price = orig_price;
            this.m_marketId = marketId;
            this.m_selectionId = selectiondId;
            this.m_keepinplay = keepinplay;
            this.m_bettype = bettype;
        }

        public void PerformTask()
        {
            string text = SessionTokenManager.GetSessionToken();
            // ToString is not overridden, so the full type name is logged and LogRequest reduces
            // it to "UpdateBetTask".
            LoginTask.LogRequest(ToString());
            // With no pooled token, a fresh login through the shared client supplies one, using
            // the stored credentials.
            if (text == null)
            {
                text = LoginTask.Login().header.sessionToken;
            }
            if (m_exchange == BettingExchangeType.UK)
            {
                UpdateBetsReq updateBetsReq = new UpdateBetsReq();
                updateBetsReq.header = new BetBot.betfair.UK.exchange.APIRequestHeader();
                updateBetsReq.header.sessionToken = text;
                UpdateBets updateBets = new UpdateBets();
                updateBets.betId = m_betID;
                updateBets.newPrice = m_newPrice;
                updateBets.newSize = m_newSize;
                updateBets.oldPrice = m_oldPrice;
                updateBets.oldSize = m_oldSize;
                // Old and new persistence are both IP when keepinplay is set, otherwise both NONE.
                updateBets.newBetPersistenceType = ((!m_keepinplay) ? BetBot.betfair.UK.exchange.BetPersistenceTypeEnum.NONE : BetBot.betfair.UK.exchange.BetPersistenceTypeEnum.IP);
                updateBets.oldBetPersistenceType = ((!m_keepinplay) ? BetBot.betfair.UK.exchange.BetPersistenceTypeEnum.NONE : BetBot.betfair.UK.exchange.BetPersistenceTypeEnum.IP);
                // A one-element array, so each task updates a single bet.
                updateBetsReq.bets = new BetBot.betfair.UK.exchange.UpdateBets[1] { updateBets };
                string text2 = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
                UpdateBetsResp updateBetsResp = Utilities.GetBFExchangeService_UK().updateBets(updateBetsReq);
                int num = (int)updateBetsResp.errorCode;
                // The token handed back comes from the response header, not the one sent, so later
                // tasks get whatever token the exchange returned.
                SessionTokenManager.ReturnSessionToken(updateBetsResp.header.sessionToken);
                // The debug line is written only when a handler is subscribed, to a file named
                // after the week number of Form1.Now().
                if (UpdateBetTask.OnUpdateBet != null)
                {
                    Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": UpdateTask", "debug_" + Utilities.GetWeekNumber(Form1.Now()).ToString() + ".txt");
                    UpdateBetTask.OnUpdateBet(m_betID, updateBetsResp, null, m_orig_price, m_marketId, m_selectionId, m_bettype);
                }
            }
            else if (m_exchange == BettingExchangeType.AUS)
            {
                BetBot.betfair.AU.exchange.UpdateBetsReq updateBetsReq2 = new BetBot.betfair.AU.exchange.UpdateBetsReq();
                updateBetsReq2.header = new BetBot.betfair.AU.exchange.APIRequestHeader();
                updateBetsReq2.header.sessionToken = text;
                BetBot.betfair.AU.exchange.UpdateBets updateBets2 = new BetBot.betfair.AU.exchange.UpdateBets();
                updateBets2.betId = m_betID;
                updateBets2.newPrice = m_newPrice;
                updateBets2.newSize = m_newSize;
                updateBets2.oldPrice = m_oldPrice;
                updateBets2.oldSize = m_oldSize;
                // m_keepinplay is ignored here, so both persistence types are NONE.
                updateBets2.newBetPersistenceType = BetBot.betfair.AU.exchange.BetPersistenceTypeEnum.NONE;
                updateBets2.oldBetPersistenceType = BetBot.betfair.AU.exchange.BetPersistenceTypeEnum.NONE;
                updateBetsReq2.bets = new BetBot.betfair.AU.exchange.UpdateBets[1] { updateBets2 };
                BetBot.betfair.AU.exchange.UpdateBetsResp updateBetsResp2 = Utilities.GetBFExchangeService_AU().updateBets(updateBetsReq2);
                _ = updateBetsResp2.errorCode;
                SessionTokenManager.ReturnSessionToken(updateBetsResp2.header.sessionToken);
                if (UpdateBetTask.OnUpdateBet != null)
                {
                    // The AU result goes in respAU, with the UK response passed as null.
                    UpdateBetTask.OnUpdateBet(m_betID, null, updateBetsResp2, m_orig_price, m_marketId, m_selectionId, m_bettype);
                }
            }
        }
    }
}
