// Stand-in for Betfair's exchange stream client (stubs/, see README.md): the connection states and
// the change-message envelope handed from the client to the caches, written from the callers.
using System;
using System.Collections.Generic;

namespace Betfair.ESAClient.Protocol
{
    public enum ConnectionStatus
    {
        NONE,
        CONNECTED,
        AUTHENTICATED,
        SUBSCRIBED,
        DISCONNECTED
    }

    public enum ChangeType
    {
        /// <summary>A delta on earlier data.</summary>
        UPDATE,
        /// <summary>The initial image of a subscription.</summary>
        SUB_IMAGE,
        /// <summary>Changes replayed after a resubscription.</summary>
        RESUB_DELTA,
        /// <summary>No data: the stream is alive.</summary>
        HEARTBEAT
    }

    /// <summary>
    /// One "mcm" or "ocm" message: its items (market or order-market changes) and when it arrived.
    /// </summary>
    public class ChangeMessage<T>
    {
        public DateTime ArrivalTime { get; set; }
        public ChangeType ChangeType { get; set; }
        public List<T> Items { get; set; }
    }
}
