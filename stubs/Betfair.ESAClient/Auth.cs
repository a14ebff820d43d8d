// Stand-in for Betfair's exchange stream client (stubs/, see README.md): the app key and session
// token the stream authenticates with, written from the BetBotPro callers.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Betfair.ESAClient.Auth
{
    public class AppKeyAndSessionProvider
    {
        private readonly string userName;
        private readonly SecureString password;
        private string session;

        /// <summary>
        /// Logs in with the user name and password (POST https://{ssoHost}/api/login) when the
        /// client first asks for the session.
        /// </summary>
        public AppKeyAndSessionProvider(string ssoHost, string appkey, string user, SecureString pw)
        {
            SsoHost = ssoHost;
            AppKey = appkey;
            userName = user;
            password = pw;
        }

        /// <summary>
        /// Reuses a session token (SSOID) from an earlier login.
        /// </summary>
        public AppKeyAndSessionProvider(string ssoid, string ssoHost, string appkey)
        {
            session = ssoid;
            SsoHost = ssoHost;
            AppKey = appkey;
        }

        internal string SsoHost { get; }
        internal string AppKey { get; }

        internal string GetOrCreateSession()
        {
            if (session == null)
                session = Login();
            return session;
        }

        private string Login()
        {
            var request = (HttpWebRequest)WebRequest.Create("https://" + SsoHost + "/api/login");
            request.Method = "POST";
            request.Accept = "application/json";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Headers.Add("X-Application", AppKey);
            byte[] body = Encoding.UTF8.GetBytes("username=" + Uri.EscapeDataString(userName)
                + "&password=" + Uri.EscapeDataString(new NetworkCredential("", password).Password));
            using (Stream stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                JObject reply = JObject.Parse(reader.ReadToEnd());
                if ((string)reply["status"] != "SUCCESS")
                    throw new InvalidOperationException("Login failed: " + reply["error"]);
                return (string)reply["token"];
            }
        }
    }
}
