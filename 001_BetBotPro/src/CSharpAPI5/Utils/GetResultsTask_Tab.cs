using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Net;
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
            if (!RequestedResults.Exists(p => p.MarketId == marketid))
            {
                RequestedResults.Add(new RequestResultTab() { MarketId = marketid, MarketName = marketname, EventType = eventtype, StartTime = starttime });
            }
        }

        private void wc_DownloadStringCompleted(object sender, System.Net.DownloadStringCompletedEventArgs e)
        {
        
        }

        public delegate void OnGetResultsDelegate_Tab(string marketid, Result result);

        public void PerformTask()
        {
            
        }

        private void wc_DownloadStringCompleted2(object sender, System.Net.DownloadStringCompletedEventArgs e)
        {
        }
    }
}
