/*
 * Runs the login dialog: it picks the exchange (Betfair, Betdaq or both) from Settings1 and the
 * radio buttons, checks the credentials against each chosen exchange, and on success fills static
 * fields of Form1 and LoginTask (balances currency, clock offset, service agents, login details)
 * and hands the Betfair session token to SessionTokenManager before closing. An InstanceManager
 * supplies the instances listed in the split button's menu and in the FormInstances dialog. The
 * SelectedInstance setter raises PropertyChanged, and the form handles that event itself to set
 * the login button, the menu checkmarks and the title. Login needs both a selected instance and a
 * RegistrationStatus other than EXPIRED; the status starts as EXPIRED in Load and changes through
 * the registration panel's status event. A successful login loads and stamps the instance through
 * HandleInstance before the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Text;
using System.Security.Cryptography;
using CSharpAPI5.Utils;
using System.ComponentModel;
using BetBot;
using BetBot.betfair.GlobalService;
using GBE_Data.GBE_API;
using GBE_Data;
using CSharpAPI5;

namespace CSharpAPI5
{
    /// <summary>
    /// Implements INotifyPropertyChanged and subscribes to its own event in the constructor, so
    /// every SelectedInstance assignment drives the refresh in frmLogin_PropertyChanged.
    /// </summary>
    public class frmLogin : Form, INotifyPropertyChanged
    {
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox login_username;
        private TextBox txtPassword;
        private NumericUpDown numProductId;
        private NumericUpDown numSoftwareId;
        private RadioButton radio_exchange_betfair;
        private RadioButton radio_exchange_betdaq;
        private TextBox txtpassword2;
        private TextBox txtusername2;
        private Label password_bq;
        private Label username_bq;
        private RadioButton radio_exchange_both;
        private RadioButton bq_co_uk;
        private RadioButton bq_com;
        private GroupBox bq_server;
        /// <summary>
        /// Dispose releases this container only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private CheckBox proxy_support;
        private CheckBox login_remember;
        private Label label5;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel l_version;
        private ToolStripStatusLabel spacefill;
        /// <summary>
        /// Public fields, reachable from code outside the form, unlike the other controls.
        /// </summary>
        public ToolStripStatusLabel label_servicestatus;
        public ToolStripStatusLabel serverstatus;
        private GroupBox groupBox_updates;
        private Button button_update;
        private Label label_updates;
        private Label label_newversion;
        /// <summary>
        /// Exposed read-only through the RegistrationPanel property; Load either wires its status
        /// event or hides it.
        /// </summary>
        private RegistrationPanel registrationPanel1;
        /// <summary>
        /// Created and placed in the constructor rather than in InitializeComponent; its button
        /// part opens the instances dialog and its menu lists the instances.
        /// </summary>
        private wyDay.Controls.SplitButton splitbutton_instances;
        /// <summary>
        /// Hidden by the designer, but its click handler is still used, through
        /// splitbutton_instances_Click.
        /// </summary>
        private Button button_instances;
        private Button btnLogin;
        private Button button_enterkey;
        private Button button_register;
        private Label label_register1;
        private Label label_register2;
        private Button button_trial;
        private GroupBox groupBox_registration;

        /// <summary>
        /// This form assigns it only in btnLogin_Click, when PROXY_SUPPORT is "1"; otherwise it
        /// keeps its previous value, null by default.
        /// </summary>
        public static System.Net.WebProxy webProxy;

        /// <summary>
        /// Holds the EXCHANGE setting as first read on a login click. Because btnLogin_Click may
        /// overwrite Settings1.Default.EXCHANGE, later clicks test this copy instead: with "BOTH"
        /// configured and Betfair chosen, EXCHANGE becomes "BETFAIR", yet a second click still sees
        /// "BOTH" here and can narrow to Betdaq.
        /// </summary>
        private string configuredExchange = null;

        /// <summary>
        /// Exceptions during construction are shown and logged, and the form keeps whatever
        /// controls were already created.
        /// </summary>
        public frmLogin()
		{
			try
			{
				// Must come first, since every later step in this constructor works on controls it
				// creates.
				this.InitializeComponent();
				this.Text = "Login";
				// No instance is known yet, so the title reads "Login :: Instance not selected!".
				this.WriteInstanceText(null);
				// Given the same bottom-left anchor and grey back colour as btnLogin, and TabIndex
				// 8 like the hidden button_instances.
				this.splitbutton_instances = new wyDay.Controls.SplitButton();
				this.splitbutton_instances.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
				this.splitbutton_instances.BackColor = System.Drawing.SystemColors.ActiveBorder;
				this.splitbutton_instances.Location = new System.Drawing.Point(53, 190);
				this.splitbutton_instances.Name = "split_button_Instances";
				this.splitbutton_instances.TabIndex = 8;
				this.splitbutton_instances.Text = "Instance Manager";
				this.splitbutton_instances.UseVisualStyleBackColor = true;
				// The menu strip must exist before FillInstancesContextMenu runs, because that
				// method clears and fills it.
				this.splitbutton_instances.ContextMenuStrip = new ContextMenuStrip();
				this.FillInstancesContextMenu();
				// A menu click selects by caption; a click on the button part is handled
				// separately below.
				this.splitbutton_instances.ContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStrip_ItemClicked);
				this.splitbutton_instances.AutoSize = true;
				this.splitbutton_instances.ShowSplit = true;
				this.splitbutton_instances.Visible = true;
				// The button part, unlike the dropdown, opens the FormInstances dialog.
				this.splitbutton_instances.Click += this.splitbutton_instances_Click;

				this.Controls.Add(this.splitbutton_instances);
				// Subscribed here so that the first SelectedInstance assignment in Load already
				// updates the button, the checkmarks and the title.
				this.PropertyChanged += this.frmLogin_PropertyChanged;
			}
			catch (Exception ex)
			{
				// The stack trace becomes the message body and the exception message the caption;
				// the same pattern recurs in the handlers below.
				MessageBox.Show(ex.StackTrace, ex.Message);
				Utilities.Exc(ex);
			}
		}

        /// <summary>
        /// Field initializers run before the constructor body, so this manager already exists when
        /// FillInstancesContextMenu reads its Instances in the constructor. The same manager is
        /// passed to FormInstances and used by HandleInstance.
        /// </summary>
        private InstanceManager InstanceManager = new InstanceManager();
		/// <summary>
		/// Runs after the constructor, so the split button menu and the PropertyChanged
		/// subscription it relies on are already in place.
		/// </summary>
		private void frmLogin_Load(object sender, EventArgs e)
		{
			try
			{
				// Start as EXPIRED so that login stays disabled until
				// RegistrationPanel_StatusEventChanged reports another status.
				this.RegistrationStatus = BetBot.StatusEnum.EXPIRED;
				// The stored BOT_VERSION is shown in the status strip with a "v. " prefix.
				this.l_version.Text = "v. " + Utilities.GetProperty("BOT_VERSION");
				// BETDAQ and BOTH both start with the Betdaq radio checked and the server choice
				// shown; any other value, an unknown one included, falls back to Betfair with the
				// server group hidden.
				if ((Settings1.Default.EXCHANGE == "BETDAQ") || (Settings1.Default.EXCHANGE == "BOTH"))
				{
					this.radio_exchange_betdaq.Checked = true;
					this.bq_co_uk.Visible = true;
					this.bq_com.Visible = true;
					this.bq_server.Visible = true;
				}
				else
				{
					this.radio_exchange_betfair.Checked = true;
					this.bq_co_uk.Visible = false;
					this.bq_com.Visible = false;
					this.bq_server.Visible = false;
				}

				// Outside BOTH the exchange radios keep the hidden state the designer gives them,
				// so the user cannot switch exchange.
				if (Settings1.Default.EXCHANGE == "BOTH")
				{
					this.radio_exchange_betdaq.Visible = true;
					this.radio_exchange_betfair.Visible = true;
				}

				// The second username/password pair and the Both radio are shown only in BOTH
				// mode.
				if (Settings1.Default.EXCHANGE == "BOTH")
				{
					this.username_bq.Visible = true;
					this.password_bq.Visible = true;
					this.txtpassword2.Visible = true;
					this.txtusername2.Visible = true;
					this.radio_exchange_both.Visible = true;
				}
				else
				{
					this.username_bq.Visible = false;
					this.password_bq.Visible = false;
					this.txtpassword2.Visible = false;
					this.txtusername2.Visible = false;
					this.radio_exchange_both.Visible = false;
				}

				// Setting Visible does not raise CheckedChanged, so the handler is called by hand.
				// Both is not checked at this point, so this hides the second credential fields
				// shown just above.
				radio_exchange_both_CheckedChanged(this.radio_exchange_both, null);

				// Setting keys with their starting values; several keys are names of controls on
				// this form, and the second dictionary carries an extra value for login_username.
				var pairs = new Dictionary<string, string> {
				{ "proxy_support", "0" },
				{ "login_username", "" },
				{ "login_remember", "0" },
				{ "proxy_host", "127.0.0.1" },
				{ "proxy_port", "8080" },
				{ "proxy_default", "1" },
				{ "proxy_username", "" },
				{ "proxy_password", "" }
			};
				var defaultvalues = new Dictionary<string, string> {
				{ "login_username", "WeldeRex" }
			};
				Utilities.AddNewProperty(this, pairs, defaultvalues);
				// Unless LOGIN_REMEMBER is "1", any username filled in by AddNewProperty is
				// cleared.
				if (Utilities.GetProperty("LOGIN_REMEMBER") != "1")
				{
					login_username.Text = "";
				}

				// With activation on, the registration panel reports the status that unlocks
				// login; otherwise the registration and update groups are hidden and the form
				// shrinks.
				if (Settings1.Default.ENABLE_ACTIVATION == "1")
				{
					this.RegistrationPanel.ShowDeactivate = false;
					this.RegistrationPanel.Title = "Registration";
					// Subscribed before ShowRegistration, so any status it raises reaches
					// RegistrationPanel_StatusEventChanged.
					this.RegistrationPanel.StatusEventChanged += this.RegistrationPanel_StatusEventChanged;
					this.RegistrationPanel.ShowRegistration();
				}
				else
				{
					// The bottom anchor moves btnLogin and proxy_support up by 100 when the height
					// drops, and adding 100 puts them back, e.g. btnLogin 198 → 98 → 198.
					this.Height = this.Height - 100;
					this.btnLogin.Top += 100;
					this.proxy_support.Top += 100;
					groupBox_registration.Visible = false;
					this.RegistrationPanel.Visible = false;
					groupBox_updates.Visible = false;
				}



				// Only available instances are considered, matching the entries
				// FillInstancesContextMenu puts in the menu.
				var availables = InstanceManager.Instances.FindAll((o) => { return (o.IsAvailable); });
				if (availables.Count == 0)
				{
					(this.splitbutton_instances.ContextMenuStrip.Items[0] as ToolStripMenuItem).Checked = true;
					// Item 0 is the Create New entry because FillInstancesContextMenu adds it
					// first; the setter then reruns the checkmark logic, which checks it again.
					this.SelectedInstance = new CreateNewInstance();
				}
				else
				{
					// Of the available instances, the one with the largest LastUse (the most
					// recent) is preselected.
					var selectiveInstance = availables.OrderBy(o => o.LastUse).Last();
					// Example: LastUse values 5, 9 and 7 sort to 5, 7, 9, and Last picks 9.
					// OrderBy is stable, so when two LastUse values are equal the later instance
					// in the list wins.
					this.SelectedInstance = selectiveInstance;
				}
				
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.StackTrace, ex.Message);
				Utilities.Exc(ex);
			}
		}

		

		/// <summary>
		/// The selection follows the clicked caption only, since a menu item holds no reference to
		/// its instance. Clicking Create New selects a fresh CreateNewInstance marker.
		/// </summary>
		void ContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// There is no return here, so the name lookup below still runs. It replaces the
			// selection only if an instance carries the same name.
			if (e.ClickedItem.Text == CREATE_NEW)
			{
				this.SelectedInstance = new CreateNewInstance();
			}
			// Find returns the first instance whose name matches. A null result leaves the
			// selection unchanged.
			var instance = InstanceManager.Instances.Find((n) => { return (n.Name == e.ClickedItem.Text); });
            
            if (instance != null)
			{
				SelectedInstance = instance;
			}
		}

		/// <summary>
		/// Shared by the menu fill, the click handler and the checkmark logic, which all compare
		/// menu captions against it.
		/// </summary>
		private const string CREATE_NEW = "Create New";

		/// <summary>
		/// Rebuilds the menu from scratch: Create New, a separator, then one item per available
		/// instance in InstanceManager order. Called from the constructor and after each
		/// FormInstances dialog.
		/// </summary>
		private  void FillInstancesContextMenu()
		{
			try
			{
				// Clearing first keeps repeated calls from duplicating entries.
				this.splitbutton_instances.ContextMenuStrip.Items.Clear();
				this.splitbutton_instances.ContextMenuStrip.Items.Add(CREATE_NEW);
				this.splitbutton_instances.ContextMenuStrip.Items.Add(new ToolStripSeparator());
				var all = InstanceManager.Instances;
				foreach (var m in all)
				{
					// Unavailable instances get no menu entry, so they cannot be picked from the
					// dropdown.
					if (m.IsAvailable)
					{
						this.splitbutton_instances.ContextMenuStrip.Items.Add(new ToolStripMenuItem(m.Name));
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.StackTrace, ex.Message);
				Utilities.Exc(ex);
			}
		}

		/// <summary>
		/// Forwards to the instances dialog handler, passing the split button as sender.
		/// </summary>
		private void splitbutton_instances_Click(object sender, EventArgs e)
		{
			this.button_instances_Click(sender, e);
		}

		/// <summary>
		/// Backing field of SelectedInstance; frmLogin_PropertyChanged and the failed-instance
		/// paths in btnLogin_Click read it directly.
		/// </summary>
		private InstanceInfo selectedinstance = null;

		/// <summary>
		/// The title always begins with "Login :: ", followed by the instance name, the create-new
		/// text or a not-selected notice.
		/// </summary>
		private void WriteInstanceText(InstanceInfo instance)
		{
			try
			{
				this.Text = "Login :: ";
				if (instance != null)
				{
					// Tested before the name, so the marker shows a fixed text instead of its
					// Name.
					if (instance is CreateNewInstance)
					{
						this.Text += "Create a new instance";
					}
					else
					{
						this.Text += instance.Name;
					}
				}
				else
				{
					this.Text += "Instance not selected!";
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.StackTrace, ex.Message);
				Utilities.Exc(ex);
			}
		}

		/// <summary>
		/// e.PropertyName is not checked, so any raised property triggers the full refresh; in this
		/// form only SelectedInstance raises it. Example: with instance "A" selected and a status
		/// other than EXPIRED, login is enabled, only the "A" item is checked and the title reads
		/// "Login :: A".
		/// </summary>
		private void frmLogin_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				if (selectedinstance != null)
				{
					// Login needs both a selected instance and a registration status other than
					// EXPIRED.
					this.btnLogin.Enabled = (this.RegistrationStatus != BetBot.StatusEnum.EXPIRED);
					// An empty stored account leaves whatever username is already typed.
					if (!String.IsNullOrEmpty(this.SelectedInstance.Account))
					{
						// Fills the username box with the account stored for the instance, which
						// HandleInstance records after each successful login.
						this.login_username.Text = this.SelectedInstance.Account;
					}
				}
				else
				{
					this.btnLogin.Enabled = false;
				}
				foreach (ToolStripItem it in this.splitbutton_instances.ContextMenuStrip.Items)
				{
					// The type test skips the separator. Exactly one item ends up checked when an
					// instance is selected.
					if (it is ToolStripMenuItem)
					{
						if (it.Text == CREATE_NEW)
						{
							(it as ToolStripMenuItem).Checked = (this.selectedinstance is CreateNewInstance);
						}
						else if ((this.selectedinstance != null) && it.Text == selectedinstance.Name)
						{
							(it as ToolStripMenuItem).Checked = true;
						}
						else
						{
							(it as ToolStripMenuItem).Checked = false;
						}
					}
				}
				// Runs last, after the button and the checkmarks, and reads the backing field.
				this.WriteInstanceText(this.selectedinstance);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.StackTrace, ex.Message);
				Utilities.Exc(ex);
			}
		}

		/// <summary>
		/// Disposes the designer container before the base form releases its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Several controls start hidden: the ProductId and SoftwareId fields with
        /// their labels, the three exchange radios, the Instances button, the update and
        /// registration groups, and the trial and install buttons; Load shows the radios only in
        /// BOTH mode. AcceptButton makes Enter trigger btnLogin, and the service status label keeps
        /// its address in Tag for label_servicestatus_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.login_username = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.numProductId = new System.Windows.Forms.NumericUpDown();
            this.numSoftwareId = new System.Windows.Forms.NumericUpDown();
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
            this.groupBox_updates = new System.Windows.Forms.GroupBox();
            this.label_newversion = new System.Windows.Forms.Label();
            this.label_updates = new System.Windows.Forms.Label();
            this.button_update = new System.Windows.Forms.Button();
            this.registrationPanel1 = new BetBot.RegistrationPanel();
            this.button_instances = new System.Windows.Forms.Button();
            this.btnLogin = new System.Windows.Forms.Button();
            this.button_enterkey = new System.Windows.Forms.Button();
            this.button_register = new System.Windows.Forms.Button();
            this.label_register1 = new System.Windows.Forms.Label();
            this.label_register2 = new System.Windows.Forms.Label();
            this.button_trial = new System.Windows.Forms.Button();
            this.groupBox_registration = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.numProductId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSoftwareId)).BeginInit();
            this.bq_server.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.groupBox_updates.SuspendLayout();
            this.groupBox_registration.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(59, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Username";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(59, 68);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Password";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(3, 7);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 15);
            this.label3.TabIndex = 2;
            this.label3.Text = "ProductId";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label3.Visible = false;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(3, 30);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 17);
            this.label4.TabIndex = 3;
            this.label4.Text = "SoftwareId";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label4.Visible = false;
            // 
            // login_username
            // 
            this.login_username.Location = new System.Drawing.Point(150, 12);
            this.login_username.Name = "login_username";
            this.login_username.Size = new System.Drawing.Size(104, 21);
            this.login_username.TabIndex = 4;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(149, 64);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(104, 21);
            this.txtPassword.TabIndex = 5;
            // 
            // numProductId
            // 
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
            // 
            // numSoftwareId
            // 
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
            // 
            // radio_exchange_betfair
            // 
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
            // 
            // radio_exchange_betdaq
            // 
            this.radio_exchange_betdaq.AutoSize = true;
            this.radio_exchange_betdaq.Location = new System.Drawing.Point(74, 146);
            this.radio_exchange_betdaq.Name = "radio_exchange_betdaq";
            this.radio_exchange_betdaq.Size = new System.Drawing.Size(65, 17);
            this.radio_exchange_betdaq.TabIndex = 10;
            this.radio_exchange_betdaq.Text = "Betdaq";
            this.radio_exchange_betdaq.UseVisualStyleBackColor = true;
            this.radio_exchange_betdaq.Visible = false;
            // 
            // txtpassword2
            // 
            this.txtpassword2.Location = new System.Drawing.Point(150, 91);
            this.txtpassword2.Name = "txtpassword2";
            this.txtpassword2.PasswordChar = '*';
            this.txtpassword2.Size = new System.Drawing.Size(104, 21);
            this.txtpassword2.TabIndex = 14;
            // 
            // txtusername2
            // 
            this.txtusername2.Location = new System.Drawing.Point(150, 67);
            this.txtusername2.Name = "txtusername2";
            this.txtusername2.Size = new System.Drawing.Size(104, 21);
            this.txtusername2.TabIndex = 13;
            // 
            // password_bq
            // 
            this.password_bq.Location = new System.Drawing.Point(3, 30);
            this.password_bq.Name = "password_bq";
            this.password_bq.Size = new System.Drawing.Size(85, 17);
            this.password_bq.TabIndex = 12;
            this.password_bq.Text = "Password_BQ";
            this.password_bq.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // username_bq
            // 
            this.username_bq.Location = new System.Drawing.Point(3, 7);
            this.username_bq.Name = "username_bq";
            this.username_bq.Size = new System.Drawing.Size(94, 21);
            this.username_bq.TabIndex = 11;
            this.username_bq.Text = "Username_BQ";
            this.username_bq.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // radio_exchange_both
            // 
            this.radio_exchange_both.AutoSize = true;
            this.radio_exchange_both.Location = new System.Drawing.Point(74, 169);
            this.radio_exchange_both.Name = "radio_exchange_both";
            this.radio_exchange_both.Size = new System.Drawing.Size(51, 17);
            this.radio_exchange_both.TabIndex = 15;
            this.radio_exchange_both.Text = "Both";
            this.radio_exchange_both.UseVisualStyleBackColor = true;
            this.radio_exchange_both.Visible = false;
            this.radio_exchange_both.CheckedChanged += new System.EventHandler(this.radio_exchange_both_CheckedChanged);
            // 
            // bq_co_uk
            // 
            this.bq_co_uk.AutoSize = true;
            this.bq_co_uk.Checked = false;
            this.bq_co_uk.Enabled = false;
            this.bq_co_uk.Location = new System.Drawing.Point(5, 11);
            this.bq_co_uk.Name = "bq_co_uk";
            this.bq_co_uk.Size = new System.Drawing.Size(100, 17);
            this.bq_co_uk.TabIndex = 16;
            this.bq_co_uk.TabStop = true;
            this.bq_co_uk.Text = "Betdaq.co.uk";
            this.bq_co_uk.UseVisualStyleBackColor = true;
            // 
            // bq_com
            // 
            this.bq_com.AutoSize = true;
            this.bq_com.Checked = true;
            this.bq_com.Location = new System.Drawing.Point(5, 30);
            this.bq_com.Name = "bq_com";
            this.bq_com.Size = new System.Drawing.Size(93, 17);
            this.bq_com.TabIndex = 17;
            this.bq_com.Text = "Betdaq.com";
            this.bq_com.UseVisualStyleBackColor = true;
            // 
            // bq_server
            // 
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
            // 
            // proxy_support
            // 
            this.proxy_support.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.proxy_support.AutoSize = true;
            this.proxy_support.Location = new System.Drawing.Point(61, 217);
            this.proxy_support.Name = "proxy_support";
            this.proxy_support.Size = new System.Drawing.Size(150, 17);
            this.proxy_support.TabIndex = 20;
            this.proxy_support.Text = "Use IE Proxy Settings";
            this.proxy_support.UseVisualStyleBackColor = true;
            this.proxy_support.CheckedChanged += new System.EventHandler(this.proxy_support_CheckedChanged);
            this.proxy_support.Click += new System.EventHandler(this.proxy_support_Clicked);
            // 
            // login_remember
            // 
            this.login_remember.AutoSize = true;
            this.login_remember.Location = new System.Drawing.Point(239, 38);
            this.login_remember.Name = "login_remember";
            this.login_remember.Size = new System.Drawing.Size(15, 14);
            this.login_remember.TabIndex = 21;
            this.login_remember.UseVisualStyleBackColor = true;
            this.login_remember.CheckedChanged += new System.EventHandler(this.login_remember_CheckedChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(157, 36);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(78, 16);
            this.label5.TabIndex = 22;
            this.label5.Text = "remember";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.l_version,
            this.spacefill,
            this.serverstatus,
            this.label_servicestatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 527);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(357, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 24;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // l_version
            // 
            this.l_version.Name = "l_version";
            this.l_version.Size = new System.Drawing.Size(0, 17);
            // 
            // spacefill
            // 
            this.spacefill.Name = "spacefill";
            this.spacefill.Size = new System.Drawing.Size(263, 17);
            this.spacefill.Spring = true;
            // 
            // serverstatus
            // 
            this.serverstatus.IsLink = true;
            this.serverstatus.Name = "serverstatus";
            this.serverstatus.Size = new System.Drawing.Size(0, 17);
            this.serverstatus.Tag = "";
            // 
            // label_servicestatus
            // 
            this.label_servicestatus.IsLink = true;
            this.label_servicestatus.Name = "label_servicestatus";
            this.label_servicestatus.Size = new System.Drawing.Size(79, 17);
            this.label_servicestatus.Tag = "http://service.betfair.info";
            this.label_servicestatus.Text = "Service Status";
            this.label_servicestatus.Click += new System.EventHandler(this.label_servicestatus_Click);
            // 
            // groupBox_updates
            // 
            this.groupBox_updates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox_updates.Controls.Add(this.label_newversion);
            this.groupBox_updates.Controls.Add(this.label_updates);
            this.groupBox_updates.Controls.Add(this.button_update);
            this.groupBox_updates.Location = new System.Drawing.Point(10, 240);
            this.groupBox_updates.Name = "groupBox_updates";
            this.groupBox_updates.Size = new System.Drawing.Size(335, 64);
            this.groupBox_updates.TabIndex = 27;
            this.groupBox_updates.TabStop = false;
            this.groupBox_updates.Text = "Updates";
            this.groupBox_updates.Visible = false;
            // 
            // label_newversion
            // 
            this.label_newversion.AutoSize = true;
            this.label_newversion.Location = new System.Drawing.Point(6, 40);
            this.label_newversion.Name = "label_newversion";
            this.label_newversion.Size = new System.Drawing.Size(0, 13);
            this.label_newversion.TabIndex = 29;
            // 
            // label_updates
            // 
            this.label_updates.AutoSize = true;
            this.label_updates.Location = new System.Drawing.Point(6, 20);
            this.label_updates.Name = "label_updates";
            this.label_updates.Size = new System.Drawing.Size(0, 13);
            this.label_updates.TabIndex = 28;
            // 
            // button_update
            // 
            this.button_update.Location = new System.Drawing.Point(181, 35);
            this.button_update.Name = "button_update";
            this.button_update.Size = new System.Drawing.Size(95, 23);
            this.button_update.TabIndex = 27;
            this.button_update.Text = "Install Now";
            this.button_update.UseVisualStyleBackColor = true;
            this.button_update.Visible = false;
            this.button_update.Click += new System.EventHandler(this.button_update_Click);
            // 
            // registrationPanel1
            // 
            this.registrationPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.registrationPanel1.Location = new System.Drawing.Point(2, 310);
            this.registrationPanel1.Name = "registrationPanel1";
            this.registrationPanel1.ShowDeactivate = false;
            this.registrationPanel1.Size = new System.Drawing.Size(343, 214);
            this.registrationPanel1.TabIndex = 28;
            this.registrationPanel1.Title = null;
            // 
            // button_instances
            // 
            this.button_instances.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_instances.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.button_instances.Location = new System.Drawing.Point(74, 198);
            this.button_instances.Name = "button_instances";
            this.button_instances.Size = new System.Drawing.Size(75, 23);
            this.button_instances.TabIndex = 8;
            this.button_instances.Text = "Instances";
            this.button_instances.UseVisualStyleBackColor = true;
            this.button_instances.Visible = false;
            this.button_instances.Click += new System.EventHandler(this.button_instances_Click);
            // 
            // btnLogin
            // 
            this.btnLogin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnLogin.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.btnLogin.Location = new System.Drawing.Point(211, 198);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(75, 23);
            this.btnLogin.TabIndex = 9;
            this.btnLogin.Text = "Login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // button_enterkey
            // 
            this.button_enterkey.Location = new System.Drawing.Point(169, 77);
            this.button_enterkey.Name = "button_enterkey";
            this.button_enterkey.Size = new System.Drawing.Size(137, 24);
            this.button_enterkey.TabIndex = 2;
            this.button_enterkey.Text = "Enter Key...";
            this.button_enterkey.UseVisualStyleBackColor = true;
            // 
            // button_register
            // 
            this.button_register.Location = new System.Drawing.Point(9, 77);
            this.button_register.Name = "button_register";
            this.button_register.Size = new System.Drawing.Size(137, 24);
            this.button_register.TabIndex = 3;
            this.button_register.Text = "Buy now...";
            this.button_register.UseVisualStyleBackColor = true;
            // 
            // label_register1
            // 
            this.label_register1.AutoSize = true;
            this.label_register1.Location = new System.Drawing.Point(6, 17);
            this.label_register1.Name = "label_register1";
            this.label_register1.Size = new System.Drawing.Size(14, 13);
            this.label_register1.TabIndex = 4;
            this.label_register1.Text = "1";
            this.label_register1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_register2
            // 
            this.label_register2.AutoSize = true;
            this.label_register2.Location = new System.Drawing.Point(6, 44);
            this.label_register2.Name = "label_register2";
            this.label_register2.Size = new System.Drawing.Size(14, 13);
            this.label_register2.TabIndex = 5;
            this.label_register2.Text = "2";
            this.label_register2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button_trial
            // 
            this.button_trial.Location = new System.Drawing.Point(93, 68);
            this.button_trial.Name = "button_trial";
            this.button_trial.Size = new System.Drawing.Size(137, 24);
            this.button_trial.TabIndex = 6;
            this.button_trial.Text = "Start Trial...";
            this.button_trial.UseVisualStyleBackColor = true;
            this.button_trial.Visible = false;
            // 
            // groupBox_registration
            // 
            this.groupBox_registration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox_registration.Controls.Add(this.button_trial);
            this.groupBox_registration.Controls.Add(this.label_register2);
            this.groupBox_registration.Controls.Add(this.label_register1);
            this.groupBox_registration.Controls.Add(this.button_register);
            this.groupBox_registration.Controls.Add(this.button_enterkey);
            this.groupBox_registration.Location = new System.Drawing.Point(12, 100);
            this.groupBox_registration.Name = "groupBox_registration";
            this.groupBox_registration.Size = new System.Drawing.Size(333, 110);
            this.groupBox_registration.TabIndex = 25;
            this.groupBox_registration.TabStop = false;
            this.groupBox_registration.Text = "Registration";
            this.groupBox_registration.Visible = false;
            // 
            // frmLogin
            // 
            this.AcceptButton = this.btnLogin;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(357, 549);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.button_instances);
            this.Controls.Add(this.registrationPanel1);
            this.Controls.Add(this.groupBox_updates);
            this.Controls.Add(this.groupBox_registration);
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
            this.Controls.Add(this.numSoftwareId);
            this.Controls.Add(this.numProductId);
            this.Controls.Add(this.login_username);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Login";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmLogin_FormClosed);
            this.Load += new System.EventHandler(this.frmLogin_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numProductId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSoftwareId)).EndInit();
            this.bq_server.ResumeLayout(false);
            this.bq_server.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox_updates.ResumeLayout(false);
            this.groupBox_updates.PerformLayout();
            this.groupBox_registration.ResumeLayout(false);
            this.groupBox_registration.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Returns the loaded and stamped instance, or null when loading fails or throws; both
        /// login paths assign the result straight to SelectedInstance.
        /// </summary>
        private InstanceInfo HandleInstance(InstanceInfo instance)
        {
            try
            {
                // The CreateNewInstance marker is swapped for a real instance before loading. A
                // null from LoadInstance means the instance is no longer available, and the caller
                // disables login and reloads the list.
                if (instance is CreateNewInstance)
                {
                    // CreateInstance is given null here, and its result goes through the same
                    // LoadInstance step as an existing instance.
                    instance = this.InstanceManager.CreateInstance(null);
                }
                instance = this.InstanceManager.LoadInstance(instance);

                if (instance != null)
                {
                    // LASTUSE, stored in ticks, is what the load step sorts on to preselect the
                    // most recently used instance. ACCOUNT is copied back into the username box
                    // when this instance is selected again.
                    instance.UpdateInfo(new Dictionary<string, string>() { { "LASTUSE", DateTime.Now.Ticks.ToString() }, { "ACCOUNT", LoginTask.username } }, true);
                }
                else
                {
                    // The message is shown here; the caller then disables login and reloads the
                    // instance list.
                    MessageBox.Show("It seems that this instance isn't still available.\nPlease choose another.", "Error");
                    instance = null;
                }
                return instance;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.StackTrace, ex.Message);
                Utilities.Exc(ex);
            }
            // Reached only after an exception, so a thrown load is treated by the caller like an
            // unavailable instance.
            return null;
        }

        /// <summary>
        /// Saves the username, sets up the proxy, narrows the exchange, then logs in to Betdaq
        /// and/or Betfair in that order. The form closes only after HandleInstance succeeds: in
        /// Betdaq-only mode inside the Betdaq block, otherwise at the end of the Betfair block.
        /// Each failure shows a message and returns with the form open, except a thrown Betdaq
        /// balance request.
        /// </summary>
        private async void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // SaveControlProperty receives just the username box, with the same extra pair
                // Load passes for that key.
                List<Control> l = new List<Control>();
                l.Add(this.login_username);
                var pairs = new Dictionary<string, string> {
                { "login_username", "WeldeRex" }
            };
                // The username is persisted before any exchange call, so it is saved even when the
                // login fails.
                Utilities.SaveControlProperty(l, pairs);
                if (Utilities.GetProperty("PROXY_SUPPORT") == "1")
                {
                    // Uses the system proxy with the logged-on user's credentials. The proxy is
                    // stored statically so the Betdaq and Betfair services can share it.
                    frmLogin.webProxy = System.Net.WebProxy.GetDefaultProxy();
                    frmLogin.webProxy.UseDefaultCredentials = true;
                }

                try
                {

                    // When both exchanges are offered, the radio choice narrows EXCHANGE to the
                    // chosen value. Every check below reads the narrowed value.
                    if (configuredExchange == null)
                    {
                        // Read once, on the first click, before any narrowing below overwrites the
                        // setting.
                        configuredExchange = Settings1.Default.EXCHANGE;
                    }
                    if (configuredExchange == "BOTH")
                    {
                        if (this.radio_exchange_betfair.Checked)
                        {
                            Settings1.Default.EXCHANGE = "BETFAIR";
                        }
                        else if (this.radio_exchange_betdaq.Checked)
                        {
                            Settings1.Default.EXCHANGE = "BETDAQ";
                        }
                        else
                        {
                            // With the Both radio checked the setting stays BOTH, and both blocks
                            // below run.
                            Settings1.Default.EXCHANGE = "BOTH";
                        }
                    }


                    #region betdaq
                    if (Settings1.Default.EXCHANGE == "BETDAQ" || Settings1.Default.EXCHANGE == "BOTH")
                    {
                        // In BOTH mode Betdaq uses the second username/password pair, and the main
                        // pair is left for Betfair. With Betdaq alone the main pair is used.
                        if (Settings1.Default.EXCHANGE == "BOTH")
                        {
                            LoginTask.username = this.txtusername2.Text;
                        }
                        else
                        {
                            LoginTask.username = this.login_username.Text;
                        }
                        if (Settings1.Default.EXCHANGE == "BOTH")
                        {
                            LoginTask.password = this.txtpassword2.Text;
                        }
                        else
                        {
                            LoginTask.password = this.txtPassword.Text;
                        }

                        // The secure and read-only endpoints share one base URL. bq_co_uk starts
                        // unchecked and disabled, so unless it is checked the .com base is used.
                        var url1 = (bq_co_uk.Checked ? Settings1.Default.BETDAQ_BASEURL : Settings1.Default.BETDAQ_BASEURL_COM)
                            + Settings1.Default.BETDAQ_SECUREURL;
                        var url2 = (bq_co_uk.Checked ? Settings1.Default.BETDAQ_BASEURL : Settings1.Default.BETDAQ_BASEURL_COM)
                             + Settings1.Default.BETDAQ_READONLYURL;
                        // Both agents are stored in Form1 static fields before the balance check,
                        // so they are replaced on every Betdaq attempt, whether it succeeds or
                        // not.
                        Form1._readonlyAgent = new GBE_Data.ReadonlyServiceAgent(url2, LoginTask.username);
                        Form1._secureAgent = new GBE_Data.SecureServiceAgent(url1, LoginTask.username, LoginTask.password);

                        // A separate SOAP proxy, pointed at the secure URL, runs the credential
                        // check below.
                        Form1._secure = new SecureService();
                        Form1._secure.Url = url1;
                        if (Utilities.GetProperty("PROXY_SUPPORT") == "1")
                        {
                            Form1._secure.Proxy = webProxy;
                        }
                        // The header carries the credentials on each call, with API version 2 and
                        // English as the language.
                        ExternalApiHeader header = new ExternalApiHeader();
                        header.version = 2;
                        header.username = LoginTask.username;
                        header.password = LoginTask.password;
                        header.applicationIdentifier = "YOUR_APPLICATION_IDENTIFIER";
                        header.languageCode = "en";
                        Form1._secure.ExternalApiHeaderValue = header;

                        try
                        {
                            // The balance request doubles as the credential check; the Betdaq path
                            // has no separate login call.
                            GetAccountBalancesResponse resp = Form1._secure.GetAccountBalances(new GetAccountBalancesRequest());
                            // Return code 0 means accepted; any other code is reported from its
                            // Description.
                            if (resp.ReturnStatus.Code == 0)
                            {
                                // Set before the licence check and before the currency is copied.
                                Form1.loginStatus = LoginErrorEnum.OK;
                                GBE_Data.DataObjects.AccountBalances balances = new GBE_Data.DataObjects.AccountBalances();
                                balances.Currency = resp.Currency;
                                balances.AvailableFunds = resp.AvailableFunds;
                                balances.Balance = resp.Balance;
                                balances.Credit = resp.Credit;
                                balances.Exposure = resp.Exposure;

                                // The Betdaq timestamp is converted to UTC before the difference
                                // is taken. A positive result means the server clock is ahead,
                                // e.g. server 12:00:05 minus local 12:00:00 gives +5 s.
                                var dt = resp.Timestamp;
                                dt = dt.ToUniversalTime();
                                Form1.api_time_diff = dt.Subtract(Utilities.ToBST(DateTime.Now));

                                // The salt is fixed, so the same username always yields the same
                                // passphrase. 20 derived bytes encode to 28 Base64 characters (7
                                // groups of 4, ending in one '=').
                                byte[] salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
                                // The (string, byte[]) constructor of Rfc2898DeriveBytes uses
                                // HMAC-SHA1 with 1000 iterations by default.
                                string passphrase = Convert.ToBase64String(
                                    (new Rfc2898DeriveBytes(LoginTask.username, salt)).GetBytes(20));

                                // Under the WinForms synchronization context, the code after this
                                // await resumes on the UI thread, so the controls below can be
                                // touched directly.
                                BetBot.Licensing.ValidLic valid = await
                                    BetBot.Licensing.Lic.ServerLic(passphrase);
                                // A null or empty licence string means the licence server refused
                                // the passphrase. Login is re-enabled and stops before the
                                // currency or instance is touched.
                                if (String.IsNullOrEmpty(valid.Lic))
                                {
                                    string message = valid.Message;
                                    MessageBox.Show("Licence Error: " + message, "Login Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    btnLogin.Enabled = true;
                                    return;
                                }

                                // Currency is recorded only after the licence check passes.
                                Form1.currency = balances.Currency;

                                // In BOTH mode the Betdaq block neither handles the instance nor
                                // closes the form. The Betfair block below does both, so the
                                // instance is loaded and stamped once.
                                if (Settings1.Default.EXCHANGE != "BOTH")
                                {
                                    // Betdaq-only path: the form closes here once the instance
                                    // loads.
                                    this.SelectedInstance = HandleInstance(SelectedInstance);
                                    if (this.SelectedInstance == null)
                                    {
                                        // Login stays disabled until a new selection triggers
                                        // frmLogin_PropertyChanged, and the reload refreshes the
                                        // manager's instance list.
                                        this.btnLogin.Enabled = false;
                                        this.WriteInstanceText(selectedinstance);
                                        InstanceManager.LoadAllInstances();
                                        // Marks the login as failed even though the exchange
                                        // accepted the credentials.
                                        Form1.loginStatus = BetBot.betfair.GlobalService.LoginErrorEnum.LOGIN_UNAUTHORIZED;
                                    }
                                    else
                                    {
                                        Close();
                                    }
                                }
                            }
                            else
                            {
                                // A non-zero Betdaq return code keeps the form open, and the
                                // button is re-enabled below.
                                MessageBox.Show("The API returned the following error codes\r\n\r\nLogin Error Code:   " +
                                    resp.ReturnStatus.Description.ToString().Replace("_", " "),
                                    "Login Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                // Focus returns to the main password box.
                                txtPassword.Focus();
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("The API returned the following error codes\r\n\r\nLogin Error Code:   " +
                            ex.Message,
                            "Login Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                            // A thrown Betdaq balance request ends the whole application rather
                            // than returning to the form. Any other exception in the outer try is
                            // reported as a connection error.
                            Application.Exit();
                            this.Close();
                            return;
                        }
                        // Reached after a Betdaq failure code, or after success in BOTH mode,
                        // where the Betfair step follows.
                        btnLogin.Enabled = true;
                    #endregion
                    }
                    if (Settings1.Default.EXCHANGE == "BETFAIR" || Settings1.Default.EXCHANGE == "BOTH")
                    {
                        // Disabled during the blocking Betfair call. Every failure path below
                        // re-enables it.
                        btnLogin.Enabled = false;
                        // Betfair uses the main username/password pair, in BOTH mode too.
                        LoginTask.username = this.login_username.Text;
                        LoginTask.password = this.txtPassword.Text;
                        // productId is sent as 0, and softwareId starts from SoftwareId1.
                        LoginTask.productId = 0;
                        LoginTask.softwareId = SoftwareId1;
                        // The login time goes through ToBST, the same conversion used for the
                        // clock offsets.
                        LoginTask.loginDateTime = Utilities.ToBST(DateTime.Now);

                       // A new service object on each click, given the shared proxy when
                       // PROXY_SUPPORT is "1".
                       BetBot.betfair.GlobalService.BFGlobalService _service = new BetBot.betfair.GlobalService.BFGlobalService();
                        if (Utilities.GetProperty("PROXY_SUPPORT") == "1")
                        {
                            _service.Proxy = frmLogin.webProxy;
                        }
                        BetBot.betfair.GlobalService.LoginReq req = new BetBot.betfair.GlobalService.LoginReq();
                        req.username = LoginTask.username;
                        req.password = LoginTask.password;
                        req.productId = LoginTask.productId;
                        req.vendorSoftwareId = LoginTask.softwareId;


                        // A synchronous call, so the UI thread waits for it; a network failure
                        // throws into the catch below, which reports a connection error.
                        BetBot.betfair.GlobalService.LoginResp resp = _service.login(req);
                        // The Betfair timestamp is used as returned and kept both as the current
                        // exchange time and as the offset from local time passed through ToBST.
                        Form1.BSTDateTimeNow = resp.header.timestamp;
                        // Unlike the Betdaq path, the timestamp is used as returned, with no
                        // conversion to UTC.
                        var dt = resp.header.timestamp;
                        Form1.api_time_diff = dt.Subtract(Utilities.ToBST(DateTime.Now));

                        // Only a well-formed reply whose login error is INVALID_VENDOR_SOFTWARE_ID
                        // triggers one retry with SoftwareId2. If that also fails the same way,
                        // the user is asked to register as a vendor and the login stops.
                        if (resp.header.errorCode == 0 && resp.errorCode == LoginErrorEnum.INVALID_VENDOR_SOFTWARE_ID)
                        {
                            //Try again with another software id
                            LoginTask.softwareId = SoftwareId2;
                            req.vendorSoftwareId = LoginTask.softwareId;
                            // The same request object is sent again with only vendorSoftwareId
                            // changed.
                            resp = _service.login(req);
                            if (resp.header.errorCode == 0 && resp.errorCode == LoginErrorEnum.INVALID_VENDOR_SOFTWARE_ID)
                            {
                                frmLogin.AskUserToRegisterAsVendor();
                                txtPassword.Focus();
                                btnLogin.Enabled = true;
                                return;
                            }
                        }
                        // A non-zero header code or login code aborts. Underscores in the enum
                        // names are shown as spaces.
                        if (resp.header.errorCode != 0 || resp.errorCode != 0)
                        {
                            // The message lists the header code first, then the login code,
                            // separated by a comma.
                            MessageBox.Show("The API returned the following error codes\r\n\r\nLogin Error Code:   " +
                                resp.header.errorCode.ToString().Replace("_", " ") + ", " + resp.errorCode.ToString().Replace("_", " "),
                                "Login Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            txtPassword.Focus();
                            btnLogin.Enabled = true;
                            return;
                        }
                        // The session token is handed over before the form records the login
                        // status and currency.
                        SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                        // resp.errorCode is zero at this point, because non-zero codes returned
                        // above.
                        Form1.loginStatus = resp.errorCode;
                        Form1.currency = resp.currency;

                        // In BOTH mode this is the single instance load, after Betdaq succeeded
                        // above.
                        this.SelectedInstance = HandleInstance(SelectedInstance);
                        if (this.SelectedInstance == null)
                        {
                            this.btnLogin.Enabled = false;
                            this.WriteInstanceText(selectedinstance);
                            InstanceManager.LoadAllInstances();
                            Form1.loginStatus = BetBot.betfair.GlobalService.LoginErrorEnum.LOGIN_UNAUTHORIZED;
                            return;
                        }

                        // Close is reached only with a non-null SelectedInstance.
                        Close();
                    }
                }
                catch (Exception ex)
                {
                    // Catches anything thrown outside the Betdaq balance block, the Betfair login
                    // included, and logs it before telling the user.
                    Utilities.Exc(ex);
                    MessageBox.Show("It seems that a valid connection with the Internet does not exist.\r\n" +
                        " Check your Internet connection and click \"OK\" to try again.", "Connection Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtPassword.Focus();
                    btnLogin.Enabled = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.StackTrace, ex.Message);
                Utilities.Exc(ex);
            }
        }

        /// <summary>
        /// Static so that it can be called without a form instance.
        /// </summary>
        public static void AskUserToRegisterAsVendor()
        {
            // Yes opens the vendor registration page with the shell's default handler; No does
            // nothing.
            if (MessageBox.Show("Please register your Betfair username, in order to be able to login.", "Warning",
                MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Process.Start("http://www.vendor.example/vendorAPI/regtrial.html");
            }
        }

        /// <summary>
        /// Both ids start at 0. The login sends SoftwareId1 first and sends SoftwareId2 only on the
        /// retry above.
        /// </summary>
        public static int SoftwareId1 = 0;
        public static int SoftwareId2 = 0;


        /// <summary>
        /// Raised by OnPropertyChanged; the form subscribes to it in its own constructor.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local so that it cannot become null between the check and the
        /// call.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Starts as EXPIRED in Load and changes only through RegistrationPanel_StatusEventChanged;
        /// the setter raises no PropertyChanged, so that handler sets the login controls itself.
        /// </summary>
        public BetBot.StatusEnum RegistrationStatus
		{
			get;
			private set;
		}

		private void RegistrationPanel_StatusEventChanged(object o, BetBot.StatusEventArgs e)
		{
			try
			{
				// Stored first, so a later selection change checks the login button against the
				// new status.
				this.RegistrationStatus = e.Status;
				// Every status except EXPIRED unlocks the credential fields and the login button.
				this.EnableLoginControls((e.Status != BetBot.StatusEnum.EXPIRED));
				Utilities.write("\nAUTOMATIC UPDATES: -10", Form1.debugweek);
				if (Utilities.GetProperty("ENABLE_UPDATES") == "1")
				{
					Utilities.write("\nAUTOMATIC UPDATES: -11", Form1.debugweek);
					// GetUpdatesExpires is nullable, and null fails the check below.
					var date = this.RegistrationPanel.GetUpdatesExpires;
					// An update is allowed only for ACTIVE_FULL with an updates expiry more than
					// one hour away. A missing expiry counts as not allowed.
					if ((e.Status == BetBot.StatusEnum.ACTIVE_FULL) && (date.HasValue) && (date.Value.Subtract(DateTime.Now).TotalHours > 1))
					{
						// Example: an expiry 3 hours away gives 3 > 1 and reaches this branch; one
						// 30 minutes away gives 0.5 and falls to the message.
						Utilities.write("\nAUTOMATIC UPDATES: -12", Form1.debugweek);
					}
					else
					{
						// The label sits in groupBox_updates, which Load hides when activation is
						// off.
						this.label_updates.Text = "Your registration status doesn't allow\nproduct updates.";
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.StackTrace, ex.Message);
				Utilities.Exc(ex);
			}
		}

        /// <summary>
        /// Runs updater.exe from the program's folder with /justcheck, then again with /checknow
        /// when it reports an update. The results change only label_updates, and exceptions are
        /// shown in a message box.
        /// </summary>
        public void CheckForUpdates(string regkey)
        {
            Utilities.write("\nAUTOMATIC UPDATES: 1", Form1.debugweek);
            string location = Path.GetDirectoryName(Application.ExecutablePath);
            // Path.GetDirectoryName drops the executable's name, so the updater is looked up next
            // to it.
            location += "\\updater.exe";
            this.label_updates.Text = "Checking for updates...";
            try
            {
                Utilities.write("\nAUTOMATIC UPDATES: 2", Form1.debugweek);
                // If updater.exe is missing, Process.Start throws and the catch below reports it.
                var p = Process.Start(location, "/justcheck");
                // Waits at most 5 seconds. If the updater is still running, the label keeps
                // "Checking for updates...".
                p.WaitForExit(5000);
                if (!p.HasExited)
                {
                    Utilities.write("\nAUTOMATIC UPDATES: 3", Form1.debugweek);
                }
                else
                {
                    // "X" gives uppercase hex without padding. A negative exit code prints as its
                    // 32-bit two's complement, e.g. -1 → "FFFFFFFF".
                    if (p.ExitCode.ToString("X") == "E0000011")
                    {
                        Utilities.write("\nAUTOMATIC UPDATES: 4", Form1.debugweek);
                        this.label_updates.Text = "You have the latest version installed.";
                    }
                    else if (p.ExitCode == 0)
                    {
                        Utilities.write("\nAUTOMATIC UPDATES: 5", Form1.debugweek);
                        this.label_updates.Text = "There is a new update available.";
                        // This wait has no timeout, so the calling thread blocks until the updater
                        // exits.
                        p = Process.Start(location, "/checknow");
                        p.WaitForExit();
                        Utilities.write("\nAUTOMATIC UPDATES: 6", Form1.debugweek);
                        if (p.ExitCode != 0)
                        {
                            // A non-zero exit from /checknow returns before the final trace write.
                            return;
                        }

                    }
                }
                // Reached when the first check timed out, when it exited with another code, or
                // when /checknow exited with 0; the label keeps whatever text was set above.
                Utilities.write("\nAUTOMATIC UPDATES: 7", Form1.debugweek);
                
            }
            catch (Exception ex)
            {
                // Only the message is shown here, unlike the stack-trace boxes elsewhere.
                MessageBox.Show(ex.Message);
                Utilities.Exc(ex);
            }
        }


        private void automaticUpdater1_ClosingAborted(object sender, EventArgs e)
        {
        }

        private void automaticUpdater1_Cancelled(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called with the result of the registration status test. It sets btnLogin directly, and
        /// frmLogin_PropertyChanged overrides that on the next selection change.
        /// </summary>
        private void EnableLoginControls(bool enable)
        {
            this.login_username.Enabled = enable;
            this.txtPassword.Enabled = enable;
            this.login_remember.Enabled = enable;
            this.txtpassword2.Enabled = enable;
            this.txtusername2.Enabled = enable;
            this.proxy_support.Enabled = enable;
            this.btnLogin.Enabled = enable;
            this.bq_com.Enabled = enable;
            // bq_co_uk is always disabled and hidden here, whatever the enable flag is.
            this.bq_co_uk.Enabled = false;
            this.bq_co_uk.Visible = false;
        }


        /// <summary>
        /// Read-only access to the designer's panel, used by Load and by the status handler.
        /// </summary>
        public BetBot.RegistrationPanel RegistrationPanel
        {
            get { return this.registrationPanel1; }
        }

        private void frmLogin_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Only the second credential pair follows this radio button. The other visibility settings
        /// are made in Load.
        /// </summary>
        private void radio_exchange_both_CheckedChanged(object sender, EventArgs e)
        {
            // Example: checking Both shows the four Betdaq credential controls; picking Betfair or
            // Betdaq unchecks Both, which raises this handler again and hides them.
            if (this.radio_exchange_both.Checked)
            {
                this.txtpassword2.Visible = true;
                this.txtusername2.Visible = true;
                this.username_bq.Visible = true;
                this.password_bq.Visible = true;
            }
            else
            {
                this.txtpassword2.Visible = false;
                this.txtusername2.Visible = false;
                this.username_bq.Visible = false;
                this.password_bq.Visible = false;
            }
        }

        private void proxy_support_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each change is saved immediately, with no extra defaults.
        /// </summary>
        private void login_remember_CheckedChanged(object sender, EventArgs e)
        {
            // SaveControlProperty receives just this checkbox, so a toggle is stored even if the
            // user never logs in.
            List<Control> l = new List<Control>();
            l.Add(this.login_remember);
            Utilities.SaveControlProperty(l, new Dictionary<string, string> { });
        }

        private void proxy_support_CheckedChanged(object sender, EventArgs e)
        {
            // Saved immediately, the same way as login_remember.
            List<Control> l = new List<Control>();
            l.Add(this.proxy_support);
            Utilities.SaveControlProperty(l, new Dictionary<string, string> { });
        }

        /// <summary>
        /// Only label_servicestatus subscribes to this handler, so sender is that label.
        /// </summary>
        private void label_servicestatus_Click(object sender, EventArgs e)
        {
            // The Tag holds the address set in the designer, and the shell opens it.
            Process.Start((sender as ToolStripStatusLabel).Tag.ToString());
            // Resetting LinkVisited keeps the link in its unvisited colour after each click.
            this.label_servicestatus.LinkVisited = false;
        }

        private void button_update_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even of the same value, which
        /// refreshes the login button and the title.
        /// </summary>
        public InstanceInfo SelectedInstance
        {
            get
            {
                return this.selectedinstance;
            }
            private set
            {
                this.selectedinstance = value;
                this.OnPropertyChanged("SelectedInstance");
            }
        }

        /// <summary>
        /// The menu is refilled whether or not OK was pressed, since the dialog may have added or
        /// removed instances.
        /// </summary>
        private void button_instances_Click(object sender, EventArgs e)
        {
            // The dialog shares this form's InstanceManager, so instances it creates or removes
            // appear when the menu is refilled.
            var f = new FormInstances(InstanceManager);
            var d = f.ShowDialog(this);
            if (d == DialogResult.OK && f.SelectedInstance != null)
            {
                // Refilled before the assignment, so frmLogin_PropertyChanged can find and check
                // the new selection's menu item.
                this.FillInstancesContextMenu();
                this.SelectedInstance = f.SelectedInstance;
            }
            else
            {
                // Without OK or a selection, the previous SelectedInstance is kept.
                this.FillInstancesContextMenu();
            }
            // The dialog is shown modally, so it is disposed here once it has closed.
            f.Dispose();
        }

    }
}
