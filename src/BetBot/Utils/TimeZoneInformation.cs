using System;
using System.Linq;

namespace TORDENEX.Utils
{
    /// <summary>
    /// The machine's time zones, known by their standard names (as TimeZone.CurrentTimeZone gives
    /// them), each with a display name of the form "(UTC+01:00) Europe/Paris".
    /// </summary>
    public class TimeZoneInformation
    {
        /// <summary>
        /// The local zone is added in case the system list leaves it out (Mono lists no Etc/UTC).
        /// </summary>
        public static string[] TimeZoneNames = TimeZoneInfo.GetSystemTimeZones().Concat(new[] { TimeZoneInfo.Local }).Select(z => z.StandardName).Distinct().ToArray();

        private readonly TimeZoneInfo zone;

        private TimeZoneInformation(TimeZoneInfo zone)
        {
            this.zone = zone;
        }

        public string DisplayName
        {
            get
            {
                TimeSpan offset = zone.BaseUtcOffset;
                return "(UTC" + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm") + ") " + zone.Id;
            }
        }

        /// <summary>
        /// The zone with this standard name; the local zone when it has that name, since several
        /// zones can share one.
        /// </summary>
        public static TimeZoneInformation GetTimeZone(string standardName)
        {
            TimeZoneInfo local = TimeZoneInfo.Local;
            return new TimeZoneInformation(local.StandardName == standardName ? local : TimeZoneInfo.GetSystemTimeZones().First(z => z.StandardName == standardName));
        }
    }
}
