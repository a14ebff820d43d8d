using System.Data.SQLite;

namespace BetBotPro.Staking
{
    /// <summary>
    /// Settings for RensatixStakingPlan. Each band is an inclusive LowOdds to HighOdds price range
    /// with a PercBank percentage of the current balance. Bands are tested 1 to 4, and the first
    /// match wins.
    /// </summary>
    public class RensatixStakingPlanArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double StartingBalance { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }
        public double RensatixStakingPlan_Band1LowOdds { get; set; }
        public double RensatixStakingPlan_Band1HighOdds { get; set; }
        /// <summary>
        /// A percentage, not a fraction: 2 stakes 2% of the balance.
        /// </summary>
        public double RensatixStakingPlan_Band1PercBank { get; set; }
        public double RensatixStakingPlan_Band2LowOdds { get; set; }
        public double RensatixStakingPlan_Band2HighOdds { get; set; }
        public double RensatixStakingPlan_Band2PercBank { get; set; }
        public double RensatixStakingPlan_Band3LowOdds { get; set; }
        public double RensatixStakingPlan_Band3HighOdds { get; set; }
        public double RensatixStakingPlan_Band3PercBank { get; set; }
        public double RensatixStakingPlan_Band4LowOdds { get; set; }
        public double RensatixStakingPlan_Band4HighOdds { get; set; }
        public double RensatixStakingPlan_Band4PercBank { get; set; }

        public RensatixStakingPlanArgs()
        {

        }
    }
}
