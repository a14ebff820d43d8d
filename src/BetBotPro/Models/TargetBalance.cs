/*
 * Holds an optional session starting balance and a target given as an amount and a percentage.
 */
namespace BetBotPro.Models
{
    public class TargetBalance
    {
        public double? SessionStartingBalance { get; set; }
        public double? TargetBalanceAmount { get; set; }
        public double? TargetBalancePerc { get; set; }
    }
}
