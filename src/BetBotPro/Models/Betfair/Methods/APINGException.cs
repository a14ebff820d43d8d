using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// When the response code is something other than 200, the body will of the response
    /// will contain an error message.It is a JSON object of the APINGException type,
    /// In the rare case that you have an issue with the API system itself the requestUUID attribute
    /// will identify your request and help Betfair Developer Support diagnose the problem.
    /// 
    /// In this case for error codes:
    ///  500: Check the errorCode to be sure, it is likely an issue with your request.If
    ///  the code is 'UNEXPECTED_ERROR' then this is a possible bug in the API.You
    ///  should retry only idempotent requests.
    ///  503: This error means the API is temporarily unavailable and you should retry
    ///  later.This could either be a global error (in which case all users will
    ///  receive an error), or a user - level error.
    /// 
    /// https://docs.developer.betfair.com/display/1smk3cen4v3lu3yomq5qye0ni/Full+Exception+List
    /// 
    /// Poor design by Betfair; will always be an enumable error.Not inherited from DabtaContractException
    /// and doesn't allow for an easy mapping in deserialization.
    /// </summary>
    public class APINGException : System.Exception
    {
        /// <summary>
        /// This serialization constructor is the only one, so instances come from ISerializable
        /// deserialisation. SerializationInfo.GetString throws SerializationException if any of the
        /// three keys is absent. The implicit parameterless base constructor leaves
        /// Exception.Message at its default text, and the error text lives only in ErrorDetails.
        /// </summary>
        protected APINGException(SerializationInfo info, StreamingContext context)
        {
            ErrorDetails = info.GetString("errorDetails");
            // ErrorCode is a plain string, so callers compare it against the exchange's code names
            // rather than an enum.
            ErrorCode = info.GetString("errorCode");
            RequestUUID = info.GetString("requestUUID");
        }

        /// <summary>
        /// The message field of the exception. Detailed info and help with the error.
        /// </summary> 
        [JsonProperty(PropertyName = "errorDetails")]
        public string ErrorDetails { get; set; }

        /// <summary>
        /// The enumerated exception code.
        /// e.g INVALID_PROXY REQUEST
        /// </summary>
        [JsonProperty(PropertyName = "errorCode")]
        public string ErrorCode { get; set; }

        /// <summary>
        /// The given Betfair request ID, universal.
        /// </summary>
        [JsonProperty(PropertyName = "requestUUID")]
        public string RequestUUID { get; set; }
    }
}
