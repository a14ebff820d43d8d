using GBE_Data.GBE_API;
using System;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Reads the Betdaq account postings from midnight two days back to midnight two days ahead
    /// (UK time), the window GetBetHistoryTask uses for all markets, and raises OnGetBetHistory_BQ
    /// with them.
    /// </summary>
    public class GetBetHistoryTask_BQ : IApiTask
    {
        public delegate void OnGetBetHistoryDelegate_BQ(ListAccountPostingsResponse resp);

        public static event OnGetBetHistoryDelegate_BQ OnGetBetHistory_BQ;

        private SecureService m_secure;

        public GetBetHistoryTask_BQ(SecureService secure)
        {
            m_secure = secure;
        }

        public void PerformTask()
        {
            try
            {
                LoginTask.LogRequest(this.ToString());
                DateTime midnight = Utilities.ToBST(DateTime.Now).Date;
                ListAccountPostingsRequest request = new ListAccountPostingsRequest();
                request.StartTime = midnight.AddDays(-2);
                request.EndTime = midnight.AddDays(2);
                ListAccountPostingsResponse response = m_secure.ListAccountPostings(request);

                if (OnGetBetHistory_BQ != null)
                {
                    OnGetBetHistory_BQ(response);
                }
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }
    }
}
