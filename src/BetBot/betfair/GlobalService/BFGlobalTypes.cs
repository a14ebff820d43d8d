/*
 * Defines the XML shapes exchanged with a remote global service: request classes, response
 * classes, the records and enums they carry, and the callback types used when a call finishes
 * asynchronously. Every request derives from APIRequest and carries one header holding the session
 * token. Every response derives from APIResponse and brings back a header with an error code, a
 * token and a timestamp. Each ...Req is paired by name with a ...Resp, and each asynchronous call
 * reports through a ...CompletedEventHandler delegate whose event args are typed to that response
 * through CompletedEventArgs<T>. All types share one XML namespace, which XmlSerializer uses when
 * it writes and reads them.
 */
namespace BetBot.betfair.GlobalService {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Abstract, so only a concrete ...Req is ever created. XmlSerializer writes the inherited
    /// header inside each subclass's element, which is why no request below declares its own token
    /// field.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public abstract class APIRequest {
        /// <summary>
        /// Null on a freshly constructed request, and XmlSerializer omits a null reference
        /// property. A request is therefore sent with no token unless the caller assigns a header
        /// first.
        /// </summary>
        public APIRequestHeader header { get; set; }
    }
    
    /// <summary>
    /// Abstract base for every ...Resp, so callers can read header from any response without
    /// knowing the concrete type.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public abstract class APIResponse {
        /// <summary>
        /// Stays null when the reply has no header element. Reading header.errorCode without a null
        /// check can then throw NullReferenceException.
        /// </summary>
        public APIResponseHeader header { get; set; }
    }
    
    /// <summary>
    /// Holds only the token. The same instance can be reused across requests because nothing else
    /// in it changes per call.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class APIRequestHeader {
        public string sessionToken { get; set; }
    }
    
    /// <summary>
    /// The status block returned with every response. Its errorCode is separate from any
    /// call-specific error code a subclass declares.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class APIResponseHeader {
        /// <summary>
        /// If the element is missing, the value stays at the enum default, 0, which is OK. An
        /// absent code therefore reads the same as success. XmlSerializer matches enum text by
        /// member name, so only the listed names can be read here.
        /// </summary>
        public APIErrorEnum errorCode { get; set; }
        /// <summary>
        /// Read back on every response. Code that keeps the session going must take it from here
        /// instead of assuming the request token is still current.
        /// </summary>
        public string sessionToken { get; set; }
        /// <summary>
        /// Parsed as an XML dateTime. If the element is absent, the value stays DateTime.MinValue
        /// because DateTime is a value type.
        /// </summary>
        public System.DateTime timestamp { get; set; }
    }
    
    /// <summary>
    /// The only request that carries credentials as well as the inherited header. The header may
    /// still be null at login, since no token exists yet.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class LoginReq : APIRequest {
        public string username { get; set; }
        /// <summary>
        /// Held as a plain string and written into the request XML as text.
        /// </summary>
        public string password { get; set; }
        /// <summary>
        /// Value type, so it is always written. If it is never set, 0 goes out, never an absent
        /// element.
        /// </summary>
        public int productId { get; set; }
        /// <summary>
        /// Also always written, with 0 by default. LoginErrorEnum has a member for a rejected
        /// vendor software id.
        /// </summary>
        public int vendorSoftwareId { get; set; }
        /// <summary>
        /// A null value is omitted from the XML. An empty string is still written as an empty
        /// element.
        /// </summary>
        public string ipAddress { get; set; }
    }
    
    /// <summary>
    /// Carries two outcomes: header.errorCode from the base class and its own errorCode below.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class LoginResp : APIResponse {
        public string currency { get; set; }
        /// <summary>
        /// Read from a different element than header.errorCode, and typed by a different enum. The
        /// two can differ, so checking one says nothing about the other. If this element is absent,
        /// the value defaults to OK (0).
        /// </summary>
        public LoginErrorEnum errorCode { get; set; }
    }
    
    /// <summary>
    /// Declares nothing beyond the inherited header, so its XML is the header alone. The same holds
    /// for every empty Req class that follows.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class RetrieveLIMBMessageReq : APIRequest {
    }
    
    /// <summary>
    /// Exposes only header, so a caller learns just the error code, token and timestamp from this
    /// reply. The same holds for every empty Resp class below.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class RetrieveLIMBMessageResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class SubmitLIMBMessageReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class SubmitLIMBMessageResp : APIResponse {
    }
    
    /// <summary>
    /// Sent with the current token in header. The reply can only be judged through
    /// header.errorCode.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class LogoutReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class LogoutResp : APIResponse {
    }
    
    /// <summary>
    /// Carries only the token. The reply's header.sessionToken and timestamp are all the
    /// information it returns.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class KeepAliveReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class KeepAliveResp : APIResponse {
    }
    
    /// <summary>
    /// Used to ask for the items under one parent id. It pairs with GetEventsResp through
    /// getEventsCompletedEventHandler.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetEventsReq : APIRequest {
        /// <summary>
        /// Always serialized, so an unset request sends eventParentId 0 and never leaves the
        /// element out.
        /// </summary>
        public int eventParentId { get; set; }
        /// <summary>
        /// Null leaves the locale element out entirely. Any non-null string, including an empty
        /// one, is sent as given.
        /// </summary>
        public string locale { get; set; }
    }
    
    /// <summary>
    /// Returns MarketSummary records, not BFEvent records, even though the call is named for
    /// events.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetEventsResp : APIResponse {
        /// <summary>
        /// Stays null when the reply has no marketItems element, and becomes an empty array when
        /// the element is present with no children. Loops over it need a null guard.
        /// </summary>
        public MarketSummary[] marketItems { get; set; }
    }
    
    /// <summary>
    /// Shared by two completions, getActiveEventTypes and getAllEventTypes. Both callbacks receive
    /// the same response type, GetEventTypesResp.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetEventTypesReq : APIRequest {
        /// <summary>
        /// Null omits the element, as with GetEventsReq.locale.
        /// </summary>
        public string locale { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetEventTypesResp : APIResponse {
        /// <summary>
        /// May be null when no items element arrives. Each EventType's id and name come straight
        /// from the child elements.
        /// </summary>
        public EventType[] eventTypeItems { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetSubscriptionInfoReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetSubscriptionInfoResp : APIResponse {
    }
    
    /// <summary>
    /// Like the other payment-card pairs that follow, it carries only the header in both
    /// directions.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class DepositFromPaymentCardReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class DepositFromPaymentCardResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class AddPaymentCardReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class AddPaymentCardResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class DeletePaymentCardReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class DeletePaymentCardResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class UpdatePaymentCardReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class UpdatePaymentCardResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetPaymentCardReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetPaymentCardResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class WithdrawToPaymentCardReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class WithdrawToPaymentCardResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class SelfExcludeReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class SelfExcludeResp : APIResponse {
    }
    
    /// <summary>
    /// Carries only the token, so no amount or currency codes travel in this request as declared.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ConvertCurrencyReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ConvertCurrencyResp : APIResponse {
    }
    
    /// <summary>
    /// The reply type GetCurrenciesResp has no item array. Currency data can only be read through
    /// the V2 pair below.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetCurrenciesReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetCurrenciesResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetCurrenciesV2Req : APIRequest {
    }
    
    /// <summary>
    /// The only currency response with a payload.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class GetCurrenciesV2Resp : APIResponse {
        /// <summary>
        /// Null when absent. Each CurrencyV2 entry gives a code and two minimum amounts.
        /// </summary>
        public CurrencyV2[] currencyItems { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ViewReferAndEarnReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ViewReferAndEarnResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ViewProfileReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ViewProfileResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ViewProfileV2Req : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ViewProfileV2Resp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ModifyProfileReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ModifyProfileResp : APIResponse {
    }
    
    /// <summary>
    /// Like the account, profile and password pairs around it, it carries only the header, so
    /// nothing about the account itself is serialized.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class CreateAccountReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class CreateAccountResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ForgotPasswordReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ForgotPasswordResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ModifyPasswordReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class ModifyPasswordResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class SetChatNameReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class SetChatNameResp : APIResponse {
    }
    
    /// <summary>
    /// Request and reply both contain only the header. Any transfer amount would have to appear
    /// here to be sent.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class TransferFundsReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class TransferFundsResp : APIResponse {
    }
    
    /// <summary>
    /// One element of GetEventTypesResp.eventTypeItems. A missing id reads as 0 and a missing name
    /// as null.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class EventType {
        public int id { get; set; }
        public string name { get; set; }
    }
    
    /// <summary>
    /// A plain id and name record. Neither field can be left out of the output: eventId is always
    /// written, and eventName is omitted only when null.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class BFEvent {
        public int eventId { get; set; }
        public string eventName { get; set; }
    }
    
    /// <summary>
    /// One element of GetEventsResp.marketItems. Every numeric field defaults to 0 when absent, so
    /// a 0 cannot be told apart from a missing value.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class MarketSummary {
        /// <summary>
        /// Stored as int, so ids above Int32.MaxValue (2147483647) fail to parse and
        /// deserialization throws.
        /// </summary>
        public int marketId { get; set; }
        public string marketName { get; set; }
        public int eventTypeId { get; set; }
        /// <summary>
        /// Echoes the parent id used in GetEventsReq.eventParentId. The two can be compared to
        /// check that a reply matches its request.
        /// </summary>
        public int eventParentId { get; set; }
        /// <summary>
        /// Parsed as an XML dateTime. It is DateTime.MinValue when the element is missing.
        /// </summary>
        public System.DateTime startTime { get; set; }
        public int numberOfWinners { get; set; }
    }
    
    /// <summary>
    /// One element of GetCurrenciesV2Resp.currencyItems.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public class CurrencyV2 {
        public string currencyCode { get; set; }
        /// <summary>
        /// Read as xs:double. Decimal amounts such as 0.1 may not be exact in binary, so exact
        /// equality tests on these values can fail.
        /// </summary>
        public double minimumStake { get; set; }
        public double minimumBSPLayLiability { get; set; }
    }
    
    /// <summary>
    /// Has a single member. On the wire, XmlSerializer writes and reads the name OK, not the number
    /// 0.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public enum APIErrorEnum {
        OK
    }
    
    /// <summary>
    /// The XML uses member names, so reordering changes the integer values and the default
    /// (currently OK = 0) but not the text on the wire.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v3/BFGlobalService/")]
    public enum LoginErrorEnum {
        OK,
        LOGIN_UNAUTHORIZED,
        INVALID_VENDOR_SOFTWARE_ID
    }
    
    /// <summary>
    /// Signature for the callback that receives a finished login. The sender is whatever object
    /// raises the event.
    /// </summary>
    public delegate void loginCompletedEventHandler(object sender, loginCompletedEventArgs e);
    
    /// <summary>
    /// Gives the login callback a result typed as LoginResp through
    /// CompletedEventArgs&lt;LoginResp&gt;.
    /// </summary>
    public class loginCompletedEventArgs : CompletedEventArgs<LoginResp> {
        
        /// <summary>
        /// Internal, so only code in this assembly can create it. All four arguments go unchanged
        /// to the base constructor, including the results array.
        /// </summary>
        internal loginCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void retrieveLIMBMessageCompletedEventHandler(object sender, retrieveLIMBMessageCompletedEventArgs e);
    
    public class retrieveLIMBMessageCompletedEventArgs : CompletedEventArgs<RetrieveLIMBMessageResp> {
        
        internal retrieveLIMBMessageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void submitLIMBMessageCompletedEventHandler(object sender, submitLIMBMessageCompletedEventArgs e);
    
    public class submitLIMBMessageCompletedEventArgs : CompletedEventArgs<SubmitLIMBMessageResp> {
        
        internal submitLIMBMessageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void logoutCompletedEventHandler(object sender, logoutCompletedEventArgs e);
    
    public class logoutCompletedEventArgs : CompletedEventArgs<LogoutResp> {
        
        internal logoutCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void keepAliveCompletedEventHandler(object sender, keepAliveCompletedEventArgs e);
    
    public class keepAliveCompletedEventArgs : CompletedEventArgs<KeepAliveResp> {
        
        internal keepAliveCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Callback signature for a finished event listing. Its args are typed to GetEventsResp, whose
    /// marketItems may be null.
    /// </summary>
    public delegate void getEventsCompletedEventHandler(object sender, getEventsCompletedEventArgs e);
    
    /// <summary>
    /// Passes results, exception, cancelled and userState unchanged to
    /// CompletedEventArgs&lt;GetEventsResp&gt;.
    /// </summary>
    public class getEventsCompletedEventArgs : CompletedEventArgs<GetEventsResp> {
        
        internal getEventsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// The active listing uses the same response type as the all-types listing below. Handlers are
    /// told apart only by their delegate and args types.
    /// </summary>
    public delegate void getActiveEventTypesCompletedEventHandler(object sender, getActiveEventTypesCompletedEventArgs e);
    
    public class getActiveEventTypesCompletedEventArgs : CompletedEventArgs<GetEventTypesResp> {
        
        internal getActiveEventTypesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Receives GetEventTypesResp exactly like getActiveEventTypesCompletedEventHandler. Swapping
    /// handlers between the two events compiles only if the args types match.
    /// </summary>
    public delegate void getAllEventTypesCompletedEventHandler(object sender, getAllEventTypesCompletedEventArgs e);
    
    public class getAllEventTypesCompletedEventArgs : CompletedEventArgs<GetEventTypesResp> {
        
        internal getAllEventTypesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getSubscriptionInfoCompletedEventHandler(object sender, getSubscriptionInfoCompletedEventArgs e);
    
    public class getSubscriptionInfoCompletedEventArgs : CompletedEventArgs<GetSubscriptionInfoResp> {
        
        internal getSubscriptionInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void depositFromPaymentCardCompletedEventHandler(object sender, depositFromPaymentCardCompletedEventArgs e);
    
    public class depositFromPaymentCardCompletedEventArgs : CompletedEventArgs<DepositFromPaymentCardResp> {
        
        internal depositFromPaymentCardCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void addPaymentCardCompletedEventHandler(object sender, addPaymentCardCompletedEventArgs e);
    
    public class addPaymentCardCompletedEventArgs : CompletedEventArgs<AddPaymentCardResp> {
        
        internal addPaymentCardCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void deletePaymentCardCompletedEventHandler(object sender, deletePaymentCardCompletedEventArgs e);
    
    public class deletePaymentCardCompletedEventArgs : CompletedEventArgs<DeletePaymentCardResp> {
        
        internal deletePaymentCardCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void updatePaymentCardCompletedEventHandler(object sender, updatePaymentCardCompletedEventArgs e);
    
    public class updatePaymentCardCompletedEventArgs : CompletedEventArgs<UpdatePaymentCardResp> {
        
        internal updatePaymentCardCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getPaymentCardCompletedEventHandler(object sender, getPaymentCardCompletedEventArgs e);
    
    public class getPaymentCardCompletedEventArgs : CompletedEventArgs<GetPaymentCardResp> {
        
        internal getPaymentCardCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void withdrawToPaymentCardCompletedEventHandler(object sender, withdrawToPaymentCardCompletedEventArgs e);
    
    public class withdrawToPaymentCardCompletedEventArgs : CompletedEventArgs<WithdrawToPaymentCardResp> {
        
        internal withdrawToPaymentCardCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void selfExcludeCompletedEventHandler(object sender, selfExcludeCompletedEventArgs e);
    
    public class selfExcludeCompletedEventArgs : CompletedEventArgs<SelfExcludeResp> {
        
        internal selfExcludeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void convertCurrencyCompletedEventHandler(object sender, convertCurrencyCompletedEventArgs e);
    
    public class convertCurrencyCompletedEventArgs : CompletedEventArgs<ConvertCurrencyResp> {
        
        internal convertCurrencyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Its args wrap GetCurrenciesResp, which exposes only the header.
    /// </summary>
    public delegate void getAllCurrenciesCompletedEventHandler(object sender, getAllCurrenciesCompletedEventArgs e);
    
    public class getAllCurrenciesCompletedEventArgs : CompletedEventArgs<GetCurrenciesResp> {
        
        internal getAllCurrenciesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Its args wrap GetCurrenciesV2Resp, the currency reply that carries items.
    /// </summary>
    public delegate void getAllCurrenciesV2CompletedEventHandler(object sender, getAllCurrenciesV2CompletedEventArgs e);
    
    public class getAllCurrenciesV2CompletedEventArgs : CompletedEventArgs<GetCurrenciesV2Resp> {
        
        internal getAllCurrenciesV2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void viewReferAndEarnCompletedEventHandler(object sender, viewReferAndEarnCompletedEventArgs e);
    
    public class viewReferAndEarnCompletedEventArgs : CompletedEventArgs<ViewReferAndEarnResp> {
        
        internal viewReferAndEarnCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void viewProfileCompletedEventHandler(object sender, viewProfileCompletedEventArgs e);
    
    public class viewProfileCompletedEventArgs : CompletedEventArgs<ViewProfileResp> {
        
        internal viewProfileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void viewProfileV2CompletedEventHandler(object sender, viewProfileV2CompletedEventArgs e);
    
    public class viewProfileV2CompletedEventArgs : CompletedEventArgs<ViewProfileV2Resp> {
        
        internal viewProfileV2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void modifyProfileCompletedEventHandler(object sender, modifyProfileCompletedEventArgs e);
    
    public class modifyProfileCompletedEventArgs : CompletedEventArgs<ModifyProfileResp> {
        
        internal modifyProfileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void createAccountCompletedEventHandler(object sender, createAccountCompletedEventArgs e);
    
    public class createAccountCompletedEventArgs : CompletedEventArgs<CreateAccountResp> {
        
        internal createAccountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void forgotPasswordCompletedEventHandler(object sender, forgotPasswordCompletedEventArgs e);
    
    public class forgotPasswordCompletedEventArgs : CompletedEventArgs<ForgotPasswordResp> {
        
        internal forgotPasswordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void modifyPasswordCompletedEventHandler(object sender, modifyPasswordCompletedEventArgs e);
    
    public class modifyPasswordCompletedEventArgs : CompletedEventArgs<ModifyPasswordResp> {
        
        internal modifyPasswordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void setChatNameCompletedEventHandler(object sender, setChatNameCompletedEventArgs e);
    
    public class setChatNameCompletedEventArgs : CompletedEventArgs<SetChatNameResp> {
        
        internal setChatNameCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// The last callback pair, following the same pattern as all the others. Its args wrap
    /// TransferFundsResp, which holds only header.
    /// </summary>
    public delegate void transferFundsCompletedEventHandler(object sender, transferFundsCompletedEventArgs e);
    
    /// <summary>
    /// Like every args class here, it has an internal constructor that adds no state of its own.
    /// </summary>
    public class transferFundsCompletedEventArgs : CompletedEventArgs<TransferFundsResp> {
        
        internal transferFundsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
}
