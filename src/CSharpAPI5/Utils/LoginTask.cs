/*
 * Keeps the process-wide login credentials and a shared global-service client, builds login
 * requests from them, and logs each request name to a separate file for each selected date.
 * Login() with no arguments uses the static credential fields and the shared m_globalService,
 * while a call with an explicit username gets a new client of its own. CountRequest and
 * GetRequestsPerSecond share inMinuteCall and lastRequestCall to count requests in one-second
 * windows.
 */
using BetBot.betfair.GlobalService;
using System;
using System.Data.OleDb;
using System.Globalization;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace CSharpAPI5.Utils
{
    public class LoginTask
    {
        /// <summary>
        /// Default credentials: Login uses username, password, productId and softwareId whenever
        /// the matching argument is null.
        /// </summary>
        public static string username;

        public static string password;

        public static int softwareId;

        public static int productId;

        public static DateTime loginDateTime;

        public static DateTime lastKeepAliveLoop;

        /// <summary>
        /// Requests counted in the current one-second window, which began at lastRequestCall.
        /// </summary>
        public static int inMinuteCall;

        public static DateTime lastRequestCall;

        public static BFGlobalService m_globalService;

        private static CultureInfo culture_GB;

        /// <summary>
        /// Runs once, before LoginTask is first used, so frmLogin.webProxy is read only at that
        /// moment and a proxy assigned later does not reach m_globalService.
        /// </summary>
        static LoginTask()
        {
            lastRequestCall = DateTime.Now;
            culture_GB = CultureInfo.GetCultureInfoByIetfLanguageTag("en-GB");
            m_globalService = new BFGlobalService();

            // add proxy support
            if (Utilities.GetProperty("PROXY_SUPPORT") == "1")
            {
                m_globalService.Proxy = frmLogin.webProxy;
            }
        }

        public static void LogRequest(string request)
        {
            // Keeps only the text after the last dot, so "CSharpAPI5.Utils.UpdateBetTask" logs as
            // "UpdateBetTask"; a name with no dot is kept whole.
            var array = request.Split('.');
            // Eight-digit year, month and day stamp of Form1.selected_date, giving each selected
            // date its own dlog file.
            var text = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");

            // Each entry holds the UTC clock and Form1.Now() with up to three fractional digits
            // (FFF drops trailing zeros), then the short request name.
            Utilities.write(Environment.NewLine + DateTime.Now.ToUniversalTime().ToString("HH:mm:ss.FFF", culture_GB) + " " + Form1.Now().ToString("HH:mm:ss.FFF", culture_GB) + " " + array[array.Length - 1], "dlog" + text + ".txt");
        }

        public static int GetRequestsPerSecond()
        {
            // Once a full second has passed since the last counting window began, the rate reads
            // as zero instead of the stale count.
            if (lastRequestCall.Subtract(DateTime.Now) <= (-TimeSpan.FromSeconds(1.0)))
            {
                return 0;
            }
            return inMinuteCall;
        }

        public static void CountRequest()
        {
            // The difference is negative for a past window start, so a value above minus one
            // second means the window is still open; 400 ms later it is -0.4 s and the count
            // grows.
            if (lastRequestCall.Subtract(DateTime.Now) > (-TimeSpan.FromSeconds(1.0)))
            {
                inMinuteCall++;
                return;
            }
            // A second or more has passed, so a new window starts with this request as its first.
            inMinuteCall = 1;
            lastRequestCall = DateTime.Now;
        }

        public static LoginResp Login()
        {
            return Login(null, null, null, null);
        }

        public static LoginResp Login(string a_username, string a_password, int? a_productId, int? a_softwareId)
        {
            LoginReq loginReq = new LoginReq();
            LogRequest("LoginReq");
            // Each null argument falls back to its static field, so Login() sends only the stored
            // values.
            loginReq.username = ((a_username == null) ? username : a_username);
            loginReq.password = ((a_password == null) ? password : a_password);
            loginReq.productId = ((!a_productId.HasValue) ? productId : a_productId.Value);
            loginReq.vendorSoftwareId = ((!a_softwareId.HasValue) ? softwareId : a_softwareId.Value);

            // The ip address is filled only when proxy support is on and a proxy with an address
            // exists; otherwise it is null.
            if (Utilities.GetProperty("PROXY_SUPPORT") == "1")
            {
                if (frmLogin.webProxy == null || frmLogin.webProxy.Address == null)
                {
                    loginReq.ipAddress = null;
                }
                else
                {
                    loginReq.ipAddress = frmLogin.webProxy.Address.ToString();
                }
            }
            else
            {
                loginReq.ipAddress = null;
            }

            // Only the shared-session login (no username passed) stamps Form1.loggedin_time, and
            // only while it still holds default(DateTime).
            if (a_username == null && Form1.loggedin_time == default(DateTime))
            {
                Form1.loggedin_time = Form1.Now();
            }

            if (a_username == null)
            {
                LoginResp resp = m_globalService.login(loginReq);
                return resp;
            }
            else
            {
                // A login for other credentials uses a new client, so the shared client is left
                // alone and this client gets no proxy set here.
                var tmpGlobalService = new BFGlobalService();
                LoginResp resp = tmpGlobalService.login(loginReq);
                return resp;
            }
        }
    }
}
