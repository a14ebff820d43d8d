/*
 * Replays simulated bets from a tab-separated day log, or from the in-memory relive log, into
 * per-market text summaries and an MUBet array. It then settles those bets against recorded
 * winners and hands the profit and loss to the UI thread. It also derives commission and merges
 * per-market bet index lists into shared accumulators. These methods share static Form1 state:
 * matchedBets, selectionBets, placedBetsSelectionsTree, MUBetInSim, winners and runnersNames.
 * GetBetHistoryInSim only works on what the last ReadMatchedBetsInSim call stored in MUBetInSim.
 */
using BetBot;
using BetBot.betfair.UK.exchange;
using CSharpAPI5.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CSharpAPI5
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Only lines starting with "Place" are used, with fields read by position: market id at
		/// index 1, runner id 3, price 4, size 5, then an optional side 6 and status 7. Status
		/// defaults to matched when absent. matchedBets and selectionBets are rebuilt on each call,
		/// while placedBetsSelectionsTree is only added to.
		/// </summary>
		public static void ReadMatchedBetsInSim()
		{
			List<MUBet> list = new List<MUBet>();
			StringReader stringReader = null;
			string logText = "";
			// When the day's log file is missing, the early return leaves matchedBets,
			// selectionBets and MUBetInSim exactly as the previous call left them.
			if (!Form1.relive)
			{
				// The file key is the four-digit year, two-digit month and two-digit day joined
				// with no separators.
				string dayKey = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
				if (!File.Exists("log" + dayKey + ".txt"))
				{
					return;
				}
				StreamReader streamReader = new StreamReader("log" + dayKey + ".txt");
				logText = streamReader.ReadToEnd();
				streamReader.Close();
			}
			else
			{
				logText = Form1.rl_log;
			}
			stringReader = new StringReader(logText);
			Form1.selectionBets = new Dictionary<int, string>();
			string text2 = "";
			// The previous map is kept so that, after parsing, only markets that did not appear
			// last time get lines written back to the log.
			Dictionary<int, string> dictionary = Form1.matchedBets;
			Form1.matchedBets = new Dictionary<int, string>();
			int lastRunnerId = 0;
			int lastMarketId = 0;
			for (;;)
			{
				string text3 = stringReader.ReadLine();
				if (text3 == null)
				{
					break;
				}
				string[] array = Regex.Split(text3, "\t");
				if (array[0].Equals("Place") && array.Length > 2)
				{
					int marketId = int.Parse(array[1]);
					int runnerId = int.Parse(array[3]);
					double price = double.Parse(array[4], Form1.culture_GB);
					double size = double.Parse(array[5], Form1.culture_GB);
					string side = "";
					if (array.Length > 6)
					{
						side = array[6];
					}
					string status = "M";
					if (array.Length > 7)
					{
						status = array[7];
					}
					// With COVER not "0" and a recorded price for the runner, an unmatched bet
					// counts as matched once the price has crossed it. For example, a lay at 3.0
					// with recorded 2.5, or a back at 3.0 with recorded 3.5.
					if (status == "U" && Settings1.Default.COVER != "0" && Form1.AllMinMaxPrices.ContainsKey(marketId) && Form1.AllMinMaxPrices[marketId].ContainsKey(runnerId))
					{
						if (side == "L" && Form1.AllMinMaxPrices[marketId][runnerId] < price || side == "B" && Form1.AllMinMaxPrices[marketId][runnerId] > price)
						{
							status = "M";
						}
					}
					string runnerName = "";
					if (Form1.runnersNames.ContainsKey(runnerId))
					{
						runnerName = Form1.runnersNames[runnerId];
					}
					if (!Form1.matchedBets.ContainsKey(marketId))
					{
						Form1.matchedBets.Add(marketId, "");
					}
					// Names are joined with " | ". The Contains test is a substring check, so a
					// name contained in one already listed is not appended again.
					if (!Form1.selectionBets.ContainsKey(marketId))
					{
						Form1.selectionBets.Add(marketId, runnerName);
					}
					else if (!Form1.selectionBets[marketId].Contains(runnerName))
					{
						Form1.selectionBets[marketId] += " | " + runnerName;
					}
					string betSummary = "";
					if (Form1.matchedBets[marketId] != "")
					{
						betSummary = Form1.matchedBets[marketId] + " | ";
					}
					betSummary = betSummary + ((runnerId == lastRunnerId && marketId == lastMarketId) ? "" : ("," + (Form1.runnersNames.ContainsKey(runnerId) ? Form1.runnersNames[runnerId] : "?"))) + "|" + status + side + size.ToString("0.00", Form1.culture_GB) + "@" + price.ToString("0.00", Form1.culture_GB);
					// Only a leading comma is stripped; later runner changes keep theirs, as in
					// "... | ,B|M...".
					if (betSummary.StartsWith(","))
					{
						betSummary = betSummary.Substring(1);
					}
					Form1.matchedBets[marketId] = betSummary;
					MUBet item = new MUBet();
					item.marketId = marketId;
					item.price = price;
					item.selectionId = runnerId;
					item.size = size;
					// Every simulated bet gets betId -1.
					item.betId = -1L;
					// Any status other than "M" becomes unmatched, and any side other than "B",
					// including empty, becomes a lay.
					if (status == "M")
					{
						item.betStatus = BetStatusEnum.M;
					}
					else
					{
						item.betStatus = BetStatusEnum.U;
					}
					if (side == "B")
					{
						item.betType = BetTypeEnum.B;
					}
					else
					{
						item.betType = BetTypeEnum.L;
					}
					list.Add(item);
					lastRunnerId = runnerId;
					lastMarketId = marketId;
					if (!Form1.placedBetsSelectionsTree.ContainsKey(marketId))
					{
						Form1.placedBetsSelectionsTree.Add(marketId, new List<int>());
					}
					if (!Form1.placedBetsSelectionsTree[marketId].Contains(runnerId))
					{
						Form1.placedBetsSelectionsTree[marketId].Add(runnerId);
					}
				}
			}
			stringReader.Close();
			// Each new market adds a MatchedBets line with its summary and a Sel line with its
			// runner names and space-joined runner ids.
			foreach (KeyValuePair<int, string> keyValuePair in Form1.matchedBets)
			{
				if (!dictionary.ContainsKey(keyValuePair.Key))
				{
					string[] array2 = new string[6];
					array2[0] = text2;
					array2[1] = "MatchedBets\t";
					array2[2] = keyValuePair.Key.ToString();
					array2[3] = "\t";
					array2[4] = Form1.matchedBets[keyValuePair.Key];
					array2[5] = "\n";
					text2 = string.Concat(array2);
					string[] array3 = new string[8];
					array3[0] = text2;
					array3[1] = "Sel\t";
					array3[2] = keyValuePair.Key.ToString();
					array3[3] = "\t";
					array3[4] = Form1.selectionBets[keyValuePair.Key];
					array3[5] = "\t";
					array3[6] = Utilities.ImplodeList<int>(" ", Form1.placedBetsSelectionsTree[keyValuePair.Key]);
					array3[7] = "\n";
					text2 = string.Concat(array3);
					// Highlighted markets have their reasons recalculated, and the explanation is
					// passed to Utilities.write with a null path instead of the day log.
					if (Form1.highlight_bet.ContainsKey(keyValuePair.Key))
					{
						Form1.CalculateMarketReasons(keyValuePair.Key);
						if (Form1.market_reason_explain.ContainsKey(keyValuePair.Key))
						{
							string[] array4 = new string[5];
							array4[0] = "MarketReasons\t";
							array4[1] = keyValuePair.Key.ToString();
							array4[2] = "\t";
							array4[3] = Form1.market_reason_explain[keyValuePair.Key];
							array4[4] = "\n";
							Utilities.write(string.Concat(array4), null);
						}
					}
					if (Form1.rowsmap.ContainsKey(keyValuePair.Key))
					{
						Utilities.DoRequestResult(keyValuePair.Key, ref Form1.RequestResults, Utilities.GetResultType(Form1.rowsmap[keyValuePair.Key].Cells), false);
					}
				}
			}
			Form1.MUBetInSim = list.ToArray();
			// The new lines go to the day file named from selected_date, even when the bets came
			// from the relive log.
			if (text2 != "")
			{
				string dayKey = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
				Utilities.write(text2, "log" + dayKey + ".txt");
			}
		}

		/// <summary>
		/// Currencies other than GBP, EUR and USD show their code after a space, e.g. " AUD".
		/// </summary>
		private string ShowSymbol()
		{
			if (Form1.currency.Equals("GBP"))
			{
				return "£";
			}
			if (Form1.currency.Equals("EUR"))
			{
				return "€";
			}
			if (Form1.currency.Equals("USD"))
			{
				return "$";
			}
			return " " + Form1.currency;
		}

		/// <summary>
		/// The lookup uses only the runner's selection id. It returns null for an unknown id or
		/// when an exception is caught and logged.
		/// </summary>
		public string GetRunnerName(int marketId, RunnerPrices runner)
		{
			string result;
			try
			{
				string text = null;
				if (Form1.runnersNames.ContainsKey(runner.selectionId))
				{
					text = Form1.runnersNames[runner.selectionId];
				}
				result = text;
			}
			catch (Exception ex)
			{
				Utilities.Exc(ex);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Same lookup as GetRunnerName, keyed by a bare selection id.
		/// </summary>
		public string GetRunnerName2(int marketId, int selectionId)
		{
			string result;
			try
			{
				string text = null;
				if (Form1.runnersNames.ContainsKey(selectionId))
				{
					text = Form1.runnersNames[selectionId];
				}
				result = text;
			}
			catch (Exception ex)
			{
				Utilities.Exc(ex);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// The parsed start time is not kept, so the visible effect is that an unparsable startTime
		/// value in a marketInfo row is reported through Utilities.Exc.
		/// </summary>
		private void mainGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			try
			{
				if (this.mainGrid.Columns["marketInfo"] != null && this.mainGrid.Rows.Count > 1 && e.ColumnIndex == this.mainGrid.Columns["marketInfo"].Index)
				{
					string value = this.mainGrid.Rows[e.RowIndex].Cells["startTime"].Value.ToString();
					DateTime.Parse(value, Form1.culture_GB);
				}
			}
			catch (Exception ex)
			{
				Utilities.Exc(ex);
			}
		}

		/// <summary>
		/// A marketId of 0 means all markets. Only bets whose market has a winner entry and whose
		/// runner has a name are considered. markets maps each market id to indices into list,
		/// which later feed CalculatePL.
		/// </summary>
		private void GetBetHistoryInSim(int marketId)
		{
			try
			{
				Dictionary<int, List<int>> markets = new Dictionary<int, List<int>>();
				List<Bet> list = new List<Bet>();
				int num = 0;
				if (Form1.MUBetInSim != null)
				{
					foreach (MUBet mubet in Form1.MUBetInSim)
					{
						if ((marketId == 0 || mubet.marketId == marketId) && Form1.winners.ContainsKey(mubet.marketId) && Form1.runnersNames.ContainsKey(mubet.selectionId))
						{
							Bet bet = new Bet();
							bet.marketId = mubet.marketId;
							bet.selectionId = mubet.selectionId;
							bet.price = mubet.price;
							bet.matchedSize = mubet.size;
							bet.betId = mubet.betId;
							bet.betStatus = mubet.betStatus;
							bet.betType = mubet.betType;
							bool alreadyListed = false;
							if (markets.ContainsKey(mubet.marketId))
							{
								foreach (int index in markets[mubet.marketId])
								{
									// A bet is skipped when an earlier settled bet in its market
									// has the same selection and a betId equal to both this bet's
									// betId and its transactionId.
									if (list[index].selectionId == mubet.selectionId && list[index].betId == mubet.betId && list[index].betId == mubet.transactionId)
									{
										alreadyListed = true;
										break;
									}
								}
							}
							if (alreadyListed)
							{
								continue;
							}
							// Only matched bets are settled and listed; unmatched ones are
							// dropped.
							if (bet.betStatus == BetStatusEnum.M)
							{
								Dictionary<int, string> dictionary = Form1.winners;
								int key = mubet.marketId;
								// The winners text is cut at the first '<' and then at the first
								// '{'. The shared winners dictionary is changed in place, so later
								// calls see the shortened text.
								if (dictionary[key].IndexOf('<') > -1)
								{
									Dictionary<int, string> dictionary2 = Form1.winners;
									int key2 = mubet.marketId;
									dictionary2[key2] = dictionary2[key2].Substring(0, Form1.winners[mubet.marketId].IndexOf('<'));
								}
								Dictionary<int, string> dictionary3 = Form1.winners;
								int key3 = mubet.marketId;
								if (dictionary3[key3].IndexOf('{') > -1)
								{
									Dictionary<int, string> dictionary4 = Form1.winners;
									int key4 = mubet.marketId;
									dictionary4[key4] = dictionary4[key4].Substring(0, Form1.winners[mubet.marketId].IndexOf('{'));
								}
								// Settlement is a trimmed, case-insensitive substring match of the
								// runner name in the winner text. A lay of 10 at 4.0 earns +10 if
								// the runner did not win and loses 10×3 = 30 if it did. A back of
								// 10 at 4.0 wins 30 or loses 10.
								if (bet.betType == BetTypeEnum.L)
								{
									if (!Form1.winners[mubet.marketId].Trim().ToLower().Contains(Form1.runnersNames[mubet.selectionId].Trim().ToLower().ToString()))
									{
										bet.profitAndLoss = bet.matchedSize;
									}
									else
									{
										bet.profitAndLoss = -bet.matchedSize * (bet.price - 1.0);
									}
								}
								else if (Form1.winners[mubet.marketId].ToLower().Trim().Contains(Form1.runnersNames[mubet.selectionId].ToLower().Trim()))
								{
									bet.profitAndLoss = bet.matchedSize * (bet.price - 1.0);
								}
								else
								{
									bet.profitAndLoss = -bet.matchedSize;
								}
								list.Add(bet);
								if (!markets.ContainsKey(mubet.marketId))
								{
									List<int> value = new List<int>
									{
										num
									};
									markets.Add(bet.marketId, value);
								}
								else
								{
									List<int> list2 = markets[bet.marketId];
									list2.Add(num);
									markets[bet.marketId] = list2;
								}
								num++;
							}
						}
					}
					Bet[] bets = list.ToArray();
					// CalculatePL runs on the UI thread through BeginInvoke. For all markets the
					// index map goes first, with an empty second map; for one market it goes
					// third.
					MethodInvoker method = delegate()
					{
						if (marketId == 0)
						{
							this.CalculatePL(markets, new Dictionary<int, List<int>>(), null, bets, null, null);
							return;
						}
						this.CalculatePL(null, null, markets, null, null, bets);
					};
					base.BeginInvoke(method);
				}
			}
			catch (Exception ex)
			{
				Utilities.Exc(ex);
			}
		}

		/// <summary>
		/// A float-precision 0.05 rate, reduced by nextdiscount percent when set: a discount of 20
		/// gives 0.05 × 0.8 = 0.04.
		/// </summary>
		private static double GetUserCommission()
		{
			return 0.05000000074505806 * ((Form1.nextdiscount != null) ? (1.0 - (double)Form1.nextdiscount.Value / 100.0) : 1.0);
		}

		/// <summary>
		/// Commission applies only when betfair is true (null counts as false), INCLUDE_COMMISSION
		/// is "1" and the condition matches the current simulation setting. Otherwise the result is
		/// 0.0. A profit of 100 with no discount gives about 5.
		/// </summary>
		public static double CalcCommission(double profit, Form1.CommissionCondition cond)
		{
			bool? flag = Form1.betfair;
			bool flag2 = true;
			if (flag.GetValueOrDefault() == flag2 & flag != null && Utilities.GetProperty("INCLUDE_COMMISSION") == "1" && (cond == Form1.CommissionCondition.Always || (cond == Form1.CommissionCondition.OnlyInLive && Settings1.Default.SIMULATION_MODE != "1") || (cond == Form1.CommissionCondition.OnlyInSim && Settings1.Default.SIMULATION_MODE == "1")))
			{
				return profit * Form1.GetUserCommission();
			}
			return 0.0;
		}

		/// <summary>
		/// Both buttons end up enabled in either state; only the label text and colour change.
		/// </summary>
		internal void UpdateStatus(bool started)
		{
			if (started)
			{
				this.STATUS.Text = "Running...";
				this.STATUS.ForeColor = Color.Green;
				this.StopButton.Enabled = true;
				this.StartButton.Enabled = true;
				return;
			}
			this.STATUS.Text = "Stopped";
			this.STATUS.ForeColor = Color.Red;
			this.StopButton.Enabled = true;
			this.StartButton.Enabled = true;
		}

		/// <summary>
		/// Markets already accumulated keep their stored bets, and incoming bets for them are
		/// ignored. A new market's bets are appended to betsUKToCalculate and their indices
		/// remapped. For example, with 3 stored bets, incoming indices [0,2] become [3,4]. Both ref
		/// arguments are then replaced by the whole accumulated set.
		/// </summary>
		public void MergeMarketsUKToCalculate(ref Dictionary<int, List<int>> marketsUK, ref Bet[] betsUK)
		{
			foreach (KeyValuePair<int, List<int>> keyValuePair in marketsUK)
			{
				if (!Form1.marketsUKToCalculate.ContainsKey(keyValuePair.Key))
				{
					List<int> list = new List<int>();
					foreach (int index in keyValuePair.Value)
					{
						Form1.betsUKToCalculate.Add(betsUK[index]);
						list.Add(Form1.betsUKToCalculate.Count - 1);
					}
					Form1.marketsUKToCalculate.Add(keyValuePair.Key, list);
				}
			}
			marketsUK = new Dictionary<int, List<int>>(Form1.marketsUKToCalculate);
			betsUK = Form1.betsUKToCalculate.ToArray();
		}

		/// <summary>
		/// Same merge as MergeMarketsUKToCalculate, using the separate quick accumulators.
		/// </summary>
		public void MergeMarketsUKToCalculateQuick(ref Dictionary<int, List<int>> marketsUKQuick, ref Bet[] betsUKQuick)
		{
			foreach (KeyValuePair<int, List<int>> keyValuePair in marketsUKQuick)
			{
				if (!Form1.marketsUKToCalculateQuick.ContainsKey(keyValuePair.Key))
				{
					List<int> list = new List<int>();
					foreach (int index in keyValuePair.Value)
					{
						Form1.betsUKToCalculateQuick.Add(betsUKQuick[index]);
						list.Add(Form1.betsUKToCalculateQuick.Count - 1);
					}
					Form1.marketsUKToCalculateQuick.Add(keyValuePair.Key, list);
				}
			}
			marketsUKQuick = new Dictionary<int, List<int>>(Form1.marketsUKToCalculateQuick);
			betsUKQuick = Form1.betsUKToCalculateQuick.ToArray();
		}

		/// <summary>
		/// Same merge for AU exchange bets into the AU accumulators.
		/// </summary>
		public void MergeMarketsAUToCalculate(ref Dictionary<int, List<int>> marketsAU, ref BetBot.betfair.AU.exchange.Bet[] betsAU)
		{
			foreach (KeyValuePair<int, List<int>> keyValuePair in marketsAU)
			{
				if (!Form1.marketsAUToCalculate.ContainsKey(keyValuePair.Key))
				{
					List<int> list = new List<int>();
					foreach (int index in keyValuePair.Value)
					{
						Form1.betsAUToCalculate.Add(betsAU[index]);
						list.Add(Form1.betsAUToCalculate.Count - 1);
					}
					Form1.marketsAUToCalculate.Add(keyValuePair.Key, list);
				}
			}
			marketsAU = new Dictionary<int, List<int>>(Form1.marketsAUToCalculate);
			betsAU = Form1.betsAUToCalculate.ToArray();
		}
	}
}
