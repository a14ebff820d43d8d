namespace GBE_Data
{
    public class MethodResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>The session token a successful login returns (BetBotPro's Betfair login).</summary>
        public string Token { get; set; }
    }
}
