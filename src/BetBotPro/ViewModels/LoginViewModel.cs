/*
 * Drives the startup window that first checks the licence and then logs in to an exchange. It
 * switches between a licence panel and a login panel through two Visibility properties and resizes
 * the main window to match. The constructor runs the licence check, loads the saved instances and
 * selects the first one, restores a stored username, and fills the endpoint list for the chosen
 * exchange; later steps read SelectedInstance and AuthVM, so this order matters. Licence commands
 * send the trimmed email or token to Lic and show its reply in LicMessage. When a login path
 * succeeds, it marks the selected instance with UpdateInstance, invokes CloseAction and opens the
 * main window through ApplicationController.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Licence;
using BetBotPro.Settings;
using BetBotPro.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace BetBotPro.ViewModels
{
    public class LoginViewModel : NotifyPropertyBase
    {
        private readonly IMsgBoxService messageService;

        /// <summary>
        /// Re-entry guard for DoLogin: while an awaited authentication is still running, further
        /// LoginCommand executions return at once. The finally block resets it after every outcome,
        /// including failures.
        /// </summary>
        private bool _doLoginIsAuthenticating;

        /// <summary>
        /// Set by the view and invoked without a null check on every successful login and on the
        /// rejected interactive-licence branch, so it must be assigned before any login can
        /// complete.
        /// </summary>
        public Action CloseAction { get; set; }

        /// <summary>
        /// Invoked without a null check by DoLoginManager, so it must be assigned before the login
        /// panel is reopened from the licence panel.
        /// </summary>
        public Action ResetLoginAction { get; set; }

        public AuthenticationViewModel AuthVM { get; set; }

        public DelegateCommand LoginCommand { get; set; }

        public DelegateCommand LicenceManagerCommand { get; set; }

        public DelegateCommand LoginManagerCommand { get; set; }

        public DelegateCommand RequestTrialCommand { get; set; }

        public DelegateCommand RegisterTokenCommand { get; set; }

        public DelegateCommand ResendTokenCommand { get; set; }

        public DelegateCommand ResetPcIdCommand { get; set; }

        public DelegateCommand BuyCommand { get; set; }

        public DelegateCommand InstanceCommand { get; set; }

        private List<Instance> instanceItems;

        private Instance selectedInstance;

        private bool instanceIsEnabled;

        private bool instanceWarningVisible;

        private string newInstanceTextBoxText;

        private string betfairEndPoint;

        /// <summary>
        /// Created once in the constructor for the given exchange; it supplies the instance list
        /// and records which instance a successful login used.
        /// </summary>
        private InstanceSettings instanceSettings { get; set; }

        private List<string> betfairEndPointItems;

        private string betdaqEndPoint;

        private List<string> betdaqEndPointItems;

        private bool storeEncrytpedUsername;

        /// <summary>
        /// Assigned near the end of the constructor, after CheckLic has already run, and then read
        /// by the login and window-sizing branches.
        /// </summary>
        private Exchange exchange { get; set; }

        private string icon;

        private Visibility licenceViewVisibility;

        private Visibility loginViewVisibility;

        private string licMessage;

        private string licEmail;

        private string licToken;

        private string betfairInteractiveURL;

        /// <summary>
        /// The numbered steps depend on each other. RefreshInstances must run before anything reads
        /// SelectedInstance, such as the settings lookup and the endpoint setters. AuthVM must
        /// exist before BetfairEndPoint is set, because that setter builds a URL from
        /// AuthVM.CurrentUser.
        /// </summary>
        public LoginViewModel(Exchange ex, string endpoint)
        {
            LicenceViewVisibility = Visibility.Visible;
            LoginViewVisibility = Visibility.Collapsed;
            RequestTrialCommand = new DelegateCommand(DoRequestTrial);
            RegisterTokenCommand = new DelegateCommand(DoRegisterToken);
            ResendTokenCommand = new DelegateCommand(DoResendToken);
            ResetPcIdCommand = new DelegateCommand(DoResetPcId);
            BuyCommand = new DelegateCommand(DoBuy);
            LicenceManagerCommand = new DelegateCommand(DoLicenceManager);
            LoginManagerCommand = new DelegateCommand(DoLoginManager);
            // Decides the initial panel and window size from the stored licence before any
            // instance or user data is loaded.
            CheckLic();
            instanceSettings = new BetBotPro.Settings.InstanceSettings(ex);
            bool multipleInstances = true;
            int processId = Process.GetCurrentProcess().Id;
            // Looks up every process whose name matches the entry assembly's file name without
            // extension, so copies of this same executable are found.
            Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location));
            foreach (Process process in processes)
            {
                // A match needs a different process id and a main window title containing AppName;
                // the first such process ends the scan.
                if (process.Id != processId && process.MainWindowTitle.Contains(BetBotProVersion.AppName))
                {
                    multipleInstances = false;
                    break;
                }
            }
            // The flag stays true only when no other matching process was found; in that case
            // every instance's state is reset through ResetAllInstances.
            if (multipleInstances)
            {
                instanceSettings.ResetAllInstances();
            }
            messageService = new MsgBoxService();
            RefreshInstances();
            string username = "";
            // Reads the stored-username setting for the first instance, which RefreshInstances has
            // just selected, from the settings kept under Exchange.BetfairStreaming.
            var data = new ApplicationSettings(SelectedInstance.InstanceName, Exchange.BetfairStreaming).GetEncrytpedUsernameSetting();
            if (data.StoreEncrytpedUsername && !string.IsNullOrEmpty(data.UsernameEncrytped))
            {
                // The username is decrypted only when storing is switched on and a non-empty
                // cipher text exists; otherwise AuthVM starts with an empty username.
                username = StringCipher.Decrypt(data.UsernameEncrytped, "USERNAME_CIPHER_KEY_PLACEHOLDER");
                // Setting this to true runs the property's side effect, but AuthVM is still null
                // at this point, so EncrpytUsername returns without writing anything.
                StoreEncrytpedUsername = data.StoreEncrytpedUsername;
            }
            AuthVM = new AuthenticationViewModel(username);
            LoginCommand = new DelegateCommand(DoLogin);
            InstanceCommand = new DelegateCommand(DoInstanceCommand);
            exchange = ex;
            if (exchange == Exchange.Betdaq)
            {
                Icon = @"/Views/bbpBq.ico";
                // Goes through the setter, which saves the value to the selected instance's
                // settings when it differs from the current field.
                BetdaqEndPoint = endpoint;
                BetdaqEndPointItems = new List<string>
                {
                    { "Betdaq.com" }
                };
            }
            else
            {
                Icon = @"/Views/bbpBf.ico";
                BetfairEndPoint = endpoint;
                BetfairEndPointItems = new List<string>
                {
                    { "Betfair.com" },
                    { "Betfair.au" },
                    { "Betfair.au (NZ)" },
                    { "Betfair.it" },
                    { "Betfair.es" },
                    { "Betfair.ro" },
                    { "Betfair.se" }
                };
                // Called directly because the setter only rebuilds the URL when the value changes.
                // For example, if endpoint is null the field is already null, the setter skips,
                // and this call still builds the default login URL.
                ChangeInteractiveLoginEndPoint();
            }
        }

        /// <summary>
        /// Builds the interactive login page URL for the selected Betfair endpoint, with
        /// AuthVM.CurrentUser.AppKeyLive as the product parameter. "Betfair.au" and "Betfair.au
        /// (NZ)" produce the same URL. Any value not listed, including "Betfair.com" and null,
        /// falls through to the default host. AuthVM must not be null when this runs.
        /// </summary>
        private void ChangeInteractiveLoginEndPoint()
        {
            if (BetfairEndPoint == "Betfair.au")
            {
                BetfairInteractiveURL = "https://identitysso.betfair.com.au/view/login?product=" + AuthVM.CurrentUser.AppKeyLive + "&url=https://www.betfair.com.au";
            }
            else if (BetfairEndPoint == "Betfair.au (NZ)")
            {
                BetfairInteractiveURL = "https://identitysso.betfair.com.au/view/login?product=" + AuthVM.CurrentUser.AppKeyLive + "&url=https://www.betfair.com.au";
            }
            else if (BetfairEndPoint == "Betfair.it")
            {
                BetfairInteractiveURL = "https://identitysso.betfair.it/view/login?product=" + AuthVM.CurrentUser.AppKeyLive + "&url=https://www.betfair.it";
            }
            else if (BetfairEndPoint == "Betfair.es")
            {
                BetfairInteractiveURL = "https://identitysso.betfair.es/view/login?product=" + AuthVM.CurrentUser.AppKeyLive + "&url=https://www.betfair.es";
            }
            else if (BetfairEndPoint == "Betfair.ro")
            {
                BetfairInteractiveURL = "https://identitysso.betfair.ro/view/login?product=" + AuthVM.CurrentUser.AppKeyLive + "&url=https://www.betfair.ro";
            }
            else if (BetfairEndPoint == "Betfair.se")
            {
                BetfairInteractiveURL = "https://identitysso.betfair.se/view/login?product=" + AuthVM.CurrentUser.AppKeyLive + "&url=https://www.betfair.se";
            }
            else
            {
                BetfairInteractiveURL = "https://identitysso.betfair.com/view/login?product=" + AuthVM.CurrentUser.AppKeyLive + "&url=https://www.betfair.com";
            }
        }

        /// <summary>
        /// Reads the licence state through Lic.ValidLic and chooses the panel from it: an empty
        /// licence string shows the licence panel, anything else shows the login panel and copies
        /// the stored email and token into the bound fields.
        /// </summary>
        private void CheckLic()
        {
            var lic = Lic.ValidLic();

            if (string.IsNullOrEmpty(lic.Lic))
            {
                LicenceViewVisibility = Visibility.Visible;
                LoginViewVisibility = Visibility.Collapsed;

                // MainWindow can be null while the application is starting, so sizing is skipped
                // then; the Visibility changes still apply.
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.Height = 450;
                    Application.Current.MainWindow.Width = 400;
                }
            }
            else
            {
                LicEmail = Lic.LicenceEmail;
                LicToken = Lic.LicenceToken;

                LicenceViewVisibility = Visibility.Collapsed;
                LoginViewVisibility = Visibility.Visible;

                if (Application.Current.MainWindow != null)
                {
                    // The login panel uses 450 by 400 for Exchange.Betdaq and 705 by 830 for every
                    // other exchange; the licence panel always uses 450 by 400.
                    if (exchange == Exchange.Betdaq)
                    {
                        Application.Current.MainWindow.Height = 450;
                        Application.Current.MainWindow.Width = 400;
                    }
                    else
                    {
                        Application.Current.MainWindow.Height = 705;
                        Application.Current.MainWindow.Width = 830;
                    }
                }
            }

            // With no message from the check, the expiry is converted to local time and shown as
            // day, short month name, year and a 24-hour time; otherwise the message itself is
            // shown.
            if (string.IsNullOrEmpty(lic.Message))
            {
                LicMessage = "Licence Expiry: " + lic.Expiry.ToLocalTime().ToString("dd-MMM-yyyy HH:mm:ss");
            }
            else
            {
                LicMessage = lic.Message ?? "";
            }
        }

        /// <summary>
        /// Switches back to the licence panel. Unlike CheckLic, this does not null-check
        /// MainWindow, so it relies on the window already existing when the command runs.
        /// </summary>
        private void DoLicenceManager(object obj)
        {
            LicenceViewVisibility = Visibility.Visible;
            LoginViewVisibility = Visibility.Collapsed;

            Application.Current.MainWindow.Height = 450;
            Application.Current.MainWindow.Width = 400;
        }

        /// <summary>
        /// Shows the login panel with the same per-exchange size that CheckLic uses, then lets the
        /// view reset its login controls through ResetLoginAction.
        /// </summary>
        private void DoLoginManager(object obj)
        {
            LicenceViewVisibility = Visibility.Collapsed;
            LoginViewVisibility = Visibility.Visible;

            if (exchange == Exchange.Betdaq)
            {
                Application.Current.MainWindow.Height = 450;
                Application.Current.MainWindow.Width = 400;
            }
            else
            {
                Application.Current.MainWindow.Height = 705;
                Application.Current.MainWindow.Width = 830;
            }

            ResetLoginAction.Invoke();
        }

        /// <summary>
        /// Async void command handler. Exceptions are logged and not rethrown, so a failed request
        /// leaves LicMessage unchanged. A null email and an email that fails Lic.IsValidEmail after
        /// trimming both produce the same prompt.
        /// </summary>
        private async void DoRequestTrial(object obj)
        {
            try
            {
                if (LicEmail == null)
                {
                    LicMessage = "Please enter a valid email address.";
                    return;
                }

                string email = LicEmail.Trim();

                if (!Lic.IsValidEmail(email))
                {
                    LicMessage = "Please enter a valid email address.";
                    return;
                }

                // The server reply is shown as is in LicMessage.
                LicMessage = await Lic.RequestTrial(email);
            }
            catch (Exception e)
            {
                NLog.Log(global::NLog.LogLevel.Error, e, "Logs");
            }
        }

        /// <summary>
        /// The token must be non-null and, once trimmed, pass Lic.IsValidGUID before it is sent.
        /// </summary>
        private async void DoRegisterToken(object obj)
        {
            try
            {
                if (LicToken == null)
                {
                    LicMessage = "Please enter a valid token.";
                    return;
                }

                string token = LicToken.Trim();

                if (!Lic.IsValidGUID(token))
                {
                    LicMessage = "Please enter a valid token.";
                    return;
                }

                LicMessage = await Lic.RegisterToken(token);

                // Re-reads the licence after registering, so a successful registration moves the
                // window to the login panel and replaces LicMessage with the expiry line or the
                // check's own message.
                CheckLic();
            }
            catch (Exception e)
            {
                NLog.Log(global::NLog.LogLevel.Error, e, "Logs");
            }
        }

        /// <summary>
        /// Same validation and reporting as DoRequestTrial, but the trimmed email is sent to
        /// Lic.ResendToken.
        /// </summary>
        private async void DoResendToken(object obj)
        {
            try
            {
                if (LicEmail == null)
                {
                    LicMessage = "Please enter a valid email address.";
                    return;
                }

                string email = LicEmail.Trim();

                if (!Lic.IsValidEmail(email))
                {
                    LicMessage = "Please enter a valid email address.";
                    return;
                }

                LicMessage = await Lic.ResendToken(email);
            }
            catch (Exception e)
            {
                NLog.Log(global::NLog.LogLevel.Error, e, "Logs");
            }
        }

        /// <summary>
        /// Same validation and reporting as DoRequestTrial, but the trimmed email is sent to
        /// Lic.ResetPcId.
        /// </summary>
        private async void DoResetPcId(object obj)
        {
            try
            {
                if (LicEmail == null)
                {
                    LicMessage = "Please enter a valid email address.";
                    return;
                }

                string email = LicEmail.Trim();

                if (!Lic.IsValidEmail(email))
                {
                    LicMessage = "Please enter a valid email address.";
                    return;
                }

                LicMessage = await Lic.ResetPcId(email);
            }
            catch (Exception e)
            {
                NLog.Log(global::NLog.LogLevel.Error, e, "Logs");
            }
        }

        /// <summary>
        /// Hands a fixed web address to Process.Start, which opens it outside the application.
        /// </summary>
        private void DoBuy(object obj)
        {
            Process.Start("https://www.vendor.example");
        }

        /// <summary>
        /// Persists the current username in encrypted form for the selected instance. Nothing is
        /// written while AuthVM is null or the username is null or empty, so an earlier stored
        /// value stays in place.
        /// </summary>
        private void EncrpytUsername()
        {
            if (AuthVM != null)
            {
                string username = AuthVM.CurrentUser.UserName;
                if (!string.IsNullOrEmpty(username))
                {
                    string encrytped = StringCipher.Encrypt(username, "USERNAME_CIPHER_KEY_PLACEHOLDER");
                    EncrytpedUsername data = new EncrytpedUsername()
                    {
                        StoreEncrytpedUsername = true,
                        UsernameEncrytped = encrytped
                    };

                    new ApplicationSettings(SelectedInstance.InstanceName, Exchange.BetfairStreaming).UpdateEncrytpedUsername(data);
                }
            }
        }

        /// <summary>
        /// Turns storing off and blanks the stored cipher text for the selected instance. This runs
        /// whenever StoreEncrytpedUsername changes to false.
        /// </summary>
        private void ClearEncrpytUsername()
        {
            EncrytpedUsername data = new EncrytpedUsername()
            {
                StoreEncrytpedUsername = false,
                UsernameEncrytped = ""
            };
            new ApplicationSettings(SelectedInstance.InstanceName, Exchange.BetfairStreaming).UpdateEncrytpedUsername(data);
        }

        /// <summary>
        /// Async void handler bound to LoginCommand. Errors are logged and never surfaced. A failed
        /// authentication simply returns with the window still open, leaving any reporting to
        /// AuthVM.
        /// </summary>
        private async void DoLogin(object obj)
        {
            if (_doLoginIsAuthenticating)
            {
                return;
            }

            try
            {
                _doLoginIsAuthenticating = true;

                // Saves the username before authenticating, so it is stored even if the login then
                // fails.
                if (StoreEncrytpedUsername)
                {
                    EncrpytUsername();
                }

                if (exchange == Exchange.Betdaq)
                {
                    await AuthVM.AuthenticateBetdaq(BetdaqEndPoint);

                    if (AuthVM.IsAuthenticated)
                    {
                        // Both exchange branches record the selected instance as in use with the
                        // value false, close this window, and then open the main window for the
                        // same exchange, user and instance.
                        instanceSettings.UpdateInstance(SelectedInstance.InstanceName, false);
                        CloseAction.Invoke();
                        ApplicationController.GetInstance().GoToMainWindow(exchange, AuthVM.CurrentUser, SelectedInstance.InstanceName, false, false, null);
                        return;
                    }
                }
                else
                {
                    var result = await AuthVM.AuthenticateBetfair(AuthVM.CurrentUser.AppKeyLive, BetfairEndPoint);

                    if (AuthVM.IsAuthenticated)
                    {
                        instanceSettings.UpdateInstance(SelectedInstance.InstanceName, false);
                        // On the Betfair path, the session token from the authentication result is
                        // copied onto the user before the main window receives it.
                        AuthVM.CurrentUser.Token = result.Token;
                        CloseAction.Invoke();
                        ApplicationController.GetInstance().GoToMainWindow(exchange, AuthVM.CurrentUser, SelectedInstance.InstanceName, false, false, null);
                    }
                }
            }
            catch (Exception e)
            {
                NLog.Log(global::NLog.LogLevel.Error, e, "Logs");
            }
            finally
            {
                _doLoginIsAuthenticating = false;
            }
        }

        /// <summary>
        /// Completes a web-based Betfair login that has already produced a session id. Nothing
        /// happens when the selected instance is not enabled. Otherwise the licence is checked on
        /// the server using the account's vendor client id, and only an accepted licence opens the
        /// main window.
        /// </summary>
        public async Task DoBetfairInteractiveLogin(string username, string ssoid)
        {
            AuthVM.CurrentUser.UserName = username;

            if (StoreEncrytpedUsername)
            {
                EncrpytUsername();
            }

            if (InstanceIsEnabled)
            {
                // Only "Betfair.au (NZ)" selects the Australian account endpoint; every other
                // choice, including "Betfair.au", uses the other endpoint.
                string endpoint = BetfairEndPoint == "Betfair.au (NZ)" ? "https://api.betfair.com.au/exchange/account" : "https://api.betfair.com/exchange/account";

                IClient client = new JsonRpcClient(endpoint, null, ssoid);

                var result = await Lic.ServerLic(client.getVendorClientId());

                // Proceeds on a non-empty licence string or on the exact message "UNACTIVATED". In
                // the second case, a token returned with the result is used to activate the
                // application subscription first.
                if (!string.IsNullOrEmpty(result.Lic) || result.Message == "UNACTIVATED")
                {
                    if (!string.IsNullOrEmpty(result.Token))
                    {
                        client.activateApplicationSubscription(result.Token);
                    }

                    instanceSettings.UpdateInstance(SelectedInstance.InstanceName, false);
                    AuthVM.CurrentUser.Token = ssoid;
                    CloseAction.Invoke();
                    ApplicationController.GetInstance().GoToMainWindow(exchange, AuthVM.CurrentUser, SelectedInstance.InstanceName, false, false, null);
                }
                else
                {
                    // Any other result shows the server message, stores the session id and closes
                    // this window without opening the main window.
                    messageService.ShowNotification(result.Message, result.Message);
                    AuthVM.CurrentUser.Token = ssoid;
                    CloseAction.Invoke();
                }
            }
        }

        /// <summary>
        /// Reloads the instance list and selects its first entry. GetInstances must return at least
        /// one item, or the index throws.
        /// </summary>
        private void RefreshInstances()
        {
            InstanceItems = instanceSettings.GetInstances();
            SelectedInstance = InstanceItems[0];
        }

        /// <summary>
        /// The command parameter selects the action by its text: "AddInstance", "DeleteInstance" or
        /// "RenameInstance". Any other value does nothing, and a null parameter throws on ToString.
        /// </summary>
        private void DoInstanceCommand(object obj)
        {
            if (obj.ToString() == "AddInstance")
            {
                // The dialog receives this view model and writes the typed name into
                // NewInstanceTextBoxText, which is read back once ShowDialog returns.
                var dlg = new AddInstanceWindow(this);
                dlg.ShowDialog();

                if (dlg.DialogResult.HasValue)
                {
                    // The dialog must report true and the name must be non-empty after trimming.
                    // The duplicate test compares the trimmed name with == against existing names,
                    // so it is case-sensitive.
                    if (dlg.DialogResult.Value && NewInstanceTextBoxText != null && NewInstanceTextBoxText.Trim().Length > 0)
                    {
                        if (InstanceItems.Any(x => x.InstanceName == NewInstanceTextBoxText.Trim()))
                        {
                            messageService.ShowNotification("This instance already exists. Please use another instance name", "Add Instance Error");
                            return;
                        }

                        instanceSettings.AddInstance(NewInstanceTextBoxText.Trim());
                        RefreshInstances();
                        // If no entry matches the trimmed name, FirstOrDefault returns null, the
                        // setter ignores it, and the first instance stays selected.
                        SelectedInstance = InstanceItems.FirstOrDefault(x => x.InstanceName == NewInstanceTextBoxText.Trim());
                    }
                }
            }
            else if (obj.ToString() == "DeleteInstance")
            {
                // The instance named exactly "Main" can never be deleted or renamed.
                if (SelectedInstance.InstanceName == "Main")
                {
                    messageService.ShowNotification("Main instance is the only instance which cannot be deleted", "Delete Instance Error");
                    return;
                }

                // IsEnabled false marks an instance that is open elsewhere, and such an instance
                // cannot be deleted.
                if (!SelectedInstance.IsEnabled)
                {
                    messageService.ShowNotification("This instance is currently open. Please close before deleting this instance", "Delete Instance Error");
                    return;
                }

                instanceSettings.DeleteInstance(SelectedInstance.InstanceName);
                RefreshInstances();
            }
            else if (obj.ToString() == "RenameInstance")
            {
                if (SelectedInstance.InstanceName == "Main")
                {
                    messageService.ShowNotification("Main instance is the only instance which cannot be renamed", "Rename Instance Error");
                    return;
                }

                // Renaming uses the same open-instance rule as deleting.
                if (!SelectedInstance.IsEnabled)
                {
                    messageService.ShowNotification("This instance is currently open. Please close before renaming this instance", "Rename Instance Error");
                    return;
                }

                var dlg = new AddInstanceWindow(this);
                dlg.ShowDialog();

                if (dlg.DialogResult.HasValue)
                {
                    if (dlg.DialogResult.Value && NewInstanceTextBoxText != null && NewInstanceTextBoxText.Trim().Length > 0)
                    {
                        if (InstanceItems.Any(x => x.InstanceName == NewInstanceTextBoxText.Trim()))
                        {
                            messageService.ShowNotification("This instance already exists. Please use another instance name", "Rename Instance Error");
                            return;
                        }
                        // The old name comes from the current selection; afterwards the list is
                        // reloaded and the renamed entry is selected again by its new name.
                        instanceSettings.RenameInstance(SelectedInstance.InstanceName, NewInstanceTextBoxText.Trim());
                        RefreshInstances();
                        SelectedInstance = InstanceItems.FirstOrDefault(x => x.InstanceName == NewInstanceTextBoxText.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Like the other bound properties, this raises a change notification only when the value
        /// differs. For lists that means a different reference, so changing items inside the same
        /// list raises nothing.
        /// </summary>
        public List<Instance> InstanceItems
        {
            get => instanceItems;
            set
            {
                if (instanceItems != value)
                {
                    instanceItems = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.InstanceItems));
                }
            }
        }

        /// <summary>
        /// Null is ignored, so the selection can never be cleared. A new selection updates
        /// InstanceIsEnabled to match the instance's IsEnabled and sets the warning flag to its
        /// inverse.
        /// </summary>
        public Instance SelectedInstance
        {
            get => selectedInstance;
            set
            {
                if (value != null && selectedInstance != value)
                {
                    selectedInstance = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.SelectedInstance));
                    InstanceIsEnabled = SelectedInstance.IsEnabled;
                    InstanceWarningVisible = !SelectedInstance.IsEnabled;
                }
            }
        }

        /// <summary>
        /// Gates DoBetfairInteractiveLogin: while false, that method only updates and possibly
        /// stores the username.
        /// </summary>
        public bool InstanceIsEnabled
        {
            get => instanceIsEnabled;
            set
            {
                if (instanceIsEnabled != value)
                {
                    instanceIsEnabled = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.InstanceIsEnabled));
                }
            }
        }

        public bool InstanceWarningVisible
        {
            get => instanceWarningVisible;
            set
            {
                if (instanceWarningVisible != value)
                {
                    instanceWarningVisible = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.InstanceWarningVisible));
                }
            }
        }

        /// <summary>
        /// Written by the add/rename dialog and read after the dialog closes. It is trimmed at each
        /// use rather than on assignment.
        /// </summary>
        public string NewInstanceTextBoxText
        {
            get => newInstanceTextBoxText;
            set
            {
                if (newInstanceTextBoxText != value)
                {
                    newInstanceTextBoxText = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.NewInstanceTextBoxText));
                }
            }
        }

        /// <summary>
        /// A changed value is saved to the selected instance's settings, announced, and then used
        /// to rebuild BetfairInteractiveURL. SelectedInstance and AuthVM must both be set before
        /// the first assignment.
        /// </summary>
        public string BetfairEndPoint
        {
            get => betfairEndPoint;
            set
            {
                if (value != betfairEndPoint)
                {
                    betfairEndPoint = value;
                    new ApplicationSettings(SelectedInstance.InstanceName, Exchange.BetfairStreaming).UpdateBetfairEndPoint(value);
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.BetfairEndPoint));
                    ChangeInteractiveLoginEndPoint();
                }
            }
        }

        public List<string> BetfairEndPointItems
        {
            get => betfairEndPointItems;
            set
            {
                if (betfairEndPointItems != value)
                {
                    betfairEndPointItems = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.BetfairEndPointItems));
                }
            }
        }

        /// <summary>
        /// A changed value is saved through UpdateBetdaqEndPoint on the settings opened under
        /// Exchange.BetfairStreaming for the selected instance.
        /// </summary>
        public string BetdaqEndPoint
        {
            get => betdaqEndPoint;
            set
            {
                if (value != betdaqEndPoint)
                {
                    betdaqEndPoint = value;
                    new ApplicationSettings(SelectedInstance.InstanceName, Exchange.BetfairStreaming).UpdateBetdaqEndPoint(value);
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.BetdaqEndPoint));
                }
            }
        }

        public List<string> BetdaqEndPointItems
        {
            get => betdaqEndPointItems;
            set
            {
                if (betdaqEndPointItems != value)
                {
                    betdaqEndPointItems = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.BetdaqEndPointItems));
                }
            }
        }

        /// <summary>
        /// Changing the flag immediately saves or clears the stored username; setting the same
        /// value again writes nothing. The notification is raised after the settings are written.
        /// </summary>
        public bool StoreEncrytpedUsername
        {
            get => storeEncrytpedUsername;
            set
            {
                if (storeEncrytpedUsername != value)
                {
                    storeEncrytpedUsername = value;
                    if (storeEncrytpedUsername)
                    {
                        EncrpytUsername();
                    }
                    else
                    {
                        ClearEncrpytUsername();
                    }
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.StoreEncrytpedUsername));
                }
            }
        }

        /// <summary>
        /// Holds a pack path to the window icon, chosen per exchange in the constructor.
        /// </summary>
        public string Icon
        {
            get => icon;
            set
            {
                if (value != icon)
                {
                    icon = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.Icon));
                }
            }
        }

        /// <summary>
        /// Kept opposite to LoginViewVisibility by every method that sets either one, so exactly
        /// one panel is visible.
        /// </summary>
        public Visibility LicenceViewVisibility
        {
            get => licenceViewVisibility;
            set
            {
                if (value != licenceViewVisibility)
                {
                    licenceViewVisibility = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.LicenceViewVisibility));
                }
            }
        }

        public Visibility LoginViewVisibility
        {
            get => loginViewVisibility;
            set
            {
                if (value != loginViewVisibility)
                {
                    loginViewVisibility = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.LoginViewVisibility));
                }
            }
        }

        /// <summary>
        /// Shared status line for the licence panel, written by CheckLic and by every licence
        /// command.
        /// </summary>
        public string LicMessage
        {
            get => licMessage;
            set
            {
                if (value != licMessage)
                {
                    licMessage = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.LicMessage));
                }
            }
        }

        /// <summary>
        /// Filled from Lic.LicenceEmail when a licence exists and edited by the user; the trimmed
        /// value is sent to the licence commands.
        /// </summary>
        public string LicEmail
        {
            get => licEmail;
            set
            {
                if (value != licEmail)
                {
                    licEmail = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.LicEmail));
                }
            }
        }

        /// <summary>
        /// Filled from Lic.LicenceToken when a licence exists; DoRegisterToken requires its trimmed
        /// value to be a GUID.
        /// </summary>
        public string LicToken
        {
            get => licToken;
            set
            {
                if (value != licToken)
                {
                    licToken = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.LicToken));
                }
            }
        }

        /// <summary>
        /// Rebuilt by ChangeInteractiveLoginEndPoint whenever the Betfair endpoint changes; raises
        /// a notification only when the new URL differs.
        /// </summary>
        public string BetfairInteractiveURL
        {
            get => betfairInteractiveURL;
            set
            {
                if (value != betfairInteractiveURL)
                {
                    betfairInteractiveURL = value;
                    OnPropertyChanged(PropertyOf<LoginViewModel>.Resolve(x => x.BetfairInteractiveURL));
                }
            }
        }
    }
}
