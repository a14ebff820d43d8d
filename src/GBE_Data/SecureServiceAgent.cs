using System;
using System.Collections.Generic;
using System.Linq;
using GBE_Data.DataObjectConverters;
using GBE_Data.DataObjects;
using GBE_Data.GBE_API;

namespace GBE_Data
{
    /// <summary>
    /// The account and order calls through SecureService at the given URL, signed in with the
    /// username and password. TimeStamp is the exchange's time on the last reply. A reply whose
    /// ReturnStatus code is not 0 throws an exception with the status description as its message.
    /// </summary>
    public class SecureServiceAgent
    {
        private readonly SecureService service = new SecureService();

        public SecureServiceAgent(string url, string user, string password)
        {
            service.Url = url;
            service.ExternalApiHeaderValue = new ExternalApiHeader { version = 2, username = user, password = password, languageCode = "en" };
        }

        public DateTime TimeStamp { get; private set; }

        public AccountBalances GetAccountBalances()
        {
            GetAccountBalancesResponse response = Checked(service.GetAccountBalances(new GetAccountBalancesRequest()));
            return new AccountBalances
            {
                Currency = response.Currency,
                AvailableFunds = response.AvailableFunds,
                Balance = response.Balance,
                Credit = response.Credit,
                Exposure = response.Exposure
            };
        }

        /// <summary>The current orders (null when there are none), and the sequence number that later polls start from.</summary>
        public Bet[] ListBootstrapOrders(out long maxSequenceNo)
        {
            ListBootstrapOrdersResponse response = Checked(service.ListBootstrapOrders(new ListBootstrapOrdersRequest()));
            maxSequenceNo = response.MaximumSequenceNumber;
            return OrderConverter.ToBets(response.Orders);
        }

        /// <summary>The orders changed after the given sequence number, or null when none changed.</summary>
        public Bet[] ListOrdersChangedSince(long sequenceNo)
        {
            return OrderConverter.ToBets(Checked(service.ListOrdersChangedSince(
                new ListOrdersChangedSinceRequest { SequenceNumber = sequenceNo })).Orders);
        }

        /// <summary>Places the bets and returns their order handles, in the order of the bets.</summary>
        public long[] PlaceOrdersNoReceipt(List<BetdaqBetToPlace> bets, bool partialFill)
        {
            PlaceOrdersNoReceiptRequest request = new PlaceOrdersNoReceiptRequest
            {
                PartialFill = partialFill,
                Orders = bets.Select(bet => new PlaceOrderItem
                {
                    SelectionId = bet.SelectionId,
                    Polarity = bet.Polarity,
                    Stake = bet.Stake,
                    Price = bet.Price,
                    ExpectedSelectionResetCount = bet.ExpectedSelectionResetCount,
                    ExpectedWithdrawalSequenceNumber = bet.ExpectedWithdrawalSequenceNumber
                }).ToArray()
            };
            return Checked(service.PlaceOrdersNoReceipt(request)).OrderHandles;
        }

        private T Checked<T>(T response) where T : BaseResponse
        {
            TimeStamp = response.Timestamp;
            response.ThrowIfError();
            return response;
        }
    }
}
