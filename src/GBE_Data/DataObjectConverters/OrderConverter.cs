using System;
using System.Linq;
using GBE_Data.DataObjects;
using GBE_Data.GBE_API;

namespace GBE_Data.DataObjectConverters
{
    /// <summary>
    /// Turns the exchange's orders into Bets, and merges successive order lists. A null array
    /// stands for "no orders".
    /// </summary>
    public static class OrderConverter
    {
        /// <summary>
        /// All bets of both arrays, once each: a bet of the second array replaces the bet of the
        /// first with the same OrderId, since it is the later state of that order.
        /// </summary>
        public static Bet[] CombineTwoBetArrays(Bet[] first, Bet[] second)
        {
            if (first == null || second == null)
                return first ?? second;
            return first.Where(bet => !second.Any(later => later.OrderId == bet.OrderId)).Concat(second).ToArray();
        }

        public static long GetMaxSequenceNoFromListOfBets(Bet[] bets)
        {
            return bets.Max(bet => bet.SequenceNumber);
        }

        internal static Bet[] ToBets(Order[] orders)
        {
            if (orders == null || orders.Length == 0)
                return null;
            return Array.ConvertAll(orders, order => new Bet
            {
                OrderId = order.OrderId,
                MarketId = order.MarketId,
                SelectionId = order.SelectionId,
                SequenceNumber = order.SequenceNumber,
                Polarity = order.Polarity,
                Status = (OrderStatus)order.Status,
                RequestedPrice = order.RequestedPrice,
                MatchedPrice = order.MatchedPrice,
                MatchedStake = order.MatchedStake,
                UnmatchedStake = order.UnmatchedStake,
                IssuedAt = order.IssuedAt,
                OrderDetails = new OrderDetails
                {
                    MatchedPrice = order.MatchedPrice,
                    MatchedStake = order.MatchedStake,
                    TakeCommissionRate = order.TakeCommissionRate,
                    OrderCommissionInformation = order.GrossSettlementAmountSpecified
                        ? new OrderCommissionInformation { GrossSettlementAmount = order.GrossSettlementAmount }
                        : null
                }
            });
        }
    }
}
