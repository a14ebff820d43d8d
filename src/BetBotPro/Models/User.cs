/*
 * Holds one login's session state: credentials, a token whose change restamps LastKeepAlive, and
 * account funds and details that feed TotalBalance and MinBetSize. It also holds the two service
 * agents that BetdaqLogin builds and then tests with one balance call. Nothing here fetches funds
 * or details, so those views read only what callers assign.
 */
using BetBotPro.Helpers;
using BetBotPro.Models.Betfair.Methods;
using GBE_Data;
using System;
using System.Security;

namespace BetBotPro.Models
{
    public class User
    {
        public string AppKeyLive
        {
            get
            {
                return appKeyLive;
            }
        }

        public string AppKeyDelay
        {
            get
            {
                return appKeyDelay;
            }
        }

        /// <summary>
        /// False returns the delayed key and true the live key. Both come from private fields that
        /// nothing here changes.
        /// </summary>
        public string AppKeyToggle(bool needLiveKey)
        {
            
            return needLiveKey == false ? AppKeyDelay : AppKeyLive;
        }

        public string UserName { get; set; }
        public SecureString PW { get; set; }
        
        private string _token;
        public string Token {
            get
            {
                return _token;
            }

            // Only a different token restamps LastKeepAlive with UtcNow; reassigning the same
            // token keeps the old time. The setter is private, so this is the only path that moves
            // it, and it reads default(DateTime) before any token is set.
            set
            {
                if( _token != value)
                {
                    _token = value;
                    this.LastKeepAlive = DateTime.UtcNow;
                }
            }
        }

        public DateTime LastKeepAlive { get; private set; }

        public AccountFundsResponse AccFundsUK { get; set; }
        public AccountFundsResponse AccFundsAUS { get; set; }
        public AccountDetailsResponse AccDetails { get; set; }


        /// <summary>
        /// Adds the available-to-bet amount of each wallet that is present and has a value; a
        /// missing wallet or null amount adds 0. Example: 10.5 in one wallet and null in the other
        /// gives 10.5.
        /// </summary>
        public double TotalBalance
        {
            get
            {
                double result = 0;

                if (AccFundsUK != null)
                {
                    if (AccFundsUK.AvailableToBetBalance.HasValue)
                        result += AccFundsUK.AvailableToBetBalance.Value;
                }

                if (AccFundsAUS != null)
                {
                    if (AccFundsAUS.AvailableToBetBalance.HasValue)
                        result += AccFundsAUS.AvailableToBetBalance.Value;
                }

                return result;
            }
        }

        public double MinBetSize
        {
            get
            {

                // Without account details the result is 2. With details it follows the currency
                // table below, and any unlisted code falls back to 1.
                if (this.AccDetails == null)
                    return 2;

                switch (this.AccDetails.CurrencyCode)
                {
                    case "GBP":
                        return 1;
                    case "EUR":
                        return 1;
                    case "USD":
                        return 1;
                    case "HKD":
                        return 10;
                    case "AUD":
                        return 1;
                    case "CAD":
                        return 2;
                    case "DKK":
                        return 15;
                    case "NOK":
                        return 10;
                    case "SEK":
                        return 15;
                    case "SGD":
                        return 2;
                    case "BRL":
                        return 5;
                    case "RON":
                        return 5;
                    case "MXN":
                        return 30;
                    case "PEN":
                        return 5;
                    case "HUF":
                        return 400;
                    default:
                        return 1;
                }
            }
        }

        public SecureServiceAgent SecureAgent { get; set; }
        public ReadonlyServiceAgent ReadonlyAgent { get; set; }

        public MethodResult BetdaqLogin(string username, SecureString SecurePassword, string endPoint)
        {
            string baseURL = "https://gbextrader.betdaq.com/v2.0/";
            // Only the exact string "Betdaq.co.uk" selects that host, and an endpoint setting
            // holding an address is used as it stands. Any other value, including null, keeps the
            // .com host.
            if (endPoint == "Betdaq.co.uk")
            {
                baseURL = "https://gbextrader.betdaq.co.uk/v2.0/";
            }
            else if (Uri.IsWellFormedUriString(endPoint, UriKind.Absolute))
            {
                baseURL = endPoint;
            }
            string suffixSecureService = "Secure/SecureService.asmx";
            string suffixReadOnlyService = "ReadOnlyService.asmx";

            // Each suffix is appended with no separator, so a custom endpoint needs a trailing '/'
            // like the built-in hosts. The secure agent receives the password as a plain string,
            // while the read-only agent gets only the user name.
            this.SecureAgent = new SecureServiceAgent(baseURL + suffixSecureService, username, SecureStringHelpers.ConvertToUnsecureString(SecurePassword));
            this.ReadonlyAgent = new ReadonlyServiceAgent(baseURL + suffixReadOnlyService, username);

            var methodResult = new MethodResult();

            // Success means only that GetAccountBalances returned without throwing; its result is
            // discarded. Both agents stay assigned even when the call fails.
            try
            {
                this.SecureAgent.GetAccountBalances();
                methodResult.Success = true;
            }
            catch (Exception ex)
            {
                methodResult.Success = false;
                // Only the exception message is kept; the exception type and stack trace are
                // dropped.
                methodResult.ErrorMessage = ex.Message;
            }



            return methodResult;
        }

        /// <summary>
        /// Both keys hold the same literal and are exposed read-only through AppKeyLive and
        /// AppKeyDelay.
        /// </summary>
        private string appKeyLive = "YOUR_APP_KEY";
        private string appKeyDelay = "YOUR_APP_KEY";
    }
}
