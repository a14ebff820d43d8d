using GBE_Data;
using GBE_Data.DataObjectConverters;
using GBE_Data.DataObjects;
using System;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Polls Betdaq for the orders that changed since a sequence number and raises OnGetMUBets_BQ
    /// with them and the sequence number the next poll starts from. A sequence number of -1 (after
    /// a reload) first reads all current orders.
    /// </summary>
    public class GetMUBetsTask_BQ : IApiTask
    {
        public delegate void OnGetMUBetsDelegate_BQ(Bet[] obets, Int64 m_maxSequenceNo);

        public static event OnGetMUBetsDelegate_BQ OnGetMUBets_BQ;

        private SecureServiceAgent m_agent;
        private long m_maxSequenceNo;

        public GetMUBetsTask_BQ(SecureServiceAgent agent, long maxSequenceNo)
        {
            m_agent = agent;
            m_maxSequenceNo = maxSequenceNo;
        }

        public void PerformTask()
        {
            LoginTask.LogRequest(this.ToString());
            Bet[] bets;
            if (m_maxSequenceNo == -1)
            {
                // The bootstrap list fixes the sequence number; orders that changed while it was
                // read come from the second call and replace their bootstrap state.
                Bet[] bootstrap = m_agent.ListBootstrapOrders(out m_maxSequenceNo);
                bets = OrderConverter.CombineTwoBetArrays(bootstrap, m_agent.ListOrdersChangedSince(m_maxSequenceNo));
            }
            else
            {
                bets = m_agent.ListOrdersChangedSince(m_maxSequenceNo);
                // The sequence number only moves on when orders came back.
                if (bets != null)
                    m_maxSequenceNo = OrderConverter.GetMaxSequenceNoFromListOfBets(bets);
            }

            if (OnGetMUBets_BQ != null)
            {
                OnGetMUBets_BQ(bets, m_maxSequenceNo);
            }
        }
    }
}
