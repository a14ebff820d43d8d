using BetBot;
using BetBot.betfair.UK.exchange;
using betfair = BetBot.betfair;

namespace CSharpAPI5.Utils {
    /// <summary>
    /// Holds a market id and an exchange for a market info request.
    /// </summary>
    public class GetMarketInfoTask : IApiTask {
        public delegate void OnGetMarketInfoDelegate(GetMarketInfoResp respUK, betfair.AU.exchange.GetMarketInfoResp respAU, int marketId);

        public static event OnGetMarketInfoDelegate OnGetMarketInfo;

        private int m_marketID;
        private BettingExchangeType m_exchange;

        public GetMarketInfoTask(int marketID, BettingExchangeType exchange) {
            m_marketID = marketID;
            m_exchange = exchange;
        }

        public void PerformTask() {
        }
    }
}
