/*
 * Holds the settings for one D'Alembert system: its unit stake, multiplier cap, starting balance
 * and logging and saving flags.
 */
namespace BetBotPro.Staking
{
    public class DAlembertStakingPlanArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double StartingBalance { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }

        public double InitialStake { get; set; }
        public double ResetLimit { get; set; }
    }
}
