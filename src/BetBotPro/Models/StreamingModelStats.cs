/*
 * Tracks one market's streaming freshness: the last update time, also shown in local time, and a
 * ten-sample running average of refresh times rendered as text. Setting LastUpdate derives
 * LastUpdateLocal, and setting LastRefresh updates the average and then LastRefreshString. Only
 * these two derived properties raise PropertyChanged.
 */
using BetBotPro.Helpers;
using System;

namespace BetBotPro.Models
{
    public class StreamingModelStats : NotifyPropertyBase
    {
        public string MarketId { get; set; }

        #region LastUpdate

        private DateTime lastUpdate { get; set; }
        public DateTime LastUpdate
        {
            get { return lastUpdate; }
            set
            {
                if (lastUpdate != value)
                {
                    lastUpdate = value;
                    // ToLocalTime treats an Unspecified kind as UTC and returns a Local one
                    // unchanged.
                    LastUpdateLocal = lastUpdate.ToLocalTime();
                }
            }
        }

        #endregion LastUpdate

        #region LastUpdateLocal

        private DateTime lastUpdateLocal { get; set; }
        public DateTime LastUpdateLocal
        {
            get { return lastUpdateLocal; }
            set
            {
                if (lastUpdateLocal != value)
                {
                    lastUpdateLocal = value;
                    OnPropertyChanged(PropertyOf<StreamingModelStats>.Resolve(x => x.LastUpdateLocal));
                }
            }
        }

        #endregion LastUpdateLocal

        #region LastRefresh

        /// <summary>
        /// Circular buffer of the last AvgerageOver (10) refresh values. AverageIndex is the next
        /// slot to overwrite, AverageSum is the running total of the buffer, and AverageCount is
        /// how many slots are filled.
        /// </summary>
        private double[] LastRefreshesList = new double[AvgerageOver];
        private int AverageIndex;
        private double AverageSum;
        private double AverageCount;
        private double AverageRefresh;
        private const int AvgerageOver = 10;

        

        private double? lastRefresh { get; set; }
        public double? LastRefresh
        {
            get { return lastRefresh; }
            set
            {
                if (lastRefresh != value)
                {
                    lastRefresh = value;
                    CalcRunningAverage((double)lastRefresh);
                    // Math.Round rounds halves to even by default, so an average of 150.5 shows as
                    // 150.
                    LastRefreshString = string.Format("Avg / Last Refresh (ms): {0} / {1}", Math.Round(AverageRefresh, 0), Math.Round((double)lastRefresh, 0));
                }
            }
        }

        

        /// <summary>
        /// Subtracts the value being overwritten (0 while the buffer fills) before adding the new
        /// one, so the sum always covers only the filled slots. Values 100 then 200 give 150. From
        /// the eleventh value on, the oldest value drops out and the count stays at 10.
        /// </summary>
        private void CalcRunningAverage(double newRefresh)
        {
            AverageSum -= LastRefreshesList[AverageIndex];
            LastRefreshesList[AverageIndex] = newRefresh;
            AverageSum += newRefresh;

            if (AverageCount < AvgerageOver)
            {
                AverageCount++;
            }

            AverageRefresh = AverageSum / AverageCount;

            if (AverageIndex >= (AvgerageOver - 1))
            {
                AverageIndex = 0;
            }
            else
            {
                AverageIndex++;
            }
        }

        

        #endregion LastRefresh

        #region LastRefreshString

        private string lastRefreshString { get; set; }
        public string LastRefreshString
        {
            get { return lastRefreshString; }
            set
            {
                if (lastRefreshString != value)
                {
                    lastRefreshString = value;
                    OnPropertyChanged(PropertyOf<StreamingModelStats>.Resolve(x => x.LastRefreshString));
                }
            }
        }

        #endregion LastRefreshString
    }
}
