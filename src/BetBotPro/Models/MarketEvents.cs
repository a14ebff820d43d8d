/*
 * A bindable record of one market event: a timestamp and seven strings. Each public setter stores
 * a new value and raises a change notification through the base class only when the value differs,
 * so assigning the same value again is silent.
 */
using System;
using BetBotPro.Helpers;

namespace BetBotPro.Models
{
    public class MarketEvents : NotifyPropertyBase
    {
        
        /// <summary>
        /// The backing stores are private auto-properties rather than fields. A fresh instance
        /// reads default(DateTime) and null until they are set.
        /// </summary>
        private DateTime eventTimeStamp { get; set; } 
        public DateTime EventTimeStamp
        {
            get
            {
                return this.eventTimeStamp;
            }

            set
            {
                // DateTime equality compares ticks only, so a value equal in ticks but different
                // in Kind counts as unchanged and raises nothing.
                if (this.eventTimeStamp != value)
                {
                    this.eventTimeStamp = value;
                    // The notification is raised after the store, so a handler reading
                    // EventTimeStamp sees the new value.
                    this.OnPropertyChanged(PropertyOf<MarketEvents>.Resolve(x => x.EventTimeStamp));
                }
            }
        }

        private string eventName { get; set; } 
        public string EventName
        {
            get
            {
                return this.eventName;
            }

            set
            {
                // String != compares contents, so an equal string built elsewhere raises nothing.
                // Null to empty string counts as a change.
                if (this.eventName != value)
                {
                    this.eventName = value;
                    this.OnPropertyChanged(PropertyOf<MarketEvents>.Resolve(x => x.EventName));
                }
            }
        }

        private string eventType { get; set; } 
        public string EventType
        {
            get
            {
                return this.eventType;
            }

            set
            {
                if (this.eventType != value)
                {
                    this.eventType = value;
                    this.OnPropertyChanged(PropertyOf<MarketEvents>.Resolve(x => x.EventType));
                }
            }
        }

        private string marketId { get; set; } 
        public string MarketId
        {
            get
            {
                return this.marketId;
            }

            set
            {
                if (this.marketId != value)
                {
                    this.marketId = value;
                    this.OnPropertyChanged(PropertyOf<MarketEvents>.Resolve(x => x.MarketId));
                }
            }
        }

        /// <summary>
        /// SystemName and SystemDisplayName notify separately, so a binding on one is not refreshed
        /// by a change to the other.
        /// </summary>
        private string systemName { get; set; } 
        public string SystemName
        {
            get
            {
                return this.systemName;
            }

            set
            {
                if (this.systemName != value)
                {
                    this.systemName = value;
                    this.OnPropertyChanged(PropertyOf<MarketEvents>.Resolve(x => x.SystemName));
                }
            }
        }

        private string systemDisplayName { get; set; } 
        public string SystemDisplayName
        {
            get
            {
                return this.systemDisplayName;
            }

            set
            {
                if (this.systemDisplayName != value)
                {
                    this.systemDisplayName = value;
                    this.OnPropertyChanged(PropertyOf<MarketEvents>.Resolve(x => x.SystemDisplayName));
                }
            }
        }

        private string eventDetails { get; set; } 
        public string EventDetails
        {
            get
            {
                return this.eventDetails;
            }

            set
            {
                if (this.eventDetails != value)
                {
                    this.eventDetails = value;
                    this.OnPropertyChanged(PropertyOf<MarketEvents>.Resolve(x => x.EventDetails));
                }
            }
        }

        private string uniqueId { get; set; } 
        /// <summary>
        /// UniqueId here is a plain settable string holding whatever the caller assigns. It is not
        /// built from MarketId or SystemName.
        /// </summary>
        public string UniqueId
        {
            get
            {
                return this.uniqueId;
            }

            set
            {
                if (this.uniqueId != value)
                {
                    this.uniqueId = value;
                    this.OnPropertyChanged(PropertyOf<MarketEvents>.Resolve(x => x.UniqueId));
                }
            }
        }
        
    }
}
