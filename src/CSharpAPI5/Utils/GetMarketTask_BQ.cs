using GBE_Data;
using GBE_Data.DataObjects;
using System;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Loads one Betdaq market with its selections and reports it through OnGetMarket_BQ; a market
    /// the exchange does not return is reported as null with its id.
    /// </summary>
    public class GetMarketTask_BQ : IApiTask
    {
        private ReadonlyServiceAgent m_agent;
        private int m_marketID;

        public delegate void OnGetMarketDelegate_BQ(Market market, int market_Id);
        public static event OnGetMarketDelegate_BQ OnGetMarket_BQ;

        public GetMarketTask_BQ(ReadonlyServiceAgent agent, int marketID)
        {
            m_agent = agent;
            m_marketID = marketID;
        }

        public void PerformTask()
        {
            try
            {
                LoginTask.LogRequest(this.ToString());
                Market[] markets = m_agent.GetPrices(new long[] { m_marketID });

                if (OnGetMarket_BQ != null)
                    OnGetMarket_BQ(markets.Length > 0 ? markets[0] : null, m_marketID);
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }

    }
}
