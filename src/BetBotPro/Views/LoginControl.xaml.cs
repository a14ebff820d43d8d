using Microsoft.Web.WebView2.Core;
using NLog;
using BetBotPro.ViewModels.Helpers;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BetBotPro.Views
{
    public partial class LoginControl : UserControl
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public LoginControl()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns before the browser core exists. Exceptions
            // from this async void method are not caught here.
            InitializeAsync();
        }
        private async void InitializeAsync()
        {
            // The user data folder is AppDataPath, so the profile, including cookies, is kept
            // between runs. A null browser folder uses the installed WebView2 runtime.
            var f = await CoreWebView2Environment.CreateAsync(null, Models.BetBotProVersion.AppDataPath);
            await wpfBrowser.EnsureCoreWebView2Async(f);
        }
        /// <summary>
        /// Get the users last known username
        /// </summary>
        private string lastKnownUserName { get; set; }

        /// <summary>
        /// Record of the users login status
        /// </summary>
        private bool loggedIn { get; set; }

        /// <summary>
        /// Reload the page with the given url
        /// </summary>
        public void ReloadUrl(string url)
        {
            // Invoke runs synchronously when already on the UI thread, so callers on the
            // dispatcher thread block only for the body. Throws UriFormatException for a malformed
            // url.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                //Set the reload
                wpfBrowser.Source = new Uri(url);

                // force visibilty
                this.wpfBrowser.Visibility = Visibility.Visible;

                // need to cleanup
                wpfBrowser.CoreWebView2.CookieManager.DeleteAllCookies();
            }));
        }
        /// <summary>
        /// Invoked during initialisation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void wpfBrowser_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // Pages cannot reach .NET objects, and the default alert, confirm and prompt dialogs
            // are turned off.
            wpfBrowser.CoreWebView2.Settings.AreHostObjectsAllowed = false;
            wpfBrowser.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
            // The persistent profile may still hold a session from an earlier run. Clearing it
            // here makes each start require a fresh sign-in.
            wpfBrowser.CoreWebView2.CookieManager.DeleteAllCookies();

            // The "*" filter with context All sends every request, of every kind, through the
            // handler below, so the handler must stay cheap.
            wpfBrowser.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
            wpfBrowser.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
            // Add script
            string script1 = @"document.addEventListener('keyup', function (event)
            {
                let elem = event.target;
                let jsonObject =
                {
                    Key: 'keyup',
                    Value: elem.name || elem.id || elem.tagName || ""Unkown""
                };
                window.chrome.webview.postMessage(jsonObject);
            });";
            // Runs in each new document before its own scripts. Every keyup posts a message, but
            // the receiver only uses it as a trigger and ignores its content.
            await wpfBrowser.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(script1);

            // The sign-in page opens only now, so the browser runs on the environment above and
            // its first page already has the script.
            ReloadUrl((string)((dynamic)this.DataContext).LoginViewModel.BetfairInteractiveURL);
            // Another endpoint chosen later opens that region's sign-in page, whose cookie
            // NavigationCompleted then looks for.
            ((INotifyPropertyChanged)((dynamic)this.DataContext).LoginViewModel).PropertyChanged += (s, a) =>
            {
                if (a.PropertyName == "BetfairInteractiveURL")
                    ReloadUrl((string)((dynamic)s).BetfairInteractiveURL);
            };
        }

        /// <summary>
        /// Throw a 404 for requests to the OneTrust site
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            try
            {
                // This is a plain substring test on the whole URI, so the host text appearing
                // anywhere, such as in a query string, also matches.
                if (e.Request.Uri.Contains("cdn-ukwest.onetrust.com"))
                {
                    // A null content stream and null headers give an empty 404, so the page's
                    // request fails and nothing is loaded.
                    e.Response = wpfBrowser.CoreWebView2.Environment.CreateWebResourceResponse(null, 404, "Not found", null);
                }
            }
            catch (Exception ex)
            {
                // On failure the request goes ahead unmodified.
                ex.Log(LogLevel.Error);
            }
        }
        /// <summary>
        /// Event handler for during login navigation
        /// This handler will login the user if a Single SignOn Id is avaible
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void wpfBrowser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            try
                {
                //Get the instance user has selected
                bool instanceIsEnabled = false;
                string url = "";
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // The dynamic access throws at run time if these members are absent; the outer
                    // catch logs it.
                    instanceIsEnabled = ((dynamic)this.DataContext).LoginViewModel.InstanceIsEnabled;
                    url = ((dynamic)this.DataContext).LoginViewModel.BetfairInteractiveURL;
                }));


                //Firstly if Developer or Multi Instance not Default clear any cookies,
                //this is so it will force re-logins
                if (!instanceIsEnabled)
                    {
                        // In this branch an existing ssoid never leads to a handover. Its cookies
                        // are wiped and the page reloads, forcing a new sign-in.
                        var currentUrlcookie = (await this.wpfBrowser.CoreWebView2.CookieManager.GetCookiesAsync(url))
                                  .Where(x => x.Name.Equals("ssoid", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                        if (currentUrlcookie != null)
                        {
                            wpfBrowser.CoreWebView2.CookieManager.DeleteAllCookies();
                            // Try and login again with new url
                            if (!string.IsNullOrEmpty(url))
                            {
                                ReloadUrl(url);
                            }
                        }
                        // Try to see if an username is available
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            // Try to focus
                            this.wpfBrowser.Focus();
                            
                            string userName = ((dynamic)this.DataContext).LoginViewModel.AuthVM.CurrentUser.UserName;
                            bool cbChecked = ((dynamic)this.DataContext).LoginViewModel.StoreEncrytpedUsername;
                            if (!string.IsNullOrEmpty(userName) && cbChecked)
                            {
                                // SerializeObject yields a quoted and escaped JavaScript string
                                // literal, so quotes or backslashes in the name cannot break the
                                // script. The result is not awaited.
                                wpfBrowser.CoreWebView2.ExecuteScriptAsync("document.getElementById('username').value=" + JsonConvert.SerializeObject(userName));
                            }
                        }));
                        // return if using non-interactive
                        return;
                    }

                    var cookie = (await this.wpfBrowser.CoreWebView2.CookieManager.GetCookiesAsync(url))
                        .Where(x => x.Name.Equals("ssoid", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (cookie != null)
                    {
                        var ssoid = cookie.Value;
                        // If the ssonid 'cookie' exists
                        if (!string.IsNullOrEmpty(ssoid) && !loggedIn)
                        {
                            // Set before unsubscribing and dispatching, so the handover happens at
                            // most once. Later navigations, including ReloadUrl, no longer reach
                            // this handler.
                            loggedIn = true;
                            // This event doesnt need to fire every page load
                            wpfBrowser.NavigationCompleted -= wpfBrowser_NavigationCompleted;

                            // lastKnownUserName is still null if no keyup was ever seen.
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                //now hide the wesponse window
                                this.wpfBrowser.Visibility = Visibility.Hidden;
                                ((dynamic)this.DataContext).LoginViewModel.DoBetfairInteractiveLogin(lastKnownUserName, ssoid);
                            }));

                        }

                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            // Try to focus
                            this.wpfBrowser.Focus();

                            string userName = ((dynamic)this.DataContext).LoginViewModel.AuthVM.CurrentUser.UserName;
                            bool cbChecked = ((dynamic)this.DataContext).LoginViewModel.StoreEncrytpedUsername;
                            if (!string.IsNullOrEmpty(userName) && cbChecked)
                            {
                                wpfBrowser.CoreWebView2.ExecuteScriptAsync("document.getElementById('username').value=" + JsonConvert.SerializeObject(userName));
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    ex.Log(LogLevel.Error);
                }
            

        }

        /// <summary>
        /// Event handler for when web message recieved,
        /// this is used to obtain current values of e.g. username,
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void wpfBrowser_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                // The value comes back JSON-encoded. For example, bob arrives as "bob" (5
                // characters), while a non-string result such as null is unquoted and ignored.
                var json = await wpfBrowser.CoreWebView2.ExecuteScriptAsync("document.getElementById('username').value;");
                if (!string.IsNullOrEmpty(json))
                {
                    if (json.Left(1) == "\"" && json.Right(1) == "\"")
                    {
                        // Only the outer quotes are removed; escape sequences inside remain. An
                        // empty field gives "" and keeps the previous name.
                        json = json.Substring(1);
                        json = json.Substring(0, json.Length - 1);
                        if (!string.IsNullOrEmpty(json))
                        {
                            lastKnownUserName = json;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log(LogLevel.Error);
            }
        }
    }

}
