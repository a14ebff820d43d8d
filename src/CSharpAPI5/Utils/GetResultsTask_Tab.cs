using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using BetBot;
using BetBot.betfair.UK.exchange;
using GBE_Data.DataObjects;
using HtmlAgilityPack;
using CSharpAPI5;
using CSharpAPI5.Utils;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Result source number 3. Requests are kept in a static list shared by all instances.
    /// The day's results are two pages, racing at the URL_RESULTS_TAB_RACING setting and
    /// greyhounds at URL_RESULTS_TAB_GREYHOUNDS, each with one table row per finished race:
    /// meeting, race number, start time (UK, HH:mm) and the placed runners in order, separated
    /// by commas. A request is answered by the race with its market's race number and start time.
    /// </summary>
    class GetResultsTask_Tab : ResultSource, IApiTask
    {
        public delegate void ErrorHandler(int source);
        private int resultSource = 3;
        public static event OnGetResultsDelegate_Tab OnGetResults_Tab;
        public static event ErrorHandler OnError;
        

        /// <summary>
        /// Static, so every instance adds to one list; a market id is only ever added once.
        /// </summary>
        private static List<RequestResultTab> RequestedResults = new List<RequestResultTab>();

        public static Dictionary<string, string> TabResults_Dictionary;
        public static Dictionary<string, string> TabResults_Dictionary_G;

        protected static DateTime LastDownload = DateTime.MinValue;
        private bool bsttime;
        private static bool finished = false;

        private static List<KeyValuePair<int, string>> marketidsXResultURI = new List<KeyValuePair<int, string>>();

        System.Globalization.CultureInfo culture_GB = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag("en-GB");

        public GetResultsTask_Tab(string eventtype, string marketname, string marketid, DateTime starttime)
        {
            // The Exists check keeps duplicate requests for the same market out of the list.
            lock (RequestedResults)
            {
                if (!RequestedResults.Exists(p => p.MarketId == marketid))
                {
                    RequestedResults.Add(new RequestResultTab() { MarketId = marketid, MarketName = marketname, EventType = eventtype, StartTime = starttime });
                }
            }
        }

        /// <summary>
        /// Racing page downloaded: its races replace TabResults_Dictionary.
        /// </summary>
        private void wc_DownloadStringCompleted(object sender, System.Net.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Failed(e.Error);
                return;
            }
            ResultsManager.StopDownloading(resultSource);
            TabResults_Dictionary = ParseRaces(e.Result);
            ReportResults(TabResults_Dictionary, false);
        }

        public delegate void OnGetResultsDelegate_Tab(string marketid, Result result);

        /// <summary>
        /// Both pages are downloaded again once a minute has passed since the last download (in
        /// the background; their handlers answer the requests); in between, requests are answered
        /// from the pages already read, which GetResultsTask may have cleared.
        /// </summary>
        public void PerformTask()
        {
            try
            {
                ResultsManager.ReportRequest(resultSource, null, false);
                if (DateTime.Now.Subtract(LastDownload).TotalMinutes >= 1)
                {
                    LastDownload = DateTime.Now;
                    ResultsManager.StartDownloading(resultSource);
                    WebClient wc = new WebClient();
                    wc.DownloadStringCompleted += wc_DownloadStringCompleted;
                    wc.DownloadStringAsync(new Uri(Settings1.Default["URL_RESULTS_TAB_RACING"].ToString()));
                    WebClient wc2 = new WebClient();
                    wc2.DownloadStringCompleted += wc_DownloadStringCompleted2;
                    wc2.DownloadStringAsync(new Uri(Settings1.Default["URL_RESULTS_TAB_GREYHOUNDS"].ToString()));
                    return;
                }
                ReportResults(TabResults_Dictionary, false);
                ReportResults(TabResults_Dictionary_G, true);
            }
            catch (Exception e)
            {
                Failed(e);
            }
        }

        /// <summary>
        /// Greyhounds page downloaded: its races replace TabResults_Dictionary_G.
        /// </summary>
        private void wc_DownloadStringCompleted2(object sender, System.Net.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Failed(e.Error);
                return;
            }
            ResultsManager.StopDownloading(resultSource);
            TabResults_Dictionary_G = ParseRaces(e.Result);
            ReportResults(TabResults_Dictionary_G, true);
        }

        /// <summary>
        /// The placed runners of each race on a results page, keyed "R&lt;race number&gt; HH:mm";
        /// the first of two races with the same key is kept.
        /// </summary>
        private static Dictionary<string, string> ParseRaces(string page)
        {
            Dictionary<string, string> races = new Dictionary<string, string>();
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(page);
            foreach (HtmlNode row in (IEnumerable<HtmlNode>)document.DocumentNode.SelectNodes("//tr[td]") ?? new HtmlNode[0])
            {
                HtmlNodeCollection cells = row.SelectNodes("td");
                if (cells.Count < 4)
                {
                    continue;
                }
                string key = "R" + Regex.Match(cells[1].InnerText, @"\d+").Value + " " + cells[2].InnerText.Trim();
                if (!races.ContainsKey(key))
                {
                    races.Add(key, WebUtility.HtmlDecode(cells[3].InnerText));
                }
            }
            return races;
        }

        /// <summary>
        /// Raises OnGetResults_Tab for each request of the page's kind (greyhounds or not) whose
        /// race the page holds, and drops those requests.
        /// </summary>
        private void ReportResults(Dictionary<string, string> races, bool greyhounds)
        {
            if (races == null)
            {
                return;
            }
            List<RequestResultTab> answered;
            lock (RequestedResults)
            {
                answered = RequestedResults.FindAll(r => (r.EventType == "G") == greyhounds && races.ContainsKey("R" + Utilities.GetRaceNumber(r.MarketName) + " " + r.StartTime.ToString("HH:mm")));
                RequestedResults.RemoveAll(r => answered.Contains(r));
            }
            foreach (RequestResultTab request in answered)
            {
                Result result = new Result();
                result.MarketId = int.Parse(request.MarketId);
                result.Name = request.MarketName;
                result.Info = "";
                result.Day = request.StartTime.Day;
                result.Month = request.StartTime.ToString("MMM", culture_GB);
                result.Time = request.StartTime.TimeOfDay;
                result.Source = resultSource;
                result.AllWinners = races["R" + Utilities.GetRaceNumber(request.MarketName) + " " + request.StartTime.ToString("HH:mm")].Split(',').Select(w => w.Trim()).Where(w => w != "").ToList();
                result.Winner = new List<string>(result.AllWinners);
                if (OnGetResults_Tab != null)
                {
                    OnGetResults_Tab(request.MarketId, result);
                }
            }
        }

        private void Failed(Exception e)
        {
            Utilities.Exc(e);
            ResultsManager.StopDownloading(resultSource);
            if (OnError != null)
            {
                OnError(resultSource);
            }
        }
    }
}
