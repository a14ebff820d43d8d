/*
 * Builds the market list shown by the view model, picks markets by the saved filters, and forwards
 * settings and button toggles to the Model. LoadIncompleteMarketData makes a new sorted
 * marketDataSource from Model.AllMarketsDict and wraps it in a fresh MarketDataView.
 * LoadCompleteMarketData then fills in the catalogue fields of those same items. LoadMarkets and
 * LoadVisibleMarkets check matching market ids in TreeView, then set TreeViewNodeCheckedChange and
 * stamp marketsLoadAttempted. OnCollectionChanged and OnWaitForMarketFilterCompleteTimer wait
 * until MarketDataView has stopped changing for more than two seconds before LoadVisibleMarkets
 * runs.
 */
using BetBotPro.Helpers;

using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;




using Telerik.Windows.Data;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {

        #region Commands

        /// <summary>
        /// Checks tree nodes for up to 1000 markets that pass every active settings filter. A
        /// filter with empty checked-items text is skipped. Inside one filter, a market passes if
        /// its field equals any comma-separated item. Across filters the conditions are ANDed,
        /// because each query narrows the one before it. The query is deferred and only runs at the
        /// Take/ToList step. Nodes are only ever checked here, never unchecked.
        /// </summary>
        private void LoadMarkets()
        {
            // With a null or empty source no nodes are checked, but the changed flag and the
            // attempt time below are still set.
            if (MarketDataSource != null && MarketDataSource.Count > 0)
            {
                // reset to all markets
                var marketList = from x in marketDataSource
                                 where x.MarketId.Length > 0
                                 select x;
                // Markets built by LoadIncompleteMarketData start with IsTurnInPlayEnabled false.
                // The in-play filter below therefore only keeps markets after
                // LoadCompleteMarketData has copied the catalogue flag.
                if (MarketSettings.QuickMarketSettings.TodayOnly)
                {
                    marketList = from x in marketList
                                 where x.IsToday.Equals(true)
                                 select x;
                }
                if (MarketSettings.QuickMarketSettings.InplayOnly)
                {
                    marketList = from x in marketList
                                 where x.IsTurnInPlayEnabled.Equals(true)
                                 select x;
                }
                // Check QuickSelectTypeMarkets
                string filtersCheckedText = MarketSettings.QuickMarketSettings.QuickSelectTypeCheckedItemsText;
                // Each Replace adds the sub-type names right after the base name, so one checked
                // item matches all of them. For example, "[Horse Racing] NZ Place" becomes three
                // comma-separated items before the Split. A name that is already specific, such as
                // "AU Gallops Win", does not contain the base text and is left unchanged.
                if (!string.IsNullOrEmpty(filtersCheckedText))
                {
                    // Special case where Win includes Gallops & Harness and Place includes Gallops & Harness
                    filtersCheckedText = filtersCheckedText.Replace("[Horse Racing] AU Win", "[Horse Racing] AU Win,[Horse Racing] AU Gallops Win,[Horse Racing] AU Harness Win");
                    filtersCheckedText = filtersCheckedText.Replace("[Horse Racing] AU Place", "[Horse Racing] AU Place,[Horse Racing] AU Gallops Place,[Horse Racing] AU Harness Place");
                    filtersCheckedText = filtersCheckedText.Replace("[Horse Racing] AU Exacta", "[Horse Racing] AU Exacta,[Horse Racing] AU Gallops Exacta,[Horse Racing] AU Harness Exacta");
                    filtersCheckedText = filtersCheckedText.Replace("[Horse Racing] NZ Win", "[Horse Racing] NZ Win,[Horse Racing] NZ Gallops Win,[Horse Racing] NZ Harness Win");
                    filtersCheckedText = filtersCheckedText.Replace("[Horse Racing] NZ Place", "[Horse Racing] NZ Place,[Horse Racing] NZ Gallops Place,[Horse Racing] NZ Harness Place");
                    filtersCheckedText = filtersCheckedText.Replace("[Horse Racing] NZ Exacta", "[Horse Racing] NZ Exacta,[Horse Racing] NZ Gallops Exacta,[Horse Racing] NZ Harness Exacta");
                    filtersCheckedText = filtersCheckedText.Replace("[Greyhound] GB Win", "[Greyhound] GB Win,[Greyhound] GB BAGS Win,[Greyhound] GB RPGTV Win,[Greyhound] GB SIS Win,[Greyhound] GB Daily Cards Win");
                    filtersCheckedText = filtersCheckedText.Replace("[Greyhound] GB Place", "[Greyhound] GB Place,[Greyhound] GB BAGS Place,[Greyhound] GB RPGTV Place,[Greyhound] GB SIS Place,[Greyhound] GB Daily Cards Place");
                    var filtersChecked = filtersCheckedText.Split(',');
                    marketList = from x in marketList
                                 where filtersChecked.Any(x.QuickSelect.Equals)
                                 select x;
                }
                // Check EventTypeMarkets
                filtersCheckedText = MarketSettings.EventTypeMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(filtersCheckedText))
                {
                    var filtersChecked = filtersCheckedText.Split(',');
                    marketList = from x in marketList
                                 where filtersChecked.Any(x.EventType.Equals)
                                 select x;
                }
                // Check CountryCodeMarkets
                filtersCheckedText = MarketSettings.CountryCodeMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(filtersCheckedText))
                {
                    var filtersChecked = filtersCheckedText.Split(',');
                    marketList = from x in marketList
                                 where filtersChecked.Any(x.CountryCode.Equals)
                                 select x;
                }
                // Check EventNameMarkets
                filtersCheckedText = MarketSettings.EventNameMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(filtersCheckedText))
                {
                    var filtersChecked = filtersCheckedText.Split(',');
                    // "[empty]" is a marker item: when it is present, markets with a null or blank
                    // field also pass, along with exact matches. The blank test comes first here,
                    // so a null EventName never reaches Equals.
                    if (filtersCheckedText.Contains("[empty]"))
                    {
                        marketList = from x in marketList
                                     where string.IsNullOrWhiteSpace(x.EventName) || filtersChecked.Any(x.EventName.Equals)
                                     select x;
                    }
                    else
                    {
                        marketList = from x in marketList
                                     where filtersChecked.Any(x.EventName.Equals)
                                     select x;
                    }
                }
                // Check MarketTypeMarkets
                filtersCheckedText = MarketSettings.MarketTypeRCMarketsCheckedItemsText + "," + MarketSettings.MarketTypeFBMarketsCheckedItemsText;
                // Trimming commas handles an empty side of the join. An empty RC list with an FB
                // list of "A,B" gives ",A,B", which trims to "A,B". Two empty lists give ",",
                // which trims to "" and skips the filter.
                filtersCheckedText = filtersCheckedText.TrimStart(',').TrimEnd(',');
                if (!string.IsNullOrEmpty(filtersCheckedText))
                {
                    var filtersChecked = filtersCheckedText.Split(',');
                    if (filtersCheckedText.Contains("[empty]"))
                    {
                        marketList = from x in marketList
                                     where filtersChecked.Any(x.MarketType.Equals) || string.IsNullOrWhiteSpace(x.MarketType)
                                     select x;
                    }
                    else
                    {
                        marketList = from x in marketList
                                     where filtersChecked.Any(x.MarketType.Equals)
                                     select x;
                    }
                }
                // Check RaceVenueMarkets
                filtersCheckedText = MarketSettings.RaceVenueMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(filtersCheckedText))
                {
                    var filtersChecked = filtersCheckedText.Split(',');
                    if (filtersCheckedText.Contains("[empty]"))
                    {
                        marketList = from x in marketList
                                     where filtersChecked.Any(x.RaceVenue.Equals) || string.IsNullOrWhiteSpace(x.RaceVenue)
                                     select x;
                    }
                    else
                    {
                        marketList = from x in marketList
                                     where filtersChecked.Any(x.RaceVenue.Equals)
                                     select x;
                    }
                }
                // Check RaceNameMarkets
                filtersCheckedText = MarketSettings.RaceNameMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(filtersCheckedText))
                {
                    var filtersChecked = filtersCheckedText.Split(',');
                    if (filtersCheckedText.Contains("[empty]"))
                    {
                        marketList = from x in marketList
                                     where filtersChecked.Any(x.RaceName.Equals) || string.IsNullOrWhiteSpace(x.RaceName)
                                     select x;
                    }
                    else
                    {
                        marketList = from x in marketList
                                     where filtersChecked.Any(x.RaceName.Equals)
                                     select x;
                    }
                }
                // Check RaceNumberMarkets
                filtersCheckedText = MarketSettings.RaceNumberMarketsCheckedItemsText;
                if (!string.IsNullOrEmpty(filtersCheckedText))
                {
                    var filtersChecked = filtersCheckedText.Split(',');
                    if (filtersCheckedText.Contains("[empty]"))
                    {
                        marketList = from x in marketList
                                     where filtersChecked.Any(x.RaceNumber.Equals) || string.IsNullOrWhiteSpace(x.RaceNumber)
                                     select x;
                    }
                    else
                    {
                        marketList = from x in marketList
                                     where filtersChecked.Any(x.RaceNumber.Equals)
                                     select x;
                    }
                }
                // The cap of 1000 takes markets in marketDataSource order.
                // LoadIncompleteMarketData sorts that order by event type, start time, then market
                // id.
                var markets = marketList.Select(x => x.MarketId).Take(1000).ToList();
                if (markets.Count > 0)
                {
                    foreach (var market in markets)
                    {
                        TreeView.CheckNodeByMarketId(market, true);
                    }
                }
            }
            // Set even when nothing was checked, so other code sees that a load was attempted.
            TreeViewNodeCheckedChange = true;
            marketsLoadAttempted = DateTime.Now;
        }

        /// <summary> Check visible markets in the GUI markets window </summary>
        private void LoadVisibleMarkets()
        {
            if (MarketDataView == null) { return; }
            if (MarketDataSource == null) { return; }
            if (TreeView == null) { return; }
            // Check Visible Markets
            if (MarketDataSource.Count > 0)
            {
                int i = 0;
                foreach (MarketData item in MarketDataView)
                {
                    i++;
                    TreeView.CheckNodeByMarketId(item.MarketId, true);
                    if (i >= 200)
                    {
                        break;
                    }
                }
            }
            TreeViewNodeCheckedChange = true;
            marketsLoadAttempted = DateTime.Now;
        }

        /// <summary>
        /// Null or empty paths are ignored, so BringIntoViewAction is only called with real text.
        /// </summary>
        private void BringIntoView(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                BringIntoViewAction.Invoke(path);
            }
        }

        /// <summary>
        /// Asks the Model to rebuild its market tree. The market lists in this file are built from
        /// the Model's dictionaries.
        /// </summary>
        private void DoRefreshMarketTreeCommand(object obj)
        {
            this.Model.BuildMarketTree();
        }

        public bool IsMarketRefreshButtonEnabled
        {
            get
            {
                return isMarketRefreshButtonEnabled;
            }
            set
            {
                // Raises the change notification only when the value really differs.
                if (isMarketRefreshButtonEnabled != value)
                {
                    isMarketRefreshButtonEnabled = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.IsMarketRefreshButtonEnabled));
                }
            }
        }

        /// <summary>
        /// Copies a single changed ApplicationSettings value into the Model or the theme. The
        /// handler picks the value by property name and casts sender, so sender must be an
        /// ApplicationSettings. Names not listed here are ignored.
        /// </summary>
        private void OnApplicationSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentThemeName" && ChangeThemeAction != null)
            {
                // Only the exact name "Light" picks the light theme; any other name falls through
                // to Dark.
                if (((ApplicationSettings)sender).CurrentThemeName == "Light")
                {
                    ChangeThemeAction.Invoke(ThemeName.Light);
                }
                else
                {
                    ChangeThemeAction.Invoke(ThemeName.Dark);
                }
            }
            else if(e.PropertyName == "RefreshRateMS")
            {
                var newValue = ((ApplicationSettings)sender).RefreshRateMS;
                Model.UpdateRefreshRate(newValue);
            }
            else if (e.PropertyName == "ShowOnlyBetsSinceSessionStart")
            {
                var newValue = ((ApplicationSettings)sender).ShowOnlyBetsSinceSessionStart;
                Model.ShowOnlyBetsSinceSessionStart=newValue;
            }
            else if (e.PropertyName == "MonitorTimeEnabled")
            {
                var newValue = ((ApplicationSettings)sender).MonitorTimeEnabled;
                Model.MonitorTimeEnabled = newValue;
            }
            else if (e.PropertyName == "ExpireUnsettledBetsEnabled")
            {
                // The enabled flag and the expiry time are copied together, from the same settings
                // object, when the flag changes.
                Model.ExpireUnsettledBetsEnabled=((ApplicationSettings)sender).ExpireUnsettledBetsEnabled;
                Model.ExpireUnsettledBetsTime=((ApplicationSettings)sender).ExpireUnsettledBetsTime;
            }
            else if (e.PropertyName == "MonitorTime")
            {
                var newValue = ((ApplicationSettings)sender).MonitorTime;
                Model.MonitorTime = newValue;
            }
            else if (e.PropertyName == "UnsubcribeInplayMarkets")
            {
                Model.UnsubcribeInplayMarkets = ((ApplicationSettings)sender).UnsubcribeInplayMarkets;
            }
            else if (e.PropertyName == "SkipBetLogicInplayMarkets")
            {
                Model.SkipBetLogicInplayMarkets = ((ApplicationSettings)sender).SkipBetLogicInplayMarkets;
            }
            else if (e.PropertyName == "AustralianTax")
            {
                Model.SetAustralianTax(((ApplicationSettings)sender).AustralianTax);
            }

        }

        #region Live Simulator Button

        /// <summary>
        /// Flips the toggle. The setter then does all the work.
        /// </summary>
        private void DoLiveSimulatorCommand(object obj)
        {
            VMLiveSimulatorToggle = !VMLiveSimulatorToggle;
        }

        /// <summary>
        /// There is no equality check, so every set pushes IsBettingLive to the Model and raises
        /// the notification, even when the value is unchanged. The text is set before the colour
        /// because the colour is looked up from the theme name and that text.
        /// </summary>
        public bool VMLiveSimulatorToggle
        {
            get
            {
                return vMLiveSimulatorToggle;
            }
            set
            {
                vMLiveSimulatorToggle = value;
                Model.IsBettingLive = value;
                VMLiveSimulatorText = value ? "Live" : "Simulator";
                VMLiveSimulatorColor = ColorHelper.GetHexColor(currentThemeName, VMLiveSimulatorText);
                OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.VMLiveSimulatorToggle));
            }
        }

        public string VMLiveSimulatorColor
        {
            get { return vMLiveSimulatorColor; }
            set
            {
                if (value != vMLiveSimulatorColor)
                {
                    vMLiveSimulatorColor = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.VMLiveSimulatorColor));
                }
            }
        }

        public string VMLiveSimulatorText
        {
            get { return vMLiveSimulatorText; }
            set
            {
                if (value != vMLiveSimulatorText)
                {
                    vMLiveSimulatorText = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.VMLiveSimulatorText));
                }
            }
        }

        #endregion

        #region Start Button

        /// <summary>
        /// Flips StartToggle. Its setter switches Model.IsBettingActive on or off.
        /// </summary>
        private void DoStartCommand(object obj)
        {
            StartToggle = !StartToggle;
        }

        /// <summary>
        /// Like VMLiveSimulatorToggle, every set updates Model.IsBettingActive. True shows "Stop"
        /// and false shows "Start", and the colour is then looked up for that label.
        /// </summary>
        public bool StartToggle
        {
            get
            {
                return startToggle;
            }
            set
            {
                startToggle = value;
                Model.IsBettingActive = value;
                StartText = value ? "Stop" : "Start";
                StartColor = ColorHelper.GetHexColor(currentThemeName, StartText);
                OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.StartToggle));
            }
        }

        public string StartColor
        {
            get { return startColor; }
            set
            {
                if (value != startColor)
                {
                    startColor = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.StartColor));
                }
            }
        }

        public string StartText
        {
            get { return startText; }
            set
            {
                if (value != startText)
                {
                    startText = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.StartText));
                }
            }
        }

        #endregion

        #region Toggle Multiple Markets Button

        /// <summary>
        /// Flips MultipleMarketsToggle. Unlike the other two toggles, this one only changes the
        /// view model's text and colour, not the Model.
        /// </summary>
        private void DoToggleMultipleMarketsCommand(object obj)
        {
            MultipleMarketsToggle = !MultipleMarketsToggle;
        }

        /// <summary>
        /// Sets the label to "Multiple" or "Single" first, then derives its colour from the current
        /// theme and that label.
        /// </summary>
        public bool MultipleMarketsToggle
        {
            get
            {
                return multipleMarketsToggle;
            }
            set
            {
                multipleMarketsToggle = value;
                ToggleMultipleMarketsText = value ? "Multiple" : "Single";
                ToggleMultipleMarketsColor = ColorHelper.GetHexColor(currentThemeName, ToggleMultipleMarketsText);
                OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MultipleMarketsToggle));
            }
        }

        public string ToggleMultipleMarketsColor
        {
            get { return toggleMultipleMarketsColor; }
            set
            {
                if (value != toggleMultipleMarketsColor)
                {
                    toggleMultipleMarketsColor = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ToggleMultipleMarketsColor));
                }
            }
        }

        public string ToggleMultipleMarketsText
        {
            get { return toggleMultipleMarketsText; }
            set
            {
                if (value != toggleMultipleMarketsText)
                {
                    toggleMultipleMarketsText = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.ToggleMultipleMarketsText));
                }
            }
        }
        #endregion
        #endregion //Commands
        /// <summary>
        /// Replaces marketDataSource with one MarketData per distinct market id from
        /// Model.AllMarketsDict. Only the fields held in the tree data are filled. IsBspMarket and
        /// IsTurnInPlayEnabled start false until LoadCompleteMarketData runs. A new view is then
        /// built over the new collection.
        /// </summary>
        private void LoadIncompleteMarketData()
        {
            marketDataSource = new DispatchedObservableCollection<MarketData>();
            Dictionary<string, string> exists = new Dictionary<string, string>();
            // ToArray enumerates a copy of the dictionary's entries rather than the dictionary
            // itself.
            foreach (KeyValuePair<string, MarketTreeJSONData> kvp in Model.AllMarketsDict.ToArray())
            {
                MarketTreeJSONData item = kvp.Value;

                string mid = item.MarketId;
                // Dictionary keys are unique already, but several entries can carry the same
                // MarketId. The first entry seen wins and later duplicates are skipped.
                if (!exists.ContainsKey(mid))
                {
                    exists.Add(mid, mid);

                    MarketData singleMarket = new MarketData()
                    {
                        Exchange = mainExchange,
                        MarketId = mid,

                        CountryCode = item.EventCountrycode,
                        EventName = item.EventName,
                        EventType = item.EventTypeName,
                        MarketFullpath = item.MarketFullpath,
                        MarketName = item.MarketName,
                        LocalTimeOffset = ApplicationSettings.LocalTimeDisplay,
                        MarketStartTime = item.MarketStartTime ?? DateTime.MinValue,
                        MarketType = item.MarketType,
                        RaceName = item.RaceName,
                        RaceNumber = item.RaceNumber,
                        RaceVenue = item.RaceVenue,
                        IsBspMarket = false,
                        IsTurnInPlayEnabled = false,
                        BetdaqIsMainPlaceMarket = item.BetdaqIsMainPlaceMarket
                    };

                    marketDataSource.Add(singleMarket);
                }
            }
            // Sort order is event type, then start time, then market id. Ties fall through one key
            // at a time. For example, two "Soccer" markets with the same start time are ordered by
            // string comparison of their ids.
            marketDataSource.Sort((x, y) =>
            {
                var result = string.Compare(x.EventType, y.EventType);
                if (result == 0)
                {
                    result = DateTime.Compare(x.MarketStartTime, y.MarketStartTime);
                }
                if (result == 0)
                {
                    result = string.Compare(x.MarketId, y.MarketId);
                }
                return result;
            });
            // The view is rebuilt in both branches because the underlying collection object is new
            // each time.
            if (MarketDataView == null)
            {
                MarketDataView = new QueryableCollectionView(MarketDataSource);
                MarketDataView.CollectionChanged += OnCollectionChanged;
                OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MarketDataSource));
                OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MarketDataView));
            }
            else
            {
                // The handler is unsubscribed from the old view before it is dropped. Without
                // this, the old view could still call OnCollectionChanged.
                MarketDataView.CollectionChanged -= OnCollectionChanged;
                MarketDataView = null;
                MarketDataView = new QueryableCollectionView(MarketDataSource);
                MarketDataView.CollectionChanged += OnCollectionChanged;
                OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MarketDataSource));
                OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MarketDataView));
            }
        }
        /// <summary>
        /// Records the time of every view change, which is what the timer debounce measures. A
        /// pending skip consumes this one change, clears both flags and returns without starting
        /// the timer. Otherwise, if a visible load was requested, the flag is cleared and the timer
        /// is restarted.
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            lastFilterChange = DateTime.UtcNow;

            if (ResetFilterSkippedSoAbortOnCollectionChanged)
            {
                ResetFilterSkippedSoAbortOnCollectionChanged = false;
                LoadVisibleMarketsOnCollectionChanged = false;
                return;
            }
            if (LoadVisibleMarketsOnCollectionChanged)
            {
                LoadVisibleMarketsOnCollectionChanged = false;
                // Stop then Start restarts the timer's interval from now.
                waitForMarketFilterCompleteTimer.Stop();
                waitForMarketFilterCompleteTimer.Start();
            }
        }
        /// <summary>
        /// Acts only once the view has been quiet for more than 2 seconds. Each further change
        /// resets lastFilterChange, so ticks keep doing nothing until changes stop. For example, a
        /// tick 1.5 s after the last change does nothing, while one 2.5 s after it runs the load.
        /// The timer is stopped first so the load runs once per restart.
        /// </summary>
        private void OnWaitForMarketFilterCompleteTimer(object sender, EventArgs e)
        {
            if ((DateTime.UtcNow - lastFilterChange).TotalSeconds > 2)
            {
                waitForMarketFilterCompleteTimer.Stop();
                // Visible markets are checked first, then the pinned state is restored.
                LoadVisibleMarkets();
                RestoreInitialMarketSelectionPinnedStateAction.Invoke();
            }
        }
        /// <summary>
        /// Updates the existing items in place, so MarketDataView stays bound to the same objects.
        /// Markets missing from Model.MarketCatalogueDict keep the defaults from
        /// LoadIncompleteMarketData.
        /// </summary>
        private void LoadCompleteMarketData()
        {
            if (marketDataSource != null)
            {
                foreach (MarketData item in marketDataSource)
                {
                    if (Model.MarketCatalogueDict.TryGetValue(item.MarketId, out MarketCatalogue marketCatalogue))
                    {
                        // A catalogue entry without a competition leaves CompetitionName as it
                        // was.
                        if (marketCatalogue.Competition != null)
                        {
                            item.CompetitionName = marketCatalogue.Competition.Name;
                        }
                        item.IsBspMarket = marketCatalogue.Description.IsBspMarket;
                        item.IsTurnInPlayEnabled = marketCatalogue.Description.IsTurnInPlayEnabled;
                    }
                }
            }
        }
    }
}
