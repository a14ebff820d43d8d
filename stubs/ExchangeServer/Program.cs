// Stand-in exchange server (stubs/ExchangeServer), not the real Betfair or Betdaq: its start.
// "ExchangeServer.exe PORT [RACES_FILE] [MINUTES_FROM_OFF_TO_RESULT]" serves on 127.0.0.1:PORT
// until stopped (races.txt beside the program, 3 minutes, by default).
// "ExchangeServer.exe --configure CONFIG PORT" writes the URL settings in BetBot's config file
// (BetBot.exe.config, which BetBot.Settings1 and BetBot.Properties.Settings read) so that the
// program calls the stand-in at that port.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

namespace ExchangeServer
{
    /// <summary>
    /// Main either rewrites the config and exits, or builds a Server, starts it and then blocks the
    /// main thread forever. Configure looks for each setting in the named section under any group
    /// of the configuration root and sets the first value it finds. If no value is found, it
    /// appends a new String setting to the first such section. A section missing everywhere throws
    /// before the file is saved.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "--configure")
            {
                Configure(args[1], "http://127.0.0.1:" + int.Parse(args[2]) + "/");
                return 0;
            }
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ExchangeServer.exe PORT [RACES_FILE] [MINUTES_FROM_OFF_TO_RESULT] | --configure CONFIG PORT");
                return 2;
            }
            var server = new Server(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "races.txt"),
                args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : 3);
            server.Start();
            Console.WriteLine("Exchange stand-in at " + server.Url + " with " + server.Exchange.Markets.Count + " races");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static void Configure(string config, string url)
        {
            var settings = new Dictionary<string, string>
            {
                ["BetBot.Settings1/BetBot_betfair_api_BFGlobalService"] = url + "betfair/global",
                ["BetBot.Settings1/BetBot_betfair_uk_BFExchangeService"] = url + "betfair/uk",
                ["BetBot.Properties.Settings/BetBot_betfair_AU_exchange_BFExchangeService"] = url + "betfair/au",
                ["BetBot.Settings1/BETDAQ_BASEURL"] = url + "betdaq/",
                ["BetBot.Settings1/BETDAQ_BASEURL_COM"] = url + "betdaq/",
                ["BetBot.Properties.Settings/BetBot_com_betdaq_gbextrader_ReadOnlyService"] = url + "betdaq/ReadOnlyService.asmx",
                ["BetBot.Properties.Settings/BetBot_uk_co_betdaq_gbextrader_ReadOnlyService"] = url + "betdaq/ReadOnlyService.asmx",
                ["BetBot.Settings1/URL_RSS_RESULTS_GREYHOUNDS"] = url + "rss/greyhounds",
                ["BetBot.Settings1/URL_RSS_RESULTS_HORSERACING_UK"] = url + "rss/horses-uk",
                ["BetBot.Settings1/URL_RSS_RESULTS_HORSERACING_US"] = url + "rss/horses-us",
                ["BetBot.Settings1/URL_RSS_RESULTS_HORSERACING_OTHER"] = url + "rss/horses-other",
                ["BetBot.Settings1/URL_RSS_BETFAIR_AUS"] = url + "rss/aus"
            };
            var doc = new XmlDocument();
            doc.Load(config);
            foreach (KeyValuePair<string, string> setting in settings)
            {
                string[] sectionName = setting.Key.Split('/');
                XmlNodeList sections = doc.SelectNodes("/configuration/*/" + sectionName[0]);
                if (sections.Count == 0)
                    throw new InvalidOperationException(config + " has no section " + sectionName[0]);
                XmlElement value = null;
                foreach (XmlElement section in sections)
                    value = value ?? (XmlElement)section.SelectSingleNode("setting[@name='" + sectionName[1] + "']/value");
                if (value == null)
                {
                    XmlElement added = doc.CreateElement("setting");
                    added.SetAttribute("name", sectionName[1]);
                    added.SetAttribute("serializeAs", "String");
                    value = (XmlElement)added.AppendChild(doc.CreateElement("value"));
                    sections[0].AppendChild(added);
                }
                value.InnerText = setting.Value;
            }
            doc.Save(config);
        }
    }
}
