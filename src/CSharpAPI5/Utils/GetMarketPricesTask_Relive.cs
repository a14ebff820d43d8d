/*
 * Builds a market-prices reply from recorded tab-separated rows instead of calling the exchange.
 * It finds the newest recorded snapshot in Form1 that holds the market and turns its rows into a
 * MarketPrices object with one runner per row. That object is serialized to XML in the reply's
 * marketPrices string. OnGetMarketPrices is then raised with the UK reply, a null AU reply and a
 * null market. Exceptions are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BetBot;
using BetBot.betfair.UK.exchange;
using GBE_Data.DataObjects;
using Market = GBE_Data.DataObjects.Market;
using Price = BetBot.betfair.UK.exchange.Price;
using betfair = BetBot.betfair;

namespace CSharpAPI5.Utils {
    public class GetMarketPricesTask_Relive : IApiTask {
        public delegate void OnGetMarketPricesReliveDelegate(GetMarketPricesCompressedResp respUK, betfair.AU.exchange.GetMarketPricesCompressedResp respAU, Market market, bool toplace);

        public static event OnGetMarketPricesReliveDelegate OnGetMarketPrices;

        private int m_market;
        private bool m_toplace;

        /// <summary>
        /// Holds eight digits of Form1.selected_date (year, month and day, zero-padded), fixed when
        /// the task is constructed.
        /// </summary>
        private string datestamp = Form1.selected_date.Year.ToString("0000") + Form1.selected_date.Month.ToString("00") + Form1.selected_date.Day.ToString("00");
        public static FileStream sr;

        public GetMarketPricesTask_Relive(int marketID, bool toplace) {
            m_market = marketID;
            m_toplace = toplace;
        }

        public void PerformTask() {
            try {
                DateTime dt = Form1.Now();

                List<string> marketrows = null;

                // Walks the snapshot keys in Form1.rl_tl backwards from index Form1.rl_tl_i, so
                // the newest snapshot that holds this market wins.
                for (int i = Form1.rl_tl_i; i >= 0; i--) {
                    if (Form1.rl[Form1.rl_tl[i]].ContainsKey(m_market)) {
                        marketrows = Form1.rl[Form1.rl_tl[i]][m_market];
                        break;
                    }
                }

                GetMarketPricesCompressedResp resp = new GetMarketPricesCompressedResp();

                MarketPrices mp = null;

                // A market absent from every snapshot is reported CLOSED with one empty runner
                // entry.
                if (marketrows == null) {
                    mp = new MarketPrices();
                    mp.marketId = m_market;
                    mp.marketStatus = MarketStatusEnum.CLOSED;
                    mp.runnerPrices = new RunnerPrices[] { new RunnerPrices() };
                } else {
                    foreach (string row in marketrows) {
                        string[] items = row.Split('\t');

                        if (mp == null) {
                            mp = new MarketPrices();
                            mp.marketId = int.Parse(items[1]);
                            if (items[5] == "C") {
                                mp.marketStatus = MarketStatusEnum.CLOSED;
                            } else if (items[5] == "S") {
                                mp.marketStatus = MarketStatusEnum.SUSPENDED;
                            } else {
                                mp.marketStatus = MarketStatusEnum.ACTIVE;
                            }
                            if (items[5] == "I") {
                                mp.delay = 5;
                            }
                        }

                        // Each row adds one runner. Field 2 is the selection id, fields 3 and 4
                        // are the back and lay prices, and fields 7 and 8 are the optional
                        // amounts, all parsed with Form1.culture_GB. For example, field 3 "2.5"
                        // and field 7 "100" give a back price of 2.5 with 100 available. An empty
                        // price leaves that side's array null.
                        RunnerPrices rp = new RunnerPrices();
                        rp.selectionId = int.Parse(items[2]);

                        Price back = new Price();
                        if (items[3] != "") {
                            back.betType = BetTypeEnum.B;
                            back.price = double.Parse(items[3], Form1.culture_GB);
                            if (items.Length > 7 && items[7] != "") {
                                back.amountAvailable = double.Parse(items[7], Form1.culture_GB);
                            }
                            rp.bestPricesToBack = new Price[] { back };
                        }

                        Price lay = new Price();
                        if (items[4] != "") {
                            lay.betType = BetTypeEnum.L;
                            lay.price = double.Parse(items[4], Form1.culture_GB);
                            if (items.Length > 8 && items[8] != "") {
                                lay.amountAvailable = double.Parse(items[8], Form1.culture_GB);
                            }
                            rp.bestPricesToLay = new Price[] { lay };
                        }

                        if (mp.runnerPrices == null) {
                            mp.runnerPrices = new RunnerPrices[] { rp };
                        } else {
                            // Arrays cannot grow, so for each row the runners are copied to a
                            // list, extended and copied back.
                            List<RunnerPrices> list = new List<RunnerPrices>(mp.runnerPrices);
                            list.Add(rp);
                            mp.runnerPrices = list.ToArray();
                        }
                    }
                }

                StringWriter sw = new StringWriter();
                XmlSerializer xs = new XmlSerializer(typeof(MarketPrices));
                xs.Serialize(sw, mp);
                resp.marketPrices = sw.ToString();

                if (resp != null) {
                    OnGetMarketPrices(resp, null, null, m_toplace);
                }
            } catch (Exception ex) {
                Utilities.Exc(ex);
            }
        }
    }
}
