/*
 * Places a single back or lay bet on the UK or AUS exchange and reports the outcome through the
 * static OnPlaceBet event. A stake below the minimum is raised to the minimum and sent at a fixed
 * extreme price. A normal stake uses the given odds, or the separate range odds when the BSP
 * setting is "1". If the call succeeds overall but the bet is rejected for invalid persistence
 * while IP was requested, the same request is resent once with persistence NONE. The event
 * receives the response together with the stake difference, the original price, the selection and
 * the bet type.
 */
using BetBot;
using BetBot.betfair.UK.exchange;
using System;

namespace CSharpAPI5.Utils
{
    internal class PlaceBetTask : IApiTask
    {
        /// <summary>
        /// minimumstake receives m_size - m_minimumstake, not the minimum itself. Example: a 1.50
        /// stake with a 2.00 minimum gives -0.50, and a 5.00 stake gives 3.00.
        /// </summary>
        public delegate void OnPlaceBetDelegate(int marketID, PlaceBetsResp resp, BetBot.betfair.AU.exchange.PlaceBetsResp respAU, double minimumstake, double orig_price, int selectionID, string bettype);

        public static event OnPlaceBetDelegate OnPlaceBet;

        private int m_marketID;
        private int m_selectionID;
        private int m_asianLineID;
        /// <summary>
        /// Compared case-insensitively with "b" and "l". Any other value leaves bet.betType at the
        /// value the new object started with.
        /// </summary>
        private string m_betType;
        private double m_odds;
        private double m_size;
        private BettingExchangeType m_exchange;
        private double m_minimumstake;
        private double m_orig_price;
        private bool m_keepinplay;

        /// <summary>
        /// Used as the price in place of m_odds when the BSP setting is "1" and the stake meets the
        /// minimum.
        /// </summary>
        private double m_bsprangeodds;

        public PlaceBetTask(int marketID, int selectionID, int asianLineID, string betType, double odds, double size, BettingExchangeType exchange, double minimumstake, double orig_price, bool keepinplay, double bsprangeodds)
        {
            m_marketID = marketID;
            m_selectionID = selectionID;
            m_asianLineID = asianLineID;
            m_betType = betType;
            m_odds = odds;
            m_exchange = exchange;
            m_size = size;
            m_minimumstake = minimumstake;
            m_orig_price = orig_price;
            m_keepinplay = keepinplay;

            m_bsprangeodds = bsprangeodds;
        }

        public void PerformTask()
        {
            string sessionToken = SessionTokenManager.GetSessionToken();
            LoginTask.LogRequest(this.ToString());

            if (sessionToken == null)
            {
                sessionToken = LoginTask.Login().header.sessionToken;
            }

            if (m_exchange == BettingExchangeType.UK)
            {
                BetBot.betfair.UK.exchange.PlaceBetsReq placeBetReq = new BetBot.betfair.UK.exchange.PlaceBetsReq();
                placeBetReq.header = new BetBot.betfair.UK.exchange.APIRequestHeader();
                placeBetReq.header.sessionToken = sessionToken;
                BetBot.betfair.UK.exchange.PlaceBets bet = new BetBot.betfair.UK.exchange.PlaceBets();
                bet.asianLineId = m_asianLineID;
                bet.marketId = m_marketID;

                // A stake below the minimum is sent at the minimum size, priced 1.01 for a lay and
                // 1000 for anything else. The caller learns the shortfall through the event's
                // minimumstake argument.
                if (m_size < m_minimumstake)
                {
                    bet.size = m_minimumstake;

                    if (m_betType.ToLower() == "l")
                    {
                        bet.price = 1.01;
                    }
                    else
                    {
                        bet.price = 1000;
                    }
                }
                else
                {
                    bet.size = m_size;
                    // The BSP setting is read from application settings on each call, so a change
                    // applies to the next bet placed.
                    if (Settings1.Default.BSP != "1")
                    {
                        bet.price = m_odds;
                    }
                    else
                    {
                        bet.price = m_bsprangeodds;
                    }
                }

                bet.selectionId = m_selectionID;

                if (m_betType.ToLower() == "b")
                {
                    bet.betType = BetTypeEnum.B;
                }

                if (m_betType.ToLower() == "l")
                {
                    bet.betType = BetTypeEnum.L;
                }

                // The same setting picks the bet category, L when "1" and E otherwise, and below
                // it rules out IP persistence.
                if (Settings1.Default.BSP == "1")
                {
                    bet.betCategoryType = BetCategoryTypeEnum.L;
                }
                else
                {
                    bet.betCategoryType = BetCategoryTypeEnum.E;
                }

                // IP persistence is requested only when the caller asked to keep the bet in play
                // and the BSP setting is not "1".
                if (m_keepinplay && Settings1.Default.BSP != "1")
                {
                    bet.betPersistenceType = BetPersistenceTypeEnum.IP;
                }
                else
                {
                    bet.betPersistenceType = BetPersistenceTypeEnum.NONE;
                }

                //exposure must be calculated correct or bets partially matched will result in expsoure mismatch
                if (m_betType.ToLower() == "l")
                {
                    // Lay liability is size times (odds - 1), rounded to 2 decimals. Example: size
                    // 10 at odds 3.5 gives 25.00. A back bet's liability is its size.
                    bet.bspLiability = Math.Round((double)bet.size * (m_odds - 1), 2);
                }
                else
                {
                    bet.bspLiability = (double)bet.size;
                }

                placeBetReq.bets = new BetBot.betfair.UK.exchange.PlaceBets[] { bet };
                PlaceBetsResp response = Utilities.GetBFExchangeService_UK().placeBets(placeBetReq);
                // The retry is tried only when the whole call returned OK and at least one result
                // came back. Only the first result is checked because one bet is sent.
                if (response.errorCode == BetBot.betfair.UK.exchange.PlaceBetsErrorEnum.OK)
                {
                    if(response.betResults.Length > 0)
                        if (response.betResults[0].resultCode == BetBot.betfair.UK.exchange.PlaceBetsResultEnum.INVALID_PERSISTENCE && placeBetReq.bets[0].betPersistenceType == BetPersistenceTypeEnum.IP)
                        {
                            // Only persistence changes on the same request object before it is
                            // resent. The second response replaces the first and is the one the
                            // event receives.
                            placeBetReq.bets[0].betPersistenceType = BetPersistenceTypeEnum.NONE;
                            response = Utilities.GetBFExchangeService_UK().placeBets(placeBetReq);
                        }
                }

                // The token comes from whichever response was kept, which is the retry's if one
                // was made.
                SessionTokenManager.ReturnSessionToken(response.header.sessionToken);

                if (OnPlaceBet != null)
                {
                    // The debug line is written only when a subscriber exists, and only on the UK
                    // path.
                    Utilities.write("\n" + DateTime.Now.ToLongTimeString() + ": PlaceBetTask", "debug_" + Utilities.GetWeekNumber(Form1.Now()) + ".txt");
                    OnPlaceBet(m_marketID, response, null, m_size - m_minimumstake, m_orig_price, m_selectionID, m_betType);
                }
            }

            // The AUS branch repeats the UK steps with the AU service types. A change to one
            // branch needs the same change in the other.
            if(m_exchange == BettingExchangeType.AUS)
            {
                BetBot.betfair.AU.exchange.PlaceBetsReq placeBetReq = new BetBot.betfair.AU.exchange.PlaceBetsReq();
                placeBetReq.header = new BetBot.betfair.AU.exchange.APIRequestHeader();
                placeBetReq.header.sessionToken = sessionToken;
                BetBot.betfair.AU.exchange.PlaceBets bet = new BetBot.betfair.AU.exchange.PlaceBets();
                bet.asianLineId = m_asianLineID;
                bet.marketId = m_marketID;

                if (m_size < m_minimumstake)
                {
                    bet.size = m_minimumstake;

                    if (m_betType.ToLower() == "l")
                    {
                        bet.price = 1.01;
                    }
                    else
                    {
                        bet.price = 1000;
                    }
                }
                else
                {
                    bet.size = m_size;
                    if (Settings1.Default.BSP != "1")
                    {
                        bet.price = m_odds;
                    }
                    else
                    {
                        bet.price = m_bsprangeodds;
                    }
                }

                bet.selectionId = m_selectionID;

                if (m_betType.ToLower() == "b")
                {
                    bet.betType = BetBot.betfair.AU.exchange.BetTypeEnum.B;
                }

                if (m_betType.ToLower() == "l")
                {
                    bet.betType = BetBot.betfair.AU.exchange.BetTypeEnum.L;
                }

                if (Settings1.Default.BSP == "1")
                {
                    bet.betCategoryType = BetBot.betfair.AU.exchange.BetCategoryTypeEnum.L;
                }
                else
                {
                    bet.betCategoryType = BetBot.betfair.AU.exchange.BetCategoryTypeEnum.E;
                }

                if (m_keepinplay && Settings1.Default.BSP != "1")
                {
                    bet.betPersistenceType = BetBot.betfair.AU.exchange.BetPersistenceTypeEnum.IP;
                }
                else
                {
                    bet.betPersistenceType = BetBot.betfair.AU.exchange.BetPersistenceTypeEnum.NONE;
                }

                //exposure must be calculated correct or bets partially matched will result in expsoure mismatch
                if (m_betType.ToLower() == "l")
                {
                    bet.bspLiability = Math.Round((double)bet.size * (m_odds - 1), 2);
                }
                else
                {
                    bet.bspLiability = (double)bet.size;
                }

                placeBetReq.bets = new BetBot.betfair.AU.exchange.PlaceBets[] { bet };
                BetBot.betfair.AU.exchange.PlaceBetsResp response_AU = Utilities.GetBFExchangeService_AU().placeBets(placeBetReq);
                if (response_AU.errorCode == BetBot.betfair.AU.exchange.PlaceBetsErrorEnum.OK)
                {
                    if(response_AU.betResults.Length > 0)
                        if (response_AU.betResults[0].resultCode == BetBot.betfair.AU.exchange.PlaceBetsResultEnum.INVALID_PERSISTENCE && placeBetReq.bets[0].betPersistenceType == BetBot.betfair.AU.exchange.BetPersistenceTypeEnum.IP)
                        {
                            placeBetReq.bets[0].betPersistenceType = BetBot.betfair.AU.exchange.BetPersistenceTypeEnum.NONE;
                            response_AU = Utilities.GetBFExchangeService_AU().placeBets(placeBetReq);
                        }
                }

                SessionTokenManager.ReturnSessionToken(response_AU.header.sessionToken);

                if (OnPlaceBet != null)
                {
                    // respUK is null here, so handlers tell the exchange by which response
                    // argument is set.
                    OnPlaceBet(m_marketID, null, response_AU, m_size - m_minimumstake, m_orig_price, m_selectionID, m_betType);
                }
            }
        }
    }
}
