/*
 * Sends one bet as a one-order PlaceOrdersNoReceipt call and passes the reply to listeners on a
 * shared static event. The constructor only stores the order's parameters. PerformTask, reached
 * through IApiTask, logs the request, builds the order from the stored fields, and sends it. It
 * then blocks until the reply arrives. Listeners also receive the market and selection ids,
 * because the reply holds only order handles and a status.
 */
using GBE_Data.DataObjects;
using GBE_Data.GBE_API;
using System;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Places a single back or lay order on Betdaq through the secure service and raises
    /// OnPlaceBet_BQ with the reply, whatever its status.
    /// </summary>
    internal class PlaceBetTask_BQ : IApiTask
    {
        /// <summary>
        /// Listeners get the raw reply and must read its ReturnStatus themselves. The two ids let
        /// them tie the reply to the runner it was for.
        /// </summary>
        public delegate void OnPlaceBetDelegate_BQ(PlaceOrdersNoReceiptResponse response, int market_ID, int selection_id);

        /// <summary>
        /// Static, so one subscription hears the replies of every instance.
        /// </summary>
        public static event OnPlaceBetDelegate_BQ OnPlaceBet_BQ;

        private SecureService m_secure;
        private int m_marketID;
        private int m_selectionID;
        private int m_asianLineID;
        private string m_betType;
        private double m_odds;
        private double m_size;
        private BettingExchangeType m_exchange;
        private double m_minimumstake;
        private double m_orig_price;
        private short m_withdrawalSeqNo;
        private bool m_keepinplay;

        public PlaceBetTask_BQ(SecureService secure, int marketID, int selectionID, int asianLineID, string betType, double odds, double size, BettingExchangeType exchange, double minimumstake, double orig_price, short withdrawalSeqNo, bool keepinplay)
        {
            m_secure = secure;
            m_marketID = marketID;
            m_selectionID = selectionID;
            m_asianLineID = asianLineID;
            m_betType = betType;
            m_odds = odds;
            m_size = size;
            m_exchange = exchange;
            m_minimumstake = minimumstake;
            m_orig_price = orig_price;
            m_withdrawalSeqNo = withdrawalSeqNo;
            m_keepinplay = keepinplay;
        }

        public void PerformTask()
        {
            // The class does not override ToString, so the logged text is the type's full name,
            // not the order's details.
            LoginTask.LogRequest(this.ToString());

            PlaceOrderItem order = new PlaceOrderItem();
            order.SelectionId = m_selectionID;
            // A lay bets against the selection (polarity No); anything else backs it.
            order.Polarity = (byte)(m_betType.ToLower() == "l" ? PolarityId.No : PolarityId.Yes);
            // These double-to-decimal casts throw OverflowException for NaN, infinity or values
            // beyond the decimal range, before anything is sent.
            order.Stake = (decimal)m_size;
            order.Price = (decimal)m_odds;
            // The order is refused if runners were withdrawn since the prices were read.
            order.ExpectedWithdrawalSequenceNumber = m_withdrawalSeqNo;
            order.KeepInRunning = m_keepinplay;

            PlaceOrdersNoReceiptRequest request = new PlaceOrdersNoReceiptRequest();
            request.Orders = new PlaceOrderItem[] { order };
            // Synchronous call: a transport or SOAP failure throws out of PerformTask, and the
            // event is then not raised.
            PlaceOrdersNoReceiptResponse response = m_secure.PlaceOrdersNoReceipt(request);

            // With no subscriber the reply is dropped and nothing is written to the debug file.
            if (OnPlaceBet_BQ != null)
            {
                Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": PlaceBetTask_BQ", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                OnPlaceBet_BQ(response, m_marketID, m_selectionID);
            }
        }
    }
}
