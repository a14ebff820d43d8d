using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BetBot.betfair.UK.exchange;
using GBE_Data.DataObjects;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// The Utilities members that work on Form1's state: the day shown, the markets, runners and
    /// prices it holds, its no-bet reasons and its replay data.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// The day the program shows (Form1.selected_date) as yyyyMMdd, which names its day files.
        /// </summary>
        public static string GetDateSuffix()
        {
            return Form1.selected_date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        static partial void DayLogFile(ref string file)
        {
            file = "log" + GetDateSuffix() + ".txt";
        }

        #region no-bet reasons

        public static Dictionary<int, Dictionary<int, List<Reason>>> AddHighlightReason(int marketId, int selectionId, int type, Dictionary<int, Dictionary<int, List<Reason>>> reasons)
        {
            return AddHighlightReason(marketId, selectionId, type, Form1.Now(), reasons);
        }

        /// <summary>
        /// A copy of reasons with the reason added for the selection (0 is the whole market),
        /// unless it is there already; a default time means none is known. The copy leaves the
        /// maps that other threads read untouched.
        /// </summary>
        public static Dictionary<int, Dictionary<int, List<Reason>>> AddHighlightReason(int marketId, int selectionId, int type, DateTime time, Dictionary<int, Dictionary<int, List<Reason>>> reasons)
        {
            List<Reason> list = ReasonsOf(reasons, marketId, selectionId);
            if (list.Exists(r => r.Type == type)) return reasons;
            list.Add(new Reason(type, time == default(DateTime) ? (DateTime?)null : time, null));
            return WithReasons(reasons, marketId, selectionId, list);
        }

        /// <summary>
        /// A copy of reasons without the selection's reasons of the type; a negative type -n
        /// removes every reason up to n, the ones that stop a bet.
        /// </summary>
        public static Dictionary<int, Dictionary<int, List<Reason>>> RemoveReasons(Dictionary<int, Dictionary<int, List<Reason>>> reasons, int marketId, int selectionId, int type)
        {
            List<Reason> list = ReasonsOf(reasons, marketId, selectionId);
            if (list.RemoveAll(r => type < 0 ? r.Type <= -type : r.Type == type) == 0) return reasons;
            return WithReasons(reasons, marketId, selectionId, list);
        }

        /// <summary>
        /// The market's reasons over all its selections, one per type (the earliest), by type.
        /// </summary>
        public static List<Reason> GetUniqueReasonsInMarket(Dictionary<int, List<Reason>> reasons)
        {
            return reasons.Values.SelectMany(l => l).GroupBy(r => r.Type).Select(g => g.OrderBy(r => r.Time ?? DateTime.MaxValue).First()).OrderBy(r => r.Type).ToList();
        }

        /// <summary>
        /// The P/L cell for a market not bet on: a marker striped in the reasons' colours and a
        /// tooltip listing them with their times.
        /// </summary>
        public static Form1.plcell OutputHightlightReasonsWithImages(List<Reason> reasons)
        {
            Color[] colors = reasons.Select(r => Form1.highlight_colors.ContainsKey(r.Type) ? Form1.highlight_colors[r.Type] : Color.Black).ToArray();
            string tooltip = "\tNo bet:\n" + string.Concat(reasons.Select(r => "\t" + (Form1.reason_text.ContainsKey(r.Type) ? Form1.reason_text[r.Type] : r.Type.ToString()) + "\t" + r.TimeToString() + "\n"));
            return new Form1.plcell() { value = null, image = Marker(colors), tooltip = tooltip };
        }

        private static List<Reason> ReasonsOf(Dictionary<int, Dictionary<int, List<Reason>>> reasons, int marketId, int selectionId)
        {
            return reasons.ContainsKey(marketId) && reasons[marketId].ContainsKey(selectionId) ? new List<Reason>(reasons[marketId][selectionId]) : new List<Reason>();
        }

        private static Dictionary<int, Dictionary<int, List<Reason>>> WithReasons(Dictionary<int, Dictionary<int, List<Reason>>> reasons, int marketId, int selectionId, List<Reason> list)
        {
            Dictionary<int, Dictionary<int, List<Reason>>> copy = new Dictionary<int, Dictionary<int, List<Reason>>>(reasons);
            Dictionary<int, List<Reason>> market = reasons.ContainsKey(marketId) ? new Dictionary<int, List<Reason>>(reasons[marketId]) : new Dictionary<int, List<Reason>>();
            if (list.Count > 0) market[selectionId] = list;
            else market.Remove(selectionId);
            if (market.Count > 0) copy[marketId] = market;
            else copy.Remove(marketId);
            return copy;
        }

        /// <summary>
        /// The selections queued for a market that no reason stops (a reason up to 50 does).
        /// </summary>
        public static int[] QualifiedSelections(int marketId)
        {
            if (!Form1.selectionsToPlace.ContainsKey(marketId)) return new int[0];
            Dictionary<int, List<Reason>> reasons = Form1.highlight_bet.ContainsKey(marketId) ? Form1.highlight_bet[marketId] : new Dictionary<int, List<Reason>>();
            return Form1.selectionsToPlace[marketId].Where(s => !reasons.ContainsKey(s) || !reasons[s].Exists(r => r.Type <= 50)).ToArray();
        }

        #endregion

        #region markets and runners

        /// <summary>
        /// Which result feed settles a grid row's market: the AUS feed for the AUS exchange,
        /// else greyhounds, or horses in the UK and Ireland, in the US ("(US)" in the name) or
        /// elsewhere (another country tag); null for other sports.
        /// </summary>
        public static int? GetResultType(DataGridViewCellCollection cells)
        {
            string exchange = Convert.ToString(cells["exchange"].Value);
            string eventtype = Convert.ToString(cells["eventtype"].Value);
            string name = Convert.ToString(cells["marketName"].Value);
            if (exchange == "AUS") return Form1.BETFAIR_AUS;
            if (eventtype == "G") return Form1.GREY_RESULTS;
            if (eventtype != "H") return null;
            if (name.Contains("(US)")) return Form1.HORSE_RESULTS_US;
            if (Regex.IsMatch(name, @"\([A-Z]{2,3}\)")) return Form1.HORSE_RESULTS_OTHER;
            return Form1.HORSE_RESULTS_UK;
        }

        /// <summary>
        /// The favourite rank (0 is the favourite) of the runner of that name, -1 when unknown.
        /// </summary>
        public static int GetFavRankFromName(int marketId, string name)
        {
            if (!Form1.AllPrices.ContainsKey(marketId) || !Form1.AllRunners.ContainsKey(marketId)) return -1;
            int[] ranked = GetTheFavourites(Form1.AllPrices[marketId], 0, Form1.AllPrices[marketId].Count);
            return Array.FindIndex(ranked, id => Form1.AllRunners[marketId].ContainsKey(id) && Form1.AllRunners[marketId][id].Trim() == name.Trim());
        }

        /// <summary>
        /// The trap of a market's (first) winner as one entry of the trap history, "_" when the
        /// winner has no trap number.
        /// </summary>
        public static string GetWinnerTrap(int marketId)
        {
            int trap = Form1.rowsmap.ContainsKey(marketId) ? GetTrapFromName(Convert.ToString(Form1.rowsmap[marketId].Cells["winner"].Value).Split('|')[0]) : 0;
            return trap == 0 ? "_" : trap.ToString();
        }

        /// <summary>
        /// The trap that won the last settled race with its P/L: the trap whose lay lost, taken
        /// from the per-trap P/L of that race; no trap (0) when none lost.
        /// </summary>
        public static KeyValuePair<int, double> DBP_GetLatestWonPL()
        {
            KeyValuePair<int, double> lowest = Form1.dbp_lastselectionspl.OrderBy(p => p.Value).FirstOrDefault();
            return lowest.Value < 0 ? lowest : default(KeyValuePair<int, double>);
        }

        /// <summary>
        /// Gives each placed market that is not settled the day it was placed on, the day of the
        /// log it was placed in, for the bet history requests.
        /// </summary>
        public static void GetAllUnsettledPlaceDates()
        {
            foreach (string file in Directory.GetFiles(".", "log*.txt"))
            {
                DateTime day;
                if (!DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file).Substring(3), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day)) continue;
                foreach (string[] row in ReadLogRows(file))
                {
                    int market;
                    if (row[0] == "Place" && row.Length > 1 && int.TryParse(row[1], out market) && !Form1.wallet_pl.ContainsKey(market) && !GetBetHistoryTask.PlacedTime.ContainsKey(market))
                    {
                        GetBetHistoryTask.PlacedTime.Add(market, day);
                    }
                }
            }
        }

        /// <summary>
        /// Simulated bets from the matched-bets summaries Form1 keeps per market: entries
        /// "runner|MB2.00@3.50|UL2.00@4.00" separated by ',' (status, side, size, price; a
        /// starting-price bet shows "[liability]@[SP?]").
        /// </summary>
        public static MUBet[] MatchedBetsToMUBets(Dictionary<int, string> matchedBets)
        {
            List<MUBet> bets = new List<MUBet>();
            foreach (KeyValuePair<int, string> market in matchedBets)
            {
                foreach (string entry in market.Value.Split(','))
                {
                    string[] parts = entry.Split('|');
                    string name = parts[0].Trim();
                    Dictionary<int, string> runners = Form1.AllRunners.ContainsKey(market.Key) ? Form1.AllRunners[market.Key] : Form1.runnersNames;
                    int selectionId = runners.FirstOrDefault(r => r.Value.Trim() == name).Key;
                    if (selectionId == 0) continue;
                    foreach (string part in parts.Skip(1))
                    {
                        var bet = Regex.Match(part.Trim(), @"^([MU])([BL])\[?([\d.]+)\]?@(\[SP\?\]|[\d.]+)$");
                        if (!bet.Success) continue;
                        bets.Add(new MUBet()
                        {
                            marketId = market.Key,
                            selectionId = selectionId,
                            betId = -1L,
                            betStatus = bet.Groups[1].Value == "M" ? BetStatusEnum.M : BetStatusEnum.U,
                            betType = bet.Groups[2].Value == "B" ? BetTypeEnum.B : BetTypeEnum.L,
                            size = double.Parse(bet.Groups[3].Value, culture_GB),
                            price = bet.Groups[4].Value == "[SP?]" ? 0 : double.Parse(bet.Groups[4].Value, culture_GB),
                        });
                    }
                }
            }
            return bets.ToArray();
        }

        /// <summary>
        /// Loads a sorted replay file (see sortDataFile) into Form1.rl, its rows by time and
        /// market, and the times in order into Form1.rl_tl; the runner names go into
        /// Form1.AllRunners and runnersNames. A row is tab-separated: time, market id, selection
        /// id, back price, lay price, status, runner name, back amount, lay amount.
        /// </summary>
        public static void loadRelive(string file)
        {
            Form1.rl = new Dictionary<DateTime, Dictionary<int, List<string>>>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split('\t');
                DateTime time;
                int market, selection;
                if (fields.Length < 6 || !DateTime.TryParse(fields[0], culture_GB, DateTimeStyles.None, out time) || !int.TryParse(fields[1], out market)) continue;
                if (fields.Length > 6 && fields[6] != "" && int.TryParse(fields[2], out selection))
                {
                    if (!Form1.AllRunners.ContainsKey(market)) Form1.AllRunners.Add(market, new Dictionary<int, string>());
                    Form1.AllRunners[market][selection] = Form1.runnersNames[selection] = fields[6];
                }
                if (!Form1.rl.ContainsKey(time)) Form1.rl.Add(time, new Dictionary<int, List<string>>());
                if (!Form1.rl[time].ContainsKey(market)) Form1.rl[time].Add(market, new List<string>());
                Form1.rl[time][market].Add(line);
            }
            Form1.rl_tl = Form1.rl.Keys.OrderBy(t => t).ToList();
            Form1.rl_tl_i = 0;
        }

        #endregion

        #region prices

        /// <summary>
        /// The best price to lay of each runner, stamped with the program's clock.
        /// </summary>
        public static TimestampedPrices GetAllLayPrices(MarketPrices prices)
        {
            return Stamped(prices.runnerPrices.Where(r => r != null && r.bestPricesToLay != null && r.bestPricesToLay.Length > 0).ToDictionary(r => r.selectionId, r => r.bestPricesToLay[0].price));
        }

        /// <summary>
        /// The best price to back of each runner, stamped with the program's clock.
        /// </summary>
        public static TimestampedPrices GetAllBackPrices(MarketPrices prices)
        {
            return Stamped(prices.runnerPrices.Where(r => r != null && r.bestPricesToBack != null && r.bestPricesToBack.Length > 0).ToDictionary(r => r.selectionId, r => r.bestPricesToBack[0].price));
        }

        /// <summary>
        /// The best Betdaq price to lay (against) of each selection, stamped with the program's clock.
        /// </summary>
        public static TimestampedPrices BQ_GetAllLayPrices(Selection[] selections)
        {
            return Stamped(selections.Where(s => s.PricesAgainst != null && s.PricesAgainst.Length > 0).ToDictionary(s => (int)s.Id, s => (double)s.PricesAgainst[0].Odds));
        }

        /// <summary>
        /// The best Betdaq price to back (for) of each selection, stamped with the program's clock.
        /// </summary>
        public static TimestampedPrices BQ_GetAllBackPrices(Selection[] selections)
        {
            return Stamped(selections.Where(s => s.PricesFor != null && s.PricesFor.Length > 0).ToDictionary(s => (int)s.Id, s => (double)s.PricesFor[0].Odds));
        }

        private static TimestampedPrices Stamped(Dictionary<int, double> prices)
        {
            TimestampedPrices stamped = new TimestampedPrices() { TimeStamp = Form1.Now().Ticks };
            foreach (KeyValuePair<int, double> price in prices) stamped.Add(price.Key, price.Value);
            return stamped;
        }

        #endregion

        #region services

        /// <summary>
        /// A client of the UK exchange service at the configured URL, through the login's proxy
        /// when PROXY_SUPPORT is 1.
        /// </summary>
        public static BetBot.betfair.UK.exchange.BFExchangeService GetBFExchangeService_UK()
        {
            BetBot.betfair.UK.exchange.BFExchangeService service = new BetBot.betfair.UK.exchange.BFExchangeService();
            if (GetProperty("PROXY_SUPPORT") == "1") service.Proxy = frmLogin.webProxy;
            return service;
        }

        public static BetBot.betfair.AU.exchange.BFExchangeService GetBFExchangeService_AU()
        {
            BetBot.betfair.AU.exchange.BFExchangeService service = new BetBot.betfair.AU.exchange.BFExchangeService();
            if (GetProperty("PROXY_SUPPORT") == "1") service.Proxy = frmLogin.webProxy;
            return service;
        }

        public static BetBot.betfair.GlobalService.BFGlobalService GetBFGlobalService()
        {
            BetBot.betfair.GlobalService.BFGlobalService service = new BetBot.betfair.GlobalService.BFGlobalService();
            if (GetProperty("PROXY_SUPPORT") == "1") service.Proxy = frmLogin.webProxy;
            return service;
        }

        #endregion
    }
}
