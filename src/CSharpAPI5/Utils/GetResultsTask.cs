/*
 * Downloads race results from RSS feeds and turns them into Result records, an XML-serializable
 * type. The GetResultsTask constructor builds a '|'-joined list of feed URLs from settings, one
 * per result category that is forced, has pending entries in Form1.RequestResults, or, when this
 * process is the pipe server, was requested by a pipe client; a pipe client also forwards each
 * such category to the server as an "R:::" message. PerformTask reads the Australian feed with a
 * single regex and the others as streamed XML, then posts the collected list through
 * ResultsManager and raises OnGetResults or clears the Tab caches, depending on server role and
 * the SOURCE0_RESULTS property.
 */
using BetBot;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

using System.Linq;

namespace CSharpAPI5.Utils
{
    public struct RequestResultTab
    {
        public string MarketName {get;set;}
        public string MarketId {get;set;}
        public string EventType{get;set;}
        public DateTime StartTime{get;set;}
    }

    /// <summary>
    /// One race result. ToString writes it as indented XML through XmlFragmentWriter and FromString
    /// reads that text back with XmlSerializer, which throws InvalidOperationException on malformed
    /// input. Month is text: the RSS path stores the month as written in the feed, or a
    /// three-letter en-GB name after a next-day roll, while the AUS path stores the month number.
    /// </summary>
    [Serializable()]
    public class Result
    {

        /// <summary>
        /// Labels for the Source codes, keyed from -1 to 3.
        /// </summary>
        public static Dictionary<int, string> SourcesName = new Dictionary<int, string>() {{-1,"in running odds"}, { 0, "rss.betfair.com" }, { 1, "alt. results for dogs or horses" }, { 2, "alt. fast results for dogs" }, {3, "results for aus/nzl races"}};
        public int Day;
        public string Month;
        public TimeSpan Time;
        public string Name;
        /// <summary>
        /// Winning names; the AUS path also copies them into AllWinners, while the RSS path sets
        /// only Winner.
        /// </summary>
        public List<String> Winner;
        public List<String> AllWinners;
        public string Info;
        public int Source;
        public int MarketId;

        /// <summary>
        /// The XML text accumulates in sb through the StringWriter, so sb holds the full fragment
        /// once Serialize returns.
        /// </summary>
        public override string ToString()
        {
            XmlSerializer xser = new XmlSerializer(typeof(Result));
            StringBuilder sb = new StringBuilder();
            StringWriter writer = new StringWriter(sb);
            XmlFragmentWriter xmlWriter = new XmlFragmentWriter(writer);
            xmlWriter.Formatting = Formatting.Indented;
            xser.Serialize(xmlWriter, this);

            return sb.ToString();
        }

        /// <summary>
        /// Inverse of ToString: expects the XML produced there and returns it cast to Result.
        /// </summary>
        public static Result FromString(string s)
        {
            XmlSerializer xser = new XmlSerializer(typeof(Result));
            StringReader reader = new StringReader(s);
            object o = xser.Deserialize(reader);
            return (Result)o;
        }

    }
    public class GetResultsTask : IApiTask
    {
        /// <summary>
        /// Feed URLs joined by '|', in the order grey, UK horses, US horses, other horses, AUS;
        /// empty when no category qualified.
        /// </summary>
        string url;
        /// <summary>
        /// en-GB culture for parsing feed dates and for the three-letter month name written after a
        /// next-day roll.
        /// </summary>
        CultureInfo culture_GB = CultureInfo.GetCultureInfoByIetfLanguageTag("en-GB");
        bool betfair_api;
        int resultsource;
        /// <summary>
        /// Pipe clients' MARKETTREE requests, consulted by the constructor's checks and by
        /// PerformTask to decide whether to download and post results.
        /// </summary>
        List<KeyValuePair<IClientRequests, List<string>>> clientrequests;
        private string Url
        {
            get { return url; }
            set { url = value; }
        }


        /// <summary>
        /// Receives the collected results as an array, possibly empty.
        /// </summary>
        public delegate void OnGetResultsDelegate(Result[] results);
        public static event OnGetResultsDelegate OnGetResults;

        /// <summary>
        /// Raised with resultsource when a download or parse fails.
        /// </summary>
        public delegate void ErrorHandler(int source);
        public static event ErrorHandler OnError;


        public GetResultsTask(bool betfair_api,
            bool force)
        {
            this.betfair_api = betfair_api;
            Url = "";

            // Keeps only client requests whose Source is MARKETTREE; ToList makes it a snapshot,
            // so later changes to ResultsManager.ClientRequests don't reach this task.
            clientrequests = BetBot.ResultsManager.ClientRequests.Where(p => (p.Key as RequestResult).Source == (int)BetBot.ResultsManager.ResultSource.MARKETTREE).ToList();

            //grey results 
            if (force || (Form1.RequestResults.ContainsKey(Form1.GREY_RESULTS) && Form1.RequestResults[Form1.GREY_RESULTS].Count > 0) || BetBot.Utils.Pipe.Pipe.IamServer && clientrequests.Where(p => (p.Key as RequestResult).MarketId == Form1.GREY_RESULTS).Count() > 0)
            {
                // Each of the five category blocks has this shape: its condition reads force || (a
                // non-empty local request list for that id) || (IamServer && some client request
                // has that id), since && binds tighter than ||; grey comes first, so no separator
                // is needed here.
                Url += BetBot.Settings1.Default["URL_RSS_RESULTS_GREYHOUNDS"].ToString();
                // A pipe client forwards a category-wide request to the server, keyed only by
                // MarketId, with empty names and RaceTime set to DateTime.MinValue.
                if (BetBot.Utils.Pipe.Pipe.IamClient)
                {
                    RequestResult r = new RequestResult()
                    {
                        EventType = "",
                        MarketId = Form1.GREY_RESULTS,
                        MarketName = "",
                        RaceTime = DateTime.MinValue,
                        Source = (int)BetBot.ResultsManager.ResultSource.MARKETTREE,
                    };
                    BetBot.Utils.Pipe.Pipe.SendMessage("R:::" + r.ToString());
                }
            }


            //horses results 
            if (force || (Form1.RequestResults.ContainsKey(Form1.HORSE_RESULTS_UK) && Form1.RequestResults[Form1.HORSE_RESULTS_UK].Count > 0) || BetBot.Utils.Pipe.Pipe.IamServer && clientrequests.Where(p => (p.Key as RequestResult).MarketId == Form1.HORSE_RESULTS_UK).Count() > 0)
            {
                // The separator goes in only after a previous URL, so grey plus UK horses yields
                // "greyURL|ukURL" with no leading or trailing bar.
                if (Url != "") Url += "|";
                Url += BetBot.Settings1.Default["URL_RSS_RESULTS_HORSERACING_UK"].ToString();
                if (BetBot.Utils.Pipe.Pipe.IamClient)
                {
                    RequestResult r = new RequestResult()
                    {
                        EventType = "",
                        MarketId = Form1.HORSE_RESULTS_UK,
                        MarketName = "",
                        RaceTime = DateTime.MinValue,
                        Source = (int)BetBot.ResultsManager.ResultSource.MARKETTREE,
                    };
                    BetBot.Utils.Pipe.Pipe.SendMessage("R:::" + r.ToString());
                }
            }
            if (force || (Form1.RequestResults.ContainsKey(Form1.HORSE_RESULTS_US) && Form1.RequestResults[Form1.HORSE_RESULTS_US].Count > 0) || BetBot.Utils.Pipe.Pipe.IamServer && clientrequests.Where(p => (p.Key as RequestResult).MarketId == Form1.HORSE_RESULTS_US).Count() > 0)
            {
                if (Url != "") Url += "|";
                Url += BetBot.Settings1.Default["URL_RSS_RESULTS_HORSERACING_US"].ToString();
                if (BetBot.Utils.Pipe.Pipe.IamClient)
                {
                    RequestResult r = new RequestResult()
                    {
                        EventType = "",
                        MarketId = Form1.HORSE_RESULTS_US,
                        MarketName = "",
                        RaceTime = DateTime.MinValue,
                        Source = (int)BetBot.ResultsManager.ResultSource.MARKETTREE,
                    };
                    BetBot.Utils.Pipe.Pipe.SendMessage("R:::" + r.ToString());
                }
            }
            if (force || (Form1.RequestResults.ContainsKey(Form1.HORSE_RESULTS_OTHER) && Form1.RequestResults[Form1.HORSE_RESULTS_OTHER].Count > 0) || BetBot.Utils.Pipe.Pipe.IamServer && clientrequests.Where(p => (p.Key as RequestResult).MarketId == Form1.HORSE_RESULTS_OTHER).Count() > 0)
            {
                if (Url != "") Url += "|";
                Url += BetBot.Settings1.Default["URL_RSS_RESULTS_HORSERACING_OTHER"].ToString();
                if (BetBot.Utils.Pipe.Pipe.IamClient)
                {
                    RequestResult r = new RequestResult()
                    {
                        EventType = "",
                        MarketId = Form1.HORSE_RESULTS_OTHER,
                        MarketName = "",
                        RaceTime = DateTime.MinValue,
                        Source = (int)BetBot.ResultsManager.ResultSource.MARKETTREE,
                    };
                    BetBot.Utils.Pipe.Pipe.SendMessage("R:::" + r.ToString());
                }
            }
            //AUS
            if (force || (Form1.RequestResults.ContainsKey(Form1.BETFAIR_AUS) && Form1.RequestResults[Form1.BETFAIR_AUS].Count > 0) || BetBot.Utils.Pipe.Pipe.IamServer && clientrequests.Where(p => (p.Key as RequestResult).MarketId == Form1.BETFAIR_AUS).Count() > 0)
            {
                if(Url != "") Url += "|";
                // PerformTask compares each URL against this same setting by exact string equality
                // to choose the regex parser.
                Url += BetBot.Settings1.Default["URL_RSS_BETFAIR_AUS"].ToString();
                if(BetBot.Utils.Pipe.Pipe.IamClient)
                {
                    RequestResult r =new RequestResult()
                    {
                         EventType =  "",
                        MarketId = Form1.BETFAIR_AUS,
                        MarketName = "",
                        RaceTime = DateTime.MinValue,
                        Source = (int)BetBot.ResultsManager.ResultSource.MARKETTREE,
                    };
                    BetBot.Utils.Pipe.Pipe.SendMessage("R:::" + r.ToString());
                }
            }
        }

        public void PerformTask()
        {
            try
            {
                List<Result> resultsList = new List<Result>();
                // Together with the next check this returns an empty array unless this process is
                // the pipe server and either SOURCE0_RESULTS is "1" or some client request exists;
                // any process that isn't the pipe server stops here.
                if (!BetBot.Utils.Pipe.Pipe.IamServer || Utilities.GetProperty("SOURCE0_RESULTS") != "1")
                {
                    if (!BetBot.Utils.Pipe.Pipe.IamServer || clientrequests.Count() == 0)
                    {
                        OnGetResults(resultsList.ToArray());
                        return;
                    }
                }
                // No qualifying category means nothing to download; subscribers still get an empty
                // array.
                if (string.IsNullOrEmpty(Url))
                {
                    OnGetResults(resultsList.ToArray());
                    return;
                }

                // Appends a "$" marker to a debug file named after the current week number.
                Utilities.write("$", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                Result res = new Result();
                Match m = null;
                int date = Utilities.GetWeekNumber(Form1.Now());
                try
                {
                    // With betfair_api false or Form1.relive true, nothing is downloaded and the
                    // empty list goes straight to delivery.
                    if (betfair_api && !Form1.relive)
                    {
                        // Feed titles carry a day and month but no year, so the year comes from
                        // the current time converted by Utilities.ToBST.
                        int curr_BST_Year = Utilities.ToBST(DateTime.Now).Year;

                        // Reported once per task, before any URL is fetched.
                        ResultsManager.ReportRequest(resultsource, null, true);
                        // URLs are handled in turn; a failure inside the XML reader ends only that
                        // URL, but one that escapes to the outer catch ends the whole loop.
                        foreach (string surl in Url.Split('|'))
                        {
                            // Only URLs accepted by ResultsManager.CheckUrl are downloaded.
                            if (BetBot.ResultsManager.CheckUrl(surl))
                            {

                                // Paired with StopDownloading(0) at the end of PerformTask, which
                                // runs once however many URLs were started.
                                ResultsManager.StartDownloading(0);
                                WebClient wc = new WebClient();
                                // With PROXY_SUPPORT "1", relive mode uses the system default
                                // proxy with the current user's credentials, otherwise the proxy
                                // held by frmLogin.
                                if (Utilities.GetProperty("PROXY_SUPPORT") == "1")
                                {
                                    if (Form1.relive)
                                    {
                                        System.Net.WebProxy proxy = System.Net.WebProxy.GetDefaultProxy();
                                        proxy.UseDefaultCredentials = true;
                                        wc.Proxy = proxy;
                                    }
                                    else
                                    {
                                        wc.Proxy = frmLogin.webProxy;
                                    }
                                }

                                bool AUS = (surl == BetBot.Settings1.Default["URL_RSS_BETFAIR_AUS"].ToString());

                                if (AUS)
                                {
                                    Result aus_res = null;
                                    string webData = wc.DownloadString(surl);

                                    // Groups: 1 meeting name, 2 race number, 3 text in
                                    // parentheses, 4 CDATA description holding winner lines
                                    // separated by <br>, 5 pubDate; e.g. a title "X Race 3 (Y) -
                                    // Z" gives meeting X, race 3, info Y. Singleline lets .*? span
                                    // the newlines inside an item.
                                    string regEx = @"<item>.*?<title>(.*?) Race (\d*?) \((.*?)\) - .*?</title>.*?<description><!\[CDATA\[(.*?)\]\]></description>.*?<pubDate>(.*?)</pubDate>.*?<guid>.*?</guid>.*?</item>";
                                    System.Text.RegularExpressions.Regex r_aus = new Regex(regEx, RegexOptions.Singleline);
                                    System.Text.RegularExpressions.MatchCollection aus_m_coll = r_aus.Matches(webData);

                                    foreach (System.Text.RegularExpressions.Match am in aus_m_coll)
                                    {
                                        res = null;
                                        aus_res = null;
                                        string race_meet = am.Groups[1].Value;
                                        string race_no = am.Groups[2].Value;
                                        string race_info = am.Groups[3].Value;
                                        // Empty pieces between consecutive <br> tags are dropped.
                                        string[] winners = am.Groups[4].Value.Trim().Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
                                        string race_time = am.Groups[5].Value;
                                        // Every AUS_ALL entry whose Value equals the feed's
                                        // meeting name yields results under its Key, so one
                                        // meeting may produce several pairs.
                                        List<KeyValuePair<string, string>> race_details = BetBot.Abbreviations.AUS_ALL.FindAll(k => { return k.Value == race_meet; });

										if (race_details != null && race_details.Count > 0)
										{

											foreach (KeyValuePair<string, string> kvp in race_details)
											{
												if (!string.IsNullOrEmpty(kvp.Key))
												{
													// Each key gets a win result and a place result,
													// e.g. key K and race 3 give "K R3" and "K  (Place)
													// R3".
													res = new Result();
													aus_res = new Result();
													res.Name = kvp.Key + " R" + race_no;
													aus_res.Name = kvp.Key + "  (Place) R" + race_no;
													res.Info = race_info;
													aus_res.Info = "(Place) " + race_info;

													res.Source = aus_res.Source = resultsource;
												}
												// For an entry with an empty key, res and aus_res
												// still hold the pair built for an earlier entry of
												// this item, or res is null when there was none.
												if (res != null)
												{
													if (!string.IsNullOrEmpty(res.Name))
													{
														res.Winner = new List<string>();
														aus_res.Winner = new List<string>();
														foreach (string s in winners)
														{
															// Keeps the trimmed text after the first '=' of each
															// line, e.g. "1 = Name" gives "Name"; a line without
															// '=' throws, which the outer catch turns into
															// OnError, ending the URL loop.
															res.Winner.Add(s.Split('=')[1].Trim());
															aus_res.Winner.Add(s.Split('=')[1].Trim());
														}

													}

													// The "R" (RFC 1123) pattern expects the zone
													// written as GMT, so a pubDate ending in +0000 is
													// rewritten before parsing.
													DateTime time = DateTime.ParseExact(race_time.Replace("+0000", "GMT"), "R", Form1.culture_GB);

													res.Day = aus_res.Day = date = time.Day;
													res.Month = aus_res.Month = time.Month.ToString();
													res.Time = aus_res.Time = time.TimeOfDay;
													// Only races with at least one winner are kept, and
													// always as a win/place pair.
													if (res != null && res.Winner != null && res.Winner.Count > 0)
													{
														res.AllWinners = new List<string>(res.Winner);
														aus_res.AllWinners = new List<string>(aus_res.Winner);
														resultsList.Add(res);
														resultsList.Add(aus_res);
													}

												}
											}
										}
                                    }
                                    // The AUS feed is fully handled by the regex, so the XML
                                    // reader below is skipped.
                                    continue;
                                }
                                Stream rss_stream = wc.OpenRead(surl);
                                XmlTextReader xtr = new XmlTextReader(rss_stream);
                                // A null resolver stops the reader from fetching external DTDs or
                                // entities referenced by the feed.
                                xtr.XmlResolver = null;
                                LoginTask.LogRequest(surl);
                                // Name of the most recently opened element; Text nodes are
                                // attributed to it, so a title's text starts a result and a
                                // description's text completes it.
                                string currentElement = "";
                                try
                                {
                                    while (xtr.Read())
                                    {
                                        switch (xtr.NodeType)
                                        {
                                            case XmlNodeType.Element:
                                                Hashtable hash = new Hashtable();
                                                string _namespace = xtr.NamespaceURI;
                                                currentElement = xtr.Name;
                                                if (xtr.HasAttributes)
                                                {
                                                    for (int i = 0; i < xtr.AttributeCount; i++)
                                                    {
                                                        xtr.MoveToAttribute(i);
                                                        hash.Add(xtr.Name, xtr.Value);
                                                    }
                                                }
                                                break;
                                            case XmlNodeType.Text:

                                                if (currentElement == "title" && !AUS)
                                                {
                                                    // Groups: 1 region prefix before " / ", 2 race name,
                                                    // 3 day with ordinal suffix, 4 month, 5 time
                                                    // containing ':', 6 the token after the time (used
                                                    // only when it is AM or PM), 7 remaining info.
                                                    string regEx = @"(.*) \/ (.*) (.*) (.*) - (.*:[^ .]*) ([^ .]*) (.*)";
                                                    MatchCollection coll = Regex.Matches(xtr.Value, regEx);
                                                    for (int i = 0; i < coll.Count; i++)
                                                    {
                                                        m = coll[i];
                                                        // Only titles whose prefix is gb, ire or bags cards,
                                                        // or starts with us, evening cards, televised cards,
                                                        // matinee cards, rsa, uae or fra, get a named
                                                        // result; other titles get an empty Result whose
                                                        // null Name makes the description branch ignore
                                                        // them.
                                                        if (!m.Groups[1].Value.ToString().Trim().ToLower().Equals("gb") &&
                                                             !m.Groups[1].Value.ToString().Trim().ToLower().Equals("ire") &&
                                                            !m.Groups[1].Value.ToString().Trim().ToLower().Equals("bags cards") &&
                                                            !m.Groups[1].Value.ToString().Trim().ToLower().StartsWith("us") &&
                                                            !m.Groups[1].Value.ToString().Trim().ToLower().StartsWith("evening cards") &&
                                                            !m.Groups[1].Value.ToString().Trim().ToLower().StartsWith("televised cards") &&
                                                            !m.Groups[1].Value.ToString().Trim().ToLower().StartsWith("matinee cards") &&
                                                            !m.Groups[1].Value.ToString().Trim().ToLower().StartsWith("rsa") &&
                                                            !m.Groups[1].Value.ToString().Trim().ToLower().StartsWith("uae") &&
                                                            !m.Groups[1].Value.ToString().Trim().ToLower().StartsWith("fra"))
                                                        {
                                                            res = new Result();
                                                        }
                                                        else
                                                        {
                                                            res = new Result();
                                                            res.Name = m.Groups[2].Value.ToString();
                                                            res.Info = m.Groups[7].Value.ToString();
                                                            res.Source = resultsource;

                                                            int tmp_d;
                                                            // Strips ordinal suffixes, e.g. "5th" becomes 5; if
                                                            // the day still fails to parse, tmp_d is 0 and the
                                                            // date parse below throws.
                                                            if (int.TryParse(m.Groups[3].Value.ToString().Replace("st", "").Replace("th", "").Replace("nd", "").Replace("rd", ""), out tmp_d))
                                                            {
                                                                res.Day = tmp_d;
                                                            }

                                                            DateTime res_day;
                                                            res.Month = m.Groups[4].Value.ToString();
                                                            try
                                                            {
                                                                // E.g. day 5, month Mar, time 7:30 and PM give "5
                                                                // Mar <BST year> 7:30:00 PM", parsed with en-GB
                                                                // rules.
                                                                res_day = DateTime.Parse(tmp_d.ToString() + " " +
                                                                 res.Month.ToString() + " " +
                                                                 curr_BST_Year.ToString() + " " +
                                                                 m.Groups[5].Value.ToString() + ":00 " +
                                                                 (m.Groups[6].Value.ToString() == "PM" || m.Groups[6].Value.ToString() == "AM" ? m.Groups[6].Value.ToString() : ""), culture_GB);
                                                            }
                                                            catch (Exception)
                                                            {
                                                                // A parse failure moves on to the next match; res
                                                                // keeps its Name, Info and Source but gets no Time
                                                                // or day roll.
                                                                continue;
                                                            }
                                                                // Time of day in 24-hour form, seconds dropped.
                                                                res.Time = TimeSpan.Parse(res_day.ToString("HH:mm:00"));
                                                                // Races before 05:00 are dated to the following day,
                                                                // e.g. the 31st of Mar at 01:15 becomes Day 1 and
                                                                // Month "Apr".
                                                                if (res.Time.Hours < 5)
                                                                {
                                                                    res_day = res_day.AddDays(1);
                                                                    res.Month = res_day.ToString("MMM", culture_GB);
                                                                    res.Day = res_day.Day;
                                                                }

                                                        }
                                                    }
                                                }
                                                else if (currentElement == "description" && !AUS && res.Name != null)
                                                {
                                                    // Captures the text after "Winner(s): " on a line
                                                    // preceded by a CRLF, a tab, any text and four more
                                                    // tabs.
                                                    string regEx = @"\r\n\t.*\t\t\t\tWinner\(s\): (.*)";
                                                    MatchCollection coll = Regex.Matches(xtr.Value, regEx);
                                                    for (int i = 0; i < coll.Count; i++)
                                                    {
                                                        m = coll[i];
                                                        string[] winners = null;
                                                        // Split on ',' only, so names after the first keep a
                                                        // leading space when the feed writes ", ".
                                                        winners = m.Groups[1].Value.ToString().Trim().Split(',');
                                                        res.Winner = new List<string>(winners);
                                                        // The current res is added once per matching
                                                        // description and is not replaced until the next
                                                        // title.
                                                        resultsList.Add(res);
                                                    }
                                                }
                                                break;
                                            case XmlNodeType.EndElement:
                                                break;
                                        }

                                    }
                                }
                                catch (Exception e)
                                {
                                    Utilities.Exc(e);
                                    // The reader error is reported, the reader is closed in
                                    // finally, and the loop moves on to the next URL.
                                    OnError(resultsource);
                                   
                                }
                                finally
                                {

                                    xtr.Close();
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure here, such as a download error or a bad AUS line, abandons the
                    // remaining URLs, but results gathered so far are still delivered below.
                    Utilities.Exc(e);
                    OnError(resultsource);
                }

                // Nothing is posted or delivered when no handler is attached to OnGetResults.
                if (OnGetResults != null)
                {
                    //SUBMIT RESULTS TO API
                    if (BetBot.Utils.Pipe.Pipe.IamServer && clientrequests.Count() > 0)
                    {
                        // As pipe server with client requests, the results are posted through
                        // ResultsManager.PostBFResults for the clients.
                        ResultsManager.PostBFResults(resultsList);
                    }
                    // Subscribers are notified only when this process is the pipe server with
                    // SOURCE0_RESULTS "1"; otherwise both GetResultsTask_Tab dictionaries are set
                    // to null.
                    if (BetBot.Utils.Pipe.Pipe.IamServer && Utilities.GetProperty("SOURCE0_RESULTS") == "1")
                    {
                        OnGetResults(resultsList.ToArray());
                    }
                    else
                    {
                        GetResultsTask_Tab.TabResults_Dictionary = null;
                        GetResultsTask_Tab.TabResults_Dictionary_G = null;
                    }
                }
             
               
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
                OnError(resultsource);
            }
            // Runs after any caught error too, but not after the early returns near the top.
            ResultsManager.StopDownloading(0);
        }

    }
}
