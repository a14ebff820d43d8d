/*
 * Holds one market's group, event type, event, race and market fields as a flat record, alongside
 * a tree node type whose nodes hold child nodes, a check flag and a link back to such a record. A
 * record can point to its node and its MarketCatalogue, and a node to its record, so the two link
 * both ways. String fields start as empty strings rather than null.
 */
using BetBotPro.Models.Betfair.Methods;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BetBotPro.Models.Betfair
{
    public class MarketTreeJSONData
    {
        public string GroupType { get; set; } = string.Empty;
        public string GroupName { get; set; } = string.Empty;
        public string GroupId { get; set; } = string.Empty;
        public string GroupFullpath { get; set; } = string.Empty;
        public string EventTypeType { get; set; } = string.Empty;
        public string EventTypeName { get; set; } = string.Empty;
        public string EventTypeId { get; set; } = string.Empty;
        public string EventTypeFullpath { get; set; } = string.Empty;
        public string EventType { get; set; } = string.Empty;
        public string EventName { get; set; } = string.Empty;
        public string EventId { get; set; } = string.Empty;
        public string EventCountrycode { get; set; } = string.Empty;
        public string EventFullpath { get; set; } = string.Empty;
        public DateTime? MarketStartTime { get; set; } = null;
        /// <summary>
        /// Computed as the day part of MarketStartTime with the time of day dropped, so 14:30 on a
        /// given day becomes midnight of that day; null when no start time is set.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                var time = MarketStartTime;
                return time?.Date;
            }
        }
        public bool BetdaqIsMainPlaceMarket { get; set; } = false;

        public string RaceName { get; set; } = string.Empty;
        public string RaceVenue { get; set; } = string.Empty;
        public string RaceNumber { get; set; } = string.Empty;

        public string MarketType { get; set; } = string.Empty;
        public string MarketName { get; set; } = string.Empty;
        public string MarketId { get; set; } = string.Empty;
        public string MarketExchangeid { get; set; } = string.Empty;
        public string MarketNumberofwinners { get; set; } = string.Empty;
        public string MarketFullpath { get; set; } = string.Empty;
        public TreeNode node { get; set; }
        public MarketCatalogue marketCatalogue { get; set; }
    }

    public class TreeNode
    {
        /// <summary>
        /// Created once and never replaced; Children returns this same list, so nodes are added or
        /// removed through it.
        /// </summary>
        private readonly List<TreeNode> _children = new List<TreeNode>();
        public IList<TreeNode> Children => this._children;
        public string Name { get; set; }
        public long Id { get; set; }
        public string Path { get; set; }
        /// <summary>
        /// Nullable, so a node can be checked, unchecked or null (neither); every node starts
        /// unchecked.
        /// </summary>
        public bool? IsChecked { get; set; } = false;
        public MarketTreeJSONData FilterableData { get; set; }
    }
}
