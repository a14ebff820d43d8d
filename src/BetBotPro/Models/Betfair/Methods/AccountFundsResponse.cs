using Newtonsoft.Json;

namespace BetBotPro.Models.Betfair.Methods
{

    /// <summary>
    /// Funds snapshot mapped from camelCase JSON keys. Every field is nullable, so a key missing
    /// from the response reads as null and stays distinct from a real zero. An
    /// AvailableToBetBalance of 0 means no further betting without a deposit or settlement.
    /// PointsBalance is int? here but a plain int in AccountDetailsResponse.
    /// </summary>
    public class AccountFundsResponse
    {
        /// <summary>
        /// The amount of the account funds available to bet with.
        /// A positive value means the account has money which can be
        /// used for betting. A zero value means no further betting is possible
        /// without a deposit, or settlement of running bets.
        /// </summary>
        [JsonProperty(PropertyName = "availableToBetBalance")]
        public double? AvailableToBetBalance { get; set; }


        /// <summary>
        /// The amount of funds that is exposed in active bets on the exchange,
        /// where the exposure should be stated in positive terms.
        /// This is usually the liability on lay bets or the stake on back bets,
        /// but may differ when the current price point is beyond the discount
        /// rate boundary.
        /// </summary>
        [JsonProperty(PropertyName = "exposure")]
        public double? Exposure { get; set; }

        /// <summary>
        /// The total commission the user has paid this month,
        /// which will not be reflected in the available to bet balance.
        /// </summary>
        [JsonProperty(PropertyName = "retainedCommission")]
        public double? RetainedCommission { get; set; }

        /// <summary>
        /// The fixed total value of credit that has been allocated to cover liabilities,
        /// where liability is stated in positive monetary terms.
        /// </summary>
        [JsonProperty(PropertyName = "exposureLimit")]
        public double? ExposureLimit { get; set; }

        /// <summary>
        /// The base discount rate of the account.
        /// </summary>
        [JsonProperty(PropertyName = "discountRate")]
        public double? DiscountRate { get; set; }

        /// <summary>
        /// The current number of managed service points the account has.
        /// </summary>
        [JsonProperty(PropertyName = "pointsBalance")]
        public int? PointsBalance { get; set; }
    }
}
