/*
 * Asks the read-only agent for prices on the single market id given to the constructor and raises
 * the static OnGetMarketPrices event with the first market returned, passing the toplace flag
 * through unchanged.
 */
using BetBot.betfair.UK.exchange;
using GBE_Data;
using System;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Requests one Betdaq market with its selections' prices and reports it through
    /// OnGetMarketPrices, in the market slot of the Betfair price event's shape.
    /// </summary>
    public class GetMarketPricesTask_BQ : IApiTask
    {
        private ReadonlyServiceAgent m_agent;
        private int m_market;
        private bool m_toplace;

        public delegate void OnGetMarketPricesDelegate(GetMarketPricesCompressedResp respUK, BetBot.betfair.AU.exchange.GetMarketPricesCompressedResp respAU, GBE_Data.DataObjects.Market market, bool toplace);
        public static event OnGetMarketPricesDelegate OnGetMarketPrices;

        public GetMarketPricesTask_BQ(ReadonlyServiceAgent agent, int marketID, bool toplace)
        {
            m_agent = agent;
            m_market = marketID;
            m_toplace = toplace;
        }

        public void PerformTask()
        {
            try
            {
                LoginTask.LogRequest(this.ToString() + " " + m_market.ToString());
                // The int market id is widened into a one-element long array.
                GBE_Data.DataObjects.Market[] markets = m_agent.GetPrices(new long[] { m_market });

                if (OnGetMarketPrices != null)
                    OnGetMarketPrices(null, null, markets.Length > 0 ? markets[0] : null, m_toplace);
            }
            catch (Exception ex)
            {
                // A failed request is reported through Utilities.Exc and raises no event.
                Utilities.Exc(ex);
            }
        }

    }
}
