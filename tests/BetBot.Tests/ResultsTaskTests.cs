/*
 * Runs each results task against content served locally and collects the Result objects raised
 * through its static event. For the exchange's own feeds the test starts UK and AU ExchangeServer
 * instances and points the feed URL settings at them. For the other sources it registers HTML
 * pages on a TaskResponder, points that source's URL setting there, and asks about one race.
 * Handlers are removed in finally because the events are static. The class shares its collection
 * with the other exchange tests because all of them change the same settings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BetBot.Utils.Pipe;
using CSharpAPI5.Utils;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The result sources: Betfair's feeds from the exchange stand-in, and the other sources' pages
    /// served on 127.0.0.1 for races of 7 March 2024, with Betfair market names (Form1.betfair is
    /// true).
    /// </summary>
    [Collection("exchange settings")]
    public class ResultsTaskTests : IDisposable
    {
        private readonly TaskResponder site = new TaskResponder();

        /// <summary>
        /// xUnit disposes each test's instance, so the responder built for a test is closed when
        /// that test ends.
        /// </summary>
        public void Dispose() => site.Dispose();

        /// <summary>
        /// Betfair's own feeds, from two exchange stand-ins: race 301 at Cheltenham (UK) and R3 at
        /// Randwick (AU), read until both are resulted; an AU race gives a win and a place result.
        /// </summary>
        [Fact]
        public void BetfairsResultFeedsBecomeResults()
        {
            using (ExchangeServer.Server uk = StandIn.Start("UK"))
            using (ExchangeServer.Server au = StandIn.Start("AU"))
            {
                // The four UK feed settings go to the UK server and the AU feed setting to the AU
                // server.
                Settings1.Default["URL_RSS_RESULTS_GREYHOUNDS"] = uk.Url + "rss/greyhounds";
                Settings1.Default["URL_RSS_RESULTS_HORSERACING_UK"] = uk.Url + "rss/horses-uk";
                Settings1.Default["URL_RSS_RESULTS_HORSERACING_US"] = uk.Url + "rss/horses-us";
                Settings1.Default["URL_RSS_RESULTS_HORSERACING_OTHER"] = uk.Url + "rss/horses-other";
                Settings1.Default["URL_RSS_BETFAIR_AUS"] = au.Url + "rss/aus";
                // Writes SOURCE0_RESULTS as "1" into a new temporary file, so no existing
                // properties file is changed.
                Utilities.writeProperties(new Dictionary<string, string> { { "SOURCE0_RESULTS", "1" } }, true, Path.GetTempFileName());
                var results = new List<Result>();
                int errors = 0;
                GetResultsTask.OnGetResultsDelegate handler = r => results.AddRange(r);
                GetResultsTask.ErrorHandler error = source => errors++;
                GetResultsTask.OnGetResults += handler;
                GetResultsTask.OnError += error;
                // Static, so it is reset in finally even when the wait fails.
                Pipe.IamServer = true;
                // Three results are expected: the UK race, and the AU race as both a win and a
                // place result. Each pass of WaitFor runs the task once more.
                try
                {
                    // A feed is read again only once its length has changed.
                    StandIn.WaitFor(() => { new GetResultsTask(true, true).PerformTask(); return results.Count; }, count => count >= 3);
                }
                finally
                {
                    Pipe.IamServer = false;
                    GetResultsTask.OnGetResults -= handler;
                    GetResultsTask.OnError -= error;
                }

                Assert.Equal(0, errors);
                // Ordinal order makes the check independent of arrival order; the place result's
                // name has two spaces before "(Place)".
                Assert.Equal(new[] { "Chelt", "Rand (AUS)  (Place) R3", "Rand (AUS) R3" }, results.Select(r => r.Name).OrderBy(n => n, StringComparer.Ordinal));
                // UkTime turns the market's start into the time the feed reports. The result must
                // carry that day, the three-letter month and the hour and minute.
                DateTime off = ExchangeServer.ResultsFeed.UkTime(uk.Exchange.Markets.Single().Start);
                Result race = results.Single(r => r.Name == "Chelt");
                Assert.Equal(uk.Exchange.Markets.Single().Winner.Name, race.Winner.Single());
                Assert.Equal(off.Day, race.Day);
                Assert.Equal(off.ToString("MMM", CultureInfo.InvariantCulture), race.Month);
                Assert.Equal(new TimeSpan(off.Hour, off.Minute, 0), race.Time);
                Assert.Equal("Hcap Hrd", race.Info);
                Result place = results.Single(r => r.Name == "Rand (AUS)  (Place) R3");
                Assert.Equal(au.Exchange.Markets.Single().Winner.Name, place.AllWinners.Single());
                Assert.Equal("(Place) 1200m", place.Info);
            }
        }

        [Fact]
        public void AFastResultsCardGivesTheFinishersOfItsRaceInOrder()
        {
            // Two cards, and only the Cheltenham one matches the market "Chelt". Its rides are out
            // of order and one is PU. The expected finishers are therefore the 1st and then the
            // 2nd, with the apostrophe entity decoded and "(IRE)" dropped.
            site.Page("/fast", "<div class=\"FastResultsList__FastResultCardContainer-x\"><span class=\"FastResultCard__HeaderTimeCourseText-y\">14:30 Ascot</span>"
                + "<div class=\"FastResultRide__RideRow-z\"><span class=\"FastResultRide__RidePosition-a\">1st</span><span class=\"FastResultRide__RideHorseName-b\">Never Ascot</span></div></div>"
                + "<div class=\"FastResultsList__FastResultCardContainer-x\"><span class=\"FastResultCard__HeaderTimeCourseText-y\">14:30 Cheltenham</span>"
                + "<div class=\"FastResultRide__RideRow-z\"><span class=\"FastResultRide__RidePosition-a\">2nd</span><span class=\"FastResultRide__RideHorseName-b\">Red Rum (IRE)</span></div>"
                + "<div class=\"FastResultRide__RideRow-z\"><span class=\"FastResultRide__RidePosition-a\">PU</span><span class=\"FastResultRide__RideHorseName-b\">Pulled Up</span></div>"
                + "<div class=\"FastResultRide__RideRow-z\"><span class=\"FastResultRide__RidePosition-a\">1st</span><span class=\"FastResultRide__RideHorseName-b\">O&#39;Reilly</span></div></div>");
            Settings1.Default["URL_RESULTS_SPORTINGLIFE"] = site.Url + "fast";
            var results = new List<Tuple<string, Result>>();
            GetResultsTask_SportingLife.OnGetResultsDelegate_SportingLife handler = (marketid, result) => results.Add(Tuple.Create(marketid, result));
            GetResultsTask_SportingLife.OnGetResults_SportingLife += handler;
            try
            {
                new GetResultsTask_SportingLife("H", new DateTime(2024, 3, 7, 14, 30, 0), "Chelt 7th Mar", "1234").PerformTask();
            }
            finally
            {
                GetResultsTask_SportingLife.OnGetResults_SportingLife -= handler;
            }

            Result cheltenham = results.Single().Item2;
            Assert.Equal("1234", results.Single().Item1);
            Assert.Equal(new[] { "O'Reilly", "Red Rum" }, cheltenham.AllWinners);
            // Each source tags its results: 1 here, 2 for the dogs page and 3 for the Tab pages.
            // The market id is the string id as a number.
            Assert.Equal(1, cheltenham.Source);
            Assert.Equal(1234, cheltenham.MarketId);
            Assert.Equal(new TimeSpan(14, 30, 0), cheltenham.Time);
        }

        [Fact]
        public void ARaceFoundOnTheDogsIndexIsReadFromItsOwnPage()
        {
            // The index has two races at the same time; only the Romford row matches the market
            // name, so only its link, /race/77, is followed.
            site.Page("/dogs", "<table><tr><td colspan=\"7\">Thursday</td></tr><tr><td>1</td><td>Hove</td><td></td><td>07/03/2024</td><td>14:30</td><td></td><td><a href=\"/race/76\">Result</a></td></tr>"
                + "<tr><td>2</td><td>Romford</td><td></td><td>07/03/2024</td><td>14:30</td><td></td><td><a href=\"/race/77\">Result</a></td></tr></table>");
            // The result rows are out of order; the expected winners come in finishing order.
            site.Page("/race/77", "<table><tr><th>Pos</th><th>Trap</th><th>Greyhound</th></tr><tr><td>2nd</td><td>1</td><td>Red Moon</td></tr><tr><td>1st</td><td>3</td><td>Blue Star</td></tr></table>");
            Settings1.Default["URL_RESULTS_THEDOGS"] = site.Url + "dogs";
            Result raised = null;
            GetResultsTask_TheDogs.OnGetResultsDelegate_TheDogs handler = (marketid, result) => raised = result;
            GetResultsTask_TheDogs.OnGetResults_TheDogs += handler;
            try
            {
                new GetResultsTask_TheDogs("G", new DateTime(2024, 3, 7, 14, 30, 0), "Romfd 7th Mar", "2345").PerformTask();
            }
            finally
            {
                GetResultsTask_TheDogs.OnGetResults_TheDogs -= handler;
            }

            Assert.Equal(new[] { "Blue Star", "Red Moon" }, raised.AllWinners);
            Assert.Equal(2, raised.Source);
            Assert.Equal(2345, raised.MarketId);
            Assert.Empty(site.To("/race/76"));
        }

        [Fact]
        public void TabRacesAnswerTheRequestsWithTheirRaceNumberAndTime()
        {
            // Each row gives course, race number, time and the finishers as a comma list. The
            // racing request for R3 at 03:15 matches the first row, not R4 at 03:45.
            site.Page("/tab", "<table><tr><td>Addington</td><td>R3</td><td>03:15</td><td>Fast One, Slow Two, Third Go</td></tr>"
                + "<tr><td>Addington</td><td>R4</td><td>03:45</td><td>Other</td></tr></table>");
            // The greyhound page gives the race number as a bare 3, which must match the "R3" in
            // "R3 425m".
            site.Page("/tabdogs", "<table><tr><td>Bendigo</td><td>3</td><td>03:15</td><td>Quick Dog, Slow Dog</td></tr></table>");
            Settings1.Default["URL_RESULTS_TAB_RACING"] = site.Url + "tab";
            Settings1.Default["URL_RESULTS_TAB_GREYHOUNDS"] = site.Url + "tabdogs";
            var results = new BlockingCollection<Tuple<string, Result>>();
            GetResultsTask_Tab.OnGetResultsDelegate_Tab handler = (marketid, result) => results.Add(Tuple.Create(marketid, result));
            GetResultsTask_Tab.OnGetResults_Tab += handler;
            try
            {
                // The greyhound task is only constructed, never run, yet the test still waits for
                // its answer along with the racing one.
                new GetResultsTask_Tab("G", "R3 425m", "3456", new DateTime(2024, 3, 7, 3, 15, 0));
                new GetResultsTask_Tab("H", "R3 2200m Mobile", "3457", new DateTime(2024, 3, 7, 3, 15, 0)).PerformTask();
                var answered = new Dictionary<string, Result>();
                for (int i = 0; i < 2; i++)
                {
                    // Answers come from another thread, so each is awaited for up to 10 seconds
                    // and stored by market id; their order does not matter.
                    Assert.True(results.TryTake(out var result, 10000));
                    answered.Add(result.Item1, result.Item2);
                }

                Assert.Equal(new[] { "Quick Dog", "Slow Dog" }, answered["3456"].AllWinners);
                Assert.Equal(new[] { "Fast One", "Slow Two", "Third Go" }, answered["3457"].AllWinners);
                Assert.Equal(3, answered["3457"].Source);
                Assert.Equal(new TimeSpan(3, 15, 0), answered["3457"].Time);
            }
            finally
            {
                GetResultsTask_Tab.OnGetResults_Tab -= handler;
            }
        }
    }
}
