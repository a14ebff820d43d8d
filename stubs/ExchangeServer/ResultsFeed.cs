// Stand-in exchange server (stubs/ExchangeServer), not the real results feeds: RSS with the
// winners of the races the stand-in has resulted, in the layout GetResultsTask reads. The UK feeds
// (greyhounds, horses-uk, horses-us, horses-other) title each race "GB / meeting 7th Mar - HH:mm
// market name" (UK time) and put "\r\n\tmarket name\t\t\t\tWinner(s): name" in its description; the
// AU feed (aus) titles it "venue Race n (market name) - Result", gives "1=name<br>" in CDATA and
// the race's UK time as its pubDate.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace ExchangeServer
{
    public static class ResultsFeed
    {
        public static readonly TimeZoneInfo UkZone = FindUkZone();

        private static TimeZoneInfo FindUkZone()
        {
            foreach (string id in new[] { "Europe/London", "GMT Standard Time" })
            {
                try { return TimeZoneInfo.FindSystemTimeZoneById(id); }
                catch (Exception) { }
            }
            return TimeZoneInfo.Utc;
        }

        public static DateTime UkTime(DateTime utc) => TimeZoneInfo.ConvertTimeFromUtc(utc, UkZone);

        public static string Write(Exchange exchange, string feed)
        {
            var text = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(text, new XmlWriterSettings { NewLineHandling = NewLineHandling.Entitize, OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("rss");
                w.WriteAttributeString("version", "2.0");
                w.WriteStartElement("channel");
                w.WriteElementString("title", "Results: " + feed);
                foreach (Market m in exchange.Markets.Where(m => m.Settled && InFeed(m, feed)).OrderByDescending(m => m.Result))
                {
                    DateTime start = UkTime(m.Start);
                    string winner = Regex.Replace(m.Winner.Name, @"^\d+\.\s*", "");
                    w.WriteStartElement("item");
                    if (feed == "aus")
                    {
                        Match race = Regex.Match(m.Name, @"^R(\d+)\s*(.*)");
                        w.WriteElementString("title", m.Venue + " Race " + race.Groups[1].Value + " (" + race.Groups[2].Value + ") - Result");
                        w.WriteStartElement("description");
                        w.WriteCData("1=" + winner + "<br>");
                        w.WriteEndElement();
                        w.WriteElementString("pubDate", start.ToString("R", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        w.WriteElementString("title", m.CountryTag + " / " + m.Meeting + " " + start.Day + Ordinal(start.Day) + " "
                            + start.ToString("MMM HH:mm", CultureInfo.InvariantCulture).Replace(" ", " - ") + " " + m.Name);
                        w.WriteElementString("description", "\r\n\t" + m.Name + "\t\t\t\tWinner(s): " + winner);
                    }
                    w.WriteElementString("guid", m.Id.ToString());
                    w.WriteEndElement();
                }
                w.WriteEndDocument();
            }
            return text.ToString();
        }

        private static bool InFeed(Market m, string feed)
        {
            bool british = m.Country == "GBR" || m.Country == "IRL";
            switch (feed)
            {
                case "greyhounds": return m.ExchangeId == 1 && m.EventTypeId == 4339 && british;
                case "horses-uk": return m.ExchangeId == 1 && m.EventTypeId == 7 && british;
                case "horses-us": return m.ExchangeId == 1 && m.EventTypeId == 7 && m.Country == "USA";
                case "horses-other": return m.ExchangeId == 1 && m.EventTypeId == 7 && !british && m.Country != "USA";
                case "aus": return m.ExchangeId == 2;
                default: throw new InvalidOperationException("No feed " + feed);
            }
        }

        private static string Ordinal(int day) => day / 10 == 1 ? "th" : day % 10 == 1 ? "st" : day % 10 == 2 ? "nd" : day % 10 == 3 ? "rd" : "th";
    }
}
