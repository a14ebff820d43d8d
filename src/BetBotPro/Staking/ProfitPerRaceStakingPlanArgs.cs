/*
 * Holds the settings that ProfitPerRaceStakingPlan reads: the system it serves, the starting
 * balance, the base stake, and whether to log and save progress.
 */
namespace BetBotPro.Staking
{
    public class ProfitPerRaceStakingPlanArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double StartingBalance { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }
        public double InitialStake { get; set; }

        public ProfitPerRaceStakingPlanArgs()
        {
        }
    }
}
