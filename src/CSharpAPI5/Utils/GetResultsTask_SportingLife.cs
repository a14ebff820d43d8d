/*
 * Each run reports its request, refreshes the race cards when the copy is stale or missing, then
 * looks for the one card whose time and course match this market and raises
 * OnGetResults_SportingLife with its finishers in order of position. The cards and their download
 * time are static, so every task of this kind shares one copy, whichever market it asks about. Any
 * failure is logged, the source is marked as no longer downloading, and OnError is raised with
 * source number 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using BetBot;
using HtmlAgilityPack;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Result source number 1: the fast results page at the URL_RESULTS_SPORTINGLIFE setting. Each
    /// race there is a card (div class FastResultsList__FastResultCardContainer…) headed
    /// "HH:mm Course" (span FastResultCard__HeaderTimeCourseText…), with a row per finisher
    /// (div FastResultRide__RideRow…) holding its position (span FastResultRide__RidePosition…)
    /// and name (span FastResultRide__RideHorseName…). The page is read at most once a minute,
    /// and every request is answered from that copy.
    /// </summary>
    class GetResultsTask_SportingLife : ResultSource, IApiTask
    {
        public delegate void ErrorHandler(int source);
        private int resultsource = 1;
        public static event OnGetResultsDelegate_SportingLife OnGetResults_SportingLife;
        public static event ErrorHandler OnError;

        /// <summary>
        /// MinValue makes the age check pass on the first run.
        /// </summary>
        protected static DateTime LastDownload = DateTime.MinValue;

        /// <summary>
        /// SelectNodes gives null when no card matches, so a page without cards is downloaded again
        /// on every run.
        /// </summary>
        private static HtmlNodeCollection cards = null;

        private string eventtype;
        private string marketname;
        private string marketid;
        private DateTime starttime;

        /// <summary>
        /// Gives the three-letter English month name stored in Result.Month.
        /// </summary>
        System.Globalization.CultureInfo culture_GB = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag("en-GB");

        public GetResultsTask_SportingLife(string m_eventtype, DateTime m_starttime, string m_marketname, string m_marketid)
        {
            eventtype = m_eventtype;
            starttime = m_starttime;
            marketname = m_marketname;
            marketid = m_marketid;
        }

        public delegate void OnGetResultsDelegate_SportingLife(string marketid, Result result);

        public void PerformTask()
        {
            try
            {
                ResultsManager.ReportRequest(resultsource, marketid, false);
                // Example: downloaded at 14:00:30 and run at 14:01:10 is 0.67 minutes old, so the
                // copy is reused; run at 14:01:30 it is 1.0 minutes old and the page is read
                // again.
                if (cards == null || DateTime.Now.Subtract(LastDownload).TotalMinutes >= 1)
                {
                    ResultsManager.StartDownloading(resultsource);
                    HtmlDocument page = new HtmlDocument();
                    page.LoadHtml(new WebClient().DownloadString(Settings1.Default["URL_RESULTS_SPORTINGLIFE"].ToString()));
                    cards = page.DocumentNode.SelectNodes("//div[starts-with(@class, 'FastResultsList__FastResultCardContainer')]");
                    LastDownload = DateTime.Now;
                    ResultsManager.StopDownloading(resultsource);
                }
                // No cards means nothing to report; this is not treated as an error.
                if (cards == null)
                {
                    return;
                }
                foreach (HtmlNode card in cards)
                {
                    HtmlNode header = card.SelectSingleNode(".//span[starts-with(@class, 'FastResultCard__HeaderTimeCourseText')]");
                    if (header == null)
                    {
                        continue;
                    }
                    // Splits at the first space only, so "14:30 Newton Abbot" gives "14:30" and
                    // the whole course "Newton Abbot".
                    string[] timecourse = WebUtility.HtmlDecode(header.InnerText).Trim().Split(new char[] { ' ' }, 2);
                    // The time must equal the start time to the minute, and the course (or its
                    // code) must appear anywhere in the market name, ignoring case.
                    if (timecourse.Length < 2 || timecourse[0] != starttime.ToString("HH:mm") || !marketname.ToLower().Contains(CourseAsInMarketName(timecourse[1].Trim().ToLower())))
                    {
                        continue;
                    }

                    // Finishers in order of position; rows without a numeric position (fallers,
                    // non-runners) are left out.
                    SortedDictionary<int, List<string>> placed = new SortedDictionary<int, List<string>>();
                    HtmlNodeCollection rows = card.SelectNodes(".//div[starts-with(@class, 'FastResultRide__RideRow')]");
                    // A card without rows counts as having no finishers.
                    foreach (HtmlNode row in (IEnumerable<HtmlNode>)rows ?? new HtmlNode[0])
                    {
                        HtmlNode position = row.SelectSingleNode(".//span[starts-with(@class, 'FastResultRide__RidePosition')]");
                        HtmlNode name = row.SelectSingleNode(".//span[starts-with(@class, 'FastResultRide__RideHorseName')]");
                        Match number = position == null ? Match.Empty : Regex.Match(position.InnerText, @"\d+");
                        if (number.Success && name != null)
                        {
                            int p = int.Parse(number.Value);
                            // Rows sharing a position (a dead heat) go into one list in page
                            // order.
                            if (!placed.ContainsKey(p))
                            {
                                placed.Add(p, new List<string>());
                            }
                            // Text from the first '(' on is dropped, so "Silver Star (IRE)"
                            // becomes "Silver Star".
                            placed[p].Add(WebUtility.HtmlDecode(name.InnerText).Split('(')[0].Trim());
                        }
                    }
                    // A matching card without numbered finishers ends the run unreported; later
                    // cards are not searched.
                    if (placed.Count == 0)
                    {
                        return;
                    }

                    Result result = new Result();
                    // A non-numeric market id throws here and ends in the error path below.
                    result.MarketId = int.Parse(marketid);
                    result.Name = marketname;
                    result.Info = timecourse[1].Trim();
                    result.Day = starttime.Day;
                    result.Month = starttime.ToString("MMM", culture_GB);
                    result.Time = starttime.TimeOfDay;
                    result.Source = resultsource;
                    // Positions are flattened in ascending order: 1:[A] and 2:[B, C] give A, B, C;
                    // Winner is a separate list holding every finisher too.
                    result.AllWinners = placed.SelectMany(p => p.Value).ToList();
                    result.Winner = new List<string>(result.AllWinners);
                    if (OnGetResults_SportingLife != null)
                    {
                        OnGetResults_SportingLife(marketid, result);
                    }
                    // Only the first matching card is reported.
                    return;
                }
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
                // Clears the downloading mark even when the failure came after the download had
                // finished.
                ResultsManager.StopDownloading(resultsource);
                if (OnError != null)
                {
                    OnError(resultsource);
                }
            }
        }

        /// <summary>
        /// The page names a course in full; Betfair's market names use the short code of
        /// Abbreviations (UK_G for greyhounds, UK_H_Source1 for horses), so with Betfair the
        /// code is looked for instead. A course with no code is looked for as it is.
        /// </summary>
        private string CourseAsInMarketName(string course)
        {
            // Without Betfair the full course name is compared as it is.
            if (Form1.betfair != true)
            {
                return course;
            }
            KeyValuePair<string, string> venue = (eventtype == "G" ? Abbreviations.UK_G : Abbreviations.UK_H_Source1).FirstOrDefault(v => v.Value.ToLower() == course);
            // When no course matches, FirstOrDefault gives a pair with a null Key, so the full
            // name is used.
            return venue.Key == null ? course : venue.Key.ToLower();
        }
    }
}
