/*
 * Plain data classes that carry orders, order placements and account balances through the program.
 * They mirror the ExternalAPI's SOAP types but have no XML attributes.
 */
using System;

namespace GBE_Data.DataObjects
{
    /// <summary>
    /// An order on the exchange. Polarity is a PolarityId value (2 = lay). SequenceNumber
    /// orders the changes, so the largest one seen is where the next poll starts.
    /// </summary>
    public class Bet
    {
        public long OrderId { get; set; }
        public long MarketId { get; set; }
        public long SelectionId { get; set; }
        public long SequenceNumber { get; set; }
        public byte Polarity { get; set; }
        public OrderStatus Status { get; set; }
        public decimal RequestedPrice { get; set; }
        public decimal MatchedPrice { get; set; }
        public decimal MatchedStake { get; set; }
        public decimal UnmatchedStake { get; set; }
        public DateTime IssuedAt { get; set; }
        public OrderDetails OrderDetails { get; set; }
    }

    /// <summary>OrderCommissionInformation is null until the order is settled.</summary>
    public class OrderDetails
    {
        public decimal MatchedPrice { get; set; }
        public decimal MatchedStake { get; set; }
        public decimal TakeCommissionRate { get; set; }
        public OrderCommissionInformation OrderCommissionInformation { get; set; }
    }

    public class OrderCommissionInformation
    {
        public decimal GrossSettlementAmount { get; set; }
    }

    /// <summary>
    /// Numbered from 1, so the default 0 of an unset field matches no status.
    /// </summary>
    public enum OrderStatus
    {
        Unmatched = 1,
        Matched = 2,
        Cancelled = 3,
        Settled = 4,
        Void = 5,
        Suspended = 6
    }

    /// <summary>
    /// Backed by byte, so a value casts straight into the byte Polarity fields of Bet,
    /// BetdaqBetToPlace and PlaceOrderItem. Yes backs the selection and No lays it.
    /// </summary>
    public enum PolarityId : byte
    {
        Yes = 1,
        No = 2
    }

    /// <summary>One order for SecureServiceAgent.PlaceOrdersNoReceipt.</summary>
    public class BetdaqBetToPlace
    {
        public long SelectionId { get; set; }
        public byte Polarity { get; set; }
        public decimal Stake { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Both are short, the same type as SelectionItem.ResetCount and
        /// MarketItem.WithdrawalSeqNo, so those values pass across without a cast.
        /// </summary>
        public short ExpectedSelectionResetCount { get; set; }
        public short ExpectedWithdrawalSequenceNumber { get; set; }
    }

    /// <summary>
    /// Same five values as GetAccountBalancesResponse, without its status and timestamp.
    /// </summary>
    public class AccountBalances
    {
        public string Currency { get; set; }
        public decimal AvailableFunds { get; set; }
        public decimal Balance { get; set; }
        public decimal Credit { get; set; }
        public decimal Exposure { get; set; }
    }
}
