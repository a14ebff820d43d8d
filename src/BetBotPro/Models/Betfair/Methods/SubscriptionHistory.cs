using Newtonsoft.Json;

namespace BetBotPro.Models.Betfair.Methods
{

    /// <summary>
    /// Record of one past subscription, mapped from camelCase JSON keys. All five timestamps are
    /// non-nullable DateTime. An absent key leaves DateTime.MinValue, so readers have to treat
    /// MinValue as not set. An explicit JSON null for any of them fails to deserialise.
    /// </summary>
    public class SubscriptionHistory
    {
        /// <summary>
        /// Subscription token no longer in use
        /// </summary>
        [JsonProperty(PropertyName = "subscriptionToken")]
        public string SubscriptionToken { get; set; }

        /// <summary>
        /// Timestamp at which the subscription expires
        /// </summary>
        [JsonProperty(PropertyName = "expiryDateTime")]
        public System.DateTime ExpiryDateTime { get; set; }

        /// <summary>
        /// Timestamp at which this subscription actually expired
        /// </summary>
        [JsonProperty(PropertyName = "expiredDateTime")]
        public System.DateTime ExpiredDateTime { get; set; }

        /// <summary>
        /// Timestamp at which this subscription was created
        /// </summary>
        [JsonProperty(PropertyName = "createdDateTime")]
        public System.DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// Timestamp at which this subscription becomes active, i.e. when
        /// the first attempt is made to use the subscription within the service
        /// </summary>
        [JsonProperty(PropertyName = "activationDateTime")]
        public System.DateTime ActivationDateTime { get; set; }

        /// <summary>
        /// Timestamp of when the subscription was cancelled
        /// </summary>
        [JsonProperty(PropertyName = "cancellationDateTime")]
        public System.DateTime CancellationDateTime { get; set; }

        /// <summary>
        /// Status of the subscription, as subscriptions may be cancelled/expired
        /// </summary>
        [JsonProperty(PropertyName = "subscriptionStatus")]
        public SubscriptionStatus SubscriptionStatus { get; set; }

        /// <summary>
        /// Client reference of the subscription when created
        /// </summary>
        [JsonProperty(PropertyName = "clientReference")]
        public string ClientReference { get; set; }
    }

}
