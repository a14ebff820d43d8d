/*
 * Turns streamed market snapshots and catalogue data into winner text, loads market catalogues and
 * account details over JSON-RPC, and runs the per-system betting pass for each market update.
 * GetlistMarketCatalogue fills MarketCatalogueDict, and GetWinnersAsString reads it to turn
 * selection ids into runner names and cloth numbers. BetLogicUK loops over a snapshot of
 * SystemSettingsDict: it sets commission, computes the bet logic, sizes bets through the staking
 * plan and sends them to live or simulated placement. It also keeps one stop-condition entry per
 * market and system in MarketEventsDict. GetAccountInfo is rate-limited by nextAccountUpdate and
 * sets the minimum stake and BSP liability from the account currency, and CycleSimLiveUpdate
 * rebuilds the cycle sim/live state for a system when its settings change.
 */
using Betfair.ESAClient.Cache;
using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Settings;
using BetBotPro.Staking;
using BetBotPro.ViewModels;
using BetBotPro.Views;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BetBotPro.Models.Betfair
{
  public partial class BetfairStreamingModel : IBaseModel
  {
    /// <summary>
    /// Builds a comma-separated list of the runners marked Winner in the snapshot, using the stored
    /// catalogue for names and cloth numbers. Returns an empty string when the market is not in
    /// MarketCatalogueDict or has no winners. Example: winners "2. Fast Dog" and cloth "4" with
    /// "Red Rum" give "2. Fast Dog, 4 Red Rum".
    /// </summary>
    private string GetWinnersAsString(MarketSnap marketSnap)
    {
      List<string> winner = new List<string>();
      if (MarketCatalogueDict.TryGetValue(marketSnap.MarketId, out MarketCatalogue marketCatalogue))
      {
        // Maps each selection id to its index in the catalogue's Runners list, so snapshot runners
        // can be matched without searching the list; if a selection id repeats, the last index
        // wins.
        ConcurrentDictionary<long, int> runnerMap = new ConcurrentDictionary<long, int>();
        for (int j = 0; j < marketCatalogue.Runners.Count; j++)
        {
          runnerMap.AddOrUpdate(marketCatalogue.Runners[j].SelectionId, j, (key, oldValue) => j);
        }

        foreach (MarketRunnerSnap marketRunnerSnap in marketSnap.MarketRunners)
        {
          if (marketRunnerSnap.Definition.Status == global::Betfair.ESASwagger.Model.RunnerDefinition.StatusEnum.Winner)
          {
            // The indexer needs the winning selection id to be in the catalogue; a missing id
            // throws KeyNotFoundException.
            int i = runnerMap[marketRunnerSnap.RunnerId.SelectionId];
            string trapNum = "";
            if (marketCatalogue.Runners[i].Metadata != null && marketCatalogue.Runners[i].Metadata.ContainsKey("CLOTH_NUMBER"))
            {
              trapNum = marketCatalogue.Runners[i].Metadata["CLOTH_NUMBER"];
            }

            string runName = marketCatalogue.Runners[i].RunnerName;
            // A name without a dot gets the cloth number in front, and Trim drops the leading
            // space when there is none: cloth "4" with "Red Rum" gives "4 Red Rum", and no cloth
            // number gives "Red Rum".
            if (runName.Contains("."))  // Greyhound races have Trap number in RunnerName because we can't get a Stall number
            {
              winner.Add(runName?.Trim());
            }
            else
            {
              winner.Add((trapNum + " " + runName).Trim());  // Stall number then runner name
            }

            // Only the first winner in snapshot order updates the winning trap or stall number;
            // later winners, as in place markets, are added to the text only.
            if (winner.Count == 1)
            {
              if (marketCatalogue.EventType.Name.Contains("Greyhound"))
              {
                // Takes the text before the first dot as the trap, so "2. Fast Dog" gives 2; if
                // that text is not an integer, nothing is updated.
                if (runName.Contains(".") && int.TryParse(runName.Split('.')[0], out int tempInt))
                {
                  UpdateWinningTrapStallNumbers(marketSnap.MarketId, tempInt);
                }
              }
              else if (marketCatalogue.EventType.Name.Contains("Horse"))
              {
                if (marketCatalogue.Runners[i].Metadata != null && marketCatalogue.Runners[i].Metadata.ContainsKey("CLOTH_NUMBER") && marketCatalogue.Runners[i].Metadata["CLOTH_NUMBER"] != null)
                {
                  // Convert.ToInt32 parses the cloth-number string, and non-numeric text throws
                  // FormatException, unlike the greyhound branch, which uses TryParse.
                  int StallNumber = Convert.ToInt32(marketCatalogue.Runners[i].Metadata["CLOTH_NUMBER"]);
                  UpdateWinningTrapStallNumbers(marketSnap.MarketId, StallNumber);
                }
              }
            }
          }
        }
      }

      // string.Join on an empty list returns an empty string, so callers get "" rather than null
      // when there are no winners.
      return string.Join(", ", winner.ToArray());
    }



    #region "MarketCatalogue"

    /// <summary>
    /// Raised by SetMarketCatProgress with the new progress text.
    /// </summary>
    public event EventHandler<string> MarketCatProgressChanged;
    public string MarketCatProgress { get; private set; }

    private void SetMarketCatProgress(string value)
    {
      this.MarketCatProgress = value;
      // Copying the handler to a local before the null check means an unsubscribe between the
      // check and the call cannot cause a null call.
      EventHandler<string> catProgressChanged = this.MarketCatProgressChanged;
      if (catProgressChanged == null)
        return;
      catProgressChanged((object)this, value);
    }


    /// <summary>
    /// Fetches catalogues for the given market ids from endPoint with a new client each call, and
    /// stores each one in MarketCatalogueDict, replacing any earlier entry. connectionUKOK is set
    /// from whether a response list came back. An exception is logged and swallowed, which leaves
    /// connectionUKOK and the dictionary unchanged.
    /// </summary>
    private void GetlistMarketCatalogue(string endPoint, ISet<string> marketIds, bool includeMetaData = false)
    {
      try
      {

        IClient Client = new JsonRpcClient(endPoint, this.User.AppKeyLive, this.User.Token);

        ISet<MarketProjection> projection = new HashSet<MarketProjection>
        {
          MarketProjection.COMPETITION,
          MarketProjection.EVENT,
          MarketProjection.EVENT_TYPE,
          MarketProjection.RUNNER_DESCRIPTION
        };

        // Runner metadata, which holds the CLOTH_NUMBER that GetWinnersAsString reads, is
        // requested only when asked for.
        if (includeMetaData)
        {
          projection.Add(MarketProjection.RUNNER_METADATA);
        }
        projection.Add(MarketProjection.MARKET_START_TIME);
        projection.Add(MarketProjection.MARKET_DESCRIPTION);

        string maxResult = "1000";
        MarketSort sort = MarketSort.FIRST_TO_START;

        MarketFilter marketFilter = new MarketFilter
        {
          MarketIds = marketIds
        };

        IList<MarketCatalogue> marketCatalogues = Client.listMarketCatalogue(marketFilter, projection, sort, maxResult, null);
        if (marketCatalogues != null)
        {
          connectionUKOK = true;
          foreach (MarketCatalogue mktCat in marketCatalogues)
          {
            // For PLACE markets, reads the number of places from the rules text. If none of the
            // phrases match, PlaceNumberOfWinners keeps its default. Example: rules containing
            // "1st or 2nd" give 2.
            if (mktCat.Description.MarketType == "PLACE")
            {
              if (mktCat.Description.Rules.Contains("1st, 2nd or 3rd"))
              {
                mktCat.PlaceNumberOfWinners = 3;
              }
              else if (mktCat.Description.Rules.Contains("1st or 2nd"))
              {
                mktCat.PlaceNumberOfWinners = 2;
              }
              else if (mktCat.Description.Rules.Contains("1st, 2nd, 3rd or 4th"))
              {
                mktCat.PlaceNumberOfWinners = 4;
              }
              else if (mktCat.Description.Rules.Contains("1st, 2nd, 3rd, 4th or 5th"))
              {
                mktCat.PlaceNumberOfWinners = 5;
              }
              else if (mktCat.Description.Rules.Contains("1st, 2nd, 3rd, 4th, 5th or 6th"))
              {
                mktCat.PlaceNumberOfWinners = 6;
              }
              else if (mktCat.Description.Rules.Contains("1st, 2nd, 3rd, 4th, 5th, 6th or 7th"))
              {
                mktCat.PlaceNumberOfWinners = 7;
              }
            }

            // Regulator and Rules are cleared after the place count is parsed, so the stored
            // catalogue no longer holds the rules text, and any parsing of it has to happen before
            // this point.
            mktCat.Description.Regulator = "";
            mktCat.Description.Rules = "";

            // The last catalogue stored for a market id replaces any earlier one.
            this.MarketCatalogueDict.AddOrUpdate(mktCat.MarketId, mktCat, (key, oldValue) => mktCat);
          }
        }
        else
        {
          // A null response marks the connection as down, while an empty list still counts as up.
          connectionUKOK = false;
        }
      }
      catch (Exception ex)
      {
        NLog.Log(LogLevel.Error, ex, "Logs");
      }
    }

    /// <summary>
    /// Fetches one market with every projection, metadata included, from BettingURLUK, without
    /// storing it in MarketCatalogueDict. It returns a new, empty MarketCatalogue when nothing is
    /// found or the call throws, so the result is never null.
    /// </summary>
    private MarketCatalogue GetSingleMarketCatalogue(string marketId)
    {
      MarketCatalogue marketCatalogue = new MarketCatalogue();

      try
      {
        ISet<string> marketIds = new HashSet<string>() { marketId };

        IClient Client = new JsonRpcClient(BettingURLUK, this.User.AppKeyLive, this.User.Token);

        ISet<MarketProjection> projection = new HashSet<MarketProjection>
        {
          MarketProjection.COMPETITION,
          MarketProjection.EVENT,
          MarketProjection.EVENT_TYPE,
          MarketProjection.RUNNER_DESCRIPTION,
          MarketProjection.RUNNER_METADATA,
          MarketProjection.MARKET_START_TIME,
          MarketProjection.MARKET_DESCRIPTION,
        };

        // A single market id is requested, so one result is enough.
        string maxResult = "1";
        MarketSort sort = MarketSort.FIRST_TO_START;

        MarketFilter marketFilter = new MarketFilter
        {
          MarketIds = marketIds
        };

        IList<MarketCatalogue> marketCatalogues = Client.listMarketCatalogue(marketFilter, projection, sort, maxResult, null);
        if (marketCatalogues != null && marketCatalogues.Count > 0)
        {
          marketCatalogue = marketCatalogues.First();
        }
      }
      catch (Exception ex)
      {
        NLog.Log(LogLevel.Error, ex, "Logs");
      }

      return marketCatalogue;
    }

    #endregion "MarketCatalogue"

    /// <summary>
    /// Public entry point for a balance refresh, subject to the same throttle as GetAccountInfo.
    /// </summary>
    public void UpdateBalance()
    {
      GetAccountInfo();
    }

    /// <summary>
    /// Skips the refresh until nextAccountUpdate has passed. The next time is set before the remote
    /// calls, so a failed or throwing call still waits out maxAccountUpdateSec: with 60 seconds, a
    /// call at t=0 blocks further refreshes until t=60.
    /// </summary>
    private void GetAccountInfo()
    {
      DateTime now = DateTime.UtcNow;
      if (now < this.nextAccountUpdate)
        return;

      this.nextAccountUpdate = now.AddSeconds(maxAccountUpdateSec);

      // Exceptions from these two calls are not caught here and reach the caller.
      IClient Client2 = new JsonRpcClient(this.AccountURLUK, this.User.AppKeyLive, this.User.Token);
      AccountFundsResponse funds = Client2.getAccountFunds(Wallet.UK);
      AccountDetailsResponse details = Client2.getAccountDetails();
      // Funds, details and the minimums change only when both responses are non-null; otherwise
      // the earlier values stay.
      if (funds != null && details != null)
      {
        this.User.AccFundsUK = funds;
        this.User.AccDetails = details;

        // Sets the minimum stake and minimum BSP liability for the account currency. Any currency
        // not listed gets 1 and 10, the same as GBP.
        switch (details.CurrencyCode)
        {
          case "GBP":
            this.MinBetSize = 1;
            this.MinBSPLiability = 10;
            break;
          case "EUR":
            this.MinBetSize = 1;
            this.MinBSPLiability = 10;
            break;
          case "USD":
            this.MinBetSize = 1;
            this.MinBSPLiability = 20;
            break;
          case "HKD":
            this.MinBetSize = 10;
            this.MinBSPLiability = 125;
            break;
          case "AUD":
            this.MinBetSize = 1;
            this.MinBSPLiability = 30;
            break;
          case "CAD":
            this.MinBetSize = 2;
            this.MinBSPLiability = 30;
            break;
          case "DKK":
            this.MinBetSize = 15;
            this.MinBSPLiability = 150;
            break;
          case "NOK":
            this.MinBetSize = 10;
            this.MinBSPLiability = 150;
            break;
          case "SEK":
            this.MinBetSize = 15;
            this.MinBSPLiability = 150;
            break;
          case "SGD":
            this.MinBetSize = 2;
            this.MinBSPLiability = 30;
            break;
          case "RON":
            this.MinBetSize = 5;
            this.MinBSPLiability = 50;
            break;
          case "BRL":
            this.MinBetSize = 5;
            this.MinBSPLiability = 50;
            break;
          case "MXN":
            this.MinBetSize = 30;
            this.MinBSPLiability = 300;
            break;
          case "PEN":
            this.MinBetSize = 5;
            this.MinBSPLiability = 50;
            break;
          case "HUF":
            this.MinBetSize = 400;
            this.MinBSPLiability = 4000;
            break;
          case "ISK":
            this.MinBetSize = 350;
            this.MinBSPLiability = 1750;
            break;
          case "NZD":
            this.MinBetSize = 2;
            this.MinBSPLiability = 10;
            break;
          case "ARS":
            this.MinBetSize = 100;
            this.MinBSPLiability = 500;
            break;
          case "GEL":
            this.MinBetSize = 10;
            this.MinBSPLiability = 50;
            break;
          default:
            this.MinBetSize = 1;
            this.MinBSPLiability = 10;
            break;
        }
      }
    }


    /// <summary>
    /// For each system in a snapshot of SystemSettingsDict, sets its live commission, computes the
    /// bet logic and, if betting is active and every condition is met, sizes and places the bets.
    /// It then records or clears that system's stop-condition event for the market. Stop conditions
    /// are checked even when betting is inactive.
    /// </summary>
    private void BetLogicUK(MarketSnap marketSnap)
    {
      foreach (KeyValuePair<string, ControlSettings> systemKvp in this.SystemSettingsDict.ToArray())
      {
        ControlSettings controlSettings = systemKvp.Value;
        // The discount rate defaults to 0 when the user, the account details or the rate is
        // missing.
        double? nullable = new double?(0.0);
        if (this.User != null && this.User.AccDetails != null && this.User.AccDetails.DiscountRate.HasValue)
          nullable = this.User.AccDetails.DiscountRate;
        controlSettings.LiveCommission = CalcMarketCommission(marketSnap.MarketId, nullable);

        BetLogic betLogic = CalcBetLogic(marketSnap, controlSettings);

        if (IsBettingActive)
        {
          if (controlSettings.StakingPlan != null && controlSettings.StakingPlan.StakingProgress != null)
          {
            if (betLogic.SysCond.AllConditionsMet && betLogic.BetsToPlaceList.Count > 0)
            {
              // Marks the market and system pair as bet before sizing, so the pair stays marked
              // even if the minimum-stake check below stops placement.
              string betPlacedKey = marketSnap.MarketId + controlSettings.SystemName;
              if (!betPlaced.TryGetValue(betPlacedKey, out string betHasBeenPlaced))
              {
                betPlaced.AddOrUpdate(betPlacedKey, betPlacedKey, (key, oldValue) => betPlacedKey);
              }

              // The staking plan's results are used by position: the i-th BetCalc sizes the i-th
              // bet to place.
              List<BetCalc> betInfo = controlSettings.StakingPlan.CalcBet(betLogic.BetsToPlaceList);

              bool placeAllBets = true;

              for (int i = 0; i < betLogic.BetsToPlaceList.Count; i++)
              {
                betLogic.BetsToPlaceList[i].Size = betInfo[i].TotalSize;
                betLogic.BetsToPlaceList[i].TimePlaced = DateTime.UtcNow;

                // BelowMin only flags a stake below the currency minimum; it does not stop
                // placement.
                if (betLogic.BetsToPlaceList[i].Size < this.MinBetSize)
                {
                  betLogic.BetsToPlaceList[i].BelowMin = true;
                }

                // One stake below MinBetSizeOverride cancels the whole set. The break leaves later
                // bets unsized, while bets up to and including the failing one already have Size
                // and TimePlaced set. Example: sizes 2.0 then 0.5 with an override of 1 stop at
                // the second bet.
                if (betInfo[i].TotalSize < MinBetSizeOverride)
                {
                  
                  NLog.Log(LogLevel.Info, $"Error: One or more Bets are below minimum stake size. Bet Size Calculated: {betInfo[i].TotalSize}", "Logs");
                  placeAllBets = false;
                  break;
                }
              }

              if (placeAllBets)
              {
                // Routing: simulated betting passes false to PlaceBetsSim; live betting with
                // cycling on lets the cycle state choose live or sim (passing true); live betting
                // without cycling always places live.
                if (IsBettingLive)
                {
                  if (systemKvp.Value.CycleSimLive_Active)
                  {
                    // Creates the cycle state on first use, then reads it back, because
                    // InitializeCycleSimLive stores it rather than returning it.
                    if (!CycleSimLiveStateDict.TryGetValue(controlSettings.SystemName, out CycleSimLiveState state))
                    {
                      InitializeCycleSimLive(controlSettings.SystemName);

                      CycleSimLiveStateDict.TryGetValue(controlSettings.SystemName, out CycleSimLiveState cycleSimLiveState);
                      state = cycleSimLiveState;
                    }

                    if(state.IsLive)
                    {
                      //live
                      PlaceBetsLive(betLogic.BetsToPlaceList);
                    }
                    else
                    {
                      //sim
                      PlaceBetsSim(betLogic.BetsToPlaceList, true);
                    }
                  }
                  else
                  {
                    //live
                    PlaceBetsLive(betLogic.BetsToPlaceList);
                  }

                }
                else
                {
                  PlaceBetsSim(betLogic.BetsToPlaceList, false);
                }
              }
            }
          }
        }

        // Collects the names of the failed system conditions, in a fixed order and separated by
        // commas. Example: LossAmount and MaxLosers false give "LossAmount, MaxLosers".
        StringBuilder stopEvents = new StringBuilder();
        if (!betLogic.SysCond.LossAmount)
        {
          if (stopEvents.Length > 0)
          {
            stopEvents.Append(", LossAmount");
          }
          else
          {
            stopEvents.Append("LossAmount");
          }
        }
        if (!betLogic.SysCond.ProfitAmount)
        {
          if (stopEvents.Length > 0)
          {
            stopEvents.Append(", ProfitAmount");
          }
          else
          {
            stopEvents.Append("ProfitAmount");
          }
        }
        if (!betLogic.SysCond.MaxLosers)
        {
          if (stopEvents.Length > 0)
          {
            stopEvents.Append(", MaxLosers");
          }
          else
          {
            stopEvents.Append("MaxLosers");
          }
        }
        if (!betLogic.SysCond.MaxWinners)
        {
          if (stopEvents.Length > 0)
          {
            stopEvents.Append(", MaxWinners");
          }
          else
          {
            stopEvents.Append("MaxWinners");
          }
        }
        if (!betLogic.SysCond.ConsecLosers)
        {
          if (stopEvents.Length > 0)
          {
            stopEvents.Append(", ConsecLosers");
          }
          else
          {
            stopEvents.Append("ConsecLosers");
          }
        }
        if (!betLogic.SysCond.ConsecWinners)
        {
          if (stopEvents.Length > 0)
          {
            stopEvents.Append(", ConsecWinners");
          }
          else
          {
            stopEvents.Append("ConsecWinners");
          }
        }
        if (!betLogic.SysCond.BankIncrease)
        {
          if (stopEvents.Length > 0)
          {
            stopEvents.Append(", BankIncrease");
          }
          else
          {
            stopEvents.Append("BankIncrease");
          }
        }


        // A staking plan whose progress reports StopAllBets also counts as a stop event.
        if (controlSettings.StakingPlan != null && controlSettings.StakingPlan.StakingProgress != null && controlSettings.StakingPlan.StakingProgress.StopAllBets)
        {
          if (stopEvents.Length > 0)
          {
            stopEvents.Append(", StakingPlan STOP reached");
          }
          else
          {
            stopEvents.Append("StakingPlan STOP reached");
          }
        }




        // The key holds one stop entry per market and system; it is replaced on every update while
        // any condition fails and removed once none does.
        string marketEventKey = "StopCondition" + marketSnap.MarketId + controlSettings.SystemName;
        if (stopEvents.Length > 0)
        {
          MarketEvents mEvent = new MarketEvents
          {
            EventTimeStamp = marketSnap.Updated,
            EventName = "STOPCONDITION",
            EventType = "StopCondition",
            MarketId = marketSnap.MarketId,
            SystemName = controlSettings.SystemName,
            SystemDisplayName = controlSettings.SystemDisplayNameShort.Trim(),
            EventDetails = stopEvents.ToString(),           
            UniqueId = marketEventKey
          };

          this.MarketEventsDict.AddOrUpdate(marketEventKey, mEvent, (key, oldValue) => mEvent);
        }
        else
        {
          this.MarketEventsDict.TryRemove(marketEventKey, out MarketEvents marketEvents);
        }
      }
    }

    /// <summary>
    /// Drops any existing cycle state and rebuilds it from the current settings; if the system is
    /// not in SystemSettingsDict, the state is only removed.
    /// </summary>
    public void InitializeCycleSimLive(string selectedSystem)
    {
      CycleSimLiveStateDict.TryRemove(selectedSystem, out CycleSimLiveState state);

      if (SystemSettingsDict.TryGetValue(selectedSystem, out ControlSettings controlSettings))
      {
        CycleSimLiveUpdate(controlSettings);
      }
    }

    /// <summary>
    /// Builds or refreshes the cycle sim/live state for a system from its staking statistics. A
    /// change to Active, Cycles or StartWith removes the old state so that a new one is built;
    /// otherwise the existing state is updated in place.
    /// </summary>
    private void CycleSimLiveUpdate(ControlSettings controlSettings)
    {
      CycleSimLiveState cycleSimLiveState;
      if (CycleSimLiveStateDict.TryGetValue(controlSettings.SystemName, out CycleSimLiveState stateExisting))
      {
        // check for change to controlSettings for existing state
        bool reset = false;
        if (controlSettings.CycleSimLive_Active != stateExisting.Active)
        {
          reset = true;
        }
        if (controlSettings.CycleSimLive_Cycles != stateExisting.Cycles)
        {
          reset = true;
        }
        if (!controlSettings.CycleSimLive_StartWith.Equals(stateExisting.StartWith))
        {
          reset = true;
        }
        if (reset)
        {
          CycleSimLiveStateDict.TryRemove(controlSettings.SystemName, out CycleSimLiveState stateRemove);
        }
      }

      // The next stake is read from NextStakeInfoDict only for an active system; otherwise it is
      // 0.
      double nextStake = 0;
      if (controlSettings.SystemActive)
      { 
      if (NextStakeInfoDict.TryGetValue(controlSettings.SystemName, out NextStakeInfo nextStakeInfo))
      {
        nextStake = nextStakeInfo.BetToPlace.Size;
      }
      }

      // Counts distinct markets with unsettled bets for this system, not bets: three unsettled
      // bets across two markets give 2.
      int unsettled = BetsNotSettledDict.ToArray().
                                       Where(x => x.Value.SystemName == controlSettings.SystemName).
                                       Select(x => x.Value.MarketId).Distinct().Count();
      // StakingPlan and its StakingProgress are used here without null checks, so both must be set
      // before this is called.
      SystemPerformanceData systemPerformanceData = new SystemPerformanceData
      {
        SystemName = controlSettings.SystemName,
        SystemDisplayName = controlSettings.SystemDisplayNameShort,
        PL = controlSettings.StakingPlan.StakingProgress.StakingStats.PL,
        PLCum = controlSettings.StakingPlan.StakingProgress.StakingStats.PLCum,
        Balance = controlSettings.StakingPlan.StakingProgress.StakingStats.Balance,
        BalanceMin = controlSettings.StakingPlan.StakingProgress.StakingStats.BalanceMin,
        BalanceMax = controlSettings.StakingPlan.StakingProgress.StakingStats.BalanceMax,
        Wins = controlSettings.StakingPlan.StakingProgress.StakingStats.Wins,
        WinsConsec = controlSettings.StakingPlan.StakingProgress.StakingStats.WinsConsec,
        Losses = controlSettings.StakingPlan.StakingProgress.StakingStats.Losses,
        LossesConsec = controlSettings.StakingPlan.StakingProgress.StakingStats.LossesConsec,
        ToRecoverTotal = controlSettings.StakingPlan.StakingProgress.StakingStats.ToRecoverTotal,
        ToRecoverInCycle = controlSettings.StakingPlan.StakingProgress.StakingStats.ToRecoverInCycle,

        NextStake = nextStake,
        UnsettledBets = unsettled
      };
      systemPerformanceData.BetNo = systemPerformanceData.BetCount;

      // A new state is created only when none exists, either never created or removed above.
      // UpdateState then runs in both cases, so a new state also gets the same performance data
      // right after it is built.
      if (!CycleSimLiveStateDict.TryGetValue(systemPerformanceData.SystemName, out cycleSimLiveState))
      {
        cycleSimLiveState = new CycleSimLiveState(controlSettings, systemPerformanceData);
        CycleSimLiveStateDict.AddOrUpdate(systemPerformanceData.SystemName, cycleSimLiveState, (key, oldValue) => cycleSimLiveState);
      }

      cycleSimLiveState.UpdateState(controlSettings, systemPerformanceData);
    }
  }
}
