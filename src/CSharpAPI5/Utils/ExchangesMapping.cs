using System;
using System.Data;
using System.IO;
using System.Linq;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// The mapping pass of EXCHANGE = BOTH: it pairs the day's Betfair races with their Betdaq
    /// markets in mapping&lt;day&gt;.txt, whose pairs Form1 keeps (marketsMap, selectionsMap,
    /// ReadMapping).
    /// </summary>
    public static class ExchangesMapping
    {
        /// <summary>
        /// Called once per settings load (Form1.InitilizeSettings); there is nothing here to set up.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// For the selected day whose races&lt;day&gt;.txt (Betfair) and races_bq&lt;day&gt;.txt (Betdaq)
        /// are both there: each Betfair race with no "market" row in mapping&lt;day&gt;.txt yet is
        /// paired with the Betdaq market that has its start time, sport, region and number of winners
        /// (so a win market goes with a win market, a place market with a place market); where more than
        /// one has them, with the one whose name holds the first three letters of the race's name
        /// (its venue), and with none where that still leaves more than one. Each pair is appended
        /// as the "market" row that ReadMapping reads.
        /// </summary>
        public static void Map()
        {
            try
            {
                string day = Utilities.GetDateSuffix(), mapping = "mapping" + day + ".txt";
                if (!File.Exists("races" + day + ".txt") || !File.Exists("races_bq" + day + ".txt"))
                    return;
                DataTable pairs = Utilities.ParseCSV(File.Exists(mapping) ? File.ReadAllText(mapping) : "");
                DataRow[] markets = Utilities.ParseCSV(File.ReadAllText("races_bq" + day + ".txt")).Select();
                foreach (DataRow race in Utilities.ParseCSV(File.ReadAllText("races" + day + ".txt")).Rows)
                {
                    if (pairs.Select().Any(p => p[0].Equals("market") && p[1].Equals(race[0])))
                        continue;
                    string venue = race[1].ToString().Substring(0, Math.Min(3, race[1].ToString().Length));
                    DataRow[] fits = markets.Where(m => m[2].Equals(race[2]) && m[4].Equals(race[4]) && m[5].Equals(race[5]) && m[6].Equals(race[6])).ToArray();
                    if (fits.Length > 1)
                        fits = fits.Where(m => m[1].ToString().IndexOf(venue, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
                    if (fits.Length == 1)
                        File.AppendAllText(mapping, string.Format("\"market\";\"{0}\";\"{1}\"\n", race[0], fits[0][0]));
                }
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
            }
        }
    }
}
