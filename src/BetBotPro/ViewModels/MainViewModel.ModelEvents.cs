/*
 * Handles the model's update events for the main view model. Each stats update stamps local time
 * and run time, copies the balance into every system control setting and, when a tree view exists,
 * refreshes the views for the current exchange mode, syncs the per-system settings dictionary and
 * auto-advances the selected market. Stop condition alerts are shown once per system and condition
 * type. stopConditionAlertDict records the alerts already shown, and stopConditionResetTimeDict
 * causes conditions last updated before a user reset to be ignored. Price updates, bet-not-allowed
 * events and the show-external-bets action trigger narrower refreshes.
 */
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using System;
using System.Linq;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Main refresh cycle, run on each ModelStats update. A null update is ignored, and every
        /// step after the balance copy runs only when TreeView is set.
        /// </summary>
        private void OnUpdateViewModelRequest(object sender, ModelStats newValue)
		{
			// Any exception is logged and swallowed, so a failing step skips the remaining steps
			// for this cycle only; the next update starts again from the top.
			try
			{
				if (newValue != null)
				{
					DateTime appRunning = DateTime.UtcNow;
					LocalTime = appRunning.ToLocalTime();
					TimeSpan runTime = appRunning - appStarted;
					// Hours come from TotalHours and are not padded, so the count keeps rising
					// past a day. For example, 26 h 5 min 3 s gives "26:05:03" rather than
					// wrapping to "2:05:03".
					RunTime = string.Format("{0}:{1:D2}:{2:D2}", (int)runTime.TotalHours, runTime.Minutes, runTime.Seconds);
					ModelStats = newValue;

					foreach (var controlSetting in SystemSettings.SystemControlSettings)
					{
						// Every system gets the same account-wide TotalBalance, not a per-system
						// share.
						controlSetting.RealWalletAmount = ModelStats.TotalBalance;
					}

					if (TreeView != null)
					{

                        // The tree is scanned only after a check change has been flagged;
                        // otherwise checkedMarkets keeps the list from the last scan.
                        if (TreeViewNodeCheckedChange)
                        {
                            TreeViewNodeCheckedChange = false;
                            //find checked markets
                            checkedMarkets = TreeView.FindCheckedMarkets(); //human selected markets from TreeView
                        }

                        //unsubcribe to stream of inplay markets (otherwise markets will load on tree when inplay and without subscription markets will take a minute to load)
                        if (Model.UnsubcribeInplayMarkets)
                        {
                            // The dictionary is snapshotted with ToArray before iterating. A false
                            // value marks an in-play market that has not yet been unchecked.
                            var dictinplayMarketIds = Model.InplayMarketDict.ToArray().Where(x => x.Value == false).Select(x => x.Key).ToList();

                            foreach (var marketId in dictinplayMarketIds)
                            {
                                // Setting the value to true before unchecking means a market is
                                // unchecked and unsubscribed only once, even though it stays in
                                // the dictionary.
                                Model.InplayMarketDict.AddOrUpdate(marketId, true, (key, oldValue) => true); //prevent being accessed again
                                TreeView.CheckNodeByMarketId(marketId, false); //unchecks node and unsubcribes (tree visual state can be temporarily overridden)
                            }
                        }

                        // The set of imported markets is rebuilt from scratch every cycle, holding
                        // each distinct market id of the manually selected runners, with the id as
                        // both key and value.
                        _importedSelectionDict.Clear();
                        foreach (var marketId in Model.ManualSelectedRunnersDict.ToArray().Select(x => x.Value.MarketId).Distinct().ToList())
                        {
                            _importedSelectionDict.AddOrUpdate(marketId, marketId, (key, oldValue) => marketId);
                        }
                        if (_importedSelectionCount != _importedSelectionDict.Count)
                        {
                            _importedSelectionCount = _importedSelectionDict.Count;
                        }

                        // Streaming mode refreshes from the stream cache, while other modes use
                        // the polling refresh methods; the refreshes after this branch run in both
                        // modes.
                        if (mainExchange == Exchange.BetfairStreaming)
                        {
                            LiveEventStreamingRefresh(checkedMarkets);
                            LiveDataStreamingRefresh(false);
                            CurrentOrderStreamingRefresh();
                        }
                        else
						{
                            LiveEventRefresh(checkedMarkets);
                            LiveDataRefresh();
                            CurrentOrderRefresh();
                        }

						ClearedOrderRefresh();
						ConditionsRefresh();
						MarketEventsRefresh();
                        SystemPerformanceUpdate();
                        CycleSimLiveUpdate();

                        //NON-transactional
                        //checked market ids
                        var checkedMarketIds = EventDataSource.Where(x => x.BettingActive).Select(x => x.MarketId).ToList(); //markets checked or selected from csv import

                        //pass reference to pre-instantiated objects
                        Model.UpdateCheckedMarkets(checkedMarkets, checkedMarketIds);

                        //remove SystemSettingsDict rows not used
                        foreach (var key in Model.SystemSettingsDict.ToArray().Where(item1 => SystemSettings.SystemControlSettings.All(item2 => item2.SystemName != item1.Value.SystemName)).Select(x => x.Value.SystemName).ToList())
                        {
                            // A system no longer present in the control settings is dropped. The
                            // entire MarketEventsDataSource is cleared, not just that system's
                            // rows, and its MarketEventsDict entries are removed by matching
                            // SystemName.
                            Model.SystemSettingsDict.TryRemove(key, out _);
                            MarketEventsDataSource.Clear();
                            //remove MarketEventsDict rows of unused system names
                            foreach (var items in Model.MarketEventsDict.ToArray())
                            {
                                if (items.Value.SystemName == key) Model.MarketEventsDict.TryRemove(items.Key, out _);
                            }
                        }

                        //add SystemSettingsDict rows used
                        foreach (var controlSetting in SystemSettings.SystemControlSettings)
                        {
                            // Keyed by SystemName, matching the removal above, so after both loops
                            // the dictionary holds exactly the configured systems, each pointing
                            // at its current settings object.
                            Model.SystemSettingsDict.AddOrUpdate(controlSetting.SystemName, controlSetting, (key, oldValue) => controlSetting);
                        }

                        ScheduleConditions();

                        // Auto-scroll moves the selection to the next market once the selected one
                        // has stopped being open; with nothing selected it selects the first row.
                        if (ApplicationSettings.AutoScrollMarkets)
                        {
                            if (EventDataSelectedItem != null)
                            {
                                var goNext = false;
                                if (mainExchange == Exchange.BetfairStreaming)
                                {
                                    if (Model.MarketSnapDict.TryGetValue(EventDataSelectedItem.MarketId, out var marketSnap))
                                    {
                                        // For markets that turn in play, advancing needs both in
                                        // play (a null InPlay counts as in play) and a status
                                        // other than Open. For example, in play and suspended
                                        // advances, while in play and open stays. Other markets
                                        // advance on any non-Open status.
                                        if (marketSnap.MarketDefinition.TurnInPlayEnabled != null && (bool)marketSnap.MarketDefinition.TurnInPlayEnabled)
                                        {
                                            goNext = (marketSnap.MarketDefinition.InPlay ?? true) && (!(marketSnap.MarketDefinition.Status == MarketDefinition.StatusEnum.Open));
                                        }
                                        else
                                        {
                                            goNext = marketSnap.MarketDefinition.Status != MarketDefinition.StatusEnum.Open;
                                        }
                                    }
                                }
                                else
                                {
                                    if (Model.MarketBookDict.TryGetValue(EventDataSelectedItem.MarketId, out var marketBook))
                                    {
                                        // Polling mode decides from the MarketBook status instead
                                        // of the stream snapshot; a market with no book entry
                                        // leaves goNext false.
                                        goNext = marketBook.Status != MarketStatus.OPEN;
                                    }
                                }

                                if (goNext)
                                {
                                    // IndexOf returns -1 when the selected item is no longer in
                                    // the list, and the last row has no successor, so in both
                                    // cases the selection stays put.
                                    var markIndex = EventDataSource.IndexOf(EventDataSelectedItem);
                                    if (markIndex > -1)
                                    {
                                        var nextIndex = markIndex + 1;
                                        if (nextIndex < EventDataSource.Count)
                                        {
                                            // The flag is true only while the assignment runs,
                                            // marking this selection change as automatic rather
                                            // than made by the user.
                                            AutoScrollInProgress = true;
                                            EventDataSelectedItem = EventDataSource[nextIndex];
                                            AutoScrollInProgress = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Nothing is done when the list is empty.
                                if (EventDataSource.Count > 0)
                                {
                                    AutoScrollInProgress = true;
                                    EventDataSelectedItem = EventDataSource.First();
                                    AutoScrollInProgress = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
			{
				NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
			}
		}

        /// <summary>
        /// For every condition row, shows a desktop alert for each of seven limits whose flag is
        /// false. Rows last updated at or before the system's reset time are skipped entirely.
        /// </summary>
        private void StopConditionAlerts()
        {
            foreach (var item in Model.ConditionsDict.ToArray())
            {
                if (stopConditionResetTimeDict.TryGetValue(item.Value.System, out var stopConditionResetTime))
                {
                    if (item.Value.LastUpdated <= stopConditionResetTime) continue;//old reset time
                }

                //loss amount reached
                var stopKey = item.Value.System + ":LossAmountAlert";
                // The alert key, System plus ":LossAmountAlert", stays in stopConditionAlertDict
                // after the first alert, so the message box appears once until a reset removes the
                // key; the same pattern repeats for each limit below.
                if (!item.Value.LossAmount)
                {
                    if (!stopConditionAlertDict.TryGetValue(stopKey, out var _value))
                    {
                        stopConditionAlertDict.AddOrUpdate(stopKey, stopKey, (key, oldValue) => stopKey);
                        DesktopStopConditionAlert("Stop Condtion Alert", "Loss Amount Reached" + Environment.NewLine + "System: " + item.Value.System);
                    }
                }

                //profit amount reached
                stopKey = item.Value.System + ":ProfitAmountAlert";
                // A false ProfitAmount flag means the profit limit was reached; the alert is keyed
                // per system like the loss alert.
                if (!item.Value.ProfitAmount)
                {
                    if (!stopConditionAlertDict.TryGetValue(stopKey, out var _value))
                    {
                        stopConditionAlertDict.AddOrUpdate(stopKey, stopKey, (key, oldValue) => stopKey);
                        DesktopStopConditionAlert("Stop Condtion Alert", "Profit Amount Reached" + Environment.NewLine + "System: " + item.Value.System);
                    }
                }

                //max losers reached
                stopKey = item.Value.System + ":MaxLosersAlert";
                // A false MaxLosers flag means the loser limit was reached; the alert is keyed per
                // system like the loss alert.
                if (!item.Value.MaxLosers)
                {
                    if (!stopConditionAlertDict.TryGetValue(stopKey, out var _value))
                    {
                        stopConditionAlertDict.AddOrUpdate(stopKey, stopKey, (key, oldValue) => stopKey);
                        DesktopStopConditionAlert("Stop Condtion Alert", "Max Losers Reached" + Environment.NewLine + "System: " + item.Value.System);
                    }
                }

                //max winners reached
                stopKey = item.Value.System + ":MaxWinnersAlert";
                // A false MaxWinners flag means the winner limit was reached; the alert is keyed
                // per system like the loss alert.
                if (!item.Value.MaxWinners)
                {
                    if (!stopConditionAlertDict.TryGetValue(stopKey, out var _value))
                    {
                        stopConditionAlertDict.AddOrUpdate(stopKey, stopKey, (key, oldValue) => stopKey);
                        DesktopStopConditionAlert("Stop Condtion Alert", "Max Winners Reached" + Environment.NewLine + "System: " + item.Value.System);
                    }
                }

                //consecutive losers reached
                stopKey = item.Value.System + ":ConsecLosersAlert";
                // A false ConsecLosers flag means the consecutive loser limit was reached; the
                // alert is keyed per system like the loss alert.
                if (!item.Value.ConsecLosers)
                {
                    if (!stopConditionAlertDict.TryGetValue(stopKey, out var _value))
                    {
                        stopConditionAlertDict.AddOrUpdate(stopKey, stopKey, (key, oldValue) => stopKey);
                        DesktopStopConditionAlert("Stop Condtion Alert", "Consec Losers Reached" + Environment.NewLine + "System: " + item.Value.System);
                    }
                }

                //consecutive winners reached
                stopKey = item.Value.System + ":ConsecWinnersAlert";
                // A false ConsecWinners flag means the consecutive winner limit was reached; the
                // alert is keyed per system like the loss alert.
                if (!item.Value.ConsecWinners)
                {
                    if (!stopConditionAlertDict.TryGetValue(stopKey, out var _value))
                    {
                        stopConditionAlertDict.AddOrUpdate(stopKey, stopKey, (key, oldValue) => stopKey);
                        DesktopStopConditionAlert("Stop Condtion Alert", "Consec Winners Reached" + Environment.NewLine + "System: " + item.Value.System);
                    }
                }

                //bank percent increase reached
                stopKey = item.Value.System + ":BankIncreaseAlert";
                // A false BankIncrease flag means the bank increase target was reached; the alert
                // is keyed per system like the loss alert.
                if (!item.Value.BankIncrease)
                {
                    if (!stopConditionAlertDict.TryGetValue(stopKey, out var _value))
                    {
                        stopConditionAlertDict.AddOrUpdate(stopKey, stopKey, (key, oldValue) => stopKey);
                        DesktopStopConditionAlert("Stop Condtion Alert", "Bank Increase Reached" + Environment.NewLine + "System: " + item.Value.System);
                    }
                }
            }
        }
        
        /// <summary>
        /// Records a reset for one system and forgets its shown alerts. Conditions updated before
        /// timeNow are then ignored by StopConditionAlerts, and a limit reached again afterwards
        /// alerts anew.
        /// </summary>
        private void ResetStopConditionAlerts(string systemName)
        {
            var timeNow = DateTime.UtcNow;
            // Repeated resets overwrite the stored time, so only the latest reset counts.
            stopConditionResetTimeDict.AddOrUpdate(systemName, timeNow, (key, oldValue) => timeNow);

            //because conditions now ignored for system, allow user to reset to true - will be reverted if reached once again (desktop message box only if alert)
            var stopKeyRemove = stopConditionAlertDict.ToArray().Where(item => item.Key.StartsWith(systemName)).Select(x => x.Key).ToList();
            // The alert keys were snapshotted with ToArray, so removing entries here does not
            // disturb the enumeration.
            foreach (var key in stopKeyRemove)
            {
                stopConditionAlertDict.TryRemove(key, out _);
            }
        }

        /// <summary>
        /// The snapshot argument is not used; any price update triggers a full streaming live-data
        /// refresh.
        /// </summary>
        private void OnUpdateViewModelPricesRequest(object sender, MarketSnap markeSnap)
		{
			LiveDataStreamingRefresh(false);
		}

        private void OnBetNotAllowedAlertEvent(object sender, BetToPlace betToPlace)
        {
            // Invoke runs the alert on the dispatcher's thread and blocks the raising thread until
            // BetNotAllowedAlertAction returns.
            dispatcher.Invoke(() => { BetNotAllowedAlertAction(betToPlace); });
        }

        /// <summary>
        /// Refreshes the current orders for the active exchange mode, then the cleared orders,
        /// which are refreshed the same way in both modes.
        /// </summary>
        private void OnShowExternalBetsAction()
        {
            if (mainExchange == Exchange.BetfairStreaming)
            {
                CurrentOrderStreamingRefresh();
            }
            else
            {
                CurrentOrderRefresh();
            }

            ClearedOrderRefresh();
        }

    }
}
