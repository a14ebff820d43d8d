/*
 * Keeps one process-wide UTC time, starting at load, that only moves forward: SetExchangeTime
 * ignores any value not later than the stored one, and both methods share one lock.
 */
using System;

namespace BetBotPro.Models.Licence
{
    public static class ExchangeTime
    {
        static private object theLock = new object();

        static private DateTime exchangeTimeUTC = DateTime.UtcNow;

        static public void SetExchangeTime(DateTime timeUTC)
        {
            lock(theLock)
            {
                if (timeUTC > exchangeTimeUTC)
                    exchangeTimeUTC = timeUTC;
            }
        }

        static public DateTime GetExchangeTime()
        {
            lock(theLock)
            {
                return exchangeTimeUTC;
            }
        }
    }
}
