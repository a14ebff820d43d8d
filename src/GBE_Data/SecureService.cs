/*
 * Client proxy for the ExternalAPI's secure calls, built on SoapHttpClientProtocol, plus their
 * request and reply types. Each method wraps its request in an element named after the call and
 * sends ExternalApiHeaderValue as the SOAP header. It blocks until the reply arrives and returns
 * it without looking at ReturnStatus, so callers must check the status. Order replies use the
 * shared Order type, and account postings come as their own items.
 */
#pragma warning disable 1591

namespace GBE_Data.GBE_API {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    /// <summary>
    /// The ExternalAPI's secure service (account and orders), called with the username and
    /// password in ExternalApiHeaderValue. It has no default address: the caller sets Url.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SecureService", Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseResponse))]
    public class SecureService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Null until the caller sets ExternalApiHeaderValue. The proxy reads it on each call, so a
        /// change applies from the next call.
        /// </summary>
        private ExternalApiHeader externalApiHeaderValueField;
        
        public ExternalApiHeader ExternalApiHeaderValue {
            get {
                return this.externalApiHeaderValueField;
            }
            set {
                this.externalApiHeaderValueField = value;
            }
        }
        
        /// <summary>
        /// SoapHeader names the member sent as the header. SoapDocumentMethod gives the SOAPAction
        /// and the literal, wrapped document style that shapes the XML.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ExternalApiHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.GlobalBettingExchange.com/ExternalAPI/GetAccountBalances", RequestNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", ResponseNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetAccountBalancesResponse GetAccountBalances(GetAccountBalancesRequest getAccountBalancesRequest) {
            // Invoke serializes the request, posts it to Url and blocks. A SOAP fault or HTTP
            // error throws instead of returning a status.
            object[] results = this.Invoke("GetAccountBalances", new object[] {
                        getAccountBalancesRequest});
            // results[0] is the reply body. A failure status still arrives as a normal object.
            return ((GetAccountBalancesResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("ExternalApiHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.GlobalBettingExchange.com/ExternalAPI/PlaceOrdersNoReceipt", RequestNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", ResponseNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PlaceOrdersNoReceiptResponse PlaceOrdersNoReceipt(PlaceOrdersNoReceiptRequest placeOrdersNoReceiptRequest) {
            // All orders in the request go in one call, and the reply lists handles only, not
            // matched amounts.
            object[] results = this.Invoke("PlaceOrdersNoReceipt", new object[] {
                        placeOrdersNoReceiptRequest});
            // Returned as-is; PlaceBetTask_BQ passes it straight to its listeners.
            return ((PlaceOrdersNoReceiptResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("ExternalApiHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.GlobalBettingExchange.com/ExternalAPI/ListBootstrapOrders", RequestNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", ResponseNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ListBootstrapOrdersResponse ListBootstrapOrders(ListBootstrapOrdersRequest listBootstrapOrdersRequest) {
            object[] results = this.Invoke("ListBootstrapOrders", new object[] {
                        listBootstrapOrdersRequest});
            return ((ListBootstrapOrdersResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("ExternalApiHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.GlobalBettingExchange.com/ExternalAPI/ListOrdersChangedSince", RequestNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", ResponseNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ListOrdersChangedSinceResponse ListOrdersChangedSince(ListOrdersChangedSinceRequest listOrdersChangedSinceRequest) {
            // Sends the sequence number kept by the caller and gets back the orders reported from
            // it. Keeping that number up to date is the caller's job.
            object[] results = this.Invoke("ListOrdersChangedSince", new object[] {
                        listOrdersChangedSinceRequest});
            return ((ListOrdersChangedSinceResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("ExternalApiHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.GlobalBettingExchange.com/ExternalAPI/ListAccountPostings", RequestNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", ResponseNamespace="http://www.GlobalBettingExchange.com/ExternalAPI/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ListAccountPostingsResponse ListAccountPostings(ListAccountPostingsRequest listAccountPostingsRequest) {
            object[] results = this.Invoke("ListAccountPostings", new object[] {
                        listAccountPostingsRequest});
            return ((ListAccountPostingsResponse)(results[0]));
        }
    }
    
    /// <summary>
    /// Empty request: the balances come back for the account named in the header.
    /// </summary>
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetAccountBalancesRequest {
    }
    
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetAccountBalancesResponse : BaseResponse {
        /// <summary>
        /// Same names and types as DataObjects.AccountBalances.
        /// </summary>
        [XmlAttribute] public string Currency { get; set; }
        [XmlAttribute] public decimal AvailableFunds { get; set; }
        [XmlAttribute] public decimal Balance { get; set; }
        [XmlAttribute] public decimal Credit { get; set; }
        [XmlAttribute] public decimal Exposure { get; set; }
    }
    
    /// <summary>With PartialFill the orders that can be placed are placed even when others fail.</summary>
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class PlaceOrdersNoReceiptRequest {
        /// <summary>
        /// A bool attribute that is always sent, so leaving it unset sends false.
        /// </summary>
        [XmlAttribute] public bool PartialFill { get; set; }
        /// <summary>
        /// One Orders element per order, in the same order the reply's OrderHandles follow.
        /// </summary>
        [XmlElement] public PlaceOrderItem[] Orders { get; set; }
    }
    
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class PlaceOrderItem {
        /// <summary>
        /// A long here, while PlaceBetTask_BQ fills it from an int; widening needs no cast.
        /// </summary>
        [XmlAttribute] public long SelectionId { get; set; }
        /// <summary>
        /// The byte value of PolarityId: 1 backs and 2 lays.
        /// </summary>
        [XmlAttribute] public byte Polarity { get; set; }
        [XmlAttribute] public decimal Stake { get; set; }
        [XmlAttribute] public decimal Price { get; set; }
        /// <summary>
        /// Value-type attributes are always written, so a count or sequence number left unset goes
        /// out as 0.
        /// </summary>
        [XmlAttribute] public short ExpectedSelectionResetCount { get; set; }
        [XmlAttribute] public short ExpectedWithdrawalSequenceNumber { get; set; }
        [XmlAttribute] public bool KeepInRunning { get; set; }
    }
    
    /// <summary>One order handle per order placed, in the order of the request.</summary>
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class PlaceOrdersNoReceiptResponse : BaseResponse {
        /// <summary>
        /// With one order placed, as PlaceBetTask_BQ does, the array has one entry.
        /// </summary>
        [XmlElement] public long[] OrderHandles { get; set; }
    }
    
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListBootstrapOrdersRequest {
    }
    
    /// <summary>The current orders, and the sequence number to ask ListOrdersChangedSince from.</summary>
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListBootstrapOrdersResponse : BaseResponse {
        /// <summary>
        /// A long, like Bet.SequenceNumber, so the value carries over without narrowing.
        /// </summary>
        [XmlAttribute] public long MaximumSequenceNumber { get; set; }
        [XmlElement] public Order[] Orders { get; set; }
    }
    
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListOrdersChangedSinceRequest {
        /// <summary>
        /// Starts from ListBootstrapOrdersResponse.MaximumSequenceNumber, then moves to the largest
        /// Order.SequenceNumber returned.
        /// </summary>
        [XmlAttribute] public long SequenceNumber { get; set; }
    }
    
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListOrdersChangedSinceResponse : BaseResponse {
        /// <summary>
        /// Same Order type as the bootstrap reply, so both paths map the same way.
        /// </summary>
        [XmlElement] public Order[] Orders { get; set; }
    }
    
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListAccountPostingsRequest {
        /// <summary>
        /// Both are xs:dateTime attributes; a DateTime's Kind decides whether an offset or Z is
        /// written.
        /// </summary>
        [XmlAttribute] public DateTime StartTime { get; set; }
        [XmlAttribute] public DateTime EndTime { get; set; }
    }
    
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListAccountPostingsResponse : BaseResponse {
        /// <summary>
        /// The postings in the requested window, each a ListAccountPostingsResponseItem.
        /// </summary>
        [XmlElement] public ListAccountPostingsResponseItem[] Orders { get; set; }
    }
    
    /// <summary>A posting to the account; OrderId is given only for postings that belong to an order.</summary>
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListAccountPostingsResponseItem {
        [XmlAttribute] public long OrderId { get; set; }
        /// <summary>
        /// Specified flag for OrderId: false for postings with no order, and OrderId then reads 0.
        /// </summary>
        [XmlIgnore] public bool OrderIdSpecified { get; set; }
        /// <summary>
        /// Amount has no Specified flag, so an absent amount reads as 0.
        /// </summary>
        [XmlAttribute] public decimal Amount { get; set; }
    }
}

#pragma warning restore 1591
