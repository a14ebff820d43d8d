using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Models.Betfair;
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using System.Collections.Concurrent;
using BetBotPro.Views;


namespace BetBotPro.Models
{
    /// <summary>
    /// Shared model state kept in ConcurrentDictionary instances, so each collection can be read
    /// and written from different threads without an outer lock. A read followed by a dependent
    /// write is still two separate operations and can interleave with other threads.
    /// </summary>
    public interface IBaseModel
    {
        string jsonMarketTree { get; }

        ConcurrentDictionary<string, MarketTreeJSONData> AllMarketsDict { get; set; } //contains all markets, used as a lookup reference

        //stream stats for debugging
        ConcurrentDictionary<string, MarketSnap> MarketSnapDict { get; set; }

        ConcurrentDictionary<string, OrderMarketSnap> OrderMarketSnapDict { get; set; } //the latest listCurrentOrders result
        ConcurrentDictionary<string, Order> OrdersByBetId { get; set; }

        ConcurrentDictionary<string, StreamingModelStats> StreamingModelStatsDict { get; set; }
        //closed market monitor
        ConcurrentDictionary<string, MarketSnap> ClosedMarketSnapDict { get; set; }

        event EventHandler<MarketSnap> UpdateViewModelPricesRequest;
        event Action UpdateViewModelOrdersRequest;
        event EventHandler<BetToPlace> BetNotAllowedAlertEvent;

        DateTime LastViewModelUpdate { get; set; }
        string SilksEndpoint { get; set; }

        ConcurrentDictionary<string, MarketBook> MarketBookDict { get; set; }//contains only wanted inplay markets
        ConcurrentDictionary<string, MarketBook> MarketBookDictUK { get; set; }//to track all UK inplay markets
        ConcurrentDictionary<string, MarketBook> MarketBookDictAUS { get; set; }//to track all AU inplay markets

        ConcurrentDictionary<string, String> RaceStatusDict { get; set; } // contains "raceStatus" from raceCard

        ConcurrentDictionary<string, MarketBook> ClosedMarketBookDict { get; set; } //used for detecting market end time
        ConcurrentDictionary<string, bool> InplayMarketDict { get; set; } //used for detecting market end time
        ConcurrentDictionary<string, MarketCatalogue> MarketCatalogueDict { get; set; } //contains Event to use as BetName

        //for Betfair reconcile
        ConcurrentDictionary<string, MarketBook> BSPMarketBookDict { get; set; } //used for detecting industry BSP once market goes InPlay

        //we cater for a custom bet sim mode and a betfair order scrape mode
        ConcurrentDictionary<string, BetToPlace> BetsNotSettledDict { get; set; } // bets that were waiting to be Scraped in plynOrderList
        ConcurrentDictionary<string, BetToPlace> BetsCancelledVoidedLapsedDict { get; set; } // bets that were waiting to be Scraped in plynOrderList

        //this holds the latest listCurrentOrders
        ConcurrentDictionary<string, CurrentOrderSummary> CurrentOrdersDict { get; set; }

        //this holds the latest listClearedOrders
        //Note: There can be a delay/amount lag after settling and it showing up in List Cleared Orders endpoint - up to 30 seconds
        ConcurrentDictionary<string, ClearedOrderSummary> ClearedOrdersDict { get; set; }

        //only used when in Live Mode
        ConcurrentDictionary<string, SystemConditionsMonitor> ConditionsDict { get; set; }   // Order Informatio
        ConcurrentDictionary<string, MarketEvents> MarketEventsDict { get; set; }   // For conditional rule evaluation.
        ConcurrentDictionary<string, string> BetIdToSystem { get; set; }

        //valid for Sim Live and above
        ConcurrentDictionary<string, NextStakeInfo> NextStakeInfoDict { get; set; }

        DateTime LastMarketClosed { get; set; }     // used for detecting Expired Bets.

        ConcurrentDictionary<string, SelectionData> ManualSelectedRunnersDict { get; set; }
        ConcurrentDictionary<string, ControlSettings> SystemSettingsDict { get; set; }
        ConcurrentDictionary<string, CycleSimLiveState> CycleSimLiveStateDict { get; set; }

        #region TreeView

        TreeViewViewModel TreeView { get; set; }      // returned collection from BuildMarketTreeViewHeirarchy

        #endregion TreeView

        User User { get; set; }

        /// <summary>
        /// Event type whose cleared orders the main view adds to its total profit and loss; while
        /// null, none are added.
        /// </summary>
        string EventTypeId { get; }

        //endpoints
        void UpdateRefreshRate(int newRefreshRatems);

        bool MonitorTimeEnabled { get; set; } //can expire bets eg if the odds shift too much, or become unpriced etc 
        int MonitorTime { get; set; }

        bool ExpireUnsettledBetsEnabled { get; set; }
        int ExpireUnsettledBetsTime { get; set; }

        bool ShowOnlyBetsSinceSessionStart { get; set; }
        bool UnsubcribeInplayMarkets { get; set; }
        bool SkipBetLogicInplayMarkets { get; set; }
        bool IsBettingActive { get; set; }
        bool IsBettingLive { get; set; }

        event EventHandler<bool> IsMarketTreeLoadingChanged;
        event EventHandler<string> MarketCatProgressChanged;
        event EventHandler<ModelStats> UpdateViewModelRequest;

        Task BuildMarketTree();

        void ResetData();

        /// <summary>
        /// syestemName defaults to an empty string, so callers may pass only the action.
        /// </summary>
        void ResetStartingBank(string action, string syestemName = "");

        TreeViewViewModel BuildTreeViewViewModel();

        void UpdateCheckedMarkets(ConcurrentDictionary<string, string> checkedMarketsDict, List<string> userSelectedActiveMarkets);

        void ClearAllMarkets();

        void GetMarketData();

        void Close();

        User DisposeAndRetainUser();

        /// <summary>
        /// One betType, price and size apply to every entry in ManualBetsList. Bets needing
        /// different prices require separate calls.
        /// </summary>
        void PlaceManualBets(List<LiveData> ManualBetsList, string betType, double price, double size, bool persitance);

        bool OneOffResults(DateTime OneOffResultsStart, DateTime OneOffResultsEnd, string filename);
        void UpdateBalance();

        void InitializeCycleSimLive(string selectedSystem);

        void SetAustralianTax(double australianTaxRate);    // Stateless Last Minute Change
    }
}
