/*
 * Keeps selection entries for one market in a concurrent dictionary keyed by string. The market id
 * is fixed at construction.
 */
using System.Collections.Concurrent;

namespace BetBotPro.Models
{
    public class PotentialSelections
    {
        string MarketId { get; }
        public ConcurrentDictionary<string, SelectionInSystem> SelectionDict = new ConcurrentDictionary<string, SelectionInSystem>();

        public PotentialSelections(string marketId)
        {
            MarketId = marketId;
        }
    }

    public class SelectionInSystem
    {
        public long SelectionId { get; set; }
        public string SystemName { get; set; }
        /// <summary>
        /// Joins id and name with no separator: 123 and "SysA" give "123SysA".
        /// </summary>
        public string Key { get { return string.Format("{0}{1}", SelectionId, SystemName); } }
    }
}
