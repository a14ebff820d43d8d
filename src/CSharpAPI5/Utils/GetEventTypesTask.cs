/*
 * Fetches event types from the global service, either the active ones or all of them, and records
 * each id and name in the shared Form1.EventTypes table. PerformTask takes a session token from
 * SessionTokenManager, logging in when none is available, and requests until a response arrives.
 * It adds only ids not yet in the table, gives back the token carried in the response, and then
 * raises OnGetEventTypes unless getEventTypesOnly was set.
 */
using BetBot.betfair.GlobalService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CSharpAPI5.Utils
{
    public class GetEventTypesTask : IApiTask
    {
        private eventTypesEnum m_taskType;
        /// <summary>
        /// When true, the table is still filled but subscribers are not notified.
        /// </summary>
        private bool m_getEventTypesOnly;
        public GetEventTypesResp resp;
        public enum eventTypesEnum { ACTIVE, ALL }

        public delegate void OnGetEventTypesDelegate(GetEventTypesResp resp, eventTypesEnum taskType);
        public static event OnGetEventTypesDelegate OnGetEventTypes;

        public GetEventTypesTask(eventTypesEnum taskType, bool getEventTypesOnly)
        {
            m_getEventTypesOnly = getEventTypesOnly;
            m_taskType = taskType;
        }

        public void PerformTask()
        {
            try
            {
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(this.ToString());
                if (sessionToken == null) sessionToken = LoginTask.Login().header.sessionToken;
                // The request is rebuilt with the same token and resent for as long as the service
                // returns null; resp is a public field, so a task whose resp is already set skips
                // the call entirely.
                while (resp == null) {
                    GetEventTypesReq req = new GetEventTypesReq();
                    req.header = new APIRequestHeader();
                    req.header.sessionToken = sessionToken;
                    req.locale = "en_GB";
                    if (m_taskType == eventTypesEnum.ACTIVE)
                        resp = LoginTask.m_globalService.getActiveEventTypes(req);
                    if (m_taskType == eventTypesEnum.ALL)
                        resp = LoginTask.m_globalService.getAllEventTypes(req);
                }
                if (resp != null && resp.eventTypeItems != null)
                {
                    List<EventType> eventTypeItemsList = resp.eventTypeItems.ToList<EventType>();
                    foreach (EventType et in eventTypeItemsList)
			        {
                        if(!Form1.EventTypes.ContainsKey(et.id)) Form1.EventTypes.Add(et.id, et.name);
			        }
                }
                SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);
                if (OnGetEventTypes != null && !m_getEventTypesOnly) OnGetEventTypes(resp, m_taskType);
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
            }
        }

    }
}
