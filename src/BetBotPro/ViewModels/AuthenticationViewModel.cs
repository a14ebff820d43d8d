/*
 * Holds one user's login state and signs that user in to one of two betting exchanges, then makes
 * a licence server check before marking the session authenticated. Both Authenticate methods read
 * SecurePassword, which must be set first, log in, and only if the login succeeds ask
 * Lic.ServerLic about a token; IsAuthenticated turns true only when that licence reply passes.
 * NonInteractiveLogin does the Betfair form post and takes the session token from the ssoid
 * cookie. Login and licence failures are shown through the message box service, and each
 * Authenticate method returns its MethodResult either way.
 */
using BetBotPro.Helpers;
using GBE_Data;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Licence;
using BetBotPro.Views;
using NLog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace BetBotPro.ViewModels
{
    public class AuthenticationViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Created in the constructor as a MsgBoxService, so every notification here is a dialog
        /// owned by the main window.
        /// </summary>
        private IMsgBoxService _messageService;
        private bool _IsAuthenticated;
        private Models.User _currentUser;

        /// <summary>
        /// Only this class can read the password; both Authenticate methods refuse to log in while
        /// it is null or has length zero.
        /// </summary>
        public System.Security.SecureString SecurePassword { private get; set; }
        public AuthenticationViewModel(string un)
        {
            _messageService = new MsgBoxService();
            
            // Only the user name is known at construction; the password arrives later through
            // SecurePassword.
            CurrentUser = new Models.User { UserName = un };
        }

        /// <summary>
        /// IsAuthenticated flag
        /// </summary>
        public bool IsAuthenticated
        {
            get { return _IsAuthenticated; }
            set
            {
                // Setting the same value again raises no change notifications.
                if (value != _IsAuthenticated)
                {
                    _IsAuthenticated = value;
                    OnPropertyChanged("IsAuthenticated");
                    // IsNotAuthenticated is computed from IsAuthenticated and has no setter, so it
                    // has to be raised here for bindings to see it change.
                    OnPropertyChanged("IsNotAuthenticated");
                }
            }
        }


        public bool IsNotAuthenticated { get { return !IsAuthenticated; } }

        /// <summary>
        /// Takes an object and ignores it, the shape of a command can-execute check; the answer
        /// simply follows IsAuthenticated.
        /// </summary>
        public bool CanDoAuthenticated(object ignore)
        {
            return IsAuthenticated;
        }

        

        /// <summary>
        /// The current user
        /// </summary>
        public Models.User CurrentUser
        {
            get { return _currentUser; }
            set
            {
                if (value != _currentUser)
                {
                    _currentUser = value;
                    OnPropertyChanged("CurrentUser");
                }
            }
        }

        /// <summary>
        /// Betdaq path: the login call itself is synchronous and only the licence request is
        /// awaited. With an empty password it shows a notification and returns a fresh MethodResult
        /// without touching IsAuthenticated.
        /// </summary>
        public async Task<MethodResult> AuthenticateBetdaq(string endPoint)
        {
            var result = new MethodResult();
            if (SecurePassword == null || SecurePassword.Length == 0)
            {
                _messageService.ShowNotification("Password is empty, please enter your password", "Password Error");
            }
            else
            {
                // result is replaced here, so the caller gets the login outcome; the licence
                // outcome only affects IsAuthenticated and the message shown.
                result = CurrentUser.BetdaqLogin(CurrentUser.UserName, SecurePassword, endPoint);

                if (result.Success)
                {

                    // Validate Licence

                    byte[] salt_array = Encoding.ASCII.GetBytes("<licence-salt>");

                    // PBKDF2 over the user name with a fixed ASCII salt and the class's default
                    // iteration count and hash, so a given user name always yields the same token
                    // and the password plays no part.
                    var pbkdf2_func = new Rfc2898DeriveBytes(CurrentUser.UserName, salt_array);

                    // 20 bytes base64-encode to a 28-character token ending in one '=' pad.
                    byte[] hashed_bytes = pbkdf2_func.GetBytes(20);

                    string token = Convert.ToBase64String(hashed_bytes);

                    var valid_lic = await Lic.ServerLic(token);

                    // A non-empty Lic field is the only pass condition here; unlike the Betfair
                    // path, an UNACTIVATED reply does not let the user in.
                    if (!string.IsNullOrEmpty(valid_lic.Lic))
                    {
                        IsAuthenticated = result.Success;
                    }
                    else
                    {
                        string msg = valid_lic.Message;

                        // A login error message, when present, replaces the licence message as the
                        // dialog body, while the licence message stays as the title.
                        if (result.ErrorMessage != null)
                        {
                            msg = result.ErrorMessage;
                        }

                        _messageService.ShowNotification(msg, valid_lic.Message);
                    }
                }
                else
                {
                    _messageService.ShowNotification(result.ErrorMessage, "Login Error");
                }
            }

            return result;
        }

        /// <summary>
        /// Betfair path: the session token from NonInteractiveLogin authorises an account API
        /// client, and that client's vendor client id is sent as the licence token.
        /// </summary>
        public async Task<MethodResult> AuthenticateBetfair(string appKey, string endPoint)
        {
            var result = new MethodResult();
            if (SecurePassword == null || SecurePassword.Length == 0)
            {
                _messageService.ShowNotification("Password is empty, please enter your password", "Password Error");
            }
            else
            {
                result = await NonInteractiveLogin(CurrentUser.UserName, SecurePassword, endPoint);
                if (result.Success)
                {
                    // The password is stored on the user only after the login has succeeded, and
                    // before the licence check.
                    CurrentUser.PW = SecurePassword;

                    // Verify VendorSoftwareId
                    string host = "https://api.betfair.com/exchange/account";

                    IClient client = new JsonRpcClient(host, null, result.Token);

                    var valid_lic = await Lic.ServerLic(client.getVendorClientId());

                    // Passes when a licence is returned or the reply says UNACTIVATED; in either
                    // case a non-empty Token is used to activate the application subscription
                    // before the user is marked authenticated.
                    if ((!string.IsNullOrEmpty(valid_lic.Lic)) || (valid_lic.Message == "UNACTIVATED"))
                    {
                        if (!string.IsNullOrEmpty(valid_lic.Token))
                        {
                            client.activateApplicationSubscription(valid_lic.Token);
                        }

                        IsAuthenticated = result.Success;
                    }
                    else
                    {
                        string msg = valid_lic.Message;

                        if (result.ErrorMessage != null)
                        {
                            msg = result.ErrorMessage;
                        }

                        _messageService.ShowNotification(msg, valid_lic.Message);
                    }
                }
                else
                {
                    _messageService.ShowNotification(result.ErrorMessage, "Login Error");
                }
            }

            return result;
        }

        /// <summary>
        /// Posts the user name and the password, converted to plain text, as a form to the regional
        /// SSO login URL, and treats an ssoid cookie in the response as proof of login. Any
        /// exception is logged and turned into a failed result carrying the exception's message.
        /// The SecurePassword parameter shadows the property of the same name.
        /// </summary>
        public async Task<MethodResult> NonInteractiveLogin(string username, System.Security.SecureString SecurePassword, string endPoint)
        {
            var result = new MethodResult();

            try
            {
                string productURL = "https://identitysso.betfair.com/api/login?login=true&redirectMethod=POST&product=home.betfair.int&url=https://www.betfair.com/";

                // Exact, case-sensitive match; null or any other value keeps the .com login URL.
                if (endPoint == "Betfair.it")
                {
                    productURL = "https://identitysso.betfair.it/api/login?login=true&redirectMethod=POST&product=home.betfair.int&url=https://www.betfair.com/";
                }
                else if (endPoint == "Betfair.es")
                {
                    productURL = "https://identitysso.betfair.es/api/login?login=true&redirectMethod=POST&product=home.betfair.int&url=https://www.betfair.com/";
                }
                else if (endPoint == "Betfair.ro")
                {
                    productURL = "https://identitysso.betfair.ro/api/login?login=true&redirectMethod=POST&product=home.betfair.int&url=https://www.betfair.com/";
                }
                else if (endPoint == "Betfair.se")
                {
                    productURL = "https://identitysso.betfair.se/api/login?login=true&redirectMethod=POST&product=home.betfair.int&url=https://www.betfair.com/";
                }

                const string TestSwitch_LocalAppContextSwitch = "TestSwitch.LocalAppContext.DisableCaching";
                const string LocalDontEnableSchUseStrongCrypto = "Switch.System.Net.DontEnableSchUseStrongCrypto";
                // AppContext switches are process-wide. Turning off LocalAppContext caching lets
                // the framework read the next switch even if it was read before, and setting
                // DontEnableSchUseStrongCrypto to false keeps strong cryptography enabled for TLS.
                AppContext.SetSwitch(TestSwitch_LocalAppContextSwitch, true);
                AppContext.SetSwitch(LocalDontEnableSchUseStrongCrypto, false);

                // ServicePointManager settings are global, so they apply to every later HTTP
                // connection in the process, not just this login.
                System.Net.ServicePointManager.DefaultConnectionLimit = 10;
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.UseNagleAlgorithm = false;
                // Value is in milliseconds, so idle connections are dropped after 40 seconds.
                System.Net.ServicePointManager.MaxServicePointIdleTime = 40000;

                string resource = productURL;
                // A null user name, or a password that converts to null, is posted as an empty
                // field instead of failing.
                var loginForm = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("username", username ?? string.Empty),
                    new KeyValuePair<string, string>("password", SecureStringHelpers.ConvertToUnsecureString(SecurePassword) ?? string.Empty)
                });
                // A new handler and client are created on each call and disposed by the using
                // block; redirects after the POST are followed automatically.
                var handler = new HttpClientHandler
                {
                    UseDefaultCredentials = true,
                    UseProxy = false,
                    AllowAutoRedirect = true,
                    AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                };
                using (var client = new HttpClient(handler))
                {
                    // When the ten-second timeout is hit, the call throws, and the catch below
                    // turns that into a failed result.
                    client.Timeout = TimeSpan.FromSeconds(10);
                    client.BaseAddress = new Uri(resource);
                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/36.0.1985.143 Safari/537.36");
                    client.DefaultRequestHeaders.Add("Accept", "*/*");
                    client.DefaultRequestHeaders.Add("Host", "api.betfair.com");
                    client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip,deflate,sdch");
                    client.DefaultRequestHeaders.Add("Accept-Charset", "ISO-8859-1,utf-8");
                    client.DefaultRequestHeaders.Connection.Add("Keep-Alive");
                    var response = await client.PostAsync(resource, loginForm);

                    if (response.Headers.TryGetValues("Set-Cookie", out var cookies))
                    {
                        foreach (var cookie in cookies)
                        {
                            if (cookie.Contains("ssoid="))
                            {
                                // Keeps the text between "ssoid=" and the next ';'. For example,
                                // "ssoid=abc123; Path=/" gives "abc123". Only the first cookie
                                // that contains ssoid= is read.
                                result.Token = cookie.Split(new string[] { "ssoid=" }, System.StringSplitOptions.None)[1].Split(';')[0];
                                break;
                            }
                        }
                    }
                    // A missing ssoid cookie and an empty ssoid value both count as a failed
                    // login.
                    if (string.IsNullOrEmpty(result.Token))
                    {
                        result.Success = false;
                        result.ErrorMessage = @"Please Ensure Username & Password are Correct.";
                        return result;
                    }
                    else
                    {
                        result.Success = true;
                    }
                }
            }
            catch (Exception exc)
            {
                NLog.Log(LogLevel.Error, exc, "Logs");
                result.Success = false;
                result.ErrorMessage = exc.Message;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Only clears the flag; CurrentUser, its stored password and SecurePassword stay set.
        /// </summary>
        public void LogOff()
        {
            IsAuthenticated = false;
        }
    }
}
