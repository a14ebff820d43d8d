using System.Linq;
using GBE_Data.DataObjects;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// The Utilities members that work on the Betdaq (GBE_Data) types.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// The Betdaq selections with the given ids, in their order; ids the market does not hold
        /// are left out.
        /// </summary>
        public static Selection[] BQ_GetRunnerPricesOfSelections(Selection[] sels, int[] which_fav)
        {
            if (sels == null) return new Selection[0];
            return which_fav.Select(id => sels.FirstOrDefault(s => s != null && s.Id == id)).Where(s => s != null).ToArray();
        }
    }
}
