using System.Collections.Generic;
using CSharpAPI5;
using CSharpAPI5.Utils;

namespace BetBot
{
    /// <summary>
    /// Rensatix stake: a percentage of the bank chosen by the odds band the selection's price
    /// falls in. The three bands are the properties stake_rensatix_&lt;n&gt;_min, _max and
    /// _bank_percentage (bounds included); a price in no band gets no stake.
    /// </summary>
    public class StakeRensatix
    {
        private Dictionary<int, double> prices;

        public StakeRensatix(Dictionary<int, double> prices)
        {
            this.prices = prices;
        }

        private double? BankPercentage(int selectionId)
        {
            if (!prices.ContainsKey(selectionId))
                return null;
            double price = prices[selectionId];
            for (int band = 1; band <= 3; band++)
            {
                string key = "stake_rensatix_" + band + "_";
                if (price >= double.Parse(Utilities.GetProperty(key + "min"), Form1.culture_GB) &&
                    price <= double.Parse(Utilities.GetProperty(key + "max"), Form1.culture_GB))
                    return double.Parse(Utilities.GetProperty(key + "bank_percentage"), Form1.culture_GB);
            }
            return null;
        }

        /// <summary>True when the selection's price lies in one of the bands.</summary>
        public bool IsPriceInBand(int selectionId)
        {
            return BankPercentage(selectionId) != null;
        }

        /// <summary>Marks the selection with NO_BET_RENSATIX_STAKE_PRICE, or clears it, as check says.</summary>
        public void ManageReasons(int marketId, int selectionId, ref Dictionary<int, Dictionary<int, List<Reason>>> highlight_bet, bool check)
        {
            if (check)
                highlight_bet = Utilities.RemoveReasons(highlight_bet, marketId, selectionId, Form1.NO_BET_RENSATIX_STAKE_PRICE);
            else
                highlight_bet = Utilities.AddHighlightReason(marketId, selectionId, Form1.NO_BET_RENSATIX_STAKE_PRICE, highlight_bet);
        }

        /// <summary>bank × the band's percentage / 100; e.g. bank 500 at 1.00% gives 5.</summary>
        public double? GetStake(int selectionId, double bank)
        {
            double? perc = BankPercentage(selectionId);
            if (perc == null)
                return null;
            return bank * perc.Value / 100;
        }
    }
}
