using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BetBot.betfair.UK.exchange;
using TORDENEX.Utils;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// The Utilities members that work on the program's own support types: BFMarket and the time
    /// zone list.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// Reads the market list of getAllMarkets (see ParseMarketData) into BFMarkets by market
        /// id. The names run from the menu path down to the market name, the event ids from the
        /// event hierarchy down to the market id.
        /// </summary>
        public static Dictionary<int, BFMarket> ParseGetAllMarketsResp(string marketData)
        {
            Dictionary<int, BFMarket> markets = new Dictionary<int, BFMarket>();
            foreach (List<string> f in MarketRecords(marketData))
            {
                string[] events = f[6].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                BFMarket market = new BFMarket()
                {
                    MarketBFHandle = int.Parse(f[0]),
                    MarketName = f[1],
                    Status = (MarketStatusEnum)Enum.Parse(typeof(MarketStatusEnum), f[3]),
                    StartDate = FromUnixMilliseconds(f[4]),
                    NamesHier = f[5].Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Concat(new[] { f[1] }).ToArray(),
                    EventsHier = events,
                    EventType = events.Length > 0 ? int.Parse(events[0]) : 0,
                    ExchangeID = int.Parse(f[8]),
                    Country = f[9],
                    NumberOfWinners = int.Parse(f[12]),
                    TotalAmountMatched = ParseNumber(f[13]),
                    BSPMarket = f[14] == "Y",
                };
                markets[market.MarketBFHandle] = market;
            }
            return markets;
        }

        /// <summary>
        /// A UK time shown in the time zone the user chose (TIMEZONE, an index into
        /// TimeZoneInformation.TimeZoneNames; the machine's zone when none is chosen), moved by
        /// diff.
        /// </summary>
        public static DateTime GetLocalTime(DateTime ukTime, TimeSpan diff)
        {
            DateTime utc = DateTime.SpecifyKind(ukTime - London.GetUtcOffset(DateTime.SpecifyKind(ukTime, DateTimeKind.Unspecified)), DateTimeKind.Utc);
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(utc, ChosenZone()), DateTimeKind.Unspecified).Add(diff);
        }

        /// <summary>
        /// Reason text with its UK times (HH:mm:ss) shown in the chosen time zone.
        /// </summary>
        public static string ReplaceReasonsWithLocalTime(string reasons)
        {
            return Regex.Replace(reasons, @"\b\d{1,2}:\d{2}:\d{2}\b", m => GetLocalTime(DateTime.Parse(m.Value, culture_GB), TimeSpan.Zero).ToString("HH:mm:ss", culture_GB));
        }

        private static TimeZoneInfo ChosenZone()
        {
            int index;
            if (!int.TryParse(GetProperty("TIMEZONE"), out index) || index < 0 || index >= TimeZoneInformation.TimeZoneNames.Length) return TimeZoneInfo.Local;
            string name = TimeZoneInformation.TimeZoneNames[index];
            return TimeZoneInfo.Local.StandardName == name ? TimeZoneInfo.Local : TimeZoneInfo.GetSystemTimeZones().First(z => z.StandardName == name);
        }
    }
}
