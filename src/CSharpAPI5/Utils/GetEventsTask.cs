/*
 * Holds three tasks for browsing events. Two fetch the child events of a parent id from the global
 * service and raise a static event with the response. The third only raises an event carrying the
 * market summary stored on a tree node. GetEventsTask2 reads the parent id from a TreeNode's Tag
 * and GetEventsTask from a BFEvent; both fall back to the given marketId when no item is passed.
 * Each fetching task takes a session token, or logs in if none is pooled, and hands the response's
 * token back before raising its event.
 */
using BetBot.betfair.GlobalService;
using System;
using System.Windows.Forms;

namespace CSharpAPI5.Utils
{
    public class GetEventsTask2 : IApiTask
    {
        public delegate void OnGetEventsDelegate(GetEventsResp resp, TreeNode eventItem, int marketId);

        public static event OnGetEventsDelegate OnGetEvents;

        /// <summary>
        /// When not null, its Tag must hold a BFEvent, or the cast in PerformTask throws.
        /// </summary>
        private TreeNode m_eventItem;
        private int m_MarketId;

        public GetEventsTask2(TreeNode eventItem, int marketId)
        {
            m_eventItem = eventItem;
            m_MarketId = marketId;
        }

        public void PerformTask()
        {
            int eventId = 0;

            string sessionToken = SessionTokenManager.GetSessionToken();
            LoginTask.LogRequest(this.ToString());

            if (sessionToken == null)
            {
                sessionToken = LoginTask.Login().header.sessionToken;
            }

            if (m_eventItem != null)
            {
                BFEvent bfEvent = (BFEvent)m_eventItem.Tag;
                eventId = bfEvent.eventId;
            }
            else
            {
                // With no node, marketId itself is sent as the parent event id.
                eventId = m_MarketId;
            }

            GetEventsResp response = null;
            // The same request is sent again until the service returns a non-null response. The
            // loop has no attempt limit.
            while (response == null)
            {
                GetEventsReq getEvents = new GetEventsReq();
                getEvents.header = new APIRequestHeader();
                getEvents.eventParentId = Convert.ToInt32(eventId);
                getEvents.header.sessionToken = sessionToken;

                response = LoginTask.m_globalService.getEvents(getEvents);
            }

            SessionTokenManager.ReturnSessionToken(response.header.sessionToken);

            if (OnGetEvents != null)
            {
                // The original node is passed back, so a handler can attach the returned events
                // under it.
                OnGetEvents(response, m_eventItem, m_MarketId);
            }
        }
    }

    public class CreateMarketViewTask : IApiTask
    {
        public delegate void OnCreateMarketViewDelegate(MarketSummary summary);

        public static event OnCreateMarketViewDelegate OnCreateMarketView;

        /// <summary>
        /// The node must be non-null and its Tag must hold a MarketSummary for the cast in
        /// PerformTask to succeed.
        /// </summary>
        private TreeNode m_node;

        public CreateMarketViewTask(TreeNode node)
        {
            m_node = node;
        }

        public void PerformTask()
        {
            MarketSummary summary = (MarketSummary)m_node.Tag;
            // No service call is made; the task only relays the stored summary to subscribers.
            if (OnCreateMarketView != null)
            {
                OnCreateMarketView(summary);
            }
        }
    }

    public class GetEventsTask : IApiTask
    {
        public delegate void OnGetEventsDelegate(GetEventsResp resp, BFEvent eventItem, int marketId);

        public static event OnGetEventsDelegate OnGetEvents;

        private BFEvent m_eventItem;
        private int m_MarketId;

        public GetEventsTask(BFEvent eventItem, int marketId)
        {
            m_eventItem = eventItem;
            m_MarketId = marketId;
        }

        public void PerformTask()
        {
            int eventId = 0;

            string sessionToken = SessionTokenManager.GetSessionToken();
            LoginTask.LogRequest(this.ToString());

            if (sessionToken == null)
            {
                sessionToken = LoginTask.Login().header.sessionToken;
            }

            if (m_eventItem != null)
            {
                BFEvent bfEvent = (BFEvent)m_eventItem;
                eventId = bfEvent.eventId;
            }
            else
            {
                eventId = m_MarketId;
            }

            GetEventsResp response = null;
            while (response == null)
            {
                GetEventsReq getEvents = new GetEventsReq();
                getEvents.header = new APIRequestHeader();
                getEvents.eventParentId = Convert.ToInt32(eventId);
                getEvents.header.sessionToken = sessionToken;
                // Unlike GetEventsTask2, this request sets a locale.
                getEvents.locale = "en_GB";

                response = LoginTask.m_globalService.getEvents(getEvents);
                // Each attempt writes the request header's text to the weekly debug file,
                // including attempts that returned null.
                Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": " + getEvents.header.ToString(), "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
            }

            SessionTokenManager.ReturnSessionToken(response.header.sessionToken);

            if (OnGetEvents != null)
            {
                OnGetEvents(response, m_eventItem, m_MarketId);
            }
        }
    }
}
