/*
 * Matches posted race results to the runners of a market and closes the market, either from the
 * result itself or from quick winners. Quick winners are taken from the result or from traded
 * volume. It also handles exchange callbacks for bet history, in-play tennis markets and traded
 * volume, and picks the runners for the DBP strategies. State is shared through Form-level maps
 * keyed by market id: AllRunners, quickWinners, winners, tradedinfo, placedBets and
 * races_numberofwinners. GetQuickResult fills quickWinners from tradedinfo. The traded-volume
 * callback stores tradedinfo. QuickResult, through CheckQuickWinners, prefers quickWinners over
 * the posted names when it closes a market.
 */
using BetBot;
using BetBot.betfair.UK.exchange;


using CSharpAPI5.Utils;

using GBE_Data;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Selection = GBE_Data.DataObjects.Selection;

namespace CSharpAPI5
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Renames each winner in the result to the exact runner name of the market and records
		/// matching selection ids in quickWinners. It then closes the market, either from quick
		/// winners or from the first N result names, and records which result source was used last.
		/// </summary>
		private void QuickResult(int marketId, CSharpAPI5.Utils.Result matchedresult, DataGridViewRow row)
		{
			CSharpAPI5.Utils.Result result = matchedresult;

			// Name matching only runs when the runners of the market are known; otherwise the
			// winner names are used as posted.
			if(AllRunners.ContainsKey(marketId))
			{
				// A quickWinners entry is created here only when the property is "1"; without one,
				// matches below rename winners but record no selection ids.
				if(Utilities.GetProperty("quickwinner_from_results".ToUpper()) == "1" && !quickWinners.ContainsKey(marketId))
				{
					quickWinners.Add(marketId, new List<int>());
				}

				// Both sides of the match are normalised with the same rules. Dotted names from
				// source 1 are kept whole, with dots dropped unless betfair is set. Source 2 and
				// trap names are only trimmed. Anything else loses apostrophes, dots, digits, case
				// and repeated spaces. For example, "St. John's 3" becomes "st johns".
				string res = "";
				for(int j = 0; j < result.Winner.Count; j++)
				{
					if(result.Source == 1 && result.Winner[j].Contains("."))
					{
						res = result.Winner[j];
						if(betfair == false)
						{
							res = res.Replace(".", "");
						}
					}
					else if(result.Source == 2 || result.Winner[j].ToLower().Contains("trap"))
					{
						res = result.Winner[j].Trim();
					}
					else
					{
						res = Regex.Replace(Regex.Replace(result.Winner[j].Replace("'", "").Replace(".", "").ToLower(), "\\d", "").Trim(), "\\s+", " ");
					}

					// LooseRunnerName repeats the runner-side normalisation below, so this tells
					// whether any runner matches exactly before the looser substring test is
					// allowed.
					bool exactMatch = AllRunners[marketId].Values.Any(v => LooseRunnerName(result, j, v) == res);
					foreach(KeyValuePair<int, string> item in AllRunners[marketId])
					{

						string _name = "";
						if(result.Source == 1 && result.Winner[j].Contains("."))
						{
							_name = item.Value;
						}
						else if(result.Source == 2 || item.Value.ToLower().Contains("trap"))
						{
							_name = item.Value.Trim();
						}
						else
						{
							_name = Regex.Replace(Regex.Replace(item.Value.Replace("'", "").Replace(".", "").ToLower(), "\\d", "").Trim(), "\\s+", " ");
						}

						// An exact name match is preferred; only when no runner matches exactly is a
						// substring test in either direction used, and the first runner that matches
						// wins. Empty names never match.
						if(res != "" && _name != "" && (_name == res || (!exactMatch && (_name.Contains(res) || res.Contains(_name)))))
						{
							// The winner is replaced by the runner's own spelling. Ids are added
							// in result order without duplicates, so the first N entries later
							// stand for the first N places.
							result.Winner[j] = item.Value;
							if(quickWinners.ContainsKey(marketId) && !quickWinners[marketId].Contains(item.Key))
							{
								quickWinners[marketId].Add(item.Key);
							}

							break;
						}
					}
				}
			}

			// Appends the runner's favourite rank, one-based, as " <n>" to each winner.
			if(Utilities.GetProperty("EXPERIMENTAL_CODE") == "1")
			{
				for(int j = 0; j < result.Winner.Count; j++)
				{
					result.Winner[j] = result.Winner[j] + " <" + ((Utilities.GetFavRankFromName(marketId, result.Winner[j]) + 1)).ToString() + ">";
				}
			}

			// CheckQuickWinners returns true only when it closed the market from quick winners;
			// otherwise the posted names are used.
			if(!CheckQuickWinners(marketId, row))
			{
				if(!winners.ContainsKey(marketId))
				{
					winners.Add(marketId, "");
				}

				// When the result lists fewer winners than the race needs, the result is queued
				// once per market and source in NeedFullResults. The method returns early, so
				// races_resultsource is not updated.
				if(races_numberofwinners[marketId.ToString()] > result.Winner.Count)
				{
					Utilities.write("\n: Not all Place Results AU BF Available for " + marketId.ToString(), "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");

					if(NeedFullResults.Find(p => p.MarketId == marketId && p.Source == result.Source) == null)
					{
						NeedFullResults.Add(result);
					}

					return;
				}

				// Only the first N names are kept, with N taken from races_numberofwinners, and
				// they are shown joined by " | ".
				result.Winner = result.Winner.GetRange(0, races_numberofwinners[marketId.ToString()]); ;
				winners[marketId] = string.Join(" | ", result.Winner.ToArray());
				row.Cells["winner"].Value = winners[marketId].Trim();

				string winner = row.Cells["pl"].ToolTipText;
				row.DefaultCellStyle.BackColor = Color.White;

				(row.Cells["marketInfo"] as TextAndImageCell).Image = Utilities.OutputMarketStatusWithImages(MarketStatusEnum.CLOSED, false).image;

				if(!suspendedMarkets.Contains(marketId))
				{
					suspendedMarkets.Add(marketId);
				}
				Utilities.CloseMarket(ref closedMarkets, marketId, ref RequestResults, Utilities.GetResultType(row.Cells), true);
				RegisterMarketEvent(marketId, MarketStatusEnum.CLOSED, false);
			}

			if(Utilities.GetProperty("EXPERIMENTAL_CODE") == "1")
			{
				row.Cells["winner"].Value = row.Cells["winner"].Value?.ToString() + "{" + result.Source.ToString() + "}";
			}

			if(!races_resultsource.ContainsKey(marketId.ToString()))
			{
				races_resultsource.Add(marketId.ToString(), 0);
			}

			races_resultsource[marketId.ToString()] = result.Source;

			return;
		}

		/// <summary>
		/// Normalises a runner name with the runner-side rules of QuickResult. The dotted-name case
		/// is still decided by the winner at index j, not by the runner name.
		/// </summary>
		private static string LooseRunnerName(CSharpAPI5.Utils.Result result, int j, string value)
		{
			if(result.Source == 1 && result.Winner[j].Contains("."))
			{
				return value;
			}
			if(result.Source == 2 || value.ToLower().Contains("trap"))
			{
				return value.Trim();
			}
			return Regex.Replace(Regex.Replace(value.Replace("'", "").Replace(".", "").ToLower(), "\\d", "").Trim(), "\\s+", " ");
		}

		/// <summary>
		/// Closes the market from the ids in quickWinners if no winners entry exists yet for it and
		/// at least one quick winner is known.
		/// </summary>
		private bool CheckQuickWinners(int marketId, DataGridViewRow row)
		{
			if(!winners.ContainsKey(marketId))
			{
				if(quickWinners.ContainsKey(marketId) && quickWinners[marketId].Count > 0
					&& AllRunners.ContainsKey(marketId))
				{
					try
					{
						// The empty entry is added before the count check, so on an early false
						// return QuickResult finds the entry already present.
						if(!winners.ContainsKey(marketId))
						{
							winners.Add(marketId, "");
						}

						List<int> win = new List<int>();
						if(races_numberofwinners[marketId.ToString()] > quickWinners[marketId].Count)
						{
							Utilities.write("\n: Not all Place Results BF Available for " + marketId.ToString(), "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
							return false;
						}

						// Only as many ids as the race has winners are used. Ids unknown to
						// AllRunners are skipped.
						win = quickWinners[marketId].GetRange(0, races_numberofwinners[marketId.ToString()]);
						foreach(int selectionId in win)
						{
							if(AllRunners.ContainsKey(marketId) && AllRunners[marketId].ContainsKey(selectionId))
							{
								winners[marketId] += " | " + AllRunners[marketId][selectionId];
							}
						}

						// Each name was prefixed with " | ", so Substring(3) drops the first
						// separator: " | A | B" becomes "A | B". The brackets in the cell set
						// quick winners apart from result-based winners.
						winners[marketId] = winners[marketId].Substring(3).Trim();
						row.Cells["winner"].Value = "[" + winners[marketId].Trim() + "]";

						string winner = row.Cells["pl"].ToolTipText;

						if(!suspendedMarkets.Contains(marketId))
						{
							suspendedMarkets.Add(marketId);
						}

						// Bet history is requested in sim only for markets that hold placed bets.
						if(placedBetsSelectionsTree != null && placedBetsSelectionsTree.ContainsKey(marketId))
						{
							GetBetHistoryInSim(marketId);
						}

						Utilities.CloseMarket(ref closedMarkets, marketId, ref RequestResults, null, false);
						RegisterMarketEvent(marketId, MarketStatusEnum.CLOSED, false);
					}
					catch(Exception ex)
					{
						// An exception here is logged, and the method still returns true below.
						Utilities.Exc(ex);
					}

					return true;
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Joins the reasons with a leading separator: two reasons R1 and R2 give ", R1, R2".
		/// </summary>
		private static string Output(List<BetReason> list)
		{
			string text = "";
			foreach(BetReason reason in list)
			{
				text = text + ", " + reason.ToString();
			}

			return text;
		}

		/// <summary>
		/// Callback for bet history. It totals profit and loss across the returned bets and groups
		/// bet indices by market for markets in placedBets, then passes the groups to CalculatePL.
		/// </summary>
		private void GetBetHistoryTask_OnGetBetHistory(GetBetHistoryResp respUK, BetBot.betfair.AU.exchange.GetBetHistoryResp respAU, int marketId, bool settledbets)
		{
			try
			{
				// The callback can arrive on a worker thread, so the call is re-run on the UI
				// thread before any grid or shared map is touched.
				if(InvokeRequired)
				{
					Invoke(new Utils.GetBetHistoryTask.OnGetBetHistoryDelegate(GetBetHistoryTask_OnGetBetHistory), respUK, respAU, marketId, settledbets);
				}
				else
				{
					Dictionary<int, List<int>> tmp = new Dictionary<int, List<int>>();
					Dictionary<int, List<int>> tmp_au = new Dictionary<int, List<int>>();
					double sumOfPL = 0d;
					// The UK response takes precedence; the AU response is read only when the UK
					// one is null.
					if(respUK != null)
					{
						if(respUK.betHistoryItems != null && respUK.betHistoryItems.Length > 0)
						{
							Bet[] bets = respUK.betHistoryItems;
							for(int i = 0; i < bets.Length; i++)
							{
								// Logs each bet to "test", starring bets whose id is in
								// placedBetsIds, followed by the bot reasons stored for that
								// market and selection.
								Utilities.write("\n"
									+ bets[i].marketId
									+ "\t" + bets[i].selectionId 
									+ "\t" + bets[i].betId + (placedBetsIds.Contains(bets[i].betId) ? "*" : "")
									+ "\t" + bets[i].profitAndLoss 
									+ "\t" + (bets[i].matches == null ? "" : bets[i].matches.Count().ToString()), "test");
								List<PlacedBotBets> reasons = BotBets.FindAll(p => p.MarketId == bets[i].marketId && p.SelectionId == bets[i].selectionId);
								if(reasons != null)
								{
									reasons.ForEach(delegate (PlacedBotBets p) { Utilities.write("\n" + p.MarketId + "\t" + p.SelectionId + "\t" + p.BetId + (placedBetsIds.Contains(p.BetId) ? "*" : "") + "\t" + Output(p.Reason), "test"); });
								}

								// With BSP on, a bet of status L in a market marked "SP?" is
								// flagged and the market is removed from placedBets. As a result,
								// that bet is not grouped for CalculatePL below.
								if(matchedBets.ContainsKey(bets[i].marketId) && matchedBets[bets[i].marketId].Contains("SP?") && placedBets.Contains(bets[i].marketId) && Utilities.GetProperty("BSP") == "1" && bets[i].betStatus == BetBot.betfair.UK.exchange.BetStatusEnum.L)
								{
									highlight_bet = Utilities.AddHighlightReason(bets[i].marketId, bets[i].selectionId, NO_BET_BSB_OUT_OF_ODDS_RANGE, highlight_bet);

									if(placedBets.Contains(bets[i].marketId))
									{
										placedBets.Remove(bets[i].marketId);
									}
								}

								// Every returned bet counts toward the sum, including bets in
								// markets not in placedBets.
								sumOfPL += bets[i].profitAndLoss;
								if(placedBets.Contains(bets[i].marketId))
								{
									if(!tmp.ContainsKey(bets[i].marketId))
									{
										List<int> t = new List<int>();
										t.Add(i);
										tmp.Add(bets[i].marketId, t);
									}
									else
									{
										// The list is mutable, so adding to it already updates the
										// dictionary; the store back is redundant but harmless.
										var tmp_to_list = tmp[bets[i].marketId];
										tmp_to_list.Add(i);
										tmp[bets[i].marketId] = tmp_to_list;
									}
								}
							}
						}
					}
					else if(respAU != null)
					{
						if(respAU.betHistoryItems != null && respAU.betHistoryItems.Length > 0)
						{
							BetBot.betfair.AU.exchange.Bet[] bets = respAU.betHistoryItems;
							for(int i = 0; i < bets.Length; i++)
							{
								sumOfPL += bets[i].profitAndLoss;
								if(placedBets.Contains(bets[i].marketId))
								{
									if(!tmp_au.ContainsKey(bets[i].marketId))
									{
										List<int> t = new List<int>();
										t.Add(i);
										tmp_au.Add(bets[i].marketId, t);
									}
									else
									{
										var tmp_to_list = tmp_au[bets[i].marketId];
										tmp_to_list.Add(i);
										tmp_au[bets[i].marketId] = tmp_to_list;
									}
								}
							}
						}
					}

					// Market id -99 together with settled bets triggers the log integrity check
					// against the summed P&L and a heartbeat on a new thread. Any failure there is
					// ignored.
					if(marketId == -99 && settledbets)
					{
						try
						{
							stri = CheckLogIntegrity(sumOfPL);
							Thread l = new Thread(SendHeartBeat);
							l.Start();
						}
						catch
						{

						}
					}

					// CalculatePL is skipped when no bet belonged to a market in placedBets. An
					// empty history array is passed as null.
					if(tmp_au.Count > 0 || tmp.Count > 0)
					{
						CalculatePL(tmp, tmp_au, null, respUK != null && respUK.betHistoryItems != null && respUK.betHistoryItems.Length > 0 ? respUK.betHistoryItems : null, respAU != null && respAU.betHistoryItems != null && respAU.betHistoryItems.Length > 0 ? respAU.betHistoryItems : null, null);
					}
				}
			}
			catch(Exception ex)
			{
				Utilities.Exc(ex);
			}
		}
		/// <summary>
		/// Writes the tennis "Match Odds" markets of the in-play response to
		/// matches&lt;yyyyMMdd&gt;.txt for the selected date, replacing any earlier file. Each
		/// market becomes one quoted, semicolon-separated line.
		/// </summary>
		private void GetInPlayMarketsTask_OnGetInPlayMarketsTask(BetBot.betfair.UK.exchange.GetInPlayMarketsResp resp)
		{
			try
			{
				if(InvokeRequired)
				{
					Invoke(new Utils.GetInPlayMarketsTask.OnGetInPlayMarketsDelegate(GetInPlayMarketsTask_OnGetInPlayMarketsTask), resp);
				}
				else
				{
					BetBot.betfair.UK.exchange.Market[] marketsUK = Utilities.ParseMarketData(resp.marketData);

					string tmp = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
					System.IO.StreamWriter sw = new System.IO.StreamWriter("matches" + tmp + ".txt", false);
					foreach(BetBot.betfair.UK.exchange.Market m in marketsUK)
					{
						if(m.name == "Match Odds")
						{
							if(m.eventHierarchy[0] == Int32.Parse(Settings1.Default.Properties["EVENT_TYPE_ID_TENNIS"].DefaultValue.ToString()))
							{
								string t = "";
								if(m.eventHierarchy[0] == Int32.Parse(Settings1.Default.Properties["EVENT_TYPE_ID_TENNIS"].DefaultValue.ToString()))
								{
									t = "T";
								}
								// m has already been dereferenced at this point, so the region is
								// always "UK". Likewise t is always "T" inside the tennis check.
								string region = (m != null ? "UK" : "AUS");
								// The debug line logs the raw market time, while the file line
								// gets the time converted by ToBST.
								Utilities.write("\n" + Now().ToString("HH:mm:ss") + ": racesfile " + String.Format("\"{0}\";\"{1}\";\"{2}\";\"{3}\";\"{4}\";\"{5}\"\n", m.marketId, m.menuPath, m.marketTime.ToString(culture_GB), " ", t, region), "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
								sw.Write(String.Format("\"{0}\";\"{1}\";\"{2}\";\"{3}\";\"{4}\";\"{5}\"\n", m.marketId, m.menuPath, Utilities.ToBST(m.marketTime).ToString(culture_GB), " ", t, region));
							}
						}
					}
					sw.Close();
				}
			}
			catch(Exception ex)
			{
				Utilities.Exc(ex);
			}
		}
		/// <summary>
		/// Stores the compressed traded-volume string for the market, taking the UK response before
		/// the AU one. Null responses or a null volume leave any earlier value in place.
		/// </summary>
		private void GetMarketTradedVolumeCompressed_OnGetMarketTradedVolumeCompressed(BetBot.betfair.UK.exchange.GetMarketTradedVolumeCompressedResp resp, BetBot.betfair.AU.exchange.GetMarketTradedVolumeCompressedResp respAU, int marketId)
		{
			if(resp == null && respAU == null)
			{
				return;
			}

			string traded = "";
			try
			{
				traded = resp != null ? resp.tradedVolume : respAU.tradedVolume;
				if(traded == null)
				{
					return;
				}

				tradedinfo[marketId] = traded;
			}
			catch(Exception ex)
			{
				Utilities.Exc(ex);
			}
		}
		/// <summary>
		/// Derives quick winners from the stored traded volume. It reads the amount each runner
		/// traded at exactly the cutoff price from QUICK_RESULTS_CUTOFF_BF.
		/// </summary>
		public void GetQuickResult(int marketId)
		{
			try
			{
				string mtype = rowsmap[marketId].Cells["marketName"].Value.ToString();
				string l = "";
				// Without stored volume, l stays empty, no runner is read, and the quickWinners
				// list is only cleared.
				if(tradedinfo.ContainsKey(marketId))
				{
					l = tradedinfo[marketId];
				}

				double cutoff = double.Parse(Settings1.Default.QUICK_RESULTS_CUTOFF_BF.ToString(), culture_GB);
				List<KeyValuePair<int, double>> p = new List<KeyValuePair<int, double>>();
				Dictionary<int, Dictionary<double, double>> data = new Dictionary<int, Dictionary<double, double>>();
				string[] marketrunnersdatastr = new string[2];
				// Runners are separated by ':' and fields by '|'. The first field starts with the
				// selection id before '~', and each further field is price~amount. For example,
				// "10~x|1.01~50:20~x|1.01~200" gives runner 10 an amount of 50 and runner 20 an
				// amount of 200 at 1.01.
				marketrunnersdatastr = l.Split(':');
				foreach(var item in marketrunnersdatastr)
				{
					if(item.Trim() == "")
					{
						continue;
					}

					string[] items = item.Split('|');
					int selectionid = 0;
					if(items.Length > 0)
					{
						string[] wp = items[0].Split('~');
						selectionid = Int32.Parse(wp[0]);
						if(!data.ContainsKey(selectionid))
						{
							data.Add(selectionid, new Dictionary<double, double>());
						}

						for(int i = 1; i < items.Length; i++)
						{
							string[] hcapprice = items[i].Split('~');
							// The same price listed twice for one runner throws on Add, which the
							// catch below logs, leaving quickWinners unchanged.
							data[selectionid].Add(double.Parse(hcapprice[0], culture_GB), double.Parse(hcapprice[1], culture_GB));
						}

						// The price must equal the cutoff exactly; runners with no trade at that
						// price are ignored.
						if(data[selectionid].ContainsKey(cutoff))
						{
							// Place markets keep every runner traded at the cutoff, in string
							// order. Other markets keep only the one with the larger amount. In
							// the example above, runner 20 with 200 replaces runner 10 with 50.
							if(mtype.Contains("Place"))
							{
								p.Add(new KeyValuePair<int, double>(selectionid, data[selectionid][cutoff]));
							}
							else
							{
								if(p.Count == 0 || (p.Count == 1 && p[0].Value < data[selectionid][cutoff]))
								{
									p = new List<KeyValuePair<int, double>>();
									p.Add(new KeyValuePair<int, double>(selectionid, data[selectionid][cutoff]));
								}
							}
						}
					}
				}

				// Earlier quick winners are discarded. When nothing qualified, the list becomes
				// empty, and no entry is created if none existed.
				if(quickWinners.ContainsKey(marketId))
				{
					quickWinners[marketId] = new List<int>();
				}

				foreach(var item in p)
				{
					if(!quickWinners.ContainsKey(marketId))
					{
						quickWinners.Add(marketId, new List<int>());
					}
					quickWinners[marketId].Add(item.Key);
				}
			}
			catch(Exception ex)
			{
				Utilities.Exc(ex);
			}
		}
		#region DBP
		/// <summary>
		/// Returns the last nonzero trap digit in dbp_lastwintrap, with '_' treated as 0; "35_"
		/// gives 5. It returns false with 0 when the string holds only zeros or underscores, or
		/// when the first non-digit met from the end comes before any nonzero digit.
		/// </summary>
		private bool GetLastWinningTrap(out int sel_trap)
		{
			string tmp = dbp_lastwintrap.Replace('_', '0');
			int tmp_sel_trap;
			for(int i = tmp.Length - 1; i >= 0; i--)
			{
				if(Int32.TryParse(tmp[i].ToString(), out tmp_sel_trap))
				{
					if(tmp_sel_trap != 0)
					{
						sel_trap = tmp_sel_trap;
						return true;
					}
				}
				else
				{
					sel_trap = 0;
					return false;
				}
			}

			sel_trap = 0;
			return false;
		}
		/// <summary>
		/// Returns the runners to back under the DBP strategy named by DBP_STRATEGIES. The result
		/// is RunnerPrices from marketPrices when those are given, otherwise Selections from
		/// bq_selections. It returns null when the market's runners are unknown or nothing is
		/// picked.
		/// </summary>
		public object[] DBP_SelectRunners(int marketId, MarketPrices marketPrices, Selection[] bq_selections)
		{
			object[] sel_runners = null;
			Dictionary<int, string> runnersname = null;
			if(marketPrices != null && AllRunners.ContainsKey(marketId))
			{
				runnersname = AllRunners[marketId];
			}
			else if(AllRunners.ContainsKey(marketId))
			{
				runnersname = AllRunners[marketId];
			}
			else
			{
				return null;
			}

			if(Utilities.GetProperty("DBP_STRATEGIES") == dbp_strategy_names[(int)Strategies.LAST_TRAP_SELECTION])
			{
				int sel_trap = 0;
				if(Utilities.GetProperty("DBP_STRATEGIES") != "No strategy")
				{
					if(dbp_strategy_names.Length < 6 || Utilities.GetProperty("DBP_STRATEGIES") != dbp_strategy_names[(int)Strategies.FIRST_SELECTION_STRATEGY])
					{
						trapssequence.Text = dbp_lastwintrap;
					}
				}

				// With DBP_LASTTRAP_TWO "0", the last winning trap is used directly. Otherwise the
				// last two digits of the sequence, after underscores are removed, must be equal,
				// as in "3_3", which becomes "33". Where the highlight reason is added, sel_trap
				// still holds the trap from the check above, so a runner is still selected.
				if(dbp_lastwintrap.Length > 0 && GetLastWinningTrap(out sel_trap) == true)
				{
					if(Utilities.GetProperty("DBP_LASTTRAP_TWO") == "0")
					{
						highlight_bet = Utilities.RemoveReasons(highlight_bet, marketId, 0, NO_BET_TRAP_ZERO);
						GetLastWinningTrap(out sel_trap);
					}
					else
					{
						if(
							dbp_lastwintrap.Replace("_", "").Length > 1
							&&
							dbp_lastwintrap.Replace("_", "")[dbp_lastwintrap.Replace("_", "").Length - 1].ToString() == dbp_lastwintrap.Replace("_", "")[dbp_lastwintrap.Replace("_", "").Length - 2].ToString()
							)
						{
							highlight_bet = Utilities.RemoveReasons(highlight_bet, marketId, 0, NO_BET_TRAP_ZERO);
							GetLastWinningTrap(out sel_trap);
						}
						else
						{
							highlight_bet = Utilities.AddHighlightReason(marketId, 0, NO_BET_TRAP_ZERO, highlight_bet);
						}
					}
				}
				else
					if(placedBets.Count == 0 && Utilities.GetProperty("DBP_LASTTRAP_TWO") == "0")
				{
					highlight_bet = Utilities.RemoveReasons(highlight_bet, marketId, 0, NO_BET_TRAP_ZERO);
					Int32.TryParse(Utilities.GetProperty("DBP_FIRSTWINTRAP"), out sel_trap);
				}
				else
				{
					highlight_bet = Utilities.AddHighlightReason(marketId, 0, NO_BET_TRAP_ZERO, highlight_bet);
				}

				if(sel_trap == 0)
				{
					return null;
				}

				int[] selectionIds = new int[]
				{
						Utilities.GetSelectionByTrap(runnersname, sel_trap)
				};
				if(selectionIds.Length > 0 && selectionIds[0] != 0)
				{
					if(marketPrices != null)
					{
						RunnerPrices[] runnerprices = Utilities.GetRunnerPricesOfSelections(marketPrices, selectionIds);
						sel_runners = runnerprices;
					}
					else
					{
						Selection[] runnerprices = Utilities.BQ_GetRunnerPricesOfSelections(bq_selections, selectionIds);
						sel_runners = runnerprices;
					}
				}
			}
			else
			{
				if(Utilities.GetProperty("DBP_STRATEGIES") == dbp_strategy_names[(int)Strategies.TRAP_SEQUENCE_SELECTION])
				{
					// DBP_SEQUENCE_TRAP
					List<int[]> _s = Utilities.ParseGridValues(Utilities.GetProperty("DBP_SEQUENCE_TRAP"), 2);

					// The position in the trap sequence wraps to the first row once it passes the
					// end.
					if(_s.Count <= dbp_cur_trap_in_seq)
					{
						dbp_cur_trap_in_seq = 0;
					}

					if(_s.Count > dbp_cur_trap_in_seq)
					{
						int[] selectionIds = new int[]
						{
						Utilities.GetSelectionByTrap(runnersname, 1 + _s[dbp_cur_trap_in_seq][1])
						};
						// When the sequence trap has no runner, the market is flagged and the
						// position advanced only once per market. dbp_zero_applied keeps repeated
						// calls for the same market from skipping further ahead. sel_runners is
						// still null here.
						if(selectionIds.Length > 0 && selectionIds[0] == 0 && !placedBets.Contains(marketId) && Bot.started)
						{
							if(dbp_zero_applied != marketId)
							{
								dbp_zero_applied = marketId;
								highlight_bet = Utilities.AddHighlightReason(marketId, 0, NO_BET_TRAP_ZERO, highlight_bet);

								Utilities.write("DBP_SEQUENCE_TRAP" + "\t" + marketId.ToString() + "\t" + dbp_cur_trap_in_seq.ToString() + "\n", null);

								dbp_cur_trap_in_seq++;
							}
							return sel_runners;
						}
						dbp_zero_applied = 0;

						if(marketPrices != null)
						{
							RunnerPrices[] runnerprices = Utilities.GetRunnerPricesOfSelections(marketPrices, selectionIds);
							sel_runners = runnerprices;
						}
						else
						{
							Selection[] runnerprices = Utilities.BQ_GetRunnerPricesOfSelections(bq_selections, selectionIds);
							sel_runners = runnerprices;
						}
					}
				}
				else
					if(Utilities.GetProperty("DBP_STRATEGIES") == dbp_strategy_names[(int)Strategies.MULTIPLE_TRAP_SELECTION])
				{
					// Only the first grid row is read: each column i holding 1 selects trap i + 1.
					// At most one price entry per trap is kept.
					List<int[]> _s = Utilities.ParseGridValues(Utilities.GetProperty("DBP_MULTIPLE_TRAPS"), 8);
					List<object> _l = new List<object>();
					for(int i = 0; i < _s[0].Length; i++)
					{
						if(_s[0][i] == 1)
						{
							int[] selectionIds = new int[]
							{
								Utilities.GetSelectionByTrap(runnersname, i + 1)
							};
							if(marketPrices != null)
							{
								RunnerPrices[] runnerprices = Utilities.GetRunnerPricesOfSelections(marketPrices, selectionIds);
								if(runnerprices != null && runnerprices.Length > 0)
								{
									_l.Add(runnerprices[0]);
								}
							}
							else
							{
								Selection[] runnerprices = Utilities.BQ_GetRunnerPricesOfSelections(bq_selections, selectionIds);
								if(runnerprices != null && runnerprices.Length > 0)
								{
									_l.Add(runnerprices[0]);
								}
							}
						}
					}

					if(_l.Count > 0)
					{
						sel_runners = _l.ToArray();
					}
				}
				else
						if(Utilities.GetProperty("DBP_STRATEGIES") == dbp_strategy_names[4])
				{
					// This strategy returns prices for every runner of the market.
					int[] selectionIds = new int[runnersname.Keys.Count];
					runnersname.Keys.CopyTo(selectionIds, 0);
					if(marketPrices != null)
					{
						RunnerPrices[] runnerprices = Utilities.GetRunnerPricesOfSelections(marketPrices, selectionIds);
						sel_runners = runnerprices;
					}
					else
					{
						Selection[] runnerprices = Utilities.BQ_GetRunnerPricesOfSelections(bq_selections, selectionIds);
						sel_runners = runnerprices;
					}
				}
				else
				/* FAV1 */
				if(Utilities.GetProperty("DBP_STRATEGIES") == dbp_strategy_names[(int)Strategies.FIRST_SELECTION_STRATEGY])
				{
					int[] selectionIds = null;
					// Favourites are checked in the order returned. The first one whose price lies
					// in the lay range for the market's row type is chosen; "G" rows use the G_
					// limits, and "H" rows the others.
					int[] favourites = Utilities.GetTheFavourites(AllPrices[marketId], 0, 100, false, 0);

					foreach(int fav in favourites)
					{
						if(rowsmap2.ContainsKey(marketId) && rowsmap2[marketId].Cells[4] == "G")
						{
							if(AllPrices[marketId][fav] <= double.Parse(Settings1.Default.G_MAX_LAY_PRICE, culture_GB)
							&& AllPrices[marketId][fav] >= double.Parse(Settings1.Default.G_MIN_LAY_PRICE, culture_GB))
							{
								selectionIds = new int[] { fav };
								break;
							}
						}
						else if(rowsmap2.ContainsKey(marketId) && rowsmap2[marketId].Cells[4] == "H")
						{
							if(AllPrices[marketId][fav] <= double.Parse(Settings1.Default.MAX_LAY_PRICE, culture_GB)
									&& AllPrices[marketId][fav] >= double.Parse(Settings1.Default.MIN_LAY_PRICE, culture_GB))
							{
								selectionIds = new int[] { fav };
								break;
							}
						}
					}
					if(selectionIds != null && selectionIds.Length > 0 && marketPrices != null)
					{
						RunnerPrices[] runnerprices = Utilities.GetRunnerPricesOfSelections(marketPrices, selectionIds);
						sel_runners = runnerprices;
					}
					else
					{
						// This branch is also reached when marketPrices is given but no favourite
						// qualified. selectionIds is then still null.
						Selection[] runnerprices = Utilities.BQ_GetRunnerPricesOfSelections(bq_selections, selectionIds);
						sel_runners = runnerprices;
					}
				}
			}

			return sel_runners;
		}
		#endregion
	}
}
