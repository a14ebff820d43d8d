/*
 * Runs the view model's recurring housekeeping: it rebuilds the cascading quick-filter lists from
 * the loaded markets, opens the settings dialog, and enforces licence expiry. ScheduleConditions
 * compares the clock with stored next-run times (AutoReloadMarkets, AutoImportCSV) on each call to
 * decide when to reload markets or import a CSV. While StartToggle is on, it also checks profit,
 * loss, winner, loser and last-event targets that can stop trading or close the application.
 * SetupLicenceExpiry validates the licence once, then starts a 30-second timer. Its handler,
 * OnLicenceExpiryTimer, checks the system clock against exchange or network time, updates the
 * countdown text, and shows each expiry warning once, tracked by shared flags.
 */
using System;
using System.Linq;
using System.Net;
using BetBotPro.Helpers;
using BetBotPro.Models.Licence;
using BetBotPro.Settings;
using BetBotPro.Views;
using NLog;

namespace BetBotPro.ViewModels {
    public partial class MainViewModel : NotifyPropertyBase {
        /// <summary>
        /// Re-applies the quick filter first, then rebuilds the combo lists from MarketSettings
        /// state. The newValue argument is not read; both calls consult MarketSettings directly.
        /// </summary>
        private void OnQuickMarketSettingsChanged(object sender, QuickMarketSettings newValue) {
            MarketQuickFilterAction();
            // Load settings
            LoadQuickMarketSettingsComboBoxes();
        }

        /// <summary>
        /// Builds the filter lists as a cascade. Each checked filter narrows availableMarkets, and
        /// every later list is built from the narrowed set. For example, with only "Soccer"
        /// checked, the country list shows only countries that have soccer markets, and every
        /// racing list is loaded empty. Each ToList re-runs the deferred LINQ chain over
        /// marketDataSource.
        /// </summary>
        private void LoadQuickMarketSettingsComboBoxes() {
            // EventType
            if (marketDataSource == null) return;

            // Entries with an empty MarketId are left out of every list below.
            var availableMarkets = marketDataSource.Where(x => x.MarketId.Length > 0);

            // The event-type list is taken before any filtering, so every event type stays
            // selectable whatever is currently checked.
            var eventTypeComboBoxItems = availableMarkets.Select(x => x.EventType).Distinct().OrderBy(x => x).ToList();
            MarketSettings.LoadEventTypeMarketsItems(eventTypeComboBoxItems);
            var eventTypeCheckedList = MarketSettings.EventTypeMarketsCheckedItemsText;
            // The checked text is a comma-separated list. An empty string means nothing is
            // checked, and it applies no filter rather than hiding everything. The match uses
            // string.Equals, which is exact and case-sensitive, on each split piece.
            if (!string.IsNullOrEmpty(eventTypeCheckedList)) {
                var filtersChecked = eventTypeCheckedList.Split(',');
                availableMarkets = availableMarkets.Where(x => filtersChecked.Any(x.EventType.Equals));
            }

            // The today and in-play toggles are applied before the country list is built, so the
            // country choices reflect them.
            if (MarketSettings.QuickMarketSettings.TodayOnly) {
                availableMarkets = availableMarkets.Where(x => x.IsToday.Equals(true));
            }

            if (MarketSettings.QuickMarketSettings.InplayOnly) {
                availableMarkets = availableMarkets.Where(x => x.IsTurnInPlayEnabled.Equals(true));
            }

            // The country list reflects the event-type, today and in-play filters but not its own
            // checked countries, so unchecked countries stay available to tick.
            var countryCodeMarketItems = availableMarkets.Select(x => x.CountryCode).Distinct().OrderBy(x => x).ToList();
            MarketSettings.LoadCountryCodeMarketsItems(countryCodeMarketItems);
            var countryCodeCheckedList = MarketSettings.CountryCodeMarketsCheckedItemsText;
            if (!string.IsNullOrEmpty(countryCodeCheckedList)) {
                var filtersChecked = countryCodeCheckedList.Split(',');
                availableMarkets = availableMarkets.Where(x => filtersChecked.Any(x.CountryCode.Equals));
            }

            // The five racing lists (event name, market type, venue, race name, race number) each
            // come from the same country-filtered set. They don't cascade into one another, and
            // each keeps only Horse Racing and Greyhound Racing entries.
            var eventNameMarketItems = availableMarkets.Where(x => x.EventType == "Horse Racing" || x.EventType == "Greyhound Racing").Select(x => x.EventName).Distinct().OrderBy(x => x).ToList();
            MarketSettings.LoadEventNameMarketsItems(eventNameMarketItems);

            var marketTypeRCMarketItems = availableMarkets.Where(x => x.EventType == "Horse Racing" || x.EventType == "Greyhound Racing").Select(x => x.MarketType).Distinct().OrderBy(x => x).ToList();
            MarketSettings.LoadMarketTypeRCMarketsItems(marketTypeRCMarketItems);

            var raceVenueMarketItems = availableMarkets.Where(x => x.EventType == "Horse Racing" || x.EventType == "Greyhound Racing").Select(x => x.RaceVenue).Distinct().OrderBy(x => x).ToList();
            MarketSettings.LoadRaceVenueMarketsItems(raceVenueMarketItems);

            var raceNameMarketItems = availableMarkets.Where(x => x.EventType == "Horse Racing" || x.EventType == "Greyhound Racing").Select(x => x.RaceName).Distinct().OrderBy(x => x).ToList();
            MarketSettings.LoadRaceNameMarketsItems(raceNameMarketItems);

            var raceNumberMarketItems = availableMarkets.Where(x => x.EventType == "Horse Racing" || x.EventType == "Greyhound Racing").Select(x => x.RaceNumber).Distinct().OrderBy(x => x).ToList();
            MarketSettings.LoadRaceNumberMarketsItems(raceNumberMarketItems);

            // The soccer market-type list comes only from entries whose EventType is exactly
            // "Soccer".
            var marketTypeFBMarketItems = availableMarkets.Where(x => x.EventType == "Soccer").Select(x => x.MarketType).Distinct().OrderBy(x => x).ToList();
            MarketSettings.LoadMarketTypeFBMarketsItems(marketTypeFBMarketItems);
        }

        /// <summary>
        /// ShowDialog blocks until the window closes. Only a DialogResult of true saves. A false or
        /// null result, such as closing the window without confirming, calls ReloadSavedSettings
        /// instead.
        /// </summary>
        private void DoSettingsCommand(object obj) {
            var settingsWindow = new SettingsWindow(this);
            settingsWindow.ShowDialog();
            if (settingsWindow.DialogResult.HasValue && settingsWindow.DialogResult.Value) {
                ApplicationSettings.SaveSettings();
            }
            else {
                ApplicationSettings.ReloadSavedSettings();
            }
        }

        /// <summary>
        /// Passes the interval, in milliseconds, straight to the model.
        /// </summary>
        public void SetRefreshRate(int refreshRatems) {
            Model.UpdateRefreshRate(refreshRatems);
        }

        /// <summary>
        /// Time of the last market load attempt. Retries are judged only once 10 seconds have
        /// passed since this moment, and only while it is non-null.
        /// </summary>
        private DateTime? marketsLoadAttempted { get; set; }

        /// <summary>
        /// Four retry slots: 30, 60 and 90 minutes, and maximumTimeVarianceAllowedMinutes, after
        /// lastAutoLoadMarketsTime. Each slot is marked true once used, and all four are cleared
        /// when a reload fires.
        /// </summary>
        private bool retryAttempt1 { get; set; }
        private bool retryAttempt2 { get; set; }
        private bool retryAttempt3 { get; set; }
        private bool retryAttempt4 { get; set; }

        /// <summary>
        /// Runs three independent sections in order: the daily market reload, the daily CSV import,
        /// and the trading stop conditions. Only the stop-condition section returns early, so the
        /// first two always run in full.
        /// </summary>
        private void ScheduleConditions() {
            if (ApplicationSettings.AutoLoadMarketsEnabled) {
                var nowTime = DateTime.Now;
                // startTime is today's date plus the configured time of day. With 06:00
                // configured, a call at 05:00 stores today 06:00, while a call at 07:30 stores
                // tomorrow 06:00.
                var startTime = nowTime.Date + ApplicationSettings.AutoLoadMarketsTime;
                // Once tomorrow's time is stored, later calls on the same day recompute the same
                // value. After midnight, startTime becomes the stored value, so it is left
                // untouched until it comes due.
                if (AutoReloadMarkets != startTime) {
                    if (nowTime < startTime) {
                        AutoReloadMarkets = startTime;
                    }
                    else {
                        AutoReloadMarkets = startTime.AddDays(1);
                    }
                }
                var auto = false;
                // Becomes true only when an earlier call stored today's startTime and the clock
                // has since reached it. If the application first runs after the configured time,
                // the value moves to tomorrow and today's run does not occur.
                if (nowTime >= AutoReloadMarkets) {
                    auto = true;
                }
                else if (ApplicationSettings.AutoLoadMarketsRetry && lastAutoLoadMarketsTime != null && marketsLoadAttempted != null) {
                    if (nowTime >= marketsLoadAttempted.Value.AddSeconds(10.0)) {
                        // Any loaded events count as a successful load, so all four slots are
                        // marked used and none can fire until the flags are cleared.
                        if (EventDataSource.Count > 0) {
                            retryAttempt1 = true;
                            retryAttempt2 = true;
                            retryAttempt3 = true;
                            retryAttempt4 = true;
                        }
                        // Each slot fires at most once per cycle. Several overdue slots can be
                        // consumed in one call but cause a single reload. For example, 95 minutes
                        // after the last load, with no data and no slots used, slots 1 to 3 are
                        // all marked and auto becomes true once.
                        if (!retryAttempt1) {
                            if (nowTime >= lastAutoLoadMarketsTime.Value.AddMinutes(30.0)) {
                                retryAttempt1 = true;
                                auto = true;
                            }
                        }
                        if (!retryAttempt2) {
                            if (nowTime >= lastAutoLoadMarketsTime.Value.AddMinutes(60.0)) {
                                retryAttempt2 = true;
                                auto = true;
                            }
                        }
                        if (!retryAttempt3) {
                            if (nowTime >= lastAutoLoadMarketsTime.Value.AddMinutes(90.0)) {
                                retryAttempt3 = true;
                                auto = true;
                            }
                        }
                        if (!retryAttempt4) {
                            // The fourth slot reuses maximumTimeVarianceAllowedMinutes as its
                            // offset in minutes, so its timing follows that value rather than a
                            // fixed step.
                            if (nowTime >= lastAutoLoadMarketsTime.Value.AddMinutes(maximumTimeVarianceAllowedMinutes)) {
                                retryAttempt4 = true;
                                auto = true;
                            }
                        }
                    }
                }
                // On firing, the retry slots reset and the next scheduled run moves to tomorrow's
                // startTime. The filter is saved before DisposeAndRetainUserAction runs, so the
                // saved filter is the one in effect at reload time.
                if (auto) {
                    retryAttempt1 = false;
                    retryAttempt2 = false;
                    retryAttempt3 = false;
                    retryAttempt4 = false;
                    AutoReloadMarkets = startTime.AddDays(1); //Reset next run
                    forceAutoLoadFromTimedReset = true;
                    //Save the Market Filter in case user restart app, or enters a different filter now.
                    SaveMarketFilter();
                    //Clear existing data forcing a reload in the next tick
                    DisposeAndRetainUserAction(nowTime); //Reset lastAutoLoadMarketsTime
                }
            }
            else {
                // Turning the feature off clears the schedule, so turning it on again recomputes
                // the next run from the current time.
                AutoReloadMarkets = null;
            }

            //Auto update CSV v2.24.0
            if (ApplicationSettings.AutoImportCSVEnabled) {
                // Uses the same next-run scheduling as the market reload, but has no retries.
                var nowTime = DateTime.Now;
                var startTime = nowTime.Date + ApplicationSettings.AutoImportCSVTime;
                if (AutoImportCSV != startTime) {
                    if (nowTime < startTime) {
                        AutoImportCSV = startTime;
                    }
                    else {
                        AutoImportCSV = startTime.AddDays(1);
                    }
                }

                if (nowTime >= AutoImportCSV) {
                    // The next run moves to tomorrow before the import is attempted, so a failed
                    // or skipped import waits a full day.
                    AutoImportCSV = startTime.AddDays(1);
                    try {
                        // A blank file name imports nothing, yet still counts as today's run.
                        if (!string.IsNullOrEmpty(ApplicationSettings.AutoImportCSVFileName)) {
                            ImportSelectionsCsv(ApplicationSettings.AutoImportCSVFileName);
                        }
                    }
                    catch (Exception Exc) {
                        // The exception is logged and not rethrown, so the stop-condition checks
                        // below still run in this call.
                        NLog.Log(LogLevel.Error, Exc, "Logs");
                    }
                }
            }
            else {
                AutoImportCSV = null;
            }

            //See if we need to stop trading or close app, based on target profit met
            if (StartToggle) {
                //Single
                if (ApplicationSettings.ActionSystemSetting == "Single System") {
                    //Calc Across Systems - if not met, then check across every individual system.
                    var metProfitCalcAcrossSystems = false;
                    // In single-system mode, any one system reaching a target is enough. These two
                    // flags limit each call to one profit-triggered and one loss-triggered
                    // reset-and-rebuild, even when several systems qualify.
                    var metLossCalcAcrossSystems = false;

                    // Systems are checked in collection order. The first system that meets an
                    // action target ends the method with return, or leaves the loop through break
                    // when the action text matches none of the three known actions.
                    foreach (var controlSetting in SystemSettings.SystemControlSettings) {
                        // The reload on target profit resets only the qualifying system's staking
                        // plan, then sets the force flag and rebuilds the market tree.
                        if (ApplicationSettings.ReloadMarketsWhenTargetProfit && !metProfitCalcAcrossSystems && controlSetting.StakingPlan.StakingProgress.StakingStats.PLCum >= controlSetting.ProfitAmount) {
                            metProfitCalcAcrossSystems = true;
                            controlSetting.StakingPlanReset(false);
                            forceAutoLoadFromTimedReset = true;
                            Model.BuildMarketTree();
                        }

                        if (ApplicationSettings.ReloadMarketsWhenTargetLoss && !metLossCalcAcrossSystems) {
                            // With a trailing stop, loss is the drawdown from the peak balance.
                            // With BalanceMax 120, Balance 95 and LossAmount 20, the drawdown is
                            // 25, so the target is met. Without a trailing stop, PLCum must fall
                            // to -LossAmount or lower, for example -20 when LossAmount is 20.
                            if (controlSetting.TrailingStop) {
                                if (controlSetting.StakingPlan.StakingProgress.StakingStats.BalanceMax - controlSetting.StakingPlan.StakingProgress.StakingStats.Balance >= controlSetting.LossAmount) {
                                    metLossCalcAcrossSystems = true;
                                    controlSetting.StakingPlanReset(false);
                                    forceAutoLoadFromTimedReset = true;
                                    Model.BuildMarketTree();
                                }
                            }
                            else {
                                if (controlSetting.StakingPlan.StakingProgress.StakingStats.PLCum <= -controlSetting.LossAmount) {
                                    metLossCalcAcrossSystems = true;
                                    controlSetting.StakingPlanReset(false);
                                    forceAutoLoadFromTimedReset = true;
                                    Model.BuildMarketTree();
                                }
                            }
                        }

                        // Both operands of & are evaluated, but neither has side effects, so the
                        // result matches &&. A recognised action clears StartToggle. "Close
                        // Application" and "Shutdown PC" also call CloseApp, with true only for
                        // the shutdown case.
                        if (ApplicationSettings.ActionWhenTargetProfit != "Off" & controlSetting.StakingPlan.StakingProgress.StakingStats.PLCum >= controlSetting.ProfitAmount) {
                            if (ApplicationSettings.ActionWhenTargetProfit == "Stop Trading") {
                                StartToggle = false;
                                return;
                            }

                            if (ApplicationSettings.ActionWhenTargetProfit == "Close Application") {
                                StartToggle = false;
                                CloseApp(false);
                                return;
                            }

                            if (ApplicationSettings.ActionWhenTargetProfit == "Shutdown PC") {
                                StartToggle = false;
                                CloseApp(true);
                                return;
                            }
                            break;
                        }

                        // Repeats the trailing or fixed loss test from the reload block, but it is
                        // controlled only by ActionWhenTargetLoss, not by
                        // ReloadMarketsWhenTargetLoss.
                        if (ApplicationSettings.ActionWhenTargetLoss != "Off") {
                            var maxLossMet = false;
                            if (controlSetting.TrailingStop) {
                                if (controlSetting.StakingPlan.StakingProgress.StakingStats.BalanceMax - controlSetting.StakingPlan.StakingProgress.StakingStats.Balance >= controlSetting.LossAmount) {
                                    maxLossMet = true;
                                }
                            }
                            else {
                                if (controlSetting.StakingPlan.StakingProgress.StakingStats.PLCum <= -controlSetting.LossAmount) {
                                    maxLossMet = true;
                                }
                            }
                            if (maxLossMet) {
                                if (ApplicationSettings.ActionWhenTargetLoss == "Stop Trading") {
                                    StartToggle = false;
                                    return;
                                }
                                if (ApplicationSettings.ActionWhenTargetLoss == "Close Application") {
                                    StartToggle = false;
                                    CloseApp(false);
                                    return;
                                }
                                if (ApplicationSettings.ActionWhenTargetLoss == "Shutdown PC") {
                                    StartToggle = false;
                                    CloseApp(true);
                                    return;
                                }
                                break;
                            }
                        }

                        // The count is inclusive: with MaxWinners 5, a fifth win triggers the
                        // action.
                        if (ApplicationSettings.ActionWhenTargetWinners != "Off" && controlSetting.StakingPlan.StakingProgress.StakingStats.Wins >= controlSetting.MaxWinners) {
                            if (ApplicationSettings.ActionWhenTargetWinners == "Stop Trading") {
                                StartToggle = false;
                                return;
                            }
                            if (ApplicationSettings.ActionWhenTargetWinners == "Close Application") {
                                StartToggle = false;
                                CloseApp(false);
                                return;
                            }
                            if (ApplicationSettings.ActionWhenTargetWinners == "Shutdown PC") {
                                StartToggle = false;
                                CloseApp(true);
                                return;
                            }
                            break;
                        }

                        // The loser count is inclusive in the same way: reaching MaxLosers
                        // triggers the action.
                        if (ApplicationSettings.ActionWhenTargetLosers != "Off" && controlSetting.StakingPlan.StakingProgress.StakingStats.Losses >= controlSetting.MaxLosers) {
                            if (ApplicationSettings.ActionWhenTargetLosers == "Stop Trading") {
                                StartToggle = false;
                                return;
                            }
                            if (ApplicationSettings.ActionWhenTargetLosers == "Close Application") {
                                StartToggle = false;
                                CloseApp(false);
                                return;
                            }
                            if (ApplicationSettings.ActionWhenTargetLosers == "Shutdown PC") {
                                StartToggle = false;
                                CloseApp(true);
                                return;
                            }
                            break;
                        }

                        // This test doesn't depend on controlSetting, so the first system that
                        // reaches it decides for the whole call. With an empty
                        // SystemControlSettings, none of the single-system checks run.
                        if (ApplicationSettings.ActionWhenLastEvent != "Off") {
                            var sts = DateTime.UtcNow;
                            // LastMarketClosed is compared with UtcNow. With
                            // ActionWhenLastEventTime set to 300, the action fires from five
                            // minutes after the last market closed.
                            if (sts >= Model.LastMarketClosed.AddSeconds(ApplicationSettings.ActionWhenLastEventTime)) {
                                if (ApplicationSettings.ActionWhenLastEvent == "Stop Trading") {
                                    StartToggle = false;
                                    return;
                                }
                                if (ApplicationSettings.ActionWhenLastEvent == "Close Application") {
                                    StartToggle = false;
                                    CloseApp(false);
                                    return;
                                }
                                if (ApplicationSettings.ActionWhenLastEvent == "Shutdown PC") {
                                    StartToggle = false;
                                    CloseApp(true);
                                    return;
                                }
                                break;
                            }
                        }
                    }
                }

                //Every
                else if (ApplicationSettings.ActionSystemSetting == "Every System") {
                    //Calc Across Systems - if not met, then check across every individual system.
                    var metProfitCalcAcrossSystems = true;
                    // In every-system mode, every system must meet a target. All flags start true
                    // and are cleared by the first system that fails. If SystemControlSettings is
                    // empty, they all stay true, so any enabled reload or action below proceeds.
                    var metLossCalcAcrossSystems = true;

                    var profitMet = true;
                    var lossMet = true;
                    var targetWinnersMet = true;
                    var targetLosersMet = true;
                    var lastEventMet = true;

                    foreach (var controlSetting in SystemSettings.SystemControlSettings) {
                        // ts1 is this system's profit test and ts2 its loss test, using the same
                        // trailing or fixed rule as single-system mode.
                        var ts1 = controlSetting.StakingPlan.StakingProgress.StakingStats.PLCum >= controlSetting.ProfitAmount;
                        if (metProfitCalcAcrossSystems && !ts1) {
                            metProfitCalcAcrossSystems = false;
                        }
                        var ts2 = false;
                        if (controlSetting.TrailingStop) {
                            if (controlSetting.StakingPlan.StakingProgress.StakingStats.BalanceMax - controlSetting.StakingPlan.StakingProgress.StakingStats.Balance >= controlSetting.LossAmount) {
                                ts2 = true;
                            }
                        }
                        else {
                            if (controlSetting.StakingPlan.StakingProgress.StakingStats.PLCum <= -controlSetting.LossAmount) {
                                ts2 = true;
                            }
                        }
                        if (metLossCalcAcrossSystems && !ts2) {
                            metLossCalcAcrossSystems = false;
                        }

                        // The action flags are cleared only while their action is enabled. When an
                        // action is "Off", its flag stays true but is never used, because the
                        // checks below also test for "Off".
                        if (ApplicationSettings.ActionWhenTargetProfit != "Off" && profitMet && !ts1) {
                            profitMet = false;
                        }
                        if (ApplicationSettings.ActionWhenTargetLoss != "Off" && lossMet && !ts2) {
                            lossMet = false;
                        }
                        if (ApplicationSettings.ActionWhenTargetWinners != "Off" && targetWinnersMet && controlSetting.StakingPlan.StakingProgress.StakingStats.Wins < controlSetting.MaxWinners) {
                            targetWinnersMet = false;
                        }
                        if (ApplicationSettings.ActionWhenTargetLosers != "Off" && targetLosersMet && controlSetting.StakingPlan.StakingProgress.StakingStats.Losses < controlSetting.MaxLosers) {
                            targetLosersMet = false;
                        }
                        if (ApplicationSettings.ActionWhenLastEvent != "Off" && lastEventMet) {
                            var sts = DateTime.UtcNow;
                            if (!(sts >= Model.LastMarketClosed.AddSeconds(ApplicationSettings.ActionWhenLastEventTime))) {
                                lastEventMet = false;
                            }
                        }
                    }

                    // When profit and loss are both met across all systems, both blocks run, so
                    // every plan is reset twice and the tree is rebuilt twice in one call.
                    if (ApplicationSettings.ReloadMarketsWhenTargetProfit && metProfitCalcAcrossSystems) {
                        foreach (var controlSetting in SystemSettings.SystemControlSettings) {
                            controlSetting.StakingPlanReset(false);
                        }
                        forceAutoLoadFromTimedReset = true;
                        Model.BuildMarketTree();
                    }

                    if (ApplicationSettings.ReloadMarketsWhenTargetLoss && metLossCalcAcrossSystems) {
                        foreach (var controlSetting in SystemSettings.SystemControlSettings) {
                            controlSetting.StakingPlanReset(false);
                        }
                        forceAutoLoadFromTimedReset = true;
                        Model.BuildMarketTree();
                    }

                    // completedTask sets a priority order: profit, loss, winners, losers, then
                    // last event. Only the first met target acts. An unrecognised action text
                    // still sets completedTask and suppresses the later targets.
                    var completedTask = false;
                    if (ApplicationSettings.ActionWhenTargetProfit != "Off" && !completedTask && profitMet) {
                        completedTask = true;
                        if (ApplicationSettings.ActionWhenTargetProfit == "Stop Trading") {
                            StartToggle = false;
                        }
                        else if (ApplicationSettings.ActionWhenTargetProfit == "Close Application") {
                            StartToggle = false;
                            CloseApp(false);
                        }
                        else if (ApplicationSettings.ActionWhenTargetProfit == "Shutdown PC") {
                            StartToggle = false;
                            CloseApp(true);
                        }
                    }

                    if (ApplicationSettings.ActionWhenTargetLoss != "Off" && !completedTask && lossMet) {
                        completedTask = true;
                        if (ApplicationSettings.ActionWhenTargetLoss == "Stop Trading") {
                            StartToggle = false;
                        }
                        else if (ApplicationSettings.ActionWhenTargetLoss == "Close Application") {
                            StartToggle = false;
                            CloseApp(false);
                        }
                        else if (ApplicationSettings.ActionWhenTargetLoss == "Shutdown PC") {
                            StartToggle = false;
                            CloseApp(true);
                        }
                    }

                    if (ApplicationSettings.ActionWhenTargetWinners != "Off" && !completedTask && targetWinnersMet) {
                        completedTask = true;
                        if (ApplicationSettings.ActionWhenTargetWinners == "Stop Trading") {
                            StartToggle = false;
                        }
                        else if (ApplicationSettings.ActionWhenTargetWinners == "Close Application") {
                            StartToggle = false;
                            CloseApp(false);
                        }
                        else if (ApplicationSettings.ActionWhenTargetWinners == "Shutdown PC") {
                            StartToggle = false;
                            CloseApp(true);
                        }
                    }

                    if (ApplicationSettings.ActionWhenTargetLosers != "Off" && !completedTask && targetLosersMet) {
                        completedTask = true;
                        if (ApplicationSettings.ActionWhenTargetLosers == "Stop Trading") {
                            StartToggle = false;
                        }
                        else if (ApplicationSettings.ActionWhenTargetLosers == "Close Application") {
                            StartToggle = false;
                            CloseApp(false);
                        }
                        else if (ApplicationSettings.ActionWhenTargetLosers == "Shutdown PC") {
                            StartToggle = false;
                            CloseApp(true);
                        }
                    }

                    // The last-event test uses UtcNow against LastMarketClosed plus the configured
                    // seconds, the same as in single-system mode.
                    if (ApplicationSettings.ActionWhenLastEvent != "Off" && !completedTask && lastEventMet) {
                        completedTask = true;
                        if (ApplicationSettings.ActionWhenLastEvent == "Stop Trading") {
                            StartToggle = false;
                            return;
                        }
                        if (ApplicationSettings.ActionWhenLastEvent == "Close Application") {
                            StartToggle = false;
                            CloseApp(false);
                            return;
                        }
                        if (ApplicationSettings.ActionWhenLastEvent == "Shutdown PC") {
                            StartToggle = false;
                            CloseApp(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Countdown text shown to the user, refreshed by the licence timer every 30 seconds.
        /// PropertyChanged is raised only when the text actually changes, so identical updates
        /// cause no rebinding.
        /// </summary>
        public string LicenceExpiryCountdown {
            get {
                return licenceExpiryCountdown;
            }
            set {
                if (value != licenceExpiryCountdown) {
                    licenceExpiryCountdown = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.LicenceExpiryCountdown));
                }
            }
        }

        /// <summary>
        /// WebClient whose requests, built through GetWebRequest, get a 10-second timeout instead
        /// of the default.
        /// </summary>
        private class SilkCustomWebClient : WebClient {
            protected override WebRequest GetWebRequest(Uri uri) {
                var w = base.GetWebRequest(uri);
                w.Timeout = 10000; // timeout parameter is in miliseconds.              
                return w;
            }
        }

        /// <summary>
        /// Sets up the timer to check for licence/time expiry
        /// </summary>
        private void SetupLicenceExpiry() {
            // An empty Lic on the result is treated as an invalid licence. Its Expiry is kept in
            // licenceExpiry for the checks below and for the timer.
            var validLicence = Lic.ValidLic();
            licenceExpiry = validLicence.Expiry;
            if (string.IsNullOrEmpty(validLicence.Lic)) {
                NLog.Log(LogLevel.Info, "SetupLicenceExpiry: Licence not valid, Closed.", "Logs");
                messageService.ShowNotification("Licence not valid, app will be now be closed.", "Licence Notice");
                CloseApp(false);
            }
            var schtime = DateTime.UtcNow;
            // Remaining licence time is measured against UtcNow, so Expiry is compared as a UTC
            // value here and in the timer handler.
            var downtime = licenceExpiry.Subtract(schtime);
            licenceExpiry = validLicence.Expiry;

            if (licenceExpiry <= schtime) {
                NLog.Log(LogLevel.Info, "SetupLicenceExpiry: Licence Expired, Closed.", "Logs");
                messageService.ShowNotification("Licence Expired, app will be now be closed.", "Licence Notice");
                CloseApp(false);
            }

            // If less than 10 minutes remain at setup, the 10-minute warning is marked as already
            // shown, and likewise for 5 minutes. The 1-minute flag is not pre-set, so that final
            // warning can still appear.
            if (downtime.TotalMinutes < 10) {
                licenceExpiry10MinuteMessageShown = true;
            }

            if (downtime.TotalMinutes < 5) {
                licenceExpiry5MinuteMessageShown = true;
            }

            // Attaches the handler and starts polling every 30 seconds. The first expiry check by
            // the handler happens one interval after Start.
            licenceExpiryTimer.Tick += OnLicenceExpiryTimer;
            licenceExpiryTimer.Interval = TimeSpan.FromSeconds(30); // Every 30 Sec.
            licenceExpiryTimer.Start();
        }

        /// <summary>
        /// Time of the last balance refresh triggered by clock drift. It starts at DateTime's
        /// default value, so the first drift check always passes the 5-minute gap test.
        /// </summary>
        private DateTime lastForcedBalanceUpdate { get; set; }

        /// <summary>
        /// Chooses the best available reference time, closes the application if the system clock
        /// drifts beyond maximumTimeVarianceAllowedMinutes or the licence has expired, then updates
        /// the countdown and the one-time warnings.
        /// </summary>
        private void OnLicenceExpiryTimer(object sender, EventArgs e) {
            var systemTime = DateTime.UtcNow;

            //Check exchange time first, then override if System Time greater than 120 mins discrepancy.
            var licenceTime = ExchangeTime.GetExchangeTime();
            // licenceTime keeps the first reading so a later substitute can be detected and stored
            // back.
            var exchangeTime = licenceTime;
            var timeDifference = Math.Abs(systemTime.Subtract(exchangeTime).TotalMinutes);

            var timeDifferenceMin = 90.0;
            var timeDifferenceMax = 115.0;
            var lastForcedBalanceUpdateMins = (systemTime - lastForcedBalanceUpdate).TotalMinutes;
            // A drift strictly between 90 and 115 minutes, with more than 5 minutes since the last
            // refresh, triggers a balance update and a fresh read of exchange time. A 100-minute
            // drift qualifies; 120 minutes does not.
            if (timeDifference > timeDifferenceMin && timeDifference < timeDifferenceMax && lastForcedBalanceUpdateMins > 5.0) {
                lastForcedBalanceUpdate = systemTime;
                Model.UpdateBalance();
                exchangeTime = ExchangeTime.GetExchangeTime();
                timeDifference = Math.Abs(systemTime.Subtract(exchangeTime).TotalMinutes);
            }

            try {
                // If drift still exceeds the limit, network time is tried. If that fails, the
                // error is logged and the old difference is kept, which leads to the close below.
                if (timeDifference > maximumTimeVarianceAllowedMinutes) {
                    //Check system time
                    var netTime = new Helpers.NetworkTime();
                    exchangeTime = netTime.GetDateTime(true);
                    timeDifference = Math.Abs(systemTime.Subtract(exchangeTime).TotalMinutes);
                }
            }
            catch (Exception Exc) {
                NLog.Log(LogLevel.Error, Exc, "Logs");
            }

            // A substituted reference time is written back through SetExchangeTime so later reads
            // start from it.
            if (licenceTime != exchangeTime) {
                ExchangeTime.SetExchangeTime(exchangeTime);
            }

            if (timeDifference > maximumTimeVarianceAllowedMinutes) {
                NLog.Log(LogLevel.Info, $"OnLicenceExpiryTimer: Time Variance too large, Closed. Exchange: {mainExchange.ToString()}  ExchangeTime: {exchangeTime} SystemTime: {systemTime}", "Logs");
                messageService.ShowNotification("System time is incorrect. \nPlease set your system time to the correct time.", "Licence Notice");
                CloseApp(false);
            }

            // Expiry is checked against the system UTC clock, after the drift check has had the
            // chance to close the application.
            if (licenceExpiry <= systemTime) {
                NLog.Log(LogLevel.Info, "OnLicenceExpiryTimer: Licence Expired, Closed.", "Logs");
                CloseApp(false);
            }

            // %d gives whole days and hh\:mm gives hours and minutes. For 1 day, 3 hours and 5
            // minutes left, the text reads "Licence Expires: 1 day 03:05"; for 2 days and 30
            // minutes, "2 days 00:30".
            var ts = licenceExpiry.Subtract(systemTime);
            string days = "days";
            if (ts.Days == 1) {
                days = "day";
            }
            LicenceExpiryCountdown = "Licence Expires: " + ts.ToString(@"%d") + " " + days + " " + ts.ToString(@"hh\:mm");

            // Each warning shows once per run. The checks run largest first, so a tick that finds
            // 4 minutes left with neither flag set shows the 10-minute and then the 5-minute
            // notice.
            if (!licenceExpiry10MinuteMessageShown && ts.TotalMinutes <= 10.0) {
                licenceExpiry10MinuteMessageShown = true;
                messageService.ShowNotification("Licence will expire in 10 minutes, please restart the app to renew your licence.\nThe app will close when licence expires.", "Licence Notice");
            }
            if (!licenceExpiry5MinuteMessageShown && ts.TotalMinutes <= 5.0) {
                licenceExpiry5MinuteMessageShown = true;
                messageService.ShowNotification("Licence will expire in 5 minutes, please restart the app to renew your licence. \nThe app will close when licence expires.", "Licence Notice");
            }
            if (!licenceExpiryLastMessageShown && ts.TotalMinutes <= 1.0) {
                licenceExpiryLastMessageShown = true;
                messageService.ShowNotification("Licence will expire in 1 minute, please restart the app to renew your licence. \nThe app will close when licence expires.", "Licence Notice");
            }
        }

        private bool IsSystemMissingFromSettings(SystemPerformanceData t2) {
            // Returns true when no settings entry's SystemName appears as a substring of the row's
            // SystemName. The match is by containment, so a row named "System 10" counts as
            // present when only "System 1" exists. ToArray takes a snapshot of the dictionary
            // before it is searched.
            return !Model.SystemSettingsDict.ToArray().Any(t1 => t2.SystemName.Contains(t1.Value.SystemName));
        }

        /// <summary>
        /// One TOTAL row is kept: every TOTAL row after the first is removed.
        /// </summary>
        private bool IsBottomRowToRemove(SystemPerformanceData row) {
            // Returns true for any row that is not, by !=, the first row named TOTAL. First throws
            // InvalidOperationException when no row is named TOTAL.
            return row != SystemPerformanceDataSource.First(x => x.SystemName == "TOTAL");
        }
    }
}
