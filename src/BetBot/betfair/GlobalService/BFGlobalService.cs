namespace BetBot.betfair.GlobalService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BFGlobalService", Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(APIRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(APIResponse))]
    public class BFGlobalService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback loginOperationCompleted;
        
        private System.Threading.SendOrPostCallback retrieveLIMBMessageOperationCompleted;
        
        private System.Threading.SendOrPostCallback submitLIMBMessageOperationCompleted;
        
        private System.Threading.SendOrPostCallback logoutOperationCompleted;
        
        private System.Threading.SendOrPostCallback keepAliveOperationCompleted;
        
        private System.Threading.SendOrPostCallback getEventsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getActiveEventTypesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllEventTypesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSubscriptionInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback depositFromPaymentCardOperationCompleted;
        
        private System.Threading.SendOrPostCallback addPaymentCardOperationCompleted;
        
        private System.Threading.SendOrPostCallback deletePaymentCardOperationCompleted;
        
        private System.Threading.SendOrPostCallback updatePaymentCardOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPaymentCardOperationCompleted;
        
        private System.Threading.SendOrPostCallback withdrawToPaymentCardOperationCompleted;
        
        private System.Threading.SendOrPostCallback selfExcludeOperationCompleted;
        
        private System.Threading.SendOrPostCallback convertCurrencyOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllCurrenciesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllCurrenciesV2OperationCompleted;
        
        private System.Threading.SendOrPostCallback viewReferAndEarnOperationCompleted;
        
        private System.Threading.SendOrPostCallback viewProfileOperationCompleted;
        
        private System.Threading.SendOrPostCallback viewProfileV2OperationCompleted;
        
        private System.Threading.SendOrPostCallback modifyProfileOperationCompleted;
        
        private System.Threading.SendOrPostCallback createAccountOperationCompleted;
        
        private System.Threading.SendOrPostCallback forgotPasswordOperationCompleted;
        
        private System.Threading.SendOrPostCallback modifyPasswordOperationCompleted;
        
        private System.Threading.SendOrPostCallback setChatNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback transferFundsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public BFGlobalService() {
            this.Url = Settings1.Default.BetBot_betfair_api_BFGlobalService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event loginCompletedEventHandler loginCompleted;
        
        public event retrieveLIMBMessageCompletedEventHandler retrieveLIMBMessageCompleted;
        
        public event submitLIMBMessageCompletedEventHandler submitLIMBMessageCompleted;
        
        public event logoutCompletedEventHandler logoutCompleted;
        
        public event keepAliveCompletedEventHandler keepAliveCompleted;
        
        public event getEventsCompletedEventHandler getEventsCompleted;
        
        public event getActiveEventTypesCompletedEventHandler getActiveEventTypesCompleted;
        
        public event getAllEventTypesCompletedEventHandler getAllEventTypesCompleted;
        
        public event getSubscriptionInfoCompletedEventHandler getSubscriptionInfoCompleted;
        
        public event depositFromPaymentCardCompletedEventHandler depositFromPaymentCardCompleted;
        
        public event addPaymentCardCompletedEventHandler addPaymentCardCompleted;
        
        public event deletePaymentCardCompletedEventHandler deletePaymentCardCompleted;
        
        public event updatePaymentCardCompletedEventHandler updatePaymentCardCompleted;
        
        public event getPaymentCardCompletedEventHandler getPaymentCardCompleted;
        
        public event withdrawToPaymentCardCompletedEventHandler withdrawToPaymentCardCompleted;
        
        public event selfExcludeCompletedEventHandler selfExcludeCompleted;
        
        public event convertCurrencyCompletedEventHandler convertCurrencyCompleted;
        
        public event getAllCurrenciesCompletedEventHandler getAllCurrenciesCompleted;
        
        public event getAllCurrenciesV2CompletedEventHandler getAllCurrenciesV2Completed;
        
        public event viewReferAndEarnCompletedEventHandler viewReferAndEarnCompleted;
        
        public event viewProfileCompletedEventHandler viewProfileCompleted;
        
        public event viewProfileV2CompletedEventHandler viewProfileV2Completed;
        
        public event modifyProfileCompletedEventHandler modifyProfileCompleted;
        
        public event createAccountCompletedEventHandler createAccountCompleted;
        
        public event forgotPasswordCompletedEventHandler forgotPasswordCompleted;
        
        public event modifyPasswordCompletedEventHandler modifyPasswordCompleted;
        
        public event setChatNameCompletedEventHandler setChatNameCompleted;
        
        public event transferFundsCompletedEventHandler transferFundsCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("login", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public LoginResp login(LoginReq request) {
            object[] results = this.Invoke("login", new object[] {
                        request});
            return ((LoginResp)(results[0]));
        }
        
        public System.IAsyncResult Beginlogin(LoginReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("login", new object[] {
                        request}, callback, asyncState);
        }
        
        public LoginResp Endlogin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LoginResp)(results[0]));
        }
        
        public void loginAsync(LoginReq request) {
            this.loginAsync(request, null);
        }
        
        public void loginAsync(LoginReq request, object userState) {
            if ((this.loginOperationCompleted == null)) {
                this.loginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnloginOperationCompleted);
            }
            this.InvokeAsync("login", new object[] {
                        request}, this.loginOperationCompleted, userState);
        }
        
        private void OnloginOperationCompleted(object arg) {
            if ((this.loginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.loginCompleted(this, new loginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("retrieveLIMBMessage", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public RetrieveLIMBMessageResp retrieveLIMBMessage(RetrieveLIMBMessageReq request) {
            object[] results = this.Invoke("retrieveLIMBMessage", new object[] {
                        request});
            return ((RetrieveLIMBMessageResp)(results[0]));
        }
        
        public System.IAsyncResult BeginretrieveLIMBMessage(RetrieveLIMBMessageReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("retrieveLIMBMessage", new object[] {
                        request}, callback, asyncState);
        }
        
        public RetrieveLIMBMessageResp EndretrieveLIMBMessage(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RetrieveLIMBMessageResp)(results[0]));
        }
        
        public void retrieveLIMBMessageAsync(RetrieveLIMBMessageReq request) {
            this.retrieveLIMBMessageAsync(request, null);
        }
        
        public void retrieveLIMBMessageAsync(RetrieveLIMBMessageReq request, object userState) {
            if ((this.retrieveLIMBMessageOperationCompleted == null)) {
                this.retrieveLIMBMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnretrieveLIMBMessageOperationCompleted);
            }
            this.InvokeAsync("retrieveLIMBMessage", new object[] {
                        request}, this.retrieveLIMBMessageOperationCompleted, userState);
        }
        
        private void OnretrieveLIMBMessageOperationCompleted(object arg) {
            if ((this.retrieveLIMBMessageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.retrieveLIMBMessageCompleted(this, new retrieveLIMBMessageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("submitLIMBMessage", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public SubmitLIMBMessageResp submitLIMBMessage(SubmitLIMBMessageReq request) {
            object[] results = this.Invoke("submitLIMBMessage", new object[] {
                        request});
            return ((SubmitLIMBMessageResp)(results[0]));
        }
        
        public System.IAsyncResult BeginsubmitLIMBMessage(SubmitLIMBMessageReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("submitLIMBMessage", new object[] {
                        request}, callback, asyncState);
        }
        
        public SubmitLIMBMessageResp EndsubmitLIMBMessage(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SubmitLIMBMessageResp)(results[0]));
        }
        
        public void submitLIMBMessageAsync(SubmitLIMBMessageReq request) {
            this.submitLIMBMessageAsync(request, null);
        }
        
        public void submitLIMBMessageAsync(SubmitLIMBMessageReq request, object userState) {
            if ((this.submitLIMBMessageOperationCompleted == null)) {
                this.submitLIMBMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsubmitLIMBMessageOperationCompleted);
            }
            this.InvokeAsync("submitLIMBMessage", new object[] {
                        request}, this.submitLIMBMessageOperationCompleted, userState);
        }
        
        private void OnsubmitLIMBMessageOperationCompleted(object arg) {
            if ((this.submitLIMBMessageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.submitLIMBMessageCompleted(this, new submitLIMBMessageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("logout", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public LogoutResp logout(LogoutReq request) {
            object[] results = this.Invoke("logout", new object[] {
                        request});
            return ((LogoutResp)(results[0]));
        }
        
        public System.IAsyncResult Beginlogout(LogoutReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("logout", new object[] {
                        request}, callback, asyncState);
        }
        
        public LogoutResp Endlogout(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LogoutResp)(results[0]));
        }
        
        public void logoutAsync(LogoutReq request) {
            this.logoutAsync(request, null);
        }
        
        public void logoutAsync(LogoutReq request, object userState) {
            if ((this.logoutOperationCompleted == null)) {
                this.logoutOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogoutOperationCompleted);
            }
            this.InvokeAsync("logout", new object[] {
                        request}, this.logoutOperationCompleted, userState);
        }
        
        private void OnlogoutOperationCompleted(object arg) {
            if ((this.logoutCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logoutCompleted(this, new logoutCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("keepAlive", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public KeepAliveResp keepAlive(KeepAliveReq request) {
            object[] results = this.Invoke("keepAlive", new object[] {
                        request});
            return ((KeepAliveResp)(results[0]));
        }
        
        public System.IAsyncResult BeginkeepAlive(KeepAliveReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("keepAlive", new object[] {
                        request}, callback, asyncState);
        }
        
        public KeepAliveResp EndkeepAlive(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KeepAliveResp)(results[0]));
        }
        
        public void keepAliveAsync(KeepAliveReq request) {
            this.keepAliveAsync(request, null);
        }
        
        public void keepAliveAsync(KeepAliveReq request, object userState) {
            if ((this.keepAliveOperationCompleted == null)) {
                this.keepAliveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnkeepAliveOperationCompleted);
            }
            this.InvokeAsync("keepAlive", new object[] {
                        request}, this.keepAliveOperationCompleted, userState);
        }
        
        private void OnkeepAliveOperationCompleted(object arg) {
            if ((this.keepAliveCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.keepAliveCompleted(this, new keepAliveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getEvents", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public GetEventsResp getEvents(GetEventsReq request) {
            object[] results = this.Invoke("getEvents", new object[] {
                        request});
            return ((GetEventsResp)(results[0]));
        }
        
        public System.IAsyncResult BegingetEvents(GetEventsReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getEvents", new object[] {
                        request}, callback, asyncState);
        }
        
        public GetEventsResp EndgetEvents(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetEventsResp)(results[0]));
        }
        
        public void getEventsAsync(GetEventsReq request) {
            this.getEventsAsync(request, null);
        }
        
        public void getEventsAsync(GetEventsReq request, object userState) {
            if ((this.getEventsOperationCompleted == null)) {
                this.getEventsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetEventsOperationCompleted);
            }
            this.InvokeAsync("getEvents", new object[] {
                        request}, this.getEventsOperationCompleted, userState);
        }
        
        private void OngetEventsOperationCompleted(object arg) {
            if ((this.getEventsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getEventsCompleted(this, new getEventsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getActiveEventTypes", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public GetEventTypesResp getActiveEventTypes(GetEventTypesReq request) {
            object[] results = this.Invoke("getActiveEventTypes", new object[] {
                        request});
            return ((GetEventTypesResp)(results[0]));
        }
        
        public System.IAsyncResult BegingetActiveEventTypes(GetEventTypesReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getActiveEventTypes", new object[] {
                        request}, callback, asyncState);
        }
        
        public GetEventTypesResp EndgetActiveEventTypes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetEventTypesResp)(results[0]));
        }
        
        public void getActiveEventTypesAsync(GetEventTypesReq request) {
            this.getActiveEventTypesAsync(request, null);
        }
        
        public void getActiveEventTypesAsync(GetEventTypesReq request, object userState) {
            if ((this.getActiveEventTypesOperationCompleted == null)) {
                this.getActiveEventTypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetActiveEventTypesOperationCompleted);
            }
            this.InvokeAsync("getActiveEventTypes", new object[] {
                        request}, this.getActiveEventTypesOperationCompleted, userState);
        }
        
        private void OngetActiveEventTypesOperationCompleted(object arg) {
            if ((this.getActiveEventTypesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getActiveEventTypesCompleted(this, new getActiveEventTypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getAllEventTypes", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public GetEventTypesResp getAllEventTypes(GetEventTypesReq request) {
            object[] results = this.Invoke("getAllEventTypes", new object[] {
                        request});
            return ((GetEventTypesResp)(results[0]));
        }
        
        public System.IAsyncResult BegingetAllEventTypes(GetEventTypesReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getAllEventTypes", new object[] {
                        request}, callback, asyncState);
        }
        
        public GetEventTypesResp EndgetAllEventTypes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetEventTypesResp)(results[0]));
        }
        
        public void getAllEventTypesAsync(GetEventTypesReq request) {
            this.getAllEventTypesAsync(request, null);
        }
        
        public void getAllEventTypesAsync(GetEventTypesReq request, object userState) {
            if ((this.getAllEventTypesOperationCompleted == null)) {
                this.getAllEventTypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllEventTypesOperationCompleted);
            }
            this.InvokeAsync("getAllEventTypes", new object[] {
                        request}, this.getAllEventTypesOperationCompleted, userState);
        }
        
        private void OngetAllEventTypesOperationCompleted(object arg) {
            if ((this.getAllEventTypesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllEventTypesCompleted(this, new getAllEventTypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getSubscriptionInfo", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public GetSubscriptionInfoResp getSubscriptionInfo(GetSubscriptionInfoReq request) {
            object[] results = this.Invoke("getSubscriptionInfo", new object[] {
                        request});
            return ((GetSubscriptionInfoResp)(results[0]));
        }
        
        public System.IAsyncResult BegingetSubscriptionInfo(GetSubscriptionInfoReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSubscriptionInfo", new object[] {
                        request}, callback, asyncState);
        }
        
        public GetSubscriptionInfoResp EndgetSubscriptionInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetSubscriptionInfoResp)(results[0]));
        }
        
        public void getSubscriptionInfoAsync(GetSubscriptionInfoReq request) {
            this.getSubscriptionInfoAsync(request, null);
        }
        
        public void getSubscriptionInfoAsync(GetSubscriptionInfoReq request, object userState) {
            if ((this.getSubscriptionInfoOperationCompleted == null)) {
                this.getSubscriptionInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSubscriptionInfoOperationCompleted);
            }
            this.InvokeAsync("getSubscriptionInfo", new object[] {
                        request}, this.getSubscriptionInfoOperationCompleted, userState);
        }
        
        private void OngetSubscriptionInfoOperationCompleted(object arg) {
            if ((this.getSubscriptionInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSubscriptionInfoCompleted(this, new getSubscriptionInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("depositFromPaymentCard", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public DepositFromPaymentCardResp depositFromPaymentCard(DepositFromPaymentCardReq request) {
            object[] results = this.Invoke("depositFromPaymentCard", new object[] {
                        request});
            return ((DepositFromPaymentCardResp)(results[0]));
        }
        
        public System.IAsyncResult BegindepositFromPaymentCard(DepositFromPaymentCardReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("depositFromPaymentCard", new object[] {
                        request}, callback, asyncState);
        }
        
        public DepositFromPaymentCardResp EnddepositFromPaymentCard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DepositFromPaymentCardResp)(results[0]));
        }
        
        public void depositFromPaymentCardAsync(DepositFromPaymentCardReq request) {
            this.depositFromPaymentCardAsync(request, null);
        }
        
        public void depositFromPaymentCardAsync(DepositFromPaymentCardReq request, object userState) {
            if ((this.depositFromPaymentCardOperationCompleted == null)) {
                this.depositFromPaymentCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OndepositFromPaymentCardOperationCompleted);
            }
            this.InvokeAsync("depositFromPaymentCard", new object[] {
                        request}, this.depositFromPaymentCardOperationCompleted, userState);
        }
        
        private void OndepositFromPaymentCardOperationCompleted(object arg) {
            if ((this.depositFromPaymentCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.depositFromPaymentCardCompleted(this, new depositFromPaymentCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("addPaymentCard", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public AddPaymentCardResp addPaymentCard(AddPaymentCardReq request) {
            object[] results = this.Invoke("addPaymentCard", new object[] {
                        request});
            return ((AddPaymentCardResp)(results[0]));
        }
        
        public System.IAsyncResult BeginaddPaymentCard(AddPaymentCardReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addPaymentCard", new object[] {
                        request}, callback, asyncState);
        }
        
        public AddPaymentCardResp EndaddPaymentCard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AddPaymentCardResp)(results[0]));
        }
        
        public void addPaymentCardAsync(AddPaymentCardReq request) {
            this.addPaymentCardAsync(request, null);
        }
        
        public void addPaymentCardAsync(AddPaymentCardReq request, object userState) {
            if ((this.addPaymentCardOperationCompleted == null)) {
                this.addPaymentCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddPaymentCardOperationCompleted);
            }
            this.InvokeAsync("addPaymentCard", new object[] {
                        request}, this.addPaymentCardOperationCompleted, userState);
        }
        
        private void OnaddPaymentCardOperationCompleted(object arg) {
            if ((this.addPaymentCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addPaymentCardCompleted(this, new addPaymentCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("deletePaymentCard", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public DeletePaymentCardResp deletePaymentCard(DeletePaymentCardReq request) {
            object[] results = this.Invoke("deletePaymentCard", new object[] {
                        request});
            return ((DeletePaymentCardResp)(results[0]));
        }
        
        public System.IAsyncResult BegindeletePaymentCard(DeletePaymentCardReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deletePaymentCard", new object[] {
                        request}, callback, asyncState);
        }
        
        public DeletePaymentCardResp EnddeletePaymentCard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DeletePaymentCardResp)(results[0]));
        }
        
        public void deletePaymentCardAsync(DeletePaymentCardReq request) {
            this.deletePaymentCardAsync(request, null);
        }
        
        public void deletePaymentCardAsync(DeletePaymentCardReq request, object userState) {
            if ((this.deletePaymentCardOperationCompleted == null)) {
                this.deletePaymentCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeletePaymentCardOperationCompleted);
            }
            this.InvokeAsync("deletePaymentCard", new object[] {
                        request}, this.deletePaymentCardOperationCompleted, userState);
        }
        
        private void OndeletePaymentCardOperationCompleted(object arg) {
            if ((this.deletePaymentCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deletePaymentCardCompleted(this, new deletePaymentCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("updatePaymentCard", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public UpdatePaymentCardResp updatePaymentCard(UpdatePaymentCardReq request) {
            object[] results = this.Invoke("updatePaymentCard", new object[] {
                        request});
            return ((UpdatePaymentCardResp)(results[0]));
        }
        
        public System.IAsyncResult BeginupdatePaymentCard(UpdatePaymentCardReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updatePaymentCard", new object[] {
                        request}, callback, asyncState);
        }
        
        public UpdatePaymentCardResp EndupdatePaymentCard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((UpdatePaymentCardResp)(results[0]));
        }
        
        public void updatePaymentCardAsync(UpdatePaymentCardReq request) {
            this.updatePaymentCardAsync(request, null);
        }
        
        public void updatePaymentCardAsync(UpdatePaymentCardReq request, object userState) {
            if ((this.updatePaymentCardOperationCompleted == null)) {
                this.updatePaymentCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdatePaymentCardOperationCompleted);
            }
            this.InvokeAsync("updatePaymentCard", new object[] {
                        request}, this.updatePaymentCardOperationCompleted, userState);
        }
        
        private void OnupdatePaymentCardOperationCompleted(object arg) {
            if ((this.updatePaymentCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updatePaymentCardCompleted(this, new updatePaymentCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getPaymentCard", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public GetPaymentCardResp getPaymentCard(GetPaymentCardReq request) {
            object[] results = this.Invoke("getPaymentCard", new object[] {
                        request});
            return ((GetPaymentCardResp)(results[0]));
        }
        
        public System.IAsyncResult BegingetPaymentCard(GetPaymentCardReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPaymentCard", new object[] {
                        request}, callback, asyncState);
        }
        
        public GetPaymentCardResp EndgetPaymentCard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetPaymentCardResp)(results[0]));
        }
        
        public void getPaymentCardAsync(GetPaymentCardReq request) {
            this.getPaymentCardAsync(request, null);
        }
        
        public void getPaymentCardAsync(GetPaymentCardReq request, object userState) {
            if ((this.getPaymentCardOperationCompleted == null)) {
                this.getPaymentCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPaymentCardOperationCompleted);
            }
            this.InvokeAsync("getPaymentCard", new object[] {
                        request}, this.getPaymentCardOperationCompleted, userState);
        }
        
        private void OngetPaymentCardOperationCompleted(object arg) {
            if ((this.getPaymentCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPaymentCardCompleted(this, new getPaymentCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("withdrawToPaymentCard", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public WithdrawToPaymentCardResp withdrawToPaymentCard(WithdrawToPaymentCardReq request) {
            object[] results = this.Invoke("withdrawToPaymentCard", new object[] {
                        request});
            return ((WithdrawToPaymentCardResp)(results[0]));
        }
        
        public System.IAsyncResult BeginwithdrawToPaymentCard(WithdrawToPaymentCardReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("withdrawToPaymentCard", new object[] {
                        request}, callback, asyncState);
        }
        
        public WithdrawToPaymentCardResp EndwithdrawToPaymentCard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((WithdrawToPaymentCardResp)(results[0]));
        }
        
        public void withdrawToPaymentCardAsync(WithdrawToPaymentCardReq request) {
            this.withdrawToPaymentCardAsync(request, null);
        }
        
        public void withdrawToPaymentCardAsync(WithdrawToPaymentCardReq request, object userState) {
            if ((this.withdrawToPaymentCardOperationCompleted == null)) {
                this.withdrawToPaymentCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwithdrawToPaymentCardOperationCompleted);
            }
            this.InvokeAsync("withdrawToPaymentCard", new object[] {
                        request}, this.withdrawToPaymentCardOperationCompleted, userState);
        }
        
        private void OnwithdrawToPaymentCardOperationCompleted(object arg) {
            if ((this.withdrawToPaymentCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.withdrawToPaymentCardCompleted(this, new withdrawToPaymentCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("selfExclude", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public SelfExcludeResp selfExclude(SelfExcludeReq request) {
            object[] results = this.Invoke("selfExclude", new object[] {
                        request});
            return ((SelfExcludeResp)(results[0]));
        }
        
        public System.IAsyncResult BeginselfExclude(SelfExcludeReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("selfExclude", new object[] {
                        request}, callback, asyncState);
        }
        
        public SelfExcludeResp EndselfExclude(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SelfExcludeResp)(results[0]));
        }
        
        public void selfExcludeAsync(SelfExcludeReq request) {
            this.selfExcludeAsync(request, null);
        }
        
        public void selfExcludeAsync(SelfExcludeReq request, object userState) {
            if ((this.selfExcludeOperationCompleted == null)) {
                this.selfExcludeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnselfExcludeOperationCompleted);
            }
            this.InvokeAsync("selfExclude", new object[] {
                        request}, this.selfExcludeOperationCompleted, userState);
        }
        
        private void OnselfExcludeOperationCompleted(object arg) {
            if ((this.selfExcludeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.selfExcludeCompleted(this, new selfExcludeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("convertCurrency", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public ConvertCurrencyResp convertCurrency(ConvertCurrencyReq request) {
            object[] results = this.Invoke("convertCurrency", new object[] {
                        request});
            return ((ConvertCurrencyResp)(results[0]));
        }
        
        public System.IAsyncResult BeginconvertCurrency(ConvertCurrencyReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("convertCurrency", new object[] {
                        request}, callback, asyncState);
        }
        
        public ConvertCurrencyResp EndconvertCurrency(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ConvertCurrencyResp)(results[0]));
        }
        
        public void convertCurrencyAsync(ConvertCurrencyReq request) {
            this.convertCurrencyAsync(request, null);
        }
        
        public void convertCurrencyAsync(ConvertCurrencyReq request, object userState) {
            if ((this.convertCurrencyOperationCompleted == null)) {
                this.convertCurrencyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnconvertCurrencyOperationCompleted);
            }
            this.InvokeAsync("convertCurrency", new object[] {
                        request}, this.convertCurrencyOperationCompleted, userState);
        }
        
        private void OnconvertCurrencyOperationCompleted(object arg) {
            if ((this.convertCurrencyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.convertCurrencyCompleted(this, new convertCurrencyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getAllCurrencies", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public GetCurrenciesResp getAllCurrencies(GetCurrenciesReq request) {
            object[] results = this.Invoke("getAllCurrencies", new object[] {
                        request});
            return ((GetCurrenciesResp)(results[0]));
        }
        
        public System.IAsyncResult BegingetAllCurrencies(GetCurrenciesReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getAllCurrencies", new object[] {
                        request}, callback, asyncState);
        }
        
        public GetCurrenciesResp EndgetAllCurrencies(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetCurrenciesResp)(results[0]));
        }
        
        public void getAllCurrenciesAsync(GetCurrenciesReq request) {
            this.getAllCurrenciesAsync(request, null);
        }
        
        public void getAllCurrenciesAsync(GetCurrenciesReq request, object userState) {
            if ((this.getAllCurrenciesOperationCompleted == null)) {
                this.getAllCurrenciesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllCurrenciesOperationCompleted);
            }
            this.InvokeAsync("getAllCurrencies", new object[] {
                        request}, this.getAllCurrenciesOperationCompleted, userState);
        }
        
        private void OngetAllCurrenciesOperationCompleted(object arg) {
            if ((this.getAllCurrenciesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllCurrenciesCompleted(this, new getAllCurrenciesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getAllCurrenciesV2", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public GetCurrenciesV2Resp getAllCurrenciesV2(GetCurrenciesV2Req request) {
            object[] results = this.Invoke("getAllCurrenciesV2", new object[] {
                        request});
            return ((GetCurrenciesV2Resp)(results[0]));
        }
        
        public System.IAsyncResult BegingetAllCurrenciesV2(GetCurrenciesV2Req request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getAllCurrenciesV2", new object[] {
                        request}, callback, asyncState);
        }
        
        public GetCurrenciesV2Resp EndgetAllCurrenciesV2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetCurrenciesV2Resp)(results[0]));
        }
        
        public void getAllCurrenciesV2Async(GetCurrenciesV2Req request) {
            this.getAllCurrenciesV2Async(request, null);
        }
        
        public void getAllCurrenciesV2Async(GetCurrenciesV2Req request, object userState) {
            if ((this.getAllCurrenciesV2OperationCompleted == null)) {
                this.getAllCurrenciesV2OperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllCurrenciesV2OperationCompleted);
            }
            this.InvokeAsync("getAllCurrenciesV2", new object[] {
                        request}, this.getAllCurrenciesV2OperationCompleted, userState);
        }
        
        private void OngetAllCurrenciesV2OperationCompleted(object arg) {
            if ((this.getAllCurrenciesV2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllCurrenciesV2Completed(this, new getAllCurrenciesV2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("viewReferAndEarn", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public ViewReferAndEarnResp viewReferAndEarn(ViewReferAndEarnReq request) {
            object[] results = this.Invoke("viewReferAndEarn", new object[] {
                        request});
            return ((ViewReferAndEarnResp)(results[0]));
        }
        
        public System.IAsyncResult BeginviewReferAndEarn(ViewReferAndEarnReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("viewReferAndEarn", new object[] {
                        request}, callback, asyncState);
        }
        
        public ViewReferAndEarnResp EndviewReferAndEarn(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ViewReferAndEarnResp)(results[0]));
        }
        
        public void viewReferAndEarnAsync(ViewReferAndEarnReq request) {
            this.viewReferAndEarnAsync(request, null);
        }
        
        public void viewReferAndEarnAsync(ViewReferAndEarnReq request, object userState) {
            if ((this.viewReferAndEarnOperationCompleted == null)) {
                this.viewReferAndEarnOperationCompleted = new System.Threading.SendOrPostCallback(this.OnviewReferAndEarnOperationCompleted);
            }
            this.InvokeAsync("viewReferAndEarn", new object[] {
                        request}, this.viewReferAndEarnOperationCompleted, userState);
        }
        
        private void OnviewReferAndEarnOperationCompleted(object arg) {
            if ((this.viewReferAndEarnCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.viewReferAndEarnCompleted(this, new viewReferAndEarnCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("viewProfile", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public ViewProfileResp viewProfile(ViewProfileReq request) {
            object[] results = this.Invoke("viewProfile", new object[] {
                        request});
            return ((ViewProfileResp)(results[0]));
        }
        
        public System.IAsyncResult BeginviewProfile(ViewProfileReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("viewProfile", new object[] {
                        request}, callback, asyncState);
        }
        
        public ViewProfileResp EndviewProfile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ViewProfileResp)(results[0]));
        }
        
        public void viewProfileAsync(ViewProfileReq request) {
            this.viewProfileAsync(request, null);
        }
        
        public void viewProfileAsync(ViewProfileReq request, object userState) {
            if ((this.viewProfileOperationCompleted == null)) {
                this.viewProfileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnviewProfileOperationCompleted);
            }
            this.InvokeAsync("viewProfile", new object[] {
                        request}, this.viewProfileOperationCompleted, userState);
        }
        
        private void OnviewProfileOperationCompleted(object arg) {
            if ((this.viewProfileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.viewProfileCompleted(this, new viewProfileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("viewProfileV2", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public ViewProfileV2Resp viewProfileV2(ViewProfileV2Req request) {
            object[] results = this.Invoke("viewProfileV2", new object[] {
                        request});
            return ((ViewProfileV2Resp)(results[0]));
        }
        
        public System.IAsyncResult BeginviewProfileV2(ViewProfileV2Req request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("viewProfileV2", new object[] {
                        request}, callback, asyncState);
        }
        
        public ViewProfileV2Resp EndviewProfileV2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ViewProfileV2Resp)(results[0]));
        }
        
        public void viewProfileV2Async(ViewProfileV2Req request) {
            this.viewProfileV2Async(request, null);
        }
        
        public void viewProfileV2Async(ViewProfileV2Req request, object userState) {
            if ((this.viewProfileV2OperationCompleted == null)) {
                this.viewProfileV2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnviewProfileV2OperationCompleted);
            }
            this.InvokeAsync("viewProfileV2", new object[] {
                        request}, this.viewProfileV2OperationCompleted, userState);
        }
        
        private void OnviewProfileV2OperationCompleted(object arg) {
            if ((this.viewProfileV2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.viewProfileV2Completed(this, new viewProfileV2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("modifyProfile", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public ModifyProfileResp modifyProfile(ModifyProfileReq request) {
            object[] results = this.Invoke("modifyProfile", new object[] {
                        request});
            return ((ModifyProfileResp)(results[0]));
        }
        
        public System.IAsyncResult BeginmodifyProfile(ModifyProfileReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("modifyProfile", new object[] {
                        request}, callback, asyncState);
        }
        
        public ModifyProfileResp EndmodifyProfile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ModifyProfileResp)(results[0]));
        }
        
        public void modifyProfileAsync(ModifyProfileReq request) {
            this.modifyProfileAsync(request, null);
        }
        
        public void modifyProfileAsync(ModifyProfileReq request, object userState) {
            if ((this.modifyProfileOperationCompleted == null)) {
                this.modifyProfileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmodifyProfileOperationCompleted);
            }
            this.InvokeAsync("modifyProfile", new object[] {
                        request}, this.modifyProfileOperationCompleted, userState);
        }
        
        private void OnmodifyProfileOperationCompleted(object arg) {
            if ((this.modifyProfileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.modifyProfileCompleted(this, new modifyProfileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("createAccount", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public CreateAccountResp createAccount(CreateAccountReq request) {
            object[] results = this.Invoke("createAccount", new object[] {
                        request});
            return ((CreateAccountResp)(results[0]));
        }
        
        public System.IAsyncResult BegincreateAccount(CreateAccountReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createAccount", new object[] {
                        request}, callback, asyncState);
        }
        
        public CreateAccountResp EndcreateAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CreateAccountResp)(results[0]));
        }
        
        public void createAccountAsync(CreateAccountReq request) {
            this.createAccountAsync(request, null);
        }
        
        public void createAccountAsync(CreateAccountReq request, object userState) {
            if ((this.createAccountOperationCompleted == null)) {
                this.createAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateAccountOperationCompleted);
            }
            this.InvokeAsync("createAccount", new object[] {
                        request}, this.createAccountOperationCompleted, userState);
        }
        
        private void OncreateAccountOperationCompleted(object arg) {
            if ((this.createAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createAccountCompleted(this, new createAccountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("forgotPassword", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public ForgotPasswordResp forgotPassword(ForgotPasswordReq request) {
            object[] results = this.Invoke("forgotPassword", new object[] {
                        request});
            return ((ForgotPasswordResp)(results[0]));
        }
        
        public System.IAsyncResult BeginforgotPassword(ForgotPasswordReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("forgotPassword", new object[] {
                        request}, callback, asyncState);
        }
        
        public ForgotPasswordResp EndforgotPassword(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ForgotPasswordResp)(results[0]));
        }
        
        public void forgotPasswordAsync(ForgotPasswordReq request) {
            this.forgotPasswordAsync(request, null);
        }
        
        public void forgotPasswordAsync(ForgotPasswordReq request, object userState) {
            if ((this.forgotPasswordOperationCompleted == null)) {
                this.forgotPasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnforgotPasswordOperationCompleted);
            }
            this.InvokeAsync("forgotPassword", new object[] {
                        request}, this.forgotPasswordOperationCompleted, userState);
        }
        
        private void OnforgotPasswordOperationCompleted(object arg) {
            if ((this.forgotPasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.forgotPasswordCompleted(this, new forgotPasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("modifyPassword", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public ModifyPasswordResp modifyPassword(ModifyPasswordReq request) {
            object[] results = this.Invoke("modifyPassword", new object[] {
                        request});
            return ((ModifyPasswordResp)(results[0]));
        }
        
        public System.IAsyncResult BeginmodifyPassword(ModifyPasswordReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("modifyPassword", new object[] {
                        request}, callback, asyncState);
        }
        
        public ModifyPasswordResp EndmodifyPassword(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ModifyPasswordResp)(results[0]));
        }
        
        public void modifyPasswordAsync(ModifyPasswordReq request) {
            this.modifyPasswordAsync(request, null);
        }
        
        public void modifyPasswordAsync(ModifyPasswordReq request, object userState) {
            if ((this.modifyPasswordOperationCompleted == null)) {
                this.modifyPasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmodifyPasswordOperationCompleted);
            }
            this.InvokeAsync("modifyPassword", new object[] {
                        request}, this.modifyPasswordOperationCompleted, userState);
        }
        
        private void OnmodifyPasswordOperationCompleted(object arg) {
            if ((this.modifyPasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.modifyPasswordCompleted(this, new modifyPasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("setChatName", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public SetChatNameResp setChatName(SetChatNameReq request) {
            object[] results = this.Invoke("setChatName", new object[] {
                        request});
            return ((SetChatNameResp)(results[0]));
        }
        
        public System.IAsyncResult BeginsetChatName(SetChatNameReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setChatName", new object[] {
                        request}, callback, asyncState);
        }
        
        public SetChatNameResp EndsetChatName(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SetChatNameResp)(results[0]));
        }
        
        public void setChatNameAsync(SetChatNameReq request) {
            this.setChatNameAsync(request, null);
        }
        
        public void setChatNameAsync(SetChatNameReq request, object userState) {
            if ((this.setChatNameOperationCompleted == null)) {
                this.setChatNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetChatNameOperationCompleted);
            }
            this.InvokeAsync("setChatName", new object[] {
                        request}, this.setChatNameOperationCompleted, userState);
        }
        
        private void OnsetChatNameOperationCompleted(object arg) {
            if ((this.setChatNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setChatNameCompleted(this, new setChatNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("transferFunds", RequestNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", ResponseNamespace="http://www.betfair.com/publicapi/v3/BFGlobalService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", IsNullable=true)]
        public TransferFundsResp transferFunds(TransferFundsReq request) {
            object[] results = this.Invoke("transferFunds", new object[] {
                        request});
            return ((TransferFundsResp)(results[0]));
        }
        
        public System.IAsyncResult BegintransferFunds(TransferFundsReq request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("transferFunds", new object[] {
                        request}, callback, asyncState);
        }
        
        public TransferFundsResp EndtransferFunds(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((TransferFundsResp)(results[0]));
        }
        
        public void transferFundsAsync(TransferFundsReq request) {
            this.transferFundsAsync(request, null);
        }
        
        public void transferFundsAsync(TransferFundsReq request, object userState) {
            if ((this.transferFundsOperationCompleted == null)) {
                this.transferFundsOperationCompleted = new System.Threading.SendOrPostCallback(this.OntransferFundsOperationCompleted);
            }
            this.InvokeAsync("transferFunds", new object[] {
                        request}, this.transferFundsOperationCompleted, userState);
        }
        
        private void OntransferFundsOperationCompleted(object arg) {
            if ((this.transferFundsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.transferFundsCompleted(this, new transferFundsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
