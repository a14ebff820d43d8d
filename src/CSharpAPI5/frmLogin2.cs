/*
 * Shows a login dialog for one or both betting exchanges and signs the user in. The EXCHANGE
 * setting and the radio buttons decide which credential boxes appear and which logins run. The
 * login handler checks Betdaq credentials with an account-balance call and Betfair credentials
 * with a login request, and it runs them in that order when both are chosen. Results go into
 * static fields of Form1, LoginTask and SessionTokenManager, and the static webProxy is shared by
 * both calls. The checkbox handlers save their state through Utilities at once, and the login
 * handler later reads those saved properties instead of the boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Security.Cryptography;

using CSharpAPI5.Utils;

namespace CSharpAPI5
{
    /// <summary>
    /// This is the login dialog. It closes itself only after a successful login, and it leaves the
    /// login status, currency and server time offset in Form1 fields.
    /// </summary>
    public class frmLogin2 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;

        private System.Windows.Forms.TextBox login_username;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnLogin;
        /// <summary>
        /// These numeric boxes are hidden, and the Betfair request takes its product and software
        /// ids from LoginTask fields set in the login handler.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numProductId;
        private System.Windows.Forms.NumericUpDown numSoftwareId;
        /// <summary>
        /// The designer hides all three exchange radios, and the constructor shows the Betfair and
        /// Betdaq radios only when EXCHANGE is "BOTH".
        /// </summary>
        private System.Windows.Forms.RadioButton radio_exchange_betfair;

        private System.Windows.Forms.RadioButton radio_exchange_betdaq;
        /// <summary>
        /// This second credential pair is read for Betdaq only when the effective exchange is
        /// "BOTH". Otherwise the first pair is used for whichever exchange is chosen.
        /// </summary>
        private System.Windows.Forms.TextBox txtpassword2;
        private System.Windows.Forms.TextBox txtusername2;
        private System.Windows.Forms.Label password_bq;
        private System.Windows.Forms.Label username_bq;
        private System.Windows.Forms.RadioButton radio_exchange_both;
        /// <summary>
        /// These two radios pick the Betdaq base URL, and the group box holds them along with the
        /// _bq labels.
        /// </summary>
        private System.Windows.Forms.RadioButton bq_co_uk;
        private System.Windows.Forms.RadioButton bq_com;
        private System.Windows.Forms.GroupBox bq_server;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox proxy_support;
        private System.Windows.Forms.CheckBox login_remember;
        private System.Windows.Forms.Label label5;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel l_version;
        private ToolStripStatusLabel spacefill;
        /// <summary>
        /// Its Tag holds the URL that label_servicestatus_Click opens.
        /// </summary>
        public ToolStripStatusLabel label_servicestatus;
        /// <summary>
        /// It is public and starts with no text and zero width.
        /// </summary>
        public ToolStripStatusLabel serverstatus;

        /// <summary>
        /// This is shared by every instance of the form and by both exchange logins.
        /// </summary>
        public static WebProxy webProxy = null;
        /// <summary>
        /// InitializeComponent must run first because every later step reads or changes the
        /// controls it creates. The exchange radios are set before the Both handler call and the
        /// property defaults, which come later.
        /// </summary>
        public frmLogin2()
        {
            InitializeComponent();
            // The version text comes from the saved BOT_VERSION property, so it is empty if that
            // property has no value.
            l_version.Text = "v. " + Utilities.GetProperty("BOT_VERSION");
            // In "BETDAQ" mode the Betdaq radio is checked but stays hidden. Only the server
            // choice box becomes visible.
            if (BetBot.Settings1.Default.EXCHANGE == "BETDAQ" || BetBot.Settings1.Default.EXCHANGE == "BOTH")
            {
                radio_exchange_betdaq.Checked = true;
                bq_co_uk.Visible = true;
                bq_com.Visible = true;
                bq_server.Visible = true;
            }
            else
            {
                radio_exchange_betfair.Checked = true;
                bq_co_uk.Visible = false;
                bq_com.Visible = false;
                bq_server.Visible = false;
            }
            // For example, with EXCHANGE "BOTH" the Betdaq radio is checked first and then the
            // Both radio is shown unchecked. The handler call below then hides the second
            // credential pair again, so Betdaq is the starting choice.
            if (BetBot.Settings1.Default.EXCHANGE == "BOTH") 
            {
                radio_exchange_betdaq.Visible = true;
                radio_exchange_betfair.Visible = true;
            }
            if (BetBot.Settings1.Default.EXCHANGE == "BOTH")
            {
                username_bq.Visible = true;
                password_bq.Visible = true;
                txtpassword2.Visible = true;
                txtusername2.Visible = true;
                radio_exchange_both.Visible = true;
            }
            else
            {
                username_bq.Visible = false;
                password_bq.Visible = false;
                txtpassword2.Visible = false;
                txtusername2.Visible = false;
                radio_exchange_both.Visible = false;
            }         
            // This runs after the visibility block above. Setting Checked in code does not fire
            // the handler when Both stays unchecked, so this call decides the final state of the
            // Betdaq credential fields and overrides what was just set.
            radio_exchange_both_CheckedChanged(this.radio_exchange_both, null);
            // This registers default property values. The second dictionary is the same mapping
            // that is passed when the username is saved on login.
            Utilities.AddNewProperty(this, new Dictionary<string, string>(){ {"proxy_support","0"}, {"login_username",""},{"login_remember","0"},{"proxy_host","127.0.0.1"},{"proxy_port","8080"},{"proxy_default","1"},{"proxy_username",""},{"proxy_password","" } },
                new Dictionary<string,string>(){{"login_username","BetBotPro"}} ); 
            // The remembered username is kept only when the remember flag was saved as "1".
            if (Utilities.GetProperty("LOGIN_REMEMBER") != "1")
            {
                // Only the text box is cleared here. The saved username property keeps its value
                // until the next login click saves the box again.
                login_username.Text = "";
            }
            // When activation is off, the window is 100 pixels shorter. The login button and proxy
            // box are anchored to the bottom edge, so their Top is moved in step.
            if (BetBot.Settings1.Default.ENABLE_ACTIVATION != "1")
            {
                this.Height -= 100;
                btnLogin.Top += 100;
                proxy_support.Top += 100;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not from the finalizer
            // path.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLogin2));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.login_username = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.numProductId = new System.Windows.Forms.NumericUpDown();
            this.numSoftwareId = new System.Windows.Forms.NumericUpDown();
            this.btnLogin = new System.Windows.Forms.Button();
            this.radio_exchange_betfair = new System.Windows.Forms.RadioButton();
            this.radio_exchange_betdaq = new System.Windows.Forms.RadioButton();
            this.txtpassword2 = new System.Windows.Forms.TextBox();
            this.txtusername2 = new System.Windows.Forms.TextBox();
            this.password_bq = new System.Windows.Forms.Label();
            this.username_bq = new System.Windows.Forms.Label();
            this.radio_exchange_both = new System.Windows.Forms.RadioButton();
            this.bq_co_uk = new System.Windows.Forms.RadioButton();
            this.bq_com = new System.Windows.Forms.RadioButton();
            this.bq_server = new System.Windows.Forms.GroupBox();
            this.proxy_support = new System.Windows.Forms.CheckBox();
            this.login_remember = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.l_version = new System.Windows.Forms.ToolStripStatusLabel();
            this.spacefill = new System.Windows.Forms.ToolStripStatusLabel();
            this.serverstatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.label_servicestatus = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.numProductId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSoftwareId)).BeginInit();
            this.bq_server.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // label1
            this.label1.Location = new System.Drawing.Point(59, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Username";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // label2
            this.label2.Location = new System.Drawing.Point(59, 68);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Password";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // label3
            this.label3.Location = new System.Drawing.Point(3, 7);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 15);
            this.label3.TabIndex = 2;
            this.label3.Text = "ProductId";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label3.Visible = false;
            // label4
            this.label4.Location = new System.Drawing.Point(3, 30);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 17);
            this.label4.TabIndex = 3;
            this.label4.Text = "SoftwareId";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label4.Visible = false;
            // login_username
            this.login_username.Location = new System.Drawing.Point(150, 12);
            this.login_username.Name = "login_username";
            this.login_username.Size = new System.Drawing.Size(104, 21);
            this.login_username.TabIndex = 4;
            // txtPassword
            this.txtPassword.Location = new System.Drawing.Point(149, 64);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(104, 21);
            this.txtPassword.TabIndex = 5;
            // numProductId
            this.numProductId.Location = new System.Drawing.Point(131, 67);
            this.numProductId.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numProductId.Name = "numProductId";
            this.numProductId.Size = new System.Drawing.Size(104, 21);
            this.numProductId.TabIndex = 6;
            this.numProductId.Value = new decimal(new int[] {
            82,
            0,
            0,
            0});
            this.numProductId.Visible = false;
            // numSoftwareId
            this.numSoftwareId.Location = new System.Drawing.Point(131, 91);
            this.numSoftwareId.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numSoftwareId.Name = "numSoftwareId";
            this.numSoftwareId.Size = new System.Drawing.Size(104, 21);
            this.numSoftwareId.TabIndex = 7;
            this.numSoftwareId.Visible = false;
            // btnLogin
            this.btnLogin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnLogin.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.btnLogin.Location = new System.Drawing.Point(144, 190);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(75, 23);
            this.btnLogin.TabIndex = 8;
            this.btnLogin.Text = "Login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // radio_exchange_betfair
            this.radio_exchange_betfair.AutoSize = true;
            this.radio_exchange_betfair.Checked = true;
            this.radio_exchange_betfair.Location = new System.Drawing.Point(74, 125);
            this.radio_exchange_betfair.Name = "radio_exchange_betfair";
            this.radio_exchange_betfair.Size = new System.Drawing.Size(63, 17);
            this.radio_exchange_betfair.TabIndex = 9;
            this.radio_exchange_betfair.TabStop = true;
            this.radio_exchange_betfair.Text = "Betfair";
            this.radio_exchange_betfair.UseVisualStyleBackColor = true;
            this.radio_exchange_betfair.Visible = false;
            // radio_exchange_betdaq
            this.radio_exchange_betdaq.AutoSize = true;
            this.radio_exchange_betdaq.Location = new System.Drawing.Point(74, 146);
            this.radio_exchange_betdaq.Name = "radio_exchange_betdaq";
            this.radio_exchange_betdaq.Size = new System.Drawing.Size(65, 17);
            this.radio_exchange_betdaq.TabIndex = 10;
            this.radio_exchange_betdaq.Text = "Betdaq";
            this.radio_exchange_betdaq.UseVisualStyleBackColor = true;
            this.radio_exchange_betdaq.Visible = false;
            // txtpassword2
            this.txtpassword2.Location = new System.Drawing.Point(150, 91);
            this.txtpassword2.Name = "txtpassword2";
            this.txtpassword2.PasswordChar = '*';
            this.txtpassword2.Size = new System.Drawing.Size(104, 21);
            this.txtpassword2.TabIndex = 14;
            // txtusername2
            this.txtusername2.Location = new System.Drawing.Point(150, 67);
            this.txtusername2.Name = "txtusername2";
            this.txtusername2.Size = new System.Drawing.Size(104, 21);
            this.txtusername2.TabIndex = 13;
            // password_bq
            this.password_bq.Location = new System.Drawing.Point(3, 30);
            this.password_bq.Name = "password_bq";
            this.password_bq.Size = new System.Drawing.Size(85, 17);
            this.password_bq.TabIndex = 12;
            this.password_bq.Text = "Password_BQ";
            this.password_bq.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // username_bq
            this.username_bq.Location = new System.Drawing.Point(3, 7);
            this.username_bq.Name = "username_bq";
            this.username_bq.Size = new System.Drawing.Size(94, 21);
            this.username_bq.TabIndex = 11;
            this.username_bq.Text = "Username_BQ";
            this.username_bq.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // radio_exchange_both
            this.radio_exchange_both.AutoSize = true;
            this.radio_exchange_both.Location = new System.Drawing.Point(74, 169);
            this.radio_exchange_both.Name = "radio_exchange_both";
            this.radio_exchange_both.Size = new System.Drawing.Size(51, 17);
            this.radio_exchange_both.TabIndex = 15;
            this.radio_exchange_both.Text = "Both";
            this.radio_exchange_both.UseVisualStyleBackColor = true;
            this.radio_exchange_both.Visible = false;
            this.radio_exchange_both.CheckedChanged += new System.EventHandler(this.radio_exchange_both_CheckedChanged);
            // bq_co_uk
            this.bq_co_uk.AutoSize = true;
            this.bq_co_uk.Enabled = false;
            this.bq_co_uk.Location = new System.Drawing.Point(5, 11);
            this.bq_co_uk.Name = "bq_co_uk";
            this.bq_co_uk.Size = new System.Drawing.Size(100, 17);
            this.bq_co_uk.TabIndex = 16;
            this.bq_co_uk.Text = "Betdaq.co.uk";
            this.bq_co_uk.UseVisualStyleBackColor = true;
            // bq_com
            this.bq_com.AutoSize = true;
            this.bq_com.Checked = true;
            this.bq_com.Location = new System.Drawing.Point(5, 30);
            this.bq_com.Name = "bq_com";
            this.bq_com.Size = new System.Drawing.Size(93, 17);
            this.bq_com.TabIndex = 17;
            this.bq_com.TabStop = true;
            this.bq_com.Text = "Betdaq.com";
            this.bq_com.UseVisualStyleBackColor = true;
            // bq_server
            this.bq_server.Controls.Add(this.bq_com);
            this.bq_server.Controls.Add(this.bq_co_uk);
            this.bq_server.Controls.Add(this.password_bq);
            this.bq_server.Controls.Add(this.username_bq);
            this.bq_server.Controls.Add(this.label4);
            this.bq_server.Controls.Add(this.label3);
            this.bq_server.Location = new System.Drawing.Point(144, 100);
            this.bq_server.Name = "bq_server";
            this.bq_server.Size = new System.Drawing.Size(115, 58);
            this.bq_server.TabIndex = 18;
            this.bq_server.TabStop = false;
            // proxy_support
            this.proxy_support.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.proxy_support.AutoSize = true;
            this.proxy_support.Location = new System.Drawing.Point(62, 217);
            this.proxy_support.Name = "proxy_support";
            this.proxy_support.Size = new System.Drawing.Size(150, 17);
            this.proxy_support.TabIndex = 20;
            this.proxy_support.Text = "Use IE Proxy Settings";
            this.proxy_support.UseVisualStyleBackColor = true;
            this.proxy_support.CheckedChanged += new System.EventHandler(this.proxy_support_CheckedChanged);
            this.proxy_support.Click += new System.EventHandler(this.proxy_support_Clicked);
            // login_remember
            this.login_remember.AutoSize = true;
            this.login_remember.Location = new System.Drawing.Point(239, 38);
            this.login_remember.Name = "login_remember";
            this.login_remember.Size = new System.Drawing.Size(15, 14);
            this.login_remember.TabIndex = 21;
            this.login_remember.UseVisualStyleBackColor = true;
            this.login_remember.CheckedChanged += new System.EventHandler(this.login_remember_CheckedChanged);
            // label5
            this.label5.Location = new System.Drawing.Point(157, 36);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(78, 16);
            this.label5.TabIndex = 22;
            this.label5.Text = "remember";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // statusStrip1
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.l_version,
            this.spacefill,
            this.serverstatus,
            this.label_servicestatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 430);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(337, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 24;
            this.statusStrip1.Text = "statusStrip1";
            // l_version
            this.l_version.Name = "l_version";
            this.l_version.Size = new System.Drawing.Size(0, 17);
            // spacefill
            this.spacefill.Name = "spacefill";
            this.spacefill.Size = new System.Drawing.Size(243, 17);
            this.spacefill.Spring = true;
            // serverstatus
            this.serverstatus.IsLink = true;
            this.serverstatus.Name = "serverstatus";
            this.serverstatus.Size = new System.Drawing.Size(0, 17);
            this.serverstatus.Tag = "";
            // label_servicestatus
            this.label_servicestatus.IsLink = true;
            this.label_servicestatus.Name = "label_servicestatus";
            this.label_servicestatus.Size = new System.Drawing.Size(79, 17);
            this.label_servicestatus.Tag = "http://service.betfair.info";
            this.label_servicestatus.Text = "Service Status";
            this.label_servicestatus.Click += new System.EventHandler(this.label_servicestatus_Click);
            // frmLogin2
            this.AcceptButton = this.btnLogin;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(337, 452);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.login_remember);
            this.Controls.Add(this.proxy_support);
            this.Controls.Add(this.bq_server);
            this.Controls.Add(this.radio_exchange_both);
            this.Controls.Add(this.txtpassword2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtusername2);
            this.Controls.Add(this.radio_exchange_betdaq);
            this.Controls.Add(this.radio_exchange_betfair);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.numSoftwareId);
            this.Controls.Add(this.numProductId);
            this.Controls.Add(this.login_username);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLogin2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Login";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmLogin_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.numProductId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSoftwareId)).EndInit();
            this.bq_server.ResumeLayout(false);
            this.bq_server.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        /// <summary>
        /// The form's AcceptButton is this button, so pressing Enter also runs this handler. Betdaq
        /// runs first and Betfair second, and each branch sets LoginTask credentials before its own
        /// call. The whole handler runs on the UI thread and blocks the window during the network
        /// calls.
        /// </summary>
        private void btnLogin_Click(object sender, System.EventArgs e)
        {

            // SaveControlProperty takes a list of controls, and only the username box is saved
            // here.
            List<Control> remember_controls = new List<Control>();
            remember_controls.Add(login_username);
            // The username is saved before the login attempt, so it is stored even when the login
            // fails.
            Utilities.SaveControlProperty(remember_controls, new Dictionary<string,string>(){{"login_username","BetBotPro"}} );         
            // The proxy is built only when proxy support is saved as on. Otherwise the static
            // webProxy keeps whatever an earlier click left in it.
            if (Utilities.GetProperty("PROXY_SUPPORT") == "1")
            {
                // GetDefaultProxy builds the proxy from the machine's Internet Explorer settings,
                // which matches the "Use IE Proxy Settings" label. A new proxy object replaces the
                // old one on every click while proxy support is on.
                webProxy = WebProxy.GetDefaultProxy();
                // This sends the current Windows credentials to the proxy.
                webProxy.UseDefaultCredentials = true;
            }
            try
            {
                // When EXCHANGE is "BOTH", the radio choice overwrites the setting, so every
                // branch below sees only the exchange picked for this login. The Both radio is
                // shown only in both-exchange mode, so a later click reads the radio choice again.
                if (BetBot.Settings1.Default.EXCHANGE == "BOTH" || radio_exchange_both.Visible)
                {
                    // If no radio is checked, for example when the Both radio is the one selected,
                    // the fallback keeps "BOTH". That makes both branches below run.
                    if (radio_exchange_betfair.Checked)
                        BetBot.Settings1.Default.EXCHANGE = "BETFAIR";
                    else if (radio_exchange_betdaq.Checked)
                        BetBot.Settings1.Default.EXCHANGE = "BETDAQ";
                    else
                        BetBot.Settings1.Default.EXCHANGE = "BOTH";
                }

                // This branch builds the Betdaq clients and checks the credentials with a balance
                // request.
                if (BetBot.Settings1.Default.EXCHANGE == "BETDAQ"
                || BetBot.Settings1.Default.EXCHANGE == "BOTH")
                {
                    String baseUrl, readonlyUrl;
                    // In "BOTH" mode Betdaq uses the second pair of boxes and Betfair the first.
                    // With a single exchange, the first pair serves both.
                    if (BetBot.Settings1.Default.EXCHANGE == "BOTH")
                        LoginTask.username = txtusername2.Text;
                    else
                        LoginTask.username = login_username.Text;
                    
                    if (BetBot.Settings1.Default.EXCHANGE == "BOTH")
                        LoginTask.password = txtpassword2.Text;
                    else
                        LoginTask.password = txtPassword.Text;
                    // bq_co_uk starts disabled and bq_com checked, so the .com base URL is the one
                    // the form offers. The secure and readonly URLs share the same base.
                    baseUrl = (bq_co_uk.Checked ? BetBot.Settings1.Default.BETDAQ_BASEURL : BetBot.Settings1.Default.BETDAQ_BASEURL_COM)
                        + BetBot.Settings1.Default.BETDAQ_SECUREURL;
                    readonlyUrl = (bq_co_uk.Checked ? BetBot.Settings1.Default.BETDAQ_BASEURL : BetBot.Settings1.Default.BETDAQ_BASEURL_COM) 
                        + BetBot.Settings1.Default.BETDAQ_READONLYURL;
      
                    // The agents are created before the balance call has shown the credentials to
                    // be valid.
                    Form1._readonlyAgent = new GBE_Data.ReadonlyServiceAgent(readonlyUrl, LoginTask.username);
                    // The secure agent gets the username and password. The readonly agent gets
                    // only the username and its own URL.
                    Form1._secureAgent = new GBE_Data.SecureServiceAgent(baseUrl, LoginTask.username,LoginTask.password);


                    // Form1._secure is a separate SOAP client from the two agents, and it is the
                    // only Betdaq object given the proxy here.
                    Form1._secure = new GBE_Data.GBE_API.SecureService();
                    Form1._secure.Url = baseUrl;
                    if (Utilities.GetProperty("PROXY_SUPPORT") == "1")
                        Form1._secure.Proxy = webProxy;
                    GBE_Data.GBE_API.ExternalApiHeader header = new GBE_Data.GBE_API.ExternalApiHeader();
                    // Every call on this client sends this header, so the credentials travel in
                    // the header and not in the request body.
                    header.version = (decimal)2.0;
                    header.username = LoginTask.username;
                    header.password = LoginTask.password;
                    header.applicationIdentifier = "BetBotPro";
                    header.languageCode = "en";
                    Form1._secure.ExternalApiHeaderValue = header;

                    // Betdaq failures are caught here rather than by the outer catch, so in "BOTH"
                    // mode the Betfair login is still attempted.
                    try
                    {
                        // The request is sent empty because the balance call is used as a
                        // credential check.
                        GBE_Data.GBE_API.GetAccountBalancesRequest request = new GBE_Data.GBE_API.GetAccountBalancesRequest();
                        GBE_Data.GBE_API.GetAccountBalancesResponse response = Form1._secure.GetAccountBalances(request);
                        // Return code 0 is treated as a successful login. Any other code shows its
                        // description with underscores replaced by spaces.
                        if (response.ReturnStatus.Code == 0)
                        {
                            // A Betdaq success is recorded with the Betfair LoginErrorEnum.OK
                            // value, so Form1.loginStatus uses one enum type for both exchanges.
                            Form1.loginStatus = BetBot.betfair.GlobalService.LoginErrorEnum.OK;

                            // Only Currency is read from this object below.
                            GBE_Data.DataObjects.AccountBalances balances = new GBE_Data.DataObjects.AccountBalances();
                            balances.Currency = response.Currency;
                            balances.AvailableFunds = response.AvailableFunds;
                            balances.Balance = response.Balance;
                            balances.Credit = response.Credit;
                            balances.Exposure = response.Exposure;
                            // The time difference is Betdaq server time in UTC minus local time
                            // passed through ToBST. For example, 12:00:05 minus 12:00:00 gives +5
                            // seconds. In "BOTH" mode the Betfair branch overwrites this value.
                            DateTime api_time = response.Timestamp;
                            api_time = api_time.ToUniversalTime();
                            Form1.api_time_diff = api_time.Subtract(Utilities.ToBST(DateTime.Now));
                            Form1.currency = balances.Currency;
                            // In "BOTH" mode the form stays open so the Betfair login below also
                            // runs; it is closed only after that one succeeds.
                            if (BetBot.Settings1.Default.EXCHANGE != "BOTH")
                                Close();

                        }
                        else
                        {
                            // The description text is shown with every underscore turned into a
                            // space, so a description like A_B appears as "A B".
                            MessageBox.Show("The API returned the following error codes\r\n\r\nLogin Error Code:   " + response.ReturnStatus.Description.ToString().Replace("_", " "), "Login Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            txtPassword.Focus();
                        }
                    }
                    catch (System.Exception exc)
                    {
                        MessageBox.Show("The API returned the following error codes\r\n\r\nLogin Error Code:   " + exc.Message, "Login Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        txtPassword.Focus();
                    }

                    // The button is switched back on whatever the Betdaq outcome. In "BOTH" mode
                    // the Betfair branch switches it off again right away.
                    btnLogin.Enabled = true;
                }
               
                // This branch runs with the same EXCHANGE value as above. Its Close does not check
                // the Betdaq result, so in "BOTH" mode a Betfair success closes the form even
                // after a Betdaq error message.
                if (BetBot.Settings1.Default.EXCHANGE == "BETFAIR"
                        || BetBot.Settings1.Default.EXCHANGE == "BOTH")
                {
                    // The button is off during the blocking login call and is switched back on on
                    // every path, including the outer catch.
                    btnLogin.Enabled = false;
                    // This overwrites the Betdaq credentials stored in LoginTask, so after a
                    // "BOTH" login LoginTask holds the Betfair pair. The Betdaq pair stays only in
                    // the agents and in the SOAP header.
                    LoginTask.username = login_username.Text;
                    LoginTask.password = txtPassword.Text;
                    // These ids are fixed values and are not taken from the hidden numeric boxes.
                    LoginTask.productId = 0;
                    LoginTask.softwareId = 2582;

                    // The login time is taken through ToBST before the request is sent, so it
                    // comes before the server's reply.
                    LoginTask.loginDateTime = Utilities.ToBST( DateTime.Now);

                    // A new Betfair client is created on every click. It is given the proxy only
                    // when the saved PROXY_SUPPORT property is "1".
                    BetBot.betfair.GlobalService.BFGlobalService proxy = new BetBot.betfair.GlobalService.BFGlobalService();
                    if (Utilities.GetProperty("PROXY_SUPPORT") == "1")
                        proxy.Proxy = webProxy; // Uses Proxy details from IE
                    BetBot.betfair.GlobalService.LoginReq proxyReq = new BetBot.betfair.GlobalService.LoginReq();
                    proxyReq.username = LoginTask.username;
                    proxyReq.password = LoginTask.password;
                    proxyReq.productId = LoginTask.productId;
                    proxyReq.vendorSoftwareId = LoginTask.softwareId;
                    // If this call throws, for example when the network is unreachable, control
                    // goes to the outer catch, and no Form1 fields from this branch are set.
                    BetBot.betfair.GlobalService.LoginResp proxyResp = proxy.login(proxyReq);
                    // Both time fields are set before the error codes are checked, so a rejected
                    // login still updates them.
                    Form1.BSTDateTimeNow = proxyResp.header.timestamp;
                    // Retrieve difference
                    DateTime api_time = proxyResp.header.timestamp;
                    // Unlike the Betdaq branch, the Betfair timestamp is used without
                    // ToUniversalTime before the subtraction.
                    Form1.api_time_diff = api_time.Subtract(Utilities.ToBST(DateTime.Now));

                    if (proxyResp.header.errorCode != BetBot.betfair.GlobalService.APIErrorEnum.OK ||
                        proxyResp.errorCode != BetBot.betfair.GlobalService.LoginErrorEnum.OK)
                    {
                        // Both codes are shown joined by a comma, with underscores turned into
                        // spaces. The header code comes first even when only the login code
                        // failed.
                        MessageBox.Show("The API returned the following error codes\r\n\r\nLogin Error Code:   " + proxyResp.header.errorCode.ToString().Replace("_", " ") + ", "
                            + proxyResp.errorCode.ToString().Replace("_", " "), "Login Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        txtPassword.Focus();
                    }
                    else
                    {
                        // The session token is handed over only when both the header and login
                        // error codes are OK.
                        SessionTokenManager.ReturnSessionToken(proxyResp.header.sessionToken);
                        // This branch runs only when both codes are OK, so loginStatus is always
                        // LoginErrorEnum.OK here.
                        Form1.loginStatus = proxyResp.errorCode;
                        Form1.currency = proxyResp.currency;
                        Close();
                    }
                    btnLogin.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                // The connection message is shown for any exception that reaches here, whatever
                // its cause. That includes failures from the Betfair call and from building the
                // Betdaq clients, but not from the Betdaq balance call, which has its own catch.
                Utilities.Exc(ex);
                MessageBox.Show("It seems that a valid connection with the Internet does not exist.\r\n Check your Internet connection and click \"OK\" to try again.", "Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtPassword.Focus();
                btnLogin.Enabled = true;
            }
        }


        private void frmLogin_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// The Betdaq username and password fields are shown only while Both is selected.
        /// </summary>
        private void radio_exchange_both_CheckedChanged(object sender, EventArgs e)
        {
            // The constructor calls this with null event arguments, which works because the
            // handler reads neither sender nor e and only looks at the Both radio.
            if (radio_exchange_both.Checked)
            {
                txtpassword2.Visible = true;
                txtusername2.Visible = true;
                username_bq.Visible = true;
                password_bq.Visible = true;
            }
            else
            {
                txtpassword2.Visible = false;
                txtusername2.Visible = false;
                username_bq.Visible = false;
                password_bq.Visible = false;
            }
        }

        private void proxy_support_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The remember flag is saved as soon as it changes, independent of a successful login.
        /// </summary>
        private void login_remember_CheckedChanged(object sender, EventArgs e)
        {
            // An empty default dictionary is passed here, unlike the username save, which maps
            // login_username to a default value.
            List<Control> remember_controls = new List<Control>();
            remember_controls.Add(login_remember);
            Utilities.SaveControlProperty(remember_controls, new Dictionary<string, string>());
        }

        /// <summary>
        /// The box state is saved on every change, because the login handler reads the stored
        /// PROXY_SUPPORT property rather than the box.
        /// </summary>
        private void proxy_support_CheckedChanged(object sender, EventArgs e)
        {
            List<Control> proxy = new List<Control>();
            proxy.Add(proxy_support);
            Utilities.SaveControlProperty(proxy, new Dictionary<string, string>());
        }

        private void label_servicestatus_Click(object sender, EventArgs e)
        {
            // This opens the URL held in the label's Tag. LinkVisited is reset so the link keeps
            // its unvisited colour.
            System.Diagnostics.Process.Start(((ToolStripStatusLabel)sender).Tag.ToString());
            // This runs after Process.Start returns. If Start throws, the flag is not reset.
            label_servicestatus.LinkVisited = false;
        }

        private void button_update_Click(object sender, EventArgs e)
        {
            // This ends the whole process with exit code 0, not just this form.
            System.Environment.Exit(0);
        }
    }
}
