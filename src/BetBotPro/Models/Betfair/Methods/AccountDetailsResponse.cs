using Newtonsoft.Json;

namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// Account details mapped from camelCase JSON keys. CurrencyCode, LocaleCode, Region and
    /// CountryCode are kept as raw strings and are not checked against any list here. DiscountRate
    /// is nullable, so a missing rate stays null rather than 0. PointsBalance is a plain int, so an
    /// absent key and a real zero balance both read as 0.
    /// </summary>
    public class AccountDetailsResponse
    {
        /// <summary>
        /// The currency code for the account, from within constants.js.
        /// For example, AUD (Australian dollars). GBP (Great British pounds),
        /// INR (Indian rupee), EUR (EURO), SEK (Swedish Krona), USDT (US Dollar),
        /// USDTD (Tether and US-Dollar), BTC (Bitcoin), USDC (US Dollar Coin), and USDCD
        /// </summary>
        [JsonProperty(PropertyName = "currencyCode")]
        public string CurrencyCode { get; set; }


        /// <summary>
        /// First name of the account holder
        /// </summary>
        [JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }


        /// <summary>
        /// Last name of the account holder
        /// </summary>
        [JsonProperty(PropertyName = "lastName")]
        public string LastName { get; set; }


        /// <summary>
        /// Locale of the account, from constants.js.
        /// </summary>
        [JsonProperty(PropertyName = "localeCode")]
        public string LocaleCode { get; set; }


        /// <summary>
        /// Region in which the Australian account holder lives.
        /// NSW. VIC, WA, QLD, SA, TAS, ACT, NT
        /// </summary>
        [JsonProperty(PropertyName = "region")]
        public string Region { get; set; }


        /// <summary>
        /// Timezone of the user account.
        /// This if helpful in order for the user to be able to convert the
        /// Unix EPOCH timestamps from most data returned.
        /// </summary>
        [JsonProperty(PropertyName = "timezone")]
        public string Timezone { get; set; }


        /// <summary>
        /// The user's base discount rate from the exchange.
        /// All stake values listed must have this discount rate applied
        /// when used for order placement
        /// </summary>
        [JsonProperty(PropertyName = "discountRate")]
        public double? DiscountRate { get; set; }


        /// <summary>
        /// Current value of managed service points this user has.
        /// Only required for overseas spread betting
        /// </summary>
        [JsonProperty(PropertyName = "pointsBalance")]
        public int PointsBalance { get; set; }


        /// <summary>
        /// The account holder address country, matching the country codes
        /// specified in constants.js
        /// </summary>
        [JsonProperty(PropertyName = "countryCode")]
        public string CountryCode { get; set; }
    }
}
