// Stand-in for Betfair's exchange stream client (stubs/, see README.md): the order cache, built from
// the order change messages, and the snapshots it hands to the program; written from the BetBotPro
// callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Betfair.ESAClient.Protocol;
using Betfair.ESASwagger.Model;

namespace Betfair.ESAClient.Cache
{
    public class OrderCache
    {
        private readonly Dictionary<string, Dictionary<RunnerId, Dictionary<string, Order>>> markets = new Dictionary<string, Dictionary<RunnerId, Dictionary<string, Order>>>();

        /// <summary>Raised with a new snapshot of each market whose orders a change message touches.</summary>
        public event EventHandler<OrderMarketChangedEventArgs> OrderMarketChanged;

        internal void OnOrderMarketChange(ChangeMessage<OrderMarketChange> message)
        {
            foreach (OrderMarketChange change in message.Items)
            {
                if (change.FullImage == true || !markets.TryGetValue(change.Id, out var runners))
                    markets[change.Id] = runners = new Dictionary<RunnerId, Dictionary<string, Order>>();
                foreach (OrderRunnerChange runnerChange in change.Orc ?? new List<OrderRunnerChange>())
                {
                    var id = new RunnerId(runnerChange.Id, runnerChange.Hc);
                    if (runnerChange.FullImage == true || !runners.TryGetValue(id, out var orders))
                        runners[id] = orders = new Dictionary<string, Order>();
                    foreach (Order order in runnerChange.Uo ?? new List<Order>())
                        orders[order.Id] = order;
                }
                var snap = new OrderMarketSnap
                {
                    MarketId = change.Id,
                    OrderMarketRunners = runners.Select(runner => new OrderMarketRunnerSnap
                    {
                        RunnerId = runner.Key,
                        UnmatchedOrders = new Dictionary<string, Order>(runner.Value)
                    }).ToList()
                };
                // A completed order (matched, cancelled, lapsed or voided) is in this one snapshot,
                // then leaves the cache; so does a closed market.
                foreach (var orders in runners.Values)
                    foreach (var order in orders.Values.Where(o => o.Status == Order.StatusEnum.Ec).ToList())
                        orders.Remove(order.Id);
                if (change.Closed == true)
                    markets.Remove(change.Id);
                OrderMarketChanged?.Invoke(this, new OrderMarketChangedEventArgs { Snap = snap });
            }
        }
    }

    /// <summary>The orders of one market after a change: each runner's orders by bet id.</summary>
    public class OrderMarketSnap
    {
        public string MarketId { get; set; }
        public List<OrderMarketRunnerSnap> OrderMarketRunners { get; set; }
    }

    public class OrderMarketRunnerSnap
    {
        public RunnerId RunnerId { get; set; }
        public Dictionary<string, Order> UnmatchedOrders { get; set; }
    }

    public class OrderMarketChangedEventArgs : EventArgs
    {
        public OrderMarketSnap Snap { get; set; }
    }
}
