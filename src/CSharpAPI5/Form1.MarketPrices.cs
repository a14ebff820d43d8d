/*
 * Processes each market-prices update on the main grid's thread and keeps the per-market state in
 * step with it; an update is a UK or AU Betfair reply or a Betdaq market object. The handler first
 * works out the market id, status, in-running flag and active runner count, and registers the
 * event. It then branches on status: closed and suspended markets update their row, drop or keep
 * their placed-bet bookkeeping and return. Active markets refresh AllPrices, AllPrices2, NoRunners
 * and BFMarkets, then choose the selections to place and fill the row's favourite and lay cells.
 * With both exchanges in use, a Betdaq update of a paired race only stores its prices and returns,
 * while other updates compare the two exchanges' prices runner by runner. SaveMarketReasonsInFile
 * writes a market's collected no-bet reasons to the log and moves them to highlight_bet_final; the
 * handler calls it at in-play, at suspension and at closing when no "|M" bet remains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using BetBot;
using BetBot.betfair.UK.exchange;
using CSharpAPI5.Utils;

namespace CSharpAPI5;

public partial class Form1 : Form
{
	/// <summary>
	/// respUK, respAU and market are alternatives checked in that order, so a UK reply wins over an
	/// AU reply and either wins over the Betdaq market object. When toplace is true the update is
	/// ignored. Every exception goes to Utilities.Exc instead of back to the caller.
	/// </summary>
	private void GetMarketPricesTask_OnGetGetMarketPrices(GetMarketPricesCompressedResp respUK, BetBot.betfair.AU.exchange.GetMarketPricesCompressedResp respAU, GBE_Data.DataObjects.Market market, bool toplace)
	{
		try
		{
			// Invoke blocks until the re-entered call on the grid's thread has finished, and the
			// return keeps the calling thread from processing the same update a second time.
			if (mainGrid.InvokeRequired)
			{
				mainGrid.Invoke(new Utils.GetMarketPricesTask.OnGetMarketPricesDelegate(GetMarketPricesTask_OnGetGetMarketPrices), respUK, respAU, market, toplace);
				return;
			}
			if (toplace)
			{
				return;
			}
			int num = 0;
			MarketStatusEnum marketStatusEnum = MarketStatusEnum.ACTIVE;
			bool inrunning = false;
			int numActiveRunners = 0;
			MarketPrices marketPrices = null;
			// An empty update, or a Betfair reply whose marketPrices string is null, is dropped
			// before any state changes.
			if (respUK == null && respAU == null && market == null)
			{
				return;
			}
			if (respUK != null && respUK.marketPrices == null)
			{
				return;
			}
			if (respAU != null && respAU.marketPrices == null)
			{
				return;
			}
			// In relive mode a UK payload may be plain XML, recognised by its prefix, and is
			// deserialised straight into MarketPrices; every other Betfair payload goes through
			// ParseMarketPrices. For a Betdaq update num is the market's own id cast to int.
			if (relive && respUK != null && respUK.marketPrices.StartsWith("<?xml"))
			{
				StringReader input = new StringReader(respUK.marketPrices);
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(MarketPrices));
				XmlReaderSettings xmlReaderSettings = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Ignore,
					XmlResolver = null
				};
				marketPrices = (MarketPrices)xmlSerializer.Deserialize(XmlReader.Create(input, xmlReaderSettings));
				num = marketPrices.marketId;
			}
			else if (respUK != null)
			{
				marketPrices = Utils.Utilities.ParseMarketPrices(respUK.marketPrices.ToString());
				num = marketPrices.marketId;
			}
			else if (respAU != null)
			{
				marketPrices = Utils.Utilities.ParseMarketPrices(respAU.marketPrices.ToString());
				num = marketPrices.marketId;
			}
			else
			{
				num = (int)market.MarketId;
			}
			// With BOTH a Betdaq update of a paired race keeps its prices under its Betdaq id, where the
			// race's readers look for them (AllPrices_BQ[marketsMap[race]]); its withdrawal sequence and
			// the replies the race's selections grid waits for are the Betfair race's (marketsMap_rev).
			if (!betfair.HasValue && market != null && marketsMap_rev.ContainsKey(num))
			{
				int race = marketsMap_rev[num].Value;
				bool lay = Settings1.Default.BET_TYPE.ToLower() == "l";
				WithdrawalSeqNo_BQ[race] = market.WithdrawalSeqNo;
				AllPrices[num] = lay ? Utils.Utilities.BQ_GetAllLayPrices(market.Selections) : Utils.Utilities.BQ_GetAllBackPrices(market.Selections);
				AllPrices2[num] = lay ? Utils.Utilities.BQ_GetAllBackPrices(market.Selections) : Utils.Utilities.BQ_GetAllLayPrices(market.Selections);
				// The race's count of outstanding replies is decremented before the comparison, so
				// the grid is repainted exactly when it reaches 0.
				if (waitingforprices.ContainsKey(race) && --waitingforprices[race] == 0)
				{
					RePaintSelectionsGrid(race, enabled: true, pricesready: true);
				}
				return;
			}
			// Markets without a row in the main grid are not tracked, so nothing below runs for
			// them.
			if (!rowsmap.ContainsKey(num))
			{
				return;
			}
			DataGridViewRow row = rowsmap[num];
			// The selections grid is redrawn from the new prices in one case. The row's first cell
			// must still be empty and its colour must be the suspended or active colour. The
			// selections grid must also be showing this market, meaning its first row's MarketID
			// equals num.
			if (row.Cells[0].Value == null && selectionsGrid != null && selectionsGrid.Rows != null && selectionsGrid.Rows.Count > 0 && selectionsGrid.Rows[0].Cells["MarketID"].Value.ToString() == num.ToString() && (row.DefaultCellStyle.BackColor == ColorSuspended || row.DefaultCellStyle.BackColor == ColorActive))
			{
				RePaintSelectionsGrid(num);
			}
			if (respUK != null || respAU != null)
			{
				// inrunning comes from a positive delay, and numActiveRunners counts every runner
				// in the reply, whatever its state.
				marketStatusEnum = marketPrices.marketStatus;
				inrunning = marketPrices.delay > 0;
				numActiveRunners = ((marketPrices.runnerPrices != null) ? marketPrices.runnerPrices.Length : 0);
			}
			else
			{
				// Betdaq status codes map 2 to ACTIVE, 0 and 1 to CLOSED and 3 to SUSPENDED; any
				// other code keeps the ACTIVE default set above.
				switch (market.MarketStatus)
				{
				case 2:
					marketStatusEnum = MarketStatusEnum.ACTIVE;
					break;
				case 0:
					marketStatusEnum = MarketStatusEnum.CLOSED;
					break;
				case 1:
					marketStatusEnum = MarketStatusEnum.CLOSED;
					break;
				case 3:
					marketStatusEnum = MarketStatusEnum.SUSPENDED;
					break;
				}
				inrunning = market.IsCurrentlyInRunning;
				numActiveRunners = 0;
				// The key is created first so the indexer assignment below works for a market seen
				// for the first time.
				if (!WithdrawalSeqNo_BQ.ContainsKey(num))
				{
					WithdrawalSeqNo_BQ.Add(num, 0);
				}
				WithdrawalSeqNo_BQ[num] = market.WithdrawalSeqNo;
				if (market.Selections != null)
				{
					// Only selections with Status 2 count; a null Selections array leaves the
					// count at 0.
					numActiveRunners = new List<GBE_Data.DataObjects.Selection>(market.Selections).FindAll((GBE_Data.DataObjects.Selection s) => s.Status == 2).Count;
				}
			}
			// Registered before the status branches, so the status and in-running flag of every
			// tracked market are recorded even when a branch below returns early.
			RegisterMarketEvent(num, marketStatusEnum, inrunning);
			// For an in-running market with placed bets whose matched-bets text still holds "SP?",
			// the bets are fetched again when BSP is "1". The task gets 1 for a UK reply and 2 for
			// an AU one, as RequestUnsettledBetHistory does below; Betdaq updates never reach it.
			if (inrunning && matchedBets.ContainsKey(num) && matchedBets[num].Contains("SP?") && placedBets.Contains(num) && Utils.Utilities.GetProperty("BSP") == "1" && (respUK != null || respAU != null))
			{
				Utils.GetMUBetsTask getMUBetsTask = new Utils.GetMUBetsTask(num, (respUK != null) ? 1 : 2, BetStatusEnum.L);
				getMUBetsTask.PerformTask();
			}
			// A market seen active again stops counting as an unsettled suspended market.
			if (marketStatusEnum == MarketStatusEnum.ACTIVE)
			{
				if (unsettledMarketsSuspended.Contains(num))
				{
					unsettledMarketsSuspended.Remove(num);
				}
				if (!NoRunners.ContainsKey(num))
				{
					NoRunners.Add(num, numActiveRunners);
				}
				else
				{
					NoRunners[num] = numActiveRunners;
				}
				if (!AllPrices.ContainsKey(num))
				{
					AllPrices.Add(num, new TimestampedPrices());
				}
				if (!AllPrices2.ContainsKey(num))
				{
					AllPrices2.Add(num, new TimestampedPrices());
				}
				// AllPrices always holds the side named by BET_TYPE ("l" means lay prices) and
				// AllPrices2 the other side; the two-exchange comparison below relies on this
				// pairing. The empty entries added above are replaced here.
				if (Settings1.Default.BET_TYPE.ToLower() == "l")
				{
					if (respUK != null || respAU != null)
					{
						AllPrices[num] = Utils.Utilities.GetAllLayPrices(marketPrices);
						AllPrices2[num] = Utils.Utilities.GetAllBackPrices(marketPrices);
					}
					else
					{
						AllPrices[num] = Utils.Utilities.BQ_GetAllLayPrices(market.Selections);
						AllPrices2[num] = Utils.Utilities.BQ_GetAllBackPrices(market.Selections);
					}
				}
				else if (respUK != null || respAU != null)
				{
					AllPrices[num] = Utils.Utilities.GetAllBackPrices(marketPrices);
					AllPrices2[num] = Utils.Utilities.GetAllLayPrices(marketPrices);
				}
				else
				{
					AllPrices[num] = Utils.Utilities.BQ_GetAllBackPrices(market.Selections);
					AllPrices2[num] = Utils.Utilities.BQ_GetAllLayPrices(market.Selections);
				}
				if (!BFMarkets.ContainsKey(num))
				{
					BFMarkets.Add(num, new Utils.BFMarket());
				}
				// Reset to 0.0 so the loop sums into a value that is set: runners matched at 100
				// and 250 give a market total of 350. For Betdaq the market's decimal total is
				// copied, and a null total stays null.
				BFMarkets[num].TotalAmountMatched = 0.0;
				if (respUK != null || respAU != null)
				{
					RunnerPrices[] runnerPrices = marketPrices.runnerPrices;
					foreach (RunnerPrices runnerPrices2 in runnerPrices)
					{
						Utils.BFMarket bFMarket = BFMarkets[num];
						double? totalAmountMatched = bFMarket.TotalAmountMatched;
						double totalAmountMatched2 = runnerPrices2.totalAmountMatched;
						bFMarket.TotalAmountMatched = ((totalAmountMatched.HasValue ? new double?(totalAmountMatched.GetValueOrDefault() + totalAmountMatched2) : ((double?)null)));
					}
				}
				else
				{
					Utils.BFMarket bFMarket2 = BFMarkets[num];
					decimal? totalAmountMatched3 = market.TotalAmountMatched;
					bFMarket2.TotalAmountMatched = ((!totalAmountMatched3.HasValue) ? ((double?)null) : new double?((double)totalAmountMatched3.GetValueOrDefault()));
				}
				if (inrunning)
				{
					((object)row.Cells["marketInfo"] as TextAndImageCell).Image = Utils.Utilities.OutputMarketStatusWithImages(MarketStatusEnum.ACTIVE, playSounds: true).image;
					// Quick results apply only outside relive and when the DefaultValue of the
					// USE_QUICK_RESULTS setting is "1". Betfair markets fetch traded volume on a
					// background thread, while Betdaq markets go straight to
					// DecideAboutQuickWinner.
					if (!relive && Settings1.Default.Properties["USE_QUICK_RESULTS"].DefaultValue.ToString() == "1")
					{
						if (respUK != null || respAU != null)
						{
							Utils.IApiTask apiTask = new Utils.GetMarketTradedVolumeCompressed(num, (respUK != null) ? 1 : 2);
							Thread thread = new Thread(apiTask.PerformTask);
							thread.IsBackground = true;
							thread.Start();
						}
						else
						{
							DecideAboutQuickWinner(num);
						}
					}
					if (relive && !wentInPlay.Contains(num))
					{
						wentInPlay.Add(num);
					}
					string toolTipText = row.Cells["pl"].ToolTipText;
					// The market's collected no-bet reasons are written out and cleared once it is
					// in-play.
					SaveMarketReasonsInFile(num);
				}
				else if (!placedBets.Contains(num))
				{
					// A pre-race market without placed bets gets its row colour reset:
					// ColorRunnerNames when runner names are loaded, white otherwise.
					if (AllRunners.ContainsKey(num) && AllRunners[num] != null)
					{
						row.DefaultCellStyle.BackColor = ColorRunnerNames;
					}
					else
					{
						row.DefaultCellStyle.BackColor = Color.White;
					}
				}
				// GetOpeningPrices waits for these prices: the traded volume of each runner is asked
				// for (its reply keeps the opening price) and the wait ends.
				if (openPricesProcedureRunning && respUK != null && openingPrice.ContainsKey(num) && openingPrice[num] == null)
				{
					foreach (RunnerPrices runnerPrices4 in marketPrices.runnerPrices)
					{
						Utils.IApiTask apiTask2 = new Utils.GetMarketTradedVolume(num, runnerPrices4.selectionId, 1);
						Thread thread2 = new Thread(apiTask2.PerformTask);
						thread2.IsBackground = true;
						thread2.Start();
					}
					openPriceContinue = true;
				}
			}
			else if (marketStatusEnum == MarketStatusEnum.CLOSED)
			{
				((object)row.Cells["marketInfo"] as TextAndImageCell).Image = Utils.Utilities.OutputMarketStatusWithImages(MarketStatusEnum.CLOSED).image;
				// Setting openPriceContinue ends any wait for this market's opening prices, as in
				// the active branch.
				openPriceContinue = true;
				if (!suspendedMarkets.Contains(num))
				{
					suspendedMarkets.Add(num);
				}
				// closedMarkets and RequestResults are passed by reference, with the result type
				// taken from the market's row cells.
				Utils.Utilities.CloseMarket(ref closedMarkets, num, ref RequestResults, Utils.Utilities.GetResultType(rowsmap[num].Cells));
				// Bet bookkeeping is dropped only when the matched-bets text has no "|M" marker;
				// otherwise every set below keeps its entries for this market.
				if (!matchedBets.ContainsKey(num) || !matchedBets[num].Contains("|M"))
				{
					if (placedBets.Contains(num))
					{
						placedBets.Remove(num);
					}
					if (placedBetsIds.Contains(num))
					{
						placedBetsIds.Remove(num);
					}
					if (placedBetsSelectionsTree.ContainsKey(num))
					{
						// Each selection listed under this market in placedBetsSelectionsTree is
						// removed from the flat placedBetsSelections set before the tree entry
						// itself goes.
						int[] array = placedBetsSelectionsTree[num].ToArray();
						foreach (int num2 in array)
						{
							if (placedBetsSelections.Contains(num2))
							{
								placedBetsSelections.Remove(num2);
							}
						}
					}
					if (placedBetsSelectionsTree.ContainsKey(num))
					{
						placedBetsSelectionsTree.Remove(num);
					}
					if (selectionBets.ContainsKey(num))
					{
						selectionBets.Remove(num);
					}
					if (checkMarketStatus.Contains(num))
					{
						checkMarketStatus.Remove(num);
					}
					row.DefaultCellStyle.BackColor = Color.White;
					SetUnsettledBets();
					string toolTipText2 = row.Cells["pl"].ToolTipText;
					SaveMarketReasonsInFile(num);
				}
				// Simulation mode requests no unsettled bet history. Otherwise it is requested for
				// the exchange the reply came from, and a Betdaq update requests none.
				if (Settings1.Default.SIMULATION_MODE.ToString() == "1")
				{
					return;
				}
				if (respUK != null)
				{
					RequestUnsettledBetHistory(1);
				}
				else if (respAU != null)
				{
					RequestUnsettledBetHistory(2);
				}
				return;
			}
			else
			{
				if (marketStatusEnum != MarketStatusEnum.SUSPENDED)
				{
					return;
				}
				((object)row.Cells["marketInfo"] as TextAndImageCell).Image = Utils.Utilities.OutputMarketStatusWithImages(MarketStatusEnum.SUSPENDED).image;
				// In relive mode a market that went in-play and then suspends is treated as
				// finished and added once to both suspendedMarkets and closedMarkets.
				if (relive && wentInPlay.Contains(num) && !suspendedMarkets.Contains(num))
				{
					suspendedMarkets.Add(num);
					if (!closedMarkets.Contains(num))
					{
						closedMarkets.Add(num);
					}
				}
				// With none of the "|M", "|U" or "SP?" markers in the market's bet text, the lay
				// and favourite cells are emptied and the placed-bet bookkeeping is dropped. This
				// matches the closed branch except that checkMarketStatus is left untouched.
				if (!matchedBets.ContainsKey(num) || (!matchedBets[num].Contains("|M") && !matchedBets[num].Contains("|U") && !matchedBets[num].Contains("SP?")))
				{
					row.Cells["lay"].Value = "";
					row.Cells["favourite"].Value = "";
					if (dbp && !suspendedMarkets.Contains(num))
					{
						suspendedMarkets.Add(num);
					}
					openPriceContinue = true;
					if (placedBets.Contains(num))
					{
						placedBets.Remove(num);
					}
					if (placedBetsIds.Contains(num))
					{
						placedBetsIds.Remove(num);
					}
					if (placedBetsSelectionsTree.ContainsKey(num))
					{
						int[] array = placedBetsSelectionsTree[num].ToArray();
						foreach (int num3 in array)
						{
							if (placedBetsSelections.Contains(num3))
							{
								placedBetsSelections.Remove(num3);
							}
						}
					}
					if (placedBetsSelectionsTree.ContainsKey(num))
					{
						placedBetsSelectionsTree.Remove(num);
					}
					if (selectionBets.ContainsKey(num))
					{
						selectionBets.Remove(num);
					}
				}
				else if (matchedBets.ContainsKey(num) && matchedBets[num].Contains("SP?") && !suspendedMarkets.Contains(num))
				{
					suspendedMarkets.Add(num);
				}
				// The quick result is computed for Betfair replies outside relive that have an
				// entry in tradedinfo. If quickWinners then holds this market,
				// GetResultsTask_OnGetResults is queued with an empty results array via
				// BeginInvoke, so it runs after this handler returns.
				if (!relive && (respUK != null || respAU != null) && Settings1.Default.Properties["USE_QUICK_RESULTS"].DefaultValue.ToString() == "1" && tradedinfo.ContainsKey(num))
				{
					GetQuickResult(num);
					Utils.Result[] results;
					if (quickWinners.Count > 0 && quickWinners.ContainsKey(num))
					{
						results = new List<Utils.Result>().ToArray();
						MethodInvoker method = delegate
						{
							GetResultsTask_OnGetResults(results);
						};
						BeginInvoke(method);
					}
				}
				string toolTipText3 = row.Cells["pl"].ToolTipText;
				SaveMarketReasonsInFile(num);
				// A suspended Betfair market with placed bets and either no wallet_pl entry or one
				// listed in wallet_plQuick is recorded once as unsettled. The place dates are then
				// reloaded and FirstUnsettledBet recomputed.
				if (placedBets.Contains(num) && (!wallet_pl.ContainsKey(num) || wallet_plQuick.Contains(num)) && !unsettledMarketsSuspended.Contains(num) && (respUK != null || respAU != null))
				{
					if (!unsettledMarketsSuspended.Contains(num))
					{
						unsettledMarketsSuspended.Add(num);
					}
					Utils.Utilities.GetAllUnsettledPlaceDates();
					FirstUnsettledBet = FindFirstUnsettledMarket();
				}
				return;
			}
			// Every non-active status has returned above, so the market is active from here on.
			// Selections are chosen only for rows whose first cell holds a value.
			if (row.Cells.Count > 0 && row.Cells[0].Value != null && LoginTask.username != "xxx1xxx")
			{
				RunnerPrices[] array2 = null;
				GBE_Data.DataObjects.Selection[] array3 = null;
				// Without DBP, or with the DBP strategy set to the NO_STRATEGY name, selections
				// are the favourites picked from AllPrices by WHICH_FAV and MULTIPLE_SELECTIONS.
				// INCLUDE_FIRST_FAV is read only in relive mode and is 0 otherwise.
				if (!dbp || Utils.Utilities.GetProperty("DBP_STRATEGIES") == dbp_strategy_names[(int)Strategies.NO_STRATEGY])
				{
					if (respUK != null || respAU != null)
					{
						array2 = Utils.Utilities.GetRunnerPricesOfSelections(marketPrices, Utils.Utilities.GetTheFavourites(AllPrices[num], int.Parse(Settings1.Default.WHICH_FAV.ToString()), int.Parse(Settings1.Default.Properties["MULTIPLE_SELECTIONS"].DefaultValue.ToString()), exclude_first_fav: false, relive ? int.Parse(Utils.Utilities.GetProperty("INCLUDE_FIRST_FAV")) : 0));
					}
					else
					{
						array3 = Utils.Utilities.BQ_GetRunnerPricesOfSelections(sels: market.Selections, which_fav: Utils.Utilities.GetTheFavourites(AllPrices[num], int.Parse(Settings1.Default.WHICH_FAV.ToString()), int.Parse(Settings1.Default.Properties["MULTIPLE_SELECTIONS"].DefaultValue.ToString()), exclude_first_fav: false, relive ? int.Parse(Utils.Utilities.GetProperty("INCLUDE_FIRST_FAV")) : 0));
					}
				}
				else
				{
					// DBP_SelectRunners returns plain objects, cast back to RunnerPrices for a
					// Betfair reply and to Selection for Betdaq. A null or empty result leaves
					// both arrays null, which leads to the empty-prices reason below.
					object[] array4 = DBP_SelectRunners(num, (respUK != null || respAU != null) ? marketPrices : null, (market != null) ? market.Selections : null);
					if (array4 != null && array4.Length != 0)
					{
						if (respUK != null || respAU != null)
						{
							array2 = Array.ConvertAll(array4, (object obj) => (RunnerPrices)obj);
						}
						else
						{
							array3 = Array.ConvertAll(array4, (object obj) => (GBE_Data.DataObjects.Selection)obj);
						}
					}
				}
				if (respUK != null || respAU != null)
				{
					if (array2 != null && array2.Length != 0)
					{
						// The existing list is cleared rather than replaced, so it holds only this
						// update's selections.
						if (!selectionsToPlace.ContainsKey(num))
						{
							selectionsToPlace.Add(num, new List<int>());
						}
						else
						{
							selectionsToPlace[num].Clear();
						}
						RunnerPrices[] array5 = array2;
						foreach (RunnerPrices runnerPrices3 in array5)
						{
							// A runner qualifies only with at least one best lay price, and
							// duplicates are skipped. The selections grid is redrawn for each
							// qualifying runner while it shows this market.
							if (runnerPrices3 != null && runnerPrices3.bestPricesToLay != null && runnerPrices3.bestPricesToLay.Length != 0)
							{
								if (!selectionsToPlace[num].Contains(runnerPrices3.selectionId))
								{
									selectionsToPlace[num].Add(runnerPrices3.selectionId);
								}
								if (selectionsGrid != null && selectionsGrid.Rows != null && selectionsGrid.Rows.Count > 0 && selectionsGrid.Rows[0].Cells["MarketID"].Value.ToString() == num.ToString())
								{
									RePaintSelectionsGrid(num, enabled: true, pricesready: true);
								}
							}
						}
						// The market-level entry (selection 0) of NO_BET_EMPTY_PRICES is cleared
						// once any selection was chosen. It is added when none was, the market is
						// pre-race and TimeToPlaceOnMarket allows placing.
						highlight_bet = Utils.Utilities.RemoveReasons(highlight_bet, num, 0, NO_BET_EMPTY_PRICES);
					}
					else if (!inrunning && TimeToPlaceOnMarket(num))
					{
						highlight_bet = Utils.Utilities.AddHighlightReason(num, 0, NO_BET_EMPTY_PRICES, highlight_bet);
					}
				}
				else if (array3 != null && array3.Length != 0)
				{
					if (!selectionsToPlace.ContainsKey(num))
					{
						selectionsToPlace.Add(num, new List<int>());
					}
					else
					{
						selectionsToPlace[num].Clear();
					}
					foreach (GBE_Data.DataObjects.Selection selection in array3)
					{
						// Betdaq selections qualify only with at least one PricesAgainst entry;
						// the rest matches the Betfair branch above.
						if (selection != null && selection.PricesAgainst != null && selection.PricesAgainst.Length != 0)
						{
							if (!selectionsToPlace[num].Contains((int)selection.Id))
							{
								selectionsToPlace[num].Add((int)selection.Id);
							}
							if (selectionsGrid != null && selectionsGrid.Rows != null && selectionsGrid.Rows.Count > 0 && selectionsGrid.Rows[0].Cells["MarketID"].Value.ToString() == num.ToString())
							{
								RePaintSelectionsGrid(num, enabled: true, pricesready: true);
							}
						}
					}
					highlight_bet = Utils.Utilities.RemoveReasons(highlight_bet, num, 0, NO_BET_EMPTY_PRICES);
				}
				else if (!inrunning && TimeToPlaceOnMarket(num))
				{
					highlight_bet = Utils.Utilities.AddHighlightReason(num, 0, NO_BET_EMPTY_PRICES, highlight_bet);
				}
			}
			else if (row.Cells.Count > 0 && row.Cells[0].Value == null && waitingforprices.ContainsKey(num))
			{
				Dictionary<int, short> dictionary = waitingforprices;
				int key;
				int key2 = (key = num);
				short num4 = dictionary[key];
				dictionary[key2] = (short)(num4 - 1);
				if (waitingforprices[num] == 0)
				{
					RePaintSelectionsGrid(num, enabled: true, pricesready: true);
				}
			}
			// Without a betfair value both exchanges are in use, and each runner's prices here are
			// compared with its Betdaq counterpart found through marketsMap and selectionsMap.
			// Given the AllPrices pairing above, dictionary2 holds this market's lay prices and
			// dictionary3 its back prices.
			if (!betfair.HasValue)
			{
				int num5 = 0;
				string text = "";
				string text2 = "";
				if (marketsMap.ContainsKey(num) && AllRunners.ContainsKey(num) && WithdrawalSeqNo_BQ.ContainsKey(num) && AllPrices_BQ.ContainsKey((int)marketsMap[num]) && AllPrices2_BQ.ContainsKey((int)marketsMap[num]) && AllPrices.ContainsKey(num) && AllPrices2.ContainsKey(num))
				{
					Dictionary<int, double> dictionary2 = ((Settings1.Default.BET_TYPE.ToLower() == "l") ? AllPrices[num] : AllPrices2[num]);
					Dictionary<int, double> dictionary3 = ((Settings1.Default.BET_TYPE.ToLower() == "l") ? AllPrices2[num] : AllPrices[num]);
					Dictionary<int, double> dictionary4 = ((Settings1.Default.BET_TYPE.ToLower() == "l") ? AllPrices_BQ[(int)marketsMap[num]] : AllPrices2_BQ[(int)marketsMap[num]]);
					Dictionary<int, double> dictionary5 = ((Settings1.Default.BET_TYPE.ToLower() == "l") ? AllPrices2_BQ[(int)marketsMap[num]] : AllPrices_BQ[(int)marketsMap[num]]);
					foreach (KeyValuePair<int, string> allRunner in AllRunners[num])
					{
						int key3 = allRunner.Key;
						// With m = selectionsMap[key3], a runner is listed only when all four
						// prices exist and either dictionary2[key3] < dictionary5[m] or
						// dictionary4[m] < dictionary3[key3]. For example, 3.0 against 3.2 lists
						// it.
						if (!selectionsMap.ContainsKey(key3) || !dictionary2.ContainsKey(key3) || !dictionary3.ContainsKey(key3) || !dictionary4.ContainsKey((int)selectionsMap[key3]) || !dictionary5.ContainsKey((int)selectionsMap[key3]) || (dictionary2[key3] >= dictionary5[(int)selectionsMap[key3]] && dictionary4[(int)selectionsMap[key3]] >= dictionary3[key3]))
						{
							continue;
						}
						if (num5 > 0)
						{
							text += " | ";
						}
						// Each entry is name[d2|d5][d4|d3] followed by a running index, so the
						// first entry ends in "0" and later ones are joined with " | ".
						text = text + allRunner.Value + "[" + dictionary2[key3].ToString("0.00", culture_GB) + "|" + dictionary5[(int)selectionsMap[key3]].ToString("0.00", culture_GB) + "][" + dictionary4[(int)selectionsMap[key3]].ToString("0.00", culture_GB) + "|" + dictionary3[key3].ToString("0.00", culture_GB) + "]" + num5++;
						row.Cells["favourite"].Value = text;
						RePaintSelectionsGrid(num, enabled: true, pricesready: true, key3);
					}
					// Set again after the loop so the cell is emptied when no runner qualified.
					row.Cells["favourite"].Value = text;
				}
			}
			else if (!placedBets.Contains(num) && selectionsToPlace.ContainsKey(num) && TimeToPlaceOnMarket(num))
			{
				int num6 = 0;
				string text3 = "";
				string text4 = "";
				bool flag = false;
				foreach (int item in selectionsToPlace[num])
				{
					// A selection without a price gets its own NO_BET_EMPTY_PRICES reason before
					// the race. A selection with a price clears that reason and marks the market
					// as having prices.
					if (!AllPrices.ContainsKey(num) || !AllPrices[num].ContainsKey(item))
					{
						if (!inrunning)
						{
							highlight_bet = Utils.Utilities.AddHighlightReason(num, item, NO_BET_EMPTY_PRICES, highlight_bet);
						}
						continue;
					}
					highlight_bet = Utils.Utilities.RemoveReasons(highlight_bet, num, item, NO_BET_EMPTY_PRICES);
					double num7 = AllPrices[num][item];
					flag = true;
					// Names and prices are appended together, only for runners whose name is
					// known, so both cells stay aligned entry by entry.
					if (AllRunners.ContainsKey(num) && AllRunners[num].ContainsKey(item))
					{
						string text5 = AllRunners[num][item];
						if (num6 > 0)
						{
							text3 += " | ";
						}
						text3 += text5;
						if (num6 > 0)
						{
							text4 += " | ";
						}
						text4 += num7.ToString("0.00", culture_GB);
						num6++;
					}
				}
				if (flag)
				{
					highlight_bet = Utils.Utilities.RemoveReasons(highlight_bet, num, 0, NO_BET_EMPTY_PRICES);
				}
				else if (selectionsToPlace.ContainsKey(num) && selectionsToPlace[num].Count > 0 && !inrunning)
				{
					highlight_bet = Utils.Utilities.AddHighlightReason(num, 0, NO_BET_EMPTY_PRICES, highlight_bet);
				}
				row.Cells["favourite"].Value = text3;
				row.Cells["lay"].Value = text4;
				string toolTipText4 = row.Cells["pl"].ToolTipText;
			}
			else
			{
				// A market with placed bets keeps its cells as they are; any other market has them
				// emptied.
				if (placedBets.Contains(num))
				{
					return;
				}
				row.Cells["favourite"].Value = "";
				row.Cells["lay"].Value = "";
				// The market-level reasons sit under key 0. When the first of them has a Type
				// below 20 or from 30 up, the pl cell is cleared and a #90 line goes to the weekly
				// debug file. All the market's reasons are then dropped.
				if (highlight_bet.ContainsKey(num) && highlight_bet[num].Count > 0 && highlight_bet[num][0].Count > 0 && (highlight_bet[num][0][0].Type < 20 || highlight_bet[num][0][0].Type >= 30))
				{
					row.Cells["pl"].Value = null;
					CSharpAPI5.Utils.Utilities.writeT("\n#90: " + num + "\n", "debug_" + CSharpAPI5.Utils.Utilities.GetWeekNumber(Now()) + ".txt");
					highlight_bet.Remove(num);
				}
			}
		}
		catch (Exception ex)
		{
			Utils.Utilities.Exc(ex);
		}
	}

	/// <summary>
	/// Does nothing unless highlight_bet has an entry for the market, and removes that entry at the
	/// end, so a second call for the same market writes nothing. For a market without placed bets,
	/// one NO_BET line per selection key is written, each reason formatted as Type#HH:mm:ss with
	/// the time left empty when absent.
	/// </summary>
	private void SaveMarketReasonsInFile(int marketId)
	{
		if (highlight_bet.ContainsKey(marketId))
		{
			if (!placedBets.Contains(marketId))
			{
				List<string> s = new List<string>();
				foreach (KeyValuePair<int, List<Utils.Reason>> item2 in highlight_bet[marketId])
				{
					item2.Value.ForEach(delegate(Utils.Reason item)
					{
						s.Add(item.Type + "#" + ((!item.Time.HasValue) ? "" : item.Time.Value.ToString("HH:mm:ss", culture_GB)));
					});
					Utils.Utilities.write("NO_BET\t" + marketId + "\t" + item2.Key + "\t" + string.Join(",", s.ToArray()) + "\n");
				}
			}
			// The market's explanation is computed here and written only outside relive.
			CalculateMarketReasons(marketId);
			if (market_reason_explain.ContainsKey(marketId) && !relive)
			{
				Utils.Utilities.write("\nMarketReasons\t" + marketId + "\t" + market_reason_explain[marketId] + "\n");
			}
			// The reasons are kept in highlight_bet_final before the working entry is removed
			// below.
			if (!highlight_bet_final.ContainsKey(marketId))
			{
				highlight_bet_final.Add(marketId, highlight_bet[marketId]);
			}
			else
			{
				highlight_bet_final[marketId] = highlight_bet[marketId];
			}
			Utils.Utilities.writeT("\n#89: " + marketId + "\n", "debug_" + Utils.Utilities.GetWeekNumber(Now()) + ".txt");
			highlight_bet.Remove(marketId);
		}
	}
}
