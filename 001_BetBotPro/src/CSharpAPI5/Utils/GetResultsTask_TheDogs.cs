using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using HtmlAgilityPack;
using Newtonsoft.Json;
using BetBot;
using BetBot.betfair.UK.exchange;
using GBE_Data.DataObjects;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Result source number 2. Matched result links are cached statically by market id.
    /// </summary>
    class GetResultsTask_TheDogs : ResultSource, IApiTask
    {
        public delegate void ErrorHandler(int source);
        private int resultsource = 2;
        public static event OnGetResultsDelegate_TheDogs OnGetResults_TheDogs;
        public static event ErrorHandler OnError;

        private static Dictionary<string, string> TheDogsResults_Dictionary = new Dictionary<string, string>();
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
            
        }

        /// <summary>
        /// Scans the cached main page rows for the one whose date, track name and time all match
        /// this market, and records the link from its seventh cell.
        /// </summary>
        private void LookupMarket(string marketid)
        {
            if (mainpagecontents != null)
            {
                foreach (HtmlNode node in mainpagecontents)
                {
                    // With Form1.betfair set, the track cell is converted through
                    // BetfairToFullnameName before comparing; both sides are lowercased.
                    string compareval = Form1.betfair == true ? Utilities.BetfairToFullnameName(node.ChildNodes[1].InnerHtml.Trim().ToLower()) : node.ChildNodes[1].InnerHtml.Trim().ToLower();

                    // The ContainsKey check keeps the first match, because Dictionary.Add would
                    // throw on a duplicate key.
                    if (node.ChildNodes[3].InnerHtml.Trim() == starttime.ToString("dd/MM/yyyy", culture_GB) && marketname.ToLower().Contains(compareval) && node.ChildNodes[4].InnerHtml.Trim() == starttime.ToString("HH:mm") && !TheDogsResults_Dictionary_G.ContainsKey(marketid))
                    {
                        TheDogsResults_Dictionary_G.Add(marketid, node.ChildNodes[6].ChildNodes[0].Attributes[0].Value);
                    }
                }
            }
        }

        public delegate void OnGetResultsDelegate_TheDogs(string marketid, Result result);

        public void PerformTask()
        {
            Result result = new Result();
        }
    }
}
