/*
 * Builds fixed lookup lists for a selection screen: market types paired with event types, event
 * type names, quick-select labels and two-letter country codes. Every method tests whether its
 * Exchange argument is Exchange.Betdaq and otherwise falls through to a second list, so any other
 * enum value gets the list written under the Betfair region. MarketTypeListChecked is the only
 * method that calls another one: it rebuilds the full market list and keeps the rows whose event
 * type is named in a comma-separated string, along with any "All" row. Nothing is cached or shared
 * between calls, and each call builds and returns a new list.
 */
using System.Collections.Generic;
using System.Linq;

namespace BetBotPro.Models.Betfair
{
    /// <summary>
    /// Declares no fields, so an instance keeps no state between calls and any two instances return
    /// equal lists for equal arguments. Each method depends only on its arguments: the Exchange
    /// value and, for MarketTypeListChecked, the comma-separated text. All data is written inline
    /// as literals, so changing what can be picked means editing the lists here. The EventType
    /// strings in MarketTypeListFull are compared by MarketTypeListChecked with exact,
    /// case-sensitive equality. If a row's spelling changes but the names passed in do not, that
    /// row drops out of filtered results without any error.
    /// </summary>
    public class BetfairMarketType
    {
        /// <summary>
        /// Returns every known market type paired with its event type for the chosen exchange. The
        /// two branches differ in shape as well as content. The Betdaq list holds display-style
        /// names such as "Match Betting" and has no "All" row. The other list starts with one {All,
        /// All} row followed by upper-case underscore codes such as MATCH_ODDS. The same MarketType
        /// text appears under several event types ("Winner" under most Betdaq sports, MATCH_ODDS
        /// under many in the other list), so a row is told apart by the pair of EventType and
        /// MarketType, never by MarketType alone.
        /// </summary>
        public List<MarketTypeComboBoxClass> MarketTypeListFull(Exchange ex)
        {
            // Only Exchange.Betdaq takes this branch. Every other value of Exchange reaches the
            // list after this block, so the method has no error path for an unexpected value. It
            // returns the non-Betdaq list for it instead.
            if (ex == Exchange.Betdaq)
            {
                // Rows are grouped by event type inside regions, and the list order is exactly the
                // order written. MarketTypeListChecked keeps that order, so moving a region here
                // reorders filtered results too. Sixteen event types have rows here: American
                // Football, Basketball, Boxing, Cricket, Darts, Formula 1, Golf, Greyhound Racing,
                // Horse Racing, Ice Hockey, Politics, Rugby Union, Snooker, Soccer, Tennis and
                // Virtual Sports. The other names offered by EventTypeList for Betdaq, such as
                // Chess, Cycling or Rugby League, have no rows at all.
                List<MarketTypeComboBoxClass> marketTypeList = new List<MarketTypeComboBoxClass>
                {
                    #region Betdaq - American Football

                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "1st Touchdown Type"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Anytime Touchdown Scorer"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Double Result"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "First Score of Game"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "First Touchdown Scorer"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Highest Scoring Half"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Money Line"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Quarter With Most Points"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Team to Score First"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Team to Score Last"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Winner"},
                    new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "Winning Margin"},

                    #endregion

                    #region Betdaq - Basketball

                    new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "Highest Scoring Quarter"},
                    new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "Money Line"},
                    new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "Team to Score First"},
                    new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Boxing

                    new MarketTypeComboBoxClass {EventType = "Boxing", MarketType = "Match Betting"},

                    #endregion

                    #region Betdaq - Cricket

                    new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "Match Betting"},
                    new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "Tied Match"},
                    new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Darts

                    new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "Match Betting"},
                    new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "Set Betting"},
                    new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "Total Sets"},
                    new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Formula 1

                    new MarketTypeComboBoxClass {EventType = "Formula 1", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Formula 1", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Golf

                    new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "2 Ball Betting"},
                    new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "Top 4"},
                    new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Greyhound Racing

                    new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "Forecast Market"},
                    new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "Place Market"},
                    new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "To Win"},
                    new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "Trap Challenge"},
                    new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "Winner"},
                    new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "Win or Each Way"},

                    #endregion

                    #region Betdaq - Horse Racing

                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "2 Place Market"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "3 Place Market"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "4 Place Market"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "5 Place Market"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Ante Post"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Each Way Market"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Place Market"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Reverse Forecast"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Straight Forecast"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Top 2 Finish"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Top 3 Finish"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Winner"},
                    new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "Win or Each Way"},

                    #endregion

                    #region Betdaq - Ice Hockey

                    new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "Double Chance 60 mins only"},
                    new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "Highest Scoring Period"},
                    new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "Match Betting 60 mins only"},
                    new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "Money Line"},
                    new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "Total Goals Odd/Even"},
                    new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Politics

                    new MarketTypeComboBoxClass {EventType = "Politics", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Politics", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Rugby Union

                    new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Snooker

                    new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "Match Betting"},
                    new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Soccer

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st goal"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (0)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (-0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (0.5/1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (-0.5/1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (0/0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (-0/0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (-1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (-1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (1.5/2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (-1.5/2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (1/1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (-1/1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - handicap (2/2.5)"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (0.5/1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (1.5/2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (1/1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (2.5/3)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (2/2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half - total (3)"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st Half Under Over - Goals (0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st Half Under Over - Goals (1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st Half Under Over - Goals (2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st Half Under Over"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st Half Under Over"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1st half"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1x2 & both teams to score"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1x2 & total (1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1x2 & total (2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1x2 & total (3.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "1x2 & total (4.5)"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (+0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (+1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (+2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (+3)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (+4)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (0)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (-0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (-1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (-2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (-3)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Asian Handicap (-4)"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Both Teams To Score"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Correct Score max"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Correct Score"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Correct Score"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Double Chance"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Draw No Bet"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "First-Half Result"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Half Time Score"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Halftime/fulltime"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (0)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (0.5/1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-0.5/1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (0/0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-0/0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (1.5/2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-1.5/2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (1/1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-1/1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (2.5/3)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-2.5/3)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (2/2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-2/2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (3)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-3)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (3.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-3.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (3.5/4)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-3.5/4)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (3/3.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-3/3.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (4)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-4)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (4.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-4.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (4.5/5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-4.5/5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (4/4.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Handicap (-4/4.5)"},


                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Match Odds"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Odd/even"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total & both teams to score (2.5)"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (0.5/1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (1)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (1.5/2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (1/1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (2)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (2.5/3)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (2/2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (3)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (3.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (3.5/4)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (3/3.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (4)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (4.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (4.5/5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (4/4.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (5.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (5.5/6)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (5/5.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (6)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (6.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (6.5/7)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total (6/6.5)"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total Corners (10.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total Corners (7.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total Corners (8.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Total Corners (9.5)"},

                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Under/Over - Goals (0.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Under/Over - Goals (1.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Under/Over - Goals (2.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Under/Over - Goals (3.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Under/Over - Goals (4.5)"},
                    new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "Under/Over - Goals (5.5)"},

                    #endregion

                    #region Betdaq - Tennis

                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "1st Set - Correct Score Betting"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "1st set - winner"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "2nd set - winner"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "Match Betting"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "Set 2 Winner"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "Set Betting"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "Tie-break in the 1st set?"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "To win the 1st set"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "Total Games - Odd/Even"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "Total Sets"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "Will there be a tiebreak in the match?"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "Winner"},

                    #endregion

                    #region Betdaq - Virtual Sports

                    new MarketTypeComboBoxClass {EventType = "Virtual Sports", MarketType = "Correct Score"},
                    new MarketTypeComboBoxClass {EventType = "Virtual Sports", MarketType = "Match Odds"},
                    new MarketTypeComboBoxClass {EventType = "Virtual Sports", MarketType = "Over/Under 2.5"},
                    new MarketTypeComboBoxClass {EventType = "Virtual Sports", MarketType = "Total Goals"},
                    new MarketTypeComboBoxClass {EventType = "Virtual Sports", MarketType = "Win Market"},
                    new MarketTypeComboBoxClass {EventType = "Virtual Sports", MarketType = "Winner"}

                    #endregion
                };

                // Returns the list just built. A new list and new row objects are created on every
                // call, so a caller may sort, filter or edit the result without changing what
                // later calls or other callers receive.
                return marketTypeList;
            }

            // Any exchange other than Betdaq gets this list. Its first row, {All, All}, is the row
            // MarketTypeListChecked keeps whatever the filter text says. Because that method
            // preserves source order, this row stays at the head of every filtered result from
            // this branch. The remaining rows use upper-case codes with underscores, such as
            // OVER_UNDER_25 or HALF_TIME_FULL_TIME. Event types offered by EventTypeList but
            // absent here (Current Affairs, Financial Bets, Olympics 2016) cannot be matched by
            // any row except the All row.
            List<MarketTypeComboBoxClass> m = new List<MarketTypeComboBoxClass>
            {
                new MarketTypeComboBoxClass{ EventType="All", MarketType="All"},
                #region Betfair - Full Market List

                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "1ST_TOUCHDOWN_SCORER"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "FIRST_SCORING_PLAY"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "HALF_HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "HALF_MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "HALF_TIME_FULL_TIME"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "HALF_TOTAL_POINTS"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "HCAP_PTS_DOUBLE"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "ODD_OR_EVEN"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "PLAYER_PERFORMANCE"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "QUARTER_HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "QUARTER_MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "QUARTER_TOTAL_POINTS"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "RT_MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "SEASON_SPECIALS"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "TO_SCORE_A_TOUCHDOWN"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "TOTAL_POINTS"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "TOTAL_TEAM_POINTS"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "TOURNAMENT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "UNDIFFERENTIATED"},
                new MarketTypeComboBoxClass {EventType = "American Football", MarketType = "WINNING_MARGIN"},

                new MarketTypeComboBoxClass {EventType = "Australian Rules", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Australian Rules", MarketType = "TO_REACH_FINAL"},
                new MarketTypeComboBoxClass {EventType = "Australian Rules", MarketType = "UNUSED"},
                new MarketTypeComboBoxClass {EventType = "Baseball", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Baseball", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Baseball", MarketType = "COMBINED_TOTAL"},
                new MarketTypeComboBoxClass {EventType = "Baseball", MarketType = "OUTRIGHT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "HALF_HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "HALF_MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "HALF_TIME_FULL_TIME"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "HALF_TOTAL_POINTS"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "QUARTER_HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "QUARTER_MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "QUARTER_TOTAL_POINTS"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "SERIES_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "SPECIAL"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "TOTAL_POINTS"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "TOURNAMENT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Basketball", MarketType = "UNDIFFERENTIATED"},
                new MarketTypeComboBoxClass {EventType = "Bowls", MarketType = "MATCH_ODDS"},

                new MarketTypeComboBoxClass {EventType = "Boxing", MarketType = "GO_THE_DISTANCE"},
                new MarketTypeComboBoxClass {EventType = "Boxing", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Boxing", MarketType = "METHOD_OF_VICTORY"},
                new MarketTypeComboBoxClass {EventType = "Boxing", MarketType = "ROUND_BETTING"},
                new MarketTypeComboBoxClass {EventType = "Chess", MarketType = "UNUSED"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "1ST_DISMISSAL_METHOD"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "CENTURY_SCORED"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "COMPLETED_MATCH"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "DRAW_NO_BET"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "FIFTY_SCORED"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "FIRST_OVER_RUNS"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "HIGHEST_OVER_TOTAL"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "INNINGS_RUNS"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "MOST_FOURS"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "OPENING_PARTNERSHIP"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "SERIES_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "SPECIAL"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TEST_MATCH_END"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TIED_MATCH"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TO_SCORE_100"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TO_SCORE_25"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TO_SCORE_50"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TOP_BATSMAN"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TOP_WICKETS_TAKER"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TOTAL_FOURS"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TOTAL_SIXES"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "TOURNAMENT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Cricket", MarketType = "UNDIFFERENTIATED"},
                new MarketTypeComboBoxClass {EventType = "Cycling", MarketType = "OUTRIGHT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "CORRECT_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "DRAW_NO_BET"},
                new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "HIGHEST_CO_PLAYER"},
                new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "MOST_180S"},
                new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "OUTRIGHT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "SPECIAL"},
                new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "UNDIFFERENTIATED"},
                new MarketTypeComboBoxClass {EventType = "Darts", MarketType = "UNUSED"},
                new MarketTypeComboBoxClass {EventType = "Gaelic Games", MarketType = "OUTRIGHT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "MAKE_THE_CUT"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "ROUND_LEADER"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "SEASON_SPECIALS"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "THREE_BALLS"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "TOP_EUROPEAN"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "TOP_N_FINISH"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "TOURN_MATCHBET_NOTIE"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "TWO_BALLS"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "UNUSED"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "WINNER"},
                new MarketTypeComboBoxClass {EventType = "Golf", MarketType = "WINNING_MARGIN"},
                new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "ANTEPOST_WIN"},
                new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "EXACTA"},
                new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "FORECAST"},
                new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "MATCH_BET"},
                new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "PLACE"},
                new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "QUINELLA"},
                new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "TRAP_CHALLENGE"},
                new MarketTypeComboBoxClass {EventType = "Greyhound Racing", MarketType = "WIN"},
                new MarketTypeComboBoxClass {EventType = "Handball", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Handball", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Handball", MarketType = "OUTRIGHT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Handball", MarketType = "TOTAL_GOALS"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "ANTEPOST_WIN"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "DAILY_WIN_DIST"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "EACH_WAY"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "FORECAST"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "MATCH_BET"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "OTHER_PLACE"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "PLACE"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "QUINELLA"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "RACE_WIN_DIST"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "REV_FORECAST"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "SPECIAL"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "STEWARDS"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "UNUSED"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "WIN"},
                new MarketTypeComboBoxClass {EventType = "Horse Racing", MarketType = "WITHOUT_FAV"},
                new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "MONEY_LINE"},
                new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "REGULAR_TIME_GOALS"},
                new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "TO_QUALIFY"},
                new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "TOURNAMENT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Ice Hockey", MarketType = "UNDIFFERENTIATED"},
                new MarketTypeComboBoxClass {EventType = "Mixed Martial Arts", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Mixed Martial Arts", MarketType = "METHOD_OF_VICTORY"},
                new MarketTypeComboBoxClass {EventType = "Motor Sport", MarketType = "UNDIFFERENTIATED"},
                new MarketTypeComboBoxClass {EventType = "Motor Sport", MarketType = "WINNER"},
                new MarketTypeComboBoxClass {EventType = "Politics", MarketType = "NONSPORT"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "FIRST_SCORING_PLAY"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "FIRST_TO_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "FIRST_TRY_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "HALF_TIME"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "HALF_TIME_FULL_TIME"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "OUTRIGHT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "SPECIAL"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "TO_QUALIFY"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "TO_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Rugby League", MarketType = "WINNING_MARGIN"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "FIRST_SCORING_PLAY"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "HALF_TIME"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "HALF_TIME_FULL_TIME"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "HCAP_PTS_DOUBLE"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "OUTRIGHT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "RUGBY_UNION_HCAP"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "SPECIAL"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "TOTAL_MATCH_POINTS"},
                new MarketTypeComboBoxClass {EventType = "Rugby Union", MarketType = "WINNING_MARGIN"},
                new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "1ST_4_FRAMES"},
                new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "CORRECT_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "FRAME_BY_FRAME"},
                new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "OUTRIGHT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Snooker", MarketType = "TOTAL_FRAMES"},

                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "ASIAN_HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "BOOKING_MATCH_BET"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "BOOKING_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "BOTH_TEAMS_TO_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "CLEAN_SHEET"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "CORNER_MATCH_BET"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "CORNER_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "CORRECT_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "CORRECT_SCORE2"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "DAILY_GOALS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "DAILY_SPECIALS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "DOUBLE_CHANCE"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "DRAW_NO_BET"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "EXACT_GOALS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "FIRST_CORNER"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "FIRST_GOAL_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "FIRST_GOAL_SCORER"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "FIRST_HALF_CORNERS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "FIRST_HALF_GOALS_05"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "FIRST_HALF_GOALS_15"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "FIRST_HALF_GOALS_25"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "GOAL_BOTH_HALVES"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "HALF_TIME"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "HALF_TIME_FULL_TIME"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "HALF_TIME_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "HALF_WITH_MOST_GOALS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "HAT_TRICKED_SCORED"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "LAST_GOALSCORER"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "MATCH_ODDS_AND_BTTS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "MATCH_ODDS_AND_OU_25"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "MATCH_ODDS_UNMANAGED"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "METHOD_OF_VICTORY"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "NEXT_GOAL"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "NEXT_GOALSCORER"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "ODD_OR_EVEN"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_05"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_15"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_25"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_35"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_45"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_55"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_65"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_75"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_85"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_25_CARDS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_45_CARDS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_65_CARDS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_55_CORNR"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_85_CORNR"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_105_CORNR"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "OVER_UNDER_135_CORNR"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "PENALTY_TAKEN"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "RACE_TO_2_GOALS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "RACE_TO_3_GOALS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "ROCK_BOTTOM"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "SCORE_CAST"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "SENDING_OFF"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "SHOWN_A_CARD"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "SPECIAL"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "SPECIALS_NEXT_MGR"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TEAM_A_1"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TEAM_A_2"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TEAM_A_3"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TEAM_B_1"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TEAM_B_2"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TEAM_B_3"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TEAM_A_WIN_TO_NIL"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TEAM_B_WIN_TO_NIL"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TEAM_TOTAL_GOALS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TO_QUALIFY"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TO_REACH_FINAL"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TO_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TO_SCORE_2_OR_MORE"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TO_SCORE_BOTH_HALVES"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TO_SCORE_HATTRICK"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TOP_GOALSCORER"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TOP_N_FINISH"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "TOTAL_GOALS"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "UNDIFFERENTIATED"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "UNUSED"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "WIN_BOTH_HALVES"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "WIN_FROM_BEHIND"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "WIN_HALF"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "WINCAST"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "WINNER"},
                new MarketTypeComboBoxClass {EventType = "Soccer", MarketType = "WINNING_MARGIN"},
                new MarketTypeComboBoxClass {EventType = "Special Bets", MarketType = "NEXT_ELIMINATION"},
                new MarketTypeComboBoxClass {EventType = "Special Bets", MarketType = "NONSPORT"},
                new MarketTypeComboBoxClass {EventType = "Special Bets", MarketType = "OUTRIGHT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Special Bets", MarketType = "UNDIFFERENTIATED"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "6-0_SET"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "GRAND_SLAM_SPECIALS"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "HANDICAP"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "MOST_ACES"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "NUMBER_OF_SETS"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "PLAYER_A_WIN_A_SET"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "PLAYER_B_WIN_A_SET"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "QUARTER_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "SEASON_SPECIALS"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "SET_BETTING"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "SET_CORRECT_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "SET_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "TIE_BREAK"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "TOTAL_GAMES"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "TOURNAMENT_DOUBLE"},
                new MarketTypeComboBoxClass {EventType = "Tennis", MarketType = "TOURNAMENT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Volleyball", MarketType = "CORRECT_SCORE"},
                new MarketTypeComboBoxClass {EventType = "Volleyball", MarketType = "MATCH_ODDS"},
                new MarketTypeComboBoxClass {EventType = "Winter Sports", MarketType = "HEAD_TO_HEAD"},
                new MarketTypeComboBoxClass {EventType = "Winter Sports", MarketType = "TOURNAMENT_WINNER"},
                new MarketTypeComboBoxClass {EventType = "Winter Sports", MarketType = "WINNER"}

                #endregion
            };

            // Returns a new list on each call, as the Betdaq branch does, so the caller owns the
            // result and its rows outright and may change them freely.
            return m;
        }

        /// <summary>
        /// Keeps the rows of MarketTypeListFull(ex) whose EventType exactly equals one of the
        /// comma-separated names in checkedItemsText, plus any row whose EventType is "All". The
        /// output follows the order of the full list, not the order of the names in the text. For
        /// example, "Politics,Boxing" on the non-Betdaq list yields the All row, then the four
        /// Boxing rows (GO_THE_DISTANCE, MATCH_ODDS, METHOD_OF_VICTORY, ROUND_BETTING), then the
        /// single Politics row NONSPORT: six rows in total. Naming an event type twice in the text
        /// does not repeat its rows, because each full-list row is tested only once.
        /// </summary>
        public List<MarketTypeComboBoxClass> MarketTypeListChecked(Exchange ex, string checkedItemsText)
        {
            // Rebuilt from the literals on every call, so the filter always sees the current
            // definitions and never changes a list that anyone else holds. For Betdaq this list
            // has no "All" row. A Betdaq result therefore holds only rows matched by name, and it
            // is empty when no name matches.
            List<MarketTypeComboBoxClass> marketTypeList = MarketTypeListFull(ex);
            // Collects the kept rows. The row objects added here are the same instances as in
            // marketTypeList, which is local to this call, so the caller ends up the only holder
            // of both the list and its rows.
            List<MarketTypeComboBoxClass> newMarketTypeList = new List<MarketTypeComboBoxClass>();

            // Splits on commas with no trimming and no removal of empty parts, so spacing and case
            // in the text matter. For example, "Soccer, Tennis" produces " Tennis" with a leading
            // space, which matches no row, so only the Soccer rows are kept. An empty string
            // splits into one empty element that matches nothing, leaving just the All row for the
            // non-Betdaq list and an empty list for Betdaq. A null checkedItemsText throws
            // NullReferenceException here, before any filtering starts.
            string[] checkedities = checkedItemsText.Split(',');
            // Makes one pass over the full list. The two branches below exclude each other, so
            // each row is added at most once, and the result is never longer than the full list.
            foreach (MarketTypeComboBoxClass mt in marketTypeList)
            {
                // The All row skips the name check, so it is kept whatever the text contains,
                // including an empty string. Only the non-Betdaq list contains a row with
                // EventType "All", so this branch never fires for Betdaq.
                if (mt.EventType == "All")
                {
                    // This runs for the first element of the non-Betdaq list, so the All row leads
                    // the result there.
                    newMarketTypeList.Add(mt);
                }
                else if (checkedities.Any(mt.EventType.Equals))
                {
                    // Reached when some split name equals mt.EventType. The method group
                    // mt.EventType.Equals binds to string.Equals(string), an ordinal,
                    // case-sensitive comparison, so "soccer" does not match "Soccer". Any stops at
                    // the first name that matches. Putting "All" in the text adds nothing beyond
                    // the All row already kept above, because no other row has EventType "All"; it
                    // does not widen the filter to every event type. For example, "All,Boxing" and
                    // "Boxing" give the same six rows on the non-Betdaq list.
                    newMarketTypeList.Add(mt);
                }
            }
            // The result may be empty, for Betdaq when no name matches, but it is never null. It
            // is a new list on every call.
            return newMarketTypeList;
        }
        /// <summary>
        /// Returns the event-type names offered for the exchange. Each list starts with "All",
        /// followed by names in alphabetical order. The Betdaq list is the other list plus "Formula
        /// 1" and "Virtual Sports". Every EventType used in the matching MarketTypeListFull list
        /// appears here with identical spelling. Several names here, such as "Current Affairs" and
        /// "Financial Bets", have no market rows for either exchange. So a name from this list
        /// passed to MarketTypeListChecked can still return no market rows.
        /// </summary>
        public List<string> EventTypeList(Exchange ex)
        {
            // Same branch test as the other methods. Any value other than Exchange.Betdaq gets the
            // list in the else block.
            if (ex == Exchange.Betdaq)
            {
                // Holds 33 entries including "All". Against MarketTypeListFull(Betdaq), only
                // sixteen of these names have rows. The rest, for example Chess, Cycling, Rugby
                // League or Winter Sports, give an empty result when passed alone to
                // MarketTypeListChecked.
                List<string> eventTypeList = new List<string>
                {
                    "All",
                    "American Football",
                    "Australian Rules",
                    "Baseball",
                    "Basketball",
                    "Bowls",
                    "Boxing",
                    "Chess",
                    "Cricket",
                    "Current Affairs",
                    "Cycling",
                    "Darts",
                    "Financial Bets",
                    "Formula 1",
                    "Gaelic Games",
                    "Golf",
                    "Greyhound Racing",
                    "Handball",
                    "Horse Racing",
                    "Ice Hockey",
                    "Mixed Martial Arts",
                    "Motor Sport",
                    "Olympics 2016",
                    "Politics",
                    "Rugby League",
                    "Rugby Union",
                    "Snooker",
                    "Soccer",
                    "Special Bets",
                    "Tennis",
                    "Virtual Sports",
                    "Volleyball",
                    "Winter Sports"
                };

                // The caller receives this list itself and may change it. The next call builds a
                // new one.
                return eventTypeList;
            }
            else
            {
                // Holds 31 entries including "All". Every name here has at least one row in the
                // non-Betdaq market list, except Current Affairs, Financial Bets and Olympics
                // 2016. Those three, passed alone to MarketTypeListChecked, return only the All
                // row. Chess counts as matched, but only through its single UNUSED row.
                List<string> e = new List<string>
                {
                    "All",
                    "American Football",
                    "Australian Rules",
                    "Baseball",
                    "Basketball",
                    "Bowls",
                    "Boxing",
                    "Chess",
                    "Cricket",
                    "Current Affairs",
                    "Cycling",
                    "Darts",
                    "Financial Bets",
                    "Gaelic Games",
                    "Golf",
                    "Greyhound Racing",
                    "Handball",
                    "Horse Racing",
                    "Ice Hockey",
                    "Mixed Martial Arts",
                    "Motor Sport",
                    "Olympics 2016",
                    "Politics",
                    "Rugby League",
                    "Rugby Union",
                    "Snooker",
                    "Soccer",
                    "Special Bets",
                    "Tennis",
                    "Volleyball",
                    "Winter Sports"
                };
                // Returned directly and built again on each call, so changes by one caller never
                // reach another.
                return e;
            }
        }
        /// <summary>
        /// Returns quick-select labels. Each is "All" or a bracketed sport prefix followed by a
        /// short label such as "GB Win" or "Match Odds". They are plain strings, and the method
        /// does not separate the prefix from the label. The prefix text does not always equal an
        /// EventType used elsewhere in this class: greyhound entries use "[Greyhound]", while
        /// market rows and EventTypeList use "Greyhound Racing". The label wording also differs
        /// between exchanges, so the same choice is not spelled the same way in both lists.
        /// </summary>
        public List<string> QuickSelectTypeList(Exchange ex)
        {
            // Same branch test as the other methods. Every non-Betdaq value gets the longer list
            // in the else block.
            if (ex == Exchange.Betdaq)
            {
                // Holds 26 entries: "All"; a Win and a Place label for each of the eight
                // horse-racing codes GB, IE, US, SA, UA, FR, GR and SG; Win and Place for AU and
                // GB greyhounds; and five soccer labels. The soccer labels use the same wording as
                // Betdaq soccer MarketType rows. "Correct Score", "Match Odds", "Total (0.5)",
                // "Total (1.5)" and "Total (2.5)" each appear verbatim in the Betdaq soccer region
                // once the bracketed prefix is removed.
                List<string> quickSelectList = new List<string>
                {
                    "All",
                     "[Horse Racing] GB Win",
                    "[Horse Racing] GB Place",
                    "[Horse Racing] IE Win",
                    "[Horse Racing] IE Place",
                    "[Horse Racing] US Win",
                    "[Horse Racing] US Place",
                    "[Horse Racing] SA Win",
                    "[Horse Racing] SA Place",
                    "[Horse Racing] UA Win",
                    "[Horse Racing] UA Place",
                    "[Horse Racing] FR Win",
                    "[Horse Racing] FR Place",
                    "[Horse Racing] GR Win",
                    "[Horse Racing] GR Place",
                    "[Horse Racing] SG Win",
                    "[Horse Racing] SG Place",
                    "[Greyhound] AU Win",
                    "[Greyhound] AU Place",
                    "[Greyhound] GB Win",
                    "[Greyhound] GB Place",
                    "[Soccer] Correct Score",
                    "[Soccer] Match Odds",
                    "[Soccer] Total (0.5)",
                    "[Soccer] Total (1.5)",
                    "[Soccer] Total (2.5)"
                };

                // A new list on each call. The caller may change it without affecting later calls.
                return quickSelectList;
            }
            else
            {
                // Holds 49 entries: "All", 29 horse-racing labels, 14 greyhound labels and 5
                // soccer labels. Compared with the Betdaq list, US has "US 2TBP" and "US 3TBP"
                // where Betdaq has "US Place". AU and NZ appear with extra Gallops and Harness
                // variants, GB greyhounds have BAGS, RPGTV and SIS variants, and AU and NZ
                // greyhounds add Exacta. Soccer totals read "Over/Under 0.5" rather than "Total
                // (0.5)", so text from one exchange's list will not equal the matching text in the
                // other's.
                List<string> l = new List<string>
                {
                    "All",
                    "[Horse Racing] GB Win",
                    "[Horse Racing] GB Place",
                    "[Horse Racing] IE Win",
                    "[Horse Racing] IE Place",
                    "[Horse Racing] US Win",
                    "[Horse Racing] US 2TBP",
                    "[Horse Racing] US 3TBP",
                    "[Horse Racing] AU Win",
                    "[Horse Racing] AU Place",
                    "[Horse Racing] AU Gallops Win",
                    "[Horse Racing] AU Gallops Place",
                    "[Horse Racing] AU Harness Win",
                    "[Horse Racing] AU Harness Place",
                    "[Horse Racing] NZ Win",
                    "[Horse Racing] NZ Place",
                    "[Horse Racing] NZ Gallops Win",
                    "[Horse Racing] NZ Gallops Place",
                    "[Horse Racing] NZ Harness Win",
                    "[Horse Racing] NZ Harness Place",
                    "[Horse Racing] SA Win",
                    "[Horse Racing] SA Place",
                    "[Horse Racing] UA Win",
                    "[Horse Racing] UA Place",
                    "[Horse Racing] FR Win",
                    "[Horse Racing] FR Place",
                    "[Horse Racing] GR Win",
                    "[Horse Racing] GR Place",
                    "[Horse Racing] SG Win",
                    "[Horse Racing] SG Place",
                    "[Greyhound] GB Win",
                    "[Greyhound] GB Place",
                    "[Greyhound] GB BAGS Win",
                    "[Greyhound] GB BAGS Place",
                    "[Greyhound] GB RPGTV Win",
                    "[Greyhound] GB RPGTV Place",
                    "[Greyhound] GB SIS Win",
                    "[Greyhound] GB SIS Place",
                    "[Greyhound] AU Win",
                    "[Greyhound] AU Place",
                    "[Greyhound] AU Exacta",
                    "[Greyhound] NZ Win",
                    "[Greyhound] NZ Place",
                    "[Greyhound] NZ Exacta",
                    "[Soccer] Correct Score",
                    "[Soccer] Match Odds",
                    "[Soccer] Over/Under 0.5",
                    "[Soccer] Over/Under 1.5",
                    "[Soccer] Over/Under 2.5"
                };

                // Built again on each call and handed to the caller, who may change it freely.
                return l;
            }
        }
        /// <summary>
        /// Returns "All", then "No Country", then 77 two-letter codes in alphabetical order, from
        /// AD to ZM. The two branches hold identical contents, so the Exchange argument changes
        /// only which literal is built, not the result. An edit to one list has to be repeated in
        /// the other to keep both exchanges returning the same choices.
        /// </summary>
        public List<string> CountryList(Exchange ex)
        {
            // Same branch test as the other methods. Because both branches are equal, taking
            // either one makes no difference to the caller.
            if (ex == Exchange.Betdaq)
            {
                // Holds 79 entries. Index 0 is "All" and index 1 is "No Country"; these are the
                // only entries that are not two-letter codes, and they come before the
                // alphabetical run of codes. So code that picks entries by position gets the two
                // special choices first.
                List<string> countryList = new List<string>
                {
                    "All",
                    "No Country",
                    "AD",
                    "AE",
                    "AL",
                    "AM",
                    "AR",
                    "AT",
                    "AU",
                    "AZ",
                    "BA",
                    "BE",
                    "BG",
                    "BR",
                    "CH",
                    "CL",
                    "CM",
                    "CN",
                    "CO",
                    "CR",
                    "CY",
                    "CZ",
                    "DE",
                    "DK",
                    "DZ",
                    "EC",
                    "ES",
                    "FI",
                    "FR",
                    "GB",
                    "GE",
                    "GI",
                    "GR",
                    "HK",
                    "HN",
                    "HR",
                    "HU",
                    "IE",
                    "IL",
                    "IN",
                    "IS",
                    "IT",
                    "JM",
                    "JP",
                    "KZ",
                    "LT",
                    "LU",
                    "LV",
                    "MD",
                    "MK",
                    "MT",
                    "MX",
                    "MY",
                    "NL",
                    "NO",
                    "NZ",
                    "PE",
                    "PL",
                    "PT",
                    "PY",
                    "QA",
                    "RO",
                    "RS",
                    "RU",
                    "SE",
                    "SG",
                    "SI",
                    "SK",
                    "SR",
                    "SV",
                    "TH",
                    "TN",
                    "TR",
                    "US",
                    "UY",
                    "VE",
                    "VN",
                    "ZA",
                    "ZM"
                };

                // A new list on each call. The caller may change it without affecting anyone else.
                return countryList;
            }
            else
            {
                // Entry for entry the same as the Betdaq list above, in the same order: "All", "No
                // Country", then the same 77 codes. Any index is therefore the same code for
                // either exchange.
                List<string> l = new List<string>
                {
                    "All",
                    "No Country",
                    "AD",
                    "AE",
                    "AL",
                    "AM",
                    "AR",
                    "AT",
                    "AU",
                    "AZ",
                    "BA",
                    "BE",
                    "BG",
                    "BR",
                    "CH",
                    "CL",
                    "CM",
                    "CN",
                    "CO",
                    "CR",
                    "CY",
                    "CZ",
                    "DE",
                    "DK",
                    "DZ",
                    "EC",
                    "ES",
                    "FI",
                    "FR",
                    "GB",
                    "GE",
                    "GI",
                    "GR",
                    "HK",
                    "HN",
                    "HR",
                    "HU",
                    "IE",
                    "IL",
                    "IN",
                    "IS",
                    "IT",
                    "JM",
                    "JP",
                    "KZ",
                    "LT",
                    "LU",
                    "LV",
                    "MD",
                    "MK",
                    "MT",
                    "MX",
                    "MY",
                    "NL",
                    "NO",
                    "NZ",
                    "PE",
                    "PL",
                    "PT",
                    "PY",
                    "QA",
                    "RO",
                    "RS",
                    "RU",
                    "SE",
                    "SG",
                    "SI",
                    "SK",
                    "SR",
                    "SV",
                    "TH",
                    "TN",
                    "TR",
                    "US",
                    "UY",
                    "VE",
                    "VN",
                    "ZA",
                    "ZM"
                };
                // Returned directly, and a new list is built on the next call.
                return l;
            }
        }
    }
}
