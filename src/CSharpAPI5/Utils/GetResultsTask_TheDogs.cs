/*
 * Finds one greyhound market's finishing order by scraping web pages. PerformTask refreshes the
 * shared index rows when they are due, and LookupMarket maps the market id to its race's result
 * link. The race page is then read for positions and names, and the runners, ordered by position,
 * go out in a Result through OnGetResults_TheDogs. The statics (index rows, id-to-link map and
 * cached race pages) are shared by every instance. On any exception the error is logged, the
 * download state is stopped and OnError is raised.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Newtonsoft.Json;
using BetBot;
using BetBot.betfair.UK.exchange;
using GBE_Data.DataObjects;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Result source number 2. Matched result links are cached statically by market id.
    /// The index page at the URL_RESULTS_THEDOGS setting lists the day's races one table row
    /// each (track, date dd/MM/yyyy, time HH:mm and a link to the race's result, at the cells
    /// LookupMarket reads); a race's page lists its finishers one row each: position, trap, name.
    /// </summary>
    class GetResultsTask_TheDogs : ResultSource, IApiTask
    {
        public delegate void ErrorHandler(int source);
        private int resultsource = 2;
        public static event OnGetResultsDelegate_TheDogs OnGetResults_TheDogs;
        public static event ErrorHandler OnError;

        /// <summary>
        /// Keyed by the absolute race-page link, and holds the page's HTML once that page has
        /// listed finishers.
        /// </summary>
        private static Dictionary<string, string> TheDogsResults_Dictionary = new Dictionary<string, string>();
        /// <summary>
        /// Maps a market id to the relative result link found on the index page; an entry, once
        /// added, is never replaced.
        /// </summary>
        private static Dictionary<string, string> TheDogsResults_Dictionary_G = new Dictionary<string, string>();

        protected static DateTime LastDownload = DateTime.MinValue;

        private string urlindex;
        private string eventtype;
        private string marketname;
        private string marketid;
        private DateTime starttime;
        private bool bsttime;

        System.Globalization.CultureInfo culture_GB = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag("en-GB");

        public static HtmlNodeCollection mainpagecontents = null;

        public GetResultsTask_TheDogs(string m_eventtype, DateTime m_starttime, string m_marketname, string m_marketid)
        {
            eventtype = m_eventtype;
            starttime = m_starttime;
            marketname = m_marketname;
            marketid = m_marketid;
            urlindex = Settings1.Default["URL_RESULTS_THEDOGS"].ToString();
        }

        /// <summary>
        /// A row matches when its date and time cells equal the market's start time (dd/MM/yyyy and
        /// HH:mm) and the lowercased market name contains the row's track name. For example, track
        /// cell "Alpha" with time 19:42 matches market "Alpha A3" starting at 19:42 on that date.
        /// Only the first matching row is kept.
        /// </summary>
        private void LookupMarket(string marketid)
        {
            if (mainpagecontents != null)
            {
                foreach (HtmlNode node in mainpagecontents)
                {
                    // When the Form1.betfair flag is set, the lowercased track name is first
                    // converted by Utilities.BetfairToFullnameName.
                    string compareval = Form1.betfair == true ? Utilities.BetfairToFullnameName(node.ChildNodes[1].InnerHtml.Trim().ToLower()) : node.ChildNodes[1].InnerHtml.Trim().ToLower();

                    if (node.ChildNodes[3].InnerHtml.Trim() == starttime.ToString("dd/MM/yyyy", culture_GB) && marketname.ToLower().Contains(compareval) && node.ChildNodes[4].InnerHtml.Trim() == starttime.ToString("HH:mm") && !TheDogsResults_Dictionary_G.ContainsKey(marketid))
                    {
                        // Stores the value of the first attribute of that cell's first child as
                        // the race link.
                        TheDogsResults_Dictionary_G.Add(marketid, node.ChildNodes[6].ChildNodes[0].Attributes[0].Value);
                    }
                }
            }
        }

        public delegate void OnGetResultsDelegate_TheDogs(string marketid, Result result);

        public void PerformTask()
        {
            Result result = new Result();
            try
            {
                ResultsManager.ReportRequest(resultsource, marketid, false);
                // The index page is read at most once a minute, for every request.
                if (mainpagecontents == null || DateTime.Now.Subtract(LastDownload).TotalMinutes >= 1)
                {
                    ResultsManager.StartDownloading(resultsource);
                    HtmlDocument index = new HtmlDocument();
                    // This is a synchronous download, so the task waits for the index page.
                    index.LoadHtml(new WebClient().DownloadString(urlindex));
                    // Only rows laid out as LookupMarket reads them: a link first in the seventh node.
                    mainpagecontents = index.DocumentNode.SelectNodes("//tr[node()[7]/node()[1]/@href]");
                    // LastDownload moves only after a successful parse. SelectNodes gives null
                    // when no row matches, and then the next request downloads again.
                    LastDownload = DateTime.Now;
                    ResultsManager.StopDownloading(resultsource);
                }
                LookupMarket(marketid);
                // With no matching race yet, the method returns quietly and tries again on a later
                // request.
                if (!TheDogsResults_Dictionary_G.ContainsKey(marketid))
                {
                    return;
                }

                // A race page is kept once it shows finishers; until then it is read on each request.
                string link = new Uri(new Uri(urlindex), TheDogsResults_Dictionary_G[marketid]).ToString();
                string racepage;
                if (!TheDogsResults_Dictionary.TryGetValue(link, out racepage))
                {
                    racepage = new WebClient().DownloadString(link);
                }
                HtmlDocument race = new HtmlDocument();
                race.LoadHtml(racepage);
                // Finishers are sorted by position, so AllWinners comes out in finishing order
                // whatever the order of the rows.
                SortedDictionary<int, string> finishers = new SortedDictionary<int, string>();
                // The null-coalesce covers pages with no table rows, where SelectNodes returns
                // null.
                foreach (HtmlNode row in (IEnumerable<HtmlNode>)race.DocumentNode.SelectNodes("//tr[td]") ?? new HtmlNode[0])
                {
                    HtmlNodeCollection cells = row.SelectNodes("td");
                    // Position is the first run of digits in the first cell, so "1st" gives 1.
                    // Rows without digits are skipped, and a repeated position keeps its first
                    // name.
                    System.Text.RegularExpressions.Match position = Regex.Match(cells[0].InnerText, @"\d+");
                    if (cells.Count > 2 && position.Success && !finishers.ContainsKey(int.Parse(position.Value)))
                    {
                        finishers.Add(int.Parse(position.Value), WebUtility.HtmlDecode(cells[2].InnerText).Trim());
                    }
                }
                if (finishers.Count == 0)
                {
                    return;
                }
                TheDogsResults_Dictionary[link] = racepage;

                result.MarketId = int.Parse(marketid);
                result.Name = marketname;
                result.Info = "";
                result.Day = starttime.Day;
                result.Month = starttime.ToString("MMM", culture_GB);
                result.Time = starttime.TimeOfDay;
                result.Source = resultsource;
                // Winner is a separate copy of the full finishing order.
                result.AllWinners = new List<string>(finishers.Values);
                result.Winner = new List<string>(result.AllWinners);
                if (OnGetResults_TheDogs != null)
                {
                    OnGetResults_TheDogs(marketid, result);
                }
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
                ResultsManager.StopDownloading(resultsource);
                if (OnError != null)
                {
                    OnError(resultsource);
                }
            }
        }
    }
}
