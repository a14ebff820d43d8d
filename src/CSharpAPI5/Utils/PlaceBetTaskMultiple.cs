/*
 * Collects bets with AddBet and places them all in one request on the UK or AU exchange. Each
 * AddBet call appends one entry to every parallel list, so index i across the lists describes bet
 * i. PerformTask borrows a pooled session token, or logs in when none is pooled, builds one
 * exchange bet per index and sends the request. It then returns the reply's token to the pool and
 * passes the reply, with the per-bet arrays, to OnPlaceBet. Exceptions are not caught here.
 */
using System;
using System.Collections.Generic;
using BetBot;
using BetBot.betfair.UK.exchange;
using betfair = BetBot.betfair;

namespace CSharpAPI5.Utils {
    internal class PlaceBetTaskMultiple : IApiTask {
        public delegate void OnPlaceBetDelegate(int[] marketID, PlaceBetsResp resp, betfair.AU.exchange.PlaceBetsResp respAU, double[] minimumstake, double[] orig_price, int[] selectionID, string[] bettype);

        public static event OnPlaceBetDelegate OnPlaceBet;

        /// <summary>
        /// One exchange serves the whole batch: each AddBet overwrites this field, so the last call
        /// decides where every bet goes.
        /// </summary>
        private BettingExchangeType m_exchange;

        private List<int> m_marketID = new List<int>();
        private List<int> m_selectionID = new List<int>();
        private List<int> m_asianLineID = new List<int>();
        private List<string> m_betType = new List<string>();
        private List<double> m_odds = new List<double>();
        private List<double> m_size = new List<double>();
        private List<double> m_minimumstake = new List<double>();
        private List<double> m_orig_price = new List<double>();
        private List<bool> m_keepinplay = new List<bool>();

        /// <summary>
        /// Starts as the minimum stake and is overwritten in PerformTask with size minus minimum
        /// stake. Handlers receive these values in their minimumstake argument.
        /// </summary>
        private List<double> m_diff = new List<double>();

        public PlaceBetTaskMultiple() {
        }

        /// <summary>
        /// The asian line id and keep-in-play flag are stored per bet. Odds and size are used as
        /// given unless the size is under the minimum stake.
        /// </summary>
        public void AddBet(int marketID, int selectionID, int asianLineID, string betType, double odds, double size, BettingExchangeType exchange,  double minimumstake, double orig_price, bool keepinplay) {
            m_marketID.Add(marketID);
            m_selectionID.Add(selectionID);
            m_asianLineID.Add(asianLineID);
            m_betType.Add(betType);
            m_odds.Add(odds);
            m_exchange = exchange;
            m_size.Add(size);
            m_minimumstake.Add(minimumstake);
            m_orig_price.Add(orig_price);
            m_keepinplay.Add(keepinplay);
            m_diff.Add(minimumstake);
        }

        /// <summary>
        /// True once at least one bet has been added.
        /// </summary>
        public bool HasBets() {
            if (m_marketID.Count > 0) {
                return true;
            }
            return false;
        }

        public void PerformTask() {
            string sessionToken = SessionTokenManager.GetSessionToken();
            LoginTask.LogRequest(ToString());
            if (sessionToken == null) {
                sessionToken = LoginTask.Login().header.sessionToken;
            }

            if (m_exchange == BettingExchangeType.UK) {
                PlaceBetsReq req = new PlaceBetsReq();
                req.header = new APIRequestHeader();
                req.header.sessionToken = sessionToken;

                List<PlaceBets> bets = new List<PlaceBets>();
                // The lists share one length, so counting selection ids covers every bet.
                for (int i = 0; i < m_selectionID.Count; i++) {
                    PlaceBets bet = new PlaceBets();
                    bet.asianLineId = m_asianLineID[i];
                    bet.marketId = m_marketID[i];
                    // A stake under the minimum is raised to the minimum and placed at price 1.01
                    // for a lay or 1000 for a back, instead of the requested odds. For example, a
                    // lay of size 2 with minimum 4 becomes size 4 at 1.01.
                    if (m_size[i] < m_minimumstake[i]) {
                        bet.size = m_minimumstake[i];
                        if (m_betType[i].ToLower() == "l") {
                            bet.price = 1.01;
                        } else {
                            bet.price = 1000;
                        }
                    } else {
                        bet.size = m_size[i];
                        bet.price = m_odds[i];
                    }
                    bet.selectionId = m_selectionID[i];
                    // Type letters are case-insensitive; any string other than b or l leaves
                    // betType unset.
                    if (m_betType[i].ToLower() == "b") {
                        bet.betType = BetTypeEnum.B;
                    }
                    if (m_betType[i].ToLower() == "l") {
                        bet.betType = BetTypeEnum.L;
                    }
                    // With the BSP setting at "1", bets use category M; otherwise they use E.
                    if (Settings1.Default.BSP == "1") {
                        bet.betCategoryType = BetCategoryTypeEnum.M;
                    } else {
                        bet.betCategoryType = BetCategoryTypeEnum.E;
                    }
                    // Persistence is IP only when the bet asked to stay in play and the BSP
                    // setting is not "1"; the AU branch always uses NONE.
                    if (m_keepinplay[i] && Settings1.Default.BSP != "1") {
                        bet.betPersistenceType = BetPersistenceTypeEnum.IP;
                    } else {
                        bet.betPersistenceType = BetPersistenceTypeEnum.NONE;
                    }

                    // Lay liability is size times (price - 1), rounded to 2 places, so a lay of 10
                    // at 3.5 gives 25. A back bet's liability is its stake.
                    if (m_betType[i].ToLower() == "l") {
                        bet.bspLiability = Math.Round(bet.size.Value * (bet.price - 1), 2);
                    } else {
                        bet.bspLiability = bet.size.Value;
                    }

                    // The value is negative when the stake was raised: size 2 with minimum 4 gives
                    // -2, while size 10 with minimum 4 gives 6.
                    m_diff[i] = m_size[i] - m_minimumstake[i];

                    bets.Add(bet);
                }
                
                req.bets = bets.ToArray();
                PlaceBetsResp resp = Utilities.GetBFExchangeService_UK().placeBets(req);

                bool isSuccess = resp.errorCode == PlaceBetsErrorEnum.OK;
                if (isSuccess) {
                    double sizematched = resp.betResults[0].sizeMatched;
                }
                // The token from the reply header goes back to the pool.
                SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);


                if (OnPlaceBet != null) {
                    // Handlers get the UK reply with the AU slot null, plus the per-bet arrays in
                    // AddBet order.
                    OnPlaceBet(m_marketID.ToArray(), resp, null, m_diff.ToArray(), m_orig_price.ToArray(), m_selectionID.ToArray(), m_betType.ToArray());
                }
            } else if (m_exchange == BettingExchangeType.AUS) {
                betfair.AU.exchange.PlaceBetsReq req = new betfair.AU.exchange.PlaceBetsReq();
                req.header = new betfair.AU.exchange.APIRequestHeader();
                req.header.sessionToken = sessionToken;

                List<betfair.AU.exchange.PlaceBets> bets = new List<betfair.AU.exchange.PlaceBets>();
                for (int i = 0; i < m_selectionID.Count; i++) {
                    betfair.AU.exchange.PlaceBets bet = new betfair.AU.exchange.PlaceBets();
                    bet.asianLineId = m_asianLineID[i];
                    bet.marketId = m_marketID[i];
                    // The same stake, price, type and liability rules apply as in the UK branch.
                    if (m_size[i] < m_minimumstake[i]) {
                        bet.size = m_minimumstake[i];
                        if (m_betType[i].ToLower() == "l") {
                            bet.price = 1.01;
                        } else {
                            bet.price = 1000;
                        }
                    } else {
                        bet.size = m_size[i];
                        bet.price = m_odds[i];
                    }
                    bet.selectionId = m_selectionID[i];
                    if (m_betType[i].ToLower() == "b") {
                        bet.betType = betfair.AU.exchange.BetTypeEnum.B;
                    }
                    if (m_betType[i].ToLower() == "l") {
                        bet.betType = betfair.AU.exchange.BetTypeEnum.L;
                    }
                    if (Settings1.Default.BSP == "1") {
                        bet.betCategoryType = betfair.AU.exchange.BetCategoryTypeEnum.M;
                    } else {
                        bet.betCategoryType = betfair.AU.exchange.BetCategoryTypeEnum.E;
                    }
                    // AU bets never persist in play, whatever the keep-in-play flag says.
                    bet.betPersistenceType = betfair.AU.exchange.BetPersistenceTypeEnum.NONE;

                    if (m_betType[i].ToLower() == "l") {
                        bet.bspLiability = Math.Round(bet.size.Value * (bet.price - 1), 2);
                    } else {
                        bet.bspLiability = bet.size.Value;
                    }

                    m_diff[i] = m_size[i] - m_minimumstake[i];

                    bets.Add(bet);
                }

                req.bets = bets.ToArray();
                betfair.AU.exchange.PlaceBetsResp resp = Utilities.GetBFExchangeService_AU().placeBets(req);
                bool isSuccess = resp.errorCode == betfair.AU.exchange.PlaceBetsErrorEnum.OK;
                if (isSuccess) {
                    double sizematched = resp.betResults[0].sizeMatched;
                }
                SessionTokenManager.ReturnSessionToken(resp.header.sessionToken);

                if (OnPlaceBet != null) {
                    // The AU reply goes in the third argument, with the UK slot null.
                    OnPlaceBet(m_marketID.ToArray(), null, resp, m_diff.ToArray(), m_orig_price.ToArray(), m_selectionID.ToArray(), m_betType.ToArray());
                }
            }
        }
    }
}
