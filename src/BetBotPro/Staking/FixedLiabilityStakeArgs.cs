/*
 * Settings read by FixedLiabilityStake: system index, fixed liability or back stake, starting
 * balance, recovery percent of the cycle loss, the loss cycles allowed before Action fires, and
 * switches for logging and persistence.
 */
namespace BetBotPro.Staking
{
    public class FixedLiabilityStakeArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double FixedLiabilityStake_Stake { get; set; }
        public double StartingBalance { get; set; }
        public double Recovery { get; set; }
        public int Cycles { get; set; }
        public StakingAction Action { get; set; }
        public bool RecordBets { get; set; }
        public bool PersistStaking { get; set; }

    }

}
