/*
 * Pages through the account's bet history on the UK or AUS exchange and reports the results to
 * subscribers of OnGetBetHistory. Each pass of the outer loop sends three requests, one per bet
 * status S, V and L, all with the same date window and filters. S results are gathered across
 * passes into one combined response, while each V and L response is raised as it arrives with
 * settledbets false. Paging continues while the S request returns exactly 100 items, the requested
 * page size. The combined S response is raised on the pass that returns fewer. The static
 * PlacedTime map, looked up by Form1.FirstUnsettledBet, can move the start of the window for
 * market-specific queries.
 */
using BetBot.betfair.UK.exchange;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CSharpAPI5.Utils
{
    public class GetBetHistoryTask : IApiTask
    {
        /// <summary>
        /// Maps a key compared with Form1.FirstUnsettledBet to a placement time; a matching entry
        /// becomes the window start for queries other than -99. Being static, it is shared by every
        /// task instance.
        /// </summary>
        public static Dictionary<int, DateTime> PlacedTime = new Dictionary<int, DateTime>();

        /// <summary>
        /// settledbets is true only for the combined S result and false for each V or L response.
        /// m_market is passed through unchanged so handlers can tell which request the data belongs
        /// to.
        /// </summary>
        public delegate void OnGetBetHistoryDelegate(GetBetHistoryResp respUK, BetBot.betfair.AU.exchange.GetBetHistoryResp respAU, int m_market, bool settledbets);

        public static event OnGetBetHistoryDelegate OnGetBetHistory;

        /// <summary>
        /// The value -99 selects the plain two-day window and skips the PlacedTime lookup.
        /// </summary>
        private int m_market;
        private BettingExchangeType m_exchange;

        public GetBetHistoryTask(int marketID, int exchangeId)
        {
            m_market = marketID;

            if (exchangeId == 1)
            {
                m_exchange = BettingExchangeType.UK;
            }

            if (exchangeId == 2)
            {
                m_exchange = BettingExchangeType.AUS;
            }
        }

        public void PerformTask()
        {
            try
            {            
                string sessionToken = SessionTokenManager.GetSessionToken();
                LoginTask.LogRequest(this.ToString());

                DateTime PlacedFrom;

                // Default window start is midnight, in BST-adjusted time, two days back. Example:
                // at 15:30 on day D, AddDays(-2) gives 15:30 on day D-2, and subtracting the 15:30
                // time of day leaves 00:00 on day D-2.
                PlacedFrom = Utilities.ToBST(DateTime.Now).AddDays(-2).Subtract(Utilities.ToBST(DateTime.Now).TimeOfDay);

                // For any market id other than -99, the window starts at the stored time of the
                // first unsettled bet when the map holds that key. Otherwise the two-day default
                // stays.
                if (m_market != -99)
                {
                    if (PlacedTime.ContainsKey(Form1.FirstUnsettledBet))
                    {
                        PlacedFrom = PlacedTime[Form1.FirstUnsettledBet];
                    }
                }
                // The debug line goes to a file named by the week number of Form1.Now().
                Utilities.write("\nGetBetHistory:\t" + m_market + "\t" + Form1.Now().ToString("HH:mm:ss") + "\n", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                if (sessionToken == null)
                {
                    sessionToken = LoginTask.Login().header.sessionToken;
                }

                // pagenum holds the item count of the last S page, and -1 means nothing has been
                // fetched yet, so the loop runs at least once. start_record is the index of the
                // last S record received. Example: after a full first page, pagenum is 100 and
                // start_record goes from -1 to 99, so the second pass starts at record 100.
                int pagenum = -1;
                int start_record = -1;

                // Collects every S page across passes. Its header and error codes are overwritten
                // by each newer S response, so they reflect the last page.
                GetBetHistoryResp full_response = new GetBetHistoryResp();

                BetBot.betfair.AU.exchange.GetBetHistoryResp full_respose_AU = new BetBot.betfair.AU.exchange.GetBetHistoryResp();

                // Loops while no S page has been read or the last S page was full. A shorter or
                // empty page ends paging after the current pass.
                while(pagenum == -1 || pagenum == 100)
                {
                    int page_start = start_record + 1;
                    if (m_exchange == BettingExchangeType.UK)
                    {
                        // S updates start_record for the next pass; L in the same pass is asked
                        // from the same record as S, so the first pass asks L from record 0.
                        BetStatusEnum[] betstatuses = new BetStatusEnum[] { BetStatusEnum.S, BetStatusEnum.V, BetStatusEnum.L };

                        foreach (BetStatusEnum status in betstatuses)
                        {
                            GetBetHistoryReq getBetHistoryReq = new GetBetHistoryReq();
                            getBetHistoryReq.header = new APIRequestHeader();
                            getBetHistoryReq.header.sessionToken = sessionToken;
                            getBetHistoryReq.detailed = false;
                            if (m_market == -99)
                            {
                                // With -99 the window start is computed afresh here and PlacedFrom
                                // is not used.
                                getBetHistoryReq.placedDateFrom = Utilities.ToBST(DateTime.Now).AddDays(-2).Subtract(Utilities.ToBST(DateTime.Now).TimeOfDay);
                            }
                            else
                            {
                                // One minute is taken off the stored time, so bets placed at that
                                // moment, or up to a minute before it, still fall inside the
                                // window.
                                getBetHistoryReq.placedDateFrom = PlacedFrom.Subtract(TimeSpan.FromMinutes(1));
                            }
                            getBetHistoryReq.betTypesIncluded = status;
                            getBetHistoryReq.eventTypeIds = new int?[2] { 7, 4339 };
                            getBetHistoryReq.marketTypesIncluded = new MarketTypeEnum?[] { MarketTypeEnum.O };
                            // The window end is midnight two days ahead, computed the same way as
                            // the default start.
                            getBetHistoryReq.placedDateTo = Utilities.ToBST(DateTime.Now).AddDays(2).Subtract(Utilities.ToBST(DateTime.Now).TimeOfDay);
                            // 100 is also the value the loop compares pagenum against. Changing
                            // one without the other changes when paging stops.
                            getBetHistoryReq.recordCount = 100;
                            getBetHistoryReq.sortBetsBy = BetsOrderByEnum.MATCHED_DATE;
                            if (status == BetStatusEnum.V)
                            {
                                // V is requested from record 0 on every pass, whatever page_start
                                // is.
                                getBetHistoryReq.startRecord = 0;
                            }
                            else
                            {
                                getBetHistoryReq.startRecord = page_start;
                            }
                            getBetHistoryReq.locale = "en_GB";


                            GetBetHistoryResp response = Utilities.GetBFExchangeService_UK().getBetHistory(getBetHistoryReq);
                            SessionTokenManager.ReturnSessionToken(response.header.sessionToken);

                            if (status == BetStatusEnum.S)
                            {
                                // A null item array counts as an empty page: pagenum becomes 0 and
                                // start_record stays put, so paging stops after this pass.
                                if (response.betHistoryItems != null)
                                {
                                    pagenum = response.betHistoryItems.Length;
                                    start_record += pagenum;
                                }
                                else
                                {
                                    pagenum = 0;
                                }
                                full_response.errorCode = response.errorCode;
                                full_response.header = response.header;
                                full_response.minorErrorCode = response.minorErrorCode;
                                // Builds a new list of everything gathered so far plus this page,
                                // then replaces the array, because an array cannot grow in place.
                                List<Bet> max100 = new List<Bet>();
                                if (full_response.betHistoryItems != null)
                                {
                                    max100.AddRange(full_response.betHistoryItems);
                                }
                                if (response.betHistoryItems != null)
                                {
                                    max100.AddRange(response.betHistoryItems);
                                }
                                full_response.betHistoryItems = max100.ToArray();
                            }

                            if (OnGetBetHistory != null)
                            {
                                if (status == BetStatusEnum.S)
                                {
                                    // A full S page is held back. The combined result is raised
                                    // only once a page shorter than 100 ends paging, so handlers
                                    // see every S page together.
                                    if (pagenum != 100)
                                    {
                                        OnGetBetHistory(full_response, null, m_market, true);
                                    }
                                }
                                else
                                {
                                    // V and L responses are raised per request and not merged, so
                                    // one run can deliver several V or L results.
                                    OnGetBetHistory(response, null, m_market, false);
                                }
                            }
                        }
                    }
                    else if (m_exchange == BettingExchangeType.AUS)
                    {
                        // The AUS branch repeats the UK steps with the AU service's types. A
                        // change to one branch needs the same change in the other.
                        BetBot.betfair.AU.exchange.BetStatusEnum[] betstatuses = new BetBot.betfair.AU.exchange.BetStatusEnum[] { BetBot.betfair.AU.exchange.BetStatusEnum.S, BetBot.betfair.AU.exchange.BetStatusEnum.V, BetBot.betfair.AU.exchange.BetStatusEnum.L };

                        foreach (BetBot.betfair.AU.exchange.BetStatusEnum status in betstatuses)
                        {
                            BetBot.betfair.AU.exchange.GetBetHistoryReq getBetHistoryReq = new BetBot.betfair.AU.exchange.GetBetHistoryReq();
                            getBetHistoryReq.header = new BetBot.betfair.AU.exchange.APIRequestHeader();
                            getBetHistoryReq.header.sessionToken = sessionToken;
                            if (m_market == -99)
                            {
                                getBetHistoryReq.placedDateFrom = Utilities.ToBST(DateTime.Now).AddDays(-2).Subtract(Utilities.ToBST(DateTime.Now).TimeOfDay);
                            }
                            else
                            {
                                getBetHistoryReq.placedDateFrom = PlacedFrom.Subtract(TimeSpan.FromMinutes(1));
                            }
                            getBetHistoryReq.betTypesIncluded = status;
                            getBetHistoryReq.detailed = false;
                            getBetHistoryReq.eventTypeIds = new int?[2] { 7, 4339 };
                            getBetHistoryReq.marketTypesIncluded = new BetBot.betfair.AU.exchange.MarketTypeEnum?[] { BetBot.betfair.AU.exchange.MarketTypeEnum.O };
                            getBetHistoryReq.placedDateTo = Utilities.ToBST(DateTime.Now).AddDays(2).Subtract(Utilities.ToBST(DateTime.Now).TimeOfDay);
                            getBetHistoryReq.recordCount = 100;
                            getBetHistoryReq.sortBetsBy = BetBot.betfair.AU.exchange.BetsOrderByEnum.MATCHED_DATE;
                            if (status == BetBot.betfair.AU.exchange.BetStatusEnum.V)
                            {
                                getBetHistoryReq.startRecord = 0;
                            }
                            else
                            {
                                getBetHistoryReq.startRecord = page_start;
                            }
                            getBetHistoryReq.locale = "en_GB";


                            BetBot.betfair.AU.exchange.GetBetHistoryResp response = Utilities.GetBFExchangeService_AU().getBetHistory(getBetHistoryReq);
                            SessionTokenManager.ReturnSessionToken(response.header.sessionToken);

                            if (status == BetBot.betfair.AU.exchange.BetStatusEnum.S)
                            {
                                if (response.betHistoryItems != null)
                                {
                                    // As in the UK branch, only the S request moves start_record
                                    // and decides whether another pass runs.
                                    pagenum = response.betHistoryItems.Length;
                                    start_record += pagenum;
                                }
                                else
                                {
                                    pagenum = 0;
                                }
                                full_respose_AU.errorCode = response.errorCode;
                                full_respose_AU.header = response.header;
                                full_respose_AU.minorErrorCode = response.minorErrorCode;
                                List<BetBot.betfair.AU.exchange.Bet> max100 = new List<BetBot.betfair.AU.exchange.Bet>();
                                if (full_respose_AU.betHistoryItems != null)
                                {
                                    max100.AddRange(full_respose_AU.betHistoryItems);
                                }
                                if (response.betHistoryItems != null)
                                {
                                    max100.AddRange(response.betHistoryItems);
                                }
                                full_respose_AU.betHistoryItems = max100.ToArray();
                            }

                            if (OnGetBetHistory != null)
                            {
                                if (status == BetBot.betfair.AU.exchange.BetStatusEnum.S)
                                {
                                    if (pagenum != 100)
                                    {
                                        // Raised with the UK argument null. The combined AU result
                                        // follows the same last-page-only rule.
                                        OnGetBetHistory(null, full_respose_AU, m_market, true);
                                    }
                                }
                                else
                                {
                                    OnGetBetHistory(null, response, m_market, false);
                                }
                            }
                        }
                    }
                    
                }
            }
            catch
            {
            }
        }
    }
}
