/*
 * Handles exchange API responses for the main form: account funds, event types, events and single
 * markets. It keeps shared static maps, the grid and date-stamped text files up to date. Callbacks
 * may arrive on worker threads, so each one re-invokes itself on the UI thread before it touches
 * controls or BFMarkets. A matching event type starts an EventsLoading thread, which merges all
 * markets for the selected exchanges into BFMarkets and then requests that type's events. The
 * events callback filters markets into the races file and, once enough types report, calls
 * ActAfterRaceReloadFromAPI. Market responses fill runner names, the runners file and pending
 * favourite cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using CSharpAPI5.Utils;
using System.IO;
using BetBot.betfair.AU.exchange;
using BetBot.betfair.UK.exchange;
using System.IO.Compression;
namespace CSharpAPI5
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Maps selection id to display name across every loaded market, with no per-market
        /// separation; a later market with the same selection id overwrites the name. The pending
        /// favourite cells are filled from this map.
        /// </summary>
        public static  Dictionary<int, string> runnersNames = new Dictionary<int, string>();
        /// <summary>
        /// Market ids whose runner names have arrived, appended once per market response, so a
        /// market that is loaded again appears again.
        /// </summary>
        protected List<int> runnersNamesMarkets = new List<int>();
        /// <summary>
        /// Per market id, a map of selection id to display name; the inner map is replaced on each
        /// market response, so it holds only the latest runner list.
        /// </summary>
        public static Dictionary<int, Dictionary<int, string>> AllRunners = new Dictionary<int, Dictionary<int, string>>();
        public static DateTime api_time;
        /// <summary>
        /// Stays at default(DateTime), year 1, until the first successful funds response, which
        /// starts the schedule task once and copies api_time here.
        /// </summary>
        public static DateTime InitTime;

        /// <summary>
        /// Grid row index mapped to the selection id whose name must be appended to that row's
        /// favourite cell once it is known; entries are removed as soon as they are filled.
        /// </summary>
        protected Dictionary<int, int> namesToShow = new Dictionary<int, int>();
        public static int currentBetfairPoints;
        /// <summary>
        /// Set by FindFirstUnsettledMarket just before each bet history request is started.
        /// </summary>
        public static int FirstUnsettledBet = 0;
        /// <summary>
        /// Funds callback: at most one exchange is handled per call; a non-null UK response takes
        /// priority, even when its error code is not OK, and the AU response is used only when the
        /// UK one is null and the AU code is OK.
        /// </summary>
        private void GetAccountFundsTask_OnGetAccountFunds(BetBot.betfair.UK.exchange.GetAccountFundsResp respUK, BetBot.betfair.AU.exchange.GetAccountFundsResp respAU)
        {
            try
            {
                // Invoke runs this same method synchronously on the UI thread with the same
                // arguments; the worker-thread call then does nothing further.
                if (this.InvokeRequired)
                {
                    this.Invoke(new CSharpAPI5.Utils.GetAccountFundsTask.OnGetAccountFundsDelegate(this.GetAccountFundsTask_OnGetAccountFunds), new object[] { respUK, respAU });
                }
                else
                {
                    bool refreshAccountUK = false;
                    bool refreshAccountAU = false;
                    if (respUK != null)
                    {
                        if (respUK.errorCode == BetBot.betfair.UK.exchange.APIErrorEnumType0.OK)
                        {
                            currentBetfairPoints = respUK.currentBetfairPoints;
                            nextdiscount = respUK.nextDiscount;

                            // A balance or exposure that differs from the stored value marks the
                            // UK account as changed, which drives the history request and the tray
                            // balloon below.
                            if ((account != respUK.availBalance) || (exposure[0] != respUK.exposure))
                            {
                                refreshAccountUK = true;
                            }

                            // Unsettled bet history is only requested in live mode,
                            // SIMULATION_MODE "0", and only on a change, so an unchanged balance
                            // does not start a new history thread on every poll.
                            if (BetBot.Settings1.Default.SIMULATION_MODE.ToString() == "0")
                            {
                                if (refreshAccountUK)
                                {
                                    RequestUnsettledBetHistory(1);
                                }
                            }

                            // While relive is set, the API exposure is not stored, so exposure[0]
                            // keeps its current value and the EXPOSURE label is not refreshed
                            // below.
                            if (!relive)
                            {
                                exposure[0] = respUK.exposure;
                            }
                            // realaccount always holds the API balance, whichever wallet mode is
                            // active.
                            realaccount = respUK.availBalance;
                            // With VIRTUAL_WALLET off, the shown account is the real balance. With
                            // it on, it is the configured VIRTUAL_WALLET_UK amount plus both
                            // exposures, for example 100 plus 10 plus 5 gives 115.
                            if (CSharpAPI5.Utils.Utilities.GetProperty("VIRTUAL_WALLET") != "1")
                            {
                                realaccount = respUK.availBalance;
                                account = respUK.availBalance;
                            }
                            else
                            {
                                // The wallet amount is parsed with culture_GB, so the stored
                                // setting must use that culture's number format or double.Parse
                                // throws and the handler logs the exception.
                                account = double.Parse(CSharpAPI5.Utils.Utilities.GetProperty("VIRTUAL_WALLET_UK"), culture_GB) + exposure[1] + exposure[0];
                            }

                            // Year 1 means InitTime still holds its default value, so
                            // SetScheduleTask runs only after the first successful funds response
                            // from either exchange.
                            if (InitTime.Year == 1)
                            {
                                SetScheduleTask();
                                InitTime = api_time;
                            }

                            accountFunds.Text = CSharpAPI5.Utils.Utilities.ShowWithCurrency(account, currency);

                            if (!relive)
                            {
                                EXPOSURE.Text = CSharpAPI5.Utils.Utilities.ShowWithCurrency(exposure[0] + exposure[1], currency);
                            }

                            // The tray tooltip joins both balance labels and the total exposure;
                            // the AU label keeps whatever text it last had.
                            this.notifyIcon1.Text = accountFunds.Text + ", " + accountFundsAU.Text + " | " + EXPOSURE.Text;
                        }
                    }
                    else if (respAU != null && respAU.errorCode == BetBot.betfair.AU.exchange.APIErrorEnumType0.OK)
                    {
                        // AU side of the same logic, using exposure index 1 and exchange 2 for the
                        // history request.
                        if ((accountAU != respAU.availBalance) || (exposure[1] != respAU.exposure))
                        {
                            refreshAccountAU = true;
                        }

                        if (BetBot.Settings1.Default.SIMULATION_MODE.ToString() == "0")
                        {
                            if (refreshAccountAU)
                            {
                                // Exchange 2 makes RequestUnsettledBetHistory consider only
                                // markets mapped to "AUS" in races_exchanges.
                                RequestUnsettledBetHistory(2);
                            }
                        }
                        if (!relive)
                        {
                            exposure[1] = respAU.exposure;
                        }
                        realaccountAU = respAU.availBalance;

                        if (CSharpAPI5.Utils.Utilities.GetProperty("VIRTUAL_WALLET") != "1")
                        {
                            realaccountAU = respAU.availBalance;
                            accountAU = respAU.availBalance;
                        }
                        else
                        {
                            // Under the virtual wallet the AU figure reads the same
                            // VIRTUAL_WALLET_UK setting plus both exposures, so both accounts
                            // compute the same value in that mode.
                            accountAU = double.Parse(CSharpAPI5.Utils.Utilities.GetProperty("VIRTUAL_WALLET_UK"), culture_GB) + exposure[1] + exposure[0];
                        }

                        if (InitTime.Year == 1)
                        {
                            SetScheduleTask();
                            InitTime = api_time;
                        }

                        // With the virtual wallet on, the AU figure goes into the main
                        // accountFunds label rather than accountFundsAU.
                        if (CSharpAPI5.Utils.Utilities.GetProperty("VIRTUAL_WALLET") != "1")
                        {
                            accountFundsAU.Text = CSharpAPI5.Utils.Utilities.ShowWithCurrency(accountAU, currency);
                        }
                        else
                        {
                            accountFunds.Text = CSharpAPI5.Utils.Utilities.ShowWithCurrency(accountAU, currency);
                        }
                        if (!relive)
                        {
                            EXPOSURE.Text = CSharpAPI5.Utils.Utilities.ShowWithCurrency(exposure[0] + exposure[1], currency);
                        }

                        this.notifyIcon1.Text = accountFunds.Text + ", " + accountFundsAU.Text + " | " + EXPOSURE.Text;
                    }

                    // The balloon appears only when EXPERIMENTAL_CODE and MINIMIZE_TRAY are both
                    // "1", either account changed and the window is minimized; 2000 is the timeout
                    // in milliseconds.
                    if (CSharpAPI5.Utils.Utilities.GetProperty("EXPERIMENTAL_CODE") == "1")
                    {
                        if (refreshAccountUK || refreshAccountAU)
                        {
                            if (this.WindowState == FormWindowState.Minimized)
                            {
                                if (CSharpAPI5.Utils.Utilities.GetProperty("MINIMIZE_TRAY") == "1")
                                {
                                    notifyIcon1.ShowBalloonTip(2000, "", notifyIcon1.Text, ToolTipIcon.Info);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from parsing or UI updates are passed to Utilities.Exc, so a bad
                // response does not escape the callback.
                CSharpAPI5.Utils.Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Scans unsettledMarketsSuspended and starts at most one GetBetHistoryTask per call. It
        /// uses the first market that has no wallet_pl entry or is listed in wallet_plQuick and
        /// that belongs to the requested exchange: 1 for markets mapped to anything but "AUS", 2
        /// for "AUS". Markets missing from races_exchanges are skipped for both. The flags let the
        /// loop run on without starting more requests.
        /// </summary>
        private void RequestUnsettledBetHistory(int exchange)
        {
            bool requestInitiated1 = false;
            bool requestInitiated2 = false;
            foreach (int marketId in unsettledMarketsSuspended)
            {
                if (!wallet_pl.ContainsKey(marketId) || wallet_plQuick.Contains(marketId))
                {
                    if (exchange == 1)
                    {
                        if (!requestInitiated1)
                        {
                            if (races_exchanges.ContainsKey(marketId.ToString()) && races_exchanges[marketId.ToString()] != "AUS")
                            {
                                // Unsettled place dates and FirstUnsettledBet are refreshed before
                                // the history thread is launched, so they are current when the
                                // request starts.
                                CSharpAPI5.Utils.Utilities.GetAllUnsettledPlaceDates();
                                FirstUnsettledBet = FindFirstUnsettledMarket();

                                IApiTask task = new CSharpAPI5.Utils.GetBetHistoryTask(marketId, 1);
                                // A background thread does not keep the process alive at exit, and
                                // the UI thread is not blocked while the history request runs.
                                Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(task.PerformTask));
                                thread.IsBackground = true;
                                thread.Start();
                                requestInitiated1 = true;
                            }
                        }
                    }
                    else if (exchange == 2)
                    {
                        if (!requestInitiated2)
                        {
                            if (races_exchanges.ContainsKey(marketId.ToString()) && races_exchanges[marketId.ToString()] == "AUS")
                            {
                                CSharpAPI5.Utils.Utilities.GetAllUnsettledPlaceDates();
                                FirstUnsettledBet = FindFirstUnsettledMarket();

                                IApiTask task = new CSharpAPI5.Utils.GetBetHistoryTask(marketId, 2);
                                Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(task.PerformTask));
                                thread.IsBackground = true;
                                thread.Start();
                                requestInitiated2 = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when any of r_ire, r_rsa, r_uk, r_us, r_fra, r_uae or r_sin is checked;
        /// EventsLoading then queries the UK exchange.
        /// </summary>
        public bool IsUKExchangeSelected()
        {
            if (this.r_ire.Checked || r_rsa.Checked || r_uk.Checked || r_us.Checked || r_fra.Checked || r_uae.Checked || r_sin.Checked)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when r_nzl or r_au is checked. It is checked independently of IsUKExchangeSelected,
        /// so EventsLoading queries every exchange for which a check returns true.
        /// </summary>
        public bool IsAUSExchangeSelected()
        {
            if (r_nzl.Checked || r_au.Checked)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Event types callback: it starts one EventsLoading thread per event type whose name
        /// matches an entry in MarketName.
        /// </summary>
        private void GetEventTypesTask_OnGetEventTypes(BetBot.betfair.GlobalService.GetEventTypesResp resp, CSharpAPI5.Utils.GetEventTypesTask.eventTypesEnum taskTypeEnum)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new CSharpAPI5.Utils.GetEventTypesTask.OnGetEventTypesDelegate(this.GetEventTypesTask_OnGetEventTypes), new object[] { resp, taskTypeEnum });
                }
                else
                {
                    // BFMarkets is created here on the UI thread before any loading thread merges
                    // markets into it.
                    if (BFMarkets == null)
                    {
                        BFMarkets = new Dictionary<int, CSharpAPI5.Utils.BFMarket>();
                    }

                    bool processed = false;


                    if (resp != null && resp.eventTypeItems != null)
                    {
                        BetBot.betfair.GlobalService.EventType[] ausItems = resp.eventTypeItems;

                        int resultsCountAus = ausItems.Length;

                        // Year, month and day are zero-padded to four, two and two digits, giving
                        // an eight-digit yyyyMMdd stamp shared with the runners file name.
                        string datefile = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                        // The races file is deleted once per event types response, and the events
                        // callback only appends to it, so each reload rebuilds the file from
                        // nothing.
                        File.Delete("races" + datefile + ".txt");
                        for (int i = 0; i < resultsCountAus; i++)
                        {
                            // MarketName is split on '|' and each part must equal the event type
                            // name exactly, case included; each match gets its own thread.
                            string[] marketnames = MarketName.Split(new char[] { '|' });
                            foreach (string mn in marketnames)
                            {
                                if (ausItems[i].name.Equals(mn))
                                {


                                    Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(EventsLoading));
                                    thread.IsBackground = true;
                                    // The EventType object is the thread argument, which
                                    // EventsLoading casts back.
                                    thread.Start(ausItems[i]);
                                    processed = true;

                                    label1.Text = "Loading Races...";
                                }
                            }
                        }

                    }
                    // When no type matched, the reload controls are re-enabled here and
                    // counteventtypes is still incremented.
                    if (!processed || resp.eventTypeItems==null)
                    {
                        counteventtypes++;
                        this.Focus();
                        ReloadButton.Enabled = true;
                        ReloadButton.Text = "Load Races";
                        mainGrid.Enabled = true;
                    }
                }
            }
            catch (Exception e)
            {
                CSharpAPI5.Utils.Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Runs on a background thread. It fetches markets synchronously for each selected
        /// exchange, merges them into BFMarkets on the UI thread, then performs a GetEventsTask for
        /// the event type on this thread.
        /// </summary>
        void EventsLoading(Object eventtypeobject)
        {

            BetBot.betfair.GlobalService.EventType eventtype = (BetBot.betfair.GlobalService.EventType)eventtypeobject;

            // maxResults stays 0 for event type ids that are neither configured id; the value is
            // passed as the only element of the task's int? array.
            int maxResults = 0;
            if (eventtype.id == int.Parse(BetBot.Settings1.Default.EVENT_TYPE_ID_HORSERACING))
            {
                maxResults = 7;
            }
            else
            {
                if (eventtype.id == int.Parse(BetBot.Settings1.Default.EVENT_TYPE_ID_GREYHOUNDS))
                {
                    maxResults = 4339;
                }
            }

            if (IsUKExchangeSelected())
            {
                CSharpAPI5.Utils.GetAllMarketsTask taskMarketDataUK = new CSharpAPI5.Utils.GetAllMarketsTask(
                    new int?[] { maxResults },
                   CSharpAPI5.Utils.BettingExchangeType.UK
                );
                taskMarketDataUK.PerformTask();

                if (taskMarketDataUK.respUK != null)
                {
                    // The merge runs through Invoke, so the Dictionary is changed only on the UI
                    // thread, where the handlers read it; existing keys are overwritten with the
                    // newer market.
                    this.Invoke((MethodInvoker)delegate
                    {
                    foreach (KeyValuePair<int, CSharpAPI5.Utils.BFMarket> item in CSharpAPI5.Utils.Utilities.ParseGetAllMarketsResp(taskMarketDataUK.respUK.marketData))
                    {
                        if (!Form1.BFMarkets.ContainsKey(item.Key))
                        {
                            Form1.BFMarkets.Add(item.Key, item.Value);
                        }
                        else
                        {
                            Form1.BFMarkets[item.Key] = item.Value;
                        }
                    }
                    });
                }
            }

            if (IsAUSExchangeSelected())
            {
                CSharpAPI5.Utils.GetAllMarketsTask taskMarketDataAU = new CSharpAPI5.Utils.GetAllMarketsTask(
                    new int?[] { maxResults },
                    CSharpAPI5.Utils.BettingExchangeType.AUS
                );
                taskMarketDataAU.PerformTask();
                if (taskMarketDataAU.respAU != null)
                {
                    // Runs after the UK merge when both exchanges are selected, so an AUS entry
                    // with the same market id replaces the UK one.
                    this.Invoke((MethodInvoker)delegate
                    {
                    foreach (KeyValuePair<int, CSharpAPI5.Utils.BFMarket> item in CSharpAPI5.Utils.Utilities.ParseGetAllMarketsResp(taskMarketDataAU.respAU.marketData))
                    {
                        if (!Form1.BFMarkets.ContainsKey(item.Key))
                        {
                            Form1.BFMarkets.Add(item.Key, item.Value);
                        }
                        else
                        {
                            Form1.BFMarkets[item.Key] = item.Value;
                        }
                    }
                    });
                }
            }

            // A BFEvent carrying the event type's name and id is requested with 0 as the market
            // id.
            BetBot.betfair.GlobalService.BFEvent ev = new BetBot.betfair.GlobalService.BFEvent();
            ev.eventName = eventtype.name;
            ev.eventId = eventtype.id;

            CSharpAPI5.Utils.IApiTask task = new CSharpAPI5.Utils.GetEventsTask(ev, 0);
            task.PerformTask();
        }


        /// <summary>
        /// Events callback: filters this event type's markets into the races file and, when enough
        /// event types have reported, triggers the post-reload step.
        /// </summary>
        private void GetEventsTask_OnGetEvents(BetBot.betfair.GlobalService.GetEventsResp resp, BetBot.betfair.GlobalService.BFEvent eventItem, int marketId)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    try
                    {
                        // The re-invocation passes 0 instead of marketId, and any exception from
                        // Invoke is swallowed, so a failed marshal is silently dropped.
                        this.Invoke(new CSharpAPI5.Utils.GetEventsTask.OnGetEventsDelegate(this.GetEventsTask_OnGetEvents), new object[] { resp, eventItem, 0 });
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    if (resp != null)
                    {
                        // Counts event type responses; with MARKET "A" the reload only completes
                        // after two of them.
                        counteventtypes++;
                        string datefile = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                        // Append mode adds one line per accepted market to the file created fresh
                        // by the event types callback.
                        StreamWriter wr = new StreamWriter("races" + datefile + ".txt", true);
                        for (int i = 0; i < resp.marketItems.Length; i++)
                        {
                            BetBot.betfair.GlobalService.MarketSummary market = resp.marketItems[i];
                            // Date filter: today minus the start date must be 0 days; with
                            // load_next_day checked, -1 (tomorrow) is also kept. For example, a
                            // race on the next day gives -1 and is kept only when the box is
                            // checked.
                            if (!load_next_day.Checked)
                            {
                                if (Now().Date.Subtract(market.startTime.Date) != TimeSpan.FromDays(0))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (Now().Date.Subtract(market.startTime.Date) != TimeSpan.FromDays(0) && Now().Date.Subtract(market.startTime.Date) != TimeSpan.FromDays(-1))
                                {
                                    continue;
                                }
                            }

                            // With BSP "1", markets known in BFMarkets as non-BSP are dropped;
                            // markets missing from BFMarkets pass this check.
                            if (BetBot.Settings1.Default.BSP == "1" && BFMarkets != null && BFMarkets.ContainsKey(resp.marketItems[i].marketId))
                            {
                                if (!BFMarkets[resp.marketItems[i].marketId].BSPMarket)
                                {
                                    continue;
                                }
                            }

                            // Irish markets are dropped unless REGION contains "IRE"; a market
                            // absent from BFMarkets is never treated as Irish.
                            if (BFMarkets.ContainsKey(market.marketId) && BFMarkets[market.marketId].Country == "IRL")
                            {
                                if (!BetBot.Settings1.Default.REGION.Contains("IRE"))
                                {
                                    continue;
                                }
                            }

                            // A name containing "(" is handled as carrying a country tag such as
                            // "(aus)"; names without one are treated as UK or IRL winner markets
                            // below.
                            if (market.marketName.Contains("("))
                            {
                                // A tagged market is skipped when it is a place market while
                                // PLACE_MARKET is "0", or a non-place market while only place
                                // markets are wanted. It is also skipped when no enabled region
                                // tag matches, unless it is an untagged-country place market for
                                // UK or an Irish place market with IRE enabled. Finally, a
                                // non-place name containing more than one "(" is skipped.
                                if (
                                    (BetBot.Settings1.Default.PLACE_MARKET == "0" && market.marketName.Contains("Place"))
                                    ||
                                    (BetBot.Settings1.Default.PLACE_MARKET == "1" && BetBot.Settings1.Default.WINNER_MARKET == "0" && !market.marketName.Contains("Place"))
                                   ||
                                   !(
                                   (BetBot.Settings1.Default.REGION.Contains("AU") && market.marketName.ToLower().Contains("(aus)"))
                                    || (BetBot.Settings1.Default.REGION.Contains("NZL") && market.marketName.ToLower().Contains("(nzl)"))
                                    || (BetBot.Settings1.Default.REGION.Contains("US") && market.marketName.ToLower().Contains("(us)"))
                                    || (BetBot.Settings1.Default.REGION.Contains("FRA") && market.marketName.ToLower().Contains("(fra)"))
                                    || (BetBot.Settings1.Default.REGION.Contains("SIN") && market.marketName.ToLower().Contains("(sin)"))
                                    || (BetBot.Settings1.Default.REGION.Contains("UAE") && market.marketName.ToLower().Contains("(uae)"))
                                    || (BetBot.Settings1.Default.REGION.Contains("RSA") && market.marketName.ToLower().Contains("(rsa)"))
                                    || (market.marketName.Contains("Place") && !market.marketName.ToLower().Contains("(aus)") && !market.marketName.ToLower().Contains("(nzl)") && !market.marketName.ToLower().Contains("(us)") && !market.marketName.ToLower().Contains("(fra)") && !market.marketName.ToLower().Contains("(sin)") && !market.marketName.ToLower().Contains("(uae)") && !market.marketName.ToLower().Contains("(rsa)") && !market.marketName.ToLower().Contains("(nzl)") && ((BFMarkets.ContainsKey(market.marketId) && BFMarkets[market.marketId].Country == "IRL" && BetBot.Settings1.Default.REGION.Contains("IRE")) || BetBot.Settings1.Default.REGION.Contains("UK")))
                                   )
                                    ||
                                    market.marketName.Split(new char[] { '(' }).Length > 1 + 1 && !market.marketName.ToLower().Contains("place")
                                )
                                {
                                    continue;
                                }

                                // With both PLACE_MARKET and WINNER_MARKET "0", no tagged market
                                // is written.
                                if (BetBot.Settings1.Default.PLACE_MARKET == "0" && BetBot.Settings1.Default.WINNER_MARKET == "0")
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // Untagged names are kept only as winner markets: when
                                // WINNER_MARKET is not "0" and REGION contains UK, or when
                                // WINNER_MARKET is "1" for an IRL market with IRE in REGION.
                                if (
                                    !((BetBot.Settings1.Default.WINNER_MARKET != "0" && BetBot.Settings1.Default.REGION.Contains("UK"))
                                    ||
                                    (BetBot.Settings1.Default.WINNER_MARKET == "1" && BFMarkets.ContainsKey(market.marketId) && BFMarkets[market.marketId].Country == "IRL" && BetBot.Settings1.Default.REGION.Contains("IRE")))
                                )
                                {
                                    continue;
                                }
                            }

                            // H or G comes from the event type id; other ids leave the type field
                            // empty.
                            string marketType = "";
                            if (market.eventTypeId == int.Parse(BetBot.Settings1.Default.EVENT_TYPE_ID_HORSERACING))
                            {
                                marketType = "H";
                            }
                            else if (market.eventTypeId == int.Parse(BetBot.Settings1.Default.EVENT_TYPE_ID_GREYHOUNDS))
                            {
                                marketType = "G";
                            }

                            string countryType = "";
                            // The country field is "AUS" for "(aus)" or "(nzl)" tags and "UK" for
                            // everything else, including Irish and other tagged markets.
                            if (market.marketName.ToLower().Contains("(aus)") || market.marketName.ToLower().Contains("(nzl)"))
                            {
                                countryType = "AUS";
                            }
                            else
                            {
                                countryType = "UK";
                            }

                            // The race number is taken from the market's own name first, then from
                            // the BFMarkets name for the same id.
                            string racenum = "";
                            if (Utilities.GetRaceNumber(market.marketName) == "" && BFMarkets.ContainsKey(market.marketId))
                            {
                                racenum = Utilities.GetRaceNumber(BFMarkets[market.marketId].MarketName);
                            }

                            // As a last resort, a sibling market in the same response with the
                            // same parent and start time lends its race number, for example a
                            // place market taking it from the matching win market.
                            if (racenum == "" && Utilities.GetRaceNumber(market.marketName) == "")
                            {
                                BetBot.betfair.GlobalService.MarketSummary bfm = new List<BetBot.betfair.GlobalService.MarketSummary>(resp.marketItems).Find(

                                     delegate (BetBot.betfair.GlobalService.MarketSummary p)
                                     {
                                         return p.eventParentId == market.eventParentId && p.startTime == market.startTime && p.marketId != market.marketId;
                                     }

                                );
                                if (bfm != null)
                                {
                                    racenum = Utilities.GetRaceNumber(bfm.marketName);
                                }
                            }


                            // Each line holds seven quoted, semicolon-separated fields: id, name
                            // with " R" and the race number (for example "R3"), BST start time in
                            // culture_GB, a single space, type, country and numberOfWinners.
                            wr.Write(string.Format("\"{0}\";\"{1}\";\"{2}\";\"{3}\";\"{4}\";\"{5}\";\"{6}\"\n", market.marketId, market.marketName + (racenum != "" ? " R" + racenum : ""), Utilities.ToBST(market.startTime).ToString(culture_GB), " ", marketType, countryType, market.numberOfWinners));
                        }
                        wr.Close();

                        // MARKET is reloaded from the stored property. When it is null, it is
                        // derived from the reload checkboxes: both give "A", dogs only "G", horses
                        // only "H".
                        BetBot.Settings1.Default["MARKET"] = Utilities.readProperty("MARKET");

                        Utilities.write(("\n" + Now().ToString("HH:mm:ss") + ": counteventtypes: " + counteventtypes), "debug_" + Utilities.GetWeekNumber(Now()) + ".txt");
                        if (BetBot.Settings1.Default["MARKET"] == null)
                        {
                            if (check_reload_dogs.Checked && this.check_reload_horses.Checked)
                                BetBot.Settings1.Default["MARKET"] = "A";
                            else if (check_reload_dogs.Checked)
                                BetBot.Settings1.Default["MARKET"] = "G";
                            else if (check_reload_horses.Checked)
                                BetBot.Settings1.Default["MARKET"] = "H";
                        }

                        // Only "H" or "G" proceed after one event type; any other value waits
                        // until the counter reaches 2. The counter is reset before
                        // ActAfterRaceReloadFromAPI so the next reload counts from zero.
                        if (!(counteventtypes >= 2 || BetBot.Settings1.Default["MARKET"].ToString() == "H" || BetBot.Settings1.Default["MARKET"].ToString() == "G"))
                        {
                            return;
                        }

                        counteventtypes = 0;

                        this.ActAfterRaceReloadFromAPI();
                    }
                    else
                    {
                        // A null response re-enables the reload controls without incrementing the
                        // counter.
                        this.Focus();
                        ReloadButton.Enabled = true;
                        ReloadButton.Text = "Load Races";
                        mainGrid.Enabled = true;
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Market callback: a non-null UK response is processed, otherwise the AU one. It marshals
        /// through mainGrid because it edits grid rows and cells.
        /// </summary>
        private void GetMarketTask_OnGetGetMarket(BetBot.betfair.UK.exchange.GetMarketResp respUK, BetBot.betfair.AU.exchange.GetMarketResp respAU, BetBot.betfair.UK.exchange.GetSilksV2Resp respsilkUK, BetBot.betfair.AU.exchange.GetSilksV2Resp respsilkAU)
        {
            try
            {
                if (this.mainGrid.InvokeRequired)
                {
                    this.mainGrid.Invoke(new GetMarketTask_OnGetGetMarketDelegate(this.GetMarketTask_OnGetGetMarket), new object[] {
                        respUK,
                        respAU,
                        respsilkUK,
                        respsilkAU});
                }
                else
                {

                    string datefile;
                    StreamWriter wr;

                    if (respUK != null)
                    {
                        // Responses without a market or with an error code return before any file
                        // or grid change.
                        if (respUK.market == null)
                        {
                            return;
                        }

                        if (respUK.errorCode != BetBot.betfair.UK.exchange.APIErrorEnumType0.OK)
                        {
                            return;
                        }

                        datefile = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                        // Runner lines are appended to a file with the same date stamp as the
                        // races file.
                        wr = new StreamWriter("runners" + datefile + ".txt", true);

                        // The inner map is replaced rather than merged, so runners absent from the
                        // new response do not linger.
                        if (!AllRunners.ContainsKey(respUK.market.marketId))
                        {
                            AllRunners.Add(respUK.market.marketId, new Dictionary<int, string>());
                        }
                        else
                        {
                            AllRunners[respUK.market.marketId] = new Dictionary<int, string>();
                        }


                        // Built from the silks response only when it has exactly one display
                        // detail with silks; otherwise no saddle cloth is added.
                        List<BetBot.betfair.UK.exchange.RacingSilkV2> silkV2List = null;

                        for (int i = 0; i < respUK.market.runners.Length; i++)
                        {
                            string runnerName = respUK.market.runners[i].name.Trim();

                            int saddleCloth = 0;
                            string s = "";
                            // A name already starting with a digit is treated as numbered.
                            // Otherwise the silks saddle cloth is prefixed, so "Runner" with
                            // saddle cloth 4 becomes "4. Runner".
                            if (!int.TryParse(runnerName[0].ToString(), out saddleCloth))
                            {
                                if (respsilkUK != null)
                                {
                                    if (respsilkUK != null && respsilkUK.marketDisplayDetails.Length == 1 && respsilkUK.marketDisplayDetails[0].racingSilks != null)
                                    {
                                        silkV2List = new List<BetBot.betfair.UK.exchange.RacingSilkV2>(respsilkUK.marketDisplayDetails[0].racingSilks);
                                    }

                                    BetBot.betfair.UK.exchange.RacingSilkV2 rsv2 = silkV2List == null ? null : silkV2List.Find(

                                        delegate (BetBot.betfair.UK.exchange.RacingSilkV2 p)
                                        {
                                            return p.selectionId == respUK.market.runners[i].selectionId;
                                        }
                                        );
                                    s = rsv2 == null ? "" : rsv2.saddleCloth.ToString().Trim();

                                    if (s != "")
                                    {
                                        runnerName = s + ". " + runnerName;
                                    }
                                }
                            }

                            // Written to the global map and to the per-market map, so pending
                            // favourite cells below can resolve it.
                            runnersNames[respUK.market.runners[i].selectionId] = runnerName;
                            AllRunners[respUK.market.marketId][respUK.market.runners[i].selectionId] = runnerName;
                            // Each line holds four quoted fields: market id, selection id, display
                            // name and the saddle cloth text, empty when none was added.
                            wr.Write(string.Format(culture_GB, "\"{0}\";\"{1}\";\"{2}\";\"{3}\"\n", new object[] { respUK.market.marketId.ToString(), respUK.market.runners[i].selectionId, runnerName, s }));
                        }
                        wr.Close();

                        bool isbsp = (respUK.market.bspMarket);
                        runnersNamesMarkets.Add(respUK.market.marketId);

                        // Rows of this market are coloured with ColorRunnerNames to show their
                        // names are loaded; each row's marketId cell must parse as an int.
                        foreach (DataGridViewRow r in mainGrid.Rows)
                        {
                            int marketId = int.Parse(r.Cells["marketId"].Value.ToString());
                            if (marketId == respUK.market.marketId)
                            {
                                r.DefaultCellStyle.BackColor = ColorRunnerNames;
                            }
                        }


                        // Keys are collected and removed after the loop because removing from a
                        // Dictionary while enumerating it throws InvalidOperationException.
                        List<int> markedForRemove = new List<int>();
                        foreach (KeyValuePair<int, int> entry in namesToShow)
                        {
                            if (runnersNames.ContainsKey(entry.Value))
                            {

                                markedForRemove.Add(entry.Key);

                                // The name is appended to any existing favourite text, and a "|"
                                // follows when the row's lay cell contains one; the UK branch
                                // trims the name, the AU branch does not.
                                mainGrid.Rows[entry.Key].Cells["favourite"].Value = mainGrid.Rows[entry.Key].Cells["favourite"].Value?.ToString() + runnersNames[entry.Value].Trim();
                                if (mainGrid.Rows[entry.Key].Cells["lay"].Value.ToString().Contains("|"))
                                {
                                    mainGrid.Rows[entry.Key].Cells["favourite"].Value = mainGrid.Rows[entry.Key].Cells["favourite"].Value?.ToString() + "|";
                                }
                            }
                        }


                        foreach (int m in markedForRemove)
                        {
                            namesToShow.Remove(m);
                        }
                    }
                    else
                    if (respAU != null)
                    {
                        if (respAU.market == null)
                        {
                            return;
                        }

                        if (respAU.errorCode != BetBot.betfair.AU.exchange.APIErrorEnumType0.OK)
                        {
                            return;
                        }

                        // Only the AU branch resets the current directory to cur_directory, so its
                        // relative runners file path resolves there.
                        Directory.SetCurrentDirectory(Form1.cur_directory);
                        datefile = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") + selected_date.Day.ToString("00");
                        wr = new StreamWriter("runners" + datefile + ".txt", true);

                        if (!AllRunners.ContainsKey(respAU.market.marketId))
                        {
                            AllRunners.Add(respAU.market.marketId, new Dictionary<int, string>());
                        }
                        else
                        {
                            AllRunners[respAU.market.marketId] = new Dictionary<int, string>();
                        }

                        List<BetBot.betfair.AU.exchange.RacingSilkV2> silkV2List = null;

                        for (int i = 0; i < respAU.market.runners.Length; i++)
                        {
                            string runnerName = respAU.market.runners[i].name.Trim();

                            int saddleCloth = 0;
                            string s = "";
                            if (!int.TryParse(runnerName[0].ToString(), out saddleCloth))
                            {
                                if (respsilkAU != null)
                                {
                                    if (respsilkAU != null && respsilkAU.marketDisplayDetails.Length == 1 && respsilkAU.marketDisplayDetails[0].racingSilks != null)
                                    {
                                        silkV2List = new List<BetBot.betfair.AU.exchange.RacingSilkV2>(respsilkAU.marketDisplayDetails[0].racingSilks);
                                    }

                                    BetBot.betfair.AU.exchange.RacingSilkV2 rsv2 = silkV2List == null ? null : silkV2List.Find(

                                        delegate (BetBot.betfair.AU.exchange.RacingSilkV2 p)
                                        {
                                            return p.selectionId == respAU.market.runners[i].selectionId;
                                        }
                                        );
                                    s = rsv2 == null ? "" : rsv2.saddleCloth.ToString().Trim();

                                    if (s != "")
                                    {
                                        runnerName = s + ". " + runnerName;
                                    }
                                }
                            }

                            runnersNames[respAU.market.runners[i].selectionId] = runnerName;
                            AllRunners[respAU.market.marketId][respAU.market.runners[i].selectionId] = runnerName;
                            wr.Write(string.Format(culture_GB, "\"{0}\";\"{1}\";\"{2}\";\"{3}\"\n", new object[] { respAU.market.marketId.ToString(), respAU.market.runners[i].selectionId, runnerName, s }));
                        }
                        wr.Close();

                        bool isbsp = (respAU.market.bspMarket);

                        runnersNamesMarkets.Add(respAU.market.marketId);

                        foreach (DataGridViewRow r in mainGrid.Rows)
                        {
                            int marketId = int.Parse(r.Cells["marketId"].Value.ToString());
                            if (marketId == respAU.market.marketId)
                            {
                                r.DefaultCellStyle.BackColor = ColorRunnerNames;
                            }
                        }


                        List<int> markedForRemove = new List<int>();
                        foreach (KeyValuePair<int, int> entry in namesToShow)
                        {
                            if (runnersNames.ContainsKey(entry.Value))
                            {
                                markedForRemove.Add(entry.Key);

                                mainGrid.Rows[entry.Key].Cells["favourite"].Value = mainGrid.Rows[entry.Key].Cells["favourite"].Value?.ToString() + runnersNames[entry.Value];
                                if (mainGrid.Rows[entry.Key].Cells["lay"].Value.ToString().Contains("|"))
                                {
                                    mainGrid.Rows[entry.Key].Cells["favourite"].Value = mainGrid.Rows[entry.Key].Cells["favourite"].Value?.ToString() + "|";
                                }
                            }
                        }

                        foreach (int m in markedForRemove)
                        {
                            namesToShow.Remove(m);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
            }
        }


        /// <summary>
        /// True once the current BST time is within SECONDS_BEFORE_PLACE_BET seconds of the start
        /// or past it. With a setting of 60 and a start at 14:00:00, 13:59:30 gives -30 s and
        /// returns true, while 13:58:30 gives -90 s and returns false. A market missing from
        /// races_time throws KeyNotFoundException.
        /// </summary>
        private bool TimeToPlaceOnMarket(int marketId)
        {

            TimeSpan toStart = Utilities.ToBST(Now()).Subtract(races_time[marketId.ToString()]);

            if (toStart.TotalSeconds >= -int.Parse(BetBot.Settings1.Default["SECONDS_BEFORE_PLACE_BET"].ToString(), culture_GB))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
