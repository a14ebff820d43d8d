/*
 * Holds one runner's profit-and-loss figures and its matched and unmatched back and lay stakes.
 * Helpers combine these figures, and ToString gives them as one line of text.
 */
using System;
using System.Text;

namespace BetBotPro.Models
{
    public class ProfitAndLossRunner
    {
        public double ifWin { get; set; }
        public double ifLose { get; set; }
        public double ifLoseTotal { get; set; }
        public double totalMatched { get; set; }    // Bank (Account.AvailableToBetBalance) currently utilised in this market
        public long selectionId { get; set; }

        public double matchedBackStake { get; set; }
        public double matchedLayStake { get; set; }
        public double unMatchedBackStake { get; set; }
        public double unMatchedLayStake { get; set; }

        /// <summary>
        /// ifWin plus ifLoseTotal minus ifLose: ifWin 20, ifLoseTotal 5 and ifLose 8 give 17.
        /// </summary>
        public double ProfitLoss()
        {
            return ifWin + ifLoseTotal - ifLose;
        }

        /// <summary>
        /// Size of the gap between the win and lose outcomes with the sign dropped: 20 and 8 give
        /// 12.
        /// </summary>
        public double AbsPosition()
        {
            return Math.Abs(ifWin - ifLose);
        }

        /// <summary>
        /// Total back stake against total lay stake, matched and unmatched together: back 10 + 5
        /// and lay 4 + 2 give 9.
        /// </summary>
        public double AbsStakeDiff()
        {
            return Math.Abs(matchedBackStake + unMatchedBackStake - (matchedLayStake + unMatchedLayStake));
        }

        public override string ToString()
        {
            return new StringBuilder()
            .AppendFormat("ifWin={0}", ifWin)
            .AppendFormat(" : ifLose={0}", ifLose)
            .AppendFormat(" : ifLoseTotal={0}", ifLoseTotal)
            .AppendFormat(" : totalMatched={0}", totalMatched)
            .AppendFormat(" : matchedBackStake={0}", matchedBackStake)
            .AppendFormat(" : matchedLayStake={0}", matchedLayStake)
            .AppendFormat(" : unMatchedLayStake={0}", unMatchedLayStake)
            .AppendFormat(" : ProfitLoss()={0}", ProfitLoss())
            .AppendFormat(" : AbsPosition()={0}", AbsPosition())
            .AppendFormat(" : AbsStakeDiff()={0}", AbsStakeDiff())
            .ToString();
        }
    }
}
