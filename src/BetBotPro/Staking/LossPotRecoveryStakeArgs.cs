/*
 * Settings for the loss-pot recovery plan, read when sizing bets and deciding when recovery stops.
 */
using System;

namespace BetBotPro.Staking
{
    public class LossPotRecoveryStakeArgs : IStakingPlanArgs
    {
        public Int32 SystemIndex { get; set; }

        public double InitialStake { get; set; }
        public double StartingBalance { get; set; }
        /// <summary>
        /// A percentage, divided by 100 when sizing.
        /// </summary>
        public double Recovery { get; set; }
        public Int32 Cycles { get; set; }
        public StakingAction Action { get; set; }
        public Boolean RecordBets { get; set; }
        public Boolean PersistStaking { get; set; }

        public double LossPotRecoveryStake_MaxLiability { get; set; }
    }
}
