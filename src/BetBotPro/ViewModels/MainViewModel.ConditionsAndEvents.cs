/*
 * Keeps three UI-bound collections in step with dictionaries held by Model: live cycle-simulation
 * rows, event rows for the selected event's market, and a grid of condition flags with one row per
 * reason and one column per strategy. Each refresh reads an array snapshot of a model dictionary,
 * updates matching rows in place one field at a time, then removes rows no longer wanted and
 * appends new ones. The conditions grid carries state across calls in isReset, systemColumnCount
 * and expandoLookupKeyDict. Its row indexes must match the order returned by GetReasonNames. Two
 * statistics properties raise change notifications when assigned a different value.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Settings;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Reconciles CycleSimLiveDataSource with Model.CycleSimLiveStateDict. Rows are matched to
        /// model entries by System and updated in place, model entries with no row become new rows,
        /// and rows matching no model entry are dropped. When the dictionary is null, the
        /// collection is left untouched.
        /// </summary>
        private void CycleSimLiveUpdate()
        {
            try
            {
                // Remove Unrequired 
                if (Model.CycleSimLiveStateDict != null)
                {
                    // The removal set uses a substring test rather than equality: a row whose
                    // System is "AB" survives while any model entry has System "A" or "AB". The
                    // dictionary is copied with ToArray again for every row tested.
                    var cycleSimsToRemove = CycleSimLiveDataSource.Where(t2 => !Model.CycleSimLiveStateDict.ToArray().Any(t1 => t2.System.Contains(t1.Value.System))).ToList();

                    List<BetBotPro.Views.CycleSimLiveState> cycleSimsToAdd = new List<BetBotPro.Views.CycleSimLiveState>();

                    // Loops over an array snapshot of the dictionary values rather than over the
                    // dictionary itself.
                    foreach (var cSim in ((Model.CycleSimLiveStateDict.ToArray().Select(x => x.Value)).ToList()))
                    {
                        // Matching for update uses exact equality, unlike the substring test used
                        // for removal.
                        var cycleSim = CycleSimLiveDataSource.FirstOrDefault(x => x.System == cSim.System);
                        if (cycleSim != null)
                        {
                            // Each field is assigned only when it differs, so a row whose values
                            // are unchanged receives no writes at all.
                            if (cycleSim.Active != cSim.Active)
                            {
                                cycleSim.Active = cSim.Active;
                            }

                            if (cycleSim.CurrentCycle != cSim.CurrentCycle)
                            {
                                cycleSim.CurrentCycle = cSim.CurrentCycle;
                            }

                            if (cycleSim.IsLive != cSim.IsLive)
                            {
                                cycleSim.IsLive = cSim.IsLive;
                            }

                            if (cycleSim.PL != cSim.PL)
                            {
                                cycleSim.PL = cSim.PL;
                            }

                            if (cycleSim.Balance != cSim.Balance)
                            {
                                cycleSim.Balance = cSim.Balance;
                            }

                            if (cycleSim.Wins != cSim.Wins)
                            {
                                cycleSim.Wins = cSim.Wins;
                            }

                            if (cycleSim.Losses != cSim.Losses)
                            {
                                cycleSim.Losses = cSim.Losses;
                            }

                            if (cycleSim.WinsConsec != cSim.WinsConsec)
                            {
                                cycleSim.WinsConsec = cSim.WinsConsec;
                            }

                            if (cycleSim.LossesConsec != cSim.LossesConsec)
                            {
                                cycleSim.LossesConsec = cSim.LossesConsec;
                            }

                            if (cycleSim.BetNo != cSim.BetNo)
                            {
                                cycleSim.BetNo = cSim.BetNo;
                            }
                            if (cycleSim.ToRecoverTotal != cSim.ToRecoverTotal)
                            {
                                cycleSim.ToRecoverTotal = cSim.ToRecoverTotal;
                            }
                            if (cycleSim.ToRecoverInCycle != cSim.ToRecoverInCycle)
                            {
                                cycleSim.ToRecoverInCycle = cSim.ToRecoverInCycle;
                            }
                        }
                        else
                        {
                            // SystemDisplayName is copied only here, so an existing row keeps the
                            // display name it was created with.
                            cycleSimsToAdd.Add(new BetBotPro.Views.CycleSimLiveState
                            {
                                System = cSim.System,
                                SystemDisplayName = cSim.SystemDisplayName,
                                Active = cSim.Active,
                                CurrentCycle = cSim.CurrentCycle,
                                IsLive = cSim.IsLive,
                                PL = cSim.PL,
                                Balance = cSim.Balance,
                                Wins = cSim.Wins,
                                Losses = cSim.Losses,
                                WinsConsec = cSim.WinsConsec,
                                LossesConsec = cSim.LossesConsec,
                                BetNo = cSim.BetNo,
                                ToRecoverTotal = cSim.ToRecoverTotal,
                                ToRecoverInCycle = cSim.ToRecoverInCycle,
                            });
                        }
                    }

                    if (cycleSimsToRemove.Count > 0)
                    {
                        // The removal list was taken from the collection before the loop, so it
                        // holds only rows that existed at the start of this call.
                        CycleSimLiveDataSource.Remove(cycleSimsToRemove);
                    }

                    if (cycleSimsToAdd.Count > 0)
                    {
                        CycleSimLiveDataSource.AddRange(cycleSimsToAdd);
                        // Rows are sorted by System only when something was added; updates and
                        // removals leave the current order as it is.
                        CycleSimLiveDataSource.Sort((x, y) => string.Compare(x.System, y.System));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged at error level and swallowed, leaving the collection
                // with whatever changes were made before the failure.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        /// <summary>
        /// Keeps MarketEventsDataSource showing the events of the selected event's market, matching
        /// rows to model events by UniqueId. Timestamps are stored in local time. Any exception is
        /// logged and swallowed, so a failure partway leaves the list partly updated.
        /// </summary>
        private void MarketEventsRefresh()
        {
            try
            {
                List<MarketEvents> itemsToRemove;

                if (!ApplicationSettings.DisplayAllMarkets)
                {
                    // With no selected event, every row is queued for removal and the add loop
                    // below finds nothing, so the list ends empty.
                    if (EventDataSelectedItem == null)
                    {
                        itemsToRemove = MarketEventsDataSource.ToList();
                    }
                    else
                    {
                        // Rows from any market other than the selected one are queued for removal;
                        // rows of the selected market stay and are updated in place.
                        itemsToRemove = MarketEventsDataSource.Where(item => EventDataSelectedItem.MarketId != item.MarketId).ToList();
                    }
                }
                else
                {
                    // With DisplayAllMarkets on, every row is removed and the add loop is skipped
                    // entirely, so the list is emptied on each call.
                    itemsToRemove = MarketEventsDataSource.ToList();
                }

                List<MarketEvents> dataToAdd = new List<MarketEvents>();

                if (!ApplicationSettings.DisplayAllMarkets)
                {
                    // Reads an array snapshot of the model's events; only those belonging to the
                    // selected market go further.
                    foreach (var mEvent in ((Model.MarketEventsDict.ToArray().Select(x => x.Value)).ToList()))
                    {
                        if (EventDataSelectedItem != null && EventDataSelectedItem.MarketId == mEvent.MarketId)
                        {
                            var existingData = MarketEventsDataSource.FirstOrDefault(x => x.UniqueId == mEvent.UniqueId);

                            if (existingData != null)
                            {
                                // An existing row is refreshed only for events stamped at or after
                                // Model.LastViewModelUpdate, so older events keep their current
                                // values. The test uses the raw timestamp, while the stored value
                                // is the local-time conversion.
                                if (mEvent.EventTimeStamp >= Model.LastViewModelUpdate)
                                {
                                    if (existingData.EventTimeStamp != mEvent.EventTimeStamp.ToLocalTime())
                                    {
                                        existingData.EventTimeStamp = mEvent.EventTimeStamp.ToLocalTime();
                                    }

                                    if (existingData.EventName != mEvent.EventName)
                                    {
                                        existingData.EventName = mEvent.EventName;
                                    }

                                    if (existingData.EventType != mEvent.EventType)
                                    {
                                        existingData.EventType = mEvent.EventType;
                                    }

                                    if (existingData.MarketId != mEvent.MarketId)
                                    {
                                        existingData.MarketId = mEvent.MarketId;
                                    }

                                    if (existingData.SystemName != mEvent.SystemName)
                                    {
                                        existingData.SystemName = mEvent.SystemName;
                                    }

                                    // The display name is trimmed before comparing, so a value
                                    // with trailing spaces does not cause a write on every
                                    // refresh. A null display name throws here, and the catch
                                    // below ends the refresh.
                                    if (existingData.SystemDisplayName != mEvent.SystemDisplayName.Trim())
                                    {
                                        existingData.SystemDisplayName = mEvent.SystemDisplayName.Trim();
                                    }

                                    var eventDetails = mEvent.EventDetails;

                                    // Any details text containing this phrase is collapsed to the
                                    // phrase alone, so every such row shows one fixed message. New
                                    // rows below follow the same rule.
                                    if (mEvent.EventDetails.Contains("Bets Already Exist For This Market/System"))
                                    {
                                        eventDetails = "Bets Already Exist For This Market/System";
                                    }

                                    if (existingData.EventDetails != eventDetails)
                                    {
                                        existingData.EventDetails = eventDetails;
                                    }

                                    if (existingData.UniqueId != mEvent.UniqueId)
                                    {
                                        existingData.UniqueId = mEvent.UniqueId;
                                    }
                                }
                            }
                            else
                            {
                                var eventDetails = mEvent.EventDetails;

                                if (mEvent.EventDetails.Contains("Bets Already Exist For This Market/System"))
                                {
                                    eventDetails = "Bets Already Exist For This Market/System";
                                }

                                dataToAdd.Add(
                                    new MarketEvents
                                    {
                                        EventTimeStamp = mEvent.EventTimeStamp.ToLocalTime(),
                                        EventName = mEvent.EventName,
                                        EventType = mEvent.EventType,
                                        MarketId = mEvent.MarketId,
                                        SystemName = mEvent.SystemName,
                                        SystemDisplayName = mEvent.SystemDisplayName.Trim(),
                                        EventDetails = eventDetails,
                                        UniqueId = mEvent.UniqueId
                                    });
                            }
                        }
                    }
                }

                if (itemsToRemove.Count > 0)
                {
                    // Removal comes before addition, and the removal list was built from rows
                    // present at the start, so newly added rows are not affected by it.
                    MarketEventsDataSource.Remove(itemsToRemove);
                }

                if (dataToAdd.Count > 0)
                {
                    MarketEventsDataSource.AddRange(dataToAdd);
                }

                // The list is re-sorted on every call, by timestamp and then by SystemName, even
                // when nothing was added or removed.
                MarketEventsDataSource.Sort((x, y) =>
                {
                    int result = DateTime.Compare(x.EventTimeStamp, y.EventTimeStamp);

                    if (result == 0)
                    {
                        result = string.Compare(x.SystemName, y.SystemName);
                    }

                    return result;
                });
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        /// <summary>
        /// Returns the 35 row labels of the conditions grid in a fixed order. ConditionsRefresh
        /// writes flags by row index, so index 0 is "System Active" and index 34 is "All Conditions
        /// Met". Inserting or reordering a name here moves every later flag into the wrong row
        /// unless the indexes there change to match.
        /// </summary>
        private List<string> GetReasonNames()
        {
            return new List<string>
            {
                "System Active",
                "Country Match",
                "Market Selected",
                "MarketType Match",
                "EventType Match",
                "Market Status Open",
                "Bet Time Window",
                "RaceStatus Available",
                "Active Runners Min/Max",
                "Market Amount Matched",
                "Max Back Book",
                "Min Lay Book",
                "Selection Book Exceeds Max",
                "Place Winners Min/Max",
                "Odds Within Min/Max",
                "Money % Within Min/Max",
                "Bet On Reserves",
                "Back/Lay Price Ratio",
                "Min Number of Bets",
                "Unsettled Bets For System",
                "Bet Exists For This Market",
                "Max Liability",
                "Max Loss Amount",
                "Max Profit Amount",
                "Max Losing Bets",
                "Max Winning Bets",
                "Max Consec Losing Bets",
                "Max Consec Winning Bets",
                "Bank Increase",
                "BSP Liability",
                "Extra Scenarios",
                "Extra Scenarios2",
                "Stake < Min / STOP reached",
                "All Bets Allowed",
                "All Conditions Met"
            };
        }

        /// <summary>
        /// Each row is an ExpandoObject used as a dictionary: key "Reason" holds the label, and
        /// every other key is a strategy column holding a bool. The setter stores a different
        /// instance but raises no property-change notification, unlike ModelStats below.
        /// </summary>
        public ObservableCollection<IDictionary<string, object>> ConditionsDataSource
        {
            get => conditionsDataSource;
            set
            {
                if (conditionsDataSource != value)
                {
                    conditionsDataSource = value;
                }
            }
        }

        /// <summary>
        /// Maintains the reason-by-strategy grid for the selected event in four steps. It resets to
        /// a one-row placeholder when the selection clears, detects a renamed strategy column,
        /// rebuilds the grid when the column count differs from the settings count, and then copies
        /// each strategy's flags for the selected market. It has no try/catch, so exceptions reach
        /// the caller.
        /// </summary>
        private void ConditionsRefresh()
        {
            List<ControlSettings> sortedSettings;

            // isReset makes this reset happen once per loss of selection. Later calls with no
            // selection fall through to the rename check and then do nothing more.
            if (EventDataSelectedItem == null && isReset == false)
            {
                isReset = true;
                systemColumnCount = 0;
                ConditionsDataSource.Clear();
                // The placeholder row holds only the "Reason" key. Setting systemColumnCount to 0
                // forces a full rebuild once an event is selected, as long as the settings
                // dictionary is not empty.
                IDictionary<string, object> conditionRow = new ExpandoObject();
                conditionRow.Add("Reason", "");
                ConditionsDataSource.Add(conditionRow);
                return;
            }
            else
            {
                // Settings are ordered by SystemIndex. The rebuild step below reuses this list,
                // which is why the placeholder branch returns before reaching it.
                sortedSettings = (Model.SystemSettingsDict.ToArray().OrderBy(x => x.Value.SystemIndex)).Select(x => x.Value).ToList();

                for (int i = 0; i < sortedSettings.Count; i++)
                {
                    string systemNameShort = sortedSettings[i].SystemDisplayNameShort.Trim();
                    int systemIndexKey = sortedSettings[i].SystemIndex;

                    // The column key is the trimmed short name. If a strategy with a lower
                    // SystemIndex has the same short name once sanitised, the index is appended. For example, two
                    // strategies named "Fav" with indexes 3 and 7 get the keys "Fav" and "Fav7".
                    int countIntSame = sortedSettings.Where(x => x.SystemIndex < systemIndexKey && Regex.Replace(x.SystemDisplayNameShort.Trim(), @"[^a-zA-Z0-9 -]", "_", RegexOptions.IgnoreCase).Equals(Regex.Replace(systemNameShort, @"[^a-zA-Z0-9 -]", "_", RegexOptions.IgnoreCase))).Count();

                    string systemNameShortKey = systemNameShort;

                    if (countIntSame > 0)
                    {
                        systemNameShortKey = $"{systemNameShort}{systemIndexKey}";
                    }

                    systemNameShortKey = Regex.Replace(systemNameShortKey, @"[^a-zA-Z0-9 -]", "_", RegexOptions.IgnoreCase);

                    string existingLookupKey;
                    // A key that differs from the one stored for the same SystemIndex means the
                    // strategy's short name changed. The grid drops to the placeholder with
                    // systemColumnCount at 0, so the rebuild step runs later in this same call
                    // whenever an event is selected.
                    if (expandoLookupKeyDict.TryGetValue(systemIndexKey, out existingLookupKey) && systemNameShortKey.Equals(existingLookupKey) == false)
                    {
                        systemColumnCount = 0;
                        ConditionsDataSource.Clear();
                        IDictionary<string, object> conditionRow = new ExpandoObject();
                        conditionRow.Add("Reason", "");
                        ConditionsDataSource.Add(conditionRow);
                        break;
                    }
                }
            }

            if (EventDataSelectedItem != null)
            {
                // The grid is rebuilt only when the number of settings differs from the column
                // count recorded at the last rebuild. A change that keeps both the count and the
                // keys the same leaves the columns as they are.
                if (Model.SystemSettingsDict != null && systemColumnCount != Model.SystemSettingsDict.Count())
                {
                    isReset = false;

                    // The lookup maps SystemIndex to column key and is replaced as a whole on each
                    // rebuild. Dictionary.Add throws if two settings share a SystemIndex.
                    expandoLookupKeyDict = new Dictionary<int, string>();

                    systemColumnCount = Model.SystemSettingsDict.Count();

                    ConditionsDataSource.Clear();

                    for (int i = 0; i < sortedSettings.Count; i++)
                    {
                        string systemNameShort = sortedSettings[i].SystemDisplayNameShort.Trim();
                        int systemIndexKey = sortedSettings[i].SystemIndex;

                        int countIntSame = sortedSettings.Where(x => x.SystemIndex < systemIndexKey && Regex.Replace(x.SystemDisplayNameShort.Trim(), @"[^a-zA-Z0-9 -]", "_", RegexOptions.IgnoreCase).Equals(Regex.Replace(systemNameShort, @"[^a-zA-Z0-9 -]", "_", RegexOptions.IgnoreCase))).Count();

                        string systemNameShortKey = systemNameShort;

                        if (countIntSame > 0)
                        {
                            systemNameShortKey = $"{systemNameShort}{systemIndexKey}";
                        }

                        systemNameShortKey = Regex.Replace(systemNameShortKey, @"[^a-zA-Z0-9 -]", "_", RegexOptions.IgnoreCase);

                        if (systemNameShortKey != null)
                        {
                            expandoLookupKeyDict.Add(systemIndexKey, systemNameShortKey);
                        }
                    }

                    // Columns are laid out in ascending SystemIndex. For example, three strategies
                    // give each of the 35 rows four keys: "Reason" plus three strategy columns,
                    // all starting as false.
                    List<string> sortedLookups = (expandoLookupKeyDict.OrderBy(x => x.Key)).Select(x => x.Value).ToList();

                    foreach (var reasonName in GetReasonNames())
                    {
                        IDictionary<string, object> conditionRow = new ExpandoObject();

                        conditionRow.Add("Reason", reasonName);

                        foreach (string lookupKey in sortedLookups)
                        {
                            conditionRow.Add(lookupKey, false);
                        }

                        ConditionsDataSource.Add(conditionRow);
                    }
                }

                // Only condition entries for the selected market are applied, in SystemIndex
                // order. An entry whose SystemIndex has no column is skipped.
                foreach (var model in (Model.ConditionsDict.ToArray().Where(x => x.Value.MarketId == EventDataSelectedItem.MarketId).
                    OrderBy(x => x.Value.SystemIndex))
                    .Select(x => x.Value).ToList())
                {
                    expandoLookupKeyDict.TryGetValue(model.SystemIndex, out string lookupName);

                    if (lookupName != null)
                    {
                        // A missing key in row 0 means the grid is the placeholder or out of date.
                        // It is reset and the loop stops, so the next call rebuilds it. Checking
                        // row 0 is enough because every built row carries the same keys, while the
                        // placeholder lacks all strategy keys.
                        if (!ConditionsDataSource[0].ContainsKey(lookupName))
                        {
                            systemColumnCount = 0;
                            ConditionsDataSource.Clear();
                            IDictionary<string, object> conditionRow = new ExpandoObject();
                            conditionRow.Add("Reason", "");
                            ConditionsDataSource.Add(conditionRow);
                            break;
                        }

                        // Row indexes follow the GetReasonNames order. The bool cast holds because
                        // the rebuild seeds every strategy cell with false, and each cell is
                        // written only when its value differs.
                        if ((bool)ConditionsDataSource[0][lookupName] != model.SystemActive)
                        {
                            ConditionsDataSource[0][lookupName] = model.SystemActive;
                        }

                        if ((bool)ConditionsDataSource[1][lookupName] != model.CountryMatch)
                        {
                            ConditionsDataSource[1][lookupName] = model.CountryMatch;
                        }

                        if ((bool)ConditionsDataSource[2][lookupName] != model.MarketSelected)
                        {
                            ConditionsDataSource[2][lookupName] = model.MarketSelected;
                        }

                        if ((bool)ConditionsDataSource[3][lookupName] != model.MarketTypeMatch)
                        {
                            ConditionsDataSource[3][lookupName] = model.MarketTypeMatch;
                        }

                        if ((bool)ConditionsDataSource[4][lookupName] != model.EventTypeMatch)
                        {
                            ConditionsDataSource[4][lookupName] = model.EventTypeMatch;
                        }

                        if ((bool)ConditionsDataSource[5][lookupName] != model.MarketStatusOpen)
                        {
                            ConditionsDataSource[5][lookupName] = model.MarketStatusOpen;
                        }

                        if ((bool)ConditionsDataSource[6][lookupName] != model.BetTime)
                        {
                            ConditionsDataSource[6][lookupName] = model.BetTime;
                        }

                        if ((bool)ConditionsDataSource[7][lookupName] != model.RaceStatus)
                        {
                            ConditionsDataSource[7][lookupName] = model.RaceStatus;
                        }

                        if ((bool)ConditionsDataSource[8][lookupName] != model.RunnerCount)
                        {
                            ConditionsDataSource[8][lookupName] = model.RunnerCount;
                        }

                        if ((bool)ConditionsDataSource[9][lookupName] != model.MarketAmountMatched)
                        {
                            ConditionsDataSource[9][lookupName] = model.MarketAmountMatched;
                        }

                        if ((bool)ConditionsDataSource[10][lookupName] != model.MaxBackBook)
                        {
                            ConditionsDataSource[10][lookupName] = model.MaxBackBook;
                        }

                        if ((bool)ConditionsDataSource[11][lookupName] != model.MinLayBook)
                        {
                            ConditionsDataSource[11][lookupName] = model.MinLayBook;
                        }

                        if ((bool)ConditionsDataSource[12][lookupName] != model.MaxBookOfSelections)
                        {
                            ConditionsDataSource[12][lookupName] = model.MaxBookOfSelections;
                        }

                        if ((bool)ConditionsDataSource[13][lookupName] != model.PlaceWinners)
                        {
                            ConditionsDataSource[13][lookupName] = model.PlaceWinners;
                        }

                        if ((bool)ConditionsDataSource[14][lookupName] != model.MinMaxOdds)
                        {
                            ConditionsDataSource[14][lookupName] = model.MinMaxOdds;
                        }

                        if ((bool)ConditionsDataSource[15][lookupName] != model.MinMaxPercentMoney)
                        {
                            ConditionsDataSource[15][lookupName] = model.MinMaxPercentMoney;
                        }

                        if ((bool)ConditionsDataSource[16][lookupName] != model.DontBetOnReserves)
                        {
                            ConditionsDataSource[16][lookupName] = model.DontBetOnReserves;
                        }

                        if ((bool)ConditionsDataSource[17][lookupName] != model.MaxBackLayPriceRatio)
                        {
                            ConditionsDataSource[17][lookupName] = model.MaxBackLayPriceRatio;
                        }

                        if ((bool)ConditionsDataSource[18][lookupName] != model.MinNumberofBets)
                        {
                            ConditionsDataSource[18][lookupName] = model.MinNumberofBets;
                        }

                        if ((bool)ConditionsDataSource[19][lookupName] != model.UnsettledBetsAllowed)
                        {
                            ConditionsDataSource[19][lookupName] = model.UnsettledBetsAllowed;
                        }

                        if ((bool)ConditionsDataSource[20][lookupName] != model.NoExisitingBetsforSystem)
                        {
                            ConditionsDataSource[20][lookupName] = model.NoExisitingBetsforSystem;
                        }

                        if ((bool)ConditionsDataSource[21][lookupName] != model.LiabilityTotal)
                        {
                            ConditionsDataSource[21][lookupName] = model.LiabilityTotal;
                        }

                        if ((bool)ConditionsDataSource[22][lookupName] != model.LossAmount)
                        {
                            ConditionsDataSource[22][lookupName] = model.LossAmount;
                        }

                        if ((bool)ConditionsDataSource[23][lookupName] != model.ProfitAmount)
                        {
                            ConditionsDataSource[23][lookupName] = model.ProfitAmount;
                        }

                        if ((bool)ConditionsDataSource[24][lookupName] != model.MaxLosers)
                        {
                            ConditionsDataSource[24][lookupName] = model.MaxLosers;
                        }

                        if ((bool)ConditionsDataSource[25][lookupName] != model.MaxWinners)
                        {
                            ConditionsDataSource[25][lookupName] = model.MaxWinners;
                        }

                        if ((bool)ConditionsDataSource[26][lookupName] != model.ConsecLosers)
                        {
                            ConditionsDataSource[26][lookupName] = model.ConsecLosers;
                        }

                        if ((bool)ConditionsDataSource[27][lookupName] != model.ConsecWinners)
                        {
                            ConditionsDataSource[27][lookupName] = model.ConsecWinners;
                        }

                        if ((bool)ConditionsDataSource[28][lookupName] != model.BankIncrease)
                        {
                            ConditionsDataSource[28][lookupName] = model.BankIncrease;
                        }

                        if ((bool)ConditionsDataSource[29][lookupName] != model.BSPLiability)
                        {
                            ConditionsDataSource[29][lookupName] = model.BSPLiability;
                        }

                        if ((bool)ConditionsDataSource[30][lookupName] != model.ExtraScenarios)
                        {
                            ConditionsDataSource[30][lookupName] = model.ExtraScenarios;
                        }

                        if ((bool)ConditionsDataSource[31][lookupName] != model.ExtraScenarios2)
                        {
                            ConditionsDataSource[31][lookupName] = model.ExtraScenarios2;
                        }

                        if ((bool)ConditionsDataSource[32][lookupName] != model.StakeBelowMin)
                        {
                            ConditionsDataSource[32][lookupName] = model.StakeBelowMin;
                        }

                        if ((bool)ConditionsDataSource[33][lookupName] != model.AllBetsAllowed)
                        {
                            ConditionsDataSource[33][lookupName] = model.AllBetsAllowed;
                        }

                        if ((bool)ConditionsDataSource[34][lookupName] != model.AllConditionsMet)
                        {
                            ConditionsDataSource[34][lookupName] = model.AllConditionsMet;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores and announces a new value only when it differs by !=. Assigning the same instance
        /// again raises no change notification.
        /// </summary>
        public BetBotPro.Models.ModelStats ModelStats
        {
            get => modelStats;
            set
            {
                if (modelStats != value)
                {
                    modelStats = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ModelStats));
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as ModelStats: a value different by != is stored and announced
        /// through OnPropertyChanged, while an equal one is ignored.
        /// </summary>
        public BetBotPro.Models.StreamingModelStats StreamingModelStats
        {
            get => streamingModelStats;
            set
            {
                if (streamingModelStats != value)
                {
                    streamingModelStats = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.StreamingModelStats));
                }
            }
        }
    }
}
