/*
 * Declares the request, reply and value types that XmlSerializer turns into XML for the exchange
 * service and back. Every request type derives from APIRequest and every reply type from
 * APIResponse, so each call sends a session-token header and reads one back. Nested types such as
 * Market, Bet and PlaceBets make up the message bodies. The enums fix the status and result words
 * the code can read. The last part pairs each operation with a completion delegate and an
 * event-args class that passes the typed reply to a CompletedEventArgs<T> base.
 */
namespace BetBot.betfair.UK.exchange {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Every type here carries the same XmlType namespace, and XmlSerializer uses property names as
    /// element names, so the lowercase names are the names on the wire; renaming a property or
    /// class, or changing the namespace, changes the XML and breaks the match with the service.
    /// This is the abstract root of every request body: XmlSerializer can't create an abstract
    /// type, so only the concrete ...Req subclasses are ever written, and each inherits this
    /// header.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public abstract class APIRequest {
        /// <summary>
        /// Null unless the caller sets it; XmlSerializer leaves out a null reference-type property,
        /// so a request sent without a header goes out with no session token at all.
        /// </summary>
        public APIRequestHeader header { get; set; }
    }
    
    /// <summary>
    /// Abstract root of every reply body, so code that only needs the returned header can take any
    /// reply as an APIResponse.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public abstract class APIResponse {
        /// <summary>
        /// Stays null when the reply has no header element, so check it before reading its token.
        /// </summary>
        public APIResponseHeader header { get; set; }
    }
    
    /// <summary>
    /// The only thing a request adds around its body; every ...Req class inherits it through
    /// APIRequest.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class APIRequestHeader {
        public string sessionToken { get; set; }
    }
    
    /// <summary>
    /// Kept as a separate type from the request header even though both hold one string, so a
    /// received header can't be sent back as is; nothing in these types copies sessionToken from a
    /// reply into the next request, so any carry-over is up to the caller.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class APIResponseHeader {
        public string sessionToken { get; set; }
    }
    
    /// <summary>
    /// GetSilksReq adds nothing to its base, and neither do the other empty request and reply
    /// classes below, so each one serializes to the header alone. XmlSerializer skips any reply
    /// element that has no matching property instead of failing, so the extra content in such a
    /// reply is dropped quietly.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetSilksReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetSilksResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetSilksV2Req : APIRequest {
        /// <summary>
        /// Elements are nullable ints, so a null entry is written as a nil element rather than
        /// being dropped, and the positions of the other ids stay as given.
        /// </summary>
        public int?[] markets { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetSilksV2Resp : APIResponse {
        /// <summary>
        /// Null when the reply has no such element, because XmlSerializer only creates the array
        /// when it reads one; an element with no children gives an empty array instead.
        /// </summary>
        public MarketDisplayDetailV2[] marketDisplayDetails { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetAccountFundsReq : APIRequest {
    }
    
    /// <summary>
    /// All fields are value types, so a reply that lacks one of them leaves it at 0; a zero balance
    /// and a missing balance can't be told apart here.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetAccountFundsResp : APIResponse {
        public double availBalance { get; set; }
        public double exposure { get; set; }
        public int currentBetfairPoints { get; set; }
        public double nextDiscount { get; set; }
        /// <summary>
        /// The default of this enum is OK, its first member, so an errorCode that was never read
        /// also shows OK. Text that doesn't match a member name makes deserialization throw rather
        /// than map to some value.
        /// </summary>
        public APIErrorEnumType0 errorCode { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class HeartbeatReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class HeartbeatResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class CancelBetsReq : APIRequest {
        /// <summary>
        /// Each entry holds only a bet id. An empty array still sends an empty bets element, while
        /// a null array sends none.
        /// </summary>
        public CancelBets[] bets { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class CancelBetsResp : APIResponse {
        /// <summary>
        /// OK is the only member, so any other code in the reply makes deserialization throw rather
        /// than produce a value.
        /// </summary>
        public CancelBetsErrorEnum errorCode { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class CancelBetsByMarketReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class CancelBetsByMarketResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class UpdateBetsReq : APIRequest {
        /// <summary>
        /// Each entry carries both the old and the new price, size and persistence of one bet, not
        /// just the change.
        /// </summary>
        public UpdateBets[] bets { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class UpdateBetsResp : APIResponse {
        /// <summary>
        /// Check both levels. This top-level code sits beside a per-bet resultCode in each
        /// betResults entry, and an OK here says nothing about the entries.
        /// </summary>
        public UpdateBetsErrorEnum errorCode { get; set; }
        public UpdateBetsResult[] betResults { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class PlaceBetsReq : APIRequest {
        /// <summary>
        /// Each PlaceBets entry is written in full. Its non-nullable fields such as price and
        /// marketId are always sent, 0 if left unset.
        /// </summary>
        public PlaceBets[] bets { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class PlaceBetsResp : APIResponse {
        /// <summary>
        /// Besides OK this can report BET_IN_PROGRESS or AUTHORISATION_PENDING. Code that treats
        /// only OK as success would see those as failures even though they aren't listed in
        /// PlaceBetsResultEnum.
        /// </summary>
        public PlaceBetsErrorEnum errorCode { get; set; }
        /// <summary>
        /// Null when the reply has no betResults element, for example alongside a non-OK errorCode,
        /// so guard before looping.
        /// </summary>
        public PlaceBetsResult[] betResults { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketReq : APIRequest {
        /// <summary>
        /// An int is always serialized, so an unset marketId goes out as 0 instead of being left
        /// out. locale is a string, so it is omitted when null.
        /// </summary>
        public int marketId { get; set; }
        public string locale { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketResp : APIResponse {
        public APIErrorEnumType0 errorCode { get; set; }
        /// <summary>
        /// Only filled when the reply has a market element; with a non-OK errorCode, expect it to
        /// be null.
        /// </summary>
        public Market market { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketInfoReq : APIRequest {
        /// <summary>
        /// Always sent, 0 when unset. The matching reply declares no body fields, so anything it
        /// returns beyond the header is skipped.
        /// </summary>
        public int marketId { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketInfoResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketPricesReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketPricesResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetCompleteMarketPricesCompressedReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetCompleteMarketPricesCompressedResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketTradedVolumeCompressedReq : APIRequest {
        /// <summary>
        /// Same always-sent rule as the other marketId fields: 0 goes out if the caller forgets to
        /// set it.
        /// </summary>
        public int marketId { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketTradedVolumeCompressedResp : APIResponse {
        /// <summary>
        /// The traded volume arrives as one string, not as typed objects, so any splitting into
        /// prices and amounts is left to the caller.
        /// </summary>
        public string tradedVolume { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketPricesCompressedReq : APIRequest {
        public int marketId { get; set; }
        /// <summary>
        /// Left out of the request when null, unlike marketId, which always goes out.
        /// </summary>
        public string currencyCode { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketPricesCompressedResp : APIResponse {
        /// <summary>
        /// Like tradedVolume, the prices come back as a single string that these types don't parse.
        /// </summary>
        public string marketPrices { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetAllMarketsReq : APIRequest {
        /// <summary>
        /// Nullable elements again, so a null entry is written as nil rather than removed.
        /// </summary>
        public int?[] eventTypeIds { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so it is always sent; left unset it goes out as
        /// DateTime.MinValue, which still counts as a date on the wire.
        /// </summary>
        public System.DateTime toDate { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetAllMarketsResp : APIResponse {
        /// <summary>
        /// The market list is returned as one string, not as Market objects; nothing here turns it
        /// into Market instances.
        /// </summary>
        public string marketData { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetInPlayMarketsReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetInPlayMarketsResp : APIResponse {
        /// <summary>
        /// Same single-string form as GetAllMarketsResp.marketData, with no typed parsing in these
        /// types.
        /// </summary>
        public string marketData { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetPrivateMarketsReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetPrivateMarketsResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetCurrentBetsReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetCurrentBetsResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetCurrentBetsLiteReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetCurrentBetsLiteResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMUBetsReq : APIRequest {
        /// <summary>
        /// Every field of this request is a value type, so all six are always sent. Unset ones go
        /// out as their defaults: the first enum member (U, BET_ID, ASC) or 0.
        /// </summary>
        public BetStatusEnum betStatus { get; set; }
        public int marketId { get; set; }
        public BetsOrderByEnum orderBy { get; set; }
        public SortOrderEnum sortOrder { get; set; }
        /// <summary>
        /// recordCount and startRecord are plain ints, so leaving them unset sends 0 for both
        /// rather than omitting the paging fields.
        /// </summary>
        public int recordCount { get; set; }
        public int startRecord { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMUBetsResp : APIResponse {
        /// <summary>
        /// NO_RESULTS sits beside OK, so an empty bets list can come with a non-OK code; code that
        /// treats only OK as success must handle it.
        /// </summary>
        public GetMUBetsErrorEnum errorCode { get; set; }
        /// <summary>
        /// Null when the reply carries no bets element, which can happen alongside NO_RESULTS.
        /// </summary>
        public MUBet[] bets { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMUBetsLiteReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMUBetsLiteResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetDetailedAvailableMktDepthReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetDetailedAvailableMktDepthResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketTradedVolumeReq : APIRequest {
        public int marketId { get; set; }
        /// <summary>
        /// Sent together with marketId; both are ints and go out as 0 when unset.
        /// </summary>
        public int selectionId { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketTradedVolumeResp : APIResponse {
        /// <summary>
        /// This uses APIErrorEnum, not APIErrorEnumType0 as GetMarketResp does; the two enums are
        /// distinct types even with the same single member, so a value can't move between them
        /// without a cast.
        /// </summary>
        public APIErrorEnum errorCode { get; set; }
        /// <summary>
        /// One VolumeInfo per price level, each pairing odds with the amount matched there.
        /// </summary>
        public VolumeInfo[] priceItems { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetBetHistoryReq : APIRequest {
        /// <summary>
        /// A single BetStatusEnum value, not a list, so exactly one status filter is always sent,
        /// and it defaults to U when unset.
        /// </summary>
        public BetStatusEnum betTypesIncluded { get; set; }
        public bool detailed { get; set; }
        public int?[] eventTypeIds { get; set; }
        public string locale { get; set; }
        /// <summary>
        /// Nullable enum elements, so a null entry is written as nil. MarketTypeEnum has only the
        /// member O, so any non-null entry is O.
        /// </summary>
        public MarketTypeEnum?[] marketTypesIncluded { get; set; }
        /// <summary>
        /// Both date bounds are non-nullable and always sent; unset ones go out as
        /// DateTime.MinValue.
        /// </summary>
        public System.DateTime placedDateFrom { get; set; }
        public System.DateTime placedDateTo { get; set; }
        public int recordCount { get; set; }
        public BetsOrderByEnum sortBetsBy { get; set; }
        /// <summary>
        /// Like the GetMUBets paging fields, startRecord and recordCount default to 0 and are
        /// always sent.
        /// </summary>
        public int startRecord { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetBetHistoryResp : APIResponse {
        public APIErrorEnum errorCode { get; set; }
        /// <summary>
        /// A free-form string kept next to the enum errorCode. It is left null when the reply has
        /// no such element, so it can't be relied on to be present.
        /// </summary>
        public string minorErrorCode { get; set; }
        /// <summary>
        /// Null when absent; each Bet inside may carry its own matches array.
        /// </summary>
        public Bet[] betHistoryItems { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetAccountStatementReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetAccountStatementResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketProfitAndLossReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetMarketProfitAndLossResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetBetReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetBetResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetCouponReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetCouponResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetBetLiteReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetBetLiteResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetBetMatchesLiteReq : APIRequest {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class GetBetMatchesLiteResp : APIResponse {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class Market {
        /// <summary>
        /// Identity and naming fields of one market; marketTime is a non-nullable DateTime, so a
        /// reply missing it reads as DateTime.MinValue.
        /// </summary>
        public int marketId { get; set; }
        public string name { get; set; }
        public string menuPath { get; set; }
        public System.DateTime marketTime { get; set; }
        /// <summary>
        /// Nullable int elements, so a nil entry in the reply comes back as null rather than 0.
        /// </summary>
        public int?[] eventHierarchy { get; set; }
        /// <summary>
        /// Null when the reply has no runners element; each Runner pairs a name with its
        /// selectionId.
        /// </summary>
        public Runner[] runners { get; set; }
        public int eventTypeId { get; set; }
        /// <summary>
        /// Defaults to false when absent, so a missing flag and an explicit false look the same.
        /// </summary>
        public bool bspMarket { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class Runner {
        public string name { get; set; }
        public int selectionId { get; set; }
        /// <summary>
        /// Defaults to 0 when absent, like the other int ids here.
        /// </summary>
        public int asianLineId { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class MarketPrices {
        public int marketId { get; set; }
        public MarketStatusEnum marketStatus { get; set; }
        /// <summary>
        /// A plain int, read as 0 when the reply leaves it out.
        /// </summary>
        public int delay { get; set; }
        /// <summary>
        /// One RunnerPrices per runner, matched to a Runner by selectionId.
        /// </summary>
        public RunnerPrices[] runnerPrices { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class RunnerPrices {
        public int selectionId { get; set; }
        public double totalAmountMatched { get; set; }
        /// <summary>
        /// Back and lay prices sit in separate arrays, and each Price also carries its own betType,
        /// so the side is recorded twice.
        /// </summary>
        public Price[] bestPricesToBack { get; set; }
        public Price[] bestPricesToLay { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class Price {
        /// <summary>
        /// price and amountAvailable are doubles, so they are compared as floating-point values;
        /// tests for exact equality on them can miss.
        /// </summary>
        public double price { get; set; }
        public double amountAvailable { get; set; }
        public BetTypeEnum betType { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class VolumeInfo {
        /// <summary>
        /// odds and totalMatchedAmount are each 0 when the element is absent.
        /// </summary>
        public double odds { get; set; }
        public double totalMatchedAmount { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class Bet {
        /// <summary>
        /// betId is a long while marketId and selectionId are ints, so code that copies ids between
        /// fields must keep those widths.
        /// </summary>
        public long betId { get; set; }
        public BetStatusEnum betStatus { get; set; }
        public BetTypeEnum betType { get; set; }
        public int marketId { get; set; }
        public double matchedSize { get; set; }
        public double price { get; set; }
        public double profitAndLoss { get; set; }
        public int selectionId { get; set; }
        /// <summary>
        /// Match declares no properties, so each entry is read as an empty object, and
        /// XmlSerializer skips whatever the match elements contain.
        /// </summary>
        public Match[] matches { get; set; }
    }
    
    /// <summary>
    /// Declares no properties, so it serializes to an empty element and keeps no content when read.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class Match {
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class MUBet {
        /// <summary>
        /// Most fields are value types and read as defaults when absent; only bspLiability is
        /// nullable, so it alone can be told apart as missing.
        /// </summary>
        public BetCategoryTypeEnum betCategoryType { get; set; }
        public long betId { get; set; }
        public BetStatusEnum betStatus { get; set; }
        public BetTypeEnum betType { get; set; }
        public double? bspLiability { get; set; }
        public int marketId { get; set; }
        public double price { get; set; }
        public int selectionId { get; set; }
        public double size { get; set; }
        /// <summary>
        /// A long like betId, kept separate from it in each MUBet.
        /// </summary>
        public long transactionId { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class MarketDisplayDetailV2 {
        /// <summary>
        /// Holds one RacingSilkV2 per runner, each keyed by selectionId.
        /// </summary>
        public RacingSilkV2[] racingSilks { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class RacingSilkV2 {
        public int selectionId { get; set; }
        /// <summary>
        /// Kept as a string as the reply gives it; no parsing happens here.
        /// </summary>
        public string saddleCloth { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class CancelBets {
        /// <summary>
        /// The only field, and a long; unset it sends 0.
        /// </summary>
        public long betId { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class PlaceBets {
        /// <summary>
        /// asianLineId is an int and always sent, 0 when unset.
        /// </summary>
        public int asianLineId { get; set; }
        public BetCategoryTypeEnum betCategoryType { get; set; }
        public BetPersistenceTypeEnum betPersistenceType { get; set; }
        public BetTypeEnum betType { get; set; }
        /// <summary>
        /// Nullable, so leaving it null sends a nil element rather than 0.
        /// </summary>
        public double? bspLiability { get; set; }
        public int marketId { get; set; }
        /// <summary>
        /// price is not nullable, unlike size, so it is always sent, even as 0.
        /// </summary>
        public double price { get; set; }
        public int selectionId { get; set; }
        /// <summary>
        /// Nullable like bspLiability, so a null size goes out as nil instead of 0.
        /// </summary>
        public double? size { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class PlaceBetsResult {
        public long betId { get; set; }
        /// <summary>
        /// Defaults to SUCCESS, the first member, so a result whose resultCode element is missing
        /// reads as a success.
        /// </summary>
        public PlaceBetsResultEnum resultCode { get; set; }
        /// <summary>
        /// sizeMatched is a double and reads as 0 when absent, which looks the same as nothing
        /// matched.
        /// </summary>
        public double sizeMatched { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class UpdateBets {
        public long betId { get; set; }
        /// <summary>
        /// New and old values are all non-nullable, so each is always sent and any one left unset
        /// goes out as 0 or NONE.
        /// </summary>
        public double newPrice { get; set; }
        public double newSize { get; set; }
        public double oldPrice { get; set; }
        public double oldSize { get; set; }
        public BetPersistenceTypeEnum newBetPersistenceType { get; set; }
        public BetPersistenceTypeEnum oldBetPersistenceType { get; set; }
    }
    
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public class UpdateBetsResult {
        public long betId { get; set; }
        /// <summary>
        /// newBetId and newSize are nullable, so a reply that omits them leaves null rather than 0,
        /// which tells "no new bet" apart from an id of 0.
        /// </summary>
        public long? newBetId { get; set; }
        public double? newSize { get; set; }
        /// <summary>
        /// Defaults to OK, the first member, when the element is missing.
        /// </summary>
        public UpdateBetsResultEnum resultCode { get; set; }
    }
    
    /// <summary>
    /// OK is the only member, so any other code in the reply makes deserialization throw.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum APIErrorEnum {
        OK
    }
    
    /// <summary>
    /// Same single member as APIErrorEnum but a distinct type, used by GetAccountFundsResp and
    /// GetMarketResp.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum APIErrorEnumType0 {
        OK
    }
    
    /// <summary>
    /// Member names are written and read as they stand, so text other than these four names makes
    /// deserialization fail.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum MarketStatusEnum {
        ACTIVE,
        INACTIVE,
        CLOSED,
        SUSPENDED
    }
    
    /// <summary>
    /// Used both as a request filter (GetMUBetsReq, GetBetHistoryReq) and as a field on returned
    /// bets; its default, U, is what an unset filter sends.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum BetStatusEnum {
        U,
        M,
        S,
        C,
        V,
        L,
        MU
    }
    
    /// <summary>
    /// Its default is B, so a Price or bet with a missing betType reads as B.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum BetTypeEnum {
        B,
        L
    }
    
    /// <summary>
    /// Its default is E, which is what PlaceBets and MUBet hold when unset.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum BetCategoryTypeEnum {
        E,
        M,
        L
    }
    
    /// <summary>
    /// Its default is NONE; PlaceBets and both persistence fields of UpdateBets send NONE when left
    /// unset.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum BetPersistenceTypeEnum {
        NONE,
        IP
    }
    
    /// <summary>
    /// Shared by GetMUBetsReq.orderBy and GetBetHistoryReq.sortBetsBy, and defaults to BET_ID in
    /// both.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum BetsOrderByEnum {
        BET_ID,
        MATCHED_DATE
    }
    
    /// <summary>
    /// ASC is the only member, so GetMUBetsReq.sortOrder always sends ASC.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum SortOrderEnum {
        ASC
    }
    
    /// <summary>
    /// O is the only member, so every non-null entry of marketTypesIncluded is O.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum MarketTypeEnum {
        O
    }
    
    /// <summary>
    /// Only OK and NO_RESULTS are accepted; any other text in a GetMUBets reply makes
    /// deserialization throw.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum GetMUBetsErrorEnum {
        OK,
        NO_RESULTS
    }
    
    /// <summary>
    /// OK is the only member here as well, with the same throw on other text.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum CancelBetsErrorEnum {
        OK
    }
    
    /// <summary>
    /// Three accepted codes; both non-OK ones also appear in flows where the bet may still go
    /// ahead, so they are not plain failures.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum PlaceBetsErrorEnum {
        OK,
        BET_IN_PROGRESS,
        AUTHORISATION_PENDING
    }
    
    /// <summary>
    /// SUCCESS is the first member and so the default. The rest name per-bet reasons a placement
    /// was refused or held.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum PlaceBetsResultEnum {
        SUCCESS,
        INVALID_PERSISTENCE,
        INVALID_SIZE,
        INSUFFICIENT_BALANCE,
        AUTHORISATION_PENDING,
        EXPOSURE_OR_AVAILABLE_BALANCE_EXCEEDED
    }
    
    /// <summary>
    /// OK is the only member, so any other top-level code for updateBets makes deserialization
    /// throw.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum UpdateBetsErrorEnum {
        OK
    }
    
    /// <summary>
    /// OK is the default. The OK_REMAINING_CANCELLED and NEW_BET_SUBMITTED_SUCCESSFULLY results
    /// pair with UpdateBetsResult.newBetId and newSize, which are nullable for results that carry
    /// no new bet.
    /// </summary>
    [XmlType(Namespace="http://www.betfair.com/publicapi/v5/BFExchangeService/")]
    public enum UpdateBetsResultEnum {
        OK,
        OK_REMAINING_CANCELLED,
        NEW_BET_SUBMITTED_SUCCESSFULLY,
        INVALID_SIZE,
        INSUFFICIENT_BALANCE,
        NOT_PLACED_EXPOSURE_EXCEEDED,
        EXCEEDED_EXPOSURE_OR_AVAILABLE_TO_BET_BALANCE
    }
    
    /// <summary>
    /// Each operation gets this pair: a handler delegate and an event-args class whose generic base
    /// argument fixes the reply type the handler receives.
    /// </summary>
    public delegate void getSilksCompletedEventHandler(object sender, getSilksCompletedEventArgs e);
    
    public class getSilksCompletedEventArgs : CompletedEventArgs<GetSilksResp> {
        
        /// <summary>
        /// Internal, so only code in this assembly can create these args. The constructor adds
        /// nothing and passes all four values straight to the base.
        /// </summary>
        internal getSilksCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getSilksV2CompletedEventHandler(object sender, getSilksV2CompletedEventArgs e);
    
    public class getSilksV2CompletedEventArgs : CompletedEventArgs<GetSilksV2Resp> {
        
        /// <summary>
        /// Same pass-through constructor; the handler gets GetSilksV2Resp, the one silks reply that
        /// declares a body.
        /// </summary>
        internal getSilksV2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getAccountFundsCompletedEventHandler(object sender, getAccountFundsCompletedEventArgs e);
    
    public class getAccountFundsCompletedEventArgs : CompletedEventArgs<GetAccountFundsResp> {
        
        /// <summary>
        /// Pass-through constructor for GetAccountFundsResp.
        /// </summary>
        internal getAccountFundsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void heartbeatCompletedEventHandler(object sender, heartbeatCompletedEventArgs e);
    
    public class heartbeatCompletedEventArgs : CompletedEventArgs<HeartbeatResp> {
        
        /// <summary>
        /// Pass-through constructor for HeartbeatResp, whose reply body is only the header.
        /// </summary>
        internal heartbeatCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void cancelBetsCompletedEventHandler(object sender, cancelBetsCompletedEventArgs e);
    
    public class cancelBetsCompletedEventArgs : CompletedEventArgs<CancelBetsResp> {
        
        /// <summary>
        /// Pass-through constructor for CancelBetsResp.
        /// </summary>
        internal cancelBetsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void cancelBetsByMarketCompletedEventHandler(object sender, cancelBetsByMarketCompletedEventArgs e);
    
    public class cancelBetsByMarketCompletedEventArgs : CompletedEventArgs<CancelBetsByMarketResp> {
        
        internal cancelBetsByMarketCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void updateBetsCompletedEventHandler(object sender, updateBetsCompletedEventArgs e);
    
    public class updateBetsCompletedEventArgs : CompletedEventArgs<UpdateBetsResp> {
        
        /// <summary>
        /// Pass-through constructor for UpdateBetsResp.
        /// </summary>
        internal updateBetsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void placeBetsCompletedEventHandler(object sender, placeBetsCompletedEventArgs e);
    
    public class placeBetsCompletedEventArgs : CompletedEventArgs<PlaceBetsResp> {
        
        /// <summary>
        /// Pass-through constructor for PlaceBetsResp.
        /// </summary>
        internal placeBetsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getMarketCompletedEventHandler(object sender, getMarketCompletedEventArgs e);
    
    public class getMarketCompletedEventArgs : CompletedEventArgs<GetMarketResp> {
        
        /// <summary>
        /// Pass-through constructor for GetMarketResp.
        /// </summary>
        internal getMarketCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getMarketInfoCompletedEventHandler(object sender, getMarketInfoCompletedEventArgs e);
    
    public class getMarketInfoCompletedEventArgs : CompletedEventArgs<GetMarketInfoResp> {
        
        internal getMarketInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getMarketPricesCompletedEventHandler(object sender, getMarketPricesCompletedEventArgs e);
    
    public class getMarketPricesCompletedEventArgs : CompletedEventArgs<GetMarketPricesResp> {
        
        internal getMarketPricesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getCompleteMarketPricesCompressedCompletedEventHandler(object sender, getCompleteMarketPricesCompressedCompletedEventArgs e);
    
    public class getCompleteMarketPricesCompressedCompletedEventArgs : CompletedEventArgs<GetCompleteMarketPricesCompressedResp> {
        
        internal getCompleteMarketPricesCompressedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getMarketTradedVolumeCompressedCompletedEventHandler(object sender, getMarketTradedVolumeCompressedCompletedEventArgs e);
    
    public class getMarketTradedVolumeCompressedCompletedEventArgs : CompletedEventArgs<GetMarketTradedVolumeCompressedResp> {
        
        /// <summary>
        /// Pass-through constructor for GetMarketTradedVolumeCompressedResp, whose data is still
        /// the unparsed string.
        /// </summary>
        internal getMarketTradedVolumeCompressedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getMarketPricesCompressedCompletedEventHandler(object sender, getMarketPricesCompressedCompletedEventArgs e);
    
    public class getMarketPricesCompressedCompletedEventArgs : CompletedEventArgs<GetMarketPricesCompressedResp> {
        
        internal getMarketPricesCompressedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getAllMarketsCompletedEventHandler(object sender, getAllMarketsCompletedEventArgs e);
    
    public class getAllMarketsCompletedEventArgs : CompletedEventArgs<GetAllMarketsResp> {
        
        /// <summary>
        /// Pass-through constructor for GetAllMarketsResp, whose marketData stays one string.
        /// </summary>
        internal getAllMarketsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getInPlayMarketsCompletedEventHandler(object sender, getInPlayMarketsCompletedEventArgs e);
    
    public class getInPlayMarketsCompletedEventArgs : CompletedEventArgs<GetInPlayMarketsResp> {
        
        internal getInPlayMarketsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getPrivateMarketsCompletedEventHandler(object sender, getPrivateMarketsCompletedEventArgs e);
    
    public class getPrivateMarketsCompletedEventArgs : CompletedEventArgs<GetPrivateMarketsResp> {
        
        internal getPrivateMarketsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getCurrentBetsCompletedEventHandler(object sender, getCurrentBetsCompletedEventArgs e);
    
    public class getCurrentBetsCompletedEventArgs : CompletedEventArgs<GetCurrentBetsResp> {
        
        internal getCurrentBetsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getCurrentBetsLiteCompletedEventHandler(object sender, getCurrentBetsLiteCompletedEventArgs e);
    
    public class getCurrentBetsLiteCompletedEventArgs : CompletedEventArgs<GetCurrentBetsLiteResp> {
        
        internal getCurrentBetsLiteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getMUBetsCompletedEventHandler(object sender, getMUBetsCompletedEventArgs e);
    
    public class getMUBetsCompletedEventArgs : CompletedEventArgs<GetMUBetsResp> {
        
        /// <summary>
        /// Pass-through constructor for GetMUBetsResp.
        /// </summary>
        internal getMUBetsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getMUBetsLiteCompletedEventHandler(object sender, getMUBetsLiteCompletedEventArgs e);
    
    public class getMUBetsLiteCompletedEventArgs : CompletedEventArgs<GetMUBetsLiteResp> {
        
        internal getMUBetsLiteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// The handler and args are named getDetailAvailableMktDepth while the reply type is
    /// GetDetailedAvailableMktDepthResp; the generic argument, not the name, decides which reply
    /// the handler gets.
    /// </summary>
    public delegate void getDetailAvailableMktDepthCompletedEventHandler(object sender, getDetailAvailableMktDepthCompletedEventArgs e);
    
    public class getDetailAvailableMktDepthCompletedEventArgs : CompletedEventArgs<GetDetailedAvailableMktDepthResp> {
        
        internal getDetailAvailableMktDepthCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getMarketTradedVolumeCompletedEventHandler(object sender, getMarketTradedVolumeCompletedEventArgs e);
    
    public class getMarketTradedVolumeCompletedEventArgs : CompletedEventArgs<GetMarketTradedVolumeResp> {
        
        /// <summary>
        /// Pass-through constructor for GetMarketTradedVolumeResp.
        /// </summary>
        internal getMarketTradedVolumeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getBetHistoryCompletedEventHandler(object sender, getBetHistoryCompletedEventArgs e);
    
    public class getBetHistoryCompletedEventArgs : CompletedEventArgs<GetBetHistoryResp> {
        
        /// <summary>
        /// Pass-through constructor for GetBetHistoryResp.
        /// </summary>
        internal getBetHistoryCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getAccountStatementCompletedEventHandler(object sender, getAccountStatementCompletedEventArgs e);
    
    public class getAccountStatementCompletedEventArgs : CompletedEventArgs<GetAccountStatementResp> {
        
        internal getAccountStatementCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getMarketProfitAndLossCompletedEventHandler(object sender, getMarketProfitAndLossCompletedEventArgs e);
    
    public class getMarketProfitAndLossCompletedEventArgs : CompletedEventArgs<GetMarketProfitAndLossResp> {
        
        internal getMarketProfitAndLossCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getBetCompletedEventHandler(object sender, getBetCompletedEventArgs e);
    
    public class getBetCompletedEventArgs : CompletedEventArgs<GetBetResp> {
        
        internal getBetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getCouponCompletedEventHandler(object sender, getCouponCompletedEventArgs e);
    
    public class getCouponCompletedEventArgs : CompletedEventArgs<GetCouponResp> {
        
        internal getCouponCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getBetLiteCompletedEventHandler(object sender, getBetLiteCompletedEventArgs e);
    
    public class getBetLiteCompletedEventArgs : CompletedEventArgs<GetBetLiteResp> {
        
        internal getBetLiteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public delegate void getBetMatchesLiteCompletedEventHandler(object sender, getBetMatchesLiteCompletedEventArgs e);
    
    public class getBetMatchesLiteCompletedEventArgs : CompletedEventArgs<GetBetMatchesLiteResp> {
        
        /// <summary>
        /// The last pair follows the same pattern: an internal pass-through constructor, with the
        /// reply type set by the generic argument.
        /// </summary>
        internal getBetMatchesLiteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
}
