/*
 * Turns settled Betdaq orders into cleared order summaries, keeps running commission totals for
 * each market, and splits that commission across the winning bets. ProcessResults is the entry
 * point. It converts each bet and records it in ClearedOrdersDict, where a confirmed result
 * replaces a provisional one. It feeds each recorded result into CalculateMarketCommission. A
 * second pass sets each stored bet's ProfitAfterCommission. It then sends results to the staking
 * plans, grouped by system and market, and drops those bets from BetsNotSettledDict. The balance
 * refresh in GetAccountInfo is throttled by nextAccountUpdate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using BetBotPro.Models.Betfair.Methods;
using System.Linq;
using BetBotPro.Settings;
using BetBotPro.Staking;
using NLog;
using BetBotPro.Models.Licence;
using Betfair.ESAClient.Cache;
using GBE_Data.DataObjects;

namespace BetBotPro.Models.Betdaq
{
    public partial class BetdaqModel : IBaseModel
    {
        /// <summary>
        /// Static, so every BetdaqModel instance shares one set of market totals keyed by market
        /// id. Within each entry, BetIdsProcessed makes sure each bet is counted only once.
        /// </summary>
        static ConcurrentDictionary<string, CalculateMarketCommission> calculateMarketCommissionDict = new ConcurrentDictionary<string, CalculateMarketCommission>();

        /// <summary>
        /// A bet that is already stored with a confirmed result is skipped in the first pass. Such
        /// a bet gets no staking update and no removal from BetsNotSettledDict. Any exception is
        /// logged and the rest of the batch is abandoned.
        /// </summary>
        private async Task ProcessResults(List<Bet> betList)
        {
            try
            {
                List<ClearedOrderSummary> cosList = new List<ClearedOrderSummary>();
                // This starts as an empty object and is the fallback that UpdateResult receives if
                // the market lookup below finds nothing.
                CalculateMarketCommission marketCommission = new CalculateMarketCommission();
                bool newOrders = false;
                foreach (Bet k in betList)
                {
                    ClearedOrderSummary cos = ConvertBetdaqBetToClearedOrderSummary(k);
                    if (ClearedOrdersDict.TryGetValue(cos.BetId, out ClearedOrderSummary os))
                    {
                        // Only a change from provisional to confirmed is reprocessed. A stored
                        // provisional result that arrives again as provisional, or a confirmed
                        // result that repeats, is ignored.
                        if (os.ProvisionalResult && !cos.ProvisionalResult)
                        {
                            newOrders = true;
                            // Update with confirmed result instead of provisional.
                            ClearedOrdersDict.AddOrUpdate(cos.BetId, cos, (key, oldValue) => cos);
                            // Each bet id is counted once per market. The provisional result is
                            // taken out of the market totals first, so this call counts the
                            // confirmed result.
                            if (calculateMarketCommissionDict.TryGetValue(cos.MarketId, out CalculateMarketCommission pmc) && pmc.BetIdsProcessed.Remove(cos.BetId))
                            {
                                // Example: the market Profit is 10 and includes a provisional 4
                                // for this bet. Subtracting gives 6, and CalculateMarketCommission
                                // then adds the confirmed 5, giving 11. WinningProfitOnly is
                                // reduced only if the old profit was positive, which mirrors how
                                // it was added.
                                pmc.Profit -= os.Profit;
                                if (os.Profit > 0.0)
                                {
                                    pmc.WinningProfitOnly -= os.Profit;
                                }
                            }
                            CalculateMarketCommission(cos);
                            if (calculateMarketCommissionDict.TryGetValue(cos.MarketId, out CalculateMarketCommission mc))
                            {
                                // This holds the entry for the last bet handled. Each staking
                                // plan update below looks up the entry for its own market.
                                marketCommission = mc;
                            }
                            // A bet with no system mapping still counts toward market commission.
                            // It is not sent to any staking plan and is not removed from
                            // BetsNotSettledDict here.
                            if (BetIdToSystem.TryGetValue(cos.BetId, out string bidtosys))
                            {
                                cos.SystemName = bidtosys;
                                cosList.Add(cos);
                            }
                        }
                    }
                    else
                    {
                        newOrders = true;
                        // New result to be added.
                        ClearedOrdersDict.AddOrUpdate(cos.BetId, cos, (key, oldValue) => cos);
                        CalculateMarketCommission(cos);
                        if (calculateMarketCommissionDict.TryGetValue(cos.MarketId, out CalculateMarketCommission mc))
                        {
                            marketCommission = mc;
                        }
                        if (BetIdToSystem.TryGetValue(cos.BetId, out string bidtosys))
                        {
                            cos.SystemName = bidtosys;
                            cosList.Add(cos);
                        }
                    }
                }

                // Update market commission for the profit after commission.
                foreach (Bet k in betList)
                {
                    // The conversion is repeated only to get the ids. The summary read back is the
                    // stored object, so the value written below lands on the dictionary entry.
                    ClearedOrderSummary clos = ConvertBetdaqBetToClearedOrderSummary(k);
                    if (ClearedOrdersDict.TryGetValue(clos.BetId, out ClearedOrderSummary cos))
                    {
                        double commission = 0.0;
                        if (cos.Profit > 0.0)
                        {
                            // Use this to calculate the profits after commission
                            if (calculateMarketCommissionDict.TryGetValue(clos.MarketId, out CalculateMarketCommission mc))
                            {
                                // Commission is shared out by each winner's part of the market's
                                // winning profit. Example: CommissionAmount 1.0, WinningProfitOnly
                                // 20, bet profit 5 gives commission 0.25 and ProfitAfterCommission
                                // 4.75. A bet with zero or negative profit keeps commission 0, so
                                // its ProfitAfterCommission equals its Profit.
                                commission = cos.Profit / mc.WinningProfitOnly * mc.CommissionAmount;
                            }
                        }
                        if (ClearedOrdersDict.TryGetValue(clos.BetId, out ClearedOrderSummary os))
                        {
                            os.ProfitAfterCommission = cos.Profit - commission;
                        }
                    }
                }
                // Run the staking plan updates.
                if (cosList.Count > 0)
                {
                    // The anonymous type compares by value, so Distinct yields each system and
                    // market pair once. Each pair gets a single UpdateResult call with all of its
                    // bets.
                    foreach (var systemMarket in cosList.Select(x => new { x.SystemName, x.MarketId }).Distinct().ToArray())
                    {
                        string systemName = systemMarket.SystemName;
                        string marketId = systemMarket.MarketId;
                        var groupBetList = cosList.Where(x => x.SystemName == systemName && x.MarketId == marketId).ToList();
                        // This loops over a copied snapshot of the settings and stops at the first
                        // name that matches. The settings are then fetched again by key, in case
                        // the entry was removed in the meantime.
                        foreach (ControlSettings cs in SystemSettingsDict.ToArray().Select(x => x.Value).ToList())
                        {
                            if (cs.SystemName == systemName)
                            {
                                if (SystemSettingsDict.TryGetValue(cs.SystemName, out ControlSettings settings))
                                {
                                    if (calculateMarketCommissionDict.TryGetValue(marketId, out CalculateMarketCommission groupMc))
                                    {
                                        marketCommission = groupMc;
                                    }
                                    // CommissionActive is written onto the shared market entry.
                                    // Another system settled in the same market later overwrites
                                    // it with its own setting.
                                    marketCommission.CommissionActive = settings.IncludeCommission;
                                    await settings.StakingPlan.UpdateResult(groupBetList, marketCommission);
                                }
                                break;
                            }
                        }
                        // Cleanup not settled dict.
                        foreach (ClearedOrderSummary clos in groupBetList)
                        {
                            // This removal runs for every group, even when no settings matched the
                            // system name.
                            BetsNotSettledDict.TryRemove(clos.BetId, out BetToPlace outBet);
                        }
                    }
                }
                if (newOrders)
                {
                    // The refresh runs on the thread pool and only when something new was
                    // recorded. GetAccountInfo may still skip the call if its interval has not
                    // passed.
                    await Task.Run(() =>
                    {
                        GetAccountInfo();
                    });
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }


        /// <summary>
        /// Polarity 2 maps to LAY and any other value maps to BACK. Profit and the commission rate
        /// are set only when commission information is present; otherwise they keep the defaults of
        /// ClearedOrderSummary.
        /// </summary>
        private ClearedOrderSummary ConvertBetdaqBetToClearedOrderSummary(Bet bet)
        {
            ClearedOrderSummary cos = new ClearedOrderSummary();
            cos.BetId = bet.OrderId.ToString();
            cos.MarketId = bet.MarketId.ToString();
            cos.SelectionId = bet.SelectionId;
            cos.PlacedDate = bet.IssuedAt;
            cos.PriceRequested = Convert.ToDouble(bet.RequestedPrice);
            if (bet.Polarity == 2)
            {
                // Lay
                cos.Side = Side.LAY;
            }
            else
            {
                cos.Side = Side.BACK;
            }
            cos.PriceMatched = Convert.ToDouble(bet.OrderDetails.MatchedPrice);
            cos.SizeSettled = Convert.ToDouble(bet.OrderDetails.MatchedStake);
            if (bet.OrderDetails.OrderCommissionInformation != null)
            {
                cos.Profit = (double)bet.OrderDetails.OrderCommissionInformation.GrossSettlementAmount;
                cos.BetdaqOrderCommissionRate = (double)bet.OrderDetails.TakeCommissionRate;
            }
            cos.SimulatedOrder = false;
            return cos;
        }

        /// <summary>
        /// Keeps a loaded count against a fixed total and formats it into a progress message.
        /// </summary>
        private class MarketCatProgressStats
        {
            public int MarketsLoaded { get; set; }
            private int TotalMarkets { get; set; }
            public MarketCatProgressStats(int totalMarkets)
            {
                TotalMarkets = totalMarkets;
                MarketsLoaded = 0;
            }
            public string Progress()
            {
                return "Loading Market Data..." + MarketsLoaded + " of " + TotalMarkets;
            }
        }


        /// <summary>
        /// Returns true without using the dates or the filename.
        /// </summary>
        public bool OneOffResults(DateTime OneOffResultsStart, DateTime OneOffResultsEnd, string filename)
        {
            return true;
        }


        /// <summary>
        /// The first bet seen in a market creates that market's entry. Its commission rate is fixed
        /// then, from this bet's rate and User.AccDetails.DiscountRate. Later bets only add to
        /// Profit and WinningProfitOnly, and a bet id that is already listed is ignored.
        /// </summary>
        private void CalculateMarketCommission(ClearedOrderSummary clearedOrderSummary)
        {
            if (calculateMarketCommissionDict.TryGetValue(clearedOrderSummary.MarketId, out CalculateMarketCommission mc))
            {
                if (!mc.BetIdsProcessed.TryGetValue(clearedOrderSummary.BetId, out string x))
                {
                    mc.BetIdsProcessed.Add(clearedOrderSummary.BetId, clearedOrderSummary.BetId);
                    mc.Profit += clearedOrderSummary.Profit;
                    if (clearedOrderSummary.Profit > 0.0)
                    {
                        mc.WinningProfitOnly += clearedOrderSummary.Profit;
                    }
                }
            }
            else
            {
                CalculateMarketCommission calculateMarketCommission = new CalculateMarketCommission();
                calculateMarketCommission.BetIdsProcessed.Add(clearedOrderSummary.BetId, clearedOrderSummary.BetId);
                calculateMarketCommission.MarketId = clearedOrderSummary.MarketId;
                calculateMarketCommission.CommissionRate = CalcMarketCommission(clearedOrderSummary, User.AccDetails.DiscountRate);
                calculateMarketCommission.Profit += clearedOrderSummary.Profit;
                if (clearedOrderSummary.Profit > 0.0)
                {
                    calculateMarketCommission.WinningProfitOnly += clearedOrderSummary.Profit;
                }
                // If another thread inserted an entry for this market after the lookup above, that
                // entry is replaced and its totals are lost.
                calculateMarketCommissionDict.AddOrUpdate(calculateMarketCommission.MarketId, calculateMarketCommission, (oldkey, oldvalue) => calculateMarketCommission);
            }
        }


        /// <summary>
        /// The default rate of 5% applies when the market is not in MarketCatalogueDict, and the
        /// discount still applies in that case. Otherwise the order's take rate is read as a
        /// percentage. Example: take rate 2 with discount 10 gives 0.02 × 0.9 = 0.018, and a market
        /// that disallows discount gives 0.02.
        /// </summary>
        private double CalcMarketCommission(ClearedOrderSummary clearedOrderSummary, double? userDiscountRate)
        {
            double disc = userDiscountRate ?? 0.0;
            double commissionRate = 0.05;
            if (MarketCatalogueDict != null && MarketCatalogueDict.TryGetValue(clearedOrderSummary.MarketId, out MarketCatalogue mc))
            {
                commissionRate = clearedOrderSummary.BetdaqOrderCommissionRate / 100.0;
                if (!mc.Description.IsDiscountAllowed)
                {
                    disc = 0.0;
                }
            }
            return commissionRate * (1.0 - disc / 100.0);
        }


        /// <summary>
        /// Same calculation as the overload above, except the rate comes from the catalogue's
        /// MarketBaseRate instead of the order's take rate.
        /// </summary>
        private double CalcMarketCommission(string marketId, double? userDiscountRate)
        {
            double disc = userDiscountRate ?? 0.0;
            double commissionRate = 0.05;
            if (MarketCatalogueDict != null && MarketCatalogueDict.TryGetValue(marketId, out MarketCatalogue mc))
            {
                commissionRate = mc.Description.MarketBaseRate / 100.0;
                if (!mc.Description.IsDiscountAllowed)
                {
                    disc = 0.0;
                }
            }
            return commissionRate * (1.0 - disc / 100.0);
        }

        /// <summary>
        /// A real bet moves to the cancelled, voided or lapsed pile only when its market is in
        /// ClosedMarketBookDict and closed more than 60 seconds ago, and it still has no cleared
        /// result. Bets in markets not yet seen as closed are left alone.
        /// </summary>
        private void CheckUnsettledBetsforCancelledBets()
        {
            // Mark the bets as finished and the cancelled, lapsed, voided pile.
            double betTimeoutSeconds = 60.0;
            DateTime now = DateTime.UtcNow;
            // The loop works on a snapshot, so removing items from BetsNotSettledDict inside it
            // does not disturb the iteration.
            foreach (BetToPlace bet in BetsNotSettledDict.ToArray().Select(x => x.Value).ToList())
            {
                if (bet.SimulatedBet)
                {
                    continue;
                }
                string marketId = bet.MarketId;
                if (ClosedMarketBookDict.TryGetValue(marketId, out MarketBook mb))
                {
                    DateTime closed = mb.MarketClosed;
                    TimeSpan diff = now - closed;
                    if (diff.TotalSeconds > betTimeoutSeconds)
                    {
                        if (!ClearedOrdersDict.TryGetValue(bet.BetId, out ClearedOrderSummary cos))
                        {
                            BetsCancelledVoidedLapsedDict.AddOrUpdate(bet.BetId, bet, (key, oldValue) => bet);
                            BetsNotSettledDict.TryRemove(bet.BetId, out BetToPlace outBet);
                        }
                    }
                }
            }
            
        }


        public void UpdateBalance()
        {
            GetAccountInfo();
        }

        private void GetAccountInfo()
        {
            DateTime now = DateTime.UtcNow;
            // While the back-off is active, this returns before moving nextAccountUpdate forward,
            // so the next call tries again straight away.
            if (now >= nextAccountUpdate)
            {
                if (!IsAPIRequestAllowed)
                {
                    NLog.Log(LogLevel.Info, $"API requests backed off for {backOffPauseSeconds} seconds due to errors. Back off time started:{backOffAPIRequestTime}.", "Logs");
                    return;
                }
                // The next update time is set before the request. A failed call therefore also
                // waits maxAccountUpdateSec before retrying.
                nextAccountUpdate = now.AddSeconds(maxAccountUpdateSec);
                try
                {
                    NLog.Log(LogLevel.Info, $"Session:{sessionStarted} ProcessId: {_currentProcessId} User.SecureAgent.GetAccountBalances", "APICallLog");
                    GBE_Data.DataObjects.AccountBalances ab = User.SecureAgent.GetAccountBalances();
                    // The exchange clock is synced to the agent's timestamp from this balance
                    // request.
                    ExchangeTime.SetExchangeTime(User.SecureAgent.TimeStamp.ToUniversalTime());
                    AccountFundsResponse afr = new AccountFundsResponse();
                    afr.AvailableToBetBalance = Convert.ToDouble(ab.AvailableFunds);
                    afr.Exposure = Convert.ToDouble(ab.Exposure);

                    AccountDetailsResponse adr = new AccountDetailsResponse();
                    // The discount rate is set to 0 on every refresh. Commission rates calculated
                    // after this therefore get no user discount.
                    adr.DiscountRate = 0;
                    // Both objects were created just above, so this check always passes.
                    if (afr != null && adr != null)
                    {
                        User.AccFundsUK = afr;
                        User.AccDetails = adr;
                    }
                    // connectionUKOK records whether the last balance request succeeded; the catch
                    // block sets it to false.
                    connectionUKOK = true;
                }
                catch (Exception ex)
                {
                    connectionUKOK = false;
                    NLog.Log(LogLevel.Error, ex, "Logs");
                }
            }
        }

        public void InitializeCycleSimLive(string selectedSystem)
        {
        }

        public void SetAustralianTax(double australianTaxRate)
        {
            // Stores the rate in ausTax.
            ausTax = australianTaxRate;
        }

        /// <summary>
        /// Raises the three events with empty arguments, and each one only if it has subscribers.
        /// </summary>
        private void UnusedEventsSharedInInterface()
        {
            UpdateViewModelPricesRequest?.Invoke(this, new MarketSnap());
            UpdateViewModelOrdersRequest?.Invoke();
            BetNotAllowedAlertEvent?.Invoke(this, new BetToPlace());
        }
    }
}
