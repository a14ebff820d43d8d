/*
 * Extends the main form with grid formatting, tooltips, a few menu handlers and a polled
 * server-status indicator. mainGrid_reformat_times rewrites each market row's date text in local
 * time and reports progress either on a splash window or on the status strip.
 * mainGrid_CellToolTipTextNeeded builds tooltips on demand from per-market dictionaries such as
 * status history, winners, matched bets and highlight reasons, and it also writes cell values
 * along the way. UpdateServerStatus runs on a timer thread, so it marshals icon updates to the UI
 * thread with Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using BetBot;
using BetBot.betfair.UK.exchange;
using CommonGenius.Collections;
using CSharpAPI5.Utils;

namespace CSharpAPI5
{
	public partial class Form1 : Form
	{
		public void mainGrid_reformat_times()
		{
			try
			{
				// Refreshes the clock first; passing null sender and args works only because the
				// handler is called directly here.
				OnTimerClock(null, null);
				Image image = Utilities.OutputMarketStatusWithImages(MarketStatusEnum.INACTIVE, false).image;
				int num = mainGrid.Rows.Count;
				int num2 = 0;
				// Grids with 10 or fewer rows are left unformatted.
				if (num > 10)
				{
					foreach (DataGridViewRow row in (IEnumerable)mainGrid.Rows)
					{
						// startTime must hold at least a date and a time token, and marketInfo at
						// least four tokens, or the indexing below throws and the catch logs it.
						string[] array = row.Cells["startTime"].Value.ToString().Split(' ');
						string[] array2 = row.Cells["marketInfo"].Value.ToString().Split(' ');
						DateTime gmt0Time = DateTime.Parse(array[0] + " " + array[1], culture_GB);
						DateTime localTime = Utilities.GetLocalTime(gmt0Time, new TimeSpan(0L));
						array2[0] = localTime.Day.ToString();
						array2[1] = localTime.ToString("MMMM", culture_GB);
						array2[2] = localTime.ToString("HH:mm");
						array2[3] = "";
						// The cell is replaced with a TextAndImageCell so that an image can be
						// attached next to the text.
						row.Cells["marketInfo"] = new TextAndImageCell();
						row.Cells["marketInfo"].Value = string.Join(" ", array2);
						((TextAndImageCell)row.Cells["marketInfo"]).Image = image;
						if (row.Cells["eventtype"].Value.ToString() == "G")
						{
							row.Cells["marketInfo"].Style.ForeColor = Color.Brown;
						}
						// Sleeping and pumping messages per row keeps the window responsive during
						// a long pass over the grid.
						Thread.Sleep(1);
						Application.DoEvents();
						if (sp != null && sp.IsHandleCreated && sp.Visible)
						{
							// The counter is advanced inside the UI-thread delegate, and the
							// percentage uses the value before the increment; with 20 rows and a
							// counter of 5 this shows "25%".
							sp.progress_textedit.BeginInvoke(new MethodInvoker(delegate
							{
								TextBox textBox = sp.progress_textedit;
								string text = "Processing markets ";
								int num5 = num2;
								num2 = num5 + 1;
								num5 = num5 * 100 / num;
								textBox.Text = text + num5.ToString("0") + "%";
							}));
						}
						else if (statusStrip1.IsHandleCreated)
						{
							// When no splash window is visible, the same progress goes to the
							// status strip label.
							statusStrip1.BeginInvoke(new MethodInvoker(delegate
							{
								ToolStripStatusLabel toolStripStatusLabel = loadingLabel;
								string text = "Processing markets ";
								int num5 = num2;
								num2 = num5 + 1;
								num5 = num5 * 100 / num;
								toolStripStatusLabel.Text = text + num5.ToString("0") + "% Please wait...";
							}));
						}
					}
				}
			}
			catch (Exception ex)
			{
				Utilities.Exc(ex);
			}
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Tab 1 loads the selections grid and tab 0 reloads strategies; other tabs do nothing
			// here.
			if (tabControl1.SelectedIndex == 1)
			{
				InitSelectionsGrid();
			}
			else if (tabControl1.SelectedIndex == 0)
			{
				Load_DBP_Strategies();
			}
		}

		private void dbp_sequencetrap_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Column 0 holds a 1-based sequence number matching the row position, and any edit
			// enables Apply.
			dbp_sequencetrap.Rows[e.RowIndex].Cells[0].Value = e.RowIndex + 1;
			dbp_apply.Enabled = true;
		}

		private void dbp_sequencetrap_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			// After a removal, every row but the last is renumbered from 1.
			for (int i = 0; i < ((DataGridView)sender).Rows.Count - 1; i++)
			{
				((DataGridView)sender).Rows[i].Cells[0].Value = i + 1;
			}
			dbp_apply.Enabled = true;
		}

		private string MarketStatusToString(MarketStatusEnum status)
		{
			// ACTIVE is shown as IN_RUNNING, and all other statuses use their enum name.
			if (status == MarketStatusEnum.ACTIVE)
			{
				return "IN_RUNNING";
			}
			return status.ToString();
		}

		private void mainGrid_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
		{
			try
			{
				// The flag and the unsubscription keep this handler from re-entering while it
				// changes cells below; the finally block restores both.
				if (creatingtooltip)
				{
					return;
				}
				creatingtooltip = true;
				mainGrid.CellToolTipTextNeeded -= mainGrid_CellToolTipTextNeeded;
				// Columns 1 and 4 show the market's status history, one line per entry with its
				// local time and status.
				if (e.ColumnIndex == 4 || e.ColumnIndex == 1)
				{
					if (e.RowIndex >= 0)
					{
						int num = int.Parse(mainGrid.Rows[e.RowIndex].Cells["marketId"].Value.ToString());
						if (marketEvents.ContainsKey(num))
						{
							string text = "";
							foreach (KeyValuePair<DateTime, MarketStatusEnum> item in marketEvents[num])
							{
								text = text + "\t" + Utilities.GetLocalTime(item.Key, new TimeSpan(0L)).ToString("HH:mm:ss", culture_GB) + "\t" + MarketStatusToString(item.Value) + "\t\n";
							}
							e.ToolTipText = text;
						}
					}
				}
				else if (e.ColumnIndex == 9)
				{
					// Column 9 shows the number of winners, the winner names one per line, and the
					// result source when each is known.
					if (e.RowIndex >= 0)
					{
						string text2 = mainGrid.Rows[e.RowIndex].Cells["marketId"].Value.ToString();
						string text3 = "";
						if (races_numberofwinners.ContainsKey(text2))
						{
							text3 = text3 + "# of Winners:\t" + races_numberofwinners[text2];
						}
						DataGridViewRow dataGridViewRow = (sender as DataGridView).Rows[e.RowIndex];
						if (dataGridViewRow.Cells["winner"].Value != null)
						{
							text3 = text3 + "\n\nWinners:\n\t" + dataGridViewRow.Cells["winner"].Value.ToString().Replace(" | ", "\n\t");
						}
						if (races_resultsource.ContainsKey(text2.ToString()))
						{
							text3 = text3 + "\n\nSource:\t\t" + Result.SourcesName[races_resultsource[text2]];
						}
						e.ToolTipText = text3;
					}
				}
				else if (e.ColumnIndex == 9 || e.ColumnIndex == 10 || e.ColumnIndex == 11)
				{
					if (e.RowIndex >= 0)
					{
						int num2 = int.Parse(mainGrid.Rows[e.RowIndex].Cells["marketId"].Value.ToString());
						DataGridViewRow dataGridViewRow2 = (sender as DataGridView).Rows[e.RowIndex];
						// Reasons are recalculated before being read, so the text reflects current
						// data.
						CalculateMarketReasons(num2);
						string text4 = "";
						string text5 = "";
						if (matchedBets != null && matchedBets.ContainsKey(num2))
						{
							text4 += matchedBets[num2];
						}
						if (market_reason_explain_final.ContainsKey(num2))
						{
							// Final reasons take precedence over provisional ones, and a leading
							// comma puts them on a new line after the bet text.
							text5 = text5 + "," + Utilities.ReplaceReasonsWithLocalTime(market_reason_explain_final[num2]);
						}
						else if (market_reason_explain.ContainsKey(num2))
						{
							text5 = text5 + "," + Utilities.ReplaceReasonsWithLocalTime(market_reason_explain[num2]);
						}
						if (matchedBets != null && matchedBets.ContainsKey(num2) && (dataGridViewRow2.Cells["lay"].Value == null || (dataGridViewRow2.Cells["lay"].Value != null && dataGridViewRow2.Cells["lay"].Value.ToString().Trim() != text4.Trim())))
						{
							dataGridViewRow2.Cells["lay"].Value = text4;
							// Formatting maps "#" to a tab, "|" to a new indented line and "," to
							// a new line; "A#2|B#3" plus ",r" becomes "A\t2", "\tB\t3", "r" on
							// three lines.
							dataGridViewRow2.Cells["lay"].ToolTipText = (text4 + text5).Replace("#", "\t").Replace("|", "\n\t").Replace(",", "\n");
						}
						else if ((market_reason_explain.ContainsKey(num2) || market_reason_explain_final.ContainsKey(num2) || (matchedBets != null && matchedBets.ContainsKey(num2))) && (dataGridViewRow2.Cells["lay"].ToolTipText == null || (dataGridViewRow2.Cells["lay"].ToolTipText != null && dataGridViewRow2.Cells["lay"].ToolTipText.ToString().Trim() != (text4 + text5).Replace("#", "\t").Replace("|", "\n\t").Replace(",", "\n"))))
						{
							dataGridViewRow2.Cells["lay"].ToolTipText = (text4 + text5).Replace("#", "\t").Replace("|", "\n\t").Replace(",", "\n");
						}
						if (selectionBets != null && selectionBets.ContainsKey(num2) && dataGridViewRow2.Cells["favourite"].Value != null && dataGridViewRow2.Cells["favourite"].Value.ToString().Trim() != selectionBets[num2].Trim())
						{
							dataGridViewRow2.Cells["favourite"].Value = selectionBets[num2];
						}
						// A highlight is drawn only for markets without a placed bet, and final
						// reasons count only while the pl cell has no image yet.
						if (((highlight_bet.ContainsKey(num2) && highlight_bet[num2].Count > 0) || (highlight_bet_final.ContainsKey(num2) && highlight_bet_final[num2].Count > 0 && ((TextAndImageCell)dataGridViewRow2.Cells["pl"]).Image == null)) && !placedBets.Contains(num2))
						{
							List<Reason> list;
							if (highlight_bet_final.ContainsKey(num2))
							{
								// Once final reasons exist, the provisional entry is dropped.
								highlight_bet.Remove(num2);
								list = Utilities.GetUniqueReasonsInMarket(highlight_bet_final[num2]);
							}
							else
							{
								list = Utilities.GetUniqueReasonsInMarket(highlight_bet[num2]);
							}
							plcell result = default(plcell);
							string rkey = "";
							list.ForEach(delegate (Reason ii)
							{
								rkey = rkey + ii.Type + ",";
							});
							// Removes the trailing comma, so reason types X and Y give the cache
							// key "X,Y".
							rkey = rkey.Remove(rkey.Length - 1, 1);
							if (cached_plcell.ContainsKey(rkey))
							{
								result = cached_plcell[rkey];
							}
							else
							{
								result = Utilities.OutputHightlightReasonsWithImages(list);
							}
							if (list.Exists((Reason r) => r.Type == NO_BET_INVALID_SIZE))
							{
								// If betfair is not true or BSP is not "1", the minimum stake is
								// added only when betfair is false. Otherwise, back bets show the
								// minimum stake, and lay bets show the minimum liability together
								// with the largest liability recorded for the market.
								result.tooltip += (betfair != true || !(Settings1.Default.BSP == "1")) ? (((betfair == false) ? ("\tMinimum bet size is " + Utilities.ShowWithCurrency(minimumStake, currency)) : "") + "\t\n\n") : ((!(Settings1.Default.BET_TYPE.ToLower() != "b")) ? ("\t\n\n\tMinimum bet size is " + Utilities.ShowWithCurrency(minimumStake, currency)) : ("\t\n\n\tMinimum lay bet liability is " + Utilities.ShowWithCurrency(minimumBSPLayLiability, currency) + ". A bet placed with liability " + Utilities.ShowWithCurrency(Utilities.FindMaximumValue(last_liability[num2]).Value, currency)));
							}
							if (dbp && list.Exists((Reason r) => r.Type == NO_BET_TRAP_ZERO) && Utilities.GetProperty("DBP_STRATEGIES") == dbp_strategy_names[(int)Strategies.LAST_TRAP_SELECTION])
							{
								// Only the last five characters are shown; "123456" gives "23456".
								if (dbp_lastwintrap.Length > 4)
								{
									result.tooltip += "\n\n\tLast 5 Winners: " + dbp_lastwintrap.Substring(dbp_lastwintrap.Length - 5);
								}
								else
								{
									result.tooltip += "\n\n\tLast 5 Winners: " + dbp_lastwintrap;
								}
							}
							// The pl cell is updated only when there is an image or a value to
							// show.
							if (result.image != null || result.value != null)
							{
								dataGridViewRow2.Cells["pl"].Value = result.value;
								((TextAndImageCell)dataGridViewRow2.Cells["pl"]).Image = result.image;
								dataGridViewRow2.Cells["pl"].ToolTipText = result.tooltip;
							}
						}
						else if (!highlight_bet_final.ContainsKey(num2) && ((TextAndImageCell)dataGridViewRow2.Cells["pl"]).Image != null)
						{
							dataGridViewRow2.Cells["pl"].Value = null;
							dataGridViewRow2.Cells["pl"].ToolTipText = null;
							((TextAndImageCell)dataGridViewRow2.Cells["pl"]).Image = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Utilities.Exc(ex);
			}
			finally
			{
				creatingtooltip = false;
				mainGrid.CellToolTipTextNeeded += mainGrid_CellToolTipTextNeeded;
			}
		}

		public static bool OnPreRequest(HttpWebRequest request)
		{
			// Hook for the HTML loader: it applies the login proxy when one is set, uses a
			// 2-second timeout with no keep-alive, and returns true so the request goes ahead.
			if (frmLogin.webProxy != null)
			{
				request.Proxy = frmLogin.webProxy;
			}
			request.Timeout = 2000;
			request.KeepAlive = false;
			return true;
		}

		private void UpdateServerStatusImage(object image)
		{
			// A non-Image argument becomes null, which clears the icon.
			serverstatus.Image = image as Image;
		}

		private void UpdateServerStatus(object source, ElapsedEventArgs e)
		{
			try
			{
				bool? flag = betfair;
				bool flag2 = true;
				// Polling happens only when betfair is true; null or false skips it.
				if (flag.GetValueOrDefault() == flag2 && flag.HasValue)
				{
					HtmlAgilityPack.HtmlWeb obj = new HtmlAgilityPack.HtmlWeb
					{
						PreRequest = OnPreRequest
					};
					HtmlAgilityPack.HtmlDocument htmlDocument = obj.Load("http://service.betfair.info/files/frames/top_frame_english.html");
					// The first shadedbar div is taken, and line breaks and centering tags are
					// stripped from its markup.
					string text = htmlDocument.DocumentNode.SelectNodes("//div[@id='shadedbar']")[0].InnerHtml.Replace("<br />", "").Replace("<br>", "").Replace("\r\n  \r\n", "\r\n")
						.Replace("<center>", "")
						.Replace("</center>", "");
					// The exact all-clear sentence selects the information icon, and any other
					// text selects the exclamation icon.
					if (text.Contains("There are currently no reported problems with any Betfair site."))
					{
						Invoke(new MethodInvoker(delegate
						{
							serverstatus.Image = Bitmap.FromHicon(SystemIcons.Information.Handle);
							loginForm.serverstatus.Image = Bitmap.FromHicon(SystemIcons.Information.Handle);
						}));
					}
					else
					{
						Invoke(new MethodInvoker(delegate
						{
							serverstatus.Image = Bitmap.FromHicon(SystemIcons.Exclamation.Handle);
							loginForm.serverstatus.Image = Bitmap.FromHicon(SystemIcons.Exclamation.Handle);
						}));
						// Non-clear status text is appended to a debug file named by week number.
						Utilities.write("\n" + text + "\n", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
					}
					// A "#" is written on every successful poll as a marker in the same file.
					Utilities.write("#", "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
					// The tooltip shows the time of the last check, converted to local time,
					// followed by the status text.
					string tooltip = "service.betfair.info [last update: " + Utilities.GetLocalTime(Utilities.ToBST(DateTime.Now), api_time_diff).ToString("HH:mm:ss") + "]\n" + text;
					serverstatus.ToolTipText = tooltip;
					Invoke(new MethodInvoker(delegate
					{
						loginForm.serverstatus.ToolTipText = tooltip;
					}));
				}
			}
			catch (Exception ex)
			{
				Utilities.Exc(ex);
			}
		}

		private void registerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Register opens the same modal About dialog as the About item.
			FormAbout formAbout = new FormAbout();
			formAbout.ShowDialog();
		}

		private void openApplicationDataDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Opens the application data directory with the shell's default handler.
			Process.Start(cur_directory);
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FormAbout formAbout = new FormAbout();
			formAbout.ShowDialog();
		}

		private void manualToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Opens the manual page through the shell's default handler.
			Process.Start("http://www.welderex.example/manual/");
		}

		private void supportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Opens the support page through the shell's default handler.
			Process.Start("www.welderex.example/support.html");
		}

		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on explicit disposal, not during finalization.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
