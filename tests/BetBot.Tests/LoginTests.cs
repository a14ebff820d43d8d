/*
 * Drives frmLogin as a user would, with the licence client refusing every request. The first test
 * only shows the form and pumps messages so its start-up work runs before the checks. The second
 * answers the login's account balance call from a one-shot HttpListener on a free loopback port.
 * It then calls the private click handler by reflection and lets a timer close the dialog the
 * failed login opens. User settings are reloaded afterwards so the changed exchange URLs do not
 * carry into other tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using BetBot.Licensing;
using CSharpAPI5;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The login dialog and its registration panel, with the licence client that always refuses.
    /// </summary>
    [Collection("WinForms")]
    public class LoginTests
    {
        /// <summary>
        /// Shares the lookup in RegistrationPanelTests: a search of the whole control tree that
        /// fails unless exactly one control has the name.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control => RegistrationPanelTests.Find<T>(parent, name);

        [Fact]
        public void ARefusedLicenceKeepsTheLoginButtonDisabled()
        {
            Settings1.Default.ENABLE_ACTIVATION = "1";
            using (var login = new frmLogin())
            {
                bool raised = false;
                login.RegistrationPanel.StatusEventChanged += (o, e) => raised = true;
                login.Show();
                // Lets the messages queued by Show, such as the Shown event, be handled before
                // anything is checked.
                Application.DoEvents();

                Assert.Equal(StatusEnum.EXPIRED, login.RegistrationStatus);
                Assert.False(raised);
                Assert.False(RegistrationPanel.isActivated);
                Assert.NotNull(login.SelectedInstance);
                Assert.False(Find<Button>(login, "btnLogin").Enabled);
                Assert.Equal(Lic.Refusal, Find<Label>(login, "labelLicMessage").Text);
            }
        }

        [Fact]
        public void ABetdaqLoginStopsAtTheRefusedServerLicence()
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped at
            // once and only its number is kept for the HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            string request = null;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // Answers exactly one request on a worker thread: keeps its body for the
                // assertions and replies with a successful GetAccountBalancesResponse.
                Task.Run(() =>
                {
                    var context = listener.GetContext();
                    request = new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] reply = Encoding.UTF8.GetBytes(
                        "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                        "<GetAccountBalancesResponse xmlns=\"http://www.GlobalBettingExchange.com/ExternalAPI/\">" +
                        "<GetAccountBalancesResult Timestamp=\"2024-05-01T12:00:05Z\" Currency=\"EUR\" AvailableFunds=\"80\" Balance=\"100\" Credit=\"0\" Exposure=\"20\">" +
                        "<ReturnStatus Code=\"0\" Description=\"Success\" /></GetAccountBalancesResult></GetAccountBalancesResponse></soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });
                Settings1.Default.EXCHANGE = "BETDAQ";
                Settings1.Default.BETDAQ_BASEURL_COM = url;
                Settings1.Default.BETDAQ_SECUREURL = "Secure/SecureService.asmx";
                // Cleared so the check below can show the failed login never set a currency; the
                // working directory is kept for the same kind of check.
                Form1.currency = null;
                string directory = Form1.cur_directory;
                try
                {
                    using (var login = new frmLogin())
                    {
                        login.Show();
                        Find<TextBox>(login, "login_username").Text = "punter";
                        Find<TextBox>(login, "txtPassword").Text = "secret";
                        string box = null;
                        // A WinForms timer ticks on the UI thread, and the dialog's own message
                        // loop keeps it ticking while the click handler waits. Each tick closes
                        // the first open form other than the login and keeps its title; without
                        // this the handler would wait on the dialog for ever.
                        var closer = new Timer { Interval = 100 };
                        closer.Tick += (s, e) =>
                        {
                            var shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != login);
                            if (shown == null) return;
                            box = shown.Text;
                            shown.Close();
                        };
                        closer.Start();

                        // btnLogin_Click is private, so it is found by reflection; Invoke runs it
                        // to completion on this thread.
                        typeof(frmLogin).GetMethod("btnLogin_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(login, new object[] { login, EventArgs.Empty });
                        closer.Stop();

                        // The balance request carried the user name and the error dialog was
                        // shown. The form stays open with its button enabled for another try.
                        Assert.Contains("username=\"punter\"", request);
                        Assert.Equal("Login Error", box);
                        Assert.Equal(BetBot.betfair.GlobalService.LoginErrorEnum.OK, Form1.loginStatus);
                        Assert.Null(Form1.currency);
                        Assert.Equal(directory, Form1.cur_directory);
                        Assert.True(login.Visible);
                        Assert.True(Find<Button>(login, "btnLogin").Enabled);
                    }
                }
                finally
                {
                    // Reload drops the in-memory setting changes made above and reads the saved
                    // values again.
                    Settings1.Default.Reload();
                }
            }
        }
    }
}
