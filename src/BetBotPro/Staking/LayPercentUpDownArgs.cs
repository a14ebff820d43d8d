/*
 * Settings for the plan: the stake is StakePercent of StartingBalance, stepped by IfBetWins or
 * IfBetLoses percent of that base.
 */
namespace BetBotPro.Staking
{
    public class LayPercentUpDownArgs : IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double StartingBalance { get; set; }
        public double StakePercent { get; set; }
        public double IfBetWins { get; set; }
        public double IfBetLoses { get; set; }
        public bool RecordBets { get; set; }
        /// <summary>
        /// When set, progress is saved after each UpdateResult.
        /// </summary>
        public bool PersistStaking { get; set; }
    }
}
