/*
 * Declares the SOAP header that carries the caller's credentials and the base reply shared by both
 * services, whose check turns a failure status into an exception. It also declares the request and
 * reply classes of the read-only calls, plus one completed-event args class per read-only call.
 * XmlSerializer maps each class to the ExternalAPI namespace. Several request and reply classes
 * have no fields, so those calls send an empty element and read back only status and timestamp.
 * Warning CS1591, for public members without XML doc comments, is off for the whole file and
 * restored at its end.
 */
#pragma warning disable 1591

namespace GBE_Data.GBE_API {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    // The SOAP types of the ExternalAPI that ReadOnlyService and SecureService send and receive:
    // plain values travel as XML attributes, lists as repeated elements, and a list the reply
    // leaves out stays null. Every reply carries a ReturnStatus (Code 0 = success) and a Timestamp.

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    [XmlRoot(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/", IsNullable=false)]
    public class ExternalApiHeader : System.Web.Services.Protocols.SoapHeader {
        /// <summary>
        /// The header is attached to every proxy method marked with SoapHeaderAttribute, so its
        /// five attributes, username and password among them, go with each such call.
        /// </summary>
        [XmlAttribute] public decimal version { get; set; }
        [XmlAttribute] public string username { get; set; }
        [XmlAttribute] public string password { get; set; }
        [XmlAttribute] public string applicationIdentifier { get; set; }
        [XmlAttribute] public string languageCode { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class RequestStatus {
        /// <summary>
        /// Description is used only when Code is not 0, as the message ThrowIfError throws.
        /// </summary>
        [XmlAttribute] public int Code { get; set; }
        [XmlAttribute] public string Description { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class BaseResponse {
        /// <summary>
        /// An element rather than an attribute, since it has attributes of its own. A reply without
        /// it leaves this property null.
        /// </summary>
        public RequestStatus ReturnStatus { get; set; }
        [XmlAttribute] public DateTime Timestamp { get; set; }

        /// <summary>
        /// Internal, so only GBE_Data code calls it. Example: Code 0 returns, while Code 5 throws a
        /// plain Exception whose message is the Description. ReturnStatus is read without a null
        /// check, so a reply missing it throws NullReferenceException here.
        /// </summary>
        internal void ThrowIfError() {
            if (this.ReturnStatus.Code != 0) {
                throw new Exception(this.ReturnStatus.Description);
            }
        }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class EventItem {
        /// <summary>
        /// Events nests the same type, so the tree can be any depth. ReadonlyServiceAgent.ToEvent
        /// walks it recursively.
        /// </summary>
        [XmlAttribute] public long EventId { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlElement] public EventItem[] Events { get; set; }
        [XmlElement] public MarketItem[] Markets { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class MarketItem {
        [XmlAttribute] public long MarketId { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public DateTime StartTime { get; set; }
        /// <summary>
        /// The raw integer from the exchange; no enum is applied to it here.
        /// </summary>
        [XmlAttribute] public int MarketStatus { get; set; }
        [XmlAttribute] public bool IsCurrentlyInRunning { get; set; }
        [XmlAttribute] public bool IsInRunningAllowed { get; set; }
        [XmlAttribute] public int InRunningDelaySeconds { get; set; }
        [XmlAttribute] public int NoOfWinningSelections { get; set; }
        /// <summary>
        /// Short, the same type as PlaceOrderItem.ExpectedWithdrawalSequenceNumber.
        /// </summary>
        [XmlAttribute] public short WithdrawalSeqNo { get; set; }
        [XmlAttribute] public decimal TotalMatched { get; set; }
        /// <summary>
        /// Follows XmlSerializer's Specified convention: the flag is set true when the reply
        /// included TotalMatched. XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [XmlIgnore] public bool TotalMatchedSpecified { get; set; }
        [XmlElement] public SelectionItem[] Selections { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class SelectionItem {
        [XmlAttribute] public long Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public int Status { get; set; }
        [XmlAttribute] public short ResetCount { get; set; }
        /// <summary>
        /// Unlike MarketItem.TotalMatched, this has no Specified flag, so a missing value reads as
        /// 0.
        /// </summary>
        [XmlAttribute] public decimal TotalMatched { get; set; }
        [XmlAttribute] public decimal DeductionFactor { get; set; }
        /// <summary>
        /// Two separate PriceItem lists, kept apart all the way into Selection.PricesFor and
        /// Selection.PricesAgainst.
        /// </summary>
        [XmlElement] public PriceItem[] PricesFor { get; set; }
        [XmlElement] public PriceItem[] PricesAgainst { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class PriceItem {
        [XmlAttribute] public decimal Odds { get; set; }
        [XmlAttribute] public decimal Stake { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetOddsLadderResponseItem {
        /// <summary>
        /// One rung of the price ladder; only the price is carried.
        /// </summary>
        [XmlAttribute] public decimal Price { get; set; }
    }

    /// <summary>An order as the exchange reports it; GrossSettlementAmount comes once it is settled.</summary>
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class Order {
        /// <summary>
        /// Flat counterpart of DataObjects.Bet. Status is an int here, and TakeCommissionRate and
        /// GrossSettlementAmount sit on the order itself rather than in OrderDetails.
        /// </summary>
        [XmlAttribute] public long OrderId { get; set; }
        [XmlAttribute] public long MarketId { get; set; }
        [XmlAttribute] public long SelectionId { get; set; }
        [XmlAttribute] public long SequenceNumber { get; set; }
        [XmlAttribute] public byte Polarity { get; set; }
        [XmlAttribute] public int Status { get; set; }
        [XmlAttribute] public decimal RequestedPrice { get; set; }
        [XmlAttribute] public decimal MatchedPrice { get; set; }
        [XmlAttribute] public decimal MatchedStake { get; set; }
        [XmlAttribute] public decimal UnmatchedStake { get; set; }
        [XmlAttribute] public DateTime IssuedAt { get; set; }
        [XmlAttribute] public decimal TakeCommissionRate { get; set; }
        /// <summary>
        /// When the reply leaves the amount out, GrossSettlementAmountSpecified stays false and the
        /// amount reads 0.
        /// </summary>
        [XmlAttribute] public decimal GrossSettlementAmount { get; set; }
        [XmlIgnore] public bool GrossSettlementAmountSpecified { get; set; }
    }

    /// <summary>
    /// Empty, so the call sends a bare request element, and its reply below has only ReturnStatus
    /// and Timestamp.
    /// </summary>
    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListSelectionsChangedSinceRequest {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListSelectionsChangedSinceResponse : BaseResponse {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListTopLevelEventsRequest {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListTopLevelEventsResponse : BaseResponse {
        [XmlElement] public EventItem[] Events { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetEventSubTreeWithSelectionsRequest {
        /// <summary>
        /// The one event whose sub-tree is asked for; ReadonlyServiceAgent keeps only the first
        /// item of the reply's Events.
        /// </summary>
        [XmlAttribute] public long EventId { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetEventSubTreeWithSelectionsResponse : BaseResponse {
        [XmlElement] public EventItem[] Events { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetEventSubTreeNoSelectionsRequest {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetEventSubTreeNoSelectionsResponse : BaseResponse {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetMarketInformationRequest {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetMarketInformationResponse : BaseResponse {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListMarketWithdrawalHistoryRequest {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListMarketWithdrawalHistoryResponse : BaseResponse {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetPricesRequest {
        /// <summary>
        /// Each id goes out as its own MarketIds element, so many markets fit in one call. A null
        /// or empty array sends none.
        /// </summary>
        [XmlElement] public long[] MarketIds { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetPricesResponse : BaseResponse {
        [XmlElement] public MarketItem[] Markets { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetOddsLadderRequest {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetOddsLadderResponse : BaseResponse {
        /// <summary>
        /// Kept in the order sent and returned unchanged by ReadonlyServiceAgent.GetOddsLadder.
        /// </summary>
        [XmlElement] public GetOddsLadderResponseItem[] Ladder { get; set; }
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetCurrentSelectionSequenceNumberRequest {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetCurrentSelectionSequenceNumberResponse : BaseResponse {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListSelectionTradesRequest {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class ListSelectionTradesResponse : BaseResponse {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetSPEnabledMarketsInformationRequest {
    }

    [XmlType(Namespace="http://www.GlobalBettingExchange.com/ExternalAPI/")]
    public class GetSPEnabledMarketsInformationResponse : BaseResponse {
    }

    /// <summary>
    /// Delegate for a completion event that delivers ListSelectionsChangedSinceCompletedEventArgs.
    /// Each args class below has a delegate of the same shape.
    /// </summary>
    public delegate void ListSelectionsChangedSinceCompletedEventHandler(object sender, ListSelectionsChangedSinceCompletedEventArgs e);

    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members. DesignerCategory code stops
    /// Visual Studio from opening the class in a designer.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class ListSelectionsChangedSinceCompletedEventArgs : AsyncCompletedEventArgs {
        /// <summary>
        /// The finished call's result values; slot 0 holds the reply.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal, so only GBE_Data builds these. Exception, cancelled and userState go to
        /// AsyncCompletedEventArgs.
        /// </summary>
        internal ListSelectionsChangedSinceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ListSelectionsChangedSinceResponse Result {
            get {
                // If the call failed, this throws TargetInvocationException wrapping Error;
                // otherwise, if it was cancelled, it throws InvalidOperationException. Only after
                // both checks pass is results read.
                this.RaiseExceptionIfNecessary();
                return ((ListSelectionsChangedSinceResponse)(this.results[0]));
            }
        }
    }

    public delegate void ListTopLevelEventsCompletedEventHandler(object sender, ListTopLevelEventsCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class ListTopLevelEventsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal ListTopLevelEventsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same guard as above; on success the reply's Events holds the top-level events.
        /// </summary>
        public ListTopLevelEventsResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ListTopLevelEventsResponse)(this.results[0]));
            }
        }
    }

    public delegate void GetEventSubTreeWithSelectionsCompletedEventHandler(object sender, GetEventSubTreeWithSelectionsCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class GetEventSubTreeWithSelectionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetEventSubTreeWithSelectionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Reading Result after a failed or cancelled call throws. On success, slot 0 is the whole
        /// sub-tree reply.
        /// </summary>
        public GetEventSubTreeWithSelectionsResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetEventSubTreeWithSelectionsResponse)(this.results[0]));
            }
        }
    }

    public delegate void GetEventSubTreeNoSelectionsCompletedEventHandler(object sender, GetEventSubTreeNoSelectionsCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class GetEventSubTreeNoSelectionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetEventSubTreeNoSelectionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same guard; the reply class has no fields, so only status and timestamp come back.
        /// </summary>
        public GetEventSubTreeNoSelectionsResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetEventSubTreeNoSelectionsResponse)(this.results[0]));
            }
        }
    }

    public delegate void GetMarketInformationCompletedEventHandler(object sender, GetMarketInformationCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class GetMarketInformationCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetMarketInformationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same guard; like the other field-less replies, only status and timestamp are readable.
        /// </summary>
        public GetMarketInformationResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetMarketInformationResponse)(this.results[0]));
            }
        }
    }

    public delegate void ListMarketWithdrawalHistoryCompletedEventHandler(object sender, ListMarketWithdrawalHistoryCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class ListMarketWithdrawalHistoryCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal ListMarketWithdrawalHistoryCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same guard and cast, for the withdrawal history reply.
        /// </summary>
        public ListMarketWithdrawalHistoryResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ListMarketWithdrawalHistoryResponse)(this.results[0]));
            }
        }
    }

    public delegate void GetPricesCompletedEventHandler(object sender, GetPricesCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class GetPricesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetPricesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same guard; the reply's Markets carries the prices.
        /// </summary>
        public GetPricesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetPricesResponse)(this.results[0]));
            }
        }
    }

    public delegate void GetOddsLadderCompletedEventHandler(object sender, GetOddsLadderCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class GetOddsLadderCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetOddsLadderCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same guard; the reply's Ladder stays null when no rungs are sent.
        /// </summary>
        public GetOddsLadderResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOddsLadderResponse)(this.results[0]));
            }
        }
    }

    public delegate void GetCurrentSelectionSequenceNumberCompletedEventHandler(object sender, GetCurrentSelectionSequenceNumberCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class GetCurrentSelectionSequenceNumberCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetCurrentSelectionSequenceNumberCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same guard and cast, for the sequence number reply.
        /// </summary>
        public GetCurrentSelectionSequenceNumberResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetCurrentSelectionSequenceNumberResponse)(this.results[0]));
            }
        }
    }

    public delegate void ListSelectionTradesCompletedEventHandler(object sender, ListSelectionTradesCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class ListSelectionTradesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal ListSelectionTradesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same guard and cast, for the trades reply.
        /// </summary>
        public ListSelectionTradesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ListSelectionTradesResponse)(this.results[0]));
            }
        }
    }

    public delegate void GetSPEnabledMarketsInformationCompletedEventHandler(object sender, GetSPEnabledMarketsInformationCompletedEventArgs e);

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    public class GetSPEnabledMarketsInformationCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetSPEnabledMarketsInformationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same guard and cast, for the SP-enabled markets reply.
        /// </summary>
        public GetSPEnabledMarketsInformationResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetSPEnabledMarketsInformationResponse)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
