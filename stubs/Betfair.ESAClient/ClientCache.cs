// Stand-in for Betfair's exchange stream client (stubs/, see README.md): joins a Client to a market
// cache and an order cache; written from the BetBotPro callers.
using System.Linq;
using Betfair.ESAClient.Protocol;
using Betfair.ESASwagger.Model;

namespace Betfair.ESAClient.Cache
{
    public class ClientCache
    {
        public ClientCache(Client client)
        {
            Client = client;
            client.MarketChange += MarketCache.OnMarketChange;
            client.OrderMarketChange += OrderCache.OnOrderMarketChange;
        }

        public Client Client { get; }
        public MarketCache MarketCache { get; } = new MarketCache();
        public OrderCache OrderCache { get; } = new OrderCache();
        public ConnectionStatus Status => Client.Status;

        /// <summary>
        /// Subscribes to the markets of the message (this replaces the earlier market subscription),
        /// connecting first if need be.
        /// </summary>
        public void SubscribeMarkets(MarketSubscriptionMessage message)
        {
            MarketCache.VirtualPrices = message.MarketDataFilter?.Fields?.Contains(MarketDataFilter.FieldsEnum.ExBestOffersDisp) == true;
            Client.SubscribeMarkets(message);
        }

        public void SubscribeOrders() => Client.SubscribeOrders();

        public void Stop() => Client.Stop();
    }
}
