/*
 * Tracks result requests from pipe clients and, only in the process that is the pipe server, works
 * through the unanswered ones one at a time on a five-second timer. ClientRequests holds the
 * requests, with every key read as a RequestResult. timer_Tick picks pending entries in turn and
 * starts a results task chosen by the request's source number. PostBFResults flags MARKETTREE
 * requests as answered and sends the whole list over the pipe, while PostResults sends a single
 * result. CreateManager must run first with the form, or colour changes are skipped and tasks run
 * without the UI thread.
 */
using CSharpAPI5.Utils;
using BetBot.Utils.Pipe;
using CommonGenius.Collections;
using CSharpAPI5;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using static CSharpAPI5.Utils.Utilities;

namespace BetBot
{
    public static class ResultsManager
    {
        /// <summary>
        /// Source of a result request: MARKETTREE asks for a whole category of Betfair's own
        /// results (source 0), which PostBFResults answers.
        /// </summary>
        public enum ResultSource
        {
            MARKETTREE = 0
        }

        /// <summary>
        /// Holds the last seen state of each URL, keyed by URL; only CheckUrl fills it.
        /// </summary>
        public static Dictionary<string, ContentStatus> URLContents = new Dictionary<string, ContentStatus>();
        public static Dictionary<int, List<Result>> Results = new Dictionary<int, List<Result>>();
        public static OrderedDictionary<IClientRequests, List<string>> ClientRequests = new OrderedDictionary<IClientRequests, List<string>>();
        /// <summary>
        /// Scans ClientRequests in insertion order and returns the first key with the same MarketId
        /// and Source, or null if none matches.
        /// </summary>
        public static IClientRequests  IsAllreadyRequested(RequestResult r)
        {
            IClientRequests ret = null;
            foreach(var kvp in ClientRequests)
            {
                if ((kvp.Key as RequestResult).MarketId == r.MarketId && (kvp.Key as RequestResult).Source == r.Source)
                {
                    ret = kvp.Key;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// A new entry starts with size 0 and DateTime.MinValue, which CheckUrl compares against.
        /// </summary>
        public class ContentStatus
        {
            public DateTime DateTime { get; set; }
            public long size { get; set; }
        }
        static CSharpAPI5.Form1 TheForm = null;

        /// <summary>
        /// Computed once, when the class is first used, so it keeps that week's number for as long
        /// as the process runs; CheckUrl's catch block builds the name afresh instead.
        /// </summary>
        public static  string debugweek = "debug_" + Utilities.GetWeekNumber(CSharpAPI5.Form1.Now()) + ".txt";
        
        static readonly Color DownloadingColor = Color.Blue;

        /// <summary>
        /// Shows that a result source is downloading: its check box on the form
        /// ("source0_results" … "source3_results") turns blue until StopDownloading.
        /// </summary>
        public static void StartDownloading(int source)
        {
            SetSourceColor(source, SystemColors.ControlText, DownloadingColor);
        }

        /// <summary>
        /// Changes the check box colour only when it is <paramref name="from"/>, so a source that
        /// DisableResultSource has marked red stays red.
        /// </summary>
        private static void SetSourceColor(int source, Color from, Color to)
        {
            if (TheForm == null)
            {
                return;
            }
            // BeginInvoke queues the search on the form's thread without waiting; the true
            // argument makes Find search nested containers too.
            TheForm.BeginInvoke(new MethodInvoker(() =>
            {
                foreach (Control checkbox in TheForm.Controls.Find("source" + source + "_results", true))
                {
                    if (checkbox.ForeColor == from)
                    {
                        checkbox.ForeColor = to;
                    }
                }
            }));
        }

        private static void iconanim_FrameChange(object sender, FrameDimension fd, int framindex)
        {
            ((sender as CSharpAPI5.Utils.ImageAnimator).Control as PictureBox).Image.SelectActiveFrame(fd, framindex);
        }

        public static void StopDownloading(int source)
        {
            SetSourceColor(source, DownloadingColor, SystemColors.ControlText);
        }

        /// <summary>
        /// Logs a request to a result source in the week's debug file; marketid is null when a
        /// whole feed is requested.
        /// </summary>
        public static void ReportRequest(int resultsource, string marketid, bool isbetfairsource)
        {
            Utilities.write("\nResults request: source " + resultsource + (isbetfairsource ? " (Betfair)" : "") + (marketid != null ? ", market " + marketid : ""), debugweek);
        }

        /// <summary>
        /// test if the url has been updated since the last time it was checked
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool CheckUrl(string url)
        {
            try
            {
                var hc = Utilities.GetHeadContent(url);
                
                // The Content-Length header is the only value this check compares.
                var cl = hc[HttpResponseHeader.ContentLength];
                object exh = null;
                if (cl != null)
                {
                    int size = 0;
                    // An unparsable length leaves size at 0. For a new URL the stored size is also
                    // 0, so the call returns false. A length of "1234" instead differs from 0, is
                    // stored, and returns true; the next call with 1234 then returns false.
                    int.TryParse(cl.ToString(), out size);
                    if (!URLContents.ContainsKey(url))
                    {
                        URLContents.Add(url, new ContentStatus());
                    }
                    if (URLContents[url].size == size)
                    {
                        return false;
                    }
                    else
                    {
                        URLContents[url].size = size;
                        return true;
                    }
                }
                else if (exh != null)
                {
                    DateTime d = DateTime.MinValue;
                    DateTime.TryParse(exh.ToString(), out d);
                    if (d != DateTime.MinValue && !URLContents.ContainsKey(url))
                    {
                        URLContents.Add(url, new ContentStatus());
                    }
                    if (d != DateTime.MinValue && URLContents[url].DateTime == d)
                    {
                        return false;
                    }
                    else
                    {
                        if (d == DateTime.MinValue)
                        {
                            return true;
                        }
                        URLContents[url].DateTime = d;
                        return true;
                    }
                }
                else
                {
                    // With no Content-Length the URL is always treated as changed.
                    return true;
                }
            }
            catch (Exception)
            {
                // On any failure the URL is logged and reported as changed, so the caller fetches
                // it again rather than skipping it.
                Utilities.write("\n" + url, "debug_" + Utilities.GetWeekNumber(CSharpAPI5.Form1.Now()) + ".txt");
                return true;
            }
        }


        public static void CreateManager(CSharpAPI5.Form1 form)
        {
            TheForm = form;
            // A Windows Forms timer raises Tick on the UI thread, so timer_Tick runs there.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 5000;
            t.Tick += timer_Tick;
            t.Start();
        }

        static int requestindex = 0;
        private static void timer_Tick(object sender, EventArgs e)
        {
            // Client processes only queue requests; the server alone fetches results.
            if (!Pipe.IamServer)
            {
                return;
            }
            // Requests whose ServerResult is still null are pending; any non-null value, including
            // PostBFResults' true, removes them from the rotation.
            var pp = ResultsManager.ClientRequests.Where(p => (p.Key as RequestResult).ServerResult == null).ToList();
            if (pp.Count == 0)
            {
                return;
            }
            // Wraps the index when it has reached the end or the pending list has shrunk: with 3
            // pending and requestindex 3, it restarts at 0.
            if (pp.Count > 0 && pp.Count <= requestindex)
            {
                requestindex = 0;
            }
            RequestResult rr = pp.ElementAt(requestindex).Key as RequestResult;
            
            // Source 2 goes to TheDogs and 3 to Tab; every other source, including 0, goes to
            // SportingLife.
            MethodInvoker mi = new MethodInvoker(() =>
            {
                    // Each request goes to the task of its result source (Result.SourcesName).
                    IApiTask task = rr.Source == 2 ? new GetResultsTask_TheDogs(rr.EventType, rr.RaceTime, rr.MarketName, rr.MarketId.ToString())
                        : rr.Source == 3 ? (IApiTask)new GetResultsTask_Tab(rr.EventType, rr.MarketName, rr.MarketId.ToString(), rr.RaceTime)
                        : new GetResultsTask_SportingLife(rr.EventType, rr.RaceTime, rr.MarketName, rr.MarketId.ToString());
                    task.PerformTask();
            });
            // Without a form the task runs synchronously inside the tick.
            if (TheForm == null)
            {
                mi();
            }
            else
            {
                TheForm.BeginInvoke(mi);
            }
            
            // The index advances whatever the task did, so a request that stays unanswered is
            // tried again on a later pass.
            requestindex++;
        }

        internal static void PostBFResults(List<Result>  rr)
        {
            
            // Sets ServerResult to true on every MARKETTREE request so timer_Tick stops picking
            // them.
            ResultsManager.ClientRequests.Where(
                     p => (p.Key as RequestResult).Source == (int)ResultSource.MARKETTREE).ToList().ForEach(p => (p.Key as RequestResult).ServerResult = true);
            
                // Clients receive the whole list serialized after the "RESBF:::" prefix.
                Pipe.SendMessage("RESBF:::" + SerilizeList<Result>(rr));
        }
        
        internal static void PostResults(RequestResult rr)
        {
            try
            {
                // ServerResult must be a Result, so requests that PostBFResults marked with true
                // are not sent here. The message goes out only when the request's string list is
                // non-empty.
                if (rr != null && ResultsManager.ClientRequests.ContainsKey(rr) && rr.ServerResult is Result)
                {
                    var v = ResultsManager.ClientRequests[rr];
                    if (v != null && v.Count > 0)
                    {

                        // Any exception is passed to Exc, so a failed send does not reach the
                        // caller.
                        Pipe.SendMessage("RES:::" + (rr.ServerResult as Result).ToString());
                    }


                }
            }catch(Exception ex) { Exc(ex); }
        }
    }

}
