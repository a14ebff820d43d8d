/*
 * Settings for the custom multiplier staking plan, which rebuilds CustomMultiplierSequenceList
 * from CustomMultiplierSequence.
 */
using System.Collections.Generic;

namespace BetBotPro.Staking
{
    public class CustomMultiplierArgs: IStakingPlanArgs
    {
        public int SystemIndex { get; set; }
        public double StartingBalance { get; set; }

        public bool RecordBets { get; set; }

        public bool PersistStaking { get; set; }

        public double InitialStake { get; set; }

        /// <summary>
        /// Comma-separated numbers parsed with invariant culture; unparsable entries are dropped,
        /// and null or empty gives a list holding only 1.
        /// </summary>
        public string CustomMultiplierSequence { get; set; }

        /// <summary>
        /// Indexed by consecutive losses, reusing the last entry past its end; a multiplier m adds
        /// InitialStake × (m − 1) to each stake.
        /// </summary>
        public List<double> CustomMultiplierSequenceList { get; set; }
    }
}
