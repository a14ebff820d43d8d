/*
 * Builds a display label from an event type and a market type.
 */
namespace BetBotPro.Models.Betfair
{
    public class MarketTypeComboBoxClass
    {
        public string EventType { get; set; }
        public string MarketType { get; set; }

        public string EventTypeAndMarketType
        {
            get
            {
                // "All" drops the prefix, giving just the market type; otherwise "Soccer" and
                // "MATCH_ODDS" give "[Soccer] MATCH_ODDS".
                if (EventType == "All")
                {
                    return MarketType ?? "";
                }
                else
                {
                    return "[" + EventType + "] " + MarketType;
                }
            }
        }
    }
}
