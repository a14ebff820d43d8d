/*
 * Wraps one balance request as an IApiTask: PerformTask logs it, asks the SecureServiceAgent given
 * to the constructor for the balances and passes them to every subscriber of the static event,
 * which is shared by all instances.
 */
using GBE_Data;
using GBE_Data.DataObjects;
using System;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Fetches the Betdaq account balances and raises OnGetAccountFunds_BQ with them.
    /// </summary>
    public class GetAccountFundsTask_BQ : IApiTask
    {
        public delegate void OnGetAccountFundsDelegate_BQ(AccountBalances balances);

        public static event OnGetAccountFundsDelegate_BQ OnGetAccountFunds_BQ;

        private SecureServiceAgent m_agent;

        public GetAccountFundsTask_BQ(SecureServiceAgent agent)
        {
            m_agent = agent;
        }

        public void PerformTask()
        {
            try
            {
                LoginTask.LogRequest(this.ToString());
                AccountBalances balances = m_agent.GetAccountBalances();

                if (OnGetAccountFunds_BQ != null)
                {
                    OnGetAccountFunds_BQ(balances);
                }
            }
            catch
            {
            }
        }
    }
}
