/*
 * Holds monitoring figures: refresh and response timings, counts of monitored events, markets and
 * runners, connection flags, balances and exposure. Setting UKBalance or AUSBalance to a new value
 * recomputes their combined total and widens the tracked maximum and minimum, which are read
 * through MaxBalance and MinBalance.
 */
using System.Collections.Concurrent;

namespace BetBotPro.Models
{
    public class ModelStats
    {
        #region Refresh Rate

        public double RefreshRate { get; set; }

        public double RunTime { get; set; }

        public double UKResponse { get; set; }

        public double AUSResponse { get; set; }

        

        /// <summary>
        /// Run time left after the slower of the two responses: RunTime 500, UK 120 and AUS 200
        /// give 300. On a tie UKResponse is subtracted, which gives the same number.
        /// </summary>
        public double Debug
        {
            get
            {
                if (this.AUSResponse > this.UKResponse)
                    return this.RunTime - this.AUSResponse;
                else
                    return this.RunTime - this.UKResponse;
            }
        }

        public double SecondsUntilNextEvent { get; set; }



        /// <summary>
        /// Shows only UKResponse, rounded with group separators in the current culture, e.g. 1234.6
        /// as "1,235" under English formatting.
        /// </summary>
        public string RefreshUKAUSString
        {
            get { return string.Format("{0:N0}", UKResponse); }
        }

        #endregion Refresh Rate

        public int EventsMonitored { get; set; }
        public int MarketsMonitored { get; set; }
        public int RunnersMonitored { get; set; }
        public int ActiveMarkets { get; set; }

        public bool ConnectionUKOK { get; set; }
        public bool ConnectionAUSOK { get; set; }

        #region Balance

        private double? uKBalance;
        public double? UKBalance
        {
            get { return uKBalance; }
            // Recalculates only when the value actually changes, so repeated identical updates
            // leave the extremes untouched.
            set
            {
                if (uKBalance != value)
                {
                    uKBalance = value;
                    this.CalcMinMaxBalance();
                }
            }
        }

        private double? aUSBalance;
        public double? AUSBalance
        {
            get { return aUSBalance; }
            set
            {
                if (aUSBalance != value)
                {
                    aUSBalance = value;
                    this.CalcMinMaxBalance();
                }
            }
        }

        private double maxBalance { get; set; }
        private double minBalance { get; set; }

        /// <summary>
        /// The sum is null whenever either balance is null, and comparisons with null are false, so
        /// nothing changes until both balances are known. Both extremes start at 0 and only widen:
        /// totals 150 then 120 leave max 150 and min 0.
        /// </summary>
        private void CalcMinMaxBalance()
        {
            double? x = UKBalance + AUSBalance;
            if (x > maxBalance)
            {
                maxBalance = (double)x;
            }
            if (x < minBalance)
            {
                minBalance = (double)x;
            }
        }

        #endregion Balance

        /// <summary>
        /// The sum of both balances; an unknown one adds 0. For example, UK 100 and AUS 50 give
        /// 150.
        /// </summary>
        public double TotalBalance
        {
            get
            {
                if (UKBalance != null)
                {
                    return (double)UKBalance + AUSBalance.GetValueOrDefault();
                }
                else
                {
                    return (0 + AUSBalance).GetValueOrDefault();
                }
            }
        }

        public double MaxBalance
        {
            get
            {
                return maxBalance;
            }
        }

        public double MinBalance
        {
            get
            {
                return minBalance;
            }
        }

        public int LastTrapStallWinnner { get; set; }

        #region ExposureAll

        public double? Exposure { get; set; }

        #endregion ExposureAll
    }
}
