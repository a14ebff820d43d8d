/*
 * Drives a licence registration panel: it checks the stored licence, shows its status and sends
 * email or token requests through the Lic helper. CheckLic runs on construction and on each
 * ShowRegistration call. It fills the inputs when a licence exists, raises StatusEventChanged, and
 * measures expiry against a network time fetched over NTP. The button handlers check their input,
 * await one Lic call and put the returned text in labelLicMessage. Registering a token re-runs
 * CheckLic so the panel reflects the new licence.
 */
using BetBot.Licensing;
using CSharpAPI5.Utils;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace BetBot
{
    public partial class RegistrationPanel : UserControl
    {
        public static CultureInfo culture_GB = CultureInfo.GetCultureInfoByIetfLanguageTag("en-GB");
        /// <summary>
        /// Network UTC time, fetched at most once per panel instance; later CheckLic calls reuse
        /// it, so the countdown is measured from the first successful fetch.
        /// </summary>
        private DateTime? utcNow;

        /// <summary>
        /// Static, so it is shared by every panel; CheckLic clears it first and sets it only when a
        /// stored licence is found.
        /// </summary>
        public static bool isActivated;
        public static int trialDaysRemaining;

        public event StatusEventHandler StatusEventChanged;

        public bool DesignMode
        {
            get
            {
                // Returns true only when the hosting process is named devenv, so the answer
                // depends on the process rather than on the control's site.
                return Process.GetCurrentProcess().ProcessName == "devenv";
            }
        }

        public RegistrationPanel()
        {
            try
            {
                InitializeComponent();
                this.labelLicMessage.Text = "";
                // Attaching an empty handler makes the event non-null before CheckLic runs, so its
                // null check passes.
                this.StatusEventChanged += RegistrationPanel_StatusEventChanged;

                try
                {
                    CheckLic();

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // A synchronous failure of the licence check ends the whole process with exit
                    // code 0 after the message is shown.
                    Environment.Exit(0);
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.StackTrace, ex.Message); CSharpAPI5.Utils.Utilities.Exc(ex); }
        }

        public string Title { get; set; }


        void RegistrationPanel_StatusEventChanged(object o, StatusEventArgs e)
        {

        }

        public void ShowRegistration()
        {
            try
            {
                // Title must be set before this call, or the group box caption becomes null.
                this.groupBox_registration.Text = Title;
                try
                {
                    CheckLic();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    Environment.Exit(0);
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.StackTrace, ex.Message); CSharpAPI5.Utils.Utilities.Exc(ex); }
        }

        private void button_register_Click(object sender, EventArgs e)
        {
            // Opens the settings URL through the shell's default handler.
            Process.Start(Settings1.Default.REGISTER_URL);
        }

        private void button_enterkey_Click(object sender, EventArgs e)
        {
            FormActivation regform = new FormActivation();
            regform.RegistrationPanel = this;
            // Modal, so control returns only after the activation form closes; the form is given
            // this panel as a back-reference.
            regform.ShowDialog(this);
        }

        public bool ShowDeactivate { get; set; }

        public DateTime? GetUpdatesExpires { get; private set; }

        private async void CheckLic()
        {
            try
            {
                isActivated = false;
                // The Lic and Message outcomes are checked independently: a licence can fill the
                // fields and still have its Message shown instead of the expiry countdown.
                ValidLic val = Lic.ValidLic();
                if (!string.IsNullOrEmpty(val.Lic))
                {
                    textBoxEmailAddress.Text = Lic.LicenceEmail;
                    textBoxLicenceToken.Text = Lic.LicenceToken;
                    isActivated = true;
                    if (this.StatusEventChanged != null)
                        this.StatusEventChanged(this, new StatusEventArgs(StatusEnum.ACTIVE_FULL));
                }
                if (string.IsNullOrEmpty(val.Message))
                {
                    if (this.utcNow == null)
                    {
                        // Three attempts in total with 4-second sleeps between them, run on the
                        // calling thread. If all three fail, throw rethrows to the outer catch and
                        // the label keeps its previous text.
                        int retries = 3;
                        while (true)
                        {
                            try
                            {
                                this.utcNow = RegistrationPanel.GetNetworkTime();
                                break;
                            }
                            catch
                            {
                                if (--retries <= 0)
                                {
                                    throw;
                                }
                                Thread.Sleep(4000);
                            }
                        }
                    }

                    // Expiry is compared in UTC with the network time, not the local clock, so
                    // changing the PC clock does not affect the result.
                    if (val.Expiry < this.utcNow.Value)
                    {
                        this.labelLicMessage.Text = "Licence expired.";
                    }
                    else
                    {
                        TimeSpan Expiry = val.Expiry - this.utcNow.Value;
                        // Seconds are dropped. For example, an expiry 2 days 5 hours 30 minutes 40
                        // seconds ahead shows "2 days, 5 hours, 30 minutes".
                        string str1 = $"{Expiry.Days} days, {Expiry.Hours} hours, {Expiry.Minutes} minutes";
                        this.labelLicMessage.Text = "Licence expires in " + str1 + ".";
                    }
                }
                else
                    this.labelLicMessage.Text = val.Message ?? "" ;

            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        private async void buttonResendToken_Click(object sender, EventArgs e)
        {
            try
            {
                // The empty check runs on the raw text, so whitespace-only input passes it and is
                // then trimmed to empty for IsValidEmail to judge.
                if (string.IsNullOrEmpty(textBoxEmailAddress.Text))
                { this.labelLicMessage.Text = "Please enter a valid email address."; return; }
                var email = textBoxEmailAddress.Text.Trim();
                if (!Lic.IsValidEmail(email))
                { this.labelLicMessage.Text = "Please enter a valid email address."; return; }

                // The server's reply text is shown as-is; any exception goes to Utilities.Exc and
                // leaves the label unchanged.
                this.labelLicMessage.Text = await Lic.ResendToken(email);
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        private async void buttonDeactivate_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(textBoxEmailAddress.Text))
                { this.labelLicMessage.Text = "Please enter a valid email address."; return; }
                var email = textBoxEmailAddress.Text.Trim();
                if (!Lic.IsValidEmail(email))
                { this.labelLicMessage.Text = "Please enter a valid email address."; return; }

                this.labelLicMessage.Text = await Lic.ResetPcId(email);
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        private async void buttonRequestTrial_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(textBoxEmailAddress.Text))
                { this.labelLicMessage.Text = "Please enter a valid email address."; return; }
                var email = textBoxEmailAddress.Text.Trim();
                if (!Lic.IsValidEmail(email))
                { this.labelLicMessage.Text = "Please enter a valid email address."; return; }

                this.labelLicMessage.Text = await Lic.RequestTrial(email);
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        private async void buttonRegisterToken_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(textBoxLicenceToken.Text))
                { this.labelLicMessage.Text = "Please enter a valid token."; return; }
                var token = textBoxLicenceToken.Text.Trim();
                if (!Lic.IsValidGUID(token))
                { this.labelLicMessage.Text = "Please enter a valid token."; return; }

                // CheckLic contains no await, so it runs to completion before the next line.
                // Setting the message afterwards keeps the registration reply visible instead of
                // CheckLic's status text.
                var message = await Lic.RegisterToken(token);
                CheckLic();
                this.labelLicMessage.Text = message;
            }
            catch (Exception ex) { Utilities.Exc(ex); }
        }

        private void buttonBuy_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.vendor.example/shop/");
        }

        public static DateTime GetNetworkTime(string server = "pool.ntp.org")
        {
            // NTP message size (RFC 2030)
            var ntpData = new byte[48];

            //Setting the Leap Indicator, Version Number and Mode values
            ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

            // Only the first resolved address is tried. DNS failures propagate to the caller,
            // which is the retry loop in CheckLic.
            var addresses = Dns.GetHostEntry(server).AddressList;

            //The UDP port number assigned to NTP is 123
            var ipEndPoint = new IPEndPoint(addresses[0], 123);
            //NTP uses UDP

            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // With a 3-second receive timeout, a missing reply makes Receive throw instead of
                // blocking forever, which feeds the retry loop.
                socket.ReceiveTimeout = 3000;

                socket.Connect(ipEndPoint);

                socket.Send(ntpData);
                // The reply is written over the same 48-byte buffer that held the request.
                socket.Receive(ntpData);
                socket.Close();
            }

            //Offset to get to the "Transmit Timestamp" field (time at which the reply 
            //departed the server for the client, in 64-bit timestamp format."
            const byte serverReplyTime = 40;

            //Get the seconds part (big-endian)
            ulong intPart = (ulong)ntpData[serverReplyTime] << 24 | (ulong)ntpData[serverReplyTime + 1] << 16 | (ulong)ntpData[serverReplyTime + 2] << 8 | ntpData[serverReplyTime + 3];

            //Get the seconds fraction (big-endian)
            ulong fractPart = (ulong)ntpData[serverReplyTime + 4] << 24 | (ulong)ntpData[serverReplyTime + 5] << 16 | (ulong)ntpData[serverReplyTime + 6] << 8 | ntpData[serverReplyTime + 7];

            // The fraction is in units of 1/2^32 second. For example, fractPart 0x80000000 gives
            // 2147483648*1000/4294967296 = 500 ms. The whole seconds count from 1900-01-01.
            var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

            //**UTC** time
            var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

            // The returned value has DateTimeKind.Utc, which matches the UTC expiry comparison in
            // CheckLic.
            return networkDateTime;
        }
    }
}
