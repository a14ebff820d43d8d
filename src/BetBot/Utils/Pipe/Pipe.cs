/*
 * Passes result requests and results between running copies of the bot over one named pipe, with
 * one copy acting as server and any others as clients. StartServer or StartClient picks the role
 * and drops the other side's object, and CheckStatus turns whichever object is live into the
 * IamServer/IamClient flags that SendMessage relies on. Each message is split on ":::" into a
 * sender field, a command word and a payload. The server files "R" requests against cached UK/AUS
 * results or ResultsManager, while clients pass "RESBF" and "RES" results to the Form1 handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using CSharpAPI5;
using CSharpAPI5.Utils;


namespace BetBot.Utils.Pipe
{
	class Pipe
	{

		/// <summary>
		/// Both ends must resolve the same EXCHANGE setting, or server and clients open different
		/// pipe names and never meet.
		/// </summary>
		private static readonly string PIPENAME = Settings1.Default.EXCHANGE == "BETFAIR" ? @"\\.\pipe\BBP_Pipe" : @"\\.\pipe\BBP_BQ_Pipe";
		
		public static bool IamServer = false;
		public static bool IamClient = false;
        public static Form1 Form { set; get; }

        static PipeServer.Server pipeServer;
		static PipeClient.Client pipeClient;

		#region Start Server
		public static void StartServer()
		{

			// A running server is reused, so repeated calls do not open a second pipe server.
			if (pipeServer != null && pipeServer.Running)
			{
				return;
			}
			if (pipeClient != null)
			{
				pipeClient = null;
			}
			pipeServer = new PipeServer.Server();
			pipeServer.MessageReceived += pipeServer_MessageReceived;
            if (!pipeServer.Running)
            {
                pipeServer.PipeName = PIPENAME;
                pipeServer.Start();
            }

			CheckStatus();

			System.Timers.Timer timer = new System.Timers.Timer();
			timer.Interval = 10000; // Ten seconds
			timer.Elapsed += timer_Elapsed;
			timer.Start();
		}

		static void timer_Elapsed(object sender, ElapsedEventArgs e)
		{

		}
		#endregion
		#region Start Client
		public static void StartClient()
		{

			if (pipeServer != null)
			{
				pipeServer = null;
			}
			// A live connection is tested by sending "P:::"; if that throws, control falls through
			// and a fresh client replaces the old one.
			if (pipeClient != null && pipeClient.Connected)
			{
				try
				{
					pipeClient.SendMessage("P:::");
					return;
				}
				catch (Exception)
				{
				}
			}
			pipeClient = new PipeClient.Client();
			pipeClient.MessageReceived += pipeClient_MessageReceived;
            if (!pipeClient.Connected)
            {
                pipeClient.PipeName = PIPENAME;
                pipeClient.Connect();
            }

			CheckStatus();
			return;

		}
		#endregion
		#region pipeClient_MessageReceived
		static void pipeClient_MessageReceived(string message)
		{
			try
			{
				// Fields are sender, command and payload, so "RES:::x" gives segment[1] = "x" and
				// the command checks below do not match. A message with no ":::" has only
				// segment[0], so segment[1] throws and the outer catch logs it.
				var segment = message.Split(new string[] { ":::" }, StringSplitOptions.None);
				if (segment[1] == "RELOAD")
				{
					Form1.performanceProcessId = null;
				}
				else if (segment[1] == "RESBF")
				{
					if (!string.IsNullOrEmpty(segment[2]))
					{
						// Betfair result lists are applied only when the SOURCE0_RESULTS property
						// is "1". Otherwise they are dropped.
						if (Utilities.GetProperty("SOURCE0_RESULTS") == "1")
						{
							var Results = Utilities.DeserilizeList<Result>(segment[2]);
							Form.GetResultsTask_OnGetResults(Results.ToArray());
						}
					}

				}
					else if (segment[1] == "RES")
				{
					if (!string.IsNullOrEmpty(segment[2]))
					{
						// The payload is a run of sibling elements, so it is wrapped in one root
						// to make a well-formed document.
						var xml = @"<?xml version=""1.0"" encoding=""utf-16""?><wrapper>" + segment[2] + "</wrapper>";


						try
						{
							XmlDocument xd = new XmlDocument();
							xd.LoadXml(xml);
							// A parsed document holds the XML declaration plus the wrapper
							// element, so a count of 2 means the wrapper sits at index 1.
							if (xd.ChildNodes.Count == 2)
							{
								if (xd.ChildNodes[1].ChildNodes != null)
								{
									foreach (XmlNode node in xd.ChildNodes[1].ChildNodes)
									{

										var xpath = node.OuterXml;


										var result = Result.FromString(xpath);

										// Sources 1 and 2 go to the non-Betfair handler and source
										// 3 to the AUS handler. Any other source is ignored.
										if (result.Source == 1 || result.Source == 2)
										{
											Form.GetResultsTask_OnGetResults_NonBF(result.MarketId.ToString(), result);

										}
										else if (result.Source == 3)
										{
											Form.GetResultsTask_OnGetResults_NonBF_AUS(result.MarketId.ToString(), result);
										}
									}
								}
							}
						}
						catch (Exception ex1)
						{
							Utilities.write("\nXML:" + xml, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
							Utilities.Exc(ex1);


						}
					}
				}
			}
			catch (Exception ex)
			{
				Utilities.write("\nMessage:" + message, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
				Utilities.write(ex.Message, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
			}
		}
		#endregion
		#region pipeServer_MessageReceived
		static void pipeServer_MessageReceived(PipeServer.Server.Client client, string message)
		{
			try
			{
				var segment = message.Split(new string[] { ":::" }, StringSplitOptions.None);
				if (segment[1] == "R")
				{
					if (!string.IsNullOrEmpty(segment[2]))
					{
						var xml = @"<?xml version=""1.0"" encoding=""utf-16""?><wrapper>" + segment[2] + "</wrapper>";

						try
						{
							XmlDocument xd = new XmlDocument();
							xd.LoadXml(xml);
							if (xd.ChildNodes.Count == 2)
							{
								if (xd.ChildNodes[1].ChildNodes != null)
								{
									foreach (XmlNode node in xd.ChildNodes[1].ChildNodes)
									{

										var xpath = node.OuterXml;


										RequestResult Request = global::CSharpAPI5.RequestResult.FromString(xpath);
										// A cached result counts only if its Source matches the
										// request. The answer is sent back at once and the request
										// is not registered.
										if (global::CSharpAPI5.Form1.NonBF_UKResults.ContainsKey(Request.MarketId)
											&& global::CSharpAPI5.Form1.NonBF_UKResults[Request.MarketId].Source == Request.Source)
										{
											var result = global::CSharpAPI5.Form1.NonBF_UKResults[Request.MarketId];
											SendMessage("RES:::" + result.ToString());
											continue;
										}
										else if (global::CSharpAPI5.Form1.NonBF_AUSResults.ContainsKey(Request.MarketId)
											&& global::CSharpAPI5.Form1.NonBF_AUSResults[Request.MarketId].Source == Request.Source)
										{
											var result = global::CSharpAPI5.Form1.NonBF_AUSResults[Request.MarketId];
											SendMessage("RES:::" + result.ToString());
											continue;
										}
										// Requests already known to ResultsManager are reused and
										// their ServerResult is cleared. New ones get an empty
										// list of requesting senders.
										IClientRequests existingRequest = ResultsManager.IsAllreadyRequested(Request);
										if (existingRequest == null)
										{
											ResultsManager.ClientRequests.Add(Request, new List<string>());
											existingRequest = Request;
										}
										else
										{
											(existingRequest as RequestResult).ServerResult = null;
										}
										// Each sender id from segment[0] is stored once per
										// request, even if it asks again.
										if (!ResultsManager.ClientRequests[existingRequest].Contains(segment[0]))
										{
											ResultsManager.ClientRequests[existingRequest].Add(segment[0]);
										}
									}
								}
							}
						}
						catch (Exception ex1)
						{
							Utilities.write("\nXML:" + xml, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
							Utilities.Exc(ex1);
						}
					}

				}

			}
			catch (Exception ex)
			{
				Utilities.write("\nMessage:" + message, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
				Utilities.write(ex.Message, "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
			}
		}
		#endregion
		#region pipeClient_SendMessage
		private static void pipeClient_SendMessage(string message)
		{
			pipeClient.SendMessage(message);
		}
		#endregion
		#region pipeServer_SendMessage
		private static void pipeServer_SendMessage(string message)
		{
			pipeServer.SendMessage(message);
			return;
		}
		#endregion
		#region Check Status

		/// <summary>
		/// Resets both flags and sets one from the live object, checking the server first. With
		/// neither live it also clears Form1.performanceProcessId and returns false.
		/// </summary>
		private static bool CheckStatus()
		{
			IamClient = false;
			IamServer = false;

			if (pipeServer != null && pipeServer.Running)
			{
				IamServer = true;
				return true;
			}

			if (pipeClient != null && pipeClient.Connected)
			{
				try
				{
					IamClient = true;
					return true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, ex.Message);
				}
			}

			Form1.performanceProcessId = null;
			return false;
		}
		#endregion
		#region SendMessage
		/// <summary>
		/// Returns false without sending when no pipe is live. The client is tried first, since the
		/// Start methods leave only one of the two objects set.
		/// </summary>
		public static bool SendMessage(string message)
		{
			if (!CheckStatus())
			{
				return false;
			}

			if (pipeClient != null)
			{
				pipeClient.SendMessage(message);
			}
			else if (pipeServer != null)
			{
				pipeServer.SendMessage(message);
			}
			return true;
		}
		#endregion

	}
}
